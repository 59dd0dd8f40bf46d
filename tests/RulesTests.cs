/*
 * Checks rules in the game's own helper classes by calling them directly, with no screens
 * involved. The serializer saves and loads with and without its key. Enum aliases are parsed and
 * described in English, money is formatted, email addresses are validated, and the server health
 * check is applied to one module. Each fact builds its own inputs and asserts on the returned
 * values, and only the serializer test touches files under the data directory.
 */
using System.Collections.Generic;
using System.IO;
using RenneVo.Tools;
using UnityEngine;
using Xunit;

/// <summary>The rules of the game's own classes that the jobs rest on.</summary>
public class RulesTests : GameTest
{
    [Fact]
    public void SerializerRoundTripsPlainAndEncryptedAndGivesDefaultForMissingFile()
    {
        // The same instance writes and reads both files, so the one key it holds serves both the
        // encrypted save and the encrypted load.
        var ser = new Serializer<Dictionary<string, int>>("01234567890123456789012345678901");
        string plain = Path.Combine(dataDir, "plain.pmb"), secret = Path.Combine(dataDir, "secret.pmb");
        ser.SaveSerialized(plain, new Dictionary<string, int> { { "a", 1 } }, false);
        ser.SaveSerialized(secret, new Dictionary<string, int> { { "b", 2 } }, true);

        Assert.Equal(1, ser.LoadSerialized(plain, false)["a"]);
        Assert.Equal(2, ser.LoadSerialized(secret, true)["b"]);
        // The encrypted file's raw text must not contain the quoted key "b", which shows the
        // dictionary is not stored as readable text.
        Assert.DoesNotContain("\"b\"", File.ReadAllText(secret));
        // A serializer built with a different key gets null back for the same file instead of an
        // exception or wrong data.
        Assert.Null(new Serializer<Dictionary<string, int>>("another key").LoadSerialized(secret, true));
        Assert.Null(ser.LoadSerialized(Path.Combine(dataDir, "missing.pmb"), true));
        // For a value type the missing-file result is default(bool), which is false, matching the
        // null returned for the dictionary.
        Assert.False(new Serializer<bool>("k").LoadSerialized(Path.Combine(dataDir, "missing.pmb"), true));
    }

    [Fact]
    public void EnumsHelperParsesAliasesAndDescribesInEnglish()
    {
        Assert.Equal(FixtureStatus.first_half, EnumsHelper.TryParse<FixtureStatus>("1st_half"));
        Assert.Equal(FixtureStatus.live, EnumsHelper.TryParse<FixtureStatus>("live"));
        Assert.Null(EnumsHelper.TryParse<FixtureStatus>("nonsense"));
        Assert.Equal(LanguageManager.Get("goalkeeper"), TeamPosition.Goalkeeper.ToDescription());
        Assert.Equal("Goalkeeper", TeamPosition.Goalkeeper.ToDescription());
    }

    [Fact]
    public void MoneyToStringGroupsAndAbbreviates()
    {
        // With grouping on, 1250000 becomes 1,250,000. With both flags it shows as 1.2M with one
        // decimal and 950000 as 950K, while 999 keeps no suffix.
        Assert.Equal("1,250,000", 1250000.MoneyToString());
        Assert.Equal("1250000", 1250000.MoneyToString(false));
        Assert.Equal("1.2M", 1250000.MoneyToString(true, true));
        Assert.Equal("950K", 950000.MoneyToString(false, true));
        Assert.Equal("999", 999.MoneyToString(true, true));
    }

    [Fact]
    public void IsValidEmailRefusesQuotesBackslashesAndMissingParts()
    {
        Assert.True(SolmebexUtilities.IsValidEmail("coach@club.example"));
        Assert.False(SolmebexUtilities.IsValidEmail("co\"ach@club.example"));
        Assert.False(SolmebexUtilities.IsValidEmail("co\\ach@club.example"));
        Assert.False(SolmebexUtilities.IsValidEmail("coach.club.example"));
        Assert.False(SolmebexUtilities.IsValidEmail("coach@club"));
        Assert.False(SolmebexUtilities.IsValidEmail(""));
    }

    [Fact]
    public void ServerIsHealthyUnlessTheV6ModuleIsDownOrInMaintenance()
    {
        var versions = new GameObject("v").AddComponent<AppVersionManager>();
        ServerHealth Health(string module, string status) => new ServerHealth { status = new List<ServerModuleHealth> { new ServerModuleHealth { apiVersion = module, currentStatus = status } } };

        // A null report counts as healthy. Down or maintenance only fails the check for the v6
        // module, so v5 being down still passes.
        Assert.True(versions.IsServerHealthy(null));
        Assert.True(versions.IsServerHealthy(Health("v6", "ok")));
        Assert.False(versions.IsServerHealthy(Health("v6", "down")));
        Assert.False(versions.IsServerHealthy(Health("v6", "maintenance")));
        Assert.True(versions.IsServerHealthy(Health("v5", "down")));
    }
}

using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class SignInTests : GameTest
{
    static void Register(string email, string password, string confirm)
    {
        Tap("LandingPageController.RegisterClicked");
        Type("LandingPageController.emailIn", email);
        Type("LandingPageController.pwIn", password);
        Type("LandingPageController.checkPwIn", confirm);
        Tap("LandingPageController.RegisterClicked");
    }

    [Fact]
    public void RegisteringWithEmailOpensTheTerms()
    {
        BootToLogin();
        Register("new@club.example", "secret123", "secret123");

        Assert.True(Until(() => Shows("termsAndCond")));
        Assert.Contains(State.Accounts, a => a.Email == "new@club.example");
        Assert.True(File.Exists(Path.Combine(dataDir, "logo.pmb")));
    }

    [Fact]
    public void RegisteringWithPasswordsThatDifferSaysIncorrectPass()
    {
        BootToLogin();
        Register("new@club.example", "secret123", "secret124");

        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith("Incorrect password", Dialog());
        Assert.DoesNotContain(State.Accounts, a => a.Email == "new@club.example");
    }
}

using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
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

    [Fact]
    public void RegisteringATakenEmailColoursTheEmailField()
    {
        NewManager("taken@club.example", "secret123");
        BootToLogin();
        Register("taken@club.example", "secret123", "secret123");

        var errors = Find<LandingFieldsErrors>();
        Assert.True(Until(() => Field<Image>(errors, "emailBg").color == Color.red));
        Assert.Equal(Color.white, Field<Image>(errors, "passBg").color);
    }

    [Fact]
    public void NamingTheClubAndManagerCreatesTheClubAndOpensTeamSelect()
    {
        BootToLogin();
        Register("new@club.example", "secret123", "secret123");
        Assert.True(Until(() => Shows("termsAndCond")));

        Tap("LandingPagePanels.ShowClubName");
        Type("LandingPageController.clubnameIn", "Harbour Town");
        Assert.True(Field<Button>(Find<LandingPageController>(), "clubNextBtn").interactable);
        Tap("LandingPageController.ShowNickNamePanel");
        Assert.True(Until(() => Shows("nickName")));
        Type("LandingPageController.nicknameIn", "Gaffer Jones");
        Field<Button>(Find<LandingPageController>(), "nickNextBtn").OnPointerClick(null);

        Assert.True(Until(() => SceneName == "TeamSelect"));
        Club club = State.ClubByEmail("new@club.example");
        Assert.Equal("Harbour Town", club.Name);
        Assert.Equal("Gaffer Jones", club.Manager);
        Assert.True(File.Exists(Path.Combine(dataDir, "terms.pmb")));
    }

    [Fact]
    public void ATakenClubNameShowsTheServerErrorAndStaysOnThePanel()
    {
        NewManager("other@club.example", "secret123", "Harbour Town");
        BootToLogin();
        Register("new@club.example", "secret123", "secret123");
        Assert.True(Until(() => Shows("termsAndCond")));
        Tap("LandingPagePanels.ShowClubName");
        Type("LandingPageController.clubnameIn", "Harbour Town");
        Tap("LandingPageController.ShowNickNamePanel");

        Assert.True(Until(() => Dialog() != null));
        Assert.StartsWith("Invalid club name", Dialog());
        Assert.True(Shows("clubName"));
        Assert.False(Shows("nickName"));
    }
}

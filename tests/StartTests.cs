/*
 * Checks that a first boot with no saved login reaches the landing page's login panel with English
 * strings loaded.
 */
using RenneVo.Tools;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootsWithoutSavedLoginToTheLoginPanelInEnglish()
    {
        Device.Boot();

        Assert.True(Device.Until(() => Device.Look().Contains("primaryLogin"), 10));
        Assert.Contains("Scene: LandingPage", Device.Look());
        Assert.Contains("mainUI", Device.Look());
        Assert.Equal("Continue", LanguageManager.Get("continue"));
    }
}

/*
 * Runs an example command sequence through the host and checks the printout for the title scene
 * loading and the stars text.
 */
using Xunit;

public class HostTests : GameTest
{
    [Fact]
    public void ReadmeExampleShowsTheTitleThenTheStarsText()
    {
        string printed = Printed("scene 1_SplashScreen", "wait 5", "scene 3_LevelSelectScreen", "wait 2", "show StarsTxt");

        Assert.Contains("Scene 2_TitleScreen loaded", printed);
        Assert.Contains("StarsTxt: \"000/500\"", printed);
    }
}

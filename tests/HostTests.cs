using Xunit;

public class HostTests : GameTest
{
    [Theory]
    [InlineData("1_SplashScreen")]
    [InlineData("2_TitleScreen")]
    [InlineData("3_LevelSelectScreen")]
    [InlineData("Level")]
    [InlineData("Garage")]
    public void EachSceneLoadsAndRunsAFrame(string scene)
    {
        Do("scene 1_SplashScreen", "wait 0.01", "set LevelSelectScreen LevelMode Cars", "scene " + scene, "wait 0.01");

        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void ReadmeExampleShowsTheTitleThenTheStarsText()
    {
        string printed = Printed("scene 1_SplashScreen", "wait 5", "scene 3_LevelSelectScreen", "wait 2", "show StarsTxt");

        Assert.Contains("Scene 2_TitleScreen loaded", printed);
        Assert.Contains("StarsTxt: \"000/500\"", printed);
    }
}

/*
 * Checks the splash scene's start-up. On a first launch it writes defaults for fuel, purchases,
 * row requirements, prices, season, play count and language, then moves to the title screen
 * between 4.2 and 4.6 seconds in. On a later launch it keeps the save but rewrites vehicle prices,
 * and it counts the launch either way.
 */
using System;
using Xunit;

public class SplashTests : GameTest
{
    [Fact]
    public void FirstLaunchWritesDefaultsThenFadesToTheTitle()
    {
        Do("scene 1_SplashScreen", "wait 0.01");

        Assert.Equal(20, GameConstants.CurrentFuelLevel);
        Assert.True(GameConstants.GetPurchaseStatus("Mini Zeal"));
        Assert.False(GameConstants.GetPurchaseStatus("Vagabond"));
        Assert.Equal(10, GameConstants.GetLevelRowStarsReq(1));
        Assert.Equal(12000, GameConstants.GetVehiclePrice("Chiron 1"));
        Assert.Equal("Day", GameConstants.LastSeasonSelected);
        Assert.Equal(1, GameConstants.GameplayCount);

        Do("wait 4.2");
        Assert.Equal("1_SplashScreen", Scene);
        Do("wait 0.4");
        Assert.Equal("2_TitleScreen", Scene);
    }

    [Fact]
    public void LaterLaunchKeepsTheSaveButRewritesPrices()
    {
        // A saved play count of 3 makes this a later launch. Fuel 7 is kept, Mini Zeal stays
        // unowned, and Limo's price of 1 goes back to 13000.
        GameConstants.GameplayCount = 3;
        GameConstants.CurrentFuelLevel = 7;
        GameConstants.SetVehiclePrice("Limo", 1);

        Do("scene 1_SplashScreen", "wait 0.01");

        Assert.Equal(7, GameConstants.CurrentFuelLevel);
        Assert.False(GameConstants.GetPurchaseStatus("Mini Zeal"));
        Assert.Equal(13000, GameConstants.GetVehiclePrice("Limo"));
        Assert.Equal(4, GameConstants.GameplayCount);
    }

    [Theory]
    [InlineData("fr_FR.UTF-8", "fr-FR")]
    [InlineData("de_DE.UTF-8", "en-US")]
    public void FirstLaunchTakesTheSystemLanguage(string lang, string expected)
    {
        string before = Environment.GetEnvironmentVariable("LC_ALL");
        // The language comes from LC_ALL on the first launch. The variable is restored in finally
        // so later tests do not see it. German falls back to en-US.
        Environment.SetEnvironmentVariable("LC_ALL", lang);
        try
        {
            Do("scene 1_SplashScreen", "wait 0.01");
        }
        finally
        {
            Environment.SetEnvironmentVariable("LC_ALL", before);
        }
        Assert.Equal(expected, GameConstants.CurrentLanguage);
    }
}

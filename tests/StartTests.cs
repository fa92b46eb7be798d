/*
 * A returning player presses through the splash screen and lands on the main menu with its
 * per-minute offline-coin label shown.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void ReturningPlayerGoesFromSplashToMainMenu()
    {
        Game.StartReturning();
        Assert.Contains("panel: Splash", Game.Screen());

        Game.Do("press UI_Splash.ProceedToGame", "wait 1");

        string screen = Game.Screen();
        Assert.Contains("panel: MainMenu", screen);
        Assert.DoesNotContain("panel: Splash", screen);
        Assert.Contains("/分钟", screen);
        Game.AssertNoExceptions();
    }
}

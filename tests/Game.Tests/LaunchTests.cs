using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void FirstLaunchShowsTheMainMenuWithTheTutorialAndItsStarterChest()
    {
        using var game = new TestGame();
        string screen = game.Run("wait 2", "screen");
        Assert.Contains("panel_Menu", screen);
        Assert.Contains("text_ChestCount: 1", screen);
        Assert.Contains("text_Tutorial: Tap WORLD to pick a tower.", screen);
        Assert.Empty(Engine.Errors);
    }
}

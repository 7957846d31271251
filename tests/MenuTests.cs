using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    // J1: the player count set in the menu survives the load of the scene its button starts.
    [Fact]
    public void MenuSetsPlayerCountAndLoadsScene()
    {
        string o = Program.Run("load menu\nsend GUIRoot g_GUIroot SetLPC 2");
        Assert.Contains("GUIRoot/PlayerCountPanel/PlayerCountText: 2 players", o);
        Slider slider = EngineLoop.All<Slider>().Single();
        Assert.False(slider.gameObject.activeInHierarchy);
        Program.Run("gui Arena\nrun 2");
        float first = slider.value;
        Program.Run("run 1");
        Assert.True(slider.gameObject.activeInHierarchy && first > 0 && slider.value > first);
        Program.Run("run 10");
        Assert.Equal("arena", SceneManager.GetActiveScene().name);
        Assert.Equal(2, EngineLoop.All<g_CountOfPlayers>().Single().playerCount);
    }
}

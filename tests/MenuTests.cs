using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : TestHost
{
    // J1: the player count set in the menu survives the load of the scene its button starts.
    [Fact]
    public void MenuSetsPlayerCountAndLoadsScene()
    {
        string o = Load("menu", "send GUIRoot g_GUIroot SetLPC 2");
        Assert.Contains("GUIRoot/PlayerCountPanel/PlayerCountText: 2 players", o);
        Slider slider = EngineLoop.All<Slider>().Single();
        Assert.False(slider.gameObject.activeInHierarchy);
        Run("gui Arena\nrun 2");
        float first = slider.value;
        Run("run 1");
        Assert.True(slider.gameObject.activeInHierarchy && first > 0 && slider.value > first);
        Run("run 10");
        Assert.Equal("arena", SceneManager.GetActiveScene().name);
        Assert.Equal(2, EngineLoop.All<g_CountOfPlayers>().Single().playerCount);
    }
}

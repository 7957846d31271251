/*
 * Keeps one player count across scene loads: the first instance becomes the static playerCounter
 * and persists, while later instances destroy their GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CI.QuickSave;

public class g_CountOfPlayers : MonoBehaviour {

    public static g_CountOfPlayers playerCounter;
    public int playerCount;

    private void Awake()
    {
        if (playerCounter == null)
        {
            playerCounter = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public void SwitchLPC(int i)
    {
        playerCount = i;
    }
}

/*
 * Draws an immediate-mode menu: while rungui is true, OnGUI draws one button per buttonText entry.
 * A click hides the buttons, shows the slider panel and loads the matching sceneName
 * asynchronously, feeding its progress into the slider. Start copies the persistent count from
 * g_CountOfPlayers into the label, and SetLPC updates both the count and the label. buttonText,
 * sceneName and buttonPosVert are read at the same index, so each must be at least as long as
 * buttonText.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class g_GUIroot : MonoBehaviour {

    public string[] buttonText;
    public string[] sceneName;
    public int[] buttonPosVert;
    public GameObject sliderpanel;
    public Slider slider;
    public Text lpcText;

    public GameObject actualgame;
    public int buttonWidth = 150;
    public int buttonHeight = 50;

    public bool rungui = true;
    public Scene[] loadedScenes;
    void Awake()
    {
        if (rungui)
        {
            // The loading panel starts hidden and at zero only when the menu is set to run.
            sliderpanel.gameObject.SetActive(false);
            slider.value = 0;
        }
    }

    void Start()
    {
        // Needs a g_CountOfPlayers instance that has already run Awake; re-setting the current
        // count refreshes lpcText.
        this.SetLPC(g_CountOfPlayers.playerCounter.playerCount);
    }


    void OnGUI()
    {
        if (!rungui) { return; }
        for (int i = 0; i < buttonText.Length; i++)
        {
            this.ListButtonOption(i);
        }
    }

    void ListButtonOption(int i)
    {
        //display the button as a labelled button

        //check if your button is being clicked?

        if (GUI.Button(new Rect((Screen.width / 2) - 50,
            (Screen.height / 2) + buttonPosVert[i],
            buttonWidth, buttonHeight), buttonText[i]))
        {
            // Clearing rungui stops OnGUI from drawing the buttons on later frames, so a scene
            // load starts only once.
            rungui = false;
            sliderpanel.gameObject.SetActive(true);
            StartCoroutine(this.loadsceneasync(this.sceneName[i]));
        }

    }

    IEnumerator loadsceneasync(string scenename)
    {
        AsyncOperation aop = SceneManager.LoadSceneAsync(scenename);
        // Hides the parent of the player-count label while loading.
        lpcText.transform.parent.gameObject.SetActive(false);
        while (!aop.isDone)
        {
            // Clamp01 keeps the slider value within 0 to 1.
            float progress = Mathf.Clamp01(aop.progress);
            this.slider.value = progress;
            yield return null;
        }
    }

    public void SetLPC(int i)
    {
        g_CountOfPlayers.playerCounter.SwitchLPC(i);
        int lpc = g_CountOfPlayers.playerCounter.playerCount;
        lpcText.text = lpc.ToString() + " players";
    }

    void LaunchPlayers(int count)
    {
        actualgame.SetActive(true);

        actualgame.GetComponentInChildren<g_GameManager>(true).SwitchLPC(count);

        this.gameObject.SetActive(false);
    }

    void GetAllScenes()
    {
        // Create an array the same size of number of loaded scenes
        int loadedSceneCount = SceneManager.sceneCount;
        loadedScenes = new Scene[loadedSceneCount];

        // Get all loaded scenes and loop through them
        for (int i = 0; i < loadedSceneCount; i++)
        {
            // The array will now look like [Scene("Scene1"), Scene("Scene2")]
            loadedScenes[i] = SceneManager.GetSceneAt(i);
        }
    }


}

/*
 * Runs a local split-screen match for up to four player mechs, with keyboard debug controls. Awake
 * registers the static gm, links the child GameRules and spawn manager, and fills four player
 * slots: the scene controller plus three clones, each placed at a spawn spot and numbered 1 to 4.
 * Start then sets up the rules and default modifiers, clears the battle log, hides the pause UI in
 * an inactive holder and sets up the spawn manager. Update reads key chords to change time scale,
 * modifiers and the active player count. RecordDamage groups repeated hits into a four-column
 * battle log that grows by 40 units per row.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CI.QuickSave;
using UnityEngine.UI;

public class g_GameManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last instance to wake holds it.
    /// </summary>
    public static g_GameManager gm;

    public GameObject gamemanagerUI;
    public GameRules rules;
    public g_spawnManager spawnmanager;

    /// <summary>
    /// Hidden holder created in Start; moving gamemanagerUI under it hides the pause UI.
    /// </summary>
    private Transform inactive;
    /// <summary>
    /// The original parent of gamemanagerUI; moving the UI back here shows it.
    /// </summary>
    private Transform active;

    public Text timeScaleText;

    public GameObject origPlayerController;
    public p_playerController[] playerControllers;

    public bool paused = false;

    public Text damagemodText;
    public Text speedvalText;
    public bool usefuel;
    public Text fueluseText;

    public Text nonplayerHulltext;
    public Text playerHullText;

    public bool meleeinstakill;
    public Text meleeinstakillText;

    public Scrollbar scrollball;
    public Transform scrollviewcontent;

    /// <summary>
    /// Step for time-scale changes, for example 1 to 1.05.
    /// </summary>
    public float timeFactor = 0.05f;
    /// <summary>
    /// The requested time scale, kept while paused so that unpausing can restore it.
    /// </summary>
    public float storedTimeScale = 1;
    public float damagemod = 1f;
    public float damagemodinterval = 0.5f;
    public float speedmod = 1f;
    public float speedmodinterval = 0.5f;
    public float fuelusemod = 1f;
    public float fueluseinterval = .1f;
    public float hullInterval = .5f;
    public float nonPlayerHullMod = 1;
    public float playerHullMod = 1;

    public RectTransform damagerecordObj;
    /// <summary>
    /// Battle log height: 40 after a reset, plus 40 for each added row.
    /// </summary>
    int rectHeight;
    /// <summary>
    /// Battle log columns: 0 time, 1 damager, 2 damage, 3 target; AddToBattleLog needs at least
    /// four.
    /// </summary>
    Text[] texts;

    /// <summary>
    /// Pending grouped hit (dealer, target, type, total and hit count); a count of 0 means nothing
    /// is pending.
    /// </summary>
    DamageDealer storedDamager;
    d_Materiel storedDamaged;
    string storedTarget;
    d_antiMateriel.projType storedDamageType;
    float storedDamage;
    int count;

    public Text playerscountText;

    public bool drawradarspheres;
    public bool storeDamage = true;
    public bool recordDamage = true;

    public bool cursorOughtBeLocked;

    void Awake()
    {
        gm = this;

        // A GameRules must exist in the children, or this assignment throws.
        rules = GetComponentInChildren<GameRules>();
        rules.gm = this;

        spawnmanager = GetComponentInChildren<g_spawnManager>();
        // Fixed four slots: slot i holds player number i + 1.
        playerControllers = new p_playerController[4];
        playerControllers[0] = origPlayerController.GetComponent<p_playerController>();
        // The scene controller is reused as player 1; the others are clones of it.
        SetMech(playerControllers[0], 1);
        playerControllers[1] = SpawnPlayer(2);
        playerControllers[2] = SpawnPlayer(3);
        playerControllers[3] = SpawnPlayer(4);

        // Activated first because GetComponentsInChildren without includeInactive finds nothing
        // under an inactive object.
        damagerecordObj.gameObject.SetActive(true);
        texts = damagerecordObj.GetComponentsInChildren<Text>();
    }

    void Start()
    {
        rules.Setup();
        GetComponentInChildren<Canvas>(true).gameObject.SetActive(true);
        SetDamage("R");
        SetSpeed("R");
        // Fuel starts off: "O" sets the modifier to 0 and disables drain on every controller.
        SetFuelUse("O");
        ResetBattleLog();

        // Builds an inactive holder under this object and parks the pause UI in it, remembering
        // the UI's original parent for TogglePause.
        GameObject co = new GameObject();
        co.transform.SetParent(transform);
        co.name = "Inactive";
        inactive = co.transform;
        co.SetActive(false);
        active = gamemanagerUI.transform.parent;
        gamemanagerUI.transform.SetParent(inactive);
        // Turns off the GameObject of the first MainMultiAudioListener found under this object.
        GetComponentInChildren<Assets.MultiAudioListener.MainMultiAudioListener>().gameObject.SetActive(false);

        // Runs after the players were already placed in Awake.
        spawnmanager.Setup();
    }

    void Update()
    {
        if (!this.paused)
        {
            // The lock is reapplied whenever it is found released, but only while unpaused.
            if (this.cursorOughtBeLocked)
            {
                if (Cursor.lockState != CursorLockMode.Locked)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape)) { TogglePause(); }
        // Chords: hold a letter, then press a second key; holding P and pressing 3 calls
        // SwitchLPC(3).
        if (Input.GetKey(KeyCode.P))
        {
            if (Input.GetKeyDown(KeyCode.Alpha2)) { SwitchLPC(2); }
            if (Input.GetKeyDown(KeyCode.Alpha3)) { SwitchLPC(3); }
            if (Input.GetKeyDown(KeyCode.Alpha4)) { SwitchLPC(4); }
        }
        if (Input.GetKey(KeyCode.K))
        {
            for (int i = 0; i < playerControllers.Length; i++)
            {
                // Maps the player number to a digit key; myint 2 gives Alpha2.
                if (Input.GetKeyDown(KeyCode.Alpha0 + playerControllers[i].myint))
                {
                    playerControllers[i].materiel.InstaKill();
                }
            }
        }
        if (Input.GetKey(KeyCode.R))
        {
            for (int i = 0; i < playerControllers.Length; i++)
            {
                if (Input.GetKeyDown(KeyCode.Alpha0 + playerControllers[i].myint))
                {

                    playerControllers[i].co.Respawn();


                }
            }
        }
        if (Input.GetKey(KeyCode.D))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { SetDamage("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { SetDamage("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { SetDamage("R"); }
        }
        if (Input.GetKey(KeyCode.S))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { SetSpeed("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { SetSpeed("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { SetSpeed("R"); }
        }
        if (Input.GetKey(KeyCode.F))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { SetFuelUse("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { SetFuelUse("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { SetFuelUse("R"); }
            if (Input.GetKeyDown(KeyCode.O)) { SetFuelUse("O"); }
        }
        if (Input.GetKey(KeyCode.B))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { SetPlayerrHull("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { SetPlayerrHull("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { SetPlayerrHull("R"); }
        }
        if (Input.GetKey(KeyCode.N))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { SetNonPlayerHull("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { SetNonPlayerHull("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { SetNonPlayerHull("R"); }
        }
        if (Input.GetKey(KeyCode.H))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { SetHulls("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { SetHulls("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { SetHulls("R"); }
        }
        if (Input.GetKey(KeyCode.T))
        {
            if (Input.GetKeyDown(KeyCode.Equals)) { ChangeTimeScale("+"); }
            if (Input.GetKeyDown(KeyCode.Minus)) { ChangeTimeScale("-"); }
            if (Input.GetKeyDown(KeyCode.R)) { ChangeTimeScale("R"); }
        }
        // M toggles on its own, without a chord.
        if (Input.GetKeyDown(KeyCode.M)) { ToggleMeleeInstakill(); }
    }

    public void ChangeTimeScale(string s)
    {

        if (s == "+") { storedTimeScale += timeFactor; }
        // The value is floored at 0, and rounding to two decimals drops float drift, so 1 minus
        // 0.05 three times shows 0.85.
        if (s == "-") { storedTimeScale = Mathf.Max(0, storedTimeScale - timeFactor); }
        if (s == "R") { storedTimeScale = 1; }
        storedTimeScale = Mathf.Round(storedTimeScale * 100f) / 100;
        timeScaleText.text = "Timescale set to " + storedTimeScale;
        // While paused the value is only stored; TogglePause applies it on resume.
        if (!paused) { Time.timeScale = storedTimeScale; }
    }

    public void SetMech(p_playerController playerController, int _set)
    {
        Transform target;
        if (spawnmanager != null)
        {
            target = spawnmanager.GetRandomSpawnSpot();
        } else {
            // With no spawn manager, the target is the controller's own transform, so its pose is
            // unchanged.
            target = playerController.transform;
        }

        playerController.transform.position = target.position;
        playerController.transform.rotation = target.rotation;

        // GetComponentInChildren checks the object itself first, so inside is the root's own
        // controller when the root has one.
        p_playerController inside = playerController.GetComponentInChildren<p_playerController>(true);
        inside.enabled = true;

        inside.myint = _set;
        playerController.ddName = "Player" + _set;
        // The player number is cast straight to the XboxController enum.
        inside.ctrl = (XboxCtrlrInput.XboxController)_set;

        // The damage dealer is linked only when materiel is still unset.
        if (inside.materiel == null) { inside.GetComponentInChildren<ControlledObj>().LinkToDamageDealer(); }

        // Inactive parts are included, so they are restored to full health too.
        d_Materiel[] materiels = inside.GetComponentsInChildren<d_Materiel>(true);
        for (int i = 0; i < materiels.Length; i++)
        {
            materiels[i].FullHealth();
        }
    }

    internal p_playerController SpawnPlayer(int _set)
    {
        // The clone is made after player 1 was set up, so it carries player 1's values until
        // SetMech overwrites them.
        p_playerController newone = GameObject.Instantiate(origPlayerController).GetComponent<p_playerController>();
        SetMech(newone, _set);
        return newone;
    }

    public delegate void PauseAction();
    /// <summary>
    /// Raised after every toggle, once paused and the UI parent are already updated.
    /// </summary>
    public static event PauseAction OnPauseToggled;
    public void TogglePause()
    {
        paused = !paused;

        // A scale of 0 freezes time; resuming restores the stored scale.
        Time.timeScale = (paused ? 0 : storedTimeScale);

        if (paused)
        {
            gamemanagerUI.transform.SetParent(active);
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            gamemanagerUI.transform.SetParent(inactive);
            if (this.cursorOughtBeLocked)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
            
        }

        // Guards against raising the event when there are no subscribers.
        if (OnPauseToggled != null) { OnPauseToggled(); }
    }

    internal void SetDamage(string s)
    {
        if (s == "+") { damagemod += damagemodinterval; }
        if (s == "-") { damagemod -= damagemodinterval; }
        if (s == "R") { damagemod = 1; }

        // Shows the raw float, for example "x1.5".
        damagemodText.text = "Damage Level set to x" + damagemod;
    }

    internal void SetSpeed(string s)
    {
        if (s == "+") { speedmod += speedmodinterval; }
        if (s == "-") { speedmod -= speedmodinterval; }
        if (s == "R") { speedmod = 1; }

        // Speed is clamped at 0.
        if (speedmod < 0) { speedmod = 0; }
        speedvalText.text = "Speed Limit set to x" + speedmod;
    }

    internal void SetFuelUse(string s)
    {
        if (s == "+") { fuelusemod += fueluseinterval; }
        if (s == "-") { fuelusemod -= fueluseinterval; }
        if (s == "R") { fuelusemod = 1; }
        // "O" turns fuel off; any other string, even an unknown one, re-enables drain on every
        // controller and shows the modifier.
        if (s == "O")
        {
            fuelusemod = 0;
            foreach (p_playerController pc in playerControllers) { pc.SwitchFuelDrainActive(false); }
            fueluseText.text = "Fuel Use Disabled";
        }
        else
        {
            foreach (p_playerController pc in playerControllers) { pc.SwitchFuelDrainActive(true); }
            fueluseText.text = "Fuel Use set to x" + fuelusemod + "/s";
        }

    }


    internal void SetNonPlayerHull(string s)
    {
        if (s == "+") { nonPlayerHullMod += hullInterval; }
        if (s == "-") { nonPlayerHullMod -= hullInterval; }

        // The clamp runs before the reset check, and 0 is shown as SuddenDeath: 0.5 minus 0.5
        // gives 0 and the label "SuddenDeath".
        if (nonPlayerHullMod < 0) { nonPlayerHullMod = 0; }
        if (s == "R")
        {
            nonPlayerHullMod = 1;
            this.nonplayerHulltext.text = "NonPlayerHullMod set to x1";
        } else
        {
            if (nonPlayerHullMod == 0)
            {
                this.nonplayerHulltext.text = "NonPlayerHullMod set to SuddenDeath";
            } else
            {
                this.nonplayerHulltext.text = "NonPlayerHullMod set to x" + nonPlayerHullMod;
            }
            
        }

        
    }

    internal void SetPlayerrHull(string s)
    {
        if (s == "+") { this.playerHullMod += hullInterval; }
        if (s == "-") { this.playerHullMod -= hullInterval; }
        // Same clamp and SuddenDeath rule as the non-player hull.
        if (playerHullMod < 0) { playerHullMod = 0; }
        if (s == "R") { playerHullMod = 1;
            this.playerHullText.text = "PlayerHullMod set to x1";
        }
        else
        {
            if (this.playerHullMod == 0)
            {
                this.playerHullText.text = "PlayerHullMod set to SuddenDeath";
            } else
            {
                this.playerHullText.text = "PlayerHullMod set to x" + playerHullMod;
            }
            
        }

        
    }

    internal void SetHulls(string s)
    {
        if (s == "+")
        {
            foreach (var item in playerControllers)
            {
                // Applied to all four slots, including inactive players.
                item.materiel.AddBoon(25);
            }
        }
        if (s == "-")
        {
            foreach (var item in playerControllers)
            {
                item.materiel.AddBoon(-25);
            }
        }
        if (s == "R")
        {
            foreach (var item in playerControllers)
            {
                item.materiel.FullHealth();
            }
        }

    }

    internal void ToggleMeleeInstakill()
    {
        meleeinstakill = !meleeinstakill;
        meleeinstakillText.text = (meleeinstakill ? "MeleeInstakill" : "Normal Melee");
    }

    public void BattleLogToTop(bool top)
    {
        if (top)
        {
            // Here top maps to a value of 0 and bottom to 1.
            this.scrollball.value = 0;
        }
        else
        {
            this.scrollball.value = 1;
        }
    }

    public void ResetBattleLog()
    {
        for (int i = 0; i < texts.Length; i++)
        {
            // Clears every column and shrinks the log back to one 40-unit row.
            texts[i].text = null;
        }

        rectHeight = 40;
        damagerecordObj.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectHeight);
    }

    public void RecordDamage(DamageDealer damager, d_Materiel damaged, d_antiMateriel.projType type, float dmg, bool dead)
    {
        if (!this.recordDamage) { return; }
        if (damaged == null) { return; }

        string target;
        // Subobjects, and objects without a damage dealer, are named after their nearest buckstop
        // ancestor; otherwise the dealer's name is used.
        if (damaged.subobj)
        {
            target = damaged.GetComponentInParent<buckstop>().name;
        }
        else if (damaged.thisMaterielDamageDealer != null)
        {
            target = damaged.thisMaterielDamageDealer.getddName;
        }
        else
        {
            target = damaged.GetComponentInParent<buckstop>().name;
        }

        // Hits with no damager are not logged.
        if (damager == null) { return; }

        // With grouping off, each hit is logged alone, gray when it kills.
        if (!this.storeDamage)
        {
            AddToBattleLog(damager.getddName, Mathf.RoundToInt(dmg) + "d-" + type, target, (dead ? Color.gray : Color.white));
        } else if (type == storedDamageType && damager == storedDamager && damaged == storedDamaged)
        {
            storedDamage += dmg; count++;
            if (dead)
            {
                AddToBattleLog(storedDamager.getddName, Mathf.RoundToInt(storedDamage) + "d-" + count + storedDamageType, target, Color.gray);
                storedDamager = null; storedDamaged = null; storedDamage = count = 0;
            }
        } else
        {
            // A different hit first flushes the pending group, in white and under its stored
            // target.
            if (count != 0) { AddToBattleLog(storedDamager.getddName, Mathf.RoundToInt(storedDamage) + "d-" + count + storedDamageType, storedTarget, Color.white); }

            // Only explosion, pellet and knife hits start a new group; other types clear the
            // pending group and log at once as "d 1" entries.
            if (type == d_antiMateriel.projType.explosion || type == d_antiMateriel.projType.pellet || type == d_antiMateriel.projType.knife)
            {
                storedDamager = damager;
                storedDamaged = damaged;
                storedTarget = target;
                storedDamageType = type;
                storedDamage = dmg;
                count = 1;
            }
            else
            {
                storedDamager = null; storedDamaged = null; count = 0;
                AddToBattleLog(damager.getddName, Mathf.RoundToInt(dmg) + "d 1" + type, target, (dead ? Color.gray : Color.white));
            }
        }
    }

    void AddToBattleLog(string damager, string damage, string damaged, Color c)
    {
        // Each entry appends one line to all four columns so the rows stay aligned.
        texts[0].text += gettime() + "\n";
        texts[1].text += damager + ">\n";
        // Gray is the marker for a kill.
        texts[2].text += damage + (c == Color.gray ? "(kill)" : "") + "\n";
        texts[3].text += ">" + damaged + "\n";
        rectHeight += 40;
        damagerecordObj.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectHeight);
    }

    string gettime()
    {
        System.DateTime now = System.DateTime.Now;
        // Local wall-clock time in 24-hour format.
        return now.ToString("HH:mm:ss");
    }

    public void SwitchLPC(int newlpc)
    {

        // Stored in the persistent counter and then read back.
        g_CountOfPlayers.playerCounter.SwitchLPC(newlpc);
        int lpc = g_CountOfPlayers.playerCounter.playerCount;

        for (int i = 0; i < this.playerControllers.Length; i++)
        {
            // The first lpc slots are active; lpc 3 activates slots 0 to 2 and deactivates slot 3.
            if (i < lpc)
            {
                this.playerControllers[i].gameObject.SetActive(true);
            }
            else
            {
                this.playerControllers[i].gameObject.SetActive(false);
            }
        }
        this.SetPlayerCamsRectFromOverlayRects(newlpc);
        playerscountText.text = "Players set at " + lpc;
    }

    /// <summary>
    /// Reused between calls; entries past the current count keep old values but are not applied.
    /// </summary>
    Rect[] rect = new Rect[4];
    void SetPlayerCamsRectFromOverlayRects(int lpc)
    {
        float my = 0.1f;

        // Viewport units run 0 to 1 from the bottom left; the bottom 10 percent is left free, so
        // height is 0.9.
        float height = 1f - my;

        float width = 1f;
        float paddingLR = 0;

        switch (lpc)
        {
            case 1:
                rect[0] = new Rect(paddingLR, 0, width, height);
                break;
            case 2:
                // With two players, player 1 gets the top band from 0.45 to 0.9 and player 2 the
                // bottom band from 0 to 0.45.
                rect[0] = new Rect(paddingLR, height / 2, width, height / 2);
                rect[1] = new Rect(paddingLR, 0, width, height / 2);
                break;
            case 3:
                // With three players, player 1 spans the full top width and players 2 and 3 split
                // the bottom.
                rect[0] = new Rect(paddingLR, height / 2, width, height / 2);
                rect[1] = new Rect(paddingLR, 0, width / 2, height / 2);
                rect[2] = new Rect(paddingLR + width / 2, 0, width / 2, height / 2);
                break;
            case 4:
                // With four players the screen is split into quadrants: top-left, top-right,
                // bottom-left, bottom-right.
                rect[0] = new Rect(paddingLR, height / 2, width / 2, height / 2);
                rect[1] = new Rect(paddingLR + width / 2, height / 2, width / 2, height / 2);
                rect[2] = new Rect(paddingLR, 0, width / 2, height / 2);
                rect[3] = new Rect(paddingLR + width / 2, 0, width / 2, height / 2);
                break;
        }
        for (int i = 0; i < lpc; i++)
        {
            // Inactive cameras are included, so each of a player's cameras gets the same rect.
            Camera[] cams = playerControllers[i].GetComponentsInChildren<Camera>(true);
            for (int j = 0; j < cams.Length; j++)
            {
                cams[j].rect = rect[i];
            }
        }
    }

    public void BackToMain()
    {
        // Both the live and stored scales are reset so the main menu, build index 0, does not open
        // frozen.
        this.storedTimeScale = Time.timeScale = 1;
        SceneManager.LoadSceneAsync(0);
    }

    public void RestartScene()
    {
        // Restores the live scale so that restarting while paused does not leave the new scene at
        // 0.
        Time.timeScale = storedTimeScale;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void CursorOughtBeLocked(bool locked)
    {
        this.cursorOughtBeLocked = locked;

        // Unlocking happens at once; locking waits until resume when paused, and TogglePause
        // applies it then.
        if (!locked)
        {
            Cursor.lockState = CursorLockMode.None;
        } else
        {
            if (!this.paused)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }
}

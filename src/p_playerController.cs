/*
 * Reads one player's input each frame, from an Xbox controller through XboxCtrlrInput or from
 * mouse and keyboard. It copies that input into the ControlledObj it drives, calls that object's
 * tap hooks, and keeps the player's p_UIandCam HUD up to date. It also lets the player swap
 * machines: holding the left stick shows the choice and the D-pad cycles it, and releasing the
 * stick destroys the current object and spawns the chosen machineWorks prefab in the same place.
 * The saved hull is restored a short time later. Kill and death counts live here, and the HUD
 * reacts to materiel changes through the DamageDealer hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using XboxCtrlrInput;
using System;

public class p_playerController : DamageDealer
{
    public Text henshin;
    /// <summary>
    /// Read by p_UIandCam to choose this player's minimap texture and map icon layer.
    /// </summary>
    public int myint;
    
    CameraPreRender cpr;

    public FCSRoot fcsroot;

    public XboxController ctrl;
    public ControlledObj co;

    /// <summary>
    /// Index into machineWorks of the machine being browsed; a swap only happens when it differs
    /// from currentmachine.
    /// </summary>
    public int selectedmachine;
    public int currentmachine;
    public ControlledObj[] machineWorks;
    /// <summary>
    /// The hull saved at a machine swap, with oughtresethealth and the resethealth countdown
    /// controlling when it is written back.
    /// </summary>
    float hull;
    bool oughtresethealth;
    float resethealth;
    /// <summary>
    /// While true, the stick and trigger values sent to the controlled object are zeroed. OnEnable
    /// clears it.
    /// </summary>
    public bool firingcable;
    public bool mouseKeyboard = false;

    /// <summary>
    /// Look-speed scale at a fully pressed left trigger; with 0.1 and lt at 0.5, the look input is
    /// multiplied by 0.55.
    /// </summary>
    public float maxRsReducOnZoom = 0.1f;
    public float mouseSensitivity = 1f;

    public float lsy;
    public float lsx;
    public float rsy;
    public float rsx;
    public float rt;
    public float lt;
    public bool aPress;
    public bool aHold;
    public bool yPress;
    public bool xPress;
    public bool dUpPress;
    public bool dDnPress;
    public bool dLfPress;
    public bool dRtPress;
    public bool selectHold;
    public bool lStickRelease;
    public bool lStickHold;
    public bool rbPress;
    public bool lbPress;
    public bool rbHold;
    public bool lbHold;

    /// <summary>
    /// Only written by ReturnZeroToOneAsNegOneToPosOne.
    /// </summary>
    float zoom;
    Color c;

    public m_Mech mechMover;

    public int score;
    public int killcount;
    public int deathcount;

    public ColorSchemes colorSchema;

    /// <summary>
    /// Reached when a ControlledObj links itself through LinkToDamageDealer.
    /// </summary>
    public override void LinkControlledObject(ControlledObj newco)
    {
        SetupControlledObj(newco);
    }

    void Awake()
    {
        cpr = GetComponentInChildren<CameraPreRender>();
        henshin.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the UI, including an inactive one, and refreshes the score text. It makes the object's
    /// first d_Materiel report to this player, refills it and shows its hull, and points the camera
    /// rig at camMount. It then looks up the mech mover under the object and the fire control and
    /// colour schemes under this player. Each of these lookups is used without a null check.
    /// </summary>
    void SetupControlledObj(ControlledObj newco)
    {
        UIandCam = GetComponentInChildren<p_UIandCam>(true);
        UIandCam.SwitchOver();
        string s = "K:" + killcount.ToString() + "/D:" + deathcount.ToString();
        UIandCam.SetScoreText(s);
        co = newco;
        materiel = co.GetComponentInChildren<d_Materiel>();
        materiel.thisMaterielDamageDealer = this;
        materiel.FullHealth();
        UIandCam.ReflectIntegrity(materiel);
        UIandCam.SetTarget(co.camMount);
        mechMover = co.GetComponentInChildren<m_Mech>();
        fcsroot = GetComponentInChildren<FCSRoot>();
        fcsroot.checkTarget = true;
        colorSchema = GetComponentInChildren<ColorSchemes>();
    }

    void Start()
    {
    }

    private void OnEnable()
    {
        firingcable = false;
    }

    void Update()
    {
        // Start toggles pause, while B can only unpause. Both run before the null check, so they
        // work with no controlled object, and both read ctrl even in mouse-and-keyboard mode.
        if (XCI.GetButtonDown(XboxButton.Start, ctrl))
        {
            g_GameManager.gm.TogglePause();
        }

        if (XCI.GetButtonDown(XboxButton.B, ctrl))
        {
            if(Time.timeScale == 0)
                g_GameManager.gm.TogglePause();
        }

        if (co == null)
            return;

        // After a machine swap, waits resethealth seconds, then copies the saved hull into every
        // d_Materiel under the object, including inactive ones, and refreshes the HUD. A saved
        // hull of exactly 0 skips the restore.
        if (oughtresethealth)
        {
            resethealth -= Time.deltaTime;
            if (resethealth <= 0)
            {
                oughtresethealth = false;
                if (hull != 0)
                {
                    foreach (d_Materiel d in co.GetComponentsInChildren<d_Materiel>(true))
                    {
                        d.hull = hull;
                    }
                    materiel.hull = hull;
                    callMaterielChange(materiel);
                }
            }
        }

        // Uses the lt stored on the previous frame, because this frame's value is read further
        // down.
        UIandCam.Zoom(lt);

        // Shrinks look speed as the trigger zooms in; lt at 0 keeps full speed and lt at 1 gives
        // maxRsReducOnZoom.
        float reducerBasedOnZoom = Mathf.Lerp(1f, maxRsReducOnZoom, lt);

        if (firingcable)
        {
            // The object gets zero movement and look input, while this player's own fields keep
            // their last values.
            co.rsy = co.rsx = co.rt = co.lt = co.lsx = co.lsy = 0f;
        }
        else
        {
            if (mouseKeyboard)
            {
                // Opposite keys cancel out, so holding A and D together gives 0.
                lsx = 0;
                if (Input.GetKey(KeyCode.A))
                {
                    lsx--;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    lsx++;
                }

                lsy = 0;
                if (Input.GetKey(KeyCode.W))
                {
                    lsy++;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    lsy--;
                }

                // Left Control gives a light throttle of 0.1 and takes priority over Left Shift's
                // full 1.
                rt = 0;
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    rt = 0.1f;
                }
                else if (Input.GetKey(KeyCode.LeftShift))
                {
                    rt = 1f;
                }

                // The scroll wheel moves the left trigger value up or down, and it stays there
                // clamped to 0..1; a controller trigger, by contrast, returns to 0 when released.
                lt = Mathf.Clamp01(lt + Input.GetAxis("Mouse ScrollWheel"));

                rsy = Input.GetAxis("Mouse Y") * mouseSensitivity * reducerBasedOnZoom;
                rsx = Input.GetAxis("Mouse X") * mouseSensitivity * reducerBasedOnZoom;
            }
            else
            {
                lsy = XCI.GetAxis(XboxAxis.LeftStickY, ctrl);
                lsx = XCI.GetAxis(XboxAxis.LeftStickX, ctrl);
                rt = XCI.GetAxis(XboxAxis.RightTrigger, ctrl);
                lt = XCI.GetAxis(XboxAxis.LeftTrigger, ctrl);
                rsy = XCI.GetAxis(XboxAxis.RightStickY, ctrl) * reducerBasedOnZoom;
                rsx = XCI.GetAxis(XboxAxis.RightStickX, ctrl) * reducerBasedOnZoom;
            }

            co.lsy = lsy;
            co.lsx = lsx;
            co.rsy = rsy;
            co.rsx = rsx;
            co.rt = rt;
            co.lt = lt;
        }

        // Buttons are read even while firingcable is set, so taps still reach the object.
        if (mouseKeyboard)
        {
            lStickRelease = Input.GetKeyUp(KeyCode.RightShift);
            lStickHold = Input.GetKey(KeyCode.RightShift);
            selectHold = Input.GetKey(KeyCode.Q);
            aPress = Input.GetKeyDown(KeyCode.Space);
            aHold = Input.GetKey(KeyCode.Space);
            xPress = Input.GetKeyDown(KeyCode.R);
            yPress = Input.GetKeyDown(KeyCode.F);
            rbPress = Input.GetMouseButtonDown(0);
            lbPress = Input.GetMouseButtonDown(1);
            rbHold = Input.GetMouseButton(0);
            lbHold = Input.GetMouseButton(1);
            dUpPress = Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.UpArrow);
            dDnPress = Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.DownArrow);
            dLfPress = Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.LeftArrow);
            dRtPress = Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.RightArrow);
        }
        else
        {
            lStickRelease = XCI.GetButtonUp(XboxButton.LeftStick, ctrl);
            lStickHold = XCI.GetButton(XboxButton.LeftStick, ctrl);
            selectHold = XCI.GetButton(XboxButton.Back, ctrl);
            aPress = XCI.GetButtonDown(XboxButton.A, ctrl);
            aHold = XCI.GetButton(XboxButton.A, ctrl);
            xPress = XCI.GetButtonDown(XboxButton.X, ctrl);
            yPress = XCI.GetButtonDown(XboxButton.Y, ctrl);
            rbPress = XCI.GetButtonDown(XboxButton.RightBumper, ctrl);
            lbPress = XCI.GetButtonDown(XboxButton.LeftBumper, ctrl);
            rbHold = XCI.GetButton(XboxButton.RightBumper, ctrl);
            lbHold = XCI.GetButton(XboxButton.LeftBumper, ctrl);
            dUpPress = XCI.GetDPadDown(XboxDPad.Up, ctrl);
            dDnPress = XCI.GetDPadDown(XboxDPad.Down, ctrl);
            dLfPress = XCI.GetDPadDown(XboxDPad.Left, ctrl);
            dRtPress = XCI.GetDPadDown(XboxDPad.Right, ctrl);
        }

        co.HoldSelect = selectHold;

        // Releasing the left stick ends browsing. If a different machine was chosen, it replaces
        // the current one at the same position, keeping pitch and yaw but dropping roll.
        if (lStickRelease)
        {
            if (currentmachine != selectedmachine)
            {
                Vector3 s = co.transform.position;
                Vector3 r = co.transform.rotation.eulerAngles;
                r.z = 0;
                hull = materiel.hull;
                oughtresethealth = true;
                resethealth = 0.05f;
                // Unity delays Destroy until the end of the frame, so co still refers to a live
                // object for the rest of this Update.
                Destroy(co.gameObject);
                // The new machine is spawned as a child of this player.
                ControlledObj newco = Instantiate(machineWorks[selectedmachine], this.transform);
                newco.gameObject.SetActive(true);
                newco.transform.position = s;
                newco.transform.rotation = Quaternion.Euler(r);
                currentmachine = selectedmachine;
                fcsroot = newco.GetComponentInChildren<FCSRoot>();
                colorSchema = newco.GetComponentInChildren<ColorSchemes>();
                colorSchema.GetMeshRenderers();
            }
            henshin.gameObject.SetActive(false);
        }

        // With Select held, Y toggles the health display, and each held bumper switches the colour
        // scheme on every frame it stays down.
        if (selectHold)
        {
            if (yPress)
            {
                cpr.ToggleHealthDisplayVisibility();
            }
            if (colorSchema != null)
            {
                if (rbHold)
                {
                    colorSchema.SwitchScheme(true);
                }
                if (lbHold)
                {
                    colorSchema.SwitchScheme(false);
                }
            }
        }
        
        // While the left stick is held, the chosen name is shown and D-pad left and right cycle
        // the choice with wrap-around: left from 0 goes to the last machine, and right from the
        // last goes back to 0. Taps are not forwarded to the object in this state.
        if (lStickHold)
        {
            henshin.text = machineWorks[selectedmachine].name;
            henshin.gameObject.SetActive(true);
            if (dLfPress)
            {
                selectedmachine--;
            }
            if (dRtPress)
            {
                selectedmachine++;
            }
            if (selectedmachine < 0)
            {
                selectedmachine = machineWorks.Length - 1;
            }
            if (selectedmachine > machineWorks.Length - 1)
            {
                selectedmachine = 0;
            }
        }
        else
        {
            if (aPress)
            {
                co.TapA();
            }
            // Held states are copied every frame, so the object also sees the release.
            co.A = aHold;
            if (yPress)
            {
                co.TapY();
            }
            if (xPress)
            {
                co.TapX();
            }
            if (rbPress)
            {
                co.TapRB();
            }
            co.bumpR = rbHold;
            if (lbPress)
            {
                co.TapLB();
            }
            co.bumpL = lbHold;
            if (dUpPress)
            {
                co.TapDPadU();
            }
            if (dRtPress)
            {
                co.TapDPadR();
            }
            if (dLfPress)
            {
                co.TapDPadL();
            }
            if (dDnPress)
            {
                co.TapDPadD();
            }
        }

        // Once the object is dead, A also respawns it; the same press still goes to TapA above
        // unless the left stick is held.
        if (co.dead)
        {
            if (aPress)
            {
                co.Respawn();
            }
        }
    }

    /// <summary>
    /// Both branches compute (input - 0.5) / 0.5, mapping (0, 1] onto (-1, 1]; for example, 0.25
    /// gives -0.5 and 0.75 gives 0.5. An input of 0 or less gives 0.
    /// </summary>
    float ReturnZeroToOneAsNegOneToPosOne(float input)
    {
        if (input > 0)
        {
            if (input > 0.5)
            {
                zoom = (input - 0.5f) / 0.5f;
            }
            else
            {
                zoom = -(input - 0.5f) / -0.5f;
            }
        }
        else
        {
            zoom = 0f;
        }
        return zoom;
    }

    /// <summary>
    /// Refreshes the HUD on the fixed step. Fuel is rounded to a whole number, the UI rig copies
    /// the object's position and angles, and the target distance is shown to two decimals.
    /// </summary>
    void FixedUpdate()
    {
        if (co != null)
        {
            UIandCam.SetFuelText(Mathf.RoundToInt(co.fuel));
            UIandCam.currspeedText.text = co.currSpeedAsString;

            UIandCam.transform.position = co.transform.position;
            UIandCam.transform.eulerAngles = co.transform.eulerAngles;

            UIandCam.distToTarget.text = Math.Round(fcsroot.currTargetDist, 2) + "m";
        }

        // When the dash is ready, the count shows the full delay; otherwise it shows the time
        // remaining. Math.Round rounds halves to even, so 2.6 shows 3 and 2.5 shows 2.
        if (mechMover)
        {
            UIandCam.dashtoggle.isOn = mechMover.dashavailable;
            if(mechMover.dashdelayremaining <= 0)
            {
                UIandCam.dashcount.text = mechMover.dashdelay.ToString();
            }
            else
            {
                UIandCam.dashcount.text = Math.Round(mechMover.dashdelayremaining, 0).ToString();
            }
        }

        // The crosshair turns red for a hostile target, green for an ally, and white otherwise.
        switch (fcsroot.targetInSights)
        {
            case FCSRoot.TargetInSights.neutral:
                c = Color.white;
                break;
            case FCSRoot.TargetInSights.hostile:
                c = Color.red;
                break;
            case FCSRoot.TargetInSights.ally:
                c = Color.green;
                break;
            default:
                c = Color.white;
                break;
        }

        UIandCam.crosshair.color = c;
    }

    /// <summary>
    /// If no UI is assigned yet, this logs a message and returns.
    /// </summary>
    public void SwitchFuelDrainActive(bool active)
    {
        if (UIandCam == null)
        {
            print("huh");
            return;
        }
        UIandCam.ToggleFuelText(active);
    }

    /// <summary>
    /// A friendly kill is logged as an error and not counted; the score text is refreshed either
    /// way.
    /// </summary>
    public override void YouKilled(bool friendlyfire)
    {
        if (friendlyfire)
        {
            Debug.LogError("Betrayal!");
        }
        else
        {
            killcount++;
        }
        string s = "K:" + killcount.ToString() + "/D:" + deathcount.ToString();
        UIandCam.SetScoreText(s);
    }

    /// <summary>
    /// Counts the death, hides this player's map icon and switches the HUD to its death view.
    /// </summary>
    public override void YouDied()
    {
        deathcount++;
        string s = "K:" + killcount.ToString() + "/D:" + deathcount.ToString();
        UIandCam.SetScoreText(s);
        UIandCam.mymapicon.SetActive(false);
        UIandCam.OnDeath(true);
    }

    public override void YouRespawned()
    {
        UIandCam.OnDeath(false);
    }

    void ResetKills()
    {
        killcount = 0;
    }

    public void SwitchView(bool incockpit)
    {
        UIandCam.SwitchCockpitView(incockpit);
    }

    /// <summary>
    /// The damage overlays stack at quarter thresholds; with maxhull 100 and hull 40, dmg1 and dmg2
    /// show but dmg3 does not. The change is then passed to the controlled object.
    /// </summary>
    public override void callMaterielChange(d_Materiel m)
    {
        UIandCam.ReflectIntegrity(m);
        UIandCam.dmg1.SetActive(m.hull < (m.maxhull*3/4));
        UIandCam.dmg2.SetActive(m.hull < (m.maxhull*2/4));
        UIandCam.dmg3.SetActive(m.hull < (m.maxhull*1/4));
        co.ReflectDamage(m);
    }

    /// <summary>
    /// An index of 5 selects mouse and keyboard with the cursor locked; any other value is cast to
    /// the XboxController to read.
    /// </summary>
    public void SetController(int i)
    {
        if (i == 5)
        {
            mouseKeyboard = true;
            g_GameManager.gm.CursorOughtBeLocked(true);
        }
        else
        {
            mouseKeyboard = false;
            g_GameManager.gm.CursorOughtBeLocked(false);
            ctrl = (XboxController)i;
        }
    }

    public void Reset()
    {

    }
}

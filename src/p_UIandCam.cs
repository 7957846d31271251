/*
 * Drives a player's cameras and HUD. It keeps the camera rig on a follow target, sets the field of
 * view for zoom, fills HUD texts and toggles, and picks a minimap render texture. It also runs two
 * overlay effects on one shared Image, blindScreen. The blind effect is a white fill that holds
 * for a set time and then fades out; the shock effect is a black fill that holds until Unshock is
 * called and then fades over blackscreenrecoverydura seconds. Both fades advance in FixedUpdate,
 * and the white fade waits while the black screen is up, so the two do not fight over the Image's
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class p_UIandCam : MonoBehaviour {
    public Camera[] cams;
    public Transform camarrayT;

    private Transform rotObj;
    public Transform followTarget;
    public GameObject reticle;

    public float zoomMax = 15f;
    public float zoomrate = 10;
    private float zoom;
    private float zoomBase;
    public GameObject cockpitCanvas;
    public GameObject cockpitGraphic;
    public GameObject cockpitGraphicBroken;
    public Text distToTarget;
    public GameObject dmg1;
    public GameObject dmg2;
    public GameObject dmg3;
    public Text currspeedText;
    public Toggle dashtoggle;
    public Text dashcount;
    public Text scoreText;
    public Text ObjectiveText;
    public Text hullText;
    public Toggle chambered;
    public Text weptext;
    public Text fuelText;

    public RenderTexture[] minimaps;
    public RawImage minimapimage;
    public Camera uavcam;
    public GameObject mymapicon;

    public bool blinded = false;
    public float blindDuration = 0;

    public bool recovering;
    public float blindRecoveryProgress;
    public float blindRecoverRate = 1f;

    public Image blindScreen;
    public Color blindColor = Color.white;

    /// <summary>
    /// This timer only turns shockShowing off. The black fill itself stays until Unshock starts its
    /// fade.
    /// </summary>
    public float shockduration = 0; // how long the screen is black
    public bool shockShowing;

    public bool blackscreen;
    public bool recoveringblackscreen;

    public GameObject shockObject;

    /// <summary>
    /// Seconds spent so far fading the black screen; the fade is complete when this reaches
    /// blackscreenrecoverydura.
    /// </summary>
    private float blackscreenrecoveryprogress;
    private float blackscreenrecoverydura = 1f;
    private Color blackColor = Color.black;

    public Image crosshair;

    void Awake()
    {
        // The search includes inactive cameras. cams[0] sets the base field of view, and Zoom and
        // ResetZoom also write to cams[1], so at least two cameras are expected.
        cams = this.GetComponentsInChildren<Camera>(true);
        zoomBase = zoom = cams[0].fieldOfView;
        // Activates the parents of the damage overlays and cockpit graphic, so later SetActive
        // calls on the children show up. The cockpit graphic itself starts hidden.
        dmg1.transform.parent.gameObject.SetActive(true);
        cockpitGraphic.transform.parent.gameObject.SetActive(true);
        cockpitGraphic.SetActive(false);
        SetCountText(0);
        ObjectiveText.text = "";
        blindScreen.gameObject.SetActive(true);
        Unblind();
    }

    void Start()
    {
        // Needs a p_playerController on this object or a parent; its myint selects the minimap.
        SetMiniMap(GetComponentInParent<p_playerController>().myint);
    }

    void FixedUpdate()
    {
        RecoverBlinded();
        RecoverShocked();
    }

    public void SetTarget(Transform newtarget)
    {
        followTarget = newtarget;
    }

	/// <summary>
	/// Runs after objects have moved this frame, so the rig copies the target's final pose. With no
	/// target, the rig stays where it was.
	/// </summary>
	void LateUpdate () {

        if (followTarget == null)
            return;

        camarrayT.position = followTarget.position;
        camarrayT.rotation = followTarget.rotation;
    }

    /// <summary>
    /// val is expected in 0..1, and Lerp clamps anything outside that range. 0 gives the base field
    /// of view and 1 gives zoomMax; for example, a base of 60 with val 0.5 gives 37.5.
    /// </summary>
    public void Zoom(float val)
    {
        zoom = Mathf.Lerp(zoomBase, zoomMax, val);
        cams[0].fieldOfView = zoom;
        cams[1].fieldOfView = zoom;
    }

    void ResetZoom()
    {
        zoom = zoomBase;
        cams[0].fieldOfView = zoomBase;
        cams[1].fieldOfView = zoomBase;
    }

    public void SwitchCockpitView(bool active)
    {
        cockpitGraphic.SetActive(active);
    }

    /// <summary>
    /// On death, shows the broken cockpit and hides the canvas and reticle; on respawn it does the
    /// reverse. Either way it hides the damage overlays and removes any blind.
    /// </summary>
    public void OnDeath(bool died)
    {
        cockpitCanvas.SetActive(!died);
        reticle.SetActive(!died);
        cockpitGraphicBroken.SetActive(died);
        dmg1.SetActive(false);
        dmg2.SetActive(false);
        dmg3.SetActive(false);
        Unblind();
    }

    /// <summary>
    /// A score of 5 or more also puts the win message in the objective text.
    /// </summary>
    void SetCountText(int score)
    {
        scoreText.text = "Count: " + score.ToString();
        if(score >= 5)
        {
            ObjectiveText.text = "YOU WIN!";
        }
    }

    /// <summary>
    /// Hides the objective text and shows the score and hull texts instead; p_playerController
    /// calls this when it sets up a controlled object.
    /// </summary>
    public void SwitchOver()
    {
        scoreText.gameObject.SetActive(true);
        hullText.gameObject.SetActive(true);
        ObjectiveText.gameObject.SetActive(false);
    }

    public void ReflectIntegrity(d_Materiel m)
    {
        // Rounds the hull to a whole number and shows the maximum as stored; for example, 72.6 of
        // 100 reads "Hull:73/100".
        hullText.text = "Hull:" + Mathf.RoundToInt(m.hull) + "/" + m.maxhull;
    }

    public void SetScoreText(string s)
    {
        scoreText.text = s;
    }

    public void ToggleChambered(bool ya)
    {
        chambered.isOn = ya;
    }

    public void ChangeWepText(string s)
    {
        weptext.text = s;
    }

    public void SetFuelText(int fuel)
    {
        fuelText.text = "Fuel:" + fuel;
    }

    public void ToggleFuelText(bool active)
    {
        fuelText.gameObject.SetActive(active);
    }

    /// <summary>
    /// Player i uses minimaps[i - 1], and its map icon goes on layer i + 9; for example, player 2
    /// gets minimaps[1] and layer 11. Index 0 is treated as 1, so i must lie between 0 and
    /// minimaps.Length.
    /// </summary>
    public void SetMiniMap(int i)
    {
        if (i == 0)//you would set to 0 in offline mode
            i++;
        RenderTexture newadd = minimaps[i - 1];
        this.uavcam.targetTexture = newadd;
        minimapimage.texture = newadd;
        int myLayer = i + 9;
        mymapicon.layer = myLayer;
    }

    /// <summary>
    /// Restarts the blind at full white for time seconds and cancels any fade in progress. The
    /// Image colour is set at once.
    /// </summary>
    public void Blinded(float time)
    {
        blindColor = Color.white;
        blindScreen.color = blindColor;
        blindDuration = time;
        blinded = true;
        recovering = false;
    }

    /// <summary>
    /// First counts down the hold, then fades the alpha linearly over blindRecoverRate seconds;
    /// with a rate of 1, alpha is 0.75 at 0.25 s into the fade.
    /// </summary>
    public void RecoverBlinded()
    {
        if (blinded)
        {
            blindDuration -= Time.deltaTime;
            if (blindDuration <= 0)
            {
                blinded = false;
                recovering = true;
                blindRecoveryProgress = 0;
            }
        }

        // The fade waits while the black screen owns the Image, though the hold timer above keeps
        // counting.
        if (!blackscreen)
        {
            if (recovering)
            {
                blindRecoveryProgress += Time.deltaTime;
                blindColor.a = 1f - blindRecoveryProgress / blindRecoverRate;
                blindScreen.color = blindColor;
                if (blindRecoveryProgress >= blindRecoverRate)
                {
                    Unblind();
                }
            }
        }
    }

    public void Unblind()
    {
        blinded = false;
        recovering = false;
        blindScreen.color = Color.clear;
    }

    /// <summary>
    /// The black screen's alpha only starts falling once Unshock has set recoveringblackscreen.
    /// </summary>
    public void RecoverShocked()
    {
        if (shockShowing)
        {
            shockduration -= Time.deltaTime;
            if (shockduration <= 0)
            {
                shockShowing = false;
            }
        }

        if (blackscreen)
        {
            if (recoveringblackscreen)
            {
                blackscreenrecoveryprogress += Time.deltaTime;
                blackColor.a = 1f - blackscreenrecoveryprogress / blackscreenrecoverydura;
                blindScreen.color = blackColor;
                if (blackscreenrecoveryprogress >= blackscreenrecoverydura)
                {
                    blackscreen = recoveringblackscreen = false;
                    // When the black fade ends, the Image returns to the white overlay if a blind
                    // is still holding or fading; otherwise it becomes clear.
                    blindScreen.color = (blinded || recovering) ? blindColor : Color.clear;
                }
            }
        }
    }

    /// <summary>
    /// Covers the screen in opaque black and resets the fade progress. The screen stays black until
    /// Unshock is called.
    /// </summary>
    public void Shocked()
    {
        shockShowing = true;
        shockduration = 1f;
        blackColor = Color.black;
        blindScreen.color = blackColor;
        blackscreenrecoveryprogress = 0;
        blackscreen = true;
        recoveringblackscreen = false;
    }

    public void Unshock()
    {
        recoveringblackscreen = true;
    }

    /// <summary>
    /// Enabling clears any blind and starts fading out any black screen that is showing.
    /// </summary>
    void OnEnable()
    {
        Unblind();
        Unshock();
    }
}

/*
 * Drives a melee blade through an Animator and three visual states. Update feeds the trigger into
 * the animator's Slash flag, and wepSetActive sets Draw. Awake hands this object to the animator's
 * EventCaller, and AttachBlade, BladeReadied and BladeReadying are public entry points.
 * SetBladeState toggles the cold, warm and hot objects. Only the hot state enables the
 * anti-materiel damage and the map marker that FixedUpdate keeps aligned with the blade. Status
 * text and chambered state reach the DamageDealer only while the weapon is selected.
 */
using UnityEngine;

public class d_wep_Blade : d_wep_Melee {

	public Animator anim;
	public Transform shoulderRot;
	public float animSpeed = 1;
	public Transform hand;
	public Transform holster;

	public Transform blade;
	[SerializeField] public GameObject cold;
	[SerializeField] public GameObject warm;
	[SerializeField] public GameObject hot;
	public d_antiMateriel am;

	public bool lookat = true;

	public Vector3 attachangle = new Vector3(0,90,0);

	public bool duelies;
	public Vector3 shoulLRot;
	public Transform shoulLMidlink;
	public Vector3 mainshoulRot;
	public Transform altWep;
	public Transform altHolster;
	public Transform altHand;

	public GameObject blademapobj;

	public enum BladeState { cold, warm, hot }
	public BladeState bladestate = BladeState.cold;

	public override void ResetWep() {
		triggersDown = false;
		releasedTrigger = true;
		AttachBlade(false);
		anim.SetTrigger("Reset");
		SetBladeState(BladeState.cold);
	}

	void Awake() {
		if (duelies) {
			shoulLRot = shoulLMidlink.localEulerAngles;
		}
		// Rest rotations are cached so AttachBlade can restore the shoulders when the blade is
		// holstered.
		mainshoulRot = shoulderRot.localEulerAngles;
		myDamageDealer = GetComponentInParent<DamageDealer>();
		// true lets the lookup succeed even if hot is inactive.
		am = hot.GetComponentInChildren<d_antiMateriel>(true);
		am.damagedealer = myDamageDealer;
		am.sustained = true;
		EventCaller ec = anim.GetComponent<EventCaller>();
		ec.wb = this;
		// SetBladeState(cold) inside ResetWep returns early while bladestate is already cold, so
		// the cold, warm and hot objects keep their scene states here.
		ResetWep();
		anim.speed = animSpeed;
	}

	void Update() {
		if(selected) {
			anim.SetBool("Slash", triggersDown);
		}
	}
	void FixedUpdate() {
		// The marker follows the blade only while damage is active. Only yaw is copied, so the
		// marker lies flat.
		if (!am.active) {return;}
		blademapobj.transform.position = blade.position;
		blademapobj.transform.eulerAngles = new Vector3(0,blade.eulerAngles.y,0);
	}

	public override void LookAtTarget(Transform target) {
		if (lookat) {
			shoulderRot.LookAt(target);
		}
	}

	public void AttachBlade(bool inhand) {
		if (inhand) {
			blade.SetParent(hand);
			blade.localEulerAngles = attachangle;
			blade.localPosition = Vector3.zero;
		} else {
			blade.SetParent(holster);
			// The chained assignment zeroes both local rotation and position.
			blade.localPosition = blade.localEulerAngles = Vector3.zero;
			rechambered = true;
			if (duelies) {
				shoulLMidlink.localEulerAngles = shoulLRot;
				if (altWep) {
					altWep.transform.SetParent(altHand);
					altWep.localPosition = Vector3.zero;
					altWep.localEulerAngles = Vector3.zero;
				}
			}
			// Holstering turns aiming off and snaps the shoulder back to its cached rotation;
			// wepSetActive(true) turns lookat back on.
			lookat = false;
			shoulderRot.localEulerAngles = mainshoulRot;
		}
	}

	public override void wepSetActive(bool active) {
		selected = active;
		if (!active) {
			anim.SetBool("Slash", false);
		}
		if (selected) {
			anim.SetBool("Draw", true);
			if (duelies) {
				shoulLMidlink.localEulerAngles = Vector3.zero;
				if (altWep) {
					altWep.transform.SetParent(altHolster);
					altWep.localPosition = Vector3.zero;
					altWep.localEulerAngles = Vector3.zero;
				}
			}
			lookat = true;
		} else {
			triggersDown = false;
			releasedTrigger = true;
			anim.SetBool("Draw", false);
		}
	}

	public void BladeReadied() {
		ChangeWepText(wepName + ":Readied");
		ToggleChambered(true);
	}
	public void BladeReadying() {
		ChangeWepText(wepName + ":Readying");
	}

	public override void ReloadAction() {
	}

	public void SetBladeState(BladeState newstate) {
		// Requesting the current state does nothing, so no status text is re-sent.
		if (newstate == bladestate) {return;}
		if (newstate == BladeState.hot) {
			bladestate = BladeState.hot;
			am.active = true;
			blademapobj.SetActive(true);
			ChangeWepText(wepName + ":Engaged");
			cold.SetActive(false);
			warm.SetActive(false);
			hot.SetActive(true);
			// Entering hot clears chambered; BladeReadied sets it again.
			ToggleChambered(false);
		} else {
			// Any non-hot state disables damage and the marker; the warm and cold branches below
			// then set the visuals.
			am.active = false;
			blademapobj.SetActive(false);
		}
		if (newstate == BladeState.warm) {
			bladestate = BladeState.warm;
			ChangeWepText(wepName + ":Active");
			cold.SetActive(false);
			warm.SetActive(true);
			hot.SetActive(false);
		}
		if (newstate == BladeState.cold) {
			bladestate = BladeState.cold;
			ChangeWepText(wepName + ":Inactive");
			cold.SetActive(true);
			warm.SetActive(false);
			hot.SetActive(false);
		}


	}

	private void ChangeWepText(string s) {
		wepState = s;
		if (selected) {
			myDamageDealer.callWepChange(this);
		}
	}
	private void ToggleChambered(bool rechambered) {
		this.rechambered = rechambered;
		if (selected) {
			myDamageDealer.UIandCam.ToggleChambered(rechambered);
		}
	}
}

/*
 * Runs a cable weapon that extends a bauble, shocks nearby ControlledObjs and retracts. Its cycle
 * goes from readied to firing when the trigger is held. Firing switches to retracting at full
 * range or on touching a collider outside its own hierarchy. Once fully retracted it enters
 * cooldown, then returns to readied. Update only starts firing; FixedUpdate advances length, which
 * SetBaublePosition applies as the cable's z scale and the bauble's local z. Each firing step
 * tests a sphere at shockPosition and shocks each distinct ControlledObj found other than the
 * owner's.
 */
using System.Collections.Generic;
using UnityEngine;

public class d_wep_Cable : d_wep_Melee {

	public Transform bauble;
	public Transform cable;
	public enum CableState { readied, firing, retracting, cooldown }
	public CableState cableState;
	public float extensTime = 1f;
	public float retractTime = 0.5f;
	public float timeCounter;
	public float cooldown = 5;
	public float range = 5;
	public float shockradius = 0.2f;
	public float shockDuration = 3f;
	public float flashDuration = 1f;
	public float currFlashDuration;
	public Transform spawn;
	public bool lookat = true;

	Vector3 cableLength = Vector3.one;
	float length = 0;
	public Transform shockPosition;
	public GameObject shockObject;
	public List<ControlledObj> cos = new List<ControlledObj>();
	bool shocking;
	p_playerController pc;
	Vector3 baublePos;

	ControlledObj myCO;
	public LayerMask layerMask;
	public GameObject mainCable;
	public GameObject retractCable;
	void FlashShock(bool active) {
		if (active) {
			GameObject flash = Instantiate(shockObject, shockObject.transform.position, shockObject.transform.rotation);
			flash.SetActive(true);
			Destroy(flash, flashDuration);
		}
	}

	void Awake() {
		myDamageDealer = GetComponentInParent<DamageDealer>();
		pc = GetComponentInParent<p_playerController>();
		myCO = GetComponentInParent<ControlledObj>();
		ResetWep();
		SwitchCables(true);
	}
	public override void ResetWep() {
		triggersDown = false;
		releasedTrigger = true;
		length = 0;
		SetBaublePosition();
	}

	public void SetBaublePosition() {
		// x and y of the scale stay 1 and the bauble's x and y stay 0; only z tracks length.
		cableLength.z = length;
		cable.localScale = cableLength;
		baublePos.z = length;
		bauble.transform.localPosition = baublePos;
	}

	void CheckShockRadius() {
		ControlledObj hitIt = null;
		bool bummer = false;
		// cos is rebuilt on each call, so a target still inside the sphere on the next step is
		// shocked again.
		cos = new List<ControlledObj>();
		Collider[] colls = Physics.OverlapSphere(shockPosition.position, shockradius, layerMask, QueryTriggerInteraction.Ignore);
		for(int i = 0; i < colls.Length; i++) {
			// Any collider outside this weapon's own hierarchy ends the extension once the shocks
			// below are applied, even one with no ControlledObj.
			if (colls[i].transform.root != transform.root) {
				bummer = true;
			}
			ControlledObj co = colls[i].GetComponentInParent<ControlledObj>();
			hitIt = co;
			if (co != null && hitIt != myCO) { //not casting ray on player
				// Contains stops an object with several colliders in range from being shocked more
				// than once per check.
				if (!cos.Contains(hitIt)) {
					cos.Add(hitIt);
				}
			}
		}
		if (cos.Count > 0) {
			for(int i = 0; i < cos.Count; i++) {
				cos[i].GetShocked(shockDuration);
				p_playerController pc;
				// Player-controlled targets also get the shock shown on their UI.
				if ((pc = cos[i].GetComponentInParent<p_playerController>()) != null) {
					pc.UIandCam.Shocked();
				}
			}
		}
		if (bummer) {
			FlashShock(true);
			BeginRetraction();
		}
	}

	void SwitchCables(bool main) {
		mainCable.SetActive(main);
		retractCable.SetActive(!main);
	}

	void BeginRetraction() {
		timeCounter = 0;
		cableState = CableState.retracting;
		ChangeWepText(wepName + ":Retracting");
		SwitchCables(false);
	}
	void BeginCooldown() {
		// Cooldown counts timeCounter down from cooldown; Readied resets it to 0.
		timeCounter = cooldown;
		cableState = CableState.cooldown;
		SwitchCables(true);
	}
	void Readied() {
		timeCounter = 0;
		cableState = CableState.readied;
		ChangeWepText(wepName + ":Ready");
	}

	/// <summary>
	/// Re-enabling puts the cable in readied even mid-cycle and hides the shock template.
	/// </summary>
	void OnEnable() {
		Readied();
		shocking = false;
		shockObject.SetActive(false);
	}
	void Update() {
		if(selected) {
			if (cableState == CableState.readied) {
				if (triggersDown) {
					cableState = CableState.firing;
					ChangeWepText(wepName + ":Deployed");
				}
			}
		}
	}

	void FixedUpdate() {
		
		if (cableState == CableState.firing) {
			// Example: with range 5 and extensTime 1, length grows 5 units per second, so after
			// 0.5 s the cable is scaled to z 2.5.
			length += (range / extensTime) * Time.deltaTime;
			SetBaublePosition();
			CheckShockRadius();
			if(length >= range){
				BeginRetraction();
			}
		} else if (cableState == CableState.retracting) {
			// With range 5 and retractTime 0.5, retraction runs at 10 units per second. Clamping
			// at 0 keeps the scale from going negative.
			length -= (range / retractTime) * Time.deltaTime;
			if (length < 0f) {
				length = 0f;
			}
			SetBaublePosition();
			if(length <= 0f){
				BeginCooldown();
			}
		} else if (cableState == CableState.cooldown) {
			timeCounter -= Time.deltaTime;
			// The countdown shown is rounded, so 4.6 seconds left displays as 5.
			ChangeWepText(wepName + "-Reloading:" + Mathf.RoundToInt(timeCounter));
			if(timeCounter <= 0){
				Readied();
			}
		} 
		FlashShock(false);
		
	}
	

	public override void LookAtTarget(Transform target) {
		if (selected && lookat) {
			spawn.LookAt(target);
		}
	}

	public override void ReloadAction() {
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
	public override void wepSetActive(bool active) {
		// On deselect the aim is reset to the parent's rotation. Re-sending the current text
		// updates the UI when selected.
		base.wepSetActive(active);
		if (!active) {
			spawn.rotation = transform.parent.rotation;
		}
		ChangeWepText(wepState);
	}
}

/*
 * Implements a projectile gun with magazine, rechamber and reload timing. Fire checks rechambered
 * and currAmmo. FireRound then takes rounds from ProjectilePool, ejects a shell, plays audio,
 * applies recoil and decrements ammo, starting a reload when the magazine is empty. FixedUpdate
 * counts the rechamber delay down. Update drives firing and the reload countdown, and with
 * autoTrigger latches the trigger and tops up one round per remagRate from the reserve. Looping
 * audio stops on release, reload and pause, and resumes after pause if it was playing.
 */
using System.Linq;
using UnityEngine;

public class d_wep_Gun : Weapon {

	[SerializeField] public Transform Spawn;
	[SerializeField] public Rigidbody projectile;
	[SerializeField] public Rigidbody Shell;
	public Transform ejectPort;
	public float velomod = 1;
	public float ejectForce = 5;
	public float ejectvarianc = 0.5f;
	public float rechamberingRate = 0.1f;
	private float rechamberingProgress = 0f;

	public int currAmmo;
	public float remagRate;
	private float remagProgress;
	public bool remagging;
	public int magsize;
	public int magcount;
	public int internalmagcount;

	public Transform recoiler;
	public float kickUpside = 0.5f;
	public float kickSideways = 0.5f;

	public GameObject muzzleFlash;
	public bool usemuzzleflash = true;
	public float flashdura = 0.05f;
	bool muzzleflashactive = false;
	public float flashduraremain = 0;

	private bool origaudiostate = false;

	public bool shellLoader;
	public bool autoTrigger;
	public bool autoTriggered;
	public int multishot = 1;
	public float inacc;
	public bool sequentialbarrels;
	public int currbarrel;
	public Transform[] seqbarrels;
	public float widebarrel = 0.2f;
	Quaternion spawnrot;
	private float shelldura = 10f;
	private float bulletdura = 20f;
	public bool loopaudio;
	Assets.MultiAudioListener.MultiAudioSource audioSource;

	public override void ResetWep() {
		currAmmo = magsize;
		internalmagcount = magcount;
		rechambered = true;
		remagging = false;
		muzzleFlash.SetActive(false);
		// Fills the magazine to magsize and the reserve to magcount.
		SetWepStateTextAndCallDamageDealer();
	}

	void Awake() {
		myDamageDealer = GetComponentInParent<DamageDealer>();
		audioSource = GetComponent<Assets.MultiAudioListener.MultiAudioSource>();
		loopaudio = audioSource.Loop;
		ResetWep();
		if (sequentialbarrels) {
			// Each child transform of Spawn becomes a barrel. Spawn itself is excluded because
			// GetComponentsInChildren includes the object's own Transform.
			seqbarrels = Spawn.GetComponentsInChildren<Transform>().Where(t => t != Spawn).ToArray();
		}
	}

	void OnEnable(){
		// Subscribed here and removed in OnDisable, so a disabled gun receives no pause callbacks.
		g_GameManager.OnPauseToggled += PauseAudio;
	}
	void OnDisable(){
		g_GameManager.OnPauseToggled -= PauseAudio;
		if (loopaudio) {
			audioSource.Stop();
		}
	}
	void PauseAudio() {
		if (!loopaudio) {
			return;
		} else if (g_GameManager.gm.paused) {
			// Remembers whether the loop was playing so resuming restarts it only in that case.
			origaudiostate = audioSource.IsPlaying;
			audioSource.Stop();
		} else {
			if (origaudiostate) {
				audioSource.Play();
			}
		}
	}

	void Update() {
		
		if (autoTrigger) {
			// Once triggered, autoTriggered keeps triggersDown true every frame until the magazine
			// runs empty.
			if (currAmmo <= 0) {
				autoTriggered = triggersDown = false;
			}
			if (triggersDown) {
				autoTriggered = true;
			}
			if (autoTriggered) {
				triggersDown = true;
			}
			if (internalmagcount > 0) {
				if (currAmmo < magsize) {
					// Example: with remagRate 0.5, a gun below magsize gains one round from the
					// reserve every half second, separately from ReMag.
					remagProgress += Time.deltaTime;
					if (remagProgress >= remagRate) {
						remagProgress = 0;
						currAmmo++;
						internalmagcount--;
						SetWepStateTextAndCallDamageDealer();
					}
				}
			}
		}
		if(triggersDown) {
			// A held trigger fires again only with fullAuto and no reload running, or on a fresh
			// press. Fire clears releasedTrigger.
			if ((!remagging && fullAuto) || releasedTrigger) {
				Fire();
			}
		} else {
			releasedTrigger = true;
			if (loopaudio && audioSource.IsPlaying) {
            	audioSource.Stop();
			}
		}
		if (remagging) {
			ReMag();
		}
	}

	void FixedUpdate() {
		if (muzzleflashactive) {
			if (flashduraremain <= 0) {
				muzzleFlash.SetActive(false);
				muzzleflashactive = false;
			} else {
				flashduraremain -= Time.deltaTime;
			}
		}
		// The countdown runs only while rounds remain, so an empty gun stays unchambered until
		// ammo returns.
		if (!rechambered && currAmmo > 0) {
			Rechamber();
		}
		if (selected && myDamageDealer is p_playerController) {
			myDamageDealer.UIandCam.ToggleChambered(rechambered);
		}
		if (Time.timeScale == 0) {
			audioSource.Stop();
		}
	}

	public override void ReloadAction() {
		if (shellLoader) {return;}
		if (internalmagcount > 0) {
			if (currAmmo < magsize) {
				if (!remagging) {
					remagging = true;
					// remagProgress starts at remagRate and ReMag counts it down to zero, so a
					// reload lasts remagRate seconds.
					remagProgress = remagRate;
				}
			}
		}
	}
	void ReMag() {
		if (shellLoader) {return;}
		remagProgress -= Time.deltaTime;
		if( remagProgress <= 0) {
			remagging = false;
			// A finished reload refills the magazine fully and spends one reserve magazine,
			// however many rounds were left.
			currAmmo = magsize;
			internalmagcount -= 1;
		}
		SetWepStateTextAndCallDamageDealer();
		if (loopaudio && audioSource.IsPlaying) {
            audioSource.Stop();
        }
	}

	private void SetWepStateTextAndCallDamageDealer() {
		if (!selected) {return;}
		if(!remagging) {
			wepState = wepName + ":" + currAmmo.ToString() + "/" + internalmagcount.ToString();
		} else {
			// Example: reloading with 1.4 s left and 3 in reserve shows name-Reloading:1(3>2).
			wepState = wepName + "-Reloading:" + Mathf.RoundToInt(remagProgress) + "(" + internalmagcount + ">" + (internalmagcount-1)+ ")";
		}
		myDamageDealer.callWepChange(this);
	}

	private void FlashMuzzle() {
		muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);
		muzzleFlash.gameObject.SetActive(true);
		muzzleflashactive = true;
		flashduraremain = flashdura;
	}

	void Rechamber() {
		rechamberingProgress -= Time.deltaTime;
		if(rechamberingProgress <= 0) {
			rechambered = true;
		}
	}

	public void Fire() {
		releasedTrigger = false;
		if (!rechambered || currAmmo <= 0) {return;}
		FireRound();
		rechambered = false;
		// FixedUpdate subtracts delta time from this until it reaches zero, allowing the next
		// shot.
		rechamberingProgress = rechamberingRate;
		if (loopaudio) {
			audioSource.Play();
		}
	}

	void FireRound() {
		if (currAmmo <= 0) {return;}
		if (sequentialbarrels) {
			// Rounds cycle through the barrels in order and wrap to the first. The muzzle flash
			// moves to the barrel used.
			Spawn = seqbarrels[currbarrel];
			currbarrel++;
			if (currbarrel >= seqbarrels.Length) {
				currbarrel = 0;
			}
			muzzleFlash.transform.position = Spawn.position;
		}
		for (int n = 0; n < multishot; n++) {
			Vector3 appliedrot = Spawn.transform.rotation.eulerAngles;
			Vector3 spawnpos = Spawn.position;
			if (inacc != 0) {
				// Pitch and yaw are each spread by up to plus or minus inacc degrees.
				appliedrot.x += Random.Range(-inacc, inacc);
				appliedrot.y += Random.Range(-inacc, inacc);
			}
			//Special for wide rounds
			if (n > 0) {
				Vector3 cachepos = Spawn.transform.position;
				Quaternion cacherot = Spawn.transform.rotation;
				Spawn.transform.position += Spawn.transform.up * widebarrel;
				Spawn.RotateAround(cachepos, Spawn.transform.forward, Random.Range(0,360));
				spawnpos = Spawn.position;
				Spawn.transform.position = cachepos;
				Spawn.transform.rotation = cacherot;
			}
			
			spawnrot = Quaternion.Euler(appliedrot);
			
			GameObject bul = ProjectilePool.pool.PseudoInstantiate(projectile.gameObject, spawnpos, spawnrot, true,myDamageDealer);
			Rigidbody bulrb = bul.GetComponent<Rigidbody>();
			RaycastProjectile rp = bulrb.GetComponent<RaycastProjectile>();
			rp.velomod = velomod;
		}

		if (usemuzzleflash) {
			FlashMuzzle();
		}
		if (Shell) {
			Vector3 ejectportpos;
			Quaternion ejectportrot;
			if (sequentialbarrels) {
				ejectportpos = Spawn.position;
				ejectportrot =  Spawn.transform.rotation;
			}else {
				ejectportpos = ejectPort.transform.position;
				ejectportrot =  ejectPort.transform.rotation;
			}
			GameObject shel = ProjectilePool.pool.PseudoInstantiate(Shell.gameObject, ejectportpos, ejectportrot, false,myDamageDealer);
			Rigidbody shelrb = shel.GetComponent<Rigidbody>();
			Vector3 ejectiondir;
			if (sequentialbarrels) {
				ejectiondir = Spawn.up;
				// The shell direction jitters only in world z, by up to plus or minus
				// ejectvarianc, before being scaled by ejectForce.
				ejectiondir.z += Random.Range(-ejectvarianc, ejectvarianc);
			} else {
				ejectiondir = ejectPort.up;
				ejectiondir.z += Random.Range(-ejectvarianc, ejectvarianc);
			}
			shelrb.velocity = ejectiondir * ejectForce;
			// Shells go back to the pool after shelldura, 10 seconds.
			ProjectilePool.pool.PseudoDestroy(shelrb.gameObject, shelldura);
		}
		if (!loopaudio) {
			audioSource.Play();
		}

		if (recoiler) {
			Recoil();
		}
		currAmmo--;
		if (currAmmo <= 0) {
			// An empty magazine starts a reload at once if reserves remain and the gun is not a
			// shell loader.
			ReloadAction();
		}
		if (selected) {
			SetWepStateTextAndCallDamageDealer();
		}
	}

	void Recoil() {
		// Subtracts kickUpside from the x angle and adds a random yaw within plus or minus
		// kickSideways.
		recoiler.localRotation = Quaternion.Euler(recoiler.localRotation.eulerAngles - new Vector3(kickUpside, Random.Range(-kickSideways, kickSideways), 0));
	}

	public override void wepSetActive(bool active) {
		base.wepSetActive(active);
		SetWepStateTextAndCallDamageDealer();
	}

	internal void AddBoon(int i) {
		if (shellLoader) {
			// Shell loaders count reserve in rounds, so a boon of 2 with magsize 6 adds 12. Other
			// guns count whole magazines.
			internalmagcount += i * magsize;
		} else {
			internalmagcount += i;
		}
		SetWepStateTextAndCallDamageDealer();
	}
}

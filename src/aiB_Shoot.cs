/*
 * Decides when an AI holds the trigger of its gun, writing bumpL or bumpR on a ControlledObj. Each
 * tick, unless blinded, a loaded and rechambered gun casts a ray from gun.Spawn forward and sets
 * enemyinsights from what it hits; AttackInputs then fires by target speed and distance or in
 * timed bursts. Blindness counts down, then a recovery delay runs, while the aimer stays disabled.
 * gun must be assigned before the first tick.
 */
using UnityEngine;

public class aiB_Shoot : MonoBehaviour, IAIAddable {
 public enum Button
 {
  rb,
  lb,
 }
 public enum Function
 {
  onSlowOrClose,
  burst,
 }

 public bool blinded;
 public float blindDuration;
 public bool recovering;
 public float blindRecoverRate = 1;
 public float blindRecoveryProgress;

 public aiB_Aim aimer;
 public ControlledObj co;
 public DamageDealer dd;
 public d_wep_Gun gun;

 public bool runself;
 float truetime;
 public bool usewep;

 public Button button;
 public Function function;
 public float attackthreshold = 3;
 public float targettraveldist;
 public float tooclose = 5;
 Vector3 oldtargetpos;
 public float targetdist;
 public float mgburstdura = 1;
 public float mgburstdelay = 0.5f;
 public bool firingmg;
 public float currmgburst;
 public float currmgburstdelay;

 public d_Materiel targetedMateriel;

 public bool drawline;

 public Transform currtarget;
 public d_Materiel currtargetmat;
 public DamageDealer currtargetdd;

 public bool enemyinsights;
 float checkdist = 1000f;
 public float closeEnough = 0.05f;
 RaycastHit hit;
 public LayerMask layerMask;
 Color color;
 Vector3 distpos;

 public bool checkDirectLineOfSight;
 public Vector3 losPos;
 public bool gunLinedUp;
 public Vector3 gunForward;
 public Vector3 intentForward;
 
 void Awake()
 {
  co = GetComponentInChildren<ControlledObj>();
  dd = GetComponentInParent<DamageDealer>();
  aimer = GetComponentInChildren<aiB_Aim>();
 }
 void Start()
 {
  ReflectSelfToAIManager(true);
 }

 void OnEnable()
 {
  ReflectSelfToAIManager(true);
  Unblind();
 }

 void OnDisable()
 {
  ReflectSelfToAIManager(false);
 }

 public void ReflectSelfToAIManager(bool add)
 {
  if(aiManager.AImanager)
  {
   aiManager.AImanager.ReflectSelfToAIManager(add, this, this);
  }
 }

 public void RunSelf(bool self)
 {
  runself = self;
 }

 void FixedUpdate()
 {
  if(runself)
  {
   FixedShoot();
   truetime = Time.fixedDeltaTime;
  }
 }

 public void FixedCall(float truetime)
 {
  FixedShoot();
  this.truetime = truetime;
 }

 public void FixedShoot()
 {
  if(!blinded)
  {
   // While the gun is empty or not rechambered, enemyinsights keeps its last value.
   if(gun.currAmmo > 0 && gun.rechambered == true)
   {
    CheckIfGunCanHitTarget();
   }
  }
  AttackInputs();

  if(blinded || recovering)
  RecoverBlinded();
 }

 public void AttackInputs()
 {
  if(usewep == false || enemyinsights == false)
  {
   TriggerHeld(false);
   return;
  }

  if(function == Function.burst)
  {
   Burst();
  } else {
   OnSlowOrClose();
  }
 }

 void TriggerHeld(bool held)
 {
  // A semi-auto gun that is not rechambered has its trigger released, so the next hold is a fresh
  // press.
  if((gun.fullAuto == false && gun.rechambered == false))
  held = false;

  if(button == Button.lb)
  { 
   co.bumpL = held;
  } else {
   co.bumpR = held;
  } 
 }

 void OnSlowOrClose()
 {
  if(targetedMateriel == null)
  {
   TriggerHeld(false);
   return;
  }

  // Target speed in units per second. Example: moving 0.06 in a 0.02 tick gives 3, which meets the
  // default threshold of 3 and fires. targetdist and targetedMateriel are not written in this
  // class.
  targettraveldist = (Vector3.Distance(targetedMateriel.transform.position, oldtargetpos))/truetime;
  oldtargetpos = targetedMateriel.transform.position;
  if(targettraveldist <= attackthreshold || targetdist <= tooclose)
  {
   TriggerHeld(true);
  } else {
   TriggerHeld(false);
  }
 }

 void Burst()
 {
  if(firingmg == true)
  {
   // Alternates mgburstdura seconds of fire with mgburstdelay seconds of rest, 1 and 0.5 by
   // default; from rest with no delay left, one tick arms the burst and firing starts on the next.
   if(currmgburst > 0) //i guess i could have just used one timer and divided the remainder
   {
    TriggerHeld(true);
    currmgburst -= truetime;
   } else {
    TriggerHeld(false);
    currmgburstdelay = mgburstdelay;
    firingmg = false;
   }
  } else {
   if(currmgburstdelay > 0)
   {
    currmgburstdelay -= truetime;
   } else {
    currmgburst = mgburstdura;
    firingmg = true;
   }
  }
 }

 public void CheckIfGunCanHitTarget()
 {
  enemyinsights = false;
  currtargetdd = null;
  currtargetmat = null;
  currtarget = null;
  color = Color.white;

  if(checkDirectLineOfSight == true)
  {
   intentForward = (losPos - gun.Spawn.position).normalized;
   gunForward = gun.Spawn.forward;
   // Both vectors are unit length, so a gap of 0.05 allows roughly three degrees between barrel
   // and the line to losPos; once aligned, sight is assumed until the ray says otherwise.
   gunLinedUp = (intentForward - gunForward).magnitude <= closeEnough;
   if(gunLinedUp == false) 
   {
    return;
   }
   enemyinsights = true;
  }

  if(Physics.Raycast(gun.Spawn.position, gun.Spawn.forward, out hit, checkdist, layerMask))
  {
   distpos = hit.point;
   currtarget = hit.transform;
   currtargetdd = hit.transform.GetComponentInParent<DamageDealer>();
   if(currtargetdd != null)
   {
    currtargetmat = currtargetdd.materiel;
    if(currtargetmat != null)
    {
     // Without its own DamageDealer it never treats a hit as an enemy; otherwise a different
     // faction is an enemy and the same faction blocks sight.
     if(dd == null)
     {
      color = Color.green;

      if(checkDirectLineOfSight == true)
      {
       enemyinsights = false;
      }
     }
     else
     if(currtargetdd.faction != dd.faction)
     {
      color = Color.red;
      enemyinsights = true;
     } else {
      color = Color.blue;

      if(checkDirectLineOfSight == true)
      {
       enemyinsights = false;
      }
     }
    } else {
     // A DamageDealer without materiel leaves enemyinsights as set above.
     color = Color.yellow;
    }
   }
   else
   {
    if(checkDirectLineOfSight == true)
    {
     // A hit on something without a DamageDealer only blocks sight if it lies nearer than losPos;
     // a miss keeps the lined-up result.
     if(targetIsFartherThanHitPoint(gun.Spawn.position, hit.point, losPos))
     {
      enemyinsights = false;
     } //else the hit point is in the target and enemyinsights stays true.
    }
   }
  } 
  else 
  {
   distpos = gun.Spawn.position + gun.Spawn.forward * checkdist;
  }

  if(drawline)
  {
   Debug.DrawLine(gun.Spawn.position, distpos, color);
  }
 }

 bool targetIsFartherThanHitPoint(Vector3 start, Vector3 end, Vector3 target)
 {
  return Vector3.Distance(start, target) > Vector3.Distance(start, end);
 }

 public void Blinded(float time)
 {
  blindDuration = time;
  blinded = true;
  enemyinsights = false;
  recovering = false;
  AffectAimer();
 }
 public void RecoverBlinded()
 {
  if(blinded == true)
  {
   // Example: Blinded(2) with blindRecoverRate 1 keeps the aimer off for about 3 seconds; during
   // the last second blinded is false, so the ray check runs again while aiming is still disabled.
   blindDuration -= Time.deltaTime;
   if(blindDuration <= 0)
   {
    blinded = false;
    recovering = true;
    blindRecoveryProgress = 0;
   }
  }

  if(recovering == true)
  {
   blindRecoveryProgress += Time.deltaTime;
   if(blindRecoveryProgress >= blindRecoverRate)
   {
    Unblind();
   }
  }
 }
 public void Unblind()
 {
  blinded = false;
  recovering = false;
  AffectAimer();
 }

 public void AffectAimer()
 {
  if(aimer == null)
  return;

  if(blinded == true)
  {
   aimer.co.rsx = aimer.co.rsy = 0;
   aimer.enabled = false;
  } else {
   aimer.enabled = true;
  }
 }

}

/*
 * Repositions the moveTarget of a sibling aiB_Move around the materiel targeted by aiB_Detect, and
 * does nothing while no target exists. With zombie set, the target point sits on the enemy;
 * otherwise it strafes between points prefdist in front of, to either side of and behind the
 * enemy. A timer rerolls onyourright every checkfreq seconds, choosing which side to circle to.
 */
using UnityEngine;

public class aiB_StrafeTarget : MonoBehaviour, IAIAddable
{
 public float prefdist = 50;
 public aiB_Move mover;
 public aiB_Detect detector;
 public aiB_Shoot shooter;

 public bool tillos;

 Vector3 newtargetpos;

 public bool zombie;
 float truetime;
 Vector3[] dirs = new Vector3[4];
 public float decayrate = 10;
 public float spinrate = 50;
 public float checkfreq = 5;

 public bool runself;

 void Awake()
 {
  mover = GetComponent<aiB_Move>();
  detector = GetComponentInChildren<aiB_Detect>();
  shooter = GetComponentInChildren<aiB_Shoot>();
 }

 void Start()
 {
  ReflectSelfToAIManager(true);
 }

 void OnEnable()
 {
  ReflectSelfToAIManager(true);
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
   FixedStrafeTarget();
   truetime = Time.fixedDeltaTime;
  }
 }

 public void FixedCall(float truetime)
 {
  FixedStrafeTarget();
  this.truetime = truetime;
 }

 public void FixedStrafeTarget()
 {
  if(detector.targetedMateriel == null)
   return;

  var tt = detector.targetedMateriel.transform;
  if(decayingorbit)
  {
   // The forward step is decayrate*truetime/dist, so it grows as moveTarget nears: at dist 20 with
   // a 0.02 tick it moves 0.01. The spin is spinrate degrees per second, 1 degree per tick by
   // default. The zombie and strafe branches overwrite the position afterwards.
   float dist = Vector3.Distance(mover.moveTarget.position, tt.position);
   mover.moveTarget.LookAt(tt.transform);
   mover.moveTarget.Translate(Vector3.forward * decayrate * truetime/dist);
   mover.moveTarget.RotateAround(tt.position, Vector3.up, spinrate * truetime);
  }

  if(tillos)
  {
   if(shooter.enemyinsights == false)
   {
    
   } else {
   }
  }
  else
  if(zombie)
  {
   mover.moveTarget.position = tt.position;
  }
  else
  {
   //strafe
   dirs[0] = tt.position + tt.forward * prefdist;
   dirs[1] = tt.position + tt.right * prefdist;
   dirs[2] = tt.position + tt.right * -prefdist;
   dirs[3] = tt.position + tt.forward * -prefdist;

   closest = Mathf.Infinity;

   var distright = Vector3.Distance(mover.baseObject.position, dirs[1]);
   var distleft = Vector3.Distance(mover.baseObject.position, dirs[2]);

   for(int i = 0; i < dirs.Length; i++)
   {
    float dist = Vector3.Distance(mover.baseObject.position, dirs[i]);
    if(dist < closest)
    {
     closest = dist;
     currclosestpos = dirs[i];
     closestdir = i;
    }
   }
   // If the front point is nearest, head to a side, left when onyourright is set and right
   // otherwise; from a side or from behind, head to the rear point, so a unit in front circles
   // round to the back.
   if(closestdir == 0)
   {
    if(onyourright)
    {
     newtargetpos = dirs[2];
    } else
    {
     newtargetpos = dirs[1];
    }
   } else
   {
    newtargetpos = dirs[3];
   } 

   mover.moveTarget.position = newtargetpos;
  }

  // Returning early when there is no target also pauses this countdown.
  currchecktime -= truetime;
  if(currchecktime <= 0)
  {
   currchecktime = checkfreq;
   onyourright = Random.Range(0,2) == 0 ? true : false;
  }
 }
 
 public bool decayingorbit;
 float closest;
 Vector3 currclosestpos;
 Vector3 newtergpos;
 public int closestdir;
 public bool onyourright;
 public GameObject[] cubes;
 public float currchecktime;
 
}

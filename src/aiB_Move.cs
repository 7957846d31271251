/*
 * Steers a ControlledObj toward the moveTarget transform by writing local-space stick values to
 * lsx and lsy, nudging sideways when bumper sensors under checkdirs report contact. Setup must run
 * before Init and any tick, since it finds co, baseObject and the six ai_bumbercheck children read
 * by index. Init replaces moveTarget with a fresh child placed at baseObject.
 */
using UnityEngine;

public class aiB_Move : MonoBehaviour, IAIAddable {
 
 public ControlledObj co;
 public bool runself;
 
 public Transform baseObject;
 public Transform moveTarget;
 public Transform checkdirs;

 public float disttomovetarget;
 public bool shouldmove = true;

 public float checkdist = 3;
 public float closeenough = 0.5f;

 public bool[] dirchecks;
 ai_bumbercheck[] dir = new ai_bumbercheck[6];
 public Vector3 moveInput;
 Color c;
 public void Setup()
 {
  co = GetComponentInChildren<ControlledObj>();
  baseObject = co.transform;
  SetupDirCheck();
 }
 public void Init()
 {
  if(moveTarget != null)
  {
   Destroy(moveTarget.gameObject);
  }
  moveTarget = new GameObject().transform;
  moveTarget.SetParent(transform);
  moveTarget.position = baseObject.position;
  moveTarget.name = "MoveTarget";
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
  FixedMove();
 }

 public void FixedCall(float truetime)
 {
  FixedMove();
 }

 public virtual void FixedMove()
 {
  // Inputs are sent before moveInput is recomputed, so each tick applies the value from the
  // previous tick, and still applies it when shouldmove is false.
  MoveInputs();
  if(!shouldmove)
  return;

  CheckDirs();

  disttomovetarget = Vector3.Distance(moveTarget.position, baseObject.position);
  if(disttomovetarget > closeenough)
  {
   CreateMoveInput();
  } else {
   moveInput = Vector3.zero;
  }
 }

 void CreateMoveInput()
 {
   // The local offset keeps the full distance as its length, so far targets exceed 1 and are
   // clamped on the next tick.
   moveInput = baseObject.transform.InverseTransformDirection(moveTarget.position - baseObject.position);
 }

 void MoveInputs()
 {
  if(moveInput.magnitude > 1) //this fixed the drunken shuffle 
  {
   moveInput.y = 0;
   moveInput.Normalize();
  }

  // Moving forward, sensor 0 pushes right and sensor 1 left; moving backward, sensors 2 and 3 do
  // the same. Example: input (0,0,1) with sensor 0 hit becomes (1,0,1), length 1.41, normalized
  // below to about (0.71,0,0.71).
  if(moveInput.z > 0) // here's your fix for alternate moving left and right
  {
   if(dirchecks[0])
   {
    moveInput.x += 1;
   }
   if(dirchecks[1])
   {
    moveInput.x -= 1;
   }
  }
  if(moveInput.z < 0)
  {
   if(dirchecks[2])
   {
    moveInput.x += 1;
   }
   if(dirchecks[3])
   {
    moveInput.x -= 1;
   }
  }

  if(moveInput.magnitude > 1) //the mod above can push it past one again
  {
   moveInput.Normalize();
  }

  co.lsx = moveInput.x;
  co.lsy = moveInput.z; //aggro hack
  
 }
 void CheckDirs()
 {
  for(int i = 0; i < dir.Length; i++)
  {
   dirchecks[i] = dir[i].colliding;
  }
 }
 void SetupDirCheck()
 {
  for(int i = 0; i < dir.Length; i++)
  {
   dir[i] = checkdirs.GetChild(i).GetComponent<ai_bumbercheck>();
  }
  dirchecks = new bool[dir.Length];
 }
}

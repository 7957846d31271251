/*
 * Helicopter variant of aiB_Move that hovers hoverheight above moveTarget: horizontal stick from
 * the local offset with y dropped, and throttle rt from the height gap. Its own MoveInputs
 * replaces the bumper steering and applies input in the same tick.
 */
using UnityEngine;

public class aiB_MoveHeli : aiB_Move, IAIAddable {
 
 public float hoverheight = 30;
 public float intentheight;

 Vector3 vh;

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

 void FixedUpdate()
 {
  if(runself)
  FixedMove();
 }

 public override void FixedMove()
 {
  intentheight = moveTarget.position.y + hoverheight;

  disttomovetarget = Vector3.Distance (moveTarget.position + Vector3.up * hoverheight, baseObject.position);
  if (shouldmove && disttomovetarget > closeenough) {
   MoveToTarget ();
  } else {
   vh = Vector3.zero;
  }
  MoveInputs ();
 }

 void MoveToTarget()
 {
  vh = baseObject.transform.InverseTransformDirection (moveTarget.position - baseObject.position); 
 }
 
 void MoveInputs()
 {
  vh.y = 0;
  if(vh.magnitude > 1)
  {
   vh.Normalize();
  }
  moveInput = vh;
  co.lsx = vh.x;
  co.lsy = vh.z;
  // Example: 20 units below the intended height gives 1; at or above it gives the floor of 0.1.
  co.rt = Mathf.Clamp(intentheight - co.transform.position.y, 0.1f, 1f);


 }

}

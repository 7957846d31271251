/*
 * Gives an AI a random gun from its child WeaponSelector and hands it to the sibling aiB_Shoot,
 * and can respawn its ControlledObj after a delay. Each tick runs WepSwitchBehaviour, then
 * RespawnBehaviour if respawn is set; ticks come from FixedUpdate when runself is set, or from
 * aiManager through FixedCall. Both timers count down by truetime, which is stored after the step
 * runs, so each step uses the previous tick's delta.
 */
using UnityEngine;
using System.Collections.Generic;

public class aiB_MechWepSwitcher : MonoBehaviour, IAIAddable
{
 public float wepchangeMinDelay = 1;
 public float wepchangeMaxDelay = 3;
 public List <d_wep_Gun> wepOptions = new List<d_wep_Gun>();

 public bool respawn = true;
 public float respawnDelay = 5;
 
 aiB_Shoot shooter;
 WeaponSelector wepSelector;
 ControlledObj co;

 public bool runself;
 float truetime;

 public float wepchangeTimer;
 public Weapon selectedWep;
 public List <int> wepOptionInts;
 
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
 void Awake()
 {
  shooter = GetComponent<aiB_Shoot>();
  wepSelector = GetComponentInChildren<WeaponSelector>();

  for(int i = 0; i < wepSelector.wep.Length; i++)
  {
   if(wepSelector.wep[i] is d_wep_Gun)
   {
    wepOptions.Add((d_wep_Gun)wepSelector.wep[i]);
   }
  }

  co = GetComponentInChildren<ControlledObj>();
  respawnTimer = respawnDelay;
 }

 public void RunSelf(bool self)
 {
  runself = self;
 }

 public float respawnTimer;
 void FixedUpdate()
 {
  if(runself)
  {
   FixedMechWepSwitch();
   truetime = Time.fixedDeltaTime;
  }
 }

 public void FixedCall(float truetime)
 {
  FixedMechWepSwitch();
  this.truetime = truetime;
 }

 public void FixedMechWepSwitch()
 {
  WepSwitchBehaviour();
  if(respawn)
  RespawnBehaviour();
 }

 public void WepSwitchBehaviour()
 {
  wepchangeTimer -= truetime;
  // An empty current gun forces a switch at once, ahead of the timer; the delay then restarts at a
  // random value between the min and max, 1 to 3 seconds by default.
  if(wepchangeTimer <= 0 || shooter.gun.currAmmo == 0)
  {
   SwitchWep();
   wepchangeTimer = Random.Range(wepchangeMinDelay, wepchangeMaxDelay);
  }
 }

 void SwitchWep()
 {
  int randynum = CheckAvailableWepsAndRollRandom();
  wepSelector.SwitchToWep(randynum);
  if(wepSelector.selectedWep is d_wep_Gun)
  {
   selectedWep = shooter.gun = (d_wep_Gun)wepSelector.selectedWep;
  }
 }

 int CheckAvailableWepsAndRollRandom()
 {
  wepOptionInts = new List<int>();
  for(int j = 0; j < wepOptions.Count; j++)
  {
   if(wepOptions[j].currAmmo > 0)
   {
    wepOptionInts.Add(System.Array.IndexOf(wepSelector.wep, wepOptions[j]));
   }
  }
  // Example: wep holds a non-gun, an empty gun and a loaded gun, so the list is just index 2. With
  // no loaded gun it falls back to index 0, and SwitchWep then leaves shooter.gun unchanged if
  // that entry is not a gun.
  return wepOptionInts.Count == 0 ? 0 : wepOptionInts[Random.Range(0,wepOptionInts.Count)];
 }
 
 public void RespawnBehaviour()
 {
  if(co.dead == true)
  {
   respawnTimer -= truetime;
   if(respawnTimer <= 0)
   {
    respawnTimer = respawnDelay;
    co.Respawn();
   }
  }
 }
}

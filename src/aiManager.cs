/*
 * Keeps one registry of AI parts, each filed into a list by its type, and calls them through
 * FixedCall according to aiRunner. In the invoked and update modes, InvokedUpdate adds the elapsed
 * time to each enabled category's counter and, once it passes the category period divided by the
 * list size, calls the next entries round robin. In fixedfrommanager mode FixedUpdate calls the
 * lists every physics step instead. In fixedself mode the manager only tells registering parts to
 * run themselves.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// FixedCall receives the category period, such as aimFreq, from InvokedUpdate, but
/// Time.fixedDeltaTime from FixedUpdate.
/// </summary>
public interface IAIAddable
{
 void RunSelf(bool b);
 void FixedCall(float truetime);
}

public class aiManager : MonoBehaviour 
{
 public enum AIRunner
 {
  fixedself,
  fixedfrommanager,
  invokedfrommanager,
  updatefrommanager,
  nullAI,
 }

 /// <summary>
 /// Maps each registered part to the list it was filed in, so removal finds that list and a second
 /// add of the same part is ignored.
 /// </summary>
 public Dictionary<IAIAddable, List<IAIAddable>> asatDictionary = new Dictionary<IAIAddable, List<IAIAddable>>();

 public List <IAIAddable> allAIScripts = new List <IAIAddable>();
 public List <IAIAddable> detectors = new List<IAIAddable>();
   public bool detect;
   public float detectFreq = 1f;
   int detectActive;
   float detectCounter;
 
 
 public List <IAIAddable> aiScripts = new List <IAIAddable>();
   public bool aiScript;
   public float aiScriptFreq = 0.5f;
   int aiscriptActive;
   float aiscriptCounter;
 public List <IAIAddable> aimers = new List<IAIAddable>();
   public bool aim;
   public float aimFreq = 0.1f;
   int aimerActive;
   float aimCounter;
 public List <IAIAddable> movers = new List<IAIAddable>();
   public bool move;
   public float moveFreq = 0.1f;
   int moverActive;
   float moveCounter;
 public List <IAIAddable> helis = new List<IAIAddable>();
   public bool heli;
   public float heliFreq = 0.1f;
   int heliActive;
   float heliCounter;
 public List <IAIAddable> FCSs = new List<IAIAddable>(); //FCSs need to be added last!!!
   public bool fcs;
   public float fcsFreq = 0.2f;
   int fcsActive;
   float fcsCounter;
 public List <IAIAddable> shooters = new List<IAIAddable>();
   public bool shoot;
   public float shootFreq = 0.2f;
   int shooterActive;
   float shootCounter;

 public List <aiB_Move> listedMovers = new List <aiB_Move>();
 public static aiManager AImanager;
 IAIAddable asat; //active script and timer
 int i;
 float truetime;
 public float invokerate = 0.5f;

 public AIRunner aiRunner;
 void Awake()
 {
  // A second manager logs an error and leaves AImanager pointing at the first, and it starts no
  // repeating invoke.
  if (AImanager)
  {
   Debug.LogError("duplicate aiManagers");
  } else
  {
   AImanager = this;
   if(aiRunner == AIRunner.invokedfrommanager) //do not advert other stuff from happening just because there's no aimanagers in the scene
   {
    InvokeRepeating("InvokedUpdate", 0.01f, invokerate);
   }
  }
 }

 public void ReflectSelfToAIManager(bool add, IAIAddable addable, Component go)
 {
  // RunSelf gets true only in fixedself mode and false in every other mode, on add and on remove
  // alike.
  if(aiRunner == AIRunner.fixedself)
  {
   addable.RunSelf(true);
  } else
  {
   addable.RunSelf(false);
  }
  if(add)
  {
   if(asatDictionary.ContainsKey(addable))
   return;

   allAIScripts.Add(addable);
   var str = go.gameObject.name + "" + go.GetType().ToString().Replace("aiB", "");
   List<IAIAddable> addableList = null;
   // The first matching type test decides the list, so a part matching several types goes to
   // whichever is tested first.
   if(addable is aiB_Detect)
   {
    detectors.Add(addable);
    addableList = detectors;
   } else
   if(addable is aiB_Aim)
   {
    aimers.Add(addable);
    addableList = aimers;
   } else
   if(addable is aiB_MoveHeli)
   {
    helis.Add(addable);
    addableList = helis;
   } else
   if(addable is aiB_Move)
   {
    movers.Add(addable);
    addableList = movers;
   } else
   if(addable is c_FCS)
   {
    FCSs.Add(addable);
    addableList = FCSs;
   } else
   if(addable is aiB_Shoot)
   {
    shooters.Add(addable);
    addableList = shooters;
   }
   else
   {
    aiScripts.Add(addable);
    addableList = aiScripts;
   }

   asatDictionary.Add(addable, addableList);
  } else {
   allAIScripts.Remove(addable);
   // Removal looks the part up in asatDictionary, so removing a part that was never added throws
   // KeyNotFoundException.
   var addableList = asatDictionary[addable];
   addableList.Remove(addable);
   asatDictionary.Remove(addable);

   if(addable is aiB_Detect)
   {
    detectors.Remove(addable);
   } else
   if(addable is aiB_Aim)
   {
    aimers.Remove(addable);
   } else
   if(addable is aiB_Move)
   {
    movers.Remove(addable);
   } else
    aiScripts.Remove(addable);
  }
 }

 void SwitchToFixedOrManual()
 {
 }

 void Update()
 {
  truetime += Time.deltaTime;
  if(aiRunner == AIRunner.updatefrommanager)
  {
   InvokedUpdate();
  }
 }

 void InvokedUpdate()
 {
  // A zero period in any category stops the whole pass after a log message; truetime is not reset
  // then, so it keeps growing.
  if(aimFreq == 0 || aiScriptFreq == 0 || detectFreq == 0  || fcsFreq == 0 || heliFreq == 0 || moveFreq == 0 || shootFreq == 0)
  {
   print("now you have fucked up");
   return;
  }

  if(detect == true)
  {
   detectCounter += truetime;
  }
  // The threshold splits the period across the list: detectFreq 1 with 4 detectors gives 0.25 s.
  // With no detectors it is 1/0, which for floats is infinity, so the block never runs.
  if(detectCounter >= detectFreq/detectors.Count)
  {
   // With 0.6 s accumulated and a 0.25 s threshold, rejects is 2.4 and the loop runs for i = 0, 1
   // and 2, three calls; the leftover time is dropped when the counter resets.
   float rejects = detectCounter/(detectFreq/detectors.Count);
   detectCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    // The index advances before the call, so from the initial 0 the first pass calls index 1 when
    // the list holds more than one entry.
    detectActive++; if(detectActive >= detectors.Count) { detectActive = 0; } //b/c i want the active to iterate incrementally, not randomly
    asat = detectors[detectActive];
    asat.FixedCall(detectFreq);
   }
  }

  if(aim == true)
  {
   aimCounter += truetime;
  }
  if(aimCounter >= aimFreq/aimers.Count)
  {
   float rejects = aimCounter/(aimFreq/aimers.Count);
   aimCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    aimerActive++; if(aimerActive >= aimers.Count) { aimerActive = 0; } 
    asat = aimers[aimerActive];
    asat.FixedCall(aimFreq);
   }
  }
  
  if(heli == true)
  {
   heliCounter += truetime;
  }
  if(heliCounter >= heliFreq/helis.Count)
  {
   float rejects = heliCounter/(heliFreq/helis.Count);
   heliCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    // Helis and movers check the index before the call and advance it after, so they start at
    // index 0.
    if(heliActive >= helis.Count) { heliActive = 0; } //the list may have shrunk since the last call
    asat = helis[heliActive];
    asat.FixedCall(heliFreq);
    heliActive++; if(heliActive >= helis.Count) { heliActive = 0; } 
   }
  }

  // listedMovers holds only the movers called during this pass; FixedUpdate never fills it.
  listedMovers.Clear();

  if(move == true)
  {
   moveCounter += truetime;
  }
  if(moveCounter >= moveFreq/movers.Count)
  {
   float rejects = moveCounter/(moveFreq/movers.Count);
   moveCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    if(moverActive >= movers.Count) { moverActive = 0; } //the list may have shrunk since the last call
    asat = movers[moverActive];
    asat.FixedCall(moveFreq);
    moverActive++; if(moverActive >= movers.Count) { moverActive = 0; } 
    listedMovers.Add((aiB_Move)asat);
   }
  }

  if(aiScript == true)
  {
   aiscriptCounter += truetime;
  }
  if(aiscriptCounter >= aiScriptFreq/aiScripts.Count)
  {
   float rejects = aiscriptCounter/(aiScriptFreq/aiScripts.Count);
   aiscriptCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    aiscriptActive++; if(aiscriptActive >= aiScripts.Count) { aiscriptActive = 0; } 
    asat = aiScripts[aiscriptActive];
    asat.FixedCall(aiScriptFreq);
   }
  }

  if(fcs == true)
  {
   fcsCounter += truetime;
  }
  if(fcsCounter >= fcsFreq/FCSs.Count)
  {
   float rejects = fcsCounter/(fcsFreq/FCSs.Count);
   fcsCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    fcsActive++; if(fcsActive >= FCSs.Count) { fcsActive = 0; } 
    asat = FCSs[fcsActive];
    asat.FixedCall(fcsFreq);
   }
  }

  if(shoot == true)
  {
   shootCounter += truetime;
  }
  if(shootCounter >= shootFreq/shooters.Count)
  {
   float rejects = shootCounter/(shootFreq/shooters.Count);
   shootCounter = 0;
   for(i = 0; i < rejects; i++)
   {
    shooterActive++; if(shooterActive >= shooters.Count) { shooterActive = 0; } 
    asat = shooters[shooterActive];
    asat.FixedCall(shootFreq);
   }
  }

  truetime = 0;
 }
 void FixedUpdate()
 {
  if(aiRunner == AIRunner.fixedfrommanager)
  {
   if(detect == true)
   {
    // Inside FixedUpdate Time.deltaTime is the fixed step, and the counter is compared against the
    // full detectFreq, so all detectors run together once per period.
    detectCounter += Time.deltaTime;
    if(detectCounter >= detectFreq)
    {
     detectCounter = 0;
     for(int i = 0; i < detectors.Count; i++)
     {
      detectors[i].FixedCall(Time.fixedDeltaTime);
     }
    }
   }

   // The other categories have no timer here: each enabled entry is called on every physics step,
   // in the order move, heli, aim, shoot, aiScript, fcs.
   if(move == true)
   {
    for(int i = 0; i < movers.Count; i++)
    {
     movers[i].FixedCall(Time.fixedDeltaTime);
    }
   }

   if(heli == true)
   {
    for(int i = 0; i < helis.Count; i++)
    {
     helis[i].FixedCall(Time.fixedDeltaTime);
    }
   }

   if(aim == true)
   {
    for(int i = 0; i < aimers.Count; i++)
    {
     aimers[i].FixedCall(Time.fixedDeltaTime);
    }
   }

   if(shoot == true)
   {
    for(int i = 0; i < shooters.Count; i++)
    {
     shooters[i].FixedCall(Time.fixedDeltaTime);
    }
   }

   if(aiScript == true)
   {
    for(int i = 0; i < aiScripts.Count; i++)
    {
     aiScripts[i].FixedCall(Time.fixedDeltaTime);
    }
   }

   if(fcs == true)
   {
    for(int i = 0; i < FCSs.Count; i++)
    {
     FCSs[i].FixedCall(Time.fixedDeltaTime);
    }
   }
  }
 }
}

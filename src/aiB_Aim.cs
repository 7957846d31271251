/*
 * Turns an AI-controlled unit toward its aim target by writing the stick values rsx and rsy on its
 * ControlledObj. Each tick the target direction is taken relative to subRotObj, the unit's camera
 * mount, then scaled into a turn input clamped to length one. Ticks come from its own FixedUpdate
 * when runself is set, or from FixedCall with a given step length. With predictive on, it leads
 * moving targets and passes the predicted point to the shooter.
 */
using UnityEngine;
using System;

public class aiB_Aim : aiBase, IAIAddable {

    public ControlledObj co;

    public aiB_Move mover;

    public Transform subRotObj;

    public Transform aimTarget;

    #region hiddenvars
    private Vector3 aimTargetHeading;
    private Vector3 targetHeading;
    private Vector3 targetLastPosition;
    private Vector3 predictedPosition;
    #endregion

    public Vector3 turnInput;

    public bool predictive;

    private aiB_Shoot shooter;

    public bool runself;
    /// <summary>
    /// Step length that scales the turn input; set before every FixedAim.
    /// </summary>
    private float trueTime;

    public bool shouldAim = true;

    public float aimSpeedModifier = 1;
    public float predictiveDivisor = 1;

    private void Start() {
        ReflectSelfToAIManager(true);
    }
    private void OnEnable() {
        ReflectSelfToAIManager(true);
    }
    private void OnDisable() {
        ReflectSelfToAIManager(false);
    }
    public void ReflectSelfToAIManager(bool add) {
        if (aiManager.AImanager) {
            aiManager.AImanager.ReflectSelfToAIManager(add, this, this);
        }
    }
    public override void LinkControlledObject(ControlledObj newco) {
        SetupControlledObj(newco);
    }
    private void SetupControlledObj(ControlledObj newco) {
        co = newco;
        materiel = co.GetComponentInChildren<d_Materiel>(true);
        materiel.thisMaterielDamageDealer = this;
        subRotObj = co.camMount;
        if ((mover = GetComponentInChildren<aiB_Move>()) != null) {
            mover.Setup();
        }
    }
    public void RunSelf(bool self) {
        runself = self;
    }

    private void FixedUpdate() {

        if (runself) {
            trueTime = Time.fixedDeltaTime;
            FixedAim();
        }
    }
    public void FixedCall(float truetime) {
        trueTime = truetime;
        FixedAim();
    }
    public void FixedAim() {
        if (shouldAim) {
            CreateTurnInput();
        }
    }

    private void CreateTurnInput() {

        if (aimTarget == null) {
            // With no target it aims ten units along the mount's parent forward, so input settles
            // to zero once the mount faces that way.
            aimTargetHeading = subRotObj.position + subRotObj.parent.transform.forward * 10 - subRotObj.transform.position;
        } else if (!predictive) {
            aimTargetHeading = aimTarget.position - subRotObj.transform.position;
        } else {

            // Lead equals movement since the last tick times distance over predictiveDivisor: a
            // target that moved 0.2 and is 30 away with divisor 1 is led by 6 units.
            float distToTarg = Vector3.Distance(aimTarget.position, subRotObj.position) / predictiveDivisor;

            targetHeading = aimTarget.position - targetLastPosition;
            predictedPosition = aimTarget.position + targetHeading * distToTarg;
            // Kept for the next tick's displacement; before the first store, and after a target
            // change, displacement is measured from the old value.
            targetLastPosition = aimTarget.position;
            // shooter is fetched in Awake only when predictive was already on then.
            shooter.losPos = predictedPosition;
            aimTargetHeading = predictedPosition - subRotObj.transform.position;

        }

        // Expresses the heading in the mount's local frame, so x is sideways and y vertical error.
        turnInput = subRotObj.transform.InverseTransformDirection(aimTargetHeading);

        Turn();
    }

    private void Turn() {

        // Example: aimSpeedModifier 1 with a 0.02 step gives a factor of 1, so an offset 0.5 to
        // the right yields rsx 0.5; larger offsets saturate once normalised.
        turnInput *= aimSpeedModifier / 50 / trueTime;
        // Forward distance is dropped so only sideways and vertical error turn the unit.
        turnInput.z = 0;

        if (turnInput.magnitude > 1) {
            turnInput.Normalize();
        }

        co.rsx = turnInput.x;
        co.rsy = turnInput.y;
    }

    private void Awake() {
        if (predictive) {
            shooter = GetComponentInChildren<aiB_Shoot>();
            shooter.checkDirectLineOfSight = true;
        }
    }
}

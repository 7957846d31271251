/*
 * Feeds the mech's momentum into the leg Animator every physics step and, after animation, copies
 * this object's world rotation onto Body.
 */
using UnityEngine;

public class LegAnimController : MonoBehaviour {

    public Animator leganimator;

    public m_Mech mechMover;

    public bool slide;

    private void Awake() {

        // Takes the m_Mech below the nearest ControlledObj ancestor; with no such ancestor the
        // call chain throws.
        mechMover = transform.GetComponentInParent<ControlledObj>().GetComponentInChildren<m_Mech>();
    }
    private void Start() {

    }
    private void OnEnable() {

        // With slide set, the boost flag is forced on here and FixedUpdate never changes it.
        if(slide){
            leganimator.SetBool("boostEngagedBool", true);
        }

    }
    /// <summary>
    /// Divisor applied to momentum before it reaches the blend floats; at 2 a momentum of 4 feeds
    /// 2.
    /// </summary>
    public float val = 1f;
    private void FixedUpdate() {

        leganimator.SetFloat("zFloat", mechMover.momentumVector.z / val);

        leganimator.SetFloat("xFloat", mechMover.momentumVector.x / val);

        if (!slide) {
            leganimator.SetBool("boostEngagedBool", mechMover.isDashing);
        }
    }

    public Transform hips;

    public Transform Body;

    private void OnAnimatorMove() {
    }
    private void LateUpdate() {
        // Runs after animation, so whatever rotation the animator gave Body is replaced by this
        // object's.
        Body.eulerAngles = transform.eulerAngles;
    }

}

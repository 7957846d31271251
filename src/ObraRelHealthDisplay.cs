/*
 * A floating health bar that CameraPreRender clones and wires to a unit, a camera and a canvas.
 * HealthDisplayLookAtCam places it at the screen point above the unit, at the canvas's distance
 * from the camera. UpdateHealthBarFillAmount sets the main fill from hull, and the delayed fill
 * then drains toward it over time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObraRelHealthDisplay : MonoBehaviour {

    public Camera lookatCam;
    public Canvas parentCanvas;
    public Transform objectToFollow;
    public d_Materiel mat;

    public Image healthDisplayMain;
    public Image healthDisplayDelayed;

    public float height = 2f;
    public float reduchealthrate = 0.05f;

    private bool isApplicationQuitting = false;

    public void HealthDisplayLookAtCam() {
        transform.rotation = lookatCam.transform.rotation;

        Vector3 screenpoint = lookatCam.WorldToScreenPoint(objectToFollow.transform.position + Vector3.up * height);
        // Replacing z with the camera-to-canvas distance keeps the bar on the canvas plane
        // whatever the unit's depth.
        screenpoint.z = (parentCanvas.transform.position - lookatCam.transform.position).magnitude;

        Vector3 worldpoint = lookatCam.ScreenToWorldPoint(screenpoint);
        transform.position = worldpoint;
    }

    private void FixedUpdate() {
        if (healthDisplayDelayed == null)
            return;

        if (healthDisplayMain.fillAmount < healthDisplayDelayed.fillAmount) {
            // Drains reduchealthrate per second; at 0.05, catching up from 1 to 0.5 takes ten
            // seconds.
            healthDisplayDelayed.fillAmount -= reduchealthrate * Time.deltaTime;
        }
    }

    public void UpdateHealthBarFillAmount() {
        if (healthDisplayMain == null)
            return;

        // Example: hull 50, maxhull 100, hullmulti 1 gives a fill of 0.5.
        healthDisplayMain.fillAmount = mat.hull / (mat.maxhull * mat.hullmulti);

        // At full health the delayed bar snaps up rather than lagging.
        if (healthDisplayMain.fillAmount == 1 && healthDisplayDelayed != null) {
            healthDisplayDelayed.fillAmount = 1;
        }
    }

    public void UpdateHealthBarVisibility(bool visible) {
        if (!visible) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
        }
    }

    public void UpdateExistence() {
        if (lookatCam != null && !isApplicationQuitting && gameObject != null) {
            // Leaves the camera's list first, so OnPreRender stops iterating this bar before it is
            // destroyed.
            lookatCam.GetComponent<CameraPreRender>().healthBars.Remove(this);
            Destroy(gameObject);
        }
    }

    private void Awake() {
    }

    private void OnApplicationQuit() {
        isApplicationQuitting = true;
    }
}

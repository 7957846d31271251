/*
 * Collects each d_Materiel announced through the static TherIsMat event, clones the health display
 * found under it onto this camera's canvas and keeps those clones facing the camera. The
 * subscription only lives between OnEnable and OnDisable, so announcements made while disabled are
 * missed. Before each render a bar is shown only if its unit is active, alive and inside the
 * viewport, and is then repositioned; displayHealth gates that whole pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CameraPreRender : MonoBehaviour {

    public Camera thisCam;
    public Canvas thisCanvas;

    public bool displayHealth;

    /// <summary>
    /// Materiel already seen, used to ignore repeat announcements; nothing in this class removes
    /// entries.
    /// </summary>
    public List<d_Materiel> listOfMats = new List<d_Materiel>();
    /// <summary>
    /// Clones made here; ObraRelHealthDisplay.UpdateExistence removes its own entry before
    /// destroying itself.
    /// </summary>
    public List<ObraRelHealthDisplay> healthBars = new List<ObraRelHealthDisplay>();

	private void Awake () {
        thisCam = GetComponent<Camera>();
        thisCanvas = GetComponentInChildren<Canvas>();
    }
    private void OnEnable() {
        d_Materiel.TherIsMat += TherIsMat;
    }
    private void OnDisable() {
        d_Materiel.TherIsMat -= TherIsMat;
    }
    private void Start () {
        SetHealthDisplayVisibility(displayHealth);
    }

    private void TherIsMat(d_Materiel mat) {
        if (listOfMats.Contains(mat)) {
            return;
        } else {
            listOfMats.Add(mat);

            if (mat.GetComponentInChildren<ObraRelHealthDisplay>() != null) {

                // The true argument would also find an inactive display, but the check above
                // passes only when an active one exists.
                ObraRelHealthDisplay prefab = mat.GetComponentInChildren<ObraRelHealthDisplay>(true);

                // The clone is parented to the canvas rather than to the unit, so it has to be
                // placed by hand each render.
                ObraRelHealthDisplay thisobj = Instantiate(prefab.gameObject, thisCanvas.transform).GetComponent<ObraRelHealthDisplay>();
                thisobj.transform.localScale = Vector3.one;

                healthBars.Add(thisobj);

                thisobj.lookatCam = thisCam;
                thisobj.parentCanvas = thisCanvas;
                thisobj.mat = mat;
                thisobj.objectToFollow = mat.transform;
                mat.healthbars.Add(thisobj);

                // A clone made while displayHealth is off starts hidden.
                thisobj.gameObject.SetActive(displayHealth);


            }
        }
    }

    private void OnPreRender() {
        if (!displayHealth)
            return;

        for (int i = 0;i < healthBars.Count;i++){

            // Dead, inactive or off-screen units get their bar hidden rather than moved.
            bool visible = healthBars[i].mat.gameObject.activeInHierarchy && !healthBars[i].mat.dead && isInViewOfCam(healthBars[i].objectToFollow.transform);

            healthBars[i].UpdateHealthBarVisibility(visible);

            if (visible) {
                healthBars[i].HealthDisplayLookAtCam();
            }            
        }
    }

    /// <summary>
    /// Viewport x and y run 0 to 1 across the screen and negative z means behind the camera; for
    /// example (0.5, 1.2, 10) lies above the view and fails.
    /// </summary>
    private bool isInViewOfCam(Transform t) {
        Vector3 viewportpoint = thisCam.WorldToViewportPoint(t.position);

        if (viewportpoint.x < 0 || viewportpoint.x > 1) {
            return false;
        }

        if (viewportpoint.y < 0 || viewportpoint.y > 1) {
            return false;
        }

        if (viewportpoint.z < 0) {
            return false;
        }

        return true;
    }

    public void ToggleHealthDisplayVisibility() {
        displayHealth = !displayHealth;
        SetHealthDisplayVisibility(displayHealth);
    }

    /// <summary>
    /// Does not change displayHealth; when it is on, OnPreRender recomputes every bar's visibility
    /// on the next render anyway.
    /// </summary>
    public void SetHealthDisplayVisibility(bool visible) {
        for (int i = 0; i < healthBars.Count; i++) {
            healthBars[i].UpdateHealthBarVisibility(visible);
        }
    }
}
/// <summary>
/// Frustum test against the renderer's world bounds; occlusion by other objects is not considered.
/// </summary>
public static class RendererExtensions {
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
    }
}

/*
 * Repaints one machine by sorting its mesh renderers into four slots according to which
 * base-scheme material they share, then giving each slot the matching material of the selected
 * alternative scheme. GetMeshRenderers, run from the context menu, fills the slot lists and
 * altschemes; SwitchScheme and SetScheme then pick an index and apply it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorSchemes : MonoBehaviour {

    public TriColorSchemas basescheme;

    public TriColorSchemas[] altschemes;

    /// <summary>
    /// Index into altschemes; SwitchScheme keeps it between 0 and Length minus one, while SetScheme
    /// stores any value it is given.
    /// </summary>
    public int currcolor;

    public Transform meshRoot;
    public MeshRenderer[] meshrenderers;

    public List<MeshRenderer> basecolor = new List<MeshRenderer>();
    public List<MeshRenderer> trimcolor = new List<MeshRenderer>();
    public List<MeshRenderer> jointcolor = new List<MeshRenderer>();
    public List<MeshRenderer> armorcolor = new List<MeshRenderer>();

    void Awake() {
       
    }

    public void SwitchScheme(bool up) {

        if (up) {
            currcolor++;
            if (currcolor > altschemes.Length - 1) {
                currcolor = 0;
            }
        } else {
            // Example: with three alternatives, stepping down from 0 gives 2.
            currcolor--;
            if (currcolor < 0) {
                currcolor = altschemes.Length - 1;
            }
        }

        ApplyScheme();
    }

    [ContextMenu("GetMeshRenders")]
    public void GetMeshRenderers() {
        basecolor.Clear();
        trimcolor.Clear();
        jointcolor.Clear();
        armorcolor.Clear();

        meshrenderers = meshRoot.GetComponentsInChildren<MeshRenderer>(true);

        for (int i = 0; i < meshrenderers.Length; i++) {
            // A renderer is put in the first slot whose base material it matches, and one matching
            // none is left unpainted.
            if (meshrenderers[i].sharedMaterial == basescheme.basecolor) {
                basecolor.Add(meshrenderers[i]);
            }else if (meshrenderers[i].sharedMaterial == basescheme.trimcolor) {
                trimcolor.Add(meshrenderers[i]);
            }else if (meshrenderers[i].sharedMaterial == basescheme.jointcolor) {
                jointcolor.Add(meshrenderers[i]);
            }else if (meshrenderers[i].sharedMaterial == basescheme.armorcolor) {
                armorcolor.Add(meshrenderers[i]);
            }
        }

        // Searches this object's own hierarchy, not meshRoot, and without the true flag skips
        // inactive objects.
        altschemes = GetComponentsInChildren<TriColorSchemas>();

    }
    [ContextMenu("ApplyScheme")]
    void ApplyScheme() {
        foreach (MeshRenderer mr in basecolor) {
            // After this, sharedMaterial holds the alternative material, so a later
            // GetMeshRenderers matches only renderers whose alternative equals the base.
            mr.material = altschemes[currcolor].basecolor;
        }
        foreach (MeshRenderer mr in trimcolor) {
            mr.material = altschemes[currcolor].trimcolor;
        }
        foreach (MeshRenderer mr in jointcolor) {
            mr.material = altschemes[currcolor].jointcolor;
        }
        foreach (MeshRenderer mr in armorcolor) {
            mr.material = altschemes[currcolor].armorcolor;
        }
    }

    public void SetScheme(int i) {
        currcolor = i;
        ApplyScheme();
    }

}

/*
 * Holds the four slot materials that make up one colour scheme.
 */
using UnityEngine;

public class TriColorSchemas : MonoBehaviour {

    public Material basecolor;
    public Material trimcolor;
    public Material jointcolor;
    public Material armorcolor;

}

/*
 * Gathers every ColorSchemes under schemeSource, inactive ones included, and applies one scheme
 * step or index to all of them together.
 */
using UnityEngine;

public class ColorSchemeSwitcher : MonoBehaviour {

    public Transform schemeSource;

    public ColorSchemes[] colorSchemes;

    private void Awake() {
        Init();
    }

    public void Init() {
        colorSchemes = schemeSource.GetComponentsInChildren<ColorSchemes>(true);
    }

    public void ChangeMachineColors() {
        for (int i = 0; i < colorSchemes.Length; i++) {
            // Steps each machine part back by one scheme, wrapping to the last.
            colorSchemes[i].SwitchScheme(false);
        }
    }

    public void SetMachineColors(int scheme) {
        for (int i = 0; i < colorSchemes.Length; i++) {
            colorSchemes[i].SetScheme(scheme);
        }
    }
}

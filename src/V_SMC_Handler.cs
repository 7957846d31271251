/*
 * Cycles the Image's sprite through crossHairs on each right-mouse press, wrapping from the last
 * back to the first, and lets callers tint the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class V_SMC_Handler : MonoBehaviour {

	public Sprite[] crossHairs;

	[HideInInspector]
	public int curCrossHair = 0;

	void Start () {
		
	}
	
	void Update () {

		if(Input.GetKeyDown(KeyCode.Mouse1)){
			if(curCrossHair < crossHairs.Length-1){
				curCrossHair ++;
			}else{
				curCrossHair = 0;
			}
		}
        // Reassigned every frame, so crossHairs needs at least one sprite.
        GetComponent<Image>().sprite = crossHairs[curCrossHair];


	}

    public void ChangeColor(Color color){
        GetComponent<Image>().color = color;
    }

}

/*
 * Holds two UISlider references, while Start and Update are empty.
 */
using UnityEngine;

public class VehicleSetupMenu : MonoBehaviour {
    public UISlider psi;
    public UISlider weight;

	void Start () {
	
	}
	
	void Update () {
	
	}
}

using UnityEngine;

public class LODcam : MonoBehaviour {
	
	public float[] lodDistances = new float[32];
	// Use this for initialization
	void Start () {
		
		
	}
	
	// Update is called once per frame
	void Update () {
		// Set every frame so inspector edits apply. Use one entry per layer; 0 keeps the far clip
		// plane.
		Camera.main.layerCullDistances = lodDistances;
		
	}
}

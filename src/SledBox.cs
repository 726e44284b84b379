/*
 * Each frame, sets local position to (0, 0, sled world z divided by 10 and clamped to 0..6); for
 * example, z 30 gives 3.
 */
using UnityEngine;

public class SledBox : MonoBehaviour {
	public Transform sled;

	void Start () {
	
	}
	
	void Update () {
		transform.localPosition = new Vector3(0, 0, Mathf.Clamp(this.sled.transform.position.z / 60*6, 0, 6));
	
	}
}

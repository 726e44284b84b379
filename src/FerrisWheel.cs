/*
 * Turns the wheel 0.05 degrees per physics step and gives each seat the negated wheel angles,
 * which cancels the turn.
 */
using UnityEngine;

public class FerrisWheel : MonoBehaviour {
	
	public Transform wheel;
	public Transform[] seats;

	void Start () {
		wheel = transform;
	}

	void FixedUpdate () {
		wheel.Rotate(Vector3.forward, 0.05f);

		foreach (var seat in seats) {
			seat.localRotation = Quaternion.Euler(wheel.localRotation.eulerAngles * -1);
		}
	}
}

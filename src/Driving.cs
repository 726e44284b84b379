/*
 * Each physics step above a small speed, this slides both this body and the sled sideways by the
 * steering axis, adding a random drift when a random sign is nonzero.
 */
using UnityEngine;

public class Driving : MonoBehaviour {
	public Rigidbody sled;
	public string steerAxis = "Horizontal";
	public Drivetrain dt;
	public float steerInput;
	Vector3 speed;
	public float num1;
	public float num2;
	// Use this for initialization
	void Start () {
		dt = transform.GetComponent<Drivetrain>();
		num1 = Random.Range(-1f, 1f);
		// Rounding leaves -1, 0 or 1, and 0 means no drift.
		num1 = Mathf.Round(num1);
	}
	
	void FixedUpdate () {
		// Nothing moves unless velo times 3.6 exceeds 1.
		if(Mathf.Abs(dt.velo)*3.6f > 1)
		{
			steerInput = Input.GetAxisRaw(steerAxis);

			if (num1 != 0) {
				num2 = Random.Range(0f, 1f);
				num2 = num2 + steerInput;
				speed = new Vector3(num1 * num2, 0, 0);
			} else {
				speed = new Vector3(steerInput, 0, 0);
			}

			rigidbody.MovePosition(rigidbody.position + (speed * Time.deltaTime));
			sled.MovePosition(sled.position + (speed * Time.deltaTime));
		}
	}
}

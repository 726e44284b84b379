using UnityEngine;

public class CameraSwitcher : MonoBehaviour {
	private Controller controller;
	public bool pressed;
	// Use this for initialization
	void Start () {
		controller = GameObject.FindWithTag("Controller").GetComponent<Controller>();
	}
	
	// Update is called once per frame
	void Update () {
		// OnPress only records the state and the switch runs here in Update, so each press is
		// handled once.
		if(pressed == true)
		{
			// Cleared before switching, so a held press switches cameras only once.
			pressed = false;
			controller.SwitchCameras();
		}
	}
	
	void OnPress(bool isDown)
	{
		pressed = isDown;
	}
}

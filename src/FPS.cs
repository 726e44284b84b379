using UnityEngine;

public class FPS : MonoBehaviour {
	public Controller controller;
	private float updateInterval = 0.1f;
	private float accum; // FPS accumulated over the interval
	private float frames; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private UILabel label;
	void  Start()
	{

		controller = GameObject.FindWithTag("Controller").GetComponent<Controller>();

		timeleft = updateInterval;
		label = GetComponent<UILabel>();
	}
	
	void  Update()
	{
		timeleft -= Time.deltaTime;
		// Adds the scaled instantaneous rate, so a timescale of 0.5 halves the averaged figure.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0f )
		{
			// Shows the rate from the controller's real delta time, then the averaged rate, screen
			// height and accelerometer x.
			label.text = "" + (1f/controller.real_deltatime).ToString("f0")+"/("+(accum/frames).ToString("f0")+")FPS@("+Screen.height+")" + Input.acceleration.x.ToString("f3");
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}

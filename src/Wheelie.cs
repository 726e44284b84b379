/*
 * Animates a vehicle body by moving its frame. With do_wheelie set, it tips the frame back about
 * the rear wheel up to max_angle while the rear wheel and the vehicle are fast enough. Random down
 * periods, or force_down, lower the frame again. The frame's height follows a ripple from world z
 * plus lift, and at speed the parent is nudged toward one of two twist rotations. Start must run
 * first, since it stores frame_orig_y and both twist targets.
 */
using UnityEngine;

public class Wheelie : MonoBehaviour {
	
	public bool do_wheelie;
	public bool do_truck_bounce;
	public bool is_mini;
	public float truck_bounce_amt;
	
	public Transform frame;
	public Transform wheel_rear;
	public Transform fake_wheel_front1;
	public Transform fake_wheel_front2;
	public Transform real_wheel_front1;
	public Transform real_wheel_front2;
	public Transform front;
	public Transform cog;
	
	
	public Wheel whl;
	public Drivetrain dt;
	
	public float max_force;
	public float current_force;
	public float max_angle;
	public float e;
	
	public float rotation_speed;
	public float rotation_amount;
	
	public float max_twist_angle=0.05f;

	public float cog_orig_z;
	public float frame_orig_y;
	
	public float bounce_lift=0.05f;
	public Quaternion rotate_right;
	public Quaternion rotate_left;
	
	
	public float timer;
	public bool down;
	public bool force_down;

	
	// Use this for initialization
	void Start () {
		
		cog_orig_z=cog.localPosition.z;
		frame_orig_y=frame.localPosition.y;
		// Tilts the parent one way and records it, tilts twice as far back and records that, then
		// undoes the first tilt, so rotate_right and rotate_left are equal twists either side of
		// the start.
		frame.parent.RotateAround(Vector3.forward,max_twist_angle);
		rotate_right=frame.parent.rotation;
		frame.parent.RotateAround(Vector3.forward,-2f*max_twist_angle);
		rotate_left=frame.parent.rotation;
		frame.parent.RotateAround(Vector3.forward,max_twist_angle);
	}
	
	// Update is called once per frame
	void Update () {
	
		if(do_wheelie){
		if(!is_mini){
		// About one frame in a hundred starts a down period of 1 to 3 seconds; the mini uses about
		// one in twenty and 0.25 to 1 second.
		if(!down && Random.Range(0f,1f)>0.99f){
			down=true;
			timer=Random.Range(1f,3f);
		}
		timer-=Time.deltaTime;
		if(down && timer<0){
			down=false;
			
		}
		}
		else {
		if(!down && Random.Range(0f,1f)>0.95f){
			down=true;
			timer=Random.Range(0.25f,1f);
		}
		timer-=Time.deltaTime;
		if(down && timer<0){
			down=false;
			
		}
		}
		
		
		fake_wheel_front1.rotation=real_wheel_front1.rotation;
		fake_wheel_front2.rotation=real_wheel_front2.rotation;
		
		e=frame.localRotation.eulerAngles.x;
		// Tipping needs no down period, room left below max_angle, enough rear tire speed (10, or
		// 5 for the mini) and a scaled vehicle speed above 5.
		if((!down && !force_down && rotation_amount<=max_angle && ((whl.wheelTireVelo>=10f && !is_mini) || (whl.wheelTireVelo>=5f && is_mini)) && Mathf.Abs(dt.velo)*3.6f>5f)){
			// The step shrinks as the tilt grows: with max_angle 10 and rotation_amount 0 it is
			// 9.9 times deltaTime, and at 9.9 it is zero.
			rotation_speed=(1f-(rotation_amount+0.1f)/max_angle)*10f*Time.deltaTime;
			if(is_mini) rotation_speed*=2f;
			// The step is cut to keep the total within 0..max_angle, and the frame turns by that step.
			rotation_speed=Mathf.Clamp(rotation_amount+rotation_speed,0f,max_angle)-rotation_amount;
			rotation_amount+=rotation_speed;
			rotation_amount=Mathf.Clamp(rotation_amount,0f,max_angle);
			frame.RotateAround(wheel_rear.transform.position, Vector3.left,rotation_speed);
		}
		
		else if((force_down && rotation_amount>0) || (rotation_amount>0)){
			if(force_down){
			
				// A forced drop is three times faster than a normal one and also lifts the frame
				// by bounce_lift.
				rotation_speed=(rotation_amount+0.1f)/max_angle*60f*Time.deltaTime;
				if(is_mini) rotation_speed*=2f;
				frame.localPosition=new Vector3(frame.localPosition.x,frame_orig_y+bounce_lift,frame.localPosition.z);
			}
			else{
				rotation_speed=(rotation_amount+0.1f)/max_angle*20f*Time.deltaTime;
				if(is_mini) rotation_speed*=2f;
			}
				// The last step takes off only what is left, so the frame comes back level.
				rotation_speed=Mathf.Clamp(rotation_speed,0f,rotation_amount);
				rotation_amount-=rotation_speed;
				frame.RotateAround(wheel_rear.transform.position,Vector3.left,-1f*rotation_speed);
			
			
		}
				
		
	
		
		// The sine of world z adds a ripple of 0 to 0.04, and the lift scales with the fraction of
		// max_angle reached.
		if(!force_down) frame.localPosition=new Vector3(frame.localPosition.x,(Mathf.Sin(transform.position.z)+1f)/50f+frame_orig_y+bounce_lift*rotation_amount/max_angle,frame.localPosition.z);
	}
		
		if(do_truck_bounce){
			frame.localPosition=new Vector3(frame.localPosition.x,(Mathf.Sin(transform.position.z)+1f)/50f*truck_bounce_amt+frame_orig_y+bounce_lift,frame.localPosition.z);
			
		}
		
		// Each frame picks a side at even odds, and a wheel speed of 10 gives a blend of 0.1, so
		// the body jitters between the two twists.
		if(whl.wheelTireVelo>=5){
			if(Random.Range(0,10)>4) frame.parent.rotation = Quaternion.Slerp(frame.parent.rotation, rotate_right,0.1f*(whl.wheelTireVelo/10f));
			else
			frame.parent.rotation = Quaternion.Slerp(frame.parent.rotation, rotate_left,0.1f*(whl.wheelTireVelo/10f));
		}
		
		


		
		
		
		
	}
}

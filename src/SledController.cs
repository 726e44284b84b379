/*
 * Sets up a pulling sled from the scene's tagged Controller, then drags the vehicle backward
 * harder the farther it travels along z. Start copies the sled size choice and the class presets
 * (base mass, added mass, visible weights). FixedUpdate recomputes the drag mass each step, pushes
 * the vehicle, moves the sled onto it and drives the flap animations. Update spins the wheels and
 * slides the weight box forward with distance. After the pull finishes, Update eases the box and
 * front wheels back. use_small_sled chooses which model's parts every method touches.
 */
using UnityEngine;

public class SledController : MonoBehaviour
{
    public Controller controller;
    public bool use_small_sled; // I know that we only need this once but exposing it to inspector is a lot faster :-p
    public GameObject big_sled, small_sled;
    public Transform[] rear_wheels, rear_wheels_jr;
    public Transform front_wheel_left, front_wheel_right,  fwl_jr,  fwr_jr; 
    public GameObject[] weights, weights_jr; 
    public int number_weights;
    public float multiplier1, multiplier2, multiplier3, max_vehicle_drag;
    public bool use_rigidbody_mass;

    public Rigidbody rb;
    public float start_mass;
    public float mass, mass_to_add = 10000.0f;
    public Transform rotate_root;
    public Transform box, box_jr;
    public float box_start_location, bstl_jr;
    public Animation flaps_animation, fa_jr;
    public float flap_timer;

    public float end_timer;

    public float direction;


    public Rigidbody vehicle;

    public Wheel left_wheel;
    public Wheel right_wheel;
    public float prev_vel, acceleration; 


    private void Start()
    {
        // Needs an object tagged "Controller" in the scene; FindWithTag returns null without one,
        // and GetComponent on that throws.
        controller = GameObject.FindWithTag("Controller").GetComponent<Controller>();

        vehicle = controller.vehicle.rigidbody;

        use_small_sled = controller.use_small_sled;

        if (use_small_sled)
        {
            big_sled.SetActive(false);
            small_sled.SetActive(true);
        }

        // Starting far below zero keeps the 1.5 s check in Update false until the finish resets
        // the timer to 0.
        end_timer = -10000;

        rb = rigidbody;

        // A class not matched below keeps the inspector values for start_mass, mass_to_add and
        // number_weights.
        if (controller.pulling_class == Controller.Pull_Classes._26k)
        {
            start_mass = 12000.0f;
            mass_to_add = 19000.0f;
            number_weights = 4;
		}


        if (controller.pulling_class == Controller.Pull_Classes.super_stock)
        {
            start_mass = 12000.0f;
            mass_to_add = 19000.0f;
            number_weights = 4;
        }

        if (controller.pulling_class == Controller.Pull_Classes.mini_modified)
        {
            small_sled.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            start_mass = 5000;
            mass_to_add = 7600;
            number_weights = 6;
        }


        if (controller.pulling_class == Controller.Pull_Classes.limited_modified)
        {
            start_mass = 12000;
            mass_to_add = 24000;
            number_weights = 8;
        }

        if (controller.pulling_class == Controller.Pull_Classes.unlimited_modified)
        {
            start_mass = 12000;
            mass_to_add = 24000;
            number_weights = 8;
        }

        if (controller.pulling_class == Controller.Pull_Classes.garden)
        {
            small_sled.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            start_mass = 2500;
            mass_to_add = 4500;
            number_weights = 2;
        }

        if (controller.pulling_class == Controller.Pull_Classes.work_stock_truck)
        {
            start_mass = 14000;
            mass_to_add = 21000;
            number_weights = 2;
        }

        if (controller.pulling_class == Controller.Pull_Classes.super_stock_truck)
        {
            start_mass = 20000;
            mass_to_add = 18750;
            number_weights = 6;
        }

        if (controller.pulling_class == Controller.Pull_Classes.super_semi)
        {
            start_mass = 35000;
            mass_to_add = 39500;
            number_weights = 10;
        }


        // Hides the weight slots from number_weights up to 9, so both arrays need at least 10
        // entries; with 10 weights nothing is hidden.
        for (int i = number_weights; i < 10; i++)
        {
            if (use_small_sled)
                weights_jr[i].SetActive(false);
            else
                weights[i].SetActive(false);
        }

        // A pull-off round adds 2.5% to the added mass, e.g. 19000 becomes 19475.
        if (controller.pulloff_round)
            mass_to_add *= 1.025f;

    }

    private void Update()
    {
        end_timer += Time.deltaTime;
        if (use_small_sled)
        {
            // Each frame the rear wheels turn 3 degrees per unit of vehicle speed.
            foreach (Transform rwheel in rear_wheels_jr)
                rwheel.Rotate(Vector3.right, (vehicle.velocity.magnitude * 3) );
        }
        else
        {
            foreach (Transform rwheel in rear_wheels)
                rwheel.Rotate(Vector3.right, (vehicle.velocity.magnitude * 3) );
        }



        if (controller.pulling_status == Controller.Pull_Statuses.finished)
        {
            // Clamping to 0 on the first finished frame makes end_timer count time since the
            // finish.
            if (end_timer < 0)
                end_timer = 0;
            if (end_timer > 1.5f)
            {
                if (use_small_sled)
                {
                    // Moves 1% of the remaining distance back toward the start z each frame, so
                    // the box eases in rather than snapping.
                    box_jr.localPosition = Vector3.Lerp(box_jr.localPosition, new Vector3(box_jr.localPosition.x, box_jr.localPosition.y, bstl_jr), 0.01f);

                    fwr_jr.localRotation = Quaternion.Lerp(fwr_jr.localRotation, Quaternion.Euler(new Vector3(0, 0, 0)), 0.01f);
                    // The left wheel goes through LerpAngle on its z angle, not Quaternion.Lerp,
                    // so the angle wraps the short way toward 359.9.
                    fwl_jr.localRotation = Quaternion.Euler(0, 0, Mathf.LerpAngle(fwl_jr.localRotation.eulerAngles.z, 359.9f, 0.01f));
                }

                else
                {
                    box.localPosition = Vector3.Lerp(box.localPosition, new Vector3(box.localPosition.x, box.localPosition.y, box_start_location), 0.01f);

                    front_wheel_right.localRotation = Quaternion.Lerp(front_wheel_right.localRotation, Quaternion.Euler(new Vector3(0, 0, 0)), 0.01f);
                    front_wheel_left.localRotation = Quaternion.Euler(0, 0, Mathf.LerpAngle(front_wheel_left.localRotation.eulerAngles.z, 359.9f, 0.01f));

                }
            }
        }
        else
        {
            if (use_small_sled)
            {
                // The box offset grows with sled z and tops out at 5.66 from z = 60 on; at z = 30
                // it is 2.83.
                box_jr.localPosition = new Vector3(box_jr.localPosition.x, box_jr.localPosition.y, bstl_jr + Mathf.Clamp((transform.position.z / 60) * 5.66f, 0, 5.66f));

                fwr_jr.localRotation = Quaternion.Lerp(fwr_jr.localRotation, Quaternion.Euler(new Vector3(0, 0, 60)), 0.005f);
                fwl_jr.localRotation = Quaternion.Euler(0, 0, Mathf.LerpAngle(fwl_jr.localRotation.eulerAngles.z, 300, 0.005f));
            }

            else
            {
                // Same mapping as the small sled, but the offset tops out at 7.425.
                box.localPosition = new Vector3(box.localPosition.x, box.localPosition.y, box_start_location + Mathf.Clamp((transform.position.z / 60) * 7.425f, 0, 7.425f));

                front_wheel_right.localRotation = Quaternion.Lerp(front_wheel_right.localRotation, Quaternion.Euler(new Vector3(0, 0, 60)), 0.005f);
                front_wheel_left.localRotation = Quaternion.Euler(0, 0, Mathf.LerpAngle(front_wheel_left.localRotation.eulerAngles.z, 300, 0.005f));
            }
        }
    }

    private void FixedUpdate()
    {
        // Mass ramps linearly from start_mass at z = 0 to start_mass + mass_to_add at z = 60. For
        // the 26k class at z = 30 it is 12000 + 9500 = 21500.
        mass = Mathf.Clamp(start_mass + transform.position.z / 60 * mass_to_add, 0, start_mass + mass_to_add);


        // 3.2808 turns z into feet. Past 290 ft, each further 25 ft adds a quarter of mass_to_add,
        // with no upper clamp. At z = 100 (328.08 ft) in the 26k class this adds 1.523 × 4750 ≈
        // 7235, giving about 38235.
        if (transform.position.z * 3.2808f >= 290)
            mass += ((transform.position.z * 3.2808f -290) / 25) * (mass_to_add / 4);


        // Drag applies only while the vehicle moves forward faster than 0.1 and the pull is
        // unfinished. The force magnitude equals the mass value.
        if (vehicle.velocity.z > 0.1f && controller.pulling_status != Controller.Pull_Statuses.finished)
        {
            vehicle.AddForce(Vector3.back * mass);
        }

        // The sled is placed on the vehicle after the mass is computed, so this step's mass uses
        // the previous position.
        transform.position = vehicle.transform.position;
        // The sled's yaw in degrees equals its x position.
        rotate_root.localRotation = Quaternion.Euler(new Vector3(0, transform.position.x, 0));

        flap_timer -= Time.fixedDeltaTime;



        if (use_small_sled)
        {
            foreach (AnimationState flap in fa_jr)
            {
                // flap_timer is shared by all flap states. The first one to find it expired draws
                // a new direction that the rest reuse, so all flaps change together every 0.1–0.25
                // s.
                if (flap_timer <= 0)
                {
                    flap_timer = Random.Range(0.1f, 0.25f);
                    direction = Random.Range(-1f, 1f);
                }
                // At speed 12 with direction 0.5, the playback speed is 12 / 60 × 0.5 = 0.1.
                flap.speed = vehicle.velocity.magnitude / 60 * direction;
            }
        }
        else
        {
            foreach (AnimationState flap in flaps_animation)
            {
                if (flap_timer <= 0)
                {
                    flap_timer = Random.Range(0.1f, 0.25f);
                    direction = Random.Range(-1f, 1f);
                }
                flap.speed = vehicle.velocity.magnitude / 60 * direction;
            }
        }
    }
}

// Stand-in for the vehicle-physics package: a plain model computed from its inputs. The throttle
// turns into revs and a forward push scaled by the grip of the track dirt; speed, tyre speed,
// engine temperature and boost are reported. Written for this project from the game's calls; not
// the package's code.
using UnityEngine;

public class CarController : MonoBehaviour {
    public float throttleInput, clutchInput;
    public bool touch_throttle, touch_clutch;
}

// Reads the keyboard axes each frame, or the Controller's sliders when touch is on.
public class AxisCarController : CarController {
    public string throttleAxis = "Throttle", clutchAxis = "Clutch";
    Controller controller;

    void Update() {
        if ((touch_throttle || touch_clutch) && controller == null) {
            controller = GameObject.FindWithTag("Controller").GetComponent<Controller>();
        }
        throttleInput = touch_throttle ? controller.throttle_slider.value : Mathf.Clamp01(Input.GetAxisRaw(throttleAxis));
        clutchInput = touch_clutch ? controller.clutch_slider.value : Mathf.Clamp01(Input.GetAxisRaw(clutchAxis));
    }
}

public class Wheel : MonoBehaviour {
    public float wheelTireVelo, camber;
}

public class Axles : MonoBehaviour {
    public Wheel[] allWheels;
}

[System.Serializable]
public class GroundMaterial {
    public string name;
    public float grip = 1f;
}

public class CarDynamics : MonoBehaviour {
    // Entry 3 is the track dirt.
    public GroundMaterial[] physicMaterials;
}

public class Drivetrain : MonoBehaviour {
    public float minRPM = 800f, maxRPM = 6000f;
    // The push at full throttle and full grip, held up to launchSpeed (m/s) and falling with speed
    // above it (the engine's power); the tyres' speed at full revs.
    public float driveForce = 20000f, launchSpeed = 4f, topSpeed = 10f;
    public Wheel[] poweredWheels;
    public float rpm, throttle, velo, wheelTireVelo, engine_temp, turbo_psi;
    CarController car;
    CarDynamics dynamics;

    void Start() {
        car = GetComponent<CarController>();
        dynamics = GetComponent<CarDynamics>();
        rpm = minRPM;
    }

    void FixedUpdate() {
        float dt = Time.fixedDeltaTime, engaged = 1f - car.clutchInput;
        throttle = car.throttleInput;
        rpm = Mathf.Lerp(rpm, minRPM + throttle * (maxRPM - minRPM), 4f * dt);
        float revs = (rpm - minRPM) / (maxRPM - minRPM);
        velo = Vector3.Dot(rigidbody.velocity, transform.forward);
        float push = throttle * engaged * driveForce * dynamics.physicMaterials[3].grip * Mathf.Clamp01(launchSpeed / Mathf.Abs(velo));
        rigidbody.AddForce(transform.forward * (push - rigidbody.mass * 0.1f * velo));
        // The tyres turn with the revs, so they spin when the load holds the vehicle back.
        wheelTireVelo = System.Math.Max(velo, revs * topSpeed * engaged);
        foreach (Wheel w in poweredWheels) w.wheelTireVelo = wheelTireVelo;
        engine_temp = Mathf.Clamp(engine_temp + (throttle * revs * 0.5f - 0.1f) * dt, 0f, 10f);
        turbo_psi = Mathf.Lerp(turbo_psi, 60f * throttle * revs, 2f * dt);
    }
}

// Circles its target at yawAngle degrees.
public class CarCameras : MonoBehaviour {
    public Transform target;
    public float yawAngle, distance = 15f, height = 5f;

    void LateUpdate() {
        if (!target) return;
        transform.position = target.position + Quaternion.Euler(0f, yawAngle, 0f) * new Vector3(0f, height, -distance);
        transform.rotation = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
    }
}

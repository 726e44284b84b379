/*
 * Per-frame vehicle behaviour built on the drivetrain and axis controller. It turns the rpm and
 * speed gauge needles, jiggles the driver model with speed, and ends a pull after three seconds of
 * idling in certain pull states. It also cycles the attached cameras, switches touch input, and
 * applies explosion and broken-wheel effects to sound, particles, frame and wheels. Components are
 * looked up in Awake, and Update and the effect methods depend on them.
 */
using UnityEngine;
using System;

public class VehicleController : MonoBehaviour {
    public Controller controller;
    public Drivetrain dt;
    public AxisCarController acc;
    public SoundController sc;
    public Wheelie wheelie;
    public bool auto_clutch, is_truck;
    public GameObject[] cameras;
    public Transform rpm_needle, mph_needle;
    public float needle_max_angle;
    public Transform frame, driver;
    public Vector3 driver_orig_location;
    public float steering_multiplier = 500.0f;
    public float max_lateral_force;
    public GameObject[] exhausts;
    public GameObject flames;
    public bool explosion;
    public float shutdown_timer, throttle_timer;

    void Awake() {
        // No race Controller is looked up in the Garage scene, so controller stays null and the
        // pull-status checks in Update are skipped there.
        if (!Application.loadedLevelName.Equals("Garage")) {
            controller = GameObject.FindWithTag("Controller").GetComponent<Controller>();
        }
        dt = gameObject.GetComponent<Drivetrain>();
        acc = gameObject.GetComponent<AxisCarController>();
        sc = gameObject.GetComponent<SoundController>();
        // wheelie is set only for non-trucks that have a frame, which matches BreakWheel using it
        // only on the non-truck path.
        if (frame && !is_truck) {
            wheelie = frame.gameObject.GetComponent<Wheelie>();
        }
        if (driver) {
            driver_orig_location = driver.localPosition;
        }
    }

    void Update() {
        if (rpm_needle) {
            // Needle angle is the fraction rpm/maxRPM times needle_max_angle; for example, 3000 of
            // 6000 with a 270 maximum gives 135. The speed needle multiplies velo by 2.237 and
            // treats 35 as full scale.
            rpm_needle.localRotation = Quaternion.Euler(0, dt.rpm / dt.maxRPM * needle_max_angle, 0);
            mph_needle.localRotation = Quaternion.Euler(0, Mathf.Abs(dt.velo * 2.237f) / 35.0f * needle_max_angle, 0);
        }
        
        if (driver) {
            // Each frame, x and z move halfway toward the original position plus a random offset
            // of up to 0.01, scaled by velo/10 clamped to 0..1. At velo 5 the offset is at most
            // 0.005, and at zero or negative velo the driver settles back. y stays fixed.
            driver.localPosition = new Vector3(Mathf.Lerp(driver.localPosition.x, driver_orig_location.x + UnityEngine.Random.Range(-0.01f, 0.01f) * Mathf.Clamp01(dt.velo / 10.0f), 0.5f), driver_orig_location.y, Mathf.Lerp(driver.localPosition.z, driver_orig_location.z + UnityEngine.Random.Range(-0.01f, 0.01f) * Mathf.Clamp01(dt.velo / 10.0f), 0.5f));
        }

        // throttle_timer counts seconds spent in any of three idle conditions and is reset
        // whenever none of them holds. After more than 3 seconds the pull is marked finished.
        if (controller != null) {
            if (controller.pulling_status.Equals(Controller.Pull_Statuses.pulling) && acc.throttleInput < 0.5f) {
                throttle_timer += Time.deltaTime;
                if (throttle_timer > 3.0f) {
                    controller.pulling_status = Controller.Pull_Statuses.finished;
                }
            } else if (controller.pulling_status.Equals(Controller.Pull_Statuses.ready) && acc.throttleInput < 0.25 && acc.clutchInput < 0.75f) {
                throttle_timer += Time.deltaTime;
                if (throttle_timer > 3.0f) {
                    controller.pulling_status = Controller.Pull_Statuses.finished;
                }
            } else if (controller.pulling_status.Equals(Controller.Pull_Statuses.starting) && dt.rpm < (dt.minRPM + 0.2f * dt.minRPM)) {
                throttle_timer += Time.deltaTime;
                if (throttle_timer > 3.0f) {
                    controller.pulling_status = Controller.Pull_Statuses.finished;
                }
            } else {
                throttle_timer = 0.0f;
            }
        }

        // After an explosion, once velo has spent a total of two seconds under 0.1, exhaust
        // emission is turned off. shutdown_timer is never reset.
        if (explosion && (dt.velo < 0.1f)) {
            shutdown_timer += Time.deltaTime;
            if (shutdown_timer > 2.0f) {
                foreach (GameObject exhaust in exhausts) {
                    exhaust.GetComponent<ParticleSystem>().enableEmission = false;
                }
            }
        }
    }

    void FixedUpdate() {
    }
    
    /// <summary>
    /// With first_cam_only, camera 0 is enabled and every other camera disabled. Otherwise the
    /// first active camera is disabled and the next one enabled, wrapping from last to first; with
    /// three cameras, 2 goes to 0. If no camera is active, nothing changes.
    /// </summary>
    public void SwitchCameras(bool first_cam_only) {
        for (int i = 0; i < cameras.Length; i++) {
            if (first_cam_only) {
                if (i == 0) {
                    cameras[0].SetActive(true);
                } else {
                    cameras[i].SetActive(false);
                }
            } else {
                if (cameras[i].activeSelf) {
                    if (i == (cameras.Length - 1)) {
                        cameras[i].SetActive(false);
                        cameras[0].SetActive(true);
                    } else {
                        cameras[i].SetActive(false);
                        cameras[i + 1].SetActive(true);
                    }
                    break;
                }
            }
        }
    }
    
    public void UseTouchControls(bool use) {
        // The touch clutch is enabled only when the clutch is not automatic.
        acc.touch_clutch = use && !auto_clutch;
        acc.touch_throttle = use;
    }

    public void Explosion() {
        explosion = true;
        sc.Explosion();
        sc.stopping = true;
        sc.finished = true;
        if (flames != null) {
            flames.SetActive(true);
        }
    }

    /// <summary>
    /// Handles sound like Explosion but without flames. A truck gets camber 20 on powered wheel 1.
    /// Other vehicles force the wheelie down, turn and shift the frame, and tilt both powered
    /// wheels.
    /// </summary>
    public void BreakWheel() {
        sc.Explosion();
        sc.stopping = true;
        sc.finished = true;
        if (is_truck) {
            dt.poweredWheels[1].camber = 20;
        } else {
            wheelie.force_down = true;
            frame.Rotate(Vector3.up, 10.0f);
            frame.Translate(0, -0.2f, 1.25f, Space.Self);
            dt.poweredWheels[0].camber = -15.0f;
            dt.poweredWheels[1].camber = -25.0f;
        }
    }

    public void DisableExhausts() {
        foreach (GameObject exhaust in exhausts) {
            exhaust.GetComponent<ParticleSystem>().enableEmission = false;
        }
    }
}

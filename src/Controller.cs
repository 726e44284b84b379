/*
 * Runs one sled-pull attempt from setup to payout. Start reads the chosen vehicle, class and level
 * from the SceneController; it rolls or reuses lighting, track moisture and skybox, arms a
 * possible failure, parks rival vehicles in the pits and fills the payout tables. PullButton turns
 * track moisture and the setup sliders into tire grip and hands control to the driver. Update
 * moves pulling_status from idle through starting and pulling to finished, and a clean or failed
 * finish leads to PullingResults. That method ranks the run against rolled rival distances, then
 * either books a pull-off on the SceneController, which the reloaded scene reads in Start, or pays
 * out into PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System.Linq;

public class Controller : MonoBehaviour
{
    public UILabel feet_label;
    public UILabel track_condition;
    public UILabel results1;
    public UILabel results2;
    public UILabel results3;
    public UILabel results4;
    public UILabel results5;
    public UILabel results6;
    public UILabel payout;
    public UILabel points;
    public UILabel stats;
    public UILabel message_label;
    public bool debug;
    public GameObject scene_controller_debug;
    public bool use_touch_controls;
    public bool use_small_sled;
    public SceneController sc;

    //UNITY GAME OBJECTS
    public UISlider throttle_slider;
    public UISlider clutch_slider;
    public UISlider psi;
    public UISlider weight;
    public GameObject pulling_interface;
    public GameObject pulloff_button;
    public GameObject pull_again_button;
    public GameObject garage_button;
    public Transform rpm_needle;
    public Transform mph_needle;
    public Transform temp_needle;
    public Transform boost_needle;

    //PULLING VALUES
    public float vehicle_power_factor = 1.0f;
    public Pull_Statuses pulling_status;
    public Pull_Classes pulling_class;

    //MENUS
    public GameObject track_conditions_menu;
    public GameObject pull_results_menu;

    //CAM VALUES
    public CarCameras arena_camera;

    //VEHICLE VALUES
    public GameObject vehicle;
    public VehicleController vc;
    public Drivetrain dt;
    public CarDynamics cd;

    //SLED & CHAIN VALUES
    public Transform sled;
    public HingeJoint chain;

    //OTHER
    public float max_lateral_force;
    /// <summary>
    /// Lateral drift direction. Random.Range(-1, 1) rounded gives -1 below -0.5, 1 above 0.5 and 0
    /// otherwise, so about half of all runs get no drift.
    /// </summary>
    public float num1;
    /// <summary>
    /// Drift amount, recomputed every pulling frame as num1 times a random fraction of
    /// max_lateral_force. It is zeroed when drift is off, below 3 m/s and after the finish.
    /// </summary>
    public float num2;
    /// <summary>
    /// Counts down from 3 s while idle; while it is positive the vehicle is held at the origin.
    /// </summary>
    public float start_timer;
    /// <summary>
    /// Used twice: first as time stalled while pulling, then as time since the finish. It is set to
    /// -100000 once PullingResults is called so that call happens only once.
    /// </summary>
    public float finish_timer;
    /// <summary>
    /// Vehicle z position, in metres, where an armed explosion or wheel break fires, with 1 m of
    /// slack either side.
    /// </summary>
    public float break_distance;
    public bool oob;
    public bool explosion;
    public bool broken;
    public bool cause_explosion;
    public bool cause_break_wheel;
    /// <summary>
    /// Wall-clock time of the previous Update, used for real_deltatime.
    /// </summary>
    public System.DateTime last_dt;
    public float real_deltatime;
    public float tdt;
    public AudioSource[] animal_sounds;
    public bool day_lm;
    public bool night_lm;
    public enum Pull_Classes
	{
		super_farm,
		super_stock,
		limited_modified,
		unlimited_modified,
		mini_modified,
		garden,
		work_stock_truck,
		super_stock_truck,
		super_semi,
		_26k,
	}
    public enum Pull_Statuses
    {
        idle,
        starting,
        pulling,
        finished,
        ready
    }

    //LIGHTING & LIGHTMAP VALUES
    public Texture2D[] lightmaps_day_color;
    public Texture2D[] lightmaps_day_scale;
    public Texture2D[] lightmaps_night_color;
    public Texture2D[] lightmaps_night_scale;
    public Color day_ambient_color;
    public Color night_ambient_color;
    public Material[] day_skyboxes;
    public Material[] night_skyboxes;

    //PULLOFF VALUES
    public float pull_distance;
    /// <summary>
    /// Copied from the SceneController in Start, and set again by PullingResults when the run
    /// qualifies for a pull-off.
    /// </summary>
    public bool pulloff_round;
    public bool track_is_wet;

    public Transform[] pit_spawns;
    /// <summary>
    /// Rival vehicles parked frozen in the pits; PullButton destroys them when the pull begins.
    /// </summary>
    public List<GameObject> spawned_vehicles;
    /// <summary>
    /// Base money per class name. PullingResults scales it by level and place.
    /// </summary>
    public Dictionary<string, int> payout_values = new Dictionary<string, int>();
    /// <summary>
    /// Points per competition level, awarded for first place. Integer-divided by 10, the same value
    /// also acts as the payout bonus factor.
    /// </summary>
    public Dictionary<string, int> point_values = new Dictionary<string, int>();
    /// <summary>
    /// Per-level multiplier applied to rival distances in PullingResults.
    /// </summary>
    public Dictionary<string, float> difficulty_multipliers = new Dictionary<string, float>();

    #region pull start and stat functions
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The frame target is 20 per second. Update raises Time.timeScale when real frames take
        // longer than Unity's smoothed frame time.
        Application.targetFrameRate = 20;
        start_timer = 3.0f;

        // Outside debug, the vehicle loads from Resources at sc.vehicle_resources[name] + name. It
        // is renamed because Instantiate adds a (Clone) suffix, and later name checks must match
        // the key.
        if (!debug)
        {
            sc = GameObject.FindGameObjectWithTag("SceneController").GetComponent<SceneController>();

            vehicle = Instantiate(Resources.Load(sc.vehicle_resources[sc.vehicle_to_pull] + sc.vehicle_to_pull)) as GameObject;
            vehicle.name = sc.vehicle_to_pull;
        }
        else
        {
            // Debug mode uses a vehicle already in the scene and a SceneController taken from the
            // scene or spawned from a prefab, with a fixed Super Stock, County, indoor setup.
            if (GameObject.FindGameObjectWithTag("SceneController") == null)
            {
                sc = (Instantiate(scene_controller_debug) as GameObject).GetComponent<SceneController>();
            }
            else
            {
                sc = GameObject.FindGameObjectWithTag("SceneController").GetComponent<SceneController>();
            }

            vehicle = GameObject.FindWithTag("Vehicle");
            sc.vehicle_to_pull = vehicle.name;
            sc.competition_class = "Super Stock";
            sc.competition_level = "County";
            sc.is_indoor_arena = true;
        }

        // Maps the class name to the enum; Mini Modified and Garden also switch to the small sled.
        // A name that matches no case leaves pulling_class unchanged.
        switch (sc.competition_class)
		{
			case "Work Stock Truck":
				pulling_class = Pull_Classes.work_stock_truck;
				break;
			case "Super Stock Truck":
				pulling_class = Pull_Classes.super_stock_truck;
				break;
			case "Super Semi":
				pulling_class = Pull_Classes.super_semi;
				break;
			case "Super Farm":
				pulling_class = Pull_Classes.super_farm;
				break;
			case "Super Stock":
				pulling_class = Pull_Classes.super_stock;
				break;
			case "Limited Modified":
				pulling_class = Pull_Classes.limited_modified;
				break;
			case "Unlimited Modified":
				pulling_class = Pull_Classes.unlimited_modified;
				break;
			case "Mini Modified":
				pulling_class = Pull_Classes.mini_modified;
				use_small_sled = true;
				break;
			case "Garden":
				pulling_class = Pull_Classes.garden;
				use_small_sled = true;
				break;
		}
		
		dt = vehicle.GetComponent<Drivetrain>();
		vc = vehicle.GetComponent<VehicleController>();
		cd = vehicle.GetComponent<CarDynamics>();
		
		vc.UseTouchControls(use_touch_controls);

        // Touch sliders appear only with touch controls, and the clutch slider stays hidden when
        // the vehicle has auto_clutch.
        if (!use_touch_controls)
        {
            throttle_slider.gameObject.SetActive(false);
            clutch_slider.gameObject.SetActive(false);
        }
        else
        {
            throttle_slider.gameObject.SetActive(true);
            clutch_slider.gameObject.SetActive(true);
        }

        if (vc.auto_clutch)
        {
            clutch_slider.gameObject.SetActive(false);
        }

        message_label.gameObject.SetActive(false);
		pulling_interface.SetActive(false);
        track_conditions_menu.SetActive(true);

        pulloff_round = sc.pulloff_round;

        // A pull-off reuses the first run's lighting and moisture from the SceneController, so
        // both rounds share conditions. A normal run rolls them anew and stores them there.
        if (!pulloff_round)
        {
            #region lightmap
            // One generator gives both rolls: two created in the same instant can share a
            // time-based seed, which would tie the lighting and moisture rolls together.
            System.Random rand = new System.Random();
            // Each roll is even on 50 of its 100 values, so day versus night and wet versus dry
            // are each an even chance.
            int day_night_rand_num = rand.Next(100);

            if ((day_night_rand_num % 2) == 0)
            {
                day_lm = true;
                sc.day_lm = day_lm;
            }
            else
            {
                day_lm = false;
                sc.day_lm = day_lm;
            }

            int wet_rand_num = rand.Next(100);

            if ((wet_rand_num % 2) == 0)
            {
                track_is_wet = true;
                sc.track_is_wet = track_is_wet;
            }
            else
            {
                track_is_wet = false;
                sc.track_is_wet = track_is_wet;
            }
        }
        else
        {
            day_lm = sc.day_lm;
            track_is_wet = sc.track_is_wet;
        }

        night_lm = !day_lm;

        if (track_is_wet)
        {
            track_condition.text = "The track has high moisture.";
        }
        else
        {
            track_condition.text = "The track has low moisture.";
        }

        // Outdoors only. Night replaces every baked lightmap with the night set, index for index,
        // so both night arrays need at least as many entries as the scene has lightmaps. Day keeps
        // the baked lightmaps and changes only the ambient light and the sky.
        if (!sc.is_indoor_arena)
        {
            if (night_lm)
            {
                int lightmapsLength = LightmapSettings.lightmaps.Length;
                LightmapData[] lightmapsData = new LightmapData[lightmapsLength];

                for (int i = 0; i < lightmapsLength; i++)
                {
                    lightmapsData[i] = new LightmapData();
                }

                for (int i = 0; i < lightmapsLength; i++)
                {
                    lightmapsData[i].lightmapFar = lightmaps_night_color[i];
                    lightmapsData[i].lightmapNear = lightmaps_night_scale[i];
                }

                LightmapSettings.lightmaps = lightmapsData;
                RenderSettings.ambientLight = night_ambient_color;

                if (!pulloff_round)
                {
                    // The skybox index is stored on the SceneController so that a pull-off round
                    // shows the same sky.
                    sc.skybox_num = UnityEngine.Random.Range(0, night_skyboxes.Length);
                }         

                RenderSettings.skybox = night_skyboxes[sc.skybox_num];
            }
            else if (day_lm)
            {
                RenderSettings.ambientLight = day_ambient_color;

                if (!pulloff_round)
                {
                    sc.skybox_num = UnityEngine.Random.Range(0, day_skyboxes.Length);
                }

                RenderSettings.skybox = day_skyboxes[sc.skybox_num];
            }
        }
        #endregion

        max_lateral_force = vc.max_lateral_force;
		num1 = Random.Range(-1f, 1f);
		num1 = Mathf.Round(num1);
        // Failure roll: a 1-in-40 chance of an engine explosion, otherwise a second 1-in-40 chance
        // of a broken wheel. Either one is placed at a random point 4 to 90 m down the track.
        if (Random.Range(0, 40) == 5)
        {
            cause_explosion = true;
            break_distance = Random.Range(4f, 90f);
        }
        else if (Random.Range(0, 40) == 5)
        {
            cause_break_wheel = true;
            break_distance = Random.Range(4f, 90f);
        }
        pulling_status = Pull_Statuses.idle;
        // Sets the wall-clock baseline for the first Update.
        last_dt = System.DateTime.Now;

        arena_camera.target = vehicle.transform;

        #region spawn competing vehicles
        int spawn_num = 0;

        // The rivals are every vehicle whose resource path equals the player's vehicle's path.
        IEnumerable<string> vehicle_names =
            from pair in sc.vehicle_resources
            where pair.Value == sc.vehicle_resources[sc.vehicle_to_pull]
            select pair.Key;

        foreach (string name in vehicle_names)
        {
            // Skips the player's own vehicle by name containment. Each rival takes the next pit
            // spawn, so pit_spawns needs one entry per rival.
            if (!vehicle.name.Contains(name))
            {
                GameObject v = Instantiate(Resources.Load(sc.vehicle_resources[name] + name)) as GameObject;
                
                v.transform.position = new Vector3(pit_spawns[spawn_num].position.x, v.transform.position.y + 0.1f, pit_spawns[spawn_num].position.z);
                v.transform.rotation = pit_spawns[spawn_num].rotation;

                // A kinematic body, disabled scripts and stopped emission leave each rival as a
                // still prop until PullButton destroys it.
                v.rigidbody.isKinematic = true;

                foreach (MonoBehaviour c in v.GetComponentsInChildren<MonoBehaviour>())
                {
                    c.enabled = false;
                }

                foreach (ParticleSystem p in v.GetComponentsInChildren<ParticleSystem>())
                {
                    p.enableEmission = false;
                }
                
                spawned_vehicles.Add(v);

                spawn_num++;
            }
        }
        #endregion

        #region populate dictionaries
        // Start runs once per scene load on freshly created dictionaries, so these Add calls never
        // meet a duplicate key.
        payout_values.Add("Work Stock Truck", 150);
        payout_values.Add("Super Stock Truck", 200);
        payout_values.Add("Super Semi", 350);
        payout_values.Add("Super Farm", 150);
        payout_values.Add("Super Stock", 200);
        payout_values.Add("Limited Modified", 250);
        payout_values.Add("Unlimited Modified", 350);
        payout_values.Add("Garden", 125);
        payout_values.Add("Mini Modified", 150);

        point_values.Add("County", 5);
        point_values.Add("State", 15);
        point_values.Add("Regional", 30);
        point_values.Add("National", 50);
        point_values.Add("Grand National", 50);

        difficulty_multipliers.Add("County", 1f);
        difficulty_multipliers.Add("State", 1.1f);
        difficulty_multipliers.Add("Regional", 1.2f);
        difficulty_multipliers.Add("National", 1.3f);
        difficulty_multipliers.Add("Grand National", 1.5f);
        #endregion
    }

    /// <summary>
    /// The state checks below run in sequence, so a single frame can move from idle to starting and
    /// then on to pulling.
    /// </summary>
    void Update()
    {
        // The whole wall-clock gap since the last frame, in seconds.
        real_deltatime = (float)System.DateTime.Now.Subtract(last_dt).TotalMilliseconds / 1000f;
        last_dt = System.DateTime.Now;
        // Time.timeScale moves halfway toward the ratio of wall-clock time to smoothed frame time,
        // clamped to 1..90. Example: real 0.10 s against smoothed 0.05 s gives a ratio of 2, so a
        // scale of 1 becomes 1.5.
        Time.timeScale = Mathf.Clamp(Mathf.Lerp(Time.timeScale, (real_deltatime / Time.smoothDeltaTime), 0.5f), 1f, 90f);
        tdt = Time.smoothDeltaTime;

        // Sled z is in metres and 3.2808 converts it to feet; 2.237 converts dt.velo from m/s to
        // mph.
        feet_label.text = (sled.position.z * 3.2808f).ToString("F1") + " FT";
        stats.text = "RPM: " + dt.rpm.ToString("F0") + "\nMPH: " + Mathf.Abs(dt.velo * 2.237f).ToString("F0") + "\nTMP: " + dt.engine_temp.ToString("F0") + "\nPSI: " + dt.turbo_psi.ToString("F0");
        
        #region needles
        // Each gauge maps a full-scale value to -270 degrees and eases a quarter of the way there
        // per frame. Full scale is 9000 rpm, 30 mph, temperature 10 and 60 psi; for example, 4500
        // rpm aims at -135 degrees.
        rpm_needle.localRotation = Quaternion.Lerp(rpm_needle.localRotation, Quaternion.Euler(new Vector3(0, 0, ((dt.rpm / 9000) * -270))), 0.25f);
	    mph_needle.localRotation = Quaternion.Lerp(mph_needle.localRotation, Quaternion.Euler(new Vector3(0, 0, ((Mathf.Abs(dt.velo) * 2.237f) / 30) * -270)), 0.25f);
	    temp_needle.localRotation = Quaternion.Lerp(temp_needle.localRotation, Quaternion.Euler(new Vector3(0, 0, (dt.engine_temp / 10) * -270)), 0.25f);
	    boost_needle.localRotation = Quaternion.Lerp(boost_needle.localRotation, Quaternion.Euler(new Vector3(0, 0, (dt.turbo_psi / 60) * -270)), 0.25f);
        #endregion

        arena_camera.yawAngle += 5f * Time.deltaTime;

        if (pulling_status == Pull_Statuses.idle)
        {
            start_timer -= Time.deltaTime;

            // For the first 3 s the vehicle is pinned at x = 0, z = 0. After that only x stays
            // pinned until the pull starts.
            if (start_timer > 0f)
            {
                vehicle.transform.position = new Vector3(0f, vehicle.transform.position.y, 0f);
            }

            vehicle.transform.position = new Vector3(0f, vehicle.transform.position.y, vehicle.transform.position.z);

            // Leaving idle needs throttle over 0.3 and motion over 0.2 mph. Starting becomes
            // pulling above 3 mph.
            if (dt.throttle > 0.3f && (Mathf.Abs(dt.velo) * 2.237f) > 0.2f)
            {
                pulling_status = Pull_Statuses.starting;
            }
        }

        if (pulling_status == Pull_Statuses.starting && (Mathf.Abs(dt.velo) * 2.237f) > 3)
        {
            pulling_status = Pull_Statuses.pulling;
        }

        if (pulling_status == Pull_Statuses.pulling)
        {
            // Drift applies only when num1 is nonzero and speed exceeds 3 m/s.
            if (num1 != 0 && System.Math.Abs(dt.velo) > 3f)
            {
                num2 = num1 * Random.Range(0f, max_lateral_force);
            }
            else
            {
                num2 = 0f;
            }

            // The pull ends after more than 1 s continuously below 0.5 m/s; the timer restarts
            // when speed recovers.
            if (Mathf.Abs(dt.velo) < 0.5f)
            {
                finish_timer += Time.deltaTime;

                if (finish_timer > 1.0f)
                {
                    pulling_status = Pull_Statuses.finished;
                    finish_timer = 0.0f;
                }
            }
            else
            {
                finish_timer = 0.0f;
            }
        }

        if (pulling_status == Pull_Statuses.finished)
        {
            num2 = 0f;

            if (use_touch_controls)
            {
                clutch_slider.gameObject.SetActive(false);
                throttle_slider.gameObject.SetActive(false);
            }

            // A clean stop freezes the vehicle outright. After an out-of-bounds, explosion or
            // break, only the x constraint set at that event holds it.
            if (!oob && !explosion && !broken)
            {
                vehicle.rigidbody.isKinematic = true;
            }

            // Two seconds after the finish the results appear. The large negative reset keeps the
            // timer from passing 2 again.
            finish_timer += Time.deltaTime;

            if (finish_timer > 2.0f)
            {
                finish_timer = -100000f;
                PullingResults();
            }
        }

        if (pulling_status == Pull_Statuses.starting || pulling_status == Pull_Statuses.pulling)
        {
            // The side rays hit every layer but VehicleLayer. The rays run 90 units down each lane
            // edge at x = 5.8 and -5.9.
            if (Physics.Raycast(new Vector3(5.8f, 1f, 0f), Vector3.forward, 90f, ~(1 << LayerMask.NameToLayer("VehicleLayer"))) ||
                Physics.Raycast(new Vector3(-5.9f, 1f, 0f), Vector3.forward, 90f, ~(1 << LayerMask.NameToLayer("VehicleLayer"))))
            {
                Debug.Log("OOB!");
                message_label.gameObject.SetActive(true);
                message_label.text = "OUT OF BOUNDS";
                oob = true;
                pulling_status = Pull_Statuses.finished;
                vehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
            }

            // An armed failure fires when the vehicle is within 1 m of break_distance, then
            // disarms so it fires only once. A run that stops short of that point never triggers
            // it.
            if (cause_explosion)
            {
                if (Mathf.Abs(break_distance - vehicle.transform.position.z) <= 1f)
                {
                    Debug.Log("Explosion");
                    message_label.gameObject.SetActive(true);
                    message_label.text = "ENGINE EXPLOSION";
                    cause_explosion = false;
                    explosion = true;
                    pulling_status = Pull_Statuses.finished;
                    vehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
                    vc.Explosion();
                }
            }

            if (cause_break_wheel)
            {
                if (Mathf.Abs(break_distance - vehicle.transform.position.z) <= 1f)
                {
                    vc.BreakWheel();
                    Debug.Log("Wheel Broken");
                    message_label.gameObject.SetActive(true);
                    message_label.text = "BROKEN AXLE";
                    cause_break_wheel = false;
                    broken = true;
                    pulling_status = Pull_Statuses.finished;
                    vehicle.rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
                }
            }
        }

        if (!sc.is_indoor_arena)
        {
            // Each outdoor frame has a 1-in-100 chance to play a random animal sound, about once
            // every 5 s at 20 fps.
            if (Random.Range(0, 100) == 50)
            {
                animal_sounds[Random.Range(0, animal_sounds.Length)].Play();
            }
        }
        
    }
    #endregion

    #region pull results functions
    public void SwitchCameras()
    {
        vc.SwitchCameras(false);
    }

    /// <summary>
    /// Sets tire grip for the run from moisture, level, setup sliders and upgrades, then clears the
    /// pit rivals and moves the view to the vehicle's cameras.
    /// </summary>
    public void PullButton()
    {
        float track_var;
        float weight_var;

        // Wet tracks roll ideal psi and weight targets in 0.5..1, dry tracks in 0..0.5. A slider
        // that matches its target earns up to 0.03.
        if (track_is_wet)
        {
            track_var = Random.Range(0.5f, 1f);
            weight_var = Random.Range(0.5f, 1f);
        }
        else
        {
            track_var = Random.Range(0f, 0.5f);
            weight_var = Random.Range(0f, 0.5f);
        }

        vehicle_power_factor = 1f;
        vehicle_power_factor -= 0.06f; //track
        
        #region level and fi considerations
        // Each level cuts the factor by 0.1 more than the one before, and no_fi gives back 30% of
        // that cut. For example, State costs 0.2, or 0.14 with no_fi.
        if (sc.competition_level.Equals("County"))
        {
            vehicle_power_factor -= 0.1f; //levels
            if (sc.no_fi)
            {
                vehicle_power_factor += 0.03f;
            }
        }
        else if (sc.competition_level.Equals("State"))
        {
            vehicle_power_factor -= 0.2f; //levels
            if (sc.no_fi)
            {
                vehicle_power_factor += 0.06f;
            }
        }
        else if (sc.competition_level.Equals("Regional"))
        {
            vehicle_power_factor -= 0.3f; //levels
            if (sc.no_fi)
            {
                vehicle_power_factor += 0.09f;
            }
        }
        else if (sc.competition_level.Equals("National"))
        {
            vehicle_power_factor -= 0.4f; //levels
            if (sc.no_fi)
            {
                vehicle_power_factor += 0.12f;
            }
        }
        else if (sc.competition_level.Equals("Grand National"))
        {
            vehicle_power_factor -= 0.5f; //levels
            if (sc.no_fi)
            {
                vehicle_power_factor += 0.15f;
            }
        }
        #endregion
        
        // Example: County without no_fi, psi exactly on target, weight off by 0.5 and 5 upgrades
        // gives 1 - 0.06 - 0.1 + 0.03 + 0.015 + 0.05 = 0.935.
        vehicle_power_factor += ((1-(Mathf.Abs(track_var - psi.value))) * 0.03f);
        vehicle_power_factor += ((1-(Mathf.Abs(weight_var - weight.value))) * 0.03f);
        vehicle_power_factor += (sc.upgrade_count / 100f);
        // The factor becomes the grip of the vehicle's fourth physic material.
        cd.physicMaterials[3].grip = vehicle_power_factor;
        
        foreach (GameObject v in spawned_vehicles)
        {
            // DestroyImmediate removes the rivals at once, before the driving camera turns on.
            DestroyImmediate(v);
        }
        
        pulling_interface.SetActive(true);
        track_conditions_menu.SetActive(false);
        arena_camera.gameObject.SetActive(false);
        vc.SwitchCameras(true);
    }

    public void HintsButton()
    {
    }

    public void PulloffButton()
    {
        // Both buttons reload this scene. The next Start reads sc.pulloff_round as PullingResults
        // left it: true for a pull-off, false after a payout.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void PullAgainButton()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    public void GarageButton()
    {
        Application.LoadLevel("Garage");
    }

    /// <summary>
    /// Ranks the player's distance among six entries, fills the six result rows, then either sets
    /// up a pull-off or pays out.
    /// </summary>
    public void PullingResults()
    {
        pulling_interface.SetActive(false);

        List<float> below_300_results = new List<float>();
        List<float> pulloff_results = new List<float>();  
        // The level must be a key in difficulty_multipliers, or this lookup throws.
        float diff_mult = difficulty_multipliers[sc.competition_level];
        
        #region pulloff/normal round results
        pull_distance = sled.position.z * 3.2808f;

        if (pulloff_round)
        {
            // A pull-off reuses the saved below-300 results and rolls enough new rivals to make
            // six entries with the player; 3 saved gives 2 rivals plus the player. All of them go
            // on the pull-off list whatever their distance.
            below_300_results = sc.place_results;

            int rivals_to_roll = 6 - below_300_results.Count - 1;

            for (int i = 0; i < rivals_to_roll; i++)
            {
                float rival_distance = Mathf.Clamp(UnityEngine.Random.Range(0f, 250f) * UnityEngine.Random.Range(1f, 2f) * diff_mult, 0f, UnityEngine.Random.Range(320f, 325f));
                pulloff_results.Add(rival_distance);
            }

            pulloff_results.Add(pull_distance);
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                // Rival distance is 0..250 ft times 1..2 times the level multiplier, capped at a
                // random 320..325 ft. Example: 180 × 1.5 × 1.1 = 297 ft, just short of the 300 ft
                // pull-off line.
                float rival_distance = Mathf.Clamp(UnityEngine.Random.Range(0f, 250f) * UnityEngine.Random.Range(1f, 2f) * diff_mult, 0f, UnityEngine.Random.Range(320f, 325f));

                if (rival_distance >= 300f)
                {
                    pulloff_results.Add(rival_distance);
                }
                else
                {
                    below_300_results.Add(rival_distance);
                }
            }

            if (pull_distance >= 300f)
            {
                pulloff_results.Add(pull_distance);
            }
            else
            {
                below_300_results.Add(pull_distance);
            }
        }
       #endregion

        #region sorting
        // Sort followed by Reverse leaves each list longest first.
        below_300_results.Sort();
        below_300_results.Reverse();
        pulloff_results.Sort();
        pulloff_results.Reverse();
        #endregion
        
        int place = 0;
        // Pull-off entries fill the rows from the top, and the player's row turns red. place is
        // set from the row that holds the player's distance.
        for (int j = 0; j < pulloff_results.Count; j++)
        {
            if (j == 0)
            {
                if (pulloff_results[j] == pull_distance)
                {
                    results1.color = Color.red;
                }
                else
                {
                    results1.color = Color.white;
                }
                results1.text = pulloff_results[j].ToString("f1") + " FT PULLOFF";
            }
            else if (j == 1)
            {
                if (pulloff_results[j] == pull_distance)
                {
                    results2.color = Color.red;
                }
                else
                {
                    results2.color = Color.white;
                }
                results2.text = pulloff_results[j].ToString("f1") + " FT PULLOFF";
            }
            else if (j == 2)
            {
                if (pulloff_results[j] == pull_distance)
                {
                    results3.color = Color.red;
                }
                else
                {
                    results3.color = Color.white;
                }
                results3.text = pulloff_results[j].ToString("f1") + " FT PULLOFF";
            }
            else if (j == 3)
            {
                if (pulloff_results[j] == pull_distance)
                {
                    results4.color = Color.red;
                }
                else
                {
                    results4.color = Color.white;
                }
                results4.text = pulloff_results[j].ToString("f1") + " FT PULLOFF";
            }
            else if (j == 4)
            {
                if (pulloff_results[j] == pull_distance)
                {
                    results5.color = Color.red;
                }
                else
                {
                    results5.color = Color.white;
                }
                results5.text = pulloff_results[j].ToString("f1") + " FT PULLOFF";
            }
            else if (j == 5)
            {
                if (pulloff_results[j] == pull_distance)
                {
                    results6.color = Color.red;
                }
                else
                {
                    results6.color = Color.white;
                }
                results6.text = pulloff_results[j].ToString("f1") + " FT PULLOFF";
            }

            if (pulloff_results[j] == pull_distance)
            {
                place = j + 1;
            }
        }

        for (int z = 0; z < below_300_results.Count; z++)
        {                                                   
            // Below-300 results fill the display rows after the pull-off rows. Since z starts at
            // 0, any case whose index minus pulloff_results.Count is negative can never match, so
            // those rows keep their pull-off text.
            if (z == (0 - pulloff_results.Count))
            {
                if (below_300_results[z] == pull_distance)
                {
                    results1.color = Color.red;
                }
                else
                {
                    results1.color = Color.white;
                }
                results1.text = below_300_results[z].ToString("f1") + " FT";
            }
            else if (z == (1 - pulloff_results.Count))
            {
                if (below_300_results[z] == pull_distance)
                {
                    results2.color = Color.red;
                }
                else
                {
                    results2.color = Color.white;
                }
                results2.text = below_300_results[z].ToString("f1") + " FT";
            }
            else if (z == (2 - pulloff_results.Count))
            {
                if (below_300_results[z] == pull_distance)
                {
                    results3.color = Color.red;
                }
                else
                {
                    results3.color = Color.white;
                }
                results3.text = below_300_results[z].ToString("f1") + " FT";
            }
            else if (z == (3 - pulloff_results.Count))
            {
                if (below_300_results[z] == pull_distance)
                {
                    results4.color = Color.red;
                }
                else
                {
                    results4.color = Color.white;
                }
                results4.text = below_300_results[z].ToString("f1") + " FT";
            }
            else if (z == (4 - pulloff_results.Count))
            {
                if (below_300_results[z] == pull_distance)
                {
                    results5.color = Color.red;
                }
                else
                {
                    results5.color = Color.white;
                }
                results5.text = below_300_results[z].ToString("f1") + " FT";
            }
            else if (z == (5 - pulloff_results.Count))
            {
                if (below_300_results[z] == pull_distance)
                {
                    results6.color = Color.red;
                }
                else
                {
                    results6.color = Color.white;
                }
                results6.text = below_300_results[z].ToString("f1") + " FT";
            }

            if (below_300_results[z] == pull_distance)
            {
                place = z + pulloff_results.Count + 1;
            }
        }

        // A pull-off is booked only in a normal round where the player and at least one rival
        // reached 300 ft. The below-300 list is saved so the next round can show those rows.
        if (!pulloff_round && pull_distance >= 300f && pulloff_results.Count > 1)
        {
            pulloff_round = true;
            sc.pulloff_round = true;
            sc.place_results = below_300_results;

            pulloff_button.SetActive(true);
            pull_again_button.SetActive(false);
            garage_button.SetActive(false);
            payout.gameObject.SetActive(false);
            points.gameObject.SetActive(false);
        }
        else
        {
            // Any other outcome, including the end of a pull-off, clears the pull-off state so the
            // next load starts a normal round.
            sc.pulloff_round = false;
            sc.place_results = null;

            #region payouts and leveling points
            pulloff_button.SetActive(false);
            pull_again_button.SetActive(true);
            garage_button.SetActive(true);
            payout.gameObject.SetActive(true);
            points.gameObject.SetActive(true);

            // Payout is the class base times (1 + level points / 10, using integer division),
            // divided by √place. Super Stock at State (15 / 10 = 1) pays 400 for first and 200 for
            // fourth; County (5 / 10 = 0) pays only the base over √place.
            int pay_val = Mathf.RoundToInt(((payout_values[sc.competition_class]) + ((point_values[sc.competition_level] / 10) * payout_values[sc.competition_class])) / Mathf.Sqrt(place));
            // Points are the level points over √place, rounded. State second place gives 15 /
            // 1.414 = 10.6, so 11.
            int pt_val = Mathf.RoundToInt(point_values[sc.competition_level] / Mathf.Sqrt(place));

            payout.text = pay_val.ToString("#,##0");
            points.text = pt_val.ToString("#,##0");

            // Money and per-class points add onto their stored PlayerPrefs totals and are saved at
            // once.
            PlayerPrefs.SetInt("player_money", PlayerPrefs.GetInt("player_money") + pay_val);
            PlayerPrefs.SetInt(sc.competition_class + "_points", PlayerPrefs.GetInt(sc.competition_class + "_points") + pt_val);
            PlayerPrefs.Save();
            #endregion
        }

        pull_results_menu.SetActive(true);
    }
    #endregion
}

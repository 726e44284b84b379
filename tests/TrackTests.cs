/*
 * Tests of the pulling track. Each test reaches it through the garage as the game does, by Start,
 * a vehicle choice and a level button. Arrive can fix the scene, swap in a changed vehicle prefab
 * and switch the random breakdowns off, so a pull runs the same way each time. PullUntil then
 * holds full throttle and steps game time in 0.05 second waits. The tests check the scene set-up,
 * the sled and grip settings, the pull's status and sound phases, the results and the money and
 * points they save, pull-offs, breakdowns and the scene buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Status = Controller.Pull_Statuses;

public class TrackTests : World {
    /// <summary>
    /// Looked up on every use, because each track reload brings a new Controller.
    /// </summary>
    Controller c { get { return Get<Controller>(); } }
    /// <summary>
    /// The SceneController is found by its tag on every use, and it keeps the garage's choices from
    /// scene to scene.
    /// </summary>
    SceneController sc { get { return GameObject.FindWithTag("SceneController").GetComponent<SceneController>(); } }

    // From the garage to the track as the program joins them; the scene as the roll gave it, or
    // as asked; the vehicle's prefab as built, or as changed by prefab. No breakdown unless a test
    // asks for one.
    void Arrive(string vehicle, string level = "County", string scene = null, System.Action<GameObject> prefab = null, params string[] options) {
        // The fixed seed 4 makes the track roll and the rivals repeatable. Any options such as
        // --touch go ahead of it.
        Start(options.Concat(new[] { "--seed", "4" }).ToArray());
        if (prefab != null) {
            // The prefab is loaded from the folder that vehicle_resources gives for the vehicle,
            // plus its name. Engine.Prefab then hands out that built copy after the test's changes
            // for the same path.
            string path = sc.vehicle_resources[vehicle] + vehicle;
            GameObject built = (GameObject)Resources.Load(path);
            Engine.Prefab(path, () => { prefab(built); return built; });
        }
        // Level names lose their spaces to form the button name: "Grand National" becomes
        // SelectGrandNational.
        Do("SelectVehicle" + vehicle, "Select" + level.Replace(" ", ""));
        if (scene != null && Application.loadedLevelName != scene) {
            // is_indoor_arena is set by hand so that it agrees with the forced scene. The short
            // wait lets the reloaded scene start.
            sc.is_indoor_arena = scene == "Track_Indoors";
            Application.LoadLevel(scene);
            Do("wait 0.05");
        }
        // Cleared after arrival, since the arrival may have set these breakdown flags.
        c.cause_explosion = c.cause_break_wheel = false;
    }

    // Full throttle until the condition holds, at most a minute of game time.
    void PullUntil(System.Func<bool> done) {
        Do("hold Throttle 1");
        // At most 1200 steps of 0.05 seconds, which is 60 seconds of game time. The condition is
        // checked before each step.
        for (float t = 0; t < 60 && !done(); t += 0.05f) Do("wait 0.05");
    }

    bool Results() { return c.pull_results_menu.activeSelf; }

    [Fact]
    public void ArrivingLoadsTheVehicleParksTheRivalsAndLightsTheTrack() {
        Arrive("IH1066", scene: "Track2");
        Assert.Equal("IH1066", c.vehicle.name);
        Assert.Equal(Controller.Pull_Classes.super_farm, c.pulling_class);
        // Without --touch, no throttle slider exists.
        Assert.Null(Find("throttle_slider"));
        Assert.Equal(c.track_is_wet ? "The track has high moisture." : "The track has low moisture.", Text("track_condition"));
        Assert.Contains(RenderSettings.skybox, c.day_lm ? c.day_skyboxes : c.night_skyboxes);
        Assert.Equal(c.day_lm ? c.lightmaps_day_color[0] : c.lightmaps_night_color[0], LightmapSettings.lightmaps[0].lightmapFar);
        Assert.Equal(2, c.spawned_vehicles.Count);
        foreach (GameObject rival in c.spawned_vehicles) {
            Assert.True(rival.rigidbody.isKinematic);
            // Both rivals are parked frozen beside the lane at x = 25, with every behaviour
            // disabled.
            Assert.Equal(25f, rival.transform.position.x);
            Assert.All(rival.GetComponentsInChildren<MonoBehaviour>(), m => Assert.False(m.enabled));
        }
        Assert.Equal(Status.idle, c.pulling_status);
        SledController sled = Get<SledController>();
        // For Super Farm the fourth weight on the sled shows and the fifth does not.
        Assert.True(sled.weights[3].activeSelf);
        Assert.False(sled.weights[4].activeSelf);
    }

    [Theory]
    [InlineData("LM_v8", 12000, 24000, 8, 1f)]
    [InlineData("garden_red", 2500, 4500, 2, 0.6f)]
    [InlineData("MM_turbine", 5000, 7600, 6, 0.7f)]
    [InlineData("Peterbilt379", 35000, 39500, 10, 1f)]
    public void TheSledIsSetForTheClass(string vehicle, float start, float add, int weights, float small_scale) {
        Arrive(vehicle);
        SledController sled = Get<SledController>();
        Assert.Equal(start, sled.start_mass);
        Assert.Equal(add, sled.mass_to_add);
        Assert.Equal(small_scale < 1, sled.small_sled.activeSelf);
        Assert.Equal(small_scale < 1, !sled.big_sled.activeSelf);
        if (small_scale < 1) Assert.Equal(small_scale, sled.small_sled.transform.localScale.x);
        GameObject[] set = small_scale < 1 ? sled.weights_jr : sled.weights;
        Assert.Equal(weights, set.Count(w => w.activeSelf));
    }

    [Fact]
    public void PullButtonTurnsTheSettingsIntoGripAndShowsThePull() {
        Arrive("IH1066");
        // The right settings depend on the moisture: on a wet track 0.75 is near, on a dry one
        // 0.25. The far value is the other end, 0 when wet and 1 when dry.
        string near = c.track_is_wet ? "0.75" : "0.25", far = c.track_is_wet ? "0" : "1";
        var shown = Do("set psi " + near, "set weight " + near, "PullButton");
        // Near settings give a grip of about 0.885–0.9 on the fourth material. Far settings give
        // about 0.84–0.87.
        Assert.InRange(c.cd.physicMaterials[3].grip, 0.885f, 0.9001f);
        // Starting the pull destroys the parked rivals, so each reference converts to false.
        Assert.All(c.spawned_vehicles, v => Assert.False(v));
        Assert.Contains("shown pulling_interface", shown);
        Assert.Contains("hidden track_conditions_menu", shown);
        Assert.Contains("hidden arena_camera", shown);
        Assert.Contains("shown IH1066/camera_1", shown);
        c.psi.value = c.weight.value = float.Parse(far);
        Do("PullButton");
        Assert.InRange(c.cd.physicMaterials[3].grip, 0.84f, 0.87f);
    }

    [Fact]
    public void LevelsNaturalAspirationAndUpgradesSetTheGrip() {
        Arrive("UM_turbine", "National");
        Do("PullButton");
        // A turbine at National level gives about 0.66–0.72. IH1066 at County with 60 upgrades
        // gives about 1.44–1.5, so upgrades raise the grip strongly.
        Assert.InRange(c.cd.physicMaterials[3].grip, 0.6599f, 0.7201f);
        Arrive("IH1066");
        sc.upgrade_count = 60;
        Do("PullButton");
        Assert.InRange(c.cd.physicMaterials[3].grip, 1.4399f, 1.5001f);
    }

    [Fact]
    public void ThrottlePullsTheSledUntilTheVehicleStalls() {
        Arrive("JD7280");
        Do("PullButton");
        var statuses = new List<Status> { c.pulling_status };
        PullUntil(() => {
            if (statuses.Last() != c.pulling_status) statuses.Add(c.pulling_status);
            return c.pulling_status == Status.finished;
        });
        // Statuses are recorded only as they change, so this is the exact order: idle, starting,
        // pulling, finished.
        Assert.Equal(new[] { Status.idle, Status.starting, Status.pulling, Status.finished }, statuses);
        Assert.True(c.sled.position.z > 40f);
        // The label converts the sled's z to feet with one decimal: 50 gives 50 × 3.2808 = 164.0
        // FT.
        Assert.Equal((c.sled.position.z * 3.2808f).ToString("F1") + " FT", Text("feet_label"));
        Assert.StartsWith("RPM: 5500\nMPH: ", c.stats.text);
        Assert.NotEqual(0f, c.rpm_needle.localRotation.eulerAngles.z);
        SledController sled = Get<SledController>();
        // The weight transfer has added at least the full mass_to_add by the end of the pull.
        Assert.True(sled.mass >= sled.start_mass + sled.mass_to_add);
    }

    [Fact]
    public void ResultsRankTheFieldAndPayIntoTheSave() {
        Arrive("IH1066", "State");
        Do("PullButton");
        PullUntil(Results);
        // Below 300 feet no pull-off happens, so the results are final.
        Assert.InRange(c.pull_distance, 10f, 299f);
        UILabel[] rows = { c.results1, c.results2, c.results3, c.results4, c.results5, c.results6 };
        float[] feet = rows.Select(r => float.Parse(r.text.Split(' ')[0])).ToArray();
        Assert.Equal(feet.OrderByDescending(f => f), feet);
        // Rows are sorted longest first, and the player's row is the one coloured red.
        UILabel mine = rows.Single(r => r.color.ToString() == "red");
        Assert.Equal(c.pull_distance.ToString("f1") + " FT", mine.text);
        int place = System.Array.IndexOf(rows, mine) + 1;
        // At this level the pay is 300/√place and the points 15/√place, both rounded. Place 4
        // gives 150 and round(7.5) = 8 points.
        int pay = Mathf.RoundToInt(300 / Mathf.Sqrt(place)), points = Mathf.RoundToInt(15 / Mathf.Sqrt(place));
        Assert.Equal(pay.ToString("#,##0"), c.payout.text);
        Assert.Null(Find("pulloff_button"));
        Assert.NotNull(Find("garage_button"));
        PlayerPrefs.path = prefs;
        // The pay and points are written to the save at once, under player_money and the class's
        // "_points" key.
        Assert.Equal(pay, PlayerPrefs.GetInt("player_money"));
        Assert.Equal(points, PlayerPrefs.GetInt("Super Farm_points"));
    }

    // The results as the pull ends with the sled at that distance, the rivals' rolls seeded.
    List<string> ResultsAt(float feet, int seed) {
        // The distance is set in feet, so it is turned back into metres: 330 ft is about 100.6 m.
        // Setting the seed fixes the rivals' random results.
        c.sled.position = new Vector3(0, 0, feet / 3.2808f);
        UnityEngine.Random.seed = seed;
        c.PullingResults();
        return Do("wait 0.05");
    }

    [Fact]
    public void PassingThreeHundredWithARivalOffersAPullOffOnAHeavierSled() {
        Arrive("IH1066", "Grand National");
        Do("PullButton");
        // At 330 feet with a rival also past 300, the results offer a pull-off. Nothing is paid
        // yet, and the rivals below 300 are kept in place_results for the final ranking.
        var shown = ResultsAt(330, 1);
        Assert.Contains("shown pull_results_menu", shown);
        Assert.NotNull(Find("pulloff_button"));
        Assert.Null(Find("garage_button"));
        Assert.Null(Find("payout"));
        Assert.True(sc.pulloff_round);
        Assert.All(sc.place_results, f => Assert.True(f < 300));
        Assert.Equal(0, PlayerPrefs.GetInt("player_money"));
        int carried = sc.place_results.Count;
        shown = Do("PulloffButton");
        Assert.Contains("== " + Application.loadedLevelName + " ==", shown);
        Assert.True(c.pulloff_round);
        // The pull-off reloads the track with 2.5% more added mass: 16000 × 1.025 = 16400.
        Assert.Equal(16000 * 1.025f, Get<SledController>().mass_to_add, 1);
        Do("PullButton");
        ResultsAt(305, 2);
        Assert.NotNull(Find("garage_button"));
        Assert.Equal(6, new[] { c.results1, c.results2, c.results3, c.results4, c.results5, c.results6 }.Count(r => r.text != ""));
        // The final table fills all six rows. Only the pull-off entries carry PULLOFF, so the rows
        // without it match the results kept from the first round.
        Assert.Equal(carried, new[] { c.results1, c.results2, c.results3, c.results4, c.results5, c.results6 }.Count(r => !r.text.Contains("PULLOFF")));
        Assert.False(sc.pulloff_round);
        Assert.True(PlayerPrefs.GetInt("player_money") > 0);
    }

    [Fact]
    public void PassingThreeHundredAloneWins() {
        Arrive("IH1066");
        Do("PullButton");
        ResultsAt(310, 3);
        // Alone past 300 feet, the player wins outright. At County level first place shows 150 pay
        // and 5 points.
        Assert.Equal("310.0 FT PULLOFF", c.results1.text);
        Assert.Equal("red", c.results1.color.ToString());
        Assert.Equal("150", c.payout.text);
        Assert.Equal("5", c.points.text);
        Assert.False(sc.pulloff_round);
    }

    [Fact]
    public void TheButtonsAfterAPullReloadTheTrackOrReturnToTheGarage() {
        Arrive("IH1066");
        Do("PullButton");
        ResultsAt(100, 3);
        Controller before = c;
        Assert.Contains("== " + Application.loadedLevelName + " ==", Do("PullAgainButton"));
        // Pull Again reloads the scene, destroying the old Controller. Pressing Reset does the
        // same, and a new Controller is idle again.
        Assert.False(before);
        Assert.Equal(Status.idle, c.pulling_status);
        before = c;
        Do("press Reset");
        Assert.False(before);
        Assert.NotNull(c);
        var shown = Do("GarageButton");
        Assert.Contains("== Garage ==", shown);
        PlayerPrefs.path = prefs;
        // The garage reloads its money from the save, so it matches what the track wrote.
        Assert.Equal(PlayerPrefs.GetInt("player_money"), Get<GarageController>().player_money);
        Assert.Contains("money_label: \"" + PlayerPrefs.GetInt("player_money").ToString("#,##0") + "\"", shown);
        // County and then SwitchSceneGarage go back to the garage from the track.
        Do("SelectCounty", "SwitchSceneGarage");
        Assert.Equal("Garage", Application.loadedLevelName);
    }

    [Fact]
    public void TheCameraSwitcherCyclesTheVehicleCameras() {
        Arrive("DodgeRam");
        Do("PullButton");
        var shown = Do("press CameraSwitcher");
        Assert.Contains("hidden DodgeRam/camera_1", shown);
        Assert.Contains("shown DodgeRam/camera_2", shown);
        shown = Do("press CameraSwitcher");
        // Each press hides the current vehicle camera and shows the next. With DodgeRam's two
        // cameras, the second press comes back to camera_1.
        Assert.Contains("shown DodgeRam/camera_1", shown);
    }

    [Fact]
    public void TheEngineSoundFollowsThePull() {
        // A prefab that sits off the origin, its engine sound placed at the engine.
        Arrive("NH120", prefab: p => {
            // The prefab sits 0.5 up and its engine child sits at local (0, 1, 2), so with no
            // rotation the engine is at world (0, 1.5, 2). Every audio source of the spawned
            // vehicle must sit there.
            p.transform.position = new Vector3(0, 0.5f, 0);
            GameObject engine = new GameObject("engine");
            engine.transform.parent = p.transform;
            engine.transform.localPosition = new Vector3(0, 1, 2);
            p.GetComponent<SoundController>().enginePosition = engine;
        });
        SoundController sound = c.vehicle.GetComponent<SoundController>();
        AudioSource[] sources = c.vehicle.GetComponentsInChildren<AudioSource>();
        Assert.All(sources, a => Assert.Equal(sound.enginePosition.transform.position.ToString(), a.transform.position.ToString()));
        Do("PullButton");
        var phases = new List<string> { "idle" };
        System.Func<string> phase = () => sound.idle ? "idle" : sound.starting ? "starting" : sound.pulling ? "pulling" : sound.stopping ? "stopping" : "";
        PullUntil(() => {
            if (phase() != phases.Last()) phases.Add(phase());
            // Phases are recorded as they change, and the pull runs until five have been seen,
            // which ends with the return to idle.
            return phases.Count == 5;
        });
        Assert.Equal(new[] { "idle", "starting", "pulling", "stopping", "idle" }, phases);
        // The stop clip's tail fades out under the idle loops.
        AudioSource stop = sources.Single(a => a.clip == sound.engineStop);
        // Once back at idle, the stop clip is still playing above 0.1 volume.
        Assert.True(stop.isPlaying && stop.volume > 0.1f);
    }

    [Fact]
    public void TouchSlidersDriveTheVehicleAndDrainWhenReleased() {
        Arrive("IH1066", options: "--touch");
        Assert.NotNull(Find("throttle_slider"));
        Assert.NotNull(Find("clutch_slider"));
        Do("PullButton", "down throttle_thumb", "set throttle_slider 1", "wait 3");
        // Dragging the throttle slider to 1 drives the vehicle's throttle input, and after 3
        // seconds the vehicle has moved more than 2 m.
        Assert.Equal(1f, c.vehicle.GetComponent<AxisCarController>().throttleInput);
        Assert.True(c.vehicle.transform.position.z > 2f);
        Do("up throttle_thumb", "wait 0.2");
        // Once released, the slider drains over time: 0.6–0.85 after 0.2 seconds, and 0 by 0.8
        // seconds.
        Assert.InRange(c.throttle_slider.value, 0.6f, 0.85f);
        Do("wait 0.6");
        Assert.Equal(0f, c.throttle_slider.value);
    }

    [Fact]
    public void EffectsFollowThePull() {
        Arrive("IH1066", scene: "Track2");
        Do("wait 1");
        Assert.NotEqual(0f, Get<FerrisWheel>().transform.localRotation.eulerAngles.z);
        // The pivot mesh is turned half round, so its first vertex reads (1, 0, 1). The LOD
        // component gives the main camera its own distances array.
        Assert.Equal(new Vector3(1, 0, 1).ToString(), Get<RotatePivot180>().GetComponent<MeshFilter>().mesh.vertices[0].ToString());
        Assert.Same(Get<LODcam>().lodDistances, Camera.main.layerCullDistances);
        // The FPS label shows frames and a bracketed rate, followed by "FPS@(480)".
        Assert.Matches(@"^\d+/\(\d+\)FPS@\(480\)", Find("FPS").GetComponent<UILabel>().text);
        Do("PullButton");
        Wheelie wheelie = c.vehicle.GetComponentsInChildren<Wheelie>()[0];
        float lift = 0;
        // Records the largest wheelie lift seen, until the front has lifted and the sled is past
        // 20 m.
        PullUntil(() => (lift = System.Math.Max(lift, wheelie.rotation_amount)) > 0 && c.sled.position.z > 20);
        Assert.True(lift > 0);
        ParticleSystem smoke = c.vehicle.GetComponentsInChildren<Exhaust>()[0].PS;
        // Exhaust emission follows the engine speed as a percentage: 2750 of 5500 rpm gives 50.
        Assert.Equal(c.dt.rpm / c.dt.maxRPM * 100f, smoke.emissionRate, 1);
        Assert.True(c.vehicle.GetComponentsInChildren<Dirt>()[0].PS.emissionRate > 1f);
        Transform shadow = c.vehicle.GetComponentsInChildren<BlobShadowController>()[0].transform;
        // The shadow keeps a fixed height above the vehicle, 8.246965 higher in y.
        Assert.Equal(c.vehicle.transform.position.y + 8.246965f, shadow.position.y, 3);
        // The sled box moves up to 6 units as the sled covers 60 m: a sled at 30 m puts it at
        // 30/60 × 6 = 3, and beyond 60 m it stays at 6.
        Assert.Equal(Mathf.Clamp(c.sled.position.z / 60 * 6, 0, 6), Get<SledBox>().transform.localPosition.z, 3);
        // A long frame mid-lift takes the front to max_angle at once; the frame tilts by what is
        // counted, and comes back level.
        PullUntil(() => wheelie.rotation_amount > 5 && !wheelie.down);
        // Setting last_dt 3 seconds back makes the next frame appear 3 seconds long.
        c.last_dt = System.DateTime.Now.AddSeconds(-3);
        PullUntil(() => c.pulling_status == Status.finished);
        Assert.Equal(0f, wheelie.rotation_amount);
        Assert.InRange((wheelie.frame.localRotation.eulerAngles.x + 180) % 360 - 180, -0.01f, 0.01f);
    }

    [Fact]
    public void ALongFrameSpeedsUpGameTime() {
        Arrive("IH1066");
        c.last_dt = System.DateTime.Now.AddSeconds(-1.2);
        Do("wait 0.05");
        // A 1.2 second gap shows as a real delta of 1.2–2 seconds, and game time is sped up more
        // than five times to cover it.
        Assert.InRange(c.real_deltatime, 1.2f, 2f);
        Assert.True(Time.timeScale > 5f);
    }

    [Fact]
    public void DrivingDriftsSidewaysUntilOutOfBounds() {
        // With --debug, the track starts without the garage, using JD7280 in Super Stock with two
        // rivals.
        Start("--debug", "--seed", "4");
        Assert.Equal("JD7280", c.vehicle.name);
        Assert.Equal("Super Stock", sc.competition_class);
        Assert.Equal(2, c.spawned_vehicles.Count);
        Do("PullButton", "hold Horizontal 1");
        // Steering drifts the vehicle sideways until it goes out of bounds, more than 4 m from the
        // centre line. The sled is moved to its x, the vehicle is held there by FreezePositionX,
        // and the pull ends.
        PullUntil(() => c.oob);
        Assert.Equal("OUT OF BOUNDS", Text("message_label"));
        Assert.Equal(c.vehicle.transform.position.x, c.sled.position.x, 3);
        Assert.True(Mathf.Abs(c.vehicle.transform.position.x) > 4f);
        Assert.Equal(RigidbodyConstraints.FreezePositionX, c.vehicle.rigidbody.constraints);
        Assert.Equal(Status.finished, c.pulling_status);
    }

    [Fact]
    public void AnEngineExplosionEndsThePullWithItsSound() {
        Arrive("UM_v8");
        c.cause_explosion = true;
        // With cause_explosion set and a 10 m break distance, the engine explodes early in the
        // pull.
        c.break_distance = 10f;
        Do("PullButton");
        PullUntil(() => c.explosion);
        Assert.Equal("ENGINE EXPLOSION", Text("message_label"));
        Assert.Equal(Status.finished, c.pulling_status);
        Assert.True(c.vc.flames.activeSelf);
        SoundController sound = c.vehicle.GetComponent<SoundController>();
        Do("wait 0.5");
        Assert.True(sound.exploded);
        // Half a second later, the explosion clip is the only source still playing.
        Assert.All(c.vehicle.GetComponentsInChildren<AudioSource>(), a => Assert.Equal(a.clip == sound.engineExplosion, a.isPlaying));
    }

    [Fact]
    public void ABrokenAxleEndsThePullWithBentWheels() {
        // The explosion clip may be left out.
        Arrive("Ford8000", prefab: p => p.GetComponent<SoundController>().engineExplosion = null);
        c.cause_break_wheel = true;
        c.break_distance = 10f;
        Do("PullButton");
        PullUntil(() => c.broken);
        Assert.Equal("BROKEN AXLE", Text("message_label"));
        // A broken axle bends the first powered wheel to −15 camber, forces the front down and
        // ends the pull.
        Assert.Equal(-15f, c.dt.poweredWheels[0].camber);
        Assert.True(c.vc.wheelie.force_down);
        Assert.Equal(Status.finished, c.pulling_status);
    }
}

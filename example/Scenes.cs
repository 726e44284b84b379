// The host's part of the engine: what the scene and prefab files would hold, built in code. Every
// widget and object that a controller's inspector field names is made, with blank placeholder art
// (clips, meshes, textures, materials).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes {
    /// <summary>
    /// Registered as a layer in Build and set on every vehicle root made by Vehicle.
    /// </summary>
    public const int VehicleLayer = 8;

    // Per class: vehicle mass (kg), idle and top revs, drive force (N) and tyre speed at top revs (m/s).
    static readonly Dictionary<string, float[]> class_values = new Dictionary<string, float[]> {
        { "Work Stock Truck", new float[] { 3500, 800, 4000, 40100, 9 } },
        { "Super Stock Truck", new float[] { 4000, 900, 6000, 44400, 10 } },
        { "Super Semi", new float[] { 9000, 700, 4000, 85400, 8 } },
        { "Super Farm", new float[] { 5000, 800, 4500, 29800, 12 } },
        { "Super Stock", new float[] { 6000, 900, 5500, 35500, 12 } },
        { "Limited Modified", new float[] { 3000, 1000, 8000, 41300, 14 } },
        { "Unlimited Modified", new float[] { 3500, 1000, 9000, 41300, 15 } },
        { "Mini Modified", new float[] { 1500, 1000, 8000, 14400, 10 } },
        { "Garden", new float[] { 600, 900, 3600, 8000, 7 } },
    };

    /// <summary>
    /// The SceneController prefab returned by Engine.Prefab. Build sets it, and the Garage and
    /// Track builders hand it to their controllers, so scenes must load after Build.
    /// </summary>
    static GameObject scene_controller;

    // Registers the layers, prefabs and scenes of a new world.
    public static void Build(bool touch, bool debug) {
        Engine.AddLayer("VehicleLayer", VehicleLayer);
        // The factory runs each time the prefab is made. Strings fills the new SceneController's
        // unset public strings and lists first.
        scene_controller = Engine.Prefab("SceneController", () => {
            GameObject go = new GameObject("SceneController") { tag = "SceneController" };
            Strings(go.AddComponent<SceneController>());
            return go;
        });
        // The vehicle prefabs sit where SceneController's own table says.
        SceneController tables = ((GameObject)Object.Instantiate(scene_controller)).GetComponent<SceneController>();
        // Each entry's key is the vehicle name and its value is the prefix of the prefab path. The
        // vehicle's class comes from the vehicle_classes table.
        foreach (var v in tables.vehicle_resources) {
            string cls = tables.vehicle_classes[v.Key];
            // From C# 5 on, the foreach variable is fresh on each pass, so each factory builds its
            // own vehicle. The class is looked up once, here, not each time the prefab is made.
            Engine.Prefab(v.Value + v.Key, () => Vehicle(v.Key, cls));
        }
        // The table-reading copy is removed at once, so it never appears among the scene objects.
        Object.DestroyImmediate(tables.gameObject);
        Engine.AddScene("Garage", Garage);
        // The outdoor track never gets the debug vehicle. Only Track_Indoors passes the debug
        // flag.
        Engine.AddScene("Track2", () => Track(false, touch, false));
        Engine.AddScene("Track_Indoors", () => Track(true, touch, debug));
    }

    /// <summary>
    /// A null parent makes a root object. Passing active false leaves the object inactive until
    /// some code enables it.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component {
        return Obj(name, parent, active).AddComponent<T>();
    }

    // Unset serialised strings are "" and lists are empty, as the engine gives them.
    static void Strings(Component c) {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            if (f.GetValue(c) != null) continue;
            if (f.FieldType == typeof(string)) f.SetValue(c, "");
            else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
        }
    }

    // Makes the widget or object that each named field holds, named as the field, under parent.
    static void Widgets(Component c, Transform parent, params string[] fields) {
        foreach (string name in fields) {
            FieldInfo f = c.GetType().GetField(name);
            Type t = f.FieldType;
            object value;
            if (t == typeof(GameObject)) value = Obj(name, parent);
            else if (t == typeof(Transform)) value = Obj(name, parent).transform;
            else if (t == typeof(UISprite[])) {
                // A sprite array becomes five sibling sprites, name_0 through name_4, directly
                // under parent with alpha 0. A listed field of this type therefore starts as five
                // transparent blocks.
                UISprite[] blocks = new UISprite[5];
                for (int i = 0; i < blocks.Length; i++) {
                    blocks[i] = Add<UISprite>(name + "_" + i, parent);
                    blocks[i].alpha = 0;
                }
                value = blocks;
            } else value = Obj(name, parent).AddComponent(t);
            f.SetValue(c, value);
        }
    }

    static GameObject Field(Component c, string name) { return (GameObject)c.GetType().GetField(name).GetValue(c); }

    static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }

    static void Garage() {
        // Host's Screen treats only objects whose root is named "UI Root" as widgets, so every
        // menu widget is placed under this object.
        Transform ui = new GameObject("UI Root").transform;
        GameObject gc_object = new GameObject("GarageController") { tag = "GarageController" };
        GarageController gc = gc_object.AddComponent<GarageController>();
        // Strings runs before the assignments below, so it only fills fields that are left unset.
        Strings(gc);
        // The inspector's starting money, which a save replaces.
        gc.player_money = 100000;
        gc.scene_controller = scene_controller;
        // The music source lives on the GarageController's own object and loops its 120-second
        // clip.
        gc.garage_music = gc_object.AddComponent<AudioSource>();
        gc.garage_music.clip = Clip("garage_music", 120);
        gc.garage_music.loop = true;
        GarageMenuController gmc = new GameObject("GarageMenuController").AddComponent<GarageMenuController>();
        Strings(gmc);
        gc.gmc = gmc;
        // The two controllers hold references to each other. Both are set before any frame runs
        // their code.
        gmc.gc = gc;

        Widgets(gmc, ui, "money_label", "money_purchased_label", "music_slider", "sound_slider", "quality_low", "quality_medium",
            "quality_high", "arena_loading_screen", "PurchasedContainer", "NotPurchasedContainer", "vehicle_name",
            "purchase_container_message", "class_points", "state_points", "regional_points", "national_points", "grand_national_points");
        // Every public field whose name ends in "_purchase_label" gets a widget, found by
        // reflection, which starts hidden. The cast requires these fields to be GameObjects.
        foreach (FieldInfo f in typeof(GarageMenuController).GetFields()) {
            if (!f.Name.EndsWith("_purchase_label")) continue;
            Widgets(gmc, ui, f.Name);
            ((GameObject)f.GetValue(gmc)).SetActive(false);
        }
        // purchase_price sits under NotPurchasedContainer, so hiding that container hides the
        // price too. Print checks activeInHierarchy for new entries.
        Widgets(gmc, gmc.NotPurchasedContainer.transform, "purchase_price");
        // These widgets sit under PurchasedContainer. Any of them typed UISprite[] becomes five
        // transparent blocks.
        Widgets(gmc, gmc.PurchasedContainer.transform, "engine_blocks_1", "engine_blocks_2", "engine_blocks_3", "fi_blocks_1",
            "fi_blocks_2", "fi_blocks_3", "fs_blocks_1", "fs_blocks_2", "fs_blocks_3", "other_blocks_1", "other_blocks_2",
            "other_blocks_3", "engine_button_1", "engine_button_2", "engine_button_3", "fi_button_1", "fi_button_2",
            "fi_button_3", "fs_button_1", "fs_button_2", "fs_button_3", "other_button_1", "other_button_2", "other_button_3",
            "engine_rods_label", "engine_cam_label", "engine_heads_label", "engine_compressor_label", "engine_gasturbine_label",
            "engine_powerturbine_label", "turbo_blades_label", "turbo_intercooler_label", "sc_manifold_label",
            "sc_compressor_label", "FISwitcher", "FILabel", "sparkplugs_label", "ignition_controller_label", "injectors_label",
            "fass_label", "nozzles_label");
        // These start hidden. Print skips the new entries of objects that aren't active in the
        // hierarchy, so the first garage print leaves them out.
        gmc.arena_loading_screen.SetActive(false);
        gmc.PurchasedContainer.SetActive(false);
        gmc.NotPurchasedContainer.SetActive(false);
        gmc.money_purchased_label.gameObject.SetActive(false);
        gmc.purchase_container_message.gameObject.SetActive(false);
    }

    static void Track(bool indoors, bool touch, bool debug) {
        // The Controller comes first: its Start runs before those that read its vehicle.
        GameObject controller_object = new GameObject("Controller") { tag = "Controller" };
        Controller c = controller_object.AddComponent<Controller>();
        Strings(c);
        c.debug = debug;
        c.use_touch_controls = touch;
        c.scene_controller_debug = scene_controller;
        // The UI root follows the Controller, keeping the order that the comment above relies on.
        Transform ui = new GameObject("UI Root").transform;
        // The top-level menus go under the UI root, and each later call nests widgets under one of
        // them. Hiding a menu therefore hides its contents.
        Widgets(c, ui, "pulling_interface", "track_conditions_menu", "pull_results_menu", "message_label", "throttle_slider", "clutch_slider");
        Widgets(c, c.pulling_interface.transform, "feet_label", "stats", "rpm_needle", "mph_needle", "temp_needle", "boost_needle");
        Widgets(c, c.track_conditions_menu.transform, "track_condition", "psi", "weight");
        Widgets(c, c.pull_results_menu.transform, "results1", "results2", "results3", "results4", "results5", "results6", "payout",
            "points", "pulloff_button", "pull_again_button", "garage_button");
        // The results menu starts hidden, with its labels and buttons under it.
        c.pull_results_menu.SetActive(false);
        // The thumbs go under the sliders' objects, so they are hidden and shown along with them.
        Add<Slider>("throttle_thumb", c.throttle_slider.transform);
        Add<Slider>("clutch_thumb", c.clutch_slider.transform);
        Add<CameraSwitcher>("CameraSwitcher", c.pulling_interface.transform);
        Add<Reset>("Reset", ui);
        Obj("FPS", ui).AddComponent<UILabel>().gameObject.AddComponent<FPS>();

        // Tagged MainCamera, with CarCameras driving its position. Controller keeps it as
        // arena_camera.
        GameObject cam = new GameObject("arena_camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        c.arena_camera = cam.AddComponent<CarCameras>();
        Add<LODcam>("LODcam", null);
        // Three pit spawns, all at x 25, at z 0, 10 and 20.
        c.pit_spawns = new Transform[3];
        for (int i = 0; i < c.pit_spawns.Length; i++) {
            c.pit_spawns[i] = Obj("pit_spawn_" + (i + 1), null).transform;
            c.pit_spawns[i].position = new Vector3(25f, 0f, 10f * i);
        }
        // A flat 2 by 2 square of four vertices at y 0.
        Mesh mesh = new Mesh { name = "prop", vertices = new[] { new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(1, 0, 1), new Vector3(-1, 0, 1) } };
        MeshFilter prop = Add<MeshFilter>("prop", null);
        prop.sharedMesh = mesh;
        prop.gameObject.AddComponent<RotatePivot180>();

        c.sled = Sled();
        // The chain hinge sits on the sled's own object.
        c.chain = c.sled.gameObject.AddComponent<HingeJoint>();
        c.day_ambient_color = new Color(1f, 0.95f, 0.9f);
        c.night_ambient_color = new Color(0.2f, 0.2f, 0.35f);
        c.animal_sounds = new AudioSource[0];
        // All four lightmap fields share one empty array, and the next line does the same for the
        // skyboxes. The outdoor branch replaces them.
        c.lightmaps_day_color = c.lightmaps_day_scale = c.lightmaps_night_color = c.lightmaps_night_scale = new Texture2D[0];
        c.day_skyboxes = c.night_skyboxes = new Material[0];
        if (!indoors) {
            Texture2D[] maps = { new Texture2D(1, 1), new Texture2D(1, 1) };
            // The day colour set holds the very textures that LightmapSettings starts with.
            LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = maps[0] }, new LightmapData { lightmapFar = maps[1] } };
            c.lightmaps_day_color = maps;
            // The day and night scale fields share one two-texture array, while the night colour
            // set has its own textures.
            c.lightmaps_day_scale = c.lightmaps_night_scale = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
            c.lightmaps_night_color = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
            c.day_skyboxes = new[] { new Material { name = "day_sky_1" }, new Material { name = "day_sky_2" } };
            c.night_skyboxes = new[] { new Material { name = "night_sky_1" }, new Material { name = "night_sky_2" } };
            // Three animal sources, each with a 2-second clip. Only the outdoor track has them.
            c.animal_sounds = new AudioSource[3];
            for (int i = 0; i < 3; i++) {
                c.animal_sounds[i] = Add<AudioSource>("animal_" + (i + 1), null);
                c.animal_sounds[i].clip = Clip("animal_" + (i + 1), 2);
            }
            FerrisWheel wheel = Add<FerrisWheel>("FerrisWheel", null);
            // The Ferris wheel's four seats are children of the wheel, so they move with it.
            wheel.seats = new Transform[4];
            for (int i = 0; i < 4; i++) wheel.seats[i] = Obj("seat_" + (i + 1), wheel.transform).transform;
        }
        if (debug) {
            // As the editor's Play of this scene: a vehicle placed in it, drifting with its sled.
            GameObject vehicle = Vehicle("JD7280", "Super Stock");
            // Driving receives the sled's Rigidbody, which Sled made kinematic.
            vehicle.AddComponent<Driving>().sled = c.sled.rigidbody;
        }
    }

    /// <summary>
    /// Builds Sled, then rotate_root under it. rotate_root holds big_sled (active), small_sled
    /// (inactive) and SledBox. Each sled has its own box, four wheels, ten weights and three flap
    /// states.
    /// </summary>
    static Transform Sled() {
        GameObject sled = new GameObject("Sled");
        SledController s = sled.AddComponent<SledController>();
        sled.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider body = sled.AddComponent<BoxCollider>();
        body.size = new Vector3(2.5f, 2f, 6f);
        // A 2.5 by 2 by 6 box centred 1 up, so its bottom is level with the sled's origin.
        body.center = new Vector3(0f, 1f, 0f);
        // The inspector's values for the default class.
        s.start_mass = 10000;
        s.mass_to_add = 16000;
        s.number_weights = 4;
        s.rotate_root = Obj("rotate_root", sled.transform).transform;
        s.big_sled = Obj("big_sled", s.rotate_root);
        s.small_sled = Obj("small_sled", s.rotate_root, false);
        // SledParts returns its parts in a fixed order: box, front left, front right, rear left,
        // rear right. The indexes here depend on that order.
        Transform[] parts = SledParts(s.big_sled.transform, "");
        s.box = parts[0]; s.front_wheel_left = parts[1]; s.front_wheel_right = parts[2];
        s.rear_wheels = new[] { parts[3], parts[4] };
        s.weights = Weights(s.box);
        // The flaps animation sits on the box itself.
        s.flaps_animation = s.box.gameObject.AddComponent<Animation>();
        parts = SledParts(s.small_sled.transform, "_jr");
        s.box_jr = parts[0]; s.fwl_jr = parts[1]; s.fwr_jr = parts[2];
        s.rear_wheels_jr = new[] { parts[3], parts[4] };
        s.weights_jr = Weights(s.box_jr);
        s.fa_jr = s.box_jr.gameObject.AddComponent<Animation>();
        foreach (Animation flaps in new[] { s.flaps_animation, s.fa_jr }) {
            // Each of the two animations gets the states flap_1, flap_2 and flap_3.
            for (int i = 0; i < 3; i++) flaps.states.Add(new AnimationState { name = "flap_" + (i + 1) });
        }
        s.box_start_location = -2f;
        s.bstl_jr = -1.5f;
        // Each box starts 1 up and at its own start distance along z: -2 for the big sled and -1.5
        // for the small one.
        s.box.localPosition = new Vector3(0, 1, s.box_start_location);
        s.box_jr.localPosition = new Vector3(0, 1, s.bstl_jr);
        // SledBox points back to the sled's root transform.
        Add<SledBox>("SledBox", s.rotate_root).sled = sled.transform;
        return sled.transform;
    }

    /// <summary>
    /// The suffix keeps the two sleds' names apart. "_jr" gives names such as "box_jr" and
    /// "rear_wheel_left_jr".
    /// </summary>
    static Transform[] SledParts(Transform parent, string suffix) {
        Transform[] parts = new Transform[5];
        string[] names = { "box", "front_wheel_left", "front_wheel_right", "rear_wheel_left", "rear_wheel_right" };
        for (int i = 0; i < parts.Length; i++) parts[i] = Obj(names[i] + suffix, parent).transform;
        return parts;
    }

    static GameObject[] Weights(Transform box) {
        GameObject[] weights = new GameObject[10];
        // Weight names are built from the box's name: box_weight_1 to box_weight_10, or
        // box_jr_weight_1 and so on for the small sled.
        for (int i = 0; i < weights.Length; i++) weights[i] = Obj(box.name + "_weight_" + (i + 1), box);
        return weights;
    }

    static GameObject Vehicle(string name, string cls) {
        // The values are used by index: 0 is the mass, 1 and 2 are the idle and top revs, 3 is the
        // drive force and 4 is the tyre speed. For "Super Stock" that gives 6000 kg, 900 and 5500
        // revs, 35500 N and 12 m/s.
        float[] values = class_values[cls];
        // "Work Stock Truck", "Super Stock Truck" and "Super Semi" count as trucks. "Mini
        // Modified" and "Garden" count as small.
        bool truck = cls.Contains("Truck") || cls == "Super Semi", small = cls == "Mini Modified" || cls == "Garden";
        GameObject root = new GameObject(name) { tag = "Vehicle", layer = VehicleLayer };
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = values[0];
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.size = new Vector3(2.5f, 2.5f, 5f);
        box.center = new Vector3(0f, 1.25f, 0f);

        Wheel[] wheels = new Wheel[4];
        string[] wheel_names = { "wheel_rl", "wheel_rr", "wheel_fl", "wheel_fr" };
        for (int i = 0; i < 4; i++) {
            wheels[i] = Add<Wheel>(wheel_names[i], root.transform);
            // Even indexes go to x -1 and odd ones to x 1; the first two go to z -1.5 and the last
            // two to z 1.5. So wheel_rl sits at (-1, 0.8, -1.5) and wheel_fr at (1, 0.8, 1.5).
            wheels[i].transform.localPosition = new Vector3(i % 2 == 0 ? -1f : 1f, 0.8f, i < 2 ? -1.5f : 1.5f);
        }
        Drivetrain dt = root.AddComponent<Drivetrain>();
        dt.minRPM = values[1];
        dt.maxRPM = values[2];
        dt.driveForce = values[3];
        dt.topSpeed = values[4];
        // Only the two rear wheels are driven.
        dt.poweredWheels = new[] { wheels[0], wheels[1] };
        root.AddComponent<AxisCarController>();
        // Four ground materials, each with the default grip of 1. Drivetrain reads entry 3,
        // "dirt", as the track.
        root.AddComponent<CarDynamics>().physicMaterials = new[] {
            new GroundMaterial { name = "road" }, new GroundMaterial { name = "grass" }, new GroundMaterial { name = "sand" }, new GroundMaterial { name = "dirt" } };
        root.AddComponent<Axles>().allWheels = wheels;

        Transform body = Obj("body", root.transform).transform;
        VehicleController vc = root.AddComponent<VehicleController>();
        // Trucks get the automatic clutch, and only they do.
        vc.is_truck = vc.auto_clutch = truck;
        vc.max_lateral_force = 2f;
        vc.needle_max_angle = 270f;
        // Two vehicle cameras, both inactive at first and tagged MainCamera.
        vc.cameras = new GameObject[2];
        for (int i = 0; i < 2; i++) {
            vc.cameras[i] = Obj("camera_" + (i + 1), root.transform, false);
            vc.cameras[i].tag = "MainCamera";
            vc.cameras[i].AddComponent<Camera>();
        }
        // For trucks, parts attach to the body. For other classes they attach to the wheelie
        // frame, so the driver, exhausts and flames tilt with it.
        Transform holder = body;
        if (!truck) {
            Wheelie w = Add<Wheelie>("frame", body);
            vc.frame = holder = w.frame = w.transform;
            w.do_wheelie = true;
            w.is_mini = small;
            w.max_angle = 10f;
            w.wheel_rear = wheels[0].transform;
            w.real_wheel_front1 = wheels[2].transform;
            w.real_wheel_front2 = wheels[3].transform;
            w.fake_wheel_front1 = Obj("fake_wheel_fl", holder).transform;
            w.fake_wheel_front2 = Obj("fake_wheel_fr", holder).transform;
            w.front = Obj("front", holder).transform;
            w.cog = Obj("cog", holder).transform;
            w.whl = wheels[0];
            w.dt = dt;
        }
        vc.driver = Obj("driver", holder).transform;

        List<GameObject> exhausts = new List<GameObject>();
        Exhaust e = AddExhaust("exhaust_1", holder, exhausts);
        // The vehicle's name ending chooses the exhaust. "_allison" adds a second, smoking
        // exhaust. Any other name gets a turbo diesel; for example, "JD7280" in "Super Stock" is
        // neither truck nor fast.
        if (name.EndsWith("_v8")) e.v8 = true;
        else if (name.EndsWith("_turbine")) e.turbine = true;
        else if (name.EndsWith("_allison")) {
            e.allison_flame = true;
            AddExhaust("exhaust_2", holder, exhausts).allison_smoke = true;
        } else {
            e.turbo_diesel = true;
            e.diesel_truck = cls == "Work Stock Truck" || cls == "Super Semi";
            e.diesel_fast = cls == "Super Stock Truck";
            e.StartColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);
            e.Endcolor = new Color(0f, 0f, 0f, 0.9f);
        }
        // The exhausts keep the order they were added in, exhaust_1 first.
        vc.exhausts = exhausts.ToArray();
        // The flames start inactive.
        vc.flames = Add<ParticleSystem>("flames", holder, false).gameObject;

        SoundController sound = root.AddComponent<SoundController>();
        sound.engineStart = Clip("engine_start", 4f);
        sound.enginePull = Clip("engine_pull", 3f);
        sound.engineStop = Clip("engine_stop", 3f);
        sound.engineExplosion = Clip("engine_explosion", 2f);
        sound.engineThrottle = Clip("engine_throttle", 1f);
        sound.engineNoThrottle = Clip("engine_no_throttle", 1f);

        string[] dirt_names = { "dirt_left", "dirt_right", "dirt_front", "dust_cloud" };
        // Four dirt emitters. Only dirt_front is marked as a front wheel, and only dust_cloud as
        // the dust cloud.
        foreach (string dirt_name in dirt_names) {
            Dirt d = Add<Dirt>(dirt_name, root.transform);
            d.gameObject.AddComponent<ParticleSystem>();
            d.gameObject.AddComponent<Renderer>();
            d.is_front_wheel = dirt_name == "dirt_front";
            d.is_dustcloud = dirt_name == "dust_cloud";
        }
        Add<BlobShadowController>("blob_shadow", root.transform);
        return root;
    }

    /// <summary>
    /// Adds the exhaust's object to the caller's list and returns its Exhaust, so the caller can
    /// set its flags.
    /// </summary>
    static Exhaust AddExhaust(string name, Transform parent, List<GameObject> exhausts) {
        GameObject go = Obj(name, parent);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<Renderer>();
        exhausts.Add(go);
        return go.AddComponent<Exhaust>();
    }
}

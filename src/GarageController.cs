/*
 * Runs the garage. It finds or creates the SceneController, builds one VehicleStats per key of
 * sc.vehicle_resources, then loads money, settings, class points and per-vehicle ownership and
 * upgrade levels from PlayerPrefs. Buying, selling and upgrading use a price fixed per class and
 * persist through SaveGame. StartPull hands the chosen vehicle, class, level and upgrade total to
 * the SceneController and starts its scene switch. The stats list must exist before LoadGame,
 * which only fills entries that are already there.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GarageController : MonoBehaviour {
    public bool is_google;
    public bool is_amazon;
    public bool is_apple;

	public GameObject scene_controller;
	public SceneController sc;
	public GarageMenuController gmc;
	public AudioSource garage_music;
	/// <summary>
	/// The default of 2 stays unless a save exists, and it is applied through ApplyQualitySettings
	/// only after loading.
	/// </summary>
	public int quality_level = 2;

	public int player_money;

	/// <summary>
	/// There is one point total per class. Each is read by GetClassPoints for chosen_class and
	/// stored under the key "&lt;class name&gt;_points".
	/// </summary>
	public int
		work_stock_truck_points,
		super_stock_truck_points,
		twd_points,
		super_semi_points,
		super_farm_points,
		super_stock_points,
		limited_modified_points,
		unlimited_modified_points,
		mini_modified_points,
		garden_points;

	/// <summary>
	/// Ownership plus four upgrade groups with three levels each. StartPull sums all twelve levels,
	/// and each field is saved under the key "&lt;name&gt;:&lt;field&gt;".
	/// </summary>
	public class VehicleStats {
		public string name;
		public bool is_owned;
		public int engine_level_1, engine_level_2, engine_level_3;
		public int fi_level_1, fi_level_2, fi_level_3;
		public int fuel_system_level_1, fuel_system_level_2, fuel_system_level_3;
		public int other_level_1, other_level_2, other_level_3;
	}

	public List<GameObject> vehicles = new List<GameObject>();
	/// <summary>
	/// Entries follow the enumeration order of vehicle_resources. Lookups by name scan the list
	/// linearly and stop at the first match.
	/// </summary>
	public List<VehicleStats> vehicle_stats = new List<VehicleStats>();

	/// <summary>
	/// When chosen_class is empty, StartPull, PurchaseVehicle, SellVehicle and PurchaseUpgrade fill
	/// it from sc.vehicle_classes for the vehicle involved.
	/// </summary>
	public string chosen_class, chosen_vehicle, chosen_competition_level;
	public GameObject vehicle_on_display;

	void Start () {
		Application.targetFrameRate = 30;
		// Keeps the screen from dimming while in the garage.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// A new SceneController is made from the prefab only when no object tagged SceneController
		// is found. Otherwise the existing one is reused.
		if(GameObject.FindGameObjectWithTag("SceneController") == null) {
			sc = (Instantiate(scene_controller) as GameObject).GetComponent<SceneController>();
			sc.name = "SceneController";
		} else {
			sc = GameObject.FindGameObjectWithTag("SceneController").GetComponent<SceneController>();
		}

		//Create VehicleStats data for each player vehicle
		foreach(var v in sc.vehicle_resources) {
			vehicle_stats.Add(new VehicleStats());
			// The new entry is the last element. Only its name is set, so it stays unowned with
			// all levels at 0 until LoadGame finds saved values.
			VehicleStats vs = vehicle_stats[vehicle_stats.Count - 1];
			vs.name = v.Key;			
		}

		LoadGame();

		garage_music.Play();
	}

	/// <summary>
	/// Returns the ownership of the first entry with that name; an unknown name counts as not
	/// owned.
	/// </summary>
	public bool VehicleOwned(string vehicle_name) {
		foreach(var v in vehicle_stats) {
			if(v.name.Equals(vehicle_name)) {
				return v.is_owned;
			}
		}

		return false;
	}

	void Update () {

	}

	/// <summary>
	/// Returns null for a name that is not a key of vehicle_resources. StartPull, PurchaseVehicle
	/// and SellVehicle use the result directly, so they need a known name.
	/// </summary>
	public VehicleStats GetVehicleStats(string vehicle_name) {		
		foreach(var vs in vehicle_stats) {			
			if(vs.name == vehicle_name) {
				return vs;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the class points of chosen_class; an unknown class gives 0.
	/// </summary>
	public int GetClassPoints() {
		if(string.Equals(chosen_class, "Work Stock Truck")) {
			return work_stock_truck_points;
		} else if(string.Equals(chosen_class, "Super Stock Truck")) {
			return super_stock_truck_points;
		} else if(string.Equals(chosen_class, "Super Semi")) {
			return super_semi_points;
		} else if(string.Equals(chosen_class, "Super Farm")) {
			return super_farm_points;
		} else if(string.Equals(chosen_class, "Super Stock")) {
			return super_stock_points;
		} else if(string.Equals(chosen_class, "Limited Modified")) {
			return limited_modified_points;
        } else if (string.Equals(chosen_class, "Unlimited Modified")) {
                return unlimited_modified_points;
		} else if(string.Equals(chosen_class, "Mini Modified")) {
			return mini_modified_points;
		} else if(string.Equals(chosen_class, "Garden")) {
			return garden_points;
		}

		return 0;
	}

	public void StartPull() {
		if(chosen_class.Equals(string.Empty)) {
			chosen_class = sc.vehicle_classes[chosen_vehicle];
		}

		sc.vehicle_to_pull = chosen_vehicle;
		sc.competition_class = chosen_class;
		sc.competition_level = chosen_competition_level;
		// no_fi is true only when the vehicle is in neither gmc.turbo_vehicles nor
		// gmc.sc_vehicles.
		if(!gmc.turbo_vehicles.Contains(chosen_vehicle) && !gmc.sc_vehicles.Contains(chosen_vehicle)) {
			sc.no_fi = true;
		} else {
			sc.no_fi = false;
		}

		VehicleStats vs = GetVehicleStats(chosen_vehicle);
		// For example, engine levels 1,1,0 and fi levels 1,0,0 with every other level 0 give an
		// upgrade_count of 3.
		int upgrade_count = vs.engine_level_1 + vs.engine_level_2 + vs.engine_level_3 +
							vs.fi_level_1 + vs.fi_level_2 + vs.fi_level_3 +
							vs.fuel_system_level_1 + vs.fuel_system_level_2 + vs.fuel_system_level_3 +
							vs.other_level_1 + vs.other_level_2 + vs.other_level_3;
		sc.upgrade_count = upgrade_count;

		// The coroutine runs on this component, so it depends on this object staying active.
		StartCoroutine(sc.SwitchScenePull());
	}

	public int PurchaseVehicle(string vehicle_name) {
		if(chosen_class.Equals(string.Empty)) {
			chosen_class = sc.vehicle_classes[vehicle_name];
		}

		VehicleStats vs = GetVehicleStats(vehicle_name);
		
		// Money equal to the price or more buys the vehicle. Returns 0 on success and 1 otherwise.
		if(player_money >= GetVehiclePrice(chosen_class)) {
			player_money -= GetVehiclePrice(chosen_class);
			vs.is_owned = true;
			
			PlayerPrefs.SetInt("player_money", player_money);
			SaveGame();
			
			return 0;
		} else {
			return 1;
        }
    }

	public bool SellVehicle(string vehicle_name) {
		if(chosen_class.Equals(string.Empty)) {
			chosen_class = sc.vehicle_classes[vehicle_name];
		}

		VehicleStats vs = GetVehicleStats(vehicle_name);
		
		// Credits the full class price and always returns true.
		player_money += GetVehiclePrice(chosen_class);
		vs.is_owned = false;
		
		PlayerPrefs.SetInt("player_money", player_money);
		SaveGame();

		return true;
	}

	public bool PurchaseUpgrade(VehicleStats vs, int price) {
		if(chosen_class.Equals(string.Empty)) {
			chosen_class = sc.vehicle_classes[chosen_vehicle];
		}

		// A price equal to the money is accepted and leaves 0. Nothing is saved here.
		if(price <= player_money) {
			// Only the money is deducted; the caller raises the stage and saves.
			player_money = player_money - price;

			return true;
		}

		return false;
	}

	public void SwitchDisplayVehicle(string vehicle_name) {
		// An unknown name is ignored, as is a request for the vehicle already on display.
		if(!sc.vehicle_resources.ContainsKey(vehicle_name)) {
			return;
		}

		if(vehicle_on_display != null) {
			if(vehicle_on_display.name.Equals(vehicle_name)) {
				return;
			}
		}

		if(vehicle_on_display != null) {
			// The old model is removed at once rather than at the end of the frame, so it never
			// exists alongside the new one.
			DestroyImmediate(vehicle_on_display);
		}
		// The resource path is the dictionary value followed directly by the name. For example, a
		// value of "Trucks/" and a name of "A" load "Trucks/A".
		vehicle_on_display = Instantiate(Resources.Load(sc.vehicle_resources[vehicle_name] + vehicle_name)) as GameObject;
		vehicle_on_display.name = vehicle_name;
		// Every displayed vehicle gets the same fixed pose, turned 40 degrees about the vertical
		// axis.
		vehicle_on_display.transform.position = new Vector3(-1.6f, 0, -2.5f);
		vehicle_on_display.transform.rotation = Quaternion.Euler(0f, 40f, 0f);
		vehicle_on_display.GetComponent<VehicleController>().DisableExhausts();

		// Exhausts are disabled before all scripts on the model are turned off, including its
		// VehicleController. Active objects tagged MainCamera are then deactivated, and the model
		// is made kinematic so physics cannot move it.
		foreach(var sm in vehicle_on_display.GetComponentsInChildren<MonoBehaviour>()) {
			sm.enabled = false;
		}
		foreach(var g in GameObject.FindGameObjectsWithTag("MainCamera")) {
			g.SetActive(false);
		}
		vehicle_on_display.rigidbody.isKinematic = true;
	}

	/// <summary>
	/// Settings and class points use fixed keys, and each vehicle's fields use
	/// "&lt;name&gt;:&lt;field&gt;". PlayerPrefs.Save writes them to disk.
	/// </summary>
	public void SaveGame() {
		PlayerPrefs.SetInt("player_money", player_money);
		PlayerPrefs.SetFloat("music_volume", garage_music.volume);
		PlayerPrefs.SetFloat("volume", AudioListener.volume);
		
		PlayerPrefs.SetInt("quality_level", quality_level);
		
		PlayerPrefs.SetInt("Work Stock Truck_points", work_stock_truck_points);
		PlayerPrefs.SetInt("Super Stock Truck_points", super_stock_truck_points);
		PlayerPrefs.SetInt("Super Semi_points", super_semi_points);
		PlayerPrefs.SetInt("Super Farm_points", super_farm_points);
		PlayerPrefs.SetInt("Super Stock_points", super_stock_points);
		PlayerPrefs.SetInt("Limited Modified_points", limited_modified_points);
		PlayerPrefs.SetInt("Mini Modified_points", mini_modified_points);
        PlayerPrefs.SetInt("Unlimited Modified_points", unlimited_modified_points);
		PlayerPrefs.SetInt("Garden_points", garden_points);

		foreach(var vs in vehicle_stats) {
			string key = vs.name;
			
			PlayerPrefs.SetInt(key + ":is_owned", Convert.ToInt32(vs.is_owned));
			
			PlayerPrefs.SetInt(key + ":engine_level_1", vs.engine_level_1);
			PlayerPrefs.SetInt(key + ":engine_level_2", vs.engine_level_2);
			PlayerPrefs.SetInt(key + ":engine_level_3", vs.engine_level_3);
			
			PlayerPrefs.SetInt(key + ":fi_level_1", vs.fi_level_1);
			PlayerPrefs.SetInt(key + ":fi_level_2", vs.fi_level_2);
			PlayerPrefs.SetInt(key + ":fi_level_3", vs.fi_level_3);
			
			PlayerPrefs.SetInt(key + ":fuel_system_level_1", vs.fuel_system_level_1);
			PlayerPrefs.SetInt(key + ":fuel_system_level_2", vs.fuel_system_level_2);
			PlayerPrefs.SetInt(key + ":fuel_system_level_3", vs.fuel_system_level_3);
			
			PlayerPrefs.SetInt(key + ":other_level_1", vs.other_level_1);
			PlayerPrefs.SetInt(key + ":other_level_2", vs.other_level_2);
			PlayerPrefs.SetInt(key + ":other_level_3", vs.other_level_3);
		}

		PlayerPrefs.Save();
	}

	public void LoadGame() {
		//If there is no save file, return
		if(!PlayerPrefs.HasKey("player_money")) {
			return;
		}
		
		player_money = PlayerPrefs.GetInt("player_money");
		garage_music.volume = PlayerPrefs.GetFloat("music_volume");
		AudioListener.volume = PlayerPrefs.GetFloat("volume");
		
		quality_level = PlayerPrefs.GetInt("quality_level");

		work_stock_truck_points = PlayerPrefs.GetInt("Work Stock Truck_points");
		super_stock_truck_points = PlayerPrefs.GetInt("Super Stock Truck_points");
		super_semi_points = PlayerPrefs.GetInt("Super Semi_points");
		super_farm_points = PlayerPrefs.GetInt("Super Farm_points");
		super_stock_points = PlayerPrefs.GetInt("Super Stock_points");
		limited_modified_points = PlayerPrefs.GetInt("Limited Modified_points");
		mini_modified_points = PlayerPrefs.GetInt("Mini Modified_points");
		unlimited_modified_points = PlayerPrefs.GetInt("Unlimited Modified_points");
			garden_points = PlayerPrefs.GetInt("Garden_points");
		
		foreach(var v in vehicle_stats) {
			string key = v.name;
			
			// A vehicle without a saved entry keeps its defaults; later vehicles still load.
			if(!PlayerPrefs.HasKey(key + ":is_owned"))
				continue;
			
			// Ownership is stored as 0 or 1, and Convert.ToBoolean maps any nonzero value to true.
			v.is_owned = Convert.ToBoolean(PlayerPrefs.GetInt(key + ":is_owned"));
			
			v.engine_level_1 = PlayerPrefs.GetInt(key + ":engine_level_1");
			v.engine_level_2 = PlayerPrefs.GetInt(key + ":engine_level_2");
			v.engine_level_3 = PlayerPrefs.GetInt(key + ":engine_level_3");
			
			v.fi_level_1 = PlayerPrefs.GetInt(key + ":fi_level_1");
			v.fi_level_2 = PlayerPrefs.GetInt(key + ":fi_level_2");
			v.fi_level_3 = PlayerPrefs.GetInt(key + ":fi_level_3");
			
			v.fuel_system_level_1 = PlayerPrefs.GetInt(key + ":fuel_system_level_1");
			v.fuel_system_level_2 = PlayerPrefs.GetInt(key + ":fuel_system_level_2");
			v.fuel_system_level_3 = PlayerPrefs.GetInt(key + ":fuel_system_level_3");
			
			v.other_level_1 = PlayerPrefs.GetInt(key + ":other_level_1");
			v.other_level_2 = PlayerPrefs.GetInt(key + ":other_level_2");
			v.other_level_3 = PlayerPrefs.GetInt(key + ":other_level_3");
		}
		
		ApplyQualitySettings();
	}

	public void ApplyQualitySettings() {
		// Passing false means Unity does not apply the expensive quality changes when switching
		// levels.
		QualitySettings.SetQualityLevel(quality_level, false);
	}

	/// <summary>
	/// Class names are matched exactly and are case-sensitive. An unknown class costs 0, so
	/// PurchaseVehicle succeeds with any money and SellVehicle credits nothing.
	/// </summary>
	public int GetVehiclePrice(string vehicle_class) {
		if(string.Equals(vehicle_class, "Garden")) {
			return 50000;
		} else if(string.Equals(vehicle_class, "Work Stock Truck")) {
			return 75000;
		} else if(string.Equals(vehicle_class, "Super Farm")) {
			return 75000;
		} else if(string.Equals(vehicle_class, "Mini Modified")) {
			return 100000;
		} else if(string.Equals(vehicle_class, "Super Stock Truck")) {
			return 150000;
		} else if(string.Equals(vehicle_class, "Super Stock")) {
			return 150000;
		} else if(string.Equals(vehicle_class, "Limited Modified")) {
			return 250000;
		} else if(string.Equals(vehicle_class, "Super Semi")) {
			return 360000;
		} else if(string.Equals(vehicle_class, "Unlimited Modified")) {
			return 360000;
		}

		return 0;
	}

	public void BuyMoney(int amount) {
        // Only these five amounts start a purchase, each with a product identifier ending in that
        // amount. Any other amount does nothing.
        if (amount == 50000) {
            Unibiller.initiatePurchase("com.fenmedex.pullingusa.50000", string.Empty);
        } else if (amount == 150000) {
            Unibiller.initiatePurchase("com.fenmedex.pullingusa.150000", string.Empty);
        } else if (amount == 350000) {
            Unibiller.initiatePurchase("com.fenmedex.pullingusa.350000", string.Empty);
        } else if (amount == 750000) {
            Unibiller.initiatePurchase("com.fenmedex.pullingusa.750000", string.Empty);
        } else if (amount == 1200000) {
            Unibiller.initiatePurchase("com.fenmedex.pullingusa.1200000", string.Empty);
        }
    }
}

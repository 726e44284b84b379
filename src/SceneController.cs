/*
 * Persists across scene loads, holding race settings and vehicle lookup tables, and handles in-app
 * purchases. Awake fills two dictionaries keyed by the same vehicle names: one gives a resource
 * folder path, the other a class display name. Start hooks five Unibiller events and initialises
 * billing. A completed purchase adds coins to the saved money, and goes through the garage
 * controller when the Garage scene is loaded. SwitchScenePull and SwitchSceneGarage load a track
 * or the garage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SceneController : MonoBehaviour {
    public GarageController gc;
    public Dictionary<string, string> vehicle_resources = new Dictionary<string, string>();
    public Dictionary<string, string> vehicle_classes = new Dictionary<string, string>();
    public string vehicle_to_pull, competition_class, competition_level;
    public List<float> place_results = new List<float>(), place_results_pulloff = new List<float>();
    public bool pulloff_round, no_fi, day_lm, track_is_wet, is_indoor_arena;
    public int upgrade_count, skybox_num;

    /// <summary>
    /// DontDestroyOnLoad keeps this object, with its tables and settings, alive when LoadLevel
    /// replaces the scene. Dictionary.Add throws on a repeated key, so each vehicle name may appear
    /// only once per table.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(this);

        // Twenty-seven vehicles, three per folder, spread over three truck folders and six tractor
        // folders. Each key here also appears in vehicle_classes below.
        vehicle_resources.Add("DodgeRam", "Trucks/work_stock_truck/");
        vehicle_resources.Add("Duramax_Dually", "Trucks/work_stock_truck/");
        vehicle_resources.Add("FordF350", "Trucks/work_stock_truck/");
        vehicle_resources.Add("DodgeRam_SS", "Trucks/super_stock_truck/");
        vehicle_resources.Add("Duramax_Dually_SS", "Trucks/super_stock_truck/");
        vehicle_resources.Add("FordF350_SS", "Trucks/super_stock_truck/");
        vehicle_resources.Add("Peterbilt379", "Trucks/super_semi/");
        vehicle_resources.Add("KenworthK100", "Trucks/super_semi/");
        vehicle_resources.Add("MackSemi", "Trucks/super_semi/");
        vehicle_resources.Add("IH1066", "Tractors/super_farm/");
        vehicle_resources.Add("JD3650", "Tractors/super_farm/");
        vehicle_resources.Add("Ford8000", "Tractors/super_farm/");
        vehicle_resources.Add("JD7280", "Tractors/super_stock/");
        vehicle_resources.Add("Case275", "Tractors/super_stock/");
        vehicle_resources.Add("NH120", "Tractors/super_stock/");
        vehicle_resources.Add("MM_v8", "Tractors/mini_modified/");
        vehicle_resources.Add("MM_allison", "Tractors/mini_modified/");
        vehicle_resources.Add("MM_turbine", "Tractors/mini_modified/");
        vehicle_resources.Add("LM_v8", "Tractors/limited_modified/");
        vehicle_resources.Add("LM_allison", "Tractors/limited_modified/");
        vehicle_resources.Add("LM_turbine", "Tractors/limited_modified/");
        vehicle_resources.Add("UM_allison", "Tractors/unlimited_modified/");
        vehicle_resources.Add("UM_turbine", "Tractors/unlimited_modified/");
        vehicle_resources.Add("UM_v8", "Tractors/unlimited_modified/");
        vehicle_resources.Add("garden_blue", "Tractors/garden/");
        vehicle_resources.Add("garden_red", "Tractors/garden/");
        vehicle_resources.Add("garden_green", "Tractors/garden/");
        vehicle_classes.Add("DodgeRam", "Work Stock Truck");
        vehicle_classes.Add("Duramax_Dually", "Work Stock Truck");
        vehicle_classes.Add("FordF350", "Work Stock Truck");
        vehicle_classes.Add("DodgeRam_SS", "Super Stock Truck");
        vehicle_classes.Add("Duramax_Dually_SS", "Super Stock Truck");
        vehicle_classes.Add("FordF350_SS", "Super Stock Truck");
        vehicle_classes.Add("Peterbilt379", "Super Semi");
        vehicle_classes.Add("KenworthK100", "Super Semi");
        vehicle_classes.Add("MackSemi", "Super Semi");
        vehicle_classes.Add("IH1066", "Super Farm");
        vehicle_classes.Add("JD3650", "Super Farm");
        vehicle_classes.Add("Ford8000", "Super Farm");
        vehicle_classes.Add("JD7280", "Super Stock");
        vehicle_classes.Add("Case275", "Super Stock");
        vehicle_classes.Add("NH120", "Super Stock");
        vehicle_classes.Add("MM_v8", "Mini Modified");
        vehicle_classes.Add("MM_allison", "Mini Modified");
        vehicle_classes.Add("MM_turbine", "Mini Modified");
        vehicle_classes.Add("LM_v8", "Limited Modified");
        vehicle_classes.Add("LM_allison", "Limited Modified");
        vehicle_classes.Add("LM_turbine", "Limited Modified");
        vehicle_classes.Add("UM_allison", "Unlimited Modified");
        vehicle_classes.Add("UM_turbine", "Unlimited Modified");
        vehicle_classes.Add("UM_v8", "Unlimited Modified");
        vehicle_classes.Add("garden_blue", "Garden");
        vehicle_classes.Add("garden_red", "Garden");
        vehicle_classes.Add("garden_green", "Garden");
    }
    
    /// <summary>
    /// Handlers are attached before Initialise, so events raised during initialisation already have
    /// listeners.
    /// </summary>
    void Start() {
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;

        Unibiller.Initialise();
    }
    
    void Update() {
    }

    /// <summary>
    /// A coroutine that waits one frame before picking and loading a track.
    /// </summary>
    public IEnumerator SwitchScenePull() {
        yield return 0;
        System.Random random = new System.Random();
        // Two independent draws from 0 to 99 must both be even, so the indoor arena comes up about
        // one time in four. For example, 42 and 7 gives false and loads Track2.
        is_indoor_arena = random.Next(100) % 2 == 0 && random.Next(100) % 2 == 0;
        if (is_indoor_arena) {
            Application.LoadLevel("Track_Indoors");
        } else {
            Application.LoadLevel("Track2");
        }
    }

    public void SwitchSceneGarage() {
        Application.LoadLevel("Garage");
    }

    private void onBillerReady(UnibillState state) {
        Debug.Log("onBillerReady:" + state);
    }
                 
    private void onTransactionsRestored(bool success) {
        Debug.Log("Transactions restored.");
    }    
    
    /// <summary>
    /// Maps the purchased id to a coin amount. An id matching none of the five leaves the amount at
    /// 0, yet the rest of the handler still runs and logs success.
    /// </summary>
    private void onPurchased(PurchaseEvent e) {
        int purchased_amount = 0;
        if (e.PurchasedItem.Id.Equals("com.fenmedex.pullingusa.50000")) {
            purchased_amount = 50000;
        } else if (e.PurchasedItem.Id.Equals("com.fenmedex.pullingusa.150000")) {
            purchased_amount = 150000;
        } else if (e.PurchasedItem.Id.Equals("com.fenmedex.pullingusa.350000")) {
            purchased_amount = 350000;
        } else if (e.PurchasedItem.Id.Equals("com.fenmedex.pullingusa.750000")) {
            purchased_amount = 750000;
        } else if (e.PurchasedItem.Id.Equals("com.fenmedex.pullingusa.1200000")) {
            purchased_amount = 1200000;
        }

        // In the garage the live GarageController's money is updated, so the shown total changes.
        // In other scenes only the stored PlayerPrefs value is increased.
        if (Application.loadedLevelName.Equals("Garage")) {
            try {
                // FindGameObjectWithTag returns null when no object has the tag, and GetComponent
                // on that throws. The empty catch lets the handler carry on to the null check.
                gc = GameObject.FindGameObjectWithTag("GarageController").GetComponent<GarageController>();
            } catch { }
            
            if (gc != null) {
                gc.player_money += purchased_amount;
                // The new total is also written to PlayerPrefs and flushed with Save, so it is
                // stored even if SaveGame below throws.
                PlayerPrefs.SetInt("player_money", gc.player_money);
                PlayerPrefs.Save();

                try {
                    gc.SaveGame();
                    // The #,# format groups thousands, so 150000 shows as 150,000 Added where the
                    // culture uses a comma separator.
                    gc.gmc.ShowMessage(gc.gmc.money_purchased_label, purchased_amount.ToString("#,#") + " Added", 5.0f);
                } catch { }
            }
        } else {
            // GetInt returns 0 when the key was never stored, so a first purchase of 50000 outside
            // the garage stores 50000.
            int player_money = PlayerPrefs.GetInt("player_money");
            player_money += purchased_amount;
            PlayerPrefs.SetInt("player_money", player_money);
            PlayerPrefs.Save();
        }
        
        Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
        Debug.Log("Receipt received.");
        Debug.Log(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
    }
    
    /// <summary>
    /// Logs the cancellation and, when a GarageController is found in the current scene, shows a
    /// five-second message. The lookup uses the same catch pattern as onPurchased.
    /// </summary>
    private void onCancelled(PurchasableItem item) {
        Debug.Log("Purchase cancelled: " + item.Id);
        try {
            gc = GameObject.FindGameObjectWithTag("GarageController").GetComponent<GarageController>();
        } catch { }
        if (gc != null) {
            gc.gmc.ShowMessage(gc.gmc.money_purchased_label, "Purchase Cancelled", 5.0f);
        }
    }
    
    /// <summary>
    /// Works the same as onCancelled but shows a failure message.
    /// </summary>
    private void onFailed(PurchasableItem item) {
        Debug.Log("Purchase failed: " + item.Id);
        try {
            gc = GameObject.FindGameObjectWithTag("GarageController").GetComponent<GarageController>();
        } catch { }
        if (gc != null) {
            gc.gmc.ShowMessage(gc.gmc.money_purchased_label, "Purchase Failed", 5.0f);
        }
    }
}

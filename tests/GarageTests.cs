/*
 * Tests of the garage screen, driven through World's helpers. Start boots the program, optionally
 * with command-line options. Do runs button presses, waits and inputs, and returns the lines
 * logged meanwhile: objects shown or hidden, label texts and opened addresses. Find and Get look
 * objects up and Text reads a label. Most tests first have the running game write its own save
 * through StartWith, so each case starts from a save in the game's format. Tests point PlayerPrefs
 * at the prefs file to read back what purchases, sales, upgrades and options stored.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GarageTests : World {
    /// <summary>
    /// Looked up afresh on each use, so after every Start it names the controller of the newly
    /// loaded scene.
    /// </summary>
    GarageController gc { get { return Get<GarageController>(); } }

    // A save made by the game itself, then a new start that loads it.
    void StartWith(int money, System.Action<GarageController> setup) {
        Start();
        gc.player_money = money;
        setup(gc);
        gc.SaveGame();
        Start("--seed", "1");
    }

    /// <summary>
    /// GetVehicleStats hands back the stored stats entry itself, since setting is_owned on it shows
    /// up in the save that SaveGame writes.
    /// </summary>
    static void Own(GarageController g, string vehicle) { g.GetVehicleStats(vehicle).is_owned = true; }

    [Fact]
    public void OpeningLoadsTheSaveAndFillsTheScreen() {
        StartWith(123456, g => {
            g.garage_music.volume = 0.4f;
            AudioListener.volume = 0.8f;
            g.quality_level = 1;
            g.super_farm_points = 7;
            Own(g, "DodgeRam");
            Own(g, "IH1066");
            g.GetVehicleStats("DodgeRam").fi_level_2 = 3;
        });
        Assert.Equal(123456, gc.player_money);
        // The money label groups thousands with commas: 123456 shows as "123,456".
        Assert.Equal("123,456", Text("money_label"));
        Assert.Equal(7, gc.super_farm_points);
        Assert.True(gc.VehicleOwned("DodgeRam"));
        Assert.Equal(3, gc.GetVehicleStats("DodgeRam").fi_level_2);
        // The list holds every vehicle the garage knows, owned or not, so it has 27 entries
        // whatever the save holds.
        Assert.Equal(27, gc.vehicle_stats.Count);
        Assert.True(gc.garage_music.isPlaying);
        Assert.Equal(0.4f, Find("music_slider").GetComponent<UISlider>().value, 3);
        Assert.Equal(0.8f, AudioListener.volume, 3);
        // Quality level 1 pairs with the medium toggle. The options test pairs level 0 with the
        // low toggle.
        Assert.True(Find("quality_medium").GetComponent<UIToggle>().value);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.NotNull(GameObject.FindWithTag("SceneController").GetComponent<SceneController>());
        Assert.Contains("MM_turbine", Get<GarageMenuController>().turbine_vehicles);
        // A vehicle that the save doesn't hold, as one added later, keeps its defaults; the rest load.
        Assert.Equal("DodgeRam", gc.vehicle_stats[0].name);
        // The save is a text file with one line per key, and a vehicle's keys begin with its name
        // and a colon. Removing every "DodgeRam:" line makes that vehicle missing from the save,
        // while IH1066's lines stay.
        File.WriteAllLines(prefs, File.ReadAllLines(prefs).Where(l => !l.StartsWith("DodgeRam:")));
        Start();
        Assert.False(gc.VehicleOwned("DodgeRam"));
        Assert.True(gc.VehicleOwned("IH1066"));
    }

    [Fact]
    public void WithoutASaveTheGarageStartsFresh() {
        Start();
        // With no save, the money starts at 100000, no vehicle is owned and the high quality
        // toggle is on.
        Assert.Equal(100000, gc.player_money);
        Assert.DoesNotContain(gc.vehicle_stats, v => v.is_owned);
        Assert.True(Find("quality_high").GetComponent<UIToggle>().value);
        // A bare Start writes nothing, so the save file only appears once something calls
        // SaveGame.
        Assert.False(File.Exists(prefs));
    }

    [Fact]
    public void PickingAClassShowsTheTagsOfVehiclesNotOwned() {
        // Only IH1066 is owned. JD3650 and Ford8000 are Super Farm vehicles still for sale, so
        // their purchase labels show. IH1066's label is not found, and neither is DodgeRam's,
        // which is not in the class.
        StartWith(0, g => Own(g, "IH1066"));
        var shown = Do("SelectClassSuperFarm");
        Assert.Contains("shown JD3650_purchase_label", shown);
        Assert.Contains("shown Ford8000_purchase_label", shown);
        Assert.Null(Find("IH1066_purchase_label"));
        Assert.Null(Find("DodgeRam_purchase_label"));
        Do("ToggleVehicleType");
        // Toggling the vehicle type clears the chosen class back to empty.
        Assert.Equal("", gc.chosen_class);
    }

    [Fact]
    public void PickingAVehicleShowsItStillWithItsPrice() {
        Start();
        var shown = Do("SelectClassSuperStock", "SelectVehicleCase275");
        Assert.Contains("vehicle_name: \"Deer Chaser\"", shown);
        // Case275 is priced at 150000. It is not owned after a fresh start, so the not-purchased
        // panel shows.
        Assert.Contains("purchase_price: \"150,000\"", shown);
        Assert.Contains("shown NotPurchasedContainer", shown);
        Assert.Contains("shown Case275", shown);
        GameObject display = gc.vehicle_on_display;
        // The vehicle on display is frozen: its rigidbody is kinematic, every behaviour below it
        // is disabled, and exhaust particle systems emit nothing.
        Assert.True(display.rigidbody.isKinematic);
        Assert.All(display.GetComponentsInChildren<MonoBehaviour>(), m => Assert.False(m.enabled));
        Assert.All(display.GetComponentsInChildren<ParticleSystem>().Where(p => p.GetComponent<Exhaust>() != null), p => Assert.False(p.enableEmission));
        Do("SelectVehicleNH120");
        // Selecting another vehicle destroys the earlier display. The engine's bool conversion
        // then makes the old reference false, and the new display is named after the vehicle.
        Assert.False(display);
        Assert.Equal("NH120", gc.vehicle_on_display.name);
    }

    [Fact]
    public void BuyingTakesThePriceAndSaves() {
        // IH1066 costs exactly 75000, so this money is just enough and the purchase leaves 75000 −
        // 75000 = 0.
        StartWith(75000, g => { });
        var shown = Do("SelectClassSuperFarm", "SelectVehicleIH1066", "PurchaseVehicle");
        Assert.Contains("purchase_container_message: \"Vehicle Purchased\"", shown);
        Assert.Contains("shown PurchasedContainer", shown);
        Assert.Contains("hidden IH1066_purchase_label", shown);
        Assert.Equal(0, gc.player_money);
        PlayerPrefs.path = prefs;
        // The purchase is saved at once: the key "IH1066:is_owned" holds 1 without any further
        // SaveGame call from the test.
        Assert.Equal(1, PlayerPrefs.GetInt("IH1066:is_owned"));
        // The result message stays up about three seconds, so it is hidden after a 3.1 second
        // wait.
        Assert.Contains("hidden purchase_container_message", Do("wait 3.1"));
    }

    [Fact]
    public void TooLittleMoneyBuysNothing() {
        // One less than IH1066's 75000 price: the purchase is refused, and both the money and the
        // ownership stay as they were.
        StartWith(74999, g => { });
        var shown = Do("SelectClassSuperFarm", "SelectVehicleIH1066", "PurchaseVehicle");
        Assert.Contains("purchase_container_message: \"Not Enough Money\"", shown);
        Assert.Equal(74999, gc.player_money);
        Assert.False(gc.VehicleOwned("IH1066"));
    }

    [Fact]
    public void SellingRefundsThePrice() {
        StartWith(1000, g => Own(g, "garden_red"));
        var shown = Do("SelectClassGardenTractor", "SelectVehiclegarden_red", "SellVehicle");
        Assert.Contains("purchase_container_message: \"Vehicle Sold\"", shown);
        Assert.Contains("shown garden_red_purchase_label", shown);
        // Selling garden_red adds 50000 to the 1000 held, giving 51000. Its purchase label shows
        // again and the saved is_owned drops to 0.
        Assert.Equal(51000, gc.player_money);
        Assert.False(gc.VehicleOwned("garden_red"));
        PlayerPrefs.path = prefs;
        Assert.Equal(0, PlayerPrefs.GetInt("garden_red:is_owned"));
    }

    [Fact]
    public void UpgradingChargesEachStageAndStopsAtFive() {
        StartWith(100000, g => Own(g, "UM_v8"));
        Do("SelectClassUnlimitedModified", "SelectVehicleUM_v8");
        // The first engine stage costs 1000 (100000 → 99000) and fills block 1_0.
        var shown = Do("engine_level_1_button");
        Assert.Equal(99000, gc.player_money);
        Assert.Contains("engine_blocks_1_0: alpha 1", shown);
        Do("engine_level_1_button", "engine_level_1_button", "engine_level_1_button");
        shown = Do("engine_level_1_button");
        // Five presses cost 15000 in all. The fifth takes the level to 5, which hides the button,
        // and the saved engine_level_1 is 5.
        Assert.Equal(100000 - 15000, gc.player_money);
        Assert.Contains("hidden engine_button_1", shown);
        PlayerPrefs.path = prefs;
        Assert.Equal(5, PlayerPrefs.GetInt("UM_v8:engine_level_1"));
        // A supercharged alcohol engine shows its own part labels.
        Assert.NotNull(Find("sc_manifold_label"));
        Assert.NotNull(Find("sparkplugs_label"));
        Assert.Null(Find("turbo_blades_label"));
        Assert.Null(Find("injectors_label"));
    }

    [Fact]
    public void PartLabelsFollowTheEngineType() {
        StartWith(5000, g => { Own(g, "MM_turbine"); Own(g, "IH1066"); });
        // MM_turbine is a gas turbine. Its parts are the turbine and nozzles, and forced induction
        // shows as a fixed label with no switcher.
        Do("SelectClassMiniModified", "SelectVehicleMM_turbine", "other_level_3_button");
        Assert.NotNull(Find("engine_gasturbine_label"));
        Assert.NotNull(Find("nozzles_label"));
        Assert.NotNull(Find("FILabel"));
        Assert.Null(Find("FISwitcher"));
        Do("SelectClassSuperFarm", "SelectVehicleIH1066", "fi_level_1_button");
        // Changing to IH1066 swaps the labels: engine rods, turbo blades and injectors appear, and
        // the turbine's nozzles label goes.
        Assert.NotNull(Find("engine_rods_label"));
        Assert.NotNull(Find("turbo_blades_label"));
        Assert.NotNull(Find("injectors_label"));
        Assert.Null(Find("nozzles_label"));
    }

    [Fact]
    public void CompetitionLevelsShowThePointsStillRequired() {
        // Points are kept per class, and the save holds them for three of the classes.
        StartWith(0, g => { g.super_farm_points = 120; g.super_stock_points = 600; g.garden_points = 1000; });
        var shown = Do("SelectClassSuperFarm", "CompetitionLevelCompute");
        // Super Farm has 120 points. State is already reached, so its requirement is hidden.
        // Regional needs 200, so 200 − 120 = 80 remain; Grand National needs 1000, so 880 remain.
        Assert.Contains("class_points: \"Class Points  | 120\"", shown);
        Assert.Contains("hidden state_points", shown);
        Assert.Contains("regional_points: \"80 Points Required\"", shown);
        Assert.Equal("880 Points Required", Text("grand_national_points"));
        Do("SelectClassSuperStock", "CompetitionLevelCompute");
        // Super Stock has no National level but does have Grand National. Garden has no Grand
        // National.
        Assert.Null(Find("national_points"));
        Assert.NotNull(Find("grand_national_points"));
        Do("SelectClassGardenTractor", "CompetitionLevelCompute");
        Assert.Null(Find("grand_national_points"));
        foreach (var c in new[] { "Super Stock", "Garden", "Limited Modified" }) {
            gc.chosen_class = c;
            // GetClassPoints reads the points of chosen_class. Limited Modified was never given
            // points, so it gives 0.
            Assert.Equal(c == "Super Stock" ? 600 : c == "Garden" ? 1000 : 0, gc.GetClassPoints());
        }
    }

    [Fact]
    public void GoingPullingHandsTheChoicesToTheTrack() {
        StartWith(0, g => {
            Own(g, "IH1066");
            g.GetVehicleStats("IH1066").engine_level_1 = 2;
            g.GetVehicleStats("IH1066").other_level_3 = 1;
        });
        // Choosing a level loads a track. The seed picks either the outdoor or the indoor one, and
        // the SceneController survives the load to carry the garage's choices.
        var shown = Do("SelectClassSuperFarm", "SelectVehicleIH1066", "SelectState", "wait 0.1");
        SceneController sc = GameObject.FindWithTag("SceneController").GetComponent<SceneController>();
        Assert.Contains(Application.loadedLevelName, new[] { "Track2", "Track_Indoors" });
        Assert.Contains("== " + Application.loadedLevelName + " ==", shown);
        Assert.Equal(sc.is_indoor_arena, Application.loadedLevelName == "Track_Indoors");
        Assert.Equal("IH1066", sc.vehicle_to_pull);
        Assert.Equal("Super Farm", sc.competition_class);
        Assert.Equal("State", sc.competition_level);
        Assert.False(sc.no_fi);
        // The upgrade count is the sum of the vehicle's upgrade levels: engine 2 plus other 1
        // gives 3.
        Assert.Equal(3, sc.upgrade_count);
        Assert.Equal("IH1066", Get<Controller>().vehicle.name);
    }

    [Fact]
    public void TurbinesPullWithoutForcedInduction() {
        Start();
        Do("SelectClassLimitedModified", "SelectVehicleLM_turbine", "SelectCounty");
        // A turbine vehicle is handed to the track with no_fi set.
        Assert.True(GameObject.FindWithTag("SceneController").GetComponent<SceneController>().no_fi);
    }

    [Fact]
    public void OptionsApplyAndCarryOverToTheNextStart() {
        Start();
        // Slider and toggle changes take effect only on ApplyOptions. Low quality maps to level 0.
        Do("set music_slider 0.5", "set sound_slider 0.25", "set quality_high off", "set quality_low on", "ApplyOptions");
        Assert.Equal(0.5f, gc.garage_music.volume);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Start();
        Assert.Equal(0.5f, gc.garage_music.volume);
        // The applied options are saved, so the next Start restores the music volume and the low
        // toggle.
        Assert.True(Find("quality_low").GetComponent<UIToggle>().value);
    }

    [Fact]
    public void BuyingMoneyAsksTheStoreAndACompletedPurchaseAddsIt() {
        Start();
        var shown = Do("Buy50k");
        // The store call for the 50000 pack fails. The label reports it and no money is added.
        Assert.Contains("Purchase failed: com.fenmedex.pullingusa.50000", shown);
        Assert.Contains("money_purchased_label: \"Purchase Failed\"", shown);
        Assert.Equal(100000, gc.player_money);
        // A purchase completing later still counts: 100000 + 350000 = 450000 after the next frame.
        // The new total is saved, so a new start shows it too.
        Unibiller.CompletePurchase("com.fenmedex.pullingusa.350000");
        shown = Do("wait 0.1");
        Assert.Equal(450000, gc.player_money);
        Assert.Contains("money_purchased_label: \"350,000 Added\"", shown);
        Start();
        Assert.Equal(450000, gc.player_money);
    }

    [Fact]
    public void LinksOpenTheAddressForTheStoreFlags() {
        Start();
        // With neither store flag set, the links go to the website and to Google Play, and the
        // FUSA button opens nothing.
        Assert.Contains(Do("WebsiteButton"), l => l.StartsWith("OpenURL: http://www."));
        Assert.Contains(Do("GooglePlayButton"), l => l.StartsWith("OpenURL: http://play.google.com/"));
        Assert.DoesNotContain(Do("FUSAButton"), l => l.StartsWith("OpenURL"));
        gc.is_amazon = true;
        Assert.Contains(Do("AmazonButton"), l => l.StartsWith("OpenURL: amzn://"));
        // Once is_amazon is set, the FUSA button opens the Amazon store address. The Apple button
        // needs is_apple.
        Assert.Contains(Do("FUSAButton"), l => l.StartsWith("OpenURL: amzn://apps/android?p="));
        gc.is_apple = true;
        Assert.Contains(Do("AppleButton"), l => l.StartsWith("OpenURL: itms-apps://"));
    }
}

/*
 * Drives the garage menu screen and routes nearly every button onto the shared GarageController in
 * gc, which owns money, ownership, vehicle stats, saving and the selected class and vehicle.
 * Selecting a class stores its name and refreshes the purchase labels for that class. Selecting a
 * vehicle stores its key, shows its name and class price, and swaps between the owned and
 * not-owned panels. Buying, selling and upgrading ask gc to do the work, then redraw the panels
 * from gc's new state. Short status messages use a single countdown that Update advances every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarageMenuController : MonoBehaviour
{
	public GarageController gc;
	
	/// <summary>
	/// Countdown for the visible status message: ShowMessage sets it negative, Update adds frame
	/// time, and the message is hidden once it rises above zero.
	/// </summary>
	public float message_timer = 0;
	/// <summary>
	/// The label ShowMessage last turned on; Update hides it when the timer runs out and then sets
	/// this back to null.
	/// </summary>
	public UILabel active_message;

	public UILabel money_label;
	
	public UILabel money_purchased_label;
	
	public UISlider music_slider;
	public UISlider sound_slider;
	
	public UIToggle quality_low;
	public UIToggle quality_medium;
	public UIToggle quality_high;
	
	public GameObject arena_loading_screen;
	
	/// <summary>
	/// Per-vehicle purchase markers; UpdatePurchaseLabels shows each one only while gc reports that
	/// vehicle as not owned, and only for the selected class.
	/// </summary>
	public GameObject DodgeRam_purchase_label;
	public GameObject Duramax_Dually_purchase_label;
	public GameObject FordF350_purchase_label;
	
	public GameObject DodgeRam_SS_purchase_label;
	public GameObject Duramax_Dually_SS_purchase_label;
	public GameObject FordF350_SS_purchase_label;
	
	public GameObject Peterbilt379_purchase_label;
	public GameObject KenworthK100_purchase_label;
	public GameObject MackSemi_purchase_label;
	
	public GameObject IH1066_purchase_label;
	public GameObject JD3650_purchase_label;
	public GameObject Ford8000_purchase_label;
	
	public GameObject JD7280_purchase_label;
	public GameObject Case275_purchase_label;
	public GameObject NH120_purchase_label;
	
	public GameObject LM_allison_purchase_label;
	public GameObject LM_v8_purchase_label;
	public GameObject LM_turbine_purchase_label;
	public GameObject UM_allison_purchase_label;
	public GameObject UM_v8_purchase_label;
	public GameObject UM_turbine_purchase_label;
	public GameObject MM_allison_purchase_label;
	public GameObject MM_v8_purchase_label;
	public GameObject MM_turbine_purchase_label;
	
	public GameObject garden_blue_purchase_label;
	public GameObject garden_red_purchase_label;
	public GameObject garden_green_purchase_label;
	
	/// <summary>
	/// The two panels swapped by ChooseSelectedVehicleContainer: the not-owned panel is shown with
	/// purchase_price and vehicle_name, the owned panel otherwise.
	/// </summary>
	public GameObject PurchasedContainer;
	public GameObject NotPurchasedContainer;
	public UILabel vehicle_name;
	public UILabel purchase_price;
	public UILabel purchase_container_message;
	
	/// <summary>
	/// Filled by CompetitionLevelCompute from the selected class's points; each level label names
	/// the points still missing.
	/// </summary>
	public UILabel class_points;
	public UILabel state_points;
	public UILabel regional_points;
	public UILabel national_points;
	public UILabel grand_national_points;
	
	/// <summary>
	/// Engine-family key lists that CalculateGarageLabels reads to pick part labels; Start rebuilds
	/// all five, so values set in the Inspector are replaced.
	/// </summary>
	public List<string> turbine_vehicles = new List<string>();
	public List<string> turbo_vehicles = new List<string>();
	public List<string> sc_vehicles = new List<string>();
	public List<string> diesel_vehicles = new List<string>();
	public List<string> alcohol_vehicles = new List<string>();
	
	/// <summary>
	/// Pip sprites for the twelve upgrade rows; SetGarageUpgradeLevels indexes each array from 0 to
	/// 4, so every array needs at least five entries.
	/// </summary>
	public UISprite[] engine_blocks_1;
	public UISprite[] engine_blocks_2;
	public UISprite[] engine_blocks_3;
	public UISprite[] fi_blocks_1;
	public UISprite[] fi_blocks_2;
	public UISprite[] fi_blocks_3;
	public UISprite[] fs_blocks_1;
	public UISprite[] fs_blocks_2;
	public UISprite[] fs_blocks_3;
	public UISprite[] other_blocks_1;
	public UISprite[] other_blocks_2;
	public UISprite[] other_blocks_3;
	
	/// <summary>
	/// Upgrade buttons, one per row; SetGarageUpgradeLevels hides a button once its row reaches
	/// level 5.
	/// </summary>
	public GameObject engine_button_1;
	public GameObject engine_button_2;
	public GameObject engine_button_3;
	public GameObject fi_button_1;
	public GameObject fi_button_2;
	public GameObject fi_button_3;
	public GameObject fs_button_1;
	public GameObject fs_button_2;
	public GameObject fs_button_3;
	public GameObject other_button_1;
	public GameObject other_button_2;
	public GameObject other_button_3;
	
	public GameObject engine_rods_label;
	public GameObject engine_cam_label;
	public GameObject engine_heads_label;
	public GameObject engine_compressor_label;
	public GameObject engine_gasturbine_label;
	public GameObject engine_powerturbine_label;
	
	public GameObject turbo_blades_label;
	public GameObject turbo_intercooler_label;
	
	public GameObject sc_manifold_label;
	public GameObject sc_compressor_label;
	
	/// <summary>
	/// For turbo and supercharger vehicles CalculateGarageLabels shows FISwitcher and hides
	/// FILabel; for every other vehicle it does the reverse.
	/// </summary>
	public GameObject FISwitcher;
	public GameObject FILabel;
	
	public GameObject sparkplugs_label;
	public GameObject ignition_controller_label;
	public GameObject injectors_label;
	public GameObject fass_label;
	public GameObject nozzles_label;
	
	/// <summary>
	/// Fills the key lists and copies current audio and quality state into the option controls, so
	/// the options screen opens showing live values.
	/// </summary>
	void Start()
	{
		// A key may sit in more than one list: each turbo key is also in the diesel or alcohol
		// list, and each supercharger key is also in the alcohol list.
		turbine_vehicles = new List<string>{"LM_turbine", "UM_turbine", "MM_turbine"};
		turbo_vehicles = new List<string>{"DodgeRam", "Duramax_Dually", "FordF350", "DodgeRam_SS", "Duramax_Dually_SS", "FordF350_SS", "Peterbilt379", "KenworthK100", "MackSemi", "IH1066", "JD3650", "Ford8000", "JD7280", "Case275", "NH120", "garden_blue", "garden_red", "garden_green"};
		sc_vehicles = new List<string>{"LM_allison", "UM_allison", "MM_allison", "LM_v8", "UM_v8", "MM_v8"};
		diesel_vehicles = new List<string>{"DodgeRam", "Duramax_Dually", "FordF350", "DodgeRam_SS", "Duramax_Dually_SS", "FordF350_SS", "Peterbilt379", "KenworthK100", "MackSemi", "IH1066", "JD3650", "Ford8000", "JD7280", "NH120", "garden_blue", "garden_red", "garden_green"};
		alcohol_vehicles = new List<string>{"Case275", "LM_allison", "UM_allison", "MM_allison", "LM_v8", "UM_v8", "MM_v8"};
		
		music_slider.value = gc.garage_music.volume;
		sound_slider.value = AudioListener.volume;
		
		// Only the toggle matching quality levels 0, 1 or 2 is switched on; any other level leaves
		// all three toggles as they were.
		if(gc.quality_level == 0)
		{
			quality_low.value = true;
		}
		else if(gc.quality_level == 1)
		{
			quality_medium.value = true;
		}
		else if(gc.quality_level == 2)
		{
			quality_high.value = true;
		}
	}
	
	/// <summary>
	/// Starts a timed message by setting the timer to minus the duration; for a duration of 3 the
	/// timer starts at -3, and Update hides the label once it climbs past 0, about three seconds
	/// later.
	/// </summary>
	public void ShowMessage(UILabel label, string text, float time_to_show)
	{
		message_timer = 0-time_to_show;
		label.text = text;
		active_message = label;
		active_message.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// gc.PurchaseVehicle reports 0 for bought, 1 for too little money and 2 for no class chosen;
	/// any other code shows nothing.
	/// </summary>
	public void PurchaseVehicle()
	{
		int result = gc.PurchaseVehicle(gc.chosen_vehicle);
		if(result == 0)
		{
			ShowMessage(purchase_container_message, "Vehicle Purchased", 3);
			// After a purchase the owned panel and the class markers are redrawn, so the new
			// vehicle shows as owned at once.
			ChooseSelectedVehicleContainer();
			UpdatePurchaseLabels();
		}
		else if(result == 1)
		{
			ShowMessage(purchase_container_message, "Not Enough Money", 3);
		}
		else if(result == 2)
		{
			ShowMessage(purchase_container_message, "Select Vehicle Class", 3);
		}
	}
	
	public void SellVehicle()
	{
		// On success both panels are redrawn before the message; if gc refuses the sale, the
		// "Select Vehicle Class" message is shown.
		if(gc.SellVehicle(gc.chosen_vehicle))
		{
			ChooseSelectedVehicleContainer();
			UpdatePurchaseLabels();
			ShowMessage(purchase_container_message, "Vehicle Sold", 3);
		}
		else
		{
			ShowMessage(purchase_container_message, "Select Vehicle Class", 3);
		}
	}
	
	/// <summary>
	/// Each level button stores its level name on gc before calling StartPull, so the pull reads
	/// the new level; only the County button also turns on the loading screen.
	/// </summary>
	public void SelectCounty()
	{
		gc.chosen_competition_level = "County";
		arena_loading_screen.SetActive(true);
		gc.StartPull();
	}
	
	public void SelectState()
	{
		gc.chosen_competition_level = "State";
		gc.StartPull();
	}
	
	public void SelectRegional()
	{
		gc.chosen_competition_level = "Regional";
		gc.StartPull();
	}
	
	public void SelectNational()
	{
		gc.chosen_competition_level = "National";
		gc.StartPull();
	}
	
	public void SelectGrandNational()
	{
		gc.chosen_competition_level = "Grand National";
		gc.StartPull();
	}
	
	/// <summary>
	/// Shows the class's points and how many more each level needs, at thresholds of 50, 200, 500
	/// and 1000. With 120 points the State label is hidden and the Regional label reads "80 Points
	/// Required".
	/// </summary>
	public void CompetitionLevelCompute()
	{
		class_points.text = "Class Points \n" + GetClassPoints().ToString();
		// Every label is computed and shown first, and then any label whose threshold is met is
		// hidden; a count at or past a threshold never shows a zero or negative requirement.
		state_points.text = (50-GetClassPoints()).ToString() + " Points Required";
		regional_points.text = (200-GetClassPoints()).ToString() + " Points Required";
		national_points.text = (500-GetClassPoints()).ToString() + " Points Required";
		grand_national_points.text = (1000-GetClassPoints()).ToString() + " Points Required";
		
		state_points.gameObject.SetActive(true);
		regional_points.gameObject.SetActive(true);
		national_points.gameObject.SetActive(true);
		grand_national_points.gameObject.SetActive(true);
		
		if(GetClassPoints() >= 50)
		{
			state_points.gameObject.SetActive(false);
		}
		if(GetClassPoints() >= 200)
		{
			regional_points.gameObject.SetActive(false);
		}
		if(GetClassPoints() >= 500)
		{
			national_points.gameObject.SetActive(false);
		}
		if(GetClassPoints() >= 1000)
		{
			grand_national_points.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Maps the selected class name to its points counter on gc by exact, case-sensitive string
	/// match; an empty or unknown class name gives 0.
	/// </summary>
	public int GetClassPoints()
	{
		if(string.Equals(gc.chosen_class, "Work Stock Truck"))
		{
			return gc.work_stock_truck_points;
		}
		else if(string.Equals(gc.chosen_class, "Super Stock Truck"))
		{
			return gc.super_stock_truck_points;
		}
		else if(string.Equals(gc.chosen_class, "Two Wheel Drive"))
		{
			return gc.twd_points;
		}
		else if(string.Equals(gc.chosen_class, "Super Semi"))
		{
			return gc.super_semi_points;
		}
		else if(string.Equals(gc.chosen_class, "Super Farm"))
		{
			return gc.super_farm_points;
		}
		else if(string.Equals(gc.chosen_class, "Super Stock"))
		{
			return gc.super_stock_points;
		}
		else if(string.Equals(gc.chosen_class, "Limited Modified"))
		{
			return gc.limited_modified_points;
		}
		else if(string.Equals(gc.chosen_class, "Unlimited Modified"))
		{
			return gc.unlimited_modified_points;
		}
		else if(string.Equals(gc.chosen_class, "Mini Modified"))
		{
			return gc.mini_modified_points;
		}
		else if(string.Equals(gc.chosen_class, "Garden"))
		{
			return gc.garden_points;
		}
		return 0;
	}
	
	/// <summary>
	/// Clears the chosen class, so GetClassPoints returns 0 and UpdatePurchaseLabels changes
	/// nothing until a class is picked again.
	/// </summary>
	public void ToggleVehicleType()
	{
		gc.chosen_class = string.Empty;
	}
	
	/// <summary>
	/// Each class button stores the class name that GetClassPoints, UpdatePurchaseLabels and the
	/// upgrade pricing compare against, then refreshes that class's purchase markers.
	/// </summary>
	public void SelectClassWorkStockTruck()
	{
		gc.chosen_class = "Work Stock Truck";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassSuperStockTruck()
	{
		gc.chosen_class = "Super Stock Truck";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassTWD()
	{
		gc.chosen_class = "Two Wheel Drive";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassSuperSemi()
	{
		gc.chosen_class = "Super Semi";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassSuperFarm()
	{
		gc.chosen_class = "Super Farm";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassSuperStock()
	{
		gc.chosen_class = "Super Stock";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassLimitedModified()
	{
		gc.chosen_class = "Limited Modified";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassUnlimitedModified()
	{
		gc.chosen_class = "Unlimited Modified";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassMiniModified()
	{
		gc.chosen_class = "Mini Modified";
		UpdatePurchaseLabels();
	}
	
	public void SelectClassGardenTractor()
	{
		gc.chosen_class = "Garden";
		UpdatePurchaseLabels();
	}
	
	/// <summary>
	/// Every vehicle button follows this pattern: show the display name, show the price of the
	/// vehicle's class formatted with thousands separators (25000 becomes "25,000"), store the
	/// vehicle key on gc, and swap the owned and not-owned panels.
	/// </summary>
	public void SelectVehicleDodgeRam()
	{
		vehicle_name.text = "White Horse";
		purchase_price.text = gc.GetVehiclePrice("Work Stock Truck").ToString("#,##0");
		
		// The key must be stored before ChooseSelectedVehicleContainer runs, because that method
		// reads gc.chosen_vehicle to pick the panel and the display model.
		gc.chosen_vehicle = "DodgeRam";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleDuramax_Dually()
	{
		vehicle_name.text = "Red Stallion";
		purchase_price.text = gc.GetVehiclePrice("Work Stock Truck").ToString("#,##0");
		
		gc.chosen_vehicle = "Duramax_Dually";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleFordF350()
	{
		vehicle_name.text = "Blue Ox";
		purchase_price.text = gc.GetVehiclePrice("Work Stock Truck").ToString("#,##0");
		
		gc.chosen_vehicle = "FordF350";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleDodgeRam_SS()
	{
		vehicle_name.text = "Hot Ram";
		purchase_price.text = gc.GetVehiclePrice("Super Stock Truck").ToString("#,##0");
		
		gc.chosen_vehicle = "DodgeRam_SS";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleDuramax_Dually_SS()
	{
		vehicle_name.text = "Black Heat";
		purchase_price.text = gc.GetVehiclePrice("Super Stock Truck").ToString("#,##0");
		
		gc.chosen_vehicle = "Duramax_Dually_SS";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleFordF350_SS()
	{
		vehicle_name.text = "Purple Lightning";
		purchase_price.text = gc.GetVehiclePrice("Super Stock Truck").ToString("#,##0");
		
		gc.chosen_vehicle = "FordF350_SS";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehiclePeterbilt379()
	{
		vehicle_name.text = "Powerplant";
		purchase_price.text = gc.GetVehiclePrice("Super Semi").ToString("#,##0");
		
		gc.chosen_vehicle = "Peterbilt379";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleKenworthK100()
	{
		vehicle_name.text = "Midwest Monster";
		purchase_price.text = gc.GetVehiclePrice("Super Semi").ToString("#,##0");
		
		gc.chosen_vehicle = "KenworthK100";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleMackSemi()
	{
		vehicle_name.text = "Blue Giant";
		purchase_price.text = gc.GetVehiclePrice("Super Semi").ToString("#,##0");
		
		gc.chosen_vehicle = "MackSemi";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleIH1066()
	{
		vehicle_name.text = "The Harvester";
		purchase_price.text = gc.GetVehiclePrice("Super Farm").ToString("#,##0");
		
		gc.chosen_vehicle = "IH1066";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleJD3650()
	{
		vehicle_name.text = "Big Buck";
		purchase_price.text = gc.GetVehiclePrice("Super Farm").ToString("#,##0");
		
		gc.chosen_vehicle = "JD3650";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleFord8000()
	{
		vehicle_name.text = "Papa Smurf";
		purchase_price.text = gc.GetVehiclePrice("Super Farm").ToString("#,##0");
		
		gc.chosen_vehicle = "Ford8000";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleJD7280()
	{
		vehicle_name.text = "Smoker";
		purchase_price.text = gc.GetVehiclePrice("Super Stock").ToString("#,##0");
		
		gc.chosen_vehicle = "JD7280";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleCase275()
	{
		vehicle_name.text = "Deer Chaser";
		purchase_price.text = gc.GetVehiclePrice("Super Stock").ToString("#,##0");
		
		gc.chosen_vehicle = "Case275";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleNH120()
	{
		vehicle_name.text = "Blue Streak";
		purchase_price.text = gc.GetVehiclePrice("Super Stock").ToString("#,##0");
		
		gc.chosen_vehicle = "NH120";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleLM_allison()
	{
		vehicle_name.text = "Air Strike";
		purchase_price.text = gc.GetVehiclePrice("Limited Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "LM_allison";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleLM_v8()
	{
		vehicle_name.text = "Burning Flame";
		purchase_price.text = gc.GetVehiclePrice("Limited Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "LM_v8";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleLM_turbine()
	{
		vehicle_name.text = "Wild Lizard";
		purchase_price.text = gc.GetVehiclePrice("Limited Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "LM_turbine";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleUM_allison()
	{
		vehicle_name.text = "Blue Lightning";
		purchase_price.text = gc.GetVehiclePrice("Unlimited Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "UM_allison";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleUM_v8()
	{
		vehicle_name.text = "Red Hot Fire";
		purchase_price.text = gc.GetVehiclePrice("Unlimited Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "UM_v8";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleUM_turbine()
	{
		vehicle_name.text = "Green Dragon";
		purchase_price.text = gc.GetVehiclePrice("Unlimited Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "UM_turbine";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleMM_allison()
	{
		vehicle_name.text = "Wild Lightning";
		purchase_price.text = gc.GetVehiclePrice("Mini Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "MM_allison";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleMM_v8()
	{
		vehicle_name.text = "Burning Embers";
		purchase_price.text = gc.GetVehiclePrice("Mini Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "MM_v8";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehicleMM_turbine()
	{
		vehicle_name.text = "Green Wyvern";
		purchase_price.text = gc.GetVehiclePrice("Mini Modified").ToString("#,##0");
		
		gc.chosen_vehicle = "MM_turbine";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehiclegarden_blue()
	{
		vehicle_name.text = "Baby Blue";
		purchase_price.text = gc.GetVehiclePrice("Garden").ToString("#,##0");
		
		gc.chosen_vehicle = "garden_blue";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehiclegarden_red()
	{
		vehicle_name.text = "Mini Harvester";
		purchase_price.text = gc.GetVehiclePrice("Garden").ToString("#,##0");
		
		gc.chosen_vehicle = "garden_red";
		ChooseSelectedVehicleContainer();
	}
	
	public void SelectVehiclegarden_green()
	{
		vehicle_name.text = "Mini Smoker";
		purchase_price.text = gc.GetVehiclePrice("Garden").ToString("#,##0");
		
		gc.chosen_vehicle = "garden_green";
		ChooseSelectedVehicleContainer();
	}
	
	/// <summary>
	/// Only the selected class's three markers are touched. Each marker is turned on first and then
	/// off if owned, so a marker left over from an earlier state is always corrected. Markers of
	/// other classes keep whatever state they had.
	/// </summary>
	public void UpdatePurchaseLabels()
	{
		if(string.Equals(gc.chosen_class, "Work Stock Truck"))
		{
			DodgeRam_purchase_label.SetActive(true);
			Duramax_Dually_purchase_label.SetActive(true);
			FordF350_purchase_label.SetActive(true);
				
			if(gc.VehicleOwned("DodgeRam"))
			{
				DodgeRam_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("Duramax_Dually"))
			{
				Duramax_Dually_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("FordF350"))
			{
				FordF350_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Super Stock Truck"))
		{
			DodgeRam_SS_purchase_label.SetActive(true);
			Duramax_Dually_SS_purchase_label.SetActive(true);
			FordF350_SS_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("DodgeRam_SS"))
			{
				DodgeRam_SS_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("Duramax_Dually_SS"))
			{
				Duramax_Dually_SS_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("FordF350_SS"))
			{
				FordF350_SS_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Super Semi"))
		{
			Peterbilt379_purchase_label.SetActive(true);
			KenworthK100_purchase_label.SetActive(true);
			MackSemi_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("Peterbilt379"))
			{
				Peterbilt379_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("KenworthK100"))
			{
				KenworthK100_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("MackSemi"))
			{
				MackSemi_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Super Farm"))
		{
			IH1066_purchase_label.SetActive(true);
			JD3650_purchase_label.SetActive(true);
			Ford8000_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("IH1066"))
			{
				IH1066_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("JD3650"))
			{
				JD3650_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("Ford8000"))
			{
				Ford8000_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Super Stock"))
		{
			JD7280_purchase_label.SetActive(true);
			Case275_purchase_label.SetActive(true);
			NH120_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("JD7280"))
			{
				JD7280_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("Case275"))
			{
				Case275_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("NH120"))
			{
				NH120_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Limited Modified"))
		{
			LM_allison_purchase_label.SetActive(true);
			LM_v8_purchase_label.SetActive(true);
			LM_turbine_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("LM_allison"))
			{
				LM_allison_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("LM_v8"))
			{
				LM_v8_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("LM_turbine"))
			{
				LM_turbine_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Unlimited Modified"))
		{
			UM_allison_purchase_label.SetActive(true);
			UM_v8_purchase_label.SetActive(true);
			UM_turbine_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("UM_allison"))
			{
				UM_allison_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("UM_v8"))
			{
				UM_v8_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("UM_turbine"))
			{
				UM_turbine_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Mini Modified"))
		{
			MM_allison_purchase_label.SetActive(true);
			MM_v8_purchase_label.SetActive(true);
			MM_turbine_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("MM_allison"))
			{
				MM_allison_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("MM_v8"))
			{
				MM_v8_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("MM_turbine"))
			{
				MM_turbine_purchase_label.SetActive(false);
			}
		}
		else if(string.Equals(gc.chosen_class, "Garden"))
		{
			garden_blue_purchase_label.SetActive(true);
			garden_red_purchase_label.SetActive(true);
			garden_green_purchase_label.SetActive(true);
			
			if(gc.VehicleOwned("garden_blue"))
			{
				garden_blue_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("garden_red"))
			{
				garden_red_purchase_label.SetActive(false);
			}
			if(gc.VehicleOwned("garden_green"))
			{
				garden_green_purchase_label.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Does nothing while no vehicle has been chosen (null). Otherwise it switches the displayed
	/// model and shows exactly one of the two panels, based on ownership.
	/// </summary>
	public void ChooseSelectedVehicleContainer()
	{
		if(gc.chosen_vehicle != null)
		{
			gc.SwitchDisplayVehicle(gc.chosen_vehicle);
			
			if(gc.VehicleOwned(gc.chosen_vehicle))
			{
				NotPurchasedContainer.SetActive(false);
				PurchasedContainer.SetActive(true);
			}
			else
			{
				NotPurchasedContainer.SetActive(true);
				PurchasedContainer.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The upgrade price is the selected class's vehicle price divided by 2, 4, 3 and 15 (360 in
	/// total), times the next stage number. For a price of 36,000 the unit is 100, so stage 0 costs
	/// 100 and stage 4 costs 500. The result is truncated to an int.
	/// </summary>
	public void engine_level_1_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.engine_level_1;
		// The price is computed from the stage before the increment, so each purchase costs one
		// unit more than the one before.
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		// Only when gc accepts the payment is the level raised, the pips and buttons redrawn, and
		// the game saved; a refusal changes nothing here.
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.engine_level_1 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	/// <summary>
	/// Same pricing and purchase flow as the first engine upgrade, applied to the second engine
	/// row.
	/// </summary>
	public void engine_level_2_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.engine_level_2;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.engine_level_2 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void engine_level_3_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.engine_level_3;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.engine_level_3 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	/// <summary>
	/// Same pricing and purchase flow as the engine buttons, applied to the first forced-induction
	/// row; the other fi, fuel system and other buttons differ only in the level field they read
	/// and raise.
	/// </summary>
	public void fi_level_1_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.fi_level_1;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.fi_level_1 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void fi_level_2_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.fi_level_2;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.fi_level_2 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void fi_level_3_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.fi_level_3;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.fi_level_3 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	/// <summary>
	/// Fuel system row 1 uses the same pricing formula and flow, so its cost depends only on the
	/// selected class's price and this row's stage.
	/// </summary>
	public void fuel_system_level_1_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.fuel_system_level_1;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.fuel_system_level_1 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void fuel_system_level_2_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.fuel_system_level_2;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.fuel_system_level_2 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void fuel_system_level_3_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.fuel_system_level_3;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.fuel_system_level_3 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	/// <summary>
	/// Other row 1 uses the same pricing formula and flow as the rest.
	/// </summary>
	public void other_level_1_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.other_level_1;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.other_level_1 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void other_level_2_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.other_level_2;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.other_level_2 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	public void other_level_3_button()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		int upgrade_stage = vs.other_level_3;
		int proper_price = (int)((gc.GetVehiclePrice(gc.chosen_class)/2f/4f/3f/15f)* (upgrade_stage+1));
		
		if(gc.PurchaseUpgrade(vs, proper_price))
		{
			vs.other_level_3 += 1;
			SetGarageUpgradeLevels();
			gc.SaveGame();
		}
	}
	
	
	/// <summary>
	/// Redraws all twelve upgrade rows from the selected vehicle's stats, then refreshes the part
	/// labels. This runs after every successful upgrade so the screen matches the saved levels.
	/// </summary>
	public void SetGarageUpgradeLevels()
	{
		GarageController.VehicleStats vs = gc.GetVehicleStats(gc.chosen_vehicle);
		
		// Pip i is opaque when i is less than the level and transparent otherwise; at level 3,
		// pips 0, 1 and 2 show and pips 3 and 4 are hidden. Levels of 5 or more fill all five
		// pips.
		for(int i = 0; i < 5; i++)
		{
			if(i >= vs.engine_level_1)
			{
				engine_blocks_1[i].alpha = 0;
			}
			else
			{
				engine_blocks_1[i].alpha = 1;
			}
			
			if(i >= vs.engine_level_2)
			{
				engine_blocks_2[i].alpha = 0;
			}
			else
			{
				engine_blocks_2[i].alpha = 1;
			}
			
			if(i >= vs.engine_level_3)
			{
				engine_blocks_3[i].alpha = 0;
			}
			else
			{
				engine_blocks_3[i].alpha = 1;
			}
			
			if(i >= vs.fi_level_1)
			{
				fi_blocks_1[i].alpha = 0;
			}
			else
			{
				fi_blocks_1[i].alpha = 1;
			}
			
			if(i >= vs.fi_level_2)
			{
				fi_blocks_2[i].alpha = 0;
			}
			else
			{
				fi_blocks_2[i].alpha = 1;
			}
			
			if(i >= vs.fi_level_3)
			{
				fi_blocks_3[i].alpha = 0;
			}
			else
			{
				fi_blocks_3[i].alpha = 1;
			}
			
			if(i >= vs.fuel_system_level_1)
			{
				fs_blocks_1[i].alpha = 0;
			}
			else
			{
				fs_blocks_1[i].alpha = 1;
			}
			
			if(i >= vs.fuel_system_level_2)
			{
				fs_blocks_2[i].alpha = 0;
			}
			else
			{
				fs_blocks_2[i].alpha = 1;
			}
			
			if(i >= vs.fuel_system_level_3)
			{
				fs_blocks_3[i].alpha = 0;
			}
			else
			{
				fs_blocks_3[i].alpha = 1;
			}
			
			if(i >= vs.other_level_1)
			{
				other_blocks_1[i].alpha = 0;
			}
			else
			{
				other_blocks_1[i].alpha = 1;
			}
			
			if(i >= vs.other_level_2)
			{
				other_blocks_2[i].alpha = 0;
			}
			else
			{
				other_blocks_2[i].alpha = 1;
			}
			
			if(i >= vs.other_level_3)
			{
				other_blocks_3[i].alpha = 0;
			}
			else
			{
				other_blocks_3[i].alpha = 1;
			}
		}
		
		// A button is hidden at level 5 or higher, so no further purchase can be started once a
		// row's five pips are full.
		if(vs.engine_level_1 >= 5)
		{
			engine_button_1.SetActive(false);
		}
		else
		{
			engine_button_1.SetActive(true);
		}
		if(vs.engine_level_2 >= 5)
		{
			engine_button_2.SetActive(false);
		}
		else
		{
			engine_button_2.SetActive(true);
		}
		if(vs.engine_level_3 >= 5)
		{
			engine_button_3.SetActive(false);
		}
		else
		{
			engine_button_3.SetActive(true);
		}
		
		if(vs.fi_level_1 >= 5)
		{
			fi_button_1.SetActive(false);
		}
		else
		{
			fi_button_1.SetActive(true);
		}
		if(vs.fi_level_2 >= 5)
		{
			fi_button_2.SetActive(false);
		}
		else
		{
			fi_button_2.SetActive(true);
		}
		if(vs.fi_level_3 >= 5)
		{
			fi_button_3.SetActive(false);
		}
		else
		{
			fi_button_3.SetActive(true);
		}
		
		if(vs.fuel_system_level_1 >= 5)
		{
			fs_button_1.SetActive(false);
		}
		else
		{
			fs_button_1.SetActive(true);
		}
		if(vs.fuel_system_level_2 >= 5)
		{
			fs_button_2.SetActive(false);
		}
		else
		{
			fs_button_2.SetActive(true);
		}
		if(vs.fuel_system_level_3 >= 5)
		{
			fs_button_3.SetActive(false);
		}
		else
		{
			fs_button_3.SetActive(true);
		}
		
		if(vs.other_level_1 >= 5)
		{
			other_button_1.SetActive(false);
		}
		else
		{
			other_button_1.SetActive(true);
		}
		if(vs.other_level_2 >= 5)
		{
			other_button_2.SetActive(false);
		}
		else
		{
			other_button_2.SetActive(true);
		}
		if(vs.other_level_3 >= 5)
		{
			other_button_3.SetActive(false);
		}
		else
		{
			other_button_3.SetActive(true);
		}
		
		// Part labels depend on the vehicle's engine family, so they are refreshed along with the
		// levels.
		CalculateGarageLabels();
	}
	
	/// <summary>
	/// Switches the part names shown beside the upgrade rows according to which key lists contain
	/// the selected vehicle.
	/// </summary>
	public void CalculateGarageLabels()
	{
		// Turbine vehicles show compressor and turbine parts in the engine row; every other
		// vehicle shows rods, cam and heads.
		if(turbine_vehicles.Contains(gc.chosen_vehicle))
		{
			engine_rods_label.SetActive(false);
			engine_cam_label.SetActive(false);
			engine_heads_label.SetActive(false);
			engine_compressor_label.SetActive(true);
			engine_gasturbine_label.SetActive(true);
			engine_powerturbine_label.SetActive(true);
		}
		else
		{
			engine_rods_label.SetActive(true);
			engine_cam_label.SetActive(true);
			engine_heads_label.SetActive(true);
			engine_compressor_label.SetActive(false);
			engine_gasturbine_label.SetActive(false);
			engine_powerturbine_label.SetActive(false);
		}
		
		// The turbo list is checked before the supercharger list. For a vehicle in neither list,
		// such as a turbine, only the FI switcher and label change, and the turbo and supercharger
		// labels keep their previous state.
		if(turbo_vehicles.Contains(gc.chosen_vehicle))
		{
			turbo_blades_label.SetActive(true);
			turbo_intercooler_label.SetActive(true);
			
			sc_manifold_label.SetActive(false);
			sc_compressor_label.SetActive(false);
			
			FISwitcher.SetActive(true);
			FILabel.SetActive(false);
		}
		else if(sc_vehicles.Contains(gc.chosen_vehicle))
		{
			turbo_blades_label.SetActive(false);
			turbo_intercooler_label.SetActive(false);
			
			sc_manifold_label.SetActive(true);
			sc_compressor_label.SetActive(true);
			
			FISwitcher.SetActive(true);
			FILabel.SetActive(false);
		}
		else
		{
			FISwitcher.SetActive(false);
			FILabel.SetActive(true);
		}
		
		// The checks run in order turbine, alcohol, diesel, and the first list that matches wins.
		// A key in none of the three leaves these labels as they were.
		if(turbine_vehicles.Contains(gc.chosen_vehicle))
		{
			nozzles_label.SetActive(true);
			sparkplugs_label.SetActive(false);
			ignition_controller_label.SetActive(true);
			injectors_label.SetActive(false);
			fass_label.SetActive(false);
		}
		else if(alcohol_vehicles.Contains(gc.chosen_vehicle))
		{
			nozzles_label.SetActive(false);
			sparkplugs_label.SetActive(true);
			ignition_controller_label.SetActive(true);
			injectors_label.SetActive(false);
			fass_label.SetActive(false);
		}
		else if(diesel_vehicles.Contains(gc.chosen_vehicle))
		{
			nozzles_label.SetActive(false);
			sparkplugs_label.SetActive(false);
			ignition_controller_label.SetActive(false);
			injectors_label.SetActive(true);
			fass_label.SetActive(true);
		}
	}
	
	/// <summary>
	/// Copies the option controls back onto the live audio and quality settings, applies the
	/// quality level, and saves the game.
	/// </summary>
	public void ApplyOptions()
	{
		gc.garage_music.volume = music_slider.value;
		AudioListener.volume = sound_slider.value;
		
		// The toggles are checked from low to high and the first one on wins; if none is on,
		// quality_level stays unchanged but is still applied and saved.
		if(quality_low.value)
		{
			gc.quality_level = 0;
		}
		else if(quality_medium.value)
		{
			gc.quality_level = 1;
		}
		else if(quality_high.value)
		{
			gc.quality_level = 2;
		}
		
		gc.ApplyQualitySettings();
		
		gc.SaveGame();
	}
	
	/// <summary>
	/// Refreshes the money display every frame and advances the message countdown.
	/// </summary>
	void Update()
	{
		money_label.text = gc.player_money.ToString("#,##0");
		
		message_timer += Time.deltaTime;
		// The timer keeps growing while no message is shown, so any positive value simply keeps
		// active_message null until ShowMessage sets the timer negative again.
		if(message_timer > 0){
			if(active_message != null){
				active_message.gameObject.SetActive(false);
			}
			active_message = null;
		}
	}
	
	/// <summary>
	/// Each bundle button passes a fixed amount to gc.BuyMoney; this one passes 50,000.
	/// </summary>
	public void Buy50k()
	{
		gc.BuyMoney(50000);
	}
	
	/// <summary>
	/// Passes 150,000 to gc.BuyMoney.
	/// </summary>
	public void Buy150k()
	{
		gc.BuyMoney(150000);
	}
	
	/// <summary>
	/// Passes 350,000 to gc.BuyMoney.
	/// </summary>
	public void Buy350k()
	{
		gc.BuyMoney(350000);
	}
	
	/// <summary>
	/// Passes 750,000 to gc.BuyMoney.
	/// </summary>
	public void Buy750k()
	{
		gc.BuyMoney(750000);
	}
	
	/// <summary>
	/// Passes 1,200,000 to gc.BuyMoney.
	/// </summary>
	public void Buy1200k()
	{
		gc.BuyMoney(1200000);
	}

	public void WebsiteButton()
	{
		Application.OpenURL("http://www.bowengames.example");
	}
	
	/// <summary>
	/// Opens the Google Play store app through its own URI scheme when gc reports the Google build,
	/// and the store's web page otherwise.
	/// </summary>
	public void GooglePlayButton()
	{
		if(gc.is_google)
		{
			Application.OpenURL("market://search?q=pub:Ralverio Games LLC");
		}
		else
		{
			Application.OpenURL("http://play.google.com/store/apps/developer?id=Ralverio+Games+LLC");
		}
	}
	
	/// <summary>
	/// Opens the Amazon store app through its URI scheme on the Amazon build, and the store's web
	/// search otherwise.
	/// </summary>
	public void AmazonButton()
	{
		if(gc.is_amazon)
		{
			Application.OpenURL("amzn://apps/android?p=YOUR_APP_PACKAGE_NAME&showAll=1");
		}
		else
		{
			Application.OpenURL("http://www.amazon.com/s/ref=bl_sr_mobile-apps?field-brandtextbin=Ralverio%20Games%20LLC&node=2350149011");
		}
	}
	
	/// <summary>
	/// Opens the Apple store app through its URI scheme on the Apple build, and the iTunes web page
	/// otherwise.
	/// </summary>
	public void AppleButton()
	{
		if(gc.is_apple)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/us/artist/idYOUR_ARTIST_ID");
		}
		else
		{
			Application.OpenURL("http://itunes.apple.com/us/artist/ralverio-games/idYOUR_ARTIST_ID");
		}
	}
	
	/// <summary>
	/// Picks the store by the first platform flag set on gc, in the order Google, Amazon, Apple;
	/// when none is set, nothing is opened.
	/// </summary>
	public void FUSAButton()
	{
		if(gc.is_google)
		{
			Application.OpenURL("market://details?id=YOUR_APP_PACKAGE_NAME");
		}
		else if(gc.is_amazon)
		{
			Application.OpenURL("amzn://apps/android?p=YOUR_APP_PACKAGE_NAME");
		}
		else if(gc.is_apple)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/us/app/idYOUR_APP_ID");
		}
	}
}

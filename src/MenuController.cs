/*
 * Holds the menu screen's references and state: the menu GameObjects, labels, background texture,
 * a list of traversed menus, panel offset, message timer and several flags. No methods are defined
 * here, so other code reads and sets these fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuController : MonoBehaviour {
    public GarageController gc;
    public GameObject panel;
    public GameObject main_menu, not_owned_menu, vehicle_type_menu, tractor_class_menu, tractor_sf_menu, tractor_ss_menu, tractor_lm_menu, tractor_um_menu, tractor_mm_menu, tractor_garden_menu, competition_level_menu, garage_menu, garage_purchase_menu, garage_upgrades_menu;
    public UITexture bg_texture;
    public GameObject buttonblocker;
    public List<GameObject> menus_traversed = new List<GameObject>();
    public UILabel message_label, class_points_label, purchase_name_label, purchase_cost_label, garage_money_label;
    public float panel_offscreen, message_timer;
    public GameObject current_menu_shown, menu_to_show;
    public bool pull, garage, move_up, move_back;
    /// <summary>
    /// Nineteen button identifiers, running from main-menu choices and purchase actions through
    /// competition levels to the six tractor classes.
    /// </summary>
    public enum Buttons {
        pull,
        garage,
        upmenu,
        pull_trucks,
        pull_tractors,
        purchase,
        sell,
        buy_iap,
        county,
        state,
        regional,
        national,
        grand_national,
        pull_tractors_sf,
        pull_tractors_ss,
        pull_tractors_lm,
        pull_tractors_um,
        pull_tractors_mm,
        pull_tractors_garden
    }
    public GameObject vehicle_selected;
}

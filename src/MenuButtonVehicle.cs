/*
 * Only data fields for a vehicle menu button, with no behaviour here.
 */
using UnityEngine;

public class MenuButtonVehicle : MonoBehaviour {
    public MenuController mc;
    public UISprite sprite;
    public GameObject vehicle;
    public bool pressed;
    public bool is_owned;
}

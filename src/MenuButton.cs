using UnityEngine;

/// <summary>
/// Holds the link from a menu button to its controller and which button it stands for.
/// </summary>
public class MenuButton : MonoBehaviour
{
    public MenuController mc;//The controller I should be linked to
    public MenuController.Buttons button;//What button should this button be called when
    public bool pressed;//if we're pressing the button
}

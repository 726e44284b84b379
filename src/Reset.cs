/*
 * Reloads the current level on any OnPress message, whether a press or a release.
 */
using UnityEngine;

public class Reset : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnPress(bool isDown)
	{
		Application.LoadLevel (Application.loadedLevel);
	}
}

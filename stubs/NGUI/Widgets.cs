// Stand-in for the NGUI widgets that the game's screens use: each holds its value and nothing is
// drawn. Written for this project from the game's calls; not NGUI's code.
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public Color color = Color.white;

    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget {
    public string text = "";
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget { }

public class UISlider : MonoBehaviour {
    float slider_value;

    // Kept in 0..1.
    public float value { get { return slider_value; } set { slider_value = Mathf.Clamp01(value); } }
}

public class UIToggle : MonoBehaviour {
    public bool value;
}

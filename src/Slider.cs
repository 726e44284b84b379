/*
 * Drains the parent UISlider's value at 1.5 per second toward 0 whenever it isn't being pressed.
 */
using UnityEngine;

public class Slider : MonoBehaviour
{
    private UISlider slider;
    public bool pressed, held;

    private void Start()
    {
        slider = transform.parent.GetComponent<UISlider>();
    }

    private void Update()
    {
        // held ends up equal to pressed each frame, so the value drains on any frame without a
        // press, e.g. from 1 to 0 in about 0.67 s.
        if (pressed && !held)
        {
            if (pressed)
                held = true;
        }

        if (held && !pressed)
            held = false;

        if (!held)
        {
            slider.value -= 1.5f * Time.deltaTime;
            if (slider.value < 0)
                slider.value = 0;
        }
    }

    void OnPress(bool isDown) 
    { 
        pressed = isDown; 
    }
}

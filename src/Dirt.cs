/*
 * Drives a wheel's dirt or dust particle emission from wheelTireVelo on the root vehicle's
 * Drivetrain. Start sets the lifetime (0.5 s front, 1 s rear) and the particle cap (25 for dust,
 * 50 for dirt). Above a speed of 5, Update eases emissionRate toward velo / 15 times that cap;
 * below 5 it fades toward zero.
 */
using UnityEngine;

public class Dirt : MonoBehaviour
{
    public Drivetrain DTS;
    public ParticleSystem PS;
    public float prev_vel;
    public bool is_dustcloud;
    public bool is_front_wheel;

    void Start()
    {
        PS = particleSystem;
        DTS = transform.parent.root.GetComponent<Drivetrain>();
        PS.renderer.material.renderQueue = 3098;

        if (is_front_wheel)
        {
            PS.startLifetime = 0.5f;
        }
        else
        {
            PS.startLifetime = 1f;
        }

        if (is_dustcloud)
        {
            PS.maxParticles = 25;
        }
        else
        {
            PS.maxParticles = 50;
        }
    }

    void Update()
    {
        if (DTS.wheelTireVelo > 5f)
        {
            // While speed rises, the blend per frame is 0.0025 for dust or 0.01 for dirt; while it
            // holds or falls, 0.1 or 0.5. Example: velo 15 targets 50 for dirt.
            if (DTS.wheelTireVelo > prev_vel)
            {
                if (is_dustcloud)
                {
                    PS.emissionRate = Mathf.Lerp(PS.emissionRate, (DTS.wheelTireVelo / 15f) * 25f, 0.0025f);
                }
                else
                {
                    PS.emissionRate = Mathf.Lerp(PS.emissionRate, (DTS.wheelTireVelo / 15f) * 50f, 0.01f);
                }
            }
            else
            {
                if (is_dustcloud)
                {
                    PS.emissionRate = Mathf.Lerp(PS.emissionRate, (DTS.wheelTireVelo / 15f) * 25f, 0.1f);
                }
                else
                {
                    PS.emissionRate = Mathf.Lerp(PS.emissionRate, (DTS.wheelTireVelo / 15f) * 50f, 0.5f);
                }
            }
        }
        else
        {
            if (is_dustcloud)
            {
                PS.emissionRate = Mathf.Lerp(PS.emissionRate, 0f, 0.1f);
            }
            else
            {
                PS.emissionRate = Mathf.Lerp(PS.emissionRate, 0f, 0.5f);
            }
        }

        prev_vel = DTS.wheelTireVelo;
    }
}

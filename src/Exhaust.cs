/*
 * Drives an exhaust particle system each LateUpdate from the root Drivetrain's rpm/maxRPM ratio
 * and engine_temp. Only the first set mode flag is used, in the order turbo_diesel, v8, turbine,
 * allison_flame, allison_smoke. Start caches the emitter, the drivetrain and the starting world
 * rotation, and timer only resets in allison_flame mode.
 */
using UnityEngine;

public class Exhaust : MonoBehaviour {
	public bool	turbo_diesel,
				v8,
				turbine,
				allison_flame,
				allison_smoke,
				turbine_always_lit,
				diesel_truck,
				diesel_fast,
				diesel_flame;
	public Drivetrain DTS;
	public ParticleSystem PS;
	public Color StartColor, Endcolor;
	private Color particleColor;
	private float progress, timer;
	public Quaternion orig_rot;

	public float turbo_max_emission_rate = 100;

	void Start () {
		orig_rot = transform.rotation;
		PS = particleSystem;
		DTS = transform.parent.root.GetComponent<Drivetrain>();
		// About one emitter in ten loses the always-lit turbine behaviour.
		if(Random.Range(0f, 1f) < 0.1f) {
			turbine_always_lit = false;
		}
		// This is set only once, so later changes to rq have no effect.
		PS.renderer.material.renderQueue = rq;
	}

	public int rq = 31000;
	void LateUpdate () {
		timer += Time.deltaTime;
		if(turbo_diesel) {
			transform.rotation = orig_rot;
			if(diesel_flame) {
				// An engine_temp of 9 gives 0.9, which is above 0.8, so alpha pulses as
				// |sin(timer)|. Below that the flame is hidden, and the return skips the smoke
				// logic.
				progress = DTS.engine_temp / 10;
				if(progress > 0.8f) {
					particleColor = PS.startColor;
					particleColor.a = Mathf.Abs(Mathf.Sin(timer));
					PS.startColor = particleColor;
				} else {
					particleColor = PS.startColor;
					particleColor.a = 0;
					PS.startColor = particleColor;
				}
				return;
			}
			// At 3000 of 4000 rpm the ratio is 0.75, which gives 75 particles per second. At 0.25
			// or less, trucks emit nothing and other vehicles idle at 10.
			if((DTS.rpm / DTS.maxRPM) > 0.25f) {
				PS.emissionRate = (DTS.rpm / DTS.maxRPM) * turbo_max_emission_rate;
			} else if(diesel_truck) {
				PS.emissionRate = 0;
			} else {
				PS.emissionRate = 10;
			}
			progress = DTS.rpm / DTS.maxRPM;
			if(diesel_fast) {
				PS.startSpeed = progress * 20f;
				// Full rpm gives speed 20 and a lifetime of 0.05 s, while zero rpm gives speed 0
				// and 0.175 s.
				PS.startLifetime = 0.05f + (1-progress)/8f;
			}
			particleColor = Color.Lerp(StartColor, Endcolor, DTS.engine_temp / 10);
			PS.startColor = particleColor;
		} else if(v8) {
			if(Random.Range(0f, 1f) < (DTS.rpm / DTS.maxRPM) / 10) {
				PS.Play();
			}
		} else if(turbine) {
			PS.emissionRate = DTS.rpm / DTS.maxRPM * 25;
			PS.startLifetime = DTS.rpm / DTS.maxRPM;
			if(!turbine_always_lit) {
				if((DTS.rpm / DTS.maxRPM) > 0.75f) {
					if(PS.startColor.a != 0.01f) {
						particleColor = PS.startColor;
						particleColor.a = 0.01f;
						PS.startColor = particleColor;
					}
				}
			}

			// Between 0.25 and 0.75 (or any ratio above 0.25 when always lit), the emitter may
			// start. Above 0.75 it loops and plays, and at 0.25 or less it stops.
			if((DTS.rpm / DTS.maxRPM) > 0.25f && ((DTS.rpm / DTS.maxRPM) < 0.75f || turbine_always_lit)) {
				if(Random.Range(0f, 1f) < 0.1f || turbine_always_lit) {
					if(!PS.isPlaying) {
						if(Random.Range(0f, 1f) < 0.01f || turbine_always_lit) {
							PS.loop = true;
						}
						PS.Play();
					}
				}
			} else {
				if((DTS.rpm / DTS.maxRPM) > 0.75f) {
					PS.loop = true;
					PS.Play();
				} else {
					PS.Stop();
				}
			}
		} else if (allison_flame) {
			if(Random.Range(0f, 1f) < 0.5f) {
				PS.loop = true;
			} else {
				PS.loop = false;
			}
			if(timer > 0.1f) {
				PS.startLifetime = Random.Range(0.05f, 0.5f);
				PS.startSize = Random.Range(0.3f, 0.7f);
				timer = 0;
			}
			if( (DTS.rpm / DTS.maxRPM < 0.75 || DTS.velo < 2) ) {
				if(Random.Range(0f, 1f) < 0.005f && !PS.isPlaying) {
					PS.Play();
				}
			}
		
		} else if (allison_smoke) {
			if((DTS.rpm / DTS.maxRPM) > 0.5f && Random.Range(0f, 1f) < (DTS.rpm / DTS.maxRPM / 2)) {
				PS.Play();
			} else {
				PS.Stop();
			}
		}
	}
}

/*
 * Plays a vehicle's engine sounds through an idle, starting, pulling and stopping cycle, with an
 * explosion cut-off. Start finds the sibling components and creates child AudioSources at the
 * engine position. Each Update moves the phase flags forward using drivetrain speed and rpm, the
 * controller's pull status and clip playback time. It then raises start_ and stop_ flags that fade
 * sources in and out over several frames. FixedUpdate sets the idle loops' volume and pitch from
 * rpm and throttle unless they are fading out. Once Explosion has run, every Update stops the
 * engine sources.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public VehicleController vc;
    public float start_timer;

    /// <summary>
    /// Phase flags, changed as a group by the transition chain in Update. finished latches and is
    /// not cleared anywhere here.
    /// </summary>
    public bool idle;
    public bool starting;
    public bool pulling;
    public bool stopping;
    public bool finished;
    public bool exploded;

    /// <summary>
    /// Fade-in requests: each stays set until its source's volume is within 0.01 of its target
    /// volume.
    /// </summary>
    public bool start_idle;
    public bool start_starting;
    public bool start_pulling;
    public bool start_stopping;

    /// <summary>
    /// Fade-out requests: each stays set until its source's volume drops below 0.01, then that
    /// source is stopped.
    /// </summary>
    public bool stop_idle;
    public bool stop_starting;
    public bool stop_pulling;
    public bool stop_stopping;

    public AudioClip engineStart;
    public AudioClip enginePull;
    public AudioClip engineStop;
    public AudioClip engineExplosion;
    public AudioClip engineThrottle;
    public AudioClip engineNoThrottle;
    public AudioClip startEngine;
    public GameObject enginePosition;
    public AudioClip transmission;
    public AudioClip brakeNoise;
    public AudioClip skid;
    public AudioClip crashHiSpeed;
    public AudioClip crashLowSpeed;
    public AudioClip scrapeNoise;
    public AudioClip ABSTrigger;
    public AudioClip shiftTrigger;
    public AudioClip wind;
    public AudioClip rollingNoiseGrass;
    public AudioClip rollingNoiseSand;
    public AudioClip rollingNoiseOffroad;

    private AudioSource engineStartSource;
    private AudioSource enginePullSource;
    private AudioSource engineStopSource;
    private AudioSource engineExplosionSource;
    private AudioSource engineThrottleSource;
    private AudioSource engineNoThrottleSource;
    private AudioSource startEngineSource;
    private AudioSource transmissionSource;
    private AudioSource brakeNoiseSource;
    private AudioSource[] skidSource;
    private AudioSource crashHiSpeedSource;
    private AudioSource crashLowSpeedSource;
    private AudioSource scrapeNoiseSource;
    private AudioSource ABSTriggerSource;
    private AudioSource shiftTriggerSource;
    private AudioSource windSource;
    private AudioSource[] rollingNoiseSource;
    [HideInInspector]
    public CarController carController;
    private CarDynamics cardynamics;
    private Drivetrain drivetrain;
    private Axles axles;
    private bool rimScraping;

    /// <summary>
    /// Target volumes and pitch factors used by the fades in Update and by the rpm scaling in
    /// FixedUpdate.
    /// </summary>
    public float engineStartVolume = 0.35f;
    public float enginePullVolume = 0.35f;
    public float engineStopVolume = 0.35f;
    public float engineThrottleVolume = 0.35f;
    public float engineThrottlePitchFactor = 1;
    public float engineNoThrottleVolume = 0.35f;
    public float engineNoThrottlePitchFactor = 1;
    public float startEngineVolume = 1;
    public float startEnginePitch = 1;
    public float transmissionVolume = 0.5f;
    public float transmissionVolumeReverse = 0.5f;
    public float transmissionSourcePitch = 1;
    public float brakeNoiseVolume = 0.2f;
    public float skidVolume = 1;
    public float skidPitchFactor = 1;
    public float crashHighVolume = 0.75f;
    public float crashLowVolume = 0.7f;
    public float scrapeNoiseVolume = 1;
    public float ABSTriggerVolume = 0.2f;
    public float shiftTriggerVolume = 1;
    public float windVolume = 1;

    private float volumeFactor;
    private int i;
    private int k;

    //-------------------------------------------------------------------------
    // Creates a new AudioSource with given clip, position, loop flag and play flag
    // If clip is empty a Null object is returned
    //-------------------------------------------------------------------------
    private AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, Vector3 position)
    {
        // if we don't have an actual clip we don't have to make an audio source
        if (clip == null)
        {
            return null;
        }

        //GameObject is created as a child and gets a position
        GameObject GO = new GameObject("audio");
        // Parenting makes the sound follow the vehicle, and makes position a local offset.
        GO.transform.parent = this.transform;
        GO.transform.localPosition = position;
        GO.transform.localRotation = Quaternion.identity;

        //AudioSource is created
        GO.AddComponent(typeof(AudioSource));

        // setup fore source
        GO.audio.clip = clip;
        GO.audio.playOnAwake = false;
        if (loop)
        {
            // Looping sources start silent so Update or FixedUpdate can raise their volume;
            // one-shot sources keep the default volume.
            GO.audio.volume = 0.0f;
            GO.audio.loop = true;
        }
        else
        {
            GO.audio.loop = false;
        }

        if (playImmediately)
        {
            GO.audio.Play();
        }

        // The legacy audio shortcut returns the AudioSource component added above.
        return GO.audio;
    }

    //-------------------------------------------------------------------------
    // Sets up the engine audio sources
    //-------------------------------------------------------------------------
    void Start()
    {
        // Starting in idle means the first transition needs speed above 0.5 and rpm above 3000.
        idle = true;

        vc = GetComponent<VehicleController>();
        carController = GetComponent<CarController>();
        cardynamics = GetComponent<CarDynamics>();
        drivetrain = GetComponent<Drivetrain>();
        axles = GetComponent<Axles>();

        // IF we have a specfic engine position, use that for our 3d audio source origin
        // otherwise zero
        Vector3 enginePos = Vector3.zero;
        if (enginePosition != null)
        {
            // Converted to vehicle-local space because CreateAudioSource assigns it as
            // localPosition.
            enginePos = transform.InverseTransformPoint(enginePosition.transform.position);
        }

        //AudioSourcen exist once per vehicle:

        //engineExplosionSource
        engineExplosionSource = CreateAudioSource(engineExplosion, false, false, enginePos);

        //engineStartSource
        engineStartSource = CreateAudioSource(engineStart, false, false, enginePos);

        //enginePullSource
        enginePullSource = CreateAudioSource(enginePull, true, false, enginePos);

        //engineStopSource
        engineStopSource = CreateAudioSource(engineStop, false, false, enginePos);

        //engineThrottleSource
        engineThrottleSource = CreateAudioSource(engineThrottle, true, true, enginePos);
        //engineNoThrottleSource
        engineNoThrottleSource = CreateAudioSource(engineNoThrottle, true, true, enginePos);
    }



    void Update()
    {
        // Latches finished once the vehicle is pulling, has slowed below 0.5 and the controller
        // reports the pull finished. Because finished is never reset, the idle-to-starting
        // transition below can never fire again afterwards.
        if(pulling && !finished && drivetrain.velo < 0.5 && vc.controller.pulling_status == Controller.Pull_Statuses.finished)
        {
            finished = true;
        }

        // The else-if chain allows at most one phase change per frame. Example: idle with velo 1.0
        // and rpm 3200 moves to starting.
        if (!finished && idle && drivetrain.velo > 0.5 && drivetrain.rpm > 3000)
        {
            idle = false;
            starting = true;
            pulling = false;
            stopping = false;
        }
        else if(starting && engineStartSource.isPlaying && (engineStart.length - engineStartSource.time) <= 0.5f)
        {
            idle = false;
            starting = false;
            pulling = true;
            stopping = false;
        }
        else if(starting && engineStartSource.isPlaying && (drivetrain.rpm / drivetrain.maxRPM) < 0.50)
        {
            idle = false;
            starting = false;
            pulling = true;
            stopping = false;
        }
        else if(pulling && finished)
        {
            idle = false;
            starting = false;
            pulling = false;
            stopping = true;
        }
        else if(finished && stopping && engineStopSource.isPlaying && (engineStop.length - engineStopSource.time) <= 0.5f)
        {
            idle = true;
            starting = false;
            pulling = false;
            stopping = false;
        }


        //Only update things once for each source

        //start
        if (idle && !engineThrottleSource.isPlaying)
        {
            start_idle = true;
            start_starting = false;
            start_pulling = false;
            start_stopping = false;

            stop_idle = false;
            stop_starting = true;
            stop_pulling = true;
            stop_stopping = true;
        }
        else if(starting && !engineStartSource.isPlaying)
        {
            start_idle = false;
            start_starting = true;
            start_pulling = false;
            start_stopping = false;

            stop_idle = true;
            stop_starting = false;
            stop_pulling = true;
            stop_stopping = true;

        }
        else if(pulling && !enginePullSource.isPlaying)
        {
            start_idle = false;
            start_starting = false;
            start_pulling = true;
            start_stopping = false;

            stop_idle = true;
            stop_starting = true;
            stop_pulling = false;
            stop_stopping = true;
        }
        else if(stopping && !engineStopSource.isPlaying)
        {
            start_idle = false;
            start_starting = false;
            start_pulling = false;
            start_stopping = true;

            stop_idle = true;
            stop_starting = true;
            stop_pulling = true;
            stop_stopping = false;
        }

        if(start_idle)
        {

            // Restarts both idle loops from silence. After that they rise 20% of the remaining gap
            // per frame, for example 0 to 0.07 to 0.126 toward 0.35. FixedUpdate also writes these
            // volumes while stop_idle is false.
            if (!engineThrottleSource.isPlaying)
            {
                engineThrottleSource.volume = 0;
                engineNoThrottleSource.volume = 0;

                engineThrottleSource.Play();
                engineNoThrottleSource.Play();
            }

            engineThrottleSource.volume = Mathf.Lerp(engineThrottleSource.volume, engineThrottleVolume, 0.2f);
            engineNoThrottleSource.volume = Mathf.Lerp(engineNoThrottleSource.volume, engineNoThrottleVolume, 0.2f);

            if(engineStopSource.isPlaying)
            {
                engineStopSource.volume = Mathf.Lerp(engineStopSource.volume, 0.0f, 0.2f);
            }

            // Ends the fade-in early once finished is set.
            if (finished || (Mathf.Abs(engineThrottleSource.volume - engineThrottleVolume) < 0.01f))
            {
                start_idle = false;
            }
        }

        if(start_starting)
        {

            // Start clip begins silent, then climbs toward engineStartVolume by 20% of the gap per
            // frame.
            if (!engineStartSource.isPlaying)
            {
                engineStartSource.volume = 0;
                engineStartSource.Play();
            }

            engineStartSource.volume = Mathf.Lerp(engineStartSource.volume, engineStartVolume, 0.2f);

            if (Mathf.Abs(engineStartSource.volume - engineStartVolume) < 0.01f)
            {
                start_starting = false;
            }
        }

        if(start_pulling)
        {
            if (!enginePullSource.isPlaying)
            {
                enginePullSource.volume = 0;
                enginePullSource.Play();
            }

            // Pull loop fades in at 15% per frame while the start clip eases down at 5%. The start
            // clip is only stopped by the stop_starting block.
            enginePullSource.volume = Mathf.Lerp(enginePullSource.volume, enginePullVolume, 0.15f);
            engineStartSource.volume = Mathf.Lerp(engineStartSource.volume, 0.0f, 0.05f);

            if (Mathf.Abs(enginePullSource.volume - enginePullVolume) < 0.01f)
            {
                start_pulling = false;
            }
        }

        if(start_stopping)
        {
            if (!engineStopSource.isPlaying)
            {
                // Seeding the stop clip with the pull loop's current volume avoids a jump at the
                // hand-over. This block runs before stop_pulling zeroes the pull loop later in the
                // same Update, so the value is still live.
                engineStopSource.volume = enginePullSource.volume;
                
                engineStopSource.Play();
            }

            engineStopSource.volume = Mathf.Lerp(engineStopSource.volume, engineStopVolume, 0.1f);
           

            if (Mathf.Abs(engineStopSource.volume - engineStopVolume) < 0.01f)
            {
                start_stopping = false;
            }
        }

        if(stop_idle)
        {
            // Fades 10% per frame: from 0.35 it falls below 0.01 after about 34 frames, and then
            // both loops are stopped.
            engineThrottleSource.volume = Mathf.Lerp(engineThrottleSource.volume, 0.0f, 0.1f);
            engineNoThrottleSource.volume = Mathf.Lerp(engineNoThrottleSource.volume, 0.0f, 0.1f);


            if (engineThrottleSource.volume < 0.01f)
            {
                
                stop_idle = false;
                engineThrottleSource.Stop();
                engineNoThrottleSource.Stop();
            }
        }
        

        // Starting soon must turn OFF.
        if(stop_starting)
        {
            // A 1% per frame fade makes the start clip tail off slowly: from 0.35 it takes about
            // 354 frames to drop below 0.01.
            engineStartSource.volume = Mathf.Lerp(engineStartSource.volume, 0.0f, 0.01f);

            if (engineStartSource.volume < 0.01f)
            {
                stop_starting = false;
                engineStartSource.Stop();
            }
        }

        //Pulling too soon must turn OFF
        if(stop_pulling)
        {

            // The pull loop is stopped and zeroed at once, so the lerp keeps it at zero and the
            // flag clears in this same frame.
            enginePullSource.Stop();
            enginePullSource.volume = 0;

            enginePullSource.volume = Mathf.Lerp(enginePullSource.volume, 0.0f, 0.8f);

            if(enginePullSource.volume < 0.01f)
            {
               
                stop_pulling = false;
                enginePullSource.Stop();
            }
        }

        //Stopping
        if(stop_stopping)
        {
            // Stop clip fades 10% per frame before it is stopped.
            engineStopSource.volume = Mathf.Lerp(engineStopSource.volume, 0.0f, 0.1f);

            if (engineStopSource.volume < 0.01f)
            {

                stop_stopping = false;
                engineStopSource.Stop();
            }
        }


        // Because exploded is never cleared, the engine sources are stopped again on every later
        // frame.
        if (exploded)
        {
            StopAll();
        }

    }



    /// <summary>
    /// Returns the mean wheelTireVelo across axles.allWheels. With no wheels the float division
    /// gives 0/0, which is NaN.
    /// </summary>
    private float AverageWheelVelo()
    {
        float avgVelo = 0;

        foreach (Wheel w in axles.allWheels)
        {
            avgVelo += w.wheelTireVelo;
        }
        avgVelo = avgVelo / axles.allWheels.Length;

        return avgVelo;
    }


    /// <summary>
    /// Stops the five engine sources but leaves the explosion source alone, so the explosion keeps
    /// playing while Update calls this each frame.
    /// </summary>
    public void StopAll()
    {
        engineThrottleSource.Stop();
        engineNoThrottleSource.Stop();
        engineStartSource.Stop();
        enginePullSource.Stop();
        engineStopSource.Stop();
    }

    /// <summary>
    /// Only the explosion source is null-checked. Its volume is fixed at 0.5 regardless of the
    /// volume fields.
    /// </summary>
    public void Explosion()
    {
        exploded = true;
        if (engineExplosionSource != null)
        {
            engineExplosionSource.volume = 0.5f;
            engineExplosionSource.Play();
        }

        engineStartSource.Stop();
        enginePullSource.Stop();
        engineStopSource.Stop();

        // Clearing the phase and fade flags keeps the Update blocks from restarting or fading any
        // engine sound. The idle loops are left for StopAll on the next Update.
        idle = false;
        starting = false;
        pulling = false;
        start_idle = false;
        start_starting = false;
        start_pulling = false;
        start_stopping = false;

        stop_idle = false;
        stop_starting = false;
        stop_pulling = false;
        stop_stopping = false;
    }

    /// <summary>
    /// Runs only when the drivetrain exists and the idle loops are not fading out, so the stop_idle
    /// fade is not overwritten.
    /// </summary>
    void FixedUpdate()
    {

        if (drivetrain && !stop_idle)
        {
            // Fraction of maxRPM that scales both volumes and pitches.
            float perc = drivetrain.rpm / drivetrain.maxRPM;

            // Adapt the volume according to rpm and throttle.
            engineNoThrottleSource.volume = Mathf.Clamp01((1f - drivetrain.throttle) * engineNoThrottleVolume * perc);
            // Example: rpm 3000 of 6000 gives perc 0.5 and pitch 0.5 + 1 × 0.5 = 1.0. At full
            // throttle the no-throttle volume is 0.
            engineNoThrottleSource.pitch = 0.5f + engineNoThrottlePitchFactor * perc;

            // At full throttle: 1 × 0.35 × 0.5 + 0.35 × 0.2 × 0.5 = 0.21. The second term keeps
            // some throttle sound at zero throttle while rpm is above zero.
            engineThrottleSource.volume = Mathf.Clamp01(drivetrain.throttle * engineThrottleVolume * perc + engineThrottleVolume * 0.2f * perc);
            engineThrottleSource.pitch = 0.5f + engineThrottlePitchFactor * perc;
        }

    }
}

/*
 * Plays audio clips loaded at startup from Resources/Sounds, and accepts a clip only if its name
 * was found there. Each one-shot gets a temporary child AudioSource that is destroyed after the
 * clip's length. Loops play on the shared loopSoundSource when the postfix is empty, or otherwise
 * on a child object per postfix kept in loopObjectsList. A delayed loop is counted down in Update
 * and then started on the shared source, and StopLoopSound() with no postfix cancels it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour {

    public static SoundPlayer Instance;

    public AudioSource oneShotSoundsSource;
    public AudioSource loopSoundSource;
    public AudioSource[] sources;

    private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
    private SortedList<string, GameObject> loopObjectsList = new SortedList<string, GameObject>();

    private float delayedLoopPlay;
    private AudioClip delayedLoopClip;

    private AudioClip delayedClip;

    /// <summary>
    /// Set by a delayed PlayLoopSound call; Update counts down only while it is set, and
    /// StopDelayedSound clears it together with the pending clip.
    /// </summary>
    private bool canStop;

    private void Awake() {
        Instance = this;
        GetAllSounds();
    }

    void Start() {
    }

    void Update() {
        // Example: PlayLoopSound(clip, 1.5f) stores 1.5; once frame times add up to 1.5 seconds,
        // the value is clamped to 0 and the clip starts on the shared source.
        if(delayedLoopPlay > 0) {
            if(canStop) {
                delayedLoopPlay -= Time.deltaTime;
                if(delayedLoopPlay <= 0) {
                    delayedLoopPlay = 0;
                    PlayLoopSound(delayedLoopClip);
                }
            }
        }
    }

    private void GetAllSounds() {
        Object[] sounds;
        sounds = Resources.LoadAll("Sounds");
        if(sounds.Length > 0) {
            foreach(Object o in sounds) {
                AudioClip snd = o as AudioClip;
                this.sounds.Add(snd.name, snd);
            }
        } else {
            Debug.LogWarning("Can't find sounds in dir _assets/Resources/Sounds_!");
        }
    }

    /// <summary>
    /// Only the clip's name is checked against the loaded set; the clip passed in is what plays, on
    /// a new object at the given volume.
    /// </summary>
    public void PlaySound(AudioClip clip, float volume = 1) {
        if(clip) {
            if(sounds.ContainsKey(clip.name)) {
                CreateOneShotObject(clip, clip.name, volume);
            } else {
                Debug.LogWarning("Can't find audioclip with name : " + clip.name);
            }

        } else {
            Debug.LogWarning("Audioclip not attached to script");
        }
    }

    /// <summary>
    /// A separate AudioSource per call lets one-shots overlap, each with its own volume; each
    /// object is destroyed after clip.length seconds.
    /// </summary>
    private void CreateOneShotObject(AudioClip clip, string postfix, float volume = 1) {
        GameObject obj = new GameObject();
        obj.transform.parent = transform;
        AudioSource src = obj.AddComponent<AudioSource>();

        obj.name = "OneShotObject_" + postfix;
        src.volume = volume;

        src.PlayOneShot(clip);
        Destroy(obj, clip.length);
    }


    /// <summary>
    /// A nonzero delay ignores the postfix and always targets the shared source; a second delayed
    /// call replaces the pending clip and restarts the countdown.
    /// </summary>
    public void PlayLoopSound(AudioClip clip, float delay = 0, string postfix = "") {
        if(clip) {
            if(sounds.ContainsKey(clip.name)) {
                if(delay == 0) {
                    if(postfix == string.Empty) {
                        // While the shared source is playing, a new request is dropped even for a
                        // different clip; call StopLoopSound() first to switch clips.
                        if(!loopSoundSource.isPlaying) {
                            loopSoundSource.clip = sounds[clip.name];
                            loopSoundSource.loop = true;
                            loopSoundSource.Play();
                        }
                    } else if(!loopObjectsList.ContainsKey(postfix)) {
                        CreateLoopObject(clip, postfix);
                    }
                } else {
                    delayedLoopPlay = delay;
                    delayedLoopClip = clip;
                    canStop = true;
                }
            } else {
                Debug.LogWarning("Can't find audioclip with name : " + clip.name);
            }
        } else {
            Debug.LogWarning("Audioclip not attached to script");
        }
    }

    private void CreateLoopObject(AudioClip clip, string postfix) {
        GameObject obj = new GameObject();
        obj.transform.parent = transform;
        AudioSource src = obj.AddComponent<AudioSource>();

        obj.name = "LoopSoundObject_" + postfix;

        src.clip = sounds[clip.name];
        src.loop = true;
        src.Play();

        // PlayLoopSound keeps a postfix that is already looping, so each postfix is added once.
        loopObjectsList.Add(postfix, obj);
    }

    /// <summary>
    /// An empty postfix stops and clears the shared source and cancels any pending delayed start.
    /// Any other postfix destroys that loop object and frees the postfix for reuse. An unknown
    /// postfix does nothing.
    /// </summary>
    public void StopLoopSound(string postfix = "") {
        if(postfix == string.Empty) {
            loopSoundSource.Stop();
            loopSoundSource.loop = false;
            loopSoundSource.clip = null;
            StopDelayedSound();
        } else {
            if(loopObjectsList.ContainsKey(postfix)) {
                Destroy(loopObjectsList[postfix].gameObject);
                loopObjectsList.Remove(postfix);
            }
        }
    }

    private void StopDelayedSound() {
        if(canStop) {
            canStop = false;
            delayedLoopPlay = 0;
            delayedLoopClip = null;
        }
    }

    public void MuteSounds(bool flag) {
        // Only the AudioSources listed in sources are muted; this class never adds its one-shot or
        // loop child objects to that array.
        foreach(var item in sources) {
            item.mute = flag;
        }
    }

    public void SetLoopPitch(float value) {
        loopSoundSource.pitch = value;
    }

    public void SetLoopVolume(float value) {
        // Covers the shared source and the loop objects that exist now; loop objects created
        // afterwards keep the default volume.
        loopSoundSource.volume = value;

        if(loopObjectsList.Count > 0) {
            foreach(var item in loopObjectsList.Values) {
                item.GetComponent<AudioSource>().volume = value;
            }
        }
    }
}

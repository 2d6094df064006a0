using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{
	public static AudioPlayer Instance;

	// one shot sounds source
	public AudioSource oneShotSoundsSource;

	// loop sound source
	public AudioSource loopSoundSource;

	// other sources
	public AudioSource[] sources;

	private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	private SortedList<string, GameObject> loopObjectsList = new SortedList<string, GameObject>();

	// delayed loop sound time
	private float delayedLoopPlay;

	// delayed loop sound clip
	private AudioClip delayedLoopClip;

	// delayed sound
	private AudioClip delayedClip;

	// Booleans of the state, in which we can stop sound
	private bool canStop;

	private void Awake()
	{
		Instance = this;
		GetAllSounds();
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Counts down only while a delayed loop is pending; StopDelayedSound clears canStop to
		// cancel it.
		if (delayedLoopPlay > 0 && canStop)
		{
			delayedLoopPlay -= Time.deltaTime;

			if (delayedLoopPlay <= 0)
			{
				delayedLoopPlay = 0;
				PlayLoopSound(delayedLoopClip);
			}
		}
	}

	/// <summary>
	/// Get all sounds in Resources/Sounds Directory
	/// </summary>
	private void GetAllSounds()
	{
		// Every asset under Resources/Sounds is cast to AudioClip, so a non-audio asset there
		// throws, and two clips with one name make Add throw.
		Object[] allSounds = Resources.LoadAll("Sounds");
		if (allSounds.Length > 0)
		{
			for (int i = 0; i < allSounds.Length; i++)
			{
				AudioClip clip = (AudioClip)allSounds[i];
				sounds.Add(clip.name, clip);
			}
		}
		else
		{
			Debug.LogWarning("Can't find sounds in dir _assets/Resources/Sounds_!");
		}
	}

	/// <summary>
	/// Plays the sound.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	public void PlaySound(string clipName)
	{
		if (!string.IsNullOrEmpty(clipName))
		{
			if (sounds.ContainsKey(clipName))
			{
				oneShotSoundsSource.PlayOneShot(sounds[clipName]);
			}
			else
			{
				Debug.LogWarning("Can't find audioclip with name : " + clipName);
			}
		}
		else
		{
			Debug.LogWarning("Audioclip not attached to script");
		}
	}

	/// <summary>
	/// Plays the sound with same clip.
	/// </summary>
	/// <param name="clip">Clip.</param>
	public void PlaySound(AudioClip clip)
	{
		if (clip != null)
		{
			if (sounds.ContainsKey(clip.name))
			{
				// Unlike the string overload, this one is skipped while any one-shot is still
				// playing on the source.
				if (!oneShotSoundsSource.isPlaying)
				{
					oneShotSoundsSource.PlayOneShot(sounds[clip.name]);
				}
			}
			else
			{
				Debug.LogWarning("Can't find audioclip with name : " + clip.name);
			}
		}
		else
		{
			Debug.LogWarning("Audioclip not attached to script");
		}
	}

	/// <summary>
	/// Plays the loop sound.
	/// </summary>
	public void PlayLoopSound(AudioClip clip, float delay = 0.0f, string postfix = "")
	{
		if (clip != null)
		{
			// Clips are looked up by name, so a clip outside Resources/Sounds is rejected even
			// when the reference is valid.
			if (sounds.ContainsKey(clip.name))
			{
				if (delay == 0)
				{
					if (postfix == string.Empty)
					{
						// A loop already playing on the main source is kept, not replaced.
						if (!loopSoundSource.isPlaying)
						{
							loopSoundSource.clip = sounds[clip.name];
							loopSoundSource.loop = true;
							loopSoundSource.Play();
						}
					}
					else if (!loopObjectsList.ContainsKey(postfix))
					{
						// A non-empty postfix gives the loop its own child AudioSource; a postfix
						// already looping is kept, not replaced.
						CreateLoopObject(clip, postfix);
					}
				}
				else
				{
					// A delayed loop always goes to the main source, and postfix is ignored.
					delayedLoopPlay = delay;
					delayedLoopClip = clip;
					canStop = true;
				}
			}
			else
			{
				Debug.LogWarning("Can't find audioclip with name : " + clip.name);
			}
		}
		else
		{
			Debug.LogWarning("Audioclip not attached to script");

		}
	}

	private void CreateLoopObject(AudioClip clip, string postfix)
	{
		GameObject NewGameObject = new GameObject();
		NewGameObject.transform.parent = transform;
		NewGameObject.AddComponent<AudioSource>();
		NewGameObject.name = "LoopSoundObject_" + postfix;
		NewGameObject.GetComponent<AudioSource>().clip = sounds[clip.name];
		NewGameObject.GetComponent<AudioSource>().loop = true;
		NewGameObject.GetComponent<AudioSource>().Play();
		loopObjectsList.Add(postfix, NewGameObject);
	}

	/// <summary>
	/// Stops the loop sound.
	/// </summary>
	public void StopLoopSound(string postfix = "")
	{
		if (postfix == string.Empty)
		{
			loopSoundSource.Stop();
			loopSoundSource.loop = false;
			loopSoundSource.clip = null;
			// Stopping the main loop also cancels a pending delayed loop; named loops are not
			// touched.
			StopDelayedSound();
		}
		else
		{
			if (loopObjectsList.ContainsKey(postfix))
			{
				Destroy(loopObjectsList[postfix].gameObject);
				loopObjectsList.Remove(postfix);
			}
		}
	}

	/// <summary>
	/// Stops the delayed sound.
	/// </summary>
	private void StopDelayedSound()
	{
		if (canStop)
		{
			canStop = false;
			delayedLoopPlay = 0;
			delayedLoopClip = null;
		}
	}

	/// <summary>
	/// Mute/UnMute global Audio Effect
	/// </summary>
	public void MuteSounds(bool flag)
	{
		foreach (var item in sources)
		{
			item.mute = flag;
		}
	}

	/// <summary>
	/// Changes the looped audio pitch.
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetLoopPitch(float value)
	{
		loopSoundSource.pitch = value;
	}

	/// <summary>
	/// Changes the looped audio volume.
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetLoopVolume(float value)
	{
		loopSoundSource.volume = value;
		if (loopObjectsList.Count > 0)
		{
			foreach (var item in loopObjectsList.Values)
			{
				// Named loop objects share the main loop volume.
				item.GetComponent<AudioSource>().volume = value;
			}
		}
	}
}

/*
 * Builds a name-to-clip table in Start from two parallel inspector arrays. While enabled, it plays
 * the named clip on one AudioSource whenever any of several game, UI, importer or timer events
 * fire. Each play replaces the source's clip, so a new sound cuts off the one already playing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TortaVo
{
    public class SoundController : MonoBehaviour
    {
        public Dictionary<string, AudioClip> Sounds;
        public AudioClip[] SoundsArray;
        public string[] NamesArray;
        public AudioSource Source;
        // Use this for initialization
        void Start()
        {
            Sounds = new Dictionary<string, AudioClip>();
            if (SoundsArray != null)
            {
                // Without names, clips are keyed by position, so the third clip becomes "2".
                if (NamesArray == null)
                {
                    for (int i = 0; i < SoundsArray.Length; i++)
                    {
                        Sounds.Add(i.ToString(), SoundsArray[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < SoundsArray.Length; i++)
                    {
                        // NamesArray is read by clip position, so it must be at least as long as
                        // SoundsArray, and Dictionary.Add throws on a repeated name.
                        if (NamesArray[i] != null)
                        {
                            Sounds.Add(NamesArray[i], SoundsArray[i]);
                        }
                        else
                        {
                            Sounds.Add(i.ToString(), SoundsArray[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every subscription here is removed again in OnDisable, so a disabled controller is no
        /// longer called by the static events.
        /// </summary>
        void OnEnable()
        {
            GameManager.OnWinSound += PlaySound;
            UIController.OnPlaySound += PlaySound;
            PictureImporter.OnSoundPlay += PlaySound;
            PictureImporter.OnWrongColor += PlaySound;
            HintTimer.OnSoundPlay += PlaySound;
        }

        void OnDisable()
        {
            GameManager.OnWinSound -= PlaySound;
            UIController.OnPlaySound -= PlaySound;
            PictureImporter.OnSoundPlay -= PlaySound;
            PictureImporter.OnWrongColor -= PlaySound;
            HintTimer.OnSoundPlay -= PlaySound;
        }


        public void PlaySound(string soundName)
        {
            AudioClip sound;
            // Unknown names are ignored.
            if (Sounds.TryGetValue(soundName, out sound))
            {
                Source.clip = sound;
                Source.Play();
            }

        }
    }
}

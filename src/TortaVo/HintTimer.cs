/*
 * Counts down a hint's lifetime while its sprite is shown. It raises OnSoundPlay once at the start
 * of each showing, and when time runs out it marks this object's TimeBasedItem unavailable; hiding
 * the sprite restores the full lifetime.
 */
using UnityEngine;

namespace TortaVo
{
    public class HintTimer : MonoBehaviour
    {
        public delegate void SoundAction(string name);
        public static event SoundAction OnSoundPlay;

        public GameObject HintSprite;
        public float HintLifetime;

        private float _timer;

        private void Start()
        {
            _timer = HintLifetime;
        }

        private void Update()
        {
            if (_timer > 0 && HintSprite.activeSelf)
            {
                // The sound fires only on the first visible frame, because the timer equals
                // HintLifetime exactly until the first deltaTime is subtracted.
                if (_timer == HintLifetime)
                {
                    if(OnSoundPlay != null)
                    {
                        OnSoundPlay("HintArrived");
                    }
                }
                _timer -= Time.deltaTime;
                if (_timer <= 0)
                {
                    // Runs once per showing: afterwards the timer stays at or below zero, so
                    // neither branch acts until the sprite is hidden.
                    TimeBasedItem item = GetComponent<TimeBasedItem>();
                    if (item.available)
                    {
                        item.UpdateLastTime();
                        item.available = false;
                        item.UpdateEffect();
                    }
                }
            }
            else if (!HintSprite.activeSelf)
            {
                // Hiding the hint resets the timer, so the next showing plays the sound again.
                _timer = HintLifetime;
            }
        }
    }
}

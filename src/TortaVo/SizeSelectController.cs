/*
 * Unlocks size options as GameManager reports passed edges and caps a slider to the unlocked
 * range. Each OnEdgePassed with n hides the first n settings locks, fills the first n main-menu
 * stars and sets the limit to 0.5 + 0.1 × n. The invisible slider's value is copied to the visible
 * slider and broadcast only within that limit.
 */
using UnityEngine;

namespace TortaVo
{
    public class SizeSelectController : MonoBehaviour
    {
        public delegate void SliderValueChange(float val);

        public static event SliderValueChange OnVisibleValueChange;

        public GameObject[] SettingsLocks;
        public GameObject[] MainMenuLocks;
        public Sprite EmptyStar;
        public Sprite FilledStar;
        public UISlider VisibleSlider;
        public UISlider InvisibleSlider;

        private float _valueLimit;
        
        void Awake()
        {
            // Before any unlock, slider values up to 0.5 are allowed.
            _valueLimit = 0.5f;
        }

        private void OnEnable()
        {
            GameManager.OnEdgePassed += UnlockSizes;
        }

        private void OnDisable()
        {
            GameManager.OnEdgePassed -= UnlockSizes;
        }

        public void UnlockSizes(int size)
        {
            // Returns early only when size exceeds both array lengths.
            if (SettingsLocks != null && MainMenuLocks != null && size > SettingsLocks.Length && size > MainMenuLocks.Length)
            {
                return;
            }

            _valueLimit = 0.5f;
            for (int i = 0; i < size; i++)
            {
                if (SettingsLocks[i].activeSelf)
                {
                    SettingsLocks[i].SetActive(false);
                }
                MainMenuLocks[i].GetComponent<UI2DSprite>().sprite2D = FilledStar;
                // The limit is rebuilt from 0.5 on each call, e.g. size 3 gives 0.5 + 0.1 × 3 =
                // 0.8.
                _valueLimit += 0.1f;
            }
        }

        public void OnInvisibleSliderValueChange(float val)
        {          
            // Values above the limit are ignored, so the visible slider stays at the last allowed
            // value.
            if (val <= _valueLimit)
            {
                VisibleSlider.value = val;
                if (OnVisibleValueChange != null)
                {
                    OnVisibleValueChange(val);
                }
            }
        }

    }
}

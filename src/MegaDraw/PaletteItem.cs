/*
 * Represents one palette slot. It stores the colour index chosen for it in PlayerPrefs per image,
 * shows one of three looks (locked, empty with a plus icon, or coloured with its number), and
 * forwards taps and long presses to paletteController. An optional LockItem decides whether the
 * slot can be used and triggers UpdateState when it unlocks. LoadColorFromPP must run after
 * mc.currentImage and the colour-select items are set up, because the saved value indexes
 * colorSelectItems.
 */
using UnityEngine;

namespace MegaDraw
{
    public class PaletteItem : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Palette Index")]
        public int paletteIndex;

        [Header("Palette Item State")]
        public PaletteItemState state;

        [Header("Pallete Item Color")]
        public int colorIndex;
        public Color color;

        [Header("UI")]
        public UI2DSprite colorSpriteUI;
        public UILabel colorIndexLabelUI;
        public GameObject iconPlus;
        public GameObject iconSelected;

        [Header("LockItem")]
        public LockItem lockitem;

        [Header("Just Basic Color")]
        public Color justBasicColor;

        [Header("Is Pressed")]
        public bool isPressed;
        public float timerPressed;
        public float timeToOpenPalette = 1f;

        /// <summary>
        /// Drives the selection icon and whether a colour change pushes this slot's colour to
        /// paletteController.
        /// </summary>
        bool isSelected;

        public void SetSelected(bool _isSelected)
        {
            isSelected = _isSelected;
            iconSelected.SetActive(isSelected);
        }

        void OnEnable()
        {
            if (lockitem != null)
            {
                lockitem.OnLockItemUnlock += UpdateState;
            }
        }
        void OnDisable()
        {
            if (lockitem != null)
            {
                lockitem.OnLockItemUnlock -= UpdateState;
            }
        }

        /// <summary>
        /// With no lock item the slot is never Locked; otherwise an unavailable lock wins over any
        /// saved colour.
        /// </summary>
        void UpdateState()
        {
            if (lockitem != null)
            {
                if (!lockitem.available)
                {
                    ChangeState(PaletteItemState.Locked);
                }
                else
                {
                    if (colorIndex == -1)
                    {
                        ChangeState(PaletteItemState.CanHaveColor);
                    }
                    else
                    {
                        ChangeState(PaletteItemState.HasColor);
                    }
                }
            }
            else
            {
                if (colorIndex == -1)
                {
                    ChangeState(PaletteItemState.CanHaveColor);
                }
                else
                {
                    ChangeState(PaletteItemState.HasColor);
                }
            }
        }

        /// <summary>
        /// Locked and CanHaveColor look the same apart from the plus icon.
        /// </summary>
        public void ChangeState(PaletteItemState _state)
        {
            state = _state;

            switch (state)
            {
                case PaletteItemState.CanHaveColor:
                    colorSpriteUI.color = justBasicColor;
                    colorIndexLabelUI.gameObject.SetActive(false);
                    iconPlus.SetActive(true);
                    break;
                case PaletteItemState.HasColor:
                    colorSpriteUI.color = color;
                    colorIndexLabelUI.gameObject.SetActive(true);
                    iconPlus.SetActive(false);
                    break;
                case PaletteItemState.Locked:
                    colorSpriteUI.color = justBasicColor;
                    colorIndexLabelUI.gameObject.SetActive(false);
                    iconPlus.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// For an empty slot the picker opens and this slot is then selected; a Locked slot ignores
        /// the tap.
        /// </summary>
        void OnClick()
        {
            if (state == PaletteItemState.CanHaveColor)
            {
                mc.paletteController.OpenColorsSelect();
                mc.paletteController.SetPaletteItem(this);
            }
            else if (state == PaletteItemState.HasColor)
            {
                mc.paletteController.SetPaletteItem(this);
            }
        }

        void Update()
        {
            UpdatePressing();
        }

        /// <summary>
        /// Goes through the private overload, which saves to PlayerPrefs, so every assignment,
        /// loads included, writes the value back.
        /// </summary>
        public void SetColor(ColorSelectItem _colorSelectItem, bool _playSound = false)
        {
            SetColor(_colorSelectItem.colorIndex, _colorSelectItem.color);
            // LoadColorFromPP calls UpdateState afterwards, which can replace this state with
            // Locked.
            ChangeState(PaletteItemState.HasColor);

            // Only the selected slot pushes its new colour into paletteController's current
            // colour.
            if (isSelected)
            {
                mc.paletteController.SetPaletteItem(this);
            }

            // Assigning a colour completes tutorial step 1 if that step is active.
            mc.paletteController.Tutorial_TryNextStep(1);

            if (_playSound)
            {
                mc.soundsController.paletteChangeColor.Play();
            }
        }

        void SetColor(int _colorIndex, Color _color)
        {
            colorIndex = _colorIndex;
            color = _color;

            colorSpriteUI.color = color;
            // The label shows the index plus one, as the numbers on the canvas do.
            colorIndexLabelUI.text = (colorIndex + 1) + string.Empty;

            SaveColorToPP();
        }

        public void SaveColorToPP()
        {
            // The key combines slot and image, for example PaletteItem_2_image_5_color for slot 2
            // on image 5, so each image keeps its own palette.
            PlayerPrefs.SetInt("PaletteItem_" + paletteIndex + "_image_" + mc.currentImage + "_color", colorIndex);
        }
        public void LoadColorFromPP()
        {
            // A missing key gives -1 and leaves the slot empty; a stored index must be within
            // colorSelectItems.
            int _colorIndex = PlayerPrefs.GetInt("PaletteItem_" + paletteIndex + "_image_" + mc.currentImage + "_color", -1);
            colorIndex = _colorIndex;

            if (_colorIndex >= 0)
            {
                SetColor(mc.paletteController.colorSelectItems[_colorIndex], false);
            }

            UpdateState();
        }

        /// <summary>
        /// Press starts the hold timer that UpdatePressing checks every frame; Release cancels it.
        /// </summary>
        public void Press()
        {
            isPressed = true;
            timerPressed = 0;
        }

        public void Release()
        {
            isPressed = false;
            timerPressed = 0;
        }

        public void UpdatePressing()
        {
            if (isPressed)
            {
                // Unscaled time, so the hold keeps counting whatever Time.timeScale is.
                timerPressed += Time.unscaledDeltaTime;
                if (timerPressed >= timeToOpenPalette)
                {
                    // The press is cleared first so a long press fires only once per hold.
                    isPressed = false;
                    timerPressed = 0;

                    mc.paletteController.OpenColorsSelect();
                    mc.paletteController.SetPaletteItem(this);
                }
            }
        }
    }
}

/*
 * Manages which palette slot is active and which colour is in use for the current image, opens and
 * closes the colour-select window, and moves a tutorial forward one step per matching action.
 * Initialization must run after mc.currentImage is set: it fills the colour-select items from that
 * image's palette, reloads each slot's saved colour and selects the first slot. curColorIndex and
 * curColor hold the colour currently in use.
 */
using UnityEngine;

namespace MegaDraw
{
    public class PaletteController : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Current Color")]
        public int curColorIndex;
        public Color curColor;

        [Header("Tutorial")]
        public int tutorialState = -1;

        [Header("Palette Items")]
        public PaletteItem curPaletteItem;
        public PaletteItem[] paletteItems;

        [Header("Color Select Items")]
        public ColorSelectItem[] colorSelectItems;

        [Header("UI")]
        public GameObject btnOpenSelect;
        public GameObject[] tutorialObjects;

        [Header("For Editor")]
        public GameObject colorItemPrefab;
        public Transform colorsItemsParent;

        public void OpenColorsSelect()
        {
            btnOpenSelect.SetActive(false);
            mc.OpenWindow(mc.window_colorsSelect);
            mc.ChangeState(MainController_State.Pause);

            Tutorial_TryNextStep(0);

            mc.ShowIntBanner();

            mc.soundsController.paletteOnOff.Play();
        }

        public void CloseColorsSelect()
        {
            btnOpenSelect.SetActive(true);
            mc.ChangeState(MainController_State.Game);

            // Leaving the picker while the chosen slot still has no colour falls back to the first
            // slot.
            if (curPaletteItem.state != PaletteItemState.HasColor)
            {
                SetPaletteItem(paletteItems[0]);
            }

            // Both steps are tried in order, so a single close can move the tutorial from step 1
            // to 2 and then past 2.
            Tutorial_TryNextStep(1);
            Tutorial_TryNextStep(2);

            mc.soundsController.paletteOnOff.Play();
        }

        public void SetPaletteItem(PaletteItem _paletteItem)
        {
            curPaletteItem = _paletteItem;

            for (int i = 0; i < paletteItems.Length; i++)
            {
                paletteItems[i].SetSelected(false);
            }

            curPaletteItem.SetSelected(true);

            // Selecting a slot without a colour leaves curColorIndex and curColor as they were
            // from the previous selection.
            if (curPaletteItem.state == PaletteItemState.HasColor)
            {
                SetColor(curPaletteItem.colorIndex, curPaletteItem.color);
            }
        }

        void SetColor(int _colorIndex, Color _color)
        {
            curColorIndex = _colorIndex;
            curColor = _color;
        }

        public void Initialization()
        {
            // The image palette must have at least as many entries as colorSelectItems.
            var _cols = mc.colorsController.images[mc.currentImage].palette;

            for (int i = 0; i < colorSelectItems.Length; i++)
            {
                colorSelectItems[i].Init(i, _cols[i]);
                // Lock index is 31000 + 100 per image + item; image 2, item 5 gives 31205.
                colorSelectItems[i].LockItemSetIndex((31000 + (100 * mc.currentImage)) + i);
            }

            for (int i = 0; i < paletteItems.Length; i++)
            {
                paletteItems[i].LoadColorFromPP();
            }

            // The first slot always ends up with a colour, colour 0 by default, so a usable
            // selection exists after initialisation.
            if (paletteItems[0].state != PaletteItemState.HasColor)
            {
                paletteItems[0].SetColor(colorSelectItems[0]);
            }

            SetPaletteItem(paletteItems[0]);

            if (PlayerPrefs.GetInt("PaletteController_TutorialWasShown", 0) == 0)
            {
                tutorialState = 0;
                tutorialObjects[0].SetActive(true);
            }
            else
            {
                for (int i = 0; i < tutorialObjects.Length; i++)
                {
                    Destroy(tutorialObjects[i]);
                }
            }
        }

        /// <summary>
        /// Advances only when the caller's expected step matches the current one, so calls from
        /// other actions are ignored. Finishing the last step sets -1 and saves the shown flag.
        /// </summary>
        public void Tutorial_TryNextStep(int _expectedTutorialState)
        {
            if (tutorialState == _expectedTutorialState)
            {
                Destroy(tutorialObjects[tutorialState]);
                tutorialState++;
                if (tutorialState >= tutorialObjects.Length)
                {
                    tutorialState = -1;
                    PlayerPrefs.SetInt("PaletteController_TutorialWasShown", 1);
                }
                else
                {
                    tutorialObjects[tutorialState].SetActive(true);
                }
            }
        }
    }
}

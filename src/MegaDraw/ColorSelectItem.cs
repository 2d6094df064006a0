/*
 * A palette swatch button. Init colours its sprite and shows a one-based number. A click passes
 * this item to the current palette item's SetColor, and looks up MainController.Instance first
 * when no controller was assigned.
 */
using UnityEngine;

namespace MegaDraw
{
    public class ColorSelectItem : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Color")]
        public int colorIndex;
        public Color color;

        [Header("UI")]
        public UI2DSprite colorSpriteUI;
        public UILabel colorIndexLabelUI;

        [Header("LockItem")]
        public LockItem lockItem;

        public void Init(int _colorIndex, Color _color)
        {
            this.colorIndex = _colorIndex;
            this.color = _color;

            colorSpriteUI.color = this.color;
            // The label is one-based, so colorIndex 0 shows "1".
            colorIndexLabelUI.text = (colorIndex + 1) + string.Empty;
        }

        void OnClick()
        {
            if(mc == null)
            {
                mc = MainController.Instance;
            }
            mc.paletteController.curPaletteItem.SetColor(this, true);
        }

        /// <summary>
        /// Does nothing when no lock item is linked; otherwise it re-initialises the lock item
        /// after giving it the new index.
        /// </summary>
        public void LockItemSetIndex(int _newIndex)
        {
            if(lockItem != null)
            {
                lockItem.itemIndex = _newIndex;
                lockItem.InitLockItem();
            }
        }

        /// <summary>
        /// Editor context-menu helper that links the first LockItem found on this object or its
        /// children.
        /// </summary>
        [ContextMenu("FindLockItem")]
        public void FindLockItem()
        {
            lockItem = transform.GetComponentInChildren<LockItem>();
        }
    }
}

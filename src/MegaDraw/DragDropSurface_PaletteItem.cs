/*
 * Drop target that passes a dropped colour swatch to its palette item's SetColor.
 */
using UnityEngine;

namespace MegaDraw
{
    public class DragDropSurface_PaletteItem : MonoBehaviour
    {
        public PaletteItem paletteItem;

        public void MyOnDrop(ColorSelectItem _colorSelectItem)
        {
            this.paletteItem.SetColor(_colorSelectItem, true);
        }
    }
}

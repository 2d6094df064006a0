/*
 * Drag handle for a colour swatch. Dropping it on an object that carries
 * DragDropSurface_PaletteItem applies the colour and destroys this dragged copy. Any other release
 * falls back to NGUI's default drag handling.
 */
using UnityEngine;

namespace MegaDraw
{
    public class DragDropItem_ColorSelectItem : UIDragDropItem
    {
        [Header("Color Select Item")]
        public ColorSelectItem colorSelectItem;

        protected override void OnDragDropRelease(GameObject surface)
        {
            if (surface != null)
            {
                var pi = surface.GetComponent<DragDropSurface_PaletteItem>();

                if (pi != null)
                {
                    pi.MyOnDrop(colorSelectItem);
                    NGUITools.Destroy(gameObject);
                    return;
                }
            }

            base.OnDragDropRelease(surface);
        }
    }
}

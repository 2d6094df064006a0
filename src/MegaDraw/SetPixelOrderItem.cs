/*
 * One queued paint request: the target sprite part and its pixel coordinates.
 */
using UnityEngine;

namespace MegaDraw
{
    [System.Serializable]
    public class SetPixelOrderItem
    {
        public SpritePart spritePart;
        public int x;
        public int y;
    }
}

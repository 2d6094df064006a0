using UnityEngine;

namespace MegaDraw
{
    /// <summary>
    /// Holds the country flags; a flag index from the server picks one. The sprite's name is the
    /// country's name.
    /// </summary>
    public class FlagSelectController : MonoBehaviour
    {
        [Header("Flags")]
        public Sprite[] flagSprites;

        public Sprite GetSpriteFlag(int _flagIndex)
        {
            return flagSprites[_flagIndex];
        }
    }
}

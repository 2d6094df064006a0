using UnityEngine;

namespace MegaDraw
{
    /// <summary>
    /// Holds the player marker skins; a skin index from the server picks one.
    /// </summary>
    public class SkinsController : MonoBehaviour
    {
        [Header("Skins")]
        public Sprite[] skinSprites;

        [Header("UI")]
        public UI2DSprite[] skinIcons;

        /// <summary>
        /// Shows each skin on its icon in the skins window; called when the game opens.
        /// </summary>
        public void Initializtion()
        {
            for (int i = 0; i < skinIcons.Length && i < skinSprites.Length; i++)
            {
                skinIcons[i].sprite2D = GetSpriteSkin(i);
            }
        }

        public Sprite GetSpriteSkin(int _skinIndex)
        {
            return skinSprites[_skinIndex];
        }
    }
}

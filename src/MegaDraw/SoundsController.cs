using UnityEngine;

namespace MegaDraw
{
    /// <summary>
    /// The drawing game's sound sources, played by the controllers that own the events.
    /// </summary>
    public class SoundsController : MonoBehaviour
    {
        [Header("Sounds")]
        public AudioSource startGame;
        public AudioSource paletteOnOff;
        public AudioSource paletteChangeColor;
    }
}

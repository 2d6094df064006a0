using UnityEngine;

namespace MegaDraw
{
    /// <summary>
    /// The player's settings object; MainController holds it, no member is read yet.
    /// </summary>
    public class PlayerSettings : MonoBehaviour
    {
    }
}

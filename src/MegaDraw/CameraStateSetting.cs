/*
 * Serializable pairing of a camera state with its minimum and maximum orthographic sizes.
 */
using UnityEngine;

namespace MegaDraw
{
    [System.Serializable]
    public class CameraStateSetting
    {
        public MainController_CameraState cameraState;
        public float orthoMin;
        public float orthoMax;
    }
}

using UnityEngine;

namespace Example
{
    /// <summary>The host's scene list: each scene is built in code as the engine's scene file would.</summary>
    public static class Scenes
    {
        /// <summary>The drawing game's 2048x2048 picture (PNG), given on the command line.</summary>
        public static string PicturePath;

        public static void Register(string picturePath)
        {
            PicturePath = picturePath;
            Host.RegisterScene("Menu", MenuScene.Build);
            Host.RegisterScene("MegaDraw", MegaDrawScene.Build);
            Host.RegisterScene("TortaVo", TortaVoScene.Build);
        }
    }
}

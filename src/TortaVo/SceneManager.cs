/*
 * Holds the main windows and switches to the game window, hiding the window that _currentWindow
 * tracked and recording the game window in its place.
 */
using UnityEngine;

namespace TortaVo
{
    public class SceneManager : MonoBehaviour
    {
        public GameObject MainMenu;
        public GameObject GameWindow;
        public GameObject CameraWindow;
        public GameObject LoadingWindow;
        private GameObject _currentWindow;

        private void LoadGameWindow()
        {
            _currentWindow.SetActive(false);
            GameWindow.SetActive(true);
            _currentWindow = GameWindow;
        }
    }

}

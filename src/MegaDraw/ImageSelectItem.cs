/*
 * Entry in the image list. SetValues writes preformatted player-count and progress text into its
 * two labels, and SelectThisImage asks MainController to open the game for this entry's
 * imageIndex.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MegaDraw
{
    public class ImageSelectItem : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Image Index")]
        public int imageIndex;

        [Header("UI")]
        public UILabel countPlayersLabel;
        public UILabel imageProgressLabel;

        public void SetValues(string _countPlayers, string _imageProgress)
        {
            countPlayersLabel.text = _countPlayers;
            imageProgressLabel.text = _imageProgress;
        }

        public void SelectThisImage()
        {
            mc.OpenGame(imageIndex);
        }
    }
}

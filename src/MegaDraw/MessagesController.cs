/*
 * Shows one prepared message in the message window: SetMessage picks the Russian or English text
 * by the device language and activates only the object paired with that message.
 */
using UnityEngine;

namespace MegaDraw
{
    public class MessagesController : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("UI")]
        public UILabel messageLabel;

        [Header("Prepared Messages Objects;")]
        public GameObject[] preparedMessagesObjects;

        [Header("Prepared Messages Texts")]
        public MessagesController_Texts[] preparedMessages;

        public void SetTextMessage(string _text)
        {
            messageLabel.text = _text;
        }

        /// <summary>
        /// The enum value indexes both preparedMessages and preparedMessagesObjects, so both arrays
        /// need an entry at that position. Any system language other than Russian gets the English
        /// text, and null slots in the objects array are skipped.
        /// </summary>
        public void SetMessage(MessagesController_PreparedMessage _mes)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                SetTextMessage(preparedMessages[(int)_mes].russian);
            }
            else
            {
                SetTextMessage(preparedMessages[(int)_mes].english);
            }

            for (int i = 0; i < preparedMessagesObjects.Length; i++)
            {
                if (preparedMessagesObjects[i] != null)
                {
                    preparedMessagesObjects[i].SetActive(false);
                }
            }

            if (preparedMessagesObjects[(int)_mes] != null)
            {
                preparedMessagesObjects[(int)_mes].SetActive(true);
            }
        }
    }

    [System.Serializable]
    public class MessagesController_Texts
    {
        public string russian;
        public string english;
    }
}

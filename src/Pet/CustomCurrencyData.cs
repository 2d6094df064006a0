using UnityEngine;

namespace Pet {
    /// <summary>
    /// The crystal balance (CurrencyType.Crystals), saved in PlayerPrefs under "customcurrency".
    /// </summary>
    public class CustomCurrencyData : MonoBehaviour {

        public static CustomCurrencyData Instance;

        public int customCurrency;
        public UILabel customCurrencyLabel;

        private void Awake() {
            Instance = this;
            customCurrency = PlayerPrefs.GetInt("customcurrency", 0);
            UpdateLabel();
        }

        public void AddCustomCurrency(int value) {
            customCurrency += value;
            PlayerPrefs.SetInt("customcurrency", customCurrency);
            UpdateLabel();
        }

        private void UpdateLabel() {
            if(customCurrencyLabel != null) {
                customCurrencyLabel.text = customCurrency.ToString();
            }
        }
    }
}

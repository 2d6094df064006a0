/*
 * Keeps the crystal balance, read once in Awake (0 when nothing is stored) and written back on
 * every addition.
 */
using UnityEngine;

namespace Pet {
    /// <summary>
    /// The crystal balance (CurrencyType.Crystals), saved in PlayerPrefs under "customcurrency".
    /// </summary>
    public class CustomCurrencyData : MonoBehaviour {

        /// <summary>
        /// Set by the latest Awake, so it stays null until this component has awoken.
        /// </summary>
        public static CustomCurrencyData Instance;

        public int customCurrency;

        private void Awake() {
            Instance = this;
            customCurrency = PlayerPrefs.GetInt("customcurrency", 0);
        }

        public void AddCustomCurrency(int value) {
            // A negative value lowers the balance.
            customCurrency += value;
            PlayerPrefs.SetInt("customcurrency", customCurrency);
        }
    }
}

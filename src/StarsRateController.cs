/*
 * Owns the rating window. It instantiates the window from a Resources prefab on first open, and
 * hides or destroys it on request. It accepts one rating per opening, forwards it to the window's
 * StarRate_Pref, and opens the platform's store URL.
 */
using UnityEngine;

public class StarsRateController : MonoBehaviour {

    public static StarsRateController Instance;

    [Header("UI")]
    public GameObject rateWindow;

    [Header("Prefab")]
    public Transform prefabParent;
    public string prefabPath;

    [Header("URLs")]
    public string andoidURL;
    public string iosURL;

    [Header("Settings")]
    public int minValue_OpenUrl = 5;

    private bool isRated;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        // This check runs on every platform, iOS included. Once the object is destroyed, Unity's
        // null comparison makes Instance equal null, so the star and button scripts skip their
        // calls.
        if(string.IsNullOrEmpty(andoidURL)) {
            Destroy(gameObject);
        }
    }

    [ContextMenu("OpenRateWindow")]
    public void OpenRateWindow() {
        if(rateWindow == null) {
            rateWindow = (GameObject)Instantiate(Resources.Load(prefabPath), prefabParent);
            rateWindow.GetComponent<UIPanel>().SetAnchor(prefabParent.gameObject, 0, 0, 0, 0);
        }
        rateWindow.SetActive(true);
        // Reset here so that each opening accepts one new rating.
        isRated = false;
    }

    public void CloseRateWindow() {
        if(rateWindow != null) {
            rateWindow.SetActive(false);
        }
    }

    public void DestroyRateWindow() {
        if(rateWindow != null) {
            rateWindow.SetActive(false);
            Destroy(rateWindow);
        }
    }

    public void Rate(int value) {
        if(isRated) {
            return;
        }

        if(rateWindow != null) {
            rateWindow.GetComponent<StarRate_Pref>().Rate(value, minValue_OpenUrl);
        }
        if(RateDialog.Instance != null) {
            RateDialog.Instance.dialogOpened = false;
            RateDialog.Instance.isUserClickButtonRate = true;
        }

        isRated = true;
    }

    public void OpenUrl() {
        // iPhone builds use iosURL; every other platform, including the editor, uses andoidURL.
        Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? iosURL : andoidURL);
    }
}

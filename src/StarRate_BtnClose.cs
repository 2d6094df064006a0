/*
 * Close button for the rating window: it either hides the window (isJustClose) or destroys it
 * through StarsRateController.
 */
using UnityEngine;

public class StarRate_BtnClose : MonoBehaviour {

    public bool isJustClose;

    void OnClick() {
        if(StarsRateController.Instance != null) {
            if(isJustClose) {
                StarsRateController.Instance.CloseRateWindow();
            } else {
                StarsRateController.Instance.DestroyRateWindow();
            }
        }
    }
}

/*
 * One clickable star in the rating window. Clicking it sends its value to StarsRateController, and
 * lighting it shows the active graphic and replays its tweens from the start.
 */
using UnityEngine;

public class StarRate : MonoBehaviour {

    public GameObject activeStar;
    public int value;
    public UITweener[] tweens;

    public void SetActiveStar(bool _active) {
        activeStar.SetActive(_active);
        if(_active) {
            for(int i = 0; i < tweens.Length; i++) {
                tweens[i].ResetToBeginning();
                tweens[i].PlayForward();
            }
        }
    }

    public void OnClick() {
        if(StarsRateController.Instance != null) {
            StarsRateController.Instance.Rate(value);
        }
    }
}

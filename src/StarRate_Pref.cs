/*
 * Drives the rating window's response to a rating. It swaps the prompt for a thank-you label and
 * lights the stars one by one. Then it either opens the store page and closes, or just closes
 * after a pause.
 */
using System.Collections;
using UnityEngine;

public class StarRate_Pref : MonoBehaviour {

    [Header("UI")]
    public UILabel textRate;
    public UILabel textAfterRate;

    [Header("Stars")]
    public StarRate[] stars;
    public Transform starsParent;

    [Header("Setting")]
    public float deltaEnableStar;

    private void Start() {
        if(LanguageTexts.Instance != null) {
            textRate.text = LanguageTexts.Instance.GetText("RateText");
        }
    }

    public void Rate(int value, int minValue) {
        // Example with minValue 5: a rating of 5 leads to the store URL, while a 4 only closes the
        // window after the delay.
        if(value >= minValue) {
            StartCoroutine(SetActiveStars(value, true));
        } else {
            StartCoroutine(SetActiveStars(value, false));
        }
    }

    IEnumerator SetActiveStars(int count, bool isShowUrl) {
        ShowThanks();
        // Min stops the loop at the number of stars, so a count of 7 with 5 stars lights five.
        for(int i = 0; i < Mathf.Min(count, stars.Length); i++) {
            stars[i].SetActiveStar(true);
            yield return new WaitForSeconds(deltaEnableStar);
        }
        if(isShowUrl) {
            yield return new WaitForSeconds(0.5f);
            if(StarsRateController.Instance != null) {
                StarsRateController.Instance.OpenUrl();
                StarsRateController.Instance.DestroyRateWindow();
            }
        }
        // When called through StarsRateController.Rate, this component sits on the rate window
        // itself, so after the URL branch destroys that window, this coroutine ends with it.
        yield return new WaitForSeconds(2f);
        if(StarsRateController.Instance != null) {
            StarsRateController.Instance.DestroyRateWindow();
        }
    }

    public void ShowThanks() {
        if(LanguageTexts.Instance != null) {
            textAfterRate.text = LanguageTexts.Instance.GetText("RateThanks");
        }
        textAfterRate.gameObject.SetActive(true);
        textRate.gameObject.SetActive(false);
    }
}

/*
 * Fades a label out over fadeTime seconds from Start, then destroys its own object. SetText must
 * run before the first Update, because only SetText looks up the label.
 */
using UnityEngine;

public class Toast : MonoBehaviour {
    public float fadeTime = 1f;
    private float startTime;
    private UILabel label;

	// Use this for initialization
	void Start () {
        startTime = Time.time;        
    }
	
	// Update is called once per frame
	void Update () {
        // With fadeTime 1, alpha is 0.5 half a second after Start.
        float amount = 1f - (Time.time - startTime) / fadeTime;
        label.alpha = amount;
        if (amount <= 0f) { Destroy(gameObject); }
    }

    public void SetText(string text)
    {
        label = gameObject.GetComponent<UILabel>();
        label.text = text;
    }

    public void DestroyToast()
    {
        Destroy(gameObject);
    }
}

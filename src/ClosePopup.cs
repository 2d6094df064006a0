/*
 * Hides the assigned popup object whenever OnClick is invoked on it.
 */
using UnityEngine;

public class ClosePopup : MonoBehaviour {

	public GameObject popup;

	private void OnClick()
	{
		popup.SetActive(false);
	}
}

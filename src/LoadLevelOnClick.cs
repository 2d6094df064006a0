using UnityEngine;

/// <summary>
/// Very simplistic example of how to load a level with a click of a button.
/// </summary>

[AddComponentMenu("NGUI/Examples/Load Level On Click")]
public class LoadLevelOnClick : MonoBehaviour
{
	public string levelName;
	/// <summary>
	/// True adds the level alongside the current scenes instead of replacing them.
	/// </summary>
	public bool isAdditive;

	void OnClick ()
        {
		// A null or empty name makes the click do nothing.
		if (!string.IsNullOrEmpty(levelName))
            if (!isAdditive)
                UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
            else
                UnityEngine.SceneManagement.SceneManager.LoadScene(levelName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
}

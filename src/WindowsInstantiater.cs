/*
 * Opens, hides and destroys UIPanel-anchored window prefabs by enum id. The enum's int value
 * indexes windows, prefabParents and prefabPaths. A window is instantiated from Resources on first
 * open and is reused until it is destroyed.
 */
using UnityEngine;

public class WindowsInstantiater : MonoBehaviour {

    public static WindowsInstantiater Instance;

    [Header("UI")]
    public GameObject[] windows;

    [Header("Prefab")]
    public Transform[] prefabParents;
    public string[] prefabPaths;

    private int curWindowIndex;

    private void Awake() {
        Instance = this;
        if(prefabParents.Length != prefabPaths.Length) {
            Debug.LogError("prefabParents.Length != prefabPaths.Length");
        }
        // Any windows assigned in the inspector are discarded here; the array is sized to
        // prefabPaths, so a length mismatch is only logged.
        windows = new GameObject[prefabPaths.Length];
    }

    public void OpenWindow(WindowsInstantiater_Windows _window, Transform _customParent) {
        curWindowIndex = (int)_window;
        // The custom parent replaces the stored one for all later instantiations of this window;
        // it has no effect if the window already exists.
        prefabParents[curWindowIndex] = _customParent;
        OpenWindow(_window);
    }

    public void OpenWindow(WindowsInstantiater_Windows _window) {
        curWindowIndex = (int)_window;
        if(windows[curWindowIndex] == null) {
            windows[curWindowIndex] = (GameObject)Instantiate(Resources.Load(prefabPaths[curWindowIndex]), prefabParents[curWindowIndex]);
            windows[curWindowIndex].GetComponent<UIPanel>().SetAnchor(prefabParents[curWindowIndex].gameObject, 0, 0, 0, 0);
        }
        windows[curWindowIndex].SetActive(true);
    }

    public void CloseWindow(WindowsInstantiater_Windows _window) {
        curWindowIndex = (int)_window;
        if(windows[curWindowIndex] != null) {
            windows[curWindowIndex].SetActive(false);
        }
    }

    public void DestroyWindow(WindowsInstantiater_Windows _window) {
        curWindowIndex = (int)_window;
        if(windows[curWindowIndex] != null) {
            windows[curWindowIndex].SetActive(false);
            Destroy(windows[curWindowIndex]);
        }
    }
}

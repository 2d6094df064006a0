/*
 * Button that opens, closes or destroys its configured window through WindowsInstantiater when
 * clicked, and does nothing if no instance exists.
 */
using UnityEngine;

public class WindowsInstantiater_Button : MonoBehaviour {

    [Header("Window Type")]
    public WindowsInstantiater_Windows windowType;

    [Header("Button Type")]
    public WindowsInstantiater_Button_Type buttonType;

    public void Click() {
        if(WindowsInstantiater.Instance != null) {
            if(buttonType == WindowsInstantiater_Button_Type.Open) {
                WindowsInstantiater.Instance.OpenWindow(windowType);
            } else if(buttonType == WindowsInstantiater_Button_Type.Close) {
                WindowsInstantiater.Instance.CloseWindow(windowType);
            } else if(buttonType == WindowsInstantiater_Button_Type.Destroy) {
                WindowsInstantiater.Instance.DestroyWindow(windowType);
            }
        }
    }

    /// <summary>
    /// Receives the UI's OnClick message; Click stays public so it can also be wired directly.
    /// </summary>
    void OnClick() {
        Click();
    }
}

/// <summary>
/// Actions a WindowsInstantiater_Button performs on click: open, close or destroy its window.
/// </summary>
public enum WindowsInstantiater_Button_Type {
    Open,
    Close,
    Destroy,
}

/// <summary>
/// Window ids whose int value indexes WindowsInstantiater's arrays; SELECT_FLAG is 0.
/// </summary>
public enum WindowsInstantiater_Windows {
    SELECT_FLAG,
}

/*
 * Clears the assigned scroll view's mShouldMove flag and writes a debug log line.
 */
using UnityEngine;

public class TurnOffPalettWhenDragOut : MonoBehaviour {
    public UIScrollView sv;
    public void TurnOffDrag()
    {
        sv.mShouldMove = false;
        Debug.Log("ЫЫЫЫЫЫЫЫЫЫЫЫЫЫЫЫЫ");
    }
}

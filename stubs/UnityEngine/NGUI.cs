// Stand-in for NGUI (the UI toolkit) — not the real thing; see README.md.
using UnityEngine;

/// <summary>Base of panels and widgets. Nothing is laid out, so an anchor keeps nothing.</summary>
public class UIRect : MonoBehaviour
{
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top) { }
}

public class UIPanel : UIRect { }

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;

    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    public float fillAmount = 1f;
}

/// <summary>Lays its children out in the engine; here only a holder.</summary>
public class UIGrid : MonoBehaviour { }

public class UIScrollView : MonoBehaviour
{
    /// <summary>Whether a drag moves the view.</summary>
    public bool mShouldMove = true;
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

/// <summary>Nothing is drawn, so a tween is only enabled when played.</summary>
public class UITweener : MonoBehaviour
{
    public void ResetToBeginning() { }

    public void PlayForward() { enabled = true; }
}

public class TweenScale : UITweener { }

/// <summary>
/// The drag itself is the UI's: the host calls OnDragEnd when a drag ends over UICamera.hoveredObject.
/// With cloneOnDrag the dragged thing is a copy of the item, which the default release removes.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    public bool cloneOnDrag;
    bool isCopy;

    public void OnDragEnd()
    {
        UIDragDropItem item = this;
        if (cloneOnDrag)
        {
            item = Instantiate(this, transform.parent);
            item.cloneOnDrag = false;
            item.isCopy = true;
        }
        item.OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (isCopy) NGUITools.Destroy(gameObject);
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>The camera of the current UI event (set by the host/scene).</summary>
    public static Camera currentCamera;
    /// <summary>The object under the pointer (set by the host).</summary>
    public static GameObject hoveredObject;
}

public static class NGUITools
{
    public static void Destroy(Object obj) { Object.Destroy(obj); }

    /// <summary>A copy of the prefab under parent, at the parent's origin and on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        go.layer = parent.layer;
        go.transform.localPosition = Vector3.zero;
        return go;
    }
}

public static class RealTime
{
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

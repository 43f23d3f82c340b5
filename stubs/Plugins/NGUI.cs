// Stand-in for the NGUI user-interface library: widgets that keep what they show (a widget shows
// while its object is active and it is enabled), the button colours and NGUITools.SetActive.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled }

    public string spriteName;
    public Type type;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color disabledColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;

    /// <summary>Puts defaultColor, or disabledColor when not enabled, on the button's widget.</summary>
    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget) widget.color = shouldBeEnabled ? defaultColor : disabledColor;
    }
}

/// <summary>Marks a side of the screen; the host places it there.</summary>
public class UIAnchor : MonoBehaviour { }

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) => go.SetActive(state);
}

// Stand-in for NGUI's widgets: UIRect (with its anchors), UIWidget, UILabel, UISprite, UITexture,
// UIPanel, UIProgressBar and UISpriteAnimation. They hold their data; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public float absolute;

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = absolute;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    public Transform cachedTransform { get { return transform; } }

    // Horizontal anchors: the width follows the target widget's width between the two anchor points.
    public void ResetAndUpdateAnchors()
    {
        UIWidget self = this as UIWidget;
        // Only the width follows the left and right anchors, and only when both targets carry a
        // UIWidget; NGUI also moves the widget, handles top and bottom anchors and accepts any
        // target transform.
        if (self == null || leftAnchor.target == null || rightAnchor.target == null) return;
        UIWidget left = leftAnchor.target.GetComponent<UIWidget>();
        UIWidget right = rightAnchor.target.GetComponent<UIWidget>();
        if (left == null || right == null) return;
        float l = left.width * (leftAnchor.relative - 0.5f) + leftAnchor.absolute;
        float r = right.width * (rightAnchor.relative - 0.5f) + rightAnchor.absolute;
        self.width = Mathf.RoundToInt(r - l);
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    /// <summary>
    /// These are plain fields here, while NGUI's width and height properties clamp to the widget's
    /// minimum size.
    /// </summary>
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // Bounds of the widget's rectangle (centred pivot) in the space of relativeTo.
    public Bounds CalculateBounds(Transform relativeTo)
    {
        float w = width * 0.5f, h = height * 0.5f;
        Vector3[] corners = { new Vector3(-w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f), new Vector3(w, -h, 0f) };
        Bounds b = new Bounds();
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 p = relativeTo.InverseTransformPoint(transform.TransformPoint(corners[i]));
            if (i == 0) b = new Bounds(p, Vector3.zero);
            else b.Encapsulate(p);
        }
        return b;
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    [SerializeField] string mText = "";
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;

    public void MakePixelPerfect()
    {
        if (mainTexture == null) return;
        width = mainTexture.width;
        height = mainTexture.height;
    }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

// The game only switches it on and off; there is no atlas whose frames it could cycle.
public class UISpriteAnimation : MonoBehaviour
{
}

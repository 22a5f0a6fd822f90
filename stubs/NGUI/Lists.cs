// Stand-in for NGUI's layout and scrolling: UIButton, UIGrid, UITable, UIScrollView, UIDragScrollView,
// UIDraggableCamera and UIDragCamera. No input routing: the host calls click handlers directly.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public GameObject tweenTarget;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public Color defaultColor = Color.white;
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mIsEnabled = true;

    // Disabling shows disabledSprite on the target sprite, enabling shows normalSprite (when set).
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            mIsEnabled = value;
            GameObject target = tweenTarget != null ? tweenTarget : gameObject;
            UISprite s = target.GetComponent<UISprite>();
            string sprite = value ? normalSprite : disabledSprite;
            if (s != null && !string.IsNullOrEmpty(sprite)) s.spriteName = sprite;
        }
    }

    // NGUI's click message: runs onClick when enabled.
    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly = false;
    public bool repositionNow = false;

    // Active children, in hierarchy order.
    public static List<Transform> ActiveChildren(Transform t)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) list.Add(t.GetChild(i));
        return list;
    }

    public BetterList<Transform> GetChildList()
    {
        List<Transform> list = ActiveChildren(transform);
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        BetterList<Transform> result = new BetterList<Transform>();
        foreach (Transform t in list) result.Add(t);
        return result;
    }

    protected void Start() { Reposition(false); }

    protected void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition(animateSmoothly);
    }

    // One line of cells: along x for Horizontal, down y for Vertical.
    void Reposition(bool smooth)
    {
        BetterList<Transform> list = GetChildList();
        for (int i = 0; i < list.size; i++)
        {
            Transform t = list[i];
            Vector3 pos = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * i, 0f, t.localPosition.z)
                : new Vector3(0f, -cellHeight * i, t.localPosition.z);
            if (smooth) SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
            else t.localPosition = pos;
        }
    }
}

public class UITable : MonoBehaviour
{
    public List<Transform> children { get { return UIGrid.ActiveChildren(transform); } }
}

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIDraggableCamera : MonoBehaviour
{
    // There is no camera view to keep inside the content's bounds, so nothing ever needs constraining.
    public bool ConstrainToBounds(bool immediate) { return false; }
}

public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;
}

/*
 * Static helpers that rearrange or animate the child transforms of a grid or a set of widgets.
 * RepositionList lays children out in one line sized by each widget. The tween helpers slide cells
 * with position tweens and attach an optional callback, and CenterWidgets shifts widgets so their
 * combined bounds are centered horizontally in a parent.
 */
using UnityEngine;
/// <summary>
/// 一些UI常用功能的封装
/// </summary>
public class UIUtils
{
    // 对Grid内的Item根据设置重新进行排列
    public static void RepositionList(UIGrid grid)
    {
        // Lays out a single row or column: y stays 0, so horizontal puts each child at x and
        // vertical stacks them downward at -x; e.g. widths 100 and 80 give x 0 and 100. Each child
        // keeps its own z.
        BetterList<Transform> childs = grid.GetChildList();
        float x = 0;
        float y = 0;
        Transform trans = grid.transform;
        for (int i = 0, imax = childs.size; i < imax; ++i)
        {
            UIWidget item = childs[i].GetComponent<UIWidget>();
            Transform t = childs[i];
            float depth = t.localPosition.z;
            Vector3 pos = (grid.arrangement == UIGrid.Arrangement.Horizontal) ?
                new Vector3(x, -y, depth) :
                new Vector3(y, -x, depth);

            if (grid.animateSmoothly && Application.isPlaying)
            {
                // Springs toward the target at strength 15 instead of snapping.
                SpringPosition sp = SpringPosition.Begin(t.gameObject, pos, 15f);
                sp.updateScrollView = true;
                sp.ignoreTimeScale = true;
            }
            else t.localPosition = pos;
            x += (grid.arrangement == UIGrid.Arrangement.Horizontal) ?
                item.width : item.height;
        }
    }

    // 在UIGrid中移除释放一个UIGridCell　
    public static void TweenRemoveCell(Transform cell, float amount, float time, EventDelegate.Callback callback = null)
    {
        Vector3 pos = cell.localPosition;
        pos.x += amount;
        TweenPosition tp = TweenPosition.Begin(cell.gameObject, time, pos);
        // Clears earlier finished callbacks on a reused tween so only this callback runs.
        tp.onFinished.Clear();
        if (callback != null) tp.onFinished.Add(new EventDelegate(callback));
    }
    // 在UIGrid中替换一个UIGridCell　
    public static void TweenReplaceCell(Transform oldCell, Transform newCell, float amount, float time, EventDelegate.Callback callback = null)
    {
        // The new cell starts amount to the left of the old one and slides into its place while
        // the old cell slides amount to the right; e.g. amount 100, old at x 0: new goes -100 to
        // 0, old goes 0 to 100.
        Vector3 pos = oldCell.localPosition;
        pos.x -= amount;
        newCell.localPosition = pos;
        pos = oldCell.localPosition;
        TweenPosition.Begin(newCell.gameObject, time, pos);
        pos.x += amount;
        TweenPosition tp = TweenPosition.Begin(oldCell.gameObject, time, pos);
        tp.onFinished.Clear();
        if (callback != null) tp.onFinished.Add(new EventDelegate(callback));
    }

    // 在UIGrid中上移一个UIGridCell, 将此Cell后的Cell向上移动
    public static void TweenUpMoveList(UIGrid grid, Transform cell, float amount, float time, EventDelegate.Callback callback = null)
    {
        bool hasSetCallback = false;
        BetterList<Transform> childs = grid.GetChildList();
        float currPos = cell.localPosition.y;
        for (int i = 0; i < childs.size; i++)
        {
            if (cell != childs[i])
            {
                // Selects cells on the far side of cell from the move; for amount 50 with cell at
                // y -100, a child at -200 moves to -150 and one at 0 stays. Cells level with cell
                // are skipped.
                if ((childs[i].localPosition.y - currPos) * amount < 0)
                {
                    Vector3 pos = childs[i].localPosition;
                    pos.y += amount;
                    TweenPosition tp = TweenPosition.Begin(childs[i].gameObject, time, pos);
                    // The callback is attached to the first tween only, and runs at once when
                    // nothing moves.
                    if (!hasSetCallback)
                    {
                        tp.onFinished.Clear();
                        if (callback != null) tp.onFinished.Add(new EventDelegate(callback));
                        hasSetCallback = true;
                    }
                }
            }
        }
        if (!hasSetCallback && callback != null) callback();
    }

    // 根据排列在一起的Widget, 设置其在parent内居中
    public static void CenterWidgets(UIWidget[] widgets, UIWidget parent)
    {
        if (widgets.Length == 0)
            return;
        // Union of every widget's bounds in the parent's space, skipping the parent itself; if
        // nothing remains the default bounds give a zero offset.
        Bounds boundWidgets = new Bounds();
        bool setBoundsWidgets = false;
        for (int i = 0; i < widgets.Length; i++)
        {
            if (widgets[i].gameObject != parent.gameObject)
            {
                Bounds boundWidget = widgets[i].CalculateBounds(parent.transform);
                if (setBoundsWidgets == false)
                    boundWidgets = boundWidget;
                else
                    boundWidgets.Encapsulate(boundWidget);
                setBoundsWidgets = true;
            }

        }

        Vector3 offset = new Vector3(-boundWidgets.center.x, 0, 0);
        for (int i = 0; i < widgets.Length; i++)
        {
            // a widget inside another of the widgets moves with it
            Transform t = widgets[i].cachedTransform;
            // IsChildOf is true for a transform itself, hence the self check; a widget under
            // another listed widget is skipped so the shift is not applied twice.
            bool nested = System.Array.Exists(widgets, w => w != widgets[i] && w != parent && t.IsChildOf(w.cachedTransform));
            if (widgets[i].gameObject != parent.gameObject && !nested)
                widgets[i].cachedTransform.localPosition += offset;
        }
    }

    // 设置Parent的Child对象， 并在parent内居中
    public static void CenterChildWidgets(UIWidget parent)
    {
        // The result can include the parent's own widget, which CenterWidgets skips.
        var widgets = parent.GetComponentsInChildren<UIWidget>();
        CenterWidgets(widgets, parent);
    }
}

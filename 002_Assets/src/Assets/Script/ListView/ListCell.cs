/*
 * Base list row set up by ListPanel.CreateCell. On its first activation it stretches its widget to
 * the scroll view's width, inset by padding on each side, then clears the anchor targets so that
 * width stays fixed; subclasses override data and RefreshUI.
 */
using UnityEngine;

public class ListCell : MonoBehaviour
{
  public UIWidget rect;
  public ListPanel panel;
  public UIGrid grid;
  public UIScrollView scrollView;
  protected bool isInitialized = false;
  protected bool isResetAnchors = true;
  public float padding = 2;

  public virtual object data
  {
    set
    {
    }
  }

  public virtual void OnActive()
  {
    if (rect == null)
    {
      rect = GetComponent<UIWidget>();
    }
    if (isResetAnchors && rect && !isInitialized)
    {
      rect.leftAnchor.Set(scrollView.transform, 0f, padding);
      rect.rightAnchor.Set(scrollView.transform, 1f, -padding);
      rect.ResetAndUpdateAnchors();
      rect.leftAnchor.target = null;
      rect.rightAnchor.target = null;
      isInitialized = true;
    }
  }

  public virtual void RefreshUI()
  {
  }
}

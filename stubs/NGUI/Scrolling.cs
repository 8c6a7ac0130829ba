// Stand-in for the NGUI UI library's scroll lists (UIGrid, UIDraggablePanel, UIDragPanelContents, SpringPanel): plain state, no physics.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
}

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public Vector3 scale = new Vector3(1f, 1f, 1f);
	// No drag ever happens here; a no-op keeps callers that invoke it unchecked working.
	public OnDragFinished onDragFinished = delegate { };

	UIPanel mPanel;
	Bounds mBounds;

	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
	}

	public Bounds bounds { get { return mBounds; } }

	// Moves the contents and shifts the clip window back by the same amount.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector4 cr = p.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		p.clipRange = cr;
	}

	public void ResetPosition() { }

	public void SetDragAmount(float x, float y, bool updateScrollbars) { }

	public void UpdateScrollbars(bool recalculateBounds) { }
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

public class SpringPanel : MonoBehaviour
{
}

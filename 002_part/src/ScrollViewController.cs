/*
 * Keeps a cached list of child GameObjects for a scroll view and rebuilds them into a clickable,
 * draggable grid. Start collects the existing children, and AddItem, InsertItem and RemoveItem
 * mark the list dirty. LateUpdate then runs UpdateList at most once per frame. UpdateList ties
 * each item's clicks back to click, which forwards the item's index to selectDelegate.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スクロールビュー のコントローラー処理
/// </summary>
[RequireComponent(typeof(UIDraggablePanel))]
[AddComponentMenu("Scripts/UI/ScrollViewController")]
public class ScrollViewController : MonoBehaviour
{
	// リストアイテムが選択された時に呼ばれるデリゲート
	public delegate void OnSelect(int index);
	public OnSelect selectDelegate; 

	// リストアイテムのキャッシュ
	List<GameObject> list;

	/// <summary>
	/// Set by every list change so that several changes in one frame cost a single UpdateList in
	/// LateUpdate.
	/// </summary>
	bool bDirty;

	public int ItemCount {
		get {
			return list.Count;
		}
	}

	// キャッシュの初期化
	void Awake()
	{
		if (list == null) {
			list = new List<GameObject>();
		}
	}
	
	// リストアイテムを子オブジェクトから集める
	void Start()
	{
		for (int i = 0; i < transform.childCount; ++i) {
			var child = transform.GetChild(i);
			list.Add(child.gameObject);
			bDirty = true;
		}
	}

	// リストアイテムの更新
	void LateUpdate()
	{
		if (bDirty) {
			UpdateList();
		}
	}
	
	public void UpdateList()
	{
		bDirty = false;
		var draggablePanel = GetComponent<UIDraggablePanel>();
		for(int i = 0, imax = list.Count; i < imax; ++i) {
			var obj = list[i];
			obj.transform.parent = transform;
			// Positions are reset because the UIGrid below lays the items out when repositionNow
			// is set.
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			var onClick = obj.GetComponentInChildren<OnClickDelegate>();
			if (onClick == null) {
				onClick = obj.AddComponent<OnClickDelegate>();
			}
			onClick.delegateFunction = click;
			// Tags are renumbered on each rebuild, so InsertItem(0, x) gives x tag 0 and shifts
			// the earlier first item to tag 1.
			onClick.Tag = i;
			var draggable = obj.GetComponentInChildren<UIDragPanelContents>();
			if (draggable == null) {
				draggable = obj.AddComponent<UIDragPanelContents>();
			}
			draggable.draggablePanel = draggablePanel;
			var panel = obj.GetComponent<UIPanel>();
			if (panel != null) {
				Destroy(panel);
			}
		}
		UIGrid grid = GetComponentInChildren<UIGrid>();
		if (grid == null) {
			grid = gameObject.AddComponent<UIGrid>();
		}
		grid.repositionNow = true;
	}

	public void AddItem(GameObject obj)
	{
		list.Add(obj);
		bDirty = true;
	}

	public void InsertItem(int index, GameObject obj)
	{
		list.Insert(index, obj);
		bDirty = true;
	}

	public void RemoveItem(GameObject obj)
	{
		list.Remove(obj);
		// Removal also destroys the GameObject, so callers must not reuse it.
		Destroy(obj);
		bDirty = true;
	}

	public void RemoveAllItem()
	{
		list.Clear();
		// Destroy is deferred until the end of the frame, so childCount stays stable while this
		// loop runs.
		for (int i = 0; i < transform.childCount; ++i) {
			var child = transform.GetChild(i);
			Destroy(child.gameObject);
		}
	}

	public void ResetPosition() {
		var draggablePanel = GetComponent<UIDraggablePanel>();
		draggablePanel.ResetPosition();
	}

	void click(int index, GameObject obj)
	{
		if (selectDelegate != null) {
			selectDelegate(index);
		}
	}
}

/*
 * Scales one friend town card by its distance from the centre of the draggable panel's clip area,
 * and shows the name and level that Init stored before Start.
 */
using UnityEngine;

public class FriendListTown : MonoBehaviour {
	public UISysFontLabel labelLv = null;
	public UISysFontLabel labelTownName = null;
	
	// Use this for initialization
	void Start () {
		labelTownName.Text = displayName;
		labelTownName.FontName = string.Empty;
		labelLv.Text = string.Format(Localization.instance.Get("FRIENDLIST_000"), townLevel);
	}

	void LateUpdate() {
		if (null == mDrag) {
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null) {
				return;
			}
		}
		if (null == mDrag.panel) {
			return;
		}

		float panelWidth = 1280.0f;
		// The scale falls linearly to zero at 1280 units from the centre: a card 320 off gives
		// (1280-320)/1280 = 0.75.
		float scale = (float)(panelWidth - Mathf.Abs(transform.localPosition.x - mDrag.panel.clipRange.x)) / panelWidth;
		if (0.0f > scale) {
			scale = 0.0f;
		}
		transform.localScale= new Vector3(scale, scale, 1.0f);
	}

	public void Init(string name, int lv) {
		displayName = name;
		townLevel = lv;
	}

	private UIDraggablePanel	mDrag;

	private string displayName;
	private int townLevel;
}

/*
 * Forwards each click message to OnClickDelegate when one is assigned.
 */
using UnityEngine;
using System;

public class CharaClickDelegate : MonoBehaviour {
	public System.Action	OnClickDelegate;

	void OnClick()
	{
		if ( OnClickDelegate != null )
		{
			OnClickDelegate();
		}
	}
}

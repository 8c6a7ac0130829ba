/*
 * Shared enums for UI animations; Direction uses -1, 0 and 1, and DisableCondition reuses those
 * signs, so reverse and forward cases carry the same numbers.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse
	}

	public enum Direction
	{
		Reverse	 = -1,
		Toggle	 = 0,
		Forward	 = 1,
	}

	public enum DisableCondition
	{
		DisableAfterReverse	 = -1,
		DoNotDisable		 = 0,
		DisableAfterForward	 = 1,
	}

	public enum EnableCondition
	{
		DoNothing		 = 0,
		EnableThenPlay	 = 1,
	}
}

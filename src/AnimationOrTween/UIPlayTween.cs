/*
 * Declares the option enums for triggering, directing, enabling, disabling and acting on tweens;
 * the code here holds only named values and no behavior.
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
		OnSelectFalse,
	}

	/// <summary>
	/// Reverse and Forward are given -1 and +1, with Toggle at 0 between them.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
		PlayAnyway
	}

	public enum DisableCondition
	{
		DoNotDisable,
		DisableAfterForward
	}

	public enum TweenAction
	{
		None,
		Play,
		Stop,
		ResetToBeginning,
		SetStartToCurrentValue,
		SetEndToCurrentValue
	}
}

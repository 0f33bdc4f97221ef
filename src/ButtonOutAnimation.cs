using DG.Tweening;
using UnityEngine;

/// <summary>
/// Anaimates the rect transform of the component using DOTween
/// @note requires DOTween to work
/// </summary>
[RequireComponent (typeof(RectTransform))]
/// <summary>
/// Animates the __RectTransform__ down out of the screen
/// </summary>
public class ButtonOutAnimation : MonoBehaviour
{
	/// <summary>
	/// The delay before the animation starts.
	/// </summary>
	[SerializeField]
	private float delay;

	/// <summary>
	/// The animation duration.
	/// </summary>
	[SerializeField]
	private float duration;

	/// <summary>
	/// The animation curve.
	/// </summary>
	[SerializeField]
	private AnimationCurve animation;

	/// <summary>
	/// Call this to trigger the animation
	/// </summary>
	public void Trigger ()
	{
		Animate();
	}

	/// <summary>
	/// Animates the component.
	/// </summary>
	private void Animate ()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		// The position is read at trigger time, so the button moves down from wherever it
		// currently is.
		Vector3 restingPosition = rectTransform.anchoredPosition;

		Vector3 hidden = new Vector3(restingPosition.x, -rectTransform.rect.height, restingPosition.z);
		// Its target y is minus the rect height, and its x is kept. Nothing here moves the button
		// back.
		rectTransform.DOAnchorPos(hidden, duration, false).SetDelay(delay).SetEase(animation);
	}
}

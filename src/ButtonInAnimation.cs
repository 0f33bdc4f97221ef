using DG.Tweening;
using UnityEngine;

/// <summary>
/// Anaimates the rect transform of the component using DOTween
/// @note requires DOTween to work
/// </summary>
[RequireComponent (typeof(RectTransform))]
/// <summary>
/// Places the __RectTransform__ outside the bottom of the screen, and animates it in using
/// @note Requires _DOTween_ to be imported
/// </summary>
public class ButtonInAnimation : MonoBehaviour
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
	/// If true, the animation will not trigger automatically in Awake()
	/// </summary>
	[SerializeField]
	private bool isTriggered;

	/// <summary>
	/// The RectTransform component.
	/// </summary>
	private RectTransform rectTransform;

	/// <summary>
	/// The original position.
	/// </summary>
	private Vector3 originalPosition;

	private void Awake ()
	{
		rectTransform = GetComponent<RectTransform>();

		// The resting position is stored before the button is moved, so the tween returns there.
		originalPosition = rectTransform.anchoredPosition;

		// y becomes minus the rect height, so a 120-high button starts at y = -120. x is
		// unchanged.
		Vector3 hidden = new Vector3(originalPosition.x, -rectTransform.rect.height, originalPosition.z);
		rectTransform.anchoredPosition = hidden;

		// With isTriggered set, the button stays at the hidden position until Trigger is called.
		if (! isTriggered)
		{
			Animate();
		}
	}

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
		// Each call starts a new tween. Earlier tweens on this transform are not killed here.
		rectTransform.DOAnchorPos(originalPosition, duration, false).SetDelay(delay).SetEase(animation);
	}
}

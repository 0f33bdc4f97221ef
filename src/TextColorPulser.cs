/*
 * Sets the Text to defaultColor, then tweens it to pulseColor and back endlessly, each leg taking
 * duration seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextColorPulser : MonoBehaviour
{
	[SerializeField]
	private Color defaultColor;

	[SerializeField]
	private Color pulseColor;

	[SerializeField, Range(0, 10)]
	private float duration;

	// Use this for initialization
	void Start ()
	{
		Text text = GetComponent<Text>();
		text.color = defaultColor;
		text.DOColor(pulseColor, duration).SetLoops(-1, LoopType.Yoyo);
	}

}

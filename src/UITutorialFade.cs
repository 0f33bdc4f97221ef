/*
 * Shows an image hint after a delay: it stays hidden, fades up to its original alpha, holds for
 * showDuration or until a mouse release, then fades out and hides again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;


[RequireComponent(typeof(Image))]
public class UITutorialFade : MonoBehaviour {

	Image img;

	[SerializeField] bool playOnStart = true;
	[SerializeField] float startupDelay = 3f;
	[SerializeField] float showDuration = 4f;

	void Start () {
		img = GetComponentInChildren<Image>(true);
		img.enabled = false;

		if (playOnStart)
			Play();
	}

	public void Play() {
		StartCoroutine(HandleFadeOverTime());
	}

	IEnumerator HandleFadeOverTime() {
		// The authored alpha is read before it is zeroed, so it becomes the fade-in goal.
		float alpha = img.color.a;

		yield return new WaitForSeconds(startupDelay);

		img.enabled = true;
		img.color = new Color(img.color.r, img.color.g, img.color.b, 0);

		img.DOFade(alpha, 1);

		float time = 0f;
		while (time < showDuration) {
			// break early if tapped
			if (Input.GetMouseButtonUp(0)) break;

			time += Time.deltaTime;
			yield return null;
		}

		img.DOFade(0, 1).OnComplete(() => 
		{
			img.enabled = false;
		});
	}
}

/*
 * Fades a canvas group in half a second after startup and, when a transition starts, blocks
 * interaction and fades it out; the remaining transition callbacks do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class CanvasTransitionFade : MonoBehaviour, ITransitionEventListener {

	CanvasGroup group;

	void Awake()
	{
		group = gameObject.GetComponent<CanvasGroup>();
		if(group == null)
			group = gameObject.AddComponent<CanvasGroup>();
	}
	void Start () {
		if(group != null){
			group.alpha = 0.0f;
			group.DOFade(1f, 0.5f).SetDelay(0.5f);
		}
	}
	
	public void StartFadeIn()
	{
		if(group != null){
			group.interactable = false;
			group.DOFade(0f, 0.5f);
		}
	}
	public void EndFadeIn()
	{
	}
	public void EndFadeOut()
	{
	}
	public void StartFadeOut()
	{
	}
}

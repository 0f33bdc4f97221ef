/*
 * Lays out a horizontal timeline of era icons and year labels, cloned from two template bubbles
 * onto a child canvas, and slides them so the focused era sits at the year template's x.
 * InitializeEras must run first. SetEraFocus then recomputes the targets held in parallel per-era
 * arrays, and Update eases each bubble toward its target every frame and fades icons by their
 * distance from x = 0.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using System.Collections;

public class TimelineView : View
{
	[SerializeField] private GameObject IconBubble;
	[SerializeField] private GameObject YearBubble;
	[SerializeField] private bool centerEraIcons = true;
	[SerializeField] private float yearAccelerationSpeed = 50, yearMaxSpeed = 250, yearDeaccelerateSpeed = 4;
	[SerializeField] private float iconBubbleFadeDistance = 15;

	private Canvas canvas;
	private RectTransform canvasRect;

	/// <summary>
	/// Index of the era placed at the template x; every wall position is measured from it.
	/// </summary>
	private int focusEraIndex;
	private float eraGroupOffset = 20, eraAnimationDelay = 0.5f, cardAnimationDelay = 0.015f;

	//year
	private Transform[] yearBubbles;
	private SmoothVector3[] yearsSmoothPos;
	private Vector3[] yearsTargetPos;
	private Vector3 yearsIdentityPos;

	//icons
	private Transform[] iconBubbles;
	private CanvasGroup[] iconBubbleGroups;
	private SmoothVector3[] iconsSmoothPos;
	private Vector3[] iconsTargetPos;
	private Vector3 iconIdentityPos;


	public void InitializeEras (float eraGroupOffset, float eraAnimationDelay, float cardAnimationDelay, int currentEraIdx, Era[] eras)
	{
		this.eraGroupOffset = eraGroupOffset;
		this.eraAnimationDelay = eraAnimationDelay;
		this.cardAnimationDelay = cardAnimationDelay;
		this.focusEraIndex = currentEraIdx;

		if(eras == null)
		{
			Debug.LogError("Eras null!");
			return;
		}
					
		canvas = GetComponentInChildren<Canvas>();
		canvasRect = canvas.GetComponent<RectTransform>();
			
		// Years are built before icons because icon positions also read yearsIdentityPos, which
		// InitializeYears sets.
		InitializeYears(eras);
		InitializeIcons(eras);
	}

	public void SetEraFocus(int focusEraIndex)
	{
		this.focusEraIndex = focusEraIndex;
			
		for (int i = 0; i < yearBubbles.Length; i++) 
		{
			yearsTargetPos[i] = GetWallPosition(i, yearsIdentityPos, false);
		}
			
		for (int i = 0; i < iconBubbles.Length; i++)
		{
			StartCoroutine( SetIconsWallTargetDelayed(i) );
		}
	}
		
	private IEnumerator SetIconsWallTargetDelayed(int idx)
	{
		// The delay uses the icon's current position. With cardAnimationDelay 0.015, an icon at x
		// = 10, y = 2 waits 0.15 + 0.12 = 0.27 seconds, so icons further out start moving later.
		yield return new WaitForSeconds( Mathf.Abs(iconBubbles[idx].position.x) * cardAnimationDelay + iconBubbles[idx].position.y * cardAnimationDelay*4 );
		iconsTargetPos[idx] = GetWallPosition(idx, iconIdentityPos, centerEraIcons);
	}


	private void InitializeYears (Era[] eras)
	{
		if(YearBubble == null)
		{
			Debug.LogError("YearBubble null!");
			return;
		}

		// Captured from the template before any clone is made; year targets keep this y and z.
		yearsIdentityPos = YearBubble.transform.position;

		int lastIdx = eras.Length;
		// One slot more than there are eras, and the extra one shows the final era's endYear. With
		// 3 eras, length is 4, and i = 3 reads eras[2] through the Mathf.Min clamp.
		int length = lastIdx + 1;
		yearBubbles = new Transform[ length ];
		yearsTargetPos = new Vector3[ length ];
		yearsSmoothPos = new SmoothVector3[ length ];
			
		for( int i = 0; i < length; i++ )
		{
			Era era = eras[ Mathf.Min(i, lastIdx-1 ) ];

			// Eras with yearSkip get no bubble, which leaves a null slot that Update skips. The
			// smoothing entry below is still created so the arrays stay aligned by index.
			if (!era.yearSkip)
			{
				GameObject year = Instantiate(YearBubble);
				GameObject textField = year.SearchChild("year");
				Text yearText = textField.GetComponentInChildren<Text>();
					
				if(yearText == null)
				{
					Debug.LogError("YearBubble 'year'-textfield not found ");
					return;
				}

				if( i == lastIdx )
				{
					yearText.text = era.endYear.ToString();
				}
				else
				{
					yearText.text = era.beginYear.ToString();
					// With timelineSkip the bubble is still created but kept hidden.
					year.SetActive( !era.timelineSkip );
				}
				year.name = "year_"+yearText.text	;

				RectTransform rectTransform = year.GetComponent<RectTransform>();
				rectTransform.SetParent(canvasRect, false);
				rectTransform.position = yearsTargetPos[i] = GetWallPosition(i, yearsIdentityPos, false);

				yearBubbles[ i ] =  year.transform;
			}
			
			yearsSmoothPos[ i ] = new SmoothVector3(yearsTargetPos[i], yearAccelerationSpeed, yearMaxSpeed, yearDeaccelerateSpeed);
		}
			
		// The template is hidden so that only the clones show.
		YearBubble.SetActive(false);
	}
	
	private void InitializeIcons (Era[] eras)
	{
		if(IconBubble == null)
		{
			Debug.LogError("IconBubble null!");
			return;	
		}

		iconIdentityPos = IconBubble.transform.position;

		int length = eras.Length;
		iconBubbles = new Transform[ length ];
		iconBubbleGroups = new CanvasGroup[ length ];
		iconsTargetPos = new Vector3[ length ];
		iconsSmoothPos = new SmoothVector3[ length ];
		
		for( int i = 0; i < length; i++ )
		{			
			Era era = eras[ i ];

			GameObject icon = Instantiate(IconBubble);
			GameObject image = icon.SearchChild("image");
			
			if(image == null)
			{
				Debug.LogError("IconBubble 'icon' child not found ");
				return;
			}
			
			Image imageCom = image.GetComponentInChildren<Image>();
			if(imageCom == null)
			{
				Debug.LogError("IconBubble 'icon'-image not found ");
				return;
			}
			
			imageCom.sprite = era.uiIcon3D;

			GameObject textField = icon.SearchChild("era");
			
			if(textField == null)
			{
				Debug.LogError("IconBubble 'era' child not found ");
				return;
			}

			Text eraTextCom = textField.GetComponentInChildren<Text>();
			if(eraTextCom == null)
			{
				Debug.LogError("IconBubble 'era'-textfield not found ");
				return;
			}

			eraTextCom.text = era.eraName;
			icon.name = "eraIcon_"+eraTextCom.text;


			RectTransform rectTransform = icon.GetComponent<RectTransform>();
			rectTransform.SetParent(canvasRect, false);
			rectTransform.position = iconsTargetPos[i] = GetWallPosition(i, iconIdentityPos, centerEraIcons);

			iconBubbles[ i ] = icon.transform;
			iconBubbleGroups[ i ] = icon.GetComponentInChildren<CanvasGroup>();
			// Icons reuse the year speed settings.
			iconsSmoothPos[ i ] = new SmoothVector3(iconsTargetPos[i], yearAccelerationSpeed, yearMaxSpeed, yearDeaccelerateSpeed);
		}
			
		IconBubble.SetActive(false);
	}

	private Vector3 GetWallPosition(int i, Vector3 identityPos, bool center)
	{
		// When not centered, positions shift half a group left, so a year label sits between two
		// icons at the start of its era.
		float offset = center ? 0 : eraGroupOffset /2f ;

		// x always starts from yearsIdentityPos.x, and only y and z come from identityPos. With
		// eraGroupOffset 20 and focusEraIndex 2, era 3 gets x + 20 when centered and x + 10
		// otherwise.
		return new Vector3(yearsIdentityPos.x + (i-focusEraIndex) * eraGroupOffset - offset, identityPos.y, identityPos.z );
	}

	private void Update ()
	{
		if(yearBubbles != null)
		{
			for (int i = 0; i < yearBubbles.Length; i++) 
			{
				if(yearBubbles[i] == null) 
					continue;

				yearBubbles[i].position = yearsSmoothPos[i].MoveToTarget(yearsTargetPos[i],Time.deltaTime);
			}
		}

		if(iconBubbles != null)
		{
			for (int i = 0; i < iconBubbles.Length; i++) 
			{
				iconBubbles[i].position = iconsSmoothPos[i].MoveToTarget(iconsTargetPos[i],Time.deltaTime);

				if(iconBubbleGroups[i] != null)
				{
					// Alpha is 1 at x = 0 and 0 at iconBubbleFadeDistance or beyond. With a
					// distance of 15, an icon at x = 7.5 gives 0.5 before MathHelper.EaseInQ
					// reshapes it.
					iconBubbleGroups[i].alpha = MathHelper.EaseInQ( 1 - Mathf.Clamp01( Mathf.Abs(iconBubbles[i].position.x) / iconBubbleFadeDistance), 0, 1, 1);
				}
			}
		}
	}
}

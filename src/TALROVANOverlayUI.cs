/*
 * Draws a vertical divider line and an optional button icon over the whole screen after the rig's
 * final camera renders, sized in centimetres from the screen DPI. Start builds the textures and
 * rects and subscribes DrawOverlay to the final dispatcher's LatePostRender, and OnDestroy
 * unsubscribes. A left mouse release over the icon raises BtnPressEvent only in VR mode, while
 * ButtonLocked is false, and after the unlock delay that restarts on each enable.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TALROVANCamRig))]
public class TALROVANOverlayUI : MonoBehaviour {

	[HideInInspector]
	public UnityEngine.Events.UnityAction BtnPressEvent;
	[HideInInspector]
	public bool ButtonLocked;
	[SerializeField]
	private Material material;
	[SerializeField]
	private Color lineColor = Color.black;
	[SerializeField]
	private float lineThicknessCM = 0.25f;
	[SerializeField]
	private float buttonSizeCM = 1.5f;
	[SerializeField]
	private Texture2D buttonIcon;
	[SerializeField]
	private float unlockButtonDelay = 2f;
	
	private bool startupLocked = true;
	private TALROVANCamRig camrig;
	
	private Texture2D lineTexture;
	private Rect lineRect;
	private Rect buttonRect;
	
	private const float CM2Inch = 0.393700787f;
	
	void Start()
	{
		lineTexture = new Texture2D(1, 1);
		lineTexture.SetPixel(0, 0, lineColor);
		lineTexture.Apply(false, true);
		lineTexture.filterMode = FilterMode.Point;
		
		float resChanged = ScreenHelper.GetResolutionChangedRatio();
		// Centimetres to pixels: 0.25 cm at 400 dpi with ratio 1 gives 0.25·400·0.3937 ≈ 39.4 px.
		float tpx = lineThicknessCM * Screen.dpi * CM2Inch * resChanged;
		// The rect is centred horizontally at full height, in the top-left origin that DrawCall's
		// pixel matrix uses.
		lineRect = new Rect(Screen.width / 2 - (tpx/2f), 0f, tpx, Screen.height);
		
		if(buttonIcon != null)
		{
			float bpx = buttonSizeCM * Screen.dpi * CM2Inch * resChanged;
			float bRatio = (float)buttonIcon.height / (float)buttonIcon.width;
			// The icon is centred at the bottom edge, and its height keeps the texture's aspect
			// ratio.
			buttonRect = new Rect(Screen.width/2 - (bpx/2), Screen.height - bpx*bRatio, bpx, bpx*bRatio);
		}
		
		camrig = GetComponent<TALROVANCamRig>();
		TALROVANRenderEventDispatcher disp = camrig.GetFinalRenderEventDispatcher();
		
		if(disp != null)
		{
			disp.LatePostRender += DrawOverlay;
		}
	}

	void OnEnable()
	{
		StartCoroutine(UnlockButtonDelayed());
	}

	IEnumerator UnlockButtonDelayed()
	{
		// Setting this again here makes every re-enable restart the lock period.
		startupLocked = true;
		yield return new WaitForSeconds(unlockButtonDelay);
		startupLocked = false;
	}
	
	void Update () 
	{
		if(!startupLocked && !ButtonLocked && camrig != null && camrig.GetCameraMode() == CameraMode.CamVR && BtnPressEvent != null && Input.GetMouseButtonUp(0))
		{
			Vector2 mpos = Input.mousePosition;
			// Input.mousePosition counts y from the bottom, so y is flipped to match buttonRect's
			// top-left origin.
			mpos.y = Screen.height - mpos.y;
			
			if(buttonRect.Contains(mpos))
			{
				BtnPressEvent();
			}
		}
	}
	
	void OnDestroy()
	{
		if(lineTexture != null)
		{
			Destroy(lineTexture);
		}
		
		if(camrig != null && camrig.GetFinalRenderEventDispatcher() != null)
		{
			camrig.GetFinalRenderEventDispatcher().LatePostRender -= DrawOverlay;
		}
	}
	
	void DrawOverlay(TALROVANCamRig.EyeType eye, Transform anchor)
	{
		if(camrig == null || camrig.GetCameraMode() == CameraMode.Cam360)
		{
			return;
		}
		
		// The final camera may be the right eye with a half-screen viewport, so the viewport is
		// reset to the full screen.
		GL.Viewport(new Rect(0, 0, Screen.width, Screen.height));
		DrawCall(lineRect, lineTexture);
		if(buttonIcon != null)
		{
			DrawCall(buttonRect, buttonIcon);
		}
	}
	
	void DrawCall(Rect screenRect, Texture2D texture)
	{
		if(material == null)
		{
			return;
		}

		material.mainTexture = texture;
		GL.PushMatrix();
		GL.LoadPixelMatrix(0, Screen.width, Screen.height, 0);
		GL.Viewport(new Rect(0, 0, Screen.width, Screen.height));
		Graphics.DrawTexture(screenRect, texture, material);
		GL.PopMatrix();
	}
}

using UnityEngine;

/// <summary>
/// Stereo/360 camera rig. Expects children HeadPivot, HeadPivot/EyeOffsetZ with LeftEye, RightEye
/// and CenterEye, and an optional HeadPivot/Crosshair; any missing child is skipped rather than
/// failing.
/// </summary>
public class TALROVANCamRig : MonoBehaviour {

	public enum EyeType
	{
		center = 0,
		left,
		right,
		unknown
		
	}
	
	public int renderDepth;
	public bool SmallDeviceCompensation_Android = true;
	public bool SmallDeviceCompensation_IOS = true;
	
	[Tooltip("Overrides the clearing, saving performance and forces a full screen clear instead of just the cameras screen-rect")]
	public bool clearScreenBackground = true;

	public bool enableHeadtracking = true;
	public bool useGoogleCardboardGyroscope = true;
	[Tooltip("This value is overwritten by the 'clearScreenBackground' if set to true, because its taken care of before rendering starts.")]
	public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
	public Color backgroundColor = Color.gray;
	public LayerMask cullingMask = int.MaxValue;
	
	public float fieldOfViewVR = 87;
	public float fieldOfView360 = 70;
	public float nearClipPlane = 0.1f;
	public float farClipPlane = 1000;

	public float globalWorldScale = 1f;
	public float eyeNoseDistance = 0.03f;
	public float eyeOffsetZ = 0.06f;

	public float cardboardEyeDistance = 5.75f;
	public float cardboardVerticalOffset = 0.03f;
	public float smallDeviceNormalizedRequiredThreshold = 0.05f;
	public DepthTextureMode depthTextureMode = DepthTextureMode.None;
	public bool useOcclusionCulling = false;
	public bool hdr = false;
	
	public Material smallDeviceBlitMaterial;
	public bool DebugMode;
	public bool DebugDrawEyeCenter;
	public Texture2D debugCenterEyeTexture;
	
	private CameraMode camMode;
	
	private float screenRectCompensation = 1;
	
	private Transform myTrans;
	private Transform pivotTransform;
	private Transform eyeOffsetZTransform;
	private Transform leftEyeTransform; 
	private Transform rightEyeTransform;
	private Transform centerEyeTransform;
	private Transform crosshair;
		
	private Camera leftEyeCam;
	private Camera rightEyeCam;
	private Camera centerEyeCam;
	
	private Rect leftEyeScreenRect;
	private Rect rightEyeScreenRect;
	
	private IMotionProvider currentMotionProvider; 
	
	private bool useSmallDeviceComp;
	private bool smallDeviceDetected;
	private bool useLocalRotation;
	
	private RenderTexture smallDeviceRT;
	private Rect smallDeviceRTCompRect;
	private TALROVANRenderEventDispatcher finalRenderEventDispatcher;
	
	private Camera preRenderCam;
	private Camera postRenderCam;
	
	void Awake()
	{
#if UNITY_IOS
		useSmallDeviceComp = SmallDeviceCompensation_IOS;
#else
		useSmallDeviceComp = SmallDeviceCompensation_Android;
#endif

		Initialze();
	}

	void Start()
	{
		// camMode is never set before this, so the rig always starts in the enum's default mode.
		SetCameraMode(camMode);
	}
	
	public void SetCameraMode(CameraMode mode)
	{
		// The old provider is disabled first so, for example, the gyroscope is switched off before
		// a touch provider takes over.
		if(currentMotionProvider != null)
		{
			currentMotionProvider.Disable();
		}
		
		switch(mode)
		{
		case CameraMode.CamVR:
			if(useGoogleCardboardGyroscope)
				currentMotionProvider = new GoogleCardboardHeadMotionProvider();
			else
				currentMotionProvider = new GyroscopeMotionProvider();
			SetCameraActive(true, true, false);
			useLocalRotation = false;
			
			if(crosshair != null)
				crosshair.gameObject.SetActive(true);
			
			if(postRenderCam != null) 
				postRenderCam.enabled = enabled;
			
			if(preRenderCam != null) 
				preRenderCam.enabled = enabled;
			
			break;
		case CameraMode.Cam360:
			currentMotionProvider = new TouchDragMotionProvider();
			SetCameraActive(false, false, true);
			useLocalRotation = true;
			if(crosshair != null)
				crosshair.gameObject.SetActive(false);
			
			if(postRenderCam != null) 
				postRenderCam.enabled = false;
			
			if(preRenderCam != null) 
				preRenderCam.enabled = false;
			
			break;
		}
		
		camMode = mode;

		if(currentMotionProvider != null)
		{
			// Recentres the new provider on the pivot's current rotation.
			currentMotionProvider.SetIdentity(pivotTransform);
		}
	}
	
	public CameraMode GetCameraMode()
	{
		return camMode;
	}
	
	public Camera GetEye(EyeType eye)
	{
		switch(eye)
		{
		case EyeType.center: return centerEyeCam;
		case EyeType.left: return leftEyeCam;
		case EyeType.right: return rightEyeCam;
		default: return null;
		}
	}
	
	public TALROVANRenderEventDispatcher GetFinalRenderEventDispatcher()
	{
		if(finalRenderEventDispatcher == null)
		{
			// The post-render camera draws last when it exists; otherwise the right eye, at
			// renderDepth+1, is the last stereo camera.
			if(postRenderCam != null) 
				finalRenderEventDispatcher = postRenderCam.GetComponent<TALROVANRenderEventDispatcher>();
			else
				finalRenderEventDispatcher = rightEyeCam != null ? rightEyeCam.GetComponent<TALROVANRenderEventDispatcher>() : null;
		}
		return finalRenderEventDispatcher;
	}

	private void Initialze()
	{
		myTrans = transform;
		
		pivotTransform = myTrans.FindChild("HeadPivot");
		eyeOffsetZTransform = myTrans.FindChild("HeadPivot/EyeOffsetZ");
		leftEyeTransform = myTrans.FindChild("HeadPivot/EyeOffsetZ/LeftEye");
		rightEyeTransform = myTrans.FindChild("HeadPivot/EyeOffsetZ/RightEye");
		centerEyeTransform = myTrans.FindChild("HeadPivot/EyeOffsetZ/CenterEye");
		crosshair = myTrans.FindChild("HeadPivot/Crosshair");

		if(leftEyeTransform != null)
		{
			leftEyeCam = leftEyeTransform.GetComponent<Camera>();
			// Depth order: pre-render camera at renderDepth-1, left and center at renderDepth,
			// right at renderDepth+1, post-render blit at renderDepth+2.
			leftEyeCam.depth = renderDepth;
			
			TALROVANRenderEventDispatcher rdisp = AddRenderEventDispatcher(leftEyeTransform, EyeType.left);
			
			if(rdisp != null)
			{
				rdisp.PostRender += DebugPostRender;
			}
			
			AudioListener listener = leftEyeTransform.GetComponent<AudioListener>();
			if(listener != null)
			{
				// Only the left eye's listener stays active, so one AudioListener is live in VR.
				listener.enabled = true;
			}
		}
		
		if(rightEyeTransform != null)
		{
			rightEyeCam = rightEyeTransform.GetComponent<Camera>();
			rightEyeCam.depth = renderDepth+1;
			
			TALROVANRenderEventDispatcher rdisp = AddRenderEventDispatcher(rightEyeTransform, EyeType.right);
			
			if(rdisp != null)
			{
				rdisp.PostRender += DebugPostRender;
			}
			
			AudioListener listener = rightEyeTransform.GetComponent<AudioListener>();
			if(listener != null)
			{
				listener.enabled = false;
			}
		}
		
		if(centerEyeTransform != null)
		{
			centerEyeCam = centerEyeTransform.GetComponent<Camera>();
			centerEyeCam.depth = renderDepth;
			AddRenderEventDispatcher(centerEyeTransform, EyeType.center);
		}
		
		// Compensation must be computed before it is applied, and both must run before the
		// pre-render check because SetPhysicalSizeCompensation sets smallDeviceDetected.
		CalculatePhysicalSizeCompensation();
		SetPhysicalSizeCompensation();

		if(clearScreenBackground && !smallDeviceDetected)
		{
			preRenderCam = CreateDummyCamera("TALROVANPreRenderCam", renderDepth-1, clearFlags);
		}
	}
	
	private void SetPhysicalSizeCompensation()
	{
		float hComp = screenRectCompensation;
		// Each eye takes half the screen width, so the rect width is half the scale factor.
		float wComp = hComp * 0.5f;
		
		float vOffset = cardboardVerticalOffset * screenRectCompensation;
		
		if(leftEyeCam != null)
		{
			// Example: screenRectCompensation 1.1 gives wComp 0.55, so x = -0.05 and the left eye
			// extends past the left screen edge.
			leftEyeScreenRect = new Rect(0.5f - wComp, 0.5f - wComp + vOffset, wComp, hComp);
			leftEyeCam.rect = leftEyeScreenRect;
		}
		
		if(rightEyeCam != null)
		{
			rightEyeScreenRect = new Rect(0.5f, 0.5f - wComp + vOffset, wComp, hComp);
			rightEyeCam.rect = rightEyeScreenRect;
		}

		// A negative x beyond the threshold means the eye views no longer fit the screen, so both
		// eyes render into one texture that is blitted later.
		if(useSmallDeviceComp && leftEyeScreenRect.x < -smallDeviceNormalizedRequiredThreshold) // Small device discovered, use FullscreenBlit
		{
			smallDeviceDetected = true;

			float fsX = leftEyeScreenRect.xMin * Screen.width;
			float fsY= leftEyeScreenRect.yMin * Screen.height;
			
			float fsXMax = rightEyeScreenRect.xMax * Screen.width;
			float fsYMax = rightEyeScreenRect.yMax * Screen.height;

			// Pixel rect covering both eye viewports from the left eye's minimum corner to the
			// right eye's maximum corner, its y measured from the top as the blit draws it.
			smallDeviceRTCompRect = new Rect(fsX, Screen.height - fsYMax, fsXMax - fsX, fsYMax - fsY);
			
			smallDeviceRT = new RenderTexture(Mathf.CeilToInt(smallDeviceRTCompRect.width), Mathf.CeilToInt(smallDeviceRTCompRect.height), 16, RenderTextureFormat.Default); 
			smallDeviceRT.filterMode = FilterMode.Trilinear;
			smallDeviceRT.wrapMode = TextureWrapMode.Clamp;

			leftEyeCam.targetTexture = smallDeviceRT;
			rightEyeCam.targetTexture = smallDeviceRT;
			
			postRenderCam = CreateDummyCamera("TALROVANPostRenderCam", renderDepth+2, CameraClearFlags.Nothing);
			postRenderCam.GetComponentInChildren<TALROVANRenderEventDispatcher>().PostRender += BlitCompensationRT;
			
			Debug.LogWarning("TALROVANCamRig-SmallDeviceCompensation SET: " + smallDeviceRTCompRect + " @" + SystemInfo.deviceModel +
				", screen width: " + Screen.width + " [" + ScreenHelper.OrigionalScreenWidth + 
				"], screen height: " + Screen.height + " [" + ScreenHelper.OrigionalScreenHeight + 
				"], size in CM: " + ScreenHelper.GetScreenSizeCM(false) + Screen.dpi + " [" + ScreenHelper.OrigionalDPI + "]" );
		}
	}
	
	private Camera CreateDummyCamera(string name, int depth, CameraClearFlags clearFlags)
	{
		GameObject go = new GameObject(name);
		// Placed far from the scene; with cullingMask 0 it renders nothing and only clears or
		// raises render events.
		go.transform.position = new Vector3(100000, 0, 0);
		
		Camera cam = go.AddComponent<Camera>();
		cam.depth = depth;
		cam.cullingMask = 0;
		cam.orthographic = true;
		cam.orthographicSize = 0.01f;
		cam.clearFlags = clearFlags;
		cam.backgroundColor = backgroundColor;
		cam.useOcclusionCulling = false;
		cam.nearClipPlane = 1;
		cam.farClipPlane = 2;
		
		TALROVANRenderEventDispatcher dispatcher = go.AddComponent<TALROVANRenderEventDispatcher>();
		
		return cam;
	}
	
	void OnDestroy()
	{
		if(smallDeviceRT != null)
		{
			Destroy(smallDeviceRT);
			smallDeviceRT = null;
		}
		
		if(preRenderCam != null)
		{
			Destroy(preRenderCam.gameObject);
			preRenderCam = null;
		}
		if(postRenderCam != null)
		{
			Destroy(postRenderCam.gameObject);
			postRenderCam = null;
		}
	}

	void OnEnable()
	{
		if(preRenderCam != null) 
			preRenderCam.enabled = camMode == CameraMode.CamVR;
		
		if(postRenderCam != null) 
			postRenderCam.enabled = camMode == CameraMode.CamVR;
	}
	
	void OnDisable()
	{
		if(preRenderCam != null) 
			preRenderCam.enabled = false;
		
		if(postRenderCam != null) 
			postRenderCam.enabled = false;
	}

	void Update()
	{
		UpdateCameras();
		if(enableHeadtracking && Application.isPlaying)
		{
			UpdateHeadMotion();
		}
	}
	
	private TALROVANRenderEventDispatcher AddRenderEventDispatcher(Transform trans, EyeType eye)
	{
		TALROVANRenderEventDispatcher renderDispatcher = trans.gameObject.GetComponent<TALROVANRenderEventDispatcher>();
		
		if(renderDispatcher == null)
		{
			renderDispatcher = trans.gameObject.AddComponent<TALROVANRenderEventDispatcher>();
		}
		renderDispatcher.Eye = eye;
		return renderDispatcher;
	}
	
	private void BlitCompensationRT(EyeType eye, Transform anchor)
	{
		if(useSmallDeviceComp && smallDeviceRT != null)
		{
			GL.PushMatrix();
			// Top-left pixel origin, in which Graphics.DrawTexture draws the texture upright and the
			// rect is built.
			GL.LoadPixelMatrix(0, Screen.width, Screen.height, 0);
			Graphics.DrawTexture(smallDeviceRTCompRect, smallDeviceRT, smallDeviceBlitMaterial);
			GL.PopMatrix();
		}
	}
	
	private void UpdateCameras()
	{
		UpdateCameraSettings(leftEyeCam, fieldOfViewVR);
		UpdateCameraSettings(rightEyeCam, fieldOfViewVR);
		UpdateCameraSettings(centerEyeCam, fieldOfView360);
		
		if(camMode == CameraMode.Cam360 && centerEyeCam != null)
		{
			centerEyeCam.clearFlags = clearFlags;
		}
		
		
		if(preRenderCam != null) 
		{
			preRenderCam.depth = renderDepth - 1;
			preRenderCam.backgroundColor = backgroundColor;
		}
		
		if(postRenderCam != null)
		{
			postRenderCam.depth = renderDepth+2;
		}
		
		if(eyeOffsetZTransform != null)
		{
			// Moves the eyes forward from the head pivot so they rotate around a point behind
			// them.
			eyeOffsetZTransform.localPosition = new Vector3(0f, 0f, eyeOffsetZ * globalWorldScale);
		}
		
		if(leftEyeTransform != null)
		{
			// The eyes sit symmetrically around the nose; the total separation is twice
			// eyeNoseDistance.
			leftEyeTransform.localPosition = new Vector3(-eyeNoseDistance * globalWorldScale, 0f, 0f);
		}
		
		if(rightEyeTransform != null)
		{
			rightEyeTransform.localPosition = new Vector3(eyeNoseDistance * globalWorldScale, 0f, 0f);
		}
	}
	
	private void UpdateCameraSettings(Camera cam, float fov)
	{
		// Applied every frame so inspector changes take effect at runtime; a missing eye camera
		// is skipped.
		if(cam == null)
			return;
		
		cam.clearFlags = clearFlags;
		cam.backgroundColor = backgroundColor;
		cam.cullingMask = (int)cullingMask;
		cam.fieldOfView = fov;
		cam.nearClipPlane = nearClipPlane;
		cam.farClipPlane = farClipPlane;
		cam.depthTextureMode = depthTextureMode;
		cam.useOcclusionCulling = useOcclusionCulling;
		cam.hdr = hdr;
	}
	
	private void SetCameraActive(bool left, bool right, bool center)
	{
		if(leftEyeTransform != null)
		{
			leftEyeTransform.gameObject.SetActive(left);
		}
		if(rightEyeTransform != null)
		{
			rightEyeTransform.gameObject.SetActive(right);
		}
		if(centerEyeTransform != null)
		{
			centerEyeTransform.gameObject.SetActive(center);
		}
	}
	
	private void UpdateHeadMotion()
	{
		if(currentMotionProvider != null && pivotTransform != null)
		{
			// The 360 touch provider rotates relative to the parent; the VR providers give a world
			// rotation.
			if(useLocalRotation)
			{
				pivotTransform.localRotation = currentMotionProvider.UpdateOutput();
			}
			else
			{
				pivotTransform.rotation = currentMotionProvider.UpdateOutput();
			}
		}
	}

	private void CalculatePhysicalSizeCompensation()
	{
		var screenSize = ScreenHelper.GetScreenSizeCM(false);
		float cbEyeD = cardboardEyeDistance;
		float screenHalfWidth = screenSize.x / 2f;
		
		// Example: a 12 cm wide screen with eye distance 5.75 gives 6 - 5.75 = 0.25, so
		// compensation = 1 - 0.25/6 ≈ 0.958; wider screens shrink the eye views and narrower ones
		// enlarge them.
		float scCompensation = screenHalfWidth - cbEyeD;
		
		screenRectCompensation = 1 - (scCompensation / screenHalfWidth);
	}
	
	private void DebugPostRender(EyeType eye, Transform anchor)
	{
		if(DebugDrawEyeCenter && debugCenterEyeTexture != null)
		{
			Camera cam = anchor.GetComponent<Camera>();
			
			if(cam != null)
			{
				Rect r = cam.pixelRect;
				Vector2 eyeCenter = new Vector2(r.x+r.width/2f, r.y+r.height/2f);
				
				GL.PushMatrix();
				GL.LoadPixelMatrix();
				// 150 px marker centred on the eye's viewport.
				Graphics.DrawTexture(new Rect(eyeCenter.x-75, eyeCenter.y-75, 150f, 150f), debugCenterEyeTexture);
				GL.PopMatrix();
			}
		}
	}
	
	private void OnGUI()
	{
		if(DebugMode && currentMotionProvider != null)
		{
			currentMotionProvider.OnDebugGUI();
		}
	}

	[ContextMenu("Set CardboardVR-mode")]
	private void SetModeCardboardVR()
	{
		SetCameraMode(CameraMode.CamVR);
	}

	[ContextMenu("Set 360Camera-mode")]
	private void SetModeCam360()
	{
		SetCameraMode(CameraMode.Cam360);
	}
}

/*
 * Fades a sky material and the scene fog in from black when play starts. Start puts the renderer's
 * first shared material and the RenderSettings fog into a dark starting state. Update then
 * advances a timer and blends each property toward the serialized targets along TransitionCurve.
 * getColorData and setColorData, also reachable from the context menu, copy those targets from or
 * to the live material and fog, so a look tuned in the editor can be captured as the fade's end
 * state.
 */
using UnityEngine;
using DG.Tweening;

public class WorldFade : MonoBehaviour
{
	/// <summary>
	/// Elapsed seconds are divided by this before the curve is evaluated.
	/// </summary>
	[SerializeField]	[Range (0.0f, 4.0f)]	float Duration   = 4f;
	
	[SerializeField]	Color atmosphereColor;
	[SerializeField]	Color lightskyColor;
	[SerializeField]	Color darkSkyColor; 
	[SerializeField]	Color HorizonColor; 
	[SerializeField]	Color GroundFogColor; 
	
	[SerializeField]	float Starscape;
	[SerializeField]	float WindPower;
	[SerializeField]	float CloudCover;
	[SerializeField]	float SunOrbit;
	[SerializeField]	float HorizonHeight;
	
	[SerializeField]	float fogStart;
	[SerializeField]	float  fogEnd;
	float endtime, currenttime;
	
	public AnimationCurve TransitionCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	
	private Color currentAtmosphere, currentLightSky, currentDarkSky, currentHorizon, currentGroundFog;
	private float currentFogStart,currentFogEnd,currentStarscape,currentWind,currentCloudCover,currentSunOrbit,currentHorizonHeight;
	
	private Material mat;
	private Renderer rend;
	// Use this for initialization
	void Start () 
	{
		currenttime = 0f;
        rend = gameObject.GetComponent<Renderer>();
        // sharedMaterials edits the material asset itself, so every renderer using it changes too.
        mat = rend.sharedMaterials[0];
		RenderSettings.fogColor = Color.black;
		endtime = TransitionCurve.keys[1].time/Duration;
		if (Application.isPlaying)
		{
		mat.SetColor("_atmosphere"			, Color.black);
		mat.SetColor("_LightSkyColor"		, Color.black);
		mat.SetColor("_DarkSkyColor"		, Color.black);
		mat.SetColor("_HorizonColor"		, Color.black);
		mat.SetColor("_GroundFogColor"		, Color.black);
		// currentGroundFog is still unset before the first Update, so fog starts as transparent black.
		RenderSettings.fogColor = currentGroundFog;
		RenderSettings.fogEndDistance		= -50f;
		RenderSettings.fogStartDistance 	= -49f;

		// These are the first-frame sky floats; Update overwrites them on its first frame.
		mat.SetFloat("_Starscape"			, 1);
		mat.SetFloat("_Wind"				, 0);
		mat.SetFloat("_CloudCover"			, 1);
		mat.SetFloat("_SunOrbit"			, 0.8f);
		mat.SetFloat("_HorizonHeight"		, 0);
		}
	}

	/// <summary>
	/// Fetches the renderer again so the capture works from the context menu before Start has run.
	/// </summary>
	public void getColorData()
	{
		rend = gameObject.GetComponent<Renderer>();
        mat = rend.sharedMaterials[0];
		
		atmosphereColor 	= mat.GetColor("_atmosphere");
		lightskyColor 		= mat.GetColor("_LightSkyColor");
		darkSkyColor 		= mat.GetColor("_DarkSkyColor");
		HorizonColor 		= mat.GetColor("_HorizonColor");
		GroundFogColor 		= mat.GetColor("_GroundFogColor");
        
		Starscape 			= mat.GetFloat("_Starscape");
		WindPower 			= mat.GetFloat("_Wind");
		CloudCover 			= mat.GetFloat("_CloudCover");
		SunOrbit 			= mat.GetFloat("_SunOrbit");
		HorizonHeight 		= mat.GetFloat("_HorizonHeight");
		
		fogStart 			= RenderSettings.fogStartDistance;
		fogEnd 				= RenderSettings.fogEndDistance;
	}

    /// <summary>
    /// Writes the targets straight to the material and fog with no blending; it is the inverse of
    /// getColorData.
    /// </summary>
    public void setColorData()
    {
        rend = gameObject.GetComponent<Renderer>();
        mat = rend.sharedMaterials[0];
		
		mat.SetColor("_atmosphere", 		atmosphereColor	);
		mat.SetColor("_LightSkyColor", 		lightskyColor	);
		mat.SetColor("_DarkSkyColor", 		darkSkyColor	);
		mat.SetColor("_HorizonColor", 		HorizonColor	);
		mat.SetColor("_GroundFogColor", 	GroundFogColor	);
		
		mat.SetFloat("_Starscape"			, 	Starscape		);
		mat.SetFloat("_Wind"					,	WindPower		);
		mat.SetFloat("_CloudCover"			, 	CloudCover		);
		mat.SetFloat("_SunOrbit"				,	SunOrbit		);
		mat.SetFloat("_HorizonHeight"		,	HorizonHeight	);

		RenderSettings.fogEndDistance = fogEnd;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogColor = GroundFogColor ;
    }

	[ContextMenu ("Get Sky values")] 
	private void getcolors()
	{
		getColorData();
	}

	[ContextMenu ("Set Sky values")] 
    private void setcolors()
    {
		setColorData();
    }

	// Update is called once per frame
	void Update () 
	{
		
		if (Application.isPlaying )
		{
			// The fade only writes for the first nine seconds of play. After that, the last
			// frame's values stay.
			if (currenttime < 9)
			{
				currenttime += Time.deltaTime;
		// Colors blend from black at currenttime/Duration. For example, Duration 4 with 1 second
		// elapsed gives 0.25 with the default curve. Color.Lerp clamps this to 0..1.
		currentAtmosphere = Color.Lerp(Color.black,atmosphereColor, 	TransitionCurve.Evaluate(currenttime/Duration));
		mat.SetColor("_atmosphere", 						currentAtmosphere);

		currentLightSky = Color.Lerp(Color.black,lightskyColor, 	TransitionCurve.Evaluate(currenttime/Duration));
		mat.SetColor("_LightSkyColor", 					currentLightSky);

		currentDarkSky = Color.Lerp(Color.black,darkSkyColor,  	TransitionCurve.Evaluate(currenttime/Duration));
		mat.SetColor("_DarkSkyColor", 						currentDarkSky);

		currentHorizon = Color.Lerp(Color.black,HorizonColor,  	TransitionCurve.Evaluate(currenttime/Duration));
		mat.SetColor("_HorizonColor", 					currentHorizon);

		// LerpUnclamped lets a curve value outside 0..1 push the fog color past its target or
		// below black.
		currentGroundFog = Color.LerpUnclamped(Color.black,GroundFogColor, TransitionCurve.Evaluate(currenttime/Duration * 1));
		mat.SetColor("_GroundFogColor", 					currentGroundFog);	
		RenderSettings.fogColor = 	currentGroundFog;

		// Fog distances evaluate the curve at four times the ratio. With Duration 4 and the
		// default curve, they reach fogStart and fogEnd after one second.
		currentFogStart =  Mathf.LerpUnclamped(-50,fogStart, 	 		TransitionCurve.Evaluate(currenttime/Duration * 4));
		currentFogEnd  = Mathf.LerpUnclamped(-49,fogEnd,   		 	TransitionCurve.Evaluate(currenttime/Duration * 4));
		RenderSettings.fogEndDistance			= currentFogEnd;		
		RenderSettings.fogStartDistance 		= currentFogStart;	

		currentStarscape	= Mathf.Lerp(1,Starscape, 						TransitionCurve.Evaluate(currenttime/Duration));
		// Wind is applied at full strength from the first frame rather than blended.
		currentWind	= WindPower;
		currentCloudCover	= Mathf.Lerp(0,CloudCover,						TransitionCurve.Evaluate(currenttime/Duration));
		currentSunOrbit	= Mathf.Lerp(0.8f,SunOrbit,						TransitionCurve.Evaluate(currenttime/Duration));
		currentHorizonHeight	= Mathf.Lerp(0,HorizonHeight, 					TransitionCurve.Evaluate(currenttime/Duration));

		mat.SetFloat("_Starscape"			, currentStarscape		);
		mat.SetFloat("_Wind"			, currentWind		);
		mat.SetFloat("_CloudCover"			, currentCloudCover		);
		mat.SetFloat("_SunOrbit"			, currentSunOrbit		);
		mat.SetFloat("_HorizonHeight"			, currentHorizonHeight		);	
			}
		}
	}
}

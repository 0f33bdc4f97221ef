/*
 * Covers the view with a colored quad after each eye renders and fades it in or out over
 * fadeDuration. The ambience volume is tied to the inverse of the overlay's opacity, so the sound
 * rises as the screen clears.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class VRMenuScreenFade : View 
{
	[SerializeField] private Color color;
	[SerializeField] private Material material;
	[SerializeField] private bool fadeOnStart = true;
	[SerializeField] private float fadeDuration = 2f;

	private AudioSource ambience;

	/// <summary>
	/// Overlay opacity, where 1 fully covers the view. Start sets it to 1 when fadeOnStart is on,
	/// so the scene begins covered and silent.
	/// </summary>
	private float alpha;
	private bool fadeState;

	private float ambienceIdentityVolume;

	protected override void Start()
	{
		Initialize();

		if(fadeOnStart)
		{
			alpha = 1;
			FadeIn();
		}

	}
	
	private void Initialize()
	{
		ambience = GetComponentInChildren<AudioSource>();
		
		if(ambience != null)
		{
			ambienceIdentityVolume = ambience.volume;
		}
		
		var renderDispatchers = FindObjectsOfType<TALROVANRenderEventDispatcher>();
		foreach(var rd in renderDispatchers)
		{
			rd.LatePostRender += PostRender;
		}
	}

	public void FadeIn ()
	{
		fadeState = true;
	}

	public void FadeOut ()
	{
		fadeState = false;
	}


	private void Update()
	{
		if(fadeState)
		{
			// FadeIn lowers alpha, which reveals the scene. With fadeDuration 2, it drops by about
			// 0.008 in a 1/60 s frame.
			alpha = Mathf.Max(0, alpha - Time.deltaTime / fadeDuration);
		}
		else
		{
			alpha = Mathf.Min(1, alpha + Time.deltaTime / fadeDuration);
		}

		if(ambience != null)
		{
			ambience.volume = ambienceIdentityVolume * (1 - alpha);
		}
	}



	private void PostRender(TALROVANCamRig.EyeType eye, Transform anchor) 
	{
		if(alpha == 0)
		{
			return;
		}

		// The configured color's own alpha is scaled by the fade. Each material pass then draws
		// one quad across the 0..1 orthographic screen.
		material.color = new Color(color.r, color.g, color.b, color.a * alpha);
		
		for (int pass = 0; pass < material.passCount; pass++) 
		{
			GL.PushMatrix();
			
			material.SetPass(pass);
			GL.LoadOrtho();
			GL.Begin(GL.QUADS);
			GL.Color(Color.cyan);
			
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(0, 1, 0);
			GL.Vertex3(1, 1, 0);
			GL.Vertex3(1, 0, 0);
			
			GL.End();
			GL.PopMatrix();
		}
	}
}

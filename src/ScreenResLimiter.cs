using UnityEngine;
using System.Runtime.InteropServices; // Pinvoke

/// <summary>
/// This class is used to limit the resolution when running a build.
/// In a project that uses 4k textures, running a build on desktop devices will often result in the highest resolution used when rendering the scene.
/// This results in a massive performance drop (10x+)
/// </summary>
public class ScreenResLimiter : MonoBehaviour
{
	void Awake ()
	{
		#if UNITY_EDITOR
		#else
		if (Screen.width > 1440)
		{
			ScreenHelper.OverrideOrigionalScreenSizes(Screen.width, Screen.height, Screen.dpi);
			float scale = 1440f / Screen.width;

			Screen.SetResolution(1440, (int)(Screen.height * scale), true);
		}

		#endif
	}
}

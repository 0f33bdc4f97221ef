// Stand-in for Unity's engine (UnityEngine): Camera, its projection math and related enums.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool useOcclusionCulling { get; set; } = true;
		public bool hdr { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }

		private float aspectSet;
		private bool hasAspect;
		private Matrix4x4 projectionSet;
		private bool hasProjection;

		protected Camera() { }

		/// <summary>The first enabled camera on an active GameObject tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
						return cam;
				}
				return null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		/// <summary>Viewport width over height in pixels, unless set.</summary>
		public float aspect
		{
			get
			{
				if (hasAspect) return aspectSet;
				Rect r = pixelRect;
				return r.width / r.height;
			}
			set { aspectSet = value; hasAspect = true; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (hasProjection) return projectionSet;
				float n = nearClipPlane, f = farClipPlane;
				Matrix4x4 m = new Matrix4x4();
				if (orthographic)
				{
					m.m00 = 1f / (orthographicSize * aspect);
					m.m11 = 1f / orthographicSize;
					m.m22 = -2f / (f - n);
					m.m23 = -(f + n) / (f - n);
					m.m33 = 1f;
				}
				else
				{
					float t = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
					m.m00 = 1f / (t * aspect);
					m.m11 = 1f / t;
					m.m22 = -(f + n) / (f - n);
					m.m23 = -2f * f * n / (f - n);
					m.m32 = -1f;
				}
				return m;
			}
			set { projectionSet = value; hasProjection = true; }
		}

		// Half extents of the view at camera-space depth z (the ortho extents ignore z).
		private Vector2 HalfSize(float z)
		{
			if (orthographic) return new Vector2(orthographicSize * aspect, orthographicSize);
			float t = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0) * z;
			return new Vector2(t * aspect, t);
		}

		// Screen pixel to -1..1 across this camera's viewport.
		private Vector2 ScreenToNdc(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector2((p.x - r.x) / r.width * 2f - 1f, (p.y - r.y) / r.height * 2f - 1f);
		}

		/// <summary>Screen point to world; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 ndc = ScreenToNdc(position);
			Vector2 h = HalfSize(position.z);
			return transform.position + transform.rotation * new Vector3(ndc.x * h.x, ndc.y * h.y, position.z);
		}

		/// <summary>World point to screen pixels; z is the camera-space depth.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = HalfSize(local.z);
			Rect r = pixelRect;
			return new Vector3(r.x + (local.x / h.x * 0.5f + 0.5f) * r.width, r.y + (local.y / h.y * 0.5f + 0.5f) * r.height, local.z);
		}

		/// <summary>Ray from the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}

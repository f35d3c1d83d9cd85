// Stand-in for UnityEngine.Camera: an orthographic camera looking along +z, converting between screen and world points; OnPostRender each frame.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}

	/// <summary>
	/// Nothing is drawn. The camera keeps its settings and does the plain math of an orthographic view: the viewport
	/// <see cref="rect"/> of the screen (or of its target texture) shows 2 * orthographicSize world units high,
	/// centred on the camera's position. Perspective is not modelled. Each frame the live, enabled cameras send
	/// OnPostRender to the scripts on their object, lowest depth first.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_Cameras = new List<Camera>();

		[SerializeField] bool m_Orthographic = true;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] float m_Depth;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		/// <summary>Hidden so that a scene build leaves it null (drawing to the screen) rather than giving it a blank texture.</summary>
		[SerializeField, HideInInspector] RenderTexture m_TargetTexture;

		static Camera()
		{
			Engine.Updating += RenderAll;
			Engine.Resetting += s_Cameras.Clear;
		}

		Camera() { s_Cameras.Add(this); }

		/// <summary>The first enabled camera tagged "MainCamera" in the loaded scenes, as in Unity.</summary>
		public static Camera main
		{
			get { return Live().FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		static IEnumerable<Camera> Live()
		{
			s_Cameras.RemoveAll(c => c.m_Destroyed);
			return s_Cameras.Where(c => c.m_GameObject != null && Engine.IsLive(c.m_GameObject) && c.isActiveAndEnabled).ToArray();
		}

		static void RenderAll()
		{
			foreach (var camera in Live().OrderBy(c => c.m_Depth))
			{
				foreach (var script in camera.m_GameObject.GetComponents<MonoBehaviour>())
				{
					if (script.isActiveAndEnabled) { Engine.Call(script, "OnPostRender"); }
				}
			}
		}

		public bool orthographic
		{
			get { return m_Orthographic; }
			set { m_Orthographic = value; }
		}

		/// <summary>Half the height of the view, in world units.</summary>
		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		/// <summary>The part of the screen drawn on, from 0 to 1.</summary>
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		public float depth
		{
			get { return m_Depth; }
			set { m_Depth = value; }
		}

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		public CameraClearFlags clearFlags
		{
			get { return m_ClearFlags; }
			set { m_ClearFlags = value; }
		}

		/// <summary>Where the camera draws; null is the screen.</summary>
		public RenderTexture targetTexture
		{
			get { return m_TargetTexture; }
			set { m_TargetTexture = value; }
		}

		/// <summary>The part drawn on, in pixels of the screen or of the target texture.</summary>
		public Rect pixelRect
		{
			get
			{
				float width = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
				float height = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
				float xMin = Mathf.Clamp01(m_Rect.xMin) * width, xMax = Mathf.Clamp01(m_Rect.xMax) * width;
				float yMin = Mathf.Clamp01(m_Rect.yMin) * height, yMax = Mathf.Clamp01(m_Rect.yMax) * height;
				return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }

		public int pixelHeight { get { return (int)pixelRect.height; } }

		/// <summary>Half the width and height of the view in world units.</summary>
		Vector2 HalfView()
		{
			var pixels = pixelRect;
			float aspect = pixels.height > 0f ? pixels.width / pixels.height : 1f;
			return new Vector2(m_OrthographicSize * aspect, m_OrthographicSize);
		}

		/// <summary>A screen point in pixels, its z the distance in front of the camera, to the world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var pixels = pixelRect;
			var half = HalfView();
			float x = pixels.width > 0f ? ((position.x - pixels.x) / pixels.width * 2f - 1f) * half.x : 0f;
			float y = pixels.height > 0f ? ((position.y - pixels.y) / pixels.height * 2f - 1f) * half.y : 0f;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		/// <summary>A world point to the screen in pixels; z is its distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var pixels = pixelRect;
			var half = HalfView();
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = half.x != 0f ? pixels.x + (local.x / half.x + 1f) / 2f * pixels.width : pixels.center.x;
			float y = half.y != 0f ? pixels.y + (local.y / half.y + 1f) / 2f * pixels.height : pixels.center.y;
			return new Vector3(x, y, local.z);
		}
	}
}

// Unity engine stand-in: Camera, the screen/viewport/world arithmetic of an orthographic camera; it draws nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_Cameras = new List<Camera>();

		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public float depth;
		public Color backgroundColor = Color.black;

		public static Camera main
		{
			get
			{
				Camera best = null;
				foreach (Camera c in s_Cameras)
				{
					if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera") && (best == null || c.depth < best.depth))
					{
						best = c;
					}
				}
				return best;
			}
		}

		public static int allCamerasCount
		{
			get { return AllLive().Count; }
		}

		public static int GetAllCameras(Camera[] cameras)
		{
			List<Camera> live = AllLive();
			int n = System.Math.Min(cameras.Length, live.Count);
			live.CopyTo(0, cameras, 0, n);
			return n;
		}

		static List<Camera> AllLive()
		{
			return s_Cameras.FindAll(c => c.isActiveAndEnabled);
		}

		internal override void OnActiveChanged(bool active)
		{
			s_Cameras.Remove(this);
			if (active && !m_Destroyed)
			{
				s_Cameras.Add(this);
			}
		}

		public float aspect
		{
			get { return (float)pixelWidth / pixelHeight; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		/// <summary>
		/// This always uses the orthographic projection, whatever the orthographic field says.
		/// Unity projects in perspective when that field is false.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		// Command buffers the camera holds at each point of its (never run) rendering; not copied by Instantiate.
		readonly List<KeyValuePair<CameraEvent, CommandBuffer>> m_CommandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			m_CommandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			m_CommandBuffers.RemoveAll(p => p.Key == evt && p.Value == buffer);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 world = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(world, transform.forward);
		}
	}
}

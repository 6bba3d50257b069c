// Unity engine stand-in: CommandBuffer and CameraEvent, a list of recorded draw calls that a camera holds and never runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public class CommandBuffer : IDisposable
	{
		internal struct DrawMeshCommand
		{
			public Mesh mesh;
			public Matrix4x4 matrix;
			public Material material;
			public int submeshIndex;
		}

		internal readonly List<DrawMeshCommand> m_Commands = new List<DrawMeshCommand>();

		public string name { get; set; } = "";

		/// <summary>
		/// shaderPass is ignored and not stored. In Unity it picks the one shader pass to draw, and
		/// -1 means all passes.
		/// </summary>
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1)
		{
			m_Commands.Add(new DrawMeshCommand { mesh = mesh, matrix = matrix, material = material, submeshIndex = submeshIndex });
		}

		public void Dispose()
		{
			m_Commands.Clear();
		}
	}

	public enum CameraEvent
	{
		BeforeDepthTexture = 0,
		AfterDepthTexture = 1,
		BeforeDepthNormalsTexture = 2,
		AfterDepthNormalsTexture = 3,
		BeforeGBuffer = 4,
		AfterGBuffer = 5,
		BeforeLighting = 6,
		AfterLighting = 7,
		BeforeFinalPass = 8,
		AfterFinalPass = 9,
		BeforeForwardOpaque = 10,
		AfterForwardOpaque = 11,
		BeforeImageEffectsOpaque = 12,
		AfterImageEffectsOpaque = 13,
		BeforeSkybox = 14,
		AfterSkybox = 15,
		BeforeForwardAlpha = 16,
		AfterForwardAlpha = 17,
		BeforeImageEffects = 18,
		AfterImageEffects = 19,
		AfterEverything = 20
	}
}

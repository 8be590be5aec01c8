// Stand-in for Unity's state-only components and assets: they keep the values that the game sets and reads,
// and draw, play or emit nothing.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }
		public Material(Material source) { color = source.color; name = source.name; }

		public void SetColor(string propertyName, Color value)
		{
			// In this stub only _Color reaches color and any other name is dropped, unlike Unity,
			// which stores each named property on the material.
			if (propertyName == "_Color") {
				color = value;
			}
		}
	}

	public class Renderer : Component
	{
		public Material material;
		public bool enabled = true;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		/// The first active camera tagged MainCamera.
		public static Camera main {
			get {
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) {
					if (go.camera != null) {
						return go.camera;
					}
				}
				return null;
			}
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Here Play only sets isPlaying, and it stays true; in Unity, isPlaying turns false once a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float emissionRate = 10;

		public void Play() { }
		public void Stop() { }
	}

	public class Mesh : Object
	{
		Vector3[] normals_ = new Vector3[0];
		int[][] triangles = new int[0][];

		public Vector3[] normals { get { return (Vector3[])normals_.Clone(); } set { normals_ = (Vector3[])value.Clone(); } }

		public int subMeshCount {
			get { return triangles.Length; }
			set { Array.Resize(ref triangles, value); }
		}

		public int[] GetTriangles(int submesh) { return (int[])(triangles[submesh] ?? new int[0]).Clone(); }
		public void SetTriangles(int[] indices, int submesh) { triangles[submesh] = (int[])indices.Clone(); }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}

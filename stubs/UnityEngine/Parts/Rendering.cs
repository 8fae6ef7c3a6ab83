// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer, Material, Mesh and MeshFilter: they keep values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		readonly Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();

		/// <summary>
		/// Unity has no parameterless Material constructor; it needs a shader or another material.
		/// </summary>
		public Material() { color = Color.white; }

		public Color color { get; set; }

		public void SetTextureOffset(string name, Vector2 value) { mOffsets[name] = value; }

		public void SetTextureScale(string name, Vector2 value) { mScales[name] = value; }

		// A renderer's own instance, as Unity's renderer.material makes it.
		internal Material Copy() {
			Material copy = new Material();
			copy.name = name + " (Instance)";
			copy.color = color;
			foreach (KeyValuePair<string, Vector2> pair in mOffsets) copy.mOffsets[pair.Key] = pair.Value;
			foreach (KeyValuePair<string, Vector2> pair in mScales) copy.mScales[pair.Key] = pair.Value;
			return copy;
		}
	}

	public class Renderer : Component {
		Material[] mShared = new Material[0];
		bool[] mOwned = new bool[0];   // slots already holding this renderer's own Material instance

		public bool enabled { get; set; } = true;

		// Kept as given (the host sets the sizes the scripts measure); no mesh is measured.
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);

		public Material[] sharedMaterials {
			get { return (Material[])mShared.Clone(); }
			set {
				mShared = value == null ? new Material[0] : (Material[])value.Clone();
				mOwned = new bool[mShared.Length];
			}
		}

		// Unity clones the shared material on first access, so changing it touches only this renderer.
		public Material material {
			get {
				if (mShared.Length == 0) sharedMaterials = new Material[1];
				return Own(0);
			}
			set {
				if (mShared.Length == 0) sharedMaterials = new Material[1];
				mShared[0] = value;
				mOwned[0] = false;
			}
		}

		public Material[] materials {
			get {
				for (int i = 0; i < mShared.Length; i++) Own(i);
				return (Material[])mShared.Clone();
			}
		}

		Material Own(int i) {
			if (!mOwned[i]) {
				mShared[i] = mShared[i] == null ? new Material() : mShared[i].Copy();
				mOwned[i] = true;
			}
			return mShared[i];
		}

		// The copy shares the original's materials until it asks for its own instances.
		internal override void OnCopiedFrom(Component original) {
			mShared = (Material[])mShared.Clone();
			mOwned = new bool[mShared.Length];
		}
	}

	public class MeshRenderer : Renderer {}

	public class SkinnedMeshRenderer : Renderer {}

	public class Mesh : Object {
		Vector3[] mVertices = new Vector3[0];
		Vector3[] mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0];
		int[][] mTriangles = { new int[0] };
		internal Bounds bounds;

		public Mesh() {}

		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = (Vector2[])value.Clone(); } }

		public int subMeshCount {
			get { return mTriangles.Length; }
			set {
				int old = mTriangles.Length;
				Array.Resize(ref mTriangles, value);
				for (int i = old; i < value; i++) mTriangles[i] = new int[0];
			}
		}

		public void SetTriangles(int[] triangles, int submesh) {
			if (submesh < 0 || submesh >= mTriangles.Length) {
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			// Indices are not checked against the vertex count in this stub, unlike Unity, which
			// logs an error for out-of-range indices.
			mTriangles[submesh] = (int[])triangles.Clone();
		}

		public void RecalculateBounds() {
			if (mVertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = mVertices[0], max = mVertices[0];
			foreach (Vector3 v in mVertices) {
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) / 2f, max - min);
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh { get; set; }
	}
}

// Stand-in for the Unity engine: meshes, renderers and materials, as data only; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			set { sharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		public int vertexCount
		{
			get { return vertices.Length; }
		}

		/// <summary>
		/// The vertices of each instance's mesh, moved by that instance's matrix, one after another.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			vertices = combine.SelectMany(instance => instance.mesh.vertices.Select(instance.transform.MultiplyPoint)).ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	/// <summary>
	/// With no rotation in the stand-in, a transform's matrix is a scale followed by a move.
	/// </summary>
	public struct Matrix4x4
	{
		readonly Vector3 scale;
		readonly Vector3 translation;

		internal Matrix4x4(Vector3 scale, Vector3 translation)
		{
			this.scale = scale;
			this.translation = translation;
		}

		internal Vector3 MultiplyPoint(Vector3 point)
		{
			return new Vector3(point.x * scale.x + translation.x, point.y * scale.y + translation.y, point.z * scale.z + translation.z);
		}
	}
}

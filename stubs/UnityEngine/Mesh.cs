// Stand-in for the Unity engine: meshes, renderers and materials, as data only; nothing is drawn.
using System.Collections.Generic;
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

	/// <summary>
	/// Vertices, and for each submesh the vertex indices of its triangles.
	/// </summary>
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		readonly List<int[]> subMeshTriangles = new List<int[]>();

		public int vertexCount
		{
			get { return vertices.Length; }
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			while (subMeshTriangles.Count <= submesh)
				subMeshTriangles.Add(new int[0]);
			subMeshTriangles[submesh] = triangles;
		}

		public int[] GetTriangles(int submesh)
		{
			return submesh < subMeshTriangles.Count ? subMeshTriangles[submesh] : new int[0];
		}

		/// <summary>
		/// The vertices of each instance's mesh, moved by that instance's matrix, one after another,
		/// and one submesh of the triangles of each instance's subMeshIndex.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			vertices = combine.SelectMany(instance => instance.mesh.vertices.Select(instance.transform.MultiplyPoint)).ToArray();
			List<int> triangles = new List<int>();
			int vertexOffset = 0;
			foreach (CombineInstance instance in combine)
			{
				triangles.AddRange(instance.mesh.GetTriangles(instance.subMeshIndex).Select(index => index + vertexOffset));
				vertexOffset += instance.mesh.vertexCount;
			}
			subMeshTriangles.Clear();
			SetTriangles(triangles.ToArray(), 0);
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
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

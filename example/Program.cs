using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Plays the engine's part for the three components: builds one scene on the stand-in, calls
/// them as the engine and a user's script would, and prints what they did.
/// </summary>
public static class Example
{
	/// <summary>
	/// x, y and z are world coordinates: the position is set first, and setting parent in the stub
	/// keeps the world position.
	/// </summary>
	public static GameObject Add(string name, GameObject parent, float x, float y, float z)
	{
		GameObject gameObject = new GameObject();
		gameObject.name = name;
		gameObject.transform.position = new Vector3(x, y, z);
		if (parent != null)
			gameObject.transform.parent = parent.transform;
		return gameObject;
	}

	/// <summary>
	/// The mesh holds vertexCount copies of (1, 1, 0) and no triangles, and the renderer gets one
	/// material named by material.
	/// </summary>
	public static GameObject AddMesh(string name, GameObject parent, string material, int vertexCount, float x)
	{
		GameObject gameObject = Add(name, parent, x, 0, 0);
		Mesh mesh = new Mesh();
		mesh.vertices = Enumerable.Repeat(new Vector3(1, 1, 0), vertexCount).ToArray();
		gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		Material sharedMaterial = new Material();
		sharedMaterial.name = material;
		gameObject.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { sharedMaterial };
		return gameObject;
	}

	/// <summary>
	/// In the stub, the collider is a box of size (width, 2, 2) around (x, 0, z); for example,
	/// width 6 at x = 6 spans x from 3 to 9.
	/// </summary>
	public static GameObject AddBox(string name, float x, float z, float width, string tag)
	{
		GameObject box = Add(name, null, x, 0, z);
		box.transform.localScale = new Vector3(width, 2, 2);
		box.AddComponent<Collider>();
		box.AddComponent<MeshRenderer>();
		box.tag = tag;
		return box;
	}

	public static void Main()
	{
		GameObject camera = Add("Camera", null, 0, 0, 0);
		// The stub's Camera.main looks for this tag.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		GameObject props = Add("Props", null, 0, 0, 0);
		CombineMesh combineMesh = props.AddComponent<CombineMesh>();
		GameObject[] sources =
		{
			AddMesh("Crate A", props, "Wood", 4, 0),
			AddMesh("Crate B", props, "Wood", 4, 5),
			AddMesh("Rock", props, "Stone", 4, 10),
			AddMesh("Crate (renderer off)", props, "Wood", 4, 15)
		};
		// Combine_LeavesOutAChildWhoseRendererIsOff expects a child like this to be skipped and
		// left active, so it should still be listed below.
		sources[3].GetComponent<MeshRenderer>().enabled = false;

		combineMesh.Combine();
		Console.WriteLine("Combine: " + string.Join(", ", combineMesh.CombinedObjects.Select(o => o.name + " (" + o.GetComponent<MeshFilter>().sharedMesh.vertexCount + " vertices)")));
		Console.WriteLine("  active sources: " + string.Join(", ", sources.Where(o => o.activeSelf).Select(o => o.name)));
		combineMesh.UnCombine();
		// The stub's GetComponentsInChildren skips inactive objects, so only active merged
		// children are counted.
		Console.WriteLine("UnCombine: merged children left: " + props.GetComponentsInChildren<MeshFilter>().Count(f => f.gameObject.name.StartsWith("_Combined")));
		Console.WriteLine("  active sources: " + string.Join(", ", sources.Where(o => o.activeSelf).Select(o => o.name)));

		GameObject tree = Add("Tree", null, 0, 0, 50);
		tree.AddComponent<LevelOfDetail>().cullMesh = true;
		GameObject[] models = { Add("Tree_LOD2", tree, 0, 0, 50), Add("Tree_LOD0", tree, 0, 0, 50), Add("Tree_LOD1", tree, 0, 0, 50) };

		AddBox("Box at z=20", 0, 20, 2, "MOT");
		// The wall lies on the line from the origin to the box at x = 10, z = 25: at z = 15 that
		// line is at x = 6, the wall's centre.
		AddBox("Wall", 6, 15, 6, "Untagged");
		AddBox("Box at z=25 past the wall", 10, 25, 2, "MOT");
		// This box is behind the camera at z = 0, since the stub camera looks along +Z, but in
		// front of it from z = -150 on.
		AddBox("Box at z=-20", 0, -20, 2, "MOT");
		camera.AddComponent<Occlusion>();

		// From the tree at z = 50, these positions give distances of 50, 200, 400 and 600.
		foreach (float cameraZ in new float[] { 0, -150, -350, -550 })
		{
			camera.transform.position = new Vector3(0, 0, cameraZ);
			// The first frame calls Start on LevelOfDetail and Occlusion. Every frame advances the
			// clock by one second and resumes the routines that are due.
			Scene.PlayFrame(1);
			Console.WriteLine("Camera at z=" + cameraZ + ", " + Vector3.Distance(camera.transform.position, tree.transform.position) + " from the tree: LevelOfDetail shows [" + string.Join(", ", models.Where(o => o.activeSelf).Select(o => o.name)) + "]");
			Console.WriteLine("  renderers on: " + string.Join(", ", GameObject.FindGameObjectsWithTag("MOT").Where(o => o.GetComponent<MeshRenderer>().enabled).Select(o => o.name)));
		}
	}
}

/*
 * Tests CombineMesh on a Props object built with Example's helpers. Each test adds mesh children
 * under Props, calls Combine and checks CombinedObjects: the names, vertex counts, triangles,
 * positions and parents, and whether the sources are still active. SceneTest's constructor runs
 * before this class's constructor, so every test starts from a cleared scene that holds only the
 * camera.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class CombineMeshTests : SceneTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own Props.
	/// </summary>
	readonly GameObject props;

	public CombineMeshTests()
	{
		props = Example.Add("Props", null, 0, 0, 0);
	}

	static string[] Merged(CombineMesh combineMesh)
	{
		// Gives entries such as "_Combined Mesh [Wood]_0:9".
		return combineMesh.CombinedObjects.Select(o => o.name + ":" + o.GetComponent<MeshFilter>().sharedMesh.vertexCount).ToArray();
	}

	[Fact]
	public void Combine_MergesEnabledChildrenPerMaterialAndTurnsThemOff()
	{
		CombineMesh combineMesh = props.AddComponent<CombineMesh>();
		GameObject crate = Example.AddMesh("Crate", props, "Wood", 4, 10);
		crate.transform.localScale = new Vector3(2, 2, 2);
		GameObject[] sources = { crate, Example.AddMesh("Rock", props, "Stone", 3, 0), Example.AddMesh("Plank", props, "Wood", 5, 0) };

		combineMesh.Combine();

		// Wood merges Crate and Plank, 4 + 5 = 9 vertices, and Stone holds Rock's 3; Wood is
		// expected first.
		Assert.Equal(new[] { "_Combined Mesh [Wood]_0:9", "_Combined Mesh [Stone]_0:3" }, Merged(combineMesh));
		// Crate's vertex (1, 1, 0) at scale 2 and position (10, 0, 0) goes to (1·2 + 10, 1·2, 0) =
		// (12, 2, 0).
		Assert.Equal(new Vector3(12, 2, 0), combineMesh.CombinedObjects[0].GetComponent<MeshFilter>().sharedMesh.vertices[0]);
		Assert.All(combineMesh.CombinedObjects, o => Assert.Same(props.transform, o.transform.parent));
		Assert.All(sources, o => Assert.False(o.activeSelf));
	}

	[Fact]
	public void UnCombine_TurnsSourcesBackOnAndDestroysMergedChildren()
	{
		CombineMesh combineMesh = props.AddComponent<CombineMesh>();
		GameObject crate = Example.AddMesh("Crate", props, "Wood", 4, 0);
		combineMesh.DisableObjectsRenderer = true;
		combineMesh.Combine();
		GameObject merged = combineMesh.CombinedObjects[0];

		combineMesh.UnCombine();

		Assert.True(crate.activeSelf);
		Assert.True(crate.GetComponent<MeshRenderer>().enabled);
		// This uses the stub's implicit bool, which is false once the object is destroyed.
		Assert.False(merged);
		Assert.Empty(combineMesh.CombinedObjects);
		// The list starts with Props' own components, so a match means no merged child is left and
		// Crate is active again.
		Assert.Equal(new[] { crate.GetComponent<MeshFilter>() }, props.GetComponentsInChildren<MeshFilter>());
	}

	[Fact]
	public void Combine_SlicesAMaterialPastMaxVertices()
	{
		CombineMesh combineMesh = props.AddComponent<CombineMesh>();
		Example.AddMesh("Cliff", props, "Stone", 60000, 0);
		Example.AddMesh("Hill", props, "Stone", 60000, 0);
		Example.AddMesh("Rock", props, "Stone", 100, 0);
		Example.AddMesh("Pebble", props, "Stone", 100, 0);

		combineMesh.Combine();

		// Cliff alone fills slice 0, while Hill, Rock and Pebble make 60000 + 100 + 100 = 60200 in
		// slice 1.
		Assert.Equal(new[] { "_Combined Mesh [Stone]_0:60000", "_Combined Mesh [Stone]_1:60200" }, Merged(combineMesh));
	}

	[Fact]
	public void Combine_MergesTheSubmeshThatEachMaterialDraws()
	{
		CombineMesh combineMesh = props.AddComponent<CombineMesh>();
		GameObject table = Example.AddMesh("Table", props, "Wood", 6, 0);
		MeshRenderer renderer = table.GetComponent<MeshRenderer>();
		// Submesh 0 (triangles 0, 1, 2) is drawn in Wood and submesh 1 (triangles 3, 4, 5) in
		// Stone.
		renderer.sharedMaterials = new Material[] { renderer.sharedMaterials[0], new Material { name = "Stone" } };
		table.GetComponent<MeshFilter>().sharedMesh.SetTriangles(new[] { 0, 1, 2 }, 0);
		table.GetComponent<MeshFilter>().sharedMesh.SetTriangles(new[] { 3, 4, 5 }, 1);

		combineMesh.Combine();

		GameObject stone = combineMesh.CombinedObjects[1];
		Assert.Equal("_Combined Mesh [Stone]_0", stone.name);
		Assert.Equal(new[] { "Stone" }, stone.GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name));
		// Table is the only source, so the Stone triangles keep their indices 3, 4, 5.
		Assert.Equal(new[] { 3, 4, 5 }, stone.GetComponent<MeshFilter>().sharedMesh.GetTriangles(0));
	}

	[Fact]
	public void Combine_LeavesOutAChildWhoseRendererIsOff()
	{
		CombineMesh combineMesh = props.AddComponent<CombineMesh>();
		Example.AddMesh("Crate", props, "Wood", 4, 0);
		GameObject hidden = Example.AddMesh("Hidden", props, "Wood", 6, 0);
		hidden.GetComponent<MeshRenderer>().enabled = false;

		combineMesh.Combine();

		// Hidden's 6 vertices are left out, which leaves only Crate's 4.
		Assert.Equal(new[] { "_Combined Mesh [Wood]_0:4" }, Merged(combineMesh));
		Assert.True(hidden.activeSelf);
	}
}

/*
 * Tests LevelOfDetail on a tree at the origin. The tree's models are added as children before the
 * component, and the camera is moved to z = -distance for one frame. The test then reads the names
 * of the active models.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class LevelOfDetailTests : SceneTest
{
	readonly GameObject tree;
	GameObject[] models;

	public LevelOfDetailTests()
	{
		tree = Example.Add("Tree", null, 0, 0, 0);
	}

	LevelOfDetail AddLevelOfDetail(params string[] modelNames)
	{
		models = modelNames.Select(modelName => Example.Add(modelName, tree, 0, 0, 0)).ToArray();
		return tree.AddComponent<LevelOfDetail>();
	}

	string Shown(float cameraDistance)
	{
		camera.transform.position = new Vector3(0, 0, -cameraDistance);
		Scene.PlayFrame(1);
		return string.Join(",", models.Where(o => o.activeSelf).Select(o => o.name));
	}

	[Fact]
	public void LevelOfDetail_ShowsTheModelThatFitsTheCameraDistance()
	{
		// The names are given out of order; the expected results follow their sorted order from
		// near to far: 0_high, a_mid, b_low.
		LevelOfDetail levelOfDetail = AddLevelOfDetail("b_low", "0_high", "a_mid");

		Assert.Equal("0_high", Shown(50));
		Assert.Equal("a_mid", Shown(200));
		levelOfDetail.CheckInterval = 5;
		Assert.Equal("b_low", Shown(400));
		// With one-second frames, the shown model is expected to stay b_low after the camera comes
		// back to 50.
		Assert.Equal("b_low", Shown(50));
	}

	[Fact]
	public void LevelOfDetail_PastDist3HidesEveryModelOnlyWithCullMesh()
	{
		LevelOfDetail levelOfDetail = AddLevelOfDetail("Lod0", "Lod1", "Lod2");
		// Bark is a grandchild and is not in models, so Shown ignores it.
		Example.Add("Bark", models[1], 0, 0, 0);

		Assert.Equal("Lod2", Shown(600));
		levelOfDetail.cullMesh = true;
		Assert.Equal("", Shown(600));
	}

	[Fact]
	public void LevelOfDetail_WithTwoModelsKeepsTheCoarserShownPastDist2()
	{
		// With only two models, Lod1 is expected to stay shown even at 600.
		AddLevelOfDetail("Lod1", "Lod0");

		Assert.Equal("Lod0", Shown(50));
		Assert.Equal("Lod1", Shown(400));
		Assert.Equal("Lod1", Shown(600));
	}
}

using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share the stand-in's one scene, so they run one at a time and each starts from an
/// empty scene.
/// </summary>
public abstract class SceneTest
{
	protected GameObject camera;

	protected SceneTest()
	{
		Scene.Clear();
		camera = Example.Add("Camera", null, 0, 0, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
	}
}

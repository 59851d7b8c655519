/*
 * Tests Occlusion on boxes tagged MOT. The component sits on its own object, and the camera looks
 * along +Z. After each frame, a box's MeshRenderer.enabled shows whether Occlusion showed it.
 * Script is an empty MonoBehaviour whose enabled flag shows whether scripts were turned off.
 */
using UnityEngine;
using Xunit;

public class OcclusionTests : SceneTest
{
	class Script : MonoBehaviour
	{
	}

	static bool Shown(GameObject box)
	{
		return box.GetComponent<MeshRenderer>().enabled;
	}

	[Fact]
	public void Occlusion_ShowsATaggedObjectOnlyWhileTheCameraSeesIt()
	{
		GameObject box = Example.AddBox("Box", 0, 20, 2, "MOT");
		Example.Add("Occlusion", null, 0, 0, 0).AddComponent<Occlusion>();
		// At z = 30, the box at z = 20 is behind the camera.
		camera.transform.position = new Vector3(0, 0, 30);

		Scene.PlayFrame(0.01f);
		Assert.False(Shown(box));

		camera.transform.position = new Vector3(0, 0, 0);
		Scene.PlayFrame(0.01f);
		Assert.False(Shown(box));
		// The box is expected to appear only after a further 0.04 s, 0.05 s in all since the
		// camera moved.
		Scene.PlayFrame(0.04f);
		Assert.True(Shown(box));
	}

	[Fact]
	public void Occlusion_HidesATaggedObjectBehindAWall()
	{
		GameObject hidden = Example.AddBox("Hidden", 10, 25, 2, "MOT");
		GameObject wall = Example.AddBox("Wall", 6, 15, 6, "Untagged");
		GameObject beside = Example.AddBox("Beside", -10, 25, 2, "MOT");
		Example.Add("Occlusion", null, 0, 0, 0).AddComponent<Occlusion>();

		Scene.PlayFrame(1);

		Assert.False(Shown(hidden));
		Assert.True(Shown(wall));
		Assert.True(Shown(beside));
	}

	[Fact]
	public void Occlusion_DistanceOptionsTurnScriptsAndRigidbodiesOffAndOn()
	{
		GameObject box = Example.AddBox("Box", 0, 100, 2, "MOT");
		Script script = box.AddComponent<Script>();
		Rigidbody rigidbody = box.AddComponent<Rigidbody>();
		Occlusion occlusion = Example.Add("Occlusion", null, 0, 0, 0).AddComponent<Occlusion>();
		// The box is 100 from the camera at the origin, beyond these 50-unit limits.
		occlusion.HideGameobjectDistance = 50;
		occlusion.DisableScriptsDistance = 50;
		occlusion.DisableRigidbodyDistance = 50;

		Scene.PlayFrame(1);
		Assert.False(Shown(box));
		Assert.False(script.enabled);
		Assert.True(rigidbody.isKinematic);

		// At z = 60, the box is 40 away, inside the limits.
		camera.transform.position = new Vector3(0, 0, 60);
		Scene.PlayFrame(1);
		Assert.True(Shown(box));
		Assert.True(script.enabled);
		Assert.False(rigidbody.isKinematic);

		occlusion.DisableScriptsWhenNotVisible = true;
		occlusion.DisableRigidbodyWhenNotVisible = true;
		camera.transform.position = new Vector3(0, 0, 0);
		Scene.PlayFrame(1);
		Assert.False(Shown(box));
		Assert.False(script.enabled);
		Assert.True(rigidbody.isKinematic);
	}

	[Fact]
	public void Occlusion_GoesOnAfterATaggedObjectIsDestroyed()
	{
		GameObject destroyed = Example.AddBox("Destroyed", -4, 20, 2, "MOT");
		GameObject box = Example.AddBox("Box", 4, 20, 2, "MOT");
		Example.Add("Occlusion", null, 0, 0, 0).AddComponent<Occlusion>();
		Scene.PlayFrame(1);

		// The stub removes the object from the scene and makes its transform throw. The test
		// expects Occlusion to keep working: after the move, Box is behind the camera and should
		// be hidden.
		Object.DestroyImmediate(destroyed);
		camera.transform.position = new Vector3(0, 0, 30);
		Scene.PlayFrame(1);

		Assert.False(Shown(box));
	}
}

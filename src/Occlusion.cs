/*
 * Hides or shows objects tagged MOT, and can switch their scripts and rigidbodies, depending on
 * camera distance and on whether the main camera can see them. Start collects the tagged objects
 * once and, if any exist, runs CheckOcclusion every 1 / checkInterval seconds. Each pass applies
 * the distance limits, then, for objects with a collider, tests the view frustum and calls
 * detectObject, whose raycasts decide the result passed to isVisible. The fields width, height,
 * depth, hit and direction are scratch state that detectObject and launchRayCasts share, and
 * distance is set per object by CheckOcclusion for isVisible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("[MOT]/Add Occlusion")]
public class Occlusion : MonoBehaviour
{

	[TextArea(2, 4)]
	public string HowToUseIt = "Add this script to an empty GameObject or the Camera. Create and Add the Tag 'MOT' to the GameObjects you want to process with this script";

	[Header("Select this option to apply Occlusion on the scene")]
	public bool occlusion = true;
	/// <summary>
	/// Only values below this drive detectObject's loop: 2 runs just the 13-ray pass, 3 adds a
	/// 4-ray pass from origins shifted by 2, and 4 adds a further pass shifted by 3.
	/// </summary>
	[Header("The higher Accuracy the better detection of the GameObjects for Occlusion")]
	[Range(2, 4)]
	public int accuracyOcclusion = 2;

	[Header("Make the GameObjects not visible if the distance is higher. (-1 to disable the option)")]
	public float HideGameobjectDistance = -1;

	[TextArea(2, 4)]
	[Header("Disable Scripts by visibility and/or distance")]
	public string DisableScripts = "If there are things that need to be only done when the GameObject is visible, use this option to disable all the scripts of the Gameobjects that are not visible, it will enable them just when they are visible";
	[Header("Disable Scripts by visibility")]
	public bool DisableScriptsWhenNotVisible;
	[Header("Disable Scripts by distance. (-1 to disable the option)")]
	public float DisableScriptsDistance = -1;

	[TextArea(2, 4)]
	[Header("Disable RigidBody by visibility and/or distance")]
	public string DisableRigidbodies = "Each rigidbody takes computation, this option disables the RigidBody of the Gameobjects that are not visible, it will enable them just when they are visible";
	[Header("Disable RigidBody by visibility")]
	public bool DisableRigidbodyWhenNotVisible;
	[Header("Disable RigidBody by distance. (-1 to disable the option)")]
	public float DisableRigidbodyDistance = -1;

	[Header("Number of times per second to check for changes")]
	public float checkInterval = 20;

	[HideInInspector]
	public GameObject[] props;

	RaycastHit hit;
	Vector3 direction;

	Camera cam;

	Plane[] planes;

	float width;
	float height;
	float depth;

	bool isHit;
	float distance;

	IEnumerator Start()
	{
		cam = Camera.main;
		// The tagged set is read once, so objects tagged or spawned later are never processed.
		props = GameObject.FindGameObjectsWithTag("MOT");
		if (props.Length > 0)
		{
			while (true)
			{
				CheckOcclusion();
				// checkInterval counts checks per second, so 20 waits 1 / 20 = 0.05 seconds
				// between passes.
				yield return new WaitForSeconds(1 / checkInterval);
			}
		}else{
			Debug.Log ("[MOT] There are no GameObjects with the Tag 'MOT' on the scene. ");
		}
	}

	void CheckOcclusion()
	{
		planes = GeometryUtility.CalculateFrustumPlanes(cam);

		for (int i = 0; i < props.Length; i++)
		{
			// An object destroyed during play stays in props and is skipped.
			if (!props[i])
				continue;
			distance = Vector3.Distance(cam.transform.position, props[i].transform.position);

			// A limit counts only when it is above -1, so any value at or below -1 turns it off.
			// For each active limit exactly one of the two tests below holds, and a limit of 0
			// keeps the feature off at every distance.
			if (HideGameobjectDistance > -1 && distance >= HideGameobjectDistance)
			{
				rendererEnabled(props[i], false);
			}
			// The script and rigidbody limits act here even when the matching visibility flags are
			// off.
			if (DisableScriptsDistance > -1 && distance >= DisableScriptsDistance)
				scriptsEnabled(props[i], false);
			if (DisableRigidbodyDistance > -1 && distance >= DisableRigidbodyDistance)
				rigidbodyEnabled(props[i], false);

			if (HideGameobjectDistance > -1 && distance < HideGameobjectDistance)
			{
				rendererEnabled(props[i], true);
			}
			if (DisableScriptsDistance > -1 && distance < DisableScriptsDistance)
				scriptsEnabled(props[i], true);
			if ( DisableRigidbodyDistance > -1 && distance < DisableRigidbodyDistance)
				rigidbodyEnabled(props[i], true);


			// The occlusion pass runs after the distance checks and only turns on what they leave
			// on, so an object is shown only while it is both near enough and in sight.
			if (props[i].GetComponent<Collider>() && occlusion)
			{
				// TestPlanesAABB uses the collider's world bounds, so an object outside the view
				// is treated as not visible without any raycasts.
				if (GeometryUtility.TestPlanesAABB(planes, props[i].GetComponent<Collider>().bounds))
				{
					isHit = detectObject(props[i]);
					if (isHit)
						isVisible(props[i], true);
					else
						isVisible(props[i], false);
				}
				else {
					isVisible(props[i], false);
				}
			} else if (!props[i].GetComponent<Collider>())
			{
				Debug.Log ("[MOT] GameObject "+props[i].name+" doesn't have a collider. The collider is needed for the occlusion");
			}
		}
	}

	/// <summary>
	/// The distance limits are read from distance, which CheckOcclusion sets for go beforehand.
	/// </summary>
	public void isVisible(GameObject go, bool visible)
	{
		rendererEnabled(go, visible && !(HideGameobjectDistance > -1 && distance >= HideGameobjectDistance));
		// The renderer is always set. Scripts and rigidbodies are set here only when their
		// visibility flag is on; otherwise only the distance pass touches them.
		if (DisableScriptsWhenNotVisible)
			scriptsEnabled(go, visible && !(DisableScriptsDistance > -1 && distance >= DisableScriptsDistance));
		if (DisableRigidbodyWhenNotVisible)
			rigidbodyEnabled(go, visible && !(DisableRigidbodyDistance > -1 && distance >= DisableRigidbodyDistance));
	}

	public void scriptsEnabled(GameObject go, bool enable)
	{
		// Every MonoBehaviour on go and its active descendants is set the same way, so enabling
		// also turns on scripts that were off beforehand.
		MonoBehaviour[] scripts = go.GetComponentsInChildren<MonoBehaviour>();
		foreach (MonoBehaviour script in scripts)
		{
			script.enabled = enable;
		}
	}

	public void rigidbodyEnabled(GameObject go, bool enable)
	{
		Rigidbody[] rbs = go.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rbs)
		{
			// Disabling means making a body kinematic. Enabling sets isKinematic to false for
			// every body, including ones that started kinematic.
			rb.isKinematic = (!enable);
		}
	}

	public void rendererEnabled(GameObject go, bool enable)
	{
		Renderer[] rends = go.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in rends)
		{
			rend.enabled = enable;
		}
	}

	/// <summary>
	/// i is the pass number from detectObject. Pass 1 casts from the camera to go's position and to
	/// 12 points inset 0.1 from the box edges; pass 2 and up cast 4 rays from origins shifted i
	/// units along world x.
	/// </summary>
	public bool launchRayCasts(GameObject go, int i)
	{
		if (i < 2)
		{
			direction = go.transform.position - cam.transform.position;
			// A ray counts only when the nearest hit's transform is go, so another collider in
			// front blocks it and the next point is tried.
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			// Points are placed around go's transform position using the collider bounds size, not
			// the bounds centre: bottom and top, each with x at min or max and z at min, max or
			// the position.
			direction = new Vector3(go.transform.position.x - width / 2 + .1f, go.transform.position.y - height / 2 + .1f, go.transform.position.z - depth / 2 + .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x - width / 2 + .1f, go.transform.position.y - height / 2 + .1f, go.transform.position.z + depth / 2 - .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x - width / 2 + .1f, go.transform.position.y - height / 2 + .1f, go.transform.position.z) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / 2 - .1f, go.transform.position.y - height / 2 + .1f, go.transform.position.z - depth / 2 + .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / 2 - .1f, go.transform.position.y - height / 2 + .1f, go.transform.position.z + depth / 2 - .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / 2 - .1f, go.transform.position.y - height / 2 + .1f, go.transform.position.z + depth / 2) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x - width / 2 + .1f, go.transform.position.y + height / 2 - .1f, go.transform.position.z - depth / 2 + .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x - width / 2 + .1f, go.transform.position.y + height / 2 - .1f, go.transform.position.z + depth / 2 - .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x - width / 2 + .1f, go.transform.position.y + height / 2 - .1f, go.transform.position.z) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / 2 - .1f, go.transform.position.y + height / 2 - .1f, go.transform.position.z - depth / 2 + .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / 2 - .1f, go.transform.position.y + height / 2 - .1f, go.transform.position.z + depth / 2 - .1f) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / 2 - .1f, go.transform.position.y + height / 2 - .1f, go.transform.position.z) - cam.transform.position;
			if (Physics.Raycast (cam.transform.position, direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

		}else{
			// Target offsets shrink with i. For width 4, pass 2 aims at x offsets of 2 - 0.1 = 1.9
			// and pass 3 at 4 / 3 - 0.1, about 1.23, while z stays at go's position.
			direction = new Vector3(go.transform.position.x - width / i + .1f, go.transform.position.y - height / i + .1f, go.transform.position.z) - new Vector3(Camera.main.transform.position.x - i, Camera.main.transform.position.y, Camera.main.transform.position.z);
			if (Physics.Raycast (new Vector3(Camera.main.transform.position.x - i, Camera.main.transform.position.y , Camera.main.transform.position.z), direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / i - .1f, go.transform.position.y - height / i + .1f, go.transform.position.z) - new Vector3(Camera.main.transform.position.x + i, Camera.main.transform.position.y, Camera.main.transform.position.z);
			if (Physics.Raycast (new Vector3(Camera.main.transform.position.x + i, Camera.main.transform.position.y , Camera.main.transform.position.z), direction, out hit))
				if (hit.transform.gameObject == go)
					return true;
			
			direction = new Vector3(go.transform.position.x - width / i + .1f, go.transform.position.y + height / i - .1f, go.transform.position.z) - new Vector3(Camera.main.transform.position.x - i, Camera.main.transform.position.y, Camera.main.transform.position.z);
			if (Physics.Raycast (new Vector3(Camera.main.transform.position.x - i, Camera.main.transform.position.y , Camera.main.transform.position.z), direction, out hit))
				if (hit.transform.gameObject == go)
					return true;

			direction = new Vector3(go.transform.position.x + width / i - .1f, go.transform.position.y + height / i - .1f, go.transform.position.z) - new Vector3(Camera.main.transform.position.x + i, Camera.main.transform.position.y, Camera.main.transform.position.z);
			if (Physics.Raycast (new Vector3(Camera.main.transform.position.x + i, Camera.main.transform.position.y , Camera.main.transform.position.z), direction, out hit))
				if (hit.transform.gameObject == go)
					return true;
		}
		return false;
	}

	public bool detectObject(GameObject go)
	{				
		// These sizes come from the collider's world axis-aligned bounds and must be set before
		// launchRayCasts, which reads them from the fields.
		width = go.GetComponent<Collider>().bounds.size.x;
		height = go.GetComponent<Collider>().bounds.size.y;
		depth = go.GetComponent<Collider>().bounds.size.z;
		bool visible = false;
		int i = 1;
		// Passes stop at the first one that sees go. With accuracyOcclusion 4, at most 13 + 4 + 4
		// = 21 rays are cast.
		while (!visible && i < accuracyOcclusion)
		{
			visible = launchRayCasts(go, i);
			i++;
		}

		return visible;
	}
}

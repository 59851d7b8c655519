/*
 * Merges the meshes under this object into fewer meshes, one set per material name, and can undo
 * it. Combine asks FindEnabledMeshes for the active, rendered child meshes grouped by material
 * name. It cuts each group into vertex-capped slices, bakes each slice into a new child object,
 * then hides the sources through Disable. The sources and the new objects are kept in objectsUsed
 * and CombinedObjects, which UnCombine reads to show the sources again and destroy the new
 * objects, so UnCombine relies on a prior Combine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("[MOT]/Add Combine Mesh")]
public class CombineMesh : MonoBehaviour
{

	public bool DisableObjects = true;
	public bool DisableObjectsRenderer = false;

	public List<GameObject> CombinedObjects;
	/// <summary>
	/// Source objects of the last Combine. An object with several material slots is added once per
	/// slot, and Disable and EnableObjects simply repeat for it.
	/// </summary>
	List<GameObject> objectsUsed;
	const int MaxVertices = 65000;

	public void Combine()
	{
		// The list is only created when missing, so objects from an earlier Combine stay in it and
		// UnCombine destroys them together with the new ones.
		if (CombinedObjects == null)
		{
			CombinedObjects = new List<GameObject>();
		}

		objectsUsed = new List<GameObject>();
		Dictionary<string, List<MeshFilter>> materialToMeshFilters = FindEnabledMeshes();

		foreach (KeyValuePair<string, List<MeshFilter>> materialGroup in materialToMeshFilters)
		{

			int numberOfObjectsInGroup = materialGroup.Value.Count;

			// Objects are taken in order into a slice while its vertex total stays within
			// MaxVertices; a single mesh larger than that gets a slice of its own.
			int firstObjectInGroup = 0;

			for (int i = 0; firstObjectInGroup < numberOfObjectsInGroup; ++i)
			{
				int subGroupObjectCount = 0;
				int subGroupVertCount = 0;
				// With vertex counts 40000, 30000, 70000 and 10000, each neighbouring pair exceeds
				// 65000, so four slices of one mesh each are made. The subGroupObjectCount == 0
				// test lets the 70000 mesh in, so every pass takes at least one object and the
				// outer loop always advances.
				while (firstObjectInGroup + subGroupObjectCount < numberOfObjectsInGroup && (subGroupObjectCount == 0 || subGroupVertCount + materialGroup.Value[firstObjectInGroup + subGroupObjectCount].sharedMesh.vertexCount <= MaxVertices))
				{
					subGroupVertCount += materialGroup.Value[firstObjectInGroup + subGroupObjectCount].sharedMesh.vertexCount;
					subGroupObjectCount++;
				}

				GameObject myCombinedObject = null;
				CombinedObjects.Add(new GameObject());
				myCombinedObject = CombinedObjects.Last();
				myCombinedObject.AddComponent<MeshFilter>();
				myCombinedObject.AddComponent<MeshRenderer>();

				CombineInstance[] combine = new CombineInstance[subGroupObjectCount];

				for (int x = 0; x < subGroupObjectCount; x++)
				{

					Transform meshTransform = materialGroup.Value[firstObjectInGroup + x].transform;

					objectsUsed.Add(meshTransform.gameObject);

					// Each source gives the submesh that its renderer draws with this group's
					// material, and the last source's material is the one the combined renderer keeps.
					Material[] sourceMaterials = meshTransform.gameObject.GetComponent<MeshRenderer>().sharedMaterials;
					// FindIndex picks the first slot whose material name equals the group key, so
					// the submesh is matched by name, not by material reference.
					int subMeshIndex = System.Array.FindIndex(sourceMaterials, mat => mat != null && mat.name == materialGroup.Key);
					myCombinedObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { sourceMaterials[subMeshIndex] };

					combine[x] = new CombineInstance();
					combine[x].mesh = meshTransform.GetComponent<MeshFilter>().sharedMesh;
					combine[x].subMeshIndex = subMeshIndex;
					// localToWorldMatrix bakes each source into world space. The new object starts
					// at the origin and keeps that world placement when it is parented below, so
					// the result overlays the sources.
					combine[x].transform = meshTransform.localToWorldMatrix;
				}

				myCombinedObject.GetComponent<MeshFilter>().mesh = new Mesh();
				myCombinedObject.GetComponent<MeshFilter>().sharedMesh.CombineMeshes(combine);

				myCombinedObject.name = "_Combined Mesh [" + materialGroup.Key + "]_" + i;
				myCombinedObject.transform.parent = transform;
				firstObjectInGroup += subGroupObjectCount;
			}
		}

		Disable(objectsUsed);
	}

	public void UnCombine()
	{
		EnableObjects(objectsUsed);

		foreach (GameObject o in CombinedObjects)
		{
			DestroyImmediate(o);
		}
		CombinedObjects.Clear();

	}



	Dictionary<string, List<MeshFilter>> FindEnabledMeshes()
	{
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		Dictionary<string, List<MeshFilter>> materialToMesh = new Dictionary<string, List<MeshFilter>>();

		foreach (MeshFilter filter in filters)
		{
			MeshRenderer curRenderer = filter.GetComponent<MeshRenderer>();

			if (curRenderer != null && curRenderer.enabled == true)
			{
				foreach (Material mat in curRenderer.sharedMaterials)
				{
					// An empty material slot has no name to group by, so its submesh is left out.
					if (mat == null)
						continue;
					string matName = mat.name;
					if (materialToMesh.ContainsKey(matName))
					{
						materialToMesh[matName].Add(filter);
					}
					else
					{
						materialToMesh.Add(matName, new List<MeshFilter> { filter });
					}

				}

			}

		}

		return materialToMesh;

	}


	void EnableObjects(List<GameObject> gameObjects)
	{
		foreach (GameObject gameObj in gameObjects)
		{
			gameObj.SetActive(true);
			// Both the object and its renderer are turned on, whichever of them Disable switched
			// off.
			gameObj.GetComponent<Renderer>().enabled = true;
		}
	}

	void Disable(List<GameObject> gameObjects)
	{
		foreach (GameObject gameObj in gameObjects)
		{
			if (DisableObjectsRenderer)
				gameObj.GetComponent<Renderer>().enabled = false;

			if (DisableObjects)
				gameObj.SetActive(false);
		}
	}


}

/*
 * Switches between two or three child models of this object by camera distance. Start picks the
 * direct children, sorts them by name and stores the first three as lod0, lod1 and lod2, then
 * starts CheckLOD. Every CheckInterval seconds CheckLOD measures the distance to the main camera
 * and activates the one model for that band, or none when cullMesh is set and the camera is past
 * Dist3.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[AddComponentMenu("[MOT]/Add Level Of Detail")]
public class LevelOfDetail : MonoBehaviour
{

	[TextArea(2, 4)]
	public string HowToUseIt = "Add this script to an empty GameObject. Put 2 or 3 models inside it to use them as different levels of detail depending on the distance. The models will be assigned automatically in alphabetical order.";
	[TextArea(2, 4)]
	public string LevelsOfDetail = "The Levels of detail are assigned automatically in alphabetical order. You can rename them or use numbers in front of the names to sort it alphabetically as well. The model 'Lod0' is the closest with max detail and 'Lod2' has the minimum detail.";
	[TextArea(1, 3)]
	public string NumberOfLODS = "You can have up to 1 model and 2 lower levels of detail. It is ok to only have 1 lower level of detail, lod2 will simply be ignored.";

	GameObject  lod0;
	GameObject  lod1;
	GameObject  lod2;

	[Header("Check Interval in seconds")]
	public float CheckInterval = 1;
	[Range(0, 1000)]
	[Header("Between distance 0 and Dist1 --> Lod 0")]
	public float Dist1 = 100;
	[Range(0, 1000)]
	[Header("Between distance Dist1 and Dist2 --> Lod 1")]
	public float Dist2 = 300;
	[Header("Between distance Dist2 and Dist3 --> Lod 2")]
	[Range(0, 1000)]
	public float Dist3 = 500;

	[Header("if true, disables the gameobject if the distance is more than Dist3")]
	public bool cullMesh;

	float distance;

	Transform[] LODS;

	/// <summary>
	/// LODS holds this object and its direct children only, as a model's own parts are not LOD
	/// models, so fewer than 3 entries means there are fewer than two child models.
	/// </summary>
	void Start()
	{
		LODS = gameObject.GetComponentsInChildren<Transform>().Where(t => t == transform || t.parent == transform).ToArray();

		if (LODS.Length < 3)
		{
			Debug.LogWarning("[MOT] There is no LOD models. Attach this script to an empty game object and drag your LOD models inside");
		}else{
			Transform temp;

			// This object is moved to index 0 so the sort and the lod picks below only see
			// children.
			int lod0index = 0;
			while (LODS[lod0index].gameObject != gameObject)
			{
				lod0index++;
			}

			temp = LODS[0];
			LODS[0] = LODS[lod0index];
			LODS[lod0index] = temp;

			for (int i = 1; i < LODS.Length; i++)
			{

				for (int j = 1; j < LODS.Length; j++)
				{

					// An exchange sort over indices 1 and up: swapping whenever the name at j
					// sorts after the name at i leaves the children in ascending order. For
					// example, B, A, C becomes A, B, C.
					if (string.Compare(LODS[j].gameObject.name, LODS[i].gameObject.name) == 1)
					{
						temp = LODS[i];
						LODS[i] = LODS[j];
						LODS[j] = temp;
					}
				}
			}

			lod0 =LODS[1].gameObject ;
			lod1 = LODS[2].gameObject;
			// Entries past the fourth are ignored. With two children, lod2 stays null and the
			// checks below fall back to lod1.
			if (LODS.Length>3)
			{
				lod2 =LODS[3].gameObject;
			}

			StartCoroutine(CheckLOD());
		}

	}

	IEnumerator CheckLOD()
	{
		while (true)
		{
			distance = Vector3.Distance(Camera.main.transform.position, transform.position);
			// The bands assume Dist1 <= Dist2 <= Dist3, because the first matching branch wins.
			// With 100, 300 and 500, a distance of 250 shows lod1, and 600 shows lod2 unless
			// cullMesh hides all of them.
			if (distance <= Dist1)
			{
				lod0.SetActive(true);
				lod1.SetActive(false);
				if (lod2)
					lod2.SetActive(false);

			}
			else if (distance > Dist1 && distance <= Dist2)
			{
				lod0.SetActive(false);
				lod1.SetActive(true);
				if (lod2)
					lod2.SetActive(false);
			}
			else if (distance > Dist2  && distance <= Dist3)
			{
				lod0.SetActive(false);
				if (lod2)
				{
					lod2.SetActive(true);
					lod1.SetActive(false);
				}
				else {
					lod1.SetActive(true);
				}
			}
			else if (distance > Dist3)
			{
				if (cullMesh)
				{
					lod0.SetActive(false);
					lod1.SetActive(false);
					if (lod2)
						lod2.SetActive(false);
				}
				else {
					lod0.SetActive(false);
					if (lod2)
					{
						lod2.SetActive(true);
						lod1.SetActive(false);
					}
					else {
						lod1.SetActive(true);
					}
				}
			}
			// CheckInterval is read on each pass, so a change takes effect after the current wait.
			yield return new WaitForSeconds(CheckInterval);
		}
	}


	void OnGui() {
	}



}

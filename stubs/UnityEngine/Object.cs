// Stand-in for the Unity engine: objects, components and the hierarchy that src/ uses.
// Written from its callers in src/, not from the engine; no rotation and no rendering.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// False for null and for a destroyed object.
		/// </summary>
		public static implicit operator bool(Object obj)
		{
			return obj != null && !obj.destroyed;
		}

		/// <summary>
		/// A GameObject leaves its parent and the scene.
		/// </summary>
		public static void DestroyImmediate(Object obj)
		{
			GameObject gameObject = obj as GameObject;
			if (gameObject != null)
			{
				gameObject.transform.parent = null;
				Scene.objects.Remove(gameObject);
			}
			obj.destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return gameObject.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			Scene.Run(routine);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		readonly Transform ownTransform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject()
		{
			name = "New Game Object";
			ownTransform = AddComponent<Transform>();
			Scene.objects.Add(this);
		}

		/// <summary>
		/// Throws once the object is destroyed, as the engine does for a stale reference.
		/// </summary>
		public Transform transform
		{
			get
			{
				if (destroyed)
					throw new System.InvalidOperationException(name + " is destroyed");
				return ownTransform;
			}
		}

		internal bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// This object's components, then its children's depth-first; an inactive object and all
		/// below it are left out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			CollectActive(found);
			return found.ToArray();
		}

		void CollectActive<T>(List<T> found) where T : Component
		{
			if (!activeSelf)
				return;
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children)
			{
				child.gameObject.CollectActive(found);
			}
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Scene.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
		}
	}

	/// <summary>
	/// position is the world position; setting parent keeps it.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get { return new Matrix4x4(localScale, position); }
		}
	}
}

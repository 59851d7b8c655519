// Stand-in for the Unity engine: the main camera's view, box colliders, raycasts and rigidbodies.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Every camera looks along +Z from its position.
	/// </summary>
	public class Camera : Behaviour
	{
		internal const float FieldOfView = 60;
		internal const float Aspect = 16f / 9f;
		internal const float Near = 0.3f;
		internal const float Far = 1000;

		/// <summary>
		/// The enabled Camera of an active object tagged "MainCamera", else null.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject gameObject in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = gameObject.GetComponent<Camera>();
					if (camera != null && camera.enabled)
						return camera;
				}
				return null;
			}
		}
	}

	/// <summary>
	/// The points p with Dot(normal, p) + distance >= 0 lie on the plane's inner side.
	/// </summary>
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		internal Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal;
			distance = -Vector3.Dot(inNormal, inPoint);
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		internal Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}
	}

	public static class GeometryUtility
	{
		/// <summary>
		/// Left, right, bottom, top, near and far, normals inward.
		/// </summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 eye = camera.transform.position;
			float tanVertical = (float)Math.Tan(Camera.FieldOfView / 2 * Math.PI / 180);
			float tanHorizontal = tanVertical * Camera.Aspect;
			return new Plane[]
			{
				Side(eye, 1, 0, tanHorizontal),
				Side(eye, -1, 0, tanHorizontal),
				Side(eye, 0, 1, tanVertical),
				Side(eye, 0, -1, tanVertical),
				new Plane(new Vector3(0, 0, 1), new Vector3(eye.x, eye.y, eye.z + Camera.Near)),
				new Plane(new Vector3(0, 0, -1), new Vector3(eye.x, eye.y, eye.z + Camera.Far))
			};
		}

		static Plane Side(Vector3 eye, float x, float y, float tan)
		{
			float length = (float)Math.Sqrt(1 + tan * tan);
			return new Plane(new Vector3(x / length, y / length, tan / length), eye);
		}

		/// <summary>
		/// False when the box lies wholly outside one of the planes: even its corner furthest along
		/// the normal is on the outer side.
		/// </summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 corner = new Vector3(
					bounds.center.x + Math.Sign(plane.normal.x) * bounds.size.x / 2,
					bounds.center.y + Math.Sign(plane.normal.y) * bounds.size.y / 2,
					bounds.center.z + Math.Sign(plane.normal.z) * bounds.size.z / 2);
				if (Vector3.Dot(plane.normal, corner) + plane.distance < 0)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// A box of the object's localScale around its position, as the engine's cube has.
	/// </summary>
	public class Collider : Component
	{
		public Bounds bounds
		{
			get { return new Bounds(transform.position, transform.localScale); }
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest collider of an active object that the ray enters ahead of its origin, at any
		/// distance; a collider around the origin is not met.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach (GameObject gameObject in Scene.objects)
			{
				Collider collider = gameObject.GetComponent<Collider>();
				if (collider == null || !gameObject.activeInHierarchy)
					continue;
				Bounds box = collider.bounds;
				float enter = float.NegativeInfinity;
				float exit = float.PositiveInfinity;
				if (Slab(origin.x, direction.x, box.center.x, box.size.x, ref enter, ref exit)
					&& Slab(origin.y, direction.y, box.center.y, box.size.y, ref enter, ref exit)
					&& Slab(origin.z, direction.z, box.center.z, box.size.z, ref enter, ref exit)
					&& enter >= 0 && enter < nearest)
				{
					nearest = enter;
					hitInfo.transform = collider.transform;
				}
			}
			return hitInfo.transform != null;
		}

		/// <summary>
		/// Narrows [enter, exit], the stretch of the ray inside the box, to one axis's slab; false
		/// when nothing is left.
		/// </summary>
		static bool Slab(float origin, float direction, float center, float size, ref float enter, ref float exit)
		{
			float min = center - size / 2;
			float max = center + size / 2;
			if (direction == 0)
				return origin >= min && origin <= max;
			float first = (min - origin) / direction;
			float second = (max - origin) / direction;
			enter = Math.Max(enter, Math.Min(first, second));
			exit = Math.Min(exit, Math.Max(first, second));
			return enter <= exit;
		}
	}
}

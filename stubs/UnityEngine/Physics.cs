// Stand-in for Unity's Camera, colliders (ray tests only), Rigidbody and Physics settings, written for this project; no engine code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		float aspectSet;

		public float aspect
		{
			get { return aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; }
			set { aspectSet = value; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.All<Camera>())
				{
					if (c.enabled && c.go.activeInHierarchy && c.go.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		// The camera's own rotation decides which way screen right and up point in the world.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			Transform t = transform;
			float nx = pos.x / Screen.width * 2f - 1f, ny = pos.y / Screen.height * 2f - 1f;
			if (orthographic)
			{
				Vector3 o = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
				return new Ray(o + t.forward * nearClipPlane, t.forward);
			}
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			// A perspective ray here starts at the camera's position, while Unity's
			// ScreenPointToRay starts the ray on the near clip plane.
			return new Ray(t.position, t.forward + t.right * (nx * h * aspect) + t.up * (ny * h));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Transform t = transform;
			Vector3 d = world - t.position;
			float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
			float sx = orthographicSize * aspect, sy = orthographicSize;
			if (!orthographic)
			{
				sy = z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				sx = sy * aspect;
			}
			return new Vector3((x / sx + 1f) * 0.5f * Screen.width, (y / sy + 1f) * 0.5f * Screen.height, z);
		}
	}

	public class PhysicMaterial : Object
	{
		public float bounciness, dynamicFriction = 0.6f, staticFriction = 0.6f;

		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		public PhysicMaterial sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		// Tests the ray against this collider alone; a disabled or inactive collider is never hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || destroyed || !go.activeInHierarchy || !Cast(ray, out d) || d > maxDistance) return false;
			hitInfo.collider = this;
			hitInfo.distance = d;
			hitInfo.point = ray.GetPoint(d);
			// The normal here is just the reversed ray direction, while Unity reports the
			// collider's surface normal at the hit point.
			hitInfo.normal = -ray.direction;
			return true;
		}

		internal abstract bool Cast(Ray ray, out float distance);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Done in the box's own space, so position, rotation and scale are all honoured.
		internal override bool Cast(Ray ray, out float distance)
		{
			distance = 0;
			Transform t = transform;
			Vector3 s = t.lossyScale;
			if (s.x == 0 || s.y == 0 || s.z == 0) return false;
			Vector3 o = t.InverseTransformPoint(ray.origin) - center;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float h = (i == 0 ? size.x : i == 1 ? size.y : size.z) * 0.5f;
				if (Math.Abs(di) < 1e-9f)
				{
					if (oi < -h || oi > h) return false;
					continue;
				}
				float a = (-h - oi) / di, b = (h - oi) / di;
				if (a > b) { float x = a; a = b; b = x; }
				near = Math.Max(near, a);
				far = Math.Min(far, b);
			}
			if (near > far || far < 0) return false;
			distance = Math.Max(near, 0f);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool Cast(Ray ray, out float distance)
		{
			distance = 0;
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r, disc = b * b - c;
			if (disc < 0) return false;
			float sq = (float)Math.Sqrt(disc), t0 = -b - sq, t1 = -b + sq;
			if (t1 < 0) return false;
			distance = Math.Max(t0, 0f);
			return true;
		}
	}

	// No simulation: a body only keeps what is set on it.
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public void AddForce(Vector3 force)
		{
		}

		public void AddTorque(Vector3 torque)
		{
		}
	}

	public static class Physics
	{
		static readonly HashSet<long> ignored = new HashSet<long>();

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) ignored.Add(Key(collider1, collider2));
			else ignored.Remove(Key(collider1, collider2));
		}
	}
}

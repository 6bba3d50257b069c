// Unity engine stand-in: Collider and its box and sphere kinds, answering ray tests against their shapes; no physics runs.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// The world-space box around the shape; a plain collider is a point at its position.
		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Whether the ray meets this collider within maxDistance, and where; a disabled or inactive collider is never hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!m_Enabled || m_Destroyed || gameObject == null || !gameObject.activeInHierarchy)
			{
				return false;
			}
			if (!Intersect(ray, out hitInfo) || hitInfo.distance > maxDistance)
			{
				hitInfo = new RaycastHit();
				return false;
			}
			hitInfo.collider = this;
			return true;
		}

		internal virtual bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float d;
			if (!WorldBounds().IntersectRay(ray, out d))
			{
				return false;
			}
			hit.distance = d;
			hit.point = ray.GetPoint(d);
			// The normal is just the reversed ray direction. Unity reports the surface normal of
			// the face that was hit.
			hit.normal = -ray.direction;
			return true;
		}

		internal static Bounds TransformBounds(Matrix4x4 m, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds world = new Bounds(m.MultiplyPoint3x4(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
				world.Encapsulate(m.MultiplyPoint3x4(center + corner));
			}
			return world;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center;
		[SerializeField] internal Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Bounds WorldBounds()
		{
			return TransformBounds(transform.localToWorldMatrix, m_Center, m_Size);
		}

		// The ray is tested against the box in the collider's own space, so a rotated or scaled box is hit where it is.
		internal override bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 localOrigin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 localDir = toLocal.MultiplyVector(ray.direction);
			if (localDir.sqrMagnitude < 1e-20f)
			{
				return false;
			}
			Bounds box = new Bounds(m_Center, new Vector3(Mathf.Abs(m_Size.x), Mathf.Abs(m_Size.y), Mathf.Abs(m_Size.z)));
			float localDistance;
			if (!box.IntersectRay(new Ray(localOrigin, localDir), out localDistance))
			{
				return false;
			}
			Vector3 localPoint = localOrigin + localDir.normalized * localDistance;
			Vector3 point = transform.localToWorldMatrix.MultiplyPoint3x4(localPoint);
			hit.point = point;
			hit.distance = Vector3.Distance(ray.origin, point);
			// The box's normal is also the reversed ray direction, not the normal of the face that
			// was struck as in Unity.
			hit.normal = -ray.direction;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center;
		[SerializeField] internal float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		internal override Bounds WorldBounds()
		{
			float r = WorldRadius();
			return new Bounds(transform.TransformPoint(m_Center), new Vector3(2f * r, 2f * r, 2f * r));
		}

		internal override bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(m_Center);
			float r = WorldRadius();
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			if (disc < 0f)
			{
				return false;
			}
			float root = Mathf.Sqrt(disc);
			float t = -b - root;
			if (t < 0f)
			{
				t = -b + root;
			}
			if (t < 0f)
			{
				return false;
			}
			// A ray that starts inside the sphere counts as a hit at distance 0. In Unity, a ray
			// that begins inside a collider does not hit that collider.
			if (q <= 0f)
			{
				t = 0f;
			}
			hit.distance = t;
			hit.point = ray.GetPoint(t);
			hit.normal = t > 0f ? (hit.point - c).normalized : -ray.direction;
			return true;
		}
	}
}

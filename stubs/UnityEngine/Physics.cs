// Stand-in for UnityEngine.Physics, Ray and RaycastHit: a ray hits the object the host put under the mouse,
// when it is active and has an enabled collider.
namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public sealed class Physics
	{
		public static bool Raycast(Ray ray)
		{
			return RaycastAll(ray).Length > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(ray);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			Collider c = Engine.HitCollider(Input.hover);
			if (c == null)
				return new RaycastHit[0];
			var hit = new RaycastHit();
			hit.collider = c;
			float z = c.transform.position.z;
			hit.point = new Vector3(ray.origin.x, ray.origin.y, z);
			hit.distance = System.Math.Abs(z - ray.origin.z);
			return new RaycastHit[] { hit };
		}
	}
}

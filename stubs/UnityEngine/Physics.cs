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

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public sealed class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			Collider c = Engine.HitCollider(Input.hover);
			if (c == null)
				return new RaycastHit[0];
			var hit = new RaycastHit();
			hit.collider = c;
			return new RaycastHit[] { hit };
		}
	}
}

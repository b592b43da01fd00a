// Stand-in for the Unity engine's colliders: markers that make an object hittable by the
// pointer and by Physics raycasts while enabled.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider { }

	public class MeshCollider : Collider { }
}

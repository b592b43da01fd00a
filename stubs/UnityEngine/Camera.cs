// Stand-in for UnityEngine.Camera: an orthographic 1024x768 view, one world unit a pixel, centred on the camera.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public Rect rect { get; set; }
		public Rect pixelRect { get; set; }
		public Matrix4x4 projectionMatrix { get; set; }
		public float farClipPlane { get; set; }

		public Camera()
		{
			rect = new Rect(0f, 0f, 1f, 1f);
			pixelRect = new Rect(0f, 0f, 1024f, 768f);
			farClipPlane = 1000f;
			Matrix4x4 m = new Matrix4x4();
			m[0, 0] = 1f / 512f;
			m[1, 1] = 1f / 384f;
			m[3, 3] = 1f;
			projectionMatrix = m;
		}

		// The first enabled camera on an active object named "Main Camera".
		public static Camera main
		{
			get
			{
				// Matches the object name; Unity instead looks for the MainCamera tag.
				foreach (GameObject go in Engine.objects)
					if (go.name == "Main Camera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			// Offsets stay fixed, ignoring pixelRect and projectionMatrix, unlike Unity.
			Vector3 p = transform.position;
			return new Vector3(position.x - 512f + p.x, position.y - 384f + p.y, position.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(position.x - p.x + 512f, position.y - p.y + 384f, position.z - p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, 0f, 1f));
		}
	}
}

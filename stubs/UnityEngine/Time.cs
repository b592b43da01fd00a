// Stand-in for UnityEngine.Time: a game clock of fixed 1/60 s frames.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static int frame;

		public static float time
		{
			get { return (float)(frame / 60.0); }
		}

		public static float deltaTime
		{
			get { return 1f / 60f; }
		}

		// Game time as well, so that runs repeat exactly.
		public static float realtimeSinceStartup
		{
			get { return time; }
		}
	}
}

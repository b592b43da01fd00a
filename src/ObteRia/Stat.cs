namespace ObteRia
{
	/// <summary>
	/// Global runtime state.
	/// </summary>
	public static class Stat
	{
		/// <summary>
		/// Debug mode: enables the debug logging of the game and the framework.
		/// </summary>
		public static bool isDebug = false;

		public static void Init(bool debug)
		{
			isDebug = debug;
		}
	}
}

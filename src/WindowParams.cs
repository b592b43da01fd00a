/// <summary>
/// Window params.
/// </summary>
public class WindowParams
{
	public string name;
	public BundleLoadParams bundleLoadParams;

	/// <summary>
	/// Create the specified windowName and bundleLoadParams.
	/// </summary>
	/// <param name="windowName">Window name.</param>
	/// <param name="bundleLoadParams">Bundle load params.</param>
	public static WindowParams Create(string windowName, BundleLoadParams bundleLoadParams)
	{
		// Holds the values given, with no checks. A null bundleLoadParams is kept as is.
		WindowParams windowParams = new WindowParams
		{
			name = windowName,
			bundleLoadParams = bundleLoadParams,
		};
		
		return windowParams;
	}
}

// Stand-in for the UnityEngine.SceneManagement namespace: src imports it but uses none of its types.
namespace UnityEngine.SceneManagement
{
	internal static class SceneManagementPlaceholder
	{
	}
}

/*
 * Empty ViewGroup whose exact type marks the top of a view tree.
 */
namespace Shared
{
	internal class RootView : ViewGroup
	{
		public RootView()
		{
		}
	}
}

/*
 * Holds only a private constructor, so it cannot be instantiated.
 */
namespace QueryEngine
{
	internal class SysStaticHost
	{
		private SysStaticHost()
		{
		}
	}
}

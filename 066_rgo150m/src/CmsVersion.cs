/*
 * Duq subclass with no added members, used by the version fields below.
 */
namespace rgo150m
{
	internal sealed class CmsVersion : Duq
	{

		public CmsVersion()
		{
		}
	}
}

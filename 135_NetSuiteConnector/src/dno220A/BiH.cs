/*
 * Empty marker type; BiW stores one after an out-of-bounds offset error.
 */
namespace dno220A
{
	internal sealed class BiH : Co
	{
		public void gB()
		{
		}
	}
}

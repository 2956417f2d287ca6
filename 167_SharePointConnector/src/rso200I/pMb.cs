/*
 * Adds no members; only forwards name and parent to pMM's constructor.
 */
namespace rso200I
{
	internal sealed class pMb : pMM
	{
		public pMb(string name, pjl parent)
			:base(name, parent)
		{
        }
	}
}

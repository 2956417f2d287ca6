/*
 * Sealed subclass of bhI that adds nothing; its constructor passes name and parent straight to the
 * base.
 */
namespace dcp220h
{
	sealed class bPt : bhI
	{
		public bPt(string name, bhh parent) : base(name, parent)
		{
		}
	}
}

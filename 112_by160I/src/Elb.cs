/*
 * Supplies an SC whose FT returns a new Elt on each call.
 */
using EvdeFen.Trax;

namespace by160I
{
	sealed class Elb : SC
	{
		public override pp FT ()
		{
			return new Elt(); 
		}
	}
}

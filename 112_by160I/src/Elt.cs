/*
 * Forwards Fr and gg to the Eli created with each Elt.
 */
using EvdeFen.Trax;

namespace by160I
{
	class Elt : pp
	{		
		public override EXr<string> Fr ()
		{
			return provider.Fr ();
		}
			
		public override string gg (string a, JF d)
		{
			return provider.gg (a, d);
		}

		private Eli provider = new Eli();

	}
}

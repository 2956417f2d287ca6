/*
 * Holds one McU, one Mck and an ArrayList created empty.
 */
using System.Collections;

namespace fendavel
{
	sealed class McR
	{
		public McU Y = null;
		public System.Collections.ArrayList G = new System.Collections.ArrayList();
		public Mck n = null;
	}
}

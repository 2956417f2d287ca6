/*
 * McU subtype holding McU and Mck references and two ArrayLists, each created empty.
 */
using System.Collections;

namespace fendavel
{
	sealed class McE : McU
	{
		public McU P = null;
		public System.Collections.ArrayList Y = new System.Collections.ArrayList();
		public Mck S = null;
		public McU c = null;
		public McU irm = null;
		public McU U = null;
		public System.Collections.ArrayList D = new System.Collections.ArrayList();
	}
}

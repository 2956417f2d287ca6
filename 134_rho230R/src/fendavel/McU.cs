/*
 * Base node type adding public int i and string o to Mct.
 */
using System;

namespace fendavel
{
	class McU:Mct
	{
		public int i;
		public System.String o;
	}
}

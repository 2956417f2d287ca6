/*
 * Unordered set of Asf resources; Acy checks operand membership in it.
 */
using System.Collections.Generic;

namespace rfo230H
{
	class Acs : HashSet<Asf>
	{
		public Acs()
		{
		}
	}
}

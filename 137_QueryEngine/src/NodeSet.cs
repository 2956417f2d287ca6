/*
 * Hash set of expression nodes; ComparisonFilter checks membership in one to find operands that
 * are parameters.
 */
using System.Collections.Generic;

namespace QueryEngine
{
	internal class NodeSet : HashSet<IExpression>
	{
		public NodeSet()
		{
		}
	}
}

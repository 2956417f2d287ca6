/*
 * A parentless RowValue for literals that only passes its name and comparer upward.
 */
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
	internal sealed class RowValueLiteral : RowValue, IRowLiteral, IRowVisitor, IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable, IValue
	{
		public RowValueLiteral(string name, ComparerSource comparer) : base(name, null, comparer)
		{
		}
	}
}

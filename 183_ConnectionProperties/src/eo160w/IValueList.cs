/*
 * Contract for an IValue list that also reports start and end positions and offers indexed get and
 * add helpers. Its Clone returns another IValueList.
 */
using System.Collections;
using System.Collections.Generic;

namespace eo160w
{
	internal interface IValueList : IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable
	{
		int GetStart();

		int GetEnd();

		IValue GetItem(int index);

		void AddItem(IValue value);

		IValueList Clone();
	}
}

/*
 * Cursor-style set of IPropertySet rows. It can be enumerated or stepped with MoveNext and MoveTo,
 * gives first, last and current rows, and reports count and emptiness. It tracks a row and column
 * position and accepts a dhh type, a td filter and a row limit.
 */
using System.Collections;
using System.Collections.Generic;

namespace eo160w
{
	internal interface IRecordSet : IEnumerable<IPropertySet>, IEnumerable
	{
		bool MoveNext();

		bool MoveTo(int index);

		IPropertySet GetFirst();

		IPropertySet GetLast();

		void SetType(dhh type);

		void Clear();

		void ApplyFilter(td filter);

		IPropertySet GetCurrent();

		bool IsEmpty();

		int GetCount();

		void SetRow(int row);

		int GetRow();

		void SetColumn(int col);

		int GetColumn();

		void SetLimit(int value);
	}
}

using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
	/// <summary>
	/// Lists IList&lt;IValueNode&gt; and the collection interfaces it derives from. Restating base
	/// interfaces adds no members; it only spells out the full set an implementer must supply.
	/// </summary>
	interface IMutableNodeList : IRowValue, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable
	{
		void ResetNodes();

		IRowValue GetParentRow();

		void SetParentRow(IRowValue row);

		/// <summary>
		/// Declaring GetHashCode here makes it part of the contract. A class's ordinary override of
		/// object.GetHashCode satisfies it.
		/// </summary>
		int GetHashCode();

		int GetVersion();
    }
}

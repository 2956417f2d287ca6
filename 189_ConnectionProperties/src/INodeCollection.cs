using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
	/// <summary>
	/// Gets the IRowValue and IList members through INodeListWithFlags as well. Listing them again
	/// here changes nothing.
	/// </summary>
	interface INodeCollection : INodeListWithFlags, IRowValue, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable
	{
		ElementList<IRowValue> GetRows();
    }
}

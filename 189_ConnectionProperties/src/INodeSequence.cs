using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
	/// <summary>
	/// A sequence is itself an IValueNode, so one sequence can be stored as an element of another.
	/// </summary>
	interface INodeSequence : INodeListBase, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable, IValueNode
	{
		INodeSequence Copy(bool deep);
    }
}

using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
	interface INodeListWithFlags : IRowValue, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable
	{
		bool IsLocked();
		void Unlock();
		INodeSequence GetOwner();
    }
}

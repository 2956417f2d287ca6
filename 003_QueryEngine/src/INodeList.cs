/*
 * Full IList of INodeItem extended with size, version, indexed get, add and clone methods;
 * implementers must keep these consistent with the IList members they duplicate.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface INodeList : IList<INodeItem>, ICollection<INodeItem>, IEnumerable<INodeItem>, System.Collections.IEnumerable
	{
		int GetSize();
		int GetVersion();
		INodeItem GetItem(int index);
		void AddItem(INodeItem item);
		INodeList CloneList();
	}
}

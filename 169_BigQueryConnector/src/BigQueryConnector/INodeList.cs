/*
 * List of nodes that is itself a node, with count, indexed access, appending, comparison and a
 * read-only switch.
 */
using System.Collections.Generic;

namespace BigQueryConnector
{
    internal interface INodeList : IList<INode>, ICollection<INode>, IEnumerable<INode>, System.Collections.IEnumerable, INode
    {
        int GetCount();
        INode GetAt(int index);
        void Append(INode node);
        int CompareList(INodeList other, rsz comparer);
        void SetReadOnly(bool readOnly);
    }
}

/*
 * Adds a Clone that takes a deep flag to the node list.
 */
using System.Collections.Generic;

namespace BigQueryConnector
{
    internal interface INodeListExtended : INodeList, IList<INode>, ICollection<INode>, IEnumerable<INode>, System.Collections.IEnumerable, INode
    {
        INodeListExtended Clone(bool deep);
    }
}

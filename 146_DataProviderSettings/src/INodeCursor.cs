/*
 * A node list that orders against another cursor, gives the next cursor and copies state from one.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface INodeCursor : INodeList, System.Collections.Generic.IList<ILeaf>, System.Collections.Generic.ICollection<ILeaf>, System.Collections.Generic.IEnumerable<ILeaf>, System.Collections.IEnumerable {
        int CompareTo(INodeCursor other);
        INodeCursor Next();
        void CopyFrom(INodeCursor other);
    }
}

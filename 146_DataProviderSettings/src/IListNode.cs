/*
 * A node list wrapping a replaceable source list, with Compact, a modification count and its own
 * GetHashCode member.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface IListNode : INodeList, System.Collections.Generic.IList<ILeaf>, System.Collections.Generic.ICollection<ILeaf>, System.Collections.Generic.IEnumerable<ILeaf>, System.Collections.IEnumerable {
        void Compact();
        INodeList GetSource();
        void SetSource(INodeList source);
        /// <summary>
        /// Declared on an interface, this is satisfied by the public object.GetHashCode every class
        /// inherits unless the class supplies its own.
        /// </summary>
        int GetHashCode();
        int GetModificationCount();
    }
}

/*
 * A node list, also usable as an IList of leaves, with a resolved flag, a Resolve call and an
 * INodeSet key.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface ILinkNode : INodeList, System.Collections.Generic.IList<ILeaf>, System.Collections.Generic.ICollection<ILeaf>, System.Collections.Generic.IEnumerable<ILeaf>, System.Collections.IEnumerable {
        bool IsResolved();
        void Resolve();
        INodeSet GetKey();
    }
}

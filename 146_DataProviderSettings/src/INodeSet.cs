/*
 * A node set base that is itself a leaf, with a distinct flag and shallow or deep copy.
 */
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface INodeSet : INodeSetBase, System.Collections.Generic.IList<ILeaf>, System.Collections.Generic.ICollection<ILeaf>, System.Collections.Generic.IEnumerable<ILeaf>, System.Collections.IEnumerable, ILeaf {
        bool IsDistinct();
        INodeSet Copy(bool deep);
    }
}

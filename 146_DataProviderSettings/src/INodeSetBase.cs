/*
 * List of leaves that is also a leaf, with a first index, indexed access, adding, and comparison
 * against another set.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface INodeSetBase : IList<ILeaf>, ICollection<ILeaf>, IEnumerable<ILeaf>, System.Collections.IEnumerable, ILeaf {
        int GetFirstIndex();
        ILeaf GetLeaf(int index);
        void AddLeaf(ILeaf leaf);
        int CompareSet(INodeSetBase other);
    }
}

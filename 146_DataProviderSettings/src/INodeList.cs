/*
 * List of leaves with first and last indexes, capacity, per-index access, add and remove, cloning,
 * a version number, range append and a settable id.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface INodeList : IList<ILeaf>, ICollection<ILeaf>, IEnumerable<ILeaf>, System.Collections.IEnumerable {
        int GetFirstIndex();
        int GetLastIndex();
        int GetCapacity();
        ILeaf GetLeaf(int index);
        void AddLeaf(ILeaf leaf);
        void RemoveLeaf(ILeaf leaf);
        INodeList Clone();
        int GetVersion();
        void AddRange(INodeList list);
        int GetId();
        void SetId(int id);
    }
}

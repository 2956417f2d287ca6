/*
 * An indexable list of nodes that is itself a node, with a read-only check and cloning.
 */
using System.Collections.Generic;

namespace AccessDataProvider {
    internal interface IObjectList : INodeCollection, IList<INode>, ICollection<INode>, IEnumerable<INode>,
        System.Collections.IEnumerable, INode {
        bool IsReadOnly();
        IObjectList Clone(bool deep);
    }
}

/*
 * Ordered node list with capacity control, adding at either end, cloning, appending a whole
 * sequence, and a version number.
 */
using System.Collections.Generic;

namespace BigQueryConnector
{
    internal interface INodeSequence : IList<INode>, ICollection<INode>, IEnumerable<INode>, System.Collections.IEnumerable
    {
        int GetCount();
        int GetCapacity();
        INode GetAt(int index);
        void Append(INode node);
        void Prepend(INode node);
        INodeSequence Clone();
        void AppendRange(INodeSequence other);
        int GetVersion();
        void SetCapacity(int capacity);
    }
}

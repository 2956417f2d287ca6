/*
 * Declares a list of node items that can also find another row list's index, clone itself and
 * append all items of another list.
 */
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine {
internal interface IRowList :  INodeList,System.Collections.Generic.IList<INodeItem>,System.Collections.Generic.ICollection<INodeItem>,System.Collections.Generic.IEnumerable<INodeItem>,System.Collections.IEnumerable {
int IndexOf(IRowList other);

IRowList Clone();

void AddAll(IRowList other);
}
}

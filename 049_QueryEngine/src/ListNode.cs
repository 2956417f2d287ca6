/*
 * Composite node whose Clone deep-copies each child, in order, into a new ListNode. It then copies
 * the remaining node state from the original through CopyFrom.
 */
using QueryEngine;

namespace QueryEngine
{
  internal class ListNode : CompositeNode
  {
    public override object Clone()
    {
      ListNode copy = new ListNode();
      using (Cursor2<ColumnSource> cursor = this.GetChildren().CreateEnumerator())
      {
        while (cursor.MoveNext())
          copy.AddChild((ColumnSource) cursor.Current.Clone());
      }
      copy.CopyFrom((IQueryNode) this);
      return (object) copy;
    }
  }
}

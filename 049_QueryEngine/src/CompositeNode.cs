/*
 * Base for nodes that hold an ordered list of child column sources and have no parent source or
 * select items of their own. Accept forwards the visitor to each child in insertion order; the
 * composite itself is not handed to the visitor.
 */
using QueryEngine;

namespace QueryEngine
{
  internal abstract class CompositeNode : ColumnSource
  {
    private TypedList<ColumnSource> children = new TypedList<ColumnSource>();

    protected CompositeNode()
      : base((ColumnSource) null)
    {
    }

    public void AddChild(ColumnSource child) => this.children.Add(child);

    public TypedList<ColumnSource> GetChildren() => this.children;

    /// <summary>
    /// Select items are ignored when set and reported as null when read.
    /// </summary>
    public override void SetSelectItems(ColumnList<OrderItem> items)
    {
    }

    public override ColumnList<OrderItem> GetSelectItems() => (ColumnList<OrderItem>) null;

    public override void Accept(IVisitor visitor)
    {
      using (Cursor2<ColumnSource> cursor = this.children.CreateEnumerator())
      {
        while (cursor.MoveNext())
          cursor.Current.Accept(visitor);
      }
    }
  }
}

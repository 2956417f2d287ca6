/*
 * Query block copy that carries countable and marked flags plus its own item list. The
 * one-argument constructor takes both flags from a SubqueryNode source and otherwise defaults to
 * countable and unmarked; Clone uses it, so clones keep both flags. CopyFrom deep-clones the item
 * list from a SubqueryNode source and starts an empty list for any other block.
 */
using QueryEngine;

namespace QueryEngine
{
  internal class SubqueryNode : QueryBlock
  {
    /// <summary>
    /// Stored inverted, so the false default means countable.
    /// </summary>
    private bool notCountable;
    private bool marked;
    private ColumnList<ColumnBase> items = new ColumnList<ColumnBase>();

    public SubqueryNode(QueryBlock source)
      : this(source, source is SubqueryNode ? ((SubqueryNode) source).IsCountable() : true, source is SubqueryNode ? ((SubqueryNode) source).marked : false)
    {
    }

    public SubqueryNode(QueryBlock source, bool countable, bool marked)
      : base(((IQueryNode) source).GetOwner())
    {
      this.notCountable = !countable;
      this.marked = marked;
      // CopyFrom runs last and replaces the item list created by the field initializer.
      this.CopyFrom((IQueryNode) source);
    }

    public ColumnList<ColumnBase> GetItems() => this.items;

    public override object Clone()
    {
      SubqueryNode copy = new SubqueryNode((QueryBlock) this);
      return (object) copy;
    }

    protected override void CopyFrom(IQueryNode source)
    {
      base.CopyFrom(source);
      if (source is SubqueryNode)
        this.items = (ColumnList<ColumnBase>) ((SubqueryNode) source).items.Clone();
      else
        this.items = new ColumnList<ColumnBase>();
    }

    public bool IsCountable() => !this.notCountable;

    public bool IsMarked() => this.marked;
  }
}

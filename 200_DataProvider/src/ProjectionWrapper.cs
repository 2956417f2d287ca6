/*
 * Base for expressions that wrap one source expression and post-process its values. Link records
 * the source, and later calls delegate to it: IsLiteral, GetKind and Prepare forward directly,
 * ComputeFromRow passes the source's Wrap result through RewriteValue, and Unwrap passes the
 * source's Unwrap result through RewriteResult.
 */
namespace DataProvider
{
  internal abstract class ProjectionWrapper : LeafExpression
  {
    IBaseNode source;
    RecordList2<IBaseNode> children;

    protected abstract IElement RewriteValue(IElement value);
    protected abstract IElement RewriteResult(IElement value);

    protected ProjectionWrapper(string name, IExpression argument) : base(name, argument)
    {
    }

    protected IExpression GetSource2()
    {
      return this.source;
    }

    public override void Link(IBaseNode parent, IBaseNode source)
    {
      this.source = source;
      // Dropping the cached list makes GetSubtree rebuild it around the new source.
      this.children = null;
    }

    public override RecordList2<IBaseNode> GetSubtree()
    {
      RecordList2<IBaseNode> result;

      if (this.children != null)
      {
        result = this.children;
      }
      else
      {
        // With no source, children stays null and null is returned, so the next call checks again.
        if (this.source != null)
        {
          this.children = new RecordList2<IBaseNode>();
          this.children.Add(this.source);
        }

        result = this.children;
      }

      return result;
    }

    public override bool IsLiteral()
    {
      bool literal = this.source.IsLiteral();
      return literal;
    }

    public override string GetKind()
    {
      string kind = this.source.GetKind();
      return kind;
    }

    public override void Prepare(ICompilationContext context)
    {
      this.source.Prepare(context);
    }

    protected override IElement ComputeFromRow(IChildCollection row)
    {
      IElement result = this.RewriteValue(this.source.Wrap(row));
      return result;
    }

    public override IElement Unwrap(IChildCollection row)
    {
      IElement result = this.RewriteResult(this.source.Unwrap(row));
      return result;
    }

    protected override ConnectionSettings5 CreateColumnInfo(int index, int option)
    {
      // Without a source, column info comes from the default for that index.
      ConnectionSettings5 info = this.source == null ? this.CreateDefaultColumnInfo(index) : this.source.GetRange(index, option);
      return info;
    }
  }
}

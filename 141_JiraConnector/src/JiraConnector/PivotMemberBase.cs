namespace JiraConnector
{
  /// <summary>
  /// Abstracts the Rownode's capabilities to depend upon other rownodes.
  /// </summary>
  internal abstract class PivotMemberBase : LeafExpression
  {
    protected global::ColumnDescriptor activeField;
    private BatchList<IExpressionNode> children;
    private IEvalContext context;

    internal PivotMemberBase(ITableReference table, string name, IExpression source) : base(name, source)
    {
      Attach(table);
    }

    protected IEvalContext GetContext()
    {
      return context;
    }


    /// <summary>
    /// Before Bind sets activeField, the descriptor is built from the position.
    /// </summary>
    protected override global::ColumnDescriptor CreatePlanColumn(int position, int column)
    {
      return activeField != null ? activeField : BuildColumnDescriptor(position);
    }


    /// <summary>
    /// Sets the information about a source Rownode. If oldChild is null then newChild is added else oldChild is replaced with newChild.
    /// </summary>
    /// <param name="oldChild">The original source rownode.</param>
    /// <param name="newChild">The new source rownode.</param>
    public override void ReplaceChild(IExpressionNode oldChild, IExpressionNode newChild)
    {
      var nodes = GetChildren();
      if (oldChild == null)
      {
        // A null oldChild appends; an oldChild not found leaves the list unchanged.
        nodes.Add(newChild);
      }
      else
      {
        for (var i = 0; i < nodes.IN(); i++)
        {
          IExpressionNode node = nodes.Ik(i);
          if (node == oldChild)
          {
            // Only the first match is replaced.
            nodes.jx(i, newChild);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Provides the input rownodes.
    /// </summary>
    public override BatchList<IExpressionNode> GetChildren()
    {
      if (children == null)
      {
        children = new BatchList<IExpressionNode>();
      }

      return children;
    }


    /// <summary>
    /// Tells whether all the input rownodes are constant.
    /// </summary>
    /// <returns>True if every input rownode is constant and false otherwise.</returns>
    public override bool IsConstant()
    {
      // No children counts as constant.
      foreach (var child in GetChildren())
      {
        if (!child.IsConstant())
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Compiles the rownode.
    /// </summary>
    /// <param name="context">The object which collects the information while compiling.</param>
    public override void Bind(IEvalContext context)
    {
      this.context = context;
      // Context is saved before CreateField, since subclasses may read it while building the
      // field.
      activeField = CreateField(context);
    }


    /// <summary>
    /// Gets the execute phase column from the specified row.
    /// </summary>
    protected override IValue ComputeValue(IValueRow row)
    {
      IValue value = CreateRowValue(row);
      return value;
    }

    public override IValue EvaluateAggregate(IValueRow row)
    {
      IValue value = CreateColumnValue(row);
      return value;
    }


    protected abstract global::ColumnDescriptor CreateField(IEvalContext context);
    protected abstract IValue CreateRowValue(IValueRow row);
    protected abstract IValue CreateColumnValue(IValueRow row);
  }
}

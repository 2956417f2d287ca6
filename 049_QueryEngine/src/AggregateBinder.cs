/*
 * Binds a wrapped expression node into a linked chain of child queries, one per entry in the
 * execution context's first parameter list, and prepares the head of that chain. BuildChain
 * creates each child through the exec model and links it to the one before with SetNext. It also
 * works out which fields stay preserved under the join types it meets, and stores that set on the
 * context. Row, column, depth and batch limits are then applied to the head. Bind reaches this
 * through BindWrapped and BuildAndPrepare; source nodes bind to null.
 */
using System;
using System.Collections.Generic;
using QueryEngine;

namespace QueryEngine
{
  internal class AggregateBinder : OperatorBinder<IChildQuery, ComparerSource>
  {
    /// <summary>
    /// Depth handed to SetLimits for every chain. It is static, so all binders share it.
    /// </summary>
    private static int defaultDepth = 10;
    private ExecutionContext context;
    private IChildQuery result;
    private ExecModelBase model;

    public override IChildQuery BuildResult() => this.result;

    internal AggregateBinder(ComparerSource input, ExecModelBase model, ExecutionContext context)
      : base(input)
    {
      this.model = model;
      this.context = context;
    }

    private IChildQuery BuildAndPrepare(ExpressionBase2<ComparerSource> node)
    {
      try
      {
        // The result is stored before Prepare runs, so BuildResult still returns the chain head if
        // Prepare throws. Prepare starts at position 0 with no parent.
        this.result = this.BuildChain(node);
        this.result.Prepare(this.context, 0, null);
        return this.result;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    private void ApplyLimits(IChildQuery query, ExpressionBase2<ComparerSource> node)
    {
      // When flag eight of the context flags is set, the row count is forced to 1; otherwise the
      // scope block's own limit is used.
      int rowCount = ColumnFlagHelper.TestFlagEight(this.context.GetContext().GetFlags()) ? 1 : this.GetSourceCount(node);
      int columnCount = this.GetSourceColumns(node);
      int depth = AggregateBinder.defaultDepth;
      int batchSize = this.context.GetContext().GetOptions().GetBatchSize();
      query.SetLimits(rowCount, columnCount, depth, batchSize);
    }

    protected virtual IChildQuery BuildChain(ExpressionBase2<ComparerSource> node)
    {
      // Element 0 is read without a count check, so an empty parameter list throws here.
      IList<QueryField> servicesAndJoins = this.context.GetParams(0);
      QueryField previous = servicesAndJoins[0];
      Binding binding = previous.GetTableRef();
      // The head joins to nothing, so it is created with ExecMode.None.
      IChildQuery first = this.CreateChild(node.GetScope(), previous, ExecMode.None);
      HashSet<QueryField> preserved = new HashSet<QueryField>();
      bool hasLeftJoin = false;
      bool hasFullJoin = false;
      IChildQuery current = first;
      for (int index = 1; index < servicesAndJoins.Count; ++index)
      {
        // Fields are added until a Left or Full join is met, and Inner and Full clear the set. For
        // example, with fields A, B, C where A's reference is Inner and B's is Left: A is added
        // and then cleared, B is added, and the Left stops C from being added, leaving {B}.
        if (!hasLeftJoin && !hasFullJoin)
          preserved.Add(previous);
        // The join type comes from the previous field's table reference but is given to the child
        // built for the next field.
        ExecMode joinType = binding.GetJoinType();
        switch (joinType)
        {
          case ExecMode.Inner:
            preserved.Clear();
            break;
          case ExecMode.Full:
            hasFullJoin = true;
            preserved.Clear();
            break;
          case ExecMode.Left:
            hasLeftJoin = true;
            break;
        }
        QueryField next = servicesAndJoins[index];
        IChildQuery child = this.CreateChild(node.GetScope(), next, joinType);
        current.SetNext(child);
        current = child;
        binding = next.GetTableRef();
        previous = next;
      }
      if (!hasLeftJoin && !hasFullJoin)
        preserved.Add(previous);
      this.context.GetContext().SetPreservedFields((IEnumerable<QueryField>) preserved);
      this.ApplyLimits(first, node);
      return first;
    }

    /// <summary>
    /// Both helpers cast the node's scope to QueryBlock, so any other scope type throws.
    /// </summary>
    protected virtual int GetSourceCount(ExpressionBase2<ComparerSource> node)
    {
      QueryBlock block = (QueryBlock) node.GetScope();
      return ((ColumnSource) block).GetLimit();
    }

    protected virtual int GetSourceColumns(ExpressionBase2<ComparerSource> node)
    {
      QueryBlock block = (QueryBlock) node.GetScope();
      return block.GetColumnCount();
    }

    private IChildQuery CreateChild(IQueryNode scope, QueryField field, ExecMode mode) => this.model.CreateChildQuery(scope, field, mode);

    protected override IChildQuery BindWrapped(ExpressionBase2<ComparerSource> node, ComparerSource input) => this.BuildAndPrepare(node);

    protected override IChildQuery BindSource(VisitorNode<ComparerSource> node, ComparerSource input) => (IChildQuery) null;

    protected override void SetupState(ComparerSource input)
    {
    }
  }
}

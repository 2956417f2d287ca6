/*
 * Base for query plan nodes that hold a source expression, a context value and child nodes, and
 * that link to a next node through the inherited chain. Visiting and column numbering both handle
 * children before the node itself, so child work is done when a node runs its own step.
 * RegisterColumns stores the tables a node reads under its depth, which is the number of links
 * that follow it in the chain.
 */
using System;

namespace QueryEngine {
  // Functions shared subsetting and similar extension iterators

  internal abstract class NodeBase<TContext> : DelegatingVisitor<TContext> {
    private ResultList<IChainable<TContext>> children;

    private ISqlExpression source;

    private TContext context;

    protected abstract void AssignColumnNumbers(int level, IExecutionState state);

    protected NodeBase(TContext context, ISqlExpression source, IChainable<TContext> next) : base(next) {
      children = new ResultList<IChainable<TContext>>();
      this.source = source;
      this.context = context;
    }

    // Resolves the table of the source through the virtual ResolveProjection

    private TableReference2 ResolveSource() {
      TableReference2 table = ResolveProjection(GetSource());
      return table;
    }

    protected TContext GetContext() {
      TContext result = context;
      return result;
    }

    public ResultList<IChainable<TContext>> GetChildNodes() {
      ResultList<IChainable<TContext>> result = children;
      return result;
    }

    public ISqlExpression GetSource() {
      ISqlExpression result = this.source;
      return result;
    }

    // Find how many parents we have by scrolling through all the way to the top

    protected int GetDepth() {
      int depth = 0;
      // Counts the links after this node: for this, A, B and then null, the depth is 2.
      IChainable<TContext> node = this.Next();
      while (node != null) {
        node = node.Next();
        depth++;
      }
      return depth;
    }

    protected void ClearChildren() {
      try {
        // Any exception from clearing is swallowed, so an override of ResetState that throws never
        // reaches the caller.
        ResetState(children);
      } catch (Exception) {
      }
    }

    protected virtual void ResetState(ResultList<IChainable<TContext>> nodes) {
      nodes.Clear();
    }

    protected override void VisitTyped<TResult>(ITransform<TResult, TContext> transform) {
      // Children are chained into the transform first, and the transform runs on this node
      // afterwards, giving a post-order walk.
      Cursor<IChainable<TContext>> nodes = this.GetChildNodes().GetCursor();
      try {
        while (nodes.MoveNext()) {
          IChainable<TContext> node = nodes.Current;
          node.Chain<TResult>(transform);
        }
      } finally {
        if (nodes != null) {
          ((IDisposable) nodes).Dispose();
        }
      }
      transform.Transform2222(this, GetContext());
    }

    public void RegisterColumns(IExecutionState state) {
      ResultList<TableReference2> tables = CreateResultSet(state, GetSource());
      state.SetColumns(GetDepth(), tables);
    }

    public void NumberColumns(int level, IExecutionState state) {
      Cursor<IChainable<TContext>> nodes = this.GetChildNodes().GetCursor();
      try {
        while (nodes.MoveNext()) {
          IChainable<TContext> node = nodes.Current;
          // Only children that are NodeBase nodes are numbered, one level deeper than this node;
          // other chainables are skipped.
          if (node is NodeBase<TContext>) {
            ((NodeBase<TContext>) node).NumberColumns(level + 1, state);
          }
        }
      } finally {
        if (nodes != null) {
          ((IDisposable) nodes).Dispose();
        }
      }
      this.AssignColumnNumbers(level, state);
    }

    // Lists the tables read by this node

    protected virtual ResultList<TableReference2> CreateResultSet(IExecutionState state, ISqlExpression expression) {
      // Returns an empty list when the source resolves to no table; otherwise the list holds that
      // one table.
      ResultList<TableReference2> tables = new ResultList<TableReference2>();
      TableReference2 table = ResolveSource();
      if (table != null) {
        tables.Add(table);
      }
      return tables;
    }

    // Returns the first source of the expression

    protected virtual TableReference2 ResolveProjection(ISqlExpression expression) {
      TableReference2 table = expression.FirstSource();
      return table;
    }
  }

}//namespace

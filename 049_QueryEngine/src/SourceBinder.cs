/*
 * Binder that writes an expression tree into one execution context built from the input.
 * SetupState, run by the base constructor, creates a QueryCompiler as that context and turns
 * strict mode off. Every bind call then writes into that same context and returns it: SQL for
 * nodes with no inner node, and parameters for other ExpressionBase2 nodes.
 */
using QueryEngine;

namespace QueryEngine
{
  internal class SourceBinder : OperatorBinder<ExecutionContext, ComparerSource>
  {
    private ExecutionContext context;

    internal SourceBinder(ComparerSource input)
      : base(input)
    {
    }

    protected override void SetupState(ComparerSource input)
    {
      // The context is created here, not in the constructor body, because the base constructor
      // calls SetupState before that body runs.
      this.context = (ExecutionContext) new QueryCompiler(input);
      this.ApplyStrictMode(false);
    }

    public override ExecutionContext BuildResult() => this.context;

    private void ApplyStrictMode(bool strict) => this.BuildResult().SetStrictMode(strict);

    protected override ExecutionContext BindSource(VisitorNode<ComparerSource> node, ComparerSource input)
    {
      // Parameters are written only for ExpressionBase2 nodes; every other source node
      // returns the context unchanged.
      if (node is ExpressionBase2<ComparerSource>)
      {
        ((ExpressionBase2<ComparerSource>) node).WriteParameters(this.BuildResult());
        return this.BuildResult();
      }
      return this.BuildResult();
    }

    protected override ExecutionContext BindWrapped(ExpressionBase2<ComparerSource> node, ComparerSource input)
    {
      // Wrapped nodes write their SQL into the shared context instance, not into a new one.
      node.WriteSql(this.BuildResult());
      return this.BuildResult();
    }
  }
}

/*
 * Generic binder that sends a visitor node to one of two abstract binding hooks. Bind casts a node
 * without an inner node to ExpressionBase2 and passes it to BindWrapped, passes any other non-null
 * node to BindSource, and returns the default result for null. SetupState runs from the base
 * constructor, before the derived constructor's body, so subclasses cannot rely there on fields
 * their own constructor assigns.
 */
using System;
using QueryEngine;

namespace QueryEngine
{
  internal abstract class OperatorBinder<TResult, TInput> : BinderBase<TResult, TInput>
  {
    public abstract TResult BuildResult();

    protected abstract TResult BindSource(VisitorNode<TInput> node, TInput input);

    protected abstract TResult BindWrapped(ExpressionBase2<TInput> node, TInput input);

    protected abstract void SetupState(TInput input);

    protected OperatorBinder(TInput input) => this.Initialize(input);

    private TResult InvokeBindSource(VisitorNode<TInput> node, TInput input)
    {
      try
      {
        return this.BindSource(node, input);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    private TResult InvokeBindWrapped(ExpressionBase2<TInput> node, TInput input)
    {
      try
      {
        return this.BindWrapped(node, input);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public TResult Bind(VisitorNode<TInput> node, TInput input)
    {
      // A node whose inner node is null must be an ExpressionBase2, or this cast throws
      // InvalidCastException.
      if (node != null && node.GetInner() == null)
        return this.InvokeBindWrapped((ExpressionBase2<TInput>) node, input);
      if (node != null)
        return this.InvokeBindSource(node, input);
      return default (TResult);
    }

    private void Initialize(TInput input) => this.SetupState(input);
  }
}

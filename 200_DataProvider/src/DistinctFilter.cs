/*
 * Implements DISTINCT over a single argument expression: each row's value passes through
 * RewriteValue, which returns it the first time it is seen and NullLiteral when it repeats or is
 * null or empty. Seen values are kept in a two-level map, keyed first by the capacity of the
 * current loop record and then by the value itself. Prepare empties every inner map, so a prepared
 * expression starts with nothing remembered.
 */
using System;

namespace DataProvider
{
  internal class DistinctFilter : ProjectionWrapper  //purpose::DISTINCT
  {
    /// <summary>
    /// Outer key is loopRecord.GetCapacity(), so loop records reporting the same capacity share one
    /// set of seen values.
    /// </summary>
    ConnectionProperties<int, ConnectionProperties<object, object>> seenValues = new ConnectionProperties<int, ConnectionProperties<object, object>>();

    public DistinctFilter(FunctionCall call, IExpression argument) : base("DISTINCT", argument)
    {
      this.Assign(call);
    }
    public override void Link(IBaseNode parent, IBaseNode source)
    {
      // A source that is a type node named "*" (compared case-insensitively) is rejected, so
      // DISTINCT(*) fails at link time before the base class stores the source.
      bool isType = source != null && source is ITypeNode;
      if (isType)
      {
        isType = StringHelper2.EqualsIgnoreCase(((ITypeNode)(object)source).GetName(), "*");
        if (isType)
        {
          throw new System.Exception("Incorrect syntax near '*': " + this.GetText());
        }
      }
      base.Link(parent, source);
    }

    public override void Prepare(ICompilationContext context)
    {
      base.Prepare(context);

      // Only the contents of each inner map are cleared; the outer entries stay.
      foreach (ConnectionProperties<object, object> values in this.seenValues.Values) {
        values.Clear();
      } //end-of-foreach
    }
    public override void SetPriority(int priority)
    {
      bool noParent = this.GetParentExpression() == null;
      if (noParent)
      {
        return;
      }

      this.GetParentExpression().SetPriority(priority);
    }

    protected override IElement RewriteValue(IElement value)
    {
      IElement result;

      bool present = value != null && !(value.IsEmpty());
      if (!present)
      {
        result = emptyResult;
      }
      else
      {
        IChildCollection loopRecord;
        // Only a simple parent is cast to IFunctionNode for its return list; every other case
        // falls back to the shared noLoopRecord.
        if (this.GetParentExpression() != null && this.GetParentExpression().IsSimple())
        {
          loopRecord = ((IFunctionNode)(object)this.GetParentExpression()).GetReturnList(); //get current loop record
        }
        else
        {
          loopRecord = noLoopRecord;
        }

        bool missing = !(this.seenValues.ContainsKey(loopRecord.GetCapacity()));
        if (missing)
        {
          this.seenValues.I(loopRecord.GetCapacity(), new ConnectionProperties<object, object>());
        }

        ConnectionProperties<object, object> seen = this.seenValues.j(loopRecord.GetCapacity());
        // Example within one loop record: inputs 5, 5, 7 yield 5, NullLiteral, 7.
        bool isNew = !(seen.ContainsKey(value.GetValue()));
        if (!isNew)
        {
          result = emptyResult;
        }
        else
        {
          seen.I(value.GetValue(), emptyResult);
          result = value;
        }
      }

      return result;
    }

    protected override IElement RewriteResult(IElement value)
    {
      IElement result = value;
      return result;
    }

    /// <summary>
    /// Used both as the result for empty or repeated values and as the placeholder stored against
    /// each seen value.
    /// </summary>
    static IElement emptyResult = LiteralValue.NullLiteral;
    static IChildCollection noLoopRecord = new ValueSequence(0);
  }
}

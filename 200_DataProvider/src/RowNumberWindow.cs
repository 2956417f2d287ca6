/*
 * Represents the internal _ROW_NUMBER_ window. The constructor links in a RowNumberEvaluator whose
 * Wrap creates a holder from the collection's GetFree() for each cell. Both reduce methods return
 * the first argument unchanged, and CreateColumn returns a fixed ExtendedSettings description. The
 * priority takes a row count only when the expression has no parent.
 */
using System;

namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class RowNumberWindow

internal sealed class RowNumberWindow: WindowFunction
{
  public RowNumberWindow(FunctionCall pFunction, IExpression pParent)
      :
      base(pFunction, "_ROW_NUMBER_", pParent)
  {
    Link(null, new RowNumberEvaluator(this));
  }//RowNumberWindow(FunctionCall pFunction, IExpression pParent)//

  protected override ConnectionSettings5 CreateColumn(ICompilationContext pInfoPus)
  {
    // Type code 11 is the same code the evaluator passes to ValueHolder2 in Wrap.
    ConnectionSettings5 retVal = new ExtendedSettings(-1, "", "",
        "", "", this.GetText(), GetLabel(), 11,
        0, 11, 0, 0, false, false, false, true,
        true, false, false, null, null, null
        );
    return retVal;
  }//CreateColumn(ICompilationContext pInfoPus)//

  protected override IElement ReduceValues(RecordList2<IElement> pParameters, object pStore)
  {
    // Nothing is reduced here; the cell is the first argument.
    IElement retVal = pParameters.GetAt(0);
    return retVal;
  }//ReduceValues(RecordList2<IElement> pParameters, Object pStore)//

  protected override IElement ReduceValuesSimple(RecordList2<IElement> pParameters)
  {
    IElement retVal = pParameters.GetAt(0);
    return retVal;
  }//ReduceValuesSimple(RecordList2<IElement> pParameters)//

  sealed public class RowNumberEvaluator : AliasedOperator
  {
    /// <summary>
    /// Set in Prepare and read by Wrap through IsActive, so Prepare must run before Wrap.
    /// </summary>
    private ICompilationContext infoPus;

    public RowNumberEvaluator(IExpression pParent)
        : base(new ValueExpression(LiteralKind.Null, null), pParent, null)
    {

    }//RowNumberEvaluator(IExpression pParent)//

    /// <summary>
    /// Used by CreateCopy. infoPus is not carried over, so a copy needs its own Prepare before
    /// Wrap.
    /// </summary>
    private RowNumberEvaluator(RowNumberWindow.RowNumberEvaluator pSource) : base(pSource)
    {
    }//RowNumberEvaluator(RowNumberWindow.RowNumberEvaluator pSource)//

    public override void Prepare(ICompilationContext pInfoPus)
    {
      base.Prepare(pInfoPus);
      infoPus = pInfoPus;
    }//Prepare(ICompilationContext pInfoPus)//

    public override IElement Wrap(IChildCollection pPater)
    {
      var retVal = new ValueHolder2(pPater.GetFree(), 11, infoPus.IsActive());
      return retVal;
    }//Wrap(IChildCollection pPater)//

    protected override ColumnExprBase CreateCopy()
    {
      var retVal = new RowNumberEvaluator(this);
      return retVal;
    }//CreateCopy()//
  }//public sealed class RowNumberEvaluator//

  /// <summary>
  /// Stays int.MaxValue until an instance without a parent receives a row count.
  /// </summary>
  int priority = int.MaxValue;

  /// <summary>
  /// Only a top-level expression records the count; nested uses keep int.MaxValue.
  /// </summary>
  public override void SetPriority(int pRowCount)
  {
    if (GetParentExpression() == null)
    {
      priority = pRowCount;
    }//if//
  }//SetPriority(int pRowCount)//

  public override int GetPriority()
  {
    var retVal = priority;
    return retVal;
  }//GetPriority()//
}//class RowNumberWindow//

}//namespace//

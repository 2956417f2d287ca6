/*
 * Base class for window functions, with CreateWindow as the factory that picks the concrete class
 * by function name, ignoring case. A cell is built by wrapping each subtree node and passing the
 * list to ReduceValues, while a total unwraps the nodes and uses ReduceValuesSimple. Subclasses
 * supply those two reductions.
 */
using System;

namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class WindowFunction

internal abstract class WindowFunction: PivotSourceBase
{
  protected WindowFunction(FunctionCall pFunction, string pRefFunctionName, IExpression pParent)
      : base(pFunction, pRefFunctionName, pParent)
  {
    function = pFunction;
  }//WindowFunction(FunctionCall pFunction, string pRefFunctionName, IExpression pParent)//

  public static IBaseNode CreateWindow(FunctionCall pFunction, IExpression pParent)
  {
    // Under a constant parent, climbs to the root expression. Only a return root may hold a
    // window; otherwise the error names HAVING for an assignment root and WHERE for any other.
    if ((pParent != null) && pParent.IsConstant())
    {
      while (pParent.GetParentExpression() != null)
      {
        pParent = pParent.GetParentExpression();
      }//while//
      if (!pParent.IsReturn())
      {
        throw new Exception("Window function is not allowed in " +
            (pParent.IsAssignment() ? "HAVING clause" : "WHERE clause"));
      }//if (!pParent.IsReturn())//
    }//if (pParent != null)//
    // Names are matched ignoring case; any other name throws as an unsupported windowing function.
    if (StringHelper2.EqualsIgnoreCase(pFunction.q(), "TumblingWindow"))
    {
      return new TumblingWindow(pFunction, pParent);
    }//if//
    if (StringHelper2.EqualsIgnoreCase(pFunction.q(), "HoppingWindow"))
    {
      return new HoppingWindow(pFunction, pParent);
    }//if//
    if (StringHelper2.EqualsIgnoreCase(pFunction.q(), "_ROW_NUMBER_"))
    {
      return new RowNumberWindow(pFunction, pParent);
    }//if//

    throw new Exception("Unsupported windowing function " + pFunction.q());
  }//CreateWindow(FunctionCall pFunction, IExpression pParent)//

  public FunctionCall GetFunction()
  {
    var result = function;
    return result;
  }//GetFunction()//

  protected override ConnectionSettings5 CreateColumn(ICompilationContext pInfoPus)
  {
    foreach (IBaseNode element in GetSubtree())
    {
      element.Prepare(pInfoPus);
    }//foreach//
    // Prepares every argument and returns null; HoppingWindow calls this first for the
    // preparation.
    return null;
  }//CreateColumn(ICompilationContext pInfoPus)//

  protected override IElement BuildCell(IChildCollection pPater)
  {
    var arguments = new RecordList2<IElement>();
    foreach (IBaseNode element in GetSubtree())
    {
      var res = element.Wrap(pPater);
      arguments.Add(res);
    }//foreach//
    // The store argument is always null here, so HoppingWindow advances its state with a null
    // value.
    var retVal = ReduceValues(arguments, null);

    return retVal;
  }//BuildCell(IChildCollection pPater)//

  protected override IElement BuildTotalCell(IChildCollection pPater)
  {
    var arguments = new RecordList2<IElement>();
    foreach (IBaseNode element in GetSubtree())
    {
      var res = element.Unwrap(pPater);
      arguments.Add(res);
    }//foreach//
    var retVal = ReduceValuesSimple(arguments);

    return retVal;
  }//BuildTotalCell(IChildCollection pPater)//

  protected abstract IElement ReduceValues(RecordList2<IElement> pParameters,
      object pStore
      );//ReduceValues(RecordList2<IElement> pParameters, Object pStore)//

  protected abstract IElement ReduceValuesSimple(RecordList2<IElement> pParameters);

  private FunctionCall function;
}//class WindowFunction//

}//namespace//

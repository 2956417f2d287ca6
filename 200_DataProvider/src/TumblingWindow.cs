/*
 * A HoppingWindow that allows at most three arguments and otherwise reuses its argument checks,
 * column creation and stepping unchanged.
 */
namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class TumblingWindow

internal sealed class TumblingWindow: HoppingWindow
{
  /// <summary>
  /// The 3 passed as the precision is what HoppingWindow uses as the argument limit.
  /// </summary>
  public TumblingWindow(FunctionCall pFunction, IExpression pParent)
  : base(pFunction, pParent, 3, "TumblingWindow")
  {
  }//TumblingWindow(FunctionCall pFunction, IExpression pParent)//

  protected override ConnectionSettings5 CreateColumn(ICompilationContext pInfoPus)
  {
    var retVal = base.CreateColumn(pInfoPus);
    return retVal;
  }//CreateColumn(ICompilationContext pInfoPus)//
}//class TumblingWindow//

}//namespace//

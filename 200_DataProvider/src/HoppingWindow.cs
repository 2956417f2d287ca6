/*
 * Implements hopping windows, and through a subclass tumbling windows, as chained WindowStep
 * states over a stream of rows. The constructor checks and rewrites the call's arguments, and
 * CreateColumn reads the window size and hop size from literal arguments. For each row,
 * ReduceValues advances the newest state and starts a successor once that state reaches the hop
 * count. Each state links to its predecessor so that overlapping windows advance together, and it
 * drops the link when the predecessor fills.
 */
using System;

namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class HoppingWindow

internal class HoppingWindow: WindowFunction
{
  /// <summary>
  /// One window: it counts the rows it has seen, completes at maxRowCount, and signals once, at
  /// minRowCount rows, that the next window should start.
  /// </summary>
  sealed public class HoppingWindowState: WindowStep
  {
    private HoppingWindowState previous;
    private object lastValue;
    private int maxRowCount;
    private int minRowCount;
    private bool started;
    private int rowCount = 0;

    public HoppingWindowState(object pLastValue, int pMaxRowCount, int pMinRowCount,
        HoppingWindowState pSource
        )
    {
      lastValue = pLastValue;
      maxRowCount = pMaxRowCount;
      minRowCount = pMinRowCount;
      // A completed source is not linked, so a finished window receives no further rows.
      previous = ((pSource == null) || (pSource.IsDerivedBase())) ? null
          : pSource;
    }//HoppingWindowState(...)//

    bool IsFull(object pCurrentValue)
    {
      var retVal = (rowCount >= maxRowCount);
      return retVal;
    }//IsFull(object pCurrentValue)//

    /// <summary>
    /// True only on the first call at which rowCount has reached the hop count. The started flag
    /// makes it fire once, so each window triggers exactly one successor.
    /// </summary>
    bool IsStarting(object pCurrentValue)
    {
      var retVal = !started && (rowCount >= minRowCount);
      if (retVal)
      {
        started = true;
      }//if (retVal)//
      return retVal;
    }//IsStarting(object pCurrentValue)//

    bool CanDetachPrevious(object pCurrentValue)
    {
      // The predecessor started hop rows ahead, so it reaches the window size exactly when this
      // holds and has just completed in the same Advance call. For example, with size 4 and hop 2,
      // window B drops A at B's second row, when A reaches 4.
      var retVal = (rowCount >= maxRowCount - minRowCount);
      return retVal;
    }//CanDetachPrevious(object pCurrentValue)//

		/// <summary>
		/// Counts this window plus every earlier one still linked; for example, B linked to A gives
		/// 2.
		/// </summary>
		public override int GetDerivedCount()
		{
			int retVal = (previous == null) ? 1 : previous.GetDerivedCount() + 1;
			return retVal;
		}//GetDerivedCount()//

		/// <summary>
		/// Ordinal 0 is this window, 1 its predecessor, and so on; past the end of the chain the
		/// result is null.
		/// </summary>
		public override IDerivedElement GetWindowAt(int pOrdinal)
		{
			IDerivedElement retVal = (pOrdinal == 0) ? this :
          ((previous == null) ? null : previous.GetWindowAt(pOrdinal - 1));
			return retVal;
		}//GetWindowAt(int pOrdinal)//

		/// <summary>
		/// The row is counted here and in the predecessor first, so the predecessor completes
		/// before this window decides to drop it. A true result tells ReduceValues to start the
		/// next window.
		/// </summary>
		public bool Advance(object pCurrentValue)
		{
			++rowCount;
			// set value
			if (previous != null)
			{
				previous.Advance(pCurrentValue);
			}//if (previous != null)//

			if (IsFull(pCurrentValue))
			{
				MarkCompleted();
			}//if (IsFull(pCurrentValue))//

			if (CanDetachPrevious(pCurrentValue))
			{
				previous = null;
			}//if (CanDetachPrevious(pCurrentValue))//

			var retVal = IsStarting(pCurrentValue);
			return retVal;
		}//Advance(object pCurrentValue)//

    /// <summary>
    /// Completion runs down the chain and cuts the link, after which GetWindowAt and
    /// GetDerivedCount see only this window.
    /// </summary>
    public override void MarkCompleted()
    {
      base.MarkCompleted();
      if (previous != null)
      {
        previous.MarkCompleted();
      }//if (previous != null)
      previous = null;
    }//MarkCompleted()//
  }//sealed public class HoppingWindowState//

  /// <summary>
  /// Accepts from 1 to pNumArgsExpected arguments, the first being an SqlNode. If that first
  /// argument is itself a FunctionCall, it must be named Duration and the call is returned
  /// unchanged. Otherwise at least two arguments are needed, and a new call is built: an identifier
  /// literal holding the first node's q() text, followed by the remaining arguments.
  /// </summary>
  private static FunctionCall NormalizeArguments(FunctionCall pInputFunc, int pNumArgsExpected)
  {
    var operands = pInputFunc.GP();
    if ((operands == null) || (operands.GetCount() > pNumArgsExpected) ||
        (operands.GetCount() < 1)
        )
    {
      throw new Exception("Wrong parameters in function " + pInputFunc.q());
    }//if//

    var durationArgItem = operands.GetAt(0);
    if (!(durationArgItem is SqlNode))
    {
      throw new Exception("Wrong parameters in function " + pInputFunc.q());
    }//if (!(durationArgItem is SqlNode))//

    String durationCol = ((SqlNode)durationArgItem).q();
    if (durationArgItem is FunctionCall)
    {
      if (!StringHelper2.EqualsIgnoreCase(durationCol, "Duration"))
      {
        throw new Exception("Wrong parameters in function " + pInputFunc.q());
      }//if //
      return pInputFunc;
    }//if//
    //
    if (operands.GetCount() < 2)
    {
      throw new Exception("Wrong parameters in function " + pInputFunc.q());
    }//if//
    //
    var newArgs = new ItemList2<Expression>();
    newArgs.Add(new ValueExpression(LiteralKind.Identifier, durationCol));
    for (int argIndex = 1;
          (argIndex < pNumArgsExpected) &&
          (argIndex < operands.GetCount());
          ++argIndex
        )
    {
      newArgs.Add(operands.GetAt(argIndex));
    }//for//
    var result = new FunctionCall(pInputFunc.q(), newArgs);
    return result;
  }//NormalizeArguments(FunctionCall pInputFunc, int pNumArgsExpected)//

  /// <summary>
  /// base.CreateColumn prepares every argument and returns null, so this override returns null too.
  /// Subtree entry 1 is the size and the optional entry 2 is the hop; with two entries the hop
  /// equals the size. The rule 1 &lt;= hop &lt;= size must hold, so size 10 with hop 5 passes,
  /// while hop 0 or hop 12 throws.
  /// </summary>
  protected override ConnectionSettings5 CreateColumn(ICompilationContext pInfoPus)
  {
    var retVal = base.CreateColumn(pInfoPus);
    var durationArg = GetSubtree().GetAt(1);
    if (!durationArg.IsLiteral() || durationArg.IsEmpty())
    {
      throw new Exception("Wrong " + GetLabel() + " parameter value");
    }//if (!durationArg.IsLiteral() || durationArg.IsEmpty())//
    // The literal's value is unboxed directly to int, so a value boxed as another numeric type
    // throws InvalidCastException.
    windowSize = (int)durationArg.GetValue();

    if (GetSubtree().Length()==2)
    {
      hopSize = windowSize;
    }//if (GetSubtree().Length() == 2)//
    else
    {
      durationArg = GetSubtree().GetAt(2);
      if (!durationArg.IsLiteral() || durationArg.IsEmpty())
      {
        throw new Exception("Wrong " + GetLabel() + " parameter value");
      }//if (!durationArg.IsLiteral() || durationArg.IsEmpty())//
      hopSize = (int)durationArg.GetValue();
    }//if (GetSubtree().Length() == 2)//

    if (!((windowSize > 0) && (hopSize <= windowSize) && (hopSize >= 1)))
    {
      throw new Exception("Wrong " + GetLabel() + " parameter value");
    }//if//

    return retVal;
  }//CreateColumn(ICompilationContext pInfoPus)//

  protected override IElement ReduceValues(RecordList2<IElement> pParameters, object pStore)
  {
    IElement retVal;
    // With size 4 and hop 2, the first row creates A, and A reaches 2 rows on the third row, which
    // creates B. On the fifth row A fills and B reaches 2, which creates C linked to B.
    if ((currentState == null) || currentState.Advance(pStore))
    {
      // The state just advanced becomes the predecessor of the new state, which keeps overlapping
      // windows linked.
      currentState = new HoppingWindowState(null, windowSize, hopSize, currentState);
    }//if (currentState == null)//

    retVal = currentState;
    return retVal;
  }//ReduceValues(RecordList2<IElement> pParameters, Object pStore)//

  protected override IElement ReduceValuesSimple(RecordList2<IElement> pParameters)
  {
    // Totals are not reduced for this window, so BuildTotalCell receives null.
    IElement result = null;
    return result;
  }//ReduceValuesSimple(RecordList2<IElement> pParameters)//

  /// <summary>
  /// CreateColumn overwrites these defaults from the arguments, and both values count rows.
  /// </summary>
  private int windowSize = 1;
  private int hopSize = 1;

  private int precision = 4;
  private HoppingWindowState currentState;

  public HoppingWindow(FunctionCall pFunction, IExpression pParent)
      :
      this(pFunction, pParent, 4, "HoppingWindow")
  {
  }//HoppingWindow(FunctionCall pFunction, IExpression pParent)//

  /// <summary>
  /// pPrecision is also passed to NormalizeArguments as the argument limit: 4 for HoppingWindow, 3
  /// for TumblingWindow.
  /// </summary>
  protected HoppingWindow(FunctionCall pFunction, IExpression pParent, int pPrecision, string pFunctionName)
      :
      base(NormalizeArguments(pFunction, pPrecision), pFunctionName, pParent)
  {
    precision = pPrecision;
  }//HoppingWindow(FunctionCall pFunction, IExpression pParent, int pPrecision, string pFunctionName)//
}//class HoppingWindow//

}//namespace//

/*
 * Writes a nested trace of data-provider operations to the process's standard output. ReportIssue,
 * both Execute overloads, AddSlice and Note each open a TraceNode under the current one with a
 * running number. ReportException closes the current node and steps back to its parent, so the two
 * kinds of call must pair like brackets. Messages, symbols and parameters are written against
 * whatever node is open and are dropped when none is. The node tree and the stream are guarded by
 * one static lock, and ClearReport drops both so that the next operation opens standard output
 * again.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class ConsoleTracer

internal class ConsoleTracer : IDiagnosticsReporter
{
  /// <summary>
  /// Static, so every ConsoleTracer instance takes the same monitor even though current and output
  /// belong to each instance.
  /// </summary>
  private static readonly object syncRoot = new object();

  /// <summary>
  /// Innermost open operation. While it is null, every report except the start of a new operation
  /// is silently ignored.
  /// </summary>
  private TraceNode current;

  /// <summary>
  /// Numbers operations in start order and is not reset by ClearReport. For example, three nested
  /// starts get 1, 2 and 3, and a start made after popping two of them gets 4.
  /// </summary>
  private int operationCount;

  /// <summary>
  /// Nesting depth at which ReportException also dumps the result schema and rows; results closed
  /// at any other depth are not printed.
  /// </summary>
  private int resultTraceLevel;

  /// <summary>
  /// Opened lazily when a root operation starts. Write assumes it is non-null, which holds while
  /// current is non-null because BeginOperation sets both and ClearReport clears both.
  /// </summary>
  private System.IO.Stream output;



  /// <summary>
  /// Starts a new operation. Only the statement's target schema and the name are recorded;
  /// pAutoCommit and pSchemaDiscovery do not affect the trace.
  /// </summary>
  public void ReportIssue(EvdeFenStatement pStatement, string pOperationName, bool pAutoCommit, int pSchemaDiscovery)



  {
    BeginOperation(pStatement, null, pOperationName);
  }//ReportIssue(EvdeFenStatement pStatement, String pOperationName, bool pAutoCommit, int pSchemaDiscovery)//



  public void Execute(EvdeFenStatement pStatement, string pOperationName)
  {
    BeginOperation(pStatement, null, pOperationName);
  }//Execute(EvdeFenStatement pStatement, String pOperationName)//



  public void AddSlice(EvdeFenStatement pStatement, string pOperationName, int pSliceNumber)

  {
    // The label is the name, then " (#", then the slice number as formatted by StringUtil.vx, then
    // ")".
    BeginOperation(pStatement, null, pOperationName + " (#" + StringUtil.vx(pSliceNumber) + ")");
  }//AddSlice(EvdeFenStatement pStatement, String pOperationName, int pSliceNumber)//



  public void Execute(ColumnSchemaRow pSchema, string pOperationName)

  {
    // The schema is passed directly, so BeginOperation skips resolving it from a statement.
    BeginOperation(null, pSchema, pOperationName);
  }//Execute(ColumnSchemaRow pSchema, String pOperationName)//



  public void Note(string pOperationName)

  {
    // Opens a node with neither a statement nor a schema; it still needs a matching
    // ReportException to close it.
    BeginOperation(null, null, pOperationName);
  }//Note(String pOperationName)//



  /// <summary>
  /// Closes the current operation. When a result is given, no exception occurred and the node sits
  /// at resultTraceLevel, it first dumps the result's columns and rows; it then writes the end line
  /// and pops to the parent. With no open operation the call has no effect.
  /// </summary>
  public void ReportException(Exception pException, ResultSet pOperationResult)
  {
    lock (syncRoot)
    {
      if (current == null)
      {
        return;
      }//if (current == null)//
      if (pOperationResult != null)
      {
        if (pException == null)
        {
          var depth = current.GetLevel();
          if (depth == resultTraceLevel)
          {
            // The array from Rc serves as the column list for the header line.
            var resultSet = pOperationResult.Rc();
            TraceResultSchema(resultSet); // current level only
            // Both helpers take syncRoot again. C# monitors are reentrant, so the nested lock does
            // not block. If reading rows throws, the exception leaves before EndOperation and Pop
            // run, and current stays on this node.
            TraceResultSetData(pOperationResult);
          }//if (depth == resultTraceLevel)//
        }//if (pException == null)//
      }//if (pOperationResult != null)//
      EndOperation(pException);
      // EndOperation reads current and its parent, so the pop has to come after it.
      current = current.Pop(); // step up
    }//lock()//
  }//ReportException(Exception pException, ResultSet pOperationResult)//



  public void ReportNamed(string pMessage, TraceLevel pLevel)

  {
    // -1 stands for "no slice"; LogMessage prints the number only for TraceLevel.Slice.
    LogMessage(pMessage, pLevel, -1);
  }//ReportNamed(String pMessage, TraceLevel pLevel)//



  public void AddMessage(int pSliceNumber, string pMessage)

  {
    LogMessage(pMessage, TraceLevel.Slice, pSliceNumber);
  }//AddMessage(int pSliceNumber, String pMessage)//



  /// <summary>
  /// Dumps what a cursor state collected. If GetReferences gives a map, each kind is listed with
  /// its own elements; otherwise the flat GetObjects list is printed under "Unsupported".
  /// </summary>
  public void ReportSymbol(ICursorState pState, ArgumentKind pLevel)

  {
    lock (syncRoot)
    {
      if (current == null)
      {
        return;
      }//if (current == null)//
      Write("Current operation " + current.GetLevelText() + ":\r\n\t" +
          "~ Evaluation result\r\nPushing level: " + pLevel);
      var elements = pState.GetReferences();
      if (elements == null)
      {
        Write("\r\nUnsupported");
        LogElements(pState.GetObjects());
      }//if (elements == null)//
      else
      {
        LogNestedElements(elements);
      }//if (elements == null)//
      Write("\r\n\r\n");
    }//lock (syncRoot)//
  }//ReportSymbol(ICursorState pState, ArgumentKind pLevel)//



  public void ReportLocation(EvdeFenStatement pStatement)
  {
    object lockObject = syncRoot;
    // Parameters are read before the lock is taken. If wQ gives null or its E() is 0, nothing is
    // written, not even the header.
    var parameters = pStatement.wQ();
    if ((parameters == null) || (parameters.E() == 0))
    {
      return;
    }//if (parameters == null)//
    lock (lockObject)
    {
      if (current == null)
      {
        return;
      }//if (current == null)//
      Write("Current operation " + current.GetLevelText() + ":\r\n\t" + "~ Pushed parameters: ");
      // Entries are separated by a comma with no space. A null entry still gets its separator, so
      // "a = 1,,c = 3" shows a gap where the null entry sits.
      for (int orderNum=0; orderNum<parameters.E(); ++orderNum)
      {
        var parameter = parameters.p(orderNum);
        if (orderNum > 0)
        {
          Write(",");
        }//if (orderNum>0)
        if (parameter != null)
        {
          Write(parameter.GetText() + " = " + parameter.ToText());
        }//if (parameter != null)//
      }//for//
      Write("\r\n\r\n");
    }//lock(lockObject)//
  }//ReportLocation(EvdeFenStatement pStatement)//



  /// <summary>
  /// Write sends text straight to the stream and nothing is buffered, so there is nothing to emit
  /// here; GetReportText likewise returns an empty string.
  /// </summary>
  public void ReportAll()
  {
  }//ReportAll()//



  public String GetReportText()

  {
    var result = "";
    return result;
  }//GetReportText()//



  /// <summary>
  /// The stream is not closed here, only forgotten, along with the whole open tree; operationCount
  /// keeps counting.
  /// </summary>
  public void ClearReport()
  {
    lock (syncRoot)
    {
      output = null;
      current = null;
    }//lock (syncRoot)//
  }//ClearReport()//



  private void BeginOperation(EvdeFenStatement pConnection, ColumnSchemaRow pNewTableSchema,
    string pOperationName
    )
  {
    // The schema is resolved outside the lock. Any null along ww(), GetTarget() and GetNode()
    // leaves the node without a schema.
    if ((pNewTableSchema==null) && (pConnection!=null))
    {
      var queryProcessor = pConnection.ww();
      var queryOperands = queryProcessor == null ? null : queryProcessor.GetTarget();
      pNewTableSchema = queryOperands == null ? null :
        queryOperands.GetNode();
    }//if ((pNewTableSchema==null) && (pConnection!=null))//
    lock (syncRoot)
    {
      // A root operation opens standard output if needed; later operations become children of
      // current.
      if (current == null)
      {
        if (output == null)
        {
          output = System.Console.OpenStandardOutput();
        }//if//
        // The increment happens before use, so the first operation is numbered 1.
        current = new TraceNode(pNewTableSchema, pOperationName, operationCount = operationCount + 1);
      }//if (current == null)//
      else
      {
        current = current.CreateChild(pNewTableSchema, pOperationName, operationCount = operationCount + 1);
      }//if (current == null)//
      // The node's ToString supplies the header text.
      Write("\r\nNew operation " + current + "\r\n");
    }//lock (syncRoot)//
  }//BeginOperation(EvdeFenStatement pConnection, ColumnSchemaRow pNewTableSchema, String pOperationName)//



  private void Write(string pText)

  {
    // Every caller holds syncRoot and has checked that an operation is open, which guarantees
    // output is set; the bytes come from StringUtil.xI and are written without buffering.
    byte[] bytes = StringUtil.xI(pText);
    this.output.Write(bytes, 0, bytes.Length);
  }//Write(String pText)//



  private void LogMessage(string pMessage, TraceLevel pLevel, int pSliceNumber)

  {
    // Messages for which StringUtil.vO returns true are dropped before the lock is taken.
    if (StringUtil.vO(pMessage))
    {
      return;
    }//if//
    lock (syncRoot)
    {
      if (current == null)
      {
        return;
      }//if (current == null)//
      if (pMessage != null)
      {
        var prefix = "";
        // Info and Detail share "~", Important gets "*", Warning gets "(!!!)" and Slice gets
        // "(Slice n)". For example, slice 2 with "done" gives "(Slice 2) done". Any other level
        // gets an empty prefix, so the message starts with a space.
        if (pLevel.Equals(TraceLevel.Info) || pLevel.Equals(TraceLevel.Detail))
        {
          prefix = "~";
        }
        else if (pLevel.Equals(TraceLevel.Important))
        {
          prefix = "*";
        }
        else if (pLevel.Equals(TraceLevel.Warning))
        {
          prefix = "(!!!)";
        }
        else if (pLevel.Equals(TraceLevel.Slice))
        {
          prefix = "(Slice " + pSliceNumber + ")";
        }//if//
        var message = prefix + " " + pMessage;
        Write("Current operation " + current.GetLevelText() + ":\r\n\t" + message + "\r\n");
      }//if (pMessage != null)//
    }//lock (syncRoot) -- logMessage//
  }//LogMessage(String pMessage, TraceLevel pLevel, int pSliceNumber)//



  private void LogElements(RecordList2<object> pElements)

  {
    // A null or empty list prints nothing, not even the "elements:" header.
    if ((pElements == null) || (pElements.Length() == 0))
    {
      return;
    }//if (pElements == null)//
    var printer = IdentifierFormatter.I();
    Write("\telements:\r\n");
    // Elements already printed are skipped by Equals and GetHashCode, so a repeated entry appears
    // once.
    var dup = new System.Collections.Generic.HashSet<object>();
    foreach (var el in pElements)
    {
      if (dup.Contains(el))
      {
        continue;
      }//if//
      dup.Add(el);
      // The first matching branch wins, so an element that fits several of these types is printed
      // by the earliest branch.
      if (el is ComparePredicate)
      {
        Write("\t\tSqlCriteria: " + printer.AO((ComparePredicate)el));
      }
      else if (el is BinaryPredicate)
      {
        Write("\t\tSqlCondition: " + printer.AO((BinaryPredicate)el));
      }
      else if (el is SqlNode)
      {
        Write("\t\tSqlColumn: " + printer.AO((SqlNode)el));
      }
      else if (el is QualifiedName)
      {
        Write("\t\tSqlTable: " + printer.Al((QualifiedName)el));
      }
      else if (((object)el) == QueryTranslator.FailureSentinel)
      {
        Write("\t\tWHERE (partial only)");
      }
      else if (((object)el) == QueryTranslator.NullSentinel)
      {
        Write("\t\tGROUP BY (partial)");
      }
      else if (el is Projection)
      {
        Write("\t\tSqlJoin: " + printer.AO(((Projection)el).j()));
      }
      else
      {
        Write("\t\t " + el);
      }//if//
      Write("\r\n");
    }//foreach//
  }//LogElements(RecordList2<object> pElements)//



  private void LogNestedElements(ConnectionProperties<ArgumentKind, RecordList2<object>> pElems)
  {
    if ((pElems == null) || (pElems.F() == 0))
    {
      return;
    }//if (pElems == null)//
    // The loop runs while ie() is true and casts each ib() result to ArgumentKind, which labels
    // the list printed below it.
    var keyIterator = pElems.Y();
    while (keyIterator.ie())
    {
      var element = (ArgumentKind)keyIterator.ib();
      Write("\r\nUnsupported '" + element + "'");
      LogElements(pElems.j(element));
    }//while//
  }//LogNestedElements(ConnectionProperties<ArgumentKind, RecordList2<object>> pElems)//



  /// <summary>
  /// Prints one header row inside a "&lt;!-- --&gt;" block: the tag "#00000 " followed by one "|
  /// a(b).c(d) " cell per column, built from GetUsername with GetDisplayName and GetPassword with
  /// GetUnitName.
  /// </summary>
  private void TraceResultSchema(ConnectionSettings5[] pSchema)
  {
    lock (syncRoot)
    {
      if (current == null)
      {
        return;
      }//if (current == null)//
      Write("Current operation " + current.GetLevelText() + ":\r\n\t" +
          "~ Intermediate schema\r\n<!--\r\n(header)");
      var line = String.Format("#{0:d5} ", 0);
      for (int i = 0; i < pSchema.Length; i++)
      {
        line += String.Format("| {0}.{1} ",
            pSchema[i].GetUsername() + "(" + pSchema[i].GetDisplayName() + ")",
            pSchema[i].GetPassword() + "(" + pSchema[i].GetUnitName() + ")");
      }//for (int i = 0; i < pSchema.Length; i++)//
      Write("\r\n" + line);
      Write("\r\n-->\r\n\r\n");

    }//lock (syncRoot) -- traceResultSchema//
  }//TraceResultSchema(ConnectionSettings5[] pSchema)//



  private void TraceResultSetData(ResultSet pSource)
  {
    lock (syncRoot)
    {
      if (current == null)
      {
        return;
      }//if (current == null)//
      var resultSchema = pSource.Rc();
      Write("Current operation " + current.GetLevelText() + ":\r\n\t" +
          "~ Intermediate result set\r\n<!--");
      try
      {
        string line;
        // The counter i starts at 1 for the first row, and d5 pads it, so row 12 is tagged #00012.
        // Values are joined by "|" and a null shows as <NULL>. The column count comes from the
        // schema read before the loop.
        for (int i = 0; pSource.Ri(); )
        {
          line = String.Format("#{0:d5} ", i = i + 1);
          for (int col = 0; col < resultSchema.Length; col++)
          {
            var value = pSource.Ve(col);
            line = String.Format("{0}|{1}", line,
                value == null ? "<NULL>" : value);
          }//for//
          Write("\r\n" + line);
        }//for//
      }
      catch (Exception e)
      {
        // A failure while reading rows is rethrown as a new Exception whose text carries the
        // original message; the finally block still writes the closing marker first.
        throw new Exception("[Tracing info] Getting result set while tracing " +
          "has been interrupted by exception: " + e.Message)
          ;
      }//try//
      finally
      {
        Write("\r\n-->\r\n\r\n");
      }//try/
    }//lock (syncRoot) -- traceResultSetData//
  }//TraceResultSetData(ResultSet pSource)//



  /// <summary>
  /// Writes the closing line but does not pop; the caller does that. A root node names "parent
  /// IDataAccess" as its return target, and an exception is shown by its Message, or by ToString
  /// when Message is null.
  /// </summary>
  private void EndOperation(Exception pException)

  {
    if (current == null)
    {
      return;
    }//if (current == null)//
    var parent = current.GetParent();
    var parentText = (parent == null) ? "parent IDataAccess" : parent.GetLevelText();
    if (pException == null)
    {
      Write("Ended operation " + current.GetLevelText() +
          " (return to " + parentText + "): " + current.GetText() + "\r\n");
    }//if (pException == null)//
    else
    {
      Write("Exception " + (pException.Message == null ? pException.ToString() : pException.Message) +
          " while ending operation " + current.GetLevelText() + " (return to " + parentText + "): " +
          current.GetText() + "\r\n");
    }//if (pException == null)//
  }//EndOperation(Exception pException)//
}//class ConsoleTracer//

}//namespace//

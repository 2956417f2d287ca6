using System;
using System.Diagnostics;

namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class NullTracer
internal class NullTracer: IDiagnosticsReporter
{
  private static NullTracer instance = new NullTracer();

  public static NullTracer GetInstance()
  {
    var retVal = instance;
    return retVal;
  }//GetInstance()//

  public void ReportIssue(EvdeFenStatement pStatement, string pOperationName, bool pAutoCommit, int pSchemaDiscovery)
  {
  }//ReportIssue(EvdeFenStatement pStatement, String pOperationName, bool pAutoCommit, int pSchemaDiscovery)//

  public void Execute(EvdeFenStatement pStatement, string pOperationName)
  {
  }//Execute(EvdeFenStatement pStatement, String pOperationName)//

  public void AddSlice(EvdeFenStatement pStatement, string pOperationName, int pSliceNumber)
  {
  }//AddSlice(EvdeFenStatement pStatement, String pOperationName, int pSliceNumber)//

  public void Execute(ColumnSchemaRow pSchema, string pOperationName)
  {
  }//Execute(ColumnSchemaRow pSchema, String pOperationName)//

  public void Note(string pOperationName)
  {
  }//Note(String pOperationName)//

  public void ReportException(Exception pException, ResultSet pOperationResult)
  {
  }//ReportException(Exception pException, ResultSet pOperationResult)//

  public void ReportNamed(string pMessage, TraceLevel pLevel)
  {
  }//ReportNamed(String pMessage, TraceLevel pLevel)//

  public void AddMessage(int pSliceNumber, string pMessage)
  {
  }//AddMessage(int pSliceNumber, String pMessage)//

  public void ReportSymbol(ICursorState pState, ArgumentKind pLevel)
  {
  }//ReportSymbol(ICursorState pState, ArgumentKind pLevel)//

  public void ReportLocation(EvdeFenStatement pStatement)
  {
  }//ReportLocation(EvdeFenStatement pStatement)//

  public void ReportAll()
  {
  }//ReportAll()//

  public String GetReportText()
  {
    var result = "";
    return result;
  }//GetReportText()//

  public void ClearReport()
  {
  }//ClearReport()//
}//class NullTracer//

}//namespace//

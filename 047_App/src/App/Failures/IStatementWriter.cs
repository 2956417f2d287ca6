/*
 * Writes PnC statements and Expr requests, optionally with ColumnInfo fields, with separate
 * BeginStatement and EndStatement calls.
 */
namespace App.Failures {
  internal interface IStatementWriter {



    void WriteStatement(PnC statement);
    void WriteStatementWithFields(Expr expression,ColumnInfo[] columns);
    void BeginStatement();
    void EndStatement();
    void WriteRequest(Expr expression);
  }
}

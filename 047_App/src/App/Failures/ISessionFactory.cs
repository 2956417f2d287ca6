/*
 * Creates ISqlCommand sessions from a FunctionCall or from a name, index and value, registers a
 * command, and tries opening with an Expr and a call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ISessionFactory {



    ISqlCommand CreateSession(FunctionCall call);
    ISqlCommand CreateNamedSession(string name,int index,string value);
    void RegisterSession(ISqlCommand command);
    bool TryOpen(Expr expression,FunctionCall call);
  }
}

/*
 * Handles an nDU request together with an Expr expression.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRequestHandler {



    void HandleRequest(nDU request,Expr expression);
  }
}

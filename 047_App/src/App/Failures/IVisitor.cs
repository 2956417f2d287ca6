/*
 * Four visit methods taking Expr, Node, ColumnExpression and nxY arguments.
 */
namespace App.Failures {
  internal interface IVisitor {



    void VisitRequest(Expr expression);
    void VisitSession(Node node);
    void VisitExpression(ColumnExpression column);
    void VisitNode(nxY node);
  }
}

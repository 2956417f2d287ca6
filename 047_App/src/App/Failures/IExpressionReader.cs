/*
 * IsExpression tests a ColumnExpression; ReadExpression maps one to a SqlExpression.
 */
namespace App.Failures {
  internal interface IExpressionReader {



    SqlExpression ReadExpression(ColumnExpression column);
    bool IsExpression(ColumnExpression column);
  }
}

/*
 * Turns a SqlExpression into an nmQ, the type IPairProvider.GetSource returns.
 */
namespace App.Failures {
  internal interface IExpressionBuilder {



    nmQ BuildExpression(SqlExpression expression);
  }
}

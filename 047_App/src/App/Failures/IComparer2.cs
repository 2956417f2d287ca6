/*
 * Compares two SqlExpression values for equality, and merges two into one result.
 */
namespace App.Failures {
  internal interface IComparer2 {



    bool IsEqual(SqlExpression left,SqlExpression right);
    SqlExpression Merge(SqlExpression left,SqlExpression right);
  }
}

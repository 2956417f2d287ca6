/*
 * Orders ColumnInfo values by N, by ordinal comparison ignoring case, except that a column with M
 * set compares as the name "a", which puts key columns near the front.
 */
using System;
using System.Collections.Generic;
namespace bn220f
{
  class ColumnComparer
    : System.Collections.Generic.IComparer<ColumnInfo>
  {
    public int Compare(ColumnInfo left, ColumnInfo right)
    {
      string leftName = left.N;
      string rightName = right.N;

      if (left.M)
      {
        leftName = "a";
      }

      if (right.M)
      {
        rightName = "a";
      }

      int result = string.Compare(
        leftName,
        rightName,
        System.StringComparison.OrdinalIgnoreCase);

      return result;
    }
  }
}

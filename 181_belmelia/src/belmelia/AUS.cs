/*
 * Compares two 'name|count' strings by the value rH.DA gives for the text after the '|', the
 * larger sorting later, and calls rH.AF on the names only when those values are equal.
 */
namespace belmelia
{
  using ceo240r;
  using System;
  using System.Collections;
  using System.Collections.Generic;

  internal sealed class AUS : IComparer
  {
    public int Compare(Object a, Object b)
    {
      int leftCount = 0;
      int rightCount = 0;
      String leftName = "";
      String rightName = "";
      try
      {
        String[] left = rH.Aq((String) a, "|");
        String[] right = rH.Aq((String) b, "|");
        leftName = left[0];
        rightName = right[0];
        leftCount = rH.DA(left[1], 0);
        rightCount = rH.DA(right[1], 0);
      }
      catch (OW)
      {
      }
      // An OW thrown while splitting or reading leaves anything not yet assigned at 0 or empty, so
      // malformed strings still get an ordering instead of an error.
      int result;
      if (leftCount == rightCount)
        result = rH.AF(leftName, rightName);
      else if (leftCount > rightCount)
        result = 1;
      else
        result = -1;
      return result;
    }
  }
}

/*
 * Returns the floor of the single argument, or null when IsValidArgument returns true. Math.Floor
 * rounds toward negative infinity, so -2.5 becomes -3.0 before py converts it.
 */
using System;

namespace QueryRewriting
{
  class FloorFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FloorFunction():base("FLOOR", 11, 1, 1)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      if(IsValidArgument(b[0]))
        return null;

      double q_ = ValueConverter.pR(b[0],0);
      object result = ValueConverter.py(Math.Floor(q_),0);
      return result;
    }
  }
}

/*
 * Converts the first argument with GetOrConvertNode and shifts it with L by minus its k() value.
 * An optional shift of seven times the integer second argument follows, and a new value is built
 * from u(), v() and o().
 */
namespace QueryRewriting
{
  class FirstDayOfWeekFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FirstDayOfWeekFunction():base("FDWEEK", 5, 1, 2)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      DateTimeParameterValue date = GetOrConvertNode(a,b[0],DateTimeParameterValue.s());
      int weeks;
      object result ;

      // The k() shift is applied before the week offset, so a second argument of 2 adds L(14) to
      // the already adjusted value.
      date.L(-date.k());

      if(b.Length>=2)
      {
        weeks = ValueConverter.py(b[1],0);
        date.L(7*weeks);
      }

      result = new DateTimeParameterValue(date.u(),date.v(),date.o());

      return result;
    }
  }
}

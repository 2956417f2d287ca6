/*
 * Converts the first argument with GetOrConvertNode and shifts it in place with W by the integer
 * second argument, if one is given. It then returns a new DateTimeParameterValue built from the
 * shifted value's u() and v(), with 1 as the third constructor argument.
 */
namespace QueryRewriting
{
  class FirstDayOfMonthFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FirstDayOfMonthFunction():base("FDMONTH", 5, 1, 2)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      DateTimeParameterValue date = GetOrConvertNode(a,b[0],DateTimeParameterValue.s());
      int months;
      object result;

      if(b.Length>=2)
      {
        months = ValueConverter.py(b[1],0);
        date.W(months);
      }

      result = new DateTimeParameterValue(date.u(),date.v(),1);
      return result;
    }
  }
}

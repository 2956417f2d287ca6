/*
 * Turns a day count into a date. It starts from a DateTimeParameterValue constructed from 1582,
 * 10, 15, 0, 0, 0 and shifts it with L by the count minus GregorianStartDays. Counts below that
 * constant throw.
 */
namespace QueryRewriting
{
  class FromDaysFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FromDaysFunction():base("FROM_DAYS", 5, 1, 1)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);
      int days;
      object result ;

      if(IsValidArgument(b[0]))
        return null;

      days = ValueConverter.py(b[0],0);
      DateTimeParameterValue date = new DateTimeParameterValue(1582, 10, 15, 0, 0, 0);
      // A count of exactly 578101 leaves the starting value unshifted, while 578111 shifts it by
      // L(10). Nc(1) is then applied to the shifted value before it is returned.
      if (days >= GregorianStartDays)
      {
        date.L(days - GregorianStartDays);
        date.Nc(1);
        result = date;
      }
      else
        throw FunctionErrors.CreateException("Function","Function '{0}': The date should not be earlier than 1582-10-15, since the function is not reliable for date earlier than 1582-10-15.",GetName());

      return result;
    }

    //==========================================================================
    private static int GregorianStartDays = 578101;
  }
}

/*
 * Checks the argument count itself, then returns whatever a CurrentTimestampFunction created on
 * each call yields for the same context and arguments.
 */
namespace QueryRewriting
{
  class GetDateFunction:ScalarFunctionBase
  {
    //==========================================================================
    public GetDateFunction():base("GETDATE", 6, 0, 0)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      CurrentTimestampFunction current = new CurrentTimestampFunction();
      object result;

      result = current.Invoke(a, b);
      return result ;
    }
  }
}

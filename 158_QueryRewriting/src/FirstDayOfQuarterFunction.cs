/*
 * Converts the first argument with GetOrConvertNode and, if a second argument is given, shifts it
 * with W by three times that integer. A further W shift derived from v() follows, and a new value
 * is built from u() and v() with 1 as the third constructor argument.
 */
namespace QueryRewriting
{
  class FirstDayOfQuarterFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FirstDayOfQuarterFunction():base("FDQUARTER", 5, 1, 2)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      DateTimeParameterValue date = GetOrConvertNode(a,b[0],DateTimeParameterValue.s());
      int quarters;
      object result;

      if(b.Length>=2)
      {
        quarters = ValueConverter.py(b[1],0);
        date.W(quarters*3);
      }

      // Multiplication and % have equal precedence, so the shift is (-(v()-1)) % 3. A v() of 5
      // gives -1, 3 gives -2, and 1, 4, 7 or 10 give 0.
      date.W(-1*(date.v()-1)%3);
      result = new DateTimeParameterValue(date.u(),date.v(),1);

      return result;
    }
  }
}

/*
 * Returns the largest argument, found by pairwise GreaterThan comparisons through the context's
 * FunctionRegistry. BindArguments collects one type code per argument, and ResolveType chooses the
 * result code from them by fixed priority checks.
 */
namespace QueryRewriting
{
  class GreatestFunction:ScalarFunctionBase
  {
    //==========================================================================
    public GreatestFunction():base("GREATEST", -99, 1, -1)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      object greatest, result;
      // A single argument is returned as is, even when null, without any comparison.
      if(b.Length==1)
      {
        result=b[0];
      }
      else
      {
        greatest = b[0];
        // Only the first argument is tested with == null. Later arguments go through
        // IsValidArgument, and the first null-like one stops the scan and makes the result null.
        if (greatest == null)
        {
          result = null;
        }
        else
        {
          FunctionRegistry registry = a.gf();

          bool hasNull = false;
          int j = 1;
          object k, o;
          while(j < b.Length)
          {
            k = b[j];
            if(IsValidArgument(k))
            {
              hasNull = true;
              break;
            }

            // The current greatest is replaced only when the comparison result is a true bool.
            // Ties keep the earlier argument, and a null comparison result leaves it unchanged;
            // for example, 3, 7, 5 gives 7.
            o = registry.dK(k,greatest,ComparisonOp.GreaterThan);
            if(o!=null&&(bool)o)
              greatest = k ;

            j++;
          }

          result = hasNull ? null : greatest;
        }
      }

      return result;
    }

    //==========================================================================
    public override global::ExpressionNode BindArguments(global::ExpressionNode[] a)
    {
      // An argument with neither lS() nor lm() keeps the array default of 0. No check in
      // ResolveType matches 0, so such an argument leads resolution to 16.
      int[] b = new int[a.Length];

      int a1 = 0 ;
      while(a1<a.Length)
      {
        if(a[a1].lS()!=null)
        {
          b[a1] = a[a1].lS().q();
        }
        else if(a[a1].lm()!=null)
        {
          b[a1] = a[a1].lm().Y();
        }
        a1++;
      }

      int typeCode = ResolveType(b) ;
      ErrorInfo b_  = new ErrorInfo(-1,"","","","",GetName(), GetName(),typeCode,
        0,0,0,0,false,false,false,true,true,false,false,null,
        null,null);

      global::ExpressionNode c_  = new FunctionExpression(b_,null);
      return c_;
    }

    //==========================================================================
    private static int ResolveType(int[] a)
    {
      int j2 = 16 ;

      // Numeric codes are ranked 7, 8, 15, 12, 11, so {11, 8} gives 8. A list containing only 10s
      // passes AreAllNumeric but matches none of these checks and returns 16, as does an empty
      // list.
      if(AreAllNumeric(a))
      {
        foreach(int t in a)
        {
          if(t==7)
            return 7;
        }

        foreach(int t in a)
        {
          if(t==8)
            return 8;
        }

        foreach(int t in a)
        {
          if(t==15)
            return 15;
        }

        foreach(int t in a)
        {
          if(t==12)
            return 12;
        }

        foreach(int t in a)
        {
          if(t==11)
            return 11;
        }
      }
      else
      {
        // Non-numeric lists yield 6, 5 or 17 only when every argument has that same code. Any
        // other mix returns 16.
        if(AllOfType(a,6))
          return 6;

        if(AllOfType(a,5))
          return 5;

        if(AllOfType(a,17))
          return 17;

        foreach(int t in a)
        {
          if(t==16)
            return 16;
        }
      }

      return j2 ;
    }

    //==========================================================================
    private static bool AreAllNumeric(int[] a)
    {
      foreach(int t in a)
      {
        if(t!=12&&t!=7&&t!=15&&t!=8&&t!=11&&t!=10)
          return false ;
      }

      return true ;
    }

    //==========================================================================
    private static bool AllOfType(int[] a,int b)
    {
      foreach(int t in a)
      {
        if(t!=b)
          return false ;
      }

      return true ;
    }
  }
}

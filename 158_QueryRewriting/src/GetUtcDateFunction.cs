/*
 * With no arguments, returns what a new SysUtcDateTimeFunction yields. With one argument, converts
 * a string or DateTimeParameterValue through VS().
 */
using System;

namespace QueryRewriting
{
  class GetUtcDateFunction:ScalarFunctionBase
  {
    //==========================================================================
    public GetUtcDateFunction():base("GETUTCDATE", 6, 0, 1)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      object d_ ;
      if(b!=null && b.Length>0)
      {
        d_ = b[0] ;
        DateTimeParameterValue h_ = null ;

        // If DateTimeParameterValue.N cannot parse the string, h_ stays null and the method
        // returns null instead of throwing. An argument of any other type also returns null.
        if(d_ is string)
        {
          try
          {
            h_ = DateTimeParameterValue.N((string)d_);
          }
          catch(Exception )
          {
          }
        }
        else if(d_ is DateTimeParameterValue)
        {
          h_ = (DateTimeParameterValue)d_;
        }

        if(h_!=null)
        {
          object vv_ = h_.VS() ;
          return vv_ ;
        }
      }
      else
      {
        SysUtcDateTimeFunction utcNow = new SysUtcDateTimeFunction();
        object vv_ = utcNow.Invoke(a,b);
        return vv_;
      }

      return null ;
    }
  }
}

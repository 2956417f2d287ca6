/*
 * Converts an epoch offset to a DateTimeParameterValue. The first argument is read as seconds
 * unless a second argument converted by pe is false, in which case it is read as milliseconds.
 */
using System;

namespace QueryRewriting
{
  class FromUnixTimeFunction:ScalarFunctionBase
  {
    //==========================================================================
    public FromUnixTimeFunction():base("FROM_UNIXTIME", 6, 1, 2)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      long time ;
      bool inSeconds;
      DateTimeParameterValue date;
      object result ;

      // Any null-like argument returns null before any conversion is attempted.
      if(b.Length==2)
      {
        if(IsValidArgument(b[0]) || IsValidArgument(b[1]))
          return null;
      }
      else if(b.Length==1)
      {
        if(IsValidArgument(b[0]))
          return null;
      }

      time = ValueConverter.pg(b[0],-1);
      inSeconds = true;

      if(b.Length>1)
      {
        inSeconds = ValueConverter.pe(b[1],true);
      }

      // For example, 86400 seconds becomes 86,400,000 milliseconds, which gives 1970-01-02 00:00
      // UTC.
      if(inSeconds)
        time = time*1000;

      date = FromMilliseconds(time);

      result = date ;
      return result;
    }

    //==========================================================================
    private DateTimeParameterValue FromMilliseconds(long milliseconds)
    {
      // DateTime.AddMilliseconds throws ArgumentOutOfRangeException when the result falls outside
      // DateTime's range. Its message is passed on as the template of the function error.
      try
      {
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return new DateTimeParameterValue(epoch.AddMilliseconds(milliseconds));
      }
      catch (Exception ex)
      {
        throw FunctionErrors.CreateException("Function", ex.Message);
      }
    }
  }
}

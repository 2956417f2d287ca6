/*
 * Returns one component of a date-time value, chosen by a part name that is lower-cased and looked
 * up in a static table of six names. The DatePart found drives a switch over the date's accessor
 * methods. A date argument that is already a DateTimeParameterValue is used directly; anything
 * else is converted from its string form with pb.
 */
using System;

namespace QueryRewriting
{
  class ExtractFunction:ScalarFunctionBase
  {
    //==========================================================================
    static ExtractFunction()
    {
      dateParts = new LookupTable<string, DatePart>();
      dateParts.j("year", DatePart.Year);
      dateParts.j("month", DatePart.Month);
      dateParts.j("day", DatePart.Day);
      dateParts.j("hour", DatePart.Hour);
      dateParts.j("minute", DatePart.Minute);
      dateParts.j("second", DatePart.Second);
    }

    //==========================================================================
    public ExtractFunction():base("EXTRACT", 11, 2, 2)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      string partName ;

      // The part name is checked before the date, so a null or empty name throws even when the
      // date argument is null.
      if(IsValidArgument(b[0]) || ValueConverter.pn(b[0],null).Length<=0)
        throw FunctionErrors.CreateException("Function", "Function '{0}': The date part cannot be null.", GetName());

      // Lower-casing lets "YEAR" or "Year" match the lower-case keys added in the static
      // constructor.
      partName = ValueConverter.pn(b[0],null).ToLower() ;

      DateTimeParameterValue date;
      DatePart part;

      // A null date returns null before the part name is looked up. An unsupported name such as
      // "week" with a null date therefore gives null rather than an error.
      if(IsValidArgument(b[1]))
        return null;

      if(b[1] is DateTimeParameterValue)
        date = (DateTimeParameterValue)b[1];
      else
      {
        string text = ValueConverter.pn(b[1],null);
        if(StringUtil.uu(text))
          return null;

        date = ValueConverter.pb(text,new DateTimeParameterValue());
      }

      if(dateParts.ContainsKey(partName))
        part = dateParts.t(partName) ;
      else
        throw FunctionErrors.CreateException("Function", "Function '{0}': The parameter '{1}' is not supported!", GetName(), partName);

      switch(part)
      {
        case DatePart.Year:return date.u();
        case DatePart.Month:return date.v();
        case DatePart.Day:return date.o();
        case DatePart.Hour:return date.sr();
        case DatePart.Minute:return date.sH();
        case DatePart.Second: return date.sI();
        default:
          throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date-part string.", GetName());
      }
    }

    //==========================================================================
    private static LookupTable<string,DatePart> dateParts;
  }
}

/*
 * Formats a date, time or number, with the last argument as the output pattern. With three
 * arguments the middle one is an input pattern, used only when a string value is parsed as a date.
 */
using System;

namespace QueryRewriting
{
  class FormatFunction: ScalarFunctionBase
  {
    //==========================================================================
    public FormatFunction():base("FORMAT", 16, 2, 3)
    {
    }

    //==========================================================================
    public override object Invoke(EvaluationContext a,object[] b)
    {
      ValidateArgumentCount(b);

      object value ;

      if(IsValidArgument(b[0]))
        return null;

      string format = null, inputFormat = null;

      value = b[0];

      if(b.Length>2)
      {
        inputFormat = ValueConverter.pn(b[1],null);
        format = ValueConverter.pn(b[2],null);
      }
      else
        format = ValueConverter.pn(b[1],null);

      object result = null;
      bool formatted = false;

      // A string first tries date parsing and np formatting. Any exception is swallowed and leaves
      // formatted false, so a string that fails date parsing falls through to the numeric path.
      if (value is string)
      {
        try
        {
          DateTimeParameterValue date;
          if (inputFormat != null)
            date = DateTimeParameterValue.u((string)value, inputFormat);
          else
            date = DateTimeParameterValue.N((string)value);

          result = date.np(format);
          formatted = true;
        }
        catch (System.Exception)
        {
        }
      }
      else
      {
        if (value is DateTimeParameterValue)
        {
          result = ((DateTimeParameterValue) value).np(format);
          formatted = true;
        }
        else if (value is TimeValue)
        {
          result = ((TimeValue)value).nc(format);
          formatted = true;
        }
      }

      // An unformatted value is returned unchanged when there is no pattern or when its text fails
      // an invariant-culture decimal parse. Otherwise decimal.ToString(format) uses the current
      // culture, so "1234.5" with "N2" gives "1,234.50" under an en-US culture.
      if (!formatted)
      {
        if (format == null)
        {
          result = value;
        }
        else
        {
          string text = value.ToString();
          decimal d_;
          if (decimal.TryParse(text,
            System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture, out d_))
          {
            result = d_.ToString(format);
          }
          else
            result = value;
        }
      }

      return result;
    }
  }
}

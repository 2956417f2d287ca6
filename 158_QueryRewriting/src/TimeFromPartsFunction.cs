/*
 * Builds a time-of-day value on 1970-01-01 from hour, minute, second, a fraction and its
 * precision. Each argument is converted inside its own try, so a failure names the part. Hour,
 * minutes, seconds and precision are then range-checked in that order. The fraction's digits are
 * padded or cut to the precision, then reduced to three digits for the value.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TimeFromPartsFunction : ScalarFunctionBase
    {
        public TimeFromPartsFunction() : base("TIMEFROMPARTS", 17, 5, 5)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            int hour, minutes, seconds, fraction, precision;

            try
            {
                hour = ValueConverter.py(args[0], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[] { GetName() });
            }

            try
            {
                minutes = ValueConverter.py(args[1], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[] { GetName() });
            }

            try
            {
                seconds = ValueConverter.py(args[2], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Seconds is not a valid value.", new object[] { GetName() });
            }

            try
            {
                fraction = ValueConverter.py(args[3], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Fraction is not valid.", new object[] { GetName() });
            }

            try
            {
                precision = ValueConverter.py(args[4], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Precision parameter is not valid.", new object[] { GetName() });
            }

            if(hour < 0 || hour > 23)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Value of hour does not fall into the valid range.", new object[] { GetName() });
            }

            if(minutes < 0 || minutes > 59)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Value of minute does not fall into the valid range.", new object[] { GetName() });
            }

            if(seconds < 0 || seconds > 59)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Value of seconds does not fall into the valid range.", new object[] { GetName() });
            }

            // Precision runs from 0 to 7, the most fraction digits this function pads or cuts to.
            if(precision < 0 || precision > 7)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Value of precision does not fall into the valid range.", new object[] { GetName() });
            }

            // The fraction's decimal digits are padded with zeros on the right up to the
            // precision, so fraction 5 with precision 3 becomes "500" and 12345 with precision 7
            // becomes "1234500".
            string tmp = "" + fraction;
            if(precision > tmp.Length)
            {
                int add = precision - tmp.Length;
                while(add > 0)
                {
                    tmp += "0";
                    add--;
                }
            }
            else
            {
                // A precision of 0 empties the digit string.
                if(precision <= 0)
                {
                    tmp = "";
                }
                else
                {
                    tmp = StringSlice.s(tmp, 0, precision);
                }
            }

            // This stays 0 unless StringUtil.uu returns false for the digits; "1234500" gives 123
            // and "500" gives 500.
            int microsecond = 0;
            if(!StringUtil.uu(tmp))
            {
                // The digits are padded or cut to three, the milliseconds the argument takes.
                microsecond = Int32.Parse((tmp + "000").Substring(0, 3));
            }
            // The date part is fixed, so only the time fields carry the arguments; the value then
            // goes through Nc(2) before it is returned.
            DateTimeParameterValue value = new DateTimeParameterValue(1970, 1, 1, hour, minutes, seconds, microsecond);
            value.Nc(2);
            object ret = value;
            return ret;
        }
    }
}

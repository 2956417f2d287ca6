/*
 * Builds a date-time value from five integer parts (year, month, day, hour, minute). Each argument
 * is converted inside its own try, so a conversion failure reports the part that failed. Ranges
 * are checked only after all five convert, year first and minutes last, so the first part out of
 * range names the error.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    class SmallDateTimeFromPartsFunction : ScalarFunctionBase
    {
        public SmallDateTimeFromPartsFunction() : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            // The argument count is checked before any element of args is indexed.
            ValidateArgumentCount(args);
            int year, months, day, hour, minutes;

            try
            {
                // Any exception from the conversion, whatever its type, is replaced by a function
                // error naming the year, so the caller never sees the original exception.
                year = ValueConverter.py(args[0], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[] { GetName() });
            }

            try
            {
                months = ValueConverter.py(args[1], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[] { GetName() });
            }

            try
            {
                day = ValueConverter.py(args[2], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[] { GetName() });
            }

            try
            {
                hour = ValueConverter.py(args[3], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[] { GetName() });
            }

            try
            {
                minutes = ValueConverter.py(args[4], 0);
            }
            catch(Exception e1)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[] { GetName() });
            }

            // Range checks: year must be 0 or more, month 1 to 12, day 1 to 31, hour 0 to 23 and
            // minutes 0 to 59; for example a month of 13 or an hour of 24 throws the matching
            // error.
            if(year < 0)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[] { GetName() });
            }

            if(months < 1 || months > 12)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[] { GetName() });
            }

            if(day < 1 || day > 31)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[] { GetName() });
            }

            if(hour < 0 || hour > 23)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[] { GetName() });
            }

            if(minutes < 0 || minutes > 59)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[] { GetName() });
            }

            // The trailing 0 sits in the position after minutes, and no seconds value is read from
            // the caller.
            object ret = new DateTimeParameterValue(year, months, day, hour, minutes, 0);
            return ret;
        }
    }
}

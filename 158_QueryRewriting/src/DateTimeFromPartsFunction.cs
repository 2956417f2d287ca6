/*
 * Builds a DateTimeParameterValue from year, month, day, hour, minute, second and millisecond
 * arguments. Each argument is converted in its own try block, and any conversion exception is
 * replaced by an error naming that argument. Only after that are the values range-checked in
 * argument order, throwing on the first failure. The milliseconds go straight to the
 * seven-argument constructor, with no fraction or precision step.
 */
using System;

namespace QueryRewriting
{
    /// <remarks>
    /// https://docs.microsoft.com/en-us/sql/t-sql/functions/datetimefromparts-transact-sql?view=sql-server-ver15#syntax
    /// </remarks>
    internal class DateTimeFromPartsFunction : ScalarFunctionBase
    {
        public DateTimeFromPartsFunction() : base("DATETIMEFROMPARTS", 6, 7, 7)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            int year;
            // The caught exception is dropped, so the caller learns which argument failed but not
            // why; the six blocks below do the same.
            try
            {
                year = ScalarFunctionBase.ValueConverter.py(args[0], 0);
            }
            catch (Exception ex)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int month;
            try
            {
                month = ScalarFunctionBase.ValueConverter.py(args[1], 0);
            }
            catch (Exception ex2)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int day;
            try
            {
                day = ScalarFunctionBase.ValueConverter.py(args[2], 0);
            }
            catch (Exception ex3)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int hour;
            try
            {
                hour = ScalarFunctionBase.ValueConverter.py(args[3], 0);
            }
            catch (Exception ex4)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int minute;
            try
            {
                minute = ScalarFunctionBase.ValueConverter.py(args[4], 0);
            }
            catch (Exception ex5)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int second;
            try
            {
                second = ScalarFunctionBase.ValueConverter.py(args[5], 0);
            }
            catch (Exception ex6)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Seconds is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int millisecond;
            try
            {
                millisecond = ScalarFunctionBase.ValueConverter.py(args[6], 0);
            }
            catch (Exception ex7)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Milliseconds are not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            // There is no null short cut in this method: Invoke either throws or returns a new
            // value.
            bool flag = year >= 0;
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (month >= 1 && month <= 12);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            // The day is tested only against 1..31, so month 4 with day 31 passes here and is left
            // to the constructor.
            flag = (day >= 1 && day <= 31);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (hour >= 0 && hour <= 23);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (minute >= 0 && minute <= 59);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (second >= 0 && second <= 59);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Seconds is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            // Milliseconds must fit 0..999; for example, 1000 throws rather than carrying into the
            // next second.
            flag = (millisecond >= 0 && millisecond <= 999);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Milliseconds are not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            return new DateTimeParameterValue(year, month, day, hour, minute, second, millisecond);
        }


    }
}

/*
 * Implements DATETIMEFROMPARTS with seven positional arguments, from year down to milliseconds.
 * Each argument is converted to int in its own try block so that a failure names that argument,
 * and the values go straight into the seven-argument DateFormatter constructor without any range
 * check here. Unlike DATETIME2FROMPARTS, there is no fraction or precision handling, and the
 * result is the DateFormatter object itself.
 */
using System;

namespace DataProvider
{
    class DateTimeFromPartsFunction : FunctionBase
    {
        public DateTimeFromPartsFunction()
            : base("DATETIMEFROMPARTS", 6, 7, 7)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            int year, month, day, hour, minutes, seconds, milliseconds;
            // Each conversion error replaces the original exception with a message naming the part
            // that failed, so the first bad argument in order is the one reported.
            try {
                year = Converter.X(b[0], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Year is not a valid value.", new object[0]));
            }

            try {
                month = Converter.X(b[1], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Month is not a valid value.", new object[0]));
            }

            try {
                day = Converter.X(b[2], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Day is not a valid value.", new object[0]));
            }

            try {
                hour = Converter.X(b[3], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Hour is not a valid value.", new object[0]));
            }

            try {
                minutes = Converter.X(b[4], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Minutes is not a valid value.", new object[0]));
            }

            try {
                seconds = Converter.X(b[5], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Seconds is not a valid value.", new object[0]));
            }

            try {
                milliseconds = Converter.X(b[6], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Milliseconds are not a valid value.", new object[0]));
            }

            // Milliseconds are passed directly to the constructor, whereas DATETIME2FROMPARTS
            // derives them from a fraction string.
            DateFormatter result = new DateFormatter(year, month, day, hour, minutes, seconds, milliseconds);
            return result;
        }
    }
}

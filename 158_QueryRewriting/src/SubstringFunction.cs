/*
 * Returns part of a string from a 1-based start, for an optional length that defaults to the rest
 * of the text.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SubstringFunction : ScalarFunctionBase
    {
        public SubstringFunction() : base("SUBSTRING", 16, 2, 3)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }

            string text = ValueConverter.pn(args[0], null);
            int index = -1;

            index = ValueConverter.py(args[1], 0) - 1;
            // A start of 0 or below is clamped to the first character without shortening the
            // length.
            if(index < 0)
            {
                index = 0;
            }

            // A start past the end gives an empty string rather than null or an error.
            if(index >= text.Length)
            {
                return "";
            }

            int length = text.Length - index;
            if(args.Length > 2)
            {
                length = ValueConverter.py(args[2], 0);
            }

            if(length < 0)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': You must specify a positive number for the length.", new object[] { GetName() });
            }

            // The end is capped at text.Length: for "hello" with start 2 and length 10, index is 1
            // and the end is min(5, 11) = 5.
            return StringSlice.s(text, index, System.Math.Min(text.Length, index + length));
        }
    }
}

/*
 * Replaces part of a string with the fourth argument. The 1-based start and the length choose the
 * span that is replaced.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class StuffFunction : ScalarFunctionBase
    {
        public StuffFunction() : base("STUFF", 16, 4, 4)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }
            string text = ValueConverter.pn(args[0], null);
            string insert = ValueConverter.pn(args[3], null);
            int start;
            int length;
            try
            {
                // Subtracting 1 turns the 1-based start into a 0-based index, so a start of 1
                // gives 0.
                start = ValueConverter.py(args[1], 0) - 1;
            }
            catch(Exception e)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': You must specify an integer for the start position.", new object[] { GetName() });
            }

            try
            {
                length = ValueConverter.py(args[2], 0);
            }
            catch(Exception e)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': You must specify an integer for the length.", new object[] { GetName() });
            }

            // A start outside the text gives null, so empty text always gives null; a negative
            // length also gives null.
            if (start < 0 || start >= text.Length)
            {
                return null;
            }
            if(length < 0 )
            {
                return null;
            }
            // The index passed to StringSlice.h is capped at text.Length: for "abcdef" with start
            // 2 and length 10, it is min(6, 11) = 6.
            return ((StringSlice.s(text, 0, start) + insert) + StringSlice.h(text, System.Math.Min(text.Length, start + length)));
        }
    }
}

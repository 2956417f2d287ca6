/*
 * Implements UNICODE, which returns the numeric code of the first character of the argument's
 * text. A null or default argument yields 0.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
    class UnicodeFunction : ScalarFunctionBase
    {
        public UnicodeFunction()
            : base("UNICODE", 11, 1, 1)
        {

        }

        public override object Invoke(ProviderContext context, object[] args)
        {
            ValidateArguments(args);
            object result;

            if (IsNullOrDefault(args[0]))
            {
                result = 0;
            }
            else
            {
                // An empty string has no first character, so it yields null.
                var text = Converter.ConvertToText(args[0], null);
                // Casting the char gives its UTF-16 code unit, so "Ab" yields 65.
                result = text.Length > 0 ? (object)(int)text[0] : null;
            }

            return result;
        }
    }
}

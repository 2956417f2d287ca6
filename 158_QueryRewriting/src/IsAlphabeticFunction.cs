/*
 * Implements ISALPHABETIC, returning 1 only when the argument converts through ValueConverter.pn
 * to non-empty text whose every character passes char.IsLetter, and 0 otherwise.
 */
namespace QueryRewriting
{
    /// <summary>Expression ISALPHABETIC implementation.</summary>
    internal class IsAlphabeticFunction : ScalarFunctionBase
    {
        public IsAlphabeticFunction()
            : base("ISALPHABETIC", 11, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);
            string array = ValueConverter.pn(args[0], null);

            if (array == null || array.Length == 0)
            {
                return 0;
            }

            for (int k = 0; k < array.Length; k++)
            {
                // Any non-letter ends the scan at once, so "abc" gives 1 while "ab1" or "a b"
                // gives 0.
                if (!char.IsLetter(array[k]))
                {
                    return 0;
                }
            }

            return 1;
        }
    }
}

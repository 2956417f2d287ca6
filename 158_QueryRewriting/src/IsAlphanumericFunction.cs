/*
 * Implements ISALPHANUMERIC, returning 1 only when the argument converts through ValueConverter.pn
 * to non-empty text made entirely of characters accepted by char.IsLetterOrDigit, and 0 otherwise.
 */
namespace QueryRewriting
{
    /// <summary>Expression ISALPHANUMERIC implementation.</summary>
    internal class IsAlphanumericFunction : ScalarFunctionBase
    {
        public IsAlphanumericFunction()
            : base("ISALPHANUMERIC", 11, 1, 1)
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
                // Unicode letters and decimal digits both pass, so "a1" gives 1, while a space or
                // punctuation, as in "a-1", gives 0.
                if (!char.IsLetterOrDigit(array[k]))
                {
                    return 0;
                }
            }

            return 1;
        }
    }
}

/*
 * Defines a named query function that computes nothing itself: O reads its result from a row that
 * has already been returned. The row key is the lowercased expression name, the first argument's
 * name for CONVERTCURRENCY, or expression.U otherwise.
 */
using System;
namespace rfo150q
{
    internal sealed class FBJ : BK
    {
        private bool useExpressionName;
        private string functionName;

        public FBJ(string name, string returnType, int minArguments, int maxArguments, bool useExpressionName) : base(name, returnType, minArguments, maxArguments)
        {
            this.useExpressionName = useExpressionName;
            functionName = name;
        }
        /// <summary>
        /// useExpressionName is checked before the name, so CONVERTCURRENCY takes its own branch
        /// only when registered with false, as FBm does. The name comparison is case-sensitive.
        /// </summary>
        public override string O(FKE row, zl expression, string[] args, string[] values)
        {
            string result;
            if (useExpressionName)
            {
                string key = PP.ed(expression).ToLower();
                result = row.ve(key);
            }
            else if (functionName.Equals("CONVERTCURRENCY"))
            {
                result = row.ve(((zA) expression.X.k(0)).K.K.ToLower());
            }
            else
            {
                result = row.ve(expression.U.ToLower());
            }
            return result;
        }
        public override bool Gb()
        {
            bool supported = true;
            return supported;
        }
        public override bool GS()
        {
            bool value = useExpressionName;
            return value;
        }
    }
}

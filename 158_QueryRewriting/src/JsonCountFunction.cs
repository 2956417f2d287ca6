/*
 * Implements JSON_COUNT by counting the non-null entries that ResolveJsonValues returns for the
 * document and path.
 */
namespace QueryRewriting
{
    /// <summary>Expression JSON_COUNT implementation.</summary>
    internal class JsonCountFunction : ScalarFunctionBase
    {
        public JsonCountFunction()
            : base("JSON_COUNT", 11, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            if (!this.AllArgumentsValid(args, true))
            {
                return null;
            }

            StringList2 allValues = JsonSumFunction.ResolveJsonValues(args, this.GetName());

            int count = 0;

            foreach (object item in allValues)
            {
                // A path that is not found resolves to a single null entry, so it counts as 0, not
                // 1.
                if (item != null)
                {
                    count++;
                }
            }

            return count;
        }
    }
}

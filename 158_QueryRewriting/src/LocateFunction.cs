/*
 * Implements LOCATE: it searches the second argument for the first with a shared StringSearcher
 * and returns the text position that pf gives, converted and increased by one.
 */
namespace QueryRewriting
{
    /// <summary>Expression LOCATE implementation.</summary>
    internal class LocateFunction : ScalarFunctionBase
    {
        /// <summary>
        /// Static, so one StringSearcher instance serves every LOCATE call in the process.
        /// </summary>
        private static StringSearcher searcher = new StringSearcher();

        public LocateFunction()
            : base("LOCATE", 11, 2, 3)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]) || this.IsValidArgument(args[1]))
            {
                return null;
            }

            string substring = ValueConverter.pn(args[0], null);

            string source = ValueConverter.pn(args[1], null);

            string position;

            if (args.Length == 2)
            {
                position = searcher.pf(source, substring);
            }
            else
            {
                // The start is lowered by one and passed as text, so a start of 1 becomes "0".
                int start = ValueConverter.py(args[2], 0) - 1;

                position = searcher.pf(source, substring, string.Concat(start));
            }

            // A returned "4" gives 5, and the -1 default gives 0.
            return ValueConverter.py(position, -1) + 1;
        }
    }
}

/*
 * Returns the one-based position of args[0] within args[1] for LOCATE, or null when either is
 * null.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Locate : RSqlFunction
    {
        /// <summary>
        /// Being static, this single StringIndexer is shared by every Locate instance and every
        /// call.
        /// </summary>
        static StringIndexer stringTokenizer = new StringIndexer();
        public Locate() : base("LOCATE", 11, 2, 3) { }
        public override object Evaluate(QueryContext context, object[] args) {
            CheckNulls(args);
            if (IsNull(args[0]) || IsNull(args[1])) { return null; }
            string v;
            string lSearchValue= ValueConverter.ToString(args[0], null);
            string lString = ValueConverter.ToString(args[1], null);
            if (args.Length == 2)
            {
                v = stringTokenizer.Find(lString, lSearchValue);
            } else 
            {
                // The optional third argument is a one-based start, so it is lowered by one and
                // passed to Find as text.
                int lOffset = ValueConverter.ToInt(args[2], 0) - 1;
                v = stringTokenizer.Find(lString, lSearchValue, lOffset.ToString());
            }
            // A non-numeric result from Find becomes -1, so the function returns 0. Example: "4"
            // gives 5.
            return ValueConverter.ToInt(v, -1) + 1;
        }
    }
}

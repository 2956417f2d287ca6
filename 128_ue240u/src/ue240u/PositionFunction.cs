/*
 * Finds a search string inside a target string; the result is null when X holds for either
 * argument.
 */
using ue240u;

namespace ue240u
{
    internal class PositionFunction : Clr
    {
        // POSITION(search_string, target_string)
        public PositionFunction() : base("POSITION", 11, 2, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]) || X(b[1]))
            {
                value = null;
            }
            else
            {
                string text = Clr.K.SM(b[1], null);
                string text2 = Clr.K.SM(b[0], null);
                // The target, which is the second argument, goes to Nrj.I first and the search
                // text second, with 0 last; one is added to the result.
                value = Nrj.I(text, text2, 0) + 1;
            }

            return value;
        }
    }
}

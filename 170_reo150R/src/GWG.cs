/*
 * Reads exactly one significant token as the value and reports a syntax error if there is none or
 * if tokens remain after it.
 */
namespace reo150R
{
    internal sealed class GWG : Mz
    {
        private string value;

        public GWG(zG tokens)
        {
            value = GWY.S(tokens, true);
            if (!tokens.cn() || value == null)
            {
                GFY.w("sqlSyntaxException", "Syntax error.");
            }
        }

        public string P()
        {
            return value;
        }
    }
}

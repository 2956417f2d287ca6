/*
 * Provides a fixed tag string and resolves text by preferring X, with a value taken from g as the
 * fallback.
 */
namespace QbXmlRequests
{
    internal sealed class FallbackTextProvider : TextProviderBase
    {
        public FallbackTextProvider(ProviderOptions options)
            : base(options)
        {
        }

        protected internal override string GetTag()
        {
            string text14 = "rsb:setc";
            string result = text14;
            return result;
        }

        protected internal override string ResolveText(ResolveContext context)
        {
            string text17 = "";
            string result;
            // X wins whenever it is set; g.uH() is called only when X is null and g exists, and an
            // empty string results when both are null.
            if (X == null && g != null)
            {
                text17 = g.uH();
            }
            else
            {
                if (X != null)
                {
                    text17 = X;
                }
            }
            result = text17;
            return result;
        }
    }
}

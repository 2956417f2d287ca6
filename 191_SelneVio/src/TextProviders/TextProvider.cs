/*
 * Overrides two base methods so each returns an inherited member, V or A, unchanged.
 */
namespace TextProviders
{
    internal class TextProvider : BM
    {
        public override string GetValue()
        {
            return V;
        }

        public override string GetAlternateValue()
        {
            return A;
        }
    }
}

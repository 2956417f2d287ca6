/*
 * Holds two strings set once at construction, and overrides GetText to return the second one
 * instead of the base text.
 */
namespace QueryEngine
{
    class DualTextHolder : TextHolder
    {
        private string firstText;
        private string secondText;

        public string GetFirstText() => firstText;

        public string GetSecondText() => secondText;

        public DualTextHolder(string first, string second)
        {
            firstText = first;
            secondText = second;
        }
        public override string GetText() => secondText;
    }
}

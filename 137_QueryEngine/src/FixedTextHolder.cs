/*
 * TextHolder whose GetText returns the constructor string, ignoring any value given to SetText.
 */
namespace QueryEngine
{
    class FixedTextHolder : TextHolder
    {
        private string fixedText;

        public FixedTextHolder(string text)
        {
            fixedText = text;
        }

        public override string GetText() => fixedText;
    }
}

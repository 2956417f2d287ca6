namespace Formatters
{
    /// <summary>
    /// Adds no members of its own and only forwards the number and text to the base constructor.
    /// </summary>
    internal class NumberedLabel : Ody
    {
        public NumberedLabel(int number, string text)
            : base(number, text)
        {
        }
    }

    internal class DefaultLabel : Ody
    {
        /// <summary>
        /// Gives the base only the number 0 and no text.
        /// </summary>
        public DefaultLabel() : base(0)
        {
        }

        public DefaultLabel(int number, string text) : base(number, text)
        {
        }

        /// <summary>
        /// Gives the base text with no number.
        /// </summary>
        public DefaultLabel(string text) : base(text)
        {
        }
    }
}

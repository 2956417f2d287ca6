/*
 * Holds one readonly string set at construction and returns it through GetText.
 */
namespace draleRex {

    internal class TextHolder
    {
        private readonly string text;

        public TextHolder(string text)
        {
            this.text = text;
        }

        public string GetText()
        {
            return this.text;
        }

    }

}

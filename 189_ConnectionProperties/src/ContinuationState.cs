/*
 * Stores a text buffer, an integer position and an index behind overloaded get/set methods; the
 * constructor calls Reset, which puts index back to -1 and position to 0.
 */
namespace ConnectionProperties
{
    internal sealed class ContinuationState
    {
        private TextBuilder text = new TextBuilder();

        private int index = -1;

        private int position = 0;

        public ContinuationState()
        {
            Reset();
        }

        public void Reset()
        {
            index = -1;
            position = 0;
            text.a();
        }

        public void CopyTo(TextBuilder target)
        {
            target.a();
            target.HH(text.w(), text.H());
        }
        public string Text()
        {
            return text.w();
        }
        public void Text(string value)
        {
            text.B(value);
        }
        public int Position()
        {
            return position;
        }
        public void Position(int value)
        {
            position = value;
        }
        /// <summary>
        /// MemberwiseClone copies the reference to the same TextBuilder, so text changed through
        /// the clone also shows in the original; only index and position become independent copies.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

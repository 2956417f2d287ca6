/*
 * Stores a span as a mutable offset and length pair.
 */
namespace TextModel {
    internal sealed class TextSpan {
        public int Offset;
        public int Length;

        /// <summary>
        /// Both fields start at zero.
        /// </summary>
        public TextSpan() {
        }
    }
}

/*
 * Pairs one TextBuffer with a position and a length, each exposed through get and set methods.
 * AppendTo hands this buffer's y and j results to another buffer's Jm. Reset puts position at -1
 * and length at 0.
 */
namespace Archiving
{
    internal sealed class TextCursor
    {
        private int position;
        private int length;
        private TextBuffer text = new TextBuffer();
        public TextCursor()
        {
            Reset();
        }
        public void Reset()
        {
            position = -1;
            length = 0;
            text.D();
        }
        /// <summary>
        /// Calls D on target before Jm, so Jm always runs on a target that has just had D called.
        /// Position and length are not consulted here. A null target throws NullReferenceException
        /// at the first call.
        /// </summary>
        public void AppendTo(TextBuffer target)
        {
            target.D();
            target.Jm(text.y(), text.j());
        }
        public string GetText()
        {
            string result = text.y();
            return result;
        }
        public void SetText(string value)
        {
            text.dRo(value);
        }
        public int GetPosition()
        {
            int result = position;
            return result;
        }
        public void SetPosition(int value)
        {
            position = value;
        }
        public int GetLength()
        {
            int result = length;
            return result;
        }
        public void SetLength(int value)
        {
            length = value;
        }
        /// <summary>
        /// A shallow copy: position and length are copied, but the TextBuffer object is shared with
        /// the original.
        /// </summary>
        public object CreateSnapshot()
        {
            object result = MemberwiseClone();
            return result;
        }
    }
}

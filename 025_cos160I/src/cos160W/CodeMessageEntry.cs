/*
 * Subclass of cpQ whose constructors only forward their arguments to cpQ's.
 */
namespace cos160W
{
    internal class CodeMessageEntry : cpQ
    {
        /// <summary>
        /// Forwards 0 as the sole base argument.
        /// </summary>
        public CodeMessageEntry() : base(0) { }
        public CodeMessageEntry(int code, string message) : base(code, message) { }
        public CodeMessageEntry(string message) : base(message) { }
    }
}

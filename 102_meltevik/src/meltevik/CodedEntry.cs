namespace meltevik
{
    internal sealed class CodedEntry : nz
    {
        /// <summary>
        /// Hands both arguments unchanged to the base constructor and adds no state of its own.
        /// </summary>
        public CodedEntry(int code, string text) : base(code, text)
        {
        }
    }
}

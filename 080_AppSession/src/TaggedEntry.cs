namespace App.Session
{
    /// <summary>
    /// Adds nothing to TaggedValue and cannot be subclassed.
    /// </summary>
    internal sealed class TaggedEntry : TaggedValue
    {

        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public TaggedEntry(int tag, string value)
            : base(tag, value)
        {
        }
    }
}

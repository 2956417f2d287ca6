/*
 * Defines a sealed SessionBase subtype that adds no members of its own.
 */
namespace Records
{
    internal sealed class LabeledSession : SessionBase
    {
        /// <summary>
        /// Passes id and label unchanged to the base constructor.
        /// </summary>
        public LabeledSession(int id, string label) : base(id, label)
        { }
    }
}

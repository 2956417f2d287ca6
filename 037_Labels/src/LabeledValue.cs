/*
 * LabelBase subclass with no members of its own, only constructors that forward their arguments to
 * the base.
 */
namespace Labels
{
    internal class LabeledValue : LabelBase
    {
        public LabeledValue() : base(0)
        {
        }

        public LabeledValue(int id, string text) : base(id, text)
        {
        }

        public LabeledValue(string text) : base(text)
        {
        }
    }
}

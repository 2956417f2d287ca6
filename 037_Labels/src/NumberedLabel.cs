/*
 * LabelBase subclass whose only constructor requires both an id and text.
 */
namespace Labels
{
    internal class NumberedLabel : LabelBase
    {
        public NumberedLabel(int id, string text) : base(id, text)
        {
        }
    }
}

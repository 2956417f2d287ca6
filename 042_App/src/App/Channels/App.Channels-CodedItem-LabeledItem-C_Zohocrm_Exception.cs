/*
 * A CodedItem subtype that can be built only with both a code and text.
 */
namespace App.Channels
{
    internal class LabeledItem : CodedItem
    {
        public LabeledItem(int code, string text) : base(code, text)
        {
        }
    }
}

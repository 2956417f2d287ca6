/*
 * A MessageItem subtype whose sole constructor hands an int and a string to the base.
 */
namespace Coding.Messages
{
    internal class IntStringItem : MessageItem
    {
        public IntStringItem(int c, string d) : base(c, d)
        {
        }
    }
}

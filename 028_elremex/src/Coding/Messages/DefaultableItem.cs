/*
 * A MessageItem subtype that adds no members and forwards each of its three constructors to the
 * base.
 */
namespace Coding.Messages
{
    internal class DefaultableItem : MessageItem
    {
        /// <summary>
        /// The parameterless form passes 0 to the base constructor.
        /// </summary>
        public DefaultableItem() : base(0)
        {
        }

        public DefaultableItem(int c, string d) : base(c, d)
        {
        }

        public DefaultableItem(string c) : base(c)
        {
        }
    }
}

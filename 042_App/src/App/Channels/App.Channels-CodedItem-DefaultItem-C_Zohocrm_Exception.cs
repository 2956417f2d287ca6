/*
 * A CodedItem subtype whose constructors pass their arguments straight to the base.
 */
namespace App.Channels
{
    internal class DefaultItem : CodedItem
    {
        /// <summary>
        /// With no arguments, the base receives code 0.
        /// </summary>
        public DefaultItem() : base(0)
        {
        }

        public DefaultItem(int code, string text) : base(code, text)
        {
        }

        public DefaultItem(string text) : base(text)
        {
        }
    }
}

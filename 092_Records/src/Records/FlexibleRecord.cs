/*
 * Subclass of BaseRecord that adds nothing but constructors forwarding to the base.
 */
namespace Records
{
    class FlexibleRecord : BaseRecord
    {
        /// <summary>
        /// Passes zero to the base constructor.
        /// </summary>
        public FlexibleRecord() : base(0)
        {
        }
        public FlexibleRecord(string sk) :
            base(sk)
        {
        }
        public FlexibleRecord(int SubscriptIndex, string Text) :
            base(SubscriptIndex, Text)
        {
        }
    }
}

/*
 * Declares a sealed subclass whose constructor passes severity and message unchanged to
 * OfxException2.
 */
namespace OfxRequests
{
    internal sealed class LabeledItem : OfxException2
    {
        public LabeledItem(int severity, string message)
            : base(severity, message)
        {
        }
    }
}

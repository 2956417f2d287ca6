/*
 * Sealed ExceptionInfo subtype whose constructor passes its number and label unchanged to the base
 * constructor.
 */
namespace OfxRequests
{
    internal sealed class NumberedLabel : ExceptionInfo
    {
        public NumberedLabel(int number, string label) : base(number, label)
        {
        }
    }
}

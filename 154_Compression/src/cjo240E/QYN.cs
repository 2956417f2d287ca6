/*
 * Defines a sealed lb subtype that only forwards its text and details to the base constructor.
 */
namespace cjo240E
{
    internal sealed class QYN : lb
    {
        public QYN(string text, string details) : base(text, details)
        {
        }
    }
}

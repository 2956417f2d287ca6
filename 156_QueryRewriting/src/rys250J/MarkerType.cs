/*
 * Defines a stateless sealed subclass of ek, detected by type in MarkerTypeHelper.
 */
namespace rys250J
{
    internal sealed class MarkerType : ek
    {
        public MarkerType()
        {
        }
    }
}

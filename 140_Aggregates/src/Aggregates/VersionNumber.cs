/*
 * IntegerElement with no added members, used for the leading version fields.
 */
namespace Aggregates
{
    internal sealed class VersionNumber : IntegerElement
    {
        public VersionNumber() {}
    }
}

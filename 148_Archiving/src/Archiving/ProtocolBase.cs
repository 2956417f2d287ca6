/*
 * Empty abstract base whose protected constructor allows construction only through subclasses.
 */
namespace Archiving
{
    internal abstract class ProtocolBase
    {
        protected ProtocolBase()
        {
        }
    }
}

/*
 * Wraps a cause as a ServiceException with code "Cluster" and a fixed message.
 */
namespace QueryEngine
{
    internal sealed class ChannelsExhaustedException : ServiceException
    {
        public ChannelsExhaustedException(System.Exception paramException)
            : base("Cluster", "No more channels.", paramException)
        {
        }
    }
}

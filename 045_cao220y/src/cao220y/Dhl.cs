/*
 * Sealed subclass that only forwards a channel name and machine name to its base.
 */
using impl = cao220y.tmi;

namespace cao220y
{
    internal sealed class Dhl : impl
    {
        public Dhl(string ChannelName, string MachineName) : base(ChannelName, MachineName)
        {
        }
    }
}

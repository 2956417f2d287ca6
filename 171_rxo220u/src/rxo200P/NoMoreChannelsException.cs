/*
 * Internal exception that passes the fixed strings "Cluster" and "No more channels.", plus a
 * wrapped cause, to kei.
 */
using System;

namespace rxo200P
{
    internal sealed class NoMoreChannelsException : kei
    {
        public NoMoreChannelsException(Exception innerException)
            : base("Cluster", "No more channels.", innerException)
        {
        }
    }
}

/*
 * Exception that MonitorReplicator.Replicate throws when waiting for a table's replication turn
 * fails.
 */
using System;

namespace TwitterConnector
{
    sealed class ReplicateBusyException : System.Exception
    {
        public ReplicateBusyException(string s) : base(s)
        {
        }
    }
}

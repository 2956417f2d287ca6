using System;

namespace QueryEngine
{
    /// <summary>
    /// Exception thrown when replication is busy.
    /// </summary>
    internal class ReplicateBusyException : System.Exception
    {
        /// <summary>
        /// Thrown by MonitorReplicationGate.Wait when the underlying wait throws.
        /// </summary>
        public ReplicateBusyException(string message) : base(message)
        {
        }
    }
}

/*
 * Contract for replicators: call Replicate before replicating a table and Release afterwards.
 */
using System.Data.Common;

namespace TwitterConnector
{
    abstract class ReplicatorBase
    {
        public abstract void Replicate();

        public abstract void Release();
    }
}

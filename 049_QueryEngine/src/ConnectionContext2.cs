/*
 * Pairs a DbConnection with two flags: OwnsConnection, true unless the two-argument constructor
 * passes false, and Enabled, which starts true.
 */
using System.Data.Common;

namespace QueryEngine
{
    internal class ConnectionContext2
    {
        public DbConnection Connection;
        public ConnectionContext2(DbConnection connection) : this(connection, true)
        {

        }
        public bool OwnsConnection = true;
        public bool Enabled = true;
        public ConnectionContext2(DbConnection connection, bool ownsConnection)
        {
            this.Connection = connection;
            this.OwnsConnection = ownsConnection;
        }
    }
}

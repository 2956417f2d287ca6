/*
 * Pairs a DbConnection with a flag saying whether this holder owns it; the one-argument
 * constructor chains to the other with ownership set to true.
 */
using System.Management;
using System.Xml.Serialization;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
    internal class DbConnectionHolder {
        public DbConnection Connection;
        public DbConnectionHolder(DbConnection connection) : this(connection, true) {
        }
        public bool OwnsConnection = true;
        public DbConnectionHolder(DbConnection connection, bool ownsConnection) {
            Connection = connection;
            OwnsConnection = ownsConnection;
        }
    }
}

/*
 * Produces sys_syncstatus rows describing replication jobs. ReadRows resolves the Query
 * restriction and calls ReadSyncStatus. If the query text is present, ReadSyncStatus parses it
 * into a filter and hands it to a SyncStatusReader built from the connection. It then loops while
 * reader.m() is true, copying each field into a row by column name. Unlike the other tables, rows
 * come from RowFactory.D and values are set by name through pL, using the same names that
 * InitializeColumns declares.
 */
using System.Linq;

namespace Compression
{
    // 
    //  Status of the data sync replication jobs.
    // 
    internal sealed class SyncStatusTable : SchemaTableBase
    {
        // Id column ordinal
        public static readonly int ReplicateIdColumn = 0;

        // Source column ordinal
        public static readonly int SourceColumn = 1;

        // Destination column ordinal
        public static readonly int DestinationColumn = 2;

        // Query column ordinal
        public static readonly int QueryColumn = 3;

        // LastModTime column ordinal
        public static readonly int LastModTimeColumn = 4;

        // LastRunTime column ordinal
        public static readonly int LastRunTimeColumn = 5;

        // Status column ordinal
        public static readonly int StatusColumn = 6;

        // Info column ordinal
        public static readonly int InfoColumn = 7;

        // AffectedRows column ordinal
        public static readonly int AffectedRowsColumnSync = 8;

        // Other column ordinal
        public static readonly int OtherColumn = 9;

        /// <summary>
        /// Registers the table under the name "sys_syncstatus".
        /// </summary>
        public SyncStatusTable()
            : base("sys_syncstatus")
        {
        }


        #region Definition
        /// <summary>
        /// Source, Destination, Query and Other allow 4000 characters, the two time columns are
        /// doubles, and AffectedRows is a big integer.
        /// </summary>
        public override void InitializeColumns()
        {
            Columns = new ColumnInfo[10];
            Columns[ReplicateIdColumn] = CreateVarcharColumn(ReplicateIdColumn, "ReplicateId", 255);
            Columns[SourceColumn] = CreateVarcharColumn(SourceColumn, "Source", 4000);
            Columns[DestinationColumn] = CreateVarcharColumn(DestinationColumn, "Destination", 4000);
            Columns[QueryColumn] = CreateVarcharColumn(QueryColumn, "Query", 4000);
            Columns[LastModTimeColumn] = CreateDoubleColumn(LastModTimeColumn, "LastModTime");
            Columns[LastRunTimeColumn] = CreateDoubleColumn(LastRunTimeColumn, "LastRunTime");
            Columns[StatusColumn] = CreateVarcharColumn(StatusColumn, "Status", 255);
            Columns[InfoColumn] = CreateVarcharColumn(InfoColumn, "Info", 255);
            Columns[AffectedRowsColumnSync] = CreateBigIntColumn(AffectedRowsColumnSync, "AffectedRows");
            Columns[OtherColumn] = CreateVarcharColumn(OtherColumn, "Other", 4000);
            base.InitializeColumns();
        }
        #endregion

        #region Helper Methods

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            // Query is the only restriction read, and it is resolved as an exact name.
            string query = ResolveExactName(restrictions, "Query", context);
            RowList<BatchResponse> rows = ReadSyncStatus(query, connection);
            return rows;
        }

        private RowList<BatchResponse> ReadSyncStatus(string query, DriverConnection connection)
        {
            RowList<BatchResponse> rows = new RowList<BatchResponse>();

            // filter stays null when the Ts check holds for the query text, and that null is
            // handed to the reader as well.
            HZR filter = null;
            if (!StringUtil.Ts(query))
            {
                filter = QueryOperation.o(query).Pj();
            }

            SyncStatusReader reader = SyncStatusReader.m(connection, connection.Jr());
            // The filter is given to the reader before the loop begins calling m() to advance.
            reader.m(filter);
            while (reader.m())
            {
                BatchResponse row = RowFactory.D();
                row.pL("ReplicateId", reader.k());
                row.pL("Source", reader.B());
                row.pL("Destination", reader.r());
                row.pL("Query", reader.l());

                // Dates are formatted as "yyyy-MM-dd'T'HH:mm:ssZ", and a null date is written
                // explicitly as null.
                if (reader.e() != null)
                {
                    row.pL("LastModTime", reader.e().KJ("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                else
                {
                    row.pL("LastModTime", null);
                }

                if (reader.G() != null)
                {
                    row.pL("LastRunTime", reader.G().KJ("yyyy-MM-dd'T'HH:mm:ssZ"));
                }
                else
                {
                    row.pL("LastRunTime", null);
                }

                row.pL("Status", reader.h());
                row.pL("Info", reader.v());
                // string.Concat turns the count into text, so 7 becomes "7".
                row.pL("AffectedRows", string.Concat(reader.P()));
                row.pL("Other", reader.c());
                rows.Add(row);
            }
            RowList<BatchResponse> result = rows;
            return result;
        }

        #endregion
    }
}

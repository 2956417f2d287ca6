using System;
using System.Windows.Forms;

namespace QueryEngine {
/// <summary>
/// Base type for the layouts of the sync status table.
/// </summary>
internal abstract class StatusTableAccessor {
    /// <summary>
    /// Tests whether this type is the latest version of the status table.
    /// </summary>
    public abstract bool IsLatestVersion();

    /// <summary>
    /// Tests to see if the columns in the info table are correct for
    /// this provider.  The return type of this class should be used
    /// to create a new table of the current type after the
    /// natural transition is made to the correct status table type.
    /// </summary>
    /// <param name="status">The meta data for the table.</param>
    public abstract bool MatchesColumns(ColumnMetadata[] status);

    /// <summary>
    /// Produces an instance info table provider that is appropriate to the 
    /// database system being connected too.  This provider should not
    /// assume anything about the state of the external source, so
    /// it's best to perform any operations needed to get a valid status
    /// table out of a faulty or brand new source table outside of this method.
    /// <para />
    /// Normally this returns a new instance, unless the providor is allowed
    /// to keep state between requests.
    /// </summary>
    /// <param name="source">The integration source connection</param>
    /// <param name="dest">The integration destination connection</param>
    /// <param name="log">The log</param>
    /// <param name="syncTable">The table's 'specification'</param>
    /// <returns>An info table provider.</returns>
    public abstract StatusTableAccessor CreateForTable(DataConnection source, BaseProvider dest, QueryField syncTable, ConnectionOptions log);

    /// <summary>
    /// Gets the value of a named status field from a row.
    /// </summary>
    public abstract object GetFieldValue(string name, TableRow row);
   
    /// <summary>
    /// Creates the status table.
    /// </summary>
    public virtual void CreateTable() {
    }
        
    /// <summary>
    /// Removes the status table.
    /// </summary>
    public virtual void RemoveTable() {
    }
        
    /// <summary>
    /// Queries the status table for a row matching the input from of a row
    /// in the destination table.
    /// <para />
    /// By default this returns <c>null</c>
    /// </summary>
    /// <param name="destTable">The <c>table</c> part of the destination's schema</param>
    /// <param name="destSchema">The <c>schema</c> part of the destination's schema</param>
    public virtual TableRow QueryStatus(SqlCommand query, String destTable, String destSchema) {
       // Returning null makes callers treat this as "no row found".
       TableRow foundRow = null;
   
        return foundRow;
    }   

    /// <summary>
    /// Inserts a new row into the status table
    /// </summary>
    /// <param name="row">The new row</param>
    public virtual void InsertStatus(TableRow row) {
    }
        
    /// <summary>
    /// Updates an existing row in the status table.
    /// </summary>
    /// <param name="row">The new row</param>
    public virtual void UpdateStatus(TableRow row) {
    }       

    protected internal static bool ColumnsEqual(ColumnMetadata[] mustContain, ColumnMetadata[] columns) {
        // Matches on count and name set only, so the order, types and sizes of the columns are
        // ignored.
        if (mustContain.Length == columns.Length) {
            ColumnCollection2 expected = new ColumnCollection2(mustContain);
            for (int i = 0; i < mustContain.Length; i++) {
                if (!expected.ContainsColumn(columns[i].GetDisplayName())) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    protected internal static string JoinColumnNames(ColumnMetadata[] columns) {
        TextBuilder buf = new TextBuilder();
        foreach (ColumnMetadata column in columns) {
            if (buf.Length() > 0) {
                buf.Append(", ");
            }
            // Names are joined without quoting, so they go into the SQL exactly as written.
            buf.Append(column.GetDisplayName());
        }
        return buf.ToString();
    }

    protected internal static object[] QueryRow(BaseProvider dest, String statusString, DataValueCollection  pkeySqlParam)
    {
        ConnectionHandle statement = null;
        DbConnection2 rs = null;
        object[] values = null;
        try {
            // The query is prepared with SqlText.Parse and a SessionContext built with 1.
            statement = dest.Prepare(new SessionContext(SqlText.Parse(statusString), 1));
            rs = dest.Execute(statement, pkeySqlParam, 0);
            // No row gives null. A second row throws, so callers rely on at most one status row
            // per key.
            if (rs.Next()) { 
                values = new object[rs.GetColumns().Length];
                for (int i = 0; i < values.Length; i++) {
                    values[i] = rs.GetValue(i);
                }
                if (rs.Next()) {
                    throw new System.Exception("More than one record retrieved from Server.");
                }            
            } 
            
        } finally {
            // Close failures are swallowed so that they cannot hide an exception raised from the
            // try block.
            if (rs != null) {
               try { rs.Close(); } catch (Exception) {}
            }
            if (statement != null) { 
                try { statement.Close(); } catch (Exception) {}
            }
        }
        return values;
    }
}
}

/*
 * Serves rows from an IRowSet by current row and column index, and lets a paging wrapper swap in
 * the next row set through SetSource.
 */
namespace DataProvider {
internal sealed class SourceResultSet: ResultSetBase {
    IRowSet rowSet;

    public SourceResultSet ( IDatabaseEx p, ColumnSchemaRow t, IRowSet source ): base ( p, t ) {
        rowSet = source;
    }

    public override void Initialize ( ConnectionProperties<string, ColumnInfoCollection> tableColumnMetadataMap ) {
        base.Initialize ( tableColumnMetadataMap );
    }

    public override int GetDepth () {
        if ( rowSet != null ) {
            return rowSet.GetRowCount ();
        }
        return 0;
    }
    
    protected internal override string GetColumnValue ( int i ) {
        return rowSet != null ? rowSet.GetValue ( CurrentRow, i ) : null;
    }

    internal override void SetSource ( object obj ) {
        // The previous row set is closed unless it is shared, and then the cursor is reset to
        // before the first row.
        if ( rowSet != null && ! SharedSource ) {
            rowSet.Close ();
        }
        rowSet = (IRowSet)obj;
        base.RestoreState ( null );
        this.Seek ( -1 );
    }
}
}

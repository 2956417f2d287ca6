/*
 * Splits a paged stream of rows into consecutive result sets: rows carrying the @isschema
 * attribute describe columns, and the unmarked rows after them are data. position is a cursor into
 * the current page shared by the read helpers, so each group is consumed once and in order. Open
 * must run first to load the first page and build the first inner result set; NextResultSet then
 * drops the current set and builds the next one. When data runs past a page end, HasPreviousRow
 * pulls more pages and keeps the same columns until a page starting with schema rows begins a new
 * set.
 */
using System;

namespace DataProvider {

internal sealed class SchemaWalkingResultSet: ColumnFilteringAccessor,ResultCursor {
    IQueryState queryState;

    RecordList2<AttributeCollection2> page;

    int position = -1;

    NamedItem item;

    /// <summary>
    /// Column description of the current set, reused to build inner sets for the data-only pages
    /// that follow.
    /// </summary>
    ColumnInfoCollection columnInfo;

    QualifiedName tableName;

    public SchemaWalkingResultSet ( IDatabaseEx p, IQueryState t, NamedItem na ): base ( p, null ) {
        queryState = t;
        item = na;
    }

    public void Open () {
        this.AdvancePage ();
        tableName = GetTableName ( item );
        inner = this.CreateResultSet();
        if ( inner != null ) {
            columns = inner.GetColumns ();
        }
    }

    public bool NextResultSet () {
        if ( inner != null ) {
            inner.Rewind ();
            inner = null;
            columns = null;
        }
        // A new page is read only if the current one is used up; any remaining rows on it form the
        // next set.
        this.AdvancePage ();
        if ( page == null ) {
            return false;
        } else {
            inner = this.CreateResultSet ();
            columns = inner.GetColumns ();
            return true;
        }
    }

    public bool SupportsOutputParameters () {
        if ( inner != null && inner is ConnectionHandle) {
            return true;
        }else{
            return false;
        }
    }
    
    public override bool HasNextRow () {
        return base.HasNextRow ();
    }

    public override bool HasPreviousRow () {
        if ( inner == null ) {
            return false;
        }
        if ( inner.HasPreviousRow () ) {
            return true;
        }
        // Unread rows left on the current page start the next result set.
        if ( page != null && position < page.Length () ) {
            return false;
        }

        RecordList2<AttributeCollection2> nextPage;
        // Loops only while the page is used up and the query state reports more rows. Empty pages
        // are skipped.
        while ( position >= page.Length () && queryState.WaitForNextRows () ) {
            nextPage = queryState.ReadPage ();
            if ( nextPage.Length () > 0 ) {
                this.ResetPage ( nextPage );
				
                // A page that starts with data continues the current set using the last column
                // info; a page that starts with schema rows ends it.
                if ( nextPage.GetAt ( 0 ).GetAttribute ( "@isschema" ) == null ) {
                    inner = new QueryBuilder ( context, null ).CreateForColumns ( columnInfo, this.ReadDataRows (), tableName );
                    
					if ( inner.HasPreviousRow () ) {
                        return true;
                    }
					continue;
                }
                break;
            }
        }
        // Whatever is left in inner is released, so later calls return false at once.
        if ( inner != null ) {
            inner.Rewind ();
            inner = null;
        }

        return false;
    }

    public override bool Seek ( int x ) {
        return base.Seek ( x );
    }

    public override void Rewind () {
        base.Rewind ();
    }

    void AdvancePage () {
        // page is null before the first read and after the stream has ended.
        if ( page == null ) {
            page = queryState.ReadPage ();
            position = 0;
        } else {
            if ( position >= page.Length () ) {
                if ( ! queryState.WaitForNextRows () ) {
                    page = null;
                } else {
                    page = queryState.ReadPage ();
                    position = 0;
                }
            }
        }
    }

    ResultSet CreateResultSet() {
        RecordList2<AttributeCollection2> schemaRows = this.ReadSchemaRows ();
        RecordList2<AttributeCollection2> dataRows = this.ReadDataRows ();
        QueryBuilder builder = new QueryBuilder ( context, null );

        if ( schemaRows == null ) {
            columnInfo = queryState.GetStatus ();
            // With no schema rows and no column info, the data rows are served by a
            // SchemaResultSet with SetMaxRows(-1).
            if ( ! columnInfo.HasColumns () ) {
                SchemaResultSet empty = new SchemaResultSet ( context, null, dataRows );
                empty.SetMaxRows ( -1 );
                return (ResultSet) empty;
            }
            return builder.CreateForColumns ( columnInfo, dataRows, tableName );
        } else {
            ConnectionSettings5[] t = ColumnBuilder.Build ( context, tableName.GetName (), schemaRows );
            columnInfo = new ColumnInfoCollection ( t );
            return builder.CreateForStatement ( item.GetTarget (), columnInfo, dataRows, tableName );
        }
    }

    void ResetPage ( RecordList2<AttributeCollection2> d ) {
        page = d;
        position = 0;
        if ( inner != null ) {
            // Rewind failures are ignored, and inner is dropped either way.
            try {
                inner.Rewind ();
            } catch ( Exception ) {
            }
            finally {
                inner = null;
            }
        }
    }

    RecordList2<AttributeCollection2> ReadSchemaRows() {
        RecordList2<AttributeCollection2> found = null;
        while ( position < page.Length () ) {
            AttributeCollection2 row = page.GetAt ( position );
            if ( row.GetAttribute ( "@isschema" ) != null ) {
                if ( found == null ) {
                    found = new RecordList2<AttributeCollection2> ();
                }
                // @start marks the beginning of a new schema group. It ends the current group
                // unless it is the first row collected.
                if ( row.GetAttribute ( "@start" ) != null ) {
                    if ( found.Length () > 0 ) {
                        break;
                    }
                }
                found.Add ( row );
            } else {
                break;
            }
            position++;
        }
        // Returns null when the row at position is not a schema row, which CreateResultSet treats
        // as data without a schema.
        return found;
    }

    RecordList2<AttributeCollection2> ReadDataRows() {
        RecordList2<AttributeCollection2> found = new RecordList2<AttributeCollection2> ();
        while ( position < page.Length () ) {
            AttributeCollection2 row = page.GetAt ( position );
            if ( row.GetAttribute ( "@isschema" ) != null ) {
                break;
            }
            found.Add ( row );
            position++;
        }
        // Stops at the next schema row without consuming it. The result may be empty but is never
        // null.
        return found;
    }

    static QualifiedName GetTableName( NamedItem source ) {
        ParsedStatement statement = source.GetTarget ();
        if ( statement.AsAlter () != null ) {
            return statement.AsAlter ().GetTable ();
        }
        if ( statement.AsDrop () != null ) {
            return statement.AsDrop ().GetTable ();
        }
        try {
            // For statements that are neither ALTER nor DROP, the SpName property is used. Any
            // exception, including a failed cast, gives a placeholder name.
            return (QualifiedName) source.GetProperties ().Get ( "SpName" );
        } catch ( Exception ) {
            return QualifiedName.Begin ( "DUMMY" ).Build ();
        }

    }
}
}

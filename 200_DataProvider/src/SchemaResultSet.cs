/*
 * Serves rows held as a list of attribute collections, mapping each declared column to a value in
 * each row. BuildColumnMap decides for each column whether to read by position from indexed rows,
 * using the first row's index map, or by name from attribute rows. It runs on Initialize and again
 * whenever SetSource swaps in a new row list. SaveState and RestoreState capture the rows and the
 * column map together, so a paging wrapper can switch back to an earlier page. A value that is the
 * same object as the null marker is reported as null.
 */
using System;
using System.Collections;

namespace DataProvider {

internal sealed class SchemaResultSet: ResultSetBase {

    /// <summary>
    /// Parallel to ColumnItems. An ordinal of 0 or more reads by position, -1 reads by name, and -2
    /// marks a qualified column, which is also read by name.
    /// </summary>
    ColumnMap[] columnMaps;

    RecordList2<AttributeCollection2> rows;

    /// <summary>
    /// Compared by reference in GetColumnValue, not by equality.
    /// </summary>
    object nullMarker;

    bool unqualifiedNames;

    bool useSchemaName;

    bool qualifyColumns;

    public SchemaResultSet ( IDatabaseEx p, ColumnSchemaRow t, RecordList2<AttributeCollection2> w ): base ( p, t ) {
        rows = w;
        unqualifiedNames = false;
        useSchemaName = true;
        qualifyColumns = false;
    }

    public override void Initialize ( ConnectionProperties<string, ColumnInfoCollection> tableColumnMetadataMap ) {
        base.Initialize ( tableColumnMetadataMap );
        this.BuildColumnMap ();
    }

    internal override void SetSource ( object obj ) {
        rows = (RecordList2<AttributeCollection2>) obj;
        columnMaps = null;
        this.BuildColumnMap ();
        // The base state is reset and the cursor is placed before the first row of the new list.
        base.RestoreState ( null );
        this.Seek ( -1 );
    }

    public void SetNullMarker ( object o ) {
        nullMarker = o;
    }

    public void SetQualifyColumns ( bool i ) {
        qualifyColumns = i;
    }

    public void SetUnqualifiedNames ( bool i ) {
        unqualifiedNames = i;
    }

    public void SetUseSchemaName ( bool i ) {
        useSchemaName = i;
    }

    public override int GetDepth () {
        return rows == null ? 0 : rows.Length ();
    }

    public override object SaveState () {
        SavedState state = new SavedState ();
        state.columns = columnMaps;
        state.schema = rows;
        return state;
    }

    public override void RestoreState ( object currObj ) {
        // Expects an object made by SaveState.
        SavedState state = (SavedState) currObj;
        columnMaps = state.columns;
        rows = state.schema;
        base.RestoreState ( currObj );
    }

    public override bool HasNextRow () {
        return rows == null ? false : base.HasNextRow ();
    }

    public override bool HasPreviousRow () {
        return rows == null ? false : base.HasPreviousRow ();
    }

    public override void Rewind () {
        if ( ! rewound ) {
            columnMaps = null;
            rows = null;
            base.Rewind ();
        }
    }
    
    protected internal override string GetColumnValue ( int i ) {
        int ordinal = columnMaps[i].ordinal;
        string value = null; 
        // A position with no row gives null for every column.
        AttributeCollection2 row = rows.GetAt ( CurrentRow );
        if ( row == null ) {
            return null;
        }
        
        if ( ordinal > -1 ) {
            ArrayList values = ((SchemaRowWrapper)row).GetValues ();
            // A positional row that is too short gives null rather than failing.
            if ( values.Count > ordinal ) {
                value = (string) values[ordinal];
            }
        } else {
            // Name lookup applies only to non-indexed rows, so a by-name column on an indexed row
            // gives null.
            if ( ! row.IsIndexed () ) {
                value = ((SchemaRowWrapper)row).GetAttributes ().GetValue ( columnMaps[i].columnName, true );
            }
        }
        if ( nullMarker != null ) {
            if ( object.ReferenceEquals ( nullMarker, value ) ) {
                return null;
            }
        }
        return value;
    }

    void BuildColumnMap () {
        Hashtable indexMap = null;
        // The first row alone decides whether rows are indexed, and it supplies the
        // name-to-position map.
        if ( rows != null && rows.Length () > 0 && ((SchemaRowWrapper)rows.GetAt ( 0 )).IsIndexed () ) {
            indexMap = ((SchemaRowWrapper)(rows.GetAt ( 0 ))).GetColumnIndexes ();
        }
        if ( ColumnItems == null ) {
            columnMaps = new ColumnMap[0];
            return;
        }
        columnMaps = new ColumnMap[ColumnItems.GetCount ()];
        for ( int n = 0; n < ColumnItems.GetCount (); n ++ ) {
            ColumnMap map = new ColumnMap ();
            ColumnSourceHolder holder = ColumnItems.GetAt ( n ).GetHolder ();
            // A column with a qualifier is always read by name, whatever the rows look like.
            if ( ! StringUtil.IsNullOrEmpty ( holder.Qualifier ) ) {
                map.ordinal = -2;
                map.columnName = ColumnNameBinder.Create ( holder.Alias );
            } else if ( indexMap != null && holder.Alias != null ) {
                String key;
                // The prefix comes from the display name or the username, as useSchemaName
                // selects. A prefix Sales with alias Total gives the key sales.total; an empty
                // prefix leaves just the lowercased alias.
                if ( ! unqualifiedNames && qualifyColumns ) {
                    key = useSchemaName ? holder.GetTarget ().GetDisplayName () : holder.GetTarget ().GetUsername ();
                    if ( StringUtil.IsNullOrEmpty ( key ) ) {
                        key = holder.Alias.ToLower ();
                    } else {
                        key = key + "." + holder.Alias;
                        key = key.ToLower ();
                    }
                } else {
                    key = holder.Alias.ToLower ();
                }

                object arg = null;
                // Tries the lowercased key first, then the alias exactly as written. With no
                // match, the column falls back to name lookup.
                if ( indexMap.ContainsKey ( key ) ) {
                    arg = indexMap[key];
                } else if ( indexMap.ContainsKey ( holder.Alias ) ) {
                    arg = indexMap[holder.Alias];
                }                              
                if ( arg != null ) {
                    map.ordinal = (int) arg;
                } else {
                    map.ordinal = -1;
                }
            } else {
                map.ordinal = -1;
                String name;
                // A qualified name uses the username, or the source table's name when the username
                // is null.
                if ( qualifyColumns ) {
                    name = holder.GetTarget ().GetUsername ();
                    if ( name == null ) {
                        if ( SourceTable != null ) {
                            name = SourceTable.GetName ();
                        }
                    }
                    name = name + "." + holder.Alias;
                } else {
                    name = holder.Alias;
                }
                
                if ( name != null ) {
                    name = StringUtil.NormalizeIdentifier ( name, true );
                    // If the binder rejects the normalized name, the qualifier is stripped from
                    // holder.Alias in place and that alias is used instead.
                    if ( holder != null && ( map.columnName = ColumnNameBinder.Create ( name ) ) == null ) {
                        holder.Alias = StringUtil.TrimQualifier ( holder.Alias );
                        map.columnName = ColumnNameBinder.Create ( holder.Alias );
                    }
                }
            }
            columnMaps[n] = map;
        }
    }

    internal sealed class ColumnMap {
        public int ordinal;
        public ColumnName columnName;
    }
    internal sealed class SavedState {
        public RecordList2<AttributeCollection2> schema;
        public ColumnMap[] columns;
    }
}
}

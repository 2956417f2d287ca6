/*
 * Flags columns and calls in binary predicates as pseudo columns by writing an IsPseudoColumn hint
 * into their metadata. The left side is checked when it is a column, a call or a list of them. The
 * right side is checked when it is a column or a list, and a subquery on the right is visited
 * recursively. Columns qualify through the configured pseudo column entries or through the
 * IsPseudoColumn property in their table's field source. Calls qualify when their name is in the
 * configured pseudo function list. Marking changes the metadata of existing nodes, so the
 * predicate itself goes on unchanged to the base rewriter.
 */
using System;

namespace QueryRewriting
{
    // This class marks columns and calls in comparison predicates that refer to
    // configured or server-reported pseudo columns.
    internal class PseudoColumnMarker : QueryRewriter
    {
        /// <summary>
        /// Configured entries, each parsed as a column name with an optional table part; null when
        /// not configured.
        /// </summary>
        private String[] pseudoColumns;
        private String[] pseudoFunctions;
        
        /// <summary>
        /// Field metadata keyed by table name, the second source consulted for the IsPseudoColumn
        /// property.
        /// </summary>
        private KeyedMap<String, FieldSource> fieldSources;

        public PseudoColumnMarker(ConfigurationProvider p, KeyedMap<String, FieldSource> h) : base()
        {
            pseudoColumns = p.GetStringArray(ColumnFlag.PseudoColumns, null);
            pseudoFunctions = p.GetStringArray(ColumnFlag.PseudoFunctions, null);
            fieldSources = h;
        }
        
        protected override Condition RewritePredicate(Condition result) {
            
            if(result is Binary)
            {
                Binary filter = (Binary)result;
                
                // Full table columns.
                if (filter.GetLeft() is ColumnReference)
                {
                    SetPseudoColumnInformation((ColumnReference) filter.GetLeft());
                }
                else if (filter.GetLeft() is Call)
                {
                    SetPseudoColumnInformation((Call) filter.GetLeft());
                }
                else if (filter.GetLeft() is ExpressionList)
                {
                    Expression[] group = ((ExpressionList) filter.GetLeft()).GetItems();
                    int i;
                    for (i = 0; i < group.Length; i++)
                    {
                        Expression e = group[i];
                        if (e is ColumnReference)
                        {
                            SetPseudoColumnInformation((ColumnReference) e);
                        }
                        else if (e is Call)
                        {
                            SetPseudoColumnInformation((Call) e);
                        }
                    }
                }

                // Full table columns.
                if (filter.GetRight() is ColumnReference)
                {
                    // A lone Call on the right side is not examined; on that side calls are
                    // checked only inside an ExpressionList.
                    SetPseudoColumnInformation((ColumnReference) filter.GetRight());
                }
                else if (filter.GetRight() is GroupExpression)
                {
                    // The subquery is rewritten with this same marker so its predicates get marked
                    // too. The returned node is not kept, so only the in-place metadata changes
                    // take effect.
                    RewriteNode((TableStatement) ((GroupExpression) filter.GetRight()).GetQuery());
                }
                else if (filter.GetRight() is ExpressionList)
                {
                    Expression[] group = ((ExpressionList) filter.GetRight()).GetItems();
                    int i;
                    for (i = 0; i < group.Length; i++)
                    {
                        Expression e = group[i];
                        if (e is ColumnReference)
                        {
                            SetPseudoColumnInformation((ColumnReference) e);
                        }
                        else if (e is Call)
                        {
                            SetPseudoColumnInformation((Call) e);
                        }
                    }
                }
            }

            return base.RewritePredicate(result);
        }

        // Check column for IsPseudoColumn 
        private void SetPseudoColumnInformation(Call c)
        {
            // Call not configured as a pseudo column.
            if (!ProcessParameter(((ColumnReference2)c).GetName())) { return; }
            
            // A node without metadata first gets a placeholder ColumnInfo and is attached to it.
            // The placeholder has ordinal -1, empty catalog, schema and table fields, and the
            // node's name, with its alias as label.
            ColumnProperties ti = ((ColumnReference2)c).GetMetadata();
            if (null == ti)
            {
                ti = new ColumnProperties(
                    new ColumnInfo(
                        -1, "", "", "", "",
                        ((ColumnReference2)c).GetName(),                  // The attribute name
                        c.GetAlias(),
                        -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null,
                        null, null));

                c.SetMetadata(ti);
            }

            Column v = ti.GetColumn();
            CacheList<string> hints = new CacheList<string>();

            hints.Add("IsPseudoColumn");
            hints.Add("true");

            // ColumnInfo is rebuilt rather than edited. Every field of v is copied except the
            // hints, which become exactly the pair IsPseudoColumn, true; any earlier hints of v
            // are not carried over.
            ti.SetColumn(new ColumnInfo(
                v.GetOrdinal(),
                v.GetCatalog(),
                v.GetSchema(),
                v.GetTable(),
                v.GetSourceTable(),
                v.GetName(),
                v.GetLabel(),
                v.GetDataType(),
                v.GetSize(),
                v.GetPrecision(),
                v.GetScale(),
                v.GetDisplaySize(),
                v.IsKey(),
                v.IsReadOnly(),
                v.IsAutoIncrement(),
                v.IsNullable(),
                v.IsSearchable(),
                v.IsParameter(),
                v.IsHidden(),
                v.GetDefaultValue(),
                v.GetDescription(),
                hints
                ));
        }

        // Check column for IsPseudoColumn 
        private void SetPseudoColumnInformation(ColumnReference c)
        {

            // Fall back to the table of the current statement.
            String provider_name = c.GetTableName();

            if(Compare.IsNullOrEmpty(provider_name))
               provider_name = CurrentNode.GetTableName();
            
            // Do the table and column match
            if (!IsPseudoColumn(provider_name, c.GetName())) { return; }

            // From here on the steps match the Call overload: attach placeholder metadata if it is
            // missing, then replace the column info with a copy hinted as a pseudo column.
            ColumnProperties ti = c.GetMetadata();
            if (null == ti)
            {
                ti = new ColumnProperties(
                    new ColumnInfo(
                        -1,
                        "",
                        "",
                        "",
                        "",
                        c.GetName(),                  // The attribute name
                        c.GetAlias(),
                       -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, 
                        null, null));

                c.SetMetadata(ti);
            }

            Column v = ti.GetColumn();
            CacheList<string> hints = new CacheList<string>();

            hints.Add("IsPseudoColumn");
            hints.Add("true");

            ti.SetColumn(new ColumnInfo(
                v.GetOrdinal(),
                v.GetCatalog(),
                v.GetSchema(),
                v.GetTable(),
                v.GetSourceTable(),
                v.GetName(),
                v.GetLabel(),
                v.GetDataType(),
                v.GetSize(),
                v.GetPrecision(),
                v.GetScale(),
                v.GetDisplaySize(),
                v.IsKey(),
                v.IsReadOnly(),
                v.IsAutoIncrement(),
                v.IsNullable(),
                v.IsSearchable(),
                v.IsParameter(),
                v.IsHidden(),
                v.GetDefaultValue(),
                v.GetDescription(),
                hints
                ));
        }

        // Check whether the column is configured or reported as a pseudo column.
        private bool IsPseudoColumn(String table, String column)
        {
            // Configured entries are tried first. An entry matches when its column name equals the
            // column, ignoring case, and one of these holds: its table part is empty, the given
            // table is empty, or the two tables are equal ignoring case. For example, an entry for
            // orders.rowid matches ORDERS.RowId, and also RowId when no table name is known.
            if (pseudoColumns != null)
            {
                foreach(string name in pseudoColumns)
                {
                    try
                    {
                        var qualifiedTable = new NativeSqlText(name);

                        var tableName = Types.ParseColumn(qualifiedTable);
                    
                        if (null != tableName)
                        {
                            string c = tableName.GetTableName();
                            if (
                                (Compare.IsNullOrEmpty(c)
                                    || Compare.IsNullOrEmpty(table)
                                    || Compare.EqualsIgnoreCase(table, c))
                                && (Compare.EqualsIgnoreCase(column, tableName.GetName())))
                            {
                                return true;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        
                    }
                }
            }
            
            if (fieldSources != null)
            {
                // Field metadata is looked up with the table name exactly as given, and then the
                // column's IsPseudoColumn property decides. A missing property counts as false.
                FieldSource metadata = fieldSources.Get(table);

                if (metadata != null)
                {
                    try
                    {
                        if (metadata.HasColumn(column))
                        {   // Found column.
                           
                            if (Compare.ToBoolean(metadata.GetColumnProperty(column, "IsPseudoColumn"), false))
                            {
                                return true;
                            }
                        }
                    }
                    catch (ConnectorException)
                    {
                    
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive membership test of a call name in the configured pseudo function list;
        /// false when no list is configured.
        /// </summary>
        private bool ProcessParameter(string p)
        {
            if (pseudoFunctions == null)
            {
                return false;
            }

            foreach (var name in pseudoFunctions)
            {
                if (Compare.EqualsIgnoreCase(name, p))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

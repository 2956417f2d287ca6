/*
 * Answers a SELECT over the last inserted rows in one of two modes, set by data source option 156.
 * With the option on, PrepareExecution does nothing and CreatePlan hands the query to a
 * NativeQueryBuilder. With it off, PrepareExecution checks the selected columns against the first
 * row held in the view cache. If any column is missing, it appends a key lookup built from the
 * cached table columns, and CreatePlan runs that rewritten query through the base plan. Otherwise
 * CreatePlan serves the stored rows through a MaterializedResultSet.
 */
namespace QueryRewriting
{
    using System;
    using System.Runtime.CompilerServices;
    
    internal sealed class LastInsertSelectCommand : SelectCommand
    {
        /// <summary>
        /// Set by PrepareExecution when the stored row lacks a selected column. CreatePlan reads it
        /// to choose between the rewritten query and the stored rows.
        /// </summary>
        private bool hasMissingValues = false;
        
        public override void PrepareExecution()
        {
            ColumnList2 columns = null;
            SelectQuery table;
            String tableName;
            String lowerCaseTableName;
            ICommandText upsertQuery;
            
            if (dataSource.GetBoolOptionOr((OptionKey)156, false) == false)
            {
                base.PrepareExecution();
                this.GetSchemaCache();
                
                table = objectName;
                tableName = table == null ? null : table.GetName();
                
                // Columns are looked up in schemaCache by the lower-cased table name. A null cache
                // or a null table name leaves columns null.
                if (schemaCache != null && tableName != null)
                {
                    lowerCaseTableName = tableName.ToLower();
                    
                    if (schemaCache.ContainsKey(lowerCaseTableName))
                    {
                        columns = schemaCache.Y(lowerCaseTableName);
                    }
                }
                
                ColumnSetNode statement = query.l();
                if (((statement != null) && statement.LQ()))
                {
                    ResultList<ResultRow> result = LoadInsertedRows();
                    if (((result != null) && (result.ra() > 0)))
                    {
                        ResultRow record = result.LB(0);
                        // A missing cache entry raises "table not found".
                        if (((columns != null) && (query.l().Th().l() > 0)))
                        {
                            using (ListEnumerator<Expression2> columnEnumerator = query.l().Th().c())
                            {
                                while (columnEnumerator.MoveNext())
                                {
                                    Expression2 column = columnEnumerator.Current;
                                    // The first selected column with no value in the stored row
                                    // ends the scan; one miss is enough to switch to the key
                                    // query.
                                    if (((record.Br(column.F()) == null)))
                                    {
                                        hasMissingValues = true;
                                        break;
                                    }
                                }
                            }
                            
                            if (hasMissingValues)
                            {
                                // The key query's criteria, upsertQuery.l().Tf(), are appended to
                                // the original statement after vy(false) is applied to it. The
                                // combined text then replaces the query and its bindings.
                                upsertQuery = LastInsertSelectCommand.BuildKeyQuery(tableName, columns, record);
                                Printer modifiedStatement = Printer.b();
                                statement.vy(false);
                                
                                modifiedStatement.k(statement);
                                modifiedStatement.b(upsertQuery.l().Tf());
                                
                                SetQueryAndBind(ICommandText.J(modifiedStatement.V()));
                            }
                        }
                        else if (columns == null)
                        {
                            throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode) 4, "The table '{0}' was not found in the metadata database.", new Object[] { tableName });
                        }
                    }
                }
            }
        }

        public override IItemCollection CreatePlan()
        {
            IItemCollection statement;
            
            if (dataSource.GetBoolOptionOr((OptionKey)156, false))
            {
                // The native path copies the query, data source and timeout into a new builder.
                // That builder's PrepareExecution is empty, so no rewriting happens on this path.
                NativeQueryBuilder sqlExecutor = new NativeQueryBuilder();

                sqlExecutor.SetQuery(query);
                sqlExecutor.SetDataSource(dataSource);
                sqlExecutor.SetTimeout(this.GetTimeout());
                sqlExecutor.RefreshObjectName();

                statement = sqlExecutor.CreatePlan();
            }
            else
            {
                if (hasMissingValues)
                {
                    statement = base.CreatePlan();
                }
                else
                {
                    ResultState lineage = dataSource.GetViewCache();
                    ResultList<ResultRow> records;
                    if (lineage != null)
                    {
                        records = this.LoadInsertedRows();
                    }
                    else
                    {
                        // Without a view cache there are no stored rows, so an empty list is
                        // served.
                        records = new ResultList<ResultRow>();
                    }

                    ICommandText modifiedSql = query;
 
                    // When the statement's S() is true, the query is first rewritten by aw.R.
                    // Otherwise the original query text is materialised.
                    if (query.l() != null && query.l().S())
                    {
                        modifiedSql = aw.R(query, this);
                    }
                      
                    MaterializedResultSet sqlExecutor = new MaterializedResultSet(dataSource, modifiedSql.c(), records);
                    sqlExecutor.Setup(this.schemaCache);

                    statement = sqlExecutor;
                }
            }

            return statement;
        }
        
        /// <summary>
        /// Looks up stored rows by table name when a name is known, and takes the most recent
        /// results otherwise. When that lookup yields null, it falls back to LoadLastResults. With
        /// no view cache the result is null.
        /// </summary>
        private ResultList<ResultRow> LoadInsertedRows()
        {
            String lowerCaseTableName = objectName == null ? null : objectName.GetName();
            ResultState lineage = dataSource.GetViewCache();
            ResultList<ResultRow> values = null;

            if (lineage != null)
            {
                if (objectName != null && StringUtil2.CZ(lowerCaseTableName) == false)
                {
                    values = lineage.FindResultsForQuery(lowerCaseTableName);
                }
                else
                {
                    values = lineage.GetLastResults();
                }
            }
            
            if (values == null && lineage != null)
            {
                values = lineage.LoadLastResults();
            }
            
            return values;
        }

        /// <summary>
        /// Builds a query of the form SELECT * FROM [table] WHERE [col] = value AND ..., using only
        /// columns whose IsReadOnly is true and values from the inserted row. Closing brackets in
        /// identifiers are doubled. For example, table a]b with key Id = 7 of an unquoted ordinal
        /// gives SELECT * FROM [a]]b] WHERE [Id] = 7.
        /// </summary>
        private static ICommandText BuildKeyQuery(String tableName, ColumnList2 columns, ResultRow record)
        {
            TextBuilder sql = new TextBuilder();
            sql.Md("SELECT * FROM [").Md(EscapeIdentifier(tableName)).Md("] WHERE ");
            
            bool first = true;
            
            for (int index = 0; index < columns.t(); index++)
            {
                if (!columns.IsReadOnly(index))
                {
                    continue;
                }
                
                if (!first)
                {
                    sql.Md(" AND ");
                }
                
                String name = columns.GetItemAt(index);
                sql.Md("[").Md(EscapeIdentifier(name)).Md("] = ");
                
                bool isQuoted;
                // Ordinals in the listed cases write the value bare. Every other ordinal wraps it
                // in single quotes with embedded quotes doubled, so O'Neil becomes 'O''Neil'.
                switch (columns.GetOrdinal(index))
                {
                    case 3:
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                        isQuoted = false;
                        break;
                    default:
                        isQuoted = true;
                        break;
                }
                
                String value = record.Br(name);
                // An empty or missing value for any qualifying column fails the whole query
                // instead of comparing against an empty literal.
                if (StringUtil2.CZ(value))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode) 4, "Unable to retrieve the inserted key '{0}', the data source does not support this functionality.", new Object[] { name });
                }
                
                if (isQuoted)
                {
                    sql.Md("'").Md(value.Replace("'", "''")).Md("'");
                }
                else
                {
                    sql.Md(value);
                }
                
                first = false;
            }
            
            // If first is still true, no column qualified, and the WHERE clause would have nothing
            // after it.
            if (first)
            {
                throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode) 4, "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new Object[] { tableName });
            }
            
            return ICommandText.J(sql.ToString());
        }

        private static String EscapeIdentifier(String name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}

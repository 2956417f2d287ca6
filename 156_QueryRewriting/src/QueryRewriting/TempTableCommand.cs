/*
 * Executes statements on temporary tables through the data source transport's D() reader.
 * PrepareExecution resolves the target table and, for statements with an Sc() part, registers the
 * inserted columns and builds a TempTableWriter. CreatePlan then writes inserts through that
 * writer and passes AliasDeclaration, SimpleSelect and ViewRequest statements to the reader.
 * Anything else runs through a query translator. The writer field links the two calls, so
 * PrepareExecution must come first.
 */
namespace QueryRewriting
{
    using System;
    using System.Data.Odbc;
    using System.Runtime.CompilerServices;
    
    internal sealed class TempTableCommand : QueryExecutor2
    {
        /// <summary>
        /// Created only by PrepareExecution when the query has an Sc() part. While it is null,
        /// CreatePlan returns an empty result for UpdateQuery statements.
        /// </summary>
        private TempTableWriter writer;
        
        /// <summary>
        /// Runs validation, the before-execute hook and PrepareExecution in that order. It then
        /// stores a ConnectedCacheRequest for the query, which PrepareExecution may have replaced.
        /// </summary>
        public override CacheRequest GetPreparedStatement()
        {
            this.ValidateQuery();
            this.OnBeforeExecute();
            this.PrepareExecution();
            
            this.preparedStatement = new ConnectedCacheRequest(dataSource, new ConnectionSource(query, 1));
            
            return null;
        }
        
        public override void PrepareExecution()
        {
            if (query.c() != null)
            {
                String selectIntoName = query.c().W();
                
                // Only statements whose c().W() is non-null get a target resolved. For operation
                // 1, the query's l() is first called with an ArrayFactory value and the data
                // source.
                if (selectIntoName != null) {
                    ChangeOperation into = query.Y();
                    if (into == (ChangeOperation) 1)
                    {
                        query.l(ArrayFactory.F(ArrayFactory.fennevel), (IConnectionHost) dataSource);
                    }
                    
                    this.ResolveTarget(into);
                    
                    if (query.Sc() != null)
                    {
                        // Null when the metadata lookup failed; the writer then builds no
                        // converters.
                        ColumnInfo2[] existingTableColumns = this.GetExistingColumns();
                        ExpressionList<Expression2> columns = query.Sc().Th();

                        // The table comes from the reader's p(objectName, true), and each inserted
                        // column is passed to its k() before the writer is built around that
                        // table.
                        ResultTable lineage = dataSource.GetTransport().D().p(objectName, true);

                        using (ListEnumerator<Expression2> iterator2 = columns.c())
                        {
                            while (iterator2.MoveNext())
                            {
                                Expression2 column = iterator2.Current;
                                lineage.k(column);
                            }
                        }

                        this.writer = new TempTableWriter(dataSource, lineage);
                        this.writer.PrepareConverters(columns, existingTableColumns);
                    }
                }
            }
        }
        
        public override IItemCollection CreatePlan()
        {
            DialectReader lineage = dataSource.GetTransport().D();

            int num1;
            QueryNode statement = query.c();
            
            // An UpdateQuery either copies rows from a SELECT, when t() is set, or writes literal
            // rows. Both paths report the number of rows written.
            if (statement is UpdateQuery)
            {
                UpdateQuery insert = (UpdateQuery) statement;
                
                if (this.writer == null)
                {
                    return new ResultSetBuilder(dataSource, null).CreateEmptyResult().GetResult();
                }
                else if (insert.t() != null)
                {
                    num1 = this.writer.InsertFromSelect(insert.t(), boundParameters);
                    return new ResultSetBuilder(dataSource, null).CreateSizedResult(num1).GetResult();
                }
                else
                {
                    num1 = this.writer.InsertRows(insert.Th(), insert.b(), boundParameters);
                    return new ResultSetBuilder(dataSource, null).CreateSizedResult(num1).GetResult();
                }
            }
            else if (statement is AliasDeclaration)
            {
                lineage.N((AliasDeclaration) statement);
                return new ResultSetBuilder(dataSource, null).CreateSizedResult(0).GetResult();
            }
            else if (statement is SimpleSelect)
            {
                lineage.l((SimpleSelect) statement);
                return new ResultSetBuilder(dataSource, null).CreateSizedResult(0).GetResult();
            }
            else if (statement is ViewRequest)
            {
                lineage.c((ViewRequest) statement);
                return new ResultSetBuilder(dataSource, null).CreateSizedResult(0).GetResult();
            }
            else
            {
                // Other statements go through RestrictedQueryValidator. A non-zero key info wraps
                // the translator in a QueryExecutionModel, and otherwise the translator is used
                // alone.
                ConnectionSource request = new ConnectionSource(query, timeout, (string)null, (string)null);

                RestrictedQueryValidator statementWithTableSpaceConfig = new RestrictedQueryValidator();
                statementWithTableSpaceConfig.SetCurrentState(dataSource);
                
                IKeyStoreSource statementWithTableSpaceInfo =
                        statementWithTableSpaceConfig.GetItem2(request);
                bool bIsTempTable =
                        ((int) statementWithTableSpaceInfo.GetKeyInfo()) != 0;

                lineage = dataSource.GetTransport().D();
                IQuerySource wrapped;

                if (bIsTempTable)
                {
                    IQuerySource core = new QueryTranslatorAdapter(dataSource, lineage);

                    wrapped = new QueryExecutionModel((IConnectionHost) dataSource, core, core);
                }
                else
                {
                    wrapped = new QueryTranslatorAdapter(dataSource, lineage);
                }

                // A fresh ConnectionSource is built here; request above is passed only to the
                // validator.
                this.preparedStatement = wrapped.GetItem(new ConnectionSource(query, timeout, (string)null, (string)null));

                return wrapped.GetItemOptions(this.preparedStatement, boundParameters, executionFlags);
            }
        }
        
        /// <summary>
        /// Looks up columns with the cache on and schema and locks off, using the table name mapped
        /// through TypeMapper.m. A lookup failure is logged at level 1 and returns null instead of
        /// throwing.
        /// </summary>
        private ColumnInfo2[] GetExistingColumns()
        {
            String table = objectName.GetName();
            table = table != null ? TypeMapper.m(table) : table;
            SchemaOptions hints = new SchemaOptions();

            hints.UseCache = true;
            hints.UseSchema = false;
            hints.UseLocks = false;
            
            try
            {
                return dataSource.GetColumnInfo(objectName.GetCatalog(), objectName.GetSchema(), table, hints);
            }
            catch (System.Exception ex)
            {
                dataSource.LogMessage(1, LogCategory.MetaCache, StringUtil2.xq(ex), new Object[0]);
            }
            
            return null;
        }
        
        /// <summary>
        /// For operation 1, the rewriter visits the whole statement and the target is read back
        /// from it. Otherwise only the target goes through ResolveLastResult and is written back
        /// with iM. In both cases the statement from query.TT() replaces query.
        /// </summary>
        private void ResolveTarget(ChangeOperation operation)
        {
            ICommandText connectionSpecificStatement = (ICommandText) query.TT();
            
            LastResultRewriter w = new LastResultRewriter(dataSource);
            
            if (operation == (ChangeOperation) 1) {
                w.VisitStatement(connectionSpecificStatement);
                objectName = connectionSpecificStatement.c().Tv();
            } else {
                objectName = w.ResolveLastResult(connectionSpecificStatement.c().Tv());
                connectionSpecificStatement.c().iM(objectName);
            }
            
            query = connectionSpecificStatement;
        }
    }
}

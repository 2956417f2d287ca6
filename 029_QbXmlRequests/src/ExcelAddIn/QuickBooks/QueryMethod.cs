/*
 * Runs a SQL statement through a DataCache, either downloading rows for a SELECT or returning the
 * affected-row count for other statements. SQL may be normalized first, and the server path is
 * taken only when local operation is flagged and the plan has no implicit query. Otherwise it
 * throws error 450 unless the "offline" setting is true, in which case it returns null.
 */
using System;
using System.Data;


namespace ExcelAddIn.QuickBooks
{

    /// <summary>
    /// This code is used to execute a select query against a QuickBooks. The query can optionally
    /// be done offline.
    /// </summary>
    sealed class QueryMethod : SqlQueryMetadata 
    {
        DataCache mRecentMemoryCache;

        /// <summary>
        /// Main constructor
        /// </summary>
        public QueryMethod(DataCache pRCache) => mRecentMemoryCache = pRCache;
        /// <summary>
        /// Declares the query method
        /// </summary>
        /// <returns></returns>
        protected internal override ExecutionResult Execute()
        {
            var pRCache = mRecentMemoryCache;
            // Download from the server
            IDataReader dataReader;
            // Requires MustPerformLocalOperation to equal exactly 1; any other value falls to the
            // offline branch.
            bool lExecuteOnServer = (this.MustPerformLocalOperation == 1) && (QueryPlan.GetImplicitQuery() == null);

            //Parse the SQL
            if (lExecuteOnServer)
            {
                pRCache.Prepare();
                string nxts = QueryPlan.GetSQLString();
                string lSQL = nxts;
                SqlStatement lSQLStatement = null;

                bool lNormalize = ShouldNormalizeQuery();
                if(lNormalize) 
                {
                    // Any parse or normalization exception is swallowed, so lSQL keeps the
                    // unmodified plan SQL.
                    try
                    {
                        lSQLStatement = SqlStatement.Parse(lSQL);
                        lSQL = pRCache.NormalizeSql(lSQLStatement);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The SELECT test uses the plan's original SQL string, not the normalized lSQL.
                bool EndIsSel = SqlStatement.IsSelect(QueryPlan.GetSQLString());
                if (EndIsSel)  
                {  
                        dataReader = PerformDownloadItems(pRCache, lSQL, this.QueryOptions);
                        return BuildResult(pRCache, QueryPlan.GetTop().MaybeGetSqlQuery(), dataReader);
                }
                else {
                // Only this non-query branch closes the cache after executing.
                int lRecordsAffected = pRCache.ExecuteNonQuery(lSQL, Parameters);
                      pRCache.Close();
                     return new UpdateResult(lRecordsAffected);}
            }
            else
            {
                if (!Settings.GetBoolean("offline", false)) 
                {
                throw ErrorEnvironment.Create(450);
                }
                return null;
            }
        }

        private bool ShouldNormalizeQuery()
        {
            bool NormalizeQuery= true;
            // Normalization stays on when the setting is absent.
            bool nor = Settings.GetBoolean("NormalizeQuery",NormalizeQuery);
            bool lNormalize = nor;
            return lNormalize;
        }
    }
}

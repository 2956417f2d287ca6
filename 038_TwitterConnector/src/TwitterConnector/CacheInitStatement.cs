/////////
// CacheInitStatement //
///////
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    /// <summary>
    /// CreateResult calls Q on the schema cache, then h on its host I, then T on the cache. Only
    /// after that does it run the text from Query.Ra().h() on the host and wrap the reader as a
    /// result set named "DUAL".
    /// </summary>
    internal sealed class CacheInitStatement : ReaderStatement
    {
        /////////////
        // Methods //
        ///////////
protected internal override DataReaderResult CreateResult()
        {
            ISchemaCache cache = this.Context.GetSchemaCache();
            cache.Q();
            ConnectionHost host = cache.I;
            try
            {
                // A null host skips h and the query, but T still runs and the method falls through
                // to an empty iNF result.
                if (host != null)
                {
                    host.h();
                }
                cache.T();
                if (host != null)
                {
                    IDataReader reader = host.v(this.Query.Ra().h(), CommandBehavior.Default, this.Parameters);
                    iEO resultSet = this.CreateResultSet(host, "DUAL", reader);
                    resultSet.j(false);
                    return resultSet;
                }
            }
            catch (Exception ex)
            {
                // On any failure, c is called for each of these six names. Each call sits in its
                // own try, so one failing name does not stop the rest; then K runs and the
                // original error is rethrown wrapped.
                string[] systemTables = new string[]
                {
                    "asys_tables",
                    "asys_tablecolumns",
                    "asys_procedures",
                    "asys_procedureparameters",
                    "asys_constraints",
                    "asys_constraintcolumns"
                };
                for (int i = 0; i < systemTables.Length; i++)
                {
                    try
                    {
                        host.c(new ITableNameRef(systemTables[i]));
                    }
                    catch (Exception)
                    {
                    }
                }
                if (host != null)
                {
                    host.K();
                }
                throw ErrorWrapper.c(ex);
            }
            return new iNF();
        }
    }
}

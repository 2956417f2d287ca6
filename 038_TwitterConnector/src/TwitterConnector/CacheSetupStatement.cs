/////////
// CacheSetupStatement //
///////
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    internal class CacheSetupStatement : ReaderStatement
    {
        /////////////
        // Methods //
        ///////////
protected internal override void Prepare()
        {
           
            // ZF is built over the parameter list, so a null list is first replaced by an empty
            // one.
            if (this.Parameters == null)
            {
                this.Parameters = new ParameterList();
            }
            ZF r = new ZF(this.Context, this.Parameters);
            // When ZF.f accepts the query, it is rendered through the "Sqlite" iNV dialect and
            // reparsed. Owner is resolved only afterwards so it matches the final query.
            if (r.f(this.Query))
            {
                iNV v = iNV.j("Sqlite");
                this.Query = CommandTextInfo.h(v.yL(this.Query.R()));
            }
            this.Owner = this.ResolveOwnerTable();
            base.Prepare();
        }

protected internal override DataReaderResult CreateResult()
        {
            ISchemaCache r = this.Context.GetSchemaCache();
            // Setup needs the cache host bqy; without it the command fails before any host call.
            if (r.bqy == null)
            {
                throw ExceptionFactory.i("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
            }
            DataReaderResult result;
            
            ConnectionHost r2 = r.bqy;
            // h is paired with K in the outer finally, and LD with Lw in the inner one, so both
            // pairs close on success and on failure.
            r2.h();
            try
            {
                // The cache table is ensured only when the query has a Z() node, whose Hn() list
                // supplies the columns.
                if (this.Query.Z() != null)
                {
                    
                    CacheSetupStatement.EnsureCacheTable(this.Context, r2, this.Owner, this.Query.Z().Hn(), this.Parameters);
                }
                try
                {
                    r2.LD();
                    
                    result = r2.nH(new MetadataCommand(this.Query, this.Mode), this.Parameters, base.Level);
                }
                catch (Exception ex)
                {
                    this.Context.WriteTrace("Executed query: " + this.Query.b() + ". ", 0);
                    this.Context.WriteTrace("Cache failed: " + StringUtil.bS(ex) + ".", 0);
                    throw ErrorWrapper.c(ex);
                }
                finally
                {
                    r2.Lw();
                }
            }
            finally
            {
                r2.K();
            }
            return result;
        }

/// <summary>
/// Does nothing when r.g reports the table. Otherwise, with CacheSchemaFromColumns true, it issues
/// a CREATE TABLE built from v; else it runs a CACHE SCHEMA ONLY query through a new statement on
/// e.
/// </summary>
private static void EnsureCacheTable(ConnectionBase e, ConnectionHost r, ITableNameRef t, INodeList<INodeItem> v, ParameterList y)
		{
			bool ax = r.g(t);
			if (!ax)
			{
				CacheSession ilEObject = r.Q();
               
				bool ab = TwitterOperationRegistry.ConfigProperties.j(ConfigKey.CacheSchemaFromColumns, false);
				ax = !ab;
				if (!ax)
				{
                    StringBuilderList ndrObject = new StringBuilderList();
					for (int i = 0; i < v.R(); i++)
					{
						INodeItem ipcObject = v.p(i);
						// Only SqlTableSource items become columns; if there are none, the text is
						// "CREATE TABLE name ()" with an empty list.
						ax = !(ipcObject is SqlTableSource);
						if (!ax)
						{
                            ParameterResult iQiObject = ipcObject.l();
							ParameterKind ae = iQiObject.f();
							string text;
							// Integer parameters take their type text from P with 8; every other
							// kind uses P with 16 and 65535.
							if (ae == ParameterKind.Integer)
							{
								text = ilEObject.P(false, 8, -1, -1, -1);
							}
							else
							{
								text = ilEObject.P(false, 16, 65535, -1, -1);
							}
							// A separator is added only once the builder holds text, giving "a T1,
							// b T2" with no leading comma.
							ax = ndrObject.O() > 0;
							if (ax)
							{
								ndrObject.Cn(", ");
							}
							ndrObject.Cn(ilEObject.c(ipcObject.Y())).Cn(" ").Cn(text);
						}
					}
					StringBuilderList ab2 = new StringBuilderList();
					ab2.Cn("CREATE TABLE ").Cn(ilEObject.g(t)).Cn(" (").Cn(ndrObject).Cn(")");
					r.R(ab2.ToString(), new ParameterList());
				}
				else
				{
					// The name is bracketed with each "]" doubled, so a]b becomes [a]]b]; a null
					// name gives [].
					string text2 = "CACHE SCHEMA ONLY SELECT * FROM [" + (t.m() ?? "").Replace("]", "]]") + "]";
                    QueryStatement rObject = new CommandFactory().nA(e, 1, text2);
					try
					{
                        DataReaderResult rResult = rObject.Execute(null);
						rResult.eI();
					}
					finally
					{
						// U(true) on r.Q() and Release run whether or not execution throws.
						r.Q().U(true);
						rObject.Release();
					}}
			}
		}
    }
}

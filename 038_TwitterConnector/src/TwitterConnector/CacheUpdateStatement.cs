/////////
// CacheUpdateStatement //
///////
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    internal sealed class CacheUpdateStatement : ReaderStatement
    {
        //////////////
        // Fields //
        ///////////
private	ConnectionHost connectionHost = null;
/// <summary>
/// Registry key held for one CreateResult call. When it is preset through SetTableName, it is used
/// as given and never removed here.
/// </summary>
private	string tableName = null;
/// <summary>
/// Set by CreateResult and read by Finish to choose which trace to write.
/// </summary>
private	bool isSourceQuery;

        /////////////////////////
        // Visibility Mutators //
        ///////////////////////
public void SetTableName(string e)
{tableName = e;}

        /////////////
        // Methods //
        ///////////
protected internal override DataReaderResult CreateResult()
        {
            CommandTextInfo x = this.Query;
            // A query whose RV() root is an IQueryNodeWithSource or an ipm counts as a source
            // query.
            this.isSourceQuery = (x.RV() != null && (x.RV().Z() is IQueryNodeWithSource || x.RV().Z() is ipm));
            ISchemaCache r = this.Context.GetSchemaCache();
           
            // The statement's own host takes precedence over the cache host bqy; with neither,
            // execution fails.
            ConnectionHost t = this.connectionHost != null ? this.connectionHost : r.bqy;
            if (t == null)
            {
                throw ExceptionFactory.i("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
            }
            
            // The query root must be a ReplicationTarget, or the cast throws InvalidCastException.
            // A target without Z() is accepted only when Gy() or Gf() is true.
            ReplicationTarget y = (ReplicationTarget)this.Query.R();
            if (y.Z() == null)
            {
                if (!y.Gy() && !y.Gf())
                {
                    throw ExceptionFactory.i("ExecutionException", "Invalid query [{0}].", new object[]
					{
						this.Query.b()
					});
                }
            }
            DataReaderResult result;
            // No Z(), or an IQueryNodeWithSource, goes to r.K and an ipm goes to r.o. Any other
            // node is rejected, with its Sqlite rendering in the message.
            if (y.Z() == null || y.Z() is IQueryNodeWithSource)
            {
                string text = null;
                try
                {
                    text = this.AcquireTableName();
                    result = r.K(this.tableName, t, y, this.Parameters);
                }
                finally
                {
                    // The entry is removed only when this call created it, because
                    // AcquireTableName returns null for a preset name.
                    bool flag3 = !StringUtil.Pl(text);
                    if (flag3)
                    {
                        EntryRegistry.RemoveEntry(text);
                        this.tableName = null;
                    }
                }
            }
            else
            {
                if (!(y.Z() is ipm))
                {
                    throw ExceptionFactory.i("CacheStatement", "Unsupported cache query: {0}", new object[]
                    {
                        QueryStatement.CreateSqliteProvider().yL(y.Z())
                    });
                }
                string text = null;
                try
                {
                    text = this.AcquireTableName();
                    result = r.o(this.tableName, t, y, this.Parameters);
                }
                finally
                {
                    bool flag4 = !StringUtil.Pl(text);
                    if (flag4)
                    {
                        EntryRegistry.RemoveEntry(text);
                        this.tableName = null;
                    }
                }
            }
            return result;
        }
protected internal override DataReaderResult Finish(DataReaderResult e)
{int r = e.eA();long t;DataReaderResult z;bool ab = this.isSourceQuery == true;
if (ab){
// Source queries trace that value as rows inserted or updated. Otherwise, and only in offline
// mode, timing is logged from ConnectionHelper2.l(e) and StartTicks.
this.Context.WriteTrace(MessageFormatter.E("Cache: {0} rows inserted or updated.", new object[] { r }), 1);} else {ab = this.Context.GetBooleanProperty("offline",false) == true;
if (ab){
t = ConnectionHelper2.l(e);ConnectionHelper2.r(this.Context, this.Query, this.Level, t, this.StartTicks);}}
e = base.Finish(e);ab = (e != null && e is ResultDataReader);
// A ResultDataReader coming back from base.Finish has eI called on it, with errors ignored, and is
// replaced by a ReplicationResult holding the captured value.
if (ab){
try {e.eI();} catch (Exception) {}e = new ReplicationResult(r);}
z = e;
return z;}

/// <summary>
/// Creates and flags a key from this statement and ExcelDate.R() only when no name is set, and
/// returns it so the caller knows to remove it; otherwise returns null.
/// </summary>
private string AcquireTableName()
        {
            string result;
            if (StringUtil.Pl(this.tableName))
            {
                this.tableName = EntryRegistry.GetOrCreateKey(this, ExcelDate.R());
                EntryRegistry.SetFlag(this.tableName, true);
                result = this.tableName;
            }
            else
            {
                result = null;
            }
            return result;
        }

    }
}

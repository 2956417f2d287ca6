/////////
// QueryStatement //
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
    /// Execute drives every statement: it traces and attaches the statement to the connection. It
    /// then runs OnBegin, OnValidate and Prepare unless Pending is set, followed by StartTimer, the
    /// subclass's CreateResult and Finish, and stores the outcome in Result.
    /// </summary>
    abstract internal class QueryStatement : ConnectionRef, IConnectionLink
    {
        //////////////////
        // Fields //
        ///////////
protected internal ConnectionBase Context;
/// <summary>
/// ReaderStatement turns this value into reader behavior through ConnectionHelper2.p;
/// CacheSelectStatement and LocalCacheStatement force it to 0.
/// </summary>
protected internal int Level;
protected internal CommandTextInfo Query;
/// <summary>
/// Mode 1 changes how ResolveOwner picks the owner table, and it is the only mode
/// CacheReadStatement handles.
/// </summary>
protected internal int Mode;
protected internal bool IsCached;
protected internal DataReaderResult Result;
protected internal ITableNameRef Owner;
protected internal Dictionary2<string, ColumnCollection> Columns;
/// <summary>
/// While this is set, Execute skips the preparation hooks; Release calls eI on its h() result and
/// clears it.
/// </summary>
protected internal MetadataCommand Pending;
private bool alwaysApplyRules;
private	iEc resultStore;
/// <summary>
/// Uses lower-case keys; created on the first SetParameter and dropped by Release.
/// </summary>
private Dictionary2<String, Object> namedParameters;
        /// <summary>
        /// Set by StartTimer just before CreateResult, so it excludes preparation time.
        /// </summary>
        public long StartTicks = 0L;
protected internal ParameterList Parameters = new ParameterList();

        ///////////////
        // Accessors //
        /////////////

protected internal abstract DataReaderResult CreateResult();

        //////////////////
        // Constructors //
        ////////////////

protected internal QueryStatement()
{this.Level = 0;
}

        /////////////
        // Methods //
        ///////////
public void Accept(IConnectionLink e) {
              }

public IConnectionLink GetVisitor() {
              IConnectionLink e = null;
             return e;}

public virtual DataReaderResult Execute(ParameterList e)
		{
			// The list is stored as given, without the date conversion SetParameters does, and it
			// may be null.
			this.Parameters = e;
			long num = 0L;
			StringBuilderList cloneString;
			int j;
			Parameter jpValue;
			IProviderConnection sThis;
			string text;
			// At verbosity 2 or more, the start tick is taken and the query is traced with its
			// parameters. For example, an unnamed 5 and a named x holding null print "0 = 5, x =
			// null".
			if (this.Context.GetVerbosity() >= 2)
			{
				num = Clock.j();
				this.Context.WriteTrace(MessageFormatter.E("Executing query: [{0}].", new object[]
				{
					this.Query.b()
				}), 2);
				if (this.Parameters != null && this.Parameters.R() > 0)
				{
					cloneString = new StringBuilderList();
					for (j = 0; j < this.Parameters.R(); j++)
					{
						jpValue = this.Parameters.p(j);
						if (j != 0)
						{
							cloneString.Cn(", ");
						}
						StringBuilderList dtUPR = cloneString;
						string text2;
						if (jpValue.Y() == null)
						{
							text2 = j.ToString();
						}
						else
						{
							text2 = jpValue.Y();
						}
						dtUPR.Cn(text2).Cn(" = ");
						dtUPR = cloneString;
						string text3;
						if (jpValue.a() == null)
						{
							text3 = "null";
						}
						else
						{
							text3 = jpValue.a();
						}
						dtUPR.Cn(text3);
					}
					this.Context.WriteTrace(MessageFormatter.E("Parameter: {0}", new object[]
					{
						cloneString.ToString()
					}), 2);
				}
			}
			// The connection accepts this statement before any hook runs, as CreateStatement also
			// does for new connections.
			sThis = this.Context.GetConnection();
			((IConnectionLink)sThis).Accept(this);
			DataReaderResult result;
			try
			{
				// With Pending set, OnBegin, OnValidate and Prepare are all skipped.
				if (this.Pending == null)
				{
					this.OnBegin();
					this.OnValidate();
					this.Prepare();
				}
				this.StartTimer();
				DataReaderResult bsession = this.CreateResult();
				// A null from CreateResult means the subclass does not handle this query. The
				// error thrown here is caught below and rewrapped like any other.
				if (bsession == null)
				{
					throw ExceptionFactory.i("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[]
					{
						this.Query.a()
					});
				}
				this.Result = this.Finish(bsession);
				// The timing trace, written only at verbosity 2 or more, is skipped when the
				// result is an iDU whose xJ() is true.
				if (!(bsession is iDU) || !((iDU)bsession).xJ())
				{
					if (this.Context.GetVerbosity() >= 2)
					{
						ConnectionHelper2.r(this.Context, this.Query, this.Level, -1L, num);
					}
				}
				result = this.Result;
			}
			catch (Exception ex)
			{
				// Every failure, including ones from the hooks, is traced at level 0 and rethrown
				// as a ConnectionException built from DataException.h's text, so the original
				// exception type does not reach the caller. A null query shows as "<NULL>".
				text = ((this.Query == null) ? "<NULL>" : this.Query.b());
				this.Context.WriteTrace("Query Failed: [" + text + "]. Error: " + DataException.h(ex), 0);
				throw new ConnectionException("EvdeFenStatement", DataException.h(ex));
			}
			return result;
		}

public ConnectionBase GetContext()
{ConnectionBase e = this.Context;return e;}
public CommandTextInfo GetQuery()
{CommandTextInfo e = this.Query;return e;}
public int GetMode()
{int e = this.Mode;return e;}
public int GetLevel()
{int e = this.Level;return e;}
public void SetLevel(int e)
{this.Level = e;}
public ParameterList GetParameters()
{ParameterList e = this.Parameters;return e;}

/// <summary>
/// Null leaves Parameters null. Otherwise, each parameter whose S() code is 5 or 6 and whose value
/// is a DateTime is passed to r.S as text from DateTime.ToString, so its format follows the current
/// culture. UTC values are converted to local time first, and any failure names the parameter.
/// </summary>
public void SetParameters(ParameterList e)
{Parameter r;DateTime t;string v;bool z = e != null;
if (z){
   IEnumeratorOfNodes<Parameter> ab = e.d();
   try {
      while (ab.MoveNext()) {
        r = ab.Current;
		z = (r.S() == 6 || r.S() == 5) && r.a() is DateTime;
       
		if (z){
             try {
                t = (DateTime)r.a();
				v = "";
			    z = t.Kind == DateTimeKind.Utc;
			    if (z){
				v = t.ToLocalTime().ToString();} else {v = t.ToString();}
				r.S(v);
			} catch (Exception){
				throw new ConnectionException("Error", ("Failed parsing date value for parameter " + r.Y()), new object[0]);}
              
			}
}
   }finally{
  z = ab != null;if (z){
    ab.Dispose();}

    }

}Parameters = e;
}
/// <summary>
/// eI is called on Result, and on Pending's h() result with errors ignored. Both references and the
/// named parameters are then cleared, so a second call finds nothing left to close.
/// </summary>
public void Release()
{DataReaderResult e;bool t = this.Result != null;
if (t){
   this.Result.eI();this.Result = null;}t = this.Pending != null;
if (t){
e = this.Pending.h();t = e != null;if (t){
try {e.eI();} catch (Exception) {}}}this.Pending = null;t = namedParameters != null;
if (t){
namedParameters = null;}}
/// <summary>
/// Owner is resolved last because ResolveOwner reads the context, query and mode just set.
/// </summary>
public void Initialize(ConnectionBase e, CommandTextInfo r, int t)
{Context = e;this.Query = r;this.Mode = t;this.Owner = this.ResolveOwnerTable();}
/// <summary>
/// Names for which StringUtil.Pl is true are ignored, and keys are lower-cased, so "Id" and "ID"
/// share an entry. Null removes an existing key but is stored for a new one; GetParameter returns
/// null in both cases.
/// </summary>
public void SetParameter(string e, object r)
{string t;bool v = StringUtil.Pl(e);if (!v){
   v = namedParameters == null;if (v){
namedParameters = new Dictionary2<string, object>();}
   t = e.ToLower();v = namedParameters.ContainsKey(t);
	if (v){
      v = r == null;
		if (v){
namedParameters.S(t);} else {namedParameters.j(t, r);}} else {namedParameters.j(t, r);}
}
}

/// <summary>
/// The lookup is case-insensitive and returns null before any parameter has been set.
/// </summary>
public object GetParameter(string e)
{string r;object t;bool v = StringUtil.Pl(e) || namedParameters == null;
if (!v){
r = e.ToLower();t = namedParameters.Y(r);} else {t= null;}
return t;}

/// <summary>
/// The type under ResultStoreType is instantiated on the first call and kept. With no configured
/// type the result is null, and the lookup repeats on the next call.
/// </summary>
internal iEc GetResultStore()
		{
			iEc result;
			if (this.resultStore == null)
			{
				object type = TwitterOperationRegistry.ConfigProperties.l(ConfigKey.ResultStoreType);
				if (type != null)
				{
                    this.resultStore = (iEc)Activator.CreateInstance((Type)type);
				}
			}
			result = this.resultStore;
			return result;
		}

/// <summary>
/// No root gives an empty name, and a passthrough query uses the root's Hk(). Otherwise, mode 1 or
/// an Rb() node gives Hk() passed through cG() when it is not null; failing that, an Rk() node
/// gives the plain Hk(), and anything else gets an empty name.
/// </summary>
public static ITableNameRef ResolveOwner(ConnectionBase e, CommandTextInfo r, int t)
{ITableNameRef v, y;bool z = r.R() != null;
if (!z){
   y = new ITableNameRef("");} else {z = e.IsPassthroughQuery();
		if (z){
			z = r.R() != null;
			if (z){
				y = r.R().Hk();
			}
			else
			{
				y = new ITableNameRef("");
			}
		}
		else
		{
			z = t != 1 && r.Rb() == null;
			if (!z)
			{
				v = r.R().Hk();
				z = v != null;
				if (z)
				{
					v = v.cG();
				}
				y = v;
			}
			else
			{
				z = r.Rk() != null;
				if (z)
				{
					y = r.R().Hk();
				}
				else
				{
					y = new ITableNameRef("");
				}
			}}
		}
return y;}

public IProviderConnection CreateStatement(ProviderKind e)
{IProviderConnection r = this.Context.CreateConnectionOfKind(e);
((IConnectionLink)r).Accept(this);
IProviderConnection t = r;
return t;}

/// <summary>
/// The dialect name comes from SqlDialect with "Sqlite" as the default; a failing lookup is
/// rethrown as a ConnectionException with DataException.h's text.
/// </summary>
protected	internal static iNV CreateSqliteProvider()
{try{return iNV.j(TwitterOperationRegistry.ConfigProperties.Y(ConfigKey.SqlDialect,"Sqlite"));} catch (Exception e) {throw new ConnectionException("",DataException.h(e), new object[0]);}}
private static CriteriaText GetExclusionCriteria(){string[] e = TwitterOperationRegistry.ConfigProperties.h(ConfigKey.ExcludedCriteria,new string[0]);CriteriaText r = CriteriaText.i(e);CriteriaText t = r;return t;}

protected internal virtual void StartTimer()
{
    this.StartTicks = Clock.j();
}

/// <summary>
/// Identity here; ReaderStatement overrides it to install a sink handler.
/// </summary>
protected internal virtual DataReaderResult Finish(DataReaderResult e)
{DataReaderResult r = e;return r;}

/// <summary>
/// Parameter rules run first. When RequiresRewrite reports a change, the owner is resolved again,
/// since the query may have been replaced.
/// </summary>
protected internal virtual void Prepare()
        {
            this.ApplyParameterRules();
            
			
            if (this.RequiresRewrite())
            {
                
                this.Owner = this.ResolveOwnerTable();
            }
        }

protected internal virtual void OnValidate()
{}
protected internal virtual void OnBegin()
{}

/// <summary>
/// Passthrough and rootless queries skip both config steps. NormalizeQueries renders the query
/// through the dialect and replaces it, which reapplies the parameter rules and always reports
/// true. PreEvaluate then runs on the current root whenever one exists, and its answer is ORed in.
/// </summary>
public virtual bool RequiresRewrite()
        {
            bool result = false;
            string text;
            bool flag = this.Context.IsPassthroughQuery() || this.Query.R() == null;
            if (!flag)
            {
                
                flag = !TwitterOperationRegistry.ConfigProperties.j(ConfigKey.RewriteQueries, false);
                if (!flag)
                {
                    result |= new icE(this.Context).f(this.Query);
                }
                flag = !TwitterOperationRegistry.ConfigProperties.j(ConfigKey.NormalizeQueries, false);
                if (!flag)
                {
                    text = QueryStatement.CreateSqliteProvider().yL(this.Query.R());
                    this.ReplaceQuery(CommandTextInfo.h(text));
                    result = true;
                }
            }
            flag = (this.Query.R() != null);
            if (flag)
            {
                result |= this.PreEvaluate();
            }
            return result;
        }

/// <summary>
/// Any failure here is only traced as a level 2 warning and is not rethrown.
/// </summary>
public void ApplyExclusions(CommandTextInfo e)
{try {CriteriaText r = GetExclusionCriteria();bool v = r != null;if (v){e.d(r);}} catch (Exception t) {this.Context.WriteTrace(MessageFormatter.E("Warning: {0}",new object[1]{StringUtil.bS(t)}),2);}}
/// <summary>
/// Rules run only when neither the level's bit 2 (schema only) nor alwaysApplyRules is set; the
/// flag skips them, as skipParameterCheck does in 003 QueryStatement.
/// </summary>
public void ApplyParameterRules()
{bool e = !this.alwaysApplyRules && !CacheFlags.HasBitTwo(this.Level);bool r = !e;if (!r){ConnectionHelper2.j(this.Query, this.Parameters, TwitterOperationRegistry.ConfigProperties.h(ConfigKey.ParameterRules,new string[0]));}}
protected internal ITableNameRef ResolveOwnerTable()
        {
            return QueryStatement.ResolveOwner(this.Context, this.Query, this.Mode);
        }

/// <summary>
/// Computed once and cached in Columns, and only when Owner is set; with no owner and no cached
/// value it returns null.
/// </summary>
protected internal virtual Dictionary2<string, ColumnCollection> GetColumnMetadata()
{INodeList<INodeChild> e;INodeList<ITableNameRef> r;Dictionary2<string, ColumnCollection> t;bool v = this.Columns != null || this.Owner == null;
if (!v){
e = null;r = null;v = this.Query.i() == null;
if (!v){
e = this.Query.i().Hs();v = !(this.Query.i() is IQueryNodeWithSource);
if (!v){
r = ((IQueryNodeWithSource)this.Query.i()).N();}}this.Columns = this.Context.GetColumnsByTable(this.Query.R());}t = this.Columns;
return t;}
protected internal void ReplaceQuery(CommandTextInfo e)
{Query = e;
ApplyParameterRules();
}
/// <summary>
/// Throws only when t.h and t.Nr both hold for the column name and the connection property
/// allowreadonlycolumnsinupdate is false or absent.
/// </summary>
protected	internal static void CheckColumnWritable(ConnectionBase e, INodeItem r, ColumnCollection t)
		{
			bool v = e.GetBooleanProperty("allowreadonlycolumnsinupdate", false);
			bool y = t.h(r.Y()) && t.Nr(r.Y());
			bool z = !y || v;
			if (!z)
			{
				throw ExceptionFactory.i("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[]
				{
					r.Y()
				});
			}
		}

/// <summary>
/// Any failure in iDc.f becomes a ConnectionException named preEvaluate that carries the message
/// text.
/// </summary>
protected internal bool PreEvaluate()
        {
            iDc iDcObject = new iDc(this.GetContext());
            bool result;
            try
            {
                result = iDcObject.f(this.Query);
            }
            catch (Exception ex)
            {
                throw new ConnectionException("preEvaluate", StringUtil.bS(ex));
            }
            return result;
            
        }
    }
}

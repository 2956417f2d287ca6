/*
 * Runs a query against the connection's cache. Before execution it checks pass-through permission
 * and that a query exists, reads the server options, and opens its own statement builder unless
 * one was injected through SetCommandFactory. A select over a derived table takes a schema path:
 * it gathers metadata for the referenced columns and injects it into a copy of the query. It then
 * unwraps JSON/XML calls to their arguments, applies column naming and cache schema qualification,
 * and runs the result. The raw rows are projected back through ColumnResolver and
 * ExpressionFactory. Any other query runs directly, and each result is registered with the
 * connection's change tracker.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using DataProvider;

namespace DataProvider
{
  internal class CacheQueryStatement : DataStatement
  {
    /// <summary>
    /// Filled in InitializeParameters and read in ExecuteWithSchema for the column name size and
    /// vowel setting, so InitializeParameters must run before BuildResult.
    /// </summary>
    private ReplicationOptions replicationOptions;

    /// <summary>
    /// Builder this statement opened itself; only this one is closed by Release.
    /// </summary>
    private IStatementBuilder ownedBuilder;

    /// <summary>
    /// Injected builder; when set it takes precedence over ownedBuilder and stops
    /// InitializeParameters from opening one.
    /// </summary>
    private IStatementBuilder commandFactory;

    /// <summary>
    /// Schema-injected copy of Query kept for the projection step; its columns are the list
    /// ColumnResolver searches by position.
    /// </summary>
    private ParsedStatement rewrittenQuery;

    /// <summary>
    /// Built once by GetColumnMap and keyed by lower-cased column name.
    /// </summary>
    private ConnectionProperties<string, ColumnInfoCollection> columnMap;

    /// <summary>
    /// When true, ExecuteWithSchema tries to read declared column metadata; if that fails the
    /// metadata stays null and ColumnResolver falls back to the result columns.
    /// </summary>
    private bool mapColumns = true;

    internal static readonly INodeFactory Mapper = new CacheFunctionFactory();

    /// <summary>
    /// Matched case-insensitively here and in ExpressionFactory.CreateColumn, so editing this list
    /// changes both the unwrapping and the formula building.
    /// </summary>
    public static readonly string[] JsonFunctionNames = new string[]{ "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR" };

    public CacheQueryStatement()
    {
    }

    /// <summary>
    /// Must be set before InitializeParameters runs, otherwise an owned builder has already been
    /// opened.
    /// </summary>
    public void SetCommandFactory(IStatementBuilder a)
    {
      commandFactory = a;
    }

    public override void Release()
    {
      if (ownedBuilder != null)
      {
        // The owned builder is closed before base.Release closes the prepared command.
        ownedBuilder.Close();
      }
      ownedBuilder = null;
      base.Release();
    }

    /// <summary>
    /// Get the metadata cache from the cached schema collections
    /// </summary>
    protected internal override ConnectionProperties<string, ColumnInfoCollection> GetColumnMap()
    {
      // Built only on the first call; later calls return the same map even if Query was replaced.
      // For example, a column with no catalog and schema is looked up under the cache catalog and
      // cache schema.
      if (columnMap == null)
      {
        ConnectionProperties<string, ColumnInfoCollection> ac = new ConnectionProperties<string, ColumnInfoCollection>();
        foreach(var a in SqlTypeMapper.CollectAllColumns(Query.GetNode()))
        {
          string f = a.GetCatalog();
          string z = a.GetSchema();
          string aa = a.GetName();
          if (f == null)
          {
            f = base.Database.GetCacheCatalog();
          }
          if (z == null)
          {
            z = base.Database.GetCacheSchema();
          }
          // Needs a builder, so InitializeParameters or SetCommandFactory must have run first.
          ConnectionSettings5[] ab = this.GetStatementBuilder().GetColumns(f, z, aa, null);
          // Columns for which the builder returns no metadata are left out of the map.
          if (ab != null && ab.Length > 0)
          {
            ac.Add(a.GetName().ToLower(), new ColumnInfoCollection(ab));
          }
        }
        columnMap = ac;
      }
      return columnMap;
    }

    protected internal override void ValidatePassThrough()
    {
      base.ValidatePassThrough();
      // With pass-through allowed, the connection must also carry the cache flag.
      if (base.AllowPassThrough && !base.Database.HasFlag(ScriptingOptions.CacheFlag))
      {
        throw CreateReadOnlyError("CacheQueryStatement", "CACHE QUERY");
      }
      if (Query == null)
      {
        throw ErrorFactory5.Create("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
      }
      // A select without a parsed tree is rejected because both execution paths need the tree.
      if (Query.GetKind() == CommandKind.Select && Query.GetNode() == null)
      {
        throw ErrorFactory5.Create("ExecutionException", "Invalid query [{0}].", new object[]{ Query.GetText() });
      }
    }

    protected internal override void InitializeParameters()
    {
      replicationOptions = base.Database.GetServerVersion();
      // An owned builder is opened only once and only when no builder was injected.
      if (commandFactory == null && ownedBuilder == null)
      {
        ownedBuilder = base.Database.GetCommandHandle(true);
        ownedBuilder.Initialize();
      }
    }

    /// <summary>
    /// Return a processing model depending on the expression tree.
    /// </summary>
    protected internal override ResultSet BuildResult()
    {
      // Derived tables take the schema path; every other query runs unchanged.
      if (Query.AsSelect() is DerivedTable)
      {
        return ExecuteWithSchema();
      }
      return ExecuteDirect();
    }

    /// <summary>
    /// Register the result with the change tracker of the connection.
    /// </summary>
    protected internal override ResultSet WrapResult(ResultSet a)
    {
      a = base.WrapResult(a);
      ChangeTracker f = base.Database.GetCursor();
      // Each result is recorded against the table resolved by CreateSchema and the current query.
      f.Track(CreateSchema(), Query, a);
      return a;
    }

    private ResultSet ExecuteDirect()
    {
      // The statement's own Options go into the command, unlike the schema path, which passes 1.
      base.PreparedCommand = this.GetStatementBuilder().CreateTableHandle(new NamedItem(Query, Options, null, null));
      ResultSet a = this.GetStatementBuilder().CreateTable(base.PreparedCommand, Parameters2, ExecutionMode2);
      return a;
    }

    private ResultSet ExecuteWithSchema()
    {
      GetColumnMap();
      // An empty map means no referenced column could be described, so the schema path cannot
      // continue.
      if (columnMap == null || columnMap.GetCount() == 0)
      {
        throw ErrorFactory5.Create("ExecutionException", "Unable to get schema.", new object[0]);
      }
      //
      //  - Process the call from a copy of the expression tree.
      //  - Inject a FormulaAlias in the expression tree to obtain vertical schema information.
      //
      rewrittenQuery = QueryRewriter.RewriteWithSchema(Query, columnMap, null);
      ParsedStatement.NormalizeAndLog(rewrittenQuery, base.Database, ColumnNames.FromArray(new string[] { "FormulaAlias" }));
      // The unwrapped statement keeps its columns for ColumnResolver, while a clone of it is
      // renamed and schema-qualified for execution.
      ParsedStatement f = UnwrapFunctionArguments(rewrittenQuery);
      ParsedStatement z = (ParsedStatement)f.Clone2();
      z = ApplyColumnNaming(z, replicationOptions.ColumnNameMaxSize, replicationOptions.ColumnNameIncludeVowels);
      z = ApplyCacheSchema(z, base.Database.GetCacheSchema());
      base.PreparedCommand = this.GetStatementBuilder().CreateTableHandle(new NamedItem(z, 1, null, null));
      ResultSet aa = this.GetStatementBuilder().CreateTable(base.PreparedCommand, Parameters2, ExecutionMode2);
      ConnectionSettings5[] ab = null;
      if (mapColumns)
      {
        try
        {
          CommandColumnMapper ae = new CommandColumnMapper(base.Database, rewrittenQuery.GetNode());
          // Any failure here is swallowed and leaves the schema columns null.
          ab = ae.GetColumns().ToTypedArray(typeof(ConnectionSettings5));
        }
        catch(Exception)
        {
        }
      }
      ExpressionFactory af = new ExpressionFactory();
      // ColumnResolver looks up a column's position in the rewritten query's columns and uses the
      // same position in the schema and result columns.
      ColumnResolver ag = new ColumnResolver(rewrittenQuery.GetNode().GetColumns(), f.GetNode().GetColumns(), ab, aa.GetColumns());
      ResultSet ah = new QueryBuilder(base.Database, aa).Project(af, ag, rewrittenQuery.GetNode(), true).GetResult();
      return ah;
    }

    private IStatementBuilder GetStatementBuilder()
    {
      // An injected builder wins; otherwise the owned one is used, which may be null before
      // InitializeParameters.
      return commandFactory == null ? ownedBuilder : commandFactory;
    }

    /// <summary>
    /// Replace each JSON or XML function call of the projection by its arguments.
    /// </summary>
    private static ParsedStatement UnwrapFunctionArguments(ParsedStatement a)
    {
      ItemList2<SqlNode> f = new ItemList2<SqlNode>();
      // For example, JSON_EXTRACT(doc, path) becomes the two columns doc and path, while COUNT(x)
      // is kept as one call; only arguments that are SqlNode are added.
      foreach(var z in a.GetNode().GetColumns())
      {
        if (!(z is FunctionCall))
        {
          f.Add(z);
        }
        else
        {
          FunctionCall aa = (FunctionCall)z;
          string ab = aa.GetName();
          ItemList2<Expression> ac = aa.GetArguments();
          bool ae = true;
          for (int af = 0; af < JsonFunctionNames.Length; af++)
          {
            if (StringUtil.EqualsIgnoreCase(JsonFunctionNames[af], ab))
            {
              foreach(var ag in ac)
              {
                if (ag is SqlNode)
                {
                  f.Add((SqlNode)ag);
                }
              }
              ae = false;
            }
          }
          if (ae)
          {
            f.Add(z);
          }
        }
      }
      // The input is cloned first, so the caller's statement keeps its original columns.
      ParsedStatement ah = (ParsedStatement)a.Clone2();
      ah.GetNode().SetColumns(f);
      return ah;
    }

    /// <summary>
    /// Apply the column naming options to a copy of the expression tree.
    /// </summary>
    private static ParsedStatement ApplyColumnNaming(ParsedStatement a, int f, bool z)
    {
      // With a size of 0 and vowels kept, the same instance is returned; a size of 30 yields a
      // clone whose names are limited to 30.
      if (f > 0 || !z)
      {
        a = (ParsedStatement)a.Clone2();
        QualifiedNameBuilder aa = new QualifiedNameBuilder();
        aa.SetMaxSize(f);
        aa.SetRemoveVowels(!z);
        aa.VisitNode(a);
      }
      return a;
    }

    /// <summary>
    /// Qualify the tables of a copy of the expression tree with the given schema.
    /// </summary>
    private static ParsedStatement ApplyCacheSchema(ParsedStatement a, string f)
    {
      // A null or empty schema returns the input unchanged; otherwise a clone's tables are
      // qualified with the schema and no catalog.
      if (!StringUtil.IsNullOrEmpty(f))
      {
        a = (ParsedStatement)a.Clone2();
        SchemaQualifier z = new SchemaQualifier();
        z.SetMode(7);
        z.SetCatalog(null);
        z.SetSchema(f);
        z.VisitNode(a);
      }
      return a;
    }
  }
}

/*
 * Shared base for view sources. Subclasses fill the parallel ViewNames and ViewQueries arrays in
 * EnsureLoaded and implement ExecuteViewCommand. This class answers view-name and view-column
 * lookups, expands view references into parsed nested queries, and maps create, alter and drop
 * onto action codes. A view's columns are found by executing its query once, and the result is
 * cached by view index in ViewCache. View queries must parse, must be select queries, and must not
 * refer to other views of the same source.
 */
using System;

namespace Archiving {
  internal abstract class ViewSourceBase : ViewSource {
    /// <summary>
    /// Index i of ViewQueries holds the query of the view named at index i. A null ViewNames means
    /// nothing is loaded yet.
    /// </summary>
    protected internal string[] ViewNames;
    protected internal string[] ViewQueries;
    /// <summary>
    /// Sized lazily to ViewNames.Length. It must be cleared whenever the arrays are reloaded, so
    /// that its indexes stay aligned with them.
    /// </summary>
    protected internal ColumnDefinition[][] ViewCache;
    protected internal EvdeFenConnection Context;
    protected internal string Owner;
    protected internal bool IsStaticSource;

    protected internal static readonly int CreateAction = 0;
    protected internal static readonly int AlterAction = 1;
    protected internal static readonly int DropAction = 2;

    protected internal abstract void EnsureLoaded();

    protected internal abstract bool ExecuteViewCommand(int action, string viewName, QueryBlock query);

    public ViewSourceBase(EvdeFenConnection connection) {
      Context = connection;
    }

    public override void SetOwner(string owner) {
      Owner = owner;
    }

    public override string[] GetViewNames(string catalog) {
      EnsureLoaded();
      return ViewNames;
    }

    /// <summary>
    /// Returns null for a blank table, for a schema that ContainsItem does not match against Owner,
    /// or for an unknown view name (matched ignoring case). On the first request for a view, its
    /// query is executed and each column is copied with the requested catalog, schema and table.
    /// Those names are normalized when the handle uses upper-case identifiers. The cache is keyed
    /// by index only, so later requests get the names from the first request.
    /// </summary>
    public override ColumnDefinition[] GetViewColumns(string catalog, string schema, string table) {
      EnsureLoaded();
      if (StringUtil.IsBlank(table)) {
        return null;
      }
      if (!StringUtil.ContainsItem(schema, Owner)) {
        return null;
      }
      int num = StringUtil.IndexOfIgnoreCase(ViewNames, table);
      if (num < 0) {
        return null;
      }
      if (ViewCache == null) {
        ViewCache = new ColumnDefinition[ViewNames.Length][];
      }
      ColumnDefinition[] array = ViewCache[num];
      if (array == null) {
        ColumnDefinition[] array2 = LoadViewColumns(ViewQueries[num]);
        array = new ColumnDefinition[array2.Length];
        bool upperCase = Context.Handle.UpperCaseIdentifiers;
        if (upperCase) {
          catalog = StringUtil.NormalizeIdentifier(catalog);
          schema = StringUtil.NormalizeIdentifier(schema);
          table = StringUtil.NormalizeIdentifier(table);
        }
        for (int i = 0; i < array2.Length; i++) {
          ColumnDefinition value = array2[i];
          string defaultExpression = value.DefaultExpression();
          if (upperCase) {
            defaultExpression = StringUtil.NormalizeIdentifier(defaultExpression);
          }
          array[i] = ColumnDefinition.CreateWith(value, value.Ordinal(), catalog, schema, table, table, defaultExpression, defaultExpression, value.Precision(), value.Scale(), value.Length(), value.Digits(), value.Rank(), value.IsUnsigned(), value.IsAutoIncrement(), value.IsKey(), value.IsUnique(), value.IsHidden(), value.IsReadOnly(), value.IsExpression(), value.CollationName(), value.Remarks());
        }
        ViewCache[num] = array;
      }
      return array;
    }

    /// <summary>
    /// Unless force is set, only names whose schema matches Owner are expanded. A match for view
    /// Sales yields the name NESTED_QUERYSales carrying the freshly parsed view query, with all
    /// other parts copied. Otherwise the same instance is returned, which ViewRewriter relies on to
    /// detect change by reference.
    /// </summary>
    public override ObjectName ExpandNestedQuery(ObjectName name, bool force) {
      EnsureLoaded();
      if (!force && !StringUtil.ContainsItem(name.GetSchema(), Owner)) {
        return name;
      }
      int num = StringUtil.IndexOfIgnoreCase(ViewNames, name.GetName());
      if (num < 0) {
        return name;
      }
      string value = ViewQueries[num];
      SqlStatement statement = ParseViewQuery(value);
      return ObjectName.Create(name.GetCatalog(), name.GetSchema(), "NESTED_QUERY" + name.GetName()).WithAlias(name.GetAlias()).WithDerivedTable(name.GetDerivedTable()).WithHint(name.GetHint()).WithNestedQuery(statement.AsQueryBlock()).WithPeriod(name.GetPeriod()).WithPosition(name.GetPosition()).WithTag(name.GetTag())
          .Build();
    }

    public override bool IsStatic() {
      return IsStaticSource;
    }

    public override bool CreateView(string viewName, QueryBlock query) {
      return ExecuteViewCommand(CreateAction, viewName, query);
    }

    public override bool AlterView(string viewName, QueryBlock query) {
      return ExecuteViewCommand(AlterAction, viewName, query);
    }

    public override bool DropView(string viewName) {
      return ExecuteViewCommand(DropAction, viewName, null);
    }

    /// <summary>
    /// Rejects duplicate names compared case-insensitively under the current culture; for example,
    /// Orders and ORDERS collide. Null entries are skipped.
    /// </summary>
    protected internal void ValidateViewNames() {
      if (ViewNames != null) {
        SortedMapBase<string, string> names = new SortedMapBase<string, string>(StringComparer.CurrentCultureIgnoreCase);
        for (int i = 0; i < ViewNames.Length; i++) {
          string text = ViewNames[i];
          if (text != null) {
            if (names.ContainsKey(text)) {
              object[] array = new object[1];
              array[0] = text;
              string errorMsg = MessageFormatter2.Format("Invalid User Defined View configuration. There are multiple views with the name: {0}", array);
              throw ExceptionFactory.CreateWrappedError(new ErrorReport(ErrorCode.InvalidConfiguration, 0, errorMsg), null);
            }
            names.Put(text, text);
          }
        }
      }
    }

    public void Initialize() {
    }

    /// <summary>
    /// First runs the rewriter in detect-only mode with only this source and no force. Any
    /// reference found means the query uses another view of this source, and it is rejected before
    /// execution. The query is then prepared and executed with an empty parameter list, and the
    /// reader's columns are returned. The reader and statement are closed in finally on every path.
    /// </summary>
    private ColumnDefinition[] LoadViewColumns(string viewQuery) {
      CacheReader reader = null;
      StatementBase statement = null;
      SqlStatement query = ParseViewQuery(viewQuery);
      ItemList2<ViewSource> sources = new ItemList2<ViewSource>();
      sources.Add(this);
      ViewRewriter rewriter = new ViewRewriter(detectOnly: true, force: false);
      rewriter.Resolve(sources, query);
      if (rewriter.WasChanged()) {
        throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "The query \"{0}\" is an invalid user defined view's query. The query contains other user defined views.", viewQuery);
      }
      try {
        statement = new StatementBase();
        statement.SetConnection(Context);
        statement.SetStatement(query);
        statement.SetExecutionMode(1);
        statement.Prepare();
        statement.SetFetchMode(2);
        reader = statement.Execute(new CommandParameterList());
        return reader.GetColumns();
      } catch (LogException ex) {
        throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "Retrieving view columns failed.", ex);
      } finally {
        reader?.Close();
        statement?.Close();
      }
    }

    /// <summary>
    /// Null, unparsable and non-select queries each raise InvalidOperation. Parse errors are read
    /// from statement.Failure rather than caught from Parse.
    /// </summary>
    private SqlStatement ParseViewQuery(string query) {
      if (query == null) {
        throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "The defined query is null.");
      }
      SqlStatement statement = SqlStatement.Parse(query);
      if (statement.Failure != null) {
        throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "Invalid view query. Query:{0}, Error:{1}", statement.GetSourceText(), StringUtil.GetExceptionMessage(statement.Failure));
      }
      if (statement.AsQueryBlock() == null) {
        throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "The view query must be a select query. Query:{0}.", statement.GetSourceText());
      }
      return statement;
    }
  }
}

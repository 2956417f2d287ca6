/*
 * Resolves column references in parsed SQL queries to column metadata. ColumnResolver collects the
 * tables a query reads from and expands WITH-clause names into their subqueries. It loads each
 * table's columns through a shared cache, execution state or connection metadata, and hands every
 * resolved column to a visitor callback. Subqueries and scope links are resolved by child
 * resolvers that share the parent's connection, flags and cache, and fall back to the parent when
 * a qualifier is not found locally. Name lookups go through matching lists that try an exact match
 * before a case-insensitive one unless case sensitivity is set.
 */
using System;
using System.Collections;
using DataProviders;

namespace DataProviders
{
/// <summary>
/// Resolves one query scope at a time. The table list, resolve context and finder are built lazily
/// from source and discarded by SetSource. The column cache is handed to every child created
/// through CreateChild.
/// </summary>
internal sealed class ColumnResolver
{
   private ConnectionProperties connection;
   /// <summary>
   /// When set, LoadColumns reads columns from here instead of asking the connection for metadata.
   /// </summary>
   private ExecutionState state;
   private CommandParameters source;
   /// <summary>
   /// Bit set of ResolveFlags values; it is copied into every matcher and child so all lookups
   /// under one resolver follow the same case rules.
   /// </summary>
   private int flags;
   private ColumnFinder finder;
   private ResolveContext context;
   /// <summary>
   /// Enclosing resolver, set only on children; FindTable walks this chain when a qualifier isn't
   /// found in the current scope.
   /// </summary>
   private ColumnResolver parent;
   /// <summary>
   /// Table-to-columns cache; CreateChild gives the same instance to children, so metadata loaded
   /// inside a subquery is reused by the outer query.
   /// </summary>
   private ResolveCache cache;
   /// <summary>
   /// Built lazily by GetTables and reset to null by SetSource.
   /// </summary>
   private TableNameMatcher tables;

   /// <summary>
   /// Starts with no flags, so lookups are case-insensitive with an exact-match preference until
   /// SetFlags is called.
   /// </summary>
   public ColumnResolver(ConnectionProperties connection, CommandParameters source)
   {
      this.connection = connection;
      this.source = source;
      this.cache = new ResolveCache();
      this.flags = 0;
   }

   /// <summary>
   /// Used only by CreateChild, which fills in connection, source, cache and flags afterwards.
   /// </summary>
   private ColumnResolver()
   {
      this.cache = new ResolveCache();
      this.flags = 0;
   }

   public void SetFlags(int flags)
   {
      this.flags = flags;
      // This only switches the cache to case-sensitive; clearing the bit later doesn't switch it
      // back. The cache reads the setting when it makes its first entry, so this must run before
      // any columns are loaded.
      if ((this.flags & ResolveFlags.CaseSensitive) > 0)
      {
         this.cache.SetCaseSensitive(true);
      }
   }

   public CommandParameters GetSource()
   {
      CommandParameters current = this.source;
      return current;
   }

   /// <summary>
   /// Replaces the cache with a new case-insensitive one and drops the tables, context and finder
   /// so they are rebuilt for the new source; SetFlags must run again afterwards for a
   /// case-sensitive cache.
   /// </summary>
   public void SetSource(CommandParameters source)
   {
      this.source = source;
      this.cache = new ResolveCache();
      this.tables = null;
      this.context = null;
      this.finder = null;
   }

   /// <summary>
   /// Resolves one select-list node and reports matches to callback through AddColumn. Pseudo
   /// columns expand to every column of one table or of all tables, and column references find a
   /// single column. Function calls, variables and parameters get a synthetic column typed by the
   /// invoker, and named references take the single column of the linked scope. Any other node type
   /// throws.
   /// </summary>
   public void AnalyzeColumn(ExprNode column, IVisitorCallback callback)
   {
      if (column is PseudoColumnNode)
      {
         TableIdentifier qualifier = column.GetTable();
         // No qualifier: every table in scope, in GetTables order, contributes all its columns,
         // with dual-table columns allowed.
         if (qualifier == null)
         {
            TableNameMatcher tables = this.GetTables();
            for (int index = 0; index < tables.GetCount(); ++index)
            {
               TableIdentifier table = tables.GetAt(index);
               ColumnMetaMatcher columns = this.GetColumns(table, true);
               foreach (ColumnInfo info in columns)
               {
                  callback.AddColumn(this.GetFinder(), table, column, info);
               }
            }
         }
         else
         {
            TableNameMatcher tables = this.GetTables();
            // The qualifier is matched against each table's schema name, exactly first and then
            // ignoring case, unless CaseSensitive is set.
            TableIdentifier table = tables.FindFirst(qualifier.GetSchemaName());
            if (table == null)
            {
               throw ErrorMessages.Create("StatementAnalyze", "Unable to find the table {0}.", new object[1] { qualifier.GetSchemaName() });
            }
            ColumnMetaMatcher columns = this.GetColumns(table, true);
            foreach (ColumnInfo info in columns)
            {
               callback.AddColumn(this.GetFinder(), table, column, info);
            }
         }
      }
      else if (column is ColumnRef)
      {
         // A null qualifier binds to the source's primary item; a qualifier searches this scope
         // and then the parent chain.
         TableIdentifier table = this.FindTable(column.GetTable() == null ? null : column.GetTable().GetSchemaName());
         // With no table found, an empty matcher is used so the lookup below fails into the
         // missing-column path instead of throwing here.
         ColumnMetaMatcher columns = table == null ? new ColumnMetaMatcher(this.flags) : this.GetColumns(table, false);
         ColumnInfo info = columns.FindFirst(column.GetName());
         if (info == null)
         {
            // The one-element array lets the callback report whether it dealt with the missing
            // column; the error is thrown only if the flag stays false.
            bool[] handled = new bool[1] { false };
            NotSupportedException2 error = ErrorMessages.Create("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.",
               new object[2] { column.GetName(), table != null ? (object)table.Render() : (column.GetTable() == null ? null : column.GetTable().GetSchemaName()) });
            callback.CheckColumnMissing(this.GetFinder(), table, column, error, handled);
            if (!handled[0])
            {
               throw error;
            }
         }
         // Also reached when the callback handled a missing column, in which case info is null.
         callback.AddColumn(this.GetFinder(), table, column, info);
      }
      else if (column is FuncCall || column is VariableRef || column is ParameterExpr)
      {
         // The invoker evaluates the expression's result schema through this resolver's context,
         // whose FindColumn looks names up via the finder.
         IInvoker invoker = ((DatabaseContext)this.connection).GetInvokerFactory().CreateInvoker(column);
         ResolveContext context = this.GetResolveContext();
         ColumnSchema schema = invoker.GetMember(context);
         // Synthetic column with ordinal -1 and no catalog, schema or table; name and alias come
         // from the node, while type, size, precision and scale come from the evaluated schema.
         ColumnInfo info = new ColumnInfo(-1, null, null, null, null, column.GetName(), column.GetAlias(), TypeMapper.ToColumnType(schema.DataType), -1, schema.ColumnSize, schema.Precision, schema.Scale,
            false, false, false, true, true, false, false, null, null, null);
         callback.AddColumn(this.GetFinder(), null, column, info);
      }
      else if (column is NamedReference)
      {
         ScopeLink link = (ScopeLink)((NamedReference)column).GetTarget();
         // The child shares cache and flags, takes the linked scope as its source and keeps this
         // resolver as parent for outer qualifiers.
         ColumnResolver child = this.CreateChild();
         child.parent = this;
         child.source = link.GetScope();
         ItemList<ColumnDefinition> columns = child.GetFinder().GetSelectColumns();
         // Only a scope exposing exactly one select column can stand in for a single value; zero
         // columns, several columns or a null list throw.
         if (columns != null && columns.CountItems() == 1)
         {
            ColumnInfo info = columns.GetItemAt(0);
            callback.AddColumn(this.GetFinder(), null, column, info);
         }
         else
         {
            throw ErrorMessages.Create("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.",
               new object[1] { column.GetName() });
         }
      }
      else
      {
         throw ErrorMessages.Create("StatementAnalyze", "Not Support the column type.");
      }
   }

   /// <summary>
   /// Walks the source tables of query and writes each visited table spec to writer.
   /// </summary>
   public void ApplyHandler(CommandParameters query, IDocumentWriter writer)
   {
      new ColumnVisitor(writer).VisitSource(query);
   }

   /// <summary>
   /// Replaces a table reference that names a WITH clause with a new identifier whose source is
   /// that clause's query, carrying the reference's schema name over as alias. The first clause
   /// whose name equals the table name wins. Tables that already have a source or a parent come
   /// back unchanged, as do names that match no clause.
   /// </summary>
   private static TableIdentifier ResolveWithClause(ExprList<ColumnQualifier> withClauses, TableIdentifier table)
   {
      if (table == null)
      {
         return null;
      }
      if (withClauses != null && !table.HasSource() && !table.HasParent())
      {
         for (int index = 0; index < withClauses.GetCount(); ++index)
         {
            ColumnQualifier clause = withClauses.GetAt(index);
            if (KeywordValidator.AreEqual(table.GetTableName(), clause.GetName()))
            {
               return TableIdentifier.ForName(clause.GetName()).WithSource(clause.GetQuery()).WithAlias(table.GetSchemaName()).Build();
            }
         }
      }
      return table;
   }

   /// <summary>
   /// Builds the scope's table list once. It unwraps nested compound queries, adds the innermost
   /// query's items with WITH names expanded, then appends the table of each join entry that has
   /// one. Sources other than a query scope throw.
   /// </summary>
   private TableNameMatcher GetTables()
   {
      if (this.tables == null)
      {
         this.tables = new TableNameMatcher(this.flags);
         CommandParameters query = this.source;
         // Compound queries are followed through GetInner until a non-compound query remains.
         while (query is CompoundQuery)
         {
            query = ((CompoundQuery)query).GetInner();
         }
         if (query is QueryScope)
         {
            this.tables.AddRange(this.ExpandWithClauses((QueryScope)query));
         }
         else
         {
            throw ErrorMessages.Create("StatementAnalyze", "Not Support.");
         }
         // Join entries are read only when the query reports sources; each join table is expanded
         // against the same query's WITH clauses.
         if (query.HasSources())
         {
            ExprList<JoinNode> joins = ((QueryNode)query).GetIndexes();
            for (int i = 0; i < joins.GetCount(); i++)
            {
               TableIdentifier table = joins.GetAt(i).GetTable();
               if (table != null)
               {
                  tables.Add(ResolveWithClause(query.GetWithClauses(), table));
               }
            }
         }
      }
      return this.tables;
   }

   /// <summary>
   /// Returns items unchanged when there are no WITH clauses; otherwise returns a new list of the
   /// same length with each item passed through ResolveWithClause.
   /// </summary>
   private ExprList<TableIdentifier> ExpandWithClauses(QueryScope query)
   {
      ExprList<TableIdentifier> items = query.GetItems();
      ExprList<ColumnQualifier> withClauses = query.GetWithClauses();
      if (withClauses != null && withClauses.GetCount() > 0)
      {
         ExprList<TableIdentifier> expanded = new ExprList<TableIdentifier>(items.GetCount());
         for (int index = 0; index < items.GetCount(); index++)
         {
            expanded.Add(ResolveWithClause(withClauses, items.GetAt(index)));
         }
         return expanded;
      }
      return items;
   }

   /// <summary>
   /// Checks the shared cache first. On a miss it takes columns from one of three places: generated
   /// dual-table columns, the execution state or the connection's metadata. The result is cached
   /// under the table identifier as given.
   /// </summary>
   private ColumnInfo[] LoadColumns(TableIdentifier table, bool allowDual)
   {
      ColumnInfo[] columns = this.cache.Lookup(table);
      if (columns == null)
      {
         // Dual-table columns are used only when the caller allows them and the IncludeDualTable
         // connection property reads as true, with false as the default.
         if (allowDual && KeywordValidator.ToBoolean(this.connection.GetProperty("IncludeDualTable"), false) && ColumnResolution.IsDualTable(table.GetRawText(), table.GetAliasName(), table.GetTableName()))
         {
            columns = ColumnResolution.GetDualColumns(table.GetRawText(), table.GetAliasName(), table.GetTableName());
         }
         else
         {
            string catalog = table.GetRawText();
            string schema = table.GetAliasName();
            string name = table.GetTableName();
            // With NormalizeNames set, unquoted names have schema and table normalized; the
            // catalog is never changed, and quoted names pass as written.
            if ((this.flags & ResolveFlags.NormalizeNames) > 0 && !ColumnResolution.IsQuoted(name))
            {
               schema = KeywordValidator.NormalizeIdentifier(schema);
               name = KeywordValidator.NormalizeIdentifier(name);
            }
            if (this.state != null)
            {
               columns = this.state.GetColumns(catalog, schema, name);
            }
            else
            {
               // Metadata request that leaves out hidden columns and skips refresh, but includes
               // keys and type details and may use the connection's cache.
               ResolveOptions options = new ResolveOptions();
               options.IncludeHidden = false;
               options.UseCache = true;
               options.IncludeKeys = true;
               options.Refresh = false;
               options.IncludeTypes = true;
               columns = ((DatabaseContext)this.connection).GetColumns(catalog, schema, name, options);
            }
         }
         // Stored under the unnormalized identifier, so a later lookup with the same spelling hits
         // the cache.
         this.cache.Store(table, columns);
      }
      return columns;
   }

   /// <summary>
   /// Builds a fresh matcher with this resolver's flags for one table. A table with a source query
   /// takes its columns from a child resolver's select list, plus group columns when it has an
   /// ordering group. A table with a parent uses the parent's loaded columns, a join spec builds
   /// its own, and every other table is loaded by name.
   /// </summary>
   private ColumnMetaMatcher GetColumns(TableIdentifier table, bool allowDual)
   {
      ColumnMetaMatcher columns = new ColumnMetaMatcher(this.flags);
      CommandParameters subquery = table.GetSource();
      if (subquery != null)
      {
         QueryNode query = table.GetSource();
         ColumnResolver child = this.CreateChild();
         child.parent = this;
         child.source = query;
         ItemList<ColumnDefinition> definitions = child.GetFinder().GetSelectColumns();
         for (int index = 0; index < definitions.Count; index++)
         {
            ColumnDefinition definition = definitions[index];
            // Each subquery column is labeled with the outer table's schema name so qualified
            // references to it can match.
            columns.Add(new ColumnInfo(-1, null, null, table.GetSchemaName(), definition.GetColumnLabel(), definition.GetDataType(), definition.GetTypeName(), definition.GetColumnSize(), definition.GetPrecision(), definition.GetScale(),
               definition.GetNullable(), definition.GetIsKey(), definition.GetIsAutoIncrement(), definition.GetIsReadOnly(), definition.GetIsHidden(), false,
               definition.GetDescription(), definition.GetDefaultValue(), definition.GetRemarks(), InfoFactory.GetExtendedProperties(definition)));
         }
         if (table.GetOrdering() != null)
         {
            this.AddGroupColumns(table.GetOrdering(), columns);
         }
      }
      else if (table.GetParent() != null)
      {
         // The table's own name isn't used here; columns come from the parent table, going through
         // the cache like any other load.
         columns.AddArray(this.LoadColumns(table.GetParent(), allowDual));
      }
      else if (table.HasJoinSpec())
      {
         columns.AddArray(ColumnFactory.Create(table.GetJoinSpec()).GetColumns());
      }
      else
      {
         columns.AddArray(this.LoadColumns(table, allowDual));
      }
      return columns;
   }

   /// <summary>
   /// Adds columns produced by a group clause. The zero mode copies one template column's type to
   /// each column-reference target. The one mode adds a name column typed like the first target and
   /// a value column with fixed type 16 and size 2000.
   /// </summary>
   private void AddGroupColumns(ColumnGroup group, ColumnMetaMatcher columns)
   {
      if (ArgumentCount.Zero == group.GetMode())
      {
         ExprNode sourceColumn = group.GetSourceColumn();
         ColumnInfo template = null;
         // A plain column reference takes its template from the columns already collected; any
         // other expression is evaluated against those columns to build a synthetic template.
         if (sourceColumn is ColumnRef)
         {
            ColumnRef reference = (ColumnRef)sourceColumn;
            reference.GetName();
            template = columns.FindFirst(reference.GetName());
         }
         else
         {
            // The context is built over the already collected columns so the expression can refer
            // to them; no query is attached.
            IInvoker invoker = ((DatabaseContext)this.connection).GetInvokerFactory().CreateInvoker(sourceColumn);
            DefaultResolveContext context = new DefaultResolveContext((DatabaseContext)this.connection, null, columns.ToArray());
            ColumnSchema schema = invoker.GetMember(context);
            template = new ColumnInfo(-1, null, null, null, null, sourceColumn.GetName(), sourceColumn.GetAlias(), TypeMapper.ToColumnType(schema.DataType), -1, schema.ColumnSize, schema.Precision, schema.Scale,
               false, false, false, true, true, false, false, null, null, null);
         }
         // If the source column isn't found, nothing is added and no error is raised, unlike the
         // one mode.
         if (template != null)
         {
            SqlExpr[] targets = group.GetTargets();
            for (int index = 0; index < targets.Length; index++)
            {
               SqlExpr target = targets[index];
               // Only column-reference targets produce columns; other targets are skipped.
               if (target is ColumnRef)
               {
                  ColumnRef reference = (ColumnRef)target;
                  columns.Add(new ColumnInfo(-1, template.GetCatalogName(), template.GetSchemaName(), template.GetTableName(), template.GetBaseTableName(), reference.GetName(), reference.GetAlias(),
                     template.GetDataType(), -1, template.GetColumnSize(), template.GetPrecision(), template.GetScale(), false, false, false, true,
                     true, false, false, null, null, null));
               }
            }
         }
      }
      else if (ArgumentCount.One == group.GetMode())
      {
         ColumnInfo template = null;
         SqlExpr[] targets = group.GetTargets();
         if (targets != null && targets.Length > 0)
         {
            if (targets[0] is ColumnRef)
            {
               template = columns.FindFirst(((ColumnRef)targets[0]).GetName());
            }
         }
         // The first target must be a column reference that exists among the collected columns;
         // otherwise resolution fails.
         if (template == null)
         {
            throw ErrorMessages.Create("StatementAnalyze", "Unable to find the unpivot column.");
         }
         ExprNode nameColumn = group.GetSourceColumn();
         columns.Add(new ColumnInfo(-1, template.GetCatalogName(), template.GetSchemaName(), template.GetTableName(), template.GetBaseTableName(), nameColumn.GetName(), nameColumn.GetAlias(), template.GetDataType(), -1, template.GetColumnSize(), template.GetPrecision(),
            template.GetScale(), false, false, false, true, true, false, false, null, null, null));
         ExprNode valueColumn = group.GetValueColumn();
         columns.Add(new ColumnInfo(-1, template.GetCatalogName(), template.GetSchemaName(), template.GetTableName(), template.GetBaseTableName(), valueColumn.GetName(), valueColumn.GetAlias(), 16, -1, 2000, 0, 0,
            false, false, false, true, true, false, false, null, null, null));
      }
   }

   /// <summary>
   /// A null alias means an unqualified reference, which binds to the source's primary item after
   /// WITH expansion. Otherwise each resolver from this one up through its parents is searched, and
   /// the first hit is returned. Null comes back only when the topmost resolver has no match
   /// either.
   /// </summary>
   private TableIdentifier FindTable(string alias)
   {
      if (alias == null)
      {
         TableIdentifier primary = this.source.GetPrimaryItem();
         ExprList<ColumnQualifier> withClauses = this.source.GetWithClauses();
         return (withClauses != null && primary != null) ? ResolveWithClause(withClauses, primary) : primary;
      }
      ColumnResolver resolver = this;
      while (resolver != null)
      {
         TableIdentifier table = resolver.GetTables().FindFirst(alias);
         if (table == null && resolver.parent != null)
         {
            resolver = resolver.parent;
            continue;
         }
         return table;
      }
      return null;
   }

   /// <summary>
   /// Created once and kept until SetSource clears it.
   /// </summary>
   private ResolveContext GetResolveContext()
   {
      if (this.context == null)
      {
         this.context = new ForwardingContext(this, (DataContext)this.connection, this.source);
      }
      return this.context;
   }

   /// <summary>
   /// Created once and kept until SetSource clears it; the same finder is passed to every AddColumn
   /// call.
   /// </summary>
   private ColumnFinder GetFinder()
   {
      if (this.finder == null)
      {
         this.finder = new ColumnFinder(this);
      }
      return this.finder;
   }

   /// <summary>
   /// The child starts with this resolver's source; callers then replace source and set parent.
   /// Because the cache is shared, columns loaded by the child are visible to the parent.
   /// </summary>
   protected internal ColumnResolver CreateChild()
   {
      ColumnResolver child = new ColumnResolver();
      child.connection = this.connection;
      child.source = this.source;
      child.cache = this.cache;
      child.flags = this.flags;
      return child;
   }

   /// <summary>
   /// Bit values tested with &amp;, so they can be combined. MatchingList tests only the
   /// CaseSensitive bit, so CaseInsensitive behaves like no flag there.
   /// </summary>
   public static class ResolveFlags
   {
      public static readonly int CaseSensitive = 1;
      public static readonly int CaseInsensitive = 2;
      public static readonly int NormalizeNames = 4;
   }

   /// <summary>
   /// The key matcher is created on the first Store with the case setting current at that moment,
   /// so SetCaseSensitive has no effect after that.
   /// </summary>
   internal sealed class ResolveCache
   {
      private CacheKeyMatcher entries;
      private bool caseSensitive;

      public ResolveCache()
      {
         this.caseSensitive = false;
      }

      public void SetCaseSensitive(bool caseSensitive)
      {
         this.caseSensitive = caseSensitive;
      }

      /// <summary>
      /// Appends without checking for an existing entry; Lookup returns the first match, so an
      /// earlier entry for the same table wins.
      /// </summary>
      public void Store(TableIdentifier table, ColumnInfo[] columns)
      {
         CacheEntry entry;
         if (this.entries == null)
         {
            this.entries = new CacheKeyMatcher(this.caseSensitive ? ResolveFlags.CaseSensitive : ResolveFlags.CaseInsensitive);
         }
         entry = new CacheEntry();
         entry.Key = table;
         entry.Columns = columns;
         this.entries.Add(entry);
      }

      /// <summary>
      /// Returns null when nothing has been stored or no entry matches; a stored null column array
      /// also comes back as null.
      /// </summary>
      public ColumnInfo[] Lookup(TableIdentifier table)
      {
         CacheEntry entry;
         ColumnInfo[] columns;
         if (this.entries == null)
         {
            columns = null;
         }
         else
         {
            entry = this.entries.FindFirst(table);
            if (entry != null)
            {
               columns = entry.Columns;
            }
            else
            {
               columns = null;
            }
         }
         return columns;
      }
   }

   internal sealed class CacheEntry
   {
      public TableIdentifier Key;
      public ColumnInfo[] Columns;

      public CacheEntry()
      {
      }
   }

   /// <summary>
   /// Forwards catalog, metadata, parameters, types and column values to a default context over the
   /// same query, but answers FindColumn through the owning resolver's finder.
   /// </summary>
   internal sealed class ForwardingContext : ResolveContext
   {
      private ColumnResolver resolver;
      private DefaultResolveContext inner;

      public ForwardingContext(ColumnResolver resolver, DataContext context, CommandParameters query)
      {
         this.resolver = resolver;
         this.inner = new DefaultResolveContext(context, query, null);
      }

      public override ConnectionProperties GetCatalog()
      {
         ConnectionProperties catalog = this.inner.GetCatalog();
         return catalog;
      }

      public override IValueConverter GetTableInfo()
      {
         IValueConverter info = this.inner.GetTableInfo();
         return info;
      }

      public override IValueConverter GetViewInfo()
      {
         IValueConverter info = this.inner.GetViewInfo();
         return info;
      }

      public override ParameterSet GetParameters()
      {
         ParameterSet parameters = this.inner.GetParameters();
         return parameters;
      }

      public override IEvaluator GetDbTypes()
      {
         IEvaluator types = this.inner.GetDbTypes();
         return types;
      }

      public override ColumnInfo FindColumn(ExprNode column)
      {
         ColumnInfo info;
         // Function calls are never looked up as columns and yield null.
         if (column is FuncCall)
         {
            info = null;
         }
         else
         {
            info = this.resolver.GetFinder().Find(column);
         }
         return info;
      }

      public override IConnection GetColumnValue(FuncCall call)
      {
         IConnection value = this.inner.GetColumnValue(call);
         return value;
      }

      public override bool UseCache()
      {
         bool enabled = this.cacheEnabled;
         return enabled;
      }

      public override TypeMap<string, object> GetOptions()
      {
         TypeMap<string, object> options = this.options;
         return options;
      }
   }

   /// <summary>
   /// Base for the name-keyed lists below: subclasses define Matches, and FindFirst applies it in
   /// one or two passes depending on the CaseSensitive bit.
   /// </summary>
   internal abstract class MatchingList<TItem, TKey> : ItemList<TItem> where TItem: class
   {
      protected ItemList<TItem> items;
      protected int flags;

      protected abstract bool Matches(TItem item, TKey key, bool ignoreCase);

      protected MatchingList(int flags)
      {
         this.flags = flags;
         this.items = new ItemList<TItem>();
      }

      /// <summary>
      /// With CaseSensitive set, only the exact pass runs. Otherwise an exact pass runs before a
      /// case-insensitive one, so an exact spelling wins. For items Name and NAME, key NAME returns
      /// the second item, while key name returns Name from the second pass. Returns null when
      /// nothing matches.
      /// </summary>
      public TItem FindFirst(TKey key)
      {
         if ((this.flags & ResolveFlags.CaseSensitive) > 0)
         {
            for (int index = 0; index < this.GetCount(); ++index)
            {
               TItem item = this.GetAt(index);
               if (this.Matches(item, key, false))
               {
                  return item;
               }
            }
         }
         else
         {
            for (int index = 0; index < this.GetCount(); ++index)
            {
               TItem item = this.GetAt(index);
               if (this.Matches(item, key, false))
               {
                  return item;
               }
            }
            for (int index = 0; index < this.GetCount(); ++index)
            {
               TItem item = this.GetAt(index);
               if (this.Matches(item, key, true))
               {
                  return item;
               }
            }
         }
         return default(TItem);
      }

      /// <summary>
      /// A null array adds nothing.
      /// </summary>
      public void AddArray(TItem[] values)
      {
         if (values != null)
         {
            for (int index = 0; index < values.Length; ++index)
            {
               this.Add(values[index]);
            }
         }
      }

      public int GetCount()
      {
         int count = this.Count;
         return count;
      }

      public TItem GetAt(int index)
      {
         TItem item = this[index];
         return item;
      }
   }

   internal sealed class TableNameMatcher : MatchingList<TableIdentifier, string>
   {
      public TableNameMatcher(int flags)
         : base(flags)
      {
      }

      /// <summary>
      /// A table with a parent is matched by the parent's schema name rather than its own.
      /// </summary>
      protected override bool Matches(TableIdentifier table, string alias, bool ignoreCase)
      {
         string name;
         if (table.GetParent() != null)
         {
            name = table.GetParent().GetSchemaName();
         }
         else
         {
            name = table.GetSchemaName();
         }
         bool matched;
         if (!ignoreCase)
         {
            matched = KeywordValidator.AreEqual(name, alias);
         }
         else
         {
            matched = KeywordValidator.AreEqualIgnoreCase(name, alias);
         }
         return matched;
      }
   }

   internal sealed class ColumnMetaMatcher : MatchingList<ColumnInfo, string>
   {
      public ColumnMetaMatcher(int flags)
         : base(flags)
      {
      }

      protected override bool Matches(ColumnInfo column, string name, bool ignoreCase)
      {
         bool matched;
         if (!ignoreCase)
         {
            matched = KeywordValidator.AreEqual(column.GetColumnName(), name);
         }
         else
         {
            matched = KeywordValidator.AreEqualIgnoreCase(column.GetColumnName(), name);
         }
         return matched;
      }
   }

   internal sealed class CacheKeyMatcher : MatchingList<CacheEntry, TableIdentifier>
   {
      public CacheKeyMatcher(int flags)
         : base(flags)
      {
      }

      /// <summary>
      /// Catalog and schema in the entry's key are compared only when they are non-null, while
      /// table names are always compared. An entry stored with null catalog and schema therefore
      /// matches any table of the same name, whatever catalog and schema it has.
      /// </summary>
      protected override bool Matches(CacheEntry entry, TableIdentifier table, bool ignoreCase)
      {
         bool matched;
         if (!ignoreCase)
         {
            if (entry.Key.GetRawText() != null && !KeywordValidator.AreEqual(entry.Key.GetRawText(), table.GetRawText()))
            {
               matched = false;
            }
            else if (entry.Key.GetAliasName() != null && !KeywordValidator.AreEqual(entry.Key.GetAliasName(), table.GetAliasName()))
            {
               matched = false;
            }
            else if (KeywordValidator.AreEqual(entry.Key.GetTableName(), table.GetTableName()))
            {
               matched = true;
            }
            else
            {
               matched = false;
            }
         }
         else if (entry.Key.GetRawText() != null && !KeywordValidator.AreEqualIgnoreCase(entry.Key.GetRawText(), table.GetRawText()))
         {
            matched = false;
         }
         else if (entry.Key.GetAliasName() != null && !KeywordValidator.AreEqualIgnoreCase(entry.Key.GetAliasName(), table.GetAliasName()))
         {
            matched = false;
         }
         else if (KeywordValidator.AreEqualIgnoreCase(entry.Key.GetTableName(), table.GetTableName()))
         {
            matched = true;
         }
         else
         {
            matched = false;
         }
         return matched;
      }
   }
}

/// <summary>
/// Wraps a List&lt;T&gt; and exposes both the generic and non-generic list interfaces, enumerating
/// through TextEnumerator.
/// </summary>
public class ItemList<T> : System.Collections.Generic.IList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, System.ICloneable
{
   private System.Collections.Generic.List<T> list;

   public ItemList()
   {
      this.list = new System.Collections.Generic.List<T>();
   }

   public ItemList(int capacity)
   {
      this.list = new System.Collections.Generic.List<T>(capacity);
   }

   public ItemList(System.Collections.Generic.IEnumerable<T> values)
   {
      this.list = new System.Collections.Generic.List<T>(values);
   }

   /// <summary>
   /// Wraps the given list instance without copying it, so changes through either reference are
   /// seen by both; null converts to null.
   /// </summary>
   public static implicit operator ItemList<T>(System.Collections.Generic.List<T> values)
   {
      ItemList<T> result;
      if (values == null)
      {
         result = null;
      }
      else
      {
         result = new ItemList<T>();
         result.SetList(values);
      }
      return result;
   }

   /// <summary>
   /// Returns the inner list itself rather than a copy.
   /// </summary>
   public static implicit operator System.Collections.Generic.List<T>(ItemList<T> values)
   {
      System.Collections.Generic.List<T> result = values.GetList();
      return result;
   }

   public void SetCapacity(int capacity)
   {
      this.list.Capacity = (capacity);
   }

   public virtual void Add(T item)
   {
      this.list.Add(item);
   }

   public void InsertItem(int index, T item)
   {
      this.list.Insert(index, item);
   }

   public void AddRange(System.Collections.Generic.ICollection<T> values)
   {
      this.list.AddRange((System.Collections.Generic.IEnumerable<T>)values);
   }

   public T GetItemAt(int index)
   {
      T item = this[index];
      return item;
   }

   public void SetItemAt(int index, T item)
   {
      this[index] = item;
   }

   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
   {
      System.Collections.IEnumerator enumerator = this.GetItemEnumerator();
      return enumerator;
   }

   System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
   {
      System.Collections.Generic.IEnumerator<T> enumerator = this.GetItemEnumerator();
      return enumerator;
   }

   public TextEnumerator<T> GetItemEnumerator()
   {
      TextEnumerator<T> enumerator = new TextEnumerator<T>(this);
      return enumerator;
   }

   public void SetList(System.Collections.Generic.List<T> values)
   {
      this.list = values;
   }

   public System.Collections.Generic.List<T> GetList()
   {
      System.Collections.Generic.List<T> values = this.list;
      return values;
   }

   public T this[int index]
   {
      get
      {
         T item = this.list[index];
         return item;
      }
      set
      {
         this.list[index] = value;
      }
   }

   public int CountItems()
   {
      int count = this.list.Count;
      return count;
   }

   public T[] ToArray()
   {
      T[] values = this.ToTypedArray(typeof(T));
      return values;
   }

   public T[] ToTypedArray(System.Type type)
   {
      T[] values = new T[this.CountItems()];
      for (int index = 0; index < this.CountItems(); ++index)
      {
         values[index] = this.GetItemAt(index);
      }
      return values;
   }

   public bool Contains(T item)
   {
      bool found = this.list.Contains(item);
      return found;
   }

   public virtual void Clear()
   {
      this.list.Clear();
   }

   public int IndexOf(T item)
   {
      int index = this.list.IndexOf(item);
      return index;
   }

   public int Count
   {
      get
      {
         int count = this.CountItems();
         return count;
      }
   }

   public void RemoveAt(int index)
   {
      this.list.RemoveAt(index);
   }

   public void CopyTo(T[] array, int arrayIndex)
   {
      this.list.CopyTo(array, arrayIndex);
   }

   bool System.Collections.IList.IsReadOnly
   {
      get
      {
         bool readOnly = ((System.Collections.IList)this.list).IsReadOnly;
         return readOnly;
      }
   }

   bool System.Collections.IList.IsFixedSize
   {
      get
      {
         bool fixedSize = ((System.Collections.IList)this.list).IsFixedSize;
         return fixedSize;
      }
   }

   object System.Collections.IList.this[int index]
   {
      get
      {
         object item = ((System.Collections.IList)this.list)[index];
         return item;
      }
      set
      {
         ((System.Collections.IList)this.list)[index] = value;
      }
   }

   void System.Collections.IList.Remove(object item)
   {
      ((System.Collections.IList)this.list).Remove(item);
   }

   void System.Collections.IList.Insert(int index, object item)
   {
      ((System.Collections.IList)this.list).Insert(index, item);
   }

   int System.Collections.IList.IndexOf(object item)
   {
      int index = ((System.Collections.IList)this.list).IndexOf(item);
      return index;
   }

   bool System.Collections.IList.Contains(object item)
   {
      bool found = ((System.Collections.IList)this.list).Contains(item);
      return found;
   }

   int System.Collections.IList.Add(object item)
   {
      int index = ((System.Collections.IList)this.list).Add(item);
      return index;
   }

   void System.Collections.ICollection.CopyTo(System.Array array, int index)
   {
      ((System.Collections.ICollection)this.list).CopyTo(array, index);
   }

   bool System.Collections.ICollection.IsSynchronized
   {
      get
      {
         bool synchronized = ((System.Collections.ICollection)this.list).IsSynchronized;
         return synchronized;
      }
   }

   object System.Collections.ICollection.SyncRoot
   {
      get
      {
         object root = ((System.Collections.ICollection)this.list).SyncRoot;
         return root;
      }
   }

   bool System.Collections.Generic.ICollection<T>.IsReadOnly
   {
      get
      {
         bool readOnly = ((System.Collections.Generic.ICollection<T>)this.list).IsReadOnly;
         return readOnly;
      }
   }

   public void Insert(int index, T item)
   {
      this.list.Insert(index, item);
   }

   public bool Remove(T item)
   {
      bool removed = this.list.Remove(item);
      return removed;
   }

   public void RemoveItemAt(int index)
   {
      this.list.RemoveAt(index);
   }

   public void Sort(System.Comparison<T> comparison)
   {
      this.list.Sort(comparison);
   }

   /// <summary>
   /// The copy gets its own inner list. Items that implement ICloneable are cloned; other items are
   /// shared between the original and the copy.
   /// </summary>
   public object Clone()
   {
      ItemList<T> copy = new ItemList<T>(this.CountItems());
      for (int index = 0; index < this.CountItems(); ++index)
      {
         T item = this.GetItemAt(index);
         if (item is System.ICloneable)
         {
            copy.Add((T)((System.ICloneable)item).Clone());
         }
         else
         {
            copy.Add(item);
         }
      }
      object result = copy;
      return result;
   }
}

/// <summary>
/// Rewriter that reports each table spec it visits to a document writer before the base rewrite
/// handles it.
/// </summary>
internal sealed class ColumnVisitor : QueryRewriter
{
   private IDocumentWriter writer;

   public ColumnVisitor(IDocumentWriter writer)
   {
      this.writer = writer;
   }

   /// <summary>
   /// A query scope visits all of its items; any other query visits only its primary item, and
   /// nothing when it has none.
   /// </summary>
   public void VisitSource(CommandParameters query)
   {
      this.CurrentContext = NodeContext.Source;
      if (query is QueryScope)
      {
         QueryScope scope = (QueryScope)query;
         this.RewriteList<TableIdentifier>(scope.GetItems());
      }
      else if (query.GetPrimaryItem() != null)
      {
         this.RewriteQuerySpec(query.GetPrimaryItem());
      }
   }

   protected override TableIdentifier RewriteQuerySpec(TableIdentifier table)
   {
      // Written before the base rewrite runs, so the writer sees the table as it was before any
      // rewriting.
      this.writer.WriteDocument(null, table);
      TableIdentifier result = base.RewriteQuerySpec(table);
      return result;
   }
}

/// <summary>
/// Name-to-handler registry in which every access takes the same lock, so handlers can be added,
/// looked up and removed from several threads.
/// </summary>
internal class SynchronizedCache : IEventRouter
{
   private TypeMap<string, IDisposableHook> handlers;
   private IErrorHandler errorHandler;
   private readonly object syncRoot = new object();

   public SynchronizedCache(IErrorHandler errorHandler)
   {
      this.handlers = new TypeMap<string, IDisposableHook>();
      this.errorHandler = errorHandler;
   }

   public void Subscribe(string name, IDisposableHook handler)
   {
      lock (this.syncRoot)
      {
         this.handlers.Put(name, handler);
      }
   }

   /// <summary>
   /// Returns null for an unknown name.
   /// </summary>
   public IDisposableHook GetHandler(string name)
   {
      lock (this.syncRoot)
      {
         if (this.handlers.ContainsKey(name))
         {
            IDisposableHook handler = this.handlers.Get(name);
            return handler;
         }
         return null;
      }
   }

   public void Unsubscribe(string name)
   {
      lock (this.syncRoot)
      {
         this.handlers.Remove(name);
      }
   }

   /// <summary>
   /// Releases every handler before emptying the map. A failure in one Release is reported with
   /// code 4 at error level when an error handler exists, and the loop goes on with the rest.
   /// </summary>
   public void ClearSubscriptions()
   {
      lock (this.syncRoot)
      {
         KeyEnumerator keys = this.handlers.GetKeys();
         while (keys.MoveNext())
         {
            IDisposableHook handler = this.handlers.Get((string)keys.GetCurrent());
            try
            {
               handler.Release();
            }
            catch (Exception error)
            {
               if (this.errorHandler != null)
               {
                  this.errorHandler.ReportError(4, LogLevel.Error, ExceptionFormatter.Format(error));
               }
            }
         }
         // Cleared only after the loop, so entries stay in place while their handlers are being
         // released.
         this.handlers.Clear();
      }
   }
}

/// <summary>
/// Describes one column by table and column name and builds fixed-shape metadata for it from
/// settings.
/// </summary>
internal class ColumnDescriptor2
{
   protected internal string tableName;
   protected internal string columnName;
   protected internal ColumnSettings settings;
   private string alias;

   public ColumnDescriptor2()
   {
   }

   public ColumnDescriptor2(string tableName, string columnName)
   {
      this.tableName = tableName;
      this.columnName = columnName;
   }

   public void SetSettings(ColumnSettings settings)
   {
      this.settings = settings;
   }

   /// <summary>
   /// Settings must be set before this is called. Catalog and schema are fixed literals, the table
   /// argument fills both table positions, and the tableName field fills both name positions. All
   /// of them are case-converted when ConvertNames is on. Type code is 16 and size 255, with the
   /// ordinal taken from the caller.
   /// </summary>
   public virtual ColumnInfo BuildColumn(int ordinal, string table)
   {
      ColumnInfo column = new ColumnDefinition(ordinal, settings.ConvertNames ? KeywordValidator.ConvertCase("EvdeFen") : "EvdeFen", settings.ConvertNames ? KeywordValidator.ConvertCase("Databricks") : "Databricks", settings.ConvertNames ? KeywordValidator.ConvertCase(table) : table, settings.ConvertNames ? KeywordValidator.ConvertCase(table) : table, settings.ConvertNames ? KeywordValidator.ConvertCase(tableName) : tableName, settings.ConvertNames ? KeywordValidator.ConvertCase(tableName) : tableName, 16, 0, 255, 0, 0,
         false, false, false, true, false, false, false, null, null, null);
      return column;
   }

   public virtual string GetColumnName()
   {
      string name = this.columnName;
      return name;
   }

   public string GetAlias()
   {
      string name = this.alias;
      return name;
   }

}

internal class ResolverDefaults
{
   public ResolverDefaults()
   {
   }
}
}

/*
 * Builds SOQL text from a parsed query. RelationshipResolver goes through the query's joins once
 * and turns each join it can express into a RequestRoute in Direct, Nested or Subquery state. It
 * stops at the first join it cannot route, adding that join to the caller's unresolved list.
 * SoqlStatementBuilder creates the resolver when the query has joins and picks the FROM object
 * from it. It then assembles SELECT, FROM, USING SCOPE, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT
 * and OFFSET from helper builders, caching each piece after it is first built. SoqlQuery holds one
 * parsed query with its name bindings and resolves dotted field paths against object metadata,
 * writing an alias as it walks.
 */
namespace SalesforceConnector {

  class SoqlQuery {
    internal SoqlQuery Parent = null;
    internal ObjectList<ColumnReference> FromItems = new ObjectList<ColumnReference>();
    internal ObjectList<ColumnReference> Conditions = new ObjectList<ColumnReference>();
    internal ObjectList<AggregateFunction> OrderItems = new ObjectList<AggregateFunction>();
    internal ObjectList<SoqlQuery> SubQueries = new ObjectList<SoqlQuery>();
    internal ObjectList<TypeOfExpression> GroupItems = new ObjectList<TypeOfExpression>();
    internal bool IsGrouped = false;
    internal bool IsOrdered = false;
    internal bool IsScoped = false;
    internal ObjectList<object> SelectItems = new ObjectList<object>();
    /// <summary>
    /// Keys are stored lowercased by AddBinding, so lookups through FindBinding ignore case.
    /// </summary>
    internal LookupMap<string, GroupingKey> Bindings = new LookupMap<string, GroupingKey>();
    /// <summary>
    /// Set by the first AddBinding call. ResolveFieldPath falls back to it for single-segment paths
    /// and for paths whose first segment is not a bound name.
    /// </summary>
    internal GroupingKey Binding;
    internal string Label;

    /// <summary>
    /// When FromItems.NF() is 1, the last segment of that item names the query. Otherwise the name
    /// falls back to the primary binding's Prefix, which is null when no binding was added.
    /// </summary>
    public string ResolveName() {
      if (FromItems.NF() == 1) {
        return FromItems.FT(0).GetLastSegment();
      }
      return BindingName();
    }

    public string BindingName() {
      if (Binding == null) {
        return null;
      }
      return Binding.Prefix;
    }

    /// <summary>
    /// Returns true as soon as there are several FROM items, any subquery, a condition path of
    /// three or more segments, or a two-segment path whose first segment is neither the primary
    /// binding nor passes DataUtils.AM against its Prefix. Single-segment conditions never count.
    /// </summary>
    public bool MatchesSingleRelationship() {
      if (FromItems.NF() > 1 || SubQueries.NF() > 0) {
        return true;
      }
      using (IFieldEnumerator<ColumnReference> items = Conditions.A()) {
        while (items.MoveNext()) {
          ColumnReference item = items.Current;
          if (item.Path.Length == 1) {
            continue;
          }
          if (item.Path.Length > 2) {
            return true;
          }
          if (!ReferenceEquals(FindBinding(item.Path[0]), Binding) && !DataUtils.AM(item.Path[0], Binding.Prefix)) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// The first key seen becomes the primary Binding, even before the conflict check. Names are
    /// lowercased before the check, so "Acct" and "acct" conflict and the second call throws a
    /// SoapFaultException.
    /// </summary>
    public void AddBinding(string name, GroupingKey key) {
      if (Binding == null) {
        Binding = key;
      }
      if (Bindings.ContainsKey(name.ToLower())) {
        throw new SoapFaultException("Salesforce", "Name " + name + " conflicts with existing binding");
      }
      Bindings.aS(name.ToLower(), key);
    }

    /// <summary>
    /// Returns null for an unknown name instead of throwing, which lets ResolveFieldPath treat the
    /// first segment as a relationship.
    /// </summary>
    public GroupingKey FindBinding(string name) {
      if (Bindings.ContainsKey(name.ToLower())) {
        return Bindings.t(name.ToLower());
      }
      return null;
    }

    /// <summary>
    /// Walks every segment except the last, which is the field itself. When skipFirst is set, it
    /// also skips segment 0 because that segment is a binding name. For Path [c, Account, Name]
    /// with skipFirst true, only "Account" is followed. In that case alias receives that
    /// relationship's ApiName plus "_", and the method returns the descriptor keyed by the
    /// relationship's lowercased DisplayName.
    /// </summary>
    public static ObjectDescriptor FollowRelationshipPath(ObjectDescriptor current, ColumnReference column, LookupMap<string, ObjectDescriptor> objects, SqlBuilder alias, bool skipFirst) {
      for (int index = skipFirst ? 1 : 0; index < column.Path.Length - 1; index++) {
        string name = column.Path[index].ToLower();
        if (!current.Fields.ContainsKey(name)) {
          throw new SoapFaultException("Salesforce", "Could not find relationship named " + name + " in object " + current.ObjectName);
        }
        FieldDescriptor relationship = current.Fields.t(name);
        // A relationship with IsSortable set is rejected with the one-to-many message, so only
        // paths without that flag can be chained.
        if (relationship.IsSortable) {
          throw new SoapFaultException("Salesforce", "Cannot use relationship " + name + " for nested field, is one-to-many");
        }
        string target = relationship.DisplayName.ToLower();
        // The next object is located through DisplayName, but the error reports ApiName, so the
        // two names can differ in messages.
        if (!objects.ContainsKey(target)) {
          throw new SoapFaultException("Salesforce", "Could not find metadata for object " + relationship.ApiName);
        }
        if (alias != null) {
          alias.Rb(relationship.ApiName).Rb("_");
        }
        current = objects.t(target);
      }
      return current;
    }

    /// <summary>
    /// Returns the object that owns the path's final field and, when alias is given, appends the
    /// alias pieces in path order. First comes the binding's Key plus "_", then each relationship
    /// ApiName plus "_", then the matched Relationships entry's r. Any unknown relationship or
    /// field throws a SoapFaultException.
    /// </summary>
    public ObjectDescriptor ResolveFieldPath(ColumnReference column, LookupMap<string, ObjectDescriptor> objects, SqlBuilder alias) {
      ObjectDescriptor target;
      if (column.Path.Length == 1) {
        // A single segment always resolves against the primary binding, so AddBinding must have
        // been called before this branch runs.
        target = objects.t(Binding.Prefix.ToLower());
      } else {
        bool bound = true;
        GroupingKey key = FindBinding(column.Path[0]);
        // An unbound first segment is not a name but the first relationship, so bound stays false
        // and FollowRelationshipPath starts walking at index 0.
        if (key == null) {
          key = Binding;
          bound = false;
        }
        if (key.Key != null && alias != null) {
          alias.Rb(key.Key).Rb("_");
        }
        target = objects.t(key.Prefix.ToLower());
        target = FollowRelationshipPath(target, column, objects, alias, bound);
      }
      if (!target.Relationships.ContainsKey(column.GetLastSegment().ToLower())) {
        throw new SoapFaultException("Salesforce", "Could not find field " + column.GetLastSegment() + " in object " + target.ObjectName);
      }
      if (alias != null) {
        alias.Rb(target.Relationships.t(column.GetLastSegment().ToLower()).r);
      }
      return target;
    }

    public bool IsGroupedFlag() {
      return IsOrdered;
    }

    public bool IsScopedFlag() {
      return IsScoped;
    }

    /// <summary>
    /// Writes only the SELECT list and the FROM list. A nested SoqlQuery in SelectItems is rendered
    /// through its own ToString inside parentheses, which allows recursion to any depth.
    /// </summary>
    public override string ToString() {
      SqlBuilder text = new SqlBuilder();
      text.Rb("SELECT ");
      bool first = true;
      using (IFieldEnumerator<object> items = SelectItems.A()) {
        while (items.MoveNext()) {
          object item = items.Current;
          if (!first) {
            text.Rb(", ");
          }
          first = false;
          if (item is SoqlQuery) {
            text.Rb("(").Rb(item.ToString()).Rb(")");
          } else {
            text.Rb(item.ToString());
          }
        }
      }
      first = true;
      text.Rb(" FROM ");
      using (IFieldEnumerator<ColumnReference> sources = FromItems.A()) {
        while (sources.MoveNext()) {
          ColumnReference source = sources.Current;
          if (!first) {
            text.Rb(", ");
          }
          first = false;
          text.Rb(source.ToString());
        }
      }
      return text.ToString();
    }
  }

  class RelationshipResolver {
    private readonly bool mapObjectNames;
    private readonly ConnectionHandle connection;
    private readonly BatchList<EventEntity> tables;
    private readonly QueryEntry query;
    private readonly ObjectList<object> unresolved;
    /// <summary>
    /// Counts routes put in Subquery state. Once it is positive, a further child subquery is
    /// accepted only when HasMatchingKey finds its key.
    /// </summary>
    private int childQueryCount = 0;
    /// <summary>
    /// Makes EnsureLoaded run once. It is set even when processing stopped early, so a stopped join
    /// is never retried.
    /// </summary>
    private bool loaded = false;
    /// <summary>
    /// Set by the single allowed root swap in TryAttachRoute. A later LeftOuter route that would
    /// need another swap is rejected.
    /// </summary>
    private bool tablesSwapped = false;
    /// <summary>
    /// Holds the lowercased table names that occur more than once in tables. ResolveAlias reads it
    /// to keep a table-named alias as is.
    /// </summary>
    private readonly ObjectList<string> duplicateTables = new ObjectList<string>();
    /// <summary>
    /// routes.FT(0) supplies the root host and alias for later routes and for the Get...Parent
    /// methods, and its kind is the kind every later route must share.
    /// </summary>
    private readonly ObjectList<RequestRoute> routes = new ObjectList<RequestRoute>();

    public RelationshipResolver(ConnectionHandle connection, QueryEntry query, ObjectList<object> unresolved, BatchList<EventEntity> tables, bool mapObjectNames) {
      this.tables = tables;
      this.connection = connection;
      this.mapObjectNames = mapObjectNames;
      this.query = query;
      this.unresolved = unresolved;
      // Duplicates are computed up front because ResolveAlias needs them while the routes are
      // being built.
      CollectDuplicateTables(duplicateTables);
    }

    /// <summary>
    /// Each join either becomes a route or ends processing. A missing J() criteria, a null route, a
    /// duplicate or any exception puts that join into unresolved and breaks, so later joins are
    /// neither routed nor listed.
    /// </summary>
    public void EnsureLoaded() {
      if (loaded) {
        return;
      }
      BatchList<JoinEntry> joins = query.Mw();
      // The query's root table is the default root passed to CreateRoute until a route exists to
      // supply routes.FT(0).pathInfo.
      EventEntity root = QueryHelpers.GetRootTable(query.hh());
      using (BatchEnumerator<JoinEntry> items = joins.k()) {
        while (items.MoveNext()) {
          JoinEntry join = items.Current;
          if (join.J() == null || routes.NF() == 39) {
            unresolved.Add(join);
            break;
          }
          try {
            RequestRoute route = CreateRoute(join, root);
            if (route == null) {
              unresolved.Add(join);
              break;
            }
            // For a non-child route, a lookup label or nested path already used by an earlier
            // route marks the join unresolved, and processing stops without adding the route.
            if (routes.NF() > 0 && !route.MatchesRequestedTarget()) {
              bool duplicate = false;
              using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
                while (existing.MoveNext()) {
                  RequestRoute other = existing.Current;
                  bool sameLabel = !other.MatchesRequestedTarget() && !DataUtils.sg(other.label) && DataUtils.AM(other.label, route.label);
                  bool samePath = !DataUtils.sg(other.Y) && DataUtils.AM(other.Y, route.Y);
                  if (sameLabel || samePath) {
                    duplicate = true;
                    break;
                  }
                }
              }
              if (duplicate) {
                unresolved.Add(join);
                break;
              }
            }
            routes.Add(route);
          }
          catch (System.Exception) {
            unresolved.Add(join);
            break;
          }
        }
      }
      loaded = true;
    }

    /// <summary>
    /// Only LeftOuter and Inner joins qualify, and only when the criteria is a RequestContext with
    /// a ColumnEntry on each side and neither side's hx().KU() is true. The side whose field
    /// ReferencesObject accepts becomes the referencing table, so a condition written in either
    /// order yields the same route. Left is tried first.
    /// </summary>
    private RequestRoute CreateRoute(JoinEntry join, EventEntity root) {
      RecordKind kind = join.t();
      CriteriaNode criteria = join.J();
      if (kind != RecordKind.LeftOuter && kind != RecordKind.Inner) {
        return null;
      }
      RequestContext comparison = criteria as RequestContext;
      if (comparison == null) {
        return null;
      }
      ColumnEntry left = comparison.q() as ColumnEntry;
      ColumnEntry right = comparison.n() as ColumnEntry;
      if (left == null || right == null) {
        return null;
      }
      if (left.hx().KU() || right.hx().KU()) {
        return null;
      }
      string leftTable = left.G();
      string rightTable = right.G();
      string leftAlias = left.hx().J();
      string rightAlias = right.hx().J();
      FieldDescriptor2 leftField = QueryMetadata.z((ConnectionSettings)connection, leftTable).p(left.n());
      FieldDescriptor2 rightField = QueryMetadata.z((ConnectionSettings)connection, rightTable).p(right.n());
      // The right field's A() must resolve to the referenced table's id column for
      // ReferencesObject to accept the left field.
      if (ReferencesObject(leftField, rightTable, rightField.A())) {
        return BuildRoute(comparison, kind, leftTable, leftAlias, leftField, rightTable, rightAlias, rightField, root.L(), true);
      }
      if (ReferencesObject(rightField, leftTable, leftField.A())) {
        return BuildRoute(comparison, kind, rightTable, rightAlias, rightField, leftTable, leftAlias, leftField, root.L(), true);
      }
      return null;
    }

    /// <summary>
    /// The referencing table holds the lookup field (expectedHost) and the referenced table is its
    /// target (requestedHost). pathInfo starts from the current root: routes.FT(0) when routes
    /// exist, otherwise rootTable. With validate false, the route is returned unchecked. This is
    /// how TryAttachRoute adds helper routes without re-entering itself or its kind checks.
    /// </summary>
    private RequestRoute BuildRoute(RequestContext condition, RecordKind kind, string referencingTable, string referencingAlias, FieldDescriptor2 lookupField, string referencedTable, string referencedAlias, FieldDescriptor2 referencedField, string rootTable, bool validate) {
      RequestRoute route = new RequestRoute();
      route.SetKind(kind);
      route.expectedHost = referencingTable;
      route.requestedHost = referencedTable;
      route.pathInfo = new UrlTarget(GetRootObject(rootTable), GetRootAlias(rootTable), mapObjectNames, (ConnectionSettings)connection);
      route.expectedPath = ResolveAlias(referencingTable, referencingAlias);
      route.requestedPath = ResolveAlias(referencedTable, referencedAlias);
      route.label = lookupField.Il("relationshipname");
      route.isActive = DataUtils.Ar(lookupField.Il("isPolymorphic"), false);
      // key stays empty for LeftOuter joins and for Inner joins whose referenced table fails
      // DataUtils.AM against the root. Otherwise it is the parent-to-child relationship name, and
      // FindChildRelationshipName throws when none is listed.
      route.key = kind == RecordKind.LeftOuter || !DataUtils.AM(referencedTable, rootTable) ? "" : FindChildRelationshipName(referencedField, referencingTable, lookupField.A());
      route.context = condition;
      if (!validate) {
        return route;
      }
      return TryAttachRoute(route) ? route : null;
    }

    /// <summary>
    /// Decides whether the route can join the existing routes and, if so, sets its state, its Y
    /// path and sometimes its pathInfo. It can also add helper routes or reparent existing ones.
    /// Returning false makes BuildRoute return null, which leaves the join unresolved.
    /// </summary>
    private bool TryAttachRoute(RequestRoute route) {
      RecordKind kind = route.GetKind();
      string referencingTable = route.expectedHost;
      string referencedTable = route.requestedHost;
      string referencingAlias = route.expectedPath;
      string referencedAlias = route.requestedPath;
      // All routes must share routes.FT(0)'s kind, so a query mixing LeftOuter and Inner joins
      // keeps only the leading run of one kind.
      if (routes.NF() > 0 && kind != routes.FT(0).GetKind()) {
        return false;
      }
      if (kind == RecordKind.LeftOuter) {
        // isActive comes from the lookup field's isPolymorphic flag, and polymorphic lookups are
        // not routed for LeftOuter joins.
        if (route.isActive) {
          return false;
        }
        // The first LeftOuter route makes its referencing table the root and is a Direct parent
        // lookup from that root.
        if (routes.NF() == 0) {
          route.pathInfo = new UrlTarget(referencingTable, referencingAlias, mapObjectNames, (ConnectionSettings)connection);
          route.SetState(RequestState.Direct);
          return true;
        }
        // When every existing route leaves from the same table and alias, the new route is simply
        // another lookup from that source and is accepted unchanged.
        bool sameSource = true;
        using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
          while (existing.MoveNext()) {
            RequestRoute other = existing.Current;
            if (!(DataUtils.AM(other.expectedHost, referencingTable) && DataUtils.AM(other.expectedPath, referencingAlias))) {
              sameSource = false;
              break;
            }
          }
        }
        if (sameSource) {
          return true;
        }
        // Otherwise the route is nested when the root object has a lookup to the referencing
        // table. With a root lookup whose relationshipname is "Account" and a route label "Owner",
        // Y becomes "Account.Owner" and the route shares routes.FT(0).pathInfo.
        FieldTable rootFields = QueryMetadata.z((ConnectionSettings)connection, GetRootObject(""));
        FieldDescriptor2 rootLookup = FindReferenceField(referencingTable, SalesforceDataLoader.FindIdColumnName(mapObjectNames, connection, referencingTable), rootFields);
        if (rootLookup != null) {
          bool reachable = false;
          using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
            while (existing.MoveNext()) {
              RequestRoute other = existing.Current;
              if (DataUtils.AM(other.requestedHost, referencingTable) && DataUtils.AM(other.requestedPath, referencingAlias)) {
                reachable = true;
              }
            }
          }
          // If no existing route reaches the referencing table while the root also looks up the
          // referenced table directly, the route is refused.
          if (!reachable) {
            FieldDescriptor2 referencedLookup = FindReferenceField(referencedTable, SalesforceDataLoader.FindIdColumnName(mapObjectNames, connection, referencedTable), rootFields);
            if (referencedLookup != null) {
              return false;
            }
          }
          route.pathInfo = routes.FT(0).pathInfo;
          route.SetState(RequestState.Nested);
          route.Y = rootLookup.Il("relationshipname") + "." + route.label;
          return true;
        }
        if (tablesSwapped) {
          return false;
        }
        // When the new route points back at the current root, the root moves to the referencing
        // table. Earlier routes from other hosts are nested under this route's label, and this
        // route becomes Direct. This can happen only once per resolver.
        if (DataUtils.AM(referencedTable, route.pathInfo.GetHost()) && DataUtils.AM(referencedAlias, route.pathInfo.GetPath())) {
          tablesSwapped = true;
          ReparentRoutes(route.label, referencingTable, referencingAlias);
          route.pathInfo = new UrlTarget(referencingTable, referencingAlias, mapObjectNames, (ConnectionSettings)connection);
          route.SetState(RequestState.Direct);
          return true;
        }
        return false;
      }
      // Inner branch. Any kind other than LeftOuter and Inner ends here with false.
      if (kind != RecordKind.Inner) {
        return false;
      }
      // For routes where MatchesEither() is false, the route attaches either below a child of the
      // root as a subquery or below a parent of the root as a nested path. Polymorphic lookups are
      // refused in this branch.
      if (!route.MatchesEither()) {
        if (route.isActive) {
          return false;
        }
        string rootTable = route.pathInfo.GetHost();
        FieldTable referencingFields = QueryMetadata.z((ConnectionSettings)connection, referencingTable);
        FieldTable rootFields = QueryMetadata.z((ConnectionSettings)connection, rootTable);
        RequestRoute existingRoute = null;
        // A lookup from the referencing table to the root's id column means the referencing table
        // is a child of the root. If no Subquery route from that table and alias exists yet, one
        // unvalidated helper child route is added. This happens only while childQueryCount is 0.
        FieldDescriptor2 parentLookup = FindReferenceField(rootTable, SalesforceDataLoader.FindIdColumnNameInTable(mapObjectNames, rootFields), referencingFields);
        if (parentLookup != null) {
          using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
            while (existing.MoveNext()) {
              RequestRoute other = existing.Current;
              if (other.MatchesRequestedTarget() && DataUtils.AM(other.expectedHost, referencingTable) && DataUtils.AM(other.expectedPath, referencingAlias)) {
                existingRoute = other;
              }
            }
          }
          if (existingRoute == null) {
            if (childQueryCount > 0) {
              return false;
            }
            RequestRoute childRoute = BuildRoute(route.context, kind, referencingTable, referencingAlias, parentLookup, rootTable, route.pathInfo.GetHost(), rootFields.p(SalesforceDataLoader.FindIdColumnNameInTable(mapObjectNames, rootFields)), rootTable, false);
            childRoute.SetState(RequestState.Subquery);
            routes.Add(childRoute);
            childQueryCount++;
          }
          route.SetState(RequestState.Subquery);
          // Y is the referencing object's resolved name, a dot and this route's label, which
          // places the lookup inside the child subquery.
          route.Y = SalesforceDataLoader.ResolveObjectName(mapObjectNames, (ConnectionSettings)connection, referencingTable) + "." + route.label;
          return true;
        }
        // Otherwise the root must look up the referencing table. An existing IsCompleted route to
        // that table and alias supplies the Y prefix; when there is none, a helper route from the
        // root is added and the root lookup's relationshipname is used instead.
        FieldDescriptor2 rootLookup = FindReferenceField(referencingTable, SalesforceDataLoader.FindIdColumnNameInTable(mapObjectNames, referencingFields), rootFields);
        if (rootLookup == null) {
          return false;
        }
        using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
          while (existing.MoveNext()) {
            RequestRoute other = existing.Current;
            if (other.IsCompleted() && DataUtils.AM(other.requestedHost, referencingTable) && DataUtils.AM(other.requestedPath, referencingAlias)) {
              existingRoute = other;
            }
          }
        }
        if (existingRoute == null) {
          routes.Add(BuildRoute(route.context, kind, rootTable, route.pathInfo.GetHost(), rootLookup, referencingTable, referencingAlias, null, rootTable, false));
        }
        route.SetState(RequestState.Nested);
        route.Y = (existingRoute == null ? rootLookup.Il("relationshipname") : existingRoute.label) + "." + route.label;
        return true;
      }
      // A polymorphic route is only allowed when MatchesRequestedTarget() is true.
      if (route.isActive && !route.MatchesRequestedTarget()) {
        return false;
      }
      if (route.MatchesRequestedTarget()) {
        // A second child subquery needs a key already used by some route, so all subqueries relate
        // to the same child relationship name.
        if (childQueryCount > 0 && !HasMatchingKey(route)) {
          return false;
        }
        route.SetState(RequestState.Subquery);
        childQueryCount++;
      } else if (route.MatchesExpectedTarget()) {
        route.SetState(RequestState.Direct);
      }
      // Routes matching neither target are accepted with their state unchanged.
      return true;
    }

    /// <summary>
    /// Checks every route, including helper routes, and uses DataUtils.AM on the key strings.
    /// </summary>
    private bool HasMatchingKey(RequestRoute route) {
      using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
        while (existing.MoveNext()) {
          if (DataUtils.AM(existing.Current.key, route.key)) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Routes whose host fails DataUtils.AM against the new root table become Nested under
    /// relationshipName and move to the new root. Routes already hosted at that table keep their
    /// state and Y.
    /// </summary>
    private void ReparentRoutes(string relationshipName, string table, string alias) {
      using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
        while (existing.MoveNext()) {
          RequestRoute other = existing.Current;
          if (!DataUtils.AM(other.pathInfo.GetHost(), table)) {
            other.SetState(RequestState.Nested);
            other.Y = relationshipName + "." + other.label;
            other.pathInfo = new UrlTarget(table, alias, mapObjectNames, (ConnectionSettings)connection);
          }
        }
      }
    }

    /// <summary>
    /// Reads three lists from the field, "childtables", "childtablerelatedfields" and
    /// "relationshipnames", which are split with DataUtils.Sc on "," and used by the same index.
    /// They therefore need matching lengths. When several indexes match both the table and the
    /// field, the last one wins, and having none throws a SoapFaultException.
    /// </summary>
    private string FindChildRelationshipName(FieldDescriptor2 field, string table, string fieldName) {
      fieldName = SalesforceDataLoader.ResolveFieldName(mapObjectNames, (ConnectionSettings)connection, table, fieldName);
      table = SalesforceDataLoader.ResolveObjectName(mapObjectNames, (ConnectionSettings)connection, table);
      string[] childTables = DataUtils.Sc(field.Il("childtables"), ",");
      string[] childFields = DataUtils.Sc(field.Il("childtablerelatedfields"), ",");
      string name = "";
      for (int index = 0; index < childTables.Length; index++) {
        if (DataUtils.AM(table, childTables[index]) && DataUtils.AM(fieldName, childFields[index])) {
          name = DataUtils.Sc(field.Il("relationshipnames"), ",")[index];
        }
      }
      if (DataUtils.sg(name)) {
        throw new SoapFaultException("", "Could not find valid Parent To Child relationship for " + field.y() + "," + table + " tables!");
      }
      return name;
    }

    /// <summary>
    /// A distinct explicit alias is returned unchanged. So is an alias equal to the table name when
    /// that table occurs more than once, because the alias is then the only way to tell the copies
    /// apart. A blank alias, or a table-named alias of a unique table, takes the J() of the first
    /// tables entry whose L() matches, and having no match throws.
    /// </summary>
    private string ResolveAlias(string table, string alias) {
      bool lookup = (DataUtils.sg(alias) || DataUtils.AM(table, alias)) && (!DataUtils.AM(alias, table) || !duplicateTables.Contains(table.ToLower()));
      if (!lookup) {
        return alias;
      }
      using (BatchEnumerator<EventEntity> items = tables.k()) {
        while (items.MoveNext()) {
          EventEntity entity = items.Current;
          if (DataUtils.AM(table, entity.L())) {
            return entity.J();
          }
        }
      }
      throw new SoapFaultException("", "Error picking up alias for table: " + table);
    }

    /// <summary>
    /// Once a route exists, routes.FT(0)'s host overrides the fallback, so every later route shares
    /// one root.
    /// </summary>
    private string GetRootObject(string fallback) {
      if (routes.NF() > 0) {
        return routes.FT(0).pathInfo.GetHost();
      }
      return fallback;
    }

    private string GetRootAlias(string table) {
      if (routes.NF() > 0) {
        return routes.FT(0).pathInfo.GetPath();
      }
      return ResolveAlias(table, null);
    }

    /// <summary>
    /// Only a join on the referenced table's id column counts. Polymorphic or name-pointing fields
    /// accept any entry of their comma-separated referenceto list. Other fields need referenceto to
    /// match the table and a non-blank relationshipName.
    /// </summary>
    private bool ReferencesObject(FieldDescriptor2 field, string table, string fieldName) {
      fieldName = SalesforceDataLoader.ResolveFieldName(mapObjectNames, (ConnectionSettings)connection, table, fieldName);
      table = SalesforceDataLoader.ResolveObjectName(mapObjectNames, (ConnectionSettings)connection, table);
      if (!DataUtils.AM(fieldName, "id")) {
        return false;
      }
      if (DataUtils.Ar(field.Il("isPolymorphic"), false) || DataUtils.Ar(field.Il("other:namepointing"), false)) {
        foreach (string target in DataUtils.Sc(field.Il("referenceto"), ",")) {
          if (DataUtils.AM(target, table)) {
            return true;
          }
        }
        return false;
      }
      return DataUtils.AM(field.Il("referenceto"), table) && !DataUtils.sg(field.Il("relationshipName"));
    }

    /// <summary>
    /// Produces comma-joined "name=value" entries: one per distinct root host and path, then one
    /// per route label or key. Subquery-style routes write key=referencingHost||referencingPath.
    /// The map drops repeated keys, so two routes with the same label contribute one entry. Output
    /// order comes from DataUtils.y over the map.
    /// </summary>
    public string BuildFieldList() {
      EnsureLoaded();
      LookupMap<string, string> entries = new LookupMap<string, string>();
      using (IFieldEnumerator<RequestRoute> existing = routes.A()) {
        while (existing.MoveNext()) {
          RequestRoute route = existing.Current;
          string host = route.pathInfo.GetHost();
          string path = route.pathInfo.GetPath();
          string key = (host + path).ToLower();
          if (!entries.ContainsKey(key)) {
            entries.aS(key, route.pathInfo.GetFullPath() + "=" + path);
          }
          if (!route.MatchesEither()) {
            key = route.label;
            if (!entries.ContainsKey(key)) {
              entries.aS(key, key + "=" + route.requestedPath);
            }
          } else if (route.MatchesRequestedTarget()) {
            key = route.key;
            if (!entries.ContainsKey(key)) {
              entries.aS(key, key + "=" + route.expectedHost + "||" + route.expectedPath);
            }
          } else if (route.MatchesExpectedTarget()) {
            key = route.label;
            if (!entries.ContainsKey(key)) {
              entries.aS(key, key + "=" + route.requestedPath);
            }
          }
        }
      }
      SqlBuilder list = new SqlBuilder();
      foreach (string name in DataUtils.y<string, string>(entries, true)) {
        if (list.X() > 0) {
          list.Rb(",");
        }
        list.Rb(entries.t(name));
      }
      return list.ToString();
    }

    /// <summary>
    /// Returns the first field in fields.p() that ReferencesObject accepts for table and idColumn,
    /// or null when none does.
    /// </summary>
    private FieldDescriptor2 FindReferenceField(string table, string idColumn, FieldTable fields) {
      foreach (FieldDescriptor2 field in fields.p()) {
        if (ReferencesObject(field, table, idColumn)) {
          return field;
        }
      }
      return null;
    }

    /// <summary>
    /// Counting is done on lowercased L() names, so tables Account, Contact and account add
    /// "account" once.
    /// </summary>
    private void CollectDuplicateTables(ObjectList<string> duplicates) {
      LookupMap<string, int> counts = new LookupMap<string, int>();
      using (BatchEnumerator<EventEntity> items = tables.k()) {
        while (items.MoveNext()) {
          string name = items.Current.L().ToLower();
          if (!counts.ContainsKey(name)) {
            counts.aS(name, 1);
          } else {
            counts.aS(name, counts.t(name) + 1);
          }
        }
      }
      foreach (string name in DataUtils.uP<string, int>(counts)) {
        if (counts.t(name) > 1) {
          duplicates.Add(name);
        }
      }
    }

    /// <summary>
    /// Returns the resolver's own list, so callers share it instead of getting a copy.
    /// </summary>
    public ObjectList<string> GetAmbiguousAliases() {
      return duplicateTables;
    }

    public string GetParentTableName() {
      EnsureLoaded();
      if (routes.NF() > 0) {
        return routes.FT(0).pathInfo.GetHost();
      }
      return null;
    }

    public string GetParentObjectName() {
      EnsureLoaded();
      if (routes.NF() > 0) {
        return routes.FT(0).pathInfo.GetFullPath();
      }
      return null;
    }

    public RecordKind GetRelationKind() {
      EnsureLoaded();
      if (routes.NF() > 0) {
        return routes.FT(0).GetKind();
      }
      // With no routes, the relation kind is RecordKind.None, which tells callers that no join was
      // routed.
      return RecordKind.None;
    }

    /// <summary>
    /// Returns the number of child subqueries, not the number of routes; GetRelationCount gives the
    /// latter.
    /// </summary>
    public int GetJoinCount() {
      EnsureLoaded();
      return childQueryCount;
    }

    public int GetRelationCount() {
      EnsureLoaded();
      return routes.NF();
    }

    public ObjectList<RequestRoute> GetRelations() {
      EnsureLoaded();
      return routes;
    }
  }

  class SoqlStatementBuilder {
    private readonly string objectName;
    private readonly bool mapObjectNames;
    private readonly ConnectionHandle connection;
    private readonly QueryEntry query;
    private readonly SelectClauseBuilder selectClause;
    private readonly SelectBuilder selectBuilder;
    private SoqlWhereBuilder whereBuilder;
    private RelationshipResolver relationshipResolver;
    private GroupByClauseBuilder groupByBuilder;
    private string groupByClause;
    private string havingClause;
    private OrderByBuilder orderByBuilder;
    private string orderByClause;
    private string whereClause;
    private string selectList;
    private string queryText;

    /// <summary>
    /// The resolver exists only when query.Mw() is non-null and is loaded immediately, because
    /// objectName needs its parent object. Without routes, the FROM object is the query's table
    /// name mapped through ResolveObjectName. The where builder is created when the query has hc()
    /// or r(), when LeftOuter routes exist, or when the ExposeConceptualEntities connection setting
    /// is true under DataUtils.Ar.
    /// </summary>
    public SoqlStatementBuilder(ConnectionHandle connection, QueryEntry query, ObjectList<object> unresolved, bool mapObjectNames, bool useApiNames) {
      if (query.Mw() != null) {
        relationshipResolver = new RelationshipResolver(connection, query, unresolved, QueryHelpers.CollectTables(query), mapObjectNames);
        relationshipResolver.EnsureLoaded();
      }
      this.query = query;
      this.connection = connection;
      this.mapObjectNames = mapObjectNames;
      objectName = relationshipResolver != null && relationshipResolver.GetRelationCount() > 0 ? relationshipResolver.GetParentObjectName() : SalesforceDataLoader.ResolveObjectName(mapObjectNames, (ConnectionSettings)connection, QueryHelpers.GetTableName(query));
      // One field builder is shared by the select, group by, order by and where builders, so all
      // clauses name fields the same way.
      RelationshipFieldBuilder fieldBuilder = RelationshipFieldBuilderFactory.Create(relationshipResolver, connection, query, useApiNames);
      selectClause = new SelectClauseBuilder(connection, fieldBuilder, useApiNames, mapObjectNames);
      selectBuilder = QueryBuilderFactory.Create(fieldBuilder, selectClause, relationshipResolver, connection, query);
      if (query.MP() != null) {
        groupByBuilder = new GroupByClauseBuilder(connection, query, unresolved, fieldBuilder, selectClause, useApiNames, mapObjectNames);
      }
      if (query.ME() != null) {
        orderByBuilder = new OrderByBuilder(connection, query, unresolved, fieldBuilder, selectClause, useApiNames, mapObjectNames);
      }
      if (query.hc() != null || query.r() != null
          || (relationshipResolver != null && relationshipResolver.GetRelations().NF() > 0 && relationshipResolver.GetRelationKind() == RecordKind.LeftOuter)
          || DataUtils.Ar(connection.wP("ExposeConceptualEntities"), false)) {
        whereBuilder = new SoqlWhereBuilder(connection, query, unresolved, relationshipResolver, fieldBuilder, selectClause, useApiNames, mapObjectNames);
      }
    }

    /// <summary>
    /// Built on first request and then reused, so later changes to the query are not reflected.
    /// </summary>
    public string GetSelectList() {
      if (selectList == null) {
        selectList = selectBuilder.BuildFieldList();
      }
      return selectList;
    }

    public ObjectList<int> GetSelectIndexes() {
      return selectBuilder.GetBinaryIndexes();
    }

    /// <summary>
    /// Null when the query has no joins; otherwise the resolver is loaded before it is returned.
    /// </summary>
    public RelationshipResolver GetRelationResolver() {
      if (relationshipResolver != null) {
        relationshipResolver.EnsureLoaded();
      }
      return relationshipResolver;
    }

    /// <summary>
    /// Returns an empty string without a where builder. Otherwise the clause comes from
    /// BuildFilterClause once and is cached.
    /// </summary>
    public string GetWhereClause() {
      if (whereBuilder == null) {
        return "";
      }
      if (whereClause == null) {
        whereClause = whereBuilder.BuildFilterClause();
      }
      return whereClause;
    }

    public string GetOrderByClause() {
      if (orderByBuilder == null) {
        return "";
      }
      if (orderByClause == null) {
        orderByClause = orderByBuilder.BuildOrderBy();
      }
      return orderByClause;
    }

    public string GetGroupByClause() {
      if (groupByBuilder == null) {
        return "";
      }
      if (groupByClause == null) {
        groupByClause = groupByBuilder.BuildGroupByClause();
      }
      return groupByClause;
    }

    public string GetSelectorText() {
      return selectBuilder.BuildAggregateSelect();
    }

    /// <summary>
    /// HAVING text comes from the where builder's GetWhereClause, which is separate from the
    /// BuildFilterClause text used for WHERE.
    /// </summary>
    public string GetHavingClause() {
      if (whereBuilder == null) {
        return "";
      }
      if (havingClause == null) {
        havingClause = whereBuilder.GetWhereClause();
      }
      return havingClause;
    }

    public OrderByBuilder GetOrderByBuilder() {
      return orderByBuilder;
    }

    public SoqlWhereBuilder GetFilterBuilder() {
      return whereBuilder;
    }

    public SelectClauseBuilder GetFieldSet() {
      return selectClause;
    }

    /// <summary>
    /// The scope text comes from the where builder's GetScope and takes precedence over the
    /// FilterScope connection setting in AppendScope.
    /// </summary>
    public string GetFilterText() {
      if (whereBuilder == null) {
        return "";
      }
      return whereBuilder.GetScope();
    }

    /// <summary>
    /// The text is built once and cached, so tableOverride only matters on the first call. USING
    /// SCOPE is placed right after FROM and before WHERE, as SOQL requires. An example result is
    /// "SELECT Id,Name FROM Account USING SCOPE mine WHERE ... LIMIT 10".
    /// </summary>
    public string BuildQuery(string tableOverride) {
      if (queryText == null) {
        // tableOverride and objectName are combined through DataUtils.AL to give the FROM object.
        queryText = "SELECT " + GetSelectList() + " FROM " + DataUtils.AL(tableOverride, objectName);
        string scope = connection.wP("FilterScope");
        string whereText = GetWhereClause();
        string orderByText = GetOrderByClause();
        string groupByText = GetGroupByClause();
        string havingText = GetHavingClause();
        string limitText = GetLimit();
        string offsetText = GetOffset();
        queryText = AppendScope(queryText, GetFilterText(), scope);
        if (!DataUtils.sg(whereText)) {
          queryText = queryText + " WHERE " + whereText;
        }
        if (!DataUtils.sg(groupByText)) {
          queryText = queryText + " GROUP BY " + groupByText;
        }
        if (!DataUtils.sg(havingText)) {
          queryText = queryText + " HAVING " + havingText;
        }
        if (!DataUtils.sg(orderByText)) {
          queryText = queryText + " ORDER BY " + orderByText;
        }
        if (!DataUtils.sg(limitText)) {
          queryText = queryText + " LIMIT " + limitText;
        }
        if (!DataUtils.sg(offsetText)) {
          queryText = queryText + " OFFSET " + offsetText;
        }
      }
      return queryText;
    }

    /// <summary>
    /// Zero still counts, so n() of 0 emits "LIMIT 0"; only a negative n() leaves LIMIT out.
    /// </summary>
    public string GetLimit() {
      return query.n() >= 0 ? string.Concat(query.n()) : "";
    }

    /// <summary>
    /// Unlike the limit, an offset of 0 is omitted because only values above zero are written.
    /// </summary>
    public string GetOffset() {
      return query.H() > 0 ? string.Concat(query.H()) : "";
    }

    /// <summary>
    /// The filter scope and the connection's default scope are combined through DataUtils.AL. A
    /// result that is blank under DataUtils.sg, or equals "NONE" under DataUtils.AM, adds no USING
    /// SCOPE clause.
    /// </summary>
    private static string AppendScope(string text, string filterScope, string defaultScope) {
      string scope = DataUtils.AL(filterScope, defaultScope);
      if (!(DataUtils.sg(scope) || DataUtils.AM(scope, "NONE"))) {
        text = text + " USING SCOPE " + scope;
      }
      return text;
    }
  }
}

/*
 * Inspects the select query inside a CommandRequest and records the query parts that fail simple
 * checks, grouped by ErrorCode, together with one overall DataSourceKind. The constructor runs
 * Analyze once. Analyze visits each part of the query and, for every part it flags, calls
 * RaiseState and then AddItem. GetState and GetIssues then return the shared state field and the
 * Issues map.
 */
namespace DataProviderSettings {
  internal sealed class ModuleValidator : IEntryScope {
    /// <summary>
    /// Only RaiseState changes this field after it starts at Optional. Because Optional never
    /// replaces Required, GetState returns the highest level Analyze reached.
    /// </summary>
    private DataSourceKind state = DataSourceKind.Optional;

    /// <summary>
    /// Each ErrorCode maps to the items recorded under it. A code can hold an empty list when
    /// AddItem was given null, as happens for the WHERE and HAVING checks.
    /// </summary>
    internal KeyValueMap<ErrorCode, ItemList<object>> Issues = new KeyValueMap<ErrorCode, ItemList<object>>();

    public ModuleValidator(CommandRequest request) {
      // Analysis runs only here, so GetState and GetIssues describe the request passed to the
      // constructor.
      Analyze(request);
    }

    public DataSourceKind GetState() {
      DataSourceKind state = this.state;

      return state;
    }

    public CommandRequest GetContext() {
      CommandRequest context = null;

      return context;
    }

    public ItemList<object> GetItems() {
      ItemList<object> items = null;

      return items;
    }

    public KeyValueMap<object, object> GetMap() {
      KeyValueMap<object, object> map = null;

      return map;
    }

    public KeyValueMap<ErrorCode, ItemList<object>> GetIssues() {
      KeyValueMap<ErrorCode, ItemList<object>> issues = this.Issues;

      return issues;
    }

    private void Analyze(CommandRequest request) {
      // With a null request, statement is null and the outer check skips all analysis, leaving
      // state at Optional and Issues empty.
      ParsedStatement statement = request == null ? null : request.L();

      if (
        !(request == null || statement.AsSelectModel() == null)) {
        IQueryStatement query = statement.AsSelectModel();

        // Grouped queries check every key yielded by groupedQuery.L().M(). Other queries check
        // only the single key from sK().
        if (
          query is IGroupedQuery) {
          IGroupedQuery groupedQuery = (IGroupedQuery) query;
          EntityEnumerator<TableIdentifier> keys = groupedQuery.L().M();

          // The finally block disposes the enumerator even when IsSimpleKey throws partway
          // through.
          try {
            while (keys.MoveNext()) {
              TableIdentifier key = keys.Current;

              if (
                !IsSimpleKey(key)) {
                RaiseState(DataSourceKind.Required);

                AddItem(key, ErrorCode.Select);
              }
            }
          }

          finally {
            if (keys != null) {
              keys.Dispose();
            }
          }
        } else {
          if (
            !IsSimpleKey(query.sK())) {
            RaiseState(DataSourceKind.Required);

            AddItem(query.sK(), ErrorCode.Select);
          }
        }

        // Each entry from Hl() is recorded with no test and raises state to Required. One such
        // entry is enough for GetState to end at Required.
        EntityEnumerator<ColumnSpec2> tables = query.Hl().M();

        try {
          while (tables.MoveNext()) {
            ColumnSpec2 table = tables.Current;

            RaiseState(DataSourceKind.Required);

            AddItem(table, ErrorCode.From);
          }
        }

        finally {
          if (tables != null) {
            tables.Dispose();
          }
        }

        // WHERE is recorded only by its code, with no item, and only when IsSimpleCondition
        // rejects it.
        if (
          query.sQ() != null) {
          if (
            !IsSimpleCondition(query.sQ())) {
            RaiseState(DataSourceKind.Optional);

            AddItem(null, ErrorCode.Where);
          }
        }

        if (
          query.HB() != null) {
          EntityEnumerator<EntityLink> groupings = query.HB().M();

          try {
            while (groupings.MoveNext()) {
              EntityLink grouping = groupings.Current;

              RaiseState(DataSourceKind.Optional);

              AddItem(grouping, ErrorCode.GroupBy);
            }
          }

          finally {
            if (groupings != null) {
              groupings.Dispose();
            }
          }
        }

        // HAVING is checked only on grouped queries and, like WHERE, registers the code without an
        // item.
        if (
          query is IGroupedQuery && ((IGroupedQuery) query).y() != null) {
          RaiseState(DataSourceKind.Optional);

          AddItem(null, ErrorCode.Having);
        }

        if (
          query.HH() != null) {
          EntityEnumerator<SortItem> sortItems = query.HH().M();

          try {
            while (sortItems.MoveNext()) {
              SortItem sortItem = sortItems.Current;

              RaiseState(DataSourceKind.Optional);

              AddItem(sortItem, ErrorCode.OrderBy);
            }
          }

          finally {
            if (sortItems != null) {
              sortItems.Dispose();
            }
          }
        }

        // For LIMIT and OFFSET, the value returned by T() or v() is itself stored as the item.
        if (
          query.T() != null) {
          RaiseState(DataSourceKind.Optional);

          AddItem(query.T(), ErrorCode.Limit);
        }

        if (
          query.v() != null) {
          RaiseState(DataSourceKind.Optional);

          AddItem(query.v(), ErrorCode.Offset);
        }
      }
    }

    /// <summary>
    /// Tests whether the specified key needs no registration.
    /// </summary>
    /// <param name="key">The key being tested.</param>
    /// <returns>Whether neither flag of the specified key is set.</returns>
    private bool IsSimpleKey(TableIdentifier key) {
      bool simple;

      // A key is simple only when both c() and y() return false. If either is true, the key is
      // flagged.
      if (key.c() ||
        key.y()) {
        simple = false;
      } else {
        simple = true;
      }

      return simple;
    }

    /// <summary>
    /// Tests whether the specified search condition and all of its parts are simple.
    /// </summary>
    /// <param name="condition">The search condition being tested.</param>
    /// <returns>
    /// Whether the specified search condition is simple.
    /// </returns>
    private bool IsSimpleCondition(Expression condition) {
      // Some worked cases: "a = 1 AND b IS NULL" returns true, "a = 1 OR b = 2" fails the operator
      // test, and "a > 1" fails the comparison test.
      if (
        condition is LogicalExpression) {
        LogicalExpression logical = (LogicalExpression) condition;

        if (
          LogicalOperator.And != logical.i()) {
          return false;
        }

        // Only sides that are Expressions are checked recursively, so any other kind of operand is
        // accepted as is.
        if (
          logical.T() is Expression && !IsSimpleCondition((Expression) logical.T())) {
          return false;
        }

        if (
          logical.y() is Expression && !IsSimpleCondition((Expression) logical.y())) {
          return false;
        }
      } else {
        // An expression that is neither logical nor binary falls through to true.
        if (
          condition is BinaryExpression) {
          BinaryExpression comparison = (BinaryExpression) condition;

          if (
            ComparisonOperator.Equal != comparison.i() &&
            ComparisonOperator.IsNull != comparison.i()) {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Changes the current state to the specified value,
    /// unless it is already at a higher one.
    /// </summary>
    /// <param name="kind">The new state.</param>
    private void RaiseState(DataSourceKind kind) {
      // For example, if state is Required and kind is Optional, state stays Required. If state is
      // Optional and kind is Required, the final else sets Required.
      if (kind == DataSourceKind.Optional) {
        if (state != DataSourceKind.Required) {
          state = kind;
        }
      } else {
        if (kind == DataSourceKind.None) {
          // None is applied only when the state is neither Required nor Optional.
          if (state != DataSourceKind.Required && state != DataSourceKind.Optional) {
            state = kind;
          }
        } else {
          state = kind;
        }
      }
    }

    /// <summary>
    /// Adds the specified item to the list registered under the specified code.
    /// </summary>
    /// <param name="item">The item to add, or null to only register the code.</param>
    /// <param name="code">The code the item is registered under.</param>
    private void AddItem(object item, ErrorCode code) {
      ItemList<object> items;
      // The list for a code is created and passed to Issues.L on first use, so the code is
      // registered even when item is null.
      if (!(Issues.ContainsKey(code))) {
        items = new ItemList<object>();

        Issues.L(code, items);
      } else {
        items = Issues.L(code);
      }

      // Null items are never added, so WHERE and HAVING leave their lists empty.
      if (
        item != null) {
        items.Add(item);
      }
    }
  }
}

/*
 * Rewrites a query whose single top-level output is a derived table sorted on more columns than
 * GetIndex() allows in one group, turning it into a chain of self-joined nested queries.
 * FindFunction splits the sort columns into groups with generated aliases and collects primary-key
 * columns from the joined tables. It then builds subqueries from the last group back to the first,
 * inner-joining each to the one before it on key columns; MapSortColumns adds those keys to the
 * sort lists where they are missing. OnBuilt later registers the join aliases of the resulting
 * top-level select.
 */
using System;
using System.Diagnostics;

namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class SliceQueryRewriter

internal sealed class SliceQueryRewriter: FilteredRewriterBase
{
  /// <summary>
  /// Supplies the index metadata used for key lookup and the factory flag that decides wildcard
  /// use.
  /// </summary>
  private PlanBuilder planBuilder;
  private bool useSourceOnly = false;

  public SliceQueryRewriter(IScopeContext queryProcessor, INodeFactory logger, PlanBuilder pInstalledProviders): base(queryProcessor, logger)
  {
    planBuilder = pInstalledProviders;
  }

  /// <summary>
  /// The alias is the uniquified "VST_" prefix followed by the position of the group's first sort
  /// column; for example, groups starting at columns 0 and 3 end in 0 and 3.
  /// </summary>
  private static string GetSliceAlias(int k)
  {
    string v = CreateFor.Uniquify("VST_") + k;
    return v;
  }//GetSliceAlias(int k)//

  /// <summary>
  /// For a table accepted by StringHelper2.IsSimpleColumn, adds a column for each index entry whose
  /// AllowBatch is set, and throws if there is none. It then recurses into the condition's g() and
  /// into the parent, so all keys along that chain land in one list in visit order.
  /// </summary>
  private void CollectPrimaryKey(QualifiedName pTable, ItemList2<SqlNode> pPrimaryKey, PlanBuilder pInstalledProviders)
  {
    if (StringHelper2.IsSimpleColumn(pTable))
    {
      var providerColumns = pInstalledProviders.GetEnvironment().GetIndexes(pTable.GetCatalog(), pTable.GetSchema(), pTable.GetName());
      bool primaryKeyFound = false;
      foreach (ConnectionSettings5 column in providerColumns)
      {
        if (column.AllowBatch())
        {
          pPrimaryKey.Add(new ColumnExpression(pTable, column.GetPassword()));
          primaryKeyFound = true;
        }//if (column.AllowBatch())//
      }//foreach//
      if (!primaryKeyFound)
      {
        throw new Exception("Primary key not found in '" + pTable.GetName() + "' " +
          "in order to calculate a self-join query.");
      }//if (!primaryKeyFound)//
    }//if (StringHelper2.IsSimpleColumn(pTable))//
    if (pTable.HasCondition())
    {
      CollectPrimaryKey(pTable.GetCondition().g(), pPrimaryKey, pInstalledProviders);
    }//if (pTable.HasCondition())//
    if (pTable.HasParent())
    {
      CollectPrimaryKey(pTable.GetParent(), pPrimaryKey, pInstalledProviders);
    }//if (pTable.HasParent())//
  }//CollectPrimaryKey(QualifiedName pTable, ItemList2<SqlNode> pPrimaryKey, PlanBuilder pInstalledProviders)//

  /// <summary>
  /// All tables share one list, so key order follows pSelfJoinTables and repeated keys are kept.
  /// </summary>
  private ItemList2<SqlNode> CollectPrimaryKeys(ItemList2<QualifiedName> pSelfJoinTables, ItemList2<SqlNode> pPrimaryKey, PlanBuilder pInstalledProviders)
  {
    ItemList2<SqlNode> result = pPrimaryKey;
    foreach (QualifiedName table in pSelfJoinTables)
    {
      CollectPrimaryKey(table, result, pInstalledProviders);
    }//foreach//
    return result;
  }//CollectPrimaryKeys(ItemList2<QualifiedName> pSelfJoinTables, ItemList2<SqlNode> pPrimaryKey, PlanBuilder pInstalledProviders)//

  /// <summary>
  /// For each key column, looks for a sort column with the same q() text, ignoring case, on the
  /// same table alias, or with both unqualified. If there is none, a uniquified "VSPK" column is
  /// added to both the sort list and the outer schema so that the key passes through the subquery.
  /// The result holds one column per key, qualified by pTableAlias, in key order; the join pairs
  /// keys by this position.
  /// </summary>
  private ItemList2<SqlNode> MapSortColumns(ItemList2<SqlNode> pIntermediate, string pTableAlias, ItemList2<SqlNode> pSortOrder,
    ItemList2<SqlNode> pSchema
    )
  {
    var providerTable = new ConnectionProperties<QualifiedName, QualifiedName>();
    ItemList2<SqlNode> result = new ItemList2<SqlNode>();

    foreach (SqlNode providerCol in pIntermediate)
    {
      var providerTable1 = providerCol.Gk();
      var schemaTable = providerTable.j(providerTable1);
      if (schemaTable == null)
      {
        schemaTable = QualifiedName.Begin(pTableAlias).U();
        providerTable.I(providerTable1, schemaTable);
      }//if (schemaTable == null)//
      SqlNode sortOrderCol = null;
      foreach (SqlNode col in pSortOrder)
      {
        if (
          col is ColumnExpression &&
          StringHelper2.EqualsIgnoreCase(col.q(), providerCol.q())
          )
        {
          var colTable = col.Gk();
          var providerColTable = providerCol.Gk();
          if ((colTable != null && providerColTable != null &&
              StringHelper2.EqualsIgnoreCase(colTable.GetAlias(), providerColTable.GetAlias())) ||
            (colTable == null && providerColTable == null)
            )
          {
            sortOrderCol = col;
            break;
          }//if (same table)//
        }//if (col is ColumnExpression)//
      }//foreach//
      if (sortOrderCol == null)
      {
        sortOrderCol = new ColumnExpression(providerTable1, providerCol.q(), CreateFor.Uniquify("VSPK"));
        pSortOrder.Add(sortOrderCol);
        pSchema.Add(sortOrderCol);
      }//if (sortOrderCol == null)//
      var schemaCol = new ColumnExpression(schemaTable, sortOrderCol.l());
      result.Add(schemaCol);
    }//foreach//

    return result;
  }//MapSortColumns(ItemList2<SqlNode> pIntermediate, string pTableAlias, ItemList2<SqlNode> pSortOrder,//

  /// <summary>
  /// Returns null, leaving the query as it is, unless the target is an IndexedNodeGroup with
  /// exactly one DerivedTable child. It also returns null when every sort column fits in one group.
  /// </summary>
  protected override SelectStatement FindFunction(IScopeContext pQueryProcessor)
  {
    // check: result is the window function
    ColumnSchemaRow topLevelNode = pQueryProcessor.ww().GetTarget().GetNode();

    var operands = (topLevelNode is IndexedNodeGroup) ? ((IndexedNodeGroup)topLevelNode).GetChildren() : null;
    if ((operands == null) || (operands.Length() != 1) ||
      !(operands.GetAt(0) is DerivedTable)
      )
    {
      return null;
    }//if//
    DerivedTable windowFunction = (DerivedTable)operands.GetAt(0);
    var sortOrder = windowFunction.Ga();
    // Limit on sort columns per group. For example, 7 columns with a limit of 3 give groups of 3,
    // 3 and 1, with aliases ending 0, 3 and 6.
    int maxSortValues = ((IndexedNodeGroup)topLevelNode).GetIndex();

    // ignore star qualifier
    bool useWildcard =
      planBuilder.GetFactory().oW();
    // When the factory's oW() is true, no original binding is looked up and each group's source
    // gets p(null).
    var originalResultSet = useWildcard ? null : pQueryProcessor.GetBinding(windowFunction.GX());
    var preservedArgs = windowFunction.E();

    var aliasesMapping = new ConnectionProperties<string, string>();
    var aliases = new RecordList2<ItemList2<SqlNode>>();
    //
    // Create map alias with sort order
    var sortValuesGroup = new RecordList2<string>();
    var currentSortValues = new ItemList2<SqlNode>();
    aliases.Add(currentSortValues);
    var alias = GetSliceAlias(0);
    sortValuesGroup.Add(alias);
    for (int orderIndex = 0; orderIndex < sortOrder.GetCount(); ++orderIndex)
    {
      var providerCol = sortOrder.GetAt(orderIndex);
      var aliasedTableName = alias +
        (providerCol.Gk() ?? windowFunction.GX()).GetAlias();
      aliasesMapping.I(aliasedTableName,
        (providerCol.Gk() ?? windowFunction.GX()).GetAlias());
      currentSortValues.Add(providerCol);
      // The last-column check comes before the group-size check, so no empty group is opened after
      // the final column. For example, 6 columns with a limit of 3 give exactly two groups.
      if (orderIndex + 1 == sortOrder.GetCount())
      {
        // it was the last column so slicing is not required
        if (aliases.Length() == 1)
        {
          QueryExecModel.m((EvdeFenStatement)pQueryProcessor).ReportNamed("Slicing is not required", TraceLevel.Warning);
          return null;
        }//if (aliases.Length() == 1)//
        else
        {
          break;
        }//if (aliases.Length() == 1)//
      }//if (orderIndex + 1 == sortOrder.GetCount())//
      //
      if (currentSortValues.GetCount() == maxSortValues)
      {
        currentSortValues = new ItemList2<SqlNode>();
        aliases.Add(currentSortValues);
        alias = GetSliceAlias(orderIndex + 1);
        sortValuesGroup.Add(alias);
      }//if (currentSortValues.GetCount() == maxSortValues)//
    }//for (orderIndex)//

    //
    // Produce self-join query
    var lastSchemaTables = CollectPrimaryKeys(windowFunction.r(), new ItemList2<SqlNode>(),
      this.planBuilder);

    QualifiedName subquery = null;
    ItemList2<SqlNode> lastSortValues = null;
    //
    // Source result set
    var source = new DerivedTable(((ColumnSchemaRow)windowFunction).d());
    // The outer result wraps a DerivedTable whose operand list holds a single WildcardSource;
    // MapSortColumns appends missing keys to its select list through GetSourceList.
    var windowFunctionOperands = new ItemList2<SqlNode>();
    windowFunctionOperands.Add(new WildcardSource());
    source.ac(windowFunctionOperands);
    var sourceResultSet = new AliasScope(source, false, AliasScope.AliasMode.Default );

    // Groups are built last to first. The last group becomes the innermost subquery, and each
    // earlier group becomes a NESTED_QUERY inner-joined to the one built before it, so aliases
    // ending 0, 3 and 6 nest as 0 joined to (3 joined to 6).
    for (var sortValuesOrdinal = aliases.Length() - 1; sortValuesOrdinal >= 0; --sortValuesOrdinal)
    {
      var sortValues = aliases.GetAt(sortValuesOrdinal);
      var subqueryAlias = sortValuesGroup.GetAt(sortValuesOrdinal);

      var sourceToGroup = (DerivedTable)windowFunction.Gh();
      if (useWildcard)
      {
        sourceToGroup.p(null);
      }//if (useWildcard)//
      DerivedTable sourceToJoin = new AliasScope(sourceToGroup, false, AliasScope.AliasMode.Default );
      // Each group's subquery lists only that group's sort columns.
      sourceToJoin.ac(sortValues);


      if (originalResultSet != null)
      {
        sourceToJoin = CreateFor.Derive(sourceToJoin, "NESTED_QUERY", originalResultSet);
      }//if (originalResultSet != null)//

      if (sortValuesOrdinal == aliases.Length() - 1)
      {
        // Each group maps keys in the same order and with its own alias, which lets the next
        // earlier group join to it by position.
        lastSortValues = MapSortColumns(lastSchemaTables, subqueryAlias, sortValues,
          sourceResultSet.GetSourceList()
          );
        subquery = QualifiedName.BeginNestedQuery(sourceToJoin).U(subqueryAlias).tV();
      }//if (sortValuesOrdinal == aliases.Length() - 1)//
      else
      {
        var currentTables = MapSortColumns(lastSchemaTables, subqueryAlias, sortValues,
          sourceResultSet.GetSourceList()
          );

        Predicate joinCondition = null;
        // Pairs keys by position into equalities between the current group and the previous one.
        // For example, keys k1, k2 and k3 give (k3 = k3' AND (k2 = k2' AND k1 = k1')); a single
        // key gives a lone equality.
        for (var orderTablesOrdinal = 0; orderTablesOrdinal < lastSortValues.GetCount();
          ++orderTablesOrdinal
          )
        {
          var newLeftSchemaColumn = lastSortValues.GetAt(orderTablesOrdinal);
          var newRightSchemaColumn = currentTables.GetAt(orderTablesOrdinal);
          var joinColumns = new ComparePredicate(newRightSchemaColumn, ComparisonKind.Equal,
            newLeftSchemaColumn);
          if (orderTablesOrdinal == 0)
          {
            joinCondition = joinColumns;
            if (lastSortValues.GetCount() == 1)
            {
              break;
            }//if (lastSortValues.GetCount() == 1)//
          }//if (orderTablesOrdinal == 0)//
          else
          {
            joinCondition = new BinaryPredicate(joinColumns, CompareOperator.And, joinCondition);
          }//if (orderTablesOrdinal == 0)//
        }//for (var ...//

        var joinTable = new Projection(ColumnKind.InnerJoin, subquery, joinCondition );
        subquery = QualifiedName.BeginWithParts(null, null, "NESTED_QUERY").U(subqueryAlias).o(joinTable).
          E(null).H(sourceToJoin).r(null).F(null).l(null).U();
        // This group's mapped keys become the left side of the join for the next, earlier group.
        lastSortValues = currentTables;

      }//if (sortValuesOrdinal == aliases.Length() - 1)//
    }//for (sortValuesOrdinal)//

    // The outermost subquery becomes the result's source, and p then receives a Gh of the original
    // binding if there is one, or else of the preserved arguments.
    sourceResultSet.yu(subquery);
    if (originalResultSet != null)
    {
      sourceResultSet.p((Expression)originalResultSet.Gh());
    }
    else if (preservedArgs != null)
    {
      sourceResultSet.p((Expression)preservedArgs.Gh());
    }//if (originalResultSet != null)//

    return sourceResultSet;
  }//FindFunction(IScopeContext pQueryProcessor)//

  protected override QueryExecutor3 CreateResult(IFactory pRecordSet, IScopeContext pQueryProcessor, bool pSourceOnly)
  {
    var result = base.CreateResult(pRecordSet, pQueryProcessor, useSourceOnly);
    return result;
  }//CreateResult(IFactory pRecordSet, IScopeContext pQueryProcessor, bool pSourceOnly)//

  /// <summary>
  /// Does nothing when the DisableMergeOptimization setting is true (the default is false), while
  /// tracking, or without a target. Otherwise, and only when the top-level select is an AliasScope,
  /// it registers the g() of each of its joins as an alias.
  /// </summary>
  protected override void OnBuilt(IScopeContext pQueryProcessor, QueryOptions2 pPreprocessor)
  {
    bool disableMergeOptimization = ((IDatabaseEx)pQueryProcessor.we()).GetBoolValue("DisableMergeOptimization", false);
    if (disableMergeOptimization || pPreprocessor.IsTracking() || (pQueryProcessor.ww() == null) ||
      (pQueryProcessor.ww().GetTarget() == null))
    {
      return;
    }
    var topLevelQueryOperand = pQueryProcessor.ww().GetTarget().AsSelect();

    if (!(topLevelQueryOperand is AliasScope))
    {
      return;
    }
      foreach (var join in topLevelQueryOperand.te())
      {
        ((AliasScope)topLevelQueryOperand).RegisterAlias(join.g());
      }//foreach//
  }//OnBuilt(IScopeContext pQueryProcessor, QueryOptions2 pPreprocessor)//
}//sealed class SliceQueryRewriter//

}//namespace//

/*
 * Rewrites parsed SELECT statements so that star columns become explicit per-table column lists,
 * builds a comma-separated list of referencable column names, and manages auxiliary BulkRows
 * tables by running SQL text against one of two databases. SqlQueryRewriter has two routes:
 * RewriteQuery takes table-to-column lists from an open result cursor through BuildAliasMap, while
 * RewriteStatement and RewriteWithAliases walk the FROM tables through RewriteSource and
 * ExpandTableRef using a column map from the caller or the context. RequiresRewrite and its
 * helpers decide up front whether anything is rebuilt, and input that needs no change comes back
 * as the same object. BulkRowsTable turns a name into a database and table pair, then builds
 * SELECT, INSERT, CREATE TABLE and DROP TABLE text with names quoted for that database.
 */
namespace DataProvider
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Transactions;

  /// <summary>
  /// Stateless; every member is static, so the rewrite state lives only in the dictionaries and
  /// lists passed between the methods.
  /// </summary>
  internal sealed class SqlQueryRewriter
  {
    //Takes a parsed statement and does the overall rewrite
    public static CommandText RewriteStatement(CommandText statement, StatementBase context)
    {
      // A null column map makes RewriteSource and ExpandTableRef fall back to
      // context.GetColumnMap() whenever they need table columns.
      CommandText result = RewriteWithAliases(statement, null, context);
      return result;
    }

    /// <summary>
    /// Each test below sets skip, and any failed test falls through to the final return of the
    /// untouched statement. Only a SelectStatement whose stars can be resolved through the
    /// cursor-derived alias map is rebuilt.
    /// </summary>
    public static CommandText RewriteQuery(CommandText statement, IRecordCursor cursor)
    {
	    ItemList<ColumnDefinition> expandedColumns;
	    TypedHashtable<string, ScriptText> aliasMap;
		
	    SourceNode2 source;
      SelectStatement select;
      Collection<ColumnDefinition> columns, newColumns;
      int index;
      ColumnDefinition column;
	    TableRef table;
      string key;
      ScriptText tableColumns;
      int position;
      ColumnDefinition candidate;
      string tableKey;
      ColumnInfo firstColumn;
      CommandText result;
	    // When statement.T() is null nothing is read from the cursor and the statement is returned
	    // as it is.
	    bool skip = ((statement.T() == null));
	    if (!skip)
	    {
		    //If there is no FROM then we return the object so as not to err

		    // build rewrite dictionary
		    expandedColumns = new ItemList<ColumnDefinition>();
		    // Builds the alias map before RequiresRewrite is checked, and fills expandedColumns as
		    // a side effect. That list holds the select's columns with every unqualified star
		    // already split into one qualified star per FROM table, and the unqualified-star
		    // branch below depends on it.
		    aliasMap = BuildAliasMap(statement.T(), cursor, expandedColumns);
		    skip = ((statement.T() == null || !(RequiresRewrite(statement.T()))));
		    if (!skip)
		    {
			    source = statement.T();
			    // Only a SelectStatement has a column list to rebuild; other source nodes are
			    // returned unchanged.
			    skip = (!(source is SelectStatement));
			    if (!skip)
			    {	//see if we need to expand any '*' items
				    select = ((SelectStatement)source);
				    columns = select.it();
				    newColumns = new Collection<ColumnDefinition>();
				    //handle any stars
				    for (index = 0; index < columns.B(); index++)
				    {
					    column = columns.X(index);
					    // Columns that are not stars are copied into newColumns in their original
					    // position.
					    skip = (!(column is WildcardColumn));
					    if (!skip)
					    {
						    table = column.iJ();
						    skip = ((table == null));
						    if (!skip)
						    {
							    // A qualified star is looked up by the NameUtil.qd form of its
							    // table's Y() name; when the alias map has no such key, the star
							    // adds no columns at all.
							    key = NameUtil.qd(table.Y());
							    skip = (!aliasMap.ContainsKey(key));
							    if (!skip)
							    {
								    tableColumns = aliasMap.Lookup(key);
                    for (position = 0; position < tableColumns.s(); position++)
                    {
                      // Each column found for the table becomes a SourceMapping that is bound to
                      // the star's own table reference, so the alias written in the query is kept.
                      newColumns.Add(new SourceMapping(table, tableColumns.p(position)));
                    }
							    }
						    }
						    else
						    {
							    // An unqualified star is replaced by the columns of every star in
							    // expandedColumns, in that list's order, which follows the FROM
							    // clause and its joins.
							    using (Cursor<ColumnDefinition> items = expandedColumns.u())
							    {
								    while (items.MoveNext())
								    {
									    candidate = items.Current;
									    skip = (!(candidate is WildcardColumn));
									    if (!skip)
									    {
										    skip = ((candidate.iJ() == null));
										    if (!skip)
										    {
											    // Lower-cased to match BuildAliasMap, which stores
											    // its keys with ToLower.
											    tableKey = candidate.iJ().Y().ToLower();
											    // A table missing from the map yields an empty
											    // ScriptText, so the loop below adds nothing for it.
											    tableColumns = (aliasMap.ContainsKey(tableKey)) ? aliasMap.Lookup(tableKey) : new ScriptText();
											    skip = ((tableColumns.s() == 0));
											    if (!skip)
											    {
												    firstColumn = tableColumns.v(0);
												    // The table reference for the mapped columns is
												    // rebuilt from the first result column's metadata;
												    // with zero columns it is left as it was, but
												    // nothing is then added.
												    table = new TableRef(firstColumn.T(), firstColumn.l(), firstColumn.I(), firstColumn.G());
											    }

			                        for (position = 0; position < tableColumns.s(); position++)
			                        {
				                        newColumns.Add(new SourceMapping(table, tableColumns.p(position)));
			                        }
										    }
									    }
								    }
							    }
						    }
					    }
					    else
					    {
						    newColumns.Add(column);
					    }
				    }

				    // create new from clause for object
				    result = new CommandText(statement.q(), new SelectStatement(newColumns, select.G(), select.iP(), select.ih(), select.dF(), select.dV(), select.D(), select.v(), select.iZ(), select.p(), select.W(), select.E(), select.r()), statement.E());
				    return result;
			    }
		    }
	    }
	
	    return statement;
    }

    /// <summary>
    /// columnMap may be null, in which case the context supplies it further down. The same
    /// statement object is returned when no rewrite is needed.
    /// </summary>
    public static CommandText RewriteWithAliases(CommandText statement, TypedHashtable<string, ScriptText> columnMap, StatementBase context)
    {
	    SourceNode2 source;
	    CommandText result;
	    
	    bool skip = ((statement.T() == null || !(RequiresRewrite(statement.T()))));
	    if (!skip)
	    {
		    source = RewriteSource(statement.T(), columnMap, context);

		    result = new CommandText(statement.q(), source, statement.E());

		    return result;
	    }

	    return statement;
    }

    //Subroutines:
    //Routine to determine if a rewrite is necessary
    private static bool RequiresRewrite(SourceNode2 source)
    {
      // Returns true at once when source.K() is true; otherwise it checks the table chain from
      // source.ic() and then the join from source.iP(), stopping at the first true result.
      bool required = false;
	    bool check = (!source.K());
	    if (!check)
	    {
		    required = true;
	    }
	    else
	    {
		    required = HasNestedRewrite(source.ic());
        check = required;
		    if (!check)
		    {
			    required = JoinNeedsRewrite(source.iP());
		    }
	    }

      return required;
    }

    /// <summary>
    /// Recursive check over a table reference: a table whose H() is true is tested through its
    /// nested source o(), and then the join chain is followed through C().l() until one entry needs
    /// a rewrite. A null table gives false.
    /// </summary>
    private static bool HasNestedRewrite(TableRef table)
    {
	    bool required = false;
	    TableRef next;
	    bool check = ((table != null));
	    if (check)
	    {
		    check = (!table.H());
		    if (!check)
		    {
			    required = RequiresRewrite(table.o());
        }
		    // The chain is walked only when the table itself did not already require a rewrite.
		    if (!required)
		    {
			    while (table.B())
			    {
				    next = table.C().l();
				    required = HasNestedRewrite(next);
				    check = required;
				    if (check)
				    {
					    break;
				    }
				    table = next;
			    }
		    }
	    }

	    return required;
    }
    /// <summary>
    /// Inner joins are tested through q() and outer joins through l(); any other join type,
    /// including null, gives false.
    /// </summary>
    private static bool JoinNeedsRewrite(JoinBase join)
    {
	    bool required = false;
	    InnerJoin inner;
	    OuterJoin outer;
	    bool result;

	    bool check = (join is InnerJoin);
	    if (check)
	    {
		    inner = ((InnerJoin)join);
        required = RequiresRewrite(inner.q());
	    }
	    else
	    {
        check = (join is OuterJoin);
        if (check)
		    {
			    outer = ((OuterJoin)join);
			    required = RequiresRewrite(outer.l());
		    }
	    }
    
      result = required;
      return result;
    }
    
    /// <summary>
    /// Returns the possibly rebuilt table reference and records, for each table it reaches, the
    /// mapped columns in expansions and the key in order. Order keeps the sequence in which tables
    /// were added, so an unqualified star expands in FROM order.
    /// </summary>
    private static TableRef ExpandTableRef(TableRef table, TypedHashtable<string, ScriptText> columnMap, StatementBase context, TypedHashtable<string, Collection<ColumnDefinition>> expansions, ItemList<string> order)
    {
    	TableRef result = table;
      SourceNode2 subquery;
      string key;
      Collection<ColumnDefinition> mapped;
      TableRef parent;
      string tableName;
      ScriptText tableColumns;
      int index;
      string columnTable;
      SourceMapping mapping;
      JoinClause join;
      TableRef joinedTable;
      TypedHashtable<string, Collection<ColumnDefinition>> joinExpansions;
      ItemList<string> joinOrder;
      TableRef expandedTable;
      string name;
      Collection<ColumnDefinition> joinedColumns;
    	
      // A table whose H() is true wraps a subquery; the subquery is rewritten first, so its own
      // stars are already expanded when its columns are read.
      bool plain = (!table.H());
      if (!plain)
      {
	      subquery = table.o();
	      subquery = RewriteSource(subquery, columnMap, context);
        key = NameUtil.qd(table.M());
	      mapped = new Collection<ColumnDefinition>();
	      using (Enumerator2<ColumnDefinition> items = subquery.it().K())
	      {
		      while (items.MoveNext())
		      {
			      // Each subquery output column is re-qualified with this table reference's M()
			      // name, using a new TableRef for every column.
			      parent = new TableRef(result.M());
			      mapped.Add(new SourceMapping(parent, items.Current.W()));
		      }
	      }
	      order.Add(key);
        expansions.Replace(key, mapped);
	      // The rebuilt reference carries the rewritten subquery; all its other parts are copied
	      // from the original.
	      result = new TableRef(table.D(), table.q(), table.A(), table.M(), table.C(), table.u(), subquery, table.I());
      }
      else
      {
        // When T() is true only the nested reference u() is expanded, to collect its columns; the
        // returned reference is discarded and result stays as the original table.
        if (table.T())
        {
	        ExpandTableRef(table.u(), columnMap, context, expansions, order);
        }
        else
        {
	        // A plain table is looked up in the column map by the NameUtil.qd form of its A()
	        // name.
	        tableName = NameUtil.qd(table.A());
	        if (null == columnMap)
	        {
		        if (context != null)
		        {
			        columnMap = context.GetColumnMap();
		        }
	        }
	        // Tables missing from the map get no expansion entry, so a star naming them later
	        // yields no columns.
	        if (columnMap != null && columnMap.ContainsKey(tableName))
	        {
		        tableColumns = columnMap.Lookup(tableName);

		        //prepare a new column name collection
		        mapped = new Collection<ColumnDefinition>();
            for (index = 0; index < tableColumns.s(); index++)
		        {
			        // The qualifier for each column comes from its InternalTableName property.
			        // When NameUtil.qp reports it unusable, tableColumns.I(index) is used instead;
			        // when it matches the table name, the table name's own spelling is used.
			        columnTable = tableColumns.VO(index, "InternalTableName");
              if (NameUtil.TF(tableColumns.VO(index, "IsPseudoColumn"), "true"))
              {
	              continue;	//ignore pseudo-columns in Star-Expansion!
              }

              if (NameUtil.qp(columnTable))
              {
                columnTable = tableColumns.I(index);
              }
              if (NameUtil.TF(columnTable, tableName))
              {
	              columnTable = tableName;
              }

              //If there was an AS short name, then we name each column with the short name.
			        if (table.X())
			        {
				        columnTable = table.M();
			        }

              // Each kept column becomes a SourceMapping whose table reference holds only the
              // chosen qualifier.
              mapping = new SourceMapping(new TableRef(columnTable), tableColumns.p(index));
              mapped.Add(mapping);
		        }

		        // Stored under the M() name rather than the A() name used for the map lookup, so
		        // that stars qualified by that name can find the entry.
		        order.Add(NameUtil.qd(table.M()));
		        expansions.Replace(NameUtil.qd(table.M()), mapped);
	        }
        }
      }

      // A joined table is expanded into its own dictionaries and then merged in join order. A name
      // that is already present keeps its first entry and is not added to order again.
      if (table.B())
	    {
		    join = table.C();
        joinedTable = join.l();
		    joinExpansions = new TypedHashtable<string, Collection<ColumnDefinition>>();
		    joinOrder = new ItemList<string>();
		    expandedTable = ExpandTableRef(joinedTable, columnMap, context, joinExpansions, joinOrder);
		    join = new JoinClause(join.B(), expandedTable, join.v(), join.T(), join.Y());
		    // Rebuilt from result instead of table, so a subquery rewritten above is kept together
		    // with the new join.
		    result = new TableRef(result.D(), result.q(), result.A(), result.M(), join, result.u(), result.o(), result.I());
		    if (joinExpansions.ItemCount() > 0)
        {
	        using (Cursor<string> names = joinOrder.u())
	        {
		        while (names.MoveNext())
		        {
			        name = names.Current;
			        joinedColumns = joinExpansions.Lookup(name);
			        if (!expansions.ContainsKey(name))
			        {
				        expansions.Replace(name, joinedColumns);
				        order.Add(name);
			        }
		        }
	        }
        }
      }

      return result;
    }
    
    /// <summary>
    /// A SelectStatement gets its FROM tables, its star columns and its join subsource rewritten. A
    /// BinaryExpression gets both operands rewritten. Any other node, or one that RequiresRewrite
    /// rejects, is returned unchanged.
    /// </summary>
    private static SourceNode2 RewriteSource(SourceNode2 source, TypedHashtable<string, ScriptText> columnMap, StatementBase context)
    {
	    SelectStatement select;
	    Collection<ColumnDefinition> columns;
	    JoinBase primaryJoin, join;
	    Collection<FilterNode> filters;
	    Collection<TableSource> sources;
	    Collection<TableRef> tables;
	    Collection<BindingExpression> bindings;
	    bool flag;
	    TableSource firstSource, secondSource;
	    Collection<ColumnDefinition> newColumns;
	    Collection<TableRef> newTables;
	    TypedHashtable<string, Collection<ColumnDefinition>> expansions;
	    ItemList<string> order;
	    TableRef expandedTable;
	    BinaryExpression expression;
	    SourceNode2 result, left, right;
	    BinaryExpression combined;

	    bool rewrite = ((source is SelectStatement && RequiresRewrite(source)));
	    if (rewrite)
	    {
		    select = ((SelectStatement)source);
		    columns = select.it();
		    primaryJoin = select.G();
		    join = select.iP();
		    filters = select.ih();
		    sources = select.dF();
		    tables = select.D();
		    bindings = select.v();
		    flag = select.iZ();
		    firstSource = select.p();
		    secondSource = select.W();

		    newColumns = new Collection<ColumnDefinition>();
		    newTables = new Collection<TableRef>();
		    expansions = new TypedHashtable<string, Collection<ColumnDefinition>>();
		    order = new ItemList<string>();

        if (columnMap == null)
		    {
			    if (context != null)
			    {
				    columnMap = context.GetColumnMap();
			    }
		    }
		    // A missing map or a map with at most one entry leaves the select unchanged even
		    // though a rewrite was requested; for example, a map with the single key "orders"
		    // returns the source itself.
		    if (columnMap == null || columnMap.ItemCount() <= 1)
		    {
			    result = source;
		    }
		    else
		    {
			    // Every FROM table is expanded before any star is processed, so expansions and
			    // order are complete when the columns are rebuilt.
			    using (Enumerator2<TableRef> items = tables.K())
			    {
				    while (items.MoveNext())
				    {
					    expandedTable = ExpandTableRef(items.Current, columnMap, context, expansions, order);
					    newTables.Add(expandedTable);
				    }
			    }
			    for (int index = 0; index < columns.B(); index++)
			    {
				    ColumnDefinition column = columns.X(index);
				    if (!(column is WildcardColumn))
				    {
					    newColumns.Add(column);
				    }
				    else
				    {
					    TableRef qualifier = column.iJ();
					    if (!(qualifier == null))
					    {
						    // A qualified star is looked up by its qualifier's M() name, and then
						    // through source.Rm when the first key is missing. If neither key is
						    // found, the star contributes no columns.
						    string key = NameUtil.qd(qualifier.M());
						    if (!expansions.ContainsKey(key))
						    {	//try again with the leafname
							    key = NameUtil.qd(source.Rm(key).M());
						    }
						    if (expansions.ContainsKey(key))
						    {
                  Collection<ColumnDefinition> tableColumns = expansions.Lookup(key);
                  using (Enumerator2<ColumnDefinition> mapped = tableColumns.K())
                  {
                    while (mapped.MoveNext())
                    {
									    newColumns.Add(mapped.Current);
								    }
							    }
						    }
					    }
					    else
					    {
						    // An unqualified star takes the mapped columns of every recorded table
						    // in order. For example, FROM a JOIN b with a mapped to x, y and b
						    // mapped to z gives a.x, a.y, b.z.
						    if (expansions.ItemCount() > 0)
						    {
							    using (Cursor<string> names = order.u())
							    {
								    while (names.MoveNext())
								    {
                      Collection<ColumnDefinition> tableColumns = expansions.Lookup(names.Current);
                      using (Enumerator2<ColumnDefinition> mapped = tableColumns.K())
                      {
                        while (mapped.MoveNext())
                        {
										      newColumns.Add(mapped.Current);
									      }
								      }
							      }
							    }
						    }
					    }
				    }
			    }
			    // The join subsource goes through the same rewrite; an outer join keeps its ih(),
			    // s() and dU() parts.
			    if (join is InnerJoin)
			    {
				    InnerJoin inner = ((InnerJoin)join);
				    join = new InnerJoin(RewriteSource(inner.q(), columnMap, context));
			    }
			    else
			    {
				    if (join is OuterJoin)
				    {
					    OuterJoin outer = ((OuterJoin)join);
					    join = new OuterJoin(outer.ih(), RewriteSource(outer.l(), columnMap, context), outer.s(), outer.dU());
				    }
			    }

			    // Only the columns, the join and the FROM tables are replaced; all other parts of
			    // the select are passed through.
			    result = new SelectStatement(newColumns, primaryJoin, join, filters, sources, select.dV(), newTables, bindings, flag, firstSource, secondSource, source.E(), source.r());
		    }
	    }
	    else
	    {
		    //see if there is an on clause and a local projection that needs work
		    rewrite = ((source is BinaryExpression && RequiresRewrite(source)));
		    if (rewrite)
		    {
			    expression = ((BinaryExpression)source);
			    // Both operands are rewritten independently. The new node is built with
			    // expression.r() and then given expression.G() through N and the rewritten right
			    // operand through v.
			    left = RewriteSource(expression.K(), columnMap, context);
			    right = RewriteSource(expression.A(), columnMap, context);
			    combined = new BinaryExpression(left, expression.r());
          combined.N(expression.G());
			    combined.v(right);
			    result = combined;
		    }
		    else
		    {
			    result = source;
		    }
	    }
    
	    return result;
    }
    
    /// <summary>
    /// Works in two passes. The first copies the select's columns into expandedColumns with each
    /// unqualified star split into one star per FROM table. The second matches each star against a
    /// contiguous run of the cursor's result columns and stores that run under the lower-cased
    /// table name.
    /// </summary>
    public static TypedHashtable<string, ScriptText> BuildAliasMap(SourceNode2 source, IRecordCursor cursor, ItemList<ColumnDefinition> expandedColumns)
    {
      TypedHashtable<string, ScriptText> aliasMap = new TypedHashtable<string, ScriptText>();

		    if (source == null)
		    {
          return aliasMap;
      }
      // When source.K() is false the map stays empty and expandedColumns is not filled, so
      // RewriteQuery finds no stars to resolve.
      if (!(source.K()))
      {
		    return aliasMap;
      }

      int start;
      ColumnInfo[] resultColumns;
      WildcardColumn wildcard;
      TableRef qualifier;
      ScriptText tableColumns;
      string tableName;
      int index;
      bool internalMatch;
      ColumnInfo info;
      string columnTable, internalTable;
      TableRef leaf;
      string key;
      bool check;

      // start is the index of the next result column not yet used; a non-star column uses exactly
      // one result column, which is why the else branch at the end only advances start.
      start = 0;
      resultColumns = cursor.GetColumns();
      //Replace an unqualified * with one * per table in the FROM clause
      using (Enumerator2<ColumnDefinition> items = source.it().K())
      {
        while (items.MoveNext())
        {
          ColumnDefinition column = items.Current;
		      check = (!(column is WildcardColumn));
		      if (!check)
		      {
			      wildcard = ((WildcardColumn)column);
			      qualifier = wildcard.iJ();
			      check = ((qualifier != null));
			      if (!check)
			      {
				      // The primary table is cloned first and then each join's table, so the
				      // expanded stars follow FROM order.
				      expandedColumns.Add(new WildcardColumn((TableRef)source.ic().Clone()));
				      check = (!source.l());
				      if (!check)
				      {
					      using (Enumerator2<JoinClause> joins = source.dO().K())
					      {
						      while (joins.MoveNext())
						      {
							      expandedColumns.Add(new WildcardColumn((TableRef)joins.Current.l().Clone()));
						      }
					      }
				      }
			      }
			      else
			      {
			          expandedColumns.Add(wildcard);
			      }
		      }
          else 
		      {
		          expandedColumns.Add(column);
		      }
        }
      }

      using (Cursor<ColumnDefinition> items = expandedColumns.u())
      {
        while (items.MoveNext())
        {
          ColumnDefinition column = items.Current;
			    check = (!(column is WildcardColumn));
			    if (!check)
			    {
			      tableColumns = new ScriptText();
			      tableName = null;
			      internalMatch = false;

			      for (index = start; index < resultColumns.Length; index++)
			      {
				        info = resultColumns[index];
				        columnTable = info.I();
				        internalTable = info.Y("InternalTableName");
				        // A result column with neither a table name nor an internal table name is
				        // skipped and moves start forward, so the first-column test below applies
				        // to the next named column.
				        if (columnTable == null && internalTable == null)
				        {
					        start++;
					        continue;
				        }

                // The first column of a run decides the table. A qualified star must match it
                // either by name or by internal table name, or the run ends empty, and
                // internalMatch records which of the two names the rest of the run is compared
                // with.
                if (index == start)
	      	      {
		              check = (column.iJ() != null);
		              if (check)
		              {
		        		      internalMatch = NamesMatch(column.iJ().A(), internalTable);
		        		      check = (NameUtil.TF(column.iJ().A(), columnTable) || internalMatch);
		        		      if (!check)
		        			      break;
		              }

			            tableName = ((internalMatch) ? internalTable : columnTable);
      		      }
	              else
	              {
		              // Later columns stay in the run only while their table, internal or plain as
		              // decided above, matches the run's table. A second stop test runs on
		              // tableColumns with the column's X() value.
		              if (internalMatch)
		              {
			              columnTable = internalTable;
                  }

			            check = (NamesMatch(tableName, columnTable));
			            if (!check)
				            break;

			            tableColumns.E();
			            check = (tableColumns.K(info.X()));
			            if (check)
				            break;
	              }

	              // The column joins the current star's collection.
	              tableColumns.f(info);
            }
            // to round out the find table code, we want to get the leaf table name!

            leaf = source.Rm(tableName);
            // When source.Rm finds a table for the run's name, its Y() name replaces it as the
            // key. An unusable name stores nothing, and only the first run stored for a key is
            // kept.
            check = ((leaf != null));
            if (check)
            {
              tableName = leaf.Y();
            }
            check = (NameUtil.qp(tableName));
            if (!check)
            {
              key = tableName.ToLower();
              check = (!aliasMap.ContainsKey(key));
              if (check)
              {
                aliasMap.Replace(key, tableColumns);
              }
            }
            
            // The next star resumes at the column that ended this run. For example, result columns
            // a.x, a.y, b.z with stars for a and b: the a run takes x and y, stops at b.z with
            // start at 2, and the b run takes z.
            start = index;
          }
          else
          {
	          start++;
          }
        }
      }
    
      return aliasMap;
    }

    /// <summary>
    /// A null first name matches only a null second name; otherwise the comparison is left to
    /// ColumnDefinitionBuilder.W.
    /// </summary>
    private static bool NamesMatch(string first, string second)
    {
      bool result;
      bool isNull = (null == first);
      if (isNull)
      {
        result = (second == first);
      }
      else
      {
	      result = ColumnDefinitionBuilder.W(first, second);
      }
      return result;
    }
  }
}
namespace DataProvider
{
	using System;
	using System.Data.SqlTypes;

  /// <summary>
  /// Holds no state; each call builds its list from scratch.
  /// </summary>
  internal class ColumnListBuilder
  {
	    //If we are parsing SQL that will be used by a DataSet or for a DataTable operation,
	    //we need to normalize the output to fit the DataSet/DataTable schema. 
	    //Essentially, we want to reduce the result set to only the referencable columns.
	    public string BuildColumnList(CacheScope statement)
	    {
		    TextBuilder builder = new TextBuilder(200);
		    QueryNode2 query;
		    ColumnDefinition column;
		    bool skip;
		    BindingExpression binding;
		    string result;
		    // Input that is not a QueryNode2 gives an empty string.
		    bool check = (statement is QueryNode2);
		    if (check)
		    {
			    query = ((QueryNode2)statement);
			    using (Enumerator2<ColumnDefinition> columns = query.it().K())
			    {
				    while (columns.MoveNext())
				    {
					    column = columns.Current;
					    skip = false;
					    check = column.iw();
					    if (check)
					    {
						    skip = true;	//skip '*' columns we wouldn't have asked for these
					    }
					    else
					    {
						    // A column for which ib() is true is also skipped when its
						    // BindingExpression has a non-null D() value.
						    check = column.ib();
						    if (check)
						    {
							    binding = (BindingExpression)column.@in();
							    check = (binding != null && binding.D() != null);
							    if (check)
							    {
							        skip = true; //skip internal string columns
							    }
						    }
					    }

					    check = !(skip);
					    if (check)
					    {
						    // The comma is written only after the first kept name, so kept columns
						    // a and b give "a,b" with no spaces.
						    check = builder.f() > 0;
						    if (check)
						    {
							    builder.tx(",");
						    }
						    builder.tx(column.A());
					    }
				    }
			    }
		    }
    
		    result = builder.ToString();
		    return result;
    }
  }
}
namespace DataProvider
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlTypes;
	using System.Transactions;
	
  /// <summary>
  /// Base for readers that produce the value of one column for one row over a MongoConnection.
  /// </summary>
  internal abstract class ColumnValueReader : ReaderBase
  {
    public abstract ColumnValue ReadColumnValue(MongoConnection connection, ColumnInfo column, IPropertyBag row);
  }
}
namespace DataProvider
{
  using System;
  using System.Data;

	/// <summary>
	/// Reads and writes BulkRows tables in the session database or the cache database of the
	/// connection's cache. Each call resolves its name again, so no table state is kept between
	/// calls.
	/// </summary>
	internal class BulkRowsTable
	{
		/// <summary>
		/// Both databases are taken once in the constructor from connection.GetCacheDatabase();
		/// ResolveTarget chooses between them for each call.
		/// </summary>
		private Database sessionDatabase;
		private Database cacheDatabase;
		private MongoConnection connection;

		public BulkRowsTable(MongoConnection connection)
		{
			this.connection = connection;
			DatabaseCache cache = connection.GetCacheDatabase();
			sessionDatabase = cache.GetSessionDatabase();
			cacheDatabase = cache.cacheDatabase;
		}

		/// <summary>
		/// Returns every row as a property bag keyed by column name, with each value fetched
		/// through GetTypedValue(index, 16) and cast to string. The reader is closed in the finally
		/// block even when reading fails.
		/// </summary>
		public IPropertyBag[] SelectRows(string name)
		{
      this.connection.Log("Query data from BulkRows table:" + name, 3);
			BulkRowsTable.TableTarget target = ResolveTarget(name);

			TextBuilder sql = new TextBuilder();
			sql.tx("SELECT * FROM ");
			sql.tx(QuoteName(target, target.table));
			
			CommandRequest request = new CommandRequest(CommandText.r(sql.ToString()), 1);
			IRecordCursor reader = target.database.n(request, null, 0);
      ItemList<IPropertyBag> rows;
      ColumnInfo[] columns;
      IPropertyBag row;
			int index;
			ColumnInfo column;
			string columnName, value;
			IPropertyBag[] result;
			bool check;

			try
			{
				rows = new ItemList<IPropertyBag>();
				columns = reader.GetColumns();

				while (reader.MoveNext())
				{
					row = RowFactory.C();

					for (index = 0; index < columns.Length; index++)
					{
						column = columns[index];
						columnName = column.X();

						try
						{
							value = (string) reader.GetTypedValue(index, 16);

							check = (null == value);
							if (check)
							{
								// A null value is stored under the key "null:" plus the column
								// name with an empty string, so a null stays distinct from an
								// empty value.
								row.at("null:" + columnName, "");
							}
							else
							{
								row.ac(columnName, value);
							}
						}
						catch (MissingColumnException)
						{
						}
					}
					rows.Add(row);
				}

				result = rows.o();
			}
			finally
			{
				check = (reader != null);
				if (check)
				{
					reader.Close();
				}
			}

			return result;
		}
    		
		public void InsertRow(string name, IPropertyBag row)
		{
      this.connection.Log("Insert data to BulkRows table:" + name, 3);
			BulkRowsTable.TableTarget target = ResolveTarget(name);
			ColumnInfo[] columns;

			
			System.Exception error;
			try
			{
				// The column list is read from the target database itself; any failure is rethrown
				// as a DataAccessException, and an empty list raises a cache error.
				columns = target.database.x(null, null, target.table);
			}
			catch (System.Exception ex)
			{
				error = ex;
				throw new DataAccessException("", ErrorMessages2.Y(error));
			}


			if (columns == null || columns.Length <= 0)
			{
				throw CacheErrors.W("", "Unable to retrieve columns for table [{0}].", new object[0]);
			}

      TextBuilder columnList;
      TextBuilder valueList;
      QueryParameters parameters;
			ColumnInfo column;
      string columnName, parameterName;
      int dataType;
      object value;
			string sql;
			CommandText statement;
      IRecordCursor reader;

      columnList = new TextBuilder();
      valueList = new TextBuilder();
      parameters = new QueryParameters();

			foreach (ColumnInfo item in columns)
			{
				column = item;

				if (columnList.f() > 0)
				{
					columnList.tx(", ");
					valueList.tx(", ");
				}

				columnName = column.X();
				columnList.tx(QuoteName(target, columnName));

				// Each parameter name comes from parameters.B() before that column's parameter is
				// added, and the same name is written with an "@" prefix into the VALUES list.
				parameterName = string.Concat(parameters.B());
				valueList.tx("@" + parameterName);

				dataType = column.p();

				// The string type override affects only the value conversion; the parameter is
				// still declared with column.p().
				if ("null" == column.N())
				{
					dataType = 16;	//we only wrote strings here
				}
        // The row value for the column is read by name and converted by ConvertValue, so only
        // boolean columns receive a non-string object.
        value = ConvertValue(row.cg(columnName), dataType, 0);

				parameters.Add(new QueryParameter(parameterName, column.p(), value));
			}

			sql = ("INSERT INTO " + QuoteName(target, target.table)) + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
			statement = CommandText.r(sql);
			try
			{
				// The statement and parameters go to BulkInserter.H with the configured
				// DateTimeFormat, which defaults to an ISO-style pattern with milliseconds and
				// offset, and are then executed; any error is logged and rethrown.
				BulkInserter.H(statement, parameters, ProviderBootstrap.Settings.N(ConfigKey.DateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
				reader = target.database.n(new CommandRequest(statement, 1), parameters, -100);
				reader.Close();
			}
			catch (System.Exception ex)
			{
				error = ex;
        this.connection.Log(ErrorMessages2.Y(error), 3);
				throw error;
			}
		}

		public void CreateTable(string name, ColumnInfo[] columns)
		{
      this.connection.Log("Create BulkRows table:" + name, 3);
			BulkRowsTable.TableTarget target = ResolveTarget(name);
      TextBuilder sql;
      int count;
			ColumnInfo column;
			CommandText statement;
      IRecordCursor reader;
      ColumnInfo[] items;
      int index;

      sql = new TextBuilder();
			// The statement has the form CREATE TABLE IF NOT EXISTS name (col type, ...), with
			// each name quoted and each type from FormatType.
			sql.tx("CREATE TABLE IF NOT EXISTS");
			sql.tx(QuoteName(target, target.table)).tx(" ");
			sql.tx("(");

			count = 0;
			items = columns;
			for (index = 0; index < items.Length; index++)
			{
				column = items[index];

				if (count > 0)
				{
					sql.tx(", ");
				}

				sql.tx(QuoteName(target, column.X())).tx(" ");
				sql.tx(FormatType(target, column.bT(), column.p(), column.f(), column.j(), column.v()));
				count++;
			}

			sql.tx(")");
			statement = CommandText.r(sql.ToString());

			try
			{
				// The reader is closed right away, since CREATE returns no rows; failures are
				// logged and rethrown.
				reader = target.database.n(new CommandRequest(statement, 1), null, 0);
				reader.Close();
			}
			catch (System.Exception ex)
			{
				this.connection.Log(ErrorMessages2.Y(ex), 3);
				throw ex;
			}
		}
		
		/// <summary>
		/// Creates LastResultInfo with only the four fixed result columns.
		/// </summary>
		public void CreateResultsTable()
		{
      this.connection.Log("Create BulkRows Results table.", 3);
			CreateTableWithResultColumns(new ColumnInfo[0]);
		}
    
    public void CreateTableWithResultColumns(ColumnInfo[] extraColumns)
    {
      ItemList<ColumnInfo> columns;
	    ColumnInfo column;
			ColumnInfo[] result;
	    bool check;

	    columns = new ItemList<ColumnInfo>();
      // The fixed columns Success, ErrorStatusCode, ErrorMessage and ErrorDescription use data
      // types 3, 11, 16 and 16 with type names Boolean, INTEGER, VARCHAR and VARCHAR; extra
      // columns are appended after them.
      columns.Add(new ColumnInfo(0, null, null, "LastResultInfo", "LastResultInfo", "Success", 3, 1, 1, 0, "Boolean", false, false, false, true, false, false, false, null, null, null));
      columns.Add(new ColumnInfo(1, null, null, "LastResultInfo", "LastResultInfo", "ErrorStatusCode", 11, 10, 10, 0, "INTEGER", false, false, false, true, false, false, false, null, null, null));
      columns.Add(new ColumnInfo(2, null, null, "LastResultInfo", "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
      columns.Add(new ColumnInfo(3, null, null, "LastResultInfo", "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));

      check = (extraColumns != null);
	    if (check)
	    {
		    foreach (ColumnInfo item in extraColumns)
		    {
			    column = item;
			    columns.Add(column);
		    }
      }

      result = columns.M(typeof(ColumnInfo));
      // The name has no '#', so ResolveTarget places the table in the session database.
      CreateTable("LastResultInfo", result);
    }
		/// <summary>
		/// Any exception while reading columns counts as a missing table, as does an empty column
		/// list.
		/// </summary>
		public bool TableExists(string name)
		{
			BulkRowsTable.TableTarget target = ResolveTarget(name);
			try
			{
				ColumnInfo[] columns = target.database.x(null, null, target.table);
				return (columns != null && columns.Length > 0);
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		public void DropTable(string name)
		{
      this.connection.Log("Drop BulkRows table:" + name, 3);
			BulkRowsTable.TableTarget target = ResolveTarget(name);
			string sql;
      
      // There is no IF EXISTS, so dropping a missing table fails, and that failure is logged and
      // rethrown.
      sql = "DROP TABLE " + QuoteName(target, target.table);
			
			try
			{
				IRecordCursor reader = target.database.n(new CommandRequest(CommandText.r(sql), 1), null, 0);
				reader.Close();
			}
			catch (System.Exception ex)
			{
				this.connection.Log(ErrorMessages2.Y(ex), 3);
				throw ex;
			}
		}

		/// <summary>
		/// Nothing is held open between calls, since every reader is closed inside the method that
		/// opened it.
		/// </summary>
		public void Close()
		{
			return;
		}
		
		private BulkRowsTable.TableTarget ResolveTarget(string name)
		{
			// Without a '#' the whole name is the table and the session database is used. With
			// one, the table name and suffix are taken around the last '#', and only a suffix that
			// NameUtil.TE matches with "CACHE" selects the cache database.
			int separator = name.LastIndexOf("#");
			Database database = sessionDatabase;
			string tableName, suffix;
			BulkRowsTable.TableTarget target;
			bool found = (separator > -1);
			if (!found)
			{
				tableName = name;
			}
			else
			{
				tableName = ColumnDefinitionBuilder.W(name, 0, separator);
				suffix = ColumnDefinitionBuilder.E(name, separator + 1);
				found = NameUtil.TE(suffix, "CACHE");
				if (found)
				{
					database = cacheDatabase;
				}
			}

			target = new BulkRowsTable.TableTarget(database, name, tableName);
			return target;
		}

		/// <summary>
		/// A ProviderAdapter quotes with its own rules; any other database gets square brackets, so
		/// Orders becomes [Orders].
		/// </summary>
		private static string QuoteName(BulkRowsTable.TableTarget target, string name) 
		{
			string result;
			
			bool isAdapter = (target.database is ProviderAdapter);
			if (isAdapter)
			{
				result = ((ProviderAdapter)target.database).QuoteIdentifier(name);
			}
			else
			{
				result = "[" + name + "]";
			}

			return result;
		}
		
		/// <summary>
		/// Only a ProviderAdapter maps the type, size, precision and scale to a type name; every
		/// column on any other database is declared TEXT.
		/// </summary>
		private static string FormatType(BulkRowsTable.TableTarget target, bool flag, int dataType, int size, int precision, int scale)
		{
			string result;

      bool isAdapter = (target.database is ProviderAdapter);
			if (isAdapter)
			{
				result = ((ProviderAdapter)target.database).FormatDataType(flag, dataType, size, precision, scale);
			}
			else
			{
				result = "TEXT";
			}

			return result;
		}

    private object ConvertValue(string value, int dataType, int options)
    {
	    object result;
	    bool isTrue;
	    // Only type 3 (boolean) is converted. "1", "y", "yes", "true" and "T" are true, and
	    // everything else, including "0", is false. A null value passes through as null. Every
	    // other type passes through as the original string.
	    bool notBoolean = !(dataType == 3 && value != null);
	    if (!notBoolean)
	    {
		    isTrue = ((value.Equals("1") || ColumnDefinitionBuilder.W(value, "y") || ColumnDefinitionBuilder.W(value, "yes") || ColumnDefinitionBuilder.W(value, "true") || ColumnDefinitionBuilder.W(value, "T")));
		    if (isTrue)
		    {
			    result = true;
		    }
		    else
		    {
			    result = false;
		    }
	    }
      else
      {
        result = value;
      }

      return result;
    }

		/// <summary>
		/// Immutable result of ResolveTarget that pairs the chosen database with the table name
		/// used in the SQL text.
		/// </summary>
		private sealed class TableTarget
		{
		  public readonly Database database;
		  public readonly string rawName;
		  public readonly string table;
			public TableTarget(Database database, string rawName, string table)
			{
			  this.database = database; 
			  this.rawName = rawName;
			  this.table = table;
			}
		}
	}
}

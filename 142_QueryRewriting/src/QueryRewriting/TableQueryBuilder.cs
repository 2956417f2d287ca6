/*
 * Turns a table target's select list, filter, grouping, HAVING and ordering into ServiceNow-style
 * sysparm_ query strings. BuildFieldMaps, or PrepareSelection which calls it, must run first. It
 * fills the column-to-projection map and empties selectedFields and aggregateFields, which
 * AcceptSelectItem then fills item by item. BuildEncodedQuery reads those lists, collects group-by
 * fields again and appends the encoded criteria, order, page size and offset. BuildTableUrl builds
 * the deleted-rows query from sys_updated_on conditions only. While AppendConditionTree walks
 * conditions, it clears the shared useNewQuery flag that decides whether top-level ORs use ^NQ,
 * and it records untranslatable parts in Failures.
 */
namespace QueryRewriting
{
	internal class TableQueryBuilder : QueryBuilderBase
	{
		/// <summary>
		/// Zero or less means no overall cap, and GetPageSize then returns MaxPageSize.
		/// </summary>
		private int pageLimit = 0;

		/// <summary>
		/// Keys of the form stats_&lt;function&gt;[_&lt;column&gt;] mapped to the function's alias,
		/// or else its name; QueryProcessor allows group-by pushdown only when this is non-empty.
		/// </summary>
		public readonly LookupTable<string, string> statsValues = new LookupTable<string, string>();

		private bool pushEmptyValuesAsNull = false;

		private bool replaceInvalidTypes = false;

		private bool replaceInvalidDates = false;

		private bool displayValue = false;

		private bool fullOrderByPushDown = false;

		/// <summary>
		/// Lower-cased column name mapped to its projection, or else its internal name;
		/// AcceptSelectItem removes entries as columns are selected.
		/// </summary>
		private LookupTable<string, string> columnProjections = null;

		private ItemList2<string> selectedFields = null;

		/// <summary>
		/// Aggregate parameter name, such as sysparm_sum_fields or sysparm_count, mapped to the
		/// values emitted for it.
		/// </summary>
		private LookupTable<string, ItemList2<string>> aggregateFields = null;

		private ItemList2<string> groupByFields = null;

		/// <summary>
		/// Starts true and is only ever cleared in this class, by deep or failed comparisons and by
		/// top-level ORs of two plain comparisons.
		/// </summary>
		private bool useNewQuery = true;
		// Constructors
		public TableQueryBuilder(INode node, ITableMeta table)
		{
			Node = node;
			TableMeta = table;
		}

		public override string BuildEncodedQuery()
		{
			LiveTableTarget target;
			CharBuffer query;
			ItemList<IItem> columns;
			string fields;
			DriverEnumerator keys;
			string key;
			CharBuffer having;
			CharBuffer criteria;
			CharBuffer encodedQuery;
			string result;
			target = ((LiveTableTarget)(Node));
			query = new CharBuffer("?");
			columns = target.GetColumns();
			// Field and aggregate parameters are skipped when the only column is a
			// DataSourceOptions item.
			if ( !( (columns.Get(0) is DataSourceOptions ) && columns.Count() == 1 ) )
			{
				// sysparm_fields is sent only while some mapped column is still unselected; if
				// every column was selected the map is empty and the server returns all fields
				// anyway.
				if ( !( (selectedFields.Count() <= 0 ) || (columnProjections.Count() <= 0 ) ) )
				{
					fields = ConnectionStringParser.Join(",", selectedFields);
					// A joined list of 1600 characters or more is dropped rather than sent, so all
					// fields come back.
					if ( !( (fields.Length >= 1600 ) ) )
					{
						query.Append("sysparm_fields=").Append(fields).Append("&");
					}
				}
				keys = ConnectionStringParser.GetKeys(aggregateFields);
				while ( keys.MoveNext() )
				{
					key = (string)keys.GetCurrent();
					// For example SUM(price) and COUNT(x) give
					// "sysparm_sum_fields=price&sysparm_count=true&".
					query.Append(key).Append("=").Append(ConnectionStringParser.Join(",", aggregateFields.Get(key))).Append("&");
				}
			}
			CollectGroupByFields(target);
			if ( !( groupByFields.Count() <= 0 ) )
			{
				query.Append("sysparm_group_by=").Append(ConnectionStringParser.Join(",", groupByFields)).Append("&");
				having = new CharBuffer();
				// HAVING is added only when it translated fully and produced text.
				if ( AppendHavingClause(target, having) && having.Length() > 0 )
				{
					query.Append("sysparm_having=").Append(ConnectionStringParser.UrlEncode(having.ToString())).Append("&");
				}
			}
			criteria = new CharBuffer();
			if ( !( (Node.GetCriteria() == null ) ) )
			{
				AppendConditionTree((Condition)Node.GetCriteria(), criteria, null, false, 0);
			}
			encodedQuery = new CharBuffer();
			encodedQuery.Append(criteria);
			// The order is appended after the criteria; AppendOrderByClause adds the joining ^
			// only when both are non-empty.
			AppendOrderByClause(target, encodedQuery);
			if ( !( encodedQuery.Length() <= 0 ) )
			{
				query.Append("sysparm_query=");
				query.Append(ConnectionStringParser.UrlEncode(encodedQuery.ToString()));
				query.Append("&");
			}
			// The limit is always sent, and the offset only when it parses to a non-zero number;
			// every parameter ends with &, so the result looks like
			// "?sysparm_query=...&sysparm_limit=100&".
			query.Append("sysparm_limit").Append("=").Append(GetPageSize()).Append("&");
			if ( !( ConnectionStringParser.ToInt(Offset,0) == 0 ) )
			{
				query.Append("sysparm_offset").Append("=").Append(Offset).Append("&");
			}
			result = query.ToString();
			return result;
		}

		public string BuildTableUrl(DeletedRowsTarget target, string tableName)
		{
			string query;
			CharBuffer criteria;
			QueryStringBuilder parameters;
			string result;

			// The query starts as tablename=<normalized lower-cased name>, and any translated
			// criteria follow after ^.
			query = "tablename=" + CommandBase.NormalizeSystemName ( ConnectionStringParser.ToLower(tableName), false );
			if ( !( (target.GetCriteria() == null ) ) )
			{
				criteria = new CharBuffer();
				// With updatedOnOnly set, comparisons on any column other than sys_updated_on
				// fail, but under AND a passing sibling is still written.
				AppendConditionTree((Condition)target.GetCriteria(), criteria, null, true, 0);
				if ( !( criteria.Length() <= 0 ) )
				{
					query = string.Concat(query, "^", criteria);
				}
			}
			parameters = new QueryStringBuilder("");
			parameters.AddParam("sysparm_limit", ConnectionStringParser.IntToString(GetPageSize()));
			if ( !( ConnectionStringParser.ToInt(Offset,0) == 0 ) )
			{
				parameters.AddParam("sysparm_offset", ConnectionStringParser.ObjectToString(Offset));
			}
			parameters.AddParam("sysparm_query", query);
			result = parameters.ToString();
			return result;
		}

		public override void PrepareSelection(ItemList<IItem> items)
		{
			// The maps are rebuilt first, so every selection starts from a full projection map and
			// empty field lists.
			BuildFieldMaps();
			base.PrepareSelection(items);
		}

		public void BuildFieldMaps()
		{
			columnProjections = new LookupTable<string, string>();
			foreach ( ColumnDescriptor column in TableMeta.GetColumns() )
			{
				if ( !( ConnectionStringParser.IsNullOrEmpty ( column.GetName() ) ) )
				{
					// The projection property is preferred over the internal name, and the key is
					// lower-cased to match AcceptSelectItem.
					string projection = ConnectionStringParser.Coalesce(column.GetProperty("other:projection"), column.GetProperty("other:internalname"));
					columnProjections.Put( ConnectionStringParser.ToLower( column.GetName() ),  projection );
				}
			}
			selectedFields = new ItemList2<string>();
			aggregateFields = new LookupTable<string, ItemList2<string>>();
		}

		public override bool AcceptSelectItem(IItem item)
		{
			string fieldName;
			if ( item is ColumnRef )
			{
				// Column references are always accepted; only the first selection of a mapped
				// column adds a field, because its map entry is then removed.
				fieldName = ConnectionStringParser.ToLower(item.GetName());
				if ( columnProjections.ContainsKey(fieldName) )
				{
					string projection = columnProjections.Get( fieldName );
					columnProjections.Remove(fieldName);
					if ( !( ConnectionStringParser.IsNullOrEmpty ( projection ) ) )
					{
						fieldName = ConnectionStringParser.ToLower( projection );
					}
					if ( !( selectedFields.Contains(fieldName) ) )
					{
						selectedFields.Add(fieldName);
					}
				}
				return true;
			} else if ( item is FunctionCall )
			{
				FunctionCall function;
				string functionName;
				bool isCount;
				string parameterName;
				ItemList2<string> values;
				string columnName;
				ColumnDescriptor column;
				function = ((FunctionCall)(item));
				functionName = ConnectionStringParser.ToLower(function.GetName());
				isCount = ConnectionStringParser.EqualsIgnoreCase(functionName, "count");
				// SUM becomes sysparm_sum_fields, while COUNT becomes sysparm_count without the
				// _fields suffix.
				parameterName = (("sysparm_" + functionName + (isCount?"":"_fields")));
				if ( !( aggregateFields.ContainsKey(parameterName) ) )
				{
					values = new ItemList2<string>();
					aggregateFields.Put(parameterName, values);
				}
				else
				{
					values = aggregateFields.Get(parameterName);
				}
				if ( !( function.GetArguments().Count() == 1 ) )
				{
					return false;
				}
				if ( function.GetArguments().Get(0) is ColumnRef )
				{
					columnName = ((ColumnRef)(function.GetArguments().Get(0))).GetName();
					// For example SUM(price) AS total stores stats_sum_price -> total; a COUNT key
					// has no column part.
					this.statsValues.Put("stats_" + functionName + (isCount?"":"_" + columnName), ConnectionStringParser.Coalesce(function.GetAlias(), functionName));
					if ( !( values.Contains(columnName) ) )
					{
						// The first COUNT adds "true" (sysparm_count=true); other functions, and
						// later COUNTs, resolve the column through FindColumn and add its name,
						// and a lookup that throws rejects the item.
						if ( !( isCount && values.Count() == 0 ) )
						{
							try
							{
								column = CacheLogger.FindColumn(columnName, TableMeta);
								values.Add(column.GetName());
								return true;
							} catch ( System.Exception ) {
								return false;
							}

						}
						values.Add("true");
						return true;
					}
				}
			}
			return base.AcceptSelectItem(item);
		}

		public int GetPageSize()
		{
			if ( !( pageLimit > 0 ) )
			{
				return MaxPageSize;
			}
			else
			{
				// The remaining rows under the cap bound the page; e.g. limit 250, Offset 200 and
				// MaxPageSize 100 give min(100, 50) = 50.
				return (System.Math.Min(MaxPageSize, (pageLimit - ConnectionStringParser.ToInt(Offset,0))));
			}
		}

		public override bool CanRunQuery(Condition condition, ItemList2<ColumnMapping> mappings, bool flag)
		{
			try
			{
				// A dry run into a scratch buffer that ignores its parameters; Failures and
				// useNewQuery are still updated as in a real build.
				return AppendConditionTree((Condition)Node.GetCriteria(), new CharBuffer(), null, false, 0);
			}
			catch ( AuthenticationException )
			{
				return false;
			}
		}

		/// <summary>
		/// Writes the encoded form of the condition into output and returns true only when the
		/// whole subtree translated. depth counts nested compound levels, and prefix carries a
		/// pending NOT down to the comparisons.
		/// </summary>
		public bool AppendConditionTree(Condition condition, CharBuffer output, string prefix, bool updatedOnOnly, int depth)
		{
			CompoundCondition compound;
			LogicalOperator op;
			CharBuffer left, right;
			bool leftIsCompound, rightIsCompound;
			if ( !( (condition is CompoundCondition ) ) )
			{
				if ( !( (condition is NegatedCondition) ) )
				{
					if ( condition is ComparisonCondition )
					{
						bool appended;
						// A comparison nested more than one compound level down turns ^NQ off for
						// the whole query.
						if ( depth > 1 )
						{
							useNewQuery = false;
						}
						appended = AppendComparison(((ComparisonCondition)(condition)), output, prefix, updatedOnOnly);
						if ( !appended )
						{
							Failures.Add(new ConditionFailure(condition, FailureReason.Unsupported));
							useNewQuery = false;
						}
						return appended;
					}
					else
					{
						return false;
					}
				}
				else
				{
					// The NOT prefix keeps the same depth and is read only by the LIKE conversion
					// in AppendComparison.
					return AppendConditionTree( ((NegatedCondition)(condition)).GetOperand(), output, "NOT", updatedOnOnly, depth);
				}
			}
			compound = ((CompoundCondition)(condition));
			op = compound.GetOperator();
			if ( !( op != LogicalOperator.None ) )
			{
				Failures.Add(new ConditionFailure(compound, FailureReason.Unsupported));
				return false;
			}
			left = new CharBuffer();
			leftIsCompound = ((compound.GetLeft() is CompoundCondition));
			// Depth grows only when a child is itself compound, so plain comparisons stay at their
			// parent's depth.
			bool leftAppended = AppendConditionTree ( ( compound.GetLeft() ),  left,  null,  updatedOnOnly, (leftIsCompound) ? depth + 1 : depth );
			right = new CharBuffer();
			rightIsCompound = ((compound.GetRight() is CompoundCondition));
			bool rightAppended = AppendConditionTree ( ( compound.GetRight() ),  right,  null,  updatedOnOnly, (rightIsCompound) ? depth + 1 : depth );
			if ( leftAppended && (rightAppended) )
			{
				string separator;
				if ( depth == 0 )
				{
					// At the top level, the flag survives only if at least one side is compound;
					// a=1 OR b=2 clears it, while (a=1 AND b=2) OR c=3 keeps it.
					useNewQuery &= (leftIsCompound) ? true : ( rightIsCompound);
				}

				if (op == LogicalOperator.And)
				{
					separator = "^";
				}
				else if ( !( (depth != 0 || !useNewQuery) ) )
				{
					separator = "^NQ";
				}
				else
				{
					separator = "^OR";
				}

				output.Append(left).Append(separator).Append(right);
			}
			else if ( leftAppended && op == LogicalOperator.And )
			{
				output.Append(left);
			}
			else if ( rightAppended && op == LogicalOperator.And )
			{
				output.Append(right);
			}
			else
			{
				Failures.Add(new ConditionFailure(compound, FailureReason.Unsupported));
			}
			return ( leftAppended ) && ( rightAppended );
		}

		private bool AppendComparison(ComparisonCondition comparison, CharBuffer output, string prefix, bool updatedOnOnly)
		{
			Condition left;
			ExecutionMode op;
			Condition right;
			ConditionOperand column, value;
			string operatorText;
			string valueText;
			string dataType;
			string[] likeParts;
			DateClock duration;
			left = comparison.GetLeft();
			op = comparison.GetOperator();
			right = comparison.GetRight();
			// An IS test on a Contains function is handled as a Contains comparison.
			if ( op == ExecutionMode.Is && (left is FunctionCall) && ConnectionStringParser.EqualsIgnoreCase(((FunctionCall)(left)).GetName(), "Contains") )
			{
				op = ExecutionMode.Contains;
			}
			// The operator must be supported, or be IS / IS NOT against the shared null literal,
			// compared by reference.
			if ( !( IsSupportedOperator(op) || ( (op == ExecutionMode.Is || op == ExecutionMode.IsNot) && object.ReferenceEquals(right, Literal.GetNull()) ) ) )
			{
				return false;
			}
			column = new ConditionOperand();
			value = new ConditionOperand();
			if ( !( CacheLogger.BuildOperands(comparison, column, value, TableMeta, op, "other:internalname")) )
			{
				if ( !( ExecutionMode.Contains == op ) )
				{
					return false;
				}
				// The Contains fallback takes the column from the function's first argument and
				// the literal from its second.
				BuildContainsOperands(comparison, column, value, TableMeta);
			}
			if ( updatedOnOnly && !ConnectionStringParser.EqualsIgnoreCase(column.GetColumnName(), "sys_updated_on") )
			{
				return false;
			}
			operatorText = GetOperatorText(op);
			valueText = value.Text;
			dataType = column.Column.GetProperty("other:internaldatatype");
			if ( ExecutionMode.In == op || ExecutionMode.NotIn == op )
			{
				// IN and NOT IN apply only to string, Integer and GUID internal types, with the
				// values comma-joined.
				if ( !( ConnectionStringParser.ContainsIgnoreCase(new string[]{"string", "Integer", "GUID"}, dataType) ) )
				{
					return false;
				}
				valueText = ConnectionStringParser.Join(",", value.GetValues());
			}
			else if ( ExecutionMode.Like == op )
			{
				likeParts = ConvertLikePattern(valueText, operatorText, ConnectionStringParser.EqualsIgnoreCase(prefix, "NOT"));
				if ( likeParts == null )
				{
					return false;
				}
				valueText = likeParts[0];
				operatorText = likeParts[1];
			}
			if ( value.GetValueKind() == CacheLogger.ValueKind.Null )
			{
				if ( !( CanPushNullValue(column) ) )
				{
					return false;
				}
				// Null is sent as EMPTY, but only when the column's type and options allow it.
				valueText = "EMPTY";
			}
			else if ( ConnectionStringParser.EqualsIgnoreCase(dataType, "glide_time") )
			{
				valueText = DateClock.Parse(valueText, true, true).ToUniversal().Format("");
			}
			else if ( ConnectionStringParser.EqualsIgnoreCase(dataType, "glide_duration") )
			{
				// The duration value is parsed as a number, added to 1970-01-01 00:00:00 and
				// written as a UTC date-time.
				duration = DateClock.FromString("1970-01-01 00:00:00", true);
				duration.Add(ConnectionStringParser.ToLong(valueText));
				valueText = duration.ToUniversal().Format("yyyy-MM-dd HH:mm:ss");
			}
			else if ( column.Column.GetDataType() == 6 )
			{
				valueText = DateClock.Parse(valueText, false, true).ToUniversal().Format("yyyy-MM-dd HH:mm:ss");
			}
			else if ( column.Column.GetDataType() == 5 )
			{
				valueText = DateClock.Parse(valueText, false, true).Format("yyyy-MM-dd");
			}
			// The column text, operator and value are joined without separators, e.g. "state=2" or
			// "nameSTARTSWITHab".
			output.Append(column.Text).Append(operatorText).Append(valueText);
			return true;
		}

		/// <summary>
		/// Returns {value, operator}, or null when the pattern cannot be expressed. Examples:
		/// "%abc" gives ENDSWITH abc, "abc%" gives STARTSWITH abc and "%abc%" gives LIKE abc (NOT
		/// LIKE when negated). "abc", "a%c", patterns with "_" and any negated pattern not wrapped
		/// in % on both ends give null.
		/// </summary>
		private string[] ConvertLikePattern(string pattern, string operatorText, bool negated)
		{
			string[] result = new string[2];
			result[0] = pattern;
			result[1] = operatorText;

			if ( pattern.Contains("_") || CharBufferHelper.Substring(pattern,1,(pattern.Length - 1)).Contains("%") )
			{
				return null;
			}
			if ( pattern.StartsWith("%") && !pattern.EndsWith("%") && !negated )
			{
				result[1] = "ENDSWITH";
				result[0] = CharBufferHelper.Substring(pattern,1,pattern.Length);
				return result;
			}
			else if ( !pattern.StartsWith("%") && pattern.EndsWith("%") && !negated )
			{
				result[1] = "STARTSWITH";
				result[0] = CharBufferHelper.Substring(pattern,0,(pattern.Length - 1));
				return result;
			}
			else if ( !( ((pattern.StartsWith("%")) && pattern.EndsWith("%")) ) )
			{
				return null;
			}
			if ( negated )
			{
				result[1] = "NOT LIKE";
			}
			result[0] = CharBufferHelper.Substring(pattern,1,(pattern.Length - 1));
			return result;
		}

		private void BuildContainsOperands(ComparisonCondition comparison, ConditionOperand column, ConditionOperand value, ITableMeta table)
		{
			CacheLogger.SetColumnOperand(((ColumnRef)(((FunctionCall)(comparison.GetLeft())).GetArguments().Get(0))), column, table, null );
			CacheLogger.SetLiteralOperand(((Literal)(((FunctionCall)(comparison.GetLeft())).GetArguments().Get(1))), value);
		}

		/// <summary>
		/// Date-like codes 5, 6 and 17 pass when replaceInvalidDates is set; otherwise codes 16 and
		/// 23 follow pushEmptyValuesAsNull; everything else needs both displayValue and
		/// replaceInvalidTypes.
		/// </summary>
		private bool CanPushNullValue(ConditionOperand operand)
		{
			int dataType;
			dataType = operand.Column.GetDataType();
			if ( (dataType == 5 || dataType == 6 || dataType == 17) && replaceInvalidDates )
			{
				return true;
			}
			if ( dataType == 16 || dataType == 23 )
			{
				return pushEmptyValuesAsNull;
			}
			if ( !( displayValue ) )
			{
				return false;
			}
			return replaceInvalidTypes;
		}

		private bool IsSupportedOperator(ExecutionMode mode)
		{
			if ( !( ((((((mode == ExecutionMode.Equal) || (mode == ExecutionMode.NotEqual) || (mode == ExecutionMode.Contains)) || (mode == ExecutionMode.Like) || (mode == ExecutionMode.In)) || mode == ExecutionMode.Less) || mode == ExecutionMode.LessOrEqual) || mode == ExecutionMode.Greater) || mode == ExecutionMode.GreaterOrEqual ) )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Contains and Like both map to LIKE; any mode not listed maps to null.
		/// </summary>
		private string GetOperatorText(ExecutionMode mode)
		{
			if ( !( (ExecutionMode.Equal == mode) ) )
			{
				if ( !( (ExecutionMode.GreaterOrEqual == mode) ) )
				{
					if ( !( (ExecutionMode.Greater == mode) ) )
					{
						if ( !( (ExecutionMode.LessOrEqual == mode) ) )
						{
							if ( !( (ExecutionMode.Less == mode) ) )
							{
								if ( !( (ExecutionMode.NotEqual == mode) ) )
								{
									if ( !( (ExecutionMode.Contains == mode) || ( ExecutionMode.Like == mode) ) )
									{
										if ( !( (ExecutionMode.In == mode) ) )
										{
											if ( !( (ExecutionMode.NotIn == mode) ) )
											{
												if ( !( (ExecutionMode.Is == mode) ) )
												{
													if ( !( (ExecutionMode.IsNot == mode) ) )
													{
														return null;
													}
													return "ISNOT";
												}
												return "IS";
											}
											return "NOT IN";
										}
										return "IN";
									}
									return "LIKE";
								}
								return "!=";
							}
							return "<";
						}
						return "<=";
					}
					return ">";
				}
				return ">=";
			}
			return "=";
		}

		public override bool AppendOrderClause(OrderItem item)
		{
			// A dry run that reports whether the target's whole ORDER BY can be pushed down.
			return AppendOrderByClause(((LiveTableTarget)(Node)), new CharBuffer());
		}

		public bool AppendOrderByClause(LiveTableTarget target, CharBuffer output)
		{
			CharBuffer orderBy;
			ItemEnumerator<OrderItem> items;
			OrderItem item;
			ColumnRef columnRef;
			ColumnDescriptor column;
			string fieldName;
			string direction;
			orderBy = new CharBuffer();
			items = target.GetOrderBy().Enumerate();
			try
			{
				while ( items.MoveNext() )
				{
					item = items.Current;
					if ( (item.GetExpression() is ColumnRef ) )
					{
						try
						{
							columnRef = ((ColumnRef)(item.GetExpression()));
							column = CacheLogger.FindColumn(columnRef.GetName(), TableMeta);
							fieldName = ConnectionStringParser.Coalesce(column.GetProperty("other:internalname"), column.GetName());
							// Without full pushdown only sys_id may be ordered on; any other
							// column, a non-column expression or a failed lookup returns false
							// before output is touched.
							if ( !( ConnectionStringParser.EqualsIgnoreCase(fieldName, "sys_id") || fullOrderByPushDown ) )
							{
								return false ;
							}
							direction = "";
							if ( item.GetDirection() == SortDirection.Descending )
							{
								direction = "DESC";
							}
							if ( !( orderBy.Length() <= 0 ) )
							{
								orderBy.Append("^");
							}
							// For example "number DESC, sys_id" becomes
							// "ORDERBYDESCnumber^ORDERBYsys_id".
							orderBy.Append("ORDERBY").Append(direction).Append(fieldName);
						}
						catch ( System.Exception )
						{
							return false;
						}
						continue;
					}
					return false;
				}
			}
			finally
			{
				if ( !( (items == null) ) )
				{
					((System.IDisposable)(items)).Dispose();
				}
			}
			if ( !( orderBy.Length() > 0 ) )
			{
				// With no ORDER BY, a default order on resource-id columns is used.
				AppendDefaultOrder(orderBy);
			}
			if ( !( output.Length() <= 0 || (!(orderBy.Length() > 0)) ) )
			{
				output.Append("^");
			}
			output.Append(orderBy);
			return true;
		}

		private void AppendDefaultOrder(CharBuffer output)
		{
			try
			{
				// sys_id alone is used when it exists and is flagged as a resource id; lookup
				// errors are swallowed and the column scan below runs instead.
				if ( TableMeta.HasColumn("sys_id") && ConnectionStringParser.ToBool(TableMeta.GetColumnProperty("sys_id", "other:isResourceId"), false) )
				{
					output.Append("ORDERBY").Append("sys_id");
					return;
				}
			}
			catch ( System.Exception ) {}

			// Every column flagged as a resource id is added, joined with ^; if none is flagged,
			// nothing is appended.
			foreach ( ColumnDescriptor column in TableMeta.GetColumns() )
			{
				if ( !( ConnectionStringParser.ToBool(column.GetProperty("other:isResourceId"), false) ) )
				{
					continue;
				}
				if ( !( output.Length() <= 0 ) )
				{
					output.Append("^");
				}
				output.Append("ORDERBY").Append(ConnectionStringParser.Coalesce(column.GetProperty("other:internalname"), column.GetName()));
			}
		}

		public bool CollectGroupByFields(LiveTableTarget target)
		{
			// The list is reset on every call; targets that are not QueryRequest3 leave it empty,
			// and the method always returns true.
			groupByFields = new ItemList2<string>();
			if ( !( (target is QueryRequest3 ) ) )
			{
				return true;
			}

			ItemEnumerator<Condition> groupBy = target.GetGroupBy().Enumerate();
			try
			{
				while ( groupBy.MoveNext() )
				{
					Condition field;
					string fieldName;
					field = groupBy.Current;
					// Each GROUP BY entry is cast to ColumnRef, and duplicate names are kept once,
					// in first-seen order.
					fieldName = ((ColumnRef)(field)).GetName();
					if ( !( groupByFields.Contains( fieldName ) ) )
					{
						groupByFields.Add( fieldName );
					}
				}
			}
			finally
			{
				if ( !( (groupBy == null) ) )
				{
					((System.IDisposable)(groupBy)).Dispose();
				}
			}
			return true;
		}

		public bool AppendHavingClause(LiveTableTarget target, CharBuffer output)
		{
			if ( !( (target is QueryRequest3 ) && (((QueryRequest3)(target)).GetHaving() != null ) ) )
			{
				return false;
			}

			return this.AppendSimpleCondition ((Condition)((QueryRequest3)(target)).GetHaving(), output);
		}

		/// <summary>
		/// Encodes a HAVING condition as caret-separated tokens, e.g. COUNT(sys_id) &gt; 5 becomes
		/// "COUNT^sys_id^&gt;^5". Conditions joined by AND are separated by ",", and any OR returns
		/// false without writing. Nodes that are not comparisons return true and write nothing.
		/// </summary>
		public bool AppendSimpleCondition(Condition condition, CharBuffer output)
		{
			CompoundCondition compound;
			LogicalOperator op;
			bool leftAppended, rightAppended;
			ComparisonCondition comparison;
			ExecutionMode mode;
			Condition left;
			FunctionCall function;
			Condition argument, right;
			if ( !( (condition is CompoundCondition ) ) )
			{
				if ( !( (condition is NegatedCondition ) ) )
				{
					if ( !( (condition is ComparisonCondition ) ) )
					{
						return true;
					}

					comparison = ((ComparisonCondition)(condition));
					mode = comparison.GetOperator();
					left = comparison.GetLeft();
					// Only comparisons whose left side is a single-argument function can be
					// encoded; the function name is written before its argument is inspected.
					if ( !( (left is FunctionCall ) ) )
					{
						return false;
					}

					function = ((FunctionCall)(left));
					if ( !( function.GetArguments().Count() == 1 ) )
					{
						return false;
					}
					output.Append(function.GetName()).Append("^");
					argument = function.GetArguments().Get(0);
					if ( !( (argument is Literal ) ) )
					{
						if ( (argument is ColumnRef ) )
						{
							output.Append(((ColumnRef)(argument)).GetName()).Append("^");
						}
					}
					else
					{
						output.Append(((Literal)(argument)).GetText()).Append("^");
					}
					output.Append(this.GetOperatorText(mode)).Append("^");
					right = comparison.GetRight();
					if ( !( (right is Literal ) ) )
					{
						if ( !( (right is ColumnRef ) ) )
						{
							return true;
						}

						output.Append(((ColumnRef)(right)).GetName());
						return true;
					}

					output.Append(((Literal)(right)).GetText());
					return true ;
				}
				return true;
			}
			compound = ((CompoundCondition)(condition));
			op = compound.GetOperator();
			if ( !( (op == LogicalOperator.Or) ) )
			{
				if ( !( (op == LogicalOperator.And) ) )
				{
					return true;
				}

				leftAppended = this.AppendSimpleCondition(compound.GetLeft(), output);
				output.Append(",");
				rightAppended = AppendSimpleCondition ( ( compound.GetRight () ), output )  ;
				return ( leftAppended ) && ( rightAppended ) ;
			}

			return false;
		}

		/// <summary>
		/// Set from outside before GetPageSize is called; 0 keeps the page size at MaxPageSize.
		/// </summary>
		public void SetPageLimit(int limit)
		{
			pageLimit = limit;
		}

		public void SetPushEmptyValuesAsNull(bool value)
		{
			pushEmptyValuesAsNull = value;
		}

		public void SetReplaceInvalidTypes(bool value)
		{
			replaceInvalidTypes = value;
		}

		public void SetReplaceInvalidDates(bool value)
		{
			replaceInvalidDates = value;
		}

		public void SetDisplayValue(bool value)
		{
			displayValue = value;
		}

		public void SetFullOrderByPushDown(bool value)
		{
			fullOrderByPushDown = value;
		}
	}
}

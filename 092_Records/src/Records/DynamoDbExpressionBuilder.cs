/*
 * Turns a parsed SQL statement into the text fragments a DynamoDB request template asks for by
 * keyword: projections, condition expressions, item and update bodies, and the attribute name and
 * value maps. State is kept per statement: a new statement id triggers Reset, and every later
 * keyword for that statement shares the placeholder tables earlier ones filled. Paths get
 * "#columnN" placeholders from BuildAttributePath and values get ":paramN" placeholders, while
 * selected paths are also recorded in a ScanNode tree that BuildSelectLists reads back. The select
 * lists and both maps are cached on first use, so DynamoDBSelect must come before the list
 * keywords, and every placeholder-adding keyword before the two maps.
 */
using System;
using System.Collections;
using System.Data;

namespace Records {
	internal class DynamoDbExpressionBuilder : ExpressionBuilderBase {

		/// <summary>
		/// Id of the statement the cached fragments belong to; a call for a different id resets
		/// everything before resolving.
		/// </summary>
		private string lastStatementId = "";
		/// <summary>
		/// Separator between path segments in user-written column names, read once from the
		/// SeparatorCharacter setting; Reset does not clear it, so it carries over across
		/// statements.
		/// </summary>
		private string separator = "";
		/// <summary>
		/// Value placeholders registered for this statement, in registration order: UserName holds
		/// the ":paramN" name, Host the DynamoDB type tag and Region the value text.
		/// </summary>
		private ItemList<ConnectionInfo> attributeValues = new ItemList<ConnectionInfo>();
		/// <summary>
		/// Next N for ":paramN"; it starts at 1 for each statement and advances once per registered
		/// value.
		/// </summary>
		private int nextParamIndex = 1;
		/// <summary>
		/// Maps each distinct path segment to its "#columnN" placeholder, so a segment seen twice
		/// reuses one placeholder.
		/// </summary>
		private KeyValueStore<string, string> attributeNames = new KeyValueStore<string, string>();
		private int nextColumnIndex = 1;
		/// <summary>
		/// Root of the tree of selected attribute paths; nodes that ResolveColumn reaches while
		/// registering are marked IsClosed and become entries in the select lists.
		/// </summary>
		private ScanNode pathTree = new ScanNode();
		/// <summary>
		/// Element 0 collects paths joined with the fixed delimiter, and element 1 holds the same
		/// paths joined with the user separator. A null element 0 means the lists have not been
		/// built yet for this statement.
		/// </summary>
		private SqlTextBuilder[] selectLists = new SqlTextBuilder[2];

		/// <summary>
		/// Cached results for the current statement; null means not yet computed, and Reset sets
		/// them back to null.
		/// </summary>
		private string selectClause = null;
		private string attributeValuesText = null;
		private string attributeNamesText = null;
		private string filterOnlyKeys = null;
		private SqlTextBuilder whereClause = null;

		public DynamoDbExpressionBuilder()
		{ 
		}
		/// <summary>
		/// Adds the eleven DynamoDB keyword names to the base list; ResolveDynamoDbExpression
		/// handles each of them.
		/// </summary>
		public override ItemCollection<string> GetDynamoDbKeywords() { 
			ItemCollection<string> keywords = base.GetDynamoDbKeywords();
			keywords.Add("DynamoDBSelect");
			keywords.Add("DynamoDBSelectXPathList");
			keywords.Add("DynamoDBSelectColumns");
			keywords.Add("DynamoDBFilterOnlyKeys");
			keywords.Add("DynamoDBUpdateFilter");
			keywords.Add("DynamoDBDelete");
			keywords.Add("DynamoDBWhere");
			keywords.Add("DynamoDBAdd");
			keywords.Add("DynamoDBUpdate");
			keywords.Add("DynamoDBExpressionAttributeValues");
			keywords.Add("DynamoDBExpressionAttributeNames");
			return keywords;
		}

		/// <summary>
		/// A null or empty DynamoDB result passes the name to the base class. That covers unknown
		/// names, and also DynamoDB keywords whose fragment comes out empty, such as DynamoDBWhere
		/// with no WHERE clause.
		/// </summary>
		public override String ResolveExpression(string name, QueryContext context) { 
         	String result = ResolveDynamoDbExpression(name, context);
			if(result == null || result.Length == 0) {
				result = base.ResolveExpression(name, context);
			}
			return result;
		}

		/// <summary>
		/// Dispatches on the keyword, compared without regard to case. Select, the select lists,
		/// where, filter-only-keys and both maps are built once per statement and cached. Update
		/// filter, delete, add and update are rebuilt on every call, so each call registers fresh
		/// placeholders.
		/// </summary>
		private string ResolveDynamoDbExpression(string name, QueryContext context) {
			// A new statement has to clear placeholders and caches; otherwise numbering would
			// continue and stale fragments would be returned.
			if(!lastStatementId.Equals(context.Statement.GetId())) {
				Reset();
				lastStatementId = context.Statement.GetId();
			}
			if(EncodingHelper.IsEmpty(separator)) {
				separator = SettingsParser.ParseSeparator(context.Settings.GetValue("SeparatorCharacter"));
			}
			ItemCollection<ColumnMetadata> columns = context.Columns;
			// Builds a comma-separated projection of placeholder paths. Registering each column
			// here is what fills pathTree and the #column names used later by the select lists and
			// the names map.
			if(TextUtil.EqualsIgnoreCase(name, "DynamoDBSelect")) {
				if(selectClause == null) {
					bool selectAll = false;
					SqlTextBuilder builder = new SqlTextBuilder();
					ItemList<string> paths = new ItemList<string>(((ExpressionContext) context.Statement.GetSelect()).Columns.Size());

					if(context.Statement != null && context.Statement.GetSelect() != null && ((ExpressionContext) context.Statement.GetSelect()).Columns != null) {
						ItemEnumerator<ColumnExpression> items = ((ExpressionContext) context.Statement.GetSelect()).Columns.Enumerate();
						try {
							while(items.MoveNext()) {
								ColumnExpression column = items.Current;
								// A "*" anywhere makes the projection empty, although columns
								// listed beside it are still registered.
								if(column.ColumnName.Equals("*")) {
									selectAll = true;
								} else if(column is ExpressionList) {
									CollectListColumns((ExpressionList) column, columns, paths);
								} else {
									// Only plain column references take part. Duplicate aliases
									// are added once, so selecting a and a yields a single path.
									if(column.Kind == ReferenceKind.Column) {
										ColumnMetadata2 resolved = ResolveColumn(column.ColumnName, columns, true);
										if(!paths.Contains(resolved.Alias)) {
											paths.Add(resolved.Alias);
										}
									}
								}
							}
						} finally {
							if(items != null) {
								((System.IDisposable) items).Dispose();
							}
						}
					}
					if(!selectAll) {
						for(int index = 0; index < paths.Count(); index++) {
							if(index > 0) {
								builder.Append(",");
							}
							builder.Append(paths.Get(index));
						}
					}
					selectClause = builder.ToString();
				}
				return selectClause;
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBSelectXPathList")) {
				if(selectLists[0] == null) {
					selectLists[0] = new SqlTextBuilder();
					selectLists[1] = new SqlTextBuilder();
					SqlTextBuilder xpathPath = new SqlTextBuilder();
					SqlTextBuilder columnPath = new SqlTextBuilder();

					BuildSelectLists(selectLists, xpathPath, columnPath, pathTree);
				}
				return selectLists[0].ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBSelectColumns")) {
				if(selectLists[0] == null) {
					selectLists[0] = new SqlTextBuilder();
					selectLists[1] = new SqlTextBuilder();
					SqlTextBuilder xpathPath = new SqlTextBuilder();
					SqlTextBuilder columnPath = new SqlTextBuilder();

					BuildSelectLists(selectLists, xpathPath, columnPath, pathTree);
				}
				return selectLists[1].ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBWhere")) {
				// WHERE value placeholders are registered during this build, which happens only on
				// the first request per statement.
				if(this.whereClause == null) {
					this.whereClause = new SqlTextBuilder();
					if(context.Statement != null && context.Statement.GetSelect() != null && context.Statement.GetSelect().Where != null) {
						BuildCondition(context.Statement.GetSelect().Where, this.whereClause, context.Parameters, columns, ((ExpressionContext) context.Statement.GetSelect()).Columns);
					}
				}
				return this.whereClause.ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBFilterOnlyKeys")) {
				// Starts at "unknown" so CheckFilterOnlyKeys can tell that no hash-key test has
				// been seen yet. Any answer other than "true" becomes "false", and so does a
				// statement with no WHERE clause.
				if(filterOnlyKeys == null) {
					filterOnlyKeys = "unknown";
					if(context.Statement != null && context.Statement.GetSelect() != null && context.Statement.GetSelect().Where != null) {
						filterOnlyKeys = CheckFilterOnlyKeys(context.Statement.GetSelect().Where, columns, ((ExpressionContext) context.Statement.GetSelect()).Columns, filterOnlyKeys, context.Parameters);
					}
					if(!filterOnlyKeys.Equals("true")) {
						filterOnlyKeys = "false";
					}
				}
				return filterOnlyKeys;
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBUpdateFilter")) {
				// Uses the UPDATE statement's own column list for alias lookup, and the result is
				// not cached.
				SqlTextBuilder builder = new SqlTextBuilder();
				if(context.Statement != null && context.Statement.GetUpdate() != null && context.Statement.GetUpdate().Where != null) {
					BuildCondition(context.Statement.GetUpdate().Where, builder, context.Parameters, columns, context.Statement.GetUpdate().Columns);
				}
				return builder.ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBDelete")) {
				// Produces a per-attribute condition map rather than an expression; OR or other
				// operators throw inside BuildDeleteConditions.
				SqlTextBuilder builder = new SqlTextBuilder();
				if(context.Statement != null && context.Statement.GetDelete() != null && context.Statement.GetDelete().Where != null) {
					BuildDeleteConditions(context.Statement.GetDelete().Where, builder, context.Parameters, columns, context.Statement.GetDelete().Columns);
				}
				return builder.ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBAdd")) {
				SqlTextBuilder builder = new SqlTextBuilder();
				if(context.Statement != null && context.Statement.GetInsert() != null && ((ExpressionContext) context.Statement.GetInsert()).Columns != null) {
					BuildAddItem(builder, context.Parameters, ((ExpressionContext) context.Statement.GetInsert()).Columns, columns);
				}
				return builder.ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBUpdate")) {
				SqlTextBuilder builder = new SqlTextBuilder();
				if(context.Statement != null && context.Statement.GetUpdate() != null && context.Statement.GetUpdate().Columns != null) {
					this.BuildUpdateExpression(builder, context.Parameters, context.Statement.GetUpdate().Columns, columns);
				}
				return builder.ToString();
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBExpressionAttributeValues")) {
				// Serialises every registered value as name:{type:value} pairs joined by ", ". It
				// is cached on the first call, so values registered by later keywords in the same
				// statement are not included.
				if(attributeValuesText == null) {
					SqlTextBuilder builder = new SqlTextBuilder();

					System.Collections.IEnumerator values = attributeValues.GetEnumerator();
					try {
						while(values.MoveNext()) {
							ConnectionInfo attribute = (ConnectionInfo) values.Current;
							if(builder.Length() > 0) {
								builder.Append(", ");
							}
							builder.Append(EncodingHelper.Quote(attribute.UserName) + ":{");
							builder.Append(EncodingHelper.Quote(attribute.Host) + ":");
							// For these type tags the Region text is written as it is instead of
							// being passed through EncodingHelper.Quote.
							if(attribute.Host.Equals("SS") || attribute.Host.Equals("NS") || attribute.Host.Equals("BS") || attribute.Host.Equals("L") || attribute.Host.Equals("M")) {
								builder.Append(attribute.Region + "}");
							} else {
								builder.Append(EncodingHelper.Quote(attribute.Region) + "}");
							}
						}
					} finally {
						System.IDisposable disposable = values as System.IDisposable;
						if(disposable != null) {
							disposable.Dispose();
						}
					}
					attributeValuesText = builder.ToString();
				}
				return attributeValuesText;
			} else if(TextUtil.EqualsIgnoreCase(name, "DynamoDBExpressionAttributeNames")) {
				// Writes each entry as "#columnN":"segment" followed by a space, joined by commas.
				// For example, segment a mapped to #column1 gives "#column1":"a" . It is cached on
				// the first call, like the values map.
				if(attributeNamesText == null) {
					SqlTextBuilder builder = new SqlTextBuilder();
					
					KeyEnumerator keys = attributeNames.Keys();
					while(keys.MoveNext()) {
						if(builder.Length() > 0) {
							builder.Append(",");
						}
						String key = (string) keys.GetCurrent();
						builder.Append("\"" + attributeNames.Get(key) + "\":\"" + key + "\" ");
					}
					attributeNamesText = builder.ToString();
				}
				return attributeNamesText;
			}
			// Unknown names give "", which makes ResolveExpression ask the base class.
			return "";
		}

		/// <summary>
		/// Clears all per-statement state. The separator is kept, and the caller sets
		/// lastStatementId afterwards.
		/// </summary>
		private void Reset() {
			attributeNamesText = null;
			attributeValuesText = null;
			filterOnlyKeys = null;
			this.whereClause = null;

			selectLists = new SqlTextBuilder[2];
			selectClause = null;
			attributeValues.Clear();
			nextParamIndex = 1;
			attributeNames.Clear();
			nextColumnIndex = 1;
			pathTree = new ScanNode();
		}

		/// <summary>
		/// Recurses through nested expression lists and registers each column-valued item, skipping
		/// aliases already in paths.
		/// </summary>
		private void CollectListColumns(ExpressionList list, ItemCollection<ColumnMetadata> columns, ItemList<string> paths) {
			for(int index = 0; index < list.Items.Count(); index++) {
				Object item = list.Items.Get(index);
				if(item is ExpressionList) {
					CollectListColumns((ExpressionList) item, columns, paths);
				} else if(item is ColumnExpression) {
					ColumnExpression column = (ColumnExpression) item;
					if(column.Value.Kind == ValueKind.Column) {
						ColumnMetadata2 resolved = ResolveColumn(column.ColumnName, columns, true);
						if(!paths.Contains(resolved.Alias)) {
							paths.Add(resolved.Alias);
						}
					}
				}
			}
		
		}

		/// <summary>
		/// Appends a DynamoDB condition expression for the tree. Logical nodes emit the left side,
		/// the keyword, then the right side. Comparisons map the SQL operator to a function,
		/// register the right-hand values as placeholders, and write one of four shapes: infix
		/// comparison, attribute_exists or attribute_not_exists, begins_with or contains, or an IN
		/// list.
		/// </summary>
		private void BuildCondition(Condition condition, SqlTextBuilder builder, ItemCollection<NamedValue> parameters, ItemCollection<ColumnMetadata> columns, ItemCollection<ColumnExpression> selected) {
			if(condition is LogicalCondition) {
				LogicalCondition logical = (LogicalCondition) condition;
				BuildCondition(logical.Left, builder, parameters, columns, selected);
				if(logical.Operator == LogicalOperator.Or) {
					builder.Append(" OR ");
				} else if(logical.Operator == LogicalOperator.And) {
					builder.Append(" AND ");
				}
				BuildCondition(logical.Right, builder, parameters, columns, selected);
				return;
			}
			// Any non-logical node is treated as a comparison. The NOT variants keep the positive
			// function and set negate instead.
			ComparisonCondition comparison = (ComparisonCondition) condition;
			string op = comparison.Operator.ToUpper();
			string function = "";
			bool negate = false;
			if(op.Equals("=")) {
				function = "=";
			} else if(op.Equals(">=")) {
				function = ">=";
			} else if(op.Equals("<>") || op.Equals("!=")) {
				function = "<>";
			} else if(op.Equals("<=")) {
				function = "<=";
			} else if(op.Equals("<")) {
				function = "<";
			} else if(op.Equals(">")) {
				function = ">";
			} else if(op.Equals("IS")) {
				function = "attribute_not_exists";
			} else if(op.Equals("IS NOT")) {
				function = "attribute_exists";
			} else if(op.Equals("NOT BEGINSWITH")) {
				function = "begins_with";
				negate = true;
			} else if(op.Equals("BEGINSWITH")) {
				function = "begins_with";
			} else if(op.Equals("CONTAINS")) {
				function = "contains";
			} else if(op.Equals("NOT CONTAINS")) {
				function = "contains";
				negate = true;
			} else if(op.Equals("LIKE")) {
				function = "LIKE";
			} else if(op.Equals("NOT LIKE")) {
				function = "LIKE";
				negate = true;
			} else if(op.Equals("IN")) {
				function = "IN";
			} else if(op.Equals("NOT IN")) {
				function = "IN";
				negate = true;
			} else if(op.Equals("BETWEEN")) {
				function = "BETWEEN";
			}
			// The left side may name a select-list alias; the last select item whose alias
			// matches, ignoring case, supplies the real column name.
			string columnName = comparison.Left.Text;
			ItemEnumerator<ColumnExpression> items = selected.Enumerate();
			try {
				while(items.MoveNext()) {
					ColumnExpression column = items.Current;
					if(column is ExpressionList) {
						continue;
					}
					if(column.Alias.ToLower().Equals(columnName.ToLower())) {
						columnName = column.ColumnName;
					}
				}
			} finally {
				if(items != null) {
					((System.IDisposable) items).Dispose();
				}
			}
			// Nothing is added to pathTree here, but the lookup still assigns #column placeholders
			// as a side effect.
			ColumnMetadata2 resolved = ResolveAttributeColumn(columnName, columns);
			ValueCollection values = new ValueCollection();
			// IN and BETWEEN take a value list and register one placeholder per element.
			if(function.Equals("IN") || function.Equals("BETWEEN")) {
				ValueList list = (ValueList) comparison.Right;
				for(int index = 0; index < list.Count(); index++) {
					ValueNode value = list.Get(index);
					if(value.IsParameter() && parameters != null) {
						NamedValue parameter = ParameterResolver.Find(parameters, value.Text);
						if(parameter != null && parameter.Value != null && !parameter.Value.Equals("")) {
							values.Add(AddParameter(parameter.Value, function, resolved.DataType, columnName));
						} else {
							function = function.Equals("=") ? "attribute_exists" : "attribute_not_exists";
						}
					} else {
						values.Add(AddValueParameter(value, function, resolved.DataType, columnName));
					}
				}
			} else if(!function.Equals("attribute_exists") && !function.Equals("attribute_not_exists")) {
				// If the parameter is missing, null or empty, the comparison becomes an existence
				// test and no value is registered. "=" turns into attribute_exists, and every
				// other operator turns into attribute_not_exists.
				if(comparison.Right.IsParameter() && parameters != null) {
					NamedValue parameter = ParameterResolver.Find(parameters, comparison.Right.Text);
					if(parameter != null && parameter.Value != null && !parameter.Value.Equals("")) {
						// The value is registered while function is still "LIKE", so AddParameter
						// strips the surrounding % before the function is rewritten below.
						values.Add(AddParameter(parameter.Value, function, resolved.DataType, columnName));
						if(function.Equals("LIKE") && parameter.Value is string) {
							string pattern = (string) parameter.Value;
							// A pattern longer than one character that ends with % but does not
							// start with it becomes begins_with; every other pattern becomes
							// contains. For example, 'ab%' gives begins_with(#column1,:param1)
							// with value ab, and '%ab%' gives contains with value ab.
							if(pattern.Length > 1 && pattern.IndexOf('%') != 0 && pattern.LastIndexOf('%') == pattern.Length - 1) {
								function = "begins_with";
							} else {
								function = "contains";
							}
						}
					} else {
						function = function.Equals("=") ? "attribute_exists" : "attribute_not_exists";
					}
				} else {
					// Literals follow the same LIKE rule, choosing the function from the
					// unstripped literal text.
					values.Add(AddValueParameter(comparison.Right, function, resolved.DataType, columnName));
					if(function.Equals("LIKE")) {
						string pattern = comparison.Right.Text;
						if(pattern.Length > 1 && pattern.IndexOf('%') != 0 && pattern.LastIndexOf('%') == pattern.Length - 1) {
							function = "begins_with";
						} else {
							function = "contains";
						}
					}
				}
			}
			// values.Get(0) is the single placeholder registered above; for example, price >= 10
			// becomes "#column1 >= :param1".
			if(function.Equals("=") || function.Equals("<>") || function.Equals(">") || function.Equals("<") || function.Equals(">=") || function.Equals("<=")) {
				builder.Append(resolved.Alias + " " + function + " " + (string) values.Get(0));
			} else if(function.Equals("attribute_exists") || function.Equals("attribute_not_exists")) {
				builder.Append(function + "(" + resolved.Alias + ")");
			} else if(function.Equals("begins_with") || function.Equals("contains")) {
				// negate adds a lowercase "not ", so NOT CONTAINS gives "not
				// contains(#column1,:param1)".
				builder.Append((negate ? "not " : "") + function + "(" + resolved.Alias + "," + (string) values.Get(0) + ")");
			} else if(function.Equals("IN")) {
				for(int index = 0; index < values.Count(); index++) {
					if(index == 0) {
						if(negate) {
							builder.Append("NOT ");
						}
						builder.Append(resolved.Alias + " IN (");
					} else {
						builder.Append(",");
					}
					builder.Append((string) values.Get(index));
				}
				builder.Append(")");
			}
		}

		private ColumnMetadata2 ResolveAttributeColumn(string name, ItemCollection<ColumnMetadata> columns) {
			return ResolveColumn(name, columns, false);
		}

		/// <summary>
		/// Maps a user column name to its placeholder path. A name found in the metadata takes its
		/// path from the metadata XPath, and when registering, that XPath is added to pathTree
		/// split on the fixed delimiter. Otherwise the name goes through SplitIndexes and the
		/// lookup is retried, falling back to a path built from the name's own separator-delimited
		/// segments. When registering, the last node reached is marked IsClosed.
		/// </summary>
		private ColumnMetadata2 ResolveColumn(string name, ItemCollection<ColumnMetadata> columns, bool register) {
			ScanNode node = null;
			ColumnMetadata2 resolved = FindColumn(name, columns);
			// An empty Alias is how FindColumn reports that no metadata column matched.
			if(EncodingHelper.IsEmpty(resolved.Alias)) {
				string[] parts = SplitIndexes(name);
				resolved = FindColumn(parts[0], columns);
				if(!EncodingHelper.IsEmpty(resolved.Alias)) {
					resolved.Alias = resolved.Alias + parts[1];
					if(register) {
						ScanNode parent = GetNamedChild(pathTree, parts[0].ToLower());
						if(parent != null && parts[1].Length > 0) {
							node = AddPath(parent, TextUtil.Substring(name, parts[0].Length + 1), separator);
						}
					}
				} else if(parts[0] != null) {
					resolved.Alias = BuildAttributePath(parts[0], true, separator) + parts[1];
					if(register) {
						node = AddPath(pathTree, name, separator);
					}
				} else {
					resolved.Alias = BuildAttributePath(name, true, separator);
					if(register) {
						if(name.IndexOf(separator) == -1) {
							node = GetNamedChild(pathTree, name);
						} else {
							string head = TextUtil.Substring(name, 0, name.IndexOf(separator));
							string rest = TextUtil.Substring(name, name.IndexOf(separator) + 1);
							ScanNode parent = GetNamedChild(pathTree, head);
							node = AddPath(parent, rest, separator);
						}
					}
				}
			} else if(register) {
				node = AddPath(pathTree, resolved.Expression, "___melmetro___");
			}
			// node stays null when nothing was registered, for example when register is false.
			if(node != null) {
				node.IsClosed = true;
			}
			return resolved;
		}

		/// <summary>
		/// Returns the named child, creating it on first use. Named children sit after all indexed
		/// children and in string.CompareTo order among themselves, so the select lists come out in
		/// the same order whatever order the columns were selected in.
		/// </summary>
		private ScanNode GetNamedChild(ScanNode parent, string name) {
			ScanNode child = parent.Attributes.Get(name);
			if(child == null) {
				child = new ScanNode();
				child.Text = name;
				parent.Attributes.Put(name, child);
				int position;
				for(position = 0; position < parent.Children.Count(); position++) {
					ScanNode sibling = parent.Children.Get(position);
					if(sibling.Index > -1) {
						continue;
					}
					// Indexed siblings are passed over, so the new name goes before the first
					// named sibling that sorts after it, or at the end.
					if(sibling.Text.CompareTo(name) > 0) {
						parent.Children.Insert(child, position);
						break;
					}
				}
				if(position == parent.Children.Count()) {
					parent.Children.Add(child);
				}
			}
			return child;
		}

		/// <summary>
		/// Returns the child for an array index, creating it on first use. Indexed children stay
		/// ahead of named ones in ascending order; for example, adding 2 to children [0, 5, "x"]
		/// gives [0, 2, 5, "x"].
		/// </summary>
		private ScanNode GetIndexedChild(ScanNode parent, int index) {
			ScanNode child = parent.Attributes.Get(index);
			if(child == null) {
				child = new ScanNode();
				child.Index = index;
				parent.Attributes.Put(index, child);
				int position;
				for(position = 0; position < parent.Children.Count(); position++) {
					ScanNode sibling = parent.Children.Get(position);
					if(sibling.Index == -1) {
						parent.Children.Insert(child, position);
						break;
					}
					if(sibling.Index > child.Index) {
						parent.Children.Insert(child, position);
						break;
					}
				}
				if(position == parent.Children.Count()) {
					parent.Children.Add(child);
				}
			}
			return child;
		}

		/// <summary>
		/// Walks or extends the tree along a delimited path and returns the final node, or null for
		/// an empty path. Only a delimiter after the first character and before the last splits the
		/// path, and numeric segments become indexed children. For example, "a.0.b" with "."
		/// creates named a, indexed 0 under it, then named b, and returns b.
		/// </summary>
		private ScanNode AddPath(ScanNode parent, string path, string delimiter) {
			ScanNode result = null;
			if(!EncodingHelper.IsEmpty(path)) {
				if(path.IndexOf(delimiter) > 0 && path.Length - 1 > path.IndexOf(delimiter)) {
					ScanNode child = null;
					string head = TextUtil.Substring(path, 0, path.IndexOf(delimiter));
					path = TextUtil.Substring(path, path.IndexOf(delimiter) + delimiter.Length);
					if(IsNumeric(head)) {
						child = this.GetIndexedChild(parent, EncodingHelper.ParseInt(head, -1));
					} else {
						child = GetNamedChild(parent, head);
					}
					if(path != null) {
						result = AddPath(child, path, delimiter);
					} else {
						result = child;
					}
				} else {
					if(IsNumeric(path)) {
						result = this.GetIndexedChild(parent, EncodingHelper.ParseInt(path, -1));
					} else {
						result = GetNamedChild(parent, path);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the first metadata column whose ColumnName matches through ColumnNameComparer.
		/// Alias becomes the placeholder path built from its XPath, Expression the raw XPath, and
		/// DataType the internal type. With no match, the result is left as constructed.
		/// </summary>
		private ColumnMetadata2 FindColumn(string name, ItemCollection<ColumnMetadata> columns) {
			ColumnMetadata2 result = new ColumnMetadata2();
			ItemEnumerator<ColumnMetadata> items = columns.Enumerate();
			try {
				while(items.MoveNext()) {
					ColumnMetadata metadata = items.Current;
					if(metadata.GetAttr("ColumnName") != null && ColumnNameComparer.Matches(metadata.GetAttr("ColumnName"), name)) {
						result.Alias = BuildAttributePath(metadata.GetAttr(DescribeTableColumns.XPathAttr), false, "___melmetro___");
						result.Expression = metadata.GetAttr(DescribeTableColumns.XPathAttr);
						result.DataType = metadata.GetAttr(DescribeTableColumns.InternalTypeAttr);
						break;
					}
				}
			} finally {
				if(items != null) {
					((System.IDisposable) items).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Splits name on the separator and fills a two-element result, walking the segments from
		/// last to first. Both elements start as empty strings; ResolveColumn uses element 0 as the
		/// base name and appends element 1 to the alias.
		/// </summary>
		private string[] SplitIndexes(string name) {
			string[] parts = new string[2] { "", "" };
			string[] segments = EncodingHelper.Split(name, true, separator);
			for(int index = segments.Length - 1; index > -1; --index) {
				if(parts[0] != null) {
					parts[0] = segments[index] + separator + parts[0];
				} else if(IsNumeric(segments[index])) {
					if(parts[1] != null) {
						parts[1] = "[" + segments[index] + "]" + parts[1];
					} else {
						parts[1] = "[" + segments[index] + "]";
					}
				} else {
					parts[0] = segments[index];
				}
			}
			return parts;
		}

		/// <summary>
		/// True only for a non-empty string made entirely of the digits 0 to 9: "12" is numeric,
		/// while "-1" and "1.5" are not.
		/// </summary>
		private bool IsNumeric(string text) {
			bool numeric = !EncodingHelper.IsEmpty(text) ? true : false;
			for(int index = 0; index < text.Length; index++) {
				char ch = text[index];
				if(ch < '0' || ch > '9') {
					numeric = false;
					break;
				}
			}
			return numeric;
		}

		/// <summary>
		/// Registers a literal from the statement and returns its ":paramN" name. The type comes
		/// from BatchOperationBase.GetValueType, and any tag outside B, BOOL, BS, N, NS, S and SS
		/// is stored as S.
		/// </summary>
		private string AddValueParameter(ValueNode value, string function, string dataType, string columnName) {
			ConnectionInfo attribute = new ConnectionInfo();
			attribute.Host = BatchOperationBase.GetValueType(value, dataType, columnName);
			if(!attribute.Host.Equals("B") && !attribute.Host.Equals("BOOL") && !attribute.Host.Equals("BS") && !attribute.Host.Equals("N") && !attribute.Host.Equals("NS") && !attribute.Host.Equals("S") && !attribute.Host.Equals("SS")) {
				attribute.Host = "S";
			}
			// contains tests a single element, so set types are narrowed to their element type: SS
			// to S, BS to B, and NS to N.
			if(function.Equals("contains")) {
				if(attribute.Host.Equals("SS")) {
					attribute.Host = "S";
				} else if(attribute.Host.Equals("BS")) {
					attribute.Host = "B";
				} else if(attribute.Host.Equals("NS")) {
					attribute.Host = "N";
				}
			}
			// The name is taken before nextParamIndex advances, so the first value in a statement
			// is :param1.
			attribute.UserName = ":param" + nextParamIndex;
			string text = value.Text ?? "";
			if(attribute.Host.Equals("BOOL")) {
				text = text.ToLower();
			}
			// For LIKE on strings, one leading and one trailing % are removed, each only while
			// more than one character remains. "%ab%" becomes "ab", "a%" becomes "a", and a lone
			// "%" is kept.
			if(attribute.Host.Equals("S") && function.Equals("LIKE") && text.Length > 1) {
				if(text.Length > 1 && text.IndexOf('%') == 0) {
					text = TextUtil.Substring(text, 1);
				}
				if(text.Length > 1 && text.LastIndexOf('%') == text.Length - 1) {
					text = TextUtil.Substring(text, 0, text.Length - 1);
				}
			}
			attribute.Region = text;
			nextParamIndex++;
			attributeValues.Add(attribute);
			return attribute.UserName;
		}

		/// <summary>
		/// Registers a bound value, or a literal ValueNode in updates, and returns its ":paramN"
		/// name. Unlike AddValueParameter, it keeps set types as they are and rewrites NS text item
		/// by item.
		/// </summary>
		private string AddParameter(object value, string function, string dataType, string columnName) {
			ConnectionInfo attribute = new ConnectionInfo();
			string text = null;
			// A ValueNode is typed from its literal. Any other object is typed from its runtime
			// value via GetObjectType and turned into text by string concatenation, so null
			// becomes "".
			if(value is ValueNode) {
				text = ((ValueNode) value).Text;
				attribute.Host = BatchOperationBase.GetValueType((ValueNode) value, dataType, columnName);
			} else {
				text = "" + value;
				attribute.Host = BatchOperationBase.GetObjectType(value, dataType, columnName);
			}
			if(attribute.Host.Equals("BOOL")) {
				text = text.ToLower();
			} else if(attribute.Host.Equals("NS")) {
				string[] items = EncodingHelper.SplitValues(TextUtil.Substring(text, 1, text.Length - 2), ',');
				SqlTextBuilder builder = new SqlTextBuilder(text.Length);
				foreach(string item in items) {
					if(builder.Length() > 1) {
						builder.Append(",");
					}
					builder.Append(EncodingHelper.Quote(item));
				}
				text = "[" + builder.ToString() + "]";
			} else if(!attribute.Host.Equals("B") && !attribute.Host.Equals("BS") && !attribute.Host.Equals("N") && !attribute.Host.Equals("NS") && !attribute.Host.Equals("S") && !attribute.Host.Equals("SS")) {
				attribute.Host = "S";
			}
			attribute.UserName = ":param" + nextParamIndex;
			if(attribute.Host.Equals("S") && function.Equals("LIKE") && text.Length > 1) {
				// We ignore inbound % when using contains, because this will
				// add the % as a character.
				if(text.Length > 1 && text.IndexOf('%') == 0) {
					text = TextUtil.Substring(text, 1);
				}
				if(text.Length > 1 && text.LastIndexOf('%') == text.Length - 1) {
					text = TextUtil.Substring(text, 0, text.Length - 1);
				}
			}
			attribute.Region = text == null ? "" : text;
			nextParamIndex++;
			attributeValues.Add(attribute);
			return attribute.UserName;
		}

		/// <summary>
		/// Builds a placeholder path from delimited segments. The first segment and every
		/// non-numeric one become a "#columnN", joined with "."; later numeric segments become
		/// "[n]". For example, "a.b.2.a" with "." gives "#column1.#column2[2].#column1" when
		/// neither name has a placeholder yet.
		/// </summary>
		private string BuildAttributePath(string path, bool expand, string delimiter) {
			SqlTextBuilder builder = new SqlTextBuilder(path.Length);
			string[] segments = EncodingHelper.Split(path, true, delimiter);
			foreach(string segment in segments) {
				if(builder.Length() > 0 && IsNumeric(segment)) {
					builder.Append("[" + segment + "]");
				} else {
					if(builder.Length() > 0) {
						builder.Append(".");
					}
					// A segment already seen in this statement reuses its placeholder, so the
					// names map holds one entry per segment text.
					if(attributeNames.ContainsKey(segment)) {
						builder.Append(attributeNames.Get(segment));
					} else {
						builder.Append("#column" + nextColumnIndex);
						attributeNames.Put(segment, "#column" + nextColumnIndex);
						nextColumnIndex++;
					}
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Decides whether the WHERE clause pins the hash key with "=" and otherwise tests only key
		/// attributes. It returns "true", "false", or the "unknown" it was given, and the result is
		/// threaded left to right through AND nodes. For example, pk = 'x' AND sk &gt; 5, with pk
		/// HASH and sk RANGE, gives "true", while sk &gt; 5 alone stays "unknown".
		/// </summary>
		private static String CheckFilterOnlyKeys(Condition condition, ItemCollection<ColumnMetadata> columns, ItemCollection<ColumnExpression> selected, String result, ItemCollection<NamedValue> parameters) {
			if(condition is LogicalCondition) {
				LogicalCondition logical = (LogicalCondition) condition;
				// Any OR makes the answer "false" immediately.
				if(logical.Operator == LogicalOperator.Or) {
					return "false";
				}
				result = CheckFilterOnlyKeys(logical.Left, columns, selected, result, parameters);
				result = CheckFilterOnlyKeys(logical.Right, columns, selected, result, parameters);
			} else {
				// Once a branch has answered "false", the rest of the tree cannot change it.
				if(result.Equals("false")) {
					return "false";
				}
				
				ComparisonCondition comparison = (ComparisonCondition) condition;
				string op = comparison.Operator.ToUpper();
				// Only these operators can leave the answer open; any other operator gives
				// "false".
				if(op.Equals("=") || op.Equals(">=") || op.Equals("<=") || op.Equals(">") || op.Equals("<") || op.Equals("BETWEEN") || op.Equals("BEGINSWITH")) {
						string columnName = comparison.Left.Text;
						ItemEnumerator<ColumnExpression> items = selected.Enumerate();
						try {
							while(items.MoveNext()) {
								ColumnExpression column = items.Current;
								if(column is ExpressionList) {
									continue;
								}
								if(column.Alias.ToLower().Equals(columnName.ToLower())) {
									columnName = column.ColumnName;
								}
							}
						} finally {
							if(items != null) {
								((System.IDisposable) items).Dispose();
							}
						}
						ItemEnumerator<ColumnMetadata> metadataItems = columns.Enumerate();
						try {
							while(metadataItems.MoveNext()) {
								ColumnMetadata metadata = metadataItems.Current;
								if(metadata.GetAttr("ColumnName") != null && ColumnNameComparer.Matches(metadata.GetAttr("ColumnName"), columnName)) {
									// A HASH key compared with "=" sets the answer to "true", and
									// a RANGE key leaves it unchanged. Any other key type, a HASH
									// key used with another operator, or a column with no key type
									// gives "false". A column missing from the metadata leaves the
									// answer unchanged.
									if(!EncodingHelper.IsEmpty(metadata.GetAttr(DescribeTableColumns.KeyTypeAttr))) {
										string keyType = metadata.GetAttr(DescribeTableColumns.KeyTypeAttr);
										if(keyType.Equals("HASH") && op.Equals("=")) {
											result = "true";
										} else if(!keyType.Equals("RANGE")) {
											result = "false"; //we need the hash key and it does not match!
										}
									} else {
										//we need the hash key.
										result = "false";
									}
									break;
								}
							}
						} finally {
							if(metadataItems != null) {
								((System.IDisposable) metadataItems).Dispose();
							}
						}
						// This check runs whenever the answer is "true", so a later RANGE
						// comparison is checked as well. A parameter that is missing or null
						// counts as an empty value.
						if(result.Equals("true")) {
							// validate the value!
							string value = comparison.Right.Text;
							if(comparison.Right.IsParameter() && parameters != null) {
								NamedValue parameter = ParameterResolver.Find(parameters, comparison.Right.Text);
								if(parameter != null && parameter.Value != null) {
									value = "" + parameter.Value;
								} else {
									value = "";
								}
							}
							if(value.Equals("")) {
								result = "false";
							}
						}
				} else {
					result = "false";
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the per-attribute condition map for a delete, with one entry per comparison,
		/// joined by ",\r\n". Only AND may combine conditions, and only = or IS may compare;
		/// anything else throws an SQLException.
		/// </summary>
		private static void BuildDeleteConditions(Condition condition, SqlTextBuilder builder, ItemCollection<NamedValue> parameters, ItemCollection<ColumnMetadata> columns, ItemCollection<ColumnExpression> selected) {
			//When deleting an item, you can specify a condition that must be satisfied for the item to be deleted. 
			if(condition is LogicalCondition) {
				LogicalCondition logical = (LogicalCondition) condition;
				if(logical.Operator == LogicalOperator.Or) {
					throw SqlExceptionFactory.Create("SQLException", "OR is not available: DynamoDB supports combining conditions with only the AND operator.");
				} else {
					// Ok so here we have nested AND conditions. Hopefully we don't have many 
					BuildDeleteConditions(logical.Left, builder, parameters, columns, selected);
					BuildDeleteConditions(logical.Right, builder, parameters, columns, selected);
				}
			} else {
				// "=" is written as a Value entry and IS as Exists false; the right side of IS is
				// never read.
				ComparisonCondition comparison = (ComparisonCondition) condition;
				string op = comparison.Operator.ToUpper();
				string function = "";
				if(op.Equals("=")) {
					function = "EQ";
				} else if(op.Equals("IS")) {
					function = "NULL";
				} else {
					throw SqlExceptionFactory.Create("SQLException", "The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.");
				}
				string columnName = comparison.Left.Text;
				ItemEnumerator<ColumnExpression> items = selected.Enumerate();
				try {
					while(items.MoveNext()) {
						ColumnExpression column = items.Current;
						if(column is ExpressionList) {
							continue;
						}
						if(column.Alias.ToLower().Equals(columnName.ToLower())) {
							columnName = column.ColumnName;
						}
					}
				} finally {
					if(items != null) {
						((System.IDisposable) items).Dispose();
					}
				}
				// The type defaults to S. A metadata match uses its internal type, or failing that
				// maps int, integer and double to N and boolean to B.
				string dataType = "S";
				ItemEnumerator<ColumnMetadata> metadataItems = columns.Enumerate();
				try {
					while(metadataItems.MoveNext()) {
						ColumnMetadata metadata = metadataItems.Current;
						if(metadata.GetAttr("ColumnName") != null && ColumnNameComparer.Matches(metadata.GetAttr("ColumnName"), columnName)) {
							if(!EncodingHelper.IsEmpty(metadata.GetAttr(DescribeTableColumns.InternalTypeAttr))) {
								dataType = metadata.GetAttr(DescribeTableColumns.InternalTypeAttr);
							} else {
								string systemType = metadata.GetAttr("SystemDataType").ToLower();
								if(systemType.Equals("int") || systemType.Equals("integer") || systemType.Equals("double") || systemType.Equals("double")) {
									dataType = "N";
								} else if(systemType.Equals("boolean")) {
									dataType = "B";
								} else {
									dataType = "S";
								}
							}
							// When the internal attribute name is set, it replaces the SQL column
							// name as the output key.
							if(!EncodingHelper.IsEmpty(metadata.GetAttr(DescribeTableColumns.InternalNameAttr))) {
								columnName = metadata.GetAttr(DescribeTableColumns.InternalNameAttr);
							}
							break;
						}
					}
				} finally {
					if(metadataItems != null) {
						((System.IDisposable) metadataItems).Dispose();
					}
				}
				// A bound parameter replaces the text only when it is found and not null;
				// otherwise the right side's own text is written.
				string value = comparison.Right.Text;
				if(comparison.Right.IsParameter() && parameters != null) {
					NamedValue parameter = ParameterResolver.Find(parameters, comparison.Right.Text);
					if(parameter != null && parameter.Value != null) {
						value = "" + parameter.Value;
					}
				}
				if((dataType.Equals("SS") || dataType.Equals("NS") || dataType.Equals("BS")) && (!function.Equals("CONTAINS") && function.Equals("BETWEEN"))) {
					throw SqlExceptionFactory.Create("SQLException", "An array column must be filtered by the CONTAINS or BETWEEN keyword.");
				}
				if(builder.Length() > 0) {
					builder.Append(",\r\n");
				}
				builder.Append("    " + EncodingHelper.Quote(columnName) + ": {\r\n");
				// N and S values are passed through EncodingHelper.Quote, while other types, such
				// as B or sets, are written as raw text.
				if(function.Equals("EQ")) {
					builder.Append("      \"Value\": {\r\n");
					if(dataType.Equals("N") || dataType.Equals("S")) {
						builder.Append("      " + EncodingHelper.Quote(dataType) + ": " + EncodingHelper.Quote(value) + "\r\n");
					} else {
						builder.Append("      " + EncodingHelper.Quote(dataType) + ": " + value + "\r\n");
					}
					builder.Append("      }\r\n");
				} else {
					builder.Append("      \"Exists\": \"false\"\r\n");
				}
				builder.Append("    }");
			}
		}

		/// <summary>
		/// Writes one attribute per inserted column through BatchOperationBase.AppendAttribute with
		/// a four-space indent. A metadata match supplies the internal type and, when set, the
		/// internal name; otherwise the alias is used and the type is "UNKNOWN".
		/// </summary>
		private void BuildAddItem(SqlTextBuilder builder, ItemCollection<NamedValue> parameters, ItemCollection<ColumnExpression> selected, ItemCollection<ColumnMetadata> columns) {

			ItemEnumerator<ColumnExpression> items = selected.Enumerate();
			try {
				while(items.MoveNext()) {
					ColumnExpression column = items.Current;
					string attributeName = column.Alias;
					string dataType = "UNKNOWN";
					ItemEnumerator<ColumnMetadata> metadataItems = columns.Enumerate();
					try {
						while(metadataItems.MoveNext()) {
							ColumnMetadata metadata = metadataItems.Current;
							if(metadata.GetAttr("ColumnName") != null && ColumnNameComparer.Matches(metadata.GetAttr("ColumnName"), attributeName)) {
								dataType = metadata.GetAttr(DescribeTableColumns.InternalTypeAttr);
								if(!EncodingHelper.IsEmpty(metadata.GetAttr(DescribeTableColumns.InternalNameAttr))) {
									attributeName = metadata.GetAttr(DescribeTableColumns.InternalNameAttr);
								}
								break;
							}
						}
					} finally {
						if(metadataItems != null) {
							((System.IDisposable) metadataItems).Dispose();
						}
					}
					string value = column.Value.Text;
					string valueType = "UNKNOWN";

					// Nested lists are skipped. A parameter that is missing or null leaves the
					// attribute out of the item.
					if(column is ExpressionList) {
						continue;
					} else if(column.Value.IsParameter() && parameters != null) {
						NamedValue parameter = ParameterResolver.Find(parameters, column.Value.Text);
						if(parameter != null) {
							if(parameter.Value != null) {
								valueType = BatchOperationBase.GetObjectType(parameter.Value, dataType, column.Alias);
								value = "" + parameter.Value;
							} else {
								continue;
							}
						} else {
							continue;
						}
					} else {
						// Literals are typed from their text via GetValueType, and bound values
						// from their runtime value via GetObjectType.
						valueType = BatchOperationBase.GetValueType(column.Value, dataType, column.Alias);
					}
					BatchOperationBase.AppendAttribute(builder, valueType, value, attributeName, column.Alias, "    ");
				}
			} finally {
				if(items != null) {
					((System.IDisposable) items).Dispose();
				}
			}
		
		}

		/// <summary>
		/// Builds an update expression. Columns with a value become "path = :paramN" assignments,
		/// while an empty literal or a missing or null parameter sends the path to a removal list.
		/// Removals are written first, after "DELETE", then assignments after "SET". For example, a
		/// = 1 with b bound to null gives "DELETE #column2 SET #column1 = :param1" when a and b are
		/// new single-segment paths.
		/// </summary>
		private void BuildUpdateExpression(SqlTextBuilder builder, ItemCollection<NamedValue> parameters, ItemCollection<ColumnExpression> selected, ItemCollection<ColumnMetadata> columns) {
			ItemList<string> assignments = new ItemList<string>();
			ItemList<string> removals = new ItemList<string>();

			ItemEnumerator<ColumnExpression> items = selected.Enumerate();
			try {
				while(items.MoveNext()) {
					ColumnExpression column = items.Current;
					if(column is ExpressionList) {
						continue;
					}
					// The alias names the target attribute, with the column name used when no
					// alias is set.
					string columnName = column.Alias;
					if(EncodingHelper.IsEmpty(columnName)) {
						columnName = column.ColumnName;
					}
					ColumnMetadata2 resolved = ResolveAttributeColumn(columnName, columns);
					string value = column.Value.Text;
					bool remove = false;
					if(column.Value.IsParameter() && parameters != null) {
						NamedValue parameter = ParameterResolver.Find(parameters, column.Value.Text);
						if(parameter != null && parameter.Value != null) {
							value = AddParameter(parameter.Value, "=", resolved.DataType, columnName);
						} else {
							remove = true;
						}
					} else {
						if(!EncodingHelper.IsEmpty(value)) {
							value = AddParameter(column.Value, "=", resolved.DataType, columnName);
						} else {
							remove = true;
						}
					}
					if(builder.Length() > 0) {
						builder.Append(",");
					}
					if(remove) {
						removals.Add(resolved.Alias);
					} else {
						assignments.Add(resolved.Alias + " = " + value);
					}
				}
			} finally {
				if(items != null) {
					((System.IDisposable) items).Dispose();
				}
			}

			// Build DELETE statement
			for(int index = 0; index < removals.Count(); index++) {
				if(index == 0) {
					builder.Append("DELETE ");
				} else {
					builder.Append(", ");
				}
				builder.Append((string) removals.Get(index));
			}

			// Build SET statement
			for(int index = 0; index < assignments.Count(); index++) {
				if(index == 0) {
					builder.Append(builder.Length() > 0 ? " SET " : "SET ");
				} else {
					builder.Append(", ");
				}
				builder.Append((string) assignments.Get(index));
			}
		}

		/// <summary>
		/// Walks pathTree depth first and appends each closed node's path to both lists,
		/// comma-separated. xpathPath uses the fixed delimiter and numbers indexed children by
		/// position, while columnPath uses the user separator and the real index. After each child,
		/// both builders are cut back to restore the parent prefix for the next sibling.
		/// </summary>
		private void BuildSelectLists(SqlTextBuilder[] lists, SqlTextBuilder xpathPath, SqlTextBuilder columnPath, ScanNode node) {
			// For example, with a closed named a, a closed index 3 beneath it, and separator ".",
			// lists[1] becomes "a,a.3", and lists[0] shows 0 in place of 3.
			if(node.IsClosed) {
				if(lists[0].Length() > 0) {
					lists[0].Append(',');
					lists[1].Append(',');
				}
				lists[0].Append(xpathPath.ToString());
				lists[1].Append(columnPath.ToString());
			}
			if(node.Children.Count() > 0) {
				int position = 0;
				System.Collections.IEnumerator children = node.Children.GetEnumerator();
				try {
					while(children.MoveNext()) {
						ScanNode child = (ScanNode) children.Current;
						// position counts only indexed children, which come first in Children, so
						// indexes 2 and 5 appear as 0 and 1 in xpathPath but as 2 and 5 in
						// columnPath.
						if(child.Index > -1) {
							int offsetL = 0;
							int offsetR = 0;
							// The delimiter is added only after a non-empty prefix, and its length
							// is recorded so the truncation below removes exactly what was
							// appended.
							if(xpathPath.Length() > 0) {
								xpathPath.Append("___melmetro___");
								columnPath.Append(separator);
								offsetL = "___melmetro___".Length;
								offsetR = separator.Length;
							}
							xpathPath.Append(position);
							columnPath.Append(child.Index);
							BuildSelectLists(lists, xpathPath, columnPath, child);
							// Cuts off the digits of position plus any delimiter; for example,
							// position 10 removes two characters plus the delimiter.
							xpathPath.SetLength((xpathPath.Length()) - ((position + "").Length + offsetL));
							columnPath.SetLength((columnPath.Length()) - ((child.Index + "").Length + offsetR));
							position++;
						} else if(!EncodingHelper.IsEmpty(child.Text)) {
							int offsetL = 0;
							int offsetR = 0;
							if(xpathPath.Length() > 0) {
								xpathPath.Append("___melmetro___");
								columnPath.Append(separator);
								offsetL = "___melmetro___".Length;
								offsetR = separator.Length;
							}
							xpathPath.Append(child.Text);
							columnPath.Append(child.Text);
							BuildSelectLists(lists, xpathPath, columnPath, child);
							xpathPath.SetLength((xpathPath.Length()) - (child.Text.Length + offsetL));
							columnPath.SetLength((columnPath.Length()) - (child.Text.Length + offsetR));
						}
					}
				} finally {
					System.IDisposable disposable = children as System.IDisposable;
					if(disposable != null) {
						disposable.Dispose();
					}
				}
			}
		}
	}
}

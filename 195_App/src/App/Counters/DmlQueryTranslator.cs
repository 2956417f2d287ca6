/*
 * Translates parsed INSERT, UPDATE and DELETE statements into N1QL text that targets documents by
 * key. For the top-level table, INSERT builds `(KEY, VALUE[, OPTIONS]) VALUES` rows in one of two
 * ways: from literal row expressions, or from a row cursor sliced into batches. INSERT ... SELECT
 * is instead built by overriding BuildSelectList to project `$insertKey`, `$insertDocument` and
 * optionally `$insertTTL`. Operations on child tables, which have a non-empty flavor field, are
 * handed to an N1qlStatementBuilder. Setting _nestedInsert redirects key and alias formatting to
 * that builder. Public entry points catch failures, store them in PendingError and return an empty
 * string. The setters must run before translation.
 */
using System;
using System.Linq;


namespace App.Counters {
	class DmlQueryTranslator : N1qlQueryBuilder {

		/// <summary>
		/// Row source for cursor-driven INSERT and DELETE; its dz() decides whether cursor mode
		/// applies and also drives the row loop in BuildInsertValues.
		/// </summary>
		private RowCursor _context;
		private TableDefinition _mutation;
		/// <summary>
		/// Modulus and remainder that pick which cursor rows this translator emits. For example,
		/// with 3 and 1 the rows at positions 1, 4, 7… are kept.
		/// </summary>
		private int _batchInsert;
		private int _batchInsertTodo;
		/// <summary>
		/// Document keys written by BuildMutationRow for top-level cursor inserts; GetKeys returns
		/// these unless a child planner is active.
		/// </summary>
		private ItemList<string> _primaryKeyValues;
		/// <summary>
		/// Set by a child-table INSERT, UPDATE or DELETE and never cleared in this class; while
		/// set, GetKeys, GetChildRowCount and the Format* overrides delegate to _childPlanner.
		/// </summary>
		private bool _nestedInsert;
		private N1qlStatementBuilder _childPlanner;
		/// <summary>
		/// This and the next two fields are set by BuildInsertSelect and read by BuildSelectList;
		/// CopyStateTo copies them so cloned translators keep the insert-select mode.
		/// </summary>
		private bool _useInsertSelect;
		private TableReference _queryTable;
		private ColumnCollection<ColumnRef> _columnsInsertSelect;

		/// <summary>
		/// When true, non-key columns whose value is a null literal are still written; when false
		/// they are skipped, and BuildTranslatedRow also computes an array-index remap. The value
		/// is also passed to the child planner's SetAllowIdColumn.
		/// </summary>
		private bool _conversionMissing;
		/// <summary>
		/// When false, BuildUpdateSetClause replaces an assignment value equal to NULL with
		/// MISSING.
		/// </summary>
		private bool _conversionExpires;

		public DmlQueryTranslator(QueryExpression session, KeyIndex<string, ColumnInfo2> aMapCatalog, SchemaRegistry propValues)
			: base(session, aMapCatalog, propValues) {
			// Defaults: plain select lists, null columns kept, NULL assignments kept, and an empty
			// key list ready for BuildMutationRow.
			_useInsertSelect = false;
			_conversionMissing = true;
			_conversionExpires = true;
			_primaryKeyValues = new ItemList<string>();
		}

		public void SetCollectErrors(bool conversionMissing) {
			this._conversionMissing = conversionMissing;
		}

		public void SetKeepNullValues(bool conversionExpires) {
			this._conversionExpires = conversionExpires;
		}

		public void SetTableMapping(TableDefinition mutation) {
			this._mutation = mutation;
		}

		/// <summary>
		/// batchInsert is used as a modulus in BuildInsertValues, so it must be non-zero for
		/// cursor-driven inserts.
		/// </summary>
		public void SetRowSource(RowCursor context, int batchInsert, int batchInsertTodo) {
			this._context = context;
			this._batchInsert = batchInsert;
			this._batchInsertTodo = batchInsertTodo;
		}

		/// <summary>
		/// Only meaningful after TranslateInsert; for child tables the keys come from the planner.
		/// </summary>
		public ItemList<string> GetKeys() {
			if (_nestedInsert) {
				return _childPlanner.GetKeys();
			} else {
				return _primaryKeyValues;
			}
		}

		public int GetChildRowCount() {
			if (_nestedInsert) {
				return _childPlanner.GetAffectedCount();
			} else {
				// -1 signals that no child-table operation ran, so there is no child row count.
				return -1;
			}
		}

		/// <summary>
		/// Builds a `/json/...` path from a field path split on PathSeparator. Each segment after
		/// the first is written as `[seg]` or `/seg`. If the delimiter spec is empty, ie decides
		/// per segment; otherwise character i-1 of the spec decides, where '[' means bracketed. For
		/// example, if PathSeparator were "." then "a.b.c" with spec ".[" yields "/json/a/b[c]". A
		/// non-empty spec therefore needs a character for every segment after the first.
		/// </summary>
		public string BuildJsonPath(string v, string path) {
			QueryBuilder ps = new QueryBuilder();

			string[] vs = KeywordValidator.xD(v, PathSeparator);
			ps.Ti("/json/").Ti(vs[0]);

			for (int i = 1; i < vs.Length; i++) {
				if (path.Equals("") ? KeywordValidator.ie(vs[i]) : path[i - 1] == '[') {
					ps.Ti("[").Ti(vs[i]).Ti("]");
				} else {
					ps.Ti("/").Ti(vs[i]);
				}
			}

			return ps.ToString();
		}

		/// <summary>
		/// Converts a raw string value into N1QL literal text chosen by a type rank. Key columns
		/// are forced to rank 5 and TTL columns to rank 4; other columns take GetTypeRank of their
		/// type. Null input returns null, and any null literal becomes "NULL".
		/// </summary>
		private string FormatTypedValue(ColumnDefinition column, string s) {
			if (s == null) {
				return null;
			}

			if (IsNullLiteral(s)) {
				return ToSqlNullLiteral(null);
			}
			int typeRank;
			if (CouchbaseContext.IsKeyColumn(column)) {
				typeRank = 5;
			} else if(CouchbaseContext.IsTtlColumn(column)) {
				typeRank = 4;
			} else {
				typeRank = GetTypeRank(column.t());
			}

			// Ranks 5 and 2 pass the value through jh and tQ, with "\"\"" as the fallback. Rank 1
			// parses a boolean (default false). Rank 3 parses a double (default 0) and prints it
			// in invariant culture, so "3.50" becomes "3.5". Rank 4 parses a long (default 0). Any
			// other rank leaves the text unchanged.
			switch (typeRank) {
				case 5:
					s = KeywordValidator.tQ(KeywordValidator.jh(s), "\"\"");
					break;
				case 1:
					bool b = KeywordValidator.tG(s, false);
					s = b ? "true" : "false";
					break;
				case 2:
					s = KeywordValidator.tQ(KeywordValidator.jh(s), "\"\"");
					break;
				case 3:
					double d = KeywordValidator.tl(s, 0d);
					s = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;

				case 4:
					long l = KeywordValidator.tD(s, 0L);
					s = "" + l;
					break;
			}

			return s;
		}

		/// <summary>
		/// Renders one VALUES or SET expression for a column. A value is literal-like if cK() is
		/// true or it is a DatePartExpression whose F() is true. Key columns and, under
		/// RequireKeyspaces, TTL columns pass non-string literals through as numeric or integer
		/// literals. Other literal values go through FormatTypedValue unless the column is flagged
		/// synthetic. Everything else is rendered by su.
		/// </summary>
		public string FormatColumnValue(ColumnDefinition column, ColumnValue v) {
			// The synthetic flag is a column property parsed as a boolean; if it is absent or
			// unparsable it is false.
			bool isSynthetic = KeywordValidator.tG(column.Rn(CouchbaseContext.IsSyntheticKey), false);

			bool isLiteral = ((v.cK() || v is DatePartExpression && ((DatePartExpression) v).F()));

			if (CouchbaseContext.IsKeyColumn(column)) {
				ExpressionInfo metaField = isLiteral ? v.cY() : null;
				if (metaField != null && metaField.F() != ValueKind.StringLiteral) {
					// non-string literal, just pass through
					return su(new DatePartExpression(ValueKind.NumericLiteral, metaField.L("")));
				} else {
					return su(v);
				}
			} else if (RequireKeyspaces && CouchbaseContext.IsTtlColumn(column)) {
				ExpressionInfo metaField = isLiteral ? v.cY() : null;
				if (metaField != null && metaField.F() != ValueKind.StringLiteral) {
					// non-string literal, just pass through
					return su(new DatePartExpression(ValueKind.IntegerLiteral, metaField.L("")));
				} else {
					return su(v);
				}
			} else if (isSynthetic ? false : isLiteral) {
				// if typed, use appropriate type
				ExpressionInfo metaField = v.cY();
				// The literal text is read with a null default and normalized to "NULL" before
				// typing, so FormatTypedValue returns "NULL" for it.
				return FormatTypedValue(column, ToSqlNullLiteral(metaField.L((string) null)));
			} else {
				return su(v);
			}
		}

		/// <summary>
		/// Builds a map from each written field path to a path with dense array indexes, used when
		/// null columns are dropped. Key, TTL and (under UseNestedJoins) parent-reference columns
		/// are skipped, as are null values. Each remaining path is resolved into a PathNode tree.
		/// For every node, the children's indexes are sorted and renumbered from 0. For example,
		/// array positions 0, 2, 5 become 0, 1, 2.
		/// </summary>
		private KeyIndex<string, string> BuildArrayIndexMap(ColumnDefinition[] columns, string[] s) {
			KeyIndex<string, string> result = new KeyIndex<string, string>();

			ItemList<string> paths = new ItemList<string>();
			ItemList<PathNode> nodes = new ItemList<PathNode>();
			PathNode root = new PathNode();
			for (int i = 0; i < columns.Length; i++) {
				ColumnDefinition column = columns[i];
				if (CouchbaseContext.IsKeyColumn(column)) {
					continue;
				}
				if (UseNestedJoins && CouchbaseContext.IsParentReference(column)) {
					continue;
				}
				if (RequireKeyspaces && CouchbaseContext.IsTtlColumn(column)) {
					continue;
				}
				bool isNull = IsNullLiteral(s[i]);
				if (isNull) {
					continue;
				}
				string fieldPath = CouchbaseContext.GetFieldPath(column);
				paths.Add(fieldPath);
				string delimiter = KeywordValidator.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
				nodes.Add(root.ResolvePath(fieldPath, delimiter, PathSeparator));
			}

			ItemList<PathNode> am = new ItemList<PathNode>();
			root.CollectKeys(am);
			using (StringEnumerator<PathNode> nodeIterator = am.GetIterator()) {
				while (nodeIterator.MoveNext()) {
					PathNode node = nodeIterator.Current;
					int[] indexes = new int[node.Children.GetCount()];
					int i = 0;

					using (StringEnumerator<PathNode> childIterator = node.Children.GetIterator()) {
						while (childIterator.MoveNext()) {
							PathNode child = childIterator.Current;
							indexes[i++] = child.Index;
						}
					}
					// Sorting before renumbering keeps the original relative order of array
					// elements.
					System.Array.Sort<int>(indexes);

					i = 0;
					foreach (int sortedInd in indexes) {
						PathNode indexNode = node.GetOrAddIndex(sortedInd);
						indexNode.Index = i;
						i++;
					}
				}
			}

			// construct and assign mapped values, ignoring _array
			QueryBuilder pathBuilder = new QueryBuilder();
			// paths and nodes were filled in step, so position i pairs each original field path
			// with its renumbered node.
			for (int i = 0; i < paths.GetCount(); i++) {
				// get column name in each iteration
				string column = paths.ItemAt(i);

				PathNode va = nodes.ItemAt(i);
				pathBuilder.y(0);
				va.AppendPath(PathSeparator, pathBuilder);

				result.g(column, pathBuilder.ToString());
			}
			return result;
		}


		/// <summary>
		/// Maps the column names of an INSERT to definitions from the table's metadata, looked up
		/// by lower-cased table name. A name that metadata rejects with ComparisonException becomes
		/// a meta column instead of failing the statement.
		/// </summary>
		private ColumnDefinition[] ResolveColumns(TableReference table, ColumnCollection<ColumnRef> cs) {
			ColumnInfo2 columnInfo = bucketMetadata.r(table.S().ToLower());
			ColumnDefinition[] columns = new ColumnDefinition[cs.m()];

			for (int i = 0; i < cs.m(); i++) {
				string n = cs.I(i).y();

				try {
					columns[i] = columnInfo.F(n);
				} catch (ComparisonException) {
					columns[i] = N1qlTranslatorBase.CreateMetaColumn(table, n, PathSeparator);
				}
			}

			return columns;
		}

		/// <summary>
		/// Fills null slots of the mapping's column array with meta columns. It requires
		/// SetTableMapping to have been called. The field name comes from the statement's column
		/// list when the slot index lies within it, and otherwise from the mapping's bmg entry.
		/// </summary>
		private void FillMissingColumns(TableReference tableName) {

			ColumnCollection<ColumnRef> cs = _columnsSpecified((DmlStatement) chf);
			for (int i = 0; i < _mutation.bmg.Length; i++) {
				if (_mutation.c[i] == null) {
					string fieldName = (i >= cs.m()) ? _mutation.bmg[i] : cs.I(i).y();
					_mutation.c[i] = N1qlTranslatorBase.CreateMetaColumn(tableName, fieldName, PathSeparator);
				}
			}
		}

		/// <summary>
		/// Reads, for each mapped column, the cursor string at its source index k[i];
		/// BuildMutationRow uses these strings as the row's raw values. Slots where dU is false
		/// stay null, and FormatTypedValue later keeps them null.
		/// </summary>
		public static string[] GetSourceColumnNames(TableDefinition _mutation, RowCursor _context) {
			string[] names = new string[_mutation.c.Length];
			for (int i = 0; i < _mutation.c.Length; i++) {
				int sourceIndex = _mutation.k[i];
				if (_context.dU(sourceIndex)) {
					names[i] = _context.dn(sourceIndex);
				}
			}
			return names;
		}

		/// <summary>
		/// Formats every column's value for one row and returns the formatted strings, plus the
		/// index remap when null columns are dropped. Passing values as null selects string mode,
		/// where strArray holds raw strings. Supplying more values than columns throws. Supplying
		/// fewer throws at the first missing column; with 3 columns and 2 values, that is the
		/// column at index 2.
		/// </summary>
		public ColumnMapping BuildTranslatedRow(ColumnDefinition[] columns, ColumnValue[] values, string[] strArray) {
			ColumnMapping mapping = new ColumnMapping();
			mapping.Names = new string[columns.Length];
			bool isSQLValueArray = values == null;
			int nrSpecifiedColumns = isSQLValueArray ? strArray.Length : values.Length;

			if (nrSpecifiedColumns > columns.Length) {
				string obj = "Couchbase";
				object[] obj2 = new object[5];
				obj2[0] = "Column count mismatch. Column list has ";
				obj2[1] = nrSpecifiedColumns;
				obj2[2] = " values, but only ";
				obj2[3] = columns.Length;
				obj2[4] = " columns expected";
				throw new ComparisonException(obj, string.Concat(obj2));
			}
			for (int i = 0; i < columns.Length; i++) {
				string name = columns[i].D();
				ColumnDefinition field = columns[i];

				// True when the active source, expressions or strings, has no entry at index i.
				if (!((isSQLValueArray || values.Length > i) && (!isSQLValueArray || strArray.Length > i))) {
					throw new ComparisonException("Couchbase", "Value for column [" + name + "] not provided in row");
				}
				if (isSQLValueArray) {
					mapping.Names[i] = FormatTypedValue(field, strArray[i]);
				} else {
					mapping.Names[i] = FormatColumnValue(field, values[i]);
				}
			}

			if (!_conversionMissing) {
				mapping.Lookup = BuildArrayIndexMap(columns, mapping.Names);
			}

			return mapping;
		}



		/// <summary>
		/// Renders one literal VALUES row as "(key, {json}[, {expiration}])". Non-key columns
		/// become path/value pairs in segmentMap, addressed by BuildJsonPath after any array-index
		/// remap. If no such column survives, the document is "{}".
		/// </summary>
		private string BuildValuesRow(ColumnDefinition[] columns, ColumnValue[] values) {
			string primaryKey = null;
			string expires = null;
			bool isEmptyJSONSegments = true;
			AssignmentBuilder segmentMap = new AssignmentBuilder();
			segmentMap.E(false);


			ColumnMapping preparedMutation = BuildTranslatedRow(columns, values, null);

			// Prepare key/value components
			for (int i = 0; i < columns.Length; i++) {
				ColumnDefinition column = columns[i];
				string value = preparedMutation.Names[i];


				if (CouchbaseContext.IsKeyColumn(column)) {
					// _id
					if (IsEmptyLiteral(value)) {
						continue;
					}
					primaryKey = value;
				} else if (RequireKeyspaces && CouchbaseContext.IsTtlColumn(column)) {
					// _expire
					if (KeywordValidator.ji(value)) {
						continue;
					}
					expires = value;
				} else {
					// With _conversionMissing false, null-valued fields are left out of the
					// document entirely instead of being written as NULL.
					if (_conversionMissing || !IsNullLiteral(value)) {
						// other column
						isEmptyJSONSegments = false;

						string fieldPath = CouchbaseContext.GetFieldPath(column);
						if (preparedMutation.Lookup != null && preparedMutation.Lookup.ContainsKey(fieldPath)) {
							fieldPath = preparedMutation.Lookup.r(fieldPath);
						}

						string delimiter = KeywordValidator.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
						string fqn = BuildJsonPath(fieldPath, delimiter);

						segmentMap.o(fqn, ToSqlNullLiteral(value));
					}
				}
			}

			if (primaryKey == null) {
				throw new ComparisonException("Couchbase", "INSERT row must provide a value for the primary key");
			}

			// Construct insert SQL segment
			QueryBuilder ps = new QueryBuilder();
			ps.Ti("(").Ti(primaryKey).Ti(", ");
			if (isEmptyJSONSegments) {
				ps.Ti("{}");
			} else {
				ps.Ti(segmentMap.ToString());
			}
			if (RequireKeyspaces) {
				// NULLIF(..., 0) turns an expiration of 0 into NULL, and a row with no TTL column
				// writes NULLIF(NULL, 0).
				ps.Ti(", {\"expiration\":NULLIF(").Ti(ToSqlNullLiteral(expires)).Ti(", 0)}");
			}

			ps.Ti(")");

			return ps.ToString();
		}


		/// <summary>
		/// Cursor-driven counterpart of BuildValuesRow for the cursor's current row. Values come
		/// from GetSourceColumnNames and are typed through BuildTranslatedRow's string mode. Each
		/// non-empty key is also recorded, via xm, in _primaryKeyValues for GetKeys.
		/// </summary>
		private string BuildMutationRow() {
			string pkey = null;
			string _expires = null;
			bool isEmptyDocument = true;
			AssignmentBuilder segmentMap = new AssignmentBuilder();
			segmentMap.E(false);


			string[] columnNames = GetSourceColumnNames(_mutation, _context);

			// Parse out JSON
			ColumnMapping preparedMutation = BuildTranslatedRow(_mutation.c, null, columnNames);

			// Extract ID
			for (int i = 0; i < _mutation.bmg.Length; i++) {
				ColumnDefinition column = _mutation.c[i];
				string value = preparedMutation.Names[i];


				if (CouchbaseContext.IsKeyColumn(column)) {
					// _id
					if (IsEmptyLiteral(value)) {
						continue;
					}
					_primaryKeyValues.Add(KeywordValidator.xm(value, true));
					pkey = value;
				} else if (RequireKeyspaces && CouchbaseContext.IsTtlColumn(column)) {
					// _expire
					if (KeywordValidator.ji(value)) {
						continue;
					}
					_expires = value;
				} else {
					if (_conversionMissing || !IsNullLiteral(value)) {
						// other column
						isEmptyDocument = false;

						string fieldPath = CouchbaseContext.GetFieldPath(column);
						if (preparedMutation.Lookup != null && preparedMutation.Lookup.ContainsKey(fieldPath)) {
							fieldPath = preparedMutation.Lookup.r(fieldPath);
						}

						string delimiter = KeywordValidator.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
						string fqn = BuildJsonPath(fieldPath, delimiter);

						segmentMap.o(fqn, ToSqlNullLiteral(value));
					}
				}
			}

			if (pkey == null) {
				throw new ComparisonException("Couchbase", "INSERT row must provide a value for the primary key");
			}

			// Insert
			QueryBuilder ps = new QueryBuilder();
			// insert (KEY, VALUE) value (1, {"name":"fox"})
			// insert (KEY, VALUE, OPTIONS) value (1, {"name":"tim"}, {"expiration": 0})
			ps.Ti("(").Ti(pkey).Ti(", ");
			if (isEmptyDocument) {
				ps.Ti("{}");
			} else {
				ps.Ti(segmentMap.ToString());
			}
			if (RequireKeyspaces) {
				ps.Ti(", {\"expiration\":NULLIF(").Ti(ToSqlNullLiteral(_expires)).Ti(", 0)}");
			}
			ps.Ti(")");


			return ps.ToString();
		}

		/// <summary>
		/// Builds the SET list for UPDATE. TTL assignments are wrapped in NULLIF(..., 0). Literal
		/// values are typed with FormatColumnValue, expressions go through su, and an assignment
		/// with no value goes through su as a whole. A failed flavor lookup sets PendingError and
		/// returns an empty string. A column lookup failure inside the loop is not caught here.
		/// </summary>
		public override string BuildUpdateSetClause(ColumnCollection<ColumnRef> columns) {
			string tn;
			try {
				tn = schemaInfo.GetFlavorField(chf.cR().S());
			} catch (ComparisonException ex) {
				PendingError = ex;
				return "";
			}
			QueryBuilder cs = new QueryBuilder();

			ColumnInfo2 columnInfo = bucketMetadata.r(chf.Z().ToLower());
			bool expiresUpdated = false;
			using (ExpressionCursor<ColumnRef> assignments = columns.D()) {
				while (assignments.MoveNext()) {
					ColumnRef assignment = assignments.Current;

					ColumnDefinition column = columnInfo.F(assignment.y());
					string cs1;
					if (RequireKeyspaces && CouchbaseContext.IsTtlColumn(column)) {
						expiresUpdated = true;
						ColumnValue cexpire = assignment.cT();
						if (cexpire.cK() || (cexpire is DatePartExpression && ((DatePartExpression) cexpire).F())) {
							cs1 = ToSqlNullLiteral(FormatColumnValue(column, cexpire));
						} else {
							cs1 = su(assignment.cT());
						}

						cs1 = "NULLIF(" + cs1 + ", 0)";
					} else {
						if (assignment.cT() != null) {
							ColumnValue cstr = assignment.cT();
							if (cstr.cK() || (cstr is DatePartExpression && ((DatePartExpression) cstr).F())) {
								cs1 = ToSqlNullLiteral(FormatColumnValue(column, cstr));
							} else {
								cs1 = su(assignment.cT());
							}
						} else {
							cs1 = su(assignment);
						}
					}

					if (cs.y() > 0) { cs.Ti(", "); }
					cs.Ti(sg(assignment));
					cs.Ti(" = ");
					// When null values are not kept, a NULL result is replaced by MISSING.
					cs.Ti(((_conversionExpires || !KeywordValidator.tw(cs1, "NULL")) ? cs1 : "MISSING"));
				}
			}

			// A non-empty flavor field marks a child table, whose updates may not touch the parent
			// document's TTL.
			if (!KeywordValidator.ji(tn) && expiresUpdated) {
				throw new ComparisonException("Couchbase", "Child table UPDATE cannot affect the parent table TTL");
			}

			// For a top-level table whose SET does not mention the TTL, META(alias).expiration is
			// assigned to itself so the existing expiration is written back unchanged.
			if (KeywordValidator.ji(tn) && !expiresUpdated && RequireKeyspaces) {
				if (cs.y() > 0) { cs.Ti(", "); }
				string cs2 = "META(" + CouchbaseContext.QuoteIdentifier(chf.cR().H()) + ").expiration";
				cs.Ti(cs2).Ti(" = ").Ti(cs2);
			}

			return cs.ToString();
		}

		/// <summary>
		/// Outside insert-select mode this defers to the base class. Inside it, the SELECT's
		/// projection is rebuilt positionally against the INSERT column list into key, document and
		/// optional TTL aliases, which BuildInsertSelect then references.
		/// </summary>
		public override string BuildSelectList(ColumnCollection<ColumnRef> columns) {
			if (!_useInsertSelect) {
				return base.BuildSelectList(columns);
			} else {
				if (columns.m() != _columnsInsertSelect.m()) {
					throw new ComparisonException("Couchbase", "INSERT columns and SELECT columns must have the same number of columns");
				}

				ColumnInfo2 columnInfo = bucketMetadata.r(_queryTable.S().ToLower());
				ColumnValue pkExpr = null;
				ColumnValue expiresExpr = null;

				bool isEmptyJSONSegments = true;
				AssignmentBuilder segmentMap = new AssignmentBuilder();
				segmentMap.E(false);

				for (int i = 0; i < columns.m(); i++) {
					ColumnRef insertColumn = _columnsInsertSelect.I(i);
					ColumnDefinition column = columnInfo.F(insertColumn.y());

					if (CouchbaseContext.IsKeyColumn(column)) {
						// Only a literal whose kind is not a string literal is re-wrapped as a
						// numeric literal; other key expressions are projected as given.
						ExpressionInfo meta = columns.I(i).cK() ? columns.I(i).cY() : null;
						if (meta != null && meta.F() != ValueKind.StringLiteral) {
							// non-string literal, just pass through
							pkExpr = new ColumnAssignment(columns.I(i).N(), new DatePartExpression(ValueKind.NumericLiteral, meta.L("")));
						} else {
							pkExpr = columns.I(i);
						}
					} else if (RequireKeyspaces && CouchbaseContext.IsTtlColumn(column)) {
						expiresExpr = columns.I(i);
					} else {
						// Just create mapping
						isEmptyJSONSegments = false;

						string fieldPath = CouchbaseContext.GetFieldPath(column);
						string delimiter = KeywordValidator.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
						string fqn = BuildJsonPath(fieldPath, delimiter);
						// The alias is removed so the expression can be placed inside the document
						// object literal.
						ColumnValue channelData = CloneWithoutAlias(columns.I(i));

						segmentMap.o(fqn, su(channelData));
					}
				}

				if (pkExpr == null) {
					throw new ComparisonException("Couchbase", "INSERT SELECT expression must assign value to primary key");
				}

				QueryBuilder ps = new QueryBuilder();
				ps.Ti(su(pkExpr));
				ps.Ti(" AS ").Ti("`$insertKey`");
				ps.Ti(", ");
				if (isEmptyJSONSegments) {
					ps.Ti("{}");
				} else {
					ps.Ti(segmentMap.ToString());
				}
				ps.Ti(" AS ").Ti("`$insertDocument`");

				// The TTL alias is projected only when a TTL column was selected.
				if (RequireKeyspaces && expiresExpr != null) {
					ps.Ti(", {\"expiration\":NULLIF(");
					ps.Ti(su(expiresExpr));
					ps.Ti(", 0)} AS ").Ti("`$insertTTL`");
				}

				return ps.ToString();
			}
		}

		/// <summary>
		/// Writes the INSERT header and its VALUES rows. In cursor mode, rows come from the cursor,
		/// filtered by the batch slice. Otherwise, rows are the statement's literal expression rows
		/// resolved against the column list. Any failure sets PendingError and returns an empty
		/// string.
		/// </summary>
		private string BuildInsertValues(DmlStatement statement, TableReference tableName, bool isValueInserted) {
			QueryBuilder ps = new QueryBuilder();
			ps.Ti(statement.D());
			ps.Ti(" INTO ");
			try {
				ps.Ti(GetTableReference(tableName));
			} catch (Exception ex) {
				PendingError = ex;
				return "";
			}
			if (RequireKeyspaces) {
				ps.Ti("(KEY, VALUE, OPTIONS) VALUES ");
			} else {
				ps.Ti("(KEY, VALUE) VALUES ");
			}

			bool first = true;
			if (isValueInserted) {
				int rowIndex = 0;

				// Referencing this.mutation
				FillMissingColumns(tableName);

				// BuildInsert has already called dz() once to choose this path, so the first row
				// is processed before dz() is called again.
				do {
					// For example, with _batchInsert 2 and _batchInsertTodo 0, rows 0, 2, 4… are
					// written. If no row falls in the slice, the text ends after VALUES with no
					// rows.
					if (rowIndex % _batchInsert != _batchInsertTodo) { rowIndex++; continue; } rowIndex++;
					if (!first) { ps.Ti(", "); } first = false;
					try {
						ps.Ti(BuildMutationRow());
					} catch (Exception ex) {
						PendingError = ex;
						return "";
					}
				} while (_context.dz());
			} else {
				ColumnDefinition[] columns;
				try {
					columns = ResolveColumns(tableName, _columnsSpecified(statement));
				} catch (Exception ex) {
					PendingError = ex;
					return "";
				}

				using (ExpressionCursor<ColumnValue[]> rows = statement.E().D()) {
					while (rows.MoveNext()) {
						ColumnValue[] record = rows.Current;
						if (!first) { ps.Ti(", "); } first = false;
						try {
							ps.Ti(BuildValuesRow(columns, record));
						} catch (Exception ex) {
							PendingError = ex;
							return "";
						}
					}
				}
			}
			return ps.ToString();
		}

		/// <summary>
		/// The insert-select fields are set before xu translates the SELECT, so any BuildSelectList
		/// call made during that translation takes the alias-producing branch. The KEY, VALUE and
		/// OPTIONS clause then names those aliases.
		/// </summary>
		private string BuildInsertSelect(DmlStatement statement) {
			_useInsertSelect = true;
			_queryTable = statement.cR();
			_columnsInsertSelect = statement.cc();
			try {
				xu(statement.W());
			} catch (Exception ex) {
				PendingError = ex;
				return "";
			}
			QueryBuilder ps = new QueryBuilder();

			try {
				ps.Ti(statement.D());
				ps.Ti(" INTO ").Ti(GetTableReference(_queryTable));
			} catch (Exception ex) {
				PendingError = ex;
				return "";
			}
			ps.Ti("(KEY ").Ti("`$insertKey`");
			ps.Ti(", VALUE ").Ti("`$insertDocument`");
			if (RequireKeyspaces) {
				ps.Ti(", OPTIONS ").Ti("`$insertTTL`");
			}
			ps.Ti(") ").Ti(n.ToString());

			return ps.ToString();
		}

		/// <summary>
		/// The VALUES path is taken when the statement has no W() source, or when it has one and
		/// the cursor supplies rows; otherwise the statement becomes INSERT ... SELECT. Either way,
		/// inserted keys are returned under the document-id field name.
		/// </summary>
		private string BuildInsert(DmlStatement statement) {
			TableReference tname = statement.cR();

			bool isValueInserted = statement.W() != null && _context != null && _context.dz();

			string ret = ((isValueInserted || statement.W() == null) ? BuildInsertValues(statement, tname, isValueInserted) : BuildInsertSelect(statement));

			return ret + " RETURNING META().id AS " + CouchbaseContext.QuoteIdentifier(CouchbaseContext.DocumentIdField(PathSeparator));
		}

		/// <summary>
		/// Splits on the flavor field: an empty field means a top-level insert, while a non-empty
		/// one builds a child planner. A multi-part flavor path requires UseNestedJoins. Child
		/// tables reject UPSERT and server-side INSERT SELECT. They take rows either from the
		/// cursor, after FillMissingColumns, or from literal rows.
		/// </summary>
		public override string TranslateInsert() {
			DmlStatement statement = (DmlStatement) chf;

			string tn;
			try {
				tn = schemaInfo.GetFlavorField(statement.cR().S());
			} catch (ComparisonException ex) {
				PendingError = ex;
				return "";
			}
			string[] pathParts = KeywordValidator.xD(tn, AliasSeparator);

			if (pathParts.Length > 1 && !UseNestedJoins) {
				PendingError = new ComparisonException("Couchbase", "Nested child table INSERT operations are unsupported without NewChildJoinsMode");
				return "";
			}

			try {
				if (!KeywordValidator.ji(tn)) {
					if (statement is UpsertStatement) {
						PendingError = new ComparisonException("Couchbase", "Child table UPSERT operations are unsupported");
						return "";
					}

					_nestedInsert = true; // so subqueries can tell what is happening

					_childPlanner = new N1qlStatementBuilder(this, statement.Z(), bucketMetadata, schemaInfo);
					_childPlanner.SetKeepExpiry(RequireKeyspaces);
					_childPlanner.SetSeparator(PathSeparator);
					_childPlanner.SetAllowIdColumn(_conversionMissing);
					_childPlanner.SetUseDocumentKey(UseNestedJoins);

					bool isValueInserted = statement.W() != null && _context != null && _context.dz();
					bool isInsertSelect = statement.W() != null && !isValueInserted;

					if (isInsertSelect) {
						PendingError = new ComparisonException("Couchbase", "Server-side child table INSERT SELECT operations are unsupported");
						return "";
					}

					if (isValueInserted) {
						// Referencing this.mutation
						FillMissingColumns(statement.cR());
						_childPlanner.SetChildRowSource(_mutation, _context, _batchInsert, _batchInsertTodo);
					} else {
						ColumnDefinition[] columns;
						try {
							columns = ResolveColumns(statement.cR(), _columnsSpecified(statement));
						} catch (Exception ex) {
							PendingError = ex;
							return "";
						}
						_childPlanner.SetChildRows(columns, statement.E());
					}
					try {
						return _childPlanner.BuildStatement();
					} catch (Exception ex) {
						PendingError = ex;
						return "";
					}
				} else {
					return BuildInsert(statement);
				}

			} catch (Exception ex) {
				PendingError = ex;
				return "";
			}

		}

		/// <summary>
		/// Key references go to the child planner during child operations. During insert-select
		/// they go to the base class, and otherwise they become META(alias).id.
		/// </summary>
		protected internal override string FormatKeyRef(string s) {
			if (_nestedInsert) {
				return _childPlanner.BuildConcatKey(s);
			}
			if (_useInsertSelect) {
				return base.FormatKeyRef(s);
			}
			return "META(" + CouchbaseContext.QuoteIdentifier(s) + ").id";
		}


		protected internal override string FormatTableAlias(TableReference t) {
			if (_nestedInsert) {
				return _childPlanner.LookupKeyAlias(t.S());
			} else {
				return base.FormatTableAlias(t);
			}
		}

		protected internal override string FormatBucketAlias(TableReference t) {
			if (_nestedInsert) {
				return _childPlanner.LookupValueAlias(t.S());
			} else {
				return base.FormatTableAlias(t);
			}
		}

		protected internal override string FormatValueRef(string s) {
			if (_nestedInsert) {
				return _childPlanner.LookupValueAlias(s);
			} else {
				return base.FormatValueRef(s);
			}
		}


		/// <summary>
		/// Reports whether a child-table operation is active, so nested translation can tell.
		/// </summary>
		protected internal override bool IsNestedQuery() {
			bool defaultR = _nestedInsert;
			return defaultR;
		}



		/// <summary>
		/// Rejects statements with an F() part as bulk updates. Child tables get a planner
		/// configured like the insert one, and their SET clauses are scoped by the resolver's
		/// current node when key paths resolve, or by a node built from the source otherwise.
		/// Top-level updates add USE KEYS and the key filter before the base translation, then
		/// return the updated ids.
		/// </summary>
		public override string TranslateUpdate() {
			UpdateStatement statement = (UpdateStatement) chf;

			if (statement.F() != null) {
				PendingError = new ComparisonException("Couchbase", "Bulk UPDATEs are not supported");
				return "";
			}

			string tn;
			try {
				tn = schemaInfo.GetFlavorField(statement.cR().S());
			} catch (ComparisonException ex) {
				PendingError = ex;
				return "";
			}
			string[] pathParts = KeywordValidator.xD(tn, AliasSeparator);

			if (pathParts.Length > 1 && !UseNestedJoins) {
				PendingError = new ComparisonException("Couchbase", "Nested child table UPDATE operations are unsupported without NewChildJoinsMode");
				return "";
			}

			if (!KeywordValidator.ji(tn)) {
				_nestedInsert = true; // so subqueries can tell what is happening

				_childPlanner = new N1qlStatementBuilder(this, statement.Z(), bucketMetadata, schemaInfo);
				_childPlanner.SetKeepExpiry(RequireKeyspaces);
				_childPlanner.SetSeparator(PathSeparator);
				_childPlanner.SetAllowIdColumn(_conversionMissing);
				_childPlanner.SetUseDocumentKey(UseNestedJoins);

				ProjectionResolver resolver = new ProjectionResolver(schemaInfo, bucketMetadata);
				try {
					resolver.Initialize(statement, statement.cQ());
				} catch (Exception ex) {
					PendingError = ex;
					return "";
				}

				bool hasKeys = !(ResolveKeysPaths(resolver) == null);

				ProjectionNode node;
				if (hasKeys) {
					node = resolver.GetCurrentNode();
				} else {
					node = ProjectionNode.FromSource(statement.cQ());
				}


				_childPlanner.SetChildSetClauses(statement.cc(), statement.cQ(), node);
				try {
					return _childPlanner.BuildStatement();
				} catch (Exception ex) {
					PendingError = ex;
					return "";
				}
			} else {
				QueryBuilder ps = new QueryBuilder();

				try {
					AppendUseKeys(statement.cQ(), false, true);
					AppendKeyFilter();
					ps.Ti(base.TranslateUpdate());
				} catch (Exception ex) {
					PendingError = ex;
					return "";
				}

				ps.Ti(" RETURNING META().id AS ");
				ps.Ti(CouchbaseContext.QuoteIdentifier(CouchbaseContext.DocumentIdField(PathSeparator)));

				return ps.ToString();
			}

		}


		/// <summary>
		/// Top-level DELETE is built from the statement's filter only; a cursor-driven delete is
		/// rejected here.
		/// </summary>
		private string BuildDelete(DeleteStatement statement) {


			bool useInsertSelect = statement.C() != null && _context != null && _context.dz();
			if (useInsertSelect) {
				throw new ComparisonException("Couchbase", "Bulk DELETE should never be executed on buckets.");
			}

			QueryBuilder ps = new QueryBuilder();

			AppendUseKeys(statement.cQ(), false, true);
			AppendKeyFilter();

			ps.Ti(base.TranslateDelete());
			ps.Ti(" RETURNING META().id AS ");
			ps.Ti(CouchbaseContext.QuoteIdentifier(CouchbaseContext.DocumentIdField(PathSeparator)));

			return ps.ToString();
		}


		/// <summary>
		/// Child-table deletes either take keys from the cursor, which requires UseNestedJoins, or
		/// use the statement's filter scoped like the child UPDATE; a server-side DELETE SELECT is
		/// rejected. Top-level deletes go to BuildDelete. Errors from either path end in
		/// PendingError and an empty result.
		/// </summary>
		public override string TranslateDelete() {
			DeleteStatement statement = (DeleteStatement) chf;

			string tn;
			try {
				tn = schemaInfo.GetFlavorField(statement.cR().S());
			} catch (ComparisonException ex) {
				PendingError = ex;
				return "";
			}
			string[] pathParts = KeywordValidator.xD(tn, AliasSeparator);

			if (pathParts.Length > 1 && !UseNestedJoins) {
				PendingError = new ComparisonException("Couchbase", "Nested child table DELETE operations are unsupported without NewChildJoinsMode");
				return "";
			}

			try {
				if (!KeywordValidator.ji(tn)) {
					_nestedInsert = true;
					_childPlanner = new N1qlStatementBuilder(this, statement.Z(), bucketMetadata, schemaInfo);
					_childPlanner.SetKeepExpiry(RequireKeyspaces);
					_childPlanner.SetSeparator(PathSeparator);
					_childPlanner.SetUseDocumentKey(UseNestedJoins);

					bool isValueDelete = statement.C() != null && _context != null && _context.dz();

					if (statement.C() != null && !isValueDelete) {
						throw new ComparisonException("Couchbase", "Server-side child table DELETE SELECT operations are unsupported");
					}

					if (isValueDelete) {
						// Referencing this.mutation
						if (!UseNestedJoins) {
							throw new ComparisonException("Couchbase", "Child table DELETE only supported with NewChildJoinsMode");
						}

						_childPlanner.SetDeleteSource(_mutation, _context);
					} else {
						ProjectionResolver resolver = new ProjectionResolver(schemaInfo, bucketMetadata);
						resolver.Initialize(statement, statement.cQ());

						bool hasKeys = !(ResolveKeysPaths(resolver) == null);

						ProjectionNode node;
						if (hasKeys) {
							node = resolver.GetCurrentNode();
						} else {
							node = ProjectionNode.FromSource(statement.cQ());
						}

						_childPlanner.SetDeleteFilter(statement.cQ(), node);
					}

					return _childPlanner.BuildStatement();
				} else {
					return BuildDelete(statement);
				}
			} catch (Exception ex) {
				PendingError = ex;
				return "";
			}
		}


		/// <summary>
		/// The node is not used; every nested statement is created with an empty alias.
		/// </summary>
		public override QueryExpression CreateStatement(IQueryNode node) {
			QueryExpression pSelect = CreateStatement("");
			return pSelect;
		}

		/// <summary>
		/// Each new statement receives a cloned translator, so nested translation inherits this
		/// translator's flags and insert-select state.
		/// </summary>
		public override QueryExpression CreateStatement(string alias) {
			QueryExpression ret = new N1qlStatement();

			ret.A(CloneTranslator());

			var temp = ret;

			return temp;
		}



		/// <summary>
		/// Copies the conversion flags and insert-select fields. The row source, table mapping,
		/// batch settings and child-planner state are not copied.
		/// </summary>
		protected internal void CopyStateTo(DmlQueryTranslator ins) {
			base.CopyStateTo(ins);
			ins.SetCollectErrors(_conversionMissing);
			ins.SetKeepNullValues(_conversionExpires);

			ins._useInsertSelect = this._useInsertSelect;
			ins._queryTable = this._queryTable;
			ins._columnsInsertSelect = this._columnsInsertSelect;
		}

		protected internal DmlQueryTranslator CloneTranslator() {
			DmlQueryTranslator _new = new DmlQueryTranslator(che, bucketMetadata, schemaInfo);
			CopyStateTo(_new);
			return _new;
		}


		/// <summary>
		/// Returns the explicit INSERT column list if it has any entries. Otherwise it lists every
		/// column of the table in metadata order, so VALUES rows must then match the table
		/// definition.
		/// </summary>
		private ColumnCollection<ColumnRef> _columnsSpecified(DmlStatement statement) {
			if (statement.cc().m() > 0) { return statement.cc(); }

			ColumnCollection<ColumnRef> cs = new ColumnCollection<ColumnRef>();

			// table definition (DEFAULT support)
			// may trigger exception here
			ColumnInfo2 tableInfo = bucketMetadata.r(statement.cR().S().ToLower());
			for (int i = 0; i < tableInfo.N(); i++) {
				ColumnDefinition col = tableInfo.X(i);
				ColumnBinding colExpr = new ColumnBinding(statement.cR(), col.D());
				cs.Add(colExpr);
			}

			return cs;
		}


#region


		/// <summary>
		/// Treats null, text that ji accepts after trimming, "null" as judged by tw, and an empty
		/// quoted string as empty; key columns with such values are skipped.
		/// </summary>
		public static bool IsEmptyLiteral(string s) {
			return s == null ? true : (KeywordValidator.ji(s = s.Trim()) || KeywordValidator.tw(s, "null") || s.Equals("\"\""));
		}

		/// <summary>
		/// Only null, or text matching "null" under tw after trimming, counts as a null literal.
		/// </summary>
		public static bool IsNullLiteral(string s) {
			if (s == null) {
				return true;
			}

			s = s.Trim();

			return KeywordValidator.tw(s, "null");
		}
		/// <summary>
		/// Normalizes any null literal, including a C# null, to the N1QL keyword NULL and returns
		/// other text unchanged.
		/// </summary>
		public static string ToSqlNullLiteral(string s) {
			return IsNullLiteral(s) ? "NULL" : s;
		}

		#endregion

	}
}

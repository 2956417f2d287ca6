/*
 * Builds the text of one N1QL UPDATE statement that edits an array or nested object stored inside
 * a document, so inserts, updates and deletes on a child table become changes to that document.
 * Callers set options (S, N, o, H) and pick the operation: c or the batch w for insert, j for
 * update, the filter w or B for delete. They then call S(), which reads the table's path from
 * metadata, resolves the document keys and appends the SET clause for the chosen mode.
 * BuildForClauses registers `$key`/`$value` aliases in two shared maps, and the insert, update and
 * delete builders and A, g and Y read those aliases back. After S(), o() and V() report the row
 * count and keys that batch inserts and batch deletes record.
 */
using System;

namespace galdavo {
	internal sealed class dcO {
		private dcn generator;
		private IOF<string, SV> schemas;
		private dOn metadata;
		private string tableName;
		/// <summary>
		/// Alternating kind/name pairs from metadata.VC, where a kind of "a" marks an array
		/// segment; S() sets this before any clause is built.
		/// </summary>
		private string[] pathParts;
		/// <summary>
		/// Maps a path to its key alias; AddKeyAlias fills it and A reads it.
		/// </summary>
		private IOF<string, string> keyAliases;
		/// <summary>
		/// Maps a path to its value alias; S() stores the quoted table name under the empty path as
		/// the root source.
		/// </summary>
		private IOF<string, string> valueAliases;
		private blV mode;
		private bool nestedTable;
		private bool preserveExpiration;
		private bool rawValues;
		private string idColumn;
		/// <summary>
		/// When p is true the code reads a literal key list through c(); otherwise it uses the
		/// condition in a. Set by ResolveInsertKey, CollectDeleteKeys, j or the filter w.
		/// </summary>
		private dcl keys;
		private bzJ[] insertColumns;
		private bTy<bTT[]> insertRows;
		private bTy<bTq> assignments;
		private bTS updateFilter;
		private bTS deleteFilter;
		/// <summary>
		/// Filled by CollectDeleteKeys; when set, AppendDelete matches these keys instead of
		/// deleteFilter.
		/// </summary>
		private bOy<string> deleteKeys;
		private Wg batchRows;
		private Wh batchColumns;
		/// <summary>
		/// A batch insert uses only the cursor rows whose index modulo batchStride equals
		/// batchOffset.
		/// </summary>
		private int batchStride;
		private int batchOffset;
		private bOy<string> affectedKeys;
		/// <summary>
		/// Stays -1 unless a batch insert or a batch delete counts its rows.
		/// </summary>
		private int affectedCount;

		internal dcO(dcn generator, string tableName, IOF<string, SV> schemas, dOn metadata) {
			this.generator = generator;
			this.tableName = tableName;
			this.schemas = schemas;
			this.metadata = metadata;
			idColumn = (".");
			keyAliases = new IOF<string, string>();
			valueAliases = new IOF<string, string>();
			this.affectedCount = -1;
			affectedKeys = new bOy<string>();
		}

		public void S(bool nested) {
			nestedTable = nested;
		}

		public void N(string column) {
			idColumn = column;
		}

		public void o(bool preserve) {
			preserveExpiration = preserve;
		}

		public void H(bool raw) {
			rawValues = raw;
		}

		/// <summary>
		/// When metadata marks the table as an array table, the row builders keep only the "value"
		/// column as the element instead of writing an object.
		/// </summary>
		public bool e() {
			bool isArray = metadata.Vk(tableName);
			return isArray;
		}

		public int o() {
			int count = this.affectedCount;
			return count;
		}

		public bOy<string> V() {
			bOy<string> result = affectedKeys;
			return result;
		}

		/// <summary>
		/// Numbers the alias with keyAliases.e() taken before the add, and records it under the
		/// path so A can look it up later.
		/// </summary>
		private string AddKeyAlias(string path) {
			string alias = (("`$key") + (keyAliases.e()) + "`");
			keyAliases.d(path, alias);
			string result = alias;
			return result;
		}

		private string AddValueAlias(string path) {
			// Subtracts one because S() has already stored the root alias under the empty path in
			// valueAliases before any alias is added here.
			string alias = (("`$value") + ((valueAliases.e() - 1)) + "`");
			valueAliases.d(path, alias);
			string result = alias;
			return result;
		}

		/// <summary>
		/// Builds a child row id expression. With no path parts it is the table's META().id.
		/// Otherwise CONCAT joins the document id with '$' and the TOSTRING of each array level's
		/// key alias, in path order. Aliases are read from keyAliases, so BuildForClauses or
		/// AddKeyAlias must already have registered them. Example: parts [a, items] add the aliases
		/// for the empty path and for items.
		/// </summary>
		public string A(string table) {
			string[] parts = metadata.VC(table);
			{
				if ((parts == null)) {
					string expression = (("META(") + ((dOu.Q(tableName))) + (").id"));
					return expression;
				}
			}
			ddI result = new ddI();
			{
				result.sF((("CONCAT(META(`") + (tableName) + ("`).id")));
				ddI path = new ddI();
				{
					// Parts come in kind/name pairs, so the index steps by two; an array level's
					// key alias is looked up for the path before its own name is added.
					for (int index = 0; index < parts.Length; index += 2) {
						string kind = parts[index];
						string name = parts[(index + 1)];
						{
							if ((String.Equals(kind, "a"))) {
								result.sF((", '") + ('$') + ("', TOSTRING(") + (keyAliases.N(path.ToString())) + ")");
							}
						}
						{
							if ((index > 0)) {
								path.sF(metadata.Q());
							}
						}
						path.sF(name);
					}
				}
				// The key alias of the full path is added after the loop, so there is always one
				// more '$' part than there are array segments.
				result.sF((", '") + ('$') + ("', TOSTRING(") + (keyAliases.N(path.ToString())) + ")");
				result.sF(")");
				string expression = result.ToString();
				return expression;
			}
		}

		/// <summary>
		/// Returns the value alias registered for the table's item path (metadata.VH, with null
		/// treated as empty); Y does the same lookup.
		/// </summary>
		public string g(string table) {
			string itemPath = (xF.Nc(metadata.VH(table), ""));
			string alias = valueAliases.N(itemPath);
			return alias;
		}

		public string Y(string table) {
			string itemPath = (xF.Nc(metadata.VH(table), ""));
			string alias = valueAliases.N(itemPath);
			return alias;
		}

		/// <summary>
		/// Walks pathParts. For each array segment it registers new key/value aliases for the path
		/// so far and adds a FOR clause over the current source; the source then restarts from that
		/// value alias. includeLast adds one more loop over the full path's own array. Clauses are
		/// emitted innermost first, each with a leading space. Example with root R, parts [a,
		/// orders, a, lines] and includeLast: FOR k0:v0 IN R, FOR k1:v1 IN v0.`orders`, FOR k2:v2
		/// IN v1.`lines`, output as " FOR k2… FOR k1… FOR k0…".
		/// </summary>
		private string BuildForClauses(bool includeLast) {
			ddI path = new ddI();
			ddI source = new ddI();
			bOy<string> clauses = new bOy<string>();
			source.sF((valueAliases.N("")));
			{
				for (int index = 0; index < pathParts.Length; index += 2) {
					string kind = pathParts[index];
					string name = pathParts[(index + 1)];
					{
						if ((String.Equals(kind, "a"))) {
							string arrayPath = (path.ToString());
							string keyAlias = (AddKeyAlias(arrayPath));
							string valueAlias = (AddValueAlias(arrayPath));
							clauses.Add((("FOR ") + (keyAlias) + (":") + (valueAlias) + (" IN ") + (source.ToString())));
							// Restarts the source so that deeper names are read relative to the
							// element alias rather than the outer expression.
							source.o(0);
							source.sF(valueAlias);
						}
					}
					source.sF((".`") + (name) + ("`"));
					{
						// A separator is added only once the path is non-empty, so the first name
						// has none.
						if ((path.Q() > 0)) {
							path.sF(metadata.Q());
						}
					}
					path.sF(name);
				}
			}
			{
				if ((includeLast)) {
					string arrayPath = (path.ToString());
					string keyAlias = (AddKeyAlias(arrayPath));
					string valueAlias = (AddValueAlias(arrayPath));
					clauses.Add((("FOR ") + (keyAlias) + (":") + (valueAlias) + (" IN ") + (source.ToString())));
				}
			}
			ddI result = new ddI();
			for (int index = (clauses.ty() - 1); index >= 0; index--) {
				result.sF(" ");
				result.sF((clauses.lG(index)));
			}
			string text = result.ToString();
			return text;
		}

		/// <summary>
		/// With preserveExpiration set, assigns META().expiration to itself so the statement keeps
		/// the document's current expiration.
		/// </summary>
		private string ExpirationClause() {
			{
				if ((preserveExpiration)) {
					return ", META().expiration = META().expiration";
				}
			}
			{
				return "";
			}
		}

		/// <summary>
		/// Insert mode with explicit rows; ResolveInsertKey reads the document key from the first
		/// row only.
		/// </summary>
		public void c(bzJ[] columns, bTy<bTT[]> rows) {
			this.mode = (blV.yX);
			insertColumns = columns;
			this.insertRows = rows;
		}

		/// <summary>
		/// Insert mode fed from a batch cursor; stride and offset choose which cursor rows this
		/// statement takes.
		/// </summary>
		public void w(Wh columns, Wg rows, int stride, int offset) {
			this.mode = (blV.yX);
			batchRows = rows;
			this.batchColumns = columns;
			batchStride = stride;
			batchOffset = offset;
		}

		/// <summary>
		/// Update mode; the filter chooses which elements change and may be null.
		/// </summary>
		public void j(bTy<bTq> updates, bTS filter, dcl documentKeys) {
			this.mode = (blV.vI);
			assignments = updates;
			updateFilter = filter;
			keys = documentKeys;
		}

		/// <summary>
		/// Delete mode; a null filter with no batch keys makes AppendDelete empty the whole array.
		/// </summary>
		public void w(bTS filter, dcl documentKeys) {
			this.mode = (blV.ST);
			deleteFilter = filter;
			keys = documentKeys;
		}

		/// <summary>
		/// Batch delete mode; CollectDeleteKeys later takes the keys from the cursor.
		/// </summary>
		public void B(Wh columns, Wg rows) {
			this.mode = (blV.ST);
			batchRows = rows;
			this.batchColumns = columns;
		}

		/// <summary>
		/// Finds the key column and turns its value into the document key set: the parent column
		/// for nested tables, the id column otherwise. The batch path takes the first matching
		/// column from the current cursor row. The row path reads only the first row, skips columns
		/// the schema lacks and keeps the last match. A non-literal value becomes a condition
		/// comparing keyColumn with that value instead of a literal key list.
		/// </summary>
		private void ResolveInsertKey() {
			string keyColumn = null;
			bTT keyValue = null;
			string keyText = null;
			bool isLiteral = true;
			{
				if ((batchRows != null)) {
					for (int index = 0; index < this.batchColumns.E.Length; index++) {
						bzJ column = this.batchColumns.O[index];
						string text = null;
						{
							if ((batchRows.rn(this.batchColumns.H[index]))) {
								text = batchRows.rr(this.batchColumns.H[index]);
							}
						}
						{
							if (((nestedTable) && (dOu.mS(column))) || ((!nestedTable) && (dOu.k(column)))) {
								keyColumn = column.P();
								keyText = text;
								break;
							}
						}
					}
				} else {
					SV schema = schemas.N((tableName.ToLower()));
					bTT[] row = this.insertRows.V(0);
					for (int index = 0; index < insertColumns.Length; index++) {
						string name = insertColumns[index].P();
						bool known = schema.o(name);
						{
							if ((!known)) {
								continue;
							}
						}
						bzJ column = schema.w(name);
						{
							if (((nestedTable) && (dOu.mS(column))) || ((!nestedTable) && (dOu.k(column)))) {
								keyColumn = name;
								keyValue = row[index];
								bll literal = row[index].Oa();
								isLiteral = (literal != null);
								{
									if ((isLiteral)) {
										keyText = literal.j((string)null);
									}
								}
							}
						}
					}
				}
			}
			{
				if ((isLiteral)) {
					{
						// An empty key, as dcn.KJ judges it, is rejected; the message names the
						// column this kind of table is keyed by.
						if ((dcn.KJ(keyText))) {
							{
								if ((nestedTable)) {
									throw new Fm("Couchbase", "INSERT row must provide a non-empty value for Document.Parent");
								} else {
									throw new Fm("Couchbase", "INSERT row must provide a non-empty value for Document.Id");
								}
							}
						}
					}
					{
						// Nested keys use the part count metadata.VU gives for this table; plain
						// document keys use zero.
						if ((nestedTable)) {
							keys = dcl.M((metadata.VU(tableName)));
						} else {
							keys = dcl.o(0);
						}
					}
					keys.w(keyText);
				} else {
					bqJ condition = new bqJ((new bqT(keyColumn)), (bEu.di), keyValue);
					keys = dcl.H(condition);
				}
			}
		}

		/// <summary>
		/// Reads the cursor from its current row to the end and adds each id value to keys,
		/// deleteKeys and affectedKeys, counting as it goes. This is allowed only when the sole
		/// batch column is the primary key; any other column set throws.
		/// </summary>
		private void CollectDeleteKeys() {
			{
				bool keyOnly = ((this.batchColumns.O.Length == 1) && (dOu.k(this.batchColumns.O[0])));
				{
					if ((!keyOnly)) {
						throw new Fm("Couchbase", "Bulk child DELETE can only use the primary key");
					}
				}
			}
			{
				int keyIndex = this.batchColumns.H[0];
				{
					int keyParts = (metadata.VU(tableName));
					keys = dcl.o(keyParts);
					deleteKeys = new bOy<string>();
					this.affectedCount = 0;
					do {
						string key = batchRows.rr(keyIndex);
						// Values that xF.xu flags, or that rn reports absent, are skipped;
						// continue in a do-while still reaches rD(), so the cursor advances.
						bool skip = (xF.xu(key)) || (!batchRows.rn(keyIndex));
						{
							if ((skip)) {
								continue;
							}
						}
						affectedKeys.Add(key);
						this.affectedCount++;
						deleteKeys.Add(key);
						keys.w(key);
					} while (batchRows.rD());
				}
			}
		}

		/// <summary>
		/// Turns one explicit row into the JSON text appended to the array, or into null when an
		/// array table has no usable value. Id or parent columns supply the row key instead of
		/// data. That key, trimmed, must equal parentKey, so every row in one statement targets the
		/// same document. Array tables keep only the column named "value"; other tables write each
		/// remaining column as an object property, and an object with no properties becomes "{}".
		/// </summary>
		private string BuildRowValue(bzJ[] columns, bTT[] row, string parentKey) {
			string rowKey = null;
			string value = null;
			dcy values = generator.k(columns, row, null);
			{
				if ((e())) {
					for (int index = 0; index < columns.Length; index++) {
						string name = columns[index].P();
						bzJ column = columns[index];
						{
							// A row shorter than the column list fails before its text is read.
							if ((row.Length <= index)) {
								throw new Fm("Couchbase", ("Value for column [") + (name) + ("] not provided in row"));
							}
						}
						string text = values.h[index];
						{
							if ((dOu.k(column))) {
								{
									// Child rows take their key from the parent, so an explicit id
									// value is rejected.
									if ((nestedTable)) {
										throw new Fm("Couchbase", "Cannot provide Document.Id value when inserting into child table");
									}
								}
								{
									// Empty key texts are ignored, which leaves rowKey to another
									// key column or to the null check below.
									if ((dcn.KJ(text))) {
										continue;
									}
								}
								rowKey = xF.xx(text, true);
							} else {
								{
									if ((dOu.mS(column)) && (nestedTable)) {
										{
											if ((dcn.KJ(text))) {
												continue;
											}
										}
										rowKey = xF.xx(text, true);
									} else {
										{
											if ((preserveExpiration) && (dOu.mX(column))) {
												throw new Fm("Couchbase", "Cannot provide TTL value when inserting into child table");
											}
										}
										{
											if ((xF.No(name, "value"))) {
												{
													// Unless rawValues is set, text that dcn.KK matches
													// yields null, and AppendInsert then skips the row.
													if ((!rawValues) && (dcn.KK(text))) {
														value = null;
													} else {
														value = dcn.KF(text);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				} else {
					bool empty = true;
					uE writer = new uE();
					writer.Q(false);
					for (int index = 0; index < columns.Length; index++) {
						string name = columns[index].P();
						bzJ column = columns[index];
						{
							if ((row.Length <= index)) {
								throw new Fm("Couchbase", ("Value for column [") + (name) + ("] not provided in row"));
							}
						}
						string text = values.h[index];
						{
							if ((dOu.k(column))) {
								{
									if ((nestedTable)) {
										throw new Fm("Couchbase", "Cannot provide Document.Id value when inserting into child table");
									}
								}
								{
									if ((dcn.KJ(text))) {
										continue;
									}
								}
								rowKey = xF.xx(text, true);
							} else {
								{
									if ((dOu.mS(column)) && (nestedTable)) {
										{
											if ((dcn.KJ(text))) {
												continue;
											}
										}
										rowKey = xF.xx(text, true);
									} else {
										{
											if ((preserveExpiration) && (dOu.mX(column))) {
												throw new Fm("Couchbase", "Cannot provide TTL value when inserting into child table");
											}
										}
										{
											// Uses the same KK test as the array branch, but here
											// matching text only leaves out the property.
											if (!(!rawValues && dcn.KK(text))) {
												empty = false;
												string fieldName = dOu.mH(column);
												{
													// values.s can rename a field; generator.P then
													// places the final name using the column's dOu.l
													// path.
													if ((values.s != null) && (values.s.ContainsKey(fieldName))) {
														fieldName = values.s.N(fieldName);
													}
												}
												string fieldPath = (xF.Nc(column.tE((dOu.l)), ""));
												string propertyName = generator.P(fieldName, fieldPath);
												writer.J(propertyName, dcn.KF(text), uI<um>.w);
											}
										}
									}
								}
							}
						}
					}
					{
						if ((empty)) {
							value = "{}";
						} else {
							value = writer.ToString();
						}
					}
				}
			}
			{
				if ((rowKey == null)) {
					throw new Fm("Couchbase", "INSERT row must provide a value for the primary key");
				}
			}
			{
				// rowKey is trimmed before the comparison; BuildBatchRowValue compares without
				// trimming.
				bool sameKey = (rowKey.Trim().Equals((parentKey)));
				{
					if ((!sameKey)) {
						throw new Fm("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
					}
				}
			}
			string result = value;
			return result;
		}

		/// <summary>
		/// Works like BuildRowValue for the current cursor row, with texts taken from dcn.R. Object
		/// properties are written with writer.g from the raw text instead of through dcn.KF, and
		/// the TTL check runs only in the array branch.
		/// </summary>
		private string BuildBatchRowValue(string parentKey) {
			string rowKey = null;
			string value = null;
			string[] rowTexts = dcn.R(this.batchColumns, batchRows);
			dcy values = generator.k(this.batchColumns.O, null, rowTexts);
			{
				if ((e())) {
					for (int index = 0; index < this.batchColumns.E.Length; index++) {
						bzJ column = this.batchColumns.O[index];
						string text = values.h[index];
						{
							if ((dOu.k(column))) {
								{
									if ((nestedTable)) {
										throw new Fm("Couchbase", "Cannot provide Document.Id value when inserting into child table");
									}
								}
								{
									if ((dcn.KJ(text))) {
										continue;
									}
								}
								rowKey = xF.xx(text, true);
							} else {
								{
									if (((dOu.mS(column)) && (nestedTable))) {
										{
											if ((dcn.KJ(text))) {
												continue;
											}
										}
										rowKey = xF.xx(text, true);
									} else {
										{
											if ((preserveExpiration) && (dOu.mX(column))) {
												throw new Fm("Couchbase", "Cannot provide TTL value when inserting into child table");
											}
										}
										{
											if ((xF.No(column.P(), "value"))) {
												{
													if ((!rawValues) && (dcn.KK(text))) {
														value = null;
													} else {
														value = dcn.KF(text);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				} else {
					bool empty = true;
					uE writer = new uE();
					writer.Q(false);
					for (int index = 0; index < this.batchColumns.E.Length; index++) {
						bzJ column = this.batchColumns.O[index];
						string text = values.h[index];
						{
							if ((dOu.k(column))) {
								{
									if ((nestedTable)) {
										throw new Fm("Couchbase", "Cannot provide Document.Id value when inserting into child table");
									}
								}
								{
									if ((dcn.KJ(text))) {
										continue;
									}
								}
								rowKey = xF.xx(text, true);
							} else {
								{
									if (((dOu.mS(column)) && (nestedTable))) {
										{
											if ((dcn.KJ(text))) {
												continue;
											}
										}
										rowKey = xF.xx(text, true);
									} else {
										{
											if (!(!rawValues && dcn.KK(text))) {
												empty = false;
												string fieldName = dOu.mH(column);
												{
													if ((values.s != null) && (values.s.ContainsKey(fieldName))) {
														fieldName = values.s.N(fieldName);
													}
												}
												string fieldPath = xF.Nc(column.tE((dOu.l)), "");
												string propertyName = generator.P(fieldName, fieldPath);
												writer.g(propertyName, xF.Nc(text, null));
											}
										}
									}
								}
							}
						}
					}
					{
						if ((empty)) {
							value = "{}";
						} else {
							value = writer.ToString();
						}
					}
				}
			}
			{
				if ((rowKey == null)) {
					throw new Fm("Couchbase", "INSERT row must provide a value for the primary key");
				}
			}
			{
				bool sameKey = rowKey.Equals(parentKey);
				{
					if ((!sameKey)) {
						throw new Fm("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
					}
				}
			}
			string result = value;
			return result;
		}

		/// <summary>
		/// Appends "&lt;array&gt; = ARRAY_APPEND(IFMISSINGORNULL(&lt;array&gt;, []), v1, v2, …)".
		/// With a literal key on a nested table, the parent key is parsed and the array is
		/// addressed directly. Otherwise FOR clauses over the elements are added, filtered with
		/// WHEN when keys hold a condition, and closed with END.
		/// </summary>
		private void AppendInsert(ddI builder) {
			string parentPath = null;
			bTS condition = null;
			string parentKey = null;
			{
				// A literal key list supplies the parent key as its first entry; a literal key on
				// a non-nested table still goes through FOR clauses, only without WHEN.
				if ((keys.p)) {
					string[] keyList = keys.c();
					parentKey = keyList[0];
					{
						if ((nestedTable)) {
							// The parent key must split into parts using keys.x; dcE.Q then builds
							// the direct path to the target array from those parts.
							string[] parsed = dOu.Y(parentKey, keys.x);
							{
								if ((parsed == null)) {
									throw new Fm("Couchbase", ("Unable to parse [") + (parentKey) + ("] as the parent key for ") + (tableName));
								}
							}
							parentPath = dcE.Q(pathParts, parsed, (dOu.Q(tableName)), false);
						}
					}
				} else {
					condition = (bTS)(object)(keys.a);
				}
			}
			string forClauses = null;
			string arrayPath = null;
			{
				if ((parentPath != null)) {
					arrayPath = parentPath;
				} else {
					forClauses = BuildForClauses(true);
					string arrayName = (xF.Nc(metadata.L(tableName), ""));
					arrayPath = dcE.j(pathParts, valueAliases.N(arrayName));
				}
			}
			builder.sF((arrayPath)).sF(" = ARRAY_APPEND(IFMISSINGORNULL(").sF((arrayPath)).sF(", [])");
			try {
				{
					// Batch mode records the parent key once and counts only the rows that produce
					// a value.
					if ((batchRows != null)) {
						affectedKeys.Add(parentKey);
						this.affectedCount = 0;
						int rowIndex = 0;
						do {
							// Example: stride 3 and offset 1 take cursor rows 1, 4, 7 and so on;
							// the index grows on both branches, so it counts every row.
							bool selected = ((rowIndex % batchStride) == (batchOffset));
							{
								if ((!selected)) {
									rowIndex++;
									continue;
								}
							}
							rowIndex++;
							string batchValue = BuildBatchRowValue(parentKey);
							{
								if ((batchValue == null)) {
									continue;
								}
							}
							this.affectedCount++;
							builder.sF(", ").sF(batchValue);
						} while (batchRows.rD());
					} else {
						for (int rowIndex = 0; rowIndex < this.insertRows.M(); rowIndex++) {
							string rowValue = BuildRowValue(insertColumns, this.insertRows.V(rowIndex), parentKey);
							{
								if ((rowValue != null)) {
									builder.sF(", ").sF(rowValue);
								}
							}
						}
					}
				}
			} catch (Fm) {
				// Fm errors pass through unchanged; any other exception is wrapped with the child
				// INSERT context.
				throw;
			} catch (Exception ex) {
				throw new Fm("Couchbase", ("Could not build row for child INSERT: ") + (xF.Pi(ex)), ex);
			}
			builder.sF(")");
			{
				if ((forClauses != null)) {
					builder.sF(forClauses);
					try {
						if ((condition != null)) {
							builder.sF(" WHEN ").sF((generator.Gi(condition)));
						}
					} catch (Fm) {
						throw;
					} catch (Exception ex) {
						throw new Fm("Couchbase", ("Could not build condition for child INSERT: ") + (xF.Pi(ex)), ex);
					}
					builder.sF(" END");
				}
			}
			builder.sF(ExpirationClause());
		}

		/// <summary>
		/// Array tables rewrite the whole array. The new element comes from the value assignment,
		/// and with a filter each element becomes CASE WHEN filter THEN new ELSE old END, looped by
		/// FOR k:v IN array END inside any outer FOR clauses. Other tables emit one comma-separated
		/// "item.field = value FOR … [WHEN filter] END" per assignment. Both add the expiration
		/// clause and the metadata WHERE text.
		/// </summary>
		private void AppendUpdate(ddI builder, string where) {
			{
				if ((e())) {
					string itemPath = metadata.VH(tableName);
					// These aliases name the element inside the innermost ARRAY … FOR loop built
					// below.
					string keyAlias = AddKeyAlias(itemPath);
					string valueAlias = AddValueAlias(itemPath);
					string arrayName = (xF.Nc(metadata.L(tableName), ""));
					string forClauses = BuildForClauses(false);
					string arrayPath = (dcE.j(pathParts, valueAliases.N(arrayName)));
					bTT newValue = null;
					bTc<bTq> enumerator = assignments.g();
					try {
						while (enumerator.MoveNext()) {
							bTq assignment = enumerator.get_Current();
							bool isValue = (xF.No(assignment.u(), "value"));
							{
								// Only the value column is used; if several assignments target it,
								// the last one wins.
								if ((isValue)) {
									newValue = assignment.On();
								}
							}
						}
					} finally {
						{
							if ((enumerator != null)) {
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					{
						// Without a value assignment there is nothing to write into the array
						// elements.
						if ((newValue == null)) {
							throw new Fm("Couchbase", "UPDATE of array table must assign the value column");
						}
					}
					string valueExpression;
					try {
						valueExpression = generator.oi(newValue);
					} catch (Fm) {
						throw;
					} catch (Exception ex) {
						throw new Fm("Couchbase", ("Could not build assignment for child array UPDATE: ") + (xF.Pi(ex)), ex);
					}
					builder.sF((arrayPath)).sF(" = ");
					{
						if ((updateFilter == null)) {
							builder.sF("ARRAY ").sF(valueExpression);
						} else {
							try {
								builder.sF("ARRAY CASE WHEN ").sF((generator.Gi(updateFilter))).sF(" THEN ").sF(valueExpression).sF(" ELSE ").sF(valueAlias).sF(" END");
							} catch (Fm) {
								throw;
							} catch (Exception ex) {
								throw new Fm("Couchbase", ("Could not build condition for child array UPDATE: ") + (xF.Pi(ex)), ex);
							}
						}
					}
					builder.sF(" FOR ").sF(keyAlias).sF(":").sF(valueAlias).sF(" IN ").sF(arrayPath);
					builder.sF(" END");
					{
						// The outer FOR clauses and their END are added only when the path has
						// array levels above the item.
						if (!(xF.xu(forClauses))) {
							builder.sF(forClauses);
							builder.sF(" END");
						}
					}
				} else {
					// Object tables loop over the item array itself, so the last level is
					// included.
					string forClauses = BuildForClauses(true);
					string itemPath = metadata.VH(tableName);
					string itemAlias = valueAliases.N(itemPath);
					SV schema = schemas.N((tableName.ToLower()));
					bool first = true;
					bTc<bTq> enumerator = assignments.g();
					try {
						while (enumerator.MoveNext()) {
							bTq assignment = enumerator.get_Current();
							{
								if ((!first)) {
									builder.sF(", ");
								}
							}
							first = false;
							bzJ column = schema.w(assignment.u());
							{
								// Id, parent and TTL columns cannot be assigned.
								if ((dOu.k(column)) || (dOu.mS(column)) || (dOu.mX(column))) {
									throw new Fm("Couchbase", ("Could not build child UPDATE: query writes read-only field ") + (column.P()));
								}
							}
							string fieldName = dOu.mH(column);
							string fieldPath = xF.Nc(column.tE((dOu.l)), "");
							// dcE.S builds the field reference from the field name, its dOu.l path
							// and idColumn.
							builder.sF(itemAlias).sF(".").sF(dcE.S(fieldName, fieldPath, idColumn)).sF(" = ");
							bTT value = assignment.On();
							try {
								builder.sF(generator.k(column, value));
							} catch (Fm) {
								throw;
							} catch (Exception ex) {
								throw new Fm("Couchbase", ("Could not build value for child UPDATE: ") + (xF.Pi(ex)), ex);
							}
							// Each SET term carries its own loop, so the FOR clauses and the
							// filter are repeated for every assignment.
							builder.sF(forClauses);
							{
								if ((updateFilter != null)) {
									builder.sF(" WHEN ");
									try {
										builder.sF(generator.Gi(updateFilter));
									} catch (Fm) {
										throw;
									} catch (Exception ex) {
										throw new Fm("Couchbase", ("Could not build filter for child UPDATE: ") + (xF.Pi(ex)), ex);
									}
								}
							}
							builder.sF(" END");
						}
					} finally {
						{
							if ((enumerator != null)) {
								((IDisposable)enumerator).Dispose();
							}
						}
					}
				}
			}
			builder.sF(ExpirationClause());
			{
				if (!(xF.xu(where))) {
					builder.sF(" WHERE ").sF(where);
				}
			}
		}

		/// <summary>
		/// Rewrites the array to keep only elements that do not match: "&lt;array&gt; = ARRAY v FOR
		/// k:v IN &lt;array&gt; WHEN NOT (cond) END", inside outer FOR clauses when the path has
		/// array levels above. With neither a filter nor batch keys, the array becomes [].
		/// </summary>
		private void AppendDelete(ddI builder, string where) {
			string itemPath = metadata.VH(tableName);
			string keyAlias = AddKeyAlias(itemPath);
			string valueAlias = AddValueAlias(itemPath);
			string arrayName = (xF.Nc(metadata.L(tableName), ""));
			string forClauses = (BuildForClauses(false));
			string arrayPath = (dcE.j(pathParts, valueAliases.N(arrayName)));
			builder.sF((arrayPath)).sF(" = ");
			bTS condition = deleteFilter;
			{
				// Batch deletes replace any filter with a bEu.wV comparison of the id column
				// against the collected keys, each key wrapped as a blW value of kind vK.
				if ((deleteKeys != null)) {
					bOy<bTT> keyValues = new bOy<bTT>();
					dIq<string> enumerator = deleteKeys.w();
					try {
						while (enumerator.MoveNext()) {
							string key = enumerator.get_Current();
							keyValues.Add(new blW(blh.vK, key));
						}
					} finally {
						{
							if ((enumerator != null)) {
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					bqO keyList = new bqO(keyValues.A());
					condition = new bqJ((new bqT(dOu.R(idColumn))), (bEu.wV), keyList);
				}
			}
			{
				if ((condition != null)) {
					try {
						builder.sF("ARRAY ").sF(valueAlias).sF(" FOR ").sF(keyAlias).sF(":").sF(valueAlias).sF(" IN ").sF(arrayPath).sF(" WHEN NOT (").sF((generator.Gi(condition))).sF(")").sF(" END");
					} catch (Fm) {
						throw;
					} catch (Exception ex) {
						throw new Fm("Couchbase", ("Could not build condition for child DELETE: ") + (xF.Pi(ex)), ex);
					}
				} else {
					builder.sF("[]");
				}
			}
			{
				if (!(xF.xu(forClauses))) {
					builder.sF(forClauses);
					builder.sF(" END");
				}
			}
			builder.sF(ExpirationClause());
			{
				if (!(xF.xu(where))) {
					builder.sF(" WHERE ").sF(where);
				}
			}
		}

		/// <summary>
		/// Builds the whole statement after one of the mode setters has run. pathParts and the root
		/// value alias come first because every clause builder reads them. Keys are resolved before
		/// USE KEYS and SET use them. Shape: UPDATE `bucket`[.`scope`][.`collection`] AS `table`
		/// [USE KEYS [...]] SET … RETURNING META().id AS &lt;quoted id column&gt;.
		/// </summary>
		public string S() {
			pathParts = metadata.VC(tableName);
			valueAliases.d("", (dOu.Q(tableName)));
			{
				bool inserting = (this.mode == (blV.yX));
				{
					if ((inserting)) {
						this.ResolveInsertKey();
					} else {
						{
							// Batch deletes gather their keys from the cursor; update and filtered
							// delete use the keys given to j or w.
							bool batchDelete = (this.mode == (blV.ST)) && (batchRows != null);
							{
								if ((batchDelete)) {
									CollectDeleteKeys();
								}
							}
						}
					}
				}
			}
			string where = metadata.Vg(tableName);
			ddI keyList = new ddI();
			{
				// Only a literal key list produces USE KEYS; a condition-only key set leaves that
				// clause out.
				if ((keys.p)) {
					string[] keyValues = keys.c();
					IOF<string, string> documentKeys = new IOF<string, string>();
					{
						if ((keyValues.Length > 0)) {
							bool parsed = true;
							{
								// Nested keys are reduced to their first parsed part, the document
								// key, and the map drops duplicates, so several child rows in one
								// document give one entry. If any key fails to parse, USE KEYS is
								// left out entirely.
								if ((nestedTable)) {
									for (int index = 0; index < keyValues.Length; index++) {
										string[] parts = dOu.Y(keyValues[index], keys.x);
										{
											if ((parts == null)) {
												parsed = false;
												break;
											}
										}
										documentKeys.d(parts[0], parts[0]);
									}
								} else {
									foreach (string key in keyValues) {
										documentKeys.d(key, key);
									}
								}
							}
							{
								if ((parsed)) {
									keyList.sF("[");
									// The map's keys are taken through xF.H and each is quoted
									// with xF.xN before the comma-joined list is written.
									string[] sortedKeys = xF.H(documentKeys, true);
									for (int index = 0; index < sortedKeys.Length; index++) {
										{
											if ((index > 0)) {
												keyList.sF(", ");
											}
										}
										keyList.sF((xF.xN(sortedKeys[index], true)));
									}
									keyList.sF("]");
								}
							}
						}
					}
				}
			}
			ddI statement = new ddI();
			string collection = (metadata.Vd(tableName));
			string scope = (metadata.VV(tableName));
			string bucket = (metadata.Vr(tableName));
			statement.sF("UPDATE `").sF((bucket)).sF("`");
			{
				// Scope and collection are added only when non-empty, so a bucket-only table
				// yields UPDATE `bucket` AS `table`.
				bool hasScope = !(xF.xu(scope));
				{
					if ((hasScope)) {
						statement.sF((".`")).sF((scope)).sF("`");
					}
				}
			}
			{
				bool hasCollection = !(xF.xu(collection));
				{
					if ((hasCollection)) {
						statement.sF((".`")).sF((collection)).sF("`");
					}
				}
			}
			statement.sF((" AS `")).sF((tableName)).sF("`");
			{
				bool noKeys = (keyList.Q() == 0);
				{
					if ((!noKeys)) {
						statement.sF((" USE KEYS ")).sF((keyList.ToString()));
					}
				}
			}
			statement.sF(" SET ");
			switch (this.mode) {
				case (blV.yX):
				this.AppendInsert(statement);
				break;
				case (blV.vI):
				this.AppendUpdate(statement, where);
				break;
				case (blV.ST):
				this.AppendDelete(statement, where);
				break;
			}
			// Every mode returns the document id under the quoted id column name.
			statement.sF(" RETURNING META().id AS ");
			statement.sF((dOu.Q((dOu.R(idColumn)))));
			string text = statement.ToString();
			return text;
		}
	}
}

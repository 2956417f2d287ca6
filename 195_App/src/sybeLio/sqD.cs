/*
 * Turns an INSERT, UPDATE or DELETE on a child table into one Couchbase N1QL UPDATE statement. The
 * child table is stored as an array nested inside parent documents, and the statement rewrites
 * that array. A caller sets the options first. It then picks the operation through one of the t,
 * e(bl, bs), X, i or J(bl, bs) setters and finally calls the parameterless e() to get the text.
 * e() loads the array path, prepares the key filter, adds USE KEYS when keys are literal and hands
 * off to AppendInsert, AppendUpdate or AppendDelete. Those methods share the key and value alias
 * maps that BuildForClauses fills and S and q/X read back. C() and K() report what a batch run
 * recorded.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using sybeLio;
using cl2cF5;
using Dk9b4e;
using Ixe38a;

namespace sybeLio
{
	/// <summary>
	/// Holds the state for building one statement: aliases are added to the maps on every build and
	/// never removed.
	/// </summary>
	internal sealed class sqD
	{
		private sqG queryBuilder;

		private lqD<string, Xs> tableMetadata;

		private sGq schema;

		private string tableName;

		/// <summary>
		/// Flat pairs of kind and name read from the schema, so a segment's kind is at an even
		/// index and its name follows it; kind "a" makes BuildForClauses open a FOR loop.
		/// </summary>
		private string[] pathSegments;

		/// <summary>
		/// Maps a path (names joined with schema.K()) to the backquoted loop alias bound for it, so
		/// S and q/X can refer back to loops already emitted.
		/// </summary>
		private lqD<string, string> keyAliases;

		private lqD<string, string> valueAliases;

		/// <summary>
		/// Chosen by the last setter called; e() only builds text for the three values it switches
		/// on.
		/// </summary>
		private hCJ operation;

		private bool hasParent;

		private bool preserveExpiration;

		private bool includeNullValues;

		private string nameSeparator;

		private sqM keyFilter;

		private hXa[] insertColumns;

		private haD<haU[]> insertRows;

		private haD<haC> assignments;

		private haX updateCondition;

		private haX deleteCondition;

		private hWa<string> deleteKeys;

		/// <summary>
		/// When set, inserts and deletes read their rows from this reader instead of insertRows or
		/// deleteCondition; batchInfo.h gives each column's reader index.
		/// </summary>
		private bs batchReader;

		private bl batchInfo;

		private hWa<string> affectedKeys;

		/// <summary>
		/// Stays -1 until a batch insert or batch delete counts its rows, so -1 tells callers no
		/// count was taken.
		/// </summary>
		private int affectedCount;

		internal sqD(sqG builder, string table, lqD<string, Xs> metadata, sGq schemaInfo)
		{
			this.queryBuilder = builder;
			this.tableName = table;
			this.tableMetadata = metadata;
			this.schema = schemaInfo;
			this.nameSeparator = ".";
			this.keyAliases = new lqD<string, string>();
			this.valueAliases = new lqD<string, string>();
			this.affectedCount = -1;
			this.affectedKeys = new hWa<string>();
		}

		public void P(bool value)
		{
			this.hasParent = value;
		}

		public void i(string separator)
		{
			this.nameSeparator = separator;
		}

		public void e(bool value)
		{
			this.preserveExpiration = value;
		}

		public void J(bool value)
		{
			this.includeNullValues = value;
		}

		/// <summary>
		/// Asks the schema about this table; when false the array holds single values stored under
		/// the "value" column, otherwise each element is built as a JSON object.
		/// </summary>
		public bool X()
		{
			bool result = this.schema.XC(this.tableName);
			return result;
		}

		public int C()
		{
			int result = this.affectedCount;
			return result;
		}

		public hWa<string> K()
		{
			hWa<string> result = this.affectedKeys;
			return result;
		}

		/// <summary>
		/// The number comes from keyAliases.U() before the new entry is added, so a path registered
		/// twice gets a fresh alias and the lookup then returns the newer one.
		/// </summary>
		private string KeyAlias(string path)
		{
			string alias = string.Concat("`$key", this.keyAliases.U(), "`");
			this.keyAliases.i(path, alias);
			string result = alias;
			return result;
		}

		/// <summary>
		/// Subtracts one from U() of the value map, which e() has already seeded with the root
		/// entry for the table before any loop alias is made.
		/// </summary>
		private string ValueAlias(string path)
		{
			string alias = string.Concat("`$value", this.valueAliases.U() - 1, "`");
			this.valueAliases.i(path, alias);
			string result = alias;
			return result;
		}

		/// <summary>
		/// Builds a document id expression for an element: with no path segments it is the bare
		/// META id. Otherwise it is META id joined by '$' to the loop key alias of each array level
		/// and of the full path. It looks aliases up, so BuildForClauses must have registered them
		/// first.
		/// </summary>
		public string S(string table)
		{
			string[] segments = this.schema.Xd(table);
			
			if (segments == null)
			{
				string idExpression = "META(" + sGF.B(this.tableName) + ").id";
				return idExpression;
			}
			lIV builder = new lIV();
			builder.Ty("CONCAT(META(`").Ty(this.tableName).Ty("`).id");
			lIV path = new lIV();
			// Paths are joined with schema.K() exactly as in BuildForClauses, otherwise the alias
			// lookups would miss.
			for (int index = 0; index < segments.Length; index = index + 2)
			{
				string kind = segments[index];
				string name = segments[index + 1];
				if (kind.Equals("a"))
				{
					builder.Ty(", '").Ty('$').Ty("', TOSTRING(").Ty(this.keyAliases.t(path.ToString())).Ty(")");
				}
				if (index > 0)
				{
					path.Ty(this.schema.K());
				}
				path.Ty(name);
			}
			builder.Ty(", '").Ty('$').Ty("', TOSTRING(").Ty(this.keyAliases.t(path.ToString())).Ty(")");
			builder.Ty(")");
			string result = builder.ToString();
			return result;
		}

		public string q(string table)
		{
			string valuePath = YK.Po(this.schema.Xg(table), "");
			string alias = this.valueAliases.t(valuePath);
			return alias;
		}

		public string X(string table)
		{
			string valuePath = YK.Po(this.schema.Xg(table), "");
			string alias = this.valueAliases.t(valuePath);
			return alias;
		}

		/// <summary>
		/// For segments ["a","items"] and includeLast true, it binds K1:V1 over the root alias for
		/// path "". It then reads on from V1.`items` and binds K2:V2 over V1.`items` for path
		/// "items". The clauses come out as " FOR K2:V2 IN V1.`items` FOR K1:V1 IN root".
		/// </summary>
		private string BuildForClauses(bool includeLast)
		{
			lIV path = new lIV();
			lIV source = new lIV();
			hWa<string> clauses = new hWa<string>();
			source.Ty(this.valueAliases.t(""));
			for (int index = 0; index < this.pathSegments.Length; index = index + 2)
			{
				string kind = this.pathSegments[index];
				string name = this.pathSegments[index + 1];
				if (kind.Equals("a"))
				{
					string arrayPath = path.ToString();
					string keyAlias = this.KeyAlias(arrayPath);
					string valueAlias = this.ValueAlias(arrayPath);
					string clause = "FOR " + keyAlias + ":" + valueAlias + " IN " + source.ToString();
					clauses.Add(clause);
					// Clears the source text so the rest of the path is read off the new element
					// alias rather than the outer document.
					source.w(0);
					source.Ty(valueAlias);
				}
				source.Ty(".`").Ty(name).Ty("`");
				if (path.i() > 0)
				{
					path.Ty(this.schema.K());
				}
				path.Ty(name);
			}
			// Adds a loop over the final array itself, needed when the statement must reach
			// individual elements (insert and object update) rather than reassign the whole array.
			if (includeLast)
			{
				string arrayPath = path.ToString();
				string keyAlias = this.KeyAlias(arrayPath);
				string valueAlias = this.ValueAlias(arrayPath);
				string clause = "FOR " + keyAlias + ":" + valueAlias + " IN " + source.ToString();
				clauses.Add(clause);
			}
			lIV result = new lIV();
			// Appends in reverse, so the innermost loop comes first and each clause's source names
			// an alias bound by a clause written after it; with no "a" segments and includeLast
			// false the result is empty.
			for (int index = clauses.xs() - 1; index >= 0; index--)
			{
				result.Ty(" ");
				result.Ty(clauses.DR(index));
			}
			string forClauses = result.ToString();
			return forClauses;
		}

		/// <summary>
		/// An N1QL UPDATE would otherwise reset the document's TTL; assigning the expiration to
		/// itself keeps it.
		/// </summary>
		private string ExpirationClause()
		{
			string clause;
			if (this.preserveExpiration)
			{
				clause = ", META().expiration = META().expiration";
			}
			else
			{
				clause = "";
			}
			return clause;
		}

		/// <summary>
		/// Selects a multi-row VALUES insert; only the first row is used to find the document key,
		/// and every row must carry the same key.
		/// </summary>
		public void t(hXa[] columns, haD<haU[]> rows)
		{
			this.operation = hCJ.NQ;
			this.insertColumns = columns;
			this.insertRows = rows;
		}

		public void e(bl info, bs reader)
		{
			this.operation = hCJ.NQ;
			this.batchReader = reader;
			this.batchInfo = info;
		}

		/// <summary>
		/// Selects an update; the filter is used directly by e(), so it must not be null.
		/// </summary>
		public void X(haD<haC> values, haX condition, sqM filter)
		{
			this.operation = hCJ.jee;
			this.assignments = values;
			this.updateCondition = condition;
			this.keyFilter = filter;
		}

		/// <summary>
		/// Selects a condition-based delete; the filter must not be null because e() reads it
		/// without a check.
		/// </summary>
		public void i(haX condition, sqM filter)
		{
			this.operation = hCJ.AS;
			this.deleteCondition = condition;
			this.keyFilter = filter;
		}

		public void J(bl info, bs reader)
		{
			this.operation = hCJ.AS;
			this.batchReader = reader;
			this.batchInfo = info;
		}

		/// <summary>
		/// Finds the parent-key column for child inserts, or the id column otherwise. It looks in
		/// the reader's current row or the first VALUES row. A literal value becomes a key filter,
		/// and an expression becomes a condition filter that AppendInsert uses as its WHEN.
		/// </summary>
		private void PrepareInsertKeys()
		{
			string keyColumn = null;
			haU keyExpression = null;
			string keyValue = null;
			bool isLiteral = true;
			if (this.batchReader != null)
			{
				for (int index = 0; index < this.batchInfo.y.Length; index++)
				{
					hXa column = this.batchInfo.m[index];
					string value = null;
					if (this.batchReader.Eb(this.batchInfo.h[index]))
					{
						value = this.batchReader.ED(this.batchInfo.h[index]);
					}
					// The batch loop stops at the first key column, so a later column of the same
					// kind is ignored.
					if ((this.hasParent && sGF.q(column)) || (!this.hasParent && sGF.K(column)))
					{
						keyColumn = column.d();
						keyValue = value;
						break;
					}
				}
			}
			else
			{
				Xs table = this.tableMetadata.t(this.tableName.ToLower());
				// Only row 0 is inspected; BuildInsertRow later rejects any row whose key differs.
				haU[] row = this.insertRows.V(0);
				for (int index = 0; index < this.insertColumns.Length; index++)
				{
					string columnName = this.insertColumns[index].d();
					if (table.d(columnName))
					{
						hXa column = table.P(columnName);
						if ((this.hasParent && sGF.q(column)) || (!this.hasParent && sGF.K(column)))
						{
							keyColumn = columnName;
							keyExpression = row[index];
							hCU literal = row[index].Rb();
							isLiteral = literal != null;
							if (isLiteral)
							{
								keyValue = literal.h(null);
							}
						}
					}
				}
			}
			// isLiteral stays true on the batch path, so a batch key is always added as a literal
			// and an empty one throws.
			if (isLiteral)
			{
				if (sqG.q(keyValue))
				{
					if (this.hasParent)
					{
						throw new Na("Couchbase", "INSERT row must provide a non-empty value for Document.Parent");
					}
					else
					{
						throw new Na("Couchbase", "INSERT row must provide a non-empty value for Document.Id");
					}
				}
				// A parent key is parsed at the table's nesting level from schema.Xk; a plain
				// document id uses level 0.
				if (this.hasParent)
				{
					this.keyFilter = sqM.f(this.schema.Xk(this.tableName));
				}
				else
				{
					this.keyFilter = sqM.J(0);
				}
				this.keyFilter.q(keyValue);
			}
			else
			{
				haI keyCondition = new haI(new hKE(keyColumn), hEF.MY, keyExpression);
				this.keyFilter = sqM.i(keyCondition);
			}
		}

		/// <summary>
		/// Only a single id column is accepted, because each reader row is treated as one key to
		/// remove from the array.
		/// </summary>
		private void PrepareBatchDeleteKeys()
		{
			if (this.batchInfo.m.Length != 1 || !sGF.K(this.batchInfo.m[0]))
			{
				throw new Na("Couchbase", "Bulk child DELETE can only use the primary key");
			}
			int keyIndex = this.batchInfo.h[0];
			int keyLevel = this.schema.Xk(this.tableName);
			this.keyFilter = sqM.J(keyLevel);
			this.deleteKeys = new hWa<string>();
			this.affectedCount = 0;
			// do/while means the reader must already be positioned on its first row; jE() advances
			// it.
			do
			{
				string key = this.batchReader.ED(keyIndex);
				// Empty or missing keys are skipped and are neither counted nor added to the
				// filter.
				if (!YK.ng(key) && this.batchReader.Eb(keyIndex))
				{
					this.affectedKeys.Add(key);
					this.affectedCount++;
					this.deleteKeys.Add(key);
					this.keyFilter.q(key);
				}
			}
			while (this.batchReader.jE());
		}

		/// <summary>
		/// Returns one array element as text: the "value" column alone for single-value arrays, or
		/// a JSON object of the remaining columns otherwise. A null return from the single-value
		/// branch makes the caller skip the row. The key columns are only read to check that the
		/// row targets the same parent as the key filter.
		/// </summary>
		private string BuildInsertRow(hXa[] columns, haU[] values, string parentKey)
		{
			string rowKey = null;
			string rowValue = null;
			sqW formatted = this.queryBuilder.w(columns, values, null);
			// Both branches treat key columns the same way; they differ only in how the element
			// value is assembled.
			if (!this.X())
			{
				for (int index = 0; index < columns.Length; index++)
				{
					string columnName = columns[index].d();
					hXa column = columns[index];
					if (values.Length <= index)
					{
						throw new Na("Couchbase", "Value for column [" + columnName + "] not provided in row");
					}
					string value = formatted.h[index];
					if (sGF.K(column))
					{
						if (this.hasParent)
						{
							throw new Na("Couchbase", "Cannot provide Document.Id value when inserting into child table");
						}
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (sGF.q(column) && this.hasParent)
					{
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (this.preserveExpiration && sGF.w(column))
					{
						throw new Na("Couchbase", "Cannot provide TTL value when inserting into child table");
					}
					else if (YK.PY(column.d(), "value"))
					{
						if (this.includeNullValues || !sqG.U(value))
						{
							rowValue = sqG.i(value);
						}
						else
						{
							rowValue = null;
						}
					}
				}
			}
			else
			{
				// The element starts empty and becomes "{}" when every column was a key or was
				// dropped as a null-like value.
				bool isEmpty = true;
				Fh json = new Fh();
				json.a(false);
				for (int index = 0; index < columns.Length; index++)
				{
					string columnName = columns[index].d();
					hXa column = columns[index];
					if (values.Length <= index)
					{
						throw new Na("Couchbase", "Value for column [" + columnName + "] not provided in row");
					}
					string value = formatted.h[index];
					if (sGF.K(column))
					{
						if (this.hasParent)
						{
							throw new Na("Couchbase", "Cannot provide Document.Id value when inserting into child table");
						}
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (sGF.q(column) && this.hasParent)
					{
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (this.preserveExpiration && sGF.w(column))
					{
						throw new Na("Couchbase", "Cannot provide TTL value when inserting into child table");
					}
					else if (this.includeNullValues || !sqG.U(value))
					{
						isEmpty = false;
						string fieldName = sGF.e(column);
						if (formatted.X != null && formatted.X.ContainsKey(fieldName))
						{
							fieldName = formatted.X.t(fieldName);
						}
						string attribute = YK.Po(column.xQ(sGF.ctn), "");
						string fieldKey = this.queryBuilder.t(fieldName, attribute);
						json.r(fieldKey, sqG.i(value), sM<sr>.H);
					}
				}
				if (isEmpty)
				{
					rowValue = "{}";
				}
				else
				{
					rowValue = json.ToString();
				}
			}
			// A row with an empty key is skipped in the loop, so such a row ends up here and
			// fails.
			if (rowKey == null)
			{
				throw new Na("Couchbase", "INSERT row must provide a value for the primary key");
			}
			// The row key is trimmed before comparing, while the batch version below compares it
			// as is.
			if (!rowKey.Trim().Equals(parentKey))
			{
				throw new Na("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
			}
			string result = rowValue;
			return result;
		}

		/// <summary>
		/// Same rules as BuildInsertRow, with values read from the reader's current row through
		/// sqG.r. The object branch writes fields with json.P and has no TTL check.
		/// </summary>
		private string BuildBatchInsertRow(string parentKey)
		{
			string rowKey = null;
			string rowValue = null;
			string[] parameterValues = sqG.r(this.batchInfo, this.batchReader);
			sqW formatted = this.queryBuilder.w(this.batchInfo.m, null, parameterValues);
			if (!this.X())
			{
				for (int index = 0; index < this.batchInfo.y.Length; index++)
				{
					hXa column = this.batchInfo.m[index];
					string value = formatted.h[index];
					if (sGF.K(column))
					{
						if (this.hasParent)
						{
							throw new Na("Couchbase", "Cannot provide Document.Id value when inserting into child table");
						}
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (sGF.q(column) && this.hasParent)
					{
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (this.preserveExpiration && sGF.w(column))
					{
						throw new Na("Couchbase", "Cannot provide TTL value when inserting into child table");
					}
					else if (YK.PY(column.d(), "value"))
					{
						if (this.includeNullValues || !sqG.U(value))
						{
							rowValue = sqG.i(value);
						}
						else
						{
							rowValue = null;
						}
					}
				}
			}
			else
			{
				bool isEmpty = true;
				Fh json = new Fh();
				json.a(false);
				for (int index = 0; index < this.batchInfo.y.Length; index++)
				{
					hXa column = this.batchInfo.m[index];
					string value = formatted.h[index];
					if (sGF.K(column))
					{
						if (this.hasParent)
						{
							throw new Na("Couchbase", "Cannot provide Document.Id value when inserting into child table");
						}
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (sGF.q(column) && this.hasParent)
					{
						if (sqG.q(value))
						{
							continue;
						}
						rowKey = YK.IR(value, true);
					}
					else if (this.includeNullValues || !sqG.U(value))
					{
						isEmpty = false;
						string fieldName = sGF.e(column);
						if (formatted.X != null && formatted.X.ContainsKey(fieldName))
						{
							fieldName = formatted.X.t(fieldName);
						}
						string attribute = YK.Po(column.xQ(sGF.ctn), "");
						string fieldKey = this.queryBuilder.t(fieldName, attribute);
						json.P(fieldKey, YK.Po(value, null));
					}
				}
				if (isEmpty)
				{
					rowValue = "{}";
				}
				else
				{
					rowValue = json.ToString();
				}
			}
			if (rowKey == null)
			{
				throw new Na("Couchbase", "INSERT row must provide a value for the primary key");
			}
			if (!rowKey.Equals(parentKey))
			{
				throw new Na("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
			}
			string result = rowValue;
			return result;
		}

		/// <summary>
		/// Emits `arr = ARRAY_APPEND(IFMISSINGORNULL(arr, []), row, ...)`; IFMISSINGORNULL lets the
		/// first insert create an array that does not yet exist.
		/// </summary>
		private void AppendInsert(lIV query)
		{
			string parentPath = null;
			haX keyCondition = null;
			string key = null;
			// A literal key lets the array be addressed straight from the parsed parent key.
			// Otherwise the path is reached through FOR loops filtered by the key condition.
			if (this.keyFilter.cvi)
			{
				key = this.keyFilter.N()[0];
				if (this.hasParent)
				{
					string[] parentKeyParts = sGF.a(key, this.keyFilter.H);
					if (parentKeyParts == null)
					{
						throw new Na("Couchbase", "Unable to parse [" + key + "] as the parent key for " + this.tableName);
					}
					parentPath = sqa.G(this.pathSegments, parentKeyParts, sGF.B(this.tableName), false);
				}
			}
			else
			{
				keyCondition = (haX)this.keyFilter.B;
			}
			string forClauses = null;
			string arrayPath;
			// A parsed parent path needs no loops; only the other case emits FOR clauses and END.
			if (parentPath != null)
			{
				arrayPath = parentPath;
			}
			else
			{
				forClauses = this.BuildForClauses(true);
				string valueField = YK.Po(this.schema.XX(this.tableName), "");
				arrayPath = sqa.t(this.pathSegments, this.valueAliases.t(valueField));
			}
			query.Ty(arrayPath).Ty(" = ARRAY_APPEND(IFMISSINGORNULL(").Ty(arrayPath).Ty(", [])");
			try
			{
				// A batch insert appends one element per reader row and counts them; its single
				// recorded key is the key filter's first key.
				if (this.batchReader != null)
				{
					this.affectedKeys.Add(key);
					this.affectedCount = 0;
					do
					{
						string batchRowJson = this.BuildBatchInsertRow(key);
						if (batchRowJson != null)
						{
							this.affectedCount++;
							query.Ty(", ").Ty(batchRowJson);
						}
					}
					while (this.batchReader.jE());
				}
				else
				{
					for (int rowIndex = 0; rowIndex < this.insertRows.w(); rowIndex++)
					{
						string rowJson = this.BuildInsertRow(this.insertColumns, this.insertRows.V(rowIndex), key);
						// Null rows are left out, so an insert can append fewer elements than it
						// was given.
						if (rowJson != null)
						{
							query.Ty(", ").Ty(rowJson);
						}
					}
				}
			}
			catch (Na)
			{
				// The builder's own errors pass through unchanged; any other exception is wrapped
				// with the child INSERT context.
				throw;
			}
			catch (System.Exception ex)
			{
				throw new Na("Couchbase", "Could not build row for child INSERT: " + YK.vB(ex), ex);
			}
			// Closes ARRAY_APPEND before the loops, since FOR ... WHEN ... END must follow the
			// whole assignment.
			query.Ty(")");
			if (forClauses != null)
			{
				query.Ty(forClauses);
				try
				{
					if (keyCondition != null)
					{
						query.Ty(" WHEN ").Ty(this.queryBuilder.Am(keyCondition));
					}
				}
				catch (Na)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					throw new Na("Couchbase", "Could not build condition for child INSERT: " + YK.vB(ex), ex);
				}
				query.Ty(" END");
			}
			query.Ty(this.ExpirationClause());
		}

		/// <summary>
		/// Single-value arrays are rewritten whole with an ARRAY ... FOR expression. Object arrays
		/// get one assignment per column, each with its own copy of the FOR clauses and optional
		/// WHEN.
		/// </summary>
		private void AppendUpdate(lIV query, string whereClause)
		{
			if (!this.X())
			{
				string valuePath = this.schema.Xg(this.tableName);
				string keyAlias = this.KeyAlias(valuePath);
				string valueAlias = this.ValueAlias(valuePath);
				string valueField = YK.Po(this.schema.XX(this.tableName), "");
				string forClauses = this.BuildForClauses(false);
				string arrayPath = sqa.t(this.pathSegments, this.valueAliases.t(valueField));
				haU newValue = null;
				haa<haC> enumerator = this.assignments.e();
				try
				{
					// Only an assignment to "value" is used; if several exist the last one wins,
					// and any other column is ignored.
					while (enumerator.MoveNext())
					{
						haC assignment = enumerator.Current;
						if (YK.PY(assignment.Y(), "value"))
						{
							newValue = assignment.RA();
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				if (newValue == null)
				{
					throw new Na("Couchbase", "UPDATE of array table must assign the value column");
				}
				string valueExpression;
				try
				{
					valueExpression = this.queryBuilder.KA(newValue);
				}
				catch (Na)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					throw new Na("Couchbase", "Could not build assignment for child array UPDATE: " + YK.vB(ex), ex);
				}
				query.Ty(arrayPath).Ty(" = ");
				// Without a condition every element is replaced; with one, unmatched elements keep
				// their current value through the ELSE branch.
				if (this.updateCondition == null)
				{
					query.Ty("ARRAY ").Ty(valueExpression);
				}
				else
				{
					try
					{
						query.Ty("ARRAY CASE WHEN ").Ty(this.queryBuilder.Am(this.updateCondition)).Ty(" THEN ").Ty(valueExpression).Ty(" ELSE ").Ty(valueAlias).Ty(" END");
					}
					catch (Na)
					{
						throw;
					}
					catch (System.Exception ex)
					{
						throw new Na("Couchbase", "Could not build condition for child array UPDATE: " + YK.vB(ex), ex);
					}
				}
				query.Ty(" FOR ").Ty(keyAlias).Ty(":").Ty(valueAlias).Ty(" IN ").Ty(arrayPath);
				query.Ty(" END");
				// The outer loops only exist for nested arrays; for a top-level array the
				// assignment needs no extra END.
				if (!YK.ng(forClauses))
				{
					query.Ty(forClauses);
					query.Ty(" END");
				}
			}
			else
			{
				// includeLast binds a loop over the target array itself, whose value alias becomes
				// elementAlias for field assignments.
				string forClauses = this.BuildForClauses(true);
				string valuePath = this.schema.Xg(this.tableName);
				string elementAlias = this.valueAliases.t(valuePath);
				Xs table = this.tableMetadata.t(this.tableName.ToLower());
				bool first = true;
				haa<haC> enumerator = this.assignments.e();
				try
				{
					while (enumerator.MoveNext())
					{
						haC assignment = enumerator.Current;
						if (!first)
						{
							query.Ty(", ");
						}
						first = false;
						// Key, parent-key and TTL columns are rejected because they are not fields
						// stored inside the element.
						hXa column = table.P(assignment.Y());
						if (sGF.K(column) || sGF.q(column) || sGF.w(column))
						{
							throw new Na("Couchbase", "Could not build child UPDATE: query writes read-only field " + column.d());
						}
						string fieldName = sGF.e(column);
						string attribute = YK.Po(column.xQ(sGF.ctn), "");
						query.Ty(elementAlias).Ty(".").Ty(sqa.X(fieldName, attribute, this.nameSeparator)).Ty(" = ");
						haU value = assignment.RA();
						try
						{
							query.Ty(this.queryBuilder.d(column, value));
						}
						catch (Na)
						{
							throw;
						}
						catch (System.Exception ex)
						{
							throw new Na("Couchbase", "Could not build value for child UPDATE: " + YK.vB(ex), ex);
						}
						// Each assignment repeats the full FOR chain and WHEN, so every field
						// update is its own complete clause ending in END.
						query.Ty(forClauses);
						if (this.updateCondition != null)
						{
							query.Ty(" WHEN ");
							try
							{
								query.Ty(this.queryBuilder.Am(this.updateCondition));
							}
							catch (Na)
							{
								throw;
							}
							catch (System.Exception ex)
							{
								throw new Na("Couchbase", "Could not build filter for child UPDATE: " + YK.vB(ex), ex);
							}
						}
						query.Ty(" END");
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			query.Ty(this.ExpirationClause());
			if (!YK.ng(whereClause))
			{
				query.Ty(" WHERE ").Ty(whereClause);
			}
		}

		/// <summary>
		/// Rebuilds the array keeping only elements for which the condition is false. Batch deletes
		/// build that condition from the collected keys.
		/// </summary>
		private void AppendDelete(lIV query, string whereClause)
		{
			string valuePath = this.schema.Xg(this.tableName);
			string keyAlias = this.KeyAlias(valuePath);
			string valueAlias = this.ValueAlias(valuePath);
			string valueField = YK.Po(this.schema.XX(this.tableName), "");
			string forClauses = this.BuildForClauses(false);
			string arrayPath = sqa.t(this.pathSegments, this.valueAliases.t(valueField));
			query.Ty(arrayPath).Ty(" = ");
			haX condition;
			if (this.deleteKeys != null)
			{
				hWa<haU> keyValues = new hWa<haU>();
				lOX<string> enumerator = this.deleteKeys.K();
				try
				{
					while (enumerator.MoveNext())
					{
						string key = enumerator.Current;
						keyValues.Add(new hCC(hCM.ZzT, key));
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				hKq keyList = new hKq(keyValues.r());
				// The collected keys become a key list compared against the column named by sGF.S
				// for this separator, so batch deletes match on element keys.
				condition = new haI(new hKE(sGF.S(this.nameSeparator)), hEF.SZZ, keyList);
			}
			else
			{
				condition = this.deleteCondition;
			}
			if (condition != null)
			{
				try
				{
					query.Ty("ARRAY ").Ty(valueAlias).Ty(" FOR ").Ty(keyAlias).Ty(":").Ty(valueAlias).Ty(" IN ").Ty(arrayPath).Ty(" WHEN NOT (").Ty(this.queryBuilder.Am(condition)).Ty(")").Ty(" END");
				}
				catch (Na)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					throw new Na("Couchbase", "Could not build condition for child DELETE: " + YK.vB(ex), ex);
				}
			}
			else
			{
				// With neither keys nor a condition the array is set to empty, which removes every
				// element.
				query.Ty("[]");
			}
			if (!YK.ng(forClauses))
			{
				query.Ty(forClauses);
				query.Ty(" END");
			}
			query.Ty(this.ExpirationClause());
			if (!YK.ng(whereClause))
			{
				query.Ty(" WHERE ").Ty(whereClause);
			}
		}

		/// <summary>
		/// Builds the statement. Order matters: path segments and the root alias are set before key
		/// preparation and the Append methods, which read them.
		/// </summary>
		public string e()
		{
			this.pathSegments = this.schema.Xd(this.tableName);
			this.valueAliases.i("", sGF.B(this.tableName));
			switch (this.operation)
			{
			case hCJ.NQ:
				this.PrepareInsertKeys();
				break;
			case hCJ.AS:
				if (this.batchReader != null)
				{
					this.PrepareBatchDeleteKeys();
				}
				break;
			}
			string whereClause = this.schema.Xb(this.tableName);
			lIV useKeys = new lIV();
			// USE KEYS is only added for literal filters; a condition filter leaves the WHERE
			// clause from the schema to pick documents.
			if (this.keyFilter.cvi)
			{
				string[] keys = this.keyFilter.N();
				lqD<string, string> distinctKeys = new lqD<string, string>();
				if (keys.Length > 0)
				{
					bool allParsed = true;
					if (this.hasParent)
					{
						for (int index = 0; index < keys.Length; index++)
						{
							string[] parts = sGF.a(keys[index], this.keyFilter.H);
							if (parts == null)
							{
								allParsed = false;
								break;
							}
							// Only the first parsed part, the top-level document id, goes into USE
							// KEYS, so several child keys under one document collapse to one
							// entry.
							distinctKeys.i(parts[0], parts[0]);
						}
					}
					else
					{
						for (int index = 0; index < keys.Length; index++)
						{
							string key = keys[index];
							distinctKeys.i(key, key);
						}
					}
					// If any key fails to parse, USE KEYS is dropped entirely rather than listing
					// a partial set.
					if (allParsed)
					{
						useKeys.Ty("[");
						string[] sortedKeys = YK.PW(distinctKeys, true);
						for (int index = 0; index < sortedKeys.Length; index++)
						{
							if (index > 0)
							{
								useKeys.Ty(", ");
							}
							useKeys.Ty(YK.ID(sortedKeys[index], true));
						}
						useKeys.Ty("]");
					}
				}
			}
			lIV query = new lIV();
			string collection = this.schema.XF(this.tableName);
			string scope = this.schema.Xo(this.tableName);
			string bucket = this.schema.XM(this.tableName);
			query.Ty("UPDATE `").Ty(bucket).Ty("`");
			if (!YK.ng(scope))
			{
				query.Ty(".`").Ty(scope).Ty("`");
			}
			if (!YK.ng(collection))
			{
				query.Ty(".`").Ty(collection).Ty("`");
			}
			query.Ty(" AS `").Ty(this.tableName).Ty("`");
			// The statement targets bucket, then scope and collection when present, aliased by the
			// table name so META(`table`) and the root alias resolve.
			if (useKeys.i() != 0)
			{
				query.Ty(" USE KEYS ").Ty(useKeys.ToString());
			}
			query.Ty(" SET ");
			switch (this.operation)
			{
			case hCJ.NQ:
				this.AppendInsert(query);
				break;
			case hCJ.jee:
				this.AppendUpdate(query, whereClause);
				break;
			case hCJ.AS:
				this.AppendDelete(query, whereClause);
				break;
			}
			// Returns the id of each changed document under the alias from sGF.S for this
			// separator.
			query.Ty(" RETURNING META().id AS ");
			query.Ty(sGF.B(sGF.S(this.nameSeparator)));
			string statement = query.ToString();
			return statement;
		}
	}
}

/*
 * Emits one table's column metadata as host output rows, one CommitRow per column, by one of three
 * routes. A view whose entity declares a datatype reads its fields from the metadata collections.
 * An inferred schema calls a schema inferrer. Otherwise a sampling query is run whose result maps
 * describe the columns. BuildTable fills the instance fields from the session and Settings,
 * prepares a SchemaRegistry for the table, resolves its entity and then dispatches, so the
 * builders depend on those fields being set first. Column lists are ordered by KeyColumnComparer
 * (id, parent reference, expiration, then by field name) and renamed by MakeColumnNamesUnique
 * before being written, and AddBaseNames stamps catalog and schema names on every row.
 */
using System;
using System.Collections;
using System.Reflection;

namespace App.Counters
{
	/// <summary>
	/// Builds the schema rows for the table named by the session's "tablename" input; all builders
	/// share the fields below and write through this.Host.
	/// </summary>
	internal class SchemaTable : CouchbaseContext, IProcedure
	{
		private string tableName;
		private string flavorSeparator;
		private string childSeparator;
		private string periodsSeparator;
		private string dataverseSeparator;
		/// <summary>
		/// False only when TypeDetectionScheme equals "none" ignoring case; sent to the sampling
		/// query as the "typedetection" setting.
		/// </summary>
		private bool typeDetection;
		/// <summary>
		/// When set, an expiration column is added (from META().expiration in the query route, or
		/// as a synthetic row in the inferred route).
		/// </summary>
		private bool exposeTtl;
		/// <summary>
		/// When set, nested tables project a parent-reference column and their id column is marked
		/// as key instead of referencing the parent table.
		/// </summary>
		private bool newChildJoinsMode;
		private string catalogName;
		private string schemaName;
		/// <summary>
		/// Parsed from MaxColumnNameSize with a fallback of -1, and passed to TruncateIdentifier
		/// for every emitted column name in the query and inferred routes.
		/// </summary>
		private int maxColumnNameSize;

		public string GetDefaultName()
		{
			string name = "";

			return name;
		}

		/// <summary>
		/// Must run before each CommitRow so every row carries the catalog and schema taken from
		/// the connection in BuildTable.
		/// </summary>
		private void AddBaseNames()
		{
			this.Host.SetOutput("BaseCatalogName", catalogName);
			this.Host.SetOutput("BaseSchemaName", schemaName);
		}

		/// <summary>
		/// Keeps, in input order, the columns whose FlavorExprKey value equals flavor exactly, then
		/// renames duplicates; the caller passes the encoded flavor name, so matching is against
		/// that encoded form.
		/// </summary>
		private ArgumentMap[] FilterByFlavor(ArgumentMap[] columns, string flavor)
		{
			ItemList<ArgumentMap> matching = new ItemList<ArgumentMap>();
			for (int index = 0; index < columns.Length; index++)
			{
				ArgumentMap column = columns[index];
				if (column.Get(CouchbaseContext.FlavorExprKey).Equals(flavor))
				{
					matching.Add(column);
				}
			}
			ArgumentMap[] result = MakeColumnNamesUnique(matching.ToArray());
			return result;
		}

		/// <summary>
		/// Collapses columns reported for several flavors into one per path spec plus field,
		/// keeping the position of the first occurrence.
		/// </summary>
		private ArgumentMap[] MergeFlavorColumns(ArgumentMap[] columns)
		{
			ItemList<ArgumentMap> merged = new ItemList<ArgumentMap>();
			KeyIndex<string, int> positions = new KeyIndex<string, int>();
			for (int index = 0; index < columns.Length; index++)
			{
				// An empty field name falls back to the path, so columns without a field still get
				// a distinct merge key.
				string field = columns[index].Get(CouchbaseContext.FieldKey);
				if (KeywordValidator.IsNullOrEmpty(field)) field = columns[index].Get(CouchbaseContext.PathKey);
				string key = columns[index].Get(CouchbaseContext.PathSpecKey) + "|" + field;
				if (positions.ContainsKey(key))
				{
					int position = positions.Get(key);
					ArgumentMap existing = merged.ItemAt(position);
					string existingType = existing.Get("DataTypeName");
					string newType = columns[index].Get("DataTypeName");
					// Conflicting types widen to string: an existing "integer" met by a "boolean"
					// becomes "string", while a column already typed string, or a repeat with the
					// same type, is left as it is.
					if (!KeywordValidator.EqualsIgnoreCase(existingType, "string") && !KeywordValidator.EqualsIgnoreCase(existingType, newType))
					{
						// A new map built from the existing one takes its slot in the merged list,
						// so the type change lands on that new map rather than on the map passed
						// in.
						ArgumentMap widened = this.Host.CreateArgumentMap();
						widened.SetIgnoreCase(true);
						widened.CopyFrom(existing);
						merged.SetAt(position, widened);
						widened.Set("DataTypeName", "string");
					}
				}
				else
				{
					positions.Put(key, merged.GetCount());
					merged.Add(columns[index]);
				}
			}
			ArgumentMap[] result = MakeColumnNamesUnique(merged.ToArray());
			return result;
		}

		/// <summary>
		/// Renames case-insensitive duplicate column names while keeping array length and order;
		/// the first occurrence keeps its name and unchanged entries are the same map objects.
		/// </summary>
		private ArgumentMap[] MakeColumnNamesUnique(ArgumentMap[] columns)
		{
			int count = columns.Length;
			ArgumentMap[] result = new ArgumentMap[count];
			KeyIndex<string, int> seen = new KeyIndex<string, int>();
			for (int index = 0; index < count; index++)
			{
				string columnName = columns[index].Get("ColumnName");
				string lowerName = columnName.ToLower();
				// Example: "Name", "name", "NAME" become "Name", "name_1", "NAME_2", since the
				// stored count (1, then 2) is used as the suffix before being incremented.
				if (seen.ContainsKey(lowerName))
				{
					int occurrences = seen.Get(lowerName);
					seen.Put(lowerName, occurrences + 1);
					ArgumentMap renamed = this.Host.CreateArgumentMap();
					renamed.SetIgnoreCase(true);
					KeywordValidator.CopyArguments(columns[index], renamed, false);
					// Only the lowered original name is tracked, so a generated name such as
					// "name_1" is not itself entered into seen.
					renamed.Set("ColumnName", columnName + "_" + occurrences);
					result[index] = renamed;
				}
				else
				{
					seen.Put(lowerName, 1);
					result[index] = columns[index];
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the schema inferrer for collection-level tables; when the registry reports a flavor
		/// field, the table is nested and the work goes to BuildQuerySchema instead.
		/// </summary>
		private void BuildInferredSchema(EntityDefinition entity, SchemaRegistry registry)
		{
			string bucket = registry.GetDataverseName(this.tableName);
			string scope = registry.GetScopeName(this.tableName);
			string collection = registry.GetCollectionName(this.tableName);
			string flavorName = registry.GetFlavorName(this.tableName);
			string flavorField = registry.GetFlavorField(this.tableName);
			string idField = CouchbaseContext.DocumentIdField(periodsSeparator);
			string expirationField = CouchbaseContext.DocumentExpirationField(periodsSeparator);
			if (!flavorField.Equals(""))
			{
				BuildQuerySchema(entity, registry);
			}
			else
			{
				// The flavor name is encoded before filtering because FilterByFlavor compares it
				// against the inferrer's flavor expression values.
				var encodedFlavor = RestRequestBase.EncodeValue(flavorName);
				Settings.Set("bucket", bucket);
				Settings.Set("scope", scope);
				Settings.Set("collection", collection);
				Settings.Set("mode", "schema");
				// With no flavor name the inferrer is asked for every flavor, and its columns are
				// merged below rather than filtered.
				if (KeywordValidator.IsNullOrEmpty(flavorName))
				{
					Settings.Set("allflavors", "true");
				}
				TransactionManager.AddTransactionOptions(Settings);
				SchemaInferrer inferrer = new SchemaInferrer();
				var columns = this.Host.Invoke(inferrer, Settings);
				// The parent field is null here, so the comparer falls back to each map's
				// parent-reference flag for that rank.
				KeywordValidator.Sort(columns, new KeyColumnComparer(idField, null, expirationField));
				if (KeywordValidator.IsNullOrEmpty(flavorName))
				{
					columns = MergeFlavorColumns(columns);
				}
				else
				{
					columns = FilterByFlavor(columns, encodedFlavor);
				}
				// A synthetic id row (string, size 255, key) is always written first, followed by
				// the optional expiration row, and only then the inferred columns.
				this.Host.SetOutput("TableName", this.tableName);
				this.Host.SetOutput("ColumnName", idField);
				this.Host.SetOutput("DataTypeName", "string");
				this.Host.SetOutput("IsKey", "true");
				this.Host.SetOutput("ColumnSize", "255");
				this.Host.SetOutput(CouchbaseContext.KeyFlagKey, "true");
				AddBaseNames();
				this.Host.CommitRow();
				if (exposeTtl)
				{
					this.Host.SetOutput("TableName", this.tableName);
					this.Host.SetOutput("ColumnName", expirationField);
					this.Host.SetOutput("DataTypeName", "integer");
					this.Host.SetOutput(CouchbaseContext.IsTtlKey, "true");
					AddBaseNames();
					this.Host.CommitRow();
				}
				// Each inferred column is written as a non-key column carrying its field and path
				// spec, so later data access can locate it.
				ArgumentMap[] inferred = columns;
				for (int index = 0; index < inferred.Length; index++)
				{
					var column = inferred[index];
					this.Host.SetOutput("TableName", this.tableName);
					this.Host.SetOutput("ColumnName", CouchbaseContext.TruncateIdentifier(column.Get("ColumnName"), maxColumnNameSize));
					this.Host.SetOutput("DataTypeName", column.Get("DataTypeName"));
					this.Host.SetOutput("IsKey", "false");
					this.Host.SetOutput(CouchbaseContext.KeyFlagKey, "false");
					this.Host.SetOutput(CouchbaseContext.FieldKey, column.Get(CouchbaseContext.FieldKey));
					this.Host.SetOutput(CouchbaseContext.PathSpecKey, column.Get(CouchbaseContext.PathSpecKey));
					AddBaseNames();
					this.Host.CommitRow();
				}
			}
		}

		/// <summary>
		/// Builds a sampling SELECT for the table, runs it in "schema,pathspecs" mode and turns
		/// each returned column map into an output row. With neither external nor nested, exposeTtl
		/// off and RowScanDepth 100, it reads SELECT META(Q(alias)).id AS Q(id), Q(alias).* FROM
		/// Q(bucket).Q(scope).Q(collection) LIMIT 100.
		/// </summary>
		private void BuildQuerySchema(EntityDefinition entity, SchemaRegistry registry)
		{
			string bucket = registry.GetDataverseName(this.tableName);
			string scope = registry.GetScopeName(this.tableName);
			string collection = registry.GetCollectionName(this.tableName);
			string flavorName = registry.GetFlavorName(this.tableName);
			string flavorField = registry.GetFlavorField(this.tableName);
			string idField = CouchbaseContext.DocumentIdField(periodsSeparator);
			string parentField = CouchbaseContext.DocumentParentField(periodsSeparator);
			string expirationField = CouchbaseContext.DocumentExpirationField(periodsSeparator);
			// External entities get no META() id or expiration projection, and none of their
			// columns is flagged as id or parent.
			bool isExternal = KeywordValidator.ParseBool(entity.GetProperty(CouchbaseContext.IsExternalKey), false);
			// A nested table selects from its flavor field after UNNEST over the registry's key
			// paths, instead of from the whole document.
			bool isNested = !KeywordValidator.IsNullOrEmpty(flavorField);
			string alias = registry.GetEffectiveSchema(this.tableName);
			QueryBuilder query = new QueryBuilder();
			query.Append("SELECT ");
			if (!isExternal)
			{
				query.Append("META(");
				query.Append(CouchbaseContext.QuoteIdentifier(alias));
				query.Append(").id AS ");
				query.Append(CouchbaseContext.QuoteIdentifier(idField));
				query.Append(", ");
			}
			if (!isExternal && exposeTtl)
			{
				query.Append("META(");
				query.Append(CouchbaseContext.QuoteIdentifier(alias));
				query.Append(").expiration AS ");
				query.Append(CouchbaseContext.QuoteIdentifier(expirationField));
				query.Append(", ");
			}
			if (!isNested)
			{
				query.Append(CouchbaseContext.QuoteIdentifier(alias));
				query.Append(".* FROM ");
				query.Append(CouchbaseContext.QuoteIdentifier(bucket));
				if (!KeywordValidator.IsNullOrEmpty(scope))
				{
					query.Append(".").Append(CouchbaseContext.QuoteIdentifier(scope));
				}
				if (!KeywordValidator.IsNullOrEmpty(collection))
				{
					query.Append(".").Append(CouchbaseContext.QuoteIdentifier(collection));
				}
			}
			else
			{
				string[] keyPaths = registry.GetKeyPaths(this.tableName);
				bool flexible = registry.IsFlexibleSchema(this.tableName);
				query.Append(CouchbaseContext.QuoteIdentifier(flavorField));
				// A flexible schema projects the element as one column named value instead of
				// expanding its fields with .*.
				if (flexible) query.Append(" AS `value`");
				else query.Append(".*");
				if (newChildJoinsMode)
				{
					// The constant 'x' is projected under the parent field name so the sampled
					// schema contains a parent-reference column; that name is placed inside
					// backticks without QuoteIdentifier.
					query.Append(", 'x' AS `").Append(parentField).Append("` ");
				}
				query.Append(" FROM ");
				query.Append(CouchbaseContext.QuoteIdentifier(bucket));

				if (!KeywordValidator.IsNullOrEmpty(scope))
				{
					query.Append(".").Append(CouchbaseContext.QuoteIdentifier(scope));
				}
				if (!KeywordValidator.IsNullOrEmpty(collection))
				{
					query.Append(".").Append(CouchbaseContext.QuoteIdentifier(collection));
				}
				// The UNNEST clause is rooted at the collection when one is set, otherwise at the
				// bucket.
				string source = (KeywordValidator.IsNullOrEmpty(collection)) ? bucket : collection;
				query.Append(NestedPathHelper.BuildUnnestClause(keyPaths, CouchbaseContext.QuoteIdentifier(source)));
				query.Append(" AS ");
				query.Append(CouchbaseContext.QuoteIdentifier(flavorField));
			}
			// The flavor name is appended as written after the alias and a dot, forming the filter
			// expression.
			if (!KeywordValidator.IsNullOrEmpty(flavorName))
			{
				query.Append(" WHERE ");
				query.Append(CouchbaseContext.QuoteIdentifier(alias)).Append(".");
				query.Append(flavorName);
			}

			// Int32.Parse throws when RowScanDepth is missing or not numeric; zero or a negative
			// value means no LIMIT clause.
			string rowScanDepth = Settings.Get("RowScanDepth");
			int depth = Int32.Parse(rowScanDepth);
			if (depth > 0)
			{
				query.Append(" LIMIT ").Append(rowScanDepth);
			}

			Settings.Set("mode", "schema,pathspecs");
			Settings.Set("query", query.ToString());
			Settings.Set("typedetection", typeDetection ? "true" : "false");

			TransactionManager.AddTransactionOptions(Settings);

			ExecuteN1qlCommand command = new ExecuteN1qlCommand();
			var columns = this.Host.Invoke(command, Settings);
			// Sorting before renaming means the id, parent and expiration columns keep their plain
			// names and any later duplicates get the suffixes.
			KeywordValidator.Sort(columns, new KeyColumnComparer(idField, parentField, expirationField));
			columns = MakeColumnNamesUnique(columns);

			for (int index = 0; index < columns.Length; index++)
			{
				ArgumentMap column = columns[index];
				string columnName = column.Get("ColumnName");
				// Roles are recognised from the returned column name; parent needs
				// newChildJoinsMode and expiration needs exposeTtl, while expiration is not
				// excluded for external entities.
				bool isId = !isExternal && NameMatcher.Matches(columnName, idField);
				bool isParent = !isExternal && NameMatcher.Matches(columnName, parentField) && newChildJoinsMode;
				bool isTtl = NameMatcher.Matches(columnName, expirationField) && exposeTtl;

				this.Host.SetOutput("TableName", this.tableName);
				this.Host.SetOutput("ColumnName", CouchbaseContext.TruncateIdentifier(columnName, maxColumnNameSize));
				// Id and parent columns are forced to string with size 255, and expiration to
				// long; all others keep the sampled type.
				if (isId || isParent)
				{
					this.Host.SetOutput("ColumnSize", "255");
					this.Host.SetOutput("DataTypeName", "string");
				}
				else if (isTtl)
				{
					this.Host.SetOutput("DataTypeName", "long");
				}
				else
				{
					this.Host.SetOutput("DataTypeName", column.Get("DataTypeName"));
				}
				// Key rules: a non-nested id is the key; a nested id is the key only with
				// newChildJoinsMode; otherwise it is not a key and instead references the id of
				// the table's full name.
				if (isId)
				{
					if (!isNested)
					{
						this.Host.SetOutput("IsKey", KeywordValidator.BoolToString(isId));
					}
					else if (newChildJoinsMode)
					{
						this.Host.SetOutput("IsKey", "true");
					}
					else
					{
						this.Host.SetOutput("IsKey", "false");
						this.Host.SetOutput("References", "[" + registry.GetFullTableName(this.tableName) + "].[" + idField + "]");
					}
				}
				else
				{
					this.Host.SetOutput("IsKey", "false");
				}
				// The parent column is read-only and references the id column of the table's
				// qualified name.
				if (isParent)
				{
					this.Host.SetOutput(CouchbaseContext.IsParentRefKey, "true");
					this.Host.SetOutput("References", "[" + registry.GetQualifiedName(this.tableName) + "].[" + idField + "]");
					this.Host.SetOutput("IsReadOnly", "true");
				}
				if (isTtl)
				{
					this.Host.SetOutput(CouchbaseContext.IsTtlKey, "true");
					if (isNested)
					{
						this.Host.SetOutput("IsReadOnly", "true");
					}
				}
				// KeyFlagKey mirrors isId on every row, including rows whose IsKey is "false"
				// because the table is nested.
				this.Host.SetOutput(CouchbaseContext.KeyFlagKey, KeywordValidator.BoolToString(isId));
				this.Host.SetOutput(CouchbaseContext.FieldKey, column.Get(CouchbaseContext.FieldKey));
				this.Host.SetOutput(CouchbaseContext.PathSpecKey, column.Get(CouchbaseContext.PathSpecKey));
				if (!isId)
				{
					this.Host.SetOutput(CouchbaseContext.FieldKey, column.Get(CouchbaseContext.FieldKey));
				}
				AddBaseNames();
				this.Host.CommitRow();
			}
			// When sampling yields no columns, synthetic rows are written: the id unless external,
			// the parent when nested with newChildJoinsMode, and the expiration when not external
			// with exposeTtl. A read-only "dummy" column is added if none of these applies, so
			// this path commits at least one row.
			if (columns.Length == 0)
			{
				bool added = false;
				if (!isExternal)
				{
					this.Host.SetOutput("TableName", this.tableName);
					this.Host.SetOutput("ColumnName", idField.ToLower());
					this.Host.SetOutput("DataTypeName", "string");
					if (!isNested)
					{
						this.Host.SetOutput("IsKey", "true");
					}
					else if (newChildJoinsMode)
					{
						this.Host.SetOutput("IsKey", "true");
					}
					else
					{
						this.Host.SetOutput("IsKey", "false");
						this.Host.SetOutput("References", "[" + registry.GetFullTableName(this.tableName) + "].[" + CouchbaseContext.DocumentIdField(periodsSeparator) + "]");
					}
					this.Host.SetOutput(CouchbaseContext.KeyFlagKey, "true");
					this.Host.SetOutput(CouchbaseContext.FieldKey, CouchbaseContext.DocumentIdField(periodsSeparator));
					this.Host.SetOutput(CouchbaseContext.PathSpecKey, "");
					AddBaseNames();
					this.Host.CommitRow();
					added = true;
				}
				if (newChildJoinsMode && isNested)
				{
					this.Host.SetOutput("TableName", this.tableName);
					this.Host.SetOutput("ColumnName", parentField.ToLower());
					this.Host.SetOutput("DataTypeName", "string");
					this.Host.SetOutput(CouchbaseContext.IsParentRefKey, "true");
					this.Host.SetOutput("IsReadOnly", "true");
					this.Host.SetOutput("References", "[" + registry.GetQualifiedName(this.tableName) + "].[" + CouchbaseContext.DocumentIdField(periodsSeparator) + "]");
					this.Host.SetOutput(CouchbaseContext.FieldKey, parentField);
					this.Host.SetOutput(CouchbaseContext.PathSpecKey, "");
					AddBaseNames();
					this.Host.CommitRow();
					added = true;
				}
				if (!isExternal && exposeTtl)
				{
					this.Host.SetOutput("TableName", this.tableName);
					this.Host.SetOutput("ColumnName", expirationField.ToLower());
					this.Host.SetOutput("DataTypeName", "string");
					this.Host.SetOutput(CouchbaseContext.IsTtlKey, "true");
					if (isNested)
					{
						this.Host.SetOutput("IsReadOnly", "true");
					}
					this.Host.SetOutput(CouchbaseContext.FieldKey, CouchbaseContext.DocumentExpirationField(periodsSeparator));
					this.Host.SetOutput(CouchbaseContext.PathSpecKey, "");
					AddBaseNames();
					this.Host.CommitRow();
					added = true;
				}
				if (!added)
				{
					this.Host.SetOutput("TableName", this.tableName);
					this.Host.SetOutput("ColumnName", "dummy");
					this.Host.SetOutput("DataTypeName", "string");
					this.Host.SetOutput("IsReadOnly", "true");
					this.Host.SetOutput(CouchbaseContext.FieldKey, "dummy");
					this.Host.SetOutput(CouchbaseContext.PathSpecKey, "");
					AddBaseNames();
					this.Host.CommitRow();
				}
			}
		}

		/// <summary>
		/// Describes a view from its declared datatype: one metadata query returns each field
		/// joined to the dataset's primary-key and foreign-key entries, so a field can arrive in
		/// several rows, one per matching foreign key.
		/// </summary>
		private void BuildViewSchema(EntityDefinition entity, SchemaRegistry registry)
		{
			string dataverse = registry.GetDataverseName(this.tableName);
			string scope = registry.GetScopeName(this.tableName);
			string viewType = entity.GetProperty(CouchbaseContext.ViewDataTypeKey);
			string[] pathParts = registry.GetPathParts();
			// The dataverse name used in the query is the dataverse alone, or dataverse and scope
			// joined when a scope is set.
			string[] scopeParts = KeywordValidator.IsNullOrEmpty(scope) ? new string[] { dataverse } : new string[] { dataverse, scope };
			string dataverseName = CouchbaseContext.JoinDataverseScope(scopeParts);
			string query = "SELECT Field.FieldName AS Column, Field.FieldType AS `Type`, (Field.IsMissable OR Field.IsNullable) AS Nullable, ds_pk.PK AS PK, ds_fk.FK AS FK, ds_fk.FKDataverse, ds_fk.FKDataset, ds_fk.FKId\n"
				+ "FROM Metadata.Datatype dt\n"
				+ "UNNEST dt.Derived.Record.Fields AS Field\n"
				+ "LEFT JOIN (\n"
				+ "    SELECT PKList[0] AS PK\n"
				+ "    FROM Metadata.`Dataset` ds\n"
				+ "    UNNEST ds.ViewDetails.PrimaryKey AS PKList\n"
				+ "    WHERE ds.DatatypeName = {0}\n"
				+ "    AND ds.DataverseName = {1}\n"
				+ ") AS ds_pk\n"
				+ "ON Field.FieldName = ds_pk.PK\n"
				+ "LEFT JOIN (\n"
				+ "    SELECT FKList[0] AS FK, FKInfo.RefDataverseName AS FKDataverse, FKInfo.RefDatasetName AS FKDataset, ENCODE_JSON(FKInfo) AS FKId\n"
				+ "    FROM Metadata.`Dataset` ds\n"
				+ "    UNNEST ds.ViewDetails.ForeignKeys AS FKInfo\n"
				+ "    UNNEST FKInfo.ForeignKey AS FKList\n"
				+ "    WHERE ds.DatatypeName = {0}\n"
				+ "    AND ds.DataverseName = {1}\n"
				+ ") AS ds_fk\n"
				+ "ON Field.FieldName = ds_fk.FK\n"
				+ "WHERE dt.DatatypeName = {0}\n"
				+ "AND dt.DataverseName = {1}";

			// Placeholder {0} receives the quoted datatype name and {1} the quoted dataverse name,
			// both as literals.
			query = KeywordValidator.Format(query, new string[] { KeywordValidator.QuoteLiteral(viewType, true), KeywordValidator.QuoteLiteral(dataverseName, true) });

			Settings.Set("mode", "data");
			Settings.Set("query", query);

			TransactionManager.AddTransactionOptions(Settings);
			ExecuteN1qlCommand command = new ExecuteN1qlCommand();
			KeyIndex<string, ArgumentMap> byName = new KeyIndex<string, ArgumentMap>();
			ItemList<ArgumentMap> fields = new ItemList<ArgumentMap>();
			ArgumentMap[] rows = this.Host.Invoke(command, Settings);
			for (int index = 0; index < rows.Length; index++)
			{
				ArgumentMap row = rows[index];
				string columnName = row.Get("Column");
				string type = row.Get("Type");
				string nullable = row.Get("Nullable");
				string primaryKey = row.Get("PK");
				string foreignKey = row.Get("FK");
				string foreignKeyId = row.Get("FKId");
				string foreignDataverse = row.Get("FKDataverse");
				string foreignDataset = row.Get("FKDataset");
				ArgumentMap column;
				// The first row for a column name creates its map, read-only with nullability and
				// type; later rows for the same name only add foreign-key references.
				if (!byName.ContainsKey(columnName))
				{
					column = this.Host.CreateArgumentMap();
					column.Set("TableName", this.tableName);
					column.Set("ColumnName", columnName);
					column.Set("IsReadOnly", "true");
					column.Set("IsNullable", nullable);
					column.Set("DataTypeName", type);
					column.Set(CouchbaseContext.FieldKey, columnName);
					column.Set(CouchbaseContext.PathSpecKey, "");
					// A primary-key column is marked both as key and as view key; only string keys
					// get a column size of 255.
					if (!KeywordValidator.IsNullOrEmpty(primaryKey))
					{
						column.Set("IsKey", "true");
						column.Set(CouchbaseContext.ViewKeyFlagKey, "true");
						if (type.Equals("string"))
						{
							column.Set("ColumnSize", "255");
						}
					}
					fields.Add(column);
					byName.Put(columnName, column);
				}
				else
				{
					column = byName.Get(columnName);
				}
				if (!KeywordValidator.IsNullOrEmpty(foreignKey))
				{
					string existingReferences = column.Get("References");
					QueryBuilder references = new QueryBuilder();
					string[] foreignParts = CouchbaseContext.SplitDataverseScope(foreignDataverse);
					// With no path parts every foreign key is kept; otherwise the foreign
					// dataverse must split into the same number of parts, and its first and second
					// parts, where present, must equal the configured ones, or the reference is
					// dropped.
					bool sameScope = pathParts == null || (foreignParts.Length == pathParts.Length && (foreignParts.Length >= 1 ? foreignParts[0].Equals(pathParts[0]) : true) && (foreignParts.Length >= 2 ? foreignParts[1].Equals(pathParts[1]) : true));
					if (sameScope)
					{
						if (!KeywordValidator.IsNullOrEmpty(existingReferences))
						{
							// Several foreign keys on one column are comma-joined, such as
							// `FK_a`=`t1`.`c`,`FK_b`=`t2`.`c`.
							references.Append(existingReferences).Append(",");
						}
						string referencedTable;
						// Without path parts the referenced table is qualified with its dataverse
						// parts joined by dataverseSeparator; with them, it is the dataset name
						// alone.
						if (pathParts == null)
						{
							referencedTable = KeywordValidator.Join(dataverseSeparator, foreignParts) + dataverseSeparator + foreignDataset;
						}
						else
						{
							referencedTable = foreignDataset;
						}

						// The MD5 hex of the JSON-encoded foreign-key info makes the constraint
						// name differ between distinct keys linking the same two tables, while
						// repeated rows of one key yield the same name.
						string hash = KeywordValidator.ToHex(KeywordValidator.ComputeHash("MD5", KeywordValidator.GetUtf8Bytes(foreignKeyId)));
						string constraintName = "FK_" + CouchbaseContext.TruncateIdentifier(this.tableName, 40) + "_" + CouchbaseContext.TruncateIdentifier(referencedTable, 40) + "_" + CouchbaseContext.TruncateIdentifier(hash, 40);

						references.Append("`").Append(constraintName).Append("`=`").Append(referencedTable).Append("`.`").Append(foreignKey).Append("`");
						column.Set("References", references.ToString());
					}
				}
			}
			ArgumentMap[] sorted = fields.ToArray();
			// With all three names null the comparer ranks by the maps' own IsKey, parent and TTL
			// flags, so primary-key columns come first and the rest follow by field name.
			KeywordValidator.Sort(sorted, new KeyColumnComparer(null, null, null));
			sorted = MakeColumnNamesUnique(sorted);
			rows = sorted;
			for (int index = 0; index < rows.Length; index++)
			{
				ArgumentMap field = rows[index];
				// Each finished map is copied into the host's current row before committing,
				// instead of setting values one by one.
				KeywordValidator.CopyArguments(field, this.Host.CurrentRow(), false);
				AddBaseNames();
				this.Host.CommitRow();
			}
		}

		/// <summary>
		/// Entry point: Initialize must run first because Settings, Connection and the service
		/// checks used below depend on it.
		/// </summary>
		public void BuildTable(ProcedureSession session)
		{
			Initialize(session);
			catalogName = ((ConnectionInfo)session.GetObject("connection")).GetCatalog();
			schemaName = ((ConnectionInfo)session.GetObject("connection")).GetSchema();

			this.tableName = session.GetInput("tablename");

			flavorSeparator = Settings.Get("FlavorSeparator");
			childSeparator = Settings.Get("ChildSeparator");
			periodsSeparator = Settings.Get("PeriodsSeparator");
			dataverseSeparator = Settings.Get("DataverseSeparator");

			// A null result leaves the registry without dataverse and path parts, which
			// BuildViewSchema reads as every foreign scope matching.
			string[] dataverse = CouchbaseContext.ParseDataverseName(Settings.Get("Dataverse"));
			typeDetection = !KeywordValidator.EqualsIgnoreCase(Settings.Get("TypeDetectionScheme"), "none");
			exposeTtl = KeywordValidator.ParseBool(Settings.Get("ExposeTTL"), false);
			maxColumnNameSize = KeywordValidator.ParseInt(Settings.Get("MaxColumnNameSize"), -1);
			newChildJoinsMode = KeywordValidator.ParseBool(Settings.Get("NewChildJoinsMode"), false);

			SchemaRegistry registry = new SchemaRegistry(IsAnalyticsService, Connection.GetServerInfo());
			// The registry receives flavorSeparator through SetPeriodsSeparator, while
			// periodsSeparator itself is used only to derive the id, parent and expiration field
			// names.
			registry.SetPeriodsSeparator(flavorSeparator);
			registry.SetNameSeparator(childSeparator);
			registry.SetDataverseSeparator(dataverseSeparator);
			registry.SetIncludeDataverse(dataverse != null);
			registry.SetPathParts(dataverse);
			// The table must be registered before GetFullTableName is used to resolve the entity.
			registry.RegisterFromRequest(session, this.tableName);

			EntityDefinition entity = EntityResolver.Resolve(session, registry.GetFullTableName(this.tableName), true);

			// A view datatype on the entity takes precedence; otherwise the infer scheme setting
			// decides between the inferrer and the sampling query.
			if (!KeywordValidator.IsNullOrEmpty(entity.GetProperty(CouchbaseContext.ViewDataTypeKey)))
			{
				BuildViewSchema(entity, registry);
			}
			else if (UsesInferScheme())
			{
				BuildInferredSchema(entity, registry);
			}
			else 
			{ 
				try
				{
					BuildQuerySchema(entity, registry);
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
	}
}

namespace App.Counters
{
	/// <summary>
	/// Orders column maps as key columns, then parent references, then expiration columns, then by
	/// field name ignoring case. Each role is found by matching FieldKey against the given name,
	/// or, when that name is null, by the map's own boolean flag.
	/// </summary>
	internal sealed class KeyColumnComparer : IComparer
	{
		private string keyField;
		private string parentField;
		private string ttlField;

		public KeyColumnComparer(string key, string parent, string ttl)
		{
			keyField = key;
			parentField = parent;
			ttlField = ttl;
		}

		private bool IsKey(ArgumentMap column)
		{
			bool result;
			if (keyField != null)
			{
				result = KeywordValidator.EqualsIgnoreCase(column.Get(CouchbaseContext.FieldKey), keyField);
			}
			else
			{
				result = KeywordValidator.ParseBool(column.Get("IsKey"), false);
			}
			return result;
		}

		private bool IsParentRef(ArgumentMap column)
		{
			bool result;
			if (parentField != null)
			{
				result = KeywordValidator.EqualsIgnoreCase(column.Get(CouchbaseContext.FieldKey), parentField);
			}
			else
			{
				result = KeywordValidator.ParseBool(column.Get(CouchbaseContext.IsParentRefKey), false);
			}
			return result;
		}

		private bool IsTtl(ArgumentMap column)
		{
			bool result;
			if (ttlField != null)
			{
				result = KeywordValidator.EqualsIgnoreCase(column.Get(CouchbaseContext.FieldKey), ttlField);
			}
			else
			{
				result = KeywordValidator.ParseBool(column.Get(CouchbaseContext.IsTtlKey), false);
			}
			return result;
		}

		/// <summary>
		/// Example with key "id": field maps "name", "id", "age" sort to "id", "age", "name". A
		/// ComparisonException makes the pair compare as equal.
		/// </summary>
		public int Compare(object a, object b)
		{
			ArgumentMap left = (ArgumentMap)a;
			ArgumentMap right = (ArgumentMap)b;
			try
			{
				bool leftKey = IsKey(left);
				bool rightKey = IsKey(right);
				if (leftKey && !rightKey)
				{
					return -1;
				}
				if (rightKey && !leftKey)
				{
					return 1;
				}
				bool leftParent = IsParentRef(left);
				bool rightParent = IsParentRef(right);
				if (leftParent && !rightParent)
				{
					return -1;
				}
				if (rightParent && !leftParent)
				{
					return 1;
				}
				bool leftTtl = IsTtl(left);
				bool rightTtl = IsTtl(right);
				if (leftTtl && !rightTtl)
				{
					return -1;
				}
				if (rightTtl && !leftTtl)
				{
					return 1;
				}
				return KeywordValidator.CompareIgnoreCase(left.Get(CouchbaseContext.FieldKey), right.Get(CouchbaseContext.FieldKey));
			}
			catch (ComparisonException)
			{
				return 0;
			}
		}
	}
}

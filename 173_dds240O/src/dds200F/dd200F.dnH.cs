/*
 * Builds the column metadata for one table by describing it, scanning sample items and writing one
 * metadata row per column into the context. ab can split the table name into a base table and a
 * vertical path, then runs a first operation whose first result row gives the key schema,
 * secondary indexes and attribute definitions. A second operation then fills results with
 * per-column rows through the aF callback. AddColumns merges those rows with keyColumns, sorts
 * both lists and writes key columns first, then ordinary columns, then an optional pseudo column.
 * results is shared by both operations and is cleared before each one, so L(0) is always the
 * describe row.
 */
using System;

namespace dds200F {
	class DynamoExecuteColumns : dnj, pt, iq {
		/// <summary>
		/// Metadata keys set on the emitted column rows; DynamoExecuteUpdate reads PathKey and
		/// InternalTypeKey back to map a query column to its attribute path and type.
		/// </summary>
		public static string InternalTypeKey = "other:internaltype";
		public static string PathKey = "other:path";
		public static string KeyTypeKey = "other:keytype";

		/// <summary>
		/// Filled only by aF while an operation runs; ab and AddColumns read it positionally.
		/// </summary>
		private jHW results = new jHW();
		/// <summary>
		/// Entries take the form "attributeName_type", for example "id_S"; AddColumns splits them
		/// at the last underscore.
		/// </summary>
		jHy<string> keyColumns = new jHy<string>();
		/// <summary>
		/// One dnp per key attribute name; when several indexes use the same attribute they are
		/// merged into the existing entry.
		/// </summary>
		internal jKi<string, dnp> secondaryIndexes = new jKi<string, dnp>();
		string hashKey = "";
		String rangeKey = "";
		string tableName = "";
		string fullTableName = "";
		bool isVertical = false;
		string verticalPath = "";

		String catalogName = null;
		String schemaName = null;
		public void ab(joK context) {
			this.c(context);
			catalogName = ctd.lu();
			this.schemaName = ctd.lt();

			string separator = dny.p(ctd.lb("SeparatorCharacter"));
			this.tableName = fullTableName = context.Cj("tablename");
			// Only the first separator splits the name: with separator "." the name
			// "Orders.items.lines" gives tableName "Orders" and verticalPath "items/lines", while
			// fullTableName keeps the whole name for the TableName metadata.
			if (!ctd.v(null, null, null).I(this.tableName) && fullTableName.Contains(separator)) {
				this.tableName = this.tableName.Substring(0, this.tableName.IndexOf(separator));
				verticalPath = fullTableName.Substring(fullTableName.IndexOf(separator) + 1);
				verticalPath = verticalPath.Replace(separator, "/");
				isVertical = true;
			}

			KpZ tableInfo = W(this.tableName);
			this.tableName = this.y(tableInfo);
			ctc.uX("tablename", this.tableName);
			ctc.uX("FlattenObjects", ctd.lb("flattenobjects"));
			results.Clear();
			// The first result row of this operation describes the table; the key schema arrays
			// are paired by index with their key types.
			this.O(new dAe(), ctc, this);
			jrn description = (jrn)results.L(0);
			for (int j = 0; j < description.Sw("keyschema_attributename"); j++) {
				string attributeName = description.uG("keyschema_attributename", j);
				String keyType = description.uG("keyschema_keytype", j);
				if (keyType.Equals("HASH"))
					this.hashKey = attributeName;
				else if (keyType.Equals("RANGE"))
					this.rangeKey = attributeName;
			}

			// Global indexes are read before local ones into the same map, so a local index on an
			// already indexed attribute is merged into the global entry.
			this.ReadSecondaryIndexes(description, "global", this.secondaryIndexes);
			this.ReadSecondaryIndexes(description, "local", this.secondaryIndexes);

			for (int j = 0; j < description.Sw("attributedefinitions_attributename"); j++) {
				string attributeName = description.uG("attributedefinitions_attributename", j);
				// In vertical mode, attributes that key a secondary index stay out of keyColumns,
				// so they come out as ordinary columns if the scan reports them; otherwise every
				// defined attribute becomes a key column.
				if (!isVertical || !secondaryIndexes.ContainsKey(attributeName))
					this.keyColumns.Add(attributeName + "_" + description.uG("attributedefinitions_attributetype", j));
			}
			// The scan depth defaults to 50; RowScanDepth replaces it only when it is positive, so
			// 0 or a negative value keeps 50.
			int limit = 50;
			if (!nb.bF(ctd.lb("RowScanDepth"))) {
				int depth = nb.bc(ctd.lb("RowScanDepth"));
				if (depth > 0)
					limit = depth;
			}
			ctc.uX("limit", "" + limit);
			ctc.uX("VerticalFlatteningPath", verticalPath);
			ctc.uX("SeparatorCharacter", separator);
			ctc.uX("PathSeparator", "___evdefen___");
			ctc.uX("FlattenArrays", ctd.lb("FlattenArrays"));
			// Clearing again drops the describe row so that results holds only the scan rows that
			// AddColumns reads.
			results.Clear();
			this.O(new dxK(), ctc, this);
			this.AddColumns(context);
		}

		public void AddPseudoColumns(joK context) {
			// The SecondaryIndex pseudo column is emitted only when PseudoColumns is exactly
			// "*=*".
			if (nb.MI(ctd.lb("PseudoColumns"), "").Equals("*=*")) {
				context.wd("ColumnName", "SecondaryIndex");
				context.wd("SystemDataType", "string");
				context.wz("Description", "A column for specifying which index to use when selecting data.");
				context.wd("IsReadOnly", "true");
				context.wd("IsPseudoColumn", "true");
				context.wd("CatalogName", catalogName);
				context.wd("SchemaName", schemaName);
				context.VQ();
			}
		}

		// Append plan information to the connection object
		public void AddColumns(joK context) {
			// flatarr holds the UseSimpleNames setting, not the array flattening count.
			bool flatarr = ctd.EF("UseSimpleNames", false);

			int numflatarr = 0;
			// numflatarr is 0 when FlattenArrays is blank, which disables list expansion below.
			if (!nb.bF(ctd.lb("FlattenArrays")))
				numflatarr = nb.Md(ctd.lb("FlattenArrays"), 0);
			// This is where we do pre-compilation flattening
			// 1. Go through all columns (make sure we don't have duplicates)
			//		to figure out true column dynamo_types
			// 2. Add columns in sorted order

			// First pass to determine needed columns
			jKi<string, dAi> colhash = new jKi<string, dAi>();
			jHy<string> columns = new jHy<string>();
			jHW allnames = new jHW();
			for (int i = 0; i < this.results.f(); i++) {
				jrn cur = (jrn)this.results.L(i);

				String columnname = cur.Sa("columnname");
				String dynamotype = cur.Sa("dynamodbtype");

				// Key columns are written separately, so they are skipped here; the match is on
				// name plus type, so a key attribute that a row reports with a different type
				// still becomes an ordinary column.
				if (!this.keyColumns.Contains(columnname + "_" + dynamotype)) {
					//Determine true dynamo_type (larger types are better)
					if (!columns.Contains(columnname)) {
						dAi hide = new dAi();
						hide.k = columnname;
						hide.v = cur.Sa("xpath");
						hide.E = AttributeTypeMapper.p(dynamotype);
						hide.s = cur.Sa("type");
						hide.y = nb.Mq(cur.Sa("ishidden"), false);
						colhash.H(columnname, hide);
						columns.Add(columnname);
					} else {
						int newdt = AttributeTypeMapper.p(dynamotype);
						dAi hide = colhash.O(columnname);
						// For a repeated name only the type code changes: the entry keeps the
						// lowest code from AttributeTypeMapper.p, and xpath, type and ishidden
						// stay as in the first row seen.
						if (newdt < hide.E) {
							hide.E = newdt;
							colhash.H(columnname, hide);
						}
					}
				}
			}

			// Output the array index as a column too when flattening vertically
			if (isVertical) {
				// In vertical mode an "_index" column with type code 11 is added to the list so
				// that it is sorted with the other columns.
				dAi dynenum = new dAi();
				dynenum.k = "_index";
				dynenum.E = 11;
				dynenum.y = false;
				colhash.H(dynenum.k, dynenum);
				columns.Add(dynenum.k);
			}

			// Put in sorted order
			this.keyColumns = this.Sort(this.keyColumns);
			columns = this.Sort(columns);

			// Output the key columns
			for (int i = 0; i < this.keyColumns.n(); i++) {
				string putname = this.keyColumns.T(i);
				// Both substrings split at the last underscore, so "order_id_S" gives colname
				// "order_id" and dynamotype "S", and names that contain underscores survive.
				string colname = putname.Substring(0, putname.Length - (putname.Length - putname.LastIndexOf('_')));
				String dynamotype = putname.Substring(putname.Length - (putname.Length - putname.LastIndexOf('_') - 1));
				String colname_nosimple = colname;
				// Simple column names
				if (flatarr)
					colname = nb.bZ(colname);
				// Each name is made unique before its lowercase form is recorded, so later columns
				// with the same name get suffixes.
				colname = MakeUnique(allnames, colname);

				allnames.Add(colname.ToLower());
				context.wd("ColumnName", colname);
				context.wd(PathKey, colname_nosimple);
				context.wd("TableName", fullTableName);
				context.wd("IsNullable", "false");
				context.wd("Description", "The primary key column " + colname + ".");
				String keytype = "";
				// The check uses the unsimplified name because hashKey and rangeKey hold raw
				// attribute names.
				if (colname_nosimple.Equals(this.hashKey)) {
					keytype = "HASH";
					context.wd("IsKey", "true");
				} else if (colname_nosimple.Equals(rangeKey)) {
					keytype = "RANGE";
					context.wd("IsKey", "true");
				} else {
					keytype = "Secondary";
					context.wd("IsKey", "false");
				}

				dnp sec = null;
				if (this.secondaryIndexes.ContainsKey(colname_nosimple)) {
					sec = this.secondaryIndexes.O(colname_nosimple);
				}
				if (sec == null) {
					context.wd(KeyTypeKey, keytype);
				} else {
					// An index key column gets its key type and index name joined, such as
					// "HASH_byDate", and is reported as nullable.
					context.wd(KeyTypeKey, sec.i + "_" + sec.U);
					context.wd("IsNullable", "true");
					context.wd("Description", "The secondary index " + colname + ".");
				}

				dnj.O(context, dynamotype, ctf, ctg);
				context.wd("dyndb_type", dynamotype.ToUpper());
				context.wd(InternalTypeKey, dynamotype);
				context.wd("IsReadOnly", "false");
				context.wd("CatalogName", catalogName);
				context.wd("SchemaName", schemaName);
				context.VQ();
			}


			for (int i = 0; i < columns.n(); i++) {
				string putname = columns.T(i);
				// The lookup uses the original name, and the simple name is applied only after it.
				dAi dynenum = colhash.O(putname);
				string dynamotype = AttributeTypeMapper.g(dynenum.E);
				// Simple column names
				if (flatarr)
					putname = nb.bZ(putname);

				// A list column expands into numbered columns with an empty path: with
				// FlattenArrays 3 and separator ".", "tags" becomes tags.0, tags.1 and tags.2.
				if (dynamotype.Equals("L") && numflatarr > 0) {
					for (int j = 0; j < numflatarr; j++) {
						string newputname = putname + dny.p(ctd.lb("SeparatorCharacter")) + j;
						AddColumn(context, dynenum, newputname, allnames, dynamotype, "");
					}
				} else
					AddColumn(context, dynenum, putname, allnames, dynamotype, dynenum.v);
			}

			this.AddPseudoColumns(context);
		}

		// Adds the Column to the plan for visibility
		private void AddColumn(joK context, dAi column, String name, jHW names, String dynamoType, String path) {
			// The name is made unique against every earlier key column and ordinary column, and
			// then its lowercase form is recorded.
			name = this.MakeUnique(names, name);
			String dataType = AttributeTypeMapper.J(dynamoType.ToUpper());
			// For "S" columns the type reported by the scan row replaces the mapped type, unless
			// nb.Ms matches it against "unknown".
			if (dynamoType.Equals("S") && !nb.Ms(column.s, "unknown")) {
				dataType = column.s;
			}
			names.Add(name.ToLower());
			// A vertical column's path is prefixed with the vertical path in the placeholder
			// separator form: verticalPath "items/lines" with path "price" gives
			// "items___evdefen___lines___evdefen___price".
			if (this.isVertical && !nb.bF(path)) {
				context.wd(PathKey, this.verticalPath.Replace("/", "___evdefen___") + "___evdefen___" + path);
			} else {
				context.wd(PathKey, path);
			}
			context.wd("ColumnName", name);
			context.wd("TableName", this.fullTableName);
			context.wd("IsKey", "false");
			context.wd("IsDBGenerated", "false");
			dnj.O(context, dataType, ctf, ctg);
			context.wd("dyndb_type", dynamoType.ToUpper());
			context.wd(InternalTypeKey, dynamoType);
			context.wd("IsNullable", "true");
			context.wd("IsReadOnly", "false");
			context.wd("Description", "The column " + name + ".");
			context.wd("IsHidden", "" + column.y);

			context.wd("CatalogName", catalogName);
			context.wd("SchemaName", schemaName);
			context.VQ();
		}

		//Make sure all columns are unique, and if they are not, add a number
		private string MakeUnique(jHW names, String name) {
			// The comparison ignores case, and the suffix is the first free number from 2 on: with
			// "name" and "name2" already taken, "Name" becomes "Name3". The caller must add the
			// result to names.
			if (names.Contains(name.ToLower())) {
				int i = 2;
				while (true) {
					if (names.Contains(name.ToLower() + i)) {
						i++;
						continue;
					} else {
						name = name + i;
						break;
					}
				}
			}
			String s2 = name;
			return s2;
		}

		// Sort the column names list
		private jHy<string> Sort(jHy<string> names) {
			// This is an insertion sort using string.CompareTo: each name goes before the first
			// strictly greater entry, so equal names keep their input order. It takes quadratic
			// time.
			jHy<string> sorted = new jHy<string>();
			for (int i = 0; i < names.n(); i++) {
				string name = names.T(i);
				bool inserted = false;
				for (int l = 0; l < sorted.n(); l++) {
					string other = sorted.T(l);
					if (name.CompareTo(other) < 0) {
						sorted.y(name, l);
						inserted = true;
						break;
					}
				}
				if (!inserted)
					sorted.Add(name);
			}
			return sorted;
		}
		private void ReadSecondaryIndexes(jrn description, string prefix, jKi<string, dnp> indexes) {
			// j walks the flattened keyschema arrays separately from k: each index uses one HASH
			// entry and one more if the next entry is RANGE. For index A (x HASH, y RANGE) and
			// index B (z HASH), k=0 reads j=0 and j=1, and k=1 reads j=2. The arrays must
			// therefore list each index's entries together, with the hash key first.
			int j = 0;
			for (int k = 0; k < description.Sw(prefix + "secondaryindexes_indexname"); k++) {
				dnp index = new dnp();
				index.U = description.uG(prefix + "secondaryindexes_indexname", k);
				index.Y = description.uG(prefix + "secondaryindexes_indexstatus", k);
				index.l = description.uG(prefix + "secondaryindexes_projection_projectiontype", k);
				index.F = description.uG(prefix + "secondaryindexes_keyschema_attributename", j);
				index.i = description.uG(prefix + "secondaryindexes_keyschema_keytype", j);

				if (indexes.ContainsKey(index.F)) {
					//Merge. This is a new index of the same hash type.
					dnp existing = indexes.O(index.F);
					existing.B(index);
				} else
					indexes.H(index.F, index);
				j++;
				String keyType = description.uG(prefix + "secondaryindexes_keyschema_keytype", j);
				if (!nb.bF(keyType) && keyType.Equals("RANGE")) {
					dnp range = new dnp();
					// The range entry copies the index through R and then takes its own attribute
					// name and key type.
					range.R(index);
					range.F = description.uG(prefix + "secondaryindexes_keyschema_attributename", j);
					range.i = description.uG(prefix + "secondaryindexes_keyschema_keytype", j);
					if (indexes.ContainsKey(range.F)) {
						//Merge. This is a new index of the same hash type.
						dnp existing = indexes.O(range.F);
						existing.B(range);
					} else
						indexes.H(range.F, range);
					j++;
				}
			}
		}

		public string aP() {
			string a = "";
			return a;
		}

		/// <summary>
		/// This is the callback each operation uses to hand back rows, which accumulate in results.
		/// </summary>
		public void aF(jrn a) {
			this.results.Add(a);
		}
	}
}

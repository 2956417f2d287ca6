/*
 * Answers metadata requests for catalogs, schemas, tables, views, columns, keys, procedures and
 * procedure columns by turning the objecttype property into a SHOW or DESC statement. It posts
 * that statement once and receives the result through the hXq callbacks. Result columns are
 * renamed per object type into a column map, rows are appended to the rowset in base.a, and table
 * and view rows get a TableType value. For column requests each DESC row is reshaped into a fixed
 * schema layout. Listed chunks are fetched through K with the collected chunk headers.
 */
using System;

namespace owo230N
{
	internal class hXf : hXe, pp, hXq, hXh
	{
		private string sqlText;

		/// <summary>
		/// Codes 1 to 9 for catalog, schema, table, view, column, importedkeys, primarykeys,
		/// procedure and procedurecolumns; BuildSql, AddRow and MapColumnName branch on it.
		/// </summary>
		private int objectType;

		/// <summary>
		/// Maps result column names, after MapColumnName, to positions in each data row; nC
		/// replaces it on every call.
		/// </summary>
		private hhN columnMap;

		/// <summary>
		/// Built only for column requests; it lays out the rows BuildColumnRow produces.
		/// </summary>
		private hhN schemaColumns;

		private rVp<int, ColumnInfo> columnsByIndex;

		/// <summary>
		/// Headers from the response, copied into an hmp before chunks are fetched; null when none
		/// arrived.
		/// </summary>
		private rVp<string, string> chunkHeaders;

		public string pY()
		{
			return null;
		}

		public void nC(rlK i)
		{
			vj(i);

			sqlText = "";

			columnMap = new hhN();
			columnsByIndex = new rVp<int, ColumnInfo>();

			// Any value not listed, including none at all, throws CoreException "Invalid input."
			// before a request is sent.
			string requested = E.kL("objecttype");

			if (OK.Ao(requested, "catalog"))
			{
				objectType = 1;
			}
			else if (OK.Ao(requested, "schema"))
			{
				objectType = 2;
			}
			else if (OK.Ao(requested, "table"))
			{
				objectType = 3;
			}
			else if (OK.Ao(requested, "view"))
			{
				objectType = 4;
			}
			else if (OK.Ao(requested, "column"))
			{
				objectType = 5;

				schemaColumns = BuildSchemaColumns();
			}
			else if (OK.Ao(requested, "importedkeys"))
			{
				objectType = 6;
			}
			else if (OK.Ao(requested, "primarykeys"))
			{
				objectType = 7;
			}
			else if (OK.Ao(requested, "procedure"))
			{
				objectType = 8;
			}
			else if (OK.Ao(requested, "procedurecolumns"))
			{
				objectType = 9;
			}
			else
			{
				throw new IT("CoreException", "Invalid input.");
			}

			ExecuteQuery();

			if (dkw != null)
			{
				throw dkw;
			}
		}

		private void ExecuteQuery()
		{
			sqlText = OK.ip(BuildSql(objectType), false);

			hhb url = new hhb();

			string baseUrl = E.kL("url");

			if (baseUrl[baseUrl.Length - 1] != '/')
			{
				baseUrl += "/";
			}

			url.kE(baseUrl).kE("queries/v1/query-request").kE("?");
			url.kE("requestId=").kE(Guid.NewGuid().ToString());

			// The body is a flat list alternating keys and values: sqlText, parameters (itself
			// query_timeout then 0), and sequenceId.
			hhJ body = new hhJ();

			hhJ parameters = new hhJ();
			parameters.Add((object)"query_timeout");
			parameters.Add((object)"0");

			body.Add((object)"sqlText");
			body.Add((object)sqlText);
			body.Add((object)"parameters");
			body.Add((object)parameters);
			body.Add((object)"sequenceId");
			body.Add((object)E.kL("sequenceid"));

			try
			{
				string requestBody = hXe.vt(body);

				hXC responseHandler = new hXC(base.a, this);

				P(url.ToString(), requestBody, E.kL("_persist_sessiontoken"), responseHandler);

				// No polling follows, because vI ignores result URLs, so only this first response
				// is read.
				responseHandler.S();
			}
			catch (TU)
			{
				throw;
			}
			catch (Exception ex)
			{
				if (ex is IT)
				{
					throw;
				}

				throw new IT("CoreException", OK.pz(ex), ex);
			}

			// Chunks are fetched when headers arrived or chunks.P() is false; each chunk's U goes
			// to K with the same headers and this object as receiver.
			if (chunkHeaders != null || !chunks.P())
			{
				hmp headers = new hmp();

				if (chunkHeaders != null)
				{
					hhg iterator = chunkHeaders.O();

					while (iterator.vq())
					{
						string name = (string)iterator.va();
						headers.T(name, chunkHeaders.V(name));
					}
				}

				hrl<hmK> chunkList = chunks.T();

				for (int index = 0; index < chunkList.S(); index++)
				{
					hmK chunk = chunkList.R(index);

					K(chunk.U, headers, this);
				}
			}
		}

		private string BuildSql(int type)
		{
			hhb sql = new hhb();

			string catalog = hbO.R.Q(E.kL("CatalogName"));
			string schema = hbO.R.Q(E.kL("SchemaName"));
			string table = hbO.R.Q(E.kL("TableName"));
			string procedure = hbO.R.Q(E.kL("ProcedureName"));

			if (type == 1)
			{
				sql.kE("SHOW DATABASES IN ACCOUNT");
			}
			else if (type == 2)
			{
				if (OK.ip(catalog))
				{
					sql.kE("SHOW SCHEMAS ");
				}
				else
				{
					sql.kE("SHOW SCHEMAS IN ").kE(catalog);
				}
			}
			else if (type == 3)
			{
				// Catalog DB with schema S gives SHOW TABLES IN DB.S, schema S alone gives SHOW
				// TABLES IN S, and neither gives plain SHOW TABLES.
				sql.kE("SHOW TABLES ");

				if (!OK.ip(catalog))
				{
					sql.kE("IN ").kE(catalog);

					if (!OK.ip(schema))
					{
						sql.kE(".").kE(schema);
					}
				}
				else if (!OK.ip(schema))
				{
					sql.kE("IN ").kE(schema);
				}
			}
			else if (type == 4)
			{
				sql.kE("SHOW VIEWS ");

				if (!OK.ip(catalog))
				{
					sql.kE("IN ").kE(catalog);

					if (!OK.ip(schema))
					{
						sql.kE(".").kE(schema);
					}
				}
				else if (!OK.ip(schema))
				{
					sql.kE("IN ").kE(schema);
				}
			}
			else if (type == 8)
			{
				sql.kE("SHOW PROCEDURES ");

				if (!OK.ip(procedure))
				{
					// Single quotes are doubled, so a'b becomes LIKE 'a''b'; because of the
					// trailing space above, two spaces precede LIKE.
					sql.kE(" LIKE '").kE(procedure.Replace("'", "''")).kE("' ");
				}

				// The scope is a schema when schema is set (qualified by catalog when both are), a
				// database when only catalog is set, and the account otherwise.
				if (!OK.ip(catalog))
				{
					if (!OK.ip(schema))
					{
						sql.kE("IN SCHEMA ").kE(catalog).kE(".").kE(schema);
					}
					else
					{
						sql.kE("IN DATABASE ").kE(catalog);
					}
				}
				else if (!OK.ip(schema))
				{
					sql.kE("IN SCHEMA ").kE(schema);
				}
				else
				{
					sql.kE("IN ACCOUNT");
				}
			}
			else if (type == 6)
			{
				// Table narrows the scope only when catalog and schema are also set; a schema
				// without a catalog falls back to IN ACCOUNT.
				if (!OK.ip(catalog))
				{
					if (!OK.ip(schema))
					{
						if (!OK.ip(table))
						{
							sql.kE("SHOW IMPORTED KEYS IN TABLE ").kE(catalog).kE(".").kE(schema).kE(".").kE(table);
						}
						else
						{
							sql.kE("SHOW IMPORTED KEYS IN SCHEMA ").kE(catalog).kE(".").kE(schema);
						}
					}
					else
					{
						sql.kE("SHOW IMPORTED KEYS IN DATABASE ").kE(catalog);
					}
				}
				else
				{
					sql.kE("SHOW IMPORTED KEYS IN ACCOUNT");
				}
			}
			else if (type == 7)
			{
				// Follows the same scope rules as imported keys.
				if (!OK.ip(catalog))
				{
					if (!OK.ip(schema))
					{
						if (!OK.ip(table))
						{
							sql.kE("SHOW PRIMARY KEYS IN TABLE ").kE(catalog).kE(".").kE(schema).kE(".").kE(table);
						}
						else
						{
							sql.kE("SHOW PRIMARY KEYS IN SCHEMA ").kE(catalog).kE(".").kE(schema);
						}
					}
					else
					{
						sql.kE("SHOW PRIMARY KEYS IN DATABASE ").kE(catalog);
					}
				}
				else
				{
					sql.kE("SHOW PRIMARY KEYS IN ACCOUNT");
				}
			}
			else if (type == 5)
			{
				sql.kE("DESC TABLE ");

				// Whichever of catalog, schema and table are set are joined with dots in that
				// order, so catalog DB and table T without a schema give DESC TABLE DB.T.
				if (!OK.ip(catalog))
				{
					sql.kE(catalog);

					if (!OK.ip(schema))
					{
						sql.kE(".").kE(schema);

						if (!OK.ip(table))
						{
							sql.kE(".").kE(table);
						}
					}
					else if (!OK.ip(table))
					{
						sql.kE(".").kE(table);
					}
				}
				else if (!OK.ip(schema))
				{
					sql.kE(schema);

					if (!OK.ip(table))
					{
						sql.kE(".").kE(table);
					}
				}
				else if (!OK.ip(table))
				{
					sql.kE(table);
				}
			}
			else if (type == 9)
			{
				sql.kE("DESC PROCEDURE ");

				string signature = E.kL("procsignature");

				// Catalog qualifies the signature only together with schema; a catalog alone is
				// dropped.
				if (!OK.ip(catalog) && !OK.ip(schema))
				{
					sql.kE(catalog).kE(".").kE(schema).kE(".").kE(signature);
				}
				else if (!OK.ip(schema))
				{
					sql.kE(schema).kE(".").kE(signature);
				}
				else
				{
					sql.kE(signature);
				}
			}

			return sql.ToString();
		}

		private hhN BuildSchemaColumns()
		{
			// Positions come from columns.V() at insertion, giving 17 columns in this order, a
			// different layout from the asynchronous schema rows.
			hhN columns = new hhN();

			columns.l("BaseCatalogName".ToLower(), (object)columns.V());
			columns.l("BaseSchemaName".ToLower(), (object)columns.V());
			columns.l("TableName".ToLower(), (object)columns.V());
			columns.l("ColumnName".ToLower(), (object)columns.V());
			columns.l("ColumnSize".ToLower(), (object)columns.V());
			columns.l("IsKey".ToLower(), (object)columns.V());
			columns.l("IsReadOnly".ToLower(), (object)columns.V());
			columns.l("IsAutoIncrement".ToLower(), (object)columns.V());
			columns.l("Description".ToLower(), (object)columns.V());
			columns.l("IsNullable".ToLower(), (object)columns.V());
			columns.l("NumericScale".ToLower(), (object)columns.V());
			columns.l("DataTypeName".ToLower(), (object)columns.V());
			columns.l("IsUnique".ToLower(), (object)columns.V());
			columns.l("References".ToLower(), (object)columns.V());
			columns.l("PrimaryKeyName".ToLower(), (object)columns.V());
			columns.l("internaltype".ToLower(), (object)columns.V());
			columns.l("NumericPrecision".ToLower(), (object)columns.V());

			return columns;
		}

		/// <summary>
		/// Catalog, schema and table come from the request properties, not the DESC output. The
		/// other values are read by the DESC column names name, type, null?, primary key, unique
		/// key and comment, which MapColumnName leaves unchanged for column requests.
		/// </summary>
		private hrp BuildColumnRow(hrp b)
		{
			hrp row = new hrp();

			row.W(schemaColumns.V());

			int target = (int)schemaColumns.f("BaseCatalogName".ToLower());
			row.i(target, (object)E.kL("CatalogName"));

			target = (int)schemaColumns.f("BaseSchemaName".ToLower());
			row.i(target, (object)E.kL("SchemaName"));

			target = (int)schemaColumns.f("TableName".ToLower());
			row.i(target, (object)E.kL("TableName"));

			int source = (int)columnMap.f("name");

			target = (int)schemaColumns.f("ColumnName".ToLower());
			row.i(target, b.l(source));

			source = (int)columnMap.f("type");

			string[] typeParts = SplitType((string)b.l(source));
			// The split type supplies the base name and up to two size arguments to c, which fills
			// the type-dependent columns.
			c(typeParts[0], typeParts[1], typeParts[2], row, schemaColumns);

			source = (int)columnMap.f("null?");

			target = (int)schemaColumns.f("IsNullable".ToLower());
			// Flag columns go through OK.At with default false and then OK.AH before they are
			// stored.
			row.i(target, (object)OK.AH(OK.At((string)b.l(source), false)));

			source = (int)columnMap.f("primary key");

			target = (int)schemaColumns.f("IsKey".ToLower());
			row.i(target, (object)OK.AH(OK.At((string)b.l(source), false)));

			source = (int)columnMap.f("unique key");

			target = (int)schemaColumns.f("IsUnique".ToLower());
			row.i(target, (object)OK.AH(OK.At((string)b.l(source), false)));

			source = (int)columnMap.f("comment");

			target = (int)schemaColumns.f("Description".ToLower());
			row.i(target, b.l(source));

			return row;
		}

		private string[] SplitType(string b)
		{
			string[] parts = new string[3];

			// NUMBER(38,0) yields NUMBER, 38 and 0; VARCHAR(16) yields VARCHAR, 16 and null; DATE,
			// without parentheses, yields DATE and two nulls.
			int open = b.IndexOf("(");

			int close = b.IndexOf(")");

			if (open < 0 || close < 0)
			{
				parts[0] = b;
				return parts;
			}

			parts[0] = hhC.Lb(b, 0, open);

			string arguments = hhC.Lb(b, open + 1, close);

			string[] values = OK.KU(arguments, true, ",");

			// With more than two arguments, slots 1 and 2 stay null and only the base name is
			// returned.
			if (values.Length <= 2)
			{
				for (int index = 0; index < values.Length; index++)
				{
					parts[index + 1] = values[index];
				}
			}

			return parts;
		}

		private void AddRow(hrp b)
		{
			if (objectType == 5)
			{
				hrp columnRow = BuildColumnRow(b);

				heX row = base.a.gI();
				row.kq(true);
				row.kr(schemaColumns);
				row.kM(columnRow);

				base.a.gY();
			}
			else
			{
				heX row = base.a.gI();

				if (objectType == 3)
				{
					// TableType takes the next free position the first time and reuses it
					// afterwards, and every table row gets TABLE there.
					int tableTypeIndex = columnMap.V();

					if (columnMap.ContainsKey((object)"TableType"))
					{
						tableTypeIndex = (int)columnMap.f("TableType");
					}
					else
					{
						columnMap.l("TableType", (object)tableTypeIndex);
					}

					b.A(tableTypeIndex, (object)"TABLE");
				}
				else if (objectType == 4)
				{
					int tableTypeIndex = columnMap.V();

					if (columnMap.ContainsKey((object)"TableType"))
					{
						tableTypeIndex = (int)columnMap.f("TableType");
					}
					else
					{
						columnMap.l("TableType", (object)tableTypeIndex);
					}

					b.A(tableTypeIndex, (object)"VIEW");
				}

				row.kq(true);
				row.kr(columnMap);
				row.kM(b);

				base.a.gY();
			}
		}

		private string MapColumnName(string b)
		{
			// Renames result columns to the names the rowset exposes for each object type, such as
			// name becoming TableName for tables and views. Names without a rule pass through
			// unchanged, as do all names for column, key and procedure-column requests.
			if (objectType == 1)
			{
				if (OK.Ao(b, "name"))
				{
					return "BaseCatalogName";
				}
			}
			else if (objectType == 2)
			{
				if (OK.Ao(b, "name"))
				{
					return "BaseSchemaName";
				}

				if (OK.Ao(b, "database_name"))
				{
					return "BaseCatalogName";
				}
			}
			else if (objectType == 4 || objectType == 3)
			{
				if (OK.Ao(b, "name"))
				{
					return "TableName";
				}

				if (OK.Ao(b, "comment"))
				{
					return "Description";
				}

				if (OK.Ao(b, "database_name"))
				{
					return "BaseCatalogName";
				}

				if (OK.Ao(b, "schema_name"))
				{
					return "BaseSchemaName";
				}
			}
			else if (objectType == 8)
			{
				if (OK.Ao(b, "name"))
				{
					return "ProcedureName";
				}

				if (OK.Ao(b, "catalog_name"))
				{
					return "BaseCatalogName";
				}

				if (OK.Ao(b, "schema_name"))
				{
					return "BaseSchemaName";
				}

				if (OK.Ao(b, "description"))
				{
					return "Description";
				}
			}

			return b;
		}

		public void vr(ColumnInfo b)
		{
			// Each column takes the next position, so positions follow arrival order, and
			// columnsByIndex records the column under that position.
			int index = columnMap.V();

			columnMap.l(MapColumnName(b.n), (object)index);

			columnsByIndex.nk(index, b);
		}

		public void va(hrp b)
		{
			// Empty rows are dropped here, while vp passes every row to AddRow.
			if (b.O() > 0)
			{
				AddRow(b);
			}
		}

		public void vq(hmK b)
		{
			chunks.m(b);
		}

		public void vM(rVp<string, string> b)
		{
			chunkHeaders = b;
		}

		/// <summary>
		/// Result URLs are ignored, so metadata requests never poll.
		/// </summary>
		public void vI(string b)
		{
		}

		public void vp(hrp b)
		{
			AddRow(b);
		}

		private hmd chunks = new hmd();
	}
}

/*
 * Answers catalog metadata requests by mapping the "objecttype" property to a SHOW or DESC
 * statement and sending it to the query-request endpoint. GjY parses the response and calls back
 * with columns (El), rows (Eu), chunks (EQ) and chunk headers (ES). Rows are written to N using
 * the server's column names renamed per object type; for "column" requests, each DESC TABLE row is
 * reshaped into a fixed schema layout. After the first response, each collected chunk is fetched
 * with the chunk headers, and this object is passed along as the receiver.
 */
using System;

using owo205;
using owo220a;
using owo220p;

namespace owo220a {
	class GjN : Gom, mI, GjU, GoC {
		private string sqlText;
		private int objectType; // 0-unknown 1-catalog 2-schema 3-table 4-view 5-column 6-imported keys 7-primary keys 8-procedures 9-procedure params

		private VCN resultColumns;
		private VCN schemaColumns;
		private GoA chunks = new GoA();

		private VBG<int, GjA> columnsByIndex;
		private VBG<string, string> chunkHeaders;

		public string PB() {
			return null;
		}

		/// <summary>
		/// Fields are reset on every call, so an instance can run more than one request. Only
		/// "column" requests get schemaColumns, which BuildColumnRow needs.
		/// </summary>
		public void cS(VTd context) {
			base.p(context);

			this.sqlText = "";
			this.resultColumns = new VCN();
			this.columnsByIndex = new VBG<int, GjA>();

			string type = czg.HH("objecttype");
			if (IF.Uj(type, "catalog")) {
				this.objectType = 1;
			} else if (IF.Uj(type, "schema")) {
				this.objectType = 2;
			} else if (IF.Uj(type, "table")) {
				this.objectType = 3;
			} else if (IF.Uj(type, "view")) {
				this.objectType = 4;
			} else if (IF.Uj(type, "column")) {
				this.objectType = 5;
				this.schemaColumns = this.CreateColumnSchema();
			} else if (IF.Uj(type, "importedkeys")) {
				this.objectType = 6;
			} else if (IF.Uj(type, "primarykeys")) {
				this.objectType = 7;
			} else if (IF.Uj(type, "procedure")) {
				this.objectType = 8;
			} else if (IF.Uj(type, "procedurecolumns")) {
				this.objectType = 9;
			} else {
				// Any object type not in the list stops here, before a request is sent.
				throw new Ad("CoreException", "Invalid input.");
			}

			this.RunQuery();

			if (base.j != null) {
				throw base.j;
			}
		}

		private void RunQuery() {
			this.sqlText = IF.Uq(this.BuildSql(this.objectType), false);

			VCR url = new VCR();
			string baseUrl = czg.HH("url");
			if (baseUrl[baseUrl.Length - 1] != '/') {
				baseUrl += "/";
			}
			url.AT(baseUrl).AT("queries/v1/query-request").AT("?");
			url.AT("requestId=").AT(System.Guid.NewGuid().ToString());

			// The request body is a flat list of alternating keys and values: sqlText, a nested
			// parameters list holding query_timeout "0", and sequenceId.
			VCL body = new VCL();
			VCL parameters = new VCL();
			parameters.Add("query_timeout");
			parameters.Add("0");
			body.Add("sqlText");
			body.Add(this.sqlText);
			body.Add("parameters");
			body.Add(parameters);
			body.Add("sequenceId");
			body.Add(czg.HH("sequenceid"));

			try {
				string json = Gom.q(body);
				GjY handler = new GjY(this.N, this);
				this.t(url.ToString(), json, czg.HH("_persist_sessiontoken"), handler);
				handler.C();

			} catch (IG ie) {
				throw ie;
			} catch (Exception ex) {
				if (ex is Ad) {
					throw (Ad) ex;
				}
				throw new Ad("CoreException", IF.nW(ex), ex);
			}

			// Chunks are fetched if either headers or chunks were received. The headers are copied
			// into a new GoF that is shared by every chunk request.
			if ((null != this.chunkHeaders) || !chunks.j()) {
				GoF chunkInfo = new GoF();
				if (null != this.chunkHeaders) {
					VCI keys = this.chunkHeaders.D();
					while (keys.EK()) {
						string key = (string) keys.EB();
						chunkInfo.D(key, this.chunkHeaders.C(key));
					}
				}

				VCh<Goh> chunkList = chunks.v();
				for (int i = 0; i < chunkList.h(); i++) {
					Goh chunk = chunkList.k(i);
					this.t(chunk.c, chunkInfo, this);
				}
			}
		}

		private string BuildSql(int type) {
			VCR sql = new VCR();

			// Each name property goes through GLU.cyf.U before it is placed in the statement. An
			// empty value leaves out its part of the statement.
			String catalog = GLU.cyf.U(czg.HH("CatalogName"));
			String schema = GLU.cyf.U(czg.HH("SchemaName"));
			String table = GLU.cyf.U(czg.HH("TableName"));
			String procedure = GLU.cyf.U(czg.HH("ProcedureName"));

			switch (type) {
				case 1:
					sql.AT("SHOW DATABASES IN ACCOUNT");
					break;
				case 2:
					if (IF.Uq(catalog)) {
						sql.AT("SHOW SCHEMAS ");
					} else {
						sql.AT("SHOW SCHEMAS IN ").AT(catalog);
					}
					break;
				case 3:
					// With catalog DB and schema S this gives "SHOW TABLES IN DB.S". With only the
					// schema it gives "SHOW TABLES IN S". With neither, the scope is dropped and
					// "SHOW TABLES " remains. A schema without a catalog is used alone.
					sql.AT("SHOW TABLES ");
					if (IF.Uq(catalog)) {
						if (!IF.Uq(schema)) {
							sql.AT("IN ").AT(schema);
						}
					} else {
						sql.AT("IN ").AT(catalog);
						if (!IF.Uq(schema)) {
							sql.AT(".").AT(schema);
						}
					}
					break;
				case 4:
					sql.AT("SHOW VIEWS ");
					if (IF.Uq(catalog)) {
						if (!IF.Uq(schema)) {
							sql.AT("IN ").AT(schema);
						}
					} else {
						sql.AT("IN ").AT(catalog);
						if (!IF.Uq(schema)) {
							sql.AT(".").AT(schema);
						}
					}
					break;
				case 8:
					sql.AT("SHOW PROCEDURES ");
					if (!IF.Uq(procedure)) {
						// Single quotes in the procedure name are doubled for the LIKE literal, so
						// a'b becomes 'a''b'.
						sql.AT(" LIKE '").AT(procedure.Replace("'", "''")).AT("' ");
					}
					// The scope narrows with the names given: catalog and schema give IN SCHEMA
					// DB.S, catalog alone gives IN DATABASE DB, schema alone gives IN SCHEMA S,
					// and neither gives IN ACCOUNT.
					if (!IF.Uq(catalog)) {
						if (!IF.Uq(schema)) {
							sql.AT("IN SCHEMA ").AT(catalog).AT(".").AT(schema);
						} else {
							sql.AT("IN DATABASE ").AT(catalog);
						}
					} else {
						if (!IF.Uq(schema)) {
							sql.AT("IN SCHEMA ").AT(schema);
						} else {
							sql.AT("IN ACCOUNT");
						}
					}
					break;
				case 6:
					// A schema is used only together with a catalog, and a table only together
					// with both. Otherwise the scope widens to the database, or to the account
					// when no catalog is given.
					if (!IF.Uq(catalog)) {
						if (!IF.Uq(schema)) {
							if (!IF.Uq(table)) {
								sql.AT("SHOW IMPORTED KEYS IN TABLE ").AT(catalog).AT(".").AT(schema).AT(".").AT(table);
							} else {
								sql.AT("SHOW IMPORTED KEYS IN SCHEMA ").AT(catalog).AT(".").AT(schema);
							}
						} else {
							sql.AT("SHOW IMPORTED KEYS IN DATABASE ").AT(catalog);
						}
					} else {
						sql.AT("SHOW IMPORTED KEYS IN ACCOUNT");
					}
					break;
				case 7:
					if (!IF.Uq(catalog)) {
						if (!IF.Uq(schema)) {
							if (!IF.Uq(table)) {
								sql.AT("SHOW PRIMARY KEYS IN TABLE ").AT(catalog).AT(".").AT(schema).AT(".").AT(table);
							} else {
								sql.AT("SHOW PRIMARY KEYS IN SCHEMA ").AT(catalog).AT(".").AT(schema);
							}
						} else {
							sql.AT("SHOW PRIMARY KEYS IN DATABASE ").AT(catalog);
						}
					} else {
						sql.AT("SHOW PRIMARY KEYS IN ACCOUNT");
					}
					break;
				case 5:
					sql.AT("DESC TABLE ");
					// Whichever names are present are joined with dots. Catalog DB with table T
					// and no schema gives "DESC TABLE DB.T".
					if (!IF.Uq(catalog)) {
						sql.AT(catalog);
						if (!IF.Uq(schema)) {
							sql.AT(".").AT(schema);
						}
						if (!IF.Uq(table)) {
							sql.AT(".").AT(table);
						}
					} else if (!IF.Uq(schema)) {
						sql.AT(schema);
						if (!IF.Uq(table)) {
							sql.AT(".").AT(table);
						}
					} else if (!IF.Uq(table)) {
						sql.AT(table);
					}
					break;
				case 9:
					sql.AT("DESC PROCEDURE ");

					string signature = czg.HH("procsignature");
					// The three-part form needs both catalog and schema. A catalog without a
					// schema falls through to the bare signature.
					if (!(IF.Uq(catalog) || IF.Uq(schema))) {
						sql.AT(catalog).AT(".").AT(schema).AT(".").AT(signature);
					} else if (!IF.Uq(schema)) {
						sql.AT(schema).AT(".").AT(signature);
					} else {
						sql.AT(signature);
					}
					break;
			}

			return sql.ToString();
		}

		/// <summary>
		/// Names are lowercased and numbered in listing order, 0 to 16, so BuildColumnRow can find
		/// each target position by name.
		/// </summary>
		private VCN CreateColumnSchema() {
			VCN columns = new VCN();

			columns.t("BaseCatalogName".ToLower(), columns.C());
			columns.t("BaseSchemaName".ToLower(), columns.C());
			columns.t("TableName".ToLower(), columns.C());
			columns.t("ColumnName".ToLower(), columns.C());
			columns.t("ColumnSize".ToLower(), columns.C());
			columns.t("IsKey".ToLower(), columns.C());
			columns.t("IsReadOnly".ToLower(), columns.C());
			columns.t("IsAutoIncrement".ToLower(), columns.C());
			columns.t("Description".ToLower(), columns.C());
			columns.t("IsNullable".ToLower(), columns.C());
			columns.t("NumericScale".ToLower(), columns.C());
			columns.t("DataTypeName".ToLower(), columns.C());
			columns.t("IsUnique".ToLower(), columns.C());
			columns.t("References".ToLower(), columns.C());
			columns.t("PrimaryKeyName".ToLower(), columns.C());
			columns.t("internaltype".ToLower(), columns.C());
			columns.t("NumericPrecision".ToLower(), columns.C());

			return columns;
		}


		/// <summary>
		/// Catalog, schema and table come from the connection properties, not from the row. The
		/// other values are read from the DESC TABLE columns by their lowercase server names.
		/// </summary>
		private VCG BuildColumnRow(VCG source) {
			VCG row = new VCG();

			row.e(this.schemaColumns.C());
			int target = (int) this.schemaColumns.o("BaseCatalogName".ToLower());
			row.r(target, czg.HH("CatalogName"));
			target = (int) this.schemaColumns.o("BaseSchemaName".ToLower());
			row.r(target, czg.HH("SchemaName"));
			target = (int) this.schemaColumns.o("TableName".ToLower());
			row.r(target, czg.HH("TableName"));

			int sourceIndex = (int) this.resultColumns.o("name");
			target = (int) this.schemaColumns.o("ColumnName".ToLower());
			row.r(target, source.k(sourceIndex));

			sourceIndex = (int) this.resultColumns.o("type");
			// The type text is split into base name, first argument and second argument, which are
			// passed to b to fill in the type fields.
			string[] typeParts = this.SplitType((string) source.k(sourceIndex));
			this.b(typeParts[0], typeParts[1], typeParts[2], row, this.schemaColumns);

			sourceIndex = (int) this.resultColumns.o("null?");
			target = (int) this.schemaColumns.o("IsNullable".ToLower());
			// Flag columns are parsed as booleans, with false as the default, and then formatted
			// back to text with IF.Uf.
			row.r(target, IF.Uf(IF.Us((string) source.k(sourceIndex), false)));

			sourceIndex = (int) this.resultColumns.o("primary key");
			target = (int) this.schemaColumns.o("IsKey".ToLower());
			row.r(target, IF.Uf(IF.Us((string) source.k(sourceIndex), false)));

			sourceIndex = (int) this.resultColumns.o("unique key");
			target = (int) this.schemaColumns.o("IsUnique".ToLower());
			row.r(target, IF.Uf(IF.Us((string) source.k(sourceIndex), false)));

			sourceIndex = (int) this.resultColumns.o("comment");
			target = (int) this.schemaColumns.o("Description".ToLower());
			row.r(target, source.k(sourceIndex));

			return row;
		}

		/// <summary>
		/// Examples: "NUMBER(38,0)" gives NUMBER, 38, 0; "VARCHAR(16)" gives VARCHAR, 16, null;
		/// "DATE" gives DATE, null, null. With more than two arguments, only the base name is kept.
		/// </summary>
		private string[] SplitType(string type) {
			string[] parts = new string[3];
			int open = type.IndexOf("(");
			int close = type.IndexOf(")");
			if (open < 0 || close < 0) {
				parts[0] = type;
			} else {
				parts[0] = VCm.t(type, 0, open);
				string arguments = VCm.t(type, open + 1, close);
				string[] values = IF.Uc(arguments, true, ",");
				if (values.Length <= 2) {
					for (int i = 0; i < values.Length; i++) {
						parts[i + 1] = values[i];
					}
				}
			}

			return parts;
		}

		private void WriteRow(VCG values) {
			if (this.objectType == 5) {
				VCG row = this.BuildColumnRow(values);
				VWX output = this.N.Em();
				output.HQ(true);
				output.Hl(this.schemaColumns);
				output.HS(row);
				this.N.Ef();
			} else {
				VWX output = this.N.Em();
				// Table and view listings get an extra TableType column. It is registered once, at
				// the next free index, when the first row is written; later rows look that index
				// up and receive "TABLE" or "VIEW" there through values.x.
				if (this.objectType == 3) {
					int typeIndex = resultColumns.C();
					if (!resultColumns.ContainsKey("TableType")) {
						resultColumns.t("TableType", typeIndex);
					} else {
						typeIndex = (int) resultColumns.o("TableType");
					}
					values.x(typeIndex, "TABLE");
				} else if (this.objectType == 4) {
					int typeIndex = resultColumns.C();
					if (!resultColumns.ContainsKey("TableType")) {
						resultColumns.t("TableType", typeIndex);
					} else {
						typeIndex = (int) resultColumns.o("TableType");
					}
					values.x(typeIndex, "VIEW");
				}
				output.HQ(true);
				output.Hl(this.resultColumns);
				output.HS(values);
				this.N.Ef();
			}
		}

		/// <summary>
		/// Renames server column names to the schema names expected by callers, depending on the
		/// object type. Names with no mapping, and all names for other object types, come back
		/// unchanged.
		/// </summary>
		private string MapColumnName(string name) {
			if (this.objectType == 1) {
				if (IF.Uj(name, "name")) {
					return "BaseCatalogName";
				}
			} else if (this.objectType == 2) {
				if (IF.Uj(name, "name")) {
					return "BaseSchemaName";
				} else if (IF.Uj(name, "database_name")) {
					return "BaseCatalogName";
				}
			} else if (this.objectType == 4 || this.objectType == 3) {
				if (IF.Uj(name, "name")) {
					return "TableName";
				} else if (IF.Uj(name, "comment")) {
					return "Description";
				} else if (IF.Uj(name, "database_name")) {
					return "BaseCatalogName";
				} else if (IF.Uj(name, "schema_name")) {
					return "BaseSchemaName";
				}
			} else if (this.objectType == 8) {
				if (IF.Uj(name, "name")) {
					return "ProcedureName";
				} else if (IF.Uj(name, "catalog_name")) {
					return "BaseCatalogName";
				} else if (IF.Uj(name, "schema_name")) {
					return "BaseSchemaName";
				} else if (IF.Uj(name, "description")) {
					return "Description";
				}
			}

			return name;
		}

		/// <summary>
		/// Columns are numbered in arrival order, so the mapped name's index matches its position
		/// in each row's values.
		/// </summary>
		public void El(GjA column) {
			int index = this.resultColumns.C();
			this.resultColumns.t(this.MapColumnName(column.O), index);
			this.columnsByIndex.cu(index, column);
		}

		/// <summary>
		/// Rows with no values are skipped. Rows passed to EV have no such check.
		/// </summary>
		public void Eu(VCG values) {
			if (values.I() > 0) {
				this.WriteRow(values);
			}
		}

		public void EQ(Goh chunk) {
			this.chunks.t(chunk);
		}

		public void ES(VBG<string, string> headers) {
			this.chunkHeaders = headers;
		}

		/// <summary>
		/// Result URLs are ignored, so metadata requests never poll.
		/// </summary>
		public void EB(string url) {
		}

		public void EV(VCG values) {
			this.WriteRow(values);
		}
	}
}

/*
 * Routes transaction control, metadata lookups, SQL statements, and connection open, test and
 * close to named .rsd scripts. Each script path is built with XE.q from l.kG() and the script
 * name, and the script runs through p or base.V with a CSr of named inputs. A script is used when
 * XE.Z accepts its path or b().A accepts its name (the DDL helpers test CSm(...).m() instead).
 * When neither check passes, most operations pass the same call on to X if it is set. Open, test
 * and close call X first and then run their own script. The generatingSchemas flag is shared by G
 * and XQ, so schema-file generation never runs again inside itself.
 */
using System;

namespace mivavik170g {
	internal class NO : bX {
		/// <summary>
		/// Set to true only while G or XQ are generating schema files, and reset in a finally
		/// block. Any call to G or XQ made during that time skips the generation step.
		/// </summary>
		private bool generatingSchemas = false;

		public NO(mk connection) : base(connection) {
		}

		// TRANSACTIONS
		public override bool XO()
		{
			// Runs the transaction script with Verb GETAUTOCOMMIT and reads "autocommit" from the
			// first row, with true as the fallback given to XE.cm. When no rows come back, or
			// neither the script nor X is available, the result is true.
			string scriptName = "sys_transaction.rsd";
			// The namespace-qualified mivavik170g.XE is needed because this class declares a
			// method named XE. Inside NO, an unqualified XE would bind to that method group
			// instead of the type.
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				inputs.i("Verb", "GETAUTOCOMMIT");
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CfE<COX> rows = p(null, null, 0, script, inputs, 0, kZ.Select);
				if (rows != null && rows.W() > 0)
				{
					return mivavik170g.XE.cm(rows.TU(0).lc("autocommit"), true);
				}
			}
			else
			{
				if (X != null)
					return X.XO();
			}
			return true;
		}

		/// <summary>
		/// Sends SETAUTOCOMMIT with the flag as the text "true" or "false". If neither the script
		/// nor X is available, the call does nothing and reports no error.
		/// </summary>
		public override void Xc(bool autoCommit)
		{
			string scriptName = "sys_transaction.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				inputs.i("Verb", "SETAUTOCOMMIT");
				inputs.i("AutoCommit", autoCommit ? "true" : "false");
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				p(null, null, 0, script, inputs, 0, kZ.Select);
			}
			else
			{
				if (X != null)
					X.Xc(autoCommit);
			}
		}

		/// <summary>
		/// Each transaction verb (BEGIN here, then COMMIT and ROLLBACK) goes through the same
		/// script, so the script must branch on the Verb input.
		/// </summary>
		public override void XT()
		{
			string scriptName = "sys_transaction.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				inputs.i("Verb", "BEGIN");
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				p(null, null, 0, script, inputs, 0, kZ.Select);
			}
			else
			{
				if (X != null)
					X.XT();
			}
		}

		public override void Xa()
		{
			string scriptName = "sys_transaction.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				inputs.i("Verb", "COMMIT");
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				p(null, null, 0, script, inputs, 0, kZ.Select);
			}
			else
			{
				if (X != null)
					X.Xa();
			}
		}

		public override void XE()
		{
			string scriptName = "sys_transaction.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				inputs.i("Verb", "ROLLBACK");
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				p(null, null, 0, script, inputs, 0, kZ.Select);
			}
			else
			{
				if (X != null)
					X.XE();
			}
		}

		/// <summary>
		/// Only X can answer this. Without X the result is -1.
		/// </summary>
		public override int XN()
		{
			if (X != null)
				return X.XN();
			return -1;
		}

		/// <summary>
		/// The numeric codes are converted to SQL isolation level names, and -1 shares the mapping
		/// of 65536. For example, Xy(256) sends IsolationLevel "READ UNCOMMITTED". Any unlisted
		/// code throws, but only on the script path; the X path forwards every value unchanged.
		/// </summary>
		public override void Xy(int isolationLevel)
		{
			string scriptName = "sys_transaction.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				inputs.i("Verb", "SETISOLATIONLEVEL");
				switch (isolationLevel)
				{
					case 4096:
						inputs.i("IsolationLevel", "READ COMMITTED");
						break;
					case 256:
						inputs.i("IsolationLevel", "READ UNCOMMITTED");
						break;
					case -1:
					case 65536:
						inputs.i("IsolationLevel", "REPEATABLE READ");
						break;
					case 1048576:
						inputs.i("IsolationLevel", "SERIALIZABLE");
						break;
					default:
						throw new HE("ConnectionException", kS.L("Feature is not supported.", new object[] { "" }));
				}
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				p(null, null, 0, script, inputs, 0, kZ.Select);
			}
			else
			{
				if (X != null)
					X.Xy(isolationLevel);
			}
		}

		public override void XS()
		{
		}

		// CATALOGS
		public override string[] XX()
		{
			// X's catalogs come first and the script's BaseCatalogName values are appended after
			// them. Duplicates are not removed.
			CfE<string> catalogs = new CfE<string>();
			if (X != null)
			{
				string[] fallbackCatalogs = X.XX();
				if (fallbackCatalogs != null)
				{
					foreach (string catalog in fallbackCatalogs)
					{
						catalogs.Add(catalog);
					}
				}
			}

			string scriptName = "sys_catalogs.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CfE<COX> rows = p(null, null, 0, script, null, 0, kZ.Query);
				if (rows != null)
				{
					using (CSE<COX> rowEnumerator = rows.x())
					{
						while (rowEnumerator.MoveNext())
						{
							COX row = rowEnumerator.Current;
							catalogs.Add(row.lc("BaseCatalogName"));
						}
					}
				}
			}
			else
			{
				// This throws whenever the catalog script is unavailable, even when X has already
				// supplied catalogs, so the X results are returned only together with script rows.
				throw kS.q("ConnectionException", "Invalid object name '{0}'.", new object[] { scriptName });
			}

			return catalogs.u(typeof(string));
		}

		// SCHEMAS
		public override PO[] XM(string catalog)
		{
			// Collects schemas in the same order as XX: X's entries first, then one PO per script
			// row.
			CfE<PO> schemas = new CfE<PO>();
			if (X != null)
			{
				PO[] fallbackSchemas = X.XM(catalog);
				if (fallbackSchemas != null)
				{
					foreach (PO schemaInfo in fallbackSchemas)
					{
						schemas.Add(schemaInfo);
					}
				}
			}

			string scriptName = "sys_schemas.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CSr inputs = new CSr();
				// CatalogName is passed only when a catalog was given, so a null catalog leaves
				// the script unfiltered.
				if (catalog != null)
				{
					inputs.i("CatalogName", catalog);
				}

				CfE<COX> rows = p(null, null, 0, script, inputs, 0, kZ.Query);
				if (rows != null)
				{
					using (CSE<COX> rowEnumerator = rows.x())
					{
						while (rowEnumerator.MoveNext())
						{
							COX row = rowEnumerator.Current;
							// Besides the catalog and schema names, each PO carries every non-null
							// value of its row as extra properties.
							CSr properties = CollectRowProperties(row);
							schemas.Add(new PO(row.lc("BaseCatalogName"), row.lc("BaseSchemaName"), properties));
						}
					}
				}
			}
			else
			{
				throw kS.q("ConnectionException", "Invalid object name '{0}'.", new object[] { scriptName });
			}

			return schemas.u(typeof(PO));
		}

		// TABLES
		public override Pv[] j(string catalog, string schema, string table)
		{
			// GetNameInfos returns null only when the tables script is unavailable. An empty
			// script result is returned as-is and does not fall back to X.
			Pv[] tables = GetNameInfos(catalog, schema, table, DJ.Table);
			if (tables != null)
				return tables;
			if (X != null)
				return X.j(catalog, schema, table);
			return new Pv[0];
		}

		// VIEWS
		public override Pv[] R(string catalog, string schema, string view)
		{
			Pv[] views = GetNameInfos(catalog, schema, view, DJ.View);
			if (views != null)
				return views;
			if (X != null)
				return X.R(catalog, schema, view);
			return new Pv[0];
		}

		// COLUMNS
		public override Pm[] G(string catalog, string schema, string table)
		{
			// GetTableColumns returns null only when the column script is unavailable; only then
			// is X asked.
			Pm[] columns = this.GetTableColumns(catalog, schema, table);
			if (columns == null)
			{
				if (X != null)
					columns = X.G(catalog, schema, table);
			}

			// Schema-file generation runs whenever GenerateSchemaFiles matches "OnUse" per XE.cf
			// and _ignore_generateschemafiles is not set. It runs even when no columns were found.
			if (!generatingSchemas)
			{
				try
				{
					generatingSchemas = true;
					string generateSchemaFiles = l.Dl("GenerateSchemaFiles");
					bool ignoreGenerateSchemaFiles = l.K("_ignore_generateschemafiles", false);
					if (mivavik170g.XE.cf("OnUse", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
					{
						GenerateSchemaFile(catalog, schema, table);
					}
				}
				finally
				{
					generatingSchemas = false;
				}
			}

			// G never returns null; a missing result becomes an empty array.
			if (columns != null)
				return columns;
			return new Pm[0];
		}

		// INDEXES
		public override Pb[] B(string catalog, string schema, string table)
		{
			CfE<Pb> indexes = new CfE<Pb>();

			string scriptName = "sys_indexes.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CSr inputs = new CSr();
				if (catalog != null)
				{
					inputs.i("CatalogName", catalog);
				}

				if (schema != null)
				{
					inputs.i("SchemaName", schema);
				}

				if (table != null)
				{
					inputs.i("TableName", table);
				}

				// The script must be available; otherwise the method throws DL below, and X is not
				// consulted for indexes.
				CfE<COX> rows = p(null, null, 0, script, inputs, 0, kZ.Select);

				bool supportsSchemas = aGO.X.J(Pk.SupportsSchemas);
				bool supportsCatalogs = aGO.X.J(Pk.SupportsCatalogs);

				CYa<string, int> indexPositions = new CYa<string, int>();
				int position = 0;

				using (CSE<COX> rowEnumerator = rows.x())
				{
					while (rowEnumerator.MoveNext())
					{
						COX row = rowEnumerator.Current;
						string rowCatalog = l.Dk();
						string rowSchema = l.DI();
						// Catalog and schema default to the connection values from l.Dk() and
						// l.DI(). Row values replace them only for the capabilities the provider
						// reports, and the schema needs SupportsSchemas specifically.
						if (supportsSchemas || supportsCatalogs)
						{
							if (row.lc("BaseCatalogName") != null)
							{
								rowCatalog = row.lc("BaseCatalogName");
							}

							if (supportsSchemas && row.lc("BaseSchemaName") != null)
							{
								rowSchema = row.lc("BaseSchemaName");
							}
						}

						// Assigning to the table parameter makes a row's TableName carry over to
						// later rows that lack one.
						if (row.lc("TableName") != null)
						{
							table = row.lc("TableName");
						}

						string columnName = row.lc("ColumnName");
						string indexName = row.lc("IndexName");
						// XE.ci is given 3 as the fallback index type. Key and unique flags fall
						// back to false.
						int indexType = mivavik170g.XE.ci(row.lc("IndexType"), 3);
						bool isKey = mivavik170g.XE.cm(row.lc("IsKey"), false);
						bool isUnique = mivavik170g.XE.cm(row.lc("IsUnique"), false);

						// An index with no name gets one derived from its column. For example,
						// column "Id" yields "Id_Index", so each unnamed row becomes its own
						// single-column index unless column names repeat.
						if (mivavik170g.XE.kD(indexName))
						{
							indexName = columnName + "_Index";
						}

						// Positions count per index name in row order. Rows (IX_A, c1), (IX_A,
						// c2), (IX_B, c3) get positions 1, 2 and 1, so a multi-column index must
						// arrive in column order.
						if (indexPositions.Contains(indexName))
						{
							position = indexPositions.t(indexName) + 1;
						}
						else
						{
							position = 1;
						}
						indexPositions.e(indexName, position);

						CSr properties = new CSr();
						// Every index column is recorded with the sort order "A" and an empty
						// property set.
						indexes.Add(new Pb(L(rowCatalog), this.v(rowSchema), table, indexName, columnName, isUnique, isKey, indexType, "A", position, properties));
					}
				}
				return indexes.u(typeof(Pb));
			}

			throw new DL("Get_indexes is not supported.");
		}

		// STORED PROCEDURES
		public override PN[] H(string catalog, string schema, string procedure)
		{
			CfE<PN> procedures = new CfE<PN>();

			string scriptName = "sys_sps.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CSr inputs = new CSr();
				if (catalog != null)
				{
					inputs.i("CatalogName", catalog);
				}

				if (schema != null)
				{
					inputs.i("SchemaName", schema);
				}

				if (procedure != null)
				{
					inputs.i("ProcedureName", procedure);
				}

				// The ProcedureName input is left to the script to apply. Only catalog and schema
				// are rechecked locally below.
				CfE<COX> rows = p(null, null, 0, script, inputs, 0, kZ.Select);

				using (CSE<COX> rowEnumerator = rows.x())
				{
					while (rowEnumerator.MoveNext())
					{
						COX row = rowEnumerator.Current;
						string rowCatalog = row.lc("BaseCatalogName");
						string rowSchema = row.lc("BaseSchemaName");
						string procedureName = row.lc("ProcedureName");
						string procedureType = row.lc("ProcedureType");
						// A missing procedure type defaults to "PROCEDURE".
						if (mivavik170g.XE.kD(procedureType))
						{
							procedureType = "PROCEDURE";
						}

						string description = row.lc("Description");

						// A row passes the catalog filter when either side is null or CSP.Y
						// accepts the pair. The schema check works the same way.
						bool catalogMatches = catalog == null || rowCatalog == null || CSP.Y(catalog, rowCatalog);
						bool schemaMatches = schema == null || rowSchema == null || CSP.Y(schema, rowSchema);
						if (catalogMatches && schemaMatches)
						{
							CSr properties = CollectRowProperties(row);
							procedures.Add(new PN(L(rowCatalog), this.v(rowSchema), procedureName, procedureType, description, properties));
						}
					}
				}
			}

			// X's procedures are appended whether or not the script ran, so a procedure known to
			// both sources appears twice.
			if (X != null)
			{
				PN[] fallbackProcedures = X.H(catalog, schema, procedure);
				if (fallbackProcedures != null)
				{
					foreach (PN procedureInfo in fallbackProcedures)
					{
						procedures.Add(procedureInfo);
					}
				}
			}

			return procedures.u(typeof(PN));
		}

		// STORED PROCEDURE PARAMETERS
		public override PS[] U(string catalog, string schema, string procedure)
		{
			string scriptName = "sys_sps.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				CSr inputs = new CSr();
				COX scriptInfo = NN.r();
				scriptInfo.Vl("description", "Stored procedure listing from sys script.");
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				// ProcedureName is always set here, even when procedure is null, unlike the
				// optional catalog and schema inputs.
				inputs.i("ProcedureName", procedure);
				if (catalog != null)
				{
					inputs.i("CatalogName", catalog);
				}

				if (schema != null)
				{
					inputs.i("SchemaName", schema);
				}

				CfE<COX> rows = p(null, null, 0, script, inputs, 0, kZ.Select);

				int ordinal = 0;
				CfE<PS> parameters = new CfE<PS>();

				using (CSE<COX> rowEnumerator = rows.x())
				{
					while (rowEnumerator.MoveNext())
					{
						COX row = rowEnumerator.Current;
						string rowCatalog = row.lc("BaseCatalogName");
						string rowSchema = row.lc("BaseSchemaName");

						string procedureName = row.lc("ProcedureName");
						// Rows without a procedure name are skipped, and they do not consume an
						// ordinal.
						if (mivavik170g.XE.kD(procedureName))
						{
							continue;
						}

						string parameterName = row.lc("ParameterName");
						string direction = row.lc("Direction");
						string dataType = row.lc("SystemDataType");
						string columnSize = row.lc("ColumnSize");
						// A missing column size defaults to "2000".
						if (mivavik170g.XE.kD(columnSize))
						{
							columnSize = "2000";
						}

						string numericScale = row.lc("NumericScale");
						string description = row.lc("Description");
						CSr properties = CollectRowProperties(row);

						// Ordinals start at 0 and increase only for kept rows. If the second row
						// of three is skipped, the others get 0 and 1.
						parameters.Add(DE.f(L(rowCatalog), this.v(rowSchema), procedureName, parameterName, direction, dataType, columnSize, numericScale, description, ordinal++, properties));
					}
				}
				return parameters.u(typeof(PS));
			}
			// X is consulted only when the procedures script is unavailable.
			if (X != null)
			{
				return X.U(catalog, schema, procedure);
			}
			return new PS[0];
		}

		// QUERIES
		public override GY k(PJ statement, PD parameters, int options)
		{
			GY result = null;
			IL query = statement.L();

			// Unless qL.J(options) reports otherwise, parameters are applied to the parsed query
			// with Tb.r, using the DateTimeFormat setting or the given ISO-style pattern as the
			// default.
			if (!qL.J(options))
			{
				Tb.r(query, parameters, aGO.X.J(Pk.DateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			}

			// CREATE, DROP and ALTER TABLE are recognised through the parsed query. Each helper
			// returns null when sys_tables.rsd is unavailable, which lets X take over below.
			if (query.x() != null)
			{
				result = ExecuteCreateTable(statement);
			}
			else if (query.m() != null)
			{
				result = ExecuteDropTable(statement);
			}
			else if (query.Nl() != null)
			{
				result = ExecuteAlterTable(statement);
			}
			else
			{
				int statementKind = statement.u();
				string tableName = bX.q(query, statementKind);
				// When vE.d accepts the extracted table name, it is rewritten with DE.K before
				// being passed as the Table input.
				if (vE.d(tableName))
				{
					tableName = DE.K(tableName);
				}

				string script;
				// Only statement kind 1 with query.b() false goes to sys_data.rsd. Every other
				// statement, including kind 1 when b() is true, goes to sys_call.rsd.
				if (statementKind == 1 && !query.b())
				{
					script = mivavik170g.XE.q(l.kG(), "sys_data.rsd");
				}
				else
				{
					script = mivavik170g.XE.q(l.kG(), "sys_call.rsd");
				}

				CSr inputs = new rT(l).q(query, statementKind, parameters);
				inputs.i("Table", tableName);
				// Calling base.V directly uses bX's implementation, so an override of the virtual
				// V below does not apply to this path.
				result = base.V(statement, parameters, options, script, inputs);
			}

			// X runs the statement only when no result came back, either from a DDL helper that
			// returned null or from base.V.
			if (result == null)
			{
				if (X != null)
					result = X.k(statement, parameters, options);
			}

			return result;
		}

		// TEST CONNECTION
		public override void XD()
		{
			// X is tested first. After that the connect script must exist, or the method throws
			// with code "600".
			if (X != null)
				X.XD();

			string scriptName = "sys_connect.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				p(null, null, 0, script, null, 0, kZ.Query);
			}
			else
			{
				throw kS.q("600", "This provider does not support testing connections.", new object[0]);
			}
		}

		// OPEN
		public override void XQ()
		{
			if (X != null)
				X.XQ();

			// The connect script runs on open only when ConnectOnOpen is set. A missing script is
			// silently skipped here, unlike in XD.
			if (aGO.X.J(Pk.ConnectOnOpen))
			{
				string scriptName = "sys_connect.rsd";
				if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
				{
					string script = mivavik170g.XE.q(l.kG(), scriptName);
					p(null, null, 0, script, null, 0, kZ.Query);
				}
			}

			if (!generatingSchemas)
			{
				try
				{
					generatingSchemas = true;
					string generateSchemaFiles = l.Dl("GenerateSchemaFiles");
					bool ignoreGenerateSchemaFiles = l.K("_ignore_generateschemafiles", false);
					// Setting "OnStart" generates files for all tables and views at open. The flag
					// stops G from also generating files while this runs.
					if (mivavik170g.XE.cf("OnStart", generateSchemaFiles) && !ignoreGenerateSchemaFiles)
					{
						GenerateSchemaFiles(null, null);
					}
				}
				finally
				{
					generatingSchemas = false;
				}
			}
		}

		// CLOSE
		public override void XV()
		{
			// X is closed first. Any failure of the disconnect script is logged through l.Of and
			// swallowed, so closing never throws from here.
			if (X != null)
				X.XV();
			try
			{
				string scriptName = "sys_disconnect.rsd";
				if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
				{
					string script = mivavik170g.XE.q(l.kG(), scriptName);
					CSr inputs = new CSr();
					p(null, null, 0, script, inputs, 0, kZ.Execute);
				}
			}
			catch (Exception ex)
			{
				l.Of(CLa.o(ex), 0);
			}
		}

		// PROVIDER
		protected virtual GY V(PJ statement, PD parameters, int options, string script, CSr inputs)
		{
			GY result = base.V(statement, parameters, options, script, inputs);
			return result;
		}

		/// <summary>
		/// Turns script rows into column descriptions. Visible columns are numbered from 0 in row
		/// order, and hidden ones are appended afterwards. With includeHidden false, hidden rows
		/// are dropped entirely.
		/// </summary>
		internal Pm[] C(string tableName, CfE<COX> rows, bool includeHidden)
		{
			CfE<Pm> columns = new CfE<Pm>();
			CfE<Pm> hiddenColumns = new CfE<Pm>();

			int position = 0;
			bool supportsSchemas = aGO.X.J(Pk.SupportsSchemas);
			bool supportsCatalogs = aGO.X.J(Pk.SupportsCatalogs);
			bool normalizeSchema = l.K("Normalizeschema", false);

			for (int i = 0; i < rows.W(); i++)
			{
				COX row = rows.TU(i);

				// TYPE
				string dataType = row.lc("SystemDataType");
				dataType = s(dataType);

				// The scale is taken from the first non-null of NumericScale, decimal_digits and
				// scale, and is then recomputed by bX.g together with the size and type.
				string numericScale = row.lc("NumericScale");
				if (numericScale == null)
				{
					numericScale = row.lc("decimal_digits");
				}
				if (numericScale == null)
				{
					numericScale = row.lc("scale");
				}

				// SIZE
				string columnSize = row.lc("ColumnSize");
				columnSize = C(columnSize, dataType);

				// DECIMALS
				numericScale = bX.g(columnSize, numericScale, dataType);

				// ISNULLABLE
				string isNullable = row.lc("IsNullable");
				// Nullability accepts either IsNullable or is_nullable.
				if (isNullable == null)
				{
					isNullable = row.lc("is_nullable");
				}

				string rowTableName;
				if (supportsSchemas || supportsCatalogs)
				{
					rowTableName = row.lc("TableName");
					if (mivavik170g.XE.kD(rowTableName))
					{
						rowTableName = tableName;
					}
				}
				else
				{
					rowTableName = tableName;
				}

				string isOwnedByDb = row.lc("IsOwnedByDB");
				bool isHidden = mivavik170g.XE.cm(row.lc("IsHidden"), false);

				// NOT NORMALIZED COLUMNS ARE HIDDEN
				if (!isHidden && normalizeSchema)
				{
					string normalized = row.lc("Normalized");
					if (!mivavik170g.XE.kD(normalized) && !mivavik170g.XE.cm(normalized, true))
					{
						isHidden = true;
					}
				}

				if (!includeHidden && isHidden)
				{
					continue;
				}

				// NAMING POLICY
				string columnName = row.lc("ColumnName");
				// When l.ke() is set, names are upper-cased with ToUpper, which uses the current
				// culture.
				if (l.ke())
				{
					if (columnName != null)
					{
						columnName = columnName.ToUpper();
					}
					if (rowTableName != null)
					{
						rowTableName = rowTableName.ToUpper();
					}
				}

				string catalog = l.Dk();
				string schema = l.DI();
				if (supportsSchemas || supportsCatalogs)
				{
					if (row.lc("BaseCatalogName") != null)
					{
						catalog = row.lc("BaseCatalogName");
					}

					if (supportsSchemas && row.lc("BaseSchemaName") != null)
					{
						schema = row.lc("BaseSchemaName");
					}
				}

				// These overwrite tableName and columnName with the row values, upper-cased in the
				// same way, and also change the table name used for later rows.
				if (row.lc("TableName") != null)
				{
					tableName = l.ke() ? row.lc("TableName").ToUpper() : row.lc("TableName");
				}

				if (row.lc("ColumnName") != null)
				{
					columnName = l.ke() ? row.lc("ColumnName").ToUpper() : row.lc("ColumnName");
				}

				bool isKey = mivavik170g.XE.cm(row.lc("IsKey"), false);
				bool isReadOnly = mivavik170g.XE.cm(row.lc("IsReadOnly"), false);
				bool isDbGenerated = mivavik170g.XE.cm(row.lc("IsDBGenerated"), false);
				bool isAutoIncrement = mivavik170g.XE.cm(row.lc("IsAutoIncrement"), false);
				string description = row.lc("Description");
				string columnProperties = row.lc("Properties");
				string references = row.lc("references");
				CSr properties = CollectRowProperties(row);

				Pm column;
				// Hidden columns are first stored with position 0. Their final positions are
				// assigned when they are rebuilt after the loop.
				if (isHidden)
				{
					column = DE.f(catalog, schema, tableName, columnName, columnSize, 0, dataType, isKey, isReadOnly, isNullable, description, columnProperties, numericScale, isDbGenerated, isOwnedByDb, isHidden, isAutoIncrement, references, properties);
					hiddenColumns.Add(column);
				}
				else
				{
					column = DE.f(catalog, schema, tableName, columnName, columnSize, position++, dataType, isKey, isReadOnly, isNullable, description, columnProperties, numericScale, isDbGenerated, isOwnedByDb, isHidden, isAutoIncrement, references, properties);
					columns.Add(column);
				}
			}

			// HIDDEN COLUMNS GO LAST
			using (CSE<Pm> hiddenEnumerator = hiddenColumns.x())
			{
				while (hiddenEnumerator.MoveNext())
				{
					Pm hidden = hiddenEnumerator.Current;
					Pm column = DE.f(hidden.J(), hidden.A(), hidden.p(), hidden.Y(), mivavik170g.XE.kE(hidden.m()), position++, mivavik170g.XE.kE(hidden.u()), hidden.rL(), hidden.Z(), mivavik170g.XE.kI(hidden.e()), hidden.rJ(), "", mivavik170g.XE.kE(hidden.h()), hidden.v(), mivavik170g.XE.kI(hidden.i()), true, hidden.rr(), hidden.rA(), hidden.rp());
					columns.Add(column);
				}
			}

			return columns.u(typeof(Pm));
		}

		private Pm[] GetTableColumns(string catalog, string schema, string table)
		{
			// rows starts empty, so the W() == 0 test always holds at that point. Only the offline
			// setting decides whether the script runs.
			CfE<COX> rows = new CfE<COX>();
			string scriptName = "sys_tablecolumns.rsd";
			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CSr inputs = new CSr();
				inputs.i("TableName", table);
				if (catalog != null)
				{
					inputs.i("CatalogName", catalog);
				}

				if (schema != null)
				{
					inputs.i("SchemaName", schema);
				}

				// When offline, C receives no rows and returns an empty array rather than null, so
				// G does not fall back to X.
				if (rows.W() == 0 && !l.K("offline", false))
				{
					rows = p(null, null, 0, script, inputs, 0, kZ.Select);
				}
				// Hidden columns are always included for metadata lookups.
				return C(table, rows, true);
			}
			return null;
		}

		private Pv[] GetNameInfos(string catalog, string schema, string name, DJ nameType)
		{
			string scriptName;
			string tableType;
			// Views use sys_views.rsd and type "VIEW". Every other DJ value uses sys_tables.rsd
			// and type "TABLE".
			if (nameType == DJ.View)
			{
				scriptName = "sys_views.rsd";
				tableType = "VIEW";
			}
			else
			{
				scriptName = "sys_tables.rsd";
				tableType = "TABLE";
			}

			if (mivavik170g.XE.Z(mivavik170g.XE.q(l.kG(), scriptName)) || b().A(scriptName))
			{
				string script = mivavik170g.XE.q(l.kG(), scriptName);
				CSr inputs = new CSr();
				if (catalog != null)
				{
					inputs.i("CatalogName", catalog);
				}
				if (schema != null)
				{
					inputs.i("SchemaName", schema);
				}
				if (name != null)
				{
					inputs.i("TableName", name);
				}

				CfE<COX> rows = null;
				CfE<Pv> names = new CfE<Pv>();
				// rows is still null here, so the script always runs.
				if (rows == null || rows.W() < 1)
				{
					rows = p(null, null, 0, script, inputs, 0, kZ.Select);
				}

				CSr tablesWithoutGetDeleted = new CSr();
				// Names from NoGetDeletedTables are stored lowercased as keys, which gives a
				// lookup set.
				foreach (string tableWithoutGetDeleted in aGO.X.n(Pk.NoGetDeletedTables))
				{
					tablesWithoutGetDeleted.i(tableWithoutGetDeleted.ToLower(), true);
				}

				using (CSE<COX> rowEnumerator = rows.x())
				{
					while (rowEnumerator.MoveNext())
					{
						COX row = rowEnumerator.Current;
						string rowCatalog = row.lc("BaseCatalogName");
						string rowSchema = row.lc("BaseSchemaName");
						string tableName = row.lc("TableName");
						string description = row.lc("Description");
						bool isHidden = mivavik170g.XE.cm(row.lc("IsHidden"), false);

						bool catalogMatches = catalog == null || rowCatalog == null || CSP.Y(catalog, rowCatalog);
						bool schemaMatches = schema == null || rowSchema == null || CSP.Y(schema, rowSchema);
						if (catalogMatches && schemaMatches)
						{
							CSr properties = CollectRowProperties(row);
							// SupportGetDeleted defaults to true. It is turned off when the key
							// XE.kG derives from the table name is in the lowercased list.
							bool supportGetDeleted = mivavik170g.XE.cm(row.lc("SupportGetDeleted"), true);
							if (supportGetDeleted)
							{
								string tableKey = mivavik170g.XE.kG(tableName);
								if (tablesWithoutGetDeleted.ContainsKey(tableKey))
								{
									supportGetDeleted = false;
								}
							}
							// The flag is stored under the lowercase key "supportgetdeleted" as
							// the text "true" or "false".
							properties.i("SupportGetDeleted".ToLower(), supportGetDeleted ? "true" : "false");
							names.Add(new Pv(L(rowCatalog), this.v(rowSchema), tableName, tableType, null, description, isHidden, properties));
						}
					}
				}
				return names.u(typeof(Pv));
			}
			return null;
		}

		// CREATE TABLE
		private qk ExecuteCreateTable(PJ statement)
		{
			IL query = statement.L();
			string scriptName = "sys_tables.rsd";
			string script = mivavik170g.XE.q(l.kG(), scriptName);
			// This returns null, not an error, when the script is unavailable, so k hands the
			// statement to X.
			if (!(new CSm(script).m() || b().A(scriptName)))
			{
				return null;
			}

			Ia createTable = query.x();
			CSr inputs = new CSr();
			inputs.i("table", createTable.x());
			inputs.i("query", query.J());
			AddColumnDefinitions(inputs, createTable.v(), false);

			bool ddlSupported = false;
			// SupportedDdl defaults to {"FULL"}. An entry equal to CREATE or FULL per XE.ca lets
			// the statement go straight to the script.
			foreach (string ddlOption in aGO.X.C(Pk.SupportedDdl, new string[] { "FULL" }))
			{
				string option = ddlOption.Trim();
				if (mivavik170g.XE.ca("CREATE", option) || mivavik170g.XE.ca("FULL", option))
				{
					ddlSupported = true;
					break;
				}
			}

			if (!ddlSupported)
			{
				// Otherwise the script's info:methods must mention "post", compared in lowercase,
				// and the table's existence is checked before running.
				COX scriptInfo = h(scriptName, true).TU(0);
				string methods = scriptInfo.lc("info:methods");
				if (!(methods != null && methods.ToLower().Contains("post")))
				{
					throw kS.q("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
				}

				SW existingTables = l.s(null, null, createTable.x());
				if (existingTables.L() > 0)
				{
					// If the table exists and createTable.m() is true, the statement completes as
					// a no-op bN instead of throwing.
					if (createTable.m())
					{
						return new bN();
					}
					throw kS.q("ExecuteException", "The table [{0}] already exists.", new object[] { createTable.x() });
				}
			}

			// The script runs by name with 1 as the action argument; drop uses 3 and alter uses 2.
			// The result is reported as Sf(0) whatever the script did.
			p(new PJ(query, 1), null, 0, scriptName, inputs, 1, kZ.Modify);
			return new Sf(0);
		}

		// DROP TABLE
		private qk ExecuteDropTable(PJ statement)
		{
			IL query = statement.L();
			string scriptName = "sys_tables.rsd";
			string script = mivavik170g.XE.q(l.kG(), scriptName);
			if (!(new CSm(script).m() || b().A(scriptName)))
			{
				return null;
			}

			IX dropTable = query.m();
			CSr inputs = new CSr();
			inputs.i("table", dropTable.x());
			inputs.i("query", query.J());

			bool ddlSupported = false;
			foreach (string ddlOption in aGO.X.C(Pk.SupportedDdl, new string[] { "FULL" }))
			{
				string option = ddlOption.Trim();
				if (mivavik170g.XE.ca("DROP", option) || mivavik170g.XE.ca("FULL", option))
				{
					ddlSupported = true;
					break;
				}
			}

			if (!ddlSupported)
			{
				COX scriptInfo = h(scriptName, true).TU(0);
				string methods = scriptInfo.lc("info:methods");
				// Drop follows the same rules as create, but without full DDL support it requires
				// "delete" in info:methods and a table that exists.
				if (!(methods != null && methods.ToLower().Contains("delete")))
				{
					throw kS.q("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
				}

				vY tableReference = dropTable.Tl();
				SW existingTables = l.s(tableReference.t(), tableReference.v(), tableReference.K());
				if (existingTables.L() <= 0)
				{
					// When dropTable.u() is true, dropping a missing table returns bN instead of
					// throwing.
					if (dropTable.u())
					{
						return new bN();
					}
					throw kS.q("ExecuteException", "The table [{0}] does not exist.", new object[] { dropTable.x() });
				}
			}

			p(new PJ(query, 1), null, 0, scriptName, inputs, 3, kZ.Modify);
			return new Sf(0);
		}

		// ALTER TABLE
		private qk ExecuteAlterTable(PJ statement)
		{
			IL query = statement.L();
			string scriptName = "sys_tables.rsd";
			string script = mivavik170g.XE.q(l.kG(), scriptName);
			if (!(new CSm(script).m() || b().A(scriptName)))
			{
				return null;
			}

			Jf alterTable = query.Nl();
			CSr inputs = new CSr();
			inputs.i("table", alterTable.x());
			inputs.i("query", query.J());

			SE alteration = alterTable.s();
			// Only add, alter and drop column set alteroption; any other Jm value leaves it unset.
			switch (alteration.b())
			{
				case Jm.AddColumn:
					inputs.i("alteroption", "ADD COLUMN");
					break;
				case Jm.AlterColumn:
					inputs.i("alteroption", "ALTER COLUMN");
					break;
				case Jm.DropColumn:
					inputs.i("alteroption", "DROP COLUMN");
					break;
			}
			// For DROP COLUMN only names matter, so column.u() is not called.
			AddColumnDefinitions(inputs, alteration.A(), alteration.b() == Jm.DropColumn);

			bool ddlSupported = false;
			foreach (string ddlOption in aGO.X.C(Pk.SupportedDdl, new string[] { "FULL" }))
			{
				string option = ddlOption.Trim();
				if (mivavik170g.XE.ca("ALTER", option) || mivavik170g.XE.ca("FULL", option))
				{
					ddlSupported = true;
					break;
				}
			}

			if (!ddlSupported)
			{
				COX scriptInfo = h(scriptName, true).TU(0);
				string methods = scriptInfo.lc("info:methods");
				// Without full DDL support, ALTER needs "merge" in info:methods and an existing
				// table, with alterTable.m() allowing a silent bN.
				if (!(methods != null && methods.ToLower().Contains("merge")))
				{
					throw kS.q("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
				}

				vY tableReference = alterTable.Tl();
				SW existingTables = l.s(tableReference.t(), tableReference.v(), tableReference.K());
				if (existingTables.L() <= 0)
				{
					if (alterTable.m())
					{
						return new bN();
					}
					throw kS.q("ExecuteException", "The table [{0}] does not exist.", new object[] { alterTable.x() });
				}
			}

			p(new PJ(query, 1), null, 0, scriptName, inputs, 2, kZ.Modify);
			return new Sf(0);
		}

		/// <summary>
		/// Builds parallel lists, one entry per column at the same index in each list, and stores
		/// them under lowercase keys. With null columns, none of these keys are added.
		/// </summary>
		private static void AddColumnDefinitions(CSr inputs, Jb<JS> columns, bool namesOnly)
		{
			if (columns == null)
			{
				return;
			}

			CfE<string> columnNames = new CfE<string>();
			CfE<string> dataTypes = new CfE<string>();
			CfE<string> rsbDataTypes = new CfE<string>();
			CfE<string> isKeys = new CfE<string>();
			CfE<string> columnSizes = new CfE<string>();
			CfE<string> scales = new CfE<string>();
			CfE<string> isNullables = new CfE<string>();
			CfE<string> columnDefaults = new CfE<string>();
			CfE<string> autoIncrements = new CfE<string>();

			using (JD<JS> columnEnumerator = columns.x())
			{
				while (columnEnumerator.MoveNext())
				{
					JS column = columnEnumerator.Current;
					columnNames.Add(column.U);
					dataTypes.Add(column.w);
					string rsbDataType = null;
					if (!namesOnly)
					{
						// Failures of column.u() are rethrown as HE with an empty code and the
						// message taken from CLa.o.
						try
						{
							rsbDataType = column.u();
						}
						catch (Exception ex)
						{
							throw new HE("", CLa.o(ex));
						}
					}
					rsbDataTypes.Add(rsbDataType);
					isKeys.Add(column.j ? "true" : "false");
					columnSizes.Add(column.D);
					scales.Add(column.R);
					isNullables.Add(column.K ? "true" : "false");
					columnDefaults.Add(column.f);
					autoIncrements.Add(column.axz);
				}
			}

			inputs.i("columnname", columnNames);
			inputs.i("datatype", dataTypes);
			inputs.i("rsbdatatype", rsbDataTypes);
			inputs.i("iskey", isKeys);
			inputs.i("columnsize", columnSizes);
			inputs.i("scale", scales);
			inputs.i("isnullable", isNullables);
			inputs.i("columndefault", columnDefaults);
			inputs.i("autoincrement", autoIncrements);
		}

		/// <summary>
		/// Copies every named value of the row whose VE(name, 0) is not null. Names with null
		/// values are left out, not stored as null.
		/// </summary>
		private static CSr CollectRowProperties(COX row)
		{
			CSr properties = new CSr();
			foreach (string name in row.jU())
			{
				if (row.VE(name, 0) != null)
				{
					properties.i(name, row.VE(name, 0));
				}
			}
			return properties;
		}

		// SCHEMA FILE GENERATION
		private void GenerateSchemaFile(string catalog, string schema, string table)
		{
			string scriptName = "CreateSchema";
			string fileName = table + ".rsd";
			// If DE.m reports that the table's schema already exists, nothing is generated. Errors
			// from that check are ignored, so generation is attempted anyway.
			try
			{
				DS schemaState = DE.m(l.kG(), b(), table);
				if (schemaState == DS.Exists)
				{
					return;
				}
			}
			catch (Exception)
			{
			}

			CSr inputs = new CSr();
			string fileNameInput = "FileName";
			inputs.i("TableName", table);
			// The target file is the table name plus ".rsd", placed under l.kG().
			inputs.i(fileNameInput, mivavik170g.XE.q(l.kG(), fileName));
			// Empty schema and catalog names fall back to the connection's "schema" and "catalog"
			// settings, but only when the provider supports them.
			if (aGO.X.J(Pk.SupportsSchemas))
			{
				if (mivavik170g.XE.kD(schema))
				{
					schema = l.Dl("schema");
				}
				inputs.i("SchemaName", schema);
			}
			if (aGO.X.J(Pk.SupportsCatalogs))
			{
				if (mivavik170g.XE.kD(catalog))
				{
					catalog = l.Dl("catalog");
				}
				inputs.i("CatalogName", catalog);
			}

			// bX.ase.Oz() and bX.ase.XN() bracket the CreateSchema.rsb call, and the finally block
			// runs XN even if the script fails. Failures are logged, not thrown.
			try
			{
				bX.ase.Oz();
				p(null, null, 0, scriptName + ".rsb", inputs, 1, kZ.Modify);
			}
			catch (Exception ex)
			{
				l.Of(mivavik170g.XE.QA(ex), 0);
			}
			finally
			{
				bX.ase.XN();
			}
		}

		private void GenerateSchemaFiles(string catalog, string schema)
		{
			// Empty starting arrays mean a failed table or view lookup is logged and then treated
			// as no entries.
			Pv[] tables = new Pv[0];
			Pv[] views = new Pv[0];
			try
			{
				tables = l.z(catalog, schema, null);
			}
			catch (Exception ex)
			{
				l.Of(mivavik170g.XE.QA(ex), 0);
			}

			try
			{
				views = l.ON(catalog, schema, null);
			}
			catch (Exception ex)
			{
				l.Of(mivavik170g.XE.QA(ex), 0);
			}

			foreach (Pv tableInfo in tables)
			{
				// Only entries whose type matches "TABLE" or "VIEW" per XE.cf get a file; other
				// entries are skipped.
				if (mivavik170g.XE.cf("TABLE", tableInfo.p()))
				{
					GenerateSchemaFile(tableInfo.b(), tableInfo.u(), tableInfo.J());
				}
			}

			foreach (Pv viewInfo in views)
			{
				if (mivavik170g.XE.cf("VIEW", viewInfo.p()))
				{
					GenerateSchemaFile(viewInfo.b(), viewInfo.u(), viewInfo.J());
				}
			}
		}
	}
}

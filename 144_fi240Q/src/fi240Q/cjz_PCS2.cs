using System;

namespace fi240Q
{
	/// <summary>
	/// Represents a DELETE statement.
	/// </summary>
	internal sealed class OsU : OsW
	{
		/// <summary>
		/// The cached expressions of the target table.
		/// </summary>
		private OLd<OYZ> targetExpressions;

		/// <summary>
		/// Constructor
		/// </summary>
		public OsU()
		{
			bzs = FFe.BatchSize;
		}

		/// <summary>
		/// Validates that the DELETE statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.h) && (this.P.tt() != null)))
			{
				throw this.j("DeleteStatement", "DELETE");
			}
		}

		/// <summary>
		/// Gets the number of rows in the provided enumerator.
		/// </summary>
		/// <param name="enumerator">The enumerator to check.</param>
		/// <param name="source">The statement to check the enumerator against.</param>
		/// <returns>The number of rows in the enumerator.</returns>
		protected internal override int dG(LV enumerator, OYN source)
		{
			// Counting the rows to delete is skipped, giving 0, only when the statement has no
			// bb() part and SkipDeleteRowCount is set; otherwise the base class counts them.
			if (((this.P.B().bb() != null) || (!E.qW(FFe.SkipDeleteRowCount, false))))
			{
				return base.dG(enumerator, source);
			}
			return 0;
		}

		/// <summary>
		/// Checks whether or not the DELETE statement is of the form 
		/// "DELETE FROM [XXX] WHERE YYY"
		/// </summary>
		/// <returns>Whether or not the DELETE statement is of the form "DELETE FROM [XXX] WHERE YYY"</returns>
		protected internal override bool Xa()
		{
			return ((this.P != null) && (this.P.tt() != null) && (this.P.tt().tJ() != null));
		}

		/// <summary>
		/// Gets the table parsed from the statement, if this is a table.
		/// </summary>
		protected internal override FBO Xi()
		{
			OZA oZA;
			FBO fBO;
			if (((this.P != null) && (this.P.tt() != null) && (this.P.tt().tJ() != null)))
			{
				oZA = this.P.tt().tJ();
				fBO = oZA.bf();
			}
			else
			{
				fBO = null;
			}
			return fBO;
		}

		/// <summary>
		/// Builds an INSERT statement that copies the selected columns into the temporary table, without the WHERE clause.
		/// </summary>
		protected internal override string dO(OLd<OYZ> whereClauseExpressions, FFt[] selectExpressions)
		{
			OLd<OYZ> updatedExpressions = new OLd<OYZ>();
			foreach (FFt selectExpression in selectExpressions)
			{
				// Each select expression is taken by tU() when that is non-empty and by D()
				// otherwise.
				updatedExpressions.Add(new OxG(jF.oI(selectExpression.tU()) ? selectExpression.D() : selectExpression.tU()));
			}
			OZY select = new OZY(null);
			// The temporary table reuses the target table's catalog and schema, with "#Temp"
			// appended to its name.
			string temptable = (K.u() + "#Temp");
			select.XW(FBO.T(K.e(), K.j(), temptable).B());
			select.Xc(updatedExpressions);
			Oxh insert = new Oxh(null);
			insert.XW(K);
			insert.L(select);
			OLF writer = OLF.L();
			writer.D(insert);
			return writer.s();
		}

		/// <summary>
		/// Builds a delete statement used to delete records without checking if these records exists.
		/// </summary>
		protected internal override string fa(OLd<OYZ> whereClauseExpressions)
		{
			OLF writer = OLF.L();
			string table = writer.Rb(K);
			hdR deleteQuery = new hdR();
			// No WHERE clause is added, so the resulting statement deletes every row of the target
			// table.
			deleteQuery.GM("DELETE FROM ").GM(table);
			return deleteQuery.ToString();
		}

		/// <summary>
		/// Gets whether the user has enabled bulk delete execution.
		/// </summary>
		protected internal override bool XN()
		{
			// Bulk delete is on when the memory database mode is "General" or the statement's
			// option list names BULK_DELETE.
			return (jF.on("General", E.dw(FFe.MemDb)) || (jF.ob(E.dC(this.P.B()), "BULK_DELETE")));
		}

		/// <summary>
		/// Gets the batch size that should be used when executing a bulk delete.
		/// </summary>
		protected internal override int XZ()
		{
			int batchsize = bzu;
			return batchsize;
		}

		/// <summary>
		/// Returns a definition of the target table.
		/// </summary>
		protected internal override OLd<OYZ> bc()
		{
			// The target table definition is fetched once and then reused for the life of this
			// statement object.
			if ((targetExpressions == null))
			{
				OFB updater = (OFB)S.df(typeof(OFB));
				targetExpressions = updater.Wf(((OAe)this).s(), this.D().B());
			}
			return targetExpressions;
		}
	}
	/// <summary>
	/// Represents an UPSERT statement.
	/// </summary>
	internal sealed class OsQ : OsP
	{
		/// <summary>
		/// Does initial setup for the Execute method of AbstractStatement.
		/// </summary>
		protected internal override void XY()
		{
			this.z();
			if (this.XO())
			{
				this.K = this.kn();
			}
			// The r() step runs only when the statement requests it through byc and E.RR().h() is
			// false.
			if (((E.RR().h() == false) && (this.byc)))
			{
				this.r();
			}
			this.bzr = this.w();
		}

		/// <summary>
		/// Retrieves the execution mode for the rows in the provided source.
		/// </summary>
		/// <param name="enumerator">The enumerator to check.</param>
		/// <param name="source">The select that generated the enumerator (the source).</param>
		/// <returns>0 when the source is not a row list or holds at most one row, 3 when the memory database is forced,
		/// 1 when bulk mode is enabled and 2 otherwise.</returns>
		protected internal override int dG(LV enumerator, OYN source)
		{
			if (((source is FBt) == false))
			{
				return 0;
			}

			FBt s = (FBt)source;
			OLd<OYx[]> rows = s.n();
			// A row list with zero or one row always gets mode 0, so the memory database and bulk
			// paths only apply to multi-row lists.
			if ((rows.B() <= 1))
			{
				return 0;
			}
			// The "General" memory database mode is checked before bulk mode, and XN also returns
			// false in that mode, so mode 1 and mode 3 never overlap.
			if ((jF.on("General", E.dw(FFe.MemDb))))
			{
				return 3;
			}
			if ((XN()))
			{
				return 1;
			}
			return 2;
		}

		/// <summary>
		/// Validates that the UPSERT statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.f) && (this.P.tU() != null)))
			{
				throw j("UpsertStatement", "UPSERT");
			}
		}

		/// <summary>
		/// Checks whether or not the UPSERT statement can be executed in bulk mode.
		/// </summary>
		/// <returns>Whether or not the statement can be executed in bulk mode.</returns>
		protected internal override bool XN()
		{
			return (jF.ob(E.dC(this.P.B()), "BULK_UPSERT") && (!(jF.on("General", E.dw(FFe.MemDb)))));
		}

		/// <summary>
		/// Checks whether or not the UPSERT statement is of the form: 
		/// UPSERT INTO [XXX] (SELECT * FROM [YYY])
		/// </summary>
		/// <returns>Whether not the UPSERT statement is of the form: 
		/// UPSERT INTO [XXX] (SELECT * FROM [YYY])</returns>
		protected internal override bool Xa()
		{
			return ((this.P != null) && (this.P.tU() != null) && (this.P.tU().s() != null));
		}

		/// <summary>
		/// Gets the table parsed from the statements.
		/// </summary>
		protected internal override FBO Xi()
		{
			OZA oZA;
			FBO fBO;
			if (((this.P != null) && (this.P.tU() != null) && (this.P.tU().s() != null)))
			{
				oZA = this.P.tU().s();
				fBO = oZA.bf();
			}
			else
			{
				fBO = null;
			}
			return fBO;
		}

		/// <summary>
		/// Builds the statement that selects the affected rows into the memory database.
		/// </summary>
		protected internal override string dO(OLd<OYZ> whereClauseExpressions, FFt[] selectExpressions)
		{
			FBt subselect = new FBt(null);
			subselect.XW(K);
			subselect.Xc(whereClauseExpressions);
			OZA select = new OZY(null);
			// The inner SELECT reads from the table returned by FBG.@if(K) and uses the same WHERE
			// expressions as the outer one.
			select.XW(FBG.@if(K));
			select.Xc(whereClauseExpressions);
			subselect.k(select);
			OLF writer = OLF.L();
			writer.D(subselect);
			string query = writer.s();
			return query;
		}
	}
	/// <summary>
	/// Represents a MERGE statement.
	/// </summary>
	internal sealed class OsR : OsW
	{
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.f) && (this.P.tq() != null)))
			{
				// MERGE is checked against the same capability as UPSERT and is reported as an
				// "UPSERT" operation.
				throw this.j("MergeStatement", "UPSERT");
			}
		}

		protected internal override void XY()
		{
			// When E.RX() is true, no preparation is done and the target table K is left as it
			// was.
			if (E.RX())
			{
				return;
			}
			this.z();
			if (this.XO())
			{
				this.K = this.kn();
			}
		}

		protected internal override bool Xa()
		{
			return false;
		}

	}
	/// <summary>
	/// Represents an INSERT statement.
	/// </summary>
	internal sealed class OsM : Osj
	{
		/// <summary>
		/// Does initial setup for the Execute method of AbstractStatement.
		/// </summary>
		protected internal override void XY()
		{
			this.z();
			this.kk();
		}

		/// <summary>
		/// Retrieves the rowset of the INSERT query.
		/// </summary>
		/// <returns>The rowset of the INSERT query.</returns>
		protected internal override PY XG()
		{
			// The plain server insert is used unless both YF.r(W) is true and VersionControlInsert
			// is off; only then are the column definitions bound locally.
			if (!(YF.r(this.W)) || E.qW(FFe.VersionControlInsert, false))
			{
				return XK();
			}
			else
			{
				OZW originalQuery = this.P;
				FBO tableName = kn();
				FMP<string, LK> columnInfoList = new FMP<string, LK>();
				if (((tableName != null) && (tableName.u() != null)))
				{
					Yt flags = new Yt();
					flags.t = false;
					flags.A = false;
					flags.s = false;
					flags.x = false;
					FFt[] columnList = E.e(tableName.e(), tableName.j(), tableName.u(), flags);
					OLd<OYZ> columnNameList = new OLd<OYZ>();
					for (int i = 0; (i < columnList.Length); i++)
					{
						// Columns for which RL() is true are left out of the generated column
						// list.
						if ((columnList[i].RL() == false))
						{
							columnNameList.Add(new OxG(columnList[i].D()));
						}
					}
					if ((columnNameList.B() > 0))
					{
						OZY newOriginalQueryFrom = new OZY(null);
						newOriginalQueryFrom.Xc(columnNameList);
						newOriginalQueryFrom.XW(this.K);
						originalQuery = new OZW((OYN)newOriginalQueryFrom);
						LK columnInfo = new LK(columnList);
						// The column information is stored under the lower-cased table name, the
						// same form used when looking up bxy in Ose.
						columnInfoList.T(tableName.u().ToLower(), columnInfo);
					}
				}
				Ote binder = new Ote(E, originalQuery.B(), new OGI<hIA>());
				binder.Ub(columnInfoList);
				return binder;
			}
		}

		public override void fO(OZW newFromClause)
		{
		}

		protected internal override PY XK()
		{
			jL C = B();
			Fhs fStmt = new Fhs(this.P, this.I(), null, null);
			int serveralTrnLevel = this.r();
			this.bxs = C.JZ(fStmt);
			PY V = C.MU(this.bxs, this.bxr, serveralTrnLevel);
			return V;
		}
	}

	/// <summary>
	/// Represents an INSERT statement with IDENTITY type.
	/// </summary>
	internal sealed class OsA : OAe
	{
		private Boolean hasScopeIdentity = false;

		/// <summary>
		/// Does initial setup for the Execute method of AbstractStatement.
		/// </summary>
		protected internal override void XY()
		{
			// Only checks whether SCOPE_IDENTITY is available; XG then either reads one row for
			// column definitions or runs a server insert with dynamic mode disabled.
			OjN stmt = base.E.dS().lM(new OLB("SCOPE_IDENTITY", new OLd<OYx>()));
			this.hasScopeIdentity = stmt.fG();
		}

		/// <summary>
		/// Retrieves the rowset of the INSERT query.
		/// </summary>
		/// <returns>The rowset of the INSERT query.</returns>
		protected internal override PY XG()
		{
			if (this.hasScopeIdentity)
			{
				OsV versionControlSelect = new OsV();
				versionControlSelect.T(base.E);
				versionControlSelect.fS(this.P);
				versionControlSelect.o(1); // one row to get column defs
				versionControlSelect.Xf();
				return versionControlSelect.XG();
			}
			else
			{
				PY emptyTable = (new OtM(base.E, null)).j(new FFt[0], new hts()).j();
				xC flags = new xC(base.E, null, new FFt[0]);
				flags.B(FFe.Dynamic, (Object)"Disable");
				OtY serverInsert = new OtY(base.E, this.P.B(), emptyTable);
				serverInsert.F(new OCW(emptyTable.Wi()));
				serverInsert.h(flags);
				serverInsert.C(false);
				serverInsert.u();
				return serverInsert;
			}
		}
	}

	/// <summary>
	/// Represents an INSERT statement with IDENTITY type and USER-DEFINED PK.
	/// </summary>
	internal sealed class Ose : OsV
	{
		// true - at least one inserted column was not found in the memory database row
		private Boolean requiresPkQuery = false;

		/// <summary>
		/// Does initial setup for the Execute method of AbstractStatement.
		/// </summary>
		protected internal override void XY()
		{
			// With DisableEmptyIdentityPK set, all setup is skipped and XG takes the empty-select
			// path, so requiresPkQuery stays false.
			if (E.qW(FFe.DisableEmptyIdentityPK, false))
			{
				return;
			}
			base.XY();
			XH(); // do this always to assign W property
			LK definedPkColumns = null;
			String table = (K != null) ? K.u() : null;
			if ((bxy != null) && (table != null))
			{
				String key = table.ToLower();
				if (bxy.ContainsKey(key))
					definedPkColumns = bxy.u(key);
			}
			OZA s = this.P.I();
			if ((s != null) && (s.tJ()))
			{
				// Process only [TABLE]
				OGI<hIA> row0 = this.GetMemDbRows();
				if ((row0 != null) && (row0.fU() > 0))
				{
					hIA col_meta = row0.US(0);
					// A missing key definition for the table is treated as the table being absent
					// from the metadata database and aborts the statement.
					if ((definedPkColumns != null) && (this.P.I().bX().B() > 0))
					{
						// Check if at least one INSERT/SELECT expression wasn't parsed for the specified column (ALIAS)
						foreach (OYZ tmp in this.P.I().bX().n())
						{
							// A single column that the memory database row does not know is enough
							// to switch to the key-lookup query.
							if (col_meta.OU(tmp.C()) == null)
							{
								this.requiresPkQuery = true;
								break;
							}
						}
					}
					else if (definedPkColumns == null)
					{
						String err = "The table '{0}' was not found in the metadata database.";
						throw new tW("", xG.I(err, new Object[] { table }));
					}
					if (requiresPkQuery)
					{
						OZW select = BuildPkQuery(table, definedPkColumns, col_meta);
						OLF writer = OLF.L();
						// The select is marked for recalculation before it is written out, and the
						// key query's WHERE part is then appended to it.
						s.XP(false); // recalculate definition
						writer.D(s);
						writer.h(select.I().bb());
						D(OZW.y(writer.s()));
					}
				}
			}
		}

		/// <summary>
		/// Retrieves the rowset of the INSERT query.
		/// </summary>
		/// <returns>The rowset of the INSERT query.</returns>
		protected internal override PY XG()
		{
			if (E.qW(FFe.DisableEmptyIdentityPK, false))
			{
				ONB versionControlEmptySelect = new ONB();
				versionControlEmptySelect.fS(this.P);
				versionControlEmptySelect.T(E);
				versionControlEmptySelect.o(this.I());
				versionControlEmptySelect.Xf();
				return versionControlEmptySelect.XG();
			}
			if (requiresPkQuery)
			{
				return base.XG();
			}
			else
			{
				OhY memdbConn = E.dV();
				OGI<hIA> row0;
				if (memdbConn != null)
				{
					row0 = this.GetMemDbRows();
				}
				else
				{
					row0 = new OGI<hIA>();
				}
				OZW select = this.P;
				if ((this.P.I() != null) && this.P.I().A())
				{
					select = Nh.s(this.P, this);
				}

				Ote binder = new Ote(E, select.B(), row0);
				binder.Ub(bxy);
				return binder;
			}
		}

		private OGI<hIA> GetMemDbRows()
		{
			String tableName = K == null ? null : K.u();
			OhY mdb = E.dV();
			// With no memory database connection this gives null; without a target table name it
			// reads the connection's default rows.
			return mdb != null ? (K != null && !jF.oI(tableName) ? mdb.r(tableName) : mdb.T()) : null;
		}

		/// <summary>
		/// Builds a query that selects the row matching the primary key values of the memory database row.
		/// </summary>
		/// <param name="tableName">The name of the table.</param>
		/// <param name="tableMeta">The columns of the table.</param>
		/// <param name="memdbRow">The row that holds the key values.</param>
		/// <returns>The parsed query.</returns>
		private static OZW BuildPkQuery(string tableName, LK tableMeta, hIA memdbRow)
		{
			hdR select = new hdR();
			select.GM("SELECT * FROM [").GM(EscapeIdentifier(tableName)).GM("] WHERE ");
			Boolean first = true;
			for (int i = 0; i < tableMeta.e(); i++)
			{
				// Only columns for which DR(i) is true are added to the WHERE clause, joined by
				// AND.
				if (tableMeta.DR(i))
				{
					if (first == false)
						select.GM(" AND ");
					String column = tableMeta.s(i);
					select.GM("[").GM(EscapeIdentifier(column)).GM("] = ");
					// Values of these type codes are written without quotes; all other types are
					// quoted, with embedded single quotes doubled.
					switch (tableMeta.DW(i))
					{
						case 3:
						case 7:
						case 8:
						case 10:
						case 11:
						case 12:
						case 14:
						case 15:
							select.GM(memdbRow.OU(column));
							break;
						default:
							select.GM("'").GM(EscapeLiteral(memdbRow.OU(column))).GM("'");
							break;
					}
					first = false;
				}
			}
			if (first)
			{
				throw new tW("", xG.I("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new Object[] { tableName }));
			}
			return OZW.y(select.ToString());
		}

		private static string EscapeLiteral(object value)
		{
			// Doubling single quotes keeps a value such as O'Brien inside one literal: 'O''Brien'.
			return (value == null) ? null : value.ToString().Replace("'", "''");
		}

		private static string EscapeIdentifier(string name)
		{
			// Doubling closing brackets keeps a name inside one bracketed identifier: a]b becomes
			// [a]]b].
			return (name == null) ? null : name.Replace("]", "]]");
		}
	}

	/// <summary>
	/// Represents a CREATE SCHEMA statement.
	/// </summary>
	internal sealed class Oss : OAe
	{
		protected internal override PY XG()
		{
			jL C = B();
			Fhs fStmt = new Fhs(this.P, this.bxv, null, null);
			this.bxs = this.dR(C, fStmt);
			PY V = B().MU(bxs, this.bxr, W);
			// The cache is reset only after the statement has run; a failed reset is logged at
			// level 3 and the statement result is still returned.
			if (!E.qW(FFe.DontResetCacheAfterDDL, false))
			{
				try
				{
					kD();
				}
				catch (Exception e)
				{
					E.Md(3, dW.tU, "Resetting cache in CREATE SCHEMA statement is failed. Error: " + jF.na(e));
				}
			}
			return V;
		}

		/// <summary>
		/// Validates that the CREATE SCHEMA statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.j)))
			{
				throw j("CreateSchemaStatement", "CREATE SCHEMA");
			}
		}
	}

	/// <summary>
	/// Represents a DROP SCHEMA statement.
	/// </summary>
	internal sealed class OsN : OAe
	{
		protected internal override PY XG()
		{
			jL C = B();
			Fhs fStmt = new Fhs(this.P, this.bxv, null, null);
			this.bxs = this.dR(C, fStmt);
			PY V = B().MU(bxs, this.bxr, W);
			if (!E.qW(FFe.DontResetCacheAfterDDL, false))
			{
				try
				{
					kD();
				}
				catch (Exception e)
				{
					E.Md(3, dW.tU, "Resetting cache in DROP SCHEMA statement is failed. Error: " + jF.na(e));
				}
			}
			return V;
		}

		/// <summary>
		/// Validates that the DROP SCHEMA statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.j)))
			{
				throw j("DropSchemaStatement", "DROP SCHEMA");
			}
		}
	}

	/// <summary>
	/// Represents a CREATE TABLE statement.
	/// </summary>
	internal sealed class OsY : OAe
	{
		// true - the table is created by the schema script instead of the server
		private Boolean generateSchemaFiles = false;
		private LZ scriptDirectory;

		protected internal override PY XG()
		{
			Fhs stmt = new Fhs(P, this.bxv, null, null);
			PY view;
			if (generateSchemaFiles)
			{
				view = CreateFromScript();
			}
			else
			{
				jL pds = B();
				this.bxs = this.dR(pds, stmt);
				view = B().MU(bxs, bxr, W);
			}
			if (!E.qW(FFe.DontResetCacheAfterDDL, false))
			{
				try
				{
					kD();
				}
				catch (Exception e)
				{
					E.Md(3, dW.tU, "Resetting cache in CREATE TABLE statement is failed. Error: " + jF.na(e));
				}
			}
			return view;
		}

		/// <summary>
		/// Validates that the CREATE TABLE statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.j)))
			{
				throw j("CreateTableStatement", "CREATE");
			}

			String createTableDebug = E.dJ("GenerateSchemaFiles");
			Boolean ignoreGenerateSchemaFilesDebug = E.qc("_ignore_generateschemafiles", false);
			// The table is built by the schema script only when GenerateSchemaFiles is "OnCreate"
			// and the _ignore_generateschemafiles override is not set.
			generateSchemaFiles = jF.oq("OnCreate", createTableDebug) && (!ignoreGenerateSchemaFilesDebug);
			if (generateSchemaFiles)
			{
				// Building by script also needs the schema capability checked here, on top of the
				// table capability checked above.
				if ((byd && !E.du(LL.I)))
				{
					throw xG.C("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", "CREATE SCHEMA");
				}
			}
		}

		private PY CreateFromScript()
		{
			OxB ddl = this.P.D();
			OLd<OLP> columnDefs = ddl.h();
			LZ fRDir = r();
			xB fR = fRDir.s("CreateUserTable.rsb");
			// When the script file does not exist nothing is created, yet an empty rowset is still
			// returned.
			if (fR != null)
			{
				Zx visitor = new Zx();
				hht result = fRDir.I(null, visitor);
				hCC map = ((hIe)result.GP()).y();
				FBO tableName = ddl.bf();
				map.US("CreateNotExist", "" + ddl.F());
				// A missing catalog or schema name falls back to the connection's default.
				if (jF.oI(tableName.e()))
				{
					map.US("CatalogName", E.dc());
				}
				else
				{
					map.US("CatalogName", tableName.e());
				}
				if (jF.oI(tableName.j()))
				{
					map.US("SchemaName", E.dM());
				}
				else
				{
					map.US("SchemaName", tableName.j());
				}
				map.US("TableName", tableName.u());
				for (int i = 0; i < columnDefs.B(); i++)
				{
					OLP column = columnDefs.Q(i);
					map.WN("ColumnNames#", column.S, i);
					map.WN("ColumnDataTypes#", column.x, i);
					map.WN("ColumnSizes#", column.y, i);
					map.WN("ColumnScales#", column.K == null ? "" : column.K, i);
					map.WN("ColumnIsKeys#", "" + column.cct, i);
					map.WN("ColumnIsNulls#", "" + column.Q, i);
					map.WN("ColumnDefaults#", column.p, i);
					map.WN("ColumnAutoIncrements#", column.ccu, i);
				}
				map.US("location", E.RT());
				fRDir.v(result, fR);
				OGI<hIA> resultRow = visitor.j();
				Int32 AffectedTables = 0;
				if (resultRow.fU() > 0)
				{
					AffectedTables = jF.oX(resultRow.US(0).OU("AffectedTables"), 0);
				}
				// The table is registered only when the script reports at least one affected
				// table; a missing or unreadable count counts as 0.
				if (AffectedTables > 0)
				{
					E.JX(tableName.e(), tableName.j(), tableName.u());
				}
			}
			PY trash = new OtM(E, null).e(0).j();
			return trash;
		}

		private LZ r()
		{
			if (scriptDirectory == null)
			{
				scriptDirectory = new LZ(this.S, B());
			}
			return scriptDirectory;
		}
	}

	/// <summary>
	/// Represents a DROP TABLE statement.
	/// </summary>
	internal sealed class OsL : OAe
	{
		protected internal override PY XG()
		{
			Fhs stmt = new Fhs(this.P, this.bxv, null, null);
			jL pds = B();
			this.bxs = this.dR(pds, stmt);
			PY view = pds.MU(bxs, bxr, W);
			if (!E.qW(FFe.DontResetCacheAfterDDL, false))
			{
				try
				{
					kD();
				}
				catch (Exception e)
				{
					E.Md(3, dW.tU, "Resetting cache in DROP TABLE statement is failed. Error: " + jF.na(e));
				}
			}
			return view;
		}

		/// <summary>
		/// Validates that the DROP TABLE statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.j)))
			{
				throw j("DropTableStatement", "DROP");
			}
		}
	}

	/// <summary>
	/// Represents an ALTER TABLE statement.
	/// </summary>
	internal sealed class Osx : OAe
	{
		/// <summary>
		/// Validates that the ALTER TABLE statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.j)))
			{
				throw j("AlterTableStatement", "ALTER");
			}
		}

		protected internal override PY XG()
		{
			Fhs stmt = new Fhs(this.P, this.bxv, null, null);
			jL pds = B();
			this.bxs = this.dR(pds, stmt);
			PY view = pds.MU(bxs, bxr, W);
			if (!E.qW(FFe.DontResetCacheAfterDDL, false))
			{
				try
				{
					kD();
				}
				catch (Exception e)
				{
					E.Md(3, dW.tU, "Resetting cache in ALTER TABLE statement is failed. Error: " + jF.na(e));
				}
			}
			return view;
		}
	}

	/// <summary>
	/// Represents a CREATE, ALTER or DROP LOCAL VIEW statement.
	/// </summary>
	internal sealed class OsZ : OAe
	{
		protected internal override PY XG()
		{
			Fhs stmt = new Fhs(this.P, this.bxv, null, null);
			jL pds = B();
			this.bxs = pds.JZ(stmt);
			PY view = pds.MU(this.bxs, this.bxr, W);
			return view;
		}

		/// <summary>
		/// Validates that the VIEW statement can be executed.
		/// </summary>
		protected internal override void XS()
		{
			base.XS();
			if ((byd && !E.du(LL.e)))
			{
				// The message names the view operation found in the statement, and falls back to
				// "Unknown".
				string stmt = "Unknown";
				if ((this.P.s() != null))
				{
					stmt = "CREATE LOCAL VIEW";
				}
				else
				{
					if ((this.P.th() != null))
					{
						stmt = "ALTER LOCAL VIEW";
					}
					else
					{
						if ((this.P.tK() != null))
						{
							OxI type = this.P.tK();
							if ((jF.on(type.I(), "LOCAL VIEW")))
							{
								stmt = "DROP LOCAL VIEW";
							}
						}
					}
				}
				throw xG.C("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", stmt);
			}
		}
	}

	//-----------------------------------------------------------------------
	// Nested INSERT .. helper classes

	/// <summary>
	/// Same as OsV, but does not ask user to provide identity PK (return all columns for metadata)
	/// </summary>
	internal sealed class ONB : OsV
	{
		protected internal override void XY()
		{
		}

		protected internal override RA dR(jL C, Fhs fStmt)
		{
			RA row = base.dR(C, fStmt);
			if ((row != null))
			{
				// Every row from the base call is marked with dS(true), so all columns are
				// returned for metadata.
				row.dS(true);
			}
			return row;
		}

		protected internal override PY XG()
		{
			PY V = XK();
			return V;
		}

		protected internal override PY fR(PY V)
		{
			return V;
		}
	}

	/// <summary>
	/// Inserts rows into a table of the memory database.
	/// </summary>
	internal sealed class ONO : OAe
	{
		/// <summary>
		/// Cached data.
		/// </summary>
		private OCV tableBuilder;
		private ONh[] converters;

		/// <summary>
		/// Runs the validation, preparation and setup steps itself and skips the metadata step,
		/// returning null instead of a metadata row.
		/// </summary>
		public override RA Xl()
		{
			// This statement does not require metadata.
			this.XS();
			this.XV();
			this.XY();
			// The execution target is prepared with the value 1 passed alongside the statement.
			bxs = new Re(E, new Fhs(this.P, 1));
			RA result = null;
			return result;
		}

		/// <summary>
		/// Do any initial setup required for the Execute method.
		/// </summary>
		protected internal override void XY()
		{
			if (this.P.B() != null)
			{
				String tableName = this.P.B().Q();
				if (tableName != null)
				{
					tableName = OIA.A(tableName);
					K = FBO.T(K.e(), K.j(), tableName).B();
					// Inserting into the LastResultInfo table makes sure the setting named
					// LastResultInfo is present before the memory table is touched.
					if (jF.on("LastResultInfo", tableName))
					{
						NM settings = E.dZ();
						if ((!settings.h("LastResultInfo")))
						{
							settings.L();
						}
					}
					// The statement is replaced by a copy whose target is the normalized table
					// name, so later steps never see the name as the user wrote it.
					OZW insertFrom = (OZW)this.P.bU();
					insertFrom.B().XW(K);
					this.P = insertFrom;
					if (this.P.tW() != null)
					{
						LK schema = LoadSchema();
						OLd<OYZ> columnIDs = this.P.tW().bX();
						int columnCount = columnIDs.B();
						converters = new ONh[columnCount];
						// The table builder is created once per statement and cached, so
						// InsertValues and InsertSelect reuse the same column layout that the
						// converters were built against.
						tableBuilder = E.dl().u().C(K, true);
						for (int i = 0; (i < columnCount); i++)
						{
							OYZ field = columnIDs.Q(i);
							tableBuilder.s(field);
							if (((field.bG() == false) && ((field.D().A() is String))))
							{
								if ((schema != null) && (schema.x(field.C())))
								{
									FFt schemaEntry = schema.I(field.C());
									int type = schemaEntry.k();
									// Converters are only built for literal string values whose
									// schema type is one of these codes; every other column keeps
									// a null converter and ConvertValue falls back to the plain
									// literal text.
									if ((7 == type) || (8 == type) || (15 == type) || (6 == type) || (5 == type))
									{
										int width = schemaEntry.h();
										converters[i] = new ONh(E.db(), E.dX(), type, width);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a rowset that represents the inserted rows.
		/// </summary>
		/// <returns>A rowset that represents the inserted rows.</returns>
		protected internal override PY XG()
		{
			OCt rowsetFactory = E.dl().u();
			OYN rows = this.P.B();
			if ((rows is OxP))
			{
				OxP oxp = (OxP)rows;
				if ((oxp.s() != null))
				{
					return InsertSelect((OxP)rows, tableBuilder);
				}
				return InsertValues((OxP)rows, tableBuilder);
			}
			if ((rows is OxB))
			{
				rowsetFactory.s((OxB)rows);
				return (new OtM(E, null).e(0).j());
			}
			if ((rows is Oxh))
			{
				rowsetFactory.I((Oxh)rows);
				return (new OtM(E, null).e(0).j());
			}
			if ((rows is OxI))
			{
				rowsetFactory.g((OxI)rows);
				return (new OtM(E, null).e(0).j());
			}
			bxs = rowsetFactory.JZ(new Fhs(this.P, this.bxv, null, null));
			return rowsetFactory.MU(this.bxs, this.bxr, W);
		}

		private PY InsertValues(OxP insertStatement, OCV builder)
		{
			if (tableBuilder != null)
			{
				OLd<OYZ> values = insertStatement.bX();
				int server = 0;
				hts toInsert = new hts(builder.u());
				toInsert.y(builder.u());
				for (int i = 0; (values.B() > i); ++i)
				{
					OYZ val = values.Q(i);
					// The value is placed at the memory table position of its column name, not at
					// its index in the VALUES list, so the column order in the INSERT may differ
					// from the table order.
					int position = builder.w(val.C());
					String strVal = null;
					if (val.bG())
					{
						// Parameter markers are bound in the order they appear in the VALUES list;
						// the counter only advances on markers, so literal values between them do
						// not consume a parameter. Running past the bound parameter count is
						// reported as an unbindable parameter.
						if (server >= bxr.B())
						{
							throw new tW("EvdeFenStatement", xG.I("Unable to bind the parameter: {0}.", new Object[] { ((FBU)val.bO()).s() }));
						}
						FhW bxsf = bxr.Q(server++);
						if (bxsf == null)
						{
							throw new tW("EvdeFenStatement", xG.I("Unable to bind the parameter: {0}.", new Object[] { ((FBU)val.bO()).s() }));
						}
						strVal = FBW.JE(bxsf.D(), null, E.df(), System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						// The VALUES index i is also the index into converters, which was sized
						// from the column list; this relies on the VALUES list and the column list
						// lining up one to one.
						strVal = ConvertValue(val, i);
					}
					// A null converted value is stored as the hMW.s marker rather than a null
					// reference, so a SQL NULL literal and a missing cell stay distinct in the
					// memory table row.
					toInsert.C(position, (Object)(strVal == null ? hMW.s : strVal));
				}

				builder.j(toInsert);
			}
			// The returned rowset reports one affected row even when several rows were added or,
			// with no table builder, none at all.
			return (new OtM(E, null).e(1).j());
		}

		private PY InsertSelect(OxP insertStatement, OCV builder)
		{
			if (tableBuilder != null)
			{
				OZA select = insertStatement.s();
				OAe subquery = (new OAA()).WG(E, new OZW((OYN)select));
				PY results = subquery.fV(bxr);

				while (results.WK())
				{
					// The column list is expanded inside the loop, so a "*" in the SELECT is
					// resolved again for every result row.
					OLd<OYZ> columns = ExpandColumns(select);
					// Every source row must supply exactly as many values as the memory table has
					// columns; a mismatch aborts the insert partway, leaving the rows added so far
					// in the table.
					if (columns.B() != builder.u())
					{
						throw xG.C("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table");
					}

					hts row = new hts(builder.u());
					row.y(builder.u());
					for (int i = 0; (columns.B() > i); i++)
					{
						// Each value is read as a string using type code 16, so the memory table
						// receives text regardless of the source column type.
						string value = (string)results.JK(i, 16);
						row.C(i, (Object)value);
					}
					builder.j(row);
				}
			}
			return (new OtM(E, null).e(1).j());
		}

		private LK LoadSchema()
		{
			String tableName = K.u();
			tableName = tableName != null ? OIA.A(tableName) : tableName;
			Yt flags = new Yt();
			flags.A = true;
			flags.t = false;
			flags.s = false;
			try
			{
				// A failure to load the column metadata is logged and leads to a null schema, so
				// the insert still runs but without any value conversion.
				return new LK(E.e(K.e(), K.j(), tableName, flags));
			}
			catch (Exception e)
			{
				E.Md(1, dW.tU, jF.na(e));
			}
			return null;
		}

		private string ConvertValue(OYZ V, int i)
		{
			// Convert special column types (TIME, TIMESTAMP, DATE) to the expected driver format.
			FBW val = V.D();
			Object value = val.A();
			// A SQL NULL literal yields null here, which the caller turns into the null marker.
			if (FBQ.Null == val.j())
			{
				return null;
			}
			if ((value is String) && (converters[i] != null))
			{
				return converters[i].Q((String)value);
			}
			return val.XU(null);
		}

		private OLd<OYZ> ExpandColumns(OZA query)
		{
			OLd<OYZ> set = new OLd<OYZ>();
			OLd<OYZ> source = query.bX();
			for (int srcIndex = 0; (srcIndex < source.B()); ++srcIndex)
			{
				OYZ expr = source.Q(srcIndex);
				if (expr is FBR)
				{
					// A "*" over the memory table itself expands to the memory table's own
					// columns; any other source table is asked for its column list.
					if (FBG.y(((OYN)query).Q()))
					{
						// Use the columns of the memory database table.
						FFt[] columns = tableBuilder.y();
						foreach (FFt column in columns)
						{
							set.Add(new OxG(column.D()));
						}
					}
					else
					{
						// Get the source columns from the database.
						FBO table = query.bf();
						FFt[] columns = E.JP(table.e(), table.j(), table.u());
						foreach (FFt column in columns)
						{
							set.Add(new OxG(column.D()));
						}
					}
				}
				else
				{
					set.Add(expr);
				}
			}
			return set;
		}
	}

	/// <summary>
	/// Provides query that can be used to "SELECT FROM INFORMATION_SCHEMA.COLUMNS"
	/// </summary>
	internal sealed class ONF : OAe
	{
		protected internal override PY XG()
		{
			OIx schemaResolver = new OIx(E, B());
			this.bxs = schemaResolver.JZ(new Fhs(this.P, this.I(), null, null));
			PY rowset = schemaResolver.MU(bxs, bxr, this.r());
			return rowset;
		}
	}

	// Helpers -----------------------------------------------------------------
	internal sealed class ONh
	{
		private xV targetFormat;
		private xV sourceFormat;
		private int dataType;
		private int width;

		public ONh(xV originalInput, xV sourceCulture, int jdbcType, int width)
		{
			targetFormat = originalInput;
			// Both formats are switched with je(true) when the converter is built; Q parses with
			// the source format and writes with the target format.
			targetFormat.je(true);
			sourceFormat = sourceCulture;
			sourceFormat.je(true);
			dataType = jdbcType;
			this.width = width;
		}

		public string Q(string val)
		{
			Object datetime = sourceFormat.Ja(val, dataType, width);
			string result = targetFormat.lJ(datetime);
			return result;
		}
	}
}

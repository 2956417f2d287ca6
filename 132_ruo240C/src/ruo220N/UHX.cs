/*
 * Reads SQL Server catalog metadata (tables, columns, primary keys, indexes, foreign keys,
 * procedures and their parameters, schemas and databases) and turns each result row into one of
 * the driver's metadata objects. When the dbi flag read through F.rc() is set, most lookups run
 * system stored procedures through EXEC text built by the static helper s. Otherwise, columns and
 * tables come from catalog-view queries whose aliases match the procedure output. Table and column
 * descriptions from a configured extended property are loaded once per instance, on the first call
 * that needs them, and are then reused by pJ and gV. A separate static path, N, builds
 * result-column descriptors from wire attributes without querying the server.
 */
using System;

namespace ruo220N
{
	/// <summary>
	///  Represents the METADATA object.
	/// </summary>
	internal sealed class UHX : UHU
	{
		/// <summary>
		/// Cache of table-level extended-property descriptions, filled by pJ only while still null
		/// and when Jh is non-empty. An empty result still leaves a non-null list, so later calls
		/// do not query again.
		/// </summary>
		private RMS<UHl> tableDescriptions;

		/// <summary>
		/// Column descriptions grouped per table. The key is built the same way here and in gV's
		/// row loop, so changing one key form without the other stops descriptions from being
		/// found. It stays null until gV loads it.
		/// </summary>
		private nHt<string, RMS<UHH>> columnDescriptions;

		/// <summary>
		/// Initializes a new instance of the <see cref="UHX" /> class,
		/// specifying the connection and session context.
		/// </summary>
		/// <param name="con">   Parent connection</param>
		/// <param name="sess">  Session context</param>
		/// <param name="pStat"> Statement</param>
		public UHX(kU con, UeD sess, Ult pStat) : base(con, sess, pStat)
		{
		}

		/// <summary>
		/// Returns an empty array when dbi is off, so gV then marks no column as a key. Otherwise
		/// it runs sp_pkeys for the requested table and maps every row with UHt.w.
		/// </summary>
		private UHt[] GetPrimaryKeys(string qualifier, string owner, string tableName)
		{
			if (!this.F.rc().dbi)
			{
				return new UHt[0];
			}
			nDj sql2 = new nDj();
			// Parameters go in as name/value pairs. A null value becomes a NULL argument, which
			// the procedure treats as matching everything.
			UHX.s(sql2, "[", "]", qualifier, "sp_pkeys", new string[]
			{
				"table_name",
				tableName,
				"table_owner",
				owner,
				"table_qualifier",
				qualifier
			});
			UHR stmt2 = new UHR(base.i, this.F, sql2.ToString());
			USb rs2 = stmt2.OT();
			RMS<UHt> pKeys = new RMS<UHt>();
			while (rs2.rk())
			{
				pKeys.Add(UHt.w(rs2));
			}
			rs2.i();
			return pKeys.h(typeof(UHt));
		}

		/// <summary>
		/// Builds column descriptors in several steps. It loads the cached descriptions, then the
		/// primary keys and identity columns, then runs one column query, sp_columns or the catalog
		/// view. Each row becomes a RaS. A second pass then retypes any column whose type code is
		/// still -99, using INFORMATION_SCHEMA.COLUMNS.
		/// </summary>
		internal override RaS[] gV(string qualifier, string owner, string tableName)
		{
			// Descriptions load only on the first call with a non-empty JL. Later calls reuse the
			// cached map even if JL has changed since.
			if (this.F.rc().JL != null && this.F.rc().JL.Length > 0 && this.columnDescriptions == null)
			{
				RMS<UHH> mssqlColumns = this.GetColumnDescriptions(this.F.rc().JL);
				if (mssqlColumns != null)
				{
					this.columnDescriptions = new nHt<string, RMS<UHH>>();
					nVO<UHH> enumerator3 = mssqlColumns.h();
					try
					{
						while (enumerator3.MoveNext())
						{
							UHH column = enumerator3.Current;
							// The key joins the Rgn.C results for schema and table with a dot. The
							// lookup at 197 rebuilds it from the row's owner and table name.
							string cStr = Rgn.C(column.q, "\"", "\"") + "." + Rgn.C(column.B, "\"", "\"");
							RMS<UHH> cols = null;
							// Several columns of the same table share one list, so the first
							// column creates the entry and later ones append to it.
							if (this.columnDescriptions.ContainsKey(cStr))
							{
								cols = this.columnDescriptions.E(cStr);
							}
							else
							{
								cols = new RMS<UHH>();
								this.columnDescriptions.E(cStr, cols);
							}
							cols.Add(column);
						}
					}
					finally
					{
						if (enumerator3 != null)
						{
							((IDisposable)enumerator3).Dispose();
						}
					}
				}
			}
			// The keys are fetched once for the requested table, and at 187 they are matched only
			// by column name.
			UHt[] pKeys = this.GetPrimaryKeys(qualifier, owner, tableName);
			// Identity columns are found separately because neither column source reports identity
			// directly; the loop below matches them by schema, table and column name.
			ROH stmtStr = ROH.K("SELECT\n           DB_NAME() as TABLE_CATALOG ,           s.name as TABLE_SCHEMA,           o.name as TABLE_NAME,            c.name AS COLUMN_NAME\nFROM\n           sys.all_columns c\n           INNER JOIN sys.objects o ON o.object_id = c.object_id\n           INNER JOIN sys.schemas s ON o.schema_id = s.schema_id\nWHERE\n           (s.name = @table_owner OR @table_owner IS NULL)\n           AND (o.name = @table_name OR @table_name IS NULL)\n           AND c.is_identity = 1");
			// This parameter set is reused at 238 for the INFORMATION_SCHEMA query, which
			// references all four names. A null @column_name there selects every column of the
			// table.
			Rbt columnParams = new Rbt()
			{
				new RbX("@table_name", tableName),
				new RbX("@table_owner", owner),
				new RbX("@table_qualifier", qualifier),
				new RbX("@column_name", null)
			};
			UHR stmtColumns = new UHR(base.i, this.F, UFj.w(stmtStr, columnParams));
			USb rs = stmtColumns.OT();
			RMS<UHQ> identityColumns = new RMS<UHQ>();
			while (rs.rk())
			{
				identityColumns.Add(UHQ.P(rs));
			}
			rs.i();
			nDj stmt = new nDj();
			// Both branches must return the columns read below under the same names
			// (TABLE_QUALIFIER, TABLE_OWNER, ORDINAL_POSITION and so on), because the row loop
			// reads them by name.
			if (this.F.rc().dbi)
			{
				// column_name is passed as null, which emits "@column_name = NULL" so that every
				// column of the table is returned.
				UHX.s(stmt, "[", "]", qualifier, "sp_columns", new string[]
				{
					"table_name",
					tableName,
					"table_owner",
					owner,
					"table_qualifier",
					qualifier,
					"column_name",
					null
				});
			}
			else
			{
				ROH columnsStr = ROH.K("SELECT       \n        @Catalog [TABLE_QUALIFIER],\n        s.name [TABLE_OWNER],\n        o.name [TABLE_NAME],\n        c.name [COLUMN_NAME],\n        CAST(c.column_id AS int) [ORDINAL_POSITION],\n        CASE WHEN (c.is_nullable = 1) THEN 'YES' ELSE 'NO' END [IS_NULLABLE],\n        CASE WHEN (t.is_user_defined = 0 AND     t.name IS NOT NULL) THEN t.name WHEN (c.system_type_id = 240 OR      t.name IS NULL) THEN 'udt' ELSE t_system.name END [TYPE_NAME],\n        CASE WHEN (c.system_type_id                                        IN (59                                                                                                                                           ,\n                                        62)) THEN 2 WHEN (c.system_type_id IN (48                                                                                                                                           ,\n                                                                               52                                                                                                                                           ,\n                                                                               56                                                                                                                                           ,\n                                                                               60                                                                                                                                           ,\n                                                                               104                                                                                                                                          ,\n                                                                               106                                                                                                                                          ,\n                                                                               108                                                                                                                                          ,\n                                                                               122                                                                                                                                          ,\n                                                                               127)) THEN 10 ELSE NULL END [NUMERIC_PRECISION_RADIX]                                                                                        ,\n        c.precision [PRECISION]                                                                                        ,\n        CASE WHEN (c.system_type_id IN (59                                                                                                                                                                                  ,\n                                        62)) THEN NULL ELSE c.scale END [SCALE]                                                                                                                                     ,\n        CASE WHEN (c.system_type_id IN (40                                                                                                                                                                                  ,\n                                        41                                                                                                                                                                                  ,\n                                        42                                                                                                                                                                                  ,\n                                        43                                                                                                                                                                                  ,\n                                        58                                                                                                                                                                                  ,\n                                        61)) THEN c.scale ELSE NULL END [DATETIME_PRECISION]                                                                                                                                ,\n        CASE WHEN (c.system_type_id                                  IN (231                                                                                                                                                                                 ,\n                                        239)) THEN floor(c.max_length / 2) WHEN (c.system_type_id IN (165                                                                                                                                                    ,\n                                                                                                      167                                                                                                                                                    ,\n                                                                                                      173                                                                                                                                                    ,\n                                                                                                      175)) THEN c.max_length ELSE NULL END [LENGTH]                                                                                       ,\n        CAST(e.value AS nvarchar(4000)) [DESCRIPTION]                                                                                       ,\n        d.definition [COLUMN_DEFAULT]                                                                                       ,\n        cc.definition [COLUMN_EXPRESSION]                                                                                       ,\n        CASE WHEN c.is_identity = 1 OR      c.is_computed = 1 OR      t.system_type_id = 189 THEN 0 ELSE 1 END [IS_WRITABLE]\nFROM\n        sys.objects o\nJOIN\n        sys.schemas s\nON\n        s.schema_id = o.schema_id\nJOIN\n        sys.columns c\nON\n        o.object_id = c.object_id\nLEFT JOIN\n        sys.types t\nON\n        c.user_type_id = t.user_type_id\nLEFT JOIN\n        sys.types t_system\nON\n        t.system_type_id = t_system.user_type_id\nLEFT JOIN\n        sys.default_constraints d\nON\n        d.object_id = c.default_object_id\nLEFT JOIN\n        sys.computed_columns cc\nON\n        c.object_id = cc.object_id\nAND     c.column_id = cc.column_id\nLEFT JOIN\n        sys.extended_properties e\nON\n        o.object_id = e.major_id\nAND     c.column_id = e.minor_id\nAND     e.class     = 1\nAND     e.name      = 'MS_Description'\nWHERE\n        (\n                s.name = @Owner\n        OR     @Owner IS NULL) \nAND (\no.name = @Table OR @Table IS NULL)");
				Rbt columnParams2 = new Rbt()
				{
					new RbX("@Catalog", qualifier),
					new RbX("@Owner", owner),
					new RbX("@Table", tableName)
				};
				// Only the generated text is kept in stmt, so the column statement runs the same
				// way in both branches.
				stmt.yl(UFj.w(columnsStr, columnParams2));
			}
			UHR stmtColumns2 = new UHR(base.i, this.F, stmt.ToString());
			RMS<UHS> mssqlTypes = null;
			RMS<RaS> columns = new RMS<RaS>();
			USb rs2 = stmtColumns2.OT();
			while (rs2.rk())
			{
				string tQualifier = (string)rs2.x("TABLE_QUALIFIER");
				string tOwner = (string)rs2.x("TABLE_OWNER");
				string tName = (string)rs2.x("TABLE_NAME");
				string cName = (string)rs2.x("COLUMN_NAME");
				// ORDINAL_POSITION is 1-based here. It is shifted to a 0-based index when the RaS
				// is built.
				int ordinalPosition = (int)rs2.x("ORDINAL_POSITION");
				bool cIsNullable = Sc.Cf("YES", (string)rs2.x("IS_NULLABLE"));
				string typeName = (string)rs2.x("TYPE_NAME");
				// Extra per-column properties: SystemDataType always, plus PrimaryKeyName when the
				// column is found in the key list.
				nVY hash = new nVY();
				hash.d("SystemDataType", typeName);
				// Identity membership is a linear scan of all identity rows for each column row,
				// so the cost grows with columns times identity columns.
				bool cIsIdentity = false;
				nVO<UHQ> enumerator5 = identityColumns.h();
				try
				{
					while (enumerator5.MoveNext())
					{
						UHQ idColumn = enumerator5.Current;
						// Identity matching compares the schema, table and column names.
						if (Sc.Cf(idColumn.n, cName) && Sc.Cf(idColumn.H, tOwner) && Sc.Cf(idColumn.O, tName))
						{
							cIsIdentity = true;
							break;
						}
					}
				}
				finally
				{
					if (enumerator5 != null)
					{
						((IDisposable)enumerator5).Dispose();
					}
				}
				bool cIsGuid = Sc.Cf("UniqueIdentifier", typeName);
				int cType = UHU.HS.L(typeName);
				// A null LENGTH gives 0. For type 16 this later lets GetTypeInfo pick int.MaxValue
				// when precision is also 0.
				int cLength = (rs2.x("LENGTH") != null) ? Sc.Z(rs2.x("LENGTH").ToString(), 0) : 0;
				// A float column whose LENGTH is 8 is forced to type code 8, replacing what the
				// type-name lookup returned.
				if (Sc.Cf("float", typeName) && cLength == 8)
				{
					cType = 8;
				}
				int precision = (rs2.x("PRECISION") != null) ? Sc.Z(rs2.x("PRECISION").ToString(), 0) : 0;
				int scale = (rs2.x("SCALE") != null) ? Sc.Z(rs2.x("SCALE").ToString(), 0) : 0;
				// GetTypeInfo first normalizes length, precision and scale for the type code, so
				// the values stored in the descriptor can differ from the raw row values.
				RFp typeInfo = this.GetTypeInfo(cType, cLength, precision, scale);
				bool cIsKey = false;
				UHt[] pKeys2 = pKeys;
				// The first key entry with the same column name wins, and its c.q value is
				// recorded as PrimaryKeyName.
				for (int i = 0; i < pKeys2.Length; i++)
				{
					UHt c = pKeys2[i];
					if (Sc.Cf(c.L, cName))
					{
						cIsKey = true;
						hash.d("PrimaryKeyName", c.q);
						break;
					}
				}
				string cDesc = null;
				// If no description map was loaded, or the table has no entry, cDesc stays null.
				// The column match here uses string.Equals, which is ordinal and case-sensitive.
				if (this.columnDescriptions != null)
				{
					string cStr = Rgn.C(tOwner, "\"", "\"") + "." + Rgn.C(tName, "\"", "\"");
					RMS<UHH> cols = (this.columnDescriptions.ContainsKey(cStr)) ? this.columnDescriptions.E(cStr) : null;
					if (cols != null)
					{
						nVO<UHH> enumerator7 = cols.h();
						try
						{
							while (enumerator7.MoveNext())
							{
								UHH column2 = enumerator7.Current;
								if (cName.Equals(column2.i))
								{
									cDesc = column2.E;
									break;
								}
							}
						}
						finally
						{
							if (enumerator7 != null)
							{
								((IDisposable)enumerator7).Dispose();
							}
						}
					}
				}
				// ORDINAL_POSITION 1 becomes index 0. The three false flags and the null argument
				// are fixed for every column built here.
				RaS col = new RaS(ordinalPosition - 1, tQualifier, tOwner, tName, cName, typeInfo.O, typeInfo.u, typeInfo.X, typeInfo.g, false, false, false, cIsNullable, cIsGuid, cIsKey, cIsIdentity, cDesc, null, hash);
				columns.Add(col);
			}
			rs2.i();
			// Second pass. The list is only replaced in place, never resized, so colCount stays
			// valid throughout the loop.
			int colCount = columns.Sy();
			int idx = 0;
			while (idx < colCount)
			{
				RaS col2 = columns.DH(idx);
				int cType = col2.f();
				// Only entries whose f() gives -99 are revisited. The INFORMATION_SCHEMA rows are
				// fetched at most once per gV call and shared by all such columns.
				if (cType == -99)
				{
					if (mssqlTypes == null)
					{
						stmtStr = ROH.K("SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, DATA_TYPE\nFROM INFORMATION_SCHEMA.COLUMNS\nWHERE ((TABLE_NAME = @table_name) OR (@table_name IS NULL))\nAND ((TABLE_SCHEMA = @table_owner) OR (@table_owner IS NULL))\nAND ((TABLE_CATALOG = @table_qualifier) OR (@table_qualifier IS NULL))\nAND ((COLUMN_NAME = @column_name) OR (@column_name IS NULL))");
						// It reuses columnParams, so this lookup is filtered by the same table
						// name, owner and qualifier as the identity query.
						stmtColumns2 = new UHR(base.i, this.F, UFj.w(stmtStr, columnParams));
						mssqlTypes = new RMS<UHS>();
						USb rs3 = stmtColumns2.OT();
						while (rs3.rk())
						{
							mssqlTypes.Add(UHS.m(rs3));
						}
						rs3.i();
					}
					nVO<UHS> enumerator9 = mssqlTypes.h();
					try
					{
						while (enumerator9.MoveNext())
						{
							UHS mssqlType = enumerator9.Current;
							string tName2 = mssqlType.m(col2.C(), col2.j(), col2.R(), col2.w());
							// The first entry whose m(...) returns a non-empty name decides the
							// type. If none does, cType stays -99, and GetTypeInfo still runs with
							// it, unchanged by its switch.
							if (!Sc.Cu(tName2))
							{
								cType = UHU.HS.L(tName2);
								break;
							}
						}
					}
					finally
					{
						if (enumerator9 != null)
						{
							((IDisposable)enumerator9).Dispose();
						}
					}
					RFp typeInfo2 = this.GetTypeInfo(cType, col2.d(), col2.v(), col2.Y());
					// The rebuilt descriptor keeps every field of col2 except the type fields,
					// which come from typeInfo2, and it replaces col2 at the same index.
					columns.t(idx, RaS.y(col2, col2.m(), col2.C(), col2.j(), col2.R(), col2.br(), col2.w(), col2.bO(), typeInfo2.O, col2.t(), typeInfo2.u, typeInfo2.X, typeInfo2.g, col2.a(), col2.q(), col2.L(), col2.Z(), col2.Cm(), col2.CC(), col2.Ck(), col2.Cj(), col2.CR()));
				}
				idx++;
			}
			return columns.h(typeof(RaS));
		}

		internal override RbH[] Dc(string qualifier, string owner)
		{
			ROH stmtStr = ROH.K("SELECT \n    SPECIFIC_CATALOG,\n    SPECIFIC_SCHEMA,\n    SPECIFIC_NAME,\n    ROUTINE_CATALOG,\n    ROUTINE_SCHEMA,\n    ROUTINE_NAME,\n    ROUTINE_TYPE,\n    CREATED,\n    LAST_ALTERED\nFROM\n    INFORMATION_SCHEMA.ROUTINES\nWHERE\n    (SPECIFIC_CATALOG = @Catalog\n        OR (@Catalog IS NULL))\n        AND (SPECIFIC_SCHEMA = @Owner\n        OR (@Owner IS NULL))\n        AND (SPECIFIC_NAME = @Name OR (@Name IS NULL))\n        AND (ROUTINE_TYPE = @Type OR (@Type IS NULL))\nORDER BY SPECIFIC_CATALOG , SPECIFIC_SCHEMA , SPECIFIC_NAME");
			Rbt columnParams = new Rbt()
			{
				new RbX("@Catalog", qualifier),
				new RbX("@Owner", owner),
				new RbX("@Name", null),
				new RbX("@Type", "PROCEDURE")
			};
			UHR stmtColumns = new UHR(base.i, this.F, UFj.w(stmtStr, columnParams));
			RMS<RbH> procedures = new RMS<RbH>();
			USb rs = stmtColumns.OT();
			while (rs.rk())
			{
				RbH procedure = new RbH((string)rs.x("ROUTINE_CATALOG"), (string)rs.x("ROUTINE_SCHEMA"), (string)rs.x("ROUTINE_NAME"), (string)rs.x("ROUTINE_TYPE"), null, null);
				procedures.Add(procedure);
			}
			rs.i();
			RbH[] result = procedures.h(typeof(RbH));
			return result;
		}

		/// <summary>
		/// Describes the parameters of one procedure via sp_sproc_columns_100, one RbM per result
		/// row, with 1-based ordinals shifted to 0-based.
		/// </summary>
		internal override RbM[] gc(string qualifier, string owner, string procedureName)
		{
			ROH stmtStr = ROH.K("EXEC sp_sproc_columns_100 @Name, @Owner, @Catalog, @Parameter");
			Rbt columnParams = new Rbt()
			{
				new RbX("@Catalog", qualifier),
				new RbX("@Owner", owner),
				new RbX("@Name", procedureName),
				new RbX("@Parameter", null)
			};
			UHR stmtColumns = new UHR(base.i, this.F, UFj.w(stmtStr, columnParams));
			USb rs = stmtColumns.OT();
			RMS<RbM> columns = new RMS<RbM>();
			string procedureNameM = null;
			// For a request such as "GetOrders", procedureNameM is "GetOrders;1". Rows reporting
			// that numbered name are then returned under the requested name "GetOrders". An empty
			// name leaves procedureNameM null.
			if (!Sc.Cu(procedureName) && !Sc.Z(procedureName, ";1", false))
			{
				procedureNameM = procedureName + ";1";
			}
			while (rs.rk())
			{
				int cOrdinal = (int)rs.x("ORDINAL_POSITION");
				string cQualifier = (string)rs.x("PROCEDURE_QUALIFIER");
				string cOwner = (string)rs.x("PROCEDURE_OWNER");
				string cProcedureName = (string)rs.x("PROCEDURE_NAME");
				if (Sc.Cf(procedureNameM, cProcedureName))
				{
					cProcedureName = procedureName;
				}
				// COLUMN_TYPE and DATA_TYPE are unboxed as short, so these result columns must
				// arrive as Int16, or the cast throws.
				short cParamType = (short)rs.x("COLUMN_TYPE");
				string cName = (string)rs.x("COLUMN_NAME");
				string typeName = (string)rs.x("TYPE_NAME");
				short cType = (short)rs.x("DATA_TYPE");
				RMS<string> dimensions = null;
				// For a DATA_TYPE -153 row, the real type name is kept in dimensions under
				// USER_DEFINED_TYPE_NAME. The type lookup below then sees "table type" instead of
				// that name.
				if (cType == -153)
				{
					dimensions = new RMS<string>();
					dimensions.Add("USER_DEFINED_TYPE_NAME");
					dimensions.Add(typeName);
					typeName = "table type";
				}
				int evdeFenType = UHU.HS.L(typeName);
				// A null CHAR_OCTET_LENGTH falls back to OM.t for the resolved type code. The
				// chosen length also seeds the sizes array built by OM.s.
				int cCharMaxLen = (rs.x("CHAR_OCTET_LENGTH") != null) ? ((int)rs.x("CHAR_OCTET_LENGTH")) : OM.t(evdeFenType);
				int[] sizes = OM.s(evdeFenType, string.Concat(cCharMaxLen), string.Concat(OM.j(evdeFenType)));
				// sizes[1] and sizes[2] hold precision and scale. They are overwritten only when
				// the row supplies a value; base.N marks "not supplied" and keeps the OM.s
				// defaults.
				int cotPrecision = (rs.x("PRECISION") != null) ? ((int)bj.biu.R(bj.biu.lf(rs.x("PRECISION")), 11, 0)) : base.N;
				if (cotPrecision != base.N)
				{
					sizes[1] = cotPrecision;
				}
				int cotScale = (rs.x("SCALE") != null) ? ((int)bj.biu.R(bj.biu.lf(rs.x("SCALE")), 11, 0)) : base.N;
				if (cotScale != base.N)
				{
					sizes[2] = cotScale;
				}
				// Every parameter is reported as nullable and as not being a return value,
				// whatever the row says.
				bool cNull = true;
				bool cRetun = false;
				RbM col = new RbM(cOrdinal - 1, UHU.HS.a(cQualifier, cOwner, cProcedureName, cName), cQualifier, cOwner, cProcedureName, cName, cParamType, evdeFenType, cCharMaxLen, sizes[1], sizes[2], cNull, cRetun, typeName, null, dimensions);
				columns.Add(col);
			}
			rs.i();
			RbM[] result = columns.h(typeof(RbM));
			return result;
		}

		/// <summary>
		/// Index metadata via sp_statistics, returning an empty array when dbi is off. Values are
		/// read by column position, so they depend on the procedure's result column order.
		/// </summary>
		internal override Rap[] gO(string qualifier, string owner, string tableName)
		{
			if (!this.F.rc().dbi)
			{
				return new Rap[0];
			}
			nDj stmt = new nDj();
			UHX.s(stmt, "[", "]", qualifier, "sp_statistics", new string[]
			{
				"table_name",
				tableName,
				"table_owner",
				owner,
				"table_qualifier",
				qualifier
			});
			UHR sp_Indexes = new UHR(base.i, this.F, stmt.ToString());
			USb indexes = null;
			RMS<Rap> sc = new RMS<Rap>();
			Rap[] result;
			try
			{
				indexes = sp_Indexes.OT();
				while (indexes.rk())
				{
					string indexName = UHU.a(indexes.f(5));
					string ascOrDesc = UHU.a(indexes.f(7));
					// Rows with an empty index name (column 5) are skipped, so only rows naming an
					// index produce a Rap.
					if (!Sc.Cu(indexName))
					{
						sc.Add(new Rap(UHU.a(indexes.f(0)), UHU.a(indexes.f(1)), UHU.a(indexes.f(2)), indexName, UHU.a(indexes.f(8)), Sc.Z(UHU.a(indexes.f(3)), -1) == 0, false, Sc.Z(UHU.a(indexes.f(6)), 0), UHU.a(indexes.f(9)), Sc.Z(ascOrDesc, 1) - 1, null));
					}
				}
			}
			finally
			{
				if (indexes != null)
				{
					indexes.i();
				}
			}
			result = sc.h(typeof(Rap));
			return result;
		}

		/// <summary>
		/// Primary-key rows via sp_pkeys, mapped by position. Column 4 is unboxed as short, and
		/// columns 5 and 0 to 3 are cast to string.
		/// </summary>
		internal override RbU[] ge(string qualifier, string owner, string tableName)
		{
			if (!this.F.rc().dbi)
			{
				return new RbU[0];
			}
			nDj stmt = new nDj();
			UHX.s(stmt, "[", "]", qualifier, "sp_pkeys", new string[]
			{
				"table_name",
				tableName,
				"table_owner",
				owner,
				"table_qualifier",
				qualifier
			});
			UHR sp_PKeys = new UHR(base.i, this.F, stmt.ToString());
			USb pkeys = null;
			RMS<RbU> sc = new RMS<RbU>();
			RbU[] result;
			try
			{
				pkeys = sp_PKeys.OT();
				while (pkeys.rk())
				{
					sc.Add(new RbU((short)pkeys.f(4), (string)pkeys.f(5), (string)pkeys.f(0), (string)pkeys.f(1), (string)pkeys.f(2), (string)pkeys.f(3), null));
				}
			}
			finally
			{
				if (pkeys != null)
				{
					pkeys.i();
				}
			}
			result = sc.h(typeof(RbU));
			return result;
		}

		/// <summary>
		/// Foreign-key rows via sp_fkeys. With type 2 the given table is used as the primary side,
		/// so rows reference it. Any other value uses it as the foreign side, and the unused side's
		/// arguments stay NULL.
		/// </summary>
		internal override RaO[] pp(string primaryQualifier, string primaryOwner, string primaryTable, int type)
		{
			if (!this.F.rc().dbi)
			{
				return new RaO[0];
			}
			string primaryQualifier2 = null;
			string primaryOwner2 = null;
			string primaryTable2 = null;
			string foreignQualifier = null;
			string foreignOwner = null;
			string foreignTable = null;
			if (type == 2)
			{
				primaryQualifier2 = primaryQualifier;
				primaryOwner2 = primaryOwner;
				primaryTable2 = primaryTable;
			}
			else
			{
				foreignQualifier = primaryQualifier;
				foreignOwner = primaryOwner;
				foreignTable = primaryTable;
			}
			nDj stmt = new nDj();
			// The EXEC prefix always uses primaryQualifier, whichever side of the key it is bound
			// to.
			UHX.s(stmt, "[", "]", primaryQualifier, "sp_fkeys", new string[]
			{
				"pktable_qualifier",
				primaryQualifier2,
				"pktable_owner",
				primaryOwner2,
				"pktable_name",
				primaryTable2,
				"fktable_qualifier",
				foreignQualifier,
				"fktable_owner",
				foreignOwner,
				"fktable_name",
				foreignTable
			});
			UHR sp_cKey = new UHR(base.i, this.F, stmt.ToString());
			USb ckeys = null;
			RMS<RaO> sc = new RMS<RaO>();
			RaO[] result;
			try
			{
				ckeys = sp_cKey.OT();
				while (ckeys.rk())
				{
					// Column 8 is unboxed as short, and columns 12 and 11 are passed in that
					// order.
					sc.Add(new RaO((short)ckeys.f(8), UHU.a(ckeys.f(0)), UHU.a(ckeys.f(1)), UHU.a(ckeys.f(2)), UHU.a(ckeys.f(3)), UHU.a(ckeys.f(4)), UHU.a(ckeys.f(5)), UHU.a(ckeys.f(6)), UHU.a(ckeys.f(7)), UHU.a(ckeys.f(12)), UHU.a(ckeys.f(11)), Sc.Z(UHU.a(ckeys.f(13)), 0), null));
				}
			}
			finally
			{
				if (ckeys != null)
				{
					ckeys.i();
				}
			}
			result = sc.h(typeof(RaO));
			return result;
		}

		/// <summary>
		/// Lists tables and views. sp_tables runs when dbi is set; otherwise
		/// INFORMATION_SCHEMA.TABLES is queried. Remarks missing from the result are filled from
		/// the cached table descriptions.
		/// </summary>
		internal override RbY[] pJ(string qualifier, string owner, string tableName, string[] tableTypes)
		{
			if (this.F.rc().Jh != null && this.F.rc().Jh.Length > 0 && this.tableDescriptions == null)
			{
				this.tableDescriptions = this.GetTableDescriptions(this.F.rc().Jh);
			}
			nDj stmt = new nDj();
			if (this.F.rc().dbi)
			{
				string type;
				// A null or empty tableTypes list passes table_type as NULL, so all types are
				// returned.
				if (tableTypes == null || tableTypes.Length == 0)
				{
					type = null;
				}
				else
				{
					for (int i = 0; i < tableTypes.Length; i++)
					{
						if (i > 0)
						{
							stmt.yl(",");
						}
						// Each type is wrapped in single quotes, so that once the whole list
						// is itself quoted and escaped as one N'...' argument, the procedure sees
						// a list of quoted types such as 'TABLE','VIEW'.
						stmt.yl("'").yl(tableTypes[i]).yl("'");
					}
					// For {"TABLE","VIEW"}, type becomes 'TABLE','VIEW'. The same buffer is then
					// reused for the EXEC text after stmt.U(0).
					type = stmt.ToString();
				}
				stmt.U(0);
				UHX.s(stmt, "[", "]", qualifier, "sp_tables", new string[]
				{
					"table_name",
					tableName,
					"table_owner",
					owner,
					"table_qualifier",
					qualifier,
					"table_type",
					type
				});
			}
			else
			{
				ROH stmtStr = ROH.K("SELECT\n        TABLE_CATALOG,\n        TABLE_SCHEMA ,\n        TABLE_NAME   ,\n        TABLE_TYPE   ,\n        ''   AS REMARK\nFROM\n        INFORMATION_SCHEMA.TABLES\nWHERE\n        (\n                TABLE_CATALOG = @Catalog\n        OR      (\n                        @Catalog IS NULL))\nAND     (\n                TABLE_SCHEMA = @Owner\n        OR      (\n                        @Owner IS NULL))\nAND     (\n                TABLE_NAME = @Name\n        OR      (\n                        @Name IS NULL))\nAND     (\n                TABLE_TYPE = @TableType\n        OR      (\n                        @TableType IS NULL))");
				Rbt columnParams = new Rbt();
				columnParams.Add(new RbX("@Catalog", qualifier));
				columnParams.Add(new RbX("@Owner", owner));
				columnParams.Add(new RbX("@Name", tableName));
				// The view query can filter on one type only. Exactly one entry filters; zero, or
				// two or more, pass NULL and return every type.
				if (tableTypes != null && tableTypes.Length >= 2 || tableTypes == null || tableTypes.Length == 0)
				{
					columnParams.Add(new RbX("@TableType", null));
				}
				else if (Sc.Cf("TABLE", tableTypes[0]))
				{
					// INFORMATION_SCHEMA names ordinary tables "BASE TABLE", so a requested
					// "TABLE" is translated before filtering.
					columnParams.Add(new RbX("@TableType", "BASE TABLE"));
				}
				else
				{
					columnParams.Add(new RbX("@TableType", tableTypes[0]));
				}
				stmt.yl(UFj.w(stmtStr, columnParams));
			}
			UHR tablesStmt = new UHR(base.i, this.F, stmt.ToString());
			RMS<RbY> tabs = new RMS<RbY>();
			USb tables = null;
			RbY[] result;
			try
			{
				tables = tablesStmt.OT();
				while (tables.rk())
				{
					object o2 = tables.f(0);
					string catalog1 = (o2 == null) ? null : o2.ToString();
					o2 = tables.f(1);
					string catalog2 = (o2 == null) ? null : o2.ToString();
					o2 = tables.f(2);
					string table = (o2 == null) ? null : o2.ToString();
					o2 = tables.f(3);
					string type2 = (o2 == null) ? null : o2.ToString();
					o2 = tables.f(4);
					string rawRemarks = (o2 == null) ? null : o2.ToString();
					// The fallback applies only when the remarks column is null. It matches the
					// second result column (schema) and the table name against the cached entries,
					// and the first match wins.
					if (rawRemarks == null && this.tableDescriptions != null)
					{
						nVO<UHl> enumerator9 = this.tableDescriptions.h();
						try
						{
							while (enumerator9.MoveNext())
							{
								UHl tableRemark = enumerator9.Current;
								if (tableRemark.n.Equals(catalog2) && tableRemark.O.Equals(table))
								{
									rawRemarks = tableRemark.r;
									break;
								}
							}
						}
						finally
						{
							if (enumerator9 != null)
							{
								((IDisposable)enumerator9).Dispose();
							}
						}
					}
					// Unless dbf is set, "BASE TABLE" is reported back as "TABLE", mirroring the
					// translation at 563.
					if (!this.F.rc().dbf && Sc.Cf("BASE TABLE", type2))
					{
						type2 = "TABLE";
					}
					tabs.Add(new RbY(catalog1, catalog2, table, type2, null, rawRemarks, false, null));
				}
			}
			finally
			{
				if (tables != null)
				{
					tables.i();
				}
			}
			result = tabs.h(typeof(RbY));
			return result;
		}

		public static void s(nDj buffer, string quote1, string quote2, string qualifier, string procedure, string[] parameters)
		{
			buffer.yl("EXEC ");
			if (!Sc.Cu(qualifier))
			{
				UHX.AppendQuotedName(buffer, qualifier, quote1, quote2);
				buffer.yl(ROz.W);
			}
			buffer.yl("sys.").yl(procedure);
			if (parameters != null && parameters.Length > 0)
			{
				int paramPairs = parameters.Length / 2;
				for (int i = 0; i < paramPairs; i++)
				{
					if (i > 0)
					{
						buffer.yl(",");
					}
					string paramName = parameters[2 * i];
					string paramVal = parameters[2 * i + 1];
					buffer.yl(" @").yl(paramName).yl(" = ");
					if (paramVal == null)
					{
						buffer.yl("NULL");
					}
					else
					{
						buffer.yl("N");
						// Non-null values are written as N followed by what Rgn.m appends for the
						// value.
						Rgn.m(buffer, paramVal, new char[] { '\'' });
					}
				}
			}
		}

		/// <summary>
		/// Writes name between quote1 and quote2, doubling each ']' when quote1 is "[" and each '"'
		/// when quote1 is a double quote. For example, a]b with brackets becomes [a]]b]. A null
		/// buffer or name appends nothing, not even the quotes.
		/// </summary>
		private static void AppendQuotedName(nDj buffer, string name, string quote1, string quote2)
		{
			if (buffer == null || name == null)
			{
				return;
			}
			buffer.yl(quote1);
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if ((Sc.Cf("[", quote1) && c == ']') || (Sc.Cf("\"", quote1) && c == '\"'))
				{
					buffer.yl(c);
				}
				buffer.yl(c);
			}
			buffer.yl(quote2);
		}

		/// <summary>
		/// name must be non-null: name.Length is read before AppendQuotedName's null check, so a
		/// null name throws NullReferenceException.
		/// </summary>
		private static string QuoteName(string name, string quote1, string quote2)
		{
			nDj buffer = new nDj(name.Length + 2);
			UHX.AppendQuotedName(buffer, name, quote1, quote2);
			return buffer.ToString();
		}

		/// <summary>
		/// Lists schema names from sys.schemas. A qualifier such as Sales gives "SELECT NAME FROM
		/// [Sales].sys.schemas"; an empty qualifier queries the current database. Every RbS carries
		/// the qualifier as passed.
		/// </summary>
		internal override RbS[] Fg(string qualifier)
		{
			nDj stmt = new nDj();
			stmt.yl("SELECT NAME FROM ");
			string schemaQualifier = "";
			if (!Sc.Cu(qualifier))
			{
				schemaQualifier = UHX.QuoteName(qualifier, "[", "]") + ".";
			}
			schemaQualifier += "sys.schemas";
			stmt.yl(schemaQualifier);
			UHR p_Schemas = new UHR(base.i, this.F, stmt.ToString());
			RMS<RbS> result = new RMS<RbS>();
			USb schemas = p_Schemas.OT();
			while (schemas.rk())
			{
				RbS schema = new RbS(qualifier, (string)schemas.f(0), null);
				result.Add(schema);
			}
			schemas.i();
			RbS[] result2 = result.h(typeof(RbS));
			return result2;
		}

		internal override RaQ[] Oy()
		{
			ROH stmtStr = ROH.K("SELECT \n    name, database_id, create_date\nFROM\n    master.sys.databases\nWHERE\n    (name = @Name OR (@Name IS NULL))");
			Rbt columnParams = new Rbt()
			{
				new RbX("@Name", null)
			};
			UHR stmtColumns = new UHR(base.i, this.F, UFj.w(stmtStr, columnParams));
			RMS<string> catalogs = new RMS<string>();
			USb rs = stmtColumns.OT();
			while (rs.rk())
			{
				catalogs.Add((string)rs.f(0));
			}
			rs.i();
			RaQ[] result = RaQ.B(catalogs.h(typeof(string)));
			return result;
		}

		/// <summary>
		/// Builds one result-column descriptor per attribute, indexed by position. at must be
		/// non-null, since at.Length is read directly.
		/// </summary>
		internal static new RaD[] N(OU py, UFb[] at)
		{
			RaD[] result = new RaD[at.Length];
			for (int i = 0; i < at.Length; i++)
			{
				result[i] = UHX.CreateResultColumn(py, i, at[i]);
			}
			return result;
		}

		/// <summary>
		/// Naming parts come from attribute.N, or from attribute.P when N is null or empty. Three
		/// parts map to qualifier, owner and table; two to owner and table; one to table alone. The
		/// switch then maps Param.dfb to an internal type code in alienSID and adjusts length,
		/// precision and scale. Codes 31, 55 and 63, and any unlisted code, throw.
		/// </summary>
		private static RaD CreateResultColumn(OU connection, int colIdx, UFb attribute)
		{
			UOg Param = attribute.y;
			string cQualifier = null;
			string cOwner = "";
			string cType = "";
			string cName = attribute.Y;
			string[] cOriginal = attribute.N;
			if (cOriginal == null || cOriginal.Length == 0)
			{
				cOriginal = attribute.P;
			}
			if (cOriginal != null)
			{
				if (cOriginal.Length >= 3)
				{
					cQualifier = cOriginal[0];
					cOwner = cOriginal[1];
					cType = cOriginal[2];
				}
				else if (cOriginal.Length >= 2)
				{
					cOwner = cOriginal[0];
					cType = cOriginal[1];
				}
				else if (cOriginal.Length >= 1)
				{
					cType = cOriginal[0];
				}
			}
			int alienSID = -99;
			int cVendorCode = (int)Param.C;
			int cPrecision = Param.T;
			int cScale = Param.J;
			int cLength = cVendorCode;
			bool cIsGuid = false;
			bool cAutoUnique = false;
			bool cAutoinc = false;
			// attribute.r is a bit set. Bit 1 gives nullable, a clear bit 8 gives alias, and bit
			// 16 gives read-only. For example, r = 17 gives nullable, alias and read-only.
			bool cNullable = (1 & attribute.r) > 0;
			bool cAlias = (8 & attribute.r) <= 0;
			bool cReadOnly = (16 & attribute.r) > 0;
			bool isUnsigned = false;
			bool cIsLong = false;
			switch (Param.dfb)
			{
			case 31:
				throw new Exception(ErrorMessages.j("NULLTYPE"));
			case 34:
			case 37:
			case 45:
			case 98:
			case 165:
			case 173:
				alienSID = 1;
				break;
			case 35:
			case 39:
			case 47:
			case 99:
			case 167:
			case 175:
			case 231:
			case 239:
				alienSID = 16;
				break;
			case 36:
				alienSID = 9;
				cLength = 16;
				break;
			// Code 38 picks the internal type by byte size: 4 gives 11, 2 gives 10, 1 gives 2, and
			// 8 gives 12. Any other size leaves alienSID at -99.
			case 38:
				if (cVendorCode == 4)
				{
					alienSID = 11;
				}
				else if (cVendorCode == 2)
				{
					alienSID = 10;
				}
				else if (cVendorCode == 1)
				{
					alienSID = 2;
				}
				else if (cVendorCode == 8)
				{
					alienSID = 12;
				}
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			case 40:
				alienSID = 5;
				break;
			case 41:
				alienSID = 17;
				break;
			case 42:
				alienSID = 6;
				break;
			case 43:
				alienSID = 6;
				break;
			case 48:
				alienSID = 2;
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			case 50:
			case 104:
				alienSID = 3;
				cLength = -1;
				cPrecision = -1;
				break;
			case 52:
				alienSID = 10;
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			case 55:
			case 63:
				throw new Exception(ErrorMessages.j("DECIMALTYPE"));
			case 56:
				alienSID = 11;
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			case 58:
				alienSID = 6;
				cScale = 0;
				cLength = -1;
				break;
			case 59:
				alienSID = 15;
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			case 60:
				alienSID = 7;
				cLength = -1;
				cPrecision = 19;
				cScale = 4;
				isUnsigned = true;
				break;
			case 61:
				alienSID = 6;
				cLength = -1;
				cScale = 3;
				break;
			case 62:
				alienSID = 8;
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			case 106:
			case 108:
				alienSID = 7;
				isUnsigned = true;
				break;
			// As with 38, the size chooses between 15 and 8, and any other size keeps -99.
			case 109:
				if (cVendorCode == 4)
				{
					alienSID = 15;
				}
				else if (cVendorCode == 8)
				{
					alienSID = 8;
				}
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			// The size chooses fixed precision and scale: size 4 gives 10 and 4, size 8 gives 19
			// and 4. Other sizes keep the incoming values and length.
			case 110:
				alienSID = 7;
				if (cVendorCode == 4)
				{
					cLength = -1;
					cPrecision = 10;
					cScale = 4;
				}
				else if (cVendorCode == 8)
				{
					cLength = -1;
					cPrecision = 19;
					cScale = 4;
				}
				isUnsigned = true;
				break;
			// Size 4 forces scale 0, and any other size forces scale 3.
			case 111:
				alienSID = 6;
				if (cVendorCode == 4)
				{
					cScale = 0;
				}
				else
				{
					cScale = 3;
				}
				break;
			case 122:
				alienSID = 7;
				cLength = -1;
				cPrecision = 10;
				cScale = 4;
				isUnsigned = true;
				break;
			case 127:
				alienSID = 12;
				cLength = -1;
				cPrecision = -1;
				isUnsigned = true;
				break;
			// Code 240 takes its length from Param.dfd.n rather than from Param.C.
			case 240:
				alienSID = 1;
				cLength = Param.dfd.n;
				break;
			// Code 241 reports an unbounded length of int.MaxValue.
			case 241:
				alienSID = 16;
				cLength = int.MaxValue;
				break;
			default:
				throw new Exception(ErrorMessages.j(string.Concat(Param.dfb)));
			}
			RMS<string> extended = new RMS<string>();
			extended.Add("IsUnsigned");
			extended.Add(isUnsigned ? "false" : "true");
			RFp attribInfo = connection.Y(alienSID, cLength, cPrecision, cScale);
			RaD result = new RaD(colIdx, cQualifier, cOwner, cType, cType, cName, cName, attribInfo.O, 0, attribInfo.u, attribInfo.X, attribInfo.g, cIsGuid, cAutoUnique, cAutoinc, cNullable, cAlias, cReadOnly, cIsLong, "", null, extended);
			return result;
		}

		/// <summary>
		/// Normalizes sizes before the type lookup. Type 16 uses precision when positive, else
		/// int.MaxValue when length is 0, else length; for example, precision 0 and length 0 give
		/// int.MaxValue. Types 7 and 21 clear length, type 5 clears all three values, and types 6
		/// and 17 clear length and precision. Other codes pass through unchanged.
		/// </summary>
		private RFp GetTypeInfo(int type, int length, int precision, int scale)
		{
			switch (type)
			{
			case 16:
				length = ((precision > 0) ? precision : ((length == 0) ? int.MaxValue : length));
				break;
			case 7:
			case 21:
				length = -1;
				break;
			case 5:
				length = (precision = (scale = -1));
				break;
			case 6:
			case 17:
				length = (precision = -1);
				break;
			}
			RFp result = this.k.uT().Y(type, length, precision, scale);
			return result;
		}

		/// <summary>
		/// Runs ColumnDescriptionsQuery for the given extended-property name. Single quotes are
		/// doubled so the name stays inside the '{0}' literal, and each row becomes a UHH of
		/// schema, table, column and description.
		/// </summary>
		private RMS<UHH> GetColumnDescriptions(string propertyName)
		{
			RMS<UHH> result = new RMS<UHH>();
			UHR stmt = new UHR(base.i, this.F, Sc.kq(UHX.ColumnDescriptionsQuery, propertyName.Replace("'", "''")));
			USb rs = stmt.OT();
			while (rs.rk())
			{
				result.Add(new UHH((string)rs.f(0), (string)rs.f(1), (string)rs.f(2), (string)rs.f(3)));
			}
			rs.i();
			return result;
		}

		/// <summary>
		/// Same as GetColumnDescriptions, but for table-level properties. The query keeps only
		/// minor_id 0 rows, which attach to the object itself rather than to a column.
		/// </summary>
		private RMS<UHl> GetTableDescriptions(string propertyName)
		{
			RMS<UHl> result = new RMS<UHl>();
			UHR stmt = new UHR(base.i, this.F, Sc.kq(UHX.TableDescriptionsQuery, propertyName.Replace("'", "''")));
			USb rs = stmt.OT();
			while (rs.rk())
			{
				result.Add(new UHl((string)rs.f(0), (string)rs.f(1), (string)rs.f(2)));
			}
			rs.i();
			return result;
		}

		/// <summary>
		/// Joins extended properties to columns on the object id and column id. Results are ordered
		/// by schema and table, which does not affect the grouping in gV.
		/// </summary>
		private static readonly string ColumnDescriptionsQuery = "SELECT\n        SCHEMA_NAME(o.schema_id) AS SchemaName       ,\n        o.name                   AS TableName,\n        c.name                   AS ColumnName,\n        e.value                  AS ColumnDescription\nFROM\n        sys.extended_properties e\nINNER JOIN\n        sys.all_columns c\nON\n        e.major_id = c.object_id\nAND     e.minor_id = c.column_id\nINNER JOIN\n        sys.objects o\nON\n        c.object_id = o.object_id\nWHERE e.name = '{0}'\nORDER BY SchemaName, TableName";

		/// <summary>
		/// Table-level counterpart of ColumnDescriptionsQuery, returning schema, table and
		/// description for each matching property.
		/// </summary>
		private static readonly string TableDescriptionsQuery = "SELECT\n        SCHEMA_NAME(o.schema_id) AS SchemaName,\n\t\to.name                   AS TableName,\n        e.value                  AS TableDescription\n\nFROM\n        sys.extended_properties e\nINNER JOIN\n        sys.objects o\nON\n        e.major_id = o.object_id WHERE e.minor_id = 0 AND e.name = '{0}'";
	}
}

/*
 * Reads database catalog metadata: columns, procedures and their parameters, functions and their
 * parameters, indexes, primary and foreign keys, tables and synonyms, schemas and database names.
 * Each method builds SQL text, either an EXEC of a sys stored procedure through f or a
 * parameterised catalog-view query passed through Kdi.t, runs it with a KxF and converts the
 * returned records into arrays of metadata objects. The flag djf from K.BK() chooses between the
 * stored-procedure path and the direct queries, and several methods return empty arrays when it is
 * false. Table descriptions and column key names are cached in fields on first use, and type code
 * -99 is resolved afterwards through INFORMATION_SCHEMA.DOMAINS. The static p and CreateField
 * build field descriptors from bindings without any query.
 */
using System;

namespace ruo240C {
	internal sealed class Kxi : KxP {
		/* PRIVATE VARIABLES */
		private vaG<KxC> tableDescriptions;
		/// <summary>
		/// Groups KxB entries under a key of the schema and table names, each wrapped by GvH.j in
		/// double quotes. It is built once by wi from K.BK().uT and stays null when that setting is
		/// empty.
		/// </summary>
		private GYl<string, vaG<KxB>> columnKeyNames;
		/// <summary>
		/// Assigned only through H. ua reads djb from it and uses the plain schema listing when it
		/// is null.
		/// </summary>
		private KxE settings;
		/* CONSTRUCTORS */
		public Kxi(Cm strAppPath, KdE oCursorFactory, KWi oConnection) : base (strAppPath, oCursorFactory, oConnection) {
		}
		/* PUBLIC METHODS */
		public void H(KxE oMsg) {
			settings = oMsg;
		}
		/* PRIVATE METHODS */
		private KxY[] GetPrimaryKeys(string strCatalog, string strOwner, string strTable) {
			if (K.BK().djf == false) return new KxY[0] ;

			KOO strSQL = new KOO();
			// Arguments are name/value pairs; f writes a null value as SQL NULL, so that filter is
			// left open.
			f(strSQL, "[", "]", strCatalog, "sp_pkeys", new string[] { "table_name", strTable, "table_owner", strOwner, "table_qualifier", strCatalog });
			KxF tdsData = new KxF(t, K, strSQL.ToString());
			KWt result = tdsData.Bh();
			vaG<KxY> coll = new vaG<KxY>();
			while (result.Ta()) {
				coll.Add(KxY.t(result));
			}
			result.q();
			return coll.S(typeof(KxY));
		}
		/// <summary>
		/// Builds the column descriptors of one table in stages: the key-name cache, synonym
		/// resolution, primary keys, identity columns, the column listing, assembly of each column,
		/// and a final pass that resolves type code -99 through domains. Later stages depend on
		/// earlier ones, because the resolved catalog, owner and table feed every query.
		/// </summary>
		internal override GGH[] wi(string strCatalog, string strOwner, string strTable) {
			// The guard on columnKeyNames == null makes the key-name query run at most once per
			// instance, whatever table is asked for later.
			if (K.BK().uT != null && K.BK().uT.Length > 0 && columnKeyNames == null) {
				vaG<KxB> iNames = GetKeyNameAttributes(UK.XT(K.BK().uT, ","));
				if (iNames != null) {
					columnKeyNames = new GYl<string, vaG<KxB>>() ;
					using (Kts<KxB> en = iNames.v()) {
						while (en.MoveNext()) {
							KxB oAttr = en.Current;
							// The key must be quoted the same way as the lookup key built during
							// column assembly, or no column will ever find its key names.
							string fq = GvH.j(oAttr.I, "\"", "\"") + "." + GvH.j(oAttr.u, "\"", "\"");
							vaG<KxB> rgAttr = null;
							// Entries keep the query's ORDER BY (schema, table, column, property
							// index), and that order is what lets the key-name loop below stop
							// early.
							if (columnKeyNames.ContainsKey(fq)) {
								rgAttr = columnKeyNames.E(fq);
							} else {
								rgAttr = new vaG<KxB>();
								columnKeyNames.f(fq, rgAttr);
							}
							rgAttr.Add(oAttr);
						}
					}
				}
			}

			GKP table = null;
			// With a table name given, a synonym lookup runs first. When a match exists, its
			// BASE_OBJECT_NAME is parsed by KqB.t and replaces catalog, owner and table for all
			// later queries, while table keeps the synonym so that output reports the synonym's
			// names.
			if (!UK.Eq(strTable)) {
				GKP[] rgTable = this.PT(strCatalog, strOwner, strTable, new string[] { "SYNONYM" });

				// Only the first match is used, even when PT returns several.
				if (rgTable.Length >= 1) {
					table = rgTable[0];
					string iMapName = rgTable[0].MV("BASE_OBJECT_NAME");
					vzq iObject = KqB.t(iMapName);

					strTable = iObject.C();
					strOwner = iObject.q();
					strCatalog = iObject.H();
				}
			}
			// Primary keys are read for the resolved base table, not for the synonym.
			KxY[] rgIds = this.GetPrimaryKeys(strCatalog, strOwner, strTable);

			// Identity columns are collected up front and later matched by schema, table and column
			// name. This query has no catalog filter and runs against the current database.
			vzU strSQL = vzU.S("SELECT\n" +
				"           DB_NAME() as TABLE_CATALOG " +
				",           s.name as TABLE_SCHEMA," +
				"           o.name as TABLE_NAME," +
				"            c.name AS COLUMN_NAME\n" +
				"FROM\n" +
				"           sys.all_columns c\n" +
				"           INNER JOIN sys.objects o ON o.object_id = c.object_id\n" +
				"           INNER JOIN sys.schemas s ON o.schema_id = s.schema_id\n" +
				"WHERE\n" +
				"           (s.name = @table_owner OR @table_owner IS NULL)\n" +
				"           AND (o.name = @table_name OR @table_name IS NULL)\n" +
				"           AND c.is_identity = 1");

			// A null value turns the matching "OR @x IS NULL" test true, so passing a null owner
			// or table lists identity columns across all schemas or tables.
			GKt oParams = new GKt();
			oParams.Add(new GKN("@table_name", strTable));
			oParams.Add(new GKN("@table_owner", strOwner));
			oParams.Add(new GKN("@table_qualifier", strCatalog));
			oParams.Add(new GKN("@column_name", null));
			KxF cmd = new KxF(t, K, Kdi.t(strSQL, oParams));

			KWt oResult1 = cmd.Bh();
			vaG<KxW> rgAutoInc = new vaG<KxW>();
			vaG<string> rgAutoIncTables = new vaG<string>();
			while (oResult1.Ta()) {
				rgAutoInc.Add(KxW.H(oResult1));
				// rgAutoIncTables runs parallel to rgAutoInc: entry i holds "schema.table" for
				// identity entry i. The two lists must be filled together, because the identity
				// match reads them by the same index.
				rgAutoIncTables.Add((string) oResult1.C("TABLE_SCHEMA") + "." + (string) oResult1.C("TABLE_NAME"));
			}
			oResult1.q();

			KOO strColumnsSQL = new KOO();
			bool bNewStyle = false;
			// Three ways to list columns. With djf set, sp_columns is used when dir is below
			// KqF.dlz and sp_columns_100 otherwise. Without djf, a catalog query is used whose
			// column aliases copy sp_columns' result names (TABLE_QUALIFIER, TABLE_OWNER and so
			// on), so the reading loop below serves every path.
			if (K.BK().djf) {
				string qry;
				if (K.BK().dir < KqF.dlz) {
					qry = "sp_columns";
				} else {
					qry = "sp_columns_100";
					// bNewStyle later enables reading SS_IS_COMPUTED and turns zero length or
					// precision into int.MaxValue.
					bNewStyle = true;
				}

				f(strColumnsSQL, "[", "]", strCatalog, qry, new string[] { "table_name", strTable, "table_owner", strOwner, "table_qualifier", strCatalog, "column_name", null });

			} else {
				// sys.columns carries no catalog, so the requested catalog is echoed back as
				// TABLE_QUALIFIER. IS_WRITABLE is computed in SQL and is read in place of identity
				// detection when djf is false.
				vzU strQuery = vzU.S("SELECT       \n" +
				"        @Catalog [TABLE_QUALIFIER],\n" +
				"        s.name [TABLE_OWNER],\n" +
				"        o.name [TABLE_NAME],\n" +
				"        c.name [COLUMN_NAME],\n" +
				"        CAST(c.column_id AS int) [ORDINAL_POSITION],\n" +
				"        CASE WHEN (c.is_nullable = 1) THEN 'YES'\n" +
				"        ELSE 'NO' END [IS_NULLABLE],\n" +
				"        CASE WHEN (t.is_user_defined = 0\n" +
				"                   AND     t.name IS NOT NULL) THEN t.name\n" +
				"        WHEN (c.system_type_id = 240\n" +
				"              OR      t.name IS NULL) THEN 'udt'\n" +
				"        ELSE t_system.name END [TYPE_NAME],\n" +
				"        CASE WHEN (c.system_type_id\n" +
				"                   IN (59\n" +
				"                       , 62)) THEN 2\n" +
				"        WHEN (c.system_type_id IN (48\n" +
				"                                   , 52\n" +
				"                                   , 56\n" +
				"                                   , 60\n" +
				"                                   , 104\n" +
				"                                   , 106\n" +
				"                                   , 108\n" +
				"                                   , 122\n" +
				"                                   , 127)) THEN 10\n" +
				"        ELSE NULL END [NUMERIC_PRECISION_RADIX]\n" +
				"        , c.precision [PRECISION]\n" +
				"        , CASE WHEN (c.system_type_id IN (59\n" +
				"                                          , 62)) THEN NULL\n" +
				"        ELSE c.scale END [SCALE]\n" +
				"        , CASE WHEN (c.system_type_id IN (40\n" +
				"                                          , 41\n" +
				"                                          , 42\n" +
				"                                          , 43\n" +
				"                                          , 58\n" +
				"                                          , 61)) THEN c.scale\n" +
				"        ELSE NULL END [DATETIME_PRECISION]\n" +
				"        , CASE WHEN (c.system_type_id\n" +
				"                     IN (231\n" +
				"                         , 239)) THEN floor(c.max_length / 2)\n" +
				"        WHEN (c.system_type_id IN (165\n" +
				"                                   , 167\n" +
				"                                   , 173\n" +
				"                                   , 175)) THEN c.max_length\n" +
				"        ELSE NULL END [LENGTH]\n" +
				"        , CAST(e.value AS nvarchar(4000)) [DESCRIPTION]\n" +
				"        , d.definition [COLUMN_DEFAULT]\n" +
				"        , cc.definition [COLUMN_EXPRESSION]\n" +
				"        , CASE WHEN c.is_identity = 1\n" +
				"               OR      c.is_computed = 1\n" +
				"               OR      t.system_type_id = 189 THEN 0\n" +
				"        ELSE 1 END [IS_WRITABLE]\n" +
				"FROM\n" +
				"        sys.objects o\n" +
				"JOIN\n" +
				"        sys.schemas s\n" +
				"ON\n" +
				"        s.schema_id = o.schema_id\n" +
				"JOIN\n" +
				"        sys.columns c\n" +
				"ON\n" +
				"        o.object_id = c.object_id\n" +
				"LEFT JOIN\n" +
				"        sys.types t\n" +
				"ON\n" +
				"        c.user_type_id = t.user_type_id\n" +
				"LEFT JOIN\n" +
				"        sys.types t_system\n" +
				"ON\n" +
				"        t.system_type_id = t_system.user_type_id\n" +
				"LEFT JOIN\n" +
				"        sys.default_constraints d\n" +
				"ON\n" +
				"        d.object_id = c.default_object_id\n" +
				"LEFT JOIN\n" +
				"        sys.computed_columns cc\n" +
				"ON\n" +
				"        c.object_id = cc.object_id\n" +
				"AND     c.column_id = cc.column_id\n" +
				"LEFT JOIN\n" +
				"        sys.extended_properties e\n" +
				"ON\n" +
				"        o.object_id = e.major_id\n" +
				"AND     c.column_id = e.minor_id\n" +
				"AND     e.class     = 1\n" +
				"AND     e.name      = 'MS_Description'\n" +
				"WHERE\n" +
				"        (\n" +
				"                s.name = @Owner\n" +
				"        OR     @Owner IS NULL) \n" +
				"AND (\n" +
				"o.name = @Table OR @Table IS NULL)");

				GKt prms = new GKt();
				prms.Add(new GKN("@Catalog", strCatalog));
				prms.Add(new GKN("@Owner", strOwner));
				prms.Add(new GKN("@Table", strTable));
				// The parameterised query goes into the same buffer that the EXEC path fills, so
				// the command at 216 runs whichever text was built.
				strColumnsSQL.iJ(Kdi.t(strQuery, prms));
			}

			KxF tdsData = new KxF(t, K, strColumnsSQL.ToString());
			vaG<GGH> coll = new vaG<GGH>();
			KWt oResult = tdsData.Bh();
			while (oResult.Ta()) {
				string strCatalogName = (string) oResult.C("TABLE_QUALIFIER");
				string strSchemaName = (string) oResult.C("TABLE_OWNER");
				string strTableName = (string) oResult.C("TABLE_NAME");
				string strColumnName = (string) oResult.C("COLUMN_NAME");
				// ORDINAL_POSITION counts from 1 and is stored as iOrdinal - 1, so position 1
				// becomes index 0.
				int iOrdinal = (int) oResult.C("ORDINAL_POSITION");
				bool bNullable = UK.Xd("YES", (string) oResult.C("IS_NULLABLE"));
				string strDbType = (string) oResult.C("TYPE_NAME");
				KtB meta = new KtB();
				meta.O("SystemDataType", strDbType);
				bool bIdentity = false;
				int iAutoInc = -1;
				// This is a linear search over all identity entries. iAutoInc tracks the position
				// so that rgAutoIncTables.Vc(iAutoInc) gives the "schema.table" of the same entry.
				// A column is an identity only when both its name and its table match under UK.Xd.
				using (Kts<KxW> en = rgAutoInc.v()) {
					while (en.MoveNext()) {
						iAutoInc++;
						if (UK.Xd(en.Current.o, strColumnName) && UK.Xd(rgAutoIncTables.Vc(iAutoInc), strSchemaName + "." + strTableName)) {
							bIdentity = true;
							break;
						}
					}
				}

				bool bDerived = false;
				// Read-only starts as the identity flag. On sp_columns_100, a computed column
				// (SS_IS_COMPUTED equal to 1 as a short) is marked both derived and read-only. On
				// the direct query, IS_WRITABLE equal to 0 decides read-only and replaces the
				// identity-based value. Plain sp_columns keeps identity only.
				bool bReadOnly = bIdentity;
				if (K.BK().djf && bNewStyle) {
					object o = oResult.C("SS_IS_COMPUTED");
					if (o != null && o is short) {
						bDerived = (short) o == 1;
						bReadOnly = bIdentity || bDerived;
					}
				} else if (K.BK().djf == false) {
					object o = oResult.C("IS_WRITABLE");
					if(o != null && o is int) {
						bReadOnly = ((int)o) == 0;
					}
				}

				// The default definition is stored in meta only when present, so its absence means
				// no DefaultValue entry.
				string strColumnDef = (string) oResult.C("COLUMN_DEF");
				if (strColumnDef != null) {
					meta.O("DefaultValue", strColumnDef);
				}

				// The type code comes from the type name through KxP.cq.I. A missing LENGTH
				// becomes 0 through the null check, and UK.Po also yields 0 for text that does not
				// parse. The "float" name with length 8 forces code 8.
				int iDataType = KxP.cq.I(strDbType);
				int iLength = oResult.C("LENGTH") != null ? UK.Po(oResult.C("LENGTH").ToString(), 0) : 0;
				if (UK.Xd("float", strDbType) && iLength == 8) iDataType = 8;

				int iPrecision = oResult.C("PRECISION") != null ? UK.Po(oResult.C("PRECISION").ToString(), 0) : 0;
				int scale = oResult.C("SCALE") != null ? UK.Po(oResult.C("SCALE").ToString(), 0) : 0;

				torvaLix prec;
				// UniqueIdentifier always gets length 16 with zero precision and scale, whatever
				// the record says.
				if (UK.Xd("UniqueIdentifier", strDbType)) {
					prec = this.GetPrecision(iDataType, 16, 0, 0);
				} else {
					if (bNewStyle) {
						// On sp_columns_100, a missing length or precision (read as 0) becomes
						// int.MaxValue before normalisation. For example, a null LENGTH gives 0
						// and then int.MaxValue.
						if (iLength == 0) iLength = int.MaxValue;
						if (iPrecision == 0) iPrecision = int.MaxValue;
					}

					prec = this.GetPrecision(iDataType, iLength, iPrecision, scale);
				}

				bool bPrimary = false;
				// rgIds already belongs to the resolved table, so the match is on column name
				// alone. The first KxY whose B equals the column name marks the column primary,
				// and its H is stored as PrimaryKeyName.
				foreach (KxY pkeys in rgIds) {
					if (UK.Xd(pkeys.B, strColumnName)) {
						bPrimary = true;
						meta.O("PrimaryKeyName", pkeys.H);
						break;
					}
				}

				// Collects the o value of every cached entry for this table whose x equals the
				// column name, separated by spaces. Entries are sorted by column, so the first
				// non-matching entry after a match ends the search. For example, entries for
				// columns A, B, B and C give "k1 k2" for column B and stop at C.
				KOO strKeyNamesBuf = new KOO();
				if (columnKeyNames != null) {
					string fq = GvH.j(strSchemaName, "\"", "\"") + "." + GvH.j(strTableName, "\"", "\"");
					vaG<KxB> keyNamesArr = columnKeyNames.ContainsKey(fq) ? columnKeyNames.E(fq) : null;
					if (keyNamesArr != null) {
						using (Kts<KxB> en = keyNamesArr.v()) {
							while (en.MoveNext()) {
								KxB kcattr = en.Current;
								// String.Equals is ordinal and case-sensitive here, unlike the
								// UK.Xd comparisons used elsewhere.
								if (strColumnName.Equals(kcattr.x)) {
									if (strKeyNamesBuf.I() > 0) {
										strKeyNamesBuf.iJ(" ");
									}
									strKeyNamesBuf.iJ(kcattr.o);
								} else {
									if (strKeyNamesBuf.I() > 0) break;
								}
							}
						}
					}
				}
				// For a synonym, the row reports the synonym's catalog, schema and name, while the
				// column data comes from the base table.
				if (table != null) {
					strCatalogName = table.W();
					strSchemaName = table.U();
					strTableName = table.O();
				}

				coll.Add(new GGH(iOrdinal - 1, strCatalogName, strSchemaName, strTableName, strColumnName, prec.f, prec.E, prec.C, prec.I,
					bDerived, false, false, bNullable, bReadOnly, bPrimary, bIdentity, strKeyNamesBuf.ToString(), null /* NonNativeTypeName */, meta));
			}
			oResult.q();

			/* Make sure the Types Match Up */
			vaG<Kxx> dmns = null;
			// Second pass over descriptors whose type code is -99. GetDomains runs at most once
			// per call, and only when such a descriptor exists. The first domain whose A(...)
			// returns a non-empty type name supplies the code. Precision is recomputed and the
			// entry is replaced in place through GGH.E, even when no domain matched and the code
			// stays -99.
			for (int i = 0; i < coll.Rl(); i++) {
				GGH md = coll.Vc(i);
				int iDataType = md.A();
				if (iDataType == -99) {
					if (dmns == null) {
						dmns = this.GetDomains(strCatalog, strOwner);
					}
					using (Kts<Kxx> en = dmns.v()) {
						while (en.MoveNext()) {
							string strType = en.Current.A(md.x(), md.p(), md.MV("SystemDataType"));
							if (!UK.Eq(strType)) {
								iDataType = KxP.cq.I(strType);
								break;
							}
						}
					}
					torvaLix prec = this.GetPrecision(iDataType, md.b(), md.E(), md.k());
					coll.A(i, GGH.E(md, md.I(), md.x(), md.p(), md.S(), md.FK(), md.G(), md.Fw(), prec.f, md.q(), prec.E, prec.C, prec.I, md.f(), md.W(), md.v(), md.uI(), md.uu(), md.ux(), md.uo(), md.up(), md.uN()));
				}
			}

			GGH[] rgRetVal = coll.S(typeof(GGH));
			return rgRetVal;
		}
		internal override GKm[] Ro(string strCatalog, string strOwner) {
			vzU strSQL = vzU.S("SELECT \n" +
				"    SPECIFIC_CATALOG,\n" +
				"    SPECIFIC_SCHEMA,\n" +
				"    SPECIFIC_NAME,\n" +
				"    ROUTINE_CATALOG,\n" +
				"    ROUTINE_SCHEMA,\n" +
				"    ROUTINE_NAME,\n" +
				"    ROUTINE_TYPE,\n" +
				"    CREATED,\n" +
				"    LAST_ALTERED\n" +
				"FROM\n" +
				"    INFORMATION_SCHEMA.ROUTINES\n" +
				"WHERE\n" +
				"    (SPECIFIC_CATALOG = @Catalog\n" +
				"        OR (@Catalog IS NULL))\n" +
				"        AND (SPECIFIC_SCHEMA = @Owner\n" +
				"        OR (@Owner IS NULL))\n" +
				"        AND (SPECIFIC_NAME = @Name OR (@Name IS NULL))\n" +
				"        AND (ROUTINE_TYPE = @Type OR (@Type IS NULL))\n" +
				"ORDER BY SPECIFIC_CATALOG , SPECIFIC_SCHEMA , SPECIFIC_NAME");

			GKt oParams = new GKt();
			oParams.Add(new GKN("@Catalog", strCatalog));
			oParams.Add(new GKN("@Owner", strOwner));
			oParams.Add(new GKN("@Name", null));
			oParams.Add(new GKN("@Type", "PROCEDURE"));

			KxF tdsData = new KxF(t, K, Kdi.t(strSQL, oParams));
			vaG<GKm> coll = new vaG<GKm>();
			KWt oResult = tdsData.Bh();
			while (oResult.Ta()) {
				GKm oModel = new GKm((string) oResult.C("ROUTINE_CATALOG"), (string) oResult.C("ROUTINE_SCHEMA"), (string) oResult.C("ROUTINE_NAME"), (string) oResult.C("ROUTINE_TYPE"), null, null);
				coll.Add(oModel);
			}
			oResult.q();
			GKm[] rgRetVal = coll.S(typeof(GKm));

			return rgRetVal;
		}
		/// <summary>
		/// Procedure parameters always come from sp_sproc_columns_100, whatever djf says. Its
		/// arguments are positional (name, owner, catalog, parameter), so the order in the EXEC
		/// text must not change.
		/// </summary>
		internal override GKJ[] wu(string strCatalog, string strOwner, string strProcedure) {
			/* Get list of columns for each */
			vzU strSQL = vzU.S("EXEC sp_sproc_columns_100 @Name, @Owner, @Catalog, @Parameter");

			GKt oParams = new GKt();
			oParams.Add(new GKN("@Catalog", strCatalog));
			oParams.Add(new GKN("@Owner", strOwner));
			oParams.Add(new GKN("@Name", strProcedure));
			oParams.Add(new GKN("@Parameter", null));
			KxF cmd = new KxF(t, K, Kdi.t(strSQL, oParams));

			KWt oResult = cmd.Bh();
			vaG<GKJ> rgRetVal = new vaG<GKJ>();
			string strName = null;
			// The procedure name as some records report it carries a ";1" suffix. For "MyProc",
			// strName becomes "MyProc;1", and any record whose PROCEDURE_NAME matches it reports
			// "MyProc" instead. With an empty name, strName stays null and names are left
			// unchanged.
			if (!UK.Eq(strProcedure) && !UK.cq(strProcedure, ";1", false)) {
				strName = strProcedure + ";1";
			}
			while (oResult.Ta()) {
				int iOrdinal = (int) oResult.C("ORDINAL_POSITION");
				string strCatalogName = (string) oResult.C("PROCEDURE_QUALIFIER");
				string strSchemaName = (string) oResult.C("PROCEDURE_OWNER");
				string strProcName = (string) oResult.C("PROCEDURE_NAME");
				if (UK.Xd(strName, strProcName)) {
					strProcName = strProcedure;
				}
				// COLUMN_TYPE and DATA_TYPE are read as short and widened to int, so a different
				// boxed type would fail the cast.
				int dir = (short) oResult.C("COLUMN_TYPE");
				string strParamName = (string) oResult.C("COLUMN_NAME");
				string strDataType = (string) oResult.C("TYPE_NAME");
				int iDataType = (short) oResult.C("DATA_TYPE");
				vaG<string> alNonNativeName = null ;
				// For DATA_TYPE -153, the reported type name is kept in alNonNativeName as a
				// USER_DEFINED_TYPE_NAME pair, and the name "table type" is used for the type
				// mapping.
				if (iDataType == -153) {
					alNonNativeName = new vaG<string>();
					alNonNativeName.Add("USER_DEFINED_TYPE_NAME");
					alNonNativeName.Add(strDataType);
					strDataType = "table type";
				}

				int dataType = KxP.cq.I(strDataType);
				// Length comes from CHAR_OCTET_LENGTH when present, otherwise from xx.v for the
				// type. Code 16 with length 0 becomes 0x7FFFFFFE (2147483646).
				int length = oResult.C("CHAR_OCTET_LENGTH") != null ? (int) oResult.C("CHAR_OCTET_LENGTH") : xx.v(dataType);
				if (dataType == 16 && length == 0) length = 0x7FFFFFFE;

				// rgLens starts from xx.H's defaults. Its entries 1 and 2 are overwritten by
				// PRECISION and SCALE only when those are present, because base.I marks absence.
				int[] rgLens = xx.H(dataType, "" + length, "" + xx.G(dataType));
				int precision = oResult.C("PRECISION") != null ? (int) qm.f.Xd(qm.f.Yl(oResult.C("PRECISION")), 0xB, 0) : base.I;
				if (precision != base.I) rgLens[1] = precision;

				int scale = oResult.C("SCALE") != null ? (int) qm.f.Xd(qm.f.Yl(oResult.C("SCALE")), 0xB, 0) : base.I;
				if (scale != base.I) rgLens[2] = scale;

				bool bNullable = true;
				bool bXPSpec = false;
				GKJ PromptArgument = new GKJ(iOrdinal - 1, KxP.cq.f(strCatalogName, strSchemaName, strProcName, strParamName), strCatalogName, strSchemaName, strProcName, strParamName, dir, dataType, length, rgLens[1], rgLens[2], bNullable, bXPSpec, strDataType, null, alNonNativeName);
				rgRetVal.Add(PromptArgument);
			}
			oResult.q();

			// Same domain pass as in wi: parameters with code -99 get their type from the first
			// matching domain, and all of them get recomputed precision.
			vaG<Kxx> dmns = null;
			for (int i = 0; i < rgRetVal.Rl(); i++) {
				GKJ md = rgRetVal.Vc(i);
				int iDataType = md.j();
				if (iDataType == -99) {
					if (dmns == null) {
						dmns = this.GetDomains(strCatalog, strOwner);
					}
					using (Kts<Kxx> en = dmns.v()) {
						while (en.MoveNext()) {
							string strType = en.Current.A(md.x(), md.W(), md.VE());
							if (!UK.Eq(strType)) {
								iDataType = KxP.cq.I(strType);
								break;
							}
						}
					}
					torvaLix prec = this.GetPrecision(iDataType, md.D(), md.p(), md.O());
					rgRetVal.A(i, GKJ.A(md, md.E(), md.A(), md.x(), md.W(), md.L(), md.n(), md.y(), md.b(), prec.f, prec.E, prec.C, prec.I, md.G(), md.z(), md.VE(), md.VA()));
				}
			}

			return rgRetVal.S(typeof(GKJ));
		}
		/// <summary>
		/// Reads index information through sp_statistics by column position. It returns an empty
		/// array when djf is false. The reader is closed in finally, so it is released even when
		/// reading throws.
		/// </summary>
		internal override GGB[] wo(string strSchema, string sOwner, string sTableName) {
			if (K.BK().djf == false) return new GGB[0] ;

			KOO strSQL = new KOO();
			f(strSQL, "[", "]", strSchema, "sp_statistics", new string[] { "table_name", sTableName, "table_owner", sOwner, "table_qualifier", strSchema });
			KxF tdsData = new KxF(t, K, strSQL.ToString());

			KWt oResult = null;
			vaG<GGB> coll = new vaG<GGB>();
			try {
				oResult = tdsData.Bh();
				string tmp_INDEX_NAME = null;
				string tmp_INDEX_ORD = null;
				while (oResult.Ta()) {
					tmp_INDEX_NAME = KxP.H(oResult.H(5));
					tmp_INDEX_ORD = KxP.H(oResult.H(7));
					// Records with an empty value at position 5 are skipped, so only records
					// naming an index become GGB entries.
					if (UK.Eq(tmp_INDEX_NAME) == false) {
						// Position 3 parsed as 0 (unparsable gives -1, which is not 0) sets that
						// flag. The position 7 ordinal is made zero-based, with a missing value
						// treated as 1 and giving 0.
						coll.Add(new GGB(KxP.H(oResult.H(0)), KxP.H(oResult.H(1)), KxP.H(oResult.H(2)), tmp_INDEX_NAME, KxP.H(oResult.H(8)), UK.Po(KxP.H(oResult.H(3)), -1) == 0, false, UK.Po(KxP.H(oResult.H(6)), 0), KxP.H(oResult.H(9)), UK.Po(tmp_INDEX_ORD, 1) - 1, null));
					}
				}
			} finally {
				if (oResult != null) oResult.q();
			}

			return coll.S(typeof(GGB));
		}
		/// <summary>
		/// Primary keys through sp_pkeys, read by position, with position 4 cast to short. It
		/// returns an empty array when djf is false.
		/// </summary>
		internal override GKl[] wJ(string strSchema, string sOwner, string sTableName) {
			if (K.BK().djf == false) return new GKl[0] ;

			KOO strSQL = new KOO();
			f(strSQL, "[", "]", strSchema, "sp_pkeys", new string[] { "table_name", sTableName, "table_owner", sOwner, "table_qualifier", strSchema });
			KxF cmd = new KxF(t, K, strSQL.ToString());

			KWt oResult = null;
			vaG<GKl> coll = new vaG<GKl>();
			try {
				oResult = cmd.Bh();
				while (oResult.Ta()) {
					coll.Add(new GKl((short) oResult.H(4), (string) oResult.H(5), (string) oResult.H(0), (string) oResult.H(1), (string) oResult.H(2), (string) oResult.H(3), null));
				}
			} finally {
				if (oResult != null) oResult.q();
			}

			return coll.S(typeof(GKl));
		}
		/// <summary>
		/// Foreign keys through sp_fkeys. An iPtn of 2 filters on the primary-key side, and any
		/// other value filters on the foreign-key side. The unused side's arguments stay null and
		/// are sent as NULL.
		/// </summary>
		internal override GGY[] Pu(string strSchema, string sOwner, string sTableName, int iPtn) {
			if (K.BK().djf == false) return new GGY[0] ;

			string PKTABLE_QUALIFIER = null;
			string PKTABLE_OWNER = null;
			string PKTABLE_NAME = null;
			string FKTABLE_QUALIFIER = null;
			string FTABLE_OWNER = null;
			string FTABLE_NAME = null;
			if (iPtn == 2) {
				PKTABLE_QUALIFIER = strSchema;
				PKTABLE_OWNER = sOwner;
				PKTABLE_NAME = sTableName;
			} else {
				FKTABLE_QUALIFIER = strSchema;
				FTABLE_OWNER = sOwner;
				FTABLE_NAME = sTableName;
			}

			KOO strSQL = new KOO() ;
			f(strSQL, "[", "]", strSchema, "sp_fkeys", new string[] { "pktable_qualifier", PKTABLE_QUALIFIER, "pktable_owner", PKTABLE_OWNER, "pktable_name", PKTABLE_NAME, "fktable_qualifier", FKTABLE_QUALIFIER, "fktable_owner", FTABLE_OWNER, "fktable_name", FTABLE_NAME });
			KxF cursor = new KxF(t, K, strSQL.ToString());

			KWt result = null;
			vaG<GGY> coll = new vaG<GGY>();
			try {
				result = cursor.Bh();
				while (result.Ta()) {
					// Positions 12 and 11 are passed in that order, reversed from the column
					// order. Position 13 is parsed with a default of 0.
					coll.Add(new GGY((short) result.H(8), KxP.H(result.H(0)), KxP.H(result.H(1)), KxP.H(result.H(2)), 
						KxP.H(result.H(3)), KxP.H(result.H(4)), KxP.H(result.H(5)), KxP.H(result.H(6)), KxP.H(result.H(7)), 
						KxP.H(result.H(12)), KxP.H(result.H(11)), UK.Po(KxP.H(result.H(13)), 0), null));
				}
			} finally {
				if (result != null) result.q();
			}
			return coll.S(typeof(GGY));
		}
		/// <summary>
		/// Lists tables. With djf set it uses sp_tables with a quoted list of types; otherwise it
		/// queries INFORMATION_SCHEMA.TABLES. A second query then adds synonyms when no type filter
		/// is given or SYNONYM is requested, and both results go into one array.
		/// </summary>
		internal override GKP[] PT(string strCatalog, string strSchema, string strTable, String[] rgTableType) {
			// Descriptions are loaded once and then reused by every later call; a later change to
			// uN is not picked up.
			if (K.BK().uN != null && K.BK().uN.Length > 0 && tableDescriptions == null) {
				tableDescriptions = this.GetTableDescriptions(K.BK().uN);
			}
			KOO strSQL = new KOO();
			if(K.BK().djf) {
				String strTableTypes;
				if(rgTableType == null || rgTableType.Length == 0) {
					strTableTypes = null;
				} else {
					// Each type is wrapped in single quotes, for example 'TABLE','VIEW'. The outer
					// N'...' quoting and escaping in f then passes this quoted list to sp_tables.
					// The buffer is cleared after use so the same one can hold the EXEC text.
					for (int i = 0; i < rgTableType.Length; i++) {
						if(i > 0) strSQL.iJ(",");
						strSQL.iJ("'").iJ(rgTableType[i]).iJ("'");
					}
					strTableTypes = strSQL.ToString();
				}
				strSQL.W(0);
				f(strSQL, "[", "]", strCatalog, "sp_tables", new string[] { "table_name", strTable, "table_owner", strSchema, "table_qualifier", strCatalog, "table_type", strTableTypes });
			} else {
				vzU strQuery = vzU.S("SELECT\n" +
				"        TABLE_CATALOG,\n" +
				"        TABLE_SCHEMA ,\n" +
				"        TABLE_NAME   ,\n" +
				"        TABLE_TYPE   ,\n" +
				"        ''   AS REMARK\n" +
				"FROM\n" +
				"        INFORMATION_SCHEMA.TABLES\n" +
				"WHERE\n" +
				"        (\n" +
				"                TABLE_CATALOG = @Catalog\n" +
				"        OR      (\n" +
				"                        @Catalog IS NULL))\n" +
				"AND     (\n" +
				"                TABLE_SCHEMA = @Owner\n" +
				"        OR      (\n" +
				"                        @Owner IS NULL))\n" +
				"AND     (\n" +
				"                TABLE_NAME = @Name\n" +
				"        OR      (\n" +
				"                        @Name IS NULL))\n" +
				"AND     (\n" +
				"                TABLE_TYPE = @TableType\n" +
				"        OR      (\n" +
				"                        @TableType IS NULL))");

				GKt oParams = new GKt();
				oParams.Add(new GKN("@Catalog", strCatalog));
				oParams.Add(new GKN("@Owner", strSchema));
				oParams.Add(new GKN("@Name", strTable));

				// The condition is true unless exactly one type is given. A null, empty or
				// multi-entry list therefore sends NULL and matches all types. For example,
				// {"VIEW"} filters on VIEW, {"TABLE"} filters on "BASE TABLE", and
				// {"TABLE","VIEW"} filters on nothing.
				if (!((rgTableType == null || rgTableType.Length < 2) && rgTableType != null && rgTableType.Length != 0)) {
					oParams.Add(new GKN("@TableType", null));
				} else if (UK.Xd("TABLE", rgTableType[0])) {
					oParams.Add(new GKN("@TableType", "BASE TABLE"));
				} else {
					oParams.Add(new GKN("@TableType", rgTableType[0]));
				}
				strSQL.iJ(Kdi.t(strQuery, oParams));
			}
			KxF tdsData = new KxF(t, K, strSQL.ToString());
			vaG<GKP> coll = new vaG<GKP>();
			KWt oResult = null;
			try {
				oResult = tdsData.Bh();
				while (oResult.Ta()) {
					string strCatalogName = AsString(oResult.H(0));
					string strSchemaName = AsString(oResult.H(1));
					string strTableName = AsString(oResult.H(2));
					string strTableType = AsString(oResult.H(3));
					string strComment = AsString(oResult.H(4));
					// A description is looked up only when the record has none, and only if the
					// cache was loaded.
					if(strComment == null && tableDescriptions != null) {
						strComment = FindTableDescription(strSchemaName, strTableName, strComment);
					}

					// When dja is false, "BASE TABLE" is reported as "TABLE", so results from both
					// paths use the same name.
					if(K.BK().dja == false) {
						if(UK.Xd("BASE TABLE", strTableType)) {
							strTableType = "TABLE";
						}
					}
					coll.Add(new GKP(strCatalogName, strSchemaName, strTableName, strTableType, null, strComment, false, null));
				}
			} finally {
				if (oResult != null) oResult.q();
			}
			// Synonyms are added when no filter is given or when any requested type equals SYNONYM
			// under UK.Xd. A request such as {"TABLE"} gets none.
			bool bAddSynonyms = ((rgTableType == null || rgTableType.Length == 0)?true:false);
			if (rgTableType != null && rgTableType.Length > 0) {
				for (int i = 0; i < rgTableType.Length; i++) {
					String strTestRqt = rgTableType[i];
					if (UK.Xd("SYNONYM", strTestRqt)) {
						bAddSynonyms = true;
						break;
					}
				}
			}
			if (bAddSynonyms) {
				// The synonym query runs on both paths and reports TABLE_TYPE as 'SYNONYMS'.
				// BASE_OBJECT_NAME travels as a name/value pair in alObjectNames, which is where
				// wi reads it back through MV.
				vzU strQuery = vzU.S("SELECT\n" +
					"        DB_NAME(parent_object_id) AS TABLE_CATALOG,\n" +
					"        schema_name(schema_id) AS TABLE_SCHEMA ,\n" +
					"        name AS TABLE_NAME   ,\n" +
					"        'SYNONYMS' as TABLE_TYPE   ,\n" +
					"        NULL   AS REMARK,\n" +
					"        base_object_name as BASE_OBJECT_NAME   \n" +
					"FROM\n" +
					"        sys.synonyms\n" +
					"WHERE\n" +
					"        (\n" +
					"                DB_NAME(parent_object_id) = @Catalog\n" +
					"        OR      (\n" +
					"                        @Catalog IS NULL))\n" +
					"AND     (\n" +
					"                schema_name(schema_id) = @Owner\n" +
					"        OR      (\n" +
					"                        @Owner IS NULL))\n" +
					"AND     (\n" +
					"                name = @Name\n" +
					"        OR      (\n" +
					"                        @Name IS NULL))\n");

				GKt oParams = new GKt();
				oParams.Add(new GKN("@Catalog", strCatalog));
				oParams.Add(new GKN("@Owner", strSchema));
				oParams.Add(new GKN("@Name", strTable));
				// The buffer is reused for the synonym query; the earlier reader was already
				// closed in the first finally.
				strSQL.W(0);
				strSQL.iJ(Kdi.t(strQuery, oParams));
				tdsData = new KxF(t, K, strSQL.ToString());
				try {
					oResult = tdsData.Bh();
					String baseObjectName = null;
					while (oResult.Ta()) {
						string strCatalogName = AsString(oResult.H(0));
						string strSchemaName = AsString(oResult.H(1));
						string strTableName = AsString(oResult.H(2));
						string strTableType = AsString(oResult.H(3));
						string strComment = AsString(oResult.H(4));
						baseObjectName = AsString(oResult.H(5));
						vaG<String> alObjectNames = new vaG<String>();
						alObjectNames.Add("BASE_OBJECT_NAME");
						alObjectNames.Add(baseObjectName);
						if(strComment == null && tableDescriptions != null) {
							strComment = FindTableDescription(strSchemaName, strTableName, strComment);
						}
						coll.Add(new GKP(strCatalogName, strSchemaName, strTableName, strTableType, null, strComment, false, alObjectNames));

					}
				} finally {
					if (oResult != null) oResult.q();
				}
			}
			GKP[] rgRetVal = coll.S(typeof(GKP));
			return rgRetVal;
		}
		/// <summary>
		/// Returns the description of the first cached entry whose schema and table equal the given
		/// names exactly, case included. Otherwise it returns strComment as passed, which is null
		/// at both call sites.
		/// </summary>
		private string FindTableDescription(string strSchemaName, string strTableName, string strComment) {
			using (Kts<KxC> en = tableDescriptions.v()) {
				while (en.MoveNext()) {
					KxC mapItem = en.Current;
					if(mapItem.I.Equals(strSchemaName) && mapItem.u.Equals(strTableName)) {
						return mapItem.x;
					}
				}
			}
			return strComment;
		}
		/// <summary>
		/// Converts any non-null column value to text, which lets non-string columns such as REMARK
		/// be read without a cast.
		/// </summary>
		private static string AsString(object value) {
			return value == null ? null : value.ToString();
		}
		internal override GKm[] wT(string strSchema, string sOwner, string sTableName) {
			vzU strSQL = vzU.S("SELECT \n    SPECIFIC_CATALOG,\n    SPECIFIC_SCHEMA,\n    SPECIFIC_NAME,\n    ROUTINE_CATALOG,\n    ROUTINE_SCHEMA,\n    ROUTINE_NAME,\n    ROUTINE_TYPE,\n    CREATED,\n    LAST_ALTERED\nFROM\n    INFORMATION_SCHEMA.ROUTINES\nWHERE\n    (SPECIFIC_CATALOG = @Catalog\n        OR (@Catalog IS NULL))\n        AND (SPECIFIC_SCHEMA = @Owner\n        OR (@Owner IS NULL))\n        AND (SPECIFIC_NAME = @Name OR (@Name IS NULL))\n        AND (ROUTINE_TYPE = @Type OR (@Type IS NULL))\nORDER BY SPECIFIC_CATALOG , SPECIFIC_SCHEMA , SPECIFIC_NAME");

			GKt oParams = new GKt();
			oParams.Add(new GKN("@Catalog", strSchema));
			oParams.Add(new GKN("@Owner", sOwner));
			oParams.Add(new GKN("@Name", null));
			oParams.Add(new GKN("@Type", "FUNCTION"));

			KxF tdsData = new KxF(t, K, Kdi.t(strSQL, oParams));
			vaG<GKm> coll = new vaG<GKm>();
			KWt oResult = null;
			try {
				oResult = tdsData.Bh();
				while (oResult.Ta()) {
					GKm oModel = new GKm((string) oResult.C("ROUTINE_CATALOG"), (string) oResult.C("ROUTINE_SCHEMA"), (string) oResult.C("ROUTINE_NAME"), (string) oResult.C("ROUTINE_TYPE"), null, null);
					coll.Add(oModel);
				}
			} finally {
				if (oResult != null) oResult.q();
			}

			return coll.S(typeof(GKm));
		}
		/// <summary>
		/// Function parameters from FunctionParametersQuery, which also returns the result row.
		/// Direction is 3 when IS_RESULT is YES, 1 for mode IN, and 0 otherwise, for example OUT or
		/// INOUT.
		/// </summary>
		internal override GKJ[] wB(string strCatalog, string strOwner, string strProcedure) {

			vzU strSQL = vzU.S(Kxi.FunctionParametersQuery);

			GKt oParams = new GKt();
			oParams.Add(new GKN("@Catalog", strCatalog));
			oParams.Add(new GKN("@Owner", strOwner));
			oParams.Add(new GKN("@Name", strProcedure));
			oParams.Add(new GKN("@Type", "FUNCTION"));
			KxF tdsData = new KxF(t, K, Kdi.t(strSQL, oParams));

			KWt oResult = null;
			vaG<GKJ> coll = new vaG<GKJ>();
			try {
				oResult = tdsData.Bh();
				while (oResult.Ta()) {
					int iOrdinal = (int)oResult.C("ORDINAL_POSITION");
					String qualifier = (string)oResult.C("CatalogName");
					String owner = (string)oResult.C("SchemaName");
					string strProcName = (string)oResult.C("FunctionName");
					string strParamName = (string)oResult.C("ParameterName");
					int dir = 0;
					if (UK.Xd((String) oResult.C("IS_RESULT"), "YES")) {
						dir = 3;
					} else if(UK.Xd((String) oResult.C("ParameterMode"), "IN")) {
						dir = 1;
					}
					string strDataType = (string)oResult.C("DataTypeName");
					int iDataType = KxP.cq.I(strDataType);
					int iLength = oResult.C("LENGTH") != null ? UK.Po(oResult.C("Length").ToString(), 0) : 0;
					// As in wi, the "float" name with length 8 forces code 8, and UniqueIdentifier
					// gets a fixed length of 16.
					if (UK.Xd("float", strDataType) && iLength == 8) iDataType = 8;

					int iPrecision = oResult.C("Precision") != null ? UK.Po(oResult.C("Precision").ToString(), 0) : 0;
					int iScale = oResult.C("Scale") != null ? UK.Po(oResult.C("Scale").ToString(), 0) : 0;
					torvaLix prec = null;
					if (UK.Xd("UniqueIdentifier", strDataType)) {
						prec = this.GetPrecision(iDataType, 16, 0, 0);
					} else {
						prec = this.GetPrecision(iDataType, iLength, iPrecision, iScale);
					}

					// IS_NULLABLE comes from sys.parameters.is_nullable, a bit column, and is read
					// as a boxed bool.
					bool bNullable = (bool) oResult.C("IS_NULLABLE");
					vaG<String> alNonNativeName = new vaG<String>();
					alNonNativeName.Add("SystemDataType");
					alNonNativeName.Add(strDataType);
					// The second argument is the zero-based ordinal as text, so ordinal 1 gives
					// "0", unlike wu, which builds it through KxP.cq.f.
					GKJ PromptArgument = new GKJ(iOrdinal - 1, "" + (iOrdinal - 1), qualifier, owner, strProcName, strParamName, dir, prec.f, prec.E, prec.C, prec.I, bNullable, false, strDataType, null, alNonNativeName);
					coll.Add(PromptArgument);
				}
			} finally {
				if(oResult != null) oResult.q();
			}

			// Same domain pass as wi and wu, using the original catalog and owner arguments.
			vaG<Kxx> dmns = null;
			for (int i = 0; i < coll.Rl(); i++) {
				GKJ md = coll.Vc(i);
				int iDataType = md.j();

				if (iDataType == -99) {
					if (dmns == null) {
						dmns = this.GetDomains(strCatalog, strOwner);
					}
					using (Kts<Kxx> en = dmns.v()) {
						while (en.MoveNext()) {
							string strType = en.Current.A(md.x(), md.W(), md.VE());
							if (!UK.Eq(strType)) {
								iDataType = KxP.cq.I(strType);
								break;
							}
						}
					}
					torvaLix prec = this.GetPrecision(iDataType, md.D(), md.p(), md.O());
					coll.A(i, GKJ.A(md, md.E(), md.A(), md.x(), md.W(), md.L(), md.n(), md.y(), md.b(), prec.f, prec.E, prec.C, prec.I, md.G(), md.z(), md.VE(), md.VA()));
				}
			}

			return coll.S(typeof(GKJ));
		}
		public static void f(KOO strSQL, string strOpenQuote, string strCloseQuote, string strCatalog, string strProcedure, string[] rgArgs) {
			strSQL.iJ("EXEC ");
			if (!UK.Eq(strCatalog)) {
				AppendQuoted(strSQL, strCatalog, strOpenQuote, strCloseQuote);
				strSQL.iJ(GHH.V);
			}
			strSQL.iJ("sys.").iJ(strProcedure);
			if (rgArgs != null && rgArgs.Length > 0) {
				int iCount = rgArgs.Length / 2;
				for (int i = 0; i < iCount; i++) {
					if (i > 0) strSQL.iJ(",");
					string strName = rgArgs[2 * i];
					string strValue = rgArgs[2 * i + 1];
					strSQL.iJ(" @").iJ(strName).iJ(" = ");
					if (strValue == null) {
						strSQL.iJ("NULL");
					} else {
						strSQL.iJ("N");
						// Values are written through GvH.W with a single quote as the delimiter
						// character; argument names are written as given.
						GvH.W(strSQL, strValue, new char[] { '\'' });
					}
				}
			}
		}
		/// <summary>
		/// Wraps the name in the given delimiters and doubles any closing character inside it. With
		/// "[", "a]b" becomes "[a]]b]"; with a double quote, x"y becomes "x""y". A null buffer or
		/// name writes nothing.
		/// </summary>
		private static void AppendQuoted(KOO strSQL, string strName, string strOpenQuote, string strCloseQuote) {
			if (strSQL == null || strName == null) return;

			strSQL.iJ(strOpenQuote);
			for (int i = 0; i < strName.Length; i++) {
				char ch = strName[i];
				if ((UK.Xd("[", strOpenQuote) && ch == ']') || (UK.Xd("\"", strOpenQuote) && ch == '"')) {
					strSQL.iJ(ch);
				}
				strSQL.iJ(ch);
			}
			strSQL.iJ(strCloseQuote);
		}
		/// <summary>
		/// strName must not be null, because its Length is read before AppendQuoted's null check.
		/// </summary>
		private static string QuoteName(string strName, string strOpenQuote, string strCloseQuote) {
			KOO strBuf = new KOO(strName.Length + 2);
			AppendQuoted(strBuf, strName, strOpenQuote, strCloseQuote);
			return strBuf.ToString();
		}
		/// <summary>
		/// Lists schema names of a database, prefixed with "[db]." when dbName is given, so "Sales"
		/// reads "[Sales].sys.schemas".
		/// </summary>
		internal override GKa[] ua(string dbName) {
			string strPrefix = "";
			if (UK.Eq(dbName) == false) strPrefix = QuoteName(dbName, "[", "]") + ".";

			KOO strSQL = new KOO();
			// With settings present and djb false, sys and INFORMATION_SCHEMA are excluded and the
			// inner join to sys.all_objects keeps only schemas owning at least one object. The
			// left join to descriptions does not remove rows, and DISTINCT collapses the
			// duplicates caused by the join. Otherwise every schema is listed.
			if (settings != null && !settings.djb) {
				strSQL.iJ("SELECT DISTINCT s.name FROM ");
				strSQL.iJ("(SELECT * FROM ").iJ(strPrefix + "sys.schemas x").iJ(" WHERE x.name NOT IN ('sys', 'INFORMATION_SCHEMA')) s ");
				strSQL.iJ("LEFT OUTER JOIN ").iJ(strPrefix + "sys.extended_properties ep ");
				strSQL.iJ("ON ep.class=3 AND ep.major_id=s.schema_id AND ep.minor_id=0 AND ep.name='MS_Description' ");
				strSQL.iJ("INNER JOIN ").iJ(strPrefix + "sys.all_objects o ").iJ("ON s.schema_id=o.schema_id");
			} else {
				strSQL.iJ("SELECT NAME FROM ").iJ(strPrefix + "sys.schemas");
			}
			KxF oStmt = new KxF(t, K, strSQL.ToString());

			vaG<GKa> alRslts = new vaG<GKa>();
			KWt oRslt = oStmt.Bh();
			while (oRslt.Ta()) {
				GKa oOwner = new GKa(dbName, (string) oRslt.H(0), null);
				alRslts.Add(oOwner);
			}
			oRslt.q();

			GKa[] rgRetVal = alRslts.S(typeof(GKa));
			return rgRetVal;
		}
		internal override Gvz[] BZ() {
			vzU strSQL1 = vzU.S("SELECT \n    name, database_id, create_date\nFROM\n    master.sys.databases\nWHERE\n    (name = @Name OR (@Name IS NULL))");
			GKt oParams = new GKt();
			oParams.Add(new GKN("@Name", null));
			KxF oStmt = new KxF(t, K, Kdi.t(strSQL1, oParams));

			vaG<string> alRslts = new vaG<string>();
			KWt oRslt = oStmt.Bh();
			while (oRslt.Ta()) {
				alRslts.Add((string) oRslt.H(0));
			}
			oRslt.q();

			Gvz[] rgRetVal = Gvz.f(alRslts.S(typeof(string)));
			return rgRetVal;
		}
		/// <summary>
		/// Builds one GKH per binding, using the array index as the ordinal. An exception from
		/// CreateField on any binding aborts the whole call.
		/// </summary>
		internal static GKH[] p(xJ oFactory, KsE[] rgBindings, KxE oSettings) {
			GKH[] rgFields = new GKH[rgBindings.Length];
			for (int i = 0; i < rgBindings.Length; i++) {
				rgFields[i] = CreateField(oFactory, i, rgBindings[i], oSettings);
			}
			return rgFields;
		}
		/// <summary>
		/// Turns one binding into a field descriptor. Name parts come from oBinding.t, or from
		/// oBinding.K when t is null or empty. With three or more parts, the first three are
		/// catalog, schema and table; two are schema and table; one is the table. Schema and table
		/// default to empty strings and catalog to null.
		/// </summary>
		private static GKH CreateField(xJ oFactory, int iOrdinal, KsE oBinding, KxE oSettings) {
			RHU mdata = oBinding.h;
			string strCatalog = null;
			string strSchema = "";
			string strTable = "";
			String strColumn = oBinding.g;
			string[] rgMDP = oBinding.t;
			if (rgMDP == null || rgMDP.Length == 0) rgMDP = oBinding.K;
			if (rgMDP != null) {
				if (rgMDP.Length >= 3) {
					strCatalog = rgMDP[0];
					strSchema = rgMDP[1];
					strTable = rgMDP[2];
				} else if (rgMDP.Length >= 2) {
					strSchema = rgMDP[0];
					strTable = rgMDP[1];
				} else if (rgMDP.Length >= 1) {
					strTable = rgMDP[0];
				}
			}
			int col = -99;
			int size = (int) mdata.o;
			int precision = mdata.V;
			int scale = mdata.dne;
			int width = size;
			bool bKey = false;
			bool bUnique = false;
			// Flags are single-bit tests: bit 16 and bit 8 of U give identity and hidden, bit 1 of
			// L gives nullable, and a cleared bit 8 of L means read-only.
			bool bIdentity = (16 & oBinding.U) > 0;
			bool bNullable = (1 & oBinding.L) > 0;
			bool bReadOnly = (8 & oBinding.L) <= 0;
			bool bHidden = (8 & oBinding.U) > 0;
			bool bLong = false;
			bool bSigned = false;
			string strNativeName = null;
			// Maps dnc to a type code with width, precision and scale adjustments, where -1 marks
			// a value that is not reported. Codes 31, 55 and 63 throw with named messages, and any
			// unlisted code throws with a message keyed by the number itself. col starts at -99
			// and stays there only in size-dependent cases with an unexpected size.
			switch (mdata.dnc) {
				case 31:
					throw new Exception(ErrorMessages.r("NULLTYPE"));
				case 50:
				case 104:
					col = 3;
					width = -1;
					precision = -1;
					break;
				case 48:
					col = 14;
					width = -1;
					precision = -1;
					bSigned = false;
					break;
				case 52:
					col = 10;
					width = -1;
					precision = -1;
					bSigned = true;
					break;
				case 56:
					col = 11;
					width = -1;
					precision = -1;
					bSigned = true;
					break;
				case 127:
					col = 12;
					width = -1;
					precision = -1;
					bSigned = true;
					break;
				case 55:
				case 63:
					throw new Exception(ErrorMessages.r("DECIMALTYPE"));
				case 59:
					col = 15;
					width = -1;
					precision = -1;
					bSigned = true;
					break;
				case 62:
					col = 8;
					width = -1;
					precision = -1;
					bSigned = true;
					break;
				case 122:
					col = 7;
					width = -1;
					precision = 10;
					scale = 4;
					bSigned = true;
					break;
				case 60:
					col = 7;
					width = -1;
					precision = 19;
					scale = 4;
					bSigned = true;
					break;
				case 58:
					col = 6;
					scale = 0;
					width = -1;
					break;
				case 61:
					col = 6;
					width = -1;
					scale = 3;
					break;
				case 36:
					col = 9;
					width = 16;
					break;
				case 38:
					// The code depends on size. For example, size 2 gives code 10 and is signed,
					// while a size outside 1, 2, 4 and 8 leaves col at -99.
					if (size == 4) {
						col = 11;
						bSigned = true;
					} else if (size == 2) {
						col = 10;
						bSigned = true;
					} else if (size == 1) {
						col = 14;
						bSigned = false;
					} else if (size == 8) {
						col = 12;
						bSigned = true;
					}
					width = -1;
					precision = -1;
					break;
				case 106:
				case 108:
					col = 7;
					bSigned = true;
					break;
				case 109:
					// Size 4 gives code 15 and size 8 gives code 8; any other size leaves -99.
					if (size == 4) {
						col = 15;
					} else if (size == 8) {
						col = 8;
					}
					width = -1;
					precision = -1;
					bSigned = true;
					break;
				case 110:
					col = 7;
					// Sizes other than 4 and 8 keep width equal to size and keep the precision and
					// scale from mdata.
					if (size == 4) {
						width = -1;
						precision = 10;
						scale = 4;
					} else if (size == 8) {
						width = -1;
						precision = 19;
						scale = 4;
					}
					bSigned = true;
					break;
				case 111:
					col = 6;
					strNativeName = "datetime";
					if (size == 4) {
						scale = 0;
					} else {
						scale = 3;
					}
					break;
				case 40:
					col = 5;
					break;
				case 41:
					col = 17;
					break;
				case 42:
					col = 6;
					strNativeName = "datetime2";
					break;
				case 43:
					col = 6;
					strNativeName = "datetimeoffset";
					break;
				case 35:
				case 39:
				case 47:
				case 99:
				case 167:
				case 175:
				case 231:
				case 239:
					col = 16;
					break;
				case 45:
				case 173:
					col = 1;
					break;
				case 98:
					col = 1;
					// oSettings is read only in this case, so it must be non-null whenever a
					// binding has code 98.
					if (oSettings.F) {
						col = 16;
					}
					break;
				case 37:
				case 165:
					col = 1;
					break;
				case 34:
					col = 1;
					break;
				case 240:
					col = 1;
					width = mdata.dnf.P;
					break;
				case 241:
					col = 16;
					width = int.MaxValue;
					break;
				default:
					throw new Exception(ErrorMessages.r(mdata.dnc.ToString()));
			}
			// IsUnsigned is the negation of bSigned, so cases that never set bSigned, such as the
			// string codes, report "true". NATIVE_TYPE_NAME is added only for 111, 42 and 43.
			vaG<String> alNonNative = new vaG<String>();
			alNonNative.Add("IsUnsigned");
			alNonNative.Add(bSigned ? "false" : "true");
			if (strNativeName != null) {
				alNonNative.Add("NATIVE_TYPE_NAME");
				alNonNative.Add(strNativeName);
			}
			torvaLix prec = oFactory.y(col, width, precision, scale);
			GKH fldDesc = new GKH(iOrdinal, strCatalog, strSchema, strTable, strTable, strColumn, strColumn, prec.f, 0, prec.E, prec.C, prec.I, bKey, bUnique, bIdentity, bNullable, bReadOnly, bHidden, bLong, "", null, alNonNative);
			return fldDesc;
		}

		/// <summary>
		/// Normalises length, precision and scale per type code before passing them to A.lo().y.
		/// For code 16, a positive precision becomes the length, and a zero length becomes
		/// int.MaxValue. For example, (16, 0, 0, 0) gives length int.MaxValue, and (16, 50, 100, 0)
		/// gives length 100. Codes 7 and 21 drop the length, 5 drops all three, and 6 and 17 drop
		/// length and precision.
		/// </summary>
		private torvaLix GetPrecision(int c, int d, int p, int s) {
			switch (c) {
				case 16:
					d = p > 0 ? p : d == 0 ? int.MaxValue : d;
					break;
				case 7:
				case 21:
					d = -1;
					break;
				case 5:
					d = -1;
					p = -1;
					s = -1;
					break;
				case 6:
				case 17:
					d = -1;
					p = -1;
					break;
			}
			torvaLix uml = A.lo().y(c, d, p, s);
			return uml;
		}
		/// <summary>
		/// Doubles single quotes so the value can sit inside a SQL string literal; O'Brien becomes
		/// O''Brien. Null stays null.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
		/// <summary>
		/// a holds the property names from K.BK().uT split on commas. mNames becomes a plain comma
		/// list for the CHARINDEX ordering, and iNames becomes a quoted list for the IN filter. For
		/// {"pk","alt"} they are "pk,alt" and "'pk','alt'". UK.KM puts them into {0} and {1}.
		/// </summary>
		private vaG<KxB> GetKeyNameAttributes(string[] a) {
			vaG<KxB> coll = new vaG<KxB>();
			KOO mNames = new KOO();
			KOO iNames = new KOO();
			for(int i = 0; i < a.Length; i++) {
				String name = EscapeLiteral(a[i]);
				if(i > 0) {
					iNames.iJ(",");
					mNames.iJ(",");
				}
				iNames.iJ("'").iJ(name).iJ("'") ;
				mNames.iJ(name);
			}
			// The names are escaped but not otherwise checked, because they are placed into the
			// SQL text rather than sent as parameters.
			KxF tdsData = new KxF(t, K, UK.KM(ColumnKeyNamesQuery, new string[] { mNames.ToString(), iNames.ToString() }));
			KWt result = tdsData.Bh();
			while(result.Ta()) {
				coll.Add(new KxB((string)result.H(0), (string)result.H(1), (string)result.H(2), (string)result.H(3)));
			}
			result.q();
			return coll;
		}
		/// <summary>
		/// The single property name is escaped and placed inside the quoted '{0}' of
		/// TableDescriptionQuery.
		/// </summary>
		private vaG<KxC> GetTableDescriptions(String iNamesArray) {
			vaG<KxC> coll = new vaG<KxC>() ;
			KxF tdsData = new KxF(t, K, UK.KN(TableDescriptionQuery, EscapeLiteral(iNamesArray)));
			KWt result = tdsData.Bh();
			while(result.Ta()) {
				coll.Add(new KxC((string)result.H(0), (string)result.H(1), (string)result.H(2)));
			}
			result.q();
			return coll;
		}
		private vaG<Kxx> GetDomains(string strCatalog, string strOwner) {
			vzU strSQL = vzU.S("SELECT DOMAIN_CATALOG, DOMAIN_SCHEMA, DOMAIN_NAME, DATA_TYPE\n" + "FROM INFORMATION_SCHEMA.DOMAINS\n" + "WHERE ((DOMAIN_SCHEMA = @table_owner) OR (@table_owner IS NULL))\n" + "AND ((DOMAIN_CATALOG = @table_qualifier) OR (@table_qualifier IS NULL))\n" + "AND ((DOMAIN_NAME = @column_name) OR (@column_name IS NULL))");
			GKt psParams = new GKt();
			psParams.Add(new GKN("@table_owner", strOwner));
			psParams.Add(new GKN("@table_qualifier", strCatalog));
			psParams.Add(new GKN("@column_name", null));
			KxF tdsData = new KxF(t, K, Kdi.t(strSQL, psParams));

			KWt oResult = tdsData.Bh();
			vaG<Kxx> coll = new vaG<Kxx>();
			while (oResult.Ta()) {
				coll.Add(Kxx.f(oResult));
			}
			oResult.q();

			return coll;
		}

		/* PRIVATE VARIABLES */
		private static readonly string FunctionParametersQuery = "SELECT \n" +
				"    r.ROUTINE_CATALOG AS CatalogName, \n" +
				"    r.ROUTINE_SCHEMA AS SchemaName,\n" +
				"    r.ROUTINE_NAME AS FunctionName,\n" +
				"    r.ROUTINE_TYPE,\n" +
				"    r.DATA_TYPE AS ReturnType,\n" +
				"    ip.ORDINAL_POSITION AS ORDINAL_POSITION,\n" +
				"    ip.PARAMETER_NAME AS ParameterName,\n" +
				"    ip.DATA_TYPE AS DataTypeName,\n" +
				"    ip.CHARACTER_MAXIMUM_LENGTH AS Length,\n" +
				"    ip.NUMERIC_PRECISION AS Precision,\n" +
				"    ip.NUMERIC_SCALE AS Scale,\n" +
				"    ip.PARAMETER_MODE AS ParameterMode,\n" +
				"    p.is_nullable as IS_NULLABLE,\n" +
				"    ip.IS_RESULT as IS_RESULT\n" +
				"FROM \n" +
				"    INFORMATION_SCHEMA.ROUTINES r\n" +
				"LEFT JOIN \n" +
				"    INFORMATION_SCHEMA.PARAMETERS ip\n" +
				"    ON r.SPECIFIC_NAME = ip.SPECIFIC_NAME\n" +
				"    AND r.SPECIFIC_SCHEMA = ip.SPECIFIC_SCHEMA\n" +
				"LEFT JOIN \n" +
				"    sys.objects o ON r.ROUTINE_NAME = o.name AND r.ROUTINE_SCHEMA = SCHEMA_NAME(o.schema_id)\n" +
				"LEFT JOIN \n" +
				"    sys.parameters p ON o.object_id = p.object_id AND p.parameter_id = ip.ORDINAL_POSITION\n" +
				"WHERE \n" +
				"       (r.ROUTINE_CATALOG = @Catalog\n" +
				"        OR (@Catalog IS NULL))\n" +
				"        AND (r.ROUTINE_SCHEMA = @Owner\n" +
				"        OR (@Owner IS NULL))\n" +
				"        AND (r.ROUTINE_NAME = @Name OR (@Name IS NULL))\n" +
				"        AND (r.ROUTINE_TYPE = @Type OR (@Type IS NULL))\n" +
				"ORDER BY \n" +
				"    r.ROUTINE_NAME, ip.ORDINAL_POSITION;";

		/// <summary>
		/// PropertyIndex is the position of ",name," inside ",{0},", so entries sort by the order
		/// of the configured names. With "pk,alt", "pk" gives 1 and "alt" gives 4, so pk comes
		/// first for each column.
		/// </summary>
		private static readonly string ColumnKeyNamesQuery = "SELECT\n" +
				"        SCHEMA_NAME(o.schema_id)                              AS SchemaName       ,\n" +
				"        o.name                                                AS TableName,\n" +
				"        c.name                                                AS ColumnName,\n" +
				"        e.value                                               AS ColumnDescription,\n" +
				"        CHARINDEX(',' + RTRIM(e.name) + ',', ',{0},')         AS PropertyIndex\n" +
				"FROM\n" +
				"        sys.extended_properties e\n" +
				"INNER JOIN\n" +
				"        sys.all_columns c\n" +
				"ON\n" +
				"        e.major_id = c.object_id\n" +
				"AND     e.minor_id = c.column_id\n" +
				"INNER JOIN\n" +
				"        sys.objects o\n" +
				"ON\n" +
				"        c.object_id = o.object_id\n" +
				"WHERE e.name in ({1}) \n" + "ORDER BY SchemaName, TableName, ColumnName, PropertyIndex";

		/// <summary>
		/// e.minor_id = 0 keeps object-level properties only, so column descriptions are excluded.
		/// {0} sits inside quotes, which is why the caller escapes it.
		/// </summary>
		private static readonly string TableDescriptionQuery = "SELECT\n" +
				"        SCHEMA_NAME(o.schema_id) AS SchemaName,\n" +
				"\t\to.name                   AS TableName,\n" +
				"        e.value                  AS TableDescription\n" +
				"\n" +
				"FROM\n" +
				"        sys.extended_properties e\n" +
				"INNER JOIN\n" +
				"        sys.objects o\n" +
				"ON\n" +
				"        e.major_id = o.object_id WHERE e.minor_id = 0 AND e.name = '{0}'";
	}
}

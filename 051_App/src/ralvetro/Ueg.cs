/*
 * Adapts the generic driver base Una to a source whose metadata sits in system tables:
 * sys_catalogs, sys_schemas, sys_tables, sys_tabletypes and SYS_SQLINFO. On jf the base setup runs
 * first. Capabilities are then read from SYS_SQLINFO into dnx, and table and view type names from
 * sys_tabletypes into two fields that yB uses to split its queries; jy clears those fields.
 * Result-column metadata is built from the reader's schema table, temp-table helpers create, sync
 * and merge a table copy through generated SQL, and upserts become parameterized UPSERT INTO
 * commands aligned with an output DataTable.
 */
using System;
using System.Data;
using System.Data.Common;

using CTools;

namespace ralvetro {
	internal class Ueg : Una, UnT {
	
		/// <summary>
		/// Type names whose sys_tabletypes TYPE is TABLE; set by loadTableTypes only when at least
		/// one table or view type was found, otherwise left null, and reset to null by jy.
		/// </summary>
		private string[] tableTypeNames;
		/// <summary>
		/// Type names whose sys_tabletypes TYPE is VIEW; assigned together with tableTypeNames, so
		/// it can be an empty array when only table types exist, which makes the view query in yB
		/// return nothing.
		/// </summary>
		private string[] viewTypeNames;
		
		/**
		 * Create a new Ueg.
		 */
		public Ueg(Upa driverConfigurationInformation) : base(driverConfigurationInformation) { }

		/// <summary>
		/// Order matters: the base setup runs first, because loadCapabilities and loadTableTypes
		/// both query through this.h.
		/// </summary>
		protected internal override void jf(bool keepConnectionIfOpened) {
			base.jf(keepConnectionIfOpened);
			// Starts from the object jd() returns, so the f flag set there is kept alongside the
			// values read from SYS_SQLINFO.
			this.dnx = this.loadCapabilities(this.jd());
			this.loadTableTypes(); 
		}

		public override void jy() {
			base.jy();
		
			// With both arrays null again, a later yB call without types runs only the table
			// query, unfiltered.
			this.viewTypeNames = null;
			this.tableTypeNames = null;
		}

		public override Ukh jd() {
			Ukh result = base.jd();
			result.f = true;
			return result;
		}

		public override fYX[] dE() {
			this.yn();
			// Column aliases rename the system-table fields to TABLE_CATALOG so NA can read them
			// under that name.
			fYX[] result = this.NA(this.h("SELECT CatalogName as TABLE_CATALOG FROM sys_catalogs", null));
			return result;
		}

		public override fzU[] jI(string catalog) {
			this.yn();
			// The catalog argument is not put into the SQL; every schema row is fetched and handed
			// to U together with it.
			fzU[] result = this.U(this.h("SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas", null), catalog);
			return result;
		}

		public override fYU[] lj(string pCatalog, string pSchema, string pTable) {
			this.yn();
			this.D(UnV.CB("Invoking getColumns({0}, {1}, {2})", new string[] { pCatalog, pSchema, pTable }), Una.V);
			fYU[] results = this.Y(pCatalog, pSchema, pTable);
			return results;
		}

		public override fzh[] yB(string pCatalog, string pSchema, string pTable, string[] pTypes) {
			// The type list is formatted only when the configured Verbosity passes the check
			// against Una.V; for types ["TABLE","VIEW"] it logs "{TABLE, VIEW}", and for null or
			// empty types an empty string.
			if (UnV.pm(UnV.Qn(Una.V), this.dny.NE("Verbosity"))) {
				mXR typesSB = new mXR();
				if ((pTypes != null) && (pTypes.Length > 0)) {
					typesSB.fV("{").fV(pTypes[0]);
					for (int i = 1; i < pTypes.Length; i++) {
						typesSB.fV(", ").fV(pTypes[i]);
					}
					typesSB.fV("}");
				}
				this.D(UnV.CB("Invoking getTables({0}, {1}, {2})", new string[] { pCatalog, pSchema, typesSB.ToString() }), Una.V);
			}

			mXR qb = new mXR();
			fYz sqlArgs = new fYz();

			// Each non-null argument adds one condition; the first one opens the clause with WHERE
			// and later ones join with AND. With catalog null, schema "s" and table "t" the suffix
			// is " WHERE  SchemaName = @schema AND  TableName = @table" with two bound arguments.
			if (pCatalog != null) {
				if (qb.G() == 0) {
					qb.fV(" WHERE ");
				}
				qb.fV(" CatalogName = @catalog");
				sqlArgs.Add(new fYY("catalog", pCatalog));
			}

			if (pSchema != null) {
				if (qb.G() == 0) {
					qb.fV(" WHERE ");
				} else {
					qb.fV(" AND ");
				}
				qb.fV(" SchemaName = @schema");
				sqlArgs.Add(new fYY("schema", pSchema));
			}

			if (pTable != null) {
				if (qb.G() == 0) {
					qb.fV(" WHERE ");
				} else {
					qb.fV(" AND ");
				}
				qb.fV(" TableName = @table");
				sqlArgs.Add(new fYY("table", pTable));
			}

			// With no types given, tables and views are queried separately using the names read
			// from sys_tabletypes. When those arrays are null, readTables applies no type filter,
			// so the view query is skipped to avoid listing every table twice.
			if ( pTypes == null ) {
				// The same SQL and arguments run twice, once filtered by table type names and once
				// by view type names, and v combines the two arrays.
				fzh[] tables = this.queryTables("SELECT * FROM sys_tables " + qb, this.tableTypeNames, sqlArgs);
				fzh[] views = (this.tableTypeNames == null && this.viewTypeNames == null) ? new fzh[0]
					: this.queryTables("SELECT * FROM sys_tables " + qb, this.viewTypeNames, sqlArgs);
				return this.v(tables, views);
			} else {
				// Caller-given types skip the sys_tabletypes names entirely; readTables keeps only
				// rows whose TableType matches one of them.
				return this.queryTables("SELECT * FROM sys_tables " + qb, pTypes, sqlArgs);
			}
		}					

		public override fYj[] lN(string pCatalog, string pSchema, string pTable) {
			this.yn();
			this.D(UnV.CB("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { pCatalog, pSchema, pTable }), Una.V);
			fYj[] results = this.UX(pCatalog, pSchema, pTable);
			return results;
		}

		public override fYI[] yo(string pCatalog, string pSchema, string pTable, int pKeyseq) {
			this.yn();
			this.D(UnV.CB("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { pCatalog, pSchema, pTable, pKeyseq.ToString() }), Una.V);
			fYI[] results = this.i(pCatalog, pSchema, pTable, pKeyseq);
			return results;
		}

		protected internal override string jV() {
			// A non-empty providername property overrides the fixed default name; the same value
			// prefixes the messages of exceptions raised through Ukw.i in this class.
			return ((this.dny != null) && UnV.QF(this.dny.NE("providername")) == false) ? this.dny.NE("providername") : "EvdeFenDriver";  
		}

		protected internal override string jH(wez<string, string> attributes) {
			// Always yields null for any attribute set.
			string result = null;
			return result;
		}

		protected internal override UnY lQ(string pconnectionUrl, string pusername, wez<string, string> pconnectionProperties) {
			// The connection object is built from the URL string alone.
			UnY conn = UnY.X(pconnectionUrl);
			
			return conn;
		}

		protected internal override Uez jB() {
			Uez metaData = new Uez(this, true, true);
			return metaData;
		}

		/// <summary>
		/// UcV values go through Una.Do with the field d; every other value takes the base
		/// conversion unchanged.
		/// </summary>
		protected internal override object lH(object pValue, int pDataType, int pSqlDataType) {
			object normalValue;

			if (pValue is UcV) {
				normalValue = Una.Do((UcV)pValue, d);
			} else {
				normalValue = base.lH(pValue, pDataType, pSqlDataType);
			}

			return normalValue;
		}

		/// <summary>
		/// Builds one fYB per reader column from the matching row of GetSchemaTable, so rows and
		/// columns must line up by index.
		/// </summary>
		protected internal override fQU<fYB> Tk(IDataReader rs, fkk sqlQuery) {
			System.Data.DataTable schemaTable = rs.GetSchemaTable();
			int colCount = rs.FieldCount;

			fQU<fYB> resultColumns = new fQU<fYB>();
			for (int colNum = 0; colNum < colCount; colNum++) {
				int  iCol        = colNum;
				DataRow schemaRow = schemaTable.Rows[iCol];

				string catalogName = null;
				// BaseCatalogName is read inside a try because the schema table may lack that
				// column; a failure just leaves the catalog null.
				try {
					catalogName = schemaRow["BaseCatalogName"] as string;
				} catch (Exception) {}

				string schemaName  =     schemaRow["BaseSchemaName"]  as string;
				string tableName   = null;
				string tableAlias  = null;

				// The parsed query's table list is used only when gI().J() equals the reader's
				// column count; otherwise, or when Dv finds nothing, the base table name from the
				// schema row is used and doubles as the alias.
				if ((sqlQuery != null) && (sqlQuery.gI() != null) && (sqlQuery.gI().J() == colCount)) {
					fBk uqt = Una.Dv(sqlQuery, colNum);
					if ( uqt != null ) {
						tableName = uqt.n();
						tableAlias = uqt.J();
					}
				}

				if (tableName == null) {
					try {
						tableName = schemaRow["BaseTableName"] as string;
					} catch {
						try {
							tableName = schemaRow["TableName"] as string;
						} catch {}
					}
					tableAlias = tableName;
				}

				string columnName  =     schemaRow["ColumnName"]  as string;
				bool isKey = false;
				// IsKey is read only when the schema table has that column; isKey also sets the
				// default for IsNullable below, so a key column counts as non-nullable unless the
				// row says otherwise.
				isKey = (schemaTable.Columns.IndexOf("IsKey") > -1) ? Una.Dh(schemaRow["IsKey"], false) : false;
				
				// The type code starts at 16 and stays there when both DataType and DataTypeName
				// are DBNull; a named type is mapped through jm, and otherwise CompactDataType is
				// parsed with 16 as the fallback.
				int    jdbcDataType = 16;
				if (System.DBNull.Value.Equals(schemaRow["DataType"])) {
					if (System.DBNull.Value.Equals(schemaRow["DataTypeName"])) {
						jdbcDataType = 16;
					} else {
						jdbcDataType = this.jm ((string)schemaRow["DataTypeName"]);
					}
				} else {
					jdbcDataType = UnV.pT ((string) schemaRow ["CompactDataType"], 16);
				}
				string  dataType     = fhQ.oH (jdbcDataType);
				// Code 9 is labelled "UUID", matching the type entry jk adds when the source lists
				// a UUID type.
				if (jdbcDataType == 9) {
					dataType = "UUID";
				}

				// Attributes are stored as a flat name, value pair list: "SystemDataType" followed
				// by the resolved type name.
				fQU<string> colAttributes = new fQU<string>();
				colAttributes.Add("SystemDataType");
				colAttributes.Add(dataType);

				// Each optional schema column (Ordinal, ColumnSize, NumericPrecision,
				// NumericScale, IsNullable, IsReadOnly, IsAutoIncrement) is checked with IndexOf
				// before reading, falling back to the loop index, 0 or false; the column name
				// fills two positions.
				resultColumns.Add(new fYB (
					(schemaTable.Columns.IndexOf("Ordinal") > -1) ? Una.DC(schemaRow["Ordinal"], iCol) : iCol
				   ,catalogName
				   ,schemaName
				   ,tableName
				   ,tableAlias
				   ,columnName
				   ,columnName
				   ,jdbcDataType
				   ,0
				   ,(schemaTable.Columns.IndexOf("ColumnSize") > -1) ? Una.DC(schemaRow["ColumnSize"], 0) : 0
				   ,(schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? Una.DC(schemaRow["NumericPrecision"], 0) : 0
				   ,(schemaTable.Columns.IndexOf("NumericScale") > -1) ? Una.DC(schemaRow["NumericScale"], 0) : 0
				   ,false
				   ,false
				   ,false
				   ,(schemaTable.Columns.IndexOf("IsNullable") > -1) ? Una.Dh(schemaRow["IsNullable"], !isKey) : !isKey
				   ,(schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? Una.Dh(schemaRow["IsReadOnly"], false) : false
				   ,isKey
				   ,(schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? Una.Dh(schemaRow["IsAutoIncrement"], false) : false
				   ,null
				   ,null
				   ,colAttributes
				));
			}
			
			fQU<fYB> result = resultColumns;
			return result;
		}

		public override wme lo(UoD qt, fBk pTableName, wmo pRBD) {
			// All adjustments are made on rbd, the object pRBD.W() returns, and k is later taken
			// from pRBD itself.
			wmo rbd = pRBD.W();
			
			if (rbd.M(1)) {
                if (rbd.n(1)) {
                    // When capability check W(6) fails, setting P to 0 turns off the rename backup
                    // manager and a message is logged.
                    if ( (rbd.P != 0) && !W(6) ) {
                        rbd.P = 0;
                        this.n(Una.m, "[" + this.jj() + "|Q-Id]\t[SQL |Cache ] ", "The 'RENAME BACKUP MANAGER' is disabled, because it requires drop table and rename table capabilities.", new string[0]);
                    }
                }
                if (rbd.n(32)) {
                    // Clears only bit 32 of Q, leaving the other flags as they were.
                    rbd.Q &= ~32;
                    this.n(Una.m, "[" + this.jj() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", new string[0]);
                }
			}
			
			// For u above 1, W(7) gates the rows backup manager the same way, and k is kept only
			// when jd() reports U; otherwise it becomes 0.
			if (rbd.u > 1) {
				if (rbd.M(2)) {
					if ( (rbd.G(1)) && (rbd.P != 0) && !W(7) ) {
						rbd.P = 0;
						this.n(Una.m, "[" + this.jj() + "|Q-Id]\t[SQL |Cache ] ", "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new string[0]);
					}
				}
				
				if (jd().U) {
					rbd.k = pRBD.k;
				} else {
					rbd.k = 0;
				}
			}
			
			wme sqlStatements = base.lo(qt, pTableName, rbd);
			return sqlStatements;
		}

		// syncWithTempTable
		public override void lw(fBk sourceTable, fBk pTempTableName, wmo pRBD) {
			fYU[] columns = this.lj(sourceTable.U(), sourceTable.Y(), sourceTable.n());
			
			// The value of faq is passed to buildSyncUpdateQuery as the key column name joining
			// the two tables.
			string sourceQuote  = pRBD.faq;
			// Both names are resolved with this.k through Una.Dm and then formatted by NP before
			// being concatenated into SQL.
			string tempTable    = NP (Una.Dm(pTempTableName, this.k));
			string originalTable = NP (Una.Dm(sourceTable, this.k));

			string updateQuery = this.buildSyncUpdateQuery( tempTable, originalTable, sourceQuote );
			this.a ( new fzV ( new fBf ( updateQuery, null, (fTh)0x1F ), 1 ), null, 0);
			// The insert of all original rows runs only when pRBD.M(4) is false; the update always
			// runs first, so existing rows are closed before new copies arrive.
			if (!pRBD.M(4)) {
				string insertQuery = this.buildSyncInsertQuery( tempTable, originalTable );
				this.a ( new fzV ( new fBf ( insertQuery, null, (fTh)0x1F ), 1 ), null, 0);
			}
		}
		
		/// <summary>
		/// Closes active temp rows whose key still exists in the original, setting _cdatasync_end
		/// to the original's _cdatasync_start. With temp T, original O and key id the WHERE part is
		/// "T._cdatasync_active = true AND T.id = ( SELECT id FROM O WHERE O.id = T.id)".
		/// </summary>
		private string buildSyncUpdateQuery(string tempTable, string originalTable, string primaryKey) {
			return 
			 "UPDATE " + tempTable + 
			 " SET _cdatasync_active = false, _cdatasync_end = ( SELECT _cdatasync_start FROM " + originalTable + 
							 " WHERE " + originalTable + "." + primaryKey + " = " + tempTable + "." + primaryKey + ") " +
			 "WHERE " + tempTable + "._cdatasync_active = true AND " +
				tempTable + "." + primaryKey + 
				" = ( SELECT " + primaryKey + 
					" FROM " + originalTable +  
					" WHERE " + originalTable + "." + primaryKey + " = " + tempTable + "." + primaryKey + ")";
		}

		private string buildSyncInsertQuery(string tempTable, string originalTable) {
			// SELECT * relies on the temp table having the original's columns in the same order,
			// as yf creates it from the original's column list.
			return "INSERT INTO " + tempTable + " SELECT * FROM " + originalTable;
		}

		// createTempFromOriginal
		public override fBk yf(fBk sourceTable, fBk pTempTableName, bool dropIfExists, wmo pRBD) {
			// Each name part goes through NN before use, and this normalized name is what gets
			// dropped, created and returned.
			fBk tempTableName = new fBk(NN(pTempTableName.U()), NN(pTempTableName.Y()), NN(pTempTableName.n()));

			if (dropIfExists) {
				string tempTableFullName = tempTableName.p();
				string dropTableSQL = UnV.CL("DROP TABLE IF EXISTS {0}", tempTableFullName);
				fBf sqlCredentials = new fBf(dropTableSQL, null, (fTh)0x1F);
				// A failed drop is only logged, so creation is still attempted afterwards.
				try {
					this.a ( new fzV(sqlCredentials, 1), null, 0);
				} catch (Exception pSqlException) {
					this.n(Una.m, "Unable to drop the temp table[{0}], error: {1}", new string[] { tempTableFullName, UnV.wA(pSqlException) });
				}
			}

			try {
				// Missing names or an empty column list throw inside the try, so they reach the
				// caller wrapped by Ukw.i just like a failure in UeQ.M.
				if (sourceTable == null || UnV.QF(sourceTable.n()) == true || tempTableName == null || UnV.QF(tempTableName.n()) == true) {
					throw new Exception("Lack of the original table name or temp table name.");
				}
				
				fYU[] columns = this.lj(sourceTable.U(), sourceTable.Y(), sourceTable.n());
				if ( columns == null || columns.Length < 1 ) {
					throw new Exception("Lack of the column information.");
				}
				
				UeQ.M( (UnR)this, tempTableName, columns, null, null, pRBD);
			}
			catch (Exception pSqlException) {
				throw Ukw.i(this.jV(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { tempTableName == null ? "" : tempTableName.p(), UnV.wA(pSqlException) });
			}

			return tempTableName;
		}
		
		public override void lk(fBk sourceTable, fBk pTargetTableName, wmo pRBD) {
			fYU[] sourceTableColumns = null;
			Exception exSourceTable = null;

			// Both names are required; the error message uses "UNKNOWN" for each table since
			// neither can be reported reliably.
			if (sourceTable == null || UnV.QF(sourceTable.n()) == true || pTargetTableName == null || UnV.QF(pTargetTableName.n()) == true) {
				throw Ukw.i(this.jV(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required." });
			}

			// Built from pTargetTableName with NN applied to each part; it is the destination of
			// the merge.
			fBk sourceTableName = new fBk(NN(pTargetTableName.U()), NN(pTargetTableName.Y()), NN(pTargetTableName.n()));

			try {
				sourceTableColumns = this.lj(sourceTable.U(), sourceTable.Y(), sourceTable.n());
			} catch (Exception exTable) {
				exSourceTable = exTable;
			} finally {
				// The check runs in finally, so a failed column lookup and an empty result both
				// end in the same wrapped exception, carrying the captured error text when there
				// was one.
				if (sourceTableColumns == null || sourceTableColumns.Length < 1) {
					string errorMessage = "Failed to retrieve the source table schema";
					throw Ukw.i(this.jV(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { sourceTable.p(), NP(sourceTableName), exSourceTable == null ? errorMessage : UnV.wA(exSourceTable) });
				}
			}

			try {
				// Merges sourceTable into sourceTableName using the source columns read above; any
				// failure is rewrapped with both table names.
				UeQ.F(this, sourceTable, sourceTableColumns, sourceTableName, pRBD);
			} catch (Exception pSqlException) {
				throw Ukw.i(this.jV(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { sourceTable.p(), NP(sourceTableName), UnV.wA(pSqlException) });
			}
		}

		protected internal override wzz jk() {
			wzz schemaTypes = base.jk();
			DataTable dtDataTypes;
			try {
				// If the provider cannot return its DATATYPES collection, the base type list is
				// returned without additions.
				dtDataTypes = dos.GetSchema("DATATYPES") as DataTable;
			} catch (Exception) {
				return schemaTypes;
			}
			
			fQU<string> typeNames = new fQU<string>();
			if (dtDataTypes != null) {
				for (int rowIndex = 0; rowIndex < dtDataTypes.Rows.Count; rowIndex++) {
					// The first item of each row is upper-cased, so the UUID check below matches
					// regardless of the case the provider uses.
					typeNames.Add(((string)dtDataTypes.Rows[rowIndex].ItemArray[0]).ToUpper());
				}
			}
			
			if (typeNames.Contains("UUID")) {
				UkU uuidType = new UkU();
				uuidType.E = "UUID";
				// Type code 9 matches the code Tk labels "UUID" for result columns.
				uuidType.q = 9;
				uuidType.L = 16;
				uuidType.w = "UUID";
				uuidType.Q = null;
				uuidType.d = "UUID";
				uuidType.X = false;
				uuidType.U = false;
				uuidType.dsk = null;
				uuidType.dsl = null;
				schemaTypes.Add(uuidType);
			}
			return schemaTypes;
		}

		public override DbCommand yr(fBk pTargetTableName, fYU[] pColumns, int[] pTargetIndexes, out DataTable outputDataTable) {
			fkc fkc = this.doq;

			mXR sqlColumns = new mXR();
			mXR sqlValues = new mXR();
			// Columns with target index -1 are skipped. Placeholder and parameter numbers follow
			// the loop position rather than a compacted count, so with indexes [0,-1,2] the SQL
			// gets @p1 and @p3 and the command gets parameters p1 and p3.
			for (int colIndex = 0; colIndex < pColumns.Length; colIndex++ ) {
				if (pTargetIndexes [colIndex] == -1)
					continue;
				fYU fycolumn = pColumns[pTargetIndexes[colIndex]];
				if (sqlColumns.G() > 0) {
					sqlColumns.fV(",");
					sqlValues.fV(",");
				}

				sqlColumns.fV(fkc.R(fycolumn.p()));
				sqlValues.fV(new fTw( "@p" + (colIndex + 1)).F(fkc) );
			}
			string localTableName = NP(pTargetTableName);

			string upsertStatement = "UPSERT INTO " + localTableName + " ("+ sqlColumns.ToString() + ") VALUES ("+ sqlValues.ToString() +")";
			
			fkc fkc2 = this.jH();
			DbCommand dbCommand = this.yF().CreateCommand();
			dbCommand.CommandText = upsertStatement;
			dbCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
			outputDataTable = new DataTable();
			// pTargetIndexes must be at least as long as pColumns; this loop repeats the skip rule
			// of the first so parameters and outputDataTable columns appear in the same order as
			// the SQL column list.
			for (int j = 0; j < pColumns.Length; j++) {
				if (pTargetIndexes [j] == -1)
					continue;
				var fycolumn = pColumns[pTargetIndexes[j]];
			   
				DbParameter parameter = dbCommand.CreateParameter();
				parameter.SourceColumn = fycolumn.p();
				parameter.ParameterName = "p" + (j+1);
				dbCommand.Parameters.Add(parameter);
				// Each output column is typed object and named like the parameter's SourceColumn,
				// so rows added through TH map onto the parameters by name.
				outputDataTable.Columns.Add(new DataColumn(fycolumn.p(), typeof(object)));
			}
			
			return dbCommand;
		}

		public override void TH(DataTable pTable, object[] pObjects) {
			// The values must follow the column order of the DataTable built by yr.
			pTable.Rows.Add(pObjects);
		}

		protected internal override UnT jg() {
			string verboseProperty = this.dny.NE("Verbosity");
			// The default from Una.w is kept when Verbosity is empty or fails to parse; a parse
			// failure raising Ucw is swallowed.
			int verbose = Una.w;
            if (UnV.QF(verboseProperty) == false) {
                try {
                    verbose = UnV.pT(verboseProperty, verbose);
                } catch (Ucw) {
                }
			}

            UnT l = new UeX(this, this.dny.AB(), verbose, this.getQueryMode());
            return l;
		}

		private void loadTableTypes() {
			Ukl rs = null;

			try {
				// Each row pairs a type NAME with its TYPE; only TYPE values matching TABLE or
				// VIEW through UnV.pm are used, and other rows are ignored.
				rs = this.h("SELECT * FROM sys_tabletypes", new fYz());
				wzz tableTypes = new wzz();
				wzz viewTypes = new wzz();
				while (rs.q()) {
					string name = rs.U("NAME");
					string type = rs.U("TYPE");
					if (UnV.pm("TABLE", type)) {
						tableTypes.Add(name);
					} else if (UnV.pm("VIEW", type)) {
						viewTypes.Add(name);
					}
				}
				// When no table or view types are found, both fields keep their previous values,
				// so yB falls back to its unfiltered table query if they were null.
				if (tableTypes.U() > 0 || viewTypes.U() > 0) {
					this.tableTypeNames = (string[])tableTypes.ToArray(typeof(string));
					this.viewTypeNames = (string[])viewTypes.ToArray(typeof(string));
				}
			} catch (Exception sqlException) {
				this.n(Una.m, "Unable to get the tabletypes from the evdefen driver. Error: {0}", new string[] { sqlException.Message });
			} finally {
				try {
					if (rs != null) {
						rs.M();
					}
				} catch (Exception) {
				}
			}
		}

		private int getQueryMode() {
			// Precedence: flag 16 gives mode 1 even when flag 8 is also set, flag 8 alone gives 2,
			// and neither gives 3.
			int queryMode = 3;
            if (this.S(16)) {
				queryMode = 1;
			} else if (this.S(8)) {
				queryMode = 2;
			}
			return queryMode;
		}

		private Ukh loadCapabilities(Ukh _cp) {
			Ukl rs = null;

			string primaryKeyProperties = "";
			try {
				// Each row is a NAME and VALUE pair; rows with a null value are skipped, and names
				// not listed below are ignored.
				rs = this.h("SELECT * FROM SYS_SQLINFO", new fYz());
				while (rs.q()) { 
					string name = rs.U("NAME");
					string val  = rs.U("VALUE");
					if (val == null) {
						continue;                
					}
					if (UnV.pm("support_transaction", name)) {
						// Yes-or-no entries compare against "YES", while merge_always and
						// checkcache_use_parentid compare against "true"; list entries are split
						// on commas with UnV.KV.
						_cp.U = UnV.pm(val, "YES");
					} else if (UnV.pm("sql_cap", name)) {
						_cp.dsr = UnV.KV(val, true, ',');
					} else if (UnV.pm("merge_always", name)) {
						_cp.m = UnV.pm(val, "true");
					} else if (UnV.pm("supports_multiple_catalogs", name)) {
						_cp.V = UnV.pm(val, "YES");
					} else if (UnV.pm("supports_multiple_schemas", name)) {
						_cp.D = UnV.pm(val, "YES");
					} else if (UnV.pm("replication_skip_tables", name)) {
						_cp.dst = UnV.KV(val, true, ',');
					} else if (UnV.pm("replication_min_date_query", name)) {
						_cp.dsu = val;
					} else if (UnV.pm("replication_min_function", name)) {
						_cp.dsw = val;
					} else if (UnV.pm("replication_start_date", name)) {
						_cp.dsy = val;
					} else if (UnV.pm("replication_max_date_query", name)) {
						_cp.dsv = val;
					} else if (UnV.pm("replication_max_function", name)) {
						_cp.dsx = val;
					} else if (UnV.pm("ignore_intervals_on_initial_replicate", name)) {
						_cp.dsz = UnV.KV(val, true, ',');
					} else if (UnV.pm("checkcache_use_parentid", name)) {
						_cp.h = UnV.pm(val, "true");
					} else if (UnV.pm("replication_timecheck_columns", name)) {
						_cp.dta = UnV.KV(val, true, ',');
					} else if (UnV.pm("key_properties", name)) {
						primaryKeyProperties = val;
					}
				}
			} catch (Exception sqlException) {
				this.n(Una.m, "Unable to get the capabilities from the evdefen driver. Error: {0}", new string[] { sqlException.Message });
			} finally {
				try {
					if (rs != null) {
						rs.M();
					}
				} catch (Exception) {
                    
				}
			}

			// Runs even after a failure; with no key_properties row the empty string yields an
			// empty array from splitList.
			_cp.dss = this.splitList(primaryKeyProperties);
			// Set unconditionally, whether or not SYS_SQLINFO could be read.
			_cp.w = true;
			return _cp;
		}

		private string[] splitList(string catalogsAsString) {
			string[] catalogs = UnV.Ky(UnV.QQ(catalogsAsString), true, ",");
            // Never returns null: a null or empty split result becomes an empty array.
            string[] result = (catalogs == null || catalogs.Length == 0) ? new string[0] : catalogs;
            return result;
		}

		/// <summary>
		/// Unlike the loaders, query errors propagate to the caller; the retriever is still closed
		/// in finally.
		/// </summary>
		private fzh[] queryTables(string pSql, string[] pTempTableTypes, fYz pSqlArgs) {
			Ukl dataRetriever = null;

			try {
				dataRetriever = this.h(pSql, pSqlArgs);
				fzh[] tables = this.readTables(dataRetriever, pTempTableTypes);
				this.D("Success getTables. tableCount:" + tables.Length, Una.V);
				return tables;
			} finally {
				if (dataRetriever != null) dataRetriever.M();
			}
		}
		
		private fzh[] readTables(Ukl pDataRetriever, string[] pTypes) {
			fQU<fzh> tempTables = new fQU<fzh>();
			if (pDataRetriever != null) {
				// Any result column other than the five standard ones is kept as an extra
				// attribute for every table row.
				fQU<string> realColumns = pDataRetriever.R();
				fQU<string> nonStdAttributeCols = new fQU<string>();
				if (realColumns != null) {
					for (int colIndex = 0; colIndex < realColumns.gc(); colIndex++) {
						string attributeName = realColumns.Ql(colIndex);
						if (UnV.pm("CatalogName",     attributeName) ||
							UnV.pm("SchemaName",      attributeName) ||
							UnV.pm("TableName",       attributeName) ||
							UnV.pm("TableType",       attributeName) ||
							UnV.pm("Description",     attributeName))
							continue;
						nonStdAttributeCols.Add (attributeName);
					}
				}

				while (pDataRetriever.q()) {
					string catalogName = pDataRetriever.U("CatalogName", "");
					string schemaName = pDataRetriever.U("SchemaName", "");
					string tableName = pDataRetriever.U("TableName", "");
					string tableType = pDataRetriever.U("TableType", "");
					string tableDescription     = pDataRetriever.U("Description", "");
					// A null type list keeps every row, while an empty one keeps none, because no
					// TableType can match.
					if (pTypes != null) {
						bool isRequestedType = false;
						for (int i = 0; i < pTypes.Length; i++) {
							if ( UnV.pm(tableType, pTypes[i]) ) {
								isRequestedType = true;
								break;
							}
						}
						if (!isRequestedType) {
							continue;
						}
					}

					fQU<string> tableAttributes = null;
					// Extra attributes form a flat list alternating column name and value, for
					// example ["Owner","x","Rows","5"]; with no extra columns the list stays null.
					if (nonStdAttributeCols.gc() > 0) {
						tableAttributes = new fQU<string>();

						for (int attributeIndex = 0; attributeIndex < nonStdAttributeCols.gc(); attributeIndex++) {
							tableAttributes.Add(nonStdAttributeCols.Ql(attributeIndex));
							tableAttributes.Add(pDataRetriever.U(nonStdAttributeCols.Ql(attributeIndex)));
						}
					}

					tempTables.Add ((new fzh (catalogName, schemaName, tableName, tableType, null, tableDescription, false, tableAttributes)));
				}
			}

			// Returns an empty array when the retriever is null or no row passes the type filter.
			fzh[] tablesArray = tempTables.v(typeof(fzh));
			return tablesArray;
		}
	}	
}

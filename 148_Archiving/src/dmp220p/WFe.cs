/*
 * Implements a MySQL data context. It opens and tests connections from property settings, and runs
 * transaction and session statements. It answers metadata requests by querying INFORMATION_SCHEMA,
 * and it executes statements, procedure calls, prepared statements and batches. Public operations
 * work through the shared connection D: le() creates it via E and lO() closes it, and most methods
 * first reject a null D and then call EnsureOpen. A statement comes from lQ(lmx) and runs through
 * lW, which rewrites NativeQuery selects, arms a timeout, binds parameters and picks a path by
 * statement kind. Batches are queued by lg, run by hh, and read back by flat index with hC and hu.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Threading;

namespace dmp220p {
	/// <summary>
	/// Holds the shared connection, the connection properties and the batch queue. Every
	/// INFORMATION_SCHEMA reader opened here is closed in a finally block.
	/// </summary>
	internal class WFe : FW, Fg, dr {
		// MySQL column type codes
		private const int MySqlTypeDecimal = 0;
		private const int MySqlTypeTiny = 1;
		private const int MySqlTypeShort = 2;
		private const int MySqlTypeLong = 3;
		private const int MySqlTypeFloat = 4;
		private const int MySqlTypeDouble = 5;
		private const int MySqlTypeTimestamp = 7;
		private const int MySqlTypeLongLong = 8;
		private const int MySqlTypeInt24 = 9;
		private const int MySqlTypeDate = 10;
		private const int MySqlTypeTime = 11;
		private const int MySqlTypeDateTime = 12;
		private const int MySqlTypeYear = 13;
		private const int MySqlTypeNewDate = 14;
		private const int MySqlTypeBit = 16;
		private const int MySqlTypeTimestamp2 = 17;
		private const int MySqlTypeDateTime2 = 18;
		private const int MySqlTypeTime2 = 19;
		private const int MySqlTypeJson = 245;
		private const int MySqlTypeNewDecimal = 246;
		private const int MySqlTypeEnum = 247;
		private const int MySqlTypeSet = 248;
		private const int MySqlTypeTinyBlob = 249;
		private const int MySqlTypeMediumBlob = 250;
		private const int MySqlTypeLongBlob = 251;
		private const int MySqlTypeBlob = 252;
		private const int MySqlTypeVarString = 253;
		private const int MySqlTypeString = 254;
		private const int MySqlTypeGeometry = 255;

		// Driver data type codes
		private const int DataTypeBinary = 1;
		private const int DataTypeByte = 2;
		private const int DataTypeBoolean = 3;
		private const int DataTypeDate = 5;
		private const int DataTypeDateTime = 6;
		private const int DataTypeDecimal = 7;
		private const int DataTypeDouble = 8;
		private const int DataTypeInt16 = 10;
		private const int DataTypeInt32 = 11;
		private const int DataTypeInt64 = 12;
		private const int DataTypeObject = 13;
		private const int DataTypeFloat = 15;
		private const int DataTypeString = 16;
		private const int DataTypeTime = 17;

		// Procedure parameter modes
		private const int ParamModeIn = 1;
		private const int ParamModeInOut = 2;
		private const int ParamModeOut = 4;
		private const int ParamModeReturn = 5;

		/// <summary>
		/// Connection shared by the operations here. It is null until le() succeeds, and it is
		/// reset to null by lO() or by a failed le(). Statements created by lQ(lmx) may run on a
		/// separate dedicated connection instead.
		/// </summary>
		protected internal WFa D = null;

		/// <summary>
		/// Connection properties given to the constructor. Settings such as authscheme,
		/// QueryPassthrough and AllowUserVariables are read from here, and they are passed to WFx.b
		/// to decide whether owners go in the catalog or the schema position.
		/// </summary>
		private Jr props = null;

		/// <summary>
		/// Queued batch groups in the order they were added. Consecutive lg calls with identical
		/// SQL text share the last group. lg creates the list on first use, and hh treats null as
		/// an empty queue.
		/// </summary>
		private laK<WFh> batches = null;
		/// <summary>
		/// Total number of parameter sets added across all groups. It sizes the array hh returns
		/// and bounds the indexes hC and hu accept. Only hl() resets it.
		/// </summary>
		private int batchCount = 0;

		/// <summary>
		/// Foreign key SELECT template with {0} and {1} slots, which B fills with the schema and
		/// table conditions. This form joins TABLE_CONSTRAINTS and also fetches a PK_NAME.
		/// </summary>
		private string foreignKeyQuery = null;
		/// <summary>
		/// Alternative template without the TABLE_CONSTRAINTS join. PK_NAME is always NULL here,
		/// and foreign key rows are recognized only by a non-null REFERENCED_COLUMN_NAME.
		/// </summary>
		private string foreignKeyQueryLegacy = null;

		/// <summary>
		/// Both foreign key templates are built immediately, so B can run as soon as a connection
		/// is open.
		/// </summary>
		public WFe(Jr properties) {
			props = properties;

			R();
		}

		/// <summary>
		/// Rebuilds both templates from the current props. When WFx.b(props) is true, the table
		/// schema goes in the *_SCHEM columns and the *_CAT columns become NULL; otherwise it is
		/// the reverse. This matches how every other metadata method here places the owner. The
		/// choice is baked into the strings, so call R() again if that setting changes.
		/// </summary>
		public void R() {
			foreignKeyQuery = "SELECT "
				+ (WFx.b(props) ? "NULL" : "A.REFERENCED_TABLE_SCHEMA") + " AS PKTABLE_CAT, "
				+ (WFx.b(props) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL") + " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, "
				+ (WFx.b(props) ? "NULL" : "A.TABLE_SCHEMA") + " AS FKTABLE_CAT, "
				+ (WFx.b(props) ? "A.TABLE_SCHEMA" : "NULL") + " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, "
				+ "(SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = A.REFERENCED_TABLE_SCHEMA AND TABLE_NAME = A.REFERENCED_TABLE_NAME AND CONSTRAINT_TYPE IN ('UNIQUE', 'PRIMARY KEY') LIMIT 1) AS PK_NAME, "
				+ "A.ORDINAL_POSITION AS KEY_SEQ FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS B USING (TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_NAME) "
				+ "WHERE B.CONSTRAINT_TYPE = 'FOREIGN KEY' AND {0} AND {1}";

			foreignKeyQueryLegacy = "SELECT "
				+ (WFx.b(props) ? "NULL" : "A.REFERENCED_TABLE_SCHEMA") + " AS PKTABLE_CAT, "
				+ (WFx.b(props) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL") + " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, "
				+ (WFx.b(props) ? "NULL" : "A.TABLE_SCHEMA") + " AS FKTABLE_CAT, "
				+ (WFx.b(props) ? "A.TABLE_SCHEMA" : "NULL") + " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, "
				+ "NULL AS PK_NAME, A.ORDINAL_POSITION AS KEY_SEQ FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A WHERE A.REFERENCED_COLUMN_NAME IS NOT NULL AND {0} AND {1}";
		}

		/// <summary>
		/// Reads the session autocommit flag. It returns true only when the first column of the
		/// first row converts to 1, and false when no row comes back. Errors are rewrapped as uI
		/// under DataContext, and the reader is closed in every case.
		/// </summary>
		public bool lI() {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);
			WFg reader = null;

			try {
				WFF command = new WFF("SELECT @@session.autocommit", 1, D);

				reader = command.v();
				if (reader.WO()) {
					return (((int) reader.lQ(0, 11)) == 1);
				} else {
					return false;
				}
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		/// <summary>
		/// The statement text is chosen from the bool alone, so only autocommit=1 or autocommit=0
		/// is ever sent on the shared connection.
		/// </summary>
		public void lz(bool autoCommit) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			try {
				WFF command = new WFF("SET autocommit=" + (autoCommit ? "1" : "0"), 1, D);

				command.A();
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		public void lN() {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			try {
				// Starts a transaction on D. lm() and lQ() end it with COMMIT or ROLLBACK on the
				// same connection. MySQL transactions are per connection, so statements run on a
				// dedicated connection from lQ(lmx) are outside it.
				WFF command = new WFF("BEGIN", 1, D);

				command.A();
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		public void lm() {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			try {
				WFF command = new WFF("COMMIT", 1, D);

				command.A();
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		public void lQ() {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			try {
				WFF command = new WFF("ROLLBACK", 1, D);

				command.A();
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		public int lr() {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			int level = -1;

			return level;
		}

		/// <summary>
		/// Maps an IsolationLevel value to the MySQL keyword and sets it for the session.
		/// Unspecified is treated like RepeatableRead. Any other value, such as Chaos or Snapshot,
		/// throws before anything is sent.
		/// </summary>
		public void hS(int level) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			String strLevel;

			switch (level) {
				case (int) IsolationLevel.ReadUncommitted:
					strLevel = "READ UNCOMMITTED";
					break;

				case (int) IsolationLevel.ReadCommitted:
					strLevel = "READ COMMITTED";
					break;

				case (int) IsolationLevel.Unspecified:
				case (int) IsolationLevel.RepeatableRead:
					strLevel = "REPEATABLE READ";
					break;

				case (int) IsolationLevel.Serializable:
					strLevel = "SERIALIZABLE";
					break;

				default:
					throw new uI("DataContext", mu.n("Feature is not supported.", new object[] { "" }));
			}

			try {
				WFF command = new WFF("SET SESSION TRANSACTION ISOLATION LEVEL " + strLevel, 1, D);

				command.A();
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		public void lp() {
		}

		/// <summary>
		/// Lists catalogs. If no connection is open and authscheme is one of the three Azure
		/// schemes, the access token is checked with Bd.Qf. When that check holds, initiateoauth
		/// OFF gives an empty list and any other value throws. Every other no-connection case
		/// throws. Databases are returned as catalogs only when WFx.b(props) is false, and
		/// lm(string) returns them as schemas in the opposite case, so each database appears in
		/// exactly one of the two lists.
		/// </summary>
		public lNJ[] ld() {
			if (D == null) {
				String authC = props.Wr("authscheme");
				if (Bd.hy(authC, "AzureAD") || Bd.hy(authC, "AzurePassword") || Bd.hy(authC, "AzureMSI")) {
					String oauthC = props.Wr("initiateoauth");
					String oauthA = props.Wr("oauthaccesstoken");
					if (Bd.Qf(oauthA)) {
						if (Bd.hy(oauthC, "OFF")) {
							return new lNJ[0];
						} else {
							throw new uI("DataContext", "The token for Azure doesn't exists.");
						}
					}
				}
				throw new uI("DataContext", "The connection is not open.");
			}
			EnsureOpen(D);
			bool inA = WFx.b(props);
			if (inA) {
				return new lNJ[0];
			} else {
				return ListDatabases();
			}
		}

		/// <summary>
		/// Counterpart of ld(). When WFx.b(props) is true, each database becomes an lmK in the
		/// schema position with a null catalog; otherwise the result is empty.
		/// </summary>
		public lmK[] lm(string catalog) {
			if (D == null) {
				String authC = props.Wr("authscheme");
				if (Bd.hy(authC, "AzureAD") || Bd.hy(authC, "AzurePassword") || Bd.hy(authC, "AzureMSI")) {
					String oauthC = props.Wr("initiateoauth");
					String oauthA = props.Wr("oauthaccesstoken");
					if (Bd.Qf(oauthA)) {
						if (Bd.hy(oauthC, "OFF")) {
							return new lmK[0];
						} else {
							throw new uI("DataContext", "The token for Azure doesn't exists.");
						}
					}
				}
				throw new uI("DataContext", "The connection is not open.");
			}
			EnsureOpen(D);
			laK<lmK> l = new laK<lmK>();
			bool inA = WFx.b(props);
			if (inA) {
				lNJ[] databases = ListDatabases();
				for (int i = 0; i < databases.Length; i++) {
					lNJ database = databases[i];
					l.Add(new lmK(null, database.R(), null));
				}
				return l.s(typeof(lmK));
			} else {
				return new lmK[0];
			}
		}

		/// <summary>
		/// Collects table metadata for each requested type. TABLE and SYSTEM VIEW go to H with that
		/// type, VIEW goes to i, and any other type name adds nothing. A null or empty type list
		/// means TABLE and VIEW.
		/// </summary>
		public lmO[] g(string catalog, string schema, string table, string[] tableTypes) {
			if (tableTypes == null || tableTypes.Length < 1) {
				tableTypes = new string[] { "TABLE", "VIEW" };
			}
			lae l = new lae();
			foreach (string str in tableTypes) {
				if (Bd.hy("TABLE", str)) {
					l.X(H(catalog, schema, table, "TABLE"));
				} else if (Bd.hy("VIEW", str)) {
					l.X(i(catalog, schema, table));
				} else if (Bd.hy("SYSTEM VIEW", str)) {
					l.X(H(catalog, schema, table, "SYSTEM VIEW"));
				}
			}
			return l.v();
		}

		/// <summary>
		/// Lists base or system-versioned tables, or system views, from INFORMATION_SCHEMA.TABLES.
		/// The database filter is schema or catalog according to WFx.b(props), and D.M() is used
		/// when that value is null.
		/// </summary>
		public lmO[] H(string catalog, string schema, string table, string type) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);
			string curDb = WFx.b(props) ? schema : catalog;
			if (curDb == null) {
				curDb = D.M();
			}

			string typeC = null;
			if (Bd.hy("TABLE", type)) {
				typeC = "(TABLE_TYPE='BASE TABLE' OR TABLE_TYPE='SYSTEM VERSIONED')";
			} else if (Bd.hy("SYSTEM VIEW", type)) {
				typeC = "TABLE_TYPE='SYSTEM VIEW'";
			}
			htg sql = new htg();
			sql.It("SELECT TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, TABLE_COMMENT AS `remarks` FROM INFORMATION_SCHEMA.TABLES");
			if (!Bd.Qf(typeC)) {
				sql.It(" WHERE " + typeC);
			}
			if (!Bd.Qf(curDb)) {
				sql.It(" AND TABLE_SCHEMA = " + L(curDb, "'") + " ");
			}
			// These are positions in the SELECT above: 0 is catalog, 1 schema, 2 name and 3
			// remarks. Index 0 is never read.
			int schemaIndex = 1, nameIndex = 2, remarksIndex = 3;
			WFF command = new WFF(sql.ToString(), 1, D);
			WFg reader = null;
			try {
				reader = command.v();
				laK<lmO> l = new laK<lmO>();
				while (reader.WO()) {
					// The database name read back goes in the schema or the catalog slot by the
					// same WFx.b(props) test that chose curDb, so a returned owner can be passed
					// straight back in.
					String owner = (String) reader.lQ(schemaIndex, 16);
					String tableCatalog = null;
					String tableSchema = null;
					if (WFx.b(props)) {
						tableSchema = owner;
					} else {
						tableCatalog = owner;
					}
					String name = (String) reader.lQ(nameIndex, 16);
					String remarks = (String) reader.lQ(remarksIndex, 16);
					lmO info = new lmO(tableCatalog, tableSchema, name, "TABLE", null, remarks, false, null);
					l.Add(info);
				}
				return l.s(typeof(lmO));
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		/// <summary>
		/// Lists views from INFORMATION_SCHEMA.VIEWS, optionally limited to one database.
		/// IS_UPDATABLE and the definition are selected, but only the schema and name reach the
		/// result.
		/// </summary>
		public lmO[] i(String catalog, String schema, string table) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);
			string curDb = WFx.b(props) ? schema : catalog;
			if (curDb == null) {
				curDb = D.M();
			}

			htg sql = new htg();
			sql.It("select TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, IS_UPDATABLE, VIEW_DEFINITION AS definition FROM INFORMATION_SCHEMA.VIEWS");
			if (!Bd.Qf(curDb)) {
				sql.It(" WHERE TABLE_SCHEMA = " + L(curDb, "'") + " ");
			}
			int schemaIndex = 1, nameIndex = 2;
			WFF command = new WFF(sql.ToString(), 1, D);
			WFg reader = null;
			try {
				reader = command.v();
				laK<lmO> l = new laK<lmO>();
				while (reader.WO()) {
					String owner = (String) reader.lQ(schemaIndex, 16);
					String viewCatalog = null;
					String viewSchema = null;
					if (WFx.b(props)) {
						viewSchema = owner;
					} else {
						viewCatalog = owner;
					}
					String name = (String) reader.lQ(nameIndex, 16);
					lmO info = new lmO(viewCatalog, viewSchema, name, "VIEW", null, null, false, null);
					l.Add(info);
				}
				return l.s(typeof(lmO));
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		/// <summary>
		/// Returns column metadata for one table in ORDINAL_POSITION order, with ordinals starting
		/// at 0. Each DATA_TYPE goes through WFd.v to a MySQL type code, and from there to a driver
		/// type with size, precision and scale. Names are quoted by L, so a null table produces
		/// TABLE_NAME = NULL, which SQL matches to no row.
		/// </summary>
		public lNK[] t(String catalog, String schema, String table) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}
			EnsureOpen(D);
			string curDb = WFx.b(props) ? schema : catalog;
			if (curDb == null) {
				curDb = D.M();
			}
			htg sql = new htg();
			sql.It("SELECT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, c.DATA_TYPE AS `datatype`, c.COLUMN_TYPE AS `columntype`, c.IS_NULLABLE, ");
			sql.It("c.COLUMN_KEY, c.CHARACTER_MAXIMUM_LENGTH as `columnsize`, c.NUMERIC_PRECISION as `precision`, c.NUMERIC_SCALE as `scale`, c.EXTRA as `extra`, c.COLUMN_COMMENT as `description` ");
			sql.It("FROM INFORMATION_SCHEMA.COLUMNS c  ");
			sql.It("WHERE ");
			sql.It("c.TABLE_NAME = " + L(table, "'") + " ");
			if (!Bd.Qf(curDb)) {
				sql.It("AND c.TABLE_SCHEMA = " + L(curDb, "'") + " ");
			}
			sql.It(" ORDER BY c.ORDINAL_POSITION");
			// These follow the SELECT column order above. COLUMN_TYPE at index 4 is read only for
			// fractional-second precision.
			int catalogIndex = 0, tableIndex = 1, columnIndex = 2, dataTypeIndex = 3, columnTypeIndex = 4, nullableIndex = 5, keyIndex = 6;
			int sizeIndex = 7, precisionIndex = 8, scaleIndex = 9, extraIndex = 10, descriptionIndex = 11;
			// For numeric types, sizes come from typeInfo.L. typeInfo is the IV that props
			// supplies when it is a dV, and a new IJ otherwise.
			IV typeInfo = null;
			if (this.props is dV) {
				typeInfo = ((dV) this.props).uI();
			} else {
				typeInfo = new IJ(null);
			}
			WFF command = new WFF(sql.ToString(), 1, D);
			WFg reader = null;
			try {
				reader = command.v();
				laK<lNK> l = new laK<lNK>();
				int ordinal = 0;
				// This one-element array lets WFd.v report whether the type is binary. It is
				// reused for every row, and the string and blob cases read it to choose
				// DataTypeBinary or DataTypeString.
				bool[] isBinary = new bool[1];
				while (reader.WO()) {
					string dtStr = ((String) reader.lQ(dataTypeIndex, 16)).ToUpper();
					int mysqlType = WFd.v(dtStr, isBinary);
					string systyp = dtStr;
					systyp = systyp.ToLower();
					String columnName = (String) reader.lQ(columnIndex, 16);
					bool isNullable = Bd.hy("YES", (String) reader.lQ(nullableIndex, 16));
					// Both PRI and UNI keys are reported as key columns.
					bool isKey = Bd.hy("PRI", (String) reader.lQ(keyIndex, 16)) || Bd.hy("UNI", (String) reader.lQ(keyIndex, 16));
					String tableName = (String) reader.lQ(tableIndex, 16);
					String owner = (String) reader.lQ(catalogIndex, 16);
					string curCtlg = null;
					string curSchm = null;
					if (WFx.b(props)) {
						curCtlg = null;
						curSchm = owner;
					} else {
						curCtlg = owner;
						curSchm = null;
					}
					int dataType, columnSize, precision, scale;
					switch (mysqlType) {
						case MySqlTypeDecimal:
						case MySqlTypeNewDecimal:
							dataType = DataTypeDecimal; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = Bd.Z((string) reader.lQ(scaleIndex, 16), -1);
							break;

						case MySqlTypeTiny:
							dataType = DataTypeByte; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = 0;
							break;

						case MySqlTypeShort:
						case MySqlTypeYear:
							dataType = DataTypeInt16; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = 0;
							break;

						case MySqlTypeLong:
						case MySqlTypeInt24:
							dataType = DataTypeInt32; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = 0;
							break;

						case MySqlTypeFloat:
							dataType = DataTypeFloat; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = Bd.Z((string) reader.lQ(scaleIndex, 16), -1);
							// A NUMERIC_SCALE of 31 or more is reported as -1. The same rule
							// applies to DOUBLE below.
							if (scale >= 31) {
								scale = -1;
							}
							break;

						case MySqlTypeDouble:
							dataType = DataTypeDouble; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = Bd.Z((string) reader.lQ(scaleIndex, 16), -1);
							if (scale >= 31) {
								scale = -1;
							}
							break;

						case MySqlTypeTimestamp:
						case MySqlTypeDateTime:
						case MySqlTypeTimestamp2:
						case MySqlTypeDateTime2:
							// Date-time types have a fixed size and precision of 19. Scale is the
							// number of fractional digits parsed from COLUMN_TYPE, so datetime(6)
							// gives scale 6 and plain datetime gives 0.
							dataType = DataTypeDateTime; columnSize = precision = 19;
							scale = GetFractionalPrecision(reader, columnTypeIndex);
							break;

						case MySqlTypeLongLong:
							dataType = DataTypeInt64; columnSize = typeInfo.L(dataType); precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = 0;
							break;

						case MySqlTypeDate:
						case MySqlTypeNewDate:
							dataType = DataTypeDate; columnSize = precision = 10; scale = -1;
							break;

						case MySqlTypeTime:
						case MySqlTypeTime2:
							dataType = DataTypeTime; columnSize = precision = 8;
							scale = GetFractionalPrecision(reader, columnTypeIndex);
							break;

						case MySqlTypeBit:
							dataType = DataTypeBoolean; columnSize = precision = Bd.Z((string) reader.lQ(precisionIndex, 16), -1);
							scale = -1;
							break;

						case MySqlTypeJson:
							// JSON is reported as a string whose size and precision are the fixed
							// value 1073741824, not a value read from the server.
							dataType = DataTypeString; columnSize = precision = 1073741824; scale = -1;
							break;

						case MySqlTypeEnum:
						case MySqlTypeSet:
							dataType = DataTypeString; columnSize = precision = Bd.Z((string) reader.lQ(sizeIndex, 16), -1);
							scale = -1;
							break;

						case MySqlTypeTinyBlob:
						case MySqlTypeVarString:
						case MySqlTypeString:
							dataType = isBinary[0] ? DataTypeBinary : DataTypeString;
							columnSize = precision = Bd.Z((string) reader.lQ(sizeIndex, 16), -1);
							scale = -1;
							break;

						case MySqlTypeMediumBlob:
						case MySqlTypeLongBlob:
						case MySqlTypeBlob:
							dataType = isBinary[0] ? DataTypeBinary : DataTypeString;
							// If reading the length throws, or the value is -1 or less, the column
							// size ends up as int.MaxValue.
							try {
								columnSize = precision = Bd.Z((string) reader.lQ(sizeIndex, 16), -1);
							} catch (Exception) {
								columnSize = precision = -1;
							}
							if (precision <= -1) {
								columnSize = precision = int.MaxValue;
							}
							scale = -1;
							break;

						case MySqlTypeGeometry:
							dataType = DataTypeBinary; columnSize = precision = 25; scale = -1;
							break;

						default:
							// Type codes that no case lists become DataTypeObject with size 0.
							dataType = DataTypeObject; columnSize = precision = 0; scale = -1;
							break;
					}
					bool isAutoIncrement = false;
					// EXTRA is split on commas, and the column is marked auto-increment as soon as
					// one piece matches AUTO_INCREMENT by Bd.hy.
					string[] extras = Bd.Wh((String) reader.lQ(extraIndex, 16), ",");
					if (extras != null) {
						foreach (string cs in extras) {
							if (Bd.hy("AUTO_INCREMENT", cs)) {
								isAutoIncrement = true;
								break;
							}
						}
					}
					String dsp = (String) reader.lQ(descriptionIndex, 16);
					// Every column carries an extra pair that names its lower-cased server type
					// under SystemDataType.
					laK<string> lst = new laK<string>();
					lst.Add("SystemDataType");
					lst.Add(systyp);
					l.Add(new lNK(ordinal++, curCtlg, curSchm, tableName, columnName, dataType, 0, columnSize, precision, scale,
						false, false, false, isNullable, false, isKey, isAutoIncrement, dsp, null, lst));
				}
				return l.s(typeof(lNK));
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		/// <summary>
		/// Lists the index columns of one table from INFORMATION_SCHEMA.STATISTICS. Unique indexes
		/// come first (NON_UNIQUE 0 before 1), then rows are ordered by index name and by position
		/// within the index.
		/// </summary>
		public lNz[] lS(string catalog, string schema, string table) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			string curDb = WFx.b(props) ? schema : catalog;

			if (curDb == null) {
				curDb = D.M();
			}

			htg sql = new htg();
			sql.It("SELECT `TABLE_SCHEMA` AS `TABLE_CAT`, NULL AS `TABLE_SCHEM`, `TABLE_NAME`, `NON_UNIQUE`, NULL AS `INDEX_QUALIFIER`, `INDEX_NAME`, 3 AS `TYPE`, `SEQ_IN_INDEX` AS `ORDINAL_POSITION`, `COLUMN_NAME`, `COLLATION` AS `ASC_OR_DESC`, `CARDINALITY`, 0 AS `PAGES`, NULL AS `FILTER_CONDITION` FROM `INFORMATION_SCHEMA`.`STATISTICS` ");
			sql.It("WHERE " + "`TABLE_NAME` = " + L(table, "'") + " ");

			if (!Bd.Qf(curDb)) {
				sql.It("AND `TABLE_SCHEMA` = " + L(curDb, "'") + " ");
			}

			sql.It("ORDER BY `NON_UNIQUE`, `INDEX_NAME`, `SEQ_IN_INDEX`");

			int catalogIndex = 0, tableIndex = 2, nonUniqueIndex = 3;
			int indexNameIndex = 5, typeIndex = 6, ordinalIndex = 7, columnIndex = 8, collationIndex = 9;

			WFg reader = null;

			laK<lNz> l = new laK<lNz>();
			WFF command = new WFF(sql.ToString(), 1, D);
			try {
				reader = command.v();
				while (reader.WO()) {
					String indexCatalog = null;
					String indexSchema = null;
					String owner = (String) reader.lQ(catalogIndex, 16);

					if (WFx.b(props)) {
						indexCatalog = null;
						indexSchema = owner;
					} else {
						indexCatalog = owner;
						indexSchema = null;
					}

					String tableName = (String) reader.lQ(tableIndex, 16);
					bool nonUnique = true;

					// A NON_UNIQUE value of 0 means unique. lNz is given !nonUnique, so it stores
					// uniqueness rather than non-uniqueness.
					if (Bd.Z((String) reader.lQ(nonUniqueIndex, 16), 0) == 0) {
						nonUnique = false;
					}

					String indexName = (String) reader.lQ(indexNameIndex, 16);
					bool pk = false;

					// Only an index named PRIMARY is flagged as the primary key.
					if (Bd.hy(indexName, "PRIMARY")) {
						pk = true;
					}

					// TYPE is the literal 3 selected in the SQL, and 3 is also the fallback
					// argument here.
					int indexType = Bd.Z((String) reader.lQ(typeIndex, 16), 3);
					int ordinal = Bd.Z((String) reader.lQ(ordinalIndex, 16), 0);
					string columnName = (String) reader.lQ(columnIndex, 16);
					string collation = (String) reader.lQ(collationIndex, 16);

					// SEQ_IN_INDEX counts from 1, so subtracting 1 stores a zero-based position.
					// For example, the second column of an index is stored as 1.
					lNz ls = new lNz(indexCatalog, indexSchema, tableName, indexName, columnName, !nonUnique, pk, indexType, collation, ordinal - 1, null);
					l.Add(ls);
				}
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}

			return l.k();
		}

		/// <summary>
		/// Lists stored procedures, limited to ROUTINE_TYPE PROCEDURE, in one database. The routine
		/// schema goes in the schema or the catalog slot according to WFx.b(props).
		/// </summary>
		public lmI[] ll(string catalog, string schema, string procedure) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);
			string curDb = WFx.b(props) ? schema : catalog;

			if (curDb == null) {
				curDb = D.M();
			}

			htg sql = new htg();
			sql.It("SELECT routine_name as name, routine_schema as `schema`, routine_type as type, routine_catalog as catalog FROM INFORMATION_SCHEMA.Routines WHERE ROUTINE_TYPE='PROCEDURE'");
			if (!Bd.Qf(curDb)) {
				sql.It(" AND routine_schema = " + L(curDb, "'") + " ");
			}

			int nameIndex = 0, schemaIndex = 1, typeIndex = 2;
			WFF command = new WFF(sql.ToString(), 1, D);
			WFg reader = null;
			try {
				reader = command.v();
				laK<lmI> l = new laK<lmI>();
				while (reader.WO()) {
					String owner = (String) reader.lQ(schemaIndex, 16);
					string procCatalog = null;
					string procSchema = null;
					if (WFx.b(props)) {
						procSchema = owner;
					} else {
						procCatalog = owner;
					}
					String name = (String) reader.lQ(nameIndex, 16);
					String routineType = (String) reader.lQ(typeIndex, 16);
					lmI info = new lmI(procCatalog, procSchema, name, routineType, null, null);
					l.Add(info);
				}
				return l.s(typeof(lmI));
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		/// <summary>
		/// Returns the parameters of one procedure. SYS_COM_BINLOG_DUMP gets a fixed list from
		/// WFB.D() without any query. Otherwise, when D.y(5, 5, 3) is false the list comes from k;
		/// else it comes from INFORMATION_SCHEMA.PARAMETERS, with DATETIME_PRECISION added when
		/// D.y(5, 6, 0) is true. A null procedure throws at the Equals call.
		/// </summary>
		public lmd[] lh(string catalog, string schema, string procedure) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);
			if (procedure.Equals("SYS_COM_BINLOG_DUMP")) {
				return WFB.D();
			}
			if (!D.y(5, 5, 3)) {
				return k(catalog, schema, procedure);
			}

			bool isInf = false;
			if (D.y(5, 6, 0)) {
				isInf = true;
			}

			return GetProcedureParametersFromSchema(catalog, schema, procedure, isInf);
		}

		/// <summary>
		/// Creates the statement object for a query. The Azure pre-checks match ld(), except that
		/// the OFF case returns null. A separate connection from E(props, true), opened with H(),
		/// is used when D.j() is true, or when n() is 4 and the query text contains
		/// SYS_COM_BINLOG_DUMP. Otherwise the statement shares D. Later execution through lW uses
		/// whichever connection was chosen here.
		/// </summary>
		public KC lQ(lmx query) {
			if (D == null) {
				String authC = props.Wr("authscheme");
				if (Bd.hy(authC, "AzureAD") || Bd.hy(authC, "AzurePassword") || Bd.hy(authC, "AzureMSI")) {
					String oauthC = props.Wr("initiateoauth");
					String oauthA = props.Wr("oauthaccesstoken");
					if (Bd.Qf(oauthA)) {
						if (Bd.hy(oauthC, "OFF")) {
							return null;
						} else {
							throw new uI("DataContext", "The token for Azure doesn't exists.");
						}
					}
				}
				throw new uI("DataContext", "The connection is not open.");
			}
			WFa connection = null;
			if (D.j()) {
				connection = E(props, true);
				connection.H();
			} else if (query.n() == 4 && query.M().b().Contains("SYS_COM_BINLOG_DUMP")) {
				connection = E(props, true);
				connection.H();
			} else {
				connection = D;
			}
			EnsureOpen(connection);
			return new WFF(connection, query);
		}

		/// <summary>
		/// Sets the command text from the query's b() and returns command.o(). The cast means the
		/// statement must be a WFF, as lQ(lmx) creates.
		/// </summary>
		public lmF lt(KC statement) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);
			lmx query = statement.ug();

			try {
				WFF command = (WFF) statement;
				command.X(query.M().b(), 1);
				return command.o();
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		/// <summary>
		/// Throws a plain Exception, not uI, when the connection is null or ex() is false. Public
		/// methods test D for null with a uI first, so a missing connection and a closed one
		/// surface as different exception types.
		/// </summary>
		private void EnsureOpen(WFY conn) {
			if (conn == null || !conn.ex()) {
				throw new Exception("The connection is not open.");
			}
		}

		/// <summary>
		/// Picks the ldp kind handed to the timeout task. A prepared statement with a SELECT gives
		/// ldp.y, a statement with R() false gives its own X() kind, and anything else gives ldp.k.
		/// lW uses the same R() test to choose its procedure path.
		/// </summary>
		private ldp GetCommandType(WFF command) {
			lmx query = command.ug();
			WFO prepared = (WFO) command.f();

			if (prepared != null && query.M().A() != null) {
				return ldp.y;
			}

			if (!query.M().R()) {
				return query.M().X();
			} else {
				return ldp.k;
			}
		}

		/// <summary>
		/// Arms a one-shot cancel for a command whose uC() timeout is positive, counted in seconds.
		/// For example, 30 fires canceller.H() once after 30000 ms, and the Infinite period keeps
		/// it from repeating. Zero or negative means no timer. The canceller and the task are
		/// linked both ways and the task is registered through connection.n().o().H().f.
		/// </summary>
		private void StartTimeout(WFF command, WFa connection) {
			int timeout = command.uC();

			if (timeout <= 0) {
				return;
			}

			ldp commandType = GetCommandType(command);

			WFt canceller = new WFt(props, connection.ku());
			System.Threading.Timer timer = new System.Threading.Timer((state) => { canceller.H(); }, null, 1000 * timeout, Timeout.Infinite);

			WFQ task = new WFQ();
			task.P(canceller);
			task.D(commandType);
			canceller.E(task);
			connection.n().o().H().f(task);
		}

		/// <summary>
		/// Executes a statement, and the order matters. RewriteNativeQuery may replace the parsed
		/// statement, so it runs before any inspection of query.M(). The timeout starts before the
		/// request is sent. Prepared statements go to ExecutePreparedQuery or ExecutePreparedUpdate
		/// with the prepared id; everything else is sent as text, and the procedure path is taken
		/// when query.M().R() is true.
		/// </summary>
		public Yd lW(KC statement, lmV parameters, int resultMode) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			lmx query = statement.ug();
			RewriteNativeQuery(query);
			WFF command = (WFF) statement;
			WFa connection = command.c();
			EnsureOpen(connection);
			StartTimeout(command, connection);

			WFO prepared = (WFO) command.f();

			if (prepared != null) {
				// A non-null A() selects the query path, and anything else is run as an update.
				// cc() supplies the target table whose columns describe generated keys.
				bool isSelect = (query.M().A() != null);
				bool hasTarget = (query.M().cc() != null);
				lNK[] columns = prepared.R();
				Yd result = null;

				if (isSelect) {
					result = ExecutePreparedQuery(connection, prepared.M(), parameters, columns);
				} else {
					WYF updateResult = (WYF) ExecutePreparedUpdate(connection, prepared.M(), parameters, hasTarget ? query.M().cc().aN() : null, columns);

					// Only an update that has a target table and a non-null result refreshes the
					// identity cache. A null result from ExecutePreparedUpdate skips the cache and
					// is returned as is.
					if (hasTarget && updateResult != null) {
						ldh target = query.M().cc().aN();
						lNK[] targetColumns = this.props.lz(target.s(), target.o(), target.E());
						UpdateIdentityCache(query.M(), updateResult.WQ(), updateResult.T(), targetColumns);
					}
					result = updateResult;
				}

				return result;

			} else {
				string cmd = query.M().b();

				// When a G() statement exists, the text is normally rendered again with lKu for
				// MySQL. resultMode 2 and 8 add an ldd of hBl with "0" and "1" respectively.
				// Otherwise QueryPassthrough keeps the original text, and without it G() is
				// rendered with no extra value.
				if (query.M().G() != null) {
					if (resultMode == 2) {
						lKu v = lKu.y("MySQL");
						v.A(query.M().G());
						v.R(new ldd(ldx.hBl, "0"), null);
						cmd = v.w();
					} else if (resultMode == 8) {
						lKu v = lKu.y("MySQL");
						v.A(query.M().G());
						v.R(new ldd(ldx.hBl, "1"), null);
						cmd = v.w();
					} else if (Bd.hW(this.props.Wr("QueryPassthrough"), false)) {
						cmd = query.M().b();
					} else {
						lKu v = lKu.y("MySQL");
						v.A(query.M().G());
						cmd = v.w();
					}
				}

				try {
					WFF current = command;

					// On the text path, the SQL replaces the command text, the parameters are
					// bound, and the parsed kind decides the result form.
					if (!query.M().R()) {
						current.X(cmd, 1);
						BindParameters(current, parameters);

						ldp commandType = query.M().X();

						// For ldp.j, the reader gives an affected count and, when v() is not null,
						// a last id. With a target table, that id and the table's columns fill
						// both the identity cache and the keys of the returned WYF. The reader is
						// closed before returning.
						if (commandType == ldp.j) {
							WFg reader = current.v();
							try {
								int count = reader.WQ();
								String lastId = null;
								if (reader.v() != null) {
									lastId = reader.v().ToString();
								}
								NC keys = null;
								lNK[] targetColumns = null;
								if (lastId != null && query.M().cc() != null) {
									ldh target = query.M().cc().aN();
									targetColumns = props.lz(target.s(), target.o(), target.E());
									keys = new NC(targetColumns);
								}
								UpdateIdentityCache(query.M(), count, lastId, targetColumns);

								return new WYF(count, keys, lastId);
							} finally {
								reader.Wp();
							}
						} else if (commandType == ldp.h || commandType == ldp.r || IsSetStatement(query)) {
							int affected = current.A();
							return new WYF(affected);
						}

						// Every other kind runs as a query, and the reader is returned without
						// being closed here.
						current.E(commandType);
						return current.v();
					}

					// On the procedure path, the name comes from the parsed call when there is
					// one, and otherwise from the raw text via ParseProcedureName; the declared
					// parameters come from lh. Without a parsed call, the supplied values are used
					// as given and their count must equal the declared count. For example, 3
					// declared and 2 given throws.
					lKh call = query.M().G();
					ldh procedure = call == null ? ParseProcedureName(cmd) : call.aN();
					lmV arguments = new lmV();
					lmd[] procParams = this.lh(procedure.s(), procedure.o(), procedure.E());

					if (call == null) {
						if (procParams.Length != parameters.X()) {
							throw new uI("DataContext", "The number of parameter names and values do not match.");
						}
						arguments.i(parameters);
					} else if (call is lKY) {
						BindPositionalArguments(arguments, (lKY) call, procParams, parameters);
					} else {
						BindNamedArguments(arguments, (lrF) call, procParams, parameters);
					}

					// SYS_COM_BINLOG_DUMP first sets both binlog checksum session variables to
					// NONE on the same connection, then becomes the command text with 18 as the
					// second argument. Other procedures use their backtick-quoted name with 4.
					if (procedure.E().Equals("SYS_COM_BINLOG_DUMP")) {
						WFF checksum = new WFF("SET @master_binlog_checksum = 'NONE', @source_binlog_checksum = 'NONE'", 1, current.c());
						checksum.A();
						current.X("SYS_COM_BINLOG_DUMP", 18);
					} else {
						current.X(procedure.c('`'), 4);
					}

					BindProcedureParameters(current, procParams, arguments);
					// A WYB result is handed the caller's original parameters through v() before
					// being returned.
					WFg results = current.v();
					if (results is WYB) {
						((WYB) results).v(parameters);
					}
					return results;
				} catch (uI e) {
					throw new uI("DataContext", hzl.X(e));
				}
			}
		}

		/// <summary>
		/// Replaces SELECT * FROM NativeQuery(...) with the inner SQL text. Nothing happens when
		/// QueryPassthrough is on, or when the FROM target is not a reference named NativeQuery
		/// with Ck() true. Otherwise the select must pass every shape check below: one item in
		/// am(), L() true, and several parts null or empty. Any failure throws the same message.
		/// </summary>
		private void RewriteNativeQuery(lmx query) {
			if (Bd.hW(this.props.Wr("QueryPassthrough"), false)) {
				return;
			}
			if (query.M() == null) {
				return;
			}
			if (query.M().A() == null) {
				return;
			}
			if (query.M().A().aN() == null) {
				return;
			}
			if (!query.M().A().aN().Ck()) {
				return;
			}
			if (!Bd.hy(query.M().A().aN().E(), "NativeQuery")) {
				return;
			}

			lIp a = query.M().A();
			if (!(a is lIQ)) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.aQ() != null) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.at()) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.am().X() != 1) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (!a.L()) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.VI() != null && a.VI().X() > 0) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (((lIQ) a).y() != null) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.VJ() != null && a.VJ().X() > 0) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (((lKh) a).D() != null && ((lKh) a).D().X() > 0) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.v() != null || a.c() != null) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			if (a.aN().P().y().X() != 1) {
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}

			// The text of the single argument becomes the new statement, typed ldp.y, the same
			// kind GetCommandType gives a prepared select.
			string nativeSql = a.aN().P().y().k(0).VW().i("");
			query.D(new lII(nativeSql, (lKh) null, ldp.y));
		}

		/// <summary>
		/// Stores the last generated id in the result cache under the key eI.i builds from the
		/// settings and the statement. It does nothing when Bd.Qf(lastId) holds, when columns is
		/// null, when props is not a Jd, or when no column has Jc() true. Otherwise one row maps
		/// the first such column's name to lastId and is stored with the affected row count.
		/// </summary>
		private void UpdateIdentityCache(lII statement, int rowCount, string lastId, lNK[] columns) {
			if (Bd.Qf(lastId) || columns == null || !(this.props is Jd)) {
				return;
			}
			String identityColumn = null;
			foreach (lNK col in columns) {
				if (col.Jc()) {
					identityColumn = col.n();
					break;
				}
			}
			if (Bd.Qf(identityColumn)) {
				return;
			}

			laK<hNY> rows = new laK<hNY>();
			hNY row = new hNa(new hON(), true);
			row.Fu(identityColumn, lastId);
			rows.Add(row);

			Jd settings = (Jd) this.props;
			lhI cache = settings.CI();
			String cacheKey = eI.i(settings, statement, 1);

			cache.c(cacheKey, cache.Ym(), rows, rowCount);
		}

		/// <summary>
		/// Walks the declared parameters in order and takes the call argument at the same position.
		/// An argument with y() true is looked up by name among the supplied values. If the name is
		/// missing, it becomes a WFp user variable when AllowUserVariables is on, and otherwise
		/// throws. Any other argument becomes a literal value named after the declared parameter.
		/// </summary>
		private void BindPositionalArguments(lmV target, lKY call, lmd[] procParams, lmV values) {
			for (int i = 0; i < procParams.Length; i++) {
				lmd prm = procParams[i];
				ldd argument = call.U().k(i);
				lma value;

				if (argument.y()) {
					value = xd.H(values, argument.v());
					if (value != null) {
						target.Add(value);
					} else if (Bd.hW(this.props.Wr("AllowUserVariables"), false)) {
						target.Add(new WFp(argument.v()));
					} else {
						throw new uI("DataContext", "The number of parameter names and values do not match.");
					}
				} else {
					target.Add(new lma(prm.D(), argument.q()));
				}
			}
		}

		/// <summary>
		/// For each declared parameter, scans the call's named items for one whose name matches by
		/// Bd.hy; a declared parameter with no match throws. The found argument is then bound the
		/// same way as in BindPositionalArguments. The scan restarts for every parameter, so the
		/// cost grows with declared count times item count.
		/// </summary>
		private void BindNamedArguments(lmV target, lrF call, lmd[] procParams, lmV values) {
			for (int i = 0; i < procParams.Length; i++) {
				lmd prm = procParams[i];
				lrJ match = null;
				lKK<lKd> items = call.am().j();

				try {
					while (items.MoveNext()) {
						lKd item = items.get_Current();
						if (Bd.hy(prm.D(), item.w())) {
							match = (lrJ) item;
							break;
						}
					}
				} finally {
					// The enumerator is disposed even when the cast to lrJ throws.
					if (items != null) {
						((IDisposable) items).Dispose();
					}
				}

				if (match == null) {
					throw new uI("DataContext", "The number of parameter names and values do not match.");
				}

				ldd argument = (ldd) match.Vu();

				if (argument.y()) {
					lma value = xd.H(values, argument.v());
					if (value != null) {
						target.Add(value);
					} else if (Bd.hW(this.props.Wr("AllowUserVariables"), false)) {
						target.Add(new WFp(argument.v()));
					} else {
						throw new uI("DataContext", "The number of parameter names and values do not match.");
					}
				} else {
					target.Add(new lma(prm.D(), argument.q()));
				}
			}
		}

		// Test the connection

		public void lx() {
			// Tests D when it is open. Otherwise a temporary non-dedicated connection is opened,
			// tested and closed in finally, and D is left untouched.
			if (D != null && D.ex()) {
				TestConnection(D);
			} else {
				WFa connection = null;
				try {
					connection = E(props, false);
					connection.H();
					TestConnection(connection);
				} finally {
					if (connection != null) {
						connection.P();
					}
				}
			}
		}

		/// <summary>
		/// Opens the shared connection. The Azure token pre-check mirrors ld(), and the OFF case
		/// returns quietly with D still null. Calling it while D is set throws rather than
		/// replacing D.
		/// </summary>
		public void le() {
			String authC = props.Wr("authscheme");
			if (Bd.hy(authC, "AzureAD") || Bd.hy(authC, "AzurePassword") || Bd.hy(authC, "AzureMSI")) {
				String oauthC = props.Wr("initiateoauth");
				String oauthA = props.Wr("oauthaccesstoken");
				if (Bd.Qf(oauthA)) {
					if (Bd.hy(oauthC, "OFF")) {
						return;
					} else {
						throw new uI("DataContext", "The token for Azure doesn't exists.");
					}
				}
			}

			if (D != null) {
				throw new uI("DataContext", "The connection is already open.");
			}

			try {
				D = E(props, false);
				D.H();
			} catch (Exception e) {
				// When D.v() is not null it is rethrown; otherwise the caught error is wrapped as
				// uI.
				Exception ex = D.v();
				// The connection is closed before rethrowing so a failed open leaves no socket
				// behind, and D is cleared, so a later le() call can open again.
				if (D != null) {
					D.P();
					D = null;
				}
				if (ex != null) {
					throw ex;
				}

				throw new uI("DataContext", hzl.X(e));
			}
		}

		/// <summary>
		/// Closes and forgets the shared connection. With D already null it only resets the field,
		/// so repeated calls do nothing further.
		/// </summary>
		public void lO() {
			if (D != null) {
				D.P();
			}

			D = null;
		}

		public FW lK() {
			FW context = null;

			return context;
		}

		public void hl(KC statement) {
		}

		public void hW(lII statement) {
			lg(statement, null);
		}

		/// <summary>
		/// Adds one parameter set to the batch queue. A new group with its own command starts only
		/// when the statement's b() text differs from the last group's. For example, INSERT A,
		/// INSERT A, UPDATE B, INSERT A gives three groups holding 2, 1 and 1 sets. A statement
		/// with G() is rendered through lKu with an lJN option set to "?". D.n().q() chooses WFu or
		/// WFW for the group.
		/// </summary>
		public void lg(lII statement, lmV parameters) {
			EnsureOpen(D);

			if (batches == null) {
				batches = new laK<WFh>();
			}

			// Only the last group is compared, so repeated text separated by a different statement
			// starts a new group.
			WFh batch = batches.ad() > 0 ? batches.FV(batches.ad() - 1) : null;
			lII lastStatement = batch == null ? null : batch.q();

			if (lastStatement == null || !string.Equals(lastStatement.b(), statement.b())) {
				WFF command = null;

				if (statement.G() != null) {
					lKu v = lKu.y("MySQL");
					lJN fc = lJN.bqm.c();
					fc.D("?");
					v.R(fc);
					command = new WFF(v.yo(statement.G()), 1, D);
				} else {
					command = new WFF(statement.b(), 1, D);
				}

				if (D.n().q()) {
					batch = new WFu(command, statement);
				} else {
					batch = new WFW(command, statement);
				}
				batch.R(WFx.b(props));
				batches.Add(batch);
			}

			// batchCount grows once per call, whether or not a new group was created.
			batch.dp(parameters);
			++batchCount;
		}

		// Clear batch queue

		public void hl() {
			// Empties the queue and resets the count. The list object is kept for later lg calls.
			if (batches == null) {
				return;
			}

			batches.Clear();
			batchCount = 0;
		}

		// Execute batch queue

		public int[] hh() {
			// Runs every group in order with command.j() and then command.v(batch). The per-entry
			// counts are then flattened into an array of batchCount entries. For example, with
			// groups of sizes 2 and 3, counts[0..1] come from the first group and counts[2..4]
			// from the second. A never-used queue returns an empty array without checking the
			// connection. The queue is not cleared here.
			int[] counts;

			if (batches == null) {
				counts = new int[0];
			} else {
				EnsureOpen(D);

				try {
					// A uI from any group stops the loop and is rewrapped, so later groups are not
					// run.
					using (hQN<WFh> enm = batches.c()) {
						while (enm.MoveNext()) {
							WFh batch = enm.get_Current();
							WFF command = batch.D();
							command.j();
							command.v(batch);
						}
					}
				} catch (uI e) {
					throw new uI("DataContext", hzl.X(e));
				}

				int offset = 0;
				counts = new int[batchCount];
				for (int i = 0, j = batches.ad(); i < j; ++i) {
					WFh batch = batches.FV(i);
					for (int h = 0, mg = batch.o(); h < mg; ++h) {
						counts[offset + h] = batch.c(h);
					}
					offset += batch.o();
				}
			}

			return counts;
		}

		/// <summary>
		/// Maps a flat index back to its group by subtracting group sizes. With sizes 2 and 3,
		/// index 3 skips the first group (3 - 2 = 1) and reads entry 1 of the second. Indexes
		/// outside 0 to batchCount - 1 return 0.
		/// </summary>
		public int hC(int index) {
			if (batches == null) {
				return 0;
			} else if (index > -1 && index < batchCount) {
				for (int i = 0, ct = index; i < batches.ad(); ++i) {
					if (ct < batches.FV(i).o()) {
						return batches.FV(i).c(ct);
					} else {
						ct -= batches.FV(i).o();
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Uses the same index walk as hC and returns the group's w(ct). An out-of-range index or
		/// an unused queue gives null.
		/// </summary>
		public Exception hu(int index) {
			if (batches == null) {
				return null;
			} else if (index > -1 && index < batchCount) {
				for (int i = 0, ct = index; i < batches.ad(); ++i) {
					if (ct < batches.FV(i).o()) {
						return batches.FV(i).w(ct);
					} else {
						ct -= batches.FV(i).o();
					}
				}
			}

			return null;
		}

		public int hW() {
			return batchCount;
		}

		public Yd uS(string name) {
			Yd rs = null;

			return rs;
		}

		public Yd ul(string name) {
			Yd rs = null;

			return rs;
		}

		/// <summary>
		/// Runs USE for the given database, wrapped in backticks after Bd.Dn is applied with ` and
		/// ``. When Bd.Qf(catalog) holds it throws before any SQL is sent. The reader is closed in
		/// finally.
		/// </summary>
		public void uh(String catalog) {
			if (Bd.Qf(catalog)) {
				throw new Exception("No database selected");
			}
			WFF command = new WFF("USE `" + Bd.Dn(catalog, "`", "``") + "`", 1, D);
			WFg reader = null;
			try {
				reader = command.v();
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		/// <summary>
		/// Lists primary key columns. Columns with a PRI or UNI COLUMN_KEY are joined to the
		/// STATISTICS rows of the PRIMARY index, so columns that are only in a unique index drop
		/// out. DISTINCT removes repeated join rows, and the result is sorted by column name rather
		/// than key sequence. keySeq reads SEQ_IN_INDEX with -1 as the fallback argument.
		/// </summary>
		public lmY[] z(String catalog, String schema, String table) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			laK<lmY> keys = new laK<lmY>();
			string curDb = WFx.b(props) ? schema : catalog;

			if (curDb == null) {
				curDb = D.M();
			}

			htg sql = new htg();
			sql.It("SELECT DISTINCT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, s.SEQ_IN_INDEX AS `keyseq`, s.INDEX_NAME AS `keyname` ");
			sql.It("FROM INFORMATION_SCHEMA.COLUMNS c INNER JOIN INFORMATION_SCHEMA.STATISTICS s ");
			sql.It("ON s.TABLE_SCHEMA = c.TABLE_SCHEMA AND s.TABLE_NAME = c.TABLE_NAME  AND s.COLUMN_NAME = c.COLUMN_NAME ");
			sql.It("WHERE ");
			sql.It("c.TABLE_NAME = " + L(table, "'") + " ");
			sql.It("AND c.COLUMN_KEY in ('PRI','pri', 'UNI', 'uni') ");
			if (!Bd.Qf(curDb)) {
				sql.It("AND c.TABLE_SCHEMA = " + L(curDb, "'") + " ");
			}
			sql.It("AND s.INDEX_NAME = 'PRIMARY' ");
			sql.It("ORDER BY columnname");

			int catalogIndex = 0, tableIndex = 1, columnIndex = 2, seqIndex = 3, keyNameIndex = 4;
			WFF command = new WFF(sql.ToString(), 1, D);
			WFg reader = null;
			try {
				reader = command.v();
				while (reader.WO()) {
					String columnName = (String) reader.lQ(columnIndex, 16), tableName = (String) reader.lQ(tableIndex, 16), owner = (String) reader.lQ(catalogIndex, 16);
					short keySeq = Bd.n((String) reader.lQ(seqIndex, 16), (short) (-1));
					String keyName = (String) reader.lQ(keyNameIndex, 16);
					string keyCatalog = null, keySchema = null;
					if (WFx.b(props)) {
						keyCatalog = null;
						keySchema = owner;
					} else {
						keyCatalog = owner;
						keySchema = null;
					}
					keys.Add(new lmY(keySeq, keyName, keyCatalog, keySchema, tableName, columnName, null));
				}
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
			return keys.s(typeof(lmY));
		}

		/// <summary>
		/// Lists foreign keys through one of the two templates. direction 2 filters on the
		/// referenced side; any other value filters on the referencing side. A name for which Bd.Qf
		/// holds puts the always-true condition 1 in its slot. For example, catalog sales with no
		/// table yields A.TABLE_SCHEMA = 'sales' AND 1.
		/// </summary>
		public lNN[] B(string catalog, string schema, string table, int direction) {
			EnsureOpen(D);

			zh keys = new zh();

			String version = D.o();
			// The part of version before its first '.' is passed to Bd.Z with -1 as the fallback
			// argument. A result of 8 or more selects foreignKeyQuery; any other result selects
			// the legacy template, whose PK_NAME is NULL.
			String query = Bd.Z(hth.H(version, 0, version.IndexOf(".")), -1) >= 8 ? foreignKeyQuery : foreignKeyQueryLegacy;

			WFF command = null;
			if (direction == 2) {
				command = new WFF(Bd.WT(query,
					new string[] { WFx.b(props) ? (Bd.Qf(schema) ? "1" : "A.REFERENCED_TABLE_SCHEMA = " + L(schema, "'")) : (Bd.Qf(catalog) ? "1" : "A.REFERENCED_TABLE_SCHEMA = " + L(catalog, "'")),
					(Bd.Qf(table) ? "1" : "A.REFERENCED_TABLE_NAME = " + L(table, "'"))}), 1, D);
			} else {
				command = new WFF(Bd.WT(query,
					new string[] { WFx.b(props) ? (Bd.Qf(schema) ? "1" : "A.TABLE_SCHEMA = " + L(schema, "'")) : (Bd.Qf(catalog) ? "1" : "A.TABLE_SCHEMA = " + L(catalog, "'")),
					(Bd.Qf(table) ? "1" : "A.TABLE_NAME = " + L(table, "'"))}), 1, D);
			}

			WFg reader = command.v();
			try {
				while (reader.WO()) {
					String pkCatalog = (String) reader.f(0, 16), pkSchema = (String) reader.f(1, 16), pkTable = (String) reader.f(2, 16), pkColumn = (String) reader.f(3, 16),
						fkCatalog = (String) reader.f(4, 16), fkSchema = (String) reader.f(5, 16), fkTable = (String) reader.f(6, 16), fkColumn = (String) reader.f(7, 16),
						fkName = (String) reader.f(8, 16), pkName = (String) reader.f(9, 16);
					// KEY_SEQ is read with 1 as the fallback argument, and deferrability is a
					// fixed 7 for every row.
					short keySeq = Bd.n((String) reader.f(10, 16), (short) 1);
					int deferrability = 7;
					lNN key = new lNN(keySeq, pkCatalog, pkSchema, pkTable, pkColumn, fkCatalog, fkSchema, fkTable, fkColumn, pkName, fkName, deferrability, null);
					keys.k(key);
				}
			} finally {
				reader.Wp();
			}
			lNN[] result = keys.H();
			return result;
		}

		// Supplementary routines

		public static String L(String str, String quote) {
			String quoted;
			if (str == null) {
				quoted = "NULL";
			} else {
				str = str.Trim();
				quoted = quote + Bd.Dn(str, quote, quote + quote) + quote;
			}

			return quoted;
		}

		internal static WFa E(Jr properties, bool dedicated) {
			string server = properties.Wr("server");

			if (Bd.Qf(server)) {
				server = properties.Wr("host");
			}
			if (Bd.Qf(server)) {
				server = "127.0.0.1";
			}

			int port = Bd.Z(properties.Wr("port"), 3306);
			String db = properties.Wr("database");
			String user = properties.Wr("user");
			String pwd = properties.Wr("password");

			bool useSsh = Bd.hW(properties.Wr("UseSSH"), false);
			String sshServer = properties.Wr("SSHServer");
			int sshPort = Bd.Z(properties.Wr("SSHPort"), 22);
			String sshUser = properties.Wr("SSHUser");
			String sshPassword = properties.Wr("SSHPassword");
			String sshFingerprint = properties.Wr("SSHServerFingerPrint");

			WFa connection = new WFa(properties, server, port, db, user, pwd, useSsh, sshServer, sshPort, sshUser, sshPassword, sshFingerprint, dedicated);
			using (hQN<string> keys = properties.CW().c()) {
				while (keys.MoveNext()) {
					string key = keys.get_Current();
					connection.U(key, properties.Wr(key));
				}
			}

			return connection;
		}

		// Enumerate procedure parameters

		protected internal lmd[] k(string catalog, string schema, string procedure) {
			string curSchm = WFx.b(props) ? schema : catalog;
			if (curSchm == null) {
				curSchm = D.M();
			}

			try {
				laK<lmd> l = new laK<lmd>();
				int ordinal = 0;
				foreach (WFJ info in D.o(new ldh(curSchm, null, procedure), "PROCEDURE")) {
					String name = info.s();
					String paramCatalog = null;
					String paramSchema = null;
					if (WFx.b(props)) {
						paramCatalog = null;
						paramSchema = curSchm;
					} else {
						paramCatalog = curSchm;
						paramSchema = null;
					}
					int mode = ParamModeIn;
					switch (info.H()) {
						case (int) ParameterDirection.Input:
							mode = ParamModeIn;
							break;
						case (int) ParameterDirection.InputOutput:
							mode = ParamModeInOut;
							break;
						case (int) ParameterDirection.Output:
							mode = ParamModeOut;
							break;
						case (int) ParameterDirection.ReturnValue:
							mode = ParamModeReturn;
							break;
						default:
							break;
					}
					int mysqlType = WFd.v(info.k());
					String typeName = info.j();
					String size = info.R();
					String scale = info.X();
					String binary = info.L();
					int[] sizes = WFx.L(typeName, size, scale, binary);
					lmd param = new lmd(ordinal++, procedure + "." + name, paramCatalog, paramSchema, procedure, name, mode, mysqlType, sizes[0], sizes[1], sizes[2], true, false, typeName, null, null);
					l.Add(param);
				}

				return l.s(typeof(lmd));

			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			}
		}

		/// <summary>
		/// Runs SHOW DATABASES and passes the first column of each row to lNJ.q.
		/// </summary>
		private lNJ[] ListDatabases() {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			WFF command = new WFF("SHOW DATABASES", 1, D);
			WFg reader = null;
			try {
				reader = command.v();
				laK<string> l = new laK<string>();
				while (reader.WO()) {
					string name = (string) reader.lQ(0, 16);
					l.Add(name);
				}
				return lNJ.q(l.s(typeof(string)));
			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		// Supplementary routines - execution

		private Yd ExecutePreparedQuery(WFa connection, int statementId, lmV parameters, lNK[] columns) {
			WFz protocol = connection.n();
			WYu channel = protocol.o();
			WBm packet = new WBQ();

			try {
				WFd.f(packet, statementId, parameters, protocol.R());
				byte[] request = WFd.b(packet.eJ(), 0);
				WYW response = channel.H(request, true);
				if (response == null) {
					throw new uI("Statement", "No expected response packet from server.");
				}
				WFg results = new WFg(null, connection);
				results.Fd(connection.n(), response);
				results.eI();
				results.s(true);
				results.y(connection.y());
				results.G(connection.X());
				return results;
			} catch (uI e) {
				throw new uI("Statement", Bd.MY(e));
			}
		}

		/// <summary>
		/// Sends the same execute request as ExecutePreparedQuery, but reads one reply packet.
		/// Under the MySQL protocol, header 0 is an OK packet and 255 is an error packet.
		/// </summary>
		private Yd ExecutePreparedUpdate(WFa connection, int statementId, lmV parameters, ldh target, lNK[] columns) {
			WFz protocol = connection.n();
			WYu channel = protocol.o();
			WBm packet = new WBQ();

			try {
				WFd.f(packet, statementId, parameters, protocol.R());

				byte[] request = WFd.b(packet.eJ(), 0);
				WYW response = channel.H(request, true);
				if (response == null) {
					throw new uI("Statement", "No expected response packet from server.");
				}
				byte[] data = response.R(true);
				int header = WFd.A(data);
				if (header == 0) {
					WVS ok = WFd.P(new WBN(data), protocol.L(), protocol.n());
					// A positive G() is returned as the last id in text form. Key columns are
					// looked up from the target when none were passed. For example, a G() of 42
					// yields the last id "42".
					if (ok.G() > 0) {
						if (target != null && columns == null) {
							columns = this.props.lz(target.s(), target.o(), target.E());
						}
						return new WYF(ok.R(), columns == null ? null : new NC(columns), "" + ok.G());
					}
					return new WYF(ok.R());
				}
				if (header == 255) {
					WaN error = WFd.U(new WBN(data), protocol.L(), protocol.n());
					// Error code 1053 is raised as lYx with error.M(); every other error is raised
					// as uI with error.w().
					if (error.o() == 1053) {
						throw new lYx("Statement", error.M());
					}
					throw new uI("Statement", error.w());
				}
			} catch (uI e) {
				throw new uI("Statement", Bd.MY(e));
			}
			// Any other header falls through to a null result, which lW returns unchanged.
			return null;
		}

		/// <summary>
		/// Binds each supplied value by name. WFp entries go through command.j as user variables,
		/// and entries with c() equal to 1 go through command.M with only their name. All others
		/// are bound with a value string and a MySQL field type.
		/// </summary>
		private void BindParameters(WFF command, lmV parameters) {
			if (parameters != null) {
				lKK<lma> items = parameters.j();
				try {
					while (items.MoveNext()) {
						lma parameter = items.get_Current();

						if (parameter is WFp) {
							command.j(parameter.H());
						} else if (parameter.c() == 1) {
							command.M(parameter.H());
						} else {
							string value = null;

							// ux values are turned into text by WFN.D with D; other values use
							// i().
							if (parameter.T() is ux) {
								value = WFN.D((ux) parameter.T(), D);
							} else {
								value = parameter.i();
							}

							// The field type stays MySqlTypeString for null values and for driver
							// types not listed below. For example, a DataTypeInt32 value "7" binds
							// as MySqlTypeLong.
							int fieldType = MySqlTypeString;
							if (value != null) {
								int dataType = parameter.q();

								if (dataType == DataTypeBoolean) {
									fieldType = MySqlTypeBit;
								} else if (dataType == DataTypeByte) {
									fieldType = MySqlTypeTiny;
								} else if (dataType == DataTypeInt16) {
									fieldType = MySqlTypeShort;
								} else if (dataType == DataTypeInt32) {
									fieldType = MySqlTypeLong;
								} else if (dataType == DataTypeInt64) {
									fieldType = MySqlTypeLongLong;
								} else if (dataType == DataTypeBinary) {
									fieldType = MySqlTypeBlob;
									// Binary values are sent as X'...' text, MySQL's hexadecimal
									// literal form, with the blob field type.
									value = "X'" + value + "'";
								}
							}

							command.X(parameter.H(), fieldType, value);
						}
					}
				} finally {
					if (items != null) {
						((IDisposable) items).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Binds values to declared procedure parameters. A supplied value whose upper-cased name
		/// matches the declared name is preferred, and the value at the same position is the
		/// fallback. With declared (A, B) and values named (b, a), A takes position 1 and B takes
		/// position 0. OUT parameters are registered by name through command.M, without a value.
		/// </summary>
		private void BindProcedureParameters(WFF command, lmd[] procParams, lmV values) {
			if (values != null) {
				int count = procParams == null ? 0 : procParams.Length;
				hYV<string, int> positions = new hYV<string, int>();
				for (int i = 0; i < count; ++i) {
					string valueName = values.k(i).H();
					positions.y(valueName.ToUpper(), i);
				}
				for (int i = 0; i < count; ++i) {
					lmd procParam = procParams[i];

					if (procParam.b() == ParamModeOut) {
						command.M(procParam.D());
					} else {
						string paramName = procParam.D();
						int position = i;
						if (positions.ContainsKey(paramName.ToUpper())) {
							position = positions.D(paramName.ToUpper());
						}

						lma parameter = values.k(position);
						if (parameter is WFp) {
							command.j(parameter.H());
						} else {
							string value = null;

							if (parameter.T() is ux) {
								value = WFN.D((ux) parameter.T(), D);
							} else {
								value = parameter.i();
							}

							int fieldType = MySqlTypeString;

							if (value != null) {
								string typeName = procParam.H();

								// BOOLEAN parameters bind as MySqlTypeBit. DATETIME values are
								// parsed by ux.w and re-sent as yyyy-MM-dd HH:mm:ss text with the
								// string field type.
								if (hth.M(typeName, "BOOLEAN")) {
									fieldType = MySqlTypeBit;
								} else if (hth.M(typeName, "DATETIME")) {
									value = ux.w(value).ld("yyyy-MM-dd HH:mm:ss");
								}
							}

							command.X(procParam.D(), fieldType, value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Extracts the procedure name from raw call text. An opening { and a CALL keyword are
		/// skipped when they lead the text. The owner comes from Bd.hq over the o() and s() parts,
		/// and D.M() is used when that is null.
		/// </summary>
		private ldh ParseProcedureName(string sql) {
			ldg parser = new ldg(sql);
			ldu token = parser.M();

			if (token.G("{")) {
				parser.s();
				token = parser.M();
			}

			if (token.G("CALL")) {
				parser.s();
			}

			ldh name = leK.X(parser);
			String owner = Bd.hq(name.o(), name.s());
			String procName = name.E();

			if (owner == null) {
				owner = D.M();
			}

			return new ldh(owner, null, procName);
		}

		/// <summary>
		/// Returns true only when the first token's text equals SET under ordinal Equals. A parse
		/// exception is swallowed and gives false.
		/// </summary>
		private bool IsSetStatement(lmx query) {
			ldg parser = null;
			if (query != null && query.M() != null) {
				parser = new ldg(query.M().b());
				try {
					if (parser.s().s.Equals("SET")) {
						return true;
					}
				} catch (Exception) {
					// ignored
				}
			}
			return false;
		}

		// Supplementary routines - Specific

		private lmd[] GetProcedureParametersFromSchema(string catalog, string schema, string procedure, bool withDatetimePrecision) {
			if (D == null) {
				throw new uI("DataContext", "The connection is not open.");
			}

			EnsureOpen(D);

			string curSchm = WFx.b(props) ? schema : catalog;
			if (curSchm == null) {
				curSchm = D.M();
			}

			htg sql = new htg();
			sql.It("SELECT `p`.`SPECIFIC_SCHEMA` AS `catalogname`, `p`.`SPECIFIC_NAME` AS `procname`, `p`.`PARAMETER_NAME` AS `parametername`, ");
			sql.It("`p`.`PARAMETER_MODE` AS `parametermode`, `p`.`DATA_TYPE` AS `datatype`, `p`.`CHARACTER_MAXIMUM_LENGTH` AS `charactermaximumlength`, ");
			sql.It("`p`.`NUMERIC_PRECISION` AS `numericprecision`, `p`.`NUMERIC_SCALE` AS `numericscale`");
			if (withDatetimePrecision) {
				sql.It(", `p`.`DATETIME_PRECISION` AS `datetimeprecision`");
			}
			sql.It(" FROM `information_schema`.`parameters` AS `p`");
			sql.It(" WHERE");
			sql.It(" `p`.`ROUTINE_TYPE`='PROCEDURE'");
			sql.It(" AND " + "`p`.`SPECIFIC_NAME`=" + L(procedure, "'"));
			if (!Bd.Qf(curSchm)) {
				sql.It(" AND " + "`p`.`SPECIFIC_SCHEMA`=" + L(curSchm, "'"));
			}
			sql.It(" ORDER BY `p`.`ORDINAL_POSITION`");

			int catalogIndex = 0, procNameIndex = 1, paramNameIndex = 2, modeIndex = 3, dataTypeIndex = 4, charLengthIndex = 5, precisionIndex = 6, scaleIndex = 7, datetimePrecisionIndex = 8;

			WFF command = new WFF(sql.ToString(), 1, D);
			WFg reader = null;

			try {
				reader = command.v();
				laK<lmd> l = new laK<lmd>();
				int ordinal = 0;

				bool[] isBinary = new bool[1];

				while (reader.WO()) {
					String dt = ((String) reader.lQ(dataTypeIndex, 16)).ToUpper();
					int mysqlType = WFd.v(dt, isBinary);
					String systemType = dt;
					systemType = systemType.ToLower();

					String paramName = (String) reader.lQ(paramNameIndex, 16), procName = (String) reader.lQ(procNameIndex, 16);

					String owner = (String) reader.lQ(catalogIndex, 16);
					string paramCatalog = null;
					string paramSchema = null;
					if (WFx.b(props)) {
						paramCatalog = null;
						paramSchema = owner;
					} else {
						paramCatalog = owner;
						paramSchema = null;
					}

					int datetimePrecision = 0;
					if (withDatetimePrecision) {
						datetimePrecision = Bd.Z((String) reader.lQ(datetimePrecisionIndex, 16), -1);
					}
					int precision = Bd.Z((String) reader.lQ(precisionIndex, 16), -1);
					int scale = Bd.Z((String) reader.lQ(scaleIndex, 16), -1);
					int charLength = Bd.Z((String) reader.lQ(charLengthIndex, 16), -1);

					int dataType, columnSize;
					switch (mysqlType) {
						case MySqlTypeTiny:
							dataType = DataTypeByte; columnSize = 3;
							break;

						case MySqlTypeShort:
							dataType = DataTypeInt16; columnSize = 5;
							break;

						case MySqlTypeInt24:
							dataType = DataTypeInt32; columnSize = 7;
							break;

						case MySqlTypeLong:
							dataType = DataTypeInt32; columnSize = 10;
							break;

						case MySqlTypeBit:
							dataType = DataTypeBoolean;
							// For BIT, a precision of -1 becomes size 0, and a scale of -1 becomes
							// 0.
							if (precision == -1) {
								precision = 0;
							}
							columnSize = precision;
							if (scale == -1) {
								scale = 0;
							}
							break;

						case MySqlTypeLongLong:
							dataType = DataTypeInt64; columnSize = 19;
							break;

						case MySqlTypeFloat:
							dataType = DataTypeFloat; columnSize = precision;
							if (scale >= 31) {
								scale = -1;
							}
							break;

						case MySqlTypeDouble:
							dataType = DataTypeDouble; columnSize = precision;
							if (scale >= 31) {
								scale = -1;
							}
							break;

						case MySqlTypeDecimal:
						case MySqlTypeNewDecimal:
							dataType = DataTypeDecimal; columnSize = precision;
							break;

						case MySqlTypeDate:
						case MySqlTypeNewDate:
							dataType = DataTypeDate; precision = columnSize = 10; scale = 0;
							break;

						case MySqlTypeYear:
							dataType = DataTypeDate; precision = columnSize = 0; scale = 0;
							break;

						case MySqlTypeTimestamp:
						case MySqlTypeDateTime:
						case MySqlTypeTimestamp2:
						case MySqlTypeDateTime2:
							dataType = DataTypeDateTime; precision = columnSize = 19;
							if (withDatetimePrecision) {
								scale = datetimePrecision;
							} else {
								scale = 0;
							}
							break;

						case MySqlTypeTime:
						case MySqlTypeTime2:
							dataType = DataTypeTime; precision = columnSize = 8;
							if (withDatetimePrecision) {
								scale = datetimePrecision;
							} else {
								scale = 0;
							}
							break;

						case MySqlTypeString:
						case MySqlTypeVarString:
						case MySqlTypeTinyBlob:
							dataType = isBinary[0] ? DataTypeBinary : DataTypeString;
							precision = columnSize = charLength;
							scale = 0;
							break;

						case MySqlTypeMediumBlob:
						case MySqlTypeLongBlob:
						case MySqlTypeBlob:
							dataType = isBinary[0] ? DataTypeBinary : DataTypeString;
							precision = columnSize = charLength;
							// Blob types whose length came back as -1 or less are reported as
							// int.MaxValue.
							if (precision <= -1) {
								precision = columnSize = int.MaxValue;
							}
							scale = 0;
							break;

						case MySqlTypeEnum:
						case MySqlTypeSet:
							dataType = DataTypeString; precision = columnSize = charLength;
							scale = 0;
							break;

						case MySqlTypeGeometry:
							dataType = DataTypeBinary; precision = columnSize = 25;
							scale = 0;
							break;

						default:
							dataType = DataTypeObject; precision = columnSize = 0;
							scale = 0;
							break;
					}

					String modeName = (String) reader.lQ(modeIndex, 16);
					// Mode text that matches none of IN, OUT or INOUT counts as IN.
					int mode = ParseParameterMode(modeName);
					// The qualified name joins the requested procedure name and the parameter name
					// with a dot, for example p.x. The routine name slot uses SPECIFIC_NAME from
					// the server.
					lmd param = new lmd(ordinal++, procedure + "." + paramName, paramCatalog, paramSchema, procName, paramName, mode, dataType, columnSize, precision, scale, true, false, systemType, null, null);
					l.Add(param);
				}

				return l.s(typeof(lmd));

			} catch (uI e) {
				throw new uI("DataContext", hzl.X(e));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
			}
		}

		private int ParseParameterMode(string mode) {
			if (Bd.hy(mode, "IN")) {
				return ParamModeIn;
			}
			if (Bd.hy(mode, "OUT")) {
				return ParamModeOut;
			}
			if (Bd.hy(mode, "INOUT")) {
				return ParamModeInOut;
			}

			return ParamModeIn;
		}

		/// <summary>
		/// Runs select version() on the given connection, and no returned row counts as an error.
		/// The version text is reported through props.Cu().ha when Cu() is not null. Any failure is
		/// rethrown as a plain Exception prefixed with Test connection failed. The reader and the
		/// command are released in finally.
		/// </summary>
		private void TestConnection(WFa connection) {
			WFF command = null;

			WFg reader = null;
			try {
				command = new WFF("select version()", 1, connection);
				reader = command.v();

				if (!reader.WO()) {
					throw new Exception("Check version failed.");
				}

				String ver = (String) reader.Wg(0);
				if (this.props != null && this.props.Cu() != null) {
					this.props.Cu().ha(3, "testConnection", "Connection tested successfully, version: " + ver);
				}
			} catch (Exception ex) {
				throw new Exception("Test connection failed, error: " + Bd.MY(ex));
			} finally {
				if (reader != null) {
					reader.Wp();
				}
				if (command != null) {
					command.uF();
				}
			}
		}

		/// <summary>
		/// Returns the digits inside the parentheses of a COLUMN_TYPE text, taken with hth.H and
		/// passed to Bd.Z with -1 as the fallback argument. When no '(' appears after position 0,
		/// it returns 0. For example, datetime(3) gives 3 and time gives 0.
		/// </summary>
		private int GetFractionalPrecision(WFg reader, int index) {
			String typeText = (String) reader.lQ(index, 16);
			int precision;

			if (typeText.IndexOf('(') > 0) {
				precision = Bd.Z(hth.H(typeText, typeText.IndexOf('(') + 1, typeText.IndexOf(')')), -1);
			} else {
				precision = 0;
			}

			return precision;
		}
	}
}

/*
 * Provides a MySQL data context built on one connection held in dvp. It opens, tests and
 * reconnects that connection, controls transactions and autocommit, reads catalog metadata from
 * INFORMATION_SCHEMA, creates and runs commands, and groups statements into batches. The metadata
 * methods share one pattern: resolve the schema from either the schema pattern or the catalog
 * depending on Njp.q(settings), fall back to dvp.y(), quote literals with x, read rows by fixed
 * column index, and rewrap AN errors under "DataContext". QG creates commands and tH runs them,
 * routing each to prepared-statement packets, plain SQL or a stored-procedure call whose
 * parameters come from td. tS queues batch rows and QX runs them, ee and em then map a flat row
 * index back to its group, and fp reconnects through QU and Qm when EnsureOpen has thrown its
 * "[RETRY]"-tagged error.
 */
using dn100q;
using System;

namespace dmp230t
{
	internal class Njf : bL, bQ, xs, Lsx
	{
		/// <summary>
		/// The open connection used by most methods, with null meaning no connection. Qm sets it
		/// and QU closes and clears it, and fp runs both in turn to reconnect. Most metadata and
		/// transaction methods throw when it is null, and EnsureOpen also rejects it when dvp.iH()
		/// is false.
		/// </summary>
		protected internal Njd dvp;

		private Ec settings;

		/// <summary>
		/// Groups of queued rows, created on the first tS call. A new row joins the last group when
		/// its statement text matches that group's, and otherwise starts a new group. QJ, QX, ee
		/// and em treat a null list as empty.
		/// </summary>
		private LRo<Ntx> batches;

		/// <summary>
		/// Total rows queued across all groups, not the number of groups. It is incremented once
		/// per tS call and reset by QJ. QX sizes its result array from it, and ee and em use it as
		/// the upper bound for indexes.
		/// </summary>
		private int batchCount = 0;

		/// <summary>
		/// When this is 1, H also flags columns whose COLUMN_KEY is UNI as primary keys. Any other
		/// value flags only PRI columns.
		/// </summary>
		private int uniqueKeyMode = 0;

		/// <summary>
		/// Foreign-key template that p uses when the server's major version is 8 or more. It joins
		/// TABLE_CONSTRAINTS to keep FOREIGN KEY constraints and fills PK_NAME from the referenced
		/// table's first UNIQUE or PRIMARY KEY constraint.
		/// </summary>
		private string foreignKeyQuery;

		/// <summary>
		/// Foreign-key template that p uses below major version 8. It reports PK_NAME as NULL and
		/// finds foreign-key columns by a non-null REFERENCED_COLUMN_NAME instead of a constraint
		/// join.
		/// </summary>
		private string legacyForeignKeyQuery;

		public Njf(Ec connectionSettings)
		{
			settings = connectionSettings;
			// Both templates read settings through Njp.q, so j must run after settings is
			// assigned.
			j();
		}

		/// <summary>
		/// Builds both foreign-key templates. When Njp.q(settings) holds, table schemas go into
		/// PKTABLE_SCHEM and FKTABLE_SCHEM and the _CAT columns are NULL; otherwise the schemas go
		/// into the _CAT columns. The column order here fixes the indexes 0 to 10 that p reads, and
		/// the {0} and {1} slots take the filter conditions that p builds.
		/// </summary>
		public void j()
		{
			foreignKeyQuery = "SELECT " + ((!Njp.q(settings)) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL") + " AS PKTABLE_CAT, " + (Njp.q(settings) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL") + " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, " + (Njp.q(settings) ? "NULL" : "A.TABLE_SCHEMA") + " AS FKTABLE_CAT, " + (Njp.q(settings) ? "A.TABLE_SCHEMA" : "NULL") + " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, (SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = A.REFERENCED_TABLE_SCHEMA AND TABLE_NAME = A.REFERENCED_TABLE_NAME AND CONSTRAINT_TYPE IN ('UNIQUE', 'PRIMARY KEY') LIMIT 1) AS PK_NAME, A.ORDINAL_POSITION AS KEY_SEQ FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS B USING (TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_NAME) WHERE B.CONSTRAINT_TYPE = 'FOREIGN KEY' AND {0} AND {1}";
			legacyForeignKeyQuery = "SELECT " + ((!Njp.q(settings)) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL") + " AS PKTABLE_CAT, " + (Njp.q(settings) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL") + " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, " + (Njp.q(settings) ? "NULL" : "A.TABLE_SCHEMA") + " AS FKTABLE_CAT, " + (Njp.q(settings) ? "A.TABLE_SCHEMA" : "NULL") + " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, NULL AS PK_NAME, A.ORDINAL_POSITION AS KEY_SEQ FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A WHERE A.REFERENCED_COLUMN_NAME IS NOT NULL AND {0} AND {1}";
		}

		public bool Qt()
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			Ntc reader = null;
			try
			{
				NjU command = new NjU("SELECT @@session.autocommit", 1, dvp);
				reader = command.M();
				if (reader.mR())
				{
					return 1 == (int)reader.Qa(0, 11);
				}
				return false;
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		public void Qb(bool autoCommit)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			try
			{
				// true sends SET autocommit=1 and false sends SET autocommit=0.
				NjU command = new NjU("SET autocommit=" + (autoCommit ? "1" : "0"), 1, dvp);
				command.E();
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		/// <summary>
		/// BEGIN here, COMMIT in Qf and ROLLBACK in QR are sent as plain statements on dvp, so they
		/// act only on that session. A command that QG placed on a separate connection is not
		/// covered by this transaction.
		/// </summary>
		public void QW()
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			try
			{
				NjU command = new NjU("BEGIN", 1, dvp);
				command.E();
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		public void Qf()
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			try
			{
				NjU command = new NjU("COMMIT", 1, dvp);
				command.E();
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		public void QR()
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			try
			{
				NjU command = new NjU("ROLLBACK", 1, dvp);
				command.E();
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		/// <summary>
		/// Only checks that the connection is open. The -1 result is returned whatever the server
		/// state.
		/// </summary>
		public int QN()
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			return -1;
		}

		/// <summary>
		/// Maps the numeric level to a MySQL level name: 256 gives READ UNCOMMITTED, 4096 gives
		/// READ COMMITTED, 65536 and -1 give REPEATABLE READ, and 1048576 gives SERIALIZABLE. Any
		/// other value throws the not-supported AN before anything is sent. The SET SESSION form
		/// changes the level for later transactions on this connection.
		/// </summary>
		public void Qc(int isolationLevel)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string levelName;
			switch (isolationLevel)
			{
			default:
				throw new AN("DataContext", LUL.s("Feature is not supported.", ""));
			case 256:
				levelName = "READ UNCOMMITTED";
				break;
			case -1:
			case 65536:
				levelName = "REPEATABLE READ";
				break;
			case 4096:
				levelName = "READ COMMITTED";
				break;
			case 1048576:
				levelName = "SERIALIZABLE";
				break;
			}
			try
			{
				NjU command = new NjU("SET SESSION TRANSACTION ISOLATION LEVEL " + levelName, 1, dvp);
				command.E();
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		public void Qk()
		{
		}

		/// <summary>
		/// Lists databases. With no connection and an Azure scheme (AzureAD, AzurePassword or
		/// AzureMSI) whose oauthaccesstoken is empty, it returns an empty array when initiateoauth
		/// is OFF and throws otherwise. Every other closed case throws. When Njp.q(settings) holds,
		/// databases are reported as schemas by Qi, so this method returns an empty array.
		/// </summary>
		public dUU[] QQ()
		{
			if (dvp == null)
			{
				string azureScheme = settings.mf("");
				if (fi.RO(azureScheme, "AzureAD") || fi.RO(azureScheme, "AzurePassword") || fi.RO(azureScheme, "AzureMSI"))
				{
					string initiateOauth = settings.mf("initiateoauth");
					string oauthAccessToken = settings.mf("oauthaccesstoken");
					if (fi.hz(oauthAccessToken))
					{
						if (fi.RO(initiateOauth, "OFF"))
						{
							return new dUU[0];
						}
						throw new AN("DataContext", "The token for Azure doesn't exists.");
					}
				}
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			if (Njp.q(settings))
			{
				return new dUU[0];
			}
			return ListDatabases();
		}

		/// <summary>
		/// Counterpart of QQ, with the same closed-connection Azure handling. When Njp.q(settings)
		/// holds, each database from SHOW DATABASES becomes a schema with a null catalog; otherwise
		/// the result is an empty array.
		/// </summary>
		public dLL[] Qi(string database)
		{
			if (dvp == null)
			{
				string azureScheme = settings.mf("");
				if (fi.RO(azureScheme, "AzureAD") || fi.RO(azureScheme, "AzurePassword") || fi.RO(azureScheme, "AzureMSI"))
				{
					string initiateOauth = settings.mf("initiateoauth");
					string oauthAccessToken = settings.mf("oauthaccesstoken");
					if (fi.hz(oauthAccessToken))
					{
						if (fi.RO(initiateOauth, "OFF"))
						{
							return new dLL[0];
						}
						throw new AN("DataContext", "The token for Azure doesn't exists.");
					}
				}
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			LRo<dLL> schemas = new LRo<dLL>();
			if (Njp.q(settings))
			{
				dUU[] databases = ListDatabases();
				foreach (dUU item in databases)
				{
					schemas.Add(new dLL(null, item.w(), null));
				}
				return schemas.T(typeof(dLL));
			}
			return new dLL[0];
		}

		/// <summary>
		/// Collects tables and views for each requested type. Null or empty types default to TABLE
		/// and VIEW. TABLE and SYSTEM VIEW go to h, VIEW goes to K, and unrecognised types are
		/// skipped. A type listed twice is queried twice, so its rows appear twice.
		/// </summary>
		public dLV[] d(string catalog, string schemaPattern, string tableNamePattern, string[] types)
		{
			if (types == null || types.Length == 0)
			{
				string[] defaultTypes = new string[2];
				defaultTypes[0] = "TABLE";
				defaultTypes[1] = "VIEW";
				types = defaultTypes;
			}
			LRj tables = new LRj();
			foreach (string tableType in types)
			{
				if (fi.RO("TABLE", tableType))
				{
					tables.q(h(catalog, schemaPattern, tableNamePattern, "TABLE"));
				}
				else if (fi.RO("VIEW", tableType))
				{
					tables.q(K(catalog, schemaPattern, tableNamePattern));
				}
				else if (fi.RO("SYSTEM VIEW", tableType))
				{
					tables.q(h(catalog, schemaPattern, tableNamePattern, "SYSTEM VIEW"));
				}
			}
			return tables.D();
		}

		/// <summary>
		/// Queries INFORMATION_SCHEMA.TABLES. The schema filter is schemaPattern when
		/// Njp.q(settings) holds and catalog otherwise, and dvp.y() replaces it when that value is
		/// null. The TABLE type selects both BASE TABLE and SYSTEM VERSIONED rows.
		/// </summary>
		public dLV[] h(string catalog, string schemaPattern, string tableNamePattern, string type)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			string typeFilter = null;
			if (fi.RO("TABLE", type))
			{
				typeFilter = "(TABLE_TYPE='BASE TABLE' OR TABLE_TYPE='SYSTEM VERSIONED')";
			}
			else if (fi.RO("SYSTEM VIEW", type))
			{
				typeFilter = "TABLE_TYPE='SYSTEM VIEW'";
			}
			NQN sql = new NQN();
			sql.YX("SELECT TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, TABLE_COMMENT AS `remarks` FROM INFORMATION_SCHEMA.TABLES");
			if (!fi.hz(typeFilter))
			{
				sql.YX(" WHERE ").YX(typeFilter);
			}
			if (!fi.hz(schema))
			{
				// The schema value goes through x, which trims it, escapes backslashes and wraps
				// it in single quotes.
				sql.YX(" AND TABLE_SCHEMA = ").YX(x(schema, "'"))
					.YX(" ");
			}
			// These indexes follow the SELECT list: 1 is TABLE_SCHEMA, 2 is TABLE_NAME and 3 is
			// TABLE_COMMENT.
			int schemaIndex = 1;
			int nameIndex = 2;
			int remarksIndex = 3;
			NjU command = new NjU(sql.ToString(), 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				LRo<dLV> tables = new LRo<dLV>();
				while (reader.mR())
				{
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					string tableCatalog;
					string tableSchema;
					// The server's TABLE_SCHEMA is reported as either the catalog or the schema,
					// never both. Njp.q(settings) picks which one, in the same way it picked the
					// filter.
					if (Njp.q(settings))
					{
						tableCatalog = null;
						tableSchema = schemaName;
					}
					else
					{
						tableCatalog = schemaName;
						tableSchema = null;
					}
					string tableName = (string)reader.Qa(nameIndex, 16);
					string remarks = (string)reader.Qa(remarksIndex, 16);
					dLV table = new dLV(tableCatalog, tableSchema, tableName, "TABLE", null, remarks, false, null);
					tables.Add(table);
				}
				return tables.T(typeof(dLV));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		/// <summary>
		/// Lists views from INFORMATION_SCHEMA.VIEWS, using the same schema resolution and the same
		/// catalog or schema split as h. Each row becomes a dLV of type VIEW with no remarks.
		/// </summary>
		public dLV[] K(string catalog, string schemaPattern, string tableNamePattern)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			NQN sql = new NQN();
			sql.YX("select TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, IS_UPDATABLE, VIEW_DEFINITION AS definition FROM INFORMATION_SCHEMA.VIEWS");
			if (!fi.hz(schema))
			{
				sql.YX(" WHERE TABLE_SCHEMA = ").YX(x(schema, "'"))
					.YX(" ");
			}
			int schemaIndex = 1;
			int nameIndex = 2;
			NjU command = new NjU(sql.ToString(), 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				LRo<dLV> views = new LRo<dLV>();
				while (reader.mR())
				{
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					string viewCatalog;
					string viewSchema;
					if (Njp.q(settings))
					{
						viewCatalog = null;
						viewSchema = schemaName;
					}
					else
					{
						viewCatalog = schemaName;
						viewSchema = null;
					}
					string viewName = (string)reader.Qa(nameIndex, 16);
					dLV view = new dLV(viewCatalog, viewSchema, viewName, "VIEW", null, null, false, null);
					views.Add(view);
				}
				return views.T(typeof(dLV));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		/// <summary>
		/// Describes the columns of one table in ORDINAL_POSITION order. NjA.K turns each DATA_TYPE
		/// into a type code, which the switch below maps to a column type, size, precision and
		/// scale. The table name is matched exactly with =, not as a pattern.
		/// </summary>
		public dUL[] H(string catalog, string schemaPattern, string tableNamePattern, string columnNamePattern)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			NQN sql = new NQN();
			sql.YX("SELECT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, c.DATA_TYPE AS `datatype`, c.COLUMN_TYPE AS `columntype`, c.IS_NULLABLE, c.COLUMN_KEY, c.CHARACTER_MAXIMUM_LENGTH as `columnsize`, c.NUMERIC_PRECISION as `precision`, c.NUMERIC_SCALE as `scale`, c.EXTRA as `extra`, c.COLUMN_COMMENT as `description` ");
			sql.YX("FROM INFORMATION_SCHEMA.COLUMNS c  ");
			sql.YX("WHERE ");
			sql.YX("c.TABLE_NAME = ").YX(x(tableNamePattern, "'"))
				.YX(" ");
			if (!fi.hz(schema))
			{
				sql.YX("AND c.TABLE_SCHEMA = ").YX(x(schema, "'"))
					.YX(" ");
			}
			sql.YX(" ORDER BY c.ORDINAL_POSITION");
			int schemaIndex = 0;
			int tableIndex = 1;
			int columnIndex = 2;
			int dataTypeIndex = 3;
			int columnTypeIndex = 4;
			int nullableIndex = 5;
			int keyIndex = 6;
			int sizeIndex = 7;
			int precisionIndex = 8;
			int scaleIndex = 9;
			int extraIndex = 10;
			int descriptionIndex = 11;
			// Fixed sizes for numeric column types come from the provider that settings supplies
			// when it is an xd, and otherwise from a gN built with null.
			gd sizeProvider = null;
			if ((object)settings is xd)
			{
				sizeProvider = ((xd)(object)settings).kU();
			}
			else
			{
				sizeProvider = new gN(null);
			}
			NjU command = new NjU(sql.ToString(), 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				LRo<dUL> columns = new LRo<dUL>();
				int ordinal = 0;
				// A one-element array passed to NjA.K with each row. The string and blob cases
				// read it back to choose column type 1 over 16.
				bool[] isCharacterData = new bool[1];
				while (reader.mR())
				{
					string dataType = ((string)reader.Qa(dataTypeIndex, 16)).ToUpper();
					int typeCode = NjA.K(dataType, isCharacterData);
					string systemDataType = dataType.ToLower();
					string columnName = (string)reader.Qa(columnIndex, 16);
					bool isNullable = fi.RO("YES", (string)reader.Qa(nullableIndex, 16));
					bool isPrimaryKey = fi.RO("PRI", (string)reader.Qa(keyIndex, 16));
					if (uniqueKeyMode == 1)
					{
						isPrimaryKey |= fi.RO("UNI", (string)reader.Qa(keyIndex, 16));
					}
					string tableName = (string)reader.Qa(tableIndex, 16);
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					string tableCatalog;
					string tableSchema;
					if (Njp.q(settings))
					{
						tableCatalog = null;
						tableSchema = schemaName;
					}
					else
					{
						tableCatalog = schemaName;
						tableSchema = null;
					}
					int columnType;
					int columnSize;
					int precision;
					int scale;
					// Maps each type code. Integer-like codes take their size from sizeProvider,
					// their precision from NUMERIC_PRECISION and scale 0. Code 16 uses
					// NUMERIC_PRECISION as both size and precision, with scale -1. Date and time
					// codes use the fixed sizes 10, 19 or 8. Codes not listed become type 13 with
					// size and precision 0.
					switch (typeCode)
					{
					case 1:
						columnType = 2;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = 0;
						break;
					case 2:
						columnType = 10;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = 0;
						break;
					case 13:
						columnType = 10;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = 0;
						break;
					case 3:
					case 9:
						columnType = 11;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = 0;
						break;
					case 16:
						columnType = 3;
						precision = (columnSize = fi.RL((string)reader.Qa(precisionIndex, 16), -1));
						scale = -1;
						break;
					case 8:
						columnType = 12;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = 0;
						break;
					case 4:
						columnType = 15;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = fi.RL((string)reader.Qa(scaleIndex, 16), -1);
						// A NUMERIC_SCALE of 31 or more becomes -1. For example, a scale of 31
						// gives -1 while 30 is kept.
						if (scale >= 31)
						{
							scale = -1;
						}
						break;
					case 5:
						columnType = 8;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = fi.RL((string)reader.Qa(scaleIndex, 16), -1);
						if (scale >= 31)
						{
							scale = -1;
						}
						break;
					case 0:
					case 246:
						columnType = 7;
						columnSize = sizeProvider.C(columnType);
						precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
						scale = fi.RL((string)reader.Qa(scaleIndex, 16), -1);
						break;
					case 10:
					case 14:
						columnType = 5;
						precision = (columnSize = 10);
						scale = -1;
						break;
					case 7:
					case 12:
					case 17:
					case 18:
						columnType = 6;
						precision = (columnSize = 19);
						// The scale is the fractional-second digits from COLUMN_TYPE: datetime(3)
						// gives 3 and plain datetime gives 0.
						scale = GetTimePrecision(reader, columnTypeIndex);
						break;
					case 11:
					case 19:
						columnType = 17;
						precision = (columnSize = 8);
						scale = GetTimePrecision(reader, columnTypeIndex);
						break;
					case 254:
						columnType = (isCharacterData[0] ? 1 : 16);
						precision = (columnSize = fi.RL((string)reader.Qa(sizeIndex, 16), -1));
						scale = -1;
						break;
					case 253:
						columnType = (isCharacterData[0] ? 1 : 16);
						precision = (columnSize = fi.RL((string)reader.Qa(sizeIndex, 16), -1));
						scale = -1;
						break;
					case 249:
						columnType = (isCharacterData[0] ? 1 : 16);
						precision = (columnSize = fi.RL((string)reader.Qa(sizeIndex, 16), -1));
						scale = -1;
						break;
					case 250:
					case 251:
					case 252:
						columnType = (isCharacterData[0] ? 1 : 16);
						// For these codes a failed size read falls back to -1, and a size of -1 or
						// less is widened to int.MaxValue, which is 2147483647.
						try
						{
							precision = (columnSize = fi.RL((string)reader.Qa(sizeIndex, 16), -1));
						}
						catch (Exception)
						{
							precision = (columnSize = -1);
						}
						if (precision <= -1)
						{
							precision = (columnSize = int.MaxValue);
						}
						scale = -1;
						break;
					case 247:
					case 248:
						columnType = 16;
						precision = (columnSize = fi.RL((string)reader.Qa(sizeIndex, 16), -1));
						scale = -1;
						break;
					case 255:
						columnType = 1;
						// Code 255 reports type 1 with a fixed size of 25, and code 245 below
						// reports type 16 with a fixed size of 1073741824.
						precision = (columnSize = 25);
						scale = -1;
						break;
					case 245:
						columnType = 16;
						precision = (columnSize = 1073741824);
						scale = -1;
						break;
					default:
						columnType = 13;
						columnSize = 0;
						precision = 0;
						scale = -1;
						break;
					}
					bool isAutoIncrement = false;
					// EXTRA is split on commas, and any entry equal to AUTO_INCREMENT marks the
					// column as auto-increment. A null split result leaves the flag false.
					string[] extras = fi.Jw((string)reader.Qa(extraIndex, 16), ",");
					if (extras != null)
					{
						foreach (string extra in extras)
						{
							if (fi.RO("AUTO_INCREMENT", extra))
							{
								isAutoIncrement = true;
								break;
							}
						}
					}
					string description = (string)reader.Qa(descriptionIndex, 16);
					// Attaches the lowercased server DATA_TYPE to the column as a SystemDataType
					// name and value pair.
					LRo<string> dataTypeNames = new LRo<string>();
					dataTypeNames.Add("SystemDataType");
					dataTypeNames.Add(systemDataType);
					// ordinal counts rows from 0 in result order, which follows ORDINAL_POSITION.
					dUL column = new dUL(ordinal++, tableCatalog, tableSchema, tableName, columnName, columnType, 0, columnSize, precision, scale, false, false, false, isNullable, false, isPrimaryKey, isAutoIncrement, description, (string)null, (System.Collections.Generic.IList<string>)dataTypeNames);
					columns.Add(column);
				}
				return columns.T(typeof(dUL));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		/// <summary>
		/// Lists the index columns of one table from INFORMATION_SCHEMA.STATISTICS, ordered by
		/// NON_UNIQUE, INDEX_NAME and SEQ_IN_INDEX. Unique indexes therefore come before non-unique
		/// ones, and each index's columns stay in sequence.
		/// </summary>
		public dUW[] tR(string catalog, string schemaPattern, string tableNamePattern)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			NQN sql = new NQN();
			sql.YX("SELECT `TABLE_SCHEMA` AS `TABLE_CAT`, NULL AS `TABLE_SCHEM`, `TABLE_NAME`, `NON_UNIQUE`, NULL AS `INDEX_QUALIFIER`, `INDEX_NAME`, 3 AS `TYPE`, `SEQ_IN_INDEX` AS `ORDINAL_POSITION`, `COLUMN_NAME`, `COLLATION` AS `ASC_OR_DESC`, `CARDINALITY`, 0 AS `PAGES`, NULL AS `FILTER_CONDITION` FROM `INFORMATION_SCHEMA`.`STATISTICS` ");
			sql.YX("WHERE ").YX("`TABLE_NAME` = ").YX(x(tableNamePattern, "'"))
				.YX(" ");
			if (!fi.hz(schema))
			{
				sql.YX("AND `TABLE_SCHEMA` = ").YX(x(schema, "'"))
					.YX(" ");
			}
			sql.YX("ORDER BY `NON_UNIQUE`, `INDEX_NAME`, `SEQ_IN_INDEX`");
			int schemaIndex = 0;
			int tableIndex = 2;
			int nonUniqueIndex = 3;
			int indexNameIndex = 5;
			int typeIndex = 6;
			int ordinalIndex = 7;
			int columnIndex = 8;
			int sortOrderIndex = 9;
			Ntc reader = null;
			LRo<dUW> indexes = new LRo<dUW>();
			NjU command = new NjU(sql.ToString(), 1, dvp);
			try
			{
				reader = command.M();
				while (reader.mR())
				{
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					string tableCatalog;
					string tableSchema;
					if (Njp.q(settings))
					{
						tableCatalog = null;
						tableSchema = schemaName;
					}
					else
					{
						tableCatalog = schemaName;
						tableSchema = null;
					}
					string tableName = (string)reader.Qa(tableIndex, 16);
					// Only a NON_UNIQUE value that fi.RL turns into 0 clears nonUnique. dUW
					// receives the inverse, a unique flag.
					bool nonUnique = true;
					if (fi.RL((string)reader.Qa(nonUniqueIndex, 16), 0) == 0)
					{
						nonUnique = false;
					}
					string indexName = (string)reader.Qa(indexNameIndex, 16);
					bool isPrimaryKey = false;
					// The index named PRIMARY is reported as the primary key.
					if (fi.RO(indexName, "PRIMARY"))
					{
						isPrimaryKey = true;
					}
					int indexType = fi.RL((string)reader.Qa(typeIndex, 16), 3);
					int ordinalPosition = fi.RL((string)reader.Qa(ordinalIndex, 16), 0);
					string columnName = (string)reader.Qa(columnIndex, 16);
					string sortOrder = (string)reader.Qa(sortOrderIndex, 16);
					// SEQ_IN_INDEX counts from 1, so ordinalPosition - 1 passes 0 for the first
					// column of an index.
					dUW index = new dUW(tableCatalog, tableSchema, tableName, indexName, columnName, !nonUnique, isPrimaryKey, indexType, sortOrder, ordinalPosition - 1, null);
					indexes.Add(index);
				}
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
			return indexes.D();
		}

		/// <summary>
		/// Lists stored procedures in the resolved schema. ROUTINE_TYPE='PROCEDURE' leaves out
		/// functions.
		/// </summary>
		public dLN[] tV(string catalog, string schemaPattern, string procedureNamePattern)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			NQN sql = new NQN();
			sql.YX("SELECT routine_name as name, routine_schema as `schema`, routine_type as type, routine_catalog as catalog FROM INFORMATION_SCHEMA.Routines WHERE ROUTINE_TYPE='PROCEDURE'");
			if (!fi.hz(schema))
			{
				sql.YX(" AND routine_schema = ").YX(x(schema, "'"))
					.YX(" ");
			}
			int nameIndex = 0;
			int schemaIndex = 1;
			int typeIndex = 2;
			NjU command = new NjU(sql.ToString(), 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				LRo<dLN> procedures = new LRo<dLN>();
				while (reader.mR())
				{
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					string procedureCatalog;
					string procedureSchema;
					if (Njp.q(settings))
					{
						procedureCatalog = null;
						procedureSchema = schemaName;
					}
					else
					{
						procedureCatalog = schemaName;
						procedureSchema = null;
					}
					string procedureName = (string)reader.Qa(nameIndex, 16);
					string routineType = (string)reader.Qa(typeIndex, 16);
					dLN procedure = new dLN(procedureCatalog, procedureSchema, procedureName, routineType, (string)null, (System.Collections.Generic.IList<string>)null);
					procedures.Add(procedure);
				}
				return procedures.T(typeof(dLN));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		/// <summary>
		/// Chooses how to describe procedure parameters. SYS_COM_BINLOG_DUMP gets the fixed set
		/// from Ntz.C(). When dvp.n(5, 5, 3) holds, information_schema.parameters is queried, and
		/// DATETIME_PRECISION is added when dvp.n(5, 6, 0) also holds. Otherwise P reads
		/// definitions through the connection. procedureNamePattern must not be null, because
		/// Equals is called on it.
		/// </summary>
		public dLQ[] td(string catalog, string schemaPattern, string procedureNamePattern)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			if (procedureNamePattern.Equals("SYS_COM_BINLOG_DUMP"))
			{
				return Ntz.C();
			}
			if (dvp.n(5, 5, 3))
			{
				bool hasDatetimePrecision = false;
				if (dvp.n(5, 6, 0))
				{
					hasDatetimePrecision = true;
				}
				return GetProcedureParametersFromSchema(catalog, schemaPattern, procedureNamePattern, hasDatetimePrecision);
			}
			return P(catalog, schemaPattern, procedureNamePattern);
		}

		/// <summary>
		/// Creates a command for the given parameters. A separate connection, opened with the
		/// connect-timeout flag, is used when dvp.fx() holds or when the statement has type 4 and
		/// its text contains SYS_COM_BINLOG_DUMP. Otherwise the command shares dvp. tH later runs
		/// the command on whichever connection it holds. With no connection, the Azure case returns
		/// null instead of a command.
		/// </summary>
		public to QG(dLs parameters)
		{
			if (dvp == null)
			{
				string azureScheme = settings.mf("");
				if (fi.RO(azureScheme, "AzureAD") || fi.RO(azureScheme, "AzurePassword") || fi.RO(azureScheme, "AzureMSI"))
				{
					string initiateOauth = settings.mf("initiateoauth");
					string oauthAccessToken = settings.mf("oauthaccesstoken");
					if (fi.hz(oauthAccessToken))
					{
						if (fi.RO(initiateOauth, "OFF"))
						{
							return null;
						}
						throw new AN("DataContext", "The token for Azure doesn't exists.");
					}
				}
				throw new AN("DataContext", "The connection is not open.");
			}
			Njd dataConnection = null;
			if (dvp.fx())
			{
				dataConnection = M(settings, true);
				dataConnection.h();
			}
			else if (parameters.x() == 4 && parameters.D().M().Contains("SYS_COM_BINLOG_DUMP"))
			{
				dataConnection = M(settings, true);
				dataConnection.h();
			}
			else
			{
				dataConnection = dvp;
			}
			EnsureOpen(dataConnection);
			return new NjU(dataConnection, parameters);
		}

		/// <summary>
		/// Sets the command's text from its parameters with type 1, then runs it through O.
		/// </summary>
		public dUH Ql(to cmd)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			dLs commandParameters = cmd.Uo();
			try
			{
				NjU command = (NjU)cmd;
				command.x(commandParameters.D().M(), 1);
				return command.O();
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		/// <summary>
		/// Throws py tagged [RETRY] rather than AN, and fp checks for that tag before it
		/// reconnects. A null connection counts as closed.
		/// </summary>
		private void EnsureOpen(NjL connection)
		{
			if (connection == null || !connection.iH())
			{
				throw new py("[RETRY]", "The connection is not open.");
			}
		}

		/// <summary>
		/// Gives the command type attached to the cancel request: 1 for a prepared statement whose
		/// parameters carry a query, 0 when D().h() holds (the flag tH uses for procedure calls),
		/// and otherwise the parameters' own type.
		/// </summary>
		private Lxz GetCommandType(NjU command)
		{
			dLs commandParameters = command.Uo();
			Njb prepared = (Njb)command.D();
			if (prepared != null && commandParameters.D().I() != null)
			{
				return (Lxz)1;
			}
			if (commandParameters.D().h())
			{
				return (Lxz)0;
			}
			return commandParameters.D().y();
		}

		/// <summary>
		/// Arms a one-shot cancel for the command. With a timeout of 30, the timer fires once after
		/// 30000 ms (a period of -1 means it does not repeat) and calls cancelToken.w(). A timeout
		/// of zero or less arms nothing. The cancel request carries the token and the command type
		/// and is registered with both the token and the connection's channel.
		/// </summary>
		private void ScheduleTimeout(NjU command, Njd connection)
		{
			int commandTimeout = command.UY();
			if (commandTimeout <= 0)
			{
				return;
			}
			Lxz commandType = GetCommandType(command);
			Njt cancelToken = new Njt(settings, connection.KM());
			System.Threading.Timer timer = new System.Threading.Timer(delegate
			{
				cancelToken.w();
			}, null, 1000 * commandTimeout, -1);
			NjE cancelRequest = new NjE();
			cancelRequest.F(cancelToken);
			cancelRequest.L(commandType);
			cancelToken.h(cancelRequest);
			connection.K().C().x()
				.T(cancelRequest);
		}

		/// <summary>
		/// Executes a command and returns its result. It first rewrites NativeQuery selects, then
		/// takes the command's own connection, which QG may have opened apart from dvp. It checks
		/// that connection and arms the timeout before choosing one of three paths: prepared
		/// statement, plain SQL or stored procedure.
		/// </summary>
		public oy tH(to command, dUz originalParameters, int versionNumber)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			dLs commandParameters = command.Uo();
			RewriteNativeQuery(commandParameters);
			NjU query = (NjU)command;
			Njd connection = query.x();
			EnsureOpen(connection);
			ScheduleTimeout(query, connection);
			Njb prepared = (Njb)query.D();
			// Prepared path. A query returns a reader from ExecutePreparedQuery, and anything else
			// goes through ExecutePreparedUpdate, which receives the generated-keys table only
			// when one was requested.
			if (prepared != null)
			{
				bool isQuery = commandParameters.D().I() != null;
				bool hasGeneratedKeys = commandParameters.D().fI() != null;
				dUL[] columns = prepared.g();
				if (isQuery)
				{
					return ExecutePreparedQuery(connection, prepared.D(), originalParameters, columns);
				}
				Njz updateResult = (Njz)ExecutePreparedUpdate(connection, prepared.D(), originalParameters, hasGeneratedKeys ? commandParameters.D().fI().di() : null, columns);
				// Keys are registered only when the update returned a result.
				// ExecutePreparedUpdate returns null when the reply starts with neither 0 nor 255.
				if (hasGeneratedKeys && updateResult != null)
				{
					LxV keyTable = commandParameters.D().fI().di();
					dUL[] keyColumns = settings.Qd(keyTable.I(), keyTable.n(), keyTable.M());
					RegisterGeneratedKeys(commandParameters.D(), updateResult.mp(), updateResult.j(), keyColumns);
				}
				return updateResult;
			}
			string sql = commandParameters.D().M();
			// When a parsed statement exists, the SQL is regenerated with the MySQL writer.
			// versionNumber 2 passes the option value 0 and 8 passes 1. Other versions keep the
			// original text when the flag from settings.mf("") is true, and otherwise regenerate
			// without the option.
			if (commandParameters.D().x() != null)
			{
				if (versionNumber == 2)
				{
					LjV writer = LjV.D("MySQL");
					writer.O(commandParameters.D().x());
					writer.D((Ljj)new Lxm((LxH)4, "0"), null);
					sql = writer.M();
				}
				else if (versionNumber == 8)
				{
					LjV writer = LjV.D("MySQL");
					writer.O(commandParameters.D().x());
					writer.D((Ljj)new Lxm((LxH)4, "1"), null);
					sql = writer.M();
				}
				else if (fi.Rw(settings.mf(""), false))
				{
					sql = commandParameters.D().M();
				}
				else
				{
					LjV writer = LjV.D("MySQL");
					writer.O(commandParameters.D().x());
					sql = writer.M();
				}
			}
			try
			{
				// D().h() false means plain SQL. True means a procedure call, which is handled
				// further below.
				if (!commandParameters.D().h())
				{
					query.x(sql, 1);
					BindQueryParameters(query, originalParameters);
					Lxz commandType = commandParameters.D().y();
					// Type 4 reads one reader to get the statement handle and cursor name,
					// registers generated keys against them, and returns an Njz holding both. The
					// reader is closed in finally even though its handle is returned.
					if (commandType == (Lxz)4)
					{
						Ntc reader = query.M();
						try
						{
							int statementHandle = reader.mp();
							string cursorName = null;
							if (reader.s() != null)
							{
								cursorName = reader.s().ToString();
							}
							cc generatedKeysCursor = null;
							dUL[] keyColumns = null;
							if (cursorName != null && commandParameters.D().fI() != null)
							{
								LxV keyTable = commandParameters.D().fI().di();
								keyColumns = settings.Qd(keyTable.I(), keyTable.n(), keyTable.M());
								generatedKeysCursor = new cc(keyColumns);
							}
							RegisterGeneratedKeys(commandParameters.D(), statementHandle, cursorName, keyColumns);
							return new Njz(statementHandle, generatedKeysCursor, cursorName);
						}
						finally
						{
							reader.mV();
						}
					}
					// Types 6 and 3 return only the affected row count. Every other type is set on
					// the command and returns a reader.
					if (commandType == (Lxz)6 || commandType == (Lxz)3)
					{
						int affectedRows = query.E();
						return new Njz(affectedRows);
					}
					query.O(commandType);
					return query.M();
				}
				// Procedure path. The name comes from the parsed call statement, or from
				// ParseProcedureName when there is none, and td supplies the procedure's declared
				// parameters.
				LjQ callStatement = commandParameters.D().x();
				LxV procedureName = ((callStatement != null) ? callStatement.di() : ParseProcedureName(sql));
				dUz callValues = new dUz();
				dLQ[] procedureParameters = td(procedureName.I(), procedureName.n(), procedureName.M());
				// Without a parsed call, the values are used as given and their count must equal
				// the declared count. For example, a procedure with 3 parameters called with 2
				// values throws.
				if (callStatement == null)
				{
					if (procedureParameters.Length != originalParameters.M())
					{
						throw new AN("DataContext", "The number of parameter names and values do not match.");
					}
					callValues.j(originalParameters);
				}
				else if (callStatement is Ljb)
				{
					BindCallParameters(callValues, (Ljb)callStatement, procedureParameters, originalParameters);
				}
				else
				{
					BindNamedCallParameters(callValues, (LyW)callStatement, procedureParameters, originalParameters);
				}
				// SYS_COM_BINLOG_DUMP first sets @master_binlog_checksum and
				// @source_binlog_checksum to 'NONE' on the same connection, then runs as command
				// type 18. Other procedures use their backtick-quoted name with type 4.
				if (procedureName.M().Equals("SYS_COM_BINLOG_DUMP"))
				{
					NjU checksumCommand = new NjU("SET @master_binlog_checksum = 'NONE', @source_binlog_checksum = 'NONE'", 1, query.x());
					checksumCommand.E();
					query.x("SYS_COM_BINLOG_DUMP", 18);
				}
				else
				{
					query.x(procedureName.O('`'), 4);
				}
				BindProcedureParameters(query, procedureParameters, callValues);
				Ntc result = query.M();
				// An Njc result receives the caller's original parameters.
				if ((object)result is Njc)
				{
					((Njc)(object)result).s(originalParameters);
				}
				return result;
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		/// <summary>
		/// Turns SELECT * FROM NativeQuery('sql') into a direct run of the quoted SQL. It returns
		/// with nothing changed when the flag from settings.mf("") is true, when there are no
		/// parameters, or when the query source is not a function named NativeQuery. A NativeQuery
		/// select of any other shape throws.
		/// </summary>
		private void RewriteNativeQuery(dLs parameters)
		{
			if (fi.Rw(settings.mf(""), false))
			{
				return;
			}
			if (parameters.D() != null)
			{
				if (parameters.D().I() == null || parameters.D().I().di() == null || !parameters.D().I().di()
					.nC() || !fi.RO(parameters.D().I().di().M(), "NativeQuery"))
				{
					return;
				}
			}
			else
			{
				return;
			}
			Lgz query = parameters.D().I();
			if (!(query is Lxd) || query.dl() != null || query.db() || query.dG().M() != 1 || !query.C() || (query.HS() != null && query.HS().M() != 0) || ((Lxd)query).r() != null || (query.Hd() != null && query.Hd().M() != 0) || (query.w() != null && query.w().M() != 0) || query.I() != null || query.u() != null || query.di().q().x().M() != 1)
			{
				throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
			}
			// The function's first argument supplies the SQL text. The parameters are replaced by
			// a type 1 statement built from it with no parsed form.
			string nativeSql = query.di().q().x().L(0).HQ()
				.h("");
			parameters.D(new Lgx(nativeSql, (LjQ)null, (Lxz)1));
		}

		/// <summary>
		/// Records where generated keys can be fetched. It does nothing without a cursor name,
		/// without columns, or when settings is not a tU. The first column for which pY() holds
		/// gives the type name that is paired with the cursor name. That pair is stored in the
		/// context's cache under a key from HV.g, together with the server transaction handle. If
		/// no column qualifies, nothing is stored.
		/// </summary>
		private void RegisterGeneratedKeys(Lgx ddl, int serverTransactionHandle, string generatedKeysCursorName, dUL[] columns)
		{
			if (fi.hz(generatedKeysCursorName) || columns == null || !((object)settings is tU))
			{
				return;
			}
			string typeName = null;
			foreach (dUL column in columns)
			{
				if (column.pY())
				{
					typeName = column.q();
					break;
				}
			}
			if (!fi.hz(typeName))
			{
				LRo<NLi> keyValues = new LRo<NLi>();
				NLi keyValue = new NLV(new dzy(), true);
				keyValue.RR(typeName, generatedKeysCursorName);
				keyValues.Add(keyValue);
				tU context = (tU)(object)settings;
				LiA cache = context.UQ();
				cache.D(HV.g(context, ddl, 1), cache.B(), keyValues, serverTransactionHandle);
			}
		}

		/// <summary>
		/// Binds positional CALL arguments: argument i fills declared parameter i, so the call must
		/// list an argument for each declared parameter. Arguments where D() holds are looked up in
		/// the caller's values by E(). A missing value becomes an Njo marker when
		/// AllowUserVariables is true and throws otherwise. Other arguments are bound as M() under
		/// the declared name.
		/// </summary>
		private void BindCallParameters(dUz exeValues, Ljb commandSql, dLQ[] procedureParameters, dUz originalParameters)
		{
			for (int index = 0; index < procedureParameters.Length; index++)
			{
				dLQ procedureParameter = procedureParameters[index];
				Lxm argument = commandSql.P().L(index);
				if (argument.D())
				{
					dUc value = mA.B(originalParameters, argument.E());
					if (value != null)
					{
						exeValues.Add(value);
					}
					else if (fi.Rw(settings.mf("AllowUserVariables"), false))
					{
						exeValues.Add(new Njo(argument.E()));
					}
					else
					{
						throw new AN("DataContext", "The number of parameter names and values do not match.");
					}
				}
				else
				{
					exeValues.Add(new dUc(procedureParameter.P(), (object)argument.M()));
				}
			}
		}

		/// <summary>
		/// Named form. Each declared parameter is matched through fi.RO to the call assignment with
		/// the same name, so the order in the call does not matter. A declared parameter with no
		/// assignment throws. Values are then resolved as in BindCallParameters.
		/// </summary>
		private void BindNamedCallParameters(dUz exeValues, LyW commandSql, dLQ[] procedureParameters, dUz originalParameters)
		{
			for (int index = 0; index < procedureParameters.Length; index++)
			{
				dLQ procedureParameter = procedureParameters[index];
				Lyj assignment = null;
				LjE<Ljy> enumerator = commandSql.dG().C();
				try
				{
					while (enumerator.MoveNext())
					{
						Ljy candidate = enumerator.get_Current();
						if (fi.RO(procedureParameter.P(), candidate.n()))
						{
							assignment = (Lyj)candidate;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				if (assignment == null)
				{
					throw new AN("DataContext", "The number of parameter names and values do not match.");
				}
				Lxm argument = (Lxm)(object)assignment.Hm();
				if (argument.D())
				{
					dUc value = mA.B(originalParameters, argument.E());
					if (value != null)
					{
						exeValues.Add(value);
					}
					else if (fi.Rw(settings.mf("AllowUserVariables"), false))
					{
						exeValues.Add(new Njo(argument.E()));
					}
					else
					{
						throw new AN("DataContext", "The number of parameter names and values do not match.");
					}
				}
				else
				{
					exeValues.Add(new dUc(procedureParameter.P(), (object)argument.M()));
				}
			}
		}

		/// <summary>
		/// Tests connectivity with select version(). An open dvp is tested in place. Otherwise a
		/// temporary connection is opened without the connect-timeout flag and closed in finally,
		/// and dvp is left unchanged.
		/// </summary>
		public void Qe()
		{
			if (dvp != null && dvp.iH())
			{
				TestConnection(dvp);
				return;
			}
			Njd connection = null;
			try
			{
				connection = M(settings, false);
				connection.h();
				TestConnection(connection);
			}
			finally
			{
				if (connection != null)
				{
					connection.T();
				}
			}
		}

		/// <summary>
		/// Opens dvp. The Azure check runs first, so an Azure scheme with no token and
		/// initiateoauth OFF returns with dvp still null. Calling this while dvp is set throws.
		/// </summary>
		public void Qm()
		{
			string azureScheme = settings.mf("");
			if (fi.RO(azureScheme, "AzureAD") || fi.RO(azureScheme, "AzurePassword") || fi.RO(azureScheme, "AzureMSI"))
			{
				string oauthaccesstoken = settings.mf("oauthaccesstoken");
				string initiateOauth = settings.mf("initiateoauth");
				if (fi.hz(oauthaccesstoken))
				{
					if (fi.RO(initiateOauth, "OFF"))
					{
						return;
					}
					throw new AN("DataContext", "The token for Azure doesn't exists.");
				}
			}
			if (dvp != null)
			{
				throw new AN("DataContext", "The connection is already open.");
			}
			try
			{
				dvp = M(settings, false);
				dvp.h();
			}
			catch (Exception closeException)
			{
				// dvp is cleared before the close, so the context ends up closed. An exception
				// recorded on the failed connection by fh() is rethrown in place of the caught
				// one.
				if (dvp != null)
				{
					Njd failed = dvp;
					dvp = null;
					Exception ex = failed.fh();
					failed.T();
					if (ex != null)
					{
						throw ex;
					}
				}
				throw new AN("DataContext", NQz.D(closeException));
			}
		}

		/// <summary>
		/// Closes and forgets dvp. With no connection, the call only leaves dvp null.
		/// </summary>
		public void QU()
		{
			if (dvp != null)
			{
				dvp.T();
			}
			dvp = null;
		}

		public bL tZ()
		{
			bL result = null;
			return result;
		}

		public void QZ(to commandInterface)
		{
		}

		public void QN(to commandInterface, Lgx parameters)
		{
			tS(commandInterface, parameters, null);
		}

		/// <summary>
		/// Queues one row of parameters. A row whose statement text equals the last group's joins
		/// that group. Otherwise a new command is built, from the parsed statement rendered with ?
		/// placeholders when one exists or from the raw text, and wrapped in NtK or Ntm depending
		/// on dvp.K().u(). Only the last group is compared, so statements A, B, A make three
		/// groups.
		/// </summary>
		public void tS(to commandInterface, Lgx parameters, dUz originalParameters)
		{
			EnsureOpen(dvp);
			if (batches == null)
			{
				batches = new LRo<Ntx>();
			}
			Ntx batch = ((batches.dJ() <= 0) ? null : batches.RJ(batches.dJ() - 1));
			Lgx lastStatement = ((batch != null) ? batch.j() : null);
			if (!(lastStatement != null && string.Equals(lastStatement.M(), parameters.M())))
			{
				NjU command = null;
				if (parameters.x() != null)
				{
					LjV writer = LjV.D("MySQL");
					LtK writerOptions = LtK.K.L();
					writerOptions.r("?");
					writer.GQ(writerOptions);
					command = new NjU(writer.Gc(parameters.x()), 1, dvp);
				}
				else
				{
					command = new NjU(parameters.M(), 1, dvp);
				}
				if (dvp.K().u())
				{
					batch = new NtK(command, parameters);
				}
				else
				{
					batch = new Ntm(command, parameters);
				}
				batch.x(Njp.q(settings));
				batches.Add(batch);
			}
			batch.aJ(originalParameters);
			// Counts rows, not groups. QX, ee and em depend on this total matching the sum of the
			// groups' E() counts.
			batchCount++;
		}

		/// <summary>
		/// Drops the queued groups and resets the row count. The list object is kept for reuse.
		/// </summary>
		public void QJ()
		{
			if (batches == null)
			{
				return;
			}
			batches.Clear();
			batchCount = 0;
		}

		/// <summary>
		/// Runs every group in order, calling B() and then x(batch) on its command, and flattens
		/// the per-row results. With groups of 3 and 2 rows the result has 5 entries: 0 to 2 from
		/// the first group and 3 to 4 from the second. Groups stay queued after running until QJ
		/// clears them.
		/// </summary>
		public int[] QX()
		{
			if (batches == null)
			{
				return new int[0];
			}
			EnsureOpen(dvp);
			if (batches.dJ() <= 0)
			{
				return new int[0];
			}
			try
			{
				NNy<Ntx> enumerator = batches.E();
				try
				{
					while (enumerator.MoveNext())
					{
						Ntx batch = enumerator.get_Current();
						NjU command = batch.L();
						command.B();
						command.x(batch);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			int offset = 0;
			int[] results = new int[batchCount];
			for (int batchIndex = 0; batchIndex < batches.dJ(); batchIndex++)
			{
				Ntx batch = batches.RJ(batchIndex);
				for (int rowIndex = 0; rowIndex < batch.E(); rowIndex++)
				{
					results[offset + rowIndex] = batch.A(rowIndex);
				}
				offset += batch.E();
			}
			return results;
		}

		/// <summary>
		/// Finds a flat row index's group by subtracting each group's row count in turn. With
		/// groups of 3 and 2 rows, index 4 skips the first group (4 - 3 = 1) and returns row 1 of
		/// the second. An out-of-range index or a null list gives 0.
		/// </summary>
		public int ee(int index)
		{
			if (batches == null || index <= -1 || index >= batchCount)
			{
				return 0;
			}
			int batchIndex = 0;
			int rowIndex = index;
			while (batchIndex < batches.dJ())
			{
				if (rowIndex < batches.RJ(batchIndex).E())
				{
					return batches.RJ(batchIndex).A(rowIndex);
				}
				rowIndex -= batches.RJ(batchIndex).E();
				batchIndex++;
			}
			return 0;
		}

		/// <summary>
		/// Uses the same index walk as ee but returns the row's exception. An out-of-range index or
		/// a null list gives null.
		/// </summary>
		public Exception em(int index)
		{
			if (batches == null)
			{
				return null;
			}
			if (index <= -1 || index >= batchCount)
			{
				return null;
			}
			int batchIndex = 0;
			int rowIndex = index;
			while (batchIndex < batches.dJ())
			{
				if (rowIndex < batches.RJ(batchIndex).E())
				{
					return batches.RJ(batchIndex).L(rowIndex);
				}
				rowIndex -= batches.RJ(batchIndex).E();
				batchIndex++;
			}
			return null;
		}

		public int QY()
		{
			int count = batchCount;
			return count;
		}

		public void Qt(string levelName, string description)
		{
		}

		public oy kN(string savepointName)
		{
			return null;
		}

		public oy kt(string savepoint)
		{
			return null;
		}

		/// <summary>
		/// Switches the session's default database with USE. Backticks in the name are doubled, so
		/// a`b becomes `a``b`. A null or empty name throws before anything is sent.
		/// </summary>
		public void kQ(string dataBaseName)
		{
			if (fi.hz(dataBaseName))
			{
				throw new Exception("No database selected");
			}
			NjU command = new NjU("USE `" + dataBaseName.Replace("`", "``") + "`", 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
			}
			finally
			{
				reader?.mV();
			}
		}

		/// <summary>
		/// Lists the primary-key columns of one table. It joins COLUMNS with STATISTICS on schema,
		/// table and column, keeps only the PRIMARY index, and orders by column name rather than
		/// key sequence. DISTINCT drops repeated join rows.
		/// </summary>
		public dUK[] tf(string catalog, string schemaPattern, string tableNamePattern)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			LRo<dUK> keys = new LRo<dUK>();
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			NQN sql = new NQN();
			sql.YX("SELECT DISTINCT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, s.SEQ_IN_INDEX AS `keyseq`, s.INDEX_NAME AS `keyname` ");
			sql.YX("FROM INFORMATION_SCHEMA.COLUMNS c INNER JOIN INFORMATION_SCHEMA.STATISTICS s ");
			sql.YX("ON s.TABLE_SCHEMA = c.TABLE_SCHEMA AND s.TABLE_NAME = c.TABLE_NAME  AND s.COLUMN_NAME = c.COLUMN_NAME ");
			sql.YX("WHERE ");
			sql.YX("c.TABLE_NAME = ").YX(x(tableNamePattern, "'"))
				.YX(" ");
			sql.YX("AND c.COLUMN_KEY in ('PRI','pri', 'UNI', 'uni') ");
			if (!fi.hz(schema))
			{
				sql.YX("AND c.TABLE_SCHEMA = ").YX(x(schema, "'"))
					.YX(" ");
			}
			sql.YX("AND s.INDEX_NAME = 'PRIMARY' ");
			sql.YX("ORDER BY columnname");
			int schemaIndex = 0;
			int tableIndex = 1;
			int columnIndex = 2;
			int keySequenceIndex = 3;
			int keyNameIndex = 4;
			NjU command = new NjU(sql.ToString(), 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				while (reader.mR())
				{
					string columnName = (string)reader.Qa(columnIndex, 16);
					string tableName = (string)reader.Qa(tableIndex, 16);
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					// SEQ_IN_INDEX stays 1-based here, unlike in tR, with -1 given to fi.RV as its
					// second argument.
					short keySequence = fi.RV((string)reader.Qa(keySequenceIndex, 16), -1);
					string pkName = (string)reader.Qa(keyNameIndex, 16);
					string tableCatalog;
					string tableSchema;
					if (Njp.q(settings))
					{
						tableCatalog = null;
						tableSchema = schemaName;
					}
					else
					{
						tableCatalog = schemaName;
						tableSchema = null;
					}
					keys.Add(new dUK(keySequence, pkName, tableCatalog, tableSchema, tableName, columnName, null));
				}
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
			return keys.T(typeof(dUK));
		}

		/// <summary>
		/// Lists foreign keys. The major version is the text before the first dot of dvp.fy(), so a
		/// version string starting "8." gives 8 and picks foreignKeyQuery, while a lower major
		/// number picks the legacy template. Type 2 filters on the referenced table and schema,
		/// which finds keys that point at the table. Other types filter on the table that holds the
		/// keys. An empty filter value becomes the always-true condition 1.
		/// </summary>
		public dUp[] p(string catalog, string schemaPattern, string tableNamePattern, int type)
		{
			EnsureOpen(dvp);
			Ldj foreignKeys = new Ldj();
			string serverVersion = dvp.fy();
			string query = ((fi.RL(NNz.L(serverVersion, 0, serverVersion.IndexOf(".")), -1) >= 8) ? foreignKeyQuery : legacyForeignKeyQuery);
			NjU command = null;
			if (type == 2)
			{
				string[] conditions = new string[2];
				conditions[0] = Njp.q(settings) ? (fi.hz(schemaPattern) ? "1" : ("A.REFERENCED_TABLE_SCHEMA = " + x(schemaPattern, "'"))) : (fi.hz(catalog) ? "1" : ("A.REFERENCED_TABLE_SCHEMA = " + x(catalog, "'")));
				conditions[1] = fi.hz(tableNamePattern) ? "1" : ("A.REFERENCED_TABLE_NAME = " + x(tableNamePattern, "'"));
				command = new NjU(fi.Jz(query, conditions), 1, dvp);
			}
			else
			{
				string[] conditions = new string[2];
				conditions[0] = Njp.q(settings) ? (fi.hz(schemaPattern) ? "1" : ("A.TABLE_SCHEMA = " + x(schemaPattern, "'"))) : (fi.hz(catalog) ? "1" : ("A.TABLE_SCHEMA = " + x(catalog, "'")));
				conditions[1] = fi.hz(tableNamePattern) ? "1" : ("A.TABLE_NAME = " + x(tableNamePattern, "'"));
				command = new NjU(fi.Jz(query, conditions), 1, dvp);
			}
			Ntc reader = command.M();
			try
			{
				while (reader.mR())
				{
					string pkTableCatalog = (string)reader.y(0, 16);
					string pkTableSchema = (string)reader.y(1, 16);
					string fkTableCatalog = (string)reader.y(4, 16);
					string fkTableSchema = (string)reader.y(5, 16);
					string pkTableName = (string)reader.y(2, 16);
					string pkColumnName = (string)reader.y(3, 16);
					string fkTableName = (string)reader.y(6, 16);
					string fkColumnName = (string)reader.y(7, 16);
					string fkName = (string)reader.y(8, 16);
					string pkName = (string)reader.y(9, 16);
					short keySequence = fi.RV((string)reader.y(10, 16), 1);
					int deferrability = 7;
					dUp foreignKey = new dUp(keySequence, pkTableCatalog, pkTableSchema, pkTableName, pkColumnName, fkTableCatalog, fkTableSchema, fkTableName, fkColumnName, pkName, fkName, deferrability, null);
					foreignKeys.C(foreignKey);
				}
			}
			finally
			{
				reader.mV();
			}
			return foreignKeys.D();
		}

		/// <summary>
		/// Renders a SQL literal. Null becomes an unquoted NULL. Otherwise the value is trimmed,
		/// backslashes are doubled when quote is a single quote, the text passes through fi.Nk with
		/// the quote and its doubled form, and the result is wrapped in quote. For example, x(" ab
		/// ", "'") gives 'ab'.
		/// </summary>
		public static string x(string value, string quote)
		{
			if (value == null)
			{
				return "NULL";
			}
			value = value.Trim();
			if (quote == "'")
			{
				value = value.Replace("\\", "\\\\");
			}
			return quote + fi.Nk(value, quote, quote + quote) + quote;
		}

		/// <summary>
		/// Builds a connection from the settings without opening it. The server comes from server,
		/// then host, then 127.0.0.1. Port 3306 and SSH port 22 are given to fi.RL, and the SSH
		/// options come from the UseSSH, SSHServer, SSHUser, SSHPassword and SSHServerFingerPrint
		/// keys. Each key in mX() is copied onto the connection, and afterwards NetWriteTimeout and
		/// MaxBytesInFlight are added as net_write_timeout and max_bytes_in_flight. Callers in this
		/// class call h() to open it.
		/// </summary>
		internal static Njd M(Ec connectionDefinition, bool useConnectTimeout)
		{
			string server = connectionDefinition.mf("server");
			if (fi.hz(server))
			{
				server = connectionDefinition.mf("host");
			}
			if (fi.hz(server))
			{
				server = "127.0.0.1";
			}
			int port = fi.RL(connectionDefinition.mf("port"), 3306);
			string database = connectionDefinition.mf("database");
			string user = connectionDefinition.mf("user");
			string password = connectionDefinition.mf("password");
			bool useSsh = fi.Rw(connectionDefinition.mf("UseSSH"), false);
			string sshServer = connectionDefinition.mf("SSHServer");
			int sshPort = fi.RL(connectionDefinition.mf("SSHPort"), 22);
			string sshUser = connectionDefinition.mf("SSHUser");
			string sshPassword = connectionDefinition.mf("SSHPassword");
			string sshServerFingerPrint = connectionDefinition.mf("SSHServerFingerPrint");
			Njd connection = new Njd(connectionDefinition, server, port, database, user, password, useSsh, sshServer, sshPort, sshUser, sshPassword, sshServerFingerPrint, useConnectTimeout);
			NNy<string> enumerator = connectionDefinition.mX().E();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.get_Current();
					connection.K(current, connectionDefinition.mf(current));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			string netWriteTimeout = connectionDefinition.mf("NetWriteTimeout");
			if (!fi.hz(netWriteTimeout))
			{
				connection.K("net_write_timeout", netWriteTimeout ?? "");
			}
			string maxBytesInFlight = connectionDefinition.mf("MaxBytesInFlight");
			if (!fi.hz(maxBytesInFlight))
			{
				connection.K("max_bytes_in_flight", maxBytesInFlight ?? "");
			}
			return connection;
		}

		/// <summary>
		/// Reads parameter definitions through dvp.x for the procedure in the resolved schema.
		/// Definition kinds map to directions 1→1, 2→4, 3→2 and 6→5, and other kinds keep 1. Njp.v
		/// turns the type name, length, precision and scale into the three size values given to
		/// dLQ. dvp is not checked here, but td checks it before calling.
		/// </summary>
		protected internal dLQ[] P(string catalog, string schemaPattern, string procedureNamePattern)
		{
			string schema = ((!Njp.q(settings)) ? catalog : schemaPattern) ?? dvp.y();
			try
			{
				LRo<dLQ> parameters = new LRo<dLQ>();
				NNp<NjQ> definitions = dvp.x(new LxV(schema, (string)null, procedureNamePattern), "PROCEDURE");
				int ordinal = 0;
				foreach (NjQ definition in definitions)
				{
					string parameterName = definition.C();
					string parameterCatalog;
					string parameterSchema;
					if (Njp.q(settings))
					{
						parameterCatalog = null;
						parameterSchema = schema;
					}
					else
					{
						parameterCatalog = schema;
						parameterSchema = null;
					}
					string procName = procedureNamePattern;
					int direction = 1;
					switch (definition.M())
					{
					case 1:
						direction = 1;
						break;
					case 2:
						direction = 4;
						break;
					case 3:
						direction = 2;
						break;
					case 6:
						direction = 5;
						break;
					}
					int dataType = NjA.K(definition.s());
					string typeName = definition.y();
					string length = definition.K();
					string precision = definition.u();
					string scale = definition.v();
					int[] sizes = Njp.v(typeName, length, precision, scale);
					int size1 = sizes[0];
					int size2 = sizes[1];
					int size3 = sizes[2];
					dLQ parameter = new dLQ(ordinal++, procedureNamePattern + "." + parameterName, parameterCatalog, parameterSchema, procName, parameterName, direction, dataType, size1, size2, size3, true, false, typeName, null, null);
					parameters.Add(parameter);
				}
				return parameters.T(typeof(dLQ));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
		}

		/// <summary>
		/// Runs SHOW DATABASES and wraps the first column of each row through dUU.s.
		/// </summary>
		private dUU[] ListDatabases()
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			NjU command = new NjU("SHOW DATABASES", 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				LRo<string> names = new LRo<string>();
				while (reader.mR())
				{
					string item = (string)reader.Qa(0, 16);
					names.Add(item);
				}
				return dUU.s(names.T(typeof(string)));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		/// <summary>
		/// Sends an execute request for the prepared handle straight on the protocol channel,
		/// without going through NjU. NjA.s writes the handle, values and protocol.F() into the
		/// writer, and NjA.M builds the packet bytes from its output. The response seeds a new Ntc
		/// reader configured from the connection. A null response throws, and AN errors are
		/// rewrapped under Statement.
		/// </summary>
		private oy ExecutePreparedQuery(Njd connection, int handle, dUz queryParams, dUL[] columns)
		{
			Njj protocol = connection.K();
			NjH channel = protocol.C();
			NWx writer = new NWm();
			try
			{
				NjA.s(writer, handle, queryParams, protocol.F());
				byte[] buffer = NjA.M(writer.iN(), 0);
				Njx response = channel.j(buffer, true);
				if (response == null)
				{
					throw new AN("Statement", "No expected response packet from server.");
				}
				Ntc reader = new Ntc(null, connection);
				reader.RZ(connection.K(), response);
				reader.iV();
				reader.s(true);
				reader.q(connection.I());
				reader.C(connection.v());
				reader.T(connection.fK());
				return reader;
			}
			catch (AN exception)
			{
				throw new AN("Statement", fi.wq(exception));
			}
		}

		/// <summary>
		/// Sends the same request as ExecutePreparedQuery but reads the reply itself: a first byte
		/// of 0 is parsed as an OK packet and 255 as an error packet.
		/// </summary>
		private oy ExecutePreparedUpdate(Njd connection, int handle, dUz queryParams, LxV procedureName, dUL[] columns)
		{
			Njj protocol = connection.K();
			NjH channel = protocol.C();
			NWx writer = new NWm();
			try
			{
				NjA.s(writer, handle, queryParams, protocol.F());
				byte[] request = NjA.M(writer.iN(), 0);
				Njx response = channel.j(request, true);
				if (response == null)
				{
					throw new AN("Statement", "No expected response packet from server.");
				}
				byte[] payload = response.g(true);
				int firstByte = NjA.j(payload);
				if (firstByte == 0)
				{
					Ngi okPacket = NjA.n((NWy)new NWg(payload), protocol.y(), protocol.r());
					// When okPacket.B() is above 0, the result also names B() as the
					// generated-keys cursor, so a B() of 42 gives the cursor name "42". Columns
					// are looked up from procedureName when the caller gave none. Otherwise only
					// okPacket.I() is returned.
					if (okPacket.B() > 0)
					{
						if (procedureName != null && columns == null)
						{
							columns = settings.Qd(procedureName.I(), procedureName.n(), procedureName.M());
						}
						return new Njz(okPacket.I(), (columns == null) ? null : new cc(columns), string.Concat((object)okPacket.B()));
					}
					return new Njz(okPacket.I());
				}
				if (firstByte == 255)
				{
					NgL errorPacket = NjA.w(new NWg(payload), protocol.y(), protocol.r());
					// Error code 1053 raises LWE with errorPacket.w(), and any other code raises
					// AN with errorPacket.M().
					if (errorPacket.h() == 1053)
					{
						throw new LWE("Statement", errorPacket.w());
					}
					throw new AN("Statement", errorPacket.M());
				}
			}
			catch (AN exception)
			{
				throw new AN("Statement", fi.wq(exception));
			}
			// Reached for any other first byte; tH treats the null result as nothing to register.
			return null;
		}

		/// <summary>
		/// Binds caller values to a plain-SQL command in list order. Njo markers bind through E and
		/// values whose n() is 1 through M. The rest are turned into text, with As going through
		/// NjW.K and dvp, pg through ToString and everything else through v(), and are sent with a
		/// protocol type code.
		/// </summary>
		private void BindQueryParameters(NjU query, dUz queryParams)
		{
			if (queryParams == null)
			{
				return;
			}
			LjE<dUc> values = queryParams.C();
			try
			{
				while (values.MoveNext())
				{
					dUc value = values.get_Current();
					if (value is Njo)
					{
						query.E(value.w());
						continue;
					}
					if (value.n() == 1)
					{
						query.M(value.w());
						continue;
					}
					string text = null;
					if (value.g() is As)
					{
						As dateValue = (As)value.g();
						text = NjW.K(dateValue, dvp);
					}
					else if (value.g() is pg)
					{
						pg otherValue = (pg)value.g();
						text = ((object)otherValue).ToString();
					}
					else
					{
						text = value.v();
					}
					// The type code starts at 254 and is chosen from value.T() only when the text
					// is not null: 3→16, 2→1, 10→2, 11→3, 12→8, and 4 to 7 give 252 with the text
					// wrapped as X'…'. So "0AFF" is sent as X'0AFF'. Null text stays 254.
					int protocolType = 254;
					if (text != null)
					{
						switch (value.T())
						{
						case 3:
							protocolType = 16;
							break;
						case 2:
							protocolType = 1;
							break;
						case 10:
							protocolType = 2;
							break;
						case 11:
							protocolType = 3;
							break;
						case 12:
							protocolType = 8;
							break;
						case 4:
						case 5:
						case 6:
						case 7:
							protocolType = 252;
							text = "X'" + text + "'";
							break;
						}
					}
					query.D(value.w(), protocolType, text);
				}
			}
			finally
			{
				if (values != null)
				{
					((IDisposable)values).Dispose();
				}
			}
		}

		/// <summary>
		/// Binds values to the declared procedure parameters. The names of the first count sent
		/// values are indexed in upper case. Each declared parameter takes the value with the same
		/// name, ignoring case, or else the value at its own position. Direction 4, which
		/// GetParameterDirection gives to OUT, is registered through M and takes no value.
		/// sentValues needs at least as many entries as there are declared parameters.
		/// </summary>
		private void BindProcedureParameters(NjU cmdBase, dLQ[] procedureParameters, dUz sentValues)
		{
			if (sentValues == null)
			{
				return;
			}
			int count = ((procedureParameters != null) ? procedureParameters.Length : 0);
			dRA<string, int> positions = new dRA<string, int>();
			for (int index = 0; index < count; index++)
			{
				string name = sentValues.L(index).w();
				positions.kX(name.ToUpper(), index);
			}
			for (int index = 0; index < count; index++)
			{
				dLQ procedureParameter = procedureParameters[index];
				if (procedureParameter.L() == 4)
				{
					cmdBase.M(procedureParameter.P());
					continue;
				}
				string name = procedureParameter.P();
				int valueIndex = index;
				if (positions.ContainsKey(name.ToUpper()))
				{
					valueIndex = positions.q(name.ToUpper());
				}
				dUc value = sentValues.L(valueIndex);
				if (value is Njo)
				{
					cmdBase.E(value.w());
					continue;
				}
				string text = null;
				if (value.g() is As)
				{
					text = NjW.K((As)value.g(), dvp);
				}
				else if (value.g() is pg)
				{
					pg otherValue = (pg)value.g();
					text = ((object)otherValue).ToString();
				}
				else
				{
					text = value.v();
				}
				// BOOLEAN parameters with a value use type 16. DATETIME values are parsed by As.y
				// and reformatted as yyyy-MM-dd HH:mm:ss. All others keep 254.
				int protocolType = 254;
				if (text != null)
				{
					string typeName = procedureParameter.O();
					if (NNz.r(typeName, "BOOLEAN"))
					{
						protocolType = 16;
					}
					else if (NNz.r(typeName, "DATETIME"))
					{
						text = As.y(text).Qp("yyyy-MM-dd HH:mm:ss");
					}
				}
				cmdBase.D(procedureParameter.P(), protocolType, text);
			}
		}

		/// <summary>
		/// Extracts the procedure name from raw call text, skipping a leading { token and a CALL
		/// token before LHK.T reads the name. The schema comes from fi.Ri over the name's parts, or
		/// from dvp.y() when that returns null.
		/// </summary>
		private LxV ParseProcedureName(string spName)
		{
			Lxb tokenizer = new Lxb(spName);
			Lxf token = tokenizer.x();
			if (token.r("{"))
			{
				tokenizer.M();
				token = tokenizer.x();
			}
			if (token.r("CALL"))
			{
				tokenizer.M();
			}
			LxV name = LHK.T(tokenizer);
			return new LxV(fi.Ri(name.n(), name.I()) ?? dvp.y(), (string)null, name.M());
		}

		/// <summary>
		/// Reads parameters from information_schema.parameters in ORDINAL_POSITION order and maps
		/// type codes much as H does. Integer codes get fixed lengths (3, 5, 7, 10 and 19) instead
		/// of sizes from a provider, and unknown scales become 0 rather than -1.
		/// </summary>
		private dLQ[] GetProcedureParametersFromSchema(string catalog, string schemaPattern, string procedureName, bool hasDatetimePrecision)
		{
			if (dvp == null)
			{
				throw new AN("DataContext", "The connection is not open.");
			}
			EnsureOpen(dvp);
			string schema = (Njp.q(settings) ? schemaPattern : catalog) ?? dvp.y();
			NQN sql = new NQN();
			sql.YX("SELECT `p`.`SPECIFIC_SCHEMA` AS `catalogname`, `p`.`SPECIFIC_NAME` AS `procname`, `p`.`PARAMETER_NAME` AS `parametername`, `p`.`PARAMETER_MODE` AS `parametermode`, `p`.`DATA_TYPE` AS `datatype`, `p`.`CHARACTER_MAXIMUM_LENGTH` AS `charactermaximumlength`, `p`.`NUMERIC_PRECISION` AS `numericprecision`, `p`.`NUMERIC_SCALE` AS `numericscale`");
			if (hasDatetimePrecision)
			{
				sql.YX(", `p`.`DATETIME_PRECISION` AS `datetimeprecision`");
			}
			sql.YX(" FROM `information_schema`.`parameters` AS `p`");
			sql.YX(" WHERE");
			sql.YX(" `p`.`ROUTINE_TYPE`='PROCEDURE'");
			sql.YX(" AND `p`.`SPECIFIC_NAME`=").YX(x(procedureName, "'"));
			if (!fi.hz(schema))
			{
				sql.YX(" AND `p`.`SPECIFIC_SCHEMA`=").YX(x(schema, "'"));
			}
			sql.YX(" ORDER BY `p`.`ORDINAL_POSITION`");
			int schemaIndex = 0;
			int procedureIndex = 1;
			int parameterIndex = 2;
			int modeIndex = 3;
			int dataTypeIndex = 4;
			int characterLengthIndex = 5;
			int precisionIndex = 6;
			int scaleIndex = 7;
			int datetimePrecisionIndex = 8;
			NjU command = new NjU(sql.ToString(), 1, dvp);
			Ntc reader = null;
			try
			{
				reader = command.M();
				LRo<dLQ> parameters = new LRo<dLQ>();
				int ordinal = 0;
				bool[] isCharacterData = new bool[1];
				while (reader.mR())
				{
					string dataType = ((string)reader.Qa(dataTypeIndex, 16)).ToUpper();
					int typeCode = NjA.K(dataType, isCharacterData);
					string systemDataType = dataType.ToLower();
					string parameterName = (string)reader.Qa(parameterIndex, 16);
					string procName = (string)reader.Qa(procedureIndex, 16);
					string schemaName = (string)reader.Qa(schemaIndex, 16);
					string parameterCatalog;
					string parameterSchema;
					if (Njp.q(settings))
					{
						parameterCatalog = null;
						parameterSchema = schemaName;
					}
					else
					{
						parameterCatalog = schemaName;
						parameterSchema = null;
					}
					int datetimePrecision = 0;
					if (hasDatetimePrecision)
					{
						datetimePrecision = fi.RL((string)reader.Qa(datetimePrecisionIndex, 16), -1);
					}
					int precision = fi.RL((string)reader.Qa(precisionIndex, 16), -1);
					int scale = fi.RL((string)reader.Qa(scaleIndex, 16), -1);
					int characterLength = fi.RL((string)reader.Qa(characterLengthIndex, 16), -1);
					int parameterType;
					int length;
					switch (typeCode)
					{
					case 1:
						parameterType = 2;
						length = 3;
						break;
					case 2:
						parameterType = 10;
						length = 5;
						break;
					case 9:
						parameterType = 11;
						length = 7;
						break;
					case 3:
						parameterType = 11;
						length = 10;
						break;
					// A missing precision or scale (-1) becomes 0 here, so code 16 without
					// metadata reports length 0 and scale 0.
					case 16:
						parameterType = 3;
						if (precision == -1)
						{
							precision = 0;
						}
						length = precision;
						if (scale == -1)
						{
							scale = 0;
						}
						break;
					case 8:
						parameterType = 12;
						length = 19;
						break;
					case 4:
						parameterType = 15;
						length = precision;
						if (scale >= 31)
						{
							scale = -1;
						}
						break;
					case 5:
						parameterType = 8;
						length = precision;
						if (scale >= 31)
						{
							scale = -1;
						}
						break;
					case 0:
					case 246:
						parameterType = 7;
						length = precision;
						break;
					case 10:
					case 14:
						parameterType = 5;
						precision = (length = 10);
						scale = 0;
						break;
					case 13:
						parameterType = 5;
						precision = (length = 0);
						scale = 0;
						break;
					case 7:
					case 12:
					case 17:
					case 18:
						parameterType = 6;
						precision = (length = 19);
						// Time codes take DATETIME_PRECISION as their scale only when that column
						// was selected, and otherwise 0. Index 8 is read only in that case,
						// because only then does the column exist.
						if (hasDatetimePrecision)
						{
							scale = datetimePrecision;
						}
						else
						{
							scale = 0;
						}
						break;
					case 11:
					case 19:
						parameterType = 17;
						precision = (length = 8);
						if (hasDatetimePrecision)
						{
							scale = datetimePrecision;
						}
						else
						{
							scale = 0;
						}
						break;
					case 254:
						parameterType = (isCharacterData[0] ? 1 : 16);
						precision = (length = characterLength);
						scale = 0;
						break;
					case 253:
						parameterType = (isCharacterData[0] ? 1 : 16);
						precision = (length = characterLength);
						scale = 0;
						break;
					case 249:
						parameterType = (isCharacterData[0] ? 1 : 16);
						precision = (length = characterLength);
						scale = 0;
						break;
					case 250:
					case 251:
					case 252:
						parameterType = (isCharacterData[0] ? 1 : 16);
						// A length of -1 or less widens to int.MaxValue, as in H.
						precision = (length = characterLength);
						if (precision <= -1)
						{
							precision = (length = int.MaxValue);
						}
						scale = 0;
						break;
					case 247:
					case 248:
						parameterType = 16;
						precision = (length = characterLength);
						scale = 0;
						break;
					case 255:
						parameterType = 1;
						precision = (length = 25);
						scale = 0;
						break;
					default:
						parameterType = 13;
						precision = (length = 0);
						scale = 0;
						break;
					}
					// PARAMETER_MODE goes through GetParameterDirection. The full name is
					// procedureName followed by a dot and parameterName, for example p.x.
					string modeName = (string)reader.Qa(modeIndex, 16);
					int direction = GetParameterDirection(modeName);
					dLQ parameter = new dLQ(ordinal++, procedureName + "." + parameterName, parameterCatalog, parameterSchema, procName, parameterName, direction, parameterType, length, precision, scale, true, false, systemDataType, null, null);
					parameters.Add(parameter);
				}
				return parameters.T(typeof(dLQ));
			}
			catch (AN exception)
			{
				throw new AN("DataContext", NQz.D(exception));
			}
			finally
			{
				if (reader != null)
				{
					reader.mV();
				}
			}
		}

		/// <summary>
		/// Maps IN to 1, OUT to 4 and INOUT to 2. Anything else gives 1.
		/// </summary>
		private int GetParameterDirection(string type)
		{
			int result;
			if (fi.RO(type, "IN"))
			{
				result = 1;
			}
			else if (fi.RO(type, "OUT"))
			{
				result = 4;
			}
			else if (fi.RO(type, "INOUT"))
			{
				result = 2;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Runs select version() and requires a row. The version is logged at level 3 through
		/// dc.fI() when that is not null. Any failure, including a missing row, is rethrown as a
		/// plain Exception prefixed with "Test connection failed". The reader and command are
		/// closed in finally.
		/// </summary>
		private void TestConnection(Njd dc)
		{
			NjU command = null;
			Ntc reader = null;
			try
			{
				command = new NjU("select version()", 1, dc);
				reader = command.M();
				if (!reader.mR())
				{
					throw new Exception("Check version failed.");
				}
				string version = (string)reader.mU(0);
				if (dc != null && dc.fI() != null)
				{
					dc.fI().F(3, "testConnection", "Connection tested successfully, version: " + version);
				}
			}
			catch (Exception exception)
			{
				throw new Exception("Test connection failed, error: " + fi.wq(exception));
			}
			finally
			{
				reader?.mV();
				command?.UG();
			}
		}

		/// <summary>
		/// Extracts the digits between the parentheses of COLUMN_TYPE: "datetime(6)" gives 6 and
		/// "time" gives 0. A '(' at position 0 is also treated as absent.
		/// </summary>
		private int GetTimePrecision(Ntc rs, int index)
		{
			string columnType = (string)rs.Qa(index, 16);
			if (columnType.IndexOf('(') > 0)
			{
				string digits = NNz.L(columnType, columnType.IndexOf('(') + 1, columnType.IndexOf(')'));
				return fi.RL(digits, -1);
			}
			return 0;
		}

		/// <summary>
		/// Retry hook. It returns true only for a py whose u() is [RETRY], as EnsureOpen throws,
		/// and only after both QU and Qm succeed. If either fails, the error is logged at level 3
		/// through settings.ma() when that exists, and the method returns false.
		/// </summary>
		public bool fp(Exception for0)
		{
			if (!(for0 is py))
			{
				return false;
			}
			py retryException = (py)for0;
			if (!fi.RO(retryException.u(), "[RETRY]"))
			{
				return false;
			}
			try
			{
				QU();
			}
			catch (Exception exception)
			{
				if (settings != null && settings.ma() != null)
				{
					settings.ma().tU(3, "[RETRY]", "Failed to disconnect, error: " + fi.wq(exception));
				}
				return false;
			}
			try
			{
				Qm();
			}
			catch (Exception exception2)
			{
				if (settings != null && settings.ma() != null)
				{
					settings.ma().tU(3, "[RETRY]", "Failed to connect, error: " + fi.wq(exception2));
				}
				return false;
			}
			return true;
		}

		public void fS(Exception for0)
		{
		}
	}
}

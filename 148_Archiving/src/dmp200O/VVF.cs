/*
 * Wraps one MySQL-dialect connection and exposes transaction control, metadata lookups, statement
 * execution and statement batching over it. The connection lives in cnn: ag creates and opens it,
 * at drops it, and nearly every other public member first checks that it is non-null and then runs
 * EnsureOpen. Metadata methods build SQL against INFORMATION_SCHEMA, quote each filter value
 * through j, and map each row into an array of result objects. The static flag VVr.q decides,
 * everywhere, whether a database name goes into the catalog slot or the schema slot of those
 * results. Batching runs in order: ai or Yq add entries, aw executes them, Ya and YY read
 * per-entry results by flat index, and an resets the whole batch.
 */
using System;
using System.Collections;
namespace dmp200O
{
	internal class VVF : eg, eA, jN
	{
		/// <summary>
		/// Stays null until ag succeeds and is set back to null by at. Members that need it throw
		/// the "not open" Cg while it is null, and EnsureOpen then rejects it if Lw reports false.
		/// </summary>
		protected internal VVP cnn;

		/// <summary>
		/// Counts every parameter set added through ai across all batches, not the number of
		/// batches. It sizes the array built by aw and bounds the indexes accepted by Ya and YY,
		/// and only an resets it.
		/// </summary>
		private int batchCount;

		private wY settings;

		/// <summary>
		/// Created on the first ai call, so null means nothing was ever batched. Entries are kept
		/// in insertion order, and a new entry is added only when a statement's text differs from
		/// the text of the last entry.
		/// </summary>
		private Ohs<VVw> batches;

		/// <summary>
		/// Built once in the static constructor with {0} and {1} slots that d fills; d uses it when
		/// the server's major version is 8 or higher.
		/// </summary>
		private static readonly string foreignKeyQuery;

		/// <summary>
		/// The query d falls back to for major versions below 8; it reports PK_NAME as NULL instead
		/// of looking up the referenced constraint.
		/// </summary>
		private static readonly string legacyForeignKeyQuery;

		/// <summary>
		/// Only stores settings; no connection exists until ag runs, so any call that needs cnn
		/// made before that throws.
		/// </summary>
		public VVF(wY settings)
		{
			this.batchCount = 0;
			this.settings = settings;
		}

		/// <summary>
		/// Returns true only when the first row's first column, cast to int, equals 1; if no row
		/// comes back it returns false. A caught Cg is rethrown as a new Cg tagged DataContext.
		/// </summary>
		public bool aS()
		{
			bool autoCommit;
			// A null cnn and a connection that is present but not open fail differently: the first
			// throws Cg here, the second a plain System.Exception from EnsureOpen, which the catch
			// below does not see because it runs before the try.
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			try
			{
				VVY command = new VVY("SELECT @@session.autocommit", 1, this.cnn);
				Vhe reader = command.N();
				if (reader.Cb())
				{
					autoCommit = (1 == (int)reader.YC(0, 11));
				}
				else
				{
					autoCommit = false;
				}
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
			return autoCommit;
		}

		/// <summary>
		/// Sends SET autocommit=1 when enabled is true and SET autocommit=0 otherwise, on the
		/// shared connection.
		/// </summary>
		public void ah(bool enabled)
		{
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			try
			{
				new VVY("SET autocommit=" + ((!enabled) ? "0" : "1"), 1, this.cnn).K();
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
		}

		/// <summary>
		/// Starts a transaction by sending BEGIN; the same connection must be used for the later ao
		/// or ak to act on it.
		/// </summary>
		public void af()
		{
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			try
			{
				new VVY("BEGIN", 1, this.cnn).K();
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
		}

		/// <summary>
		/// Sends COMMIT on cnn, so it applies to whatever transaction af began on that same
		/// connection.
		/// </summary>
		public void ao()
		{
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			try
			{
				new VVY("COMMIT", 1, this.cnn).K();
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
		}

		/// <summary>
		/// Sends ROLLBACK on cnn, with the same open checks and error wrapping as ao.
		/// </summary>
		public void ak()
		{
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			try
			{
				new VVY("ROLLBACK", 1, this.cnn).K();
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
		}

		/// <summary>
		/// After the two open checks it returns -1 without running any query.
		/// </summary>
		public int ai()
		{
			int result;
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			result = -1;
			return result;
		}

		/// <summary>
		/// Maps a numeric level to a SQL isolation-level name and applies it to the session. For
		/// example, ap(4096) sends SET SESSION TRANSACTION ISOLATION LEVEL READ COMMITTED.
		/// </summary>
		public void ap(int level)
		{
			if (this.cnn == null)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text;
			switch (level)
			{
			// Both -1 and 65536 map to REPEATABLE READ. Any value not listed throws before any SQL
			// is sent.
			case -1:
			case 65536:
				text = "REPEATABLE READ";
				break;
			case 256:
				text = "READ UNCOMMITTED";
				break;
			case 4096:
				text = "READ COMMITTED";
				break;
			case 1048576:
				text = "SERIALIZABLE";
				break;
			default:
				throw new Cg("DataContext", BV.B("Feature is not supported.", new object[]
				{
					""
				}));
			}
			try
			{
				new VVY("SET SESSION TRANSACTION ISOLATION LEVEL " + text, 1, this.cnn).K();
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
		}

		public void aR()
		{
		}

		/// <summary>
		/// When cnn is null, the Azure scheme check decides the outcome. If the scheme matches
		/// AzureAD, AzurePassword or AzureMSI, NU.Iz holds for the oauthaccesstoken value and
		/// initiateoauth matches OFF, an empty array comes back. If initiateoauth does not match,
		/// the token message is thrown. Every other null-cnn path throws "not open". With a
		/// connection, databases are listed here only when VVr.q is false; otherwise au lists them
		/// as schemas.
		/// </summary>
		public OPI[] ad()
		{
			bool flag = this.cnn == null;
			OPI[] array;
			if (flag)
			{
				string authScheme = this.settings.VY("");
				flag = (!NU.ku(authScheme, "AzureAD") && !NU.ku(authScheme, "AzurePassword") && !NU.ku(authScheme, "AzureMSI"));
				if (!flag)
				{
					string initiateOAuth = this.settings.VY("initiateoauth");
					string accessToken = this.settings.VY("oauthaccesstoken");
					flag = !NU.Iz(accessToken);
					if (!flag)
					{
						flag = !NU.ku(initiateOAuth, "OFF");
						if (!flag)
						{
							array = new OPI[0];
							return array;
						}
						throw new Cg("DataContext", "The token for Azure doesn't exists.");
					}
				}
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			flag = VVr.q;
			if (flag)
			{
				array = new OPI[0];
			}
			else
			{
				array = this.ListDatabases();
			}
			return array;
		}

		/// <summary>
		/// The mirror of ad. When VVr.q is true, each database from ListDatabases becomes an OxO
		/// with its name in the middle, schema, argument; otherwise the result is empty. The
		/// catalog argument is not used in either branch.
		/// </summary>
		public OxO[] au(string catalog)
		{
			bool flag = this.cnn == null;
			OxO[] array;
			if (flag)
			{
				string authScheme = this.settings.VY("");
				flag = (!NU.ku(authScheme, "AzureAD") && !NU.ku(authScheme, "AzurePassword") && !NU.ku(authScheme, "AzureMSI"));
				if (!flag)
				{
					string initiateOAuth = this.settings.VY("initiateoauth");
					string accessToken = this.settings.VY("oauthaccesstoken");
					flag = !NU.Iz(accessToken);
					if (!flag)
					{
						flag = !NU.ku(initiateOAuth, "OFF");
						if (!flag)
						{
							array = new OxO[0];
							return array;
						}
						throw new Cg("DataContext", "The token for Azure doesn't exists.");
					}
				}
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			Ohs<OxO> schemas = new Ohs<OxO>();
			flag = VVr.q;
			if (flag)
			{
				OPI[] databases = this.ListDatabases();
				for (int i = 0; i < databases.Length; i++)
				{
					OPI database = databases[i];
					schemas.Add(new OxO(null, database.y(), null));
				}
				array = schemas.j(typeof(OxO));
			}
			else
			{
				array = new OxO[0];
			}
			return array;
		}

		/// <summary>
		/// A null or empty tableTypes means both TABLE and VIEW. Each entry runs I, H or neither
		/// depending on which literal NU.ku matches, so unknown type names add no rows.
		/// </summary>
		public Oxe[] S(string catalog, string schema, string table, string[] tableTypes)
		{
			bool flag = tableTypes == null || tableTypes.Length == 0;
			if (flag)
			{
				tableTypes = new string[]
				{
					"TABLE",
					"VIEW"
				};
			}
			OhZ tables = new OhZ();
			string[] array = tableTypes;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				flag = NU.ku("TABLE", text);
				if (flag)
				{
					tables.Q(this.I(catalog, schema, table));
				}
				flag = NU.ku("VIEW", text);
				if (flag)
				{
					tables.Q(this.H(catalog, schema, table));
				}
			}
			return tables.s();
		}

		/// <summary>
		/// Lists base tables. The filter value comes from schema when VVr.q is true and from
		/// catalog otherwise; if that value is null, cnn.P() is used in its place. The table
		/// argument does not narrow the query.
		/// </summary>
		public Oxe[] I(string catalog, string schema, string table)
		{
			bool flag = this.cnn == null;
			Oxe[] tables;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text = VVr.q ? schema : catalog;
			flag = (text == null);
			if (flag)
			{
				text = this.cnn.P();
			}
			IPL sql = new IPL();
			// Rows of type SYSTEM VERSIONED are returned together with BASE TABLE, and every row
			// is reported with type TABLE.
			sql.ou("SELECT TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, TABLE_COMMENT AS `remarks` FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_TYPE='BASE TABLE' OR TABLE_TYPE='SYSTEM VERSIONED')");
			flag = !NU.Iz(text);
			if (flag)
			{
				// The schema filter is added only when NU.Iz rejects the text. Without it, tables
				// from every schema the server reports are returned.
				sql.ou(" AND TABLE_SCHEMA = ").ou(VVF.j(text, "'")).ou(" ");
			}
			// These positions follow the SELECT list: the catalog alias at 0 is never read, so the
			// reported schema or catalog comes from TABLE_SCHEMA at 1.
			int schemaColumn = 1;
			int nameColumn = 2;
			int remarksColumn = 3;
			VVY command = new VVY(sql.ToString(), 1, this.cnn);
			try
			{
				Vhe reader = command.N();
				Ohs<Oxe> list = new Ohs<Oxe>();
				while (reader.Cb())
				{
					string schemaName = (string)reader.YC(schemaColumn, 16);
					string catalogValue;
					string schemaValue;
					if (VVr.q)
					{
						catalogValue = null;
						schemaValue = schemaName;
					}
					else
					{
						catalogValue = schemaName;
						schemaValue = null;
					}
					string name = (string)reader.YC(nameColumn, 16);
					string remarks = (string)reader.YC(remarksColumn, 16);
					Oxe value = new Oxe(catalogValue, schemaValue, name, "TABLE", null, remarks, false, null);
					list.Add(value);
				}
				tables = list.j(typeof(Oxe));
			}
			catch (Cg value2)
			{
				throw new Cg("DataContext", Isj.D(value2));
			}
			return tables;
		}

		public Oxe[] H(string catalog, string schema, string table)
		{
			bool flag = this.cnn == null;
			Oxe[] views;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text = VVr.q ? schema : catalog;
			flag = (text == null);
			if (flag)
			{
				text = this.cnn.P();
			}
			IPL sql = new IPL();
			sql.ou("select TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, IS_UPDATABLE, VIEW_DEFINITION AS definition FROM INFORMATION_SCHEMA.VIEWS");
			flag = !NU.Iz(text);
			if (flag)
			{
				// WHERE is used here instead of AND because the base query has no condition of its
				// own.
				sql.ou(" WHERE TABLE_SCHEMA = ").ou(VVF.j(text, "'")).ou(" ");
			}
			int schemaColumn = 1;
			int nameColumn = 2;
			VVY command = new VVY(sql.ToString(), 1, this.cnn);
			try
			{
				Vhe reader = command.N();
				Ohs<Oxe> list = new Ohs<Oxe>();
				while (reader.Cb())
				{
					string schemaName = (string)reader.YC(schemaColumn, 16);
					string catalogValue;
					string schemaValue;
					if (VVr.q)
					{
						catalogValue = null;
						schemaValue = schemaName;
					}
					else
					{
						catalogValue = schemaName;
						schemaValue = null;
					}
					string name = (string)reader.YC(nameColumn, 16);
					Oxe value = new Oxe(catalogValue, schemaValue, name, "VIEW", null, null, false, null);
					list.Add(value);
				}
				views = list.j(typeof(Oxe));
			}
			catch (Cg value2)
			{
				throw new Cg("DataContext", Isj.D(value2));
			}
			return views;
		}

		/// <summary>
		/// Describes the columns of one table in ORDINAL_POSITION order. The ordinal passed to each
		/// OPV counts from 0 in read order, not from the server's position. DATA_TYPE is
		/// upper-cased and turned by VVM.P into a type code, which the switch maps to providerType,
		/// columnSize, precision and scale.
		/// </summary>
		public OPV[] z(string catalog, string schema, string table)
		{
			bool flag = this.cnn == null;
			OPV[] array;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text = VVr.q ? schema : catalog;
			flag = (text == null);
			if (flag)
			{
				text = this.cnn.P();
			}
			IPL sql = new IPL();
			sql.ou("SELECT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, c.DATA_TYPE AS `datatype`, c.COLUMN_TYPE AS `columntype`, c.IS_NULLABLE, c.COLUMN_KEY, c.CHARACTER_MAXIMUM_LENGTH as `columnsize`, c.NUMERIC_PRECISION as `precision`, c.NUMERIC_SCALE as `scale`, c.EXTRA as `extra`, c.COLUMN_COMMENT as `description` ");
			sql.ou("FROM INFORMATION_SCHEMA.COLUMNS c  ");
			sql.ou("WHERE ");
			// The table name is always a condition here, so a null table becomes the unquoted NULL
			// literal that j returns for null.
			sql.ou("c.TABLE_NAME = ").ou(VVF.j(table, "'")).ou(" ");
			flag = !NU.Iz(text);
			if (flag)
			{
				sql.ou("AND c.TABLE_SCHEMA = ").ou(VVF.j(text, "'")).ou(" ");
			}
			sql.ou(" ORDER BY c.ORDINAL_POSITION");
			// Each index matches the SELECT list order. Position 4, COLUMN_TYPE, is selected but
			// never read.
			int catalogColumn = 0;
			int tableColumn = 1;
			int nameColumn = 2;
			int dataTypeColumn = 3;
			int nullableColumn = 5;
			int keyColumn = 6;
			int sizeColumn = 7;
			int precisionColumn = 8;
			int scaleColumn = 9;
			int extraColumn = 10;
			int descriptionColumn = 11;
			gh typeInfo = null;
			// When the settings object is also a jh, its CJ supplies the size lookup used by
			// typeInfo.r; otherwise a gC built with null is used.
			bool isTypeProvider = this.settings is jh;
			if (isTypeProvider)
			{
				typeInfo = ((jh)this.settings).CJ();
			}
			else
			{
				typeInfo = new gC(null);
			}
			VVY command = new VVY(sql.ToString(), 1, this.cnn);
			Vhe reader = null;
			try
			{
				reader = command.N();
				Ohs<OPV> list = new Ohs<OPV>();
				int ordinal = 0;
				// A one-element array used as an out slot. VVM.P writes into it, and the string
				// and blob codes read it to choose providerType 1 over 16.
				bool[] binaryFlag = new bool[1];
				while (reader.Cb())
				{
					string dataTypeName = ((string)reader.YC(dataTypeColumn, 16)).ToUpper();
					// typeName keeps the lower-cased DATA_TYPE for the SystemDataType property
					// below, separate from the numeric typeCode.
					int typeCode = VVM.P(dataTypeName, binaryFlag);
					string typeName = dataTypeName;
					typeName = typeName.ToLower();
					string columnName = (string)reader.YC(nameColumn, 16);
					bool nullable = NU.ku("YES", (string)reader.YC(nullableColumn, 16));
					bool primaryKey = NU.ku("PRI", (string)reader.YC(keyColumn, 16));
					string tableName = (string)reader.YC(tableColumn, 16);
					string schemaName = (string)reader.YC(catalogColumn, 16);
					string catalogValue;
					string schemaValue;
					if (VVr.q)
					{
						catalogValue = null;
						schemaValue = schemaName;
					}
					else
					{
						catalogValue = schemaName;
						schemaValue = null;
					}
					int providerType;
					int columnSize;
					int precision;
					int scale;
					switch (typeCode)
					{
					case 0:
					case 246:
						providerType = 7;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = NU.Z((string)reader.YC(scaleColumn, 16), -1);
						break;
					case 1:
						providerType = 2;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = 0;
						break;
					case 2:
						providerType = 10;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = 0;
						break;
					case 3:
					case 9:
						providerType = 11;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = 0;
						break;
					case 4:
						providerType = 15;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = NU.Z((string)reader.YC(scaleColumn, 16), -1);
						// For codes 4 and 5 a scale of 31 or more is reported as -1, so 30 is kept
						// and 31 becomes -1.
						flag = (scale >= 31);
						if (flag)
						{
							scale = -1;
						}
						break;
					case 5:
						providerType = 8;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = NU.Z((string)reader.YC(scaleColumn, 16), -1);
						flag = (scale >= 31);
						if (flag)
						{
							scale = -1;
						}
						break;
					case 7:
					case 12:
					case 17:
					case 18:
						providerType = 6;
						// Codes 7, 12, 17 and 18 get a fixed size and precision of 19 and no
						// scale, whatever the row holds.
						precision = (columnSize = 19);
						scale = -1;
						break;
					case 8:
						providerType = 12;
						columnSize = typeInfo.r(providerType);
						precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
						scale = 0;
						break;
					case 10:
					case 14:
						providerType = 5;
						columnSize = (precision = 10);
						scale = -1;
						break;
					case 11:
					case 19:
						providerType = 17;
						precision = (columnSize = 8);
						scale = -1;
						break;
					case 13:
						providerType = 5;
						precision = (columnSize = -1);
						scale = -1;
						break;
					case 16:
						providerType = 3;
						// Code 16 reads its size from NUMERIC_PRECISION, unlike the character
						// codes below, which read CHARACTER_MAXIMUM_LENGTH.
						columnSize = (precision = NU.Z((string)reader.YC(precisionColumn, 16), -1));
						scale = -1;
						break;
					case 247:
					case 248:
						providerType = 16;
						columnSize = (precision = NU.Z((string)reader.YC(sizeColumn, 16), -1));
						scale = -1;
						break;
					case 249:
						providerType = (binaryFlag[0] ? 1 : 16);
						columnSize = (precision = NU.Z((string)reader.YC(sizeColumn, 16), -1));
						scale = -1;
						break;
					case 250:
					case 251:
					case 252:
						providerType = (binaryFlag[0] ? 1 : 16);
						// Any exception while reading the length sets -1, and -1 or below then
						// becomes int.MaxValue; a length the server leaves unset therefore reports
						// as 2147483647.
						try
						{
							columnSize = (precision = NU.Z((string)reader.YC(sizeColumn, 16), -1));
						}
						catch (global::System.Exception)
						{
							precision = (columnSize = -1);
						}
						flag = (precision <= -1);
						if (flag)
						{
							precision = (columnSize = 2147483647);
						}
						scale = -1;
						break;
					case 253:
						providerType = (binaryFlag[0] ? 1 : 16);
						columnSize = (precision = NU.Z((string)reader.YC(sizeColumn, 16), -1));
						scale = -1;
						break;
					case 254:
						providerType = (binaryFlag[0] ? 1 : 16);
						columnSize = (precision = NU.Z((string)reader.YC(sizeColumn, 16), -1));
						scale = -1;
						break;
					case 255:
						providerType = 1;
						precision = (columnSize = 25);
						scale = -1;
						break;
					default:
						// Codes not listed get providerType 13 with size and precision 0.
						providerType = 13;
						columnSize = 0;
						precision = 0;
						scale = -1;
						break;
					}
					bool autoIncrement = false;
					// EXTRA is split on commas, and the first part matching AUTO_INCREMENT marks
					// the column as auto-increment; if NU.Qk returns null the flag stays false.
					string[] extras = NU.Qk((string)reader.YC(extraColumn, 16), ",");
					flag = (extras != null);
					if (flag)
					{
						string[] array4 = extras;
						for (int i = 0; i < array4.Length; i++)
						{
							string value = array4[i];
							flag = NU.ku("AUTO_INCREMENT", value);
							if (flag)
							{
								autoIncrement = true;
								break;
							}
						}
					}
					string description = (string)reader.YC(descriptionColumn, 16);
					// The properties list holds one key and value pair in sequence, the
					// SystemDataType key followed by the lower-cased server type name.
					Ohs<string> properties = new Ohs<string>();
					properties.Add("SystemDataType");
					properties.Add(typeName);
					OPV value2 = new OPV(ordinal++, catalogValue, schemaValue, tableName, columnName, providerType, 0, columnSize, precision, scale, false, false, false, nullable, false, primaryKey, autoIncrement, description, null, properties);
					list.Add(value2);
				}
				array = list.j(typeof(OPV));
			}
			catch (Cg value3)
			{
				throw new Cg("DataContext", Isj.D(value3));
			}
			finally
			{
				flag = (reader != null);
				if (flag)
				{
					// Ci runs in finally, so it is reached on success and on a caught error alike.
					reader.Ci();
				}
			}
			return array;
		}

		/// <summary>
		/// Lists index entries for one table from STATISTICS, ordered so unique indexes come first,
		/// then by index name and position inside each index.
		/// </summary>
		public OPP[] aq(string catalog, string schema, string table)
		{
			bool flag = this.cnn == null;
			OPP[] array;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text = VVr.q ? schema : catalog;
			flag = (text == null);
			if (flag)
			{
				text = this.cnn.P();
			}
			IPL sql = new IPL();
			sql.ou("SELECT `TABLE_SCHEMA` AS `TABLE_CAT`, NULL AS `TABLE_SCHEM`, `TABLE_NAME`, `NON_UNIQUE`, NULL AS `INDEX_QUALIFIER`, `INDEX_NAME`, 3 AS `TYPE`, `SEQ_IN_INDEX` AS `ORDINAL_POSITION`, `COLUMN_NAME`, `COLLATION` AS `ASC_OR_DESC`, `CARDINALITY`, 0 AS `PAGES`, NULL AS `FILTER_CONDITION` FROM `INFORMATION_SCHEMA`.`STATISTICS` ");
			sql.ou("WHERE ").ou("`TABLE_NAME` = ").ou(VVF.j(table, "'")).ou(" ");
			flag = !NU.Iz(text);
			if (flag)
			{
				sql.ou("AND `TABLE_SCHEMA` = ").ou(VVF.j(text, "'")).ou(" ");
			}
			sql.ou("ORDER BY `NON_UNIQUE`, `INDEX_NAME`, `SEQ_IN_INDEX`");
			int catalogColumn = 0;
			int tableColumn = 2;
			int nonUniqueColumn = 3;
			int indexNameColumn = 5;
			int typeColumn = 6;
			int ordinalColumn = 7;
			int columnNameColumn = 8;
			int sortColumn = 9;
			Vhe reader = null;
			Ohs<OPP> list = new Ohs<OPP>();
			VVY command = new VVY(sql.ToString(), 1, this.cnn);
			try
			{
				reader = command.N();
				while (reader.Cb())
				{
					string schemaName = (string)reader.YC(catalogColumn, 16);
					string catalogValue;
					string schemaValue;
					if (VVr.q)
					{
						catalogValue = null;
						schemaValue = schemaName;
					}
					else
					{
						catalogValue = schemaName;
						schemaValue = null;
					}
					string tableName = (string)reader.YC(tableColumn, 16);
					bool nonUnique = true;
					// nonUnique starts true and becomes false only when NU.Z, given 0 as its
					// second argument, returns 0 for NON_UNIQUE; the OPP receives the inverse as
					// its uniqueness flag.
					bool flag2 = NU.Z((string)reader.YC(nonUniqueColumn, 16), 0) == 0;
					if (flag2)
					{
						nonUnique = false;
					}
					string indexName = (string)reader.YC(indexNameColumn, 16);
					bool primary = false;
					// An index whose name matches PRIMARY is flagged primary; no other name sets
					// that flag.
					bool flag3 = NU.ku(indexName, "PRIMARY");
					if (flag3)
					{
						primary = true;
					}
					// The SELECT supplies the constant 3 in this column, and 3 is also the second
					// argument here, so indexType is 3 either way.
					int indexType = NU.Z((string)reader.YC(typeColumn, 16), 3);
					int ordinal = NU.Z((string)reader.YC(ordinalColumn, 16), 0);
					string columnName = (string)reader.YC(columnNameColumn, 16);
					string sortOrder = (string)reader.YC(sortColumn, 16);
					OPP value2 = new OPP(catalogValue, schemaValue, tableName, indexName, columnName, !nonUnique, primary, indexType, sortOrder, ordinal, null);
					list.Add(value2);
				}
			}
			catch (Cg value3)
			{
				throw new Cg("DataContext", Isj.D(value3));
			}
			finally
			{
				flag = (reader != null);
				if (flag)
				{
					reader.Ci();
				}
			}
			// The list is turned into the array after finally has run Ci, so a thrown error leaves
			// nothing to return.
			array = list.I();
			return array;
		}

		/// <summary>
		/// Lists stored procedures. ROUTINE_TYPE='PROCEDURE' is always applied and only the schema
		/// is an optional filter; the procedure argument does not narrow the query.
		/// </summary>
		public OxV[] aa(string catalog, string schema, string procedure)
		{
			bool flag = this.cnn == null;
			OxV[] procedures;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text = VVr.q ? schema : catalog;
			flag = (text == null);
			if (flag)
			{
				text = this.cnn.P();
			}
			IPL sql = new IPL();
			sql.ou("SELECT routine_name as name, routine_schema as `schema`, routine_type as type, routine_catalog as catalog FROM INFORMATION_SCHEMA.Routines WHERE ROUTINE_TYPE='PROCEDURE'");
			flag = !NU.Iz(text);
			if (flag)
			{
				sql.ou(" AND routine_schema = ").ou(VVF.j(text, "'")).ou(" ");
			}
			// The indexes match the aliases in the SELECT list. routine_catalog at position 3 is
			// selected but not read.
			int nameColumn = 0;
			int schemaColumn = 1;
			int typeColumn = 2;
			VVY command = new VVY(sql.ToString(), 1, this.cnn);
			try
			{
				Vhe reader = command.N();
				Ohs<OxV> list = new Ohs<OxV>();
				while (reader.Cb())
				{
					string schemaName = (string)reader.YC(schemaColumn, 16);
					string catalogValue;
					string schemaValue;
					if (VVr.q)
					{
						catalogValue = null;
						schemaValue = schemaName;
					}
					else
					{
						catalogValue = schemaName;
						schemaValue = null;
					}
					string name = (string)reader.YC(nameColumn, 16);
					string routineType = (string)reader.YC(typeColumn, 16);
					OxV value = new OxV(catalogValue, schemaValue, name, routineType, null, null);
					list.Add(value);
				}
				procedures = list.j(typeof(OxV));
			}
			catch (Cg value2)
			{
				throw new Cg("DataContext", Isj.D(value2));
			}
			return procedures;
		}

		/// <summary>
		/// Chooses where parameter metadata comes from. When cnn.r(5, 5, 3) is false, N builds it
		/// through cnn.B. Otherwise it comes from information_schema, and the DATETIME_PRECISION
		/// column is added only when cnn.r(5, 6, 0) is true.
		/// </summary>
		public Oxh[] aY(string catalog, string schema, string procedure)
		{
			bool flag = this.cnn == null;
			Oxh[] array;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			flag = !this.cnn.r(5, 5, 3);
			if (flag)
			{
				array = this.N(catalog, schema, procedure);
			}
			else
			{
				bool withDatetimePrecision = false;
				flag = this.cnn.r(5, 6, 0);
				if (flag)
				{
					withDatetimePrecision = true;
				}
				array = this.GetProcedureParametersFromSchema(catalog, schema, procedure, withDatetimePrecision);
			}
			return array;
		}

		/// <summary>
		/// Hands back a VVY tied to cnn and the given context. The null-cnn Azure path returns null
		/// instead of a command, so callers may receive null without any exception.
		/// </summary>
		public xA am(OxC context)
		{
			bool flag = this.cnn == null;
			xA result;
			if (flag)
			{
				string authScheme = this.settings.VY("");
				flag = (!NU.ku(authScheme, "AzureAD") && !NU.ku(authScheme, "AzurePassword") && !NU.ku(authScheme, "AzureMSI"));
				if (!flag)
				{
					string initiateOAuth = this.settings.VY("initiateoauth");
					string accessToken = this.settings.VY("oauthaccesstoken");
					flag = !NU.Iz(accessToken);
					if (!flag)
					{
						flag = !NU.ku(initiateOAuth, "OFF");
						if (!flag)
						{
							result = null;
							return result;
						}
						throw new Cg("DataContext", "The token for Azure doesn't exists.");
					}
				}
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			result = new VVY(this.cnn, context);
			return result;
		}

		/// <summary>
		/// Runs the command only for statement kinds 4, 6 and 3: it sets the text from
		/// context.F().W() with mode 1 and returns H(); any other kind returns null without
		/// executing.
		/// </summary>
		public OPF ax(xA command)
		{
			bool flag = this.cnn == null;
			OPF result;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			OxC context = command.bz();
			OLF statementType = context.F().F();
			switch (statementType)
			{
			case (OLF)4:
			case (OLF)6:
			case (OLF)3:
				flag = false;
				break;
			default:
				flag = true;
				break;
			}
			if (!flag)
			{
				try
				{
					VVY statement = (VVY)command;
					statement.X(context.F().W(), 1);
					result = statement.H();
					return result;
				}
				catch (Cg value)
				{
					throw new Cg("DataContext", Isj.D(value));
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Throws a plain System.Exception rather than Cg, so the catch (Cg) blocks in callers
		/// never rewrap this message.
		/// </summary>
		private void EnsureOpen(VVA connection)
		{
			bool flag = connection != null && connection.Lw();
			if (!flag)
			{
				throw new global::System.Exception("The connection is not open.");
			}
		}

		/// <summary>
		/// Executes a command. When cnn.E() is true, a second connection is made with P(true) and
		/// A() is called on it, and that connection is the one EnsureOpen checks; otherwise cnn is
		/// checked. A prepared VVU runs through ExecutePrepared. Otherwise the SQL text is chosen,
		/// possibly rewritten from the parsed statement K(), and either run directly or, when O()
		/// is true, run as a procedure call with mapped arguments.
		/// </summary>
		public wM aV(xA command, OPZ parameters, int resultMode)
		{
			bool flag = this.cnn == null;
			wM result;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			VVY statement = (VVY)command;
			VVP connection = null;
			OxC context = command.bz();
			flag = this.cnn.E();
			if (flag)
			{
				connection = this.P(true);
				connection.A();
			}
			else
			{
				connection = this.cnn;
			}
			this.EnsureOpen(connection);
			VVU prepared = (VVU)statement.P();
			flag = (prepared != null);
			if (flag)
			{
				bool hasTable = context.F().gr() != null;
				OPV[] columns = prepared.o;
				// Table metadata is passed only when the parsed statement has a target gr();
				// ExecutePrepared uses it to report generated keys.
				VhL preparedResult = (VhL)this.ExecutePrepared(prepared.A(), parameters, hasTable ? context.F().gr().ew() : null, columns);
				result = preparedResult;
			}
			else
			{
				string text = context.F().W();
				flag = (context.F().K() != null);
				if (flag)
				{
					// resultMode 2 and 8 both regenerate the SQL through a MySQL Oej writer after
					// adding an OLt of kind 4, with value "0" for mode 2 and "1" for mode 8. Other
					// modes rewrite without that addition unless NU.kQ returns true for the
					// setting, in which case the original text is kept.
					if (resultMode == 2)
					{
						Oej writer = Oej.W("MySQL");
						writer.T(context.F().K());
						writer.U(new OLt((OLs)4, "0"), null);
						text = writer.P();
					}
					else if (resultMode == 8)
					{
						Oej writer2 = Oej.W("MySQL");
						writer2.T(context.F().K());
						writer2.U(new OLt((OLs)4, "1"), null);
						text = writer2.P();
					}
					else
					{
						bool flag2 = NU.kQ(this.settings.VY(""), false);
						if (flag2)
						{
							text = context.F().W();
						}
						else
						{
							Oej writer3 = Oej.W("MySQL");
							writer3.T(context.F().K());
							text = writer3.P();
						}
					}
				}
				try
				{
					VVY target = statement;
					bool flag3 = !context.F().O();
					if (flag3)
					{
						target.X(text, 1);
						this.BindParameters(target, parameters);
						OLF statementType = context.F().F();
						// Kind 4 returns a VhL holding the affected count and any generated key.
						// Key columns come from settings.an only when both a key value and a
						// target table exist.
						if (statementType == (OLF)4)
						{
							Vhe reader = target.N();
							int affected = reader.Ce();
							string generatedKey = null;
							bool flag4 = reader.l() != null;
							if (flag4)
							{
								generatedKey = reader.l().ToString();
							}
							PU keyColumns = null;
							flag4 = (generatedKey != null && context.F().gr() != null);
							if (flag4)
							{
								OLe tableName = context.F().gr().ew();
								keyColumns = new PU(this.settings.an(tableName.G(), tableName.K(), tableName.T()));
							}
							result = new VhL(affected, keyColumns, generatedKey);
							return result;
						}
						// Kinds 6 and 3, and any statement IsSetStatement recognises, return only
						// the count from K(); every other kind falls through to B(statementType)
						// followed by a reader.
						flag3 = (statementType != (OLF)6 && statementType != (OLF)3 && !this.IsSetStatement(context));
						if (!flag3)
						{
							int updated = target.K();
							result = new VhL(updated);
							return result;
						}
						target.B(statementType);
						result = target.N();
						return result;
					}
					Oew procedure = context.F().K();
					// With no parsed call, the procedure name comes from ParseProcedureName, and
					// the declared parameters from aY must match the supplied count exactly before
					// the values are copied as they are.
					OLe procedureName = (procedure != null) ? procedure.ew() : this.ParseProcedureName(text);
					OPZ callParameters = new OPZ();
					Oxh[] procedureParameters = this.aY(procedureName.G(), procedureName.K(), procedureName.T());
					flag3 = (procedure == null);
					if (flag3)
					{
						flag3 = (procedureParameters.Length != parameters.P());
						if (flag3)
						{
							throw new Cg("DataContext", "The number of parameter names and values do not match.");
						}
						callParameters.v(parameters);
					}
					else if (procedure is Oex)
					{
						this.MapPositionalArguments(callParameters, (Oex)procedure, procedureParameters, parameters);
					}
					else
					{
						this.MapNamedArguments(callParameters, (OQA)procedure, procedureParameters, parameters);
					}
					// The name is quoted with backticks and mode 4 is set before binding, so
					// BindProcedureParameters works against the call form.
					target.X(procedureName.O('`'), 4);
					this.BindProcedureParameters(target, procedureParameters, callParameters);
					result = target.N();
				}
				catch (Cg value)
				{
					throw new Cg("DataContext", Isj.D(value));
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the argument list in declared-parameter order. For index i it takes the i-th call
		/// argument. When that argument's s() is true, the value comes from values at the same
		/// index; otherwise the argument's own W() becomes an OPU named after the declared
		/// parameter.
		/// </summary>
		private void MapPositionalArguments(OPZ target, Oex call, Oxh[] procedureParameters, OPZ values)
		{
			int index = 0;
			while (index < procedureParameters.Length)
			{
				Oxh parameter = procedureParameters[index];
				OLt argument = call.K().B(index);
				bool flag = argument.s();
				if (flag)
				{
					OPU value = Yw.Q(values, index);
					flag = (value != null);
					if (flag)
					{
						target.Add(value);
					}
					else
					{
						// With no supplied value, a VVZ carrying the argument's Q() is added only
						// when NU.kQ holds for the AllowUserVariables setting; otherwise the
						// count-mismatch error is thrown.
						flag = NU.kQ(this.settings.VY("AllowUserVariables"), false);
						if (flag)
						{
							target.Add(new VVZ(argument.Q()));
						}
						else
						{
							throw new Cg("DataContext", "The number of parameter names and values do not match.");
						}
					}
				}
				else
				{
					target.Add(new OPU(parameter.O(), argument.W()));
				}
				index++;
			}
		}

		/// <summary>
		/// Like MapPositionalArguments, but it finds each declared parameter's argument by name.
		/// The argument list is searched again from the start for every declared parameter, and a
		/// declared parameter with no matching argument throws the count-mismatch error.
		/// </summary>
		private void MapNamedArguments(OPZ target, OQA call, Oxh[] procedureParameters, OPZ values)
		{
			int index = 0;
			while (index < procedureParameters.Length)
			{
				Oxh parameter = procedureParameters[index];
				OQk match = null;
				using (Oes<OeF> arguments = call.eu().A())
				{
					while (arguments.MoveNext())
					{
						OeF current = arguments.get_Current();
						if (NU.ku(parameter.O(), current.B()))
						{
							match = (OQk)current;
							break;
						}
					}
				}
				if (match == null)
				{
					throw new Cg("DataContext", "The number of parameter names and values do not match.");
				}
				OLt argument = (OLt)match.gV();
				if (argument.s())
				{
					// Here the value is found with Yw.U by the argument's Q() instead of by
					// position.
					OPU value = Yw.U(values, argument.Q());
					if (value != null)
					{
						target.Add(value);
					}
					else if (NU.kQ(this.settings.VY("AllowUserVariables"), false))
					{
						target.Add(new VVZ(argument.Q()));
					}
					else
					{
						throw new Cg("DataContext", "The number of parameter names and values do not match.");
					}
				}
				else
				{
					target.Add(new OPU(parameter.O(), argument.W()));
				}
				index++;
			}
		}

		/// <summary>
		/// Builds a separate connection with P(false), calls A on it, and always calls T in
		/// finally, even if A throws. It never reads or changes cnn.
		/// </summary>
		public void ae()
		{
			VVP connection = null;
			try
			{
				connection = this.P(false);
				connection.A();
			}
			finally
			{
				bool flag = connection != null;
				if (flag)
				{
					connection.T();
				}
			}
		}

		/// <summary>
		/// Opens the shared connection. Under an Azure scheme with NU.Iz holding for the token and
		/// initiateoauth matching OFF, it returns without opening anything, so cnn stays null. A
		/// second call while cnn is set throws "already open".
		/// </summary>
		public void ag()
		{
			string authScheme = this.settings.VY("");
			bool flag = !NU.ku(authScheme, "AzureAD") && !NU.ku(authScheme, "AzurePassword") && !NU.ku(authScheme, "AzureMSI");
			if (!flag)
			{
				string accessToken = this.settings.VY("oauthaccesstoken");
				string initiateOAuth = this.settings.VY("initiateoauth");
				flag = !NU.Iz(accessToken);
				if (!flag)
				{
					flag = !NU.ku(initiateOAuth, "OFF");
					if (!flag)
					{
						return;
					}
					throw new Cg("DataContext", "The token for Azure doesn't exists.");
				}
			}
			flag = (this.cnn != null);
			if (flag)
			{
				throw new Cg("DataContext", "The connection is already open.");
			}
			try
			{
				this.cnn = this.P(false);
				this.cnn.A();
			}
			catch (global::System.Exception ex)
			{
				// On failure, an exception supplied by cnn.X() takes priority over the caught one.
				// cnn is then released and nulled so a later ag can run again instead of hitting
				// the "already open" check.
				global::System.Exception ex2 = (this.cnn != null) ? this.cnn.X() : null;
				flag = (this.cnn != null);
				if (flag)
				{
					this.cnn.T();
					this.cnn = null;
				}
				flag = (ex2 != null);
				if (flag)
				{
					throw ex2;
				}
				throw new Cg("DataContext", Isj.D(ex));
			}
		}

		/// <summary>
		/// T is called only when a connection exists, but cnn is nulled either way, so at can be
		/// called more than once.
		/// </summary>
		public void at()
		{
			bool flag = this.cnn != null;
			if (flag)
			{
				this.cnn.T();
			}
			this.cnn = null;
		}

		public eg ab()
		{
			eg result = null;
			return result;
		}

		public void az(xA command)
		{
		}

		public void Yq(OwM statement)
		{
			this.ai(statement, null);
		}

		/// <summary>
		/// Adds one parameter set to the batch. A statement whose W() text equals the last entry's
		/// is appended to that entry; any other text starts a new entry. For example, adding A, A,
		/// B, A in that order gives three entries of sizes 2, 1 and 1, with batchCount 4.
		/// </summary>
		public void ai(OwM statement, OPZ parameters)
		{
			this.EnsureOpen(this.cnn);
			bool flag = this.batches == null;
			if (flag)
			{
				this.batches = new Ohs<VVw>();
			}
			VVw batch = (this.batches.ef() <= 0) ? null : this.batches.Sh(this.batches.ef() - 1);
			OwM lastStatement = (batch != null) ? batch.v() : null;
			flag = (lastStatement == null || !string.Equals(lastStatement.W(), statement.W()));
			if (flag)
			{
				VVY command = null;
				flag = (statement.K() != null);
				if (flag)
				{
					// When a parsed statement is present, its SQL is regenerated with a MySQL
					// writer whose options are set with "?" through T; otherwise the raw text is
					// used.
					Oej writer = Oej.W("MySQL");
					OeI options = OeI.k.Z();
					options.T("?");
					writer.qq(options);
					command = new VVY(writer.qk(statement.K()), 1, this.cnn);
				}
				else
				{
					command = new VVY(statement.W(), 1, this.cnn);
				}
				// The entry type, VVj or VVL, is fixed when the entry is created from cnn.c().v()
				// and is not rechecked for later parameter sets.
				flag = this.cnn.c().v();
				if (flag)
				{
					batch = new VVj(command, statement);
				}
				else
				{
					batch = new VVL(command, statement);
				}
				this.batches.Add(batch);
			}
			batch.kJ(parameters);
			this.batchCount++;
		}

		/// <summary>
		/// Does nothing when nothing has ever been batched; otherwise it empties the entries and
		/// resets the count that aw and Ya rely on.
		/// </summary>
		public void an()
		{
			bool flag = this.batches == null;
			if (!flag)
			{
				this.batches.Clear();
				this.batchCount = 0;
			}
		}

		/// <summary>
		/// Runs each entry in order by calling j() and then K(entry) on its command, then flattens
		/// the per-entry counts into one array. With entry sizes 2, 1 and 1, slots 0 and 1 come
		/// from the first entry, slot 2 from the second and slot 3 from the third. The entries are
		/// not cleared, so a second call runs them again unless an is called first.
		/// </summary>
		public int[] aw()
		{
			bool flag = this.batches == null;
			int[] result;
			if (flag)
			{
				// With no batch ever started, it returns an empty array without checking the
				// connection.
				result = new int[0];
			}
			else
			{
				this.EnsureOpen(this.cnn);
				try
				{
					using (IAZ<VVw> enumerator = this.batches.M())
					{
						while (enumerator.MoveNext())
						{
							VVw entry = enumerator.get_Current();
							VVY command = entry.D();
							command.j();
							command.K(entry);
						}
					}
				}
				catch (Cg value)
				{
					throw new Cg("DataContext", Isj.D(value));
				}
				int offset = 0;
				int[] counts = new int[this.batchCount];
				int i = 0;
				while (i < this.batches.ef())
				{
					VVw batch = this.batches.Sh(i);
					for (int j = 0; j < batch.A(); j++)
					{
						counts[offset + j] = batch.K(j);
					}
					offset += batch.A();
					i++;
				}
				result = counts;
			}
			return result;
		}

		/// <summary>
		/// Maps a flat index to an entry and a position inside it. With sizes 3 and 2, index 4
		/// fails 4 &lt; 3, becomes 1, and then reads position 1 of the second entry. An index
		/// outside 0 to batchCount-1, or no batch at all, gives 0.
		/// </summary>
		public int Ya(int index)
		{
			bool flag = this.batches == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				flag = (index > -1 && index < this.batchCount);
				if (flag)
				{
					int i = 0;
					int offset = index;
					while (i < this.batches.ef())
					{
						flag = (offset < this.batches.Sh(i).A());
						if (flag)
						{
							result = this.batches.Sh(i).K(offset);
							return result;
						}
						offset -= this.batches.Sh(i).A();
						i++;
					}
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Uses the same flat-index walk as Ya but returns the entry's D(offset); an index out of
		/// range, or no batch at all, gives null.
		/// </summary>
		public global::System.Exception YY(int index)
		{
			bool flag = this.batches == null;
			global::System.Exception result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (index > -1 && index < this.batchCount);
				if (flag)
				{
					int i = 0;
					int offset = index;
					while (i < this.batches.ef())
					{
						flag = (offset < this.batches.Sh(i).A());
						if (flag)
						{
							result = this.batches.Sh(i).D(offset);
							return result;
						}
						offset -= this.batches.Sh(i).A();
						i++;
					}
				}
				result = null;
			}
			return result;
		}

		public int au()
		{
			int count = this.batchCount;
			return count;
		}

		public wM Ce(string name)
		{
			wM result = null;
			return result;
		}

		public wM Cg(string name)
		{
			wM result = null;
			return result;
		}

		/// <summary>
		/// Lists foreign-key column pairs. The newer query is chosen when the text of cnn.B()
		/// before the first '.', passed through IPN.y and NU.Z, reaches 8. direction 2 filters on
		/// the referenced side (REFERENCED_TABLE_SCHEMA and REFERENCED_TABLE_NAME); any other value
		/// filters on the referencing side.
		/// </summary>
		public OPg[] d(string catalog, string schema, string table, int direction)
		{
			this.EnsureOpen(this.cnn);
			tZ keys = new tZ();
			string version = this.cnn.B();
			string query = (NU.Z(IPN.y(version, 0, version.IndexOf(".")), -1) >= 8) ? VVF.foreignKeyQuery : VVF.legacyForeignKeyQuery;
			VVY command = null;
			bool flag = direction == 2;
			if (flag)
			{
				// Each slot receives either an equality on a quoted value or "1", which is always
				// true as a SQL condition, so an empty schema or table removes that filter instead
				// of breaking the AND chain.
				command = new VVY(NU.QM(query, new string[]
				{
					(VVr.q ? (NU.Iz(schema) ? "1" : ("A.REFERENCED_TABLE_SCHEMA = " + VVF.j(schema, "'"))) : (NU.Iz(catalog) ? "1" : ("A.REFERENCED_TABLE_SCHEMA = " + VVF.j(catalog, "'")))),
					NU.Iz(table) ? "1" : ("A.REFERENCED_TABLE_NAME = " + VVF.j(table, "'"))
				}), 1, this.cnn);
			}
			else
			{
				command = new VVY(NU.QM(query, new string[]
				{
					(VVr.q ? (NU.Iz(schema) ? "1" : ("A.TABLE_SCHEMA = " + VVF.j(schema, "'"))) : (NU.Iz(catalog) ? "1" : ("A.TABLE_SCHEMA = " + VVF.j(catalog, "'")))),
					NU.Iz(table) ? "1" : ("A.TABLE_NAME = " + VVF.j(table, "'"))
				}), 1, this.cnn);
			}
			Vhe reader = command.N();
			while (reader.Cb())
			{
				// Positions 0 to 9 follow the SELECT list built in the static constructor:
				// primary-key catalog, schema, table and column first, then the foreign-key side,
				// then FK_NAME at 8 and PK_NAME at 9.
				string pkCatalog = (string)reader.j(0, 16);
				string pkSchema = (string)reader.j(1, 16);
				string fkCatalog = (string)reader.j(4, 16);
				string fkSchema = (string)reader.j(5, 16);
				string pkTable = (string)reader.j(2, 16);
				string pkColumn = (string)reader.j(3, 16);
				string fkTable = (string)reader.j(6, 16);
				string fkColumn = (string)reader.j(7, 16);
				string fkName = (string)reader.j(8, 16);
				string pkName = (string)reader.j(9, 16);
				// The rule passed to every OPg is fixed at 7; the queries do not select any update
				// or delete rule.
				int rule = 7;
				OPg key = new OPg(pkCatalog, pkSchema, pkTable, pkColumn, fkCatalog, fkSchema, fkTable, fkColumn, pkName, fkName, rule, null);
				keys.T(key);
			}
			reader.Ci();
			return keys.l();
		}

		/// <summary>
		/// Builds a SQL literal. null becomes the unquoted word NULL. Other values are trimmed, and
		/// for a single quote, backslashes are doubled before NU.rN receives the quote and the
		/// doubled quote, and the result is wrapped in quote on both sides. For example, a value of
		/// a\b passes a\\b to NU.rN.
		/// </summary>
		public static string j(string value, string quote)
		{
			string result;
			if (value == null)
			{
				result = "NULL";
			}
			else
			{
				value = value.Trim();
				if (quote == "'")
				{
					value = value.Replace("\\", "\\\\");
				}
				result = quote + NU.rN(value, quote, quote + quote) + quote;
			}
			return result;
		}

		protected internal wY X()
		{
			wY result = this.settings;
			return result;
		}

		protected internal VVP P(bool separate)
		{
			wY connectionSettings = this.X();
			string server = connectionSettings.VY("server");
			bool flag = !NU.Iz(server);
			if (!flag)
			{
				server = connectionSettings.VY("host");
			}
			flag = !NU.Iz(server);
			if (!flag)
			{
				server = "127.0.0.1";
			}
			int port = NU.Z(connectionSettings.VY("port"), 3306);
			string database = connectionSettings.VY("database");
			string user = connectionSettings.VY("user");
			string password = connectionSettings.VY("password");
			bool useSsh = NU.kQ(connectionSettings.VY("UseSSH"), false);
			string sshServer = connectionSettings.VY("SSHServer");
			int sshPort = NU.Z(connectionSettings.VY("SSHPort"), 22);
			string sshUser = connectionSettings.VY("SSHUser");
			string sshPassword = connectionSettings.VY("SSHPassword");
			string sshFingerprint = connectionSettings.VY("SSHServerFingerPrint");
			VVP connection = new VVP(connectionSettings, server, port, database, user, password, useSsh, sshServer, sshPort, sshUser, sshPassword, sshFingerprint, separate);
			using (IAZ<string> enumerator = connectionSettings.Ve().M())
			{
				while (enumerator.MoveNext())
				{
					string key = enumerator.get_Current();
					connection.T(key, connectionSettings.VY(key));
				}
			}
			VVP result = connection;
			return result;
		}

		/// <summary>
		/// Reads parameter metadata through cnn.B for a PROCEDURE object instead of querying
		/// information_schema. It does not check cnn itself; aY has done that before calling it.
		/// Each parameter is named procedure.parameter and numbered from 0 in the order returned.
		/// </summary>
		protected internal Oxh[] N(string catalog, string schema, string procedure)
		{
			string text = VVr.q ? schema : catalog;
			bool flag = text == null;
			if (flag)
			{
				text = this.cnn.P();
			}
			Oxh[] array;
			try
			{
				Ohs<Oxh> list = new Ohs<Oxh>();
				IAP<VVB> parameters = this.cnn.B(new OLe(text, null, procedure), "PROCEDURE");
				int ordinal = 0;
				string schemaName = text;
				IEnumerator enumerator = parameters.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						VVB parameter = (VVB)enumerator.Current;
						string parameterName = parameter.M();
						string catalogValue;
						string schemaValue;
						if (VVr.q)
						{
							catalogValue = null;
							schemaValue = schemaName;
						}
						else
						{
							catalogValue = schemaName;
							schemaValue = null;
						}
						string procedureName = procedure;
						int direction = 1;
						// Direction codes 1, 3, 2 and 6 become 1, 2, 4 and 5; any other code keeps
						// the starting value 1.
						switch (parameter.N())
						{
						case 1:
							direction = 1;
							break;
						case 3:
							direction = 2;
							break;
						case 2:
							direction = 4;
							break;
						case 6:
							direction = 5;
							break;
						}
						int providerType = VVM.E(parameter.F());
						string typeName = parameter.v();
						string length = parameter.K();
						string precision = parameter.A();
						string scale = parameter.B();
						// VVr.Q returns size, precision and scale at indexes 0, 1 and 2 of one
						// array.
						int[] sizes = VVr.Q(typeName, length, precision, scale);
						int columnSize = sizes[0];
						int columnPrecision = sizes[1];
						int columnScale = sizes[2];
						Oxh value = new Oxh(ordinal++, procedure + "." + parameterName, catalogValue, schemaValue, procedureName, parameterName, direction, providerType, columnSize, columnPrecision, columnScale, true, false, typeName, null, null);
						list.Add(value);
					}
				}
				finally
				{
					// The enumerator is disposed by hand only when it implements IDisposable,
					// since the non-generic IEnumerator does not require it.
					IDisposable disposable = enumerator as IDisposable;
					bool flag2 = disposable != null;
					if (flag2)
					{
						disposable.Dispose();
					}
				}
				array = list.j(typeof(Oxh));
			}
			catch (Cg value2)
			{
				throw new Cg("DataContext", Isj.D(value2));
			}
			return array;
		}

		/// <summary>
		/// Reads the first column of SHOW DATABASES into names. It checks only for null and leaves
		/// EnsureOpen to its callers, ad and au.
		/// </summary>
		private OPI[] ListDatabases()
		{
			bool flag = this.cnn == null;
			OPI[] result;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			VVY command = new VVY("SHOW DATABASES", 1, this.cnn);
			try
			{
				Vhe reader = command.N();
				Ohs<string> names = new Ohs<string>();
				while (reader.Cb())
				{
					string item = (string)reader.YC(0, 16);
					names.Add(item);
				}
				result = OPI.F(names.j(typeof(string)));
			}
			catch (Cg value)
			{
				throw new Cg("DataContext", Isj.D(value));
			}
			return result;
		}

		/// <summary>
		/// Executes an already prepared statement through the session's channel. VVM.N writes the
		/// statement id and parameters into a packet, which VVM.O turns into bytes sent with
		/// X(request, true); a missing response throws. The first value read from the reply picks
		/// the path: 0 builds a VhL, 255 throws, and any other value returns null.
		/// </summary>
		private wM ExecutePrepared(int statementId, OPZ parameters, OLe table, OPV[] columns)
		{
			VhO session = this.cnn.c();
			VhN channel = session.G();
			VCr packet = new VCF();
			wM result;
			try
			{
				VVM.N(packet, statementId, parameters, session.ds());
				byte[] request = VVM.O(packet.Jw(), 0);
				Vhh response = channel.X(request, true);
				bool flag = (response == null);
				if (flag)
				{
					throw new Cg("Statement", "No expected response packet from server.");
				}
				byte[] data = response.O(true);
				int header = VVM.j(data);
				flag = (header == 0);
				if (flag)
				{
					VCL okPacket = VVM.F(new VCs(data), session.j(), session.dc());
					// When r() is above 0, the result also carries r() as a string key and, if
					// available, the column list. That list is fetched from settings.an only when
					// a table was given and no columns were supplied.
					flag = (okPacket.r() > 0);
					if (flag)
					{
						flag = (table != null && columns == null);
						if (flag)
						{
							columns = this.settings.an(table.G(), table.K(), table.T());
						}
						result = new VhL(okPacket.l(), (columns != null) ? new PU(columns) : null, string.Concat(okPacket.r()));
						return result;
					}
					result = new VhL(okPacket.l());
					return result;
				}
				flag = (header == 255);
				if (flag)
				{
					VCC error = VVM.T(new VCs(data), session.j(), session.dc());
					// Error code 1053 raises OVZ with s(); other codes raise Cg with O(). A Cg
					// raised inside the try, including the ones thrown here, is caught below and
					// rethrown as a new Cg tagged Statement.
					flag = (error.F() == 1053);
					if (flag)
					{
						throw new OVZ("Statement", error.s());
					}
					throw new Cg("Statement", error.O());
				}
			}
			catch (Cg value)
			{
				throw new Cg("Statement", NU.Ju(value));
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Binds each supplied parameter to the command. A VVZ is bound by name through F, and a
		/// parameter whose G() is 1 through E. All others get a text form, from Vhd.D for a CY
		/// value or from E() otherwise, and a type code that starts at 254.
		/// </summary>
		private void BindParameters(VVY command, OPZ parameters)
		{
			bool flag = parameters != null;
			if (flag)
			{
				using (Oes<OPU> enumerator = parameters.A())
				{
					while (enumerator.MoveNext())
					{
						OPU parameter = enumerator.get_Current();
						flag = (parameter is VVZ);
						if (flag)
						{
							command.F(parameter.j());
						}
						else
						{
							flag = (parameter.G() == 1);
							if (flag)
							{
								command.E(parameter.j());
							}
							else
							{
								string text = null;
								flag = (parameter.H() is CY);
								if (flag)
								{
									CY dateValue = (CY)parameter.H();
									text = Vhd.D(dateValue, this.cnn.c());
								}
								else
								{
									text = parameter.E();
								}
								// The type code changes only when the text is not null: kind 3
								// gives 16, 2 gives 1, 10 gives 2, 11 gives 3, 12 gives 8, and
								// kind 1 gives 252 with the text wrapped as X'...'. A null text
								// keeps 254 and is passed as null.
								int type = 254;
								flag = (text != null);
								if (flag)
								{
									int kind = parameter.F();
									flag = (kind == 3);
									if (flag)
									{
										type = 16;
									}
									else
									{
										flag = (kind == 2);
										if (flag)
										{
											type = 1;
										}
										else
										{
											flag = (kind == 10);
											if (flag)
											{
												type = 2;
											}
											else
											{
												flag = (kind == 11);
												if (flag)
												{
													type = 3;
												}
												else
												{
													flag = (kind == 12);
													if (flag)
													{
														type = 8;
													}
													else
													{
														flag = (kind == 1 || kind == 1 || kind == 1 || kind == 1);
														if (flag)
														{
															type = 252;
															text = "X'" + text + "'";
														}
													}
												}
											}
										}
									}
								}
								command.s(parameter.j(), type, text);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Binds procedure arguments in declared order. First it maps each value's upper-cased name
		/// to its index, then looks each declared parameter up by name, falling back to the same
		/// index when the name is absent. For example, declared a, b with values named B, A binds a
		/// to index 1 and b to index 0.
		/// </summary>
		private void BindProcedureParameters(VVY command, Oxh[] procedureParameters, OPZ values)
		{
			bool flag = values != null;
			if (flag)
			{
				// The loop count comes from the declared parameters, not from values, so both
				// lists are expected to be the same length.
				int count = (procedureParameters == null) ? 0 : procedureParameters.Length;
				IOZ<string, int> positions = new IOZ<string, int>();
				for (int i = 0; i < count; i++)
				{
					string text = values.B(i).j().ToUpper();
					positions.O(text, i);
				}
				for (int i = 0; i < count; i++)
				{
					Oxh parameter = procedureParameters[i];
					// A declared parameter whose W() is 4 is bound through E by its own name and
					// uses no supplied value.
					flag = (parameter.W() == 4);
					if (flag)
					{
						command.E(parameter.O());
					}
					else
					{
						string text = parameter.O();
						int position = i;
						flag = positions.ContainsKey(text.ToUpper());
						if (flag)
						{
							position = positions.M(text.ToUpper());
						}
						OPU value = values.B(position);
						flag = (value is VVZ);
						if (flag)
						{
							command.F(value.j());
						}
						else
						{
							string literal = null;
							flag = (value.H() is CY);
							if (flag)
							{
								literal = Vhd.D((CY)value.H(), this.cnn.c());
							}
							else
							{
								literal = value.E();
							}
							int type = 254;
							flag = (literal != null);
							if (flag)
							{
								string typeName = parameter.Z();
								// A BOOLEAN declared type gives code 16. A DATETIME type keeps 254
								// but has its text re-parsed by CY.N and formatted as yyyy-MM-dd
								// HH:mm:ss.
								flag = IPN.E(typeName, "BOOLEAN");
								if (flag)
								{
									type = 16;
								}
								else
								{
									flag = IPN.E(typeName, "DATETIME");
									if (flag)
									{
										literal = CY.N(literal).aJ("yyyy-MM-dd HH:mm:ss");
									}
								}
							}
							command.s(parameter.O(), type, literal);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pulls the procedure name out of raw call text. It moves past a leading "{" token and
		/// then a CALL token before OjL.l splits the name. The schema is the second part when
		/// present, else the first, and falls back to cnn.P() when both are null.
		/// </summary>
		private OLe ParseProcedureName(string sql)
		{
			OLL lexer = new OLL(sql);
			OLw token = lexer.M();
			bool flag = token.T("{");
			if (flag)
			{
				lexer.y();
				token = lexer.M();
			}
			flag = token.T("CALL");
			if (flag)
			{
				lexer.y();
			}
			string[] parts = OjL.l(lexer);
			string schemaName = (parts[1] != null) ? parts[1] : parts[0];
			string procedureName = parts[2];
			flag = (schemaName == null);
			if (flag)
			{
				schemaName = this.cnn.P();
			}
			OLe result = new OLe(schemaName, null, procedureName);
			return result;
		}

		/// <summary>
		/// Reports true only when the first token returned by the lexer's y() has w equal to "SET";
		/// a null context or F(), or any exception while lexing, gives false.
		/// </summary>
		private bool IsSetStatement(OxC context)
		{
			bool flag = context == null || context.F() == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				OLL lexer = new OLL(context.F().W());
				try
				{
					flag = lexer.y().w.Equals("SET");
					if (flag)
					{
						result = true;
						return result;
					}
				}
				catch (global::System.Exception)
				{
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Reads declared procedure parameters from information_schema in ORDINAL_POSITION order.
		/// The datetime precision column at index 8 is selected, and read, only when
		/// withDatetimePrecision is true. Unlike z, unknown or unsized cases mostly report scale 0
		/// instead of -1.
		/// </summary>
		private Oxh[] GetProcedureParametersFromSchema(string catalog, string schema, string procedure, bool withDatetimePrecision)
		{
			bool flag = this.cnn == null;
			Oxh[] array;
			if (flag)
			{
				throw new Cg("DataContext", "The connection is not open.");
			}
			this.EnsureOpen(this.cnn);
			string text = VVr.q ? schema : catalog;
			flag = (text == null);
			if (flag)
			{
				text = this.cnn.P();
			}
			IPL sql = new IPL();
			sql.ou("SELECT `p`.`SPECIFIC_SCHEMA` AS `catalogname`, `p`.`SPECIFIC_NAME` AS `procname`, `p`.`PARAMETER_NAME` AS `parametername`, `p`.`PARAMETER_MODE` AS `parametermode`, `p`.`DATA_TYPE` AS `datatype`, `p`.`CHARACTER_MAXIMUM_LENGTH` AS `charactermaximumlength`, `p`.`NUMERIC_PRECISION` AS `numericprecision`, `p`.`NUMERIC_SCALE` AS `numericscale`");
			flag = withDatetimePrecision;
			if (flag)
			{
				sql.ou(", `p`.`DATETIME_PRECISION` AS `datetimeprecision`");
			}
			sql.ou(" FROM `information_schema`.`parameters` AS `p`");
			sql.ou(" WHERE");
			sql.ou(" `p`.`ROUTINE_TYPE`='PROCEDURE'");
			sql.ou(" AND `p`.`SPECIFIC_NAME`=").ou(VVF.j(procedure, "'"));
			flag = !NU.Iz(text);
			if (flag)
			{
				sql.ou(" AND `p`.`SPECIFIC_SCHEMA`=").ou(VVF.j(text, "'"));
			}
			sql.ou(" ORDER BY `p`.`ORDINAL_POSITION`");
			int catalogColumn = 0;
			int procedureColumn = 1;
			int nameColumn = 2;
			int modeColumn = 3;
			int dataTypeColumn = 4;
			int lengthColumn = 5;
			int precisionColumn = 6;
			int scaleColumn = 7;
			int datetimePrecisionColumn = 8;
			VVY command = new VVY(sql.ToString(), 1, this.cnn);
			Vhe reader = null;
			try
			{
				reader = command.N();
				Ohs<Oxh> list = new Ohs<Oxh>();
				int ordinal = 0;
				bool[] binaryFlag = new bool[1];
				while (reader.Cb())
				{
					string dataTypeName = ((string)reader.YC(dataTypeColumn, 16)).ToUpper();
					int typeCode = VVM.P(dataTypeName, binaryFlag);
					string typeName = dataTypeName;
					typeName = typeName.ToLower();
					string parameterName = (string)reader.YC(nameColumn, 16);
					string procedureName = (string)reader.YC(procedureColumn, 16);
					string schemaName = (string)reader.YC(catalogColumn, 16);
					string catalogValue;
					string schemaValue;
					if (VVr.q)
					{
						catalogValue = null;
						schemaValue = schemaName;
					}
					else
					{
						catalogValue = schemaName;
						schemaValue = null;
					}
					// Stays 0 when the column was not selected; the date and time codes below then
					// use a scale of 0.
					int datetimePrecision = 0;
					flag = withDatetimePrecision;
					if (flag)
					{
						datetimePrecision = NU.Z((string)reader.YC(datetimePrecisionColumn, 16), -1);
					}
					int precision = NU.Z((string)reader.YC(precisionColumn, 16), -1);
					int scale = NU.Z((string)reader.YC(scaleColumn, 16), -1);
					int charLength = NU.Z((string)reader.YC(lengthColumn, 16), -1);
					int providerType;
					int columnSize;
					switch (typeCode)
					{
					case 1:
						providerType = 2;
						columnSize = 3;
						break;
					case 2:
						providerType = 10;
						columnSize = 5;
						break;
					case 9:
						providerType = 11;
						columnSize = 7;
						break;
					case 3:
						providerType = 11;
						columnSize = 10;
						break;
					case 16:
						providerType = 3;
						// Code 16 turns an unset precision or scale of -1 into 0, so its size
						// becomes 0 instead of -1.
						if (precision == -1)
						{
							precision = 0;
						}
						columnSize = precision;
						if (scale == -1)
						{
							scale = 0;
						}
						break;
					case 8:
						providerType = 12;
						columnSize = 19;
						break;
					case 4:
						providerType = 15;
						// Codes 4 and 5 take their size from the numeric precision and drop a
						// scale of 31 or more to -1, the same limit z uses.
						columnSize = precision;
						if (scale >= 31)
						{
							scale = -1;
						}
						break;
					case 5:
						providerType = 8;
						columnSize = precision;
						if (scale >= 31)
						{
							scale = -1;
						}
						break;
					case 0:
					case 246:
						providerType = 7;
						columnSize = precision;
						break;
					case 10:
					case 14:
						providerType = 5;
						precision = (columnSize = 10);
						scale = 0;
						break;
					case 13:
						providerType = 5;
						precision = (columnSize = 0);
						scale = 0;
						break;
					case 7:
					case 12:
					case 17:
					case 18:
						providerType = 6;
						precision = (columnSize = 19);
						// The date and time codes take the datetime precision as their scale when
						// it was queried, so a precision of 6 gives scale 6 instead of 0.
						if (withDatetimePrecision)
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
						providerType = 17;
						precision = (columnSize = 8);
						if (withDatetimePrecision)
						{
							scale = datetimePrecision;
						}
						else
						{
							scale = 0;
						}
						break;
					case 254:
						providerType = (binaryFlag[0] ? 1 : 16);
						precision = (columnSize = charLength);
						scale = 0;
						break;
					case 253:
						providerType = (binaryFlag[0] ? 1 : 16);
						precision = (columnSize = charLength);
						scale = 0;
						break;
					case 249:
						providerType = (binaryFlag[0] ? 1 : 16);
						precision = (columnSize = charLength);
						scale = 0;
						break;
					case 250:
					case 251:
					case 252:
						providerType = (binaryFlag[0] ? 1 : 16);
						// For codes 250 to 252, a missing length of -1 or below becomes
						// int.MaxValue, as in z.
						precision = (columnSize = charLength);
						if (precision <= -1)
						{
							precision = (columnSize = int.MaxValue);
						}
						scale = 0;
						break;
					case 247:
					case 248:
						providerType = 16;
						precision = (columnSize = charLength);
						scale = 0;
						break;
					case 255:
						providerType = 1;
						precision = (columnSize = 25);
						scale = 0;
						break;
					default:
						providerType = 13;
						precision = (columnSize = 0);
						scale = 0;
						break;
					}
					string mode = (string)reader.YC(modeColumn, 16);
					int direction = this.ParseParameterMode(mode);
					Oxh value = new Oxh(ordinal++, procedure + "." + parameterName, catalogValue, schemaValue, procedureName, parameterName, direction, providerType, columnSize, precision, scale, true, false, typeName, null, null);
					list.Add(value);
				}
				array = list.j(typeof(Oxh));
			}
			catch (Cg value2)
			{
				throw new Cg("DataContext", Isj.D(value2));
			}
			finally
			{
				flag = (reader != null);
				if (flag)
				{
					reader.Ci();
				}
			}
			return array;
		}

		/// <summary>
		/// Maps a parameter mode to a direction code: IN gives 1, OUT gives 4, INOUT gives 2, and
		/// anything else falls back to 1. IN is tested first.
		/// </summary>
		private int ParseParameterMode(string mode)
		{
			int result;
			bool flag;
			if (NU.ku(mode, "IN"))
			{
				result = 1;
			}
			else
			{
				flag = NU.ku(mode, "OUT");
				if (flag)
				{
					result = 4;
				}
				else
				{
					flag = NU.ku(mode, "INOUT");
					if (flag)
					{
						result = 2;
					}
					else
					{
						result = 1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds both foreign-key queries once, reading VVr.q at type initialization. When it is
		/// true, the referenced and referencing schemas go into the *_SCHEM columns and the *_CAT
		/// columns are NULL; when false, the reverse. Both keep the {0} and {1} slots that d fills.
		/// The newer query joins TABLE_CONSTRAINTS and takes PK_NAME from the first UNIQUE or
		/// PRIMARY KEY constraint of the referenced table. The legacy one keeps rows with a
		/// non-null REFERENCED_COLUMN_NAME and returns NULL for PK_NAME.
		/// </summary>
		static VVF()
		{
			string[] array = new string[9];
			array[0] = "SELECT ";
			array[1] = (VVr.q ? "NULL" : "A.REFERENCED_TABLE_SCHEMA");
			array[2] = " AS PKTABLE_CAT, ";
			array[3] = (VVr.q ? "A.REFERENCED_TABLE_SCHEMA" : "NULL");
			array[4] = " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, ";
			array[5] = (VVr.q ? "NULL" : "A.TABLE_SCHEMA");
			array[6] = " AS FKTABLE_CAT, ";
			array[7] = (VVr.q ? "A.TABLE_SCHEMA" : "NULL");
			array[8] = " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, (SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = A.REFERENCED_TABLE_SCHEMA AND TABLE_NAME = A.REFERENCED_TABLE_NAME AND CONSTRAINT_TYPE IN ('UNIQUE', 'PRIMARY KEY') LIMIT 1) AS PK_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS B USING (TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_NAME) WHERE B.CONSTRAINT_TYPE = 'FOREIGN KEY' AND {0} AND {1}";
			VVF.foreignKeyQuery = string.Concat(array);
			string[] array2 = new string[9];
			array2[0] = "SELECT ";
			array2[1] = (VVr.q ? "NULL" : "A.REFERENCED_TABLE_SCHEMA");
			array2[2] = " AS PKTABLE_CAT, ";
			array2[3] = (VVr.q ? "A.REFERENCED_TABLE_SCHEMA" : "NULL");
			array2[4] = " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, ";
			array2[5] = (VVr.q ? "NULL" : "A.TABLE_SCHEMA");
			array2[6] = " AS FKTABLE_CAT, ";
			array2[7] = (VVr.q ? "A.TABLE_SCHEMA" : "NULL");
			array2[8] = " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, NULL AS PK_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A WHERE A.REFERENCED_COLUMN_NAME IS NOT NULL AND {0} AND {1}";
			VVF.legacyForeignKeyQuery = string.Concat(array2);
		}
	}
}

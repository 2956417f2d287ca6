/*
 * Serves data-context operations over a T-SQL connection: opening and testing connections,
 * metadata lookups, statement execution and batching. PF opens the stored connection dkl. When dkl
 * is null, each operation borrows a fresh connection through O and closes it through
 * ReleaseUnstored, and most operations wrap their work in that pair. XP hands out KCJ statements,
 * which sF runs as a bulk insert, a parameter-encryption call or a plain command, returning a row
 * count or a reader. Batch calls go to the executor that KCF picks from the BatchMode setting.
 */
using System;

namespace ruo240C
{
	internal sealed class KCm : Uq, mv, CE
	{
		private Cm settings;

		/// <summary>
		/// Built by PF from batchFactory; while it is null, the batch methods return empty defaults
		/// instead of delegating.
		/// </summary>
		private mv batchExecutor;

		private sz oauthHelper;

		private KCF batchFactory;

		/// <summary>
		/// BatchMode value that makes KCF choose KCv.
		/// </summary>
		public static readonly string k = "BCP";

		private Uq owner;

		private dd connectionHook;

		/// <summary>
		/// BatchMode used when the setting is empty.
		/// </summary>
		public static readonly string dkj = "Standard";

		/// <summary>
		/// Connection opened by PF and closed by Pc; O returns it when it is set, and
		/// ReleaseUnstored never closes it.
		/// </summary>
		protected internal KWx dkl;

		/// <summary>
		/// Cached by GetConnectionSettings on first use and passed to the readers this class
		/// builds.
		/// </summary>
		private KxE connectionSettings;

		private string batchMode;

		private readonly JO dialect;

		/// <summary>
		/// Creates the sz helper on the first call and returns the same instance afterwards.
		/// </summary>
		public sz I()
		{
			if (this.oauthHelper == null)
			{
				this.oauthHelper = new sz(this.settings, this);
			}
			return this.oauthHelper;
		}

		/// <summary>
		/// Acts only for the "AzureMSI" scheme: it builds a request from the sz helper and sets the
		/// resource parameter. It adds client_id only when one is configured, then sends the
		/// request with a fresh RKK response.
		/// </summary>
		private void RequestManagedIdentityToken()
		{
			if (UK.Xd("AzureMSI", this.settings.wl("authscheme")))
			{
				RKK response = new RKK();
				KKH request = this.I().t((qv)null, (zq)null);
				Klm requestParameters = request.uw();
				requestParameters.VZ("resource", "https://database.windows.net/");
				string clientId = this.settings.wl("oauthclientid");
				if (!UK.Eq(clientId))
				{
					requestParameters.VZ("client_id", clientId);
				}
				request.VK(response, requestParameters);
			}
		}

		public KCm(dB source, Uq parent) : this(source, parent, new Kql())
		{
		}

		/// <summary>
		/// Reads settings from the source; an empty BatchMode falls back to dkj ("Standard").
		/// </summary>
		public KCm(dB source, Uq parent, JO sqlDialect)
		{
			this.settings = (Cm)source.E();
			this.batchMode = this.settings.wl("BatchMode");
			if (UK.Eq(this.batchMode))
			{
				this.batchMode = dkj;
			}
			this.dialect = sqlDialect;
			this.owner = parent;
		}

		/// <summary>
		/// Each property accessor here borrows a connection through O, acts on it and releases it;
		/// with no stored connection, the call runs on a temporary one.
		/// </summary>
		public bool PR()
		{
			KWx connection = this.O();
			bool value = connection.BF();
			this.ReleaseUnstored(connection);
			return value;
		}

		public void XK(bool value)
		{
			KWx connection = this.O();
			connection.uJ(value);
			this.ReleaseUnstored(connection);
		}

		public void Po()
		{
			KWx connection = this.O();
			connection.BJ();
			this.ReleaseUnstored(connection);
		}

		public void PJ()
		{
			KWx connection = this.O();
			connection.Be();
			this.ReleaseUnstored(connection);
		}

		public void Pi()
		{
			KWx connection = this.O();
			connection.Bo();
			this.ReleaseUnstored(connection);
		}

		public int PV()
		{
			KWx connection = this.O();
			int value = connection.Bc();
			this.ReleaseUnstored(connection);
			return value;
		}

		public void Xw(int value)
		{
			KWx connection = this.O();
			connection.ui(value);
			this.ReleaseUnstored(connection);
		}

		public void Pe()
		{
		}

		public Jd lV(string catalog)
		{
			throw new vls(UK.KN("The method '{0}' is not supported yet.", "getRelationalCatalogs"));
		}

		public Jd lR(string catalog)
		{
			throw new vls(UK.KN("The method '{0}' is not supported yet.", "getRelationalUsers"));
		}

		/// <summary>
		/// Rejects an empty name, then bracket-quotes it and doubles every ']', so a]b becomes
		/// [a]]b]. The cached settings record the database only after USE runs without throwing.
		/// </summary>
		public void lM(string database)
		{
			if (UK.Eq(database))
			{
				throw new Exception("No database selected");
			}
			KWt reader = null;
			KWx connection = this.O();
			try
			{
				KxF command = new KxF(connection.Bu(), connection.BN(), "USE [" + database.Replace("]", "]]") + "]");
				reader = command.Bh();
				this.GetConnectionSettings().T = database;
			}
			finally
			{
				// Runs even when USE fails, closing the reader and any borrowed connection.
				if (reader != null)
				{
					reader.q();
				}
				this.ReleaseUnstored(connection);
			}
		}

		/// <summary>
		/// The metadata lookups share one shape: they throw the concurrent-query error when Bi() is
		/// false and return an empty array when BR() is false. Otherwise they query Kxi and then
		/// release the borrowed connection.
		/// </summary>
		public GKl[] sY(string catalog, string schema, string table)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKl[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.wJ(catalog, schema, table);
			}
			else
			{
				result = new GKl[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GGY[] F(string catalog, string schema, string table, int kind)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GGY[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.Pu(catalog, schema, table, kind);
			}
			else
			{
				result = new GGY[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		/// <summary>
		/// On an open connection with no current database, or with "master", lists databases
		/// through Kxi; otherwise returns only the current database name, without querying.
		/// </summary>
		public Gvz[] PM()
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			Gvz[] result;
			if ((UK.Eq(connection.BM().T) || UK.Xd("master", connection.BM().T)) && connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.BZ();
			}
			else
			{
				result = Gvz.f(new string[]
				{
					connection.BM().T
				});
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		/// <summary>
		/// Passes the cached connection settings to Kxi; on a closed connection it returns one
		/// entry holding only the catalog.
		/// </summary>
		public GKa[] Xs(string catalog)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKa[] result;
			if (connection.BR())
			{
				Kxi metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				metadata.H(this.connectionSettings);
				result = metadata.ua(catalog);
			}
			else
			{
				result = new GKa[]
				{
					new GKa(catalog, null, null)
				};
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GKP[] M(string catalog, string schema, string table, string[] types)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKP[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.PT(catalog, schema, table, types);
			}
			else
			{
				result = new GKP[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GGH[] N(string catalog, string schema, string table, string column)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GGH[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.wi(catalog, schema, table);
			}
			else
			{
				result = new GGH[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GGB[] sg(string catalog, string schema, string table)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GGB[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.wo(catalog, schema, table);
			}
			else
			{
				result = new GGB[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GKm[] sV(string catalog, string schema, string table)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKm[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.Ro(catalog, schema);
			}
			else
			{
				result = new GKm[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GKJ[] sR(string catalog, string schema, string table)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKJ[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.wu(catalog, schema, table);
			}
			else
			{
				result = new GKJ[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GKm[] sM(string catalog, string schema, string table)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKm[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.wT(catalog, schema, table);
			}
			else
			{
				result = new GKm[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public GKJ[] sN(string catalog, string schema, string table)
		{
			KWx connection = this.O();
			if (!connection.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			GKJ[] result;
			if (connection.BR())
			{
				KxP metadata = new Kxi(this.settings, connection.Bu(), connection.BN());
				result = metadata.wB(catalog, schema, table);
			}
			else
			{
				result = new GKJ[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		/// <summary>
		/// For the "AzureAD", "AzurePassword" and "AzureMSI" schemes with no stored connection, an
		/// empty access token yields null when initiateoauth is "OFF" and throws otherwise.
		/// </summary>
		public iW XP(GKF query)
		{
			if (this.dkl == null)
			{
				string authScheme = this.settings.wl("authscheme");
				if (UK.Xd(authScheme, "AzureAD") || UK.Xd(authScheme, "AzurePassword") || UK.Xd(authScheme, "AzureMSI"))
				{
					string initiateOAuth = this.settings.wl("initiateoauth");
					string accessToken = this.settings.wl("oauthaccesstoken");
					if (UK.Eq(accessToken))
					{
						if (UK.Xd(initiateOAuth, "OFF"))
						{
							return null;
						}
						throw new tE("DataContext", "The token for Azure doesn't exists.");
					}
				}
			}
			iW result;
			// Reuses the stored connection when it is absent or Bi() is true; otherwise it opens a
			// separate connection named with a "-sub" suffix, which the statement closes in lg.
			if (this.dkl == null || this.dkl.Bi())
			{
				result = new KCJ(this.settings, query, this.dkl);
			}
			else
			{
				result = new KCJ(this.settings, query, this.OpenConnection(this.settings.ux() + "-sub"), true);
			}
			return result;
		}

		public GKR XX(iW statement)
		{
			GKR result = null;
			return result;
		}

		private void EnsureOpen(KWx connection)
		{
			if (connection == null || !connection.BR())
			{
				throw new Exception("The connection is not open.");
			}
		}

		/// <summary>
		/// Looks up column definitions for the target's three name parts and sends them with the
		/// parameters as a Kxq command. It returns a Kxl reader keyed on the columns whose b() is 2
		/// or 4.
		/// </summary>
		private Jd ExecuteBulkInsert(vzq target, KWx connection, GKt parameters)
		{
			GKJ[] columns = this.settings.Pc(target.H(), target.q(), target.C());
			Kxq command = new Kxq(connection.Bu(), target.k(), Kdi.H(parameters, columns, connection.BM()), connection.BN());
			KxJ reader = (KxJ)command.Bh();
			// The same post-execution checks that sF runs; the reader is closed before a failed
			// check is rethrown.
			Kdi.D<KsJ>(connection.Bu().F, connection.Bu().dla, 170, reader.C(), 3);
			try
			{
				Kdi.A(170, reader.C());
			}
			catch (Exception)
			{
				reader.q();
				throw;
			}
			vOd keyColumns = new vOd();
			GKJ[] array = columns;
			for (int i = 0; i < array.Length; i++)
			{
				GKJ column = array[i];
				if (column.b() == 2 || column.b() == 4)
				{
					keyColumns.H(column);
				}
			}
			return new Kxl(reader, qm.f, keyColumns.p(), this.settings.lo(), this.connectionSettings);
		}

		/// <summary>
		/// Requires a KCJ statement, because it reads the connection by cast. When BM().diy is set,
		/// KdY renders the SQL and a Create goes straight to bulk insert. Otherwise a NativeQuery
		/// select is unwrapped and Kdi.I renders the parsed query with the dialect.
		/// </summary>
		public Jd sF(iW statement, GKt parameters, int flags)
		{
			KWx connection = ((KCJ)statement).n();
			this.EnsureOpen(connection);
			GKF query = statement.ll();
			vzU parsed = query.S();
			string value;
			if (connection.BM().diy)
			{
				value = new KdY().wP(parsed.O(), parameters);
				if (query.S().C() == GHP.Create)
				{
					return this.ExecuteBulkInsert(query.S().U().NY(), connection, parameters);
				}
			}
			else
			{
				parsed = this.RewriteNativeQuery(query, parsed);
				if (parameters != null)
				{
					value = Kdi.I(this.dialect, parsed, parameters);
				}
				else
				{
					value = Kdi.I(this.dialect, parsed, null);
				}
			}
			// BulkInsert parses the rendered text again to find its target, while Create takes its
			// target from RU().
			if (query.S().C() == GHP.BulkInsert)
			{
				vzq target = GvJ.W(new GHv(value), new Kql());
				return this.ExecuteBulkInsert(target, connection, parameters);
			}
			if (query.S().C() == GHP.Create)
			{
				vzq target = query.S().RU().NY();
				return this.ExecuteBulkInsert(target, connection, parameters);
			}
			// Unions are sent with a terminating ';', added only when missing, so 'A UNION B'
			// becomes 'A UNION B;'.
			if (query.S().C() == GHP.Union && !value.EndsWith(";"))
			{
				value += ";";
			}
			// Flag bit 4 on a SELECT wraps it in NO_BROWSETABLE settings: 'SELECT 1' becomes 'SET
			// FMTONLY OFF;SET NO_BROWSETABLE ON;SELECT 1;SET NO_BROWSETABLE OFF'. The EndsWith
			// check keeps a query that already ends in ';' from getting a second one.
			if ((flags & 4) == 4 && query.S().C() == GHP.Select)
			{
				if (value.EndsWith(";"))
				{
					value = "SET FMTONLY OFF;SET NO_BROWSETABLE ON;" + value + "SET NO_BROWSETABLE OFF";
				}
				else
				{
					value = "SET FMTONLY OFF;SET NO_BROWSETABLE ON;" + value + ";SET NO_BROWSETABLE OFF";
				}
			}
			KxN command;
			// Non-SELECT statements on a connection with djd set and dje not -1 first run
			// sp_describe_parameter_encryption. Its key rows and parameter rows are read, and then
			// Kxs builds the command from the resulting parameter keys.
			if (connection.BM().djd && connection.BM().dje != -1 && query.S().C() != GHP.Select)
			{
				Kxs encryption = new Kxs(parsed.U(), parameters, KqG.BX(connection.BM().m), connection.BM().dir);
				KxN describeCommand = new Kxd(connection.Bu(), "sp_describe_parameter_encryption", encryption.D(), connection.BN());
				qm typeMap = null;
				if (this.settings != null)
				{
					typeMap = this.settings.wR();
				}
				else
				{
					typeMap = qm.f.r();
				}
				KWt describeReader = describeCommand.Bh();
				KxK keyReader = new KxK(describeReader, typeMap, this.settings.lo(), this.connectionSettings);
				vaG<Kzm> columnKeys = new vaG<Kzm>();
				// An 11-column first result set holds the column keys, matching the 11 fields
				// ReadColumnKeys reads; the parameter rows are then read through a new KxK over
				// the same describeReader.
				if (describeReader.m().Length == 11)
				{
					this.ReadColumnKeys(keyReader, columnKeys);
					keyReader.KT();
					keyReader = new KxK(describeReader, typeMap, this.settings.lo(), this.connectionSettings);
				}
				vaG<KzG> parameterKeys = new vaG<KzG>();
				this.ReadParameterKeys(keyReader, parameterKeys, columnKeys);
				keyReader.KB();
				command = new Kxd(connection.Bu(), 10, encryption.O(parameterKeys), connection.BN());
			}
			else
			{
				command = new KxF(connection.Bu(), connection.BN(), value);
			}
			// Stored on the statement so that Xl and lg can later close or forget it.
			KWt reader = command.Bh();
			if (statement is KCJ)
			{
				((KCJ)statement).I(reader);
			}
			Kdi.D<KsJ>(connection.Bu().F, connection.Bu().dla, 170, reader.C(), 3);
			try
			{
				Kdi.A(170, reader.C());
			}
			catch (Exception)
			{
				reader.q();
				throw;
			}
			// Inserts close the reader at once and report 1 row by default. With U() set, a null
			// YC().L() together with dG.G(flags) stores the scope_identity keys from H in wc();
			// otherwise the count comes from reader.v().
			if (query.S().C() == GHP.Insert)
			{
				reader.q();
				int num = 1;
				if (parsed.U() != null)
				{
					if (parsed.YC().L() == null)
					{
						if (dG.G(flags))
						{
							this.settings.wc().t(KCm.H(connection.Bu(), connection.BN(), this.settings.lo(), this.settings.wR()));
						}
					}
					else
					{
						num = (int)reader.v();
					}
				}
				return new KxR(num);
			}
			// Updates and deletes report reader.v() as the affected-row count, then close the
			// reader.
			if (query.S().C() == GHP.Update)
			{
				int num = (int)reader.v();
				reader.q();
				return new KxR(num);
			}
			if (query.S().C() == GHP.Delete)
			{
				int num = (int)reader.v();
				reader.q();
				return new KxR(num);
			}
			// Any other statement returns a KxK reader whose type map receives the BooleanAsBit
			// setting through YG before the reader is built.
			qm resultMap = null;
			if (this.settings != null)
			{
				resultMap = this.settings.wR();
			}
			else
			{
				resultMap = qm.f.r();
			}
			resultMap.YG(UK.PT(this.settings.wl("BooleanAsBit"), true));
			return new KxK(reader, resultMap, this.settings.lo(), this.connectionSettings);
		}

		/// <summary>
		/// Applies only when the FROM target has qE() set and is named NativeQuery. In that case
		/// the whole chain of checks must pass or the call throws. The function's single argument
		/// value then becomes the SELECT text and also replaces the parsed query on the GKF.
		/// </summary>
		private vzU RewriteNativeQuery(GKF query, vzU parsed)
		{
			if (query.S() != null && query.S().p() != null && query.S().p().NY() != null && query.S().p().NY().qE() && UK.Xd(query.S().p().NY().C(), "NativeQuery"))
			{
				vzP select = query.S().p();
				if (select is vzx && select.NV() == null && !select.NR() && select.Ng().H() == 1 && select.b() && (select.Fs() == null || select.Fs().H() == 0) && ((vzx)select).x() == null && (select.Nh() == null || select.Nh().H() == 0) && (((vdW)select).p() == null || ((vdW)select).p().H() == 0) && select.p() == null && select.x() == null && select.NY().W().x().H() == 1)
				{
					string value = select.NY().W().x().x(0).NF().y("");
					parsed = new vzU(value, (vdW)null, GHP.Select);
					query.f(parsed);
				}
				else
				{
					throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
				}
			}
			return parsed;
		}

		/// <summary>
		/// Reads each row's fields by position, 0 through 10, and builds every key through one
		/// shared Kqa store. Keys are appended in row order, which is the order ReadParameterKeys
		/// indexes into.
		/// </summary>
		private void ReadColumnKeys(KxK reader, vaG<Kzm> keys)
		{
			Kqa keyStore = new Kqa();
			while (reader.KT())
			{
				int ordinal = (int)reader.PB(0, 11);
				int databaseId = (int)reader.PB(1, 11);
				int keyId = (int)reader.PB(2, 11);
				int keyVersion = (int)reader.PB(3, 11);
				byte[] metadataVersion = (byte[])reader.PB(4, 1);
				byte[] encryptedKey = (byte[])reader.PB(5, 1);
				string providerName = (string)reader.PB(6, 16);
				string keyPath = (string)reader.PB(7, 16);
				string algorithmName = (string)reader.PB(8, 16);
				bool enclaveRequired = (bool)reader.PB(9, 3);
				object signature = reader.wX(10);
				Kzm key = KqF.p(keyStore, encryptedKey, providerName, keyPath, algorithmName, databaseId, keyId, keyVersion, metadataVersion);
				keys.Add(key);
			}
		}

		private void ReadParameterKeys(KxK reader, vaG<KzG> parameterKeys, vaG<Kzm> columnKeys)
		{
			while (reader.KT())
			{
				int paramOrder = (int)reader.PB(0, 11);
				string paramName = (string)reader.PB(1, 16);
				byte encryptionType = (byte)reader.PB(2, 14);
				byte algorithm = (byte)reader.PB(3, 14);
				int cekOrdinal = (int)reader.PB(4, 11);
				byte ordinal = (byte)reader.PB(5, 14);
				// A key ordinal of 0 or less leaves the parameter out; ordinal 1 picks the first
				// column-key row, because the list is zero-based.
				if (cekOrdinal > 0)
				{
					KzG element = new KzG(paramOrder, paramName, encryptionType, algorithm, ordinal, columnKeys.Vc(cekOrdinal - 1));
					parameterKeys.Add(element);
				}
			}
		}

		/// <summary>
		/// Tests with the stored connection when it is open; otherwise opens a "-sub" connection
		/// just for the check and closes it even when the check fails.
		/// </summary>
		public void PN()
		{
			KWx connection = this.dkl;
			if (connection != null && connection.BR())
			{
				this.CheckVersion(connection);
				return;
			}
			KWx testConnection = null;
			try
			{
				testConnection = this.OpenConnection(this.settings.ux() + "-sub");
				this.CheckVersion(testConnection);
			}
			finally
			{
				if (testConnection != null)
				{
					testConnection.BV();
				}
			}
		}

		/// <summary>
		/// With "AzureAD", initiateoauth "OFF" and no access token, returns without opening
		/// anything and leaves dkl null. Otherwise opens the stored connection and copies the
		/// server-reported database into the Database setting when it is non-empty. It builds the
		/// factory once and a new batch executor on every call.
		/// </summary>
		public void PF()
		{
			if (UK.Xd("AzureAD", this.settings.wl("authscheme")))
			{
				string initiateOAuth = this.settings.wl("initiateoauth");
				string accessToken = this.settings.wl("oauthaccesstoken");
				if (UK.Xd(initiateOAuth, "OFF") && UK.Eq(accessToken))
				{
					return;
				}
			}
			this.RequestManagedIdentityToken();
			this.dkl = this.OpenConnection(this.settings.ux());
			string database = this.dkl.BM().T;
			if (!UK.Eq(database))
			{
				this.settings.PZ("Database", this.dkl.BM().T);
			}
			if (this.batchFactory == null)
			{
				this.batchFactory = new KCF(this.settings, this.batchMode);
			}
			this.batchExecutor = this.batchFactory.O(this.dkl);
		}

		public void Pc()
		{
			if (this.dkl != null)
			{
				this.dkl.BV();
			}
		}

		public Uq Pg()
		{
			return this.owner;
		}

		/// <summary>
		/// Closes only the statement's current reader; its connection stays open.
		/// </summary>
		public void Xl(iW statement)
		{
			if (statement is KCJ)
			{
				((KCJ)statement).D();
			}
		}

		/// <summary>
		/// Callers pair this with ReleaseUnstored, so a connection opened here is closed after use.
		/// </summary>
		internal KWx O()
		{
			if (this.dkl != null)
			{
				return this.dkl;
			}
			return this.OpenConnection(this.settings.ux());
		}

		/// <summary>
		/// Compares by reference, so the stored connection survives and only borrowed ones are
		/// closed.
		/// </summary>
		private void ReleaseUnstored(KWx connection)
		{
			if (connection != null && connection != this.dkl)
			{
				connection.BV();
			}
		}

		/// <summary>
		/// MaxTDSPacketSize must be between 4096 and 32767 inclusive, so 4095 or 32768 throws
		/// before any connection is made. The hook is attached before Bg runs.
		/// </summary>
		private KWx OpenConnection(string name)
		{
			KxE options = this.GetConnectionSettings();
			if (options.R < 4096 || options.R > 32767)
			{
				throw new GEY("Connection", "Invalid Property Value For MaxTDSPacketSize", null);
			}
			KCa connection = new KCa(this.settings, this.settings.wX(), options, name, this);
			connection.H(this.connectionHook);
			connection.Bg();
			return connection;
		}

		/// <summary>
		/// Objects that are not dd are ignored, and the hook reaches only connections opened
		/// afterwards.
		/// </summary>
		public void H(object hook)
		{
			if (hook is dd)
			{
				this.connectionHook = (dd)hook;
			}
		}

		/// <summary>
		/// Builds the KxE from the settings once; later calls, including lM, share the cached
		/// instance.
		/// </summary>
		private KxE GetConnectionSettings()
		{
			if (this.connectionSettings != null)
			{
				return this.connectionSettings;
			}
			return this.connectionSettings = KxE.S(this.settings);
		}

		/// <summary>
		/// Every failure, including an empty result, is rethrown as a "Test connection failed"
		/// exception. The version is logged only when wX() is non-null, and the reader is closed in
		/// all cases.
		/// </summary>
		private void CheckVersion(KWx connection)
		{
			KWt reader = null;
			try
			{
				KxN command = new KxF(connection.Bu(), connection.BN(), "select @@version");
				reader = command.Bh();
				if (!reader.Ta())
				{
					throw new Exception("Check version failed.");
				}
				string version = (string)reader.H(0);
				if (this.settings != null && this.settings.wX() != null)
				{
					this.settings.wX().R(2, OE.XP, "Connection tested successfully, version: " + version, new object[0]);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Test connection failed, error: " + UK.Io(ex));
			}
			finally
			{
				if (reader != null)
				{
					reader.q();
				}
			}
		}

		/// <summary>
		/// Requires Bi() to be true and the stored connection to be open, then delegates; with no
		/// executor it does nothing.
		/// </summary>
		public void sZ(iW statement, vzU query)
		{
			if (!this.dkl.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			this.EnsureOpen(this.dkl);
			if (this.batchExecutor != null)
			{
				this.batchExecutor.sZ(statement, query);
			}
		}

		/// <summary>
		/// Checks Bi() but does not call EnsureOpen before delegating.
		/// </summary>
		public void se(iW statement, vzU query, GKt parameters)
		{
			if (!this.dkl.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			if (this.batchExecutor != null)
			{
				this.batchExecutor.se(statement, query, parameters);
			}
		}

		public void Ph()
		{
			if (this.batchExecutor != null)
			{
				this.batchExecutor.Ph();
			}
		}

		/// <summary>
		/// Without an executor, returns an empty result array.
		/// </summary>
		public int[] PZ()
		{
			if (!this.dkl.Bi())
			{
				throw KqO.D("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			this.EnsureOpen(this.dkl);
			if (this.batchExecutor != null)
			{
				return this.batchExecutor.PZ();
			}
			return new int[0];
		}

		/// <summary>
		/// The batch accessors fall back to 0 or null when PF has not built an executor.
		/// </summary>
		public int XR(int index)
		{
			if (this.batchExecutor != null)
			{
				return this.batchExecutor.XR(index);
			}
			return 0;
		}

		public Exception XM(int index)
		{
			if (this.batchExecutor != null)
			{
				return this.batchExecutor.XM(index);
			}
			return null;
		}

		public int Xd()
		{
			if (this.batchExecutor != null)
			{
				return this.batchExecutor.Xd();
			}
			return 0;
		}

		public void Pd(string name, string value)
		{
		}

		/// <summary>
		/// Runs scope_identity on the given session and returns its single GENERATED_KEYS column as
		/// a KxK reader; sF calls it after inserts.
		/// </summary>
		internal static Jd H(KdE session, KWi context, xJ logger, qm typeMap)
		{
			return new KxK(new KxF(session, context, "select scope_identity() AS GENERATED_KEYS").Bh(), typeMap, logger, context.BK());
		}
	}
}

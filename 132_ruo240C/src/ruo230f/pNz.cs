/*
 * Drives one database session for the surrounding data layer: GT opens a primary connection kept
 * in eeg and builds the batch executor, while calls made without it open a temporary connection
 * through g() and close it again through ReleaseUnstored. Metadata lookups go to pNL when the
 * connection reports open, and otherwise return empty arrays or a single placeholder entry. NL
 * turns a statement into SQL and sends procedure calls to ExecuteProcedure. It can first ask the
 * server which parameters are encrypted, and it returns either a row count or a reader. For the
 * Azure authentication schemes, CanConnect can turn most entry points into no-ops.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pNz : wi, wt, tz
	{
		/// <summary>
		/// NL hands this dialect to paL.A when it builds SQL; the two-argument constructor supplies
		/// a new prt.
		/// </summary>
		private readonly jc dialect;

		/// <summary>
		/// Connection properties cast from the settings in the constructor and read throughout the
		/// class.
		/// </summary>
		private th properties;

		/// <summary>
		/// Batch executor that executorFactory chooses for the primary connection in GT. It is null
		/// before GT, and the batch methods then return 0, null or an empty array.
		/// </summary>
		private wt batchExecutor;

		/// <summary>
		/// Created on first use by y() and reused after that.
		/// </summary>
		private XcX tokenProvider;

		/// <summary>
		/// Created once, on the first GT call, with the configured batch mode.
		/// </summary>
		private pUX executorFactory;

		private wi parent;

		/// <summary>
		/// Set through M(object) and attached to each connection OpenConnection creates. It must
		/// therefore be set before GT to reach the primary connection.
		/// </summary>
		private VV listener;

		/// <summary>
		/// Primary connection opened by GT and null until then. g() prefers it, and ReleaseUnstored
		/// never closes it.
		/// </summary>
		protected internal pim eeg;

		/// <summary>
		/// Built lazily by GetConnectionOptions and shared by the connections this object opens; WN
		/// overwrites its current database name.
		/// </summary>
		private pNd connectionOptions;

		/// <summary>
		/// Batch mode name. The constructor falls back to edx when qr.Oz accepts the BatchMode
		/// property, and pUX compares the name with edv.
		/// </summary>
		private string batchMode;

		public XcX y()
		{
			XcX result;
			if (this.tokenProvider == null)
			{
				this.tokenProvider = new XcX(this.properties, this);
			}
			result = this.tokenProvider;
			return result;
		}

		/// <summary>
		/// Runs only for the AzureMSI scheme. It fills the flow's parameter set with the resource
		/// and, when qr.Oz does not accept the configured oauthclientid, the client_id. It then
		/// runs the flow into a fresh Lct. GT calls it right before opening the primary connection.
		/// </summary>
		private void InitializeManagedIdentity()
		{
			Lct token;
			XcX provider;
			pcF flow;
			pdz parameters;
			string clientId;
			if (qr.cj("AzureMSI", this.properties.TY("")))
			{
				token = new Lct();
				provider = y();
				flow = provider.M(null, null);
				parameters = flow.qE();
				parameters.SL("resource", "https://database.windows.net/");
				clientId = this.properties.TY("oauthclientid");
				if (!qr.Oz(clientId))
				{
					parameters.SL("client_id", clientId);
				}
				flow.vi(token, parameters);
			}
		}

		public pNz(Vo settings, wi parent) : this(settings, parent, new prt())
		{
		}

		public pNz(Vo settings, wi parent, jc dialect)
		{
			this.properties = (th)settings.l();
			this.batchMode = this.properties.TY("BatchMode");
			if (qr.Oz(this.batchMode))
			{
				this.batchMode = pNz.edx;
			}
			this.dialect = dialect;
			this.parent = parent;
		}

		/// <summary>
		/// Like the flag methods that follow, this returns a fixed default (false here) when
		/// CanConnect refuses. Otherwise it works on g()'s connection, which is closed afterwards
		/// only if it is not the primary one.
		/// </summary>
		public bool GN()
		{
			bool result;
			if (!CanConnect())
			{
				result = false;
			}
			else
			{
				pim connection = g();
				result = connection.mi();
				this.ReleaseUnstored(connection);
			}
			return result;
		}

		public void Gb(bool value)
		{
			if (!CanConnect())
			{
				return;
			}
			pim connection = g();
			connection.qa(value);
			this.ReleaseUnstored(connection);
		}

		public void GH()
		{
			if (!CanConnect())
			{
				return;
			}
			pim connection = g();
			connection.mY();
			this.ReleaseUnstored(connection);
		}

		public void Gv()
		{
			if (!CanConnect())
			{
				return;
			}
			pim connection = g();
			connection.mj();
			this.ReleaseUnstored(connection);
		}

		public void GS()
		{
			if (!CanConnect())
			{
				return;
			}
			pim connection = g();
			connection.mb();
			this.ReleaseUnstored(connection);
		}

		/// <summary>
		/// Returns -1 when CanConnect refuses.
		/// </summary>
		public int Gf()
		{
			int result;
			if (!CanConnect())
			{
				result = -1;
			}
			else
			{
				pim connection = g();
				result = connection.mm();
				this.ReleaseUnstored(connection);
			}
			return result;
		}

		public void GY(int value)
		{
			if (!CanConnect())
			{
				return;
			}
			pim connection = g();
			connection.qq(value);
			this.ReleaseUnstored(connection);
		}

		public void GW()
		{
		}

		/// <summary>
		/// The catalog and user listings both throw Xqa without condition.
		/// </summary>
		public jj pz(string pattern)
		{
			throw new Xqa(qr.Or("The method '{0}' is not supported yet.", "getRelationalCatalogs"));
		}

		public jj Wf(string pattern)
		{
			throw new Xqa(qr.Or("The method '{0}' is not supported yet.", "getRelationalUsers"));
		}

		/// <summary>
		/// Switches the current database with a USE statement. Each ']' in the name is doubled so
		/// the name stays inside one bracketed identifier; for example, a]b becomes USE [a]]b]. The
		/// shared options record the new name only after the command ran without throwing. The
		/// reader is closed and a temporary connection released even on failure.
		/// </summary>
		public void WN(string database)
		{
			if (qr.Oz(database))
			{
				throw new Exception("No database selected");
			}
			pYr reader = null;
			pim connection = g();
			try
			{
				pNX command = new pNX(connection.mz(), connection.mq(), "USE [" + database.Replace("]", "]]") + "]");
				reader = command.jT();
				GetConnectionOptions().H = database;
			}
			finally
			{
				if (reader != null)
				{
					reader.l();
				}
				this.ReleaseUnstored(connection);
			}
		}

		/// <summary>
		/// Each metadata method has this shape: throw when mr() is false, ask pNL only when mX() is
		/// true (the check EnsureOpen treats as open), otherwise return an empty array, and then
		/// release a temporary connection.
		/// </summary>
		public dXs[] Nv(string catalog, string schema, string name)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXs[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.pu(catalog, schema, name);
			}
			else
			{
				result = new dXs[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dcz[] u(string catalog, string schema, string name, int kind)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dcz[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.GX(catalog, schema, name, kind);
			}
			else
			{
				result = new dcz[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dci[] GG()
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dci[] result;
			// The full catalog list is fetched only when qr.Oz accepts the current database name
			// or that name equals master. Otherwise the single current database is returned; a
			// session in Sales, for example, yields just Sales.
			if ((qr.Oz(connection.ma().H) || qr.cj("master", connection.ma().H)) && connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.jp();
			}
			else
			{
				string[] array = new string[1];
				array[0] = connection.ma().H;
				result = dci.t(array);
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXN[] Gi(string catalog)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXN[] result;
			if (connection.mX())
			{
				pNL metadata = new pNL(this.properties, connection.mz(), connection.mq());
				// Unlike the other lookups, pNL here also receives the connection options field
				// directly.
				metadata.t(this.connectionOptions);
				result = metadata.qj(catalog);
			}
			else
			{
				// Without an open connection, one schema entry is returned that carries only the
				// catalog name.
				dXN[] array = new dXN[1];
				array[0] = new dXN(catalog, null, null);
				result = array;
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXo[] E(string catalog, string schema, string name, string[] filters)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXo[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.Ga(catalog, schema, name, filters);
			}
			else
			{
				result = new dXo[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dcN[] c(string catalog, string schema, string name, string column)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dcN[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.pL(catalog, schema, name);
			}
			else
			{
				result = new dcN[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXp[] NS(string catalog, string schema, string name)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXp[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.pc(catalog, schema, name);
			}
			else
			{
				result = new dXp[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXt[] ND(string catalog, string schema, string name)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXt[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.Dp(catalog, schema);
			}
			else
			{
				result = new dXt[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXa[] NE(string catalog, string schema, string name)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXa[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.pK(catalog, schema, name);
			}
			else
			{
				result = new dXa[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXt[] Nc(string catalog, string schema, string name)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXt[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.pX(catalog, schema, name);
			}
			else
			{
				result = new dXt[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		public dXa[] Nu(string catalog, string schema, string name)
		{
			pim connection = g();
			if (!connection.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			dXa[] result;
			if (connection.mX())
			{
				pNp metadata = new pNL(this.properties, connection.mz(), connection.mq());
				result = metadata.pa(catalog, schema, name);
			}
			else
			{
				result = new dXa[0];
			}
			this.ReleaseUnstored(connection);
			return result;
		}

		/// <summary>
		/// Returns null when CanConnect refuses. The context shares eeg when eeg is null or
		/// eeg.mr() holds. Otherwise it gets its own connection, named with a -sub suffix and
		/// flagged as owned so that pUc.pb closes it.
		/// </summary>
		public ie Gm(dXr statement)
		{
			ie result;
			if (!CanConnect())
			{
				result = null;
			}
			else
			{
				if (this.eeg == null || this.eeg.mr())
				{
					result = new pUc((YN)this.properties, statement, this.eeg);
				}
				else
				{
					result = new pUc((YN)this.properties, statement, OpenConnection(this.properties.Sj() + "-sub"), true);
				}
			}
			return result;
		}

		public dXj Gj(ie context)
		{
			dXj result = null;
			return result;
		}

		private void EnsureOpen(pim connection)
		{
			if (connection == null || !connection.mX())
			{
				throw new Exception("The connection is not open.");
			}
		}

		/// <summary>
		/// Looks up the procedure's parameter metadata by its three name parts, binds the caller's
		/// values through paL.y and runs the call. If the paL.R check after execution throws, the
		/// reader is closed before rethrowing. Parameters whose g() is 2 or 4 are collected and
		/// passed to the pit result along with the reader.
		/// </summary>
		private jj ExecuteProcedure(Xao procedure, pim connection, dXY parameters)
		{
			dXa[] procedureParameters = this.properties.GX(procedure.M(), procedure.P(), procedure.U());
			pNj command = new pNj(connection.mz(), procedure.R(), paL.y(parameters, procedureParameters, connection.ma()), connection.mq());
			pNc reader = (pNc)command.jT();
			paL.s<prc>(connection.mz().d, connection.mz().O, 170, reader.x(), 3);
			try
			{
				paL.R(170, reader.x());
			}
			catch (Exception)
			{
				reader.l();
				throw;
			}
			XFt outputParameters = new XFt();
			dXa[] array = procedureParameters;
			for (int i = 0; i < array.Length; i++)
			{
				dXa parameter = array[i];
				if (parameter.g() == 2 || parameter.g() == 4)
				{
					outputParameters.e(parameter);
				}
			}
			return new pit(reader, Xcj.r, outputParameters.x(), this.properties.WT(), this.connectionOptions);
		}

		public jj NL(ie context, dXY parameters, int options)
		{
			pim connection = ((pUc)context).l();
			this.EnsureOpen(connection);
			dXr statement = context.pm();
			Xaq query = statement.R();
			string sql;
			// With ebp set, pae.Tr renders the query text with its parameters and native-query
			// rewriting is skipped; otherwise the dialect-based paL.A path runs.
			if (connection.ma().ebp)
			{
				sql = new pae().Tr(query.V(), parameters);
				if (statement.R().h() == XrY.Z)
				{
					return this.ExecuteProcedure(statement.R().M().Ea(), connection, parameters);
				}
			}
			else
			{
				query = this.ApplyNativeQuery(statement, query);
				if (parameters != null)
				{
					sql = paL.A(this.dialect, query, parameters);
				}
				else
				{
					sql = paL.A(this.dialect, query, null);
				}
			}
			if (statement.R().h() == XrY.I)
			{
				Xao procedure = Xos.t(new XrX(sql), new prt());
				return this.ExecuteProcedure(procedure, connection, parameters);
			}
			if (statement.R().h() == XrY.Z)
			{
				Xao procedure = statement.R().MX().Ea();
				return this.ExecuteProcedure(procedure, connection, parameters);
			}
			// Kind N statements always end with a semicolon.
			if (statement.R().h() == XrY.N && !sql.EndsWith(";"))
			{
				sql += ";";
			}
			// When bit 4 of options is set for kind G, the SQL is wrapped in SET statements, with
			// a separator added only when one is missing. For example, SELECT 1 becomes SET
			// FMTONLY OFF;SET NO_BROWSETABLE ON;SELECT 1;SET NO_BROWSETABLE OFF.
			if ((options & 4) == 4 && statement.R().h() == XrY.G)
			{
				if (sql.EndsWith(";"))
				{
					sql = "SET FMTONLY OFF;SET NO_BROWSETABLE ON;" + sql + "SET NO_BROWSETABLE OFF";
				}
				else
				{
					sql = "SET FMTONLY OFF;SET NO_BROWSETABLE ON;" + sql + ";SET NO_BROWSETABLE OFF";
				}
			}
			pia command;
			// When ebs is set, ebt is not -1 and the kind is not G, the server is first asked
			// through sp_describe_parameter_encryption which parameters are encrypted. The command
			// actually run is then built by describer.Q from that answer rather than from sql.
			if (connection.ma().ebs && connection.ma().ebt != -1 && statement.R().h() != XrY.G)
			{
				pNG describer = new pNG(query.M(), parameters, pri.l(connection.ma().e), connection.ma().d);
				pia describeCommand = new pNw(connection.mz(), "sp_describe_parameter_encryption", describer.P(), connection.mq());
				Xcj formatOptions = null;
				if (this.properties != null)
				{
					formatOptions = this.properties.pf();
				}
				else
				{
					formatOptions = Xcj.r.x();
				}
				pYr describeReader = describeCommand.jT();
				piN reader = new piN(describeReader, formatOptions, this.properties.WT(), this.connectionOptions);
				XYX<phz> keys = new XYX<phz>();
				// Key rows are read only when the first result set has 11 columns; a fresh piN is
				// then made for the parameter rows.
				if (describeReader.M().Length == 11)
				{
					this.ReadEncryptionKeys(reader, keys);
					reader.TD();
					reader = new piN(describeReader, formatOptions, this.properties.WT(), this.connectionOptions);
				}
				XYX<phi> encryptedParameters = new XYX<phi>();
				this.ReadParameterEncryption(reader, encryptedParameters, keys);
				reader.TE();
				command = new pNw(connection.mz(), 10, describer.Q(encryptedParameters), connection.mq());
			}
			else
			{
				command = new pNX(connection.mz(), connection.mq(), sql);
			}
			pYr dataReader = command.jT();
			if (context is pUc)
			{
				((pUc)context).M(dataReader);
			}
			// As in ExecuteProcedure, a failing paL.R check closes the reader before the exception
			// propagates.
			paL.s<prc>(connection.mz().d, connection.mz().O, 170, dataReader.x(), 3);
			try
			{
				paL.R(170, dataReader.x());
			}
			catch (Exception)
			{
				dataReader.l();
				throw;
			}
			// For kind D the count defaults to 1. When query.M() is set, MV().g() is null and
			// oo.g(options) holds, the select scope_identity() result from n() is handed to
			// properties.po().C.
			if (statement.R().h() == XrY.D)
			{
				dataReader.l();
				int count = 1;
				if (query.M() != null)
				{
					if (query.MV().g() == null)
					{
						if (ruo230f.oo.g(options))
						{
							this.properties.po().C(pNz.n(connection.mz(), connection.mq(), this.properties.WT(), this.properties.pf()));
						}
					}
					else
					{
						count = (int)dataReader.k();
					}
				}
				return new piU(count);
			}
			// F and L both read the count from k() before closing the reader.
			if (statement.R().h() == XrY.F)
			{
				int updated = (int)dataReader.k();
				dataReader.l();
				return new piU(updated);
			}
			if (statement.R().h() == XrY.L)
			{
				int deleted = (int)dataReader.k();
				dataReader.l();
				return new piU(deleted);
			}
			Xcj resultOptions = null;
			if (this.properties != null)
			{
				resultOptions = this.properties.pf();
			}
			else
			{
				resultOptions = Xcj.r.x();
			}
			// The BooleanAsBit property is passed to qr.cV with true as the fallback before the
			// options go to the reader.
			resultOptions.xV(qr.cV(this.properties.TY("BooleanAsBit"), true));
			return new piN(dataReader, resultOptions, this.properties.WT(), this.connectionOptions);
		}

		/// <summary>
		/// Applies only when the select's source passes Ng() and is named NativeQuery. The long
		/// condition accepts only the shape named in the error message. The function's single
		/// argument becomes a new kind G query that is also stored on the statement, so NL's later
		/// kind checks see it. Any other shape throws.
		/// </summary>
		private Xaq ApplyNativeQuery(dXr statement, Xaq query)
		{
			if (statement.R() != null && statement.R().d() != null && statement.R().d().Ea() != null && statement.R().d().Ea().Ng() && qr.cj(statement.R().d().Ea().U(), "NativeQuery"))
			{
				XaF select = statement.R().d();
				if ((select is XaU) && select.Ei() == null && !select.Em() && select.Eq().V() == 1 && select.V() && (select.cE() == null || select.cE().V() == 0) && ((XaU)select).O() == null && (select.cv() == null || select.cv().V() == 0) && (select.A() == null || select.A().V() == 0) && select.s() == null && select.e() == null && select.Ea().F().A().V() == 1)
				{
					string nativeSql = select.Ea().F().A().e(0).Ez().Q("");
					query = new Xaq(nativeSql, null, XrY.G);
					statement.x(query);
				}
				else
				{
					throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
				}
			}
			return query;
		}

		/// <summary>
		/// Reads each key row by ordinal, columns 0 to 10, and builds a key through phX.w with one
		/// shared pro provider. Keys are added in row order, and ReadParameterEncryption relies on
		/// that order when it looks them up.
		/// </summary>
		private void ReadEncryptionKeys(piN reader, XYX<phz> keys)
		{
			pro provider = new pro();
			while (reader.TD())
			{
				int keyOrdinal = (int)reader.Ga(0, 11);
				int databaseId = (int)reader.Ga(1, 11);
				int keyId = (int)reader.Ga(2, 11);
				int keyVersion = (int)reader.Ga(3, 11);
				byte[] metadataVersion = (byte[])reader.Ga(4, 1);
				byte[] encryptedValue = (byte[])reader.Ga(5, 1);
				string storeName = (string)reader.Ga(6, 16);
				string keyPath = (string)reader.Ga(7, 16);
				string algorithm = (string)reader.Ga(8, 16);
				bool enclaveRequired = (bool)reader.Ga(9, 3);
				object signature = reader.Tm(10);
				phz key = phX.w(provider, encryptedValue, storeName, keyPath, algorithm, databaseId, keyId, keyVersion, metadataVersion);
				keys.Add(key);
			}
		}

		private void ReadParameterEncryption(piN reader, XYX<phi> parameters, XYX<phz> keys)
		{
			while (reader.TD())
			{
				int ordinal = (int)reader.Ga(0, 11);
				string name = (string)reader.Ga(1, 16);
				byte algorithm = (byte)reader.Ga(2, 2);
				byte encryptionType = (byte)reader.Ga(3, 2);
				int keyOrdinal = (int)reader.Ga(4, 11);
				byte normalizationVersion = (byte)reader.Ga(5, 2);
				// A keyOrdinal of zero or below leaves the parameter out. Otherwise the one-based
				// ordinal is shifted down by one for keys.SL, so ordinal 1 refers to the first key
				// row read.
				if (keyOrdinal > 0)
				{
					phi item = new phi(ordinal, name, algorithm, encryptionType, normalizationVersion, keys.SL(keyOrdinal - 1));
					parameters.Add(item);
				}
			}
		}

		/// <summary>
		/// Tests the primary connection when it reports open. Otherwise it opens a temporary -sub
		/// connection, tests it, and closes it in finally even when the test throws.
		/// </summary>
		public void Go()
		{
			if (!CanConnect())
			{
				return;
			}
			pim current = this.eeg;
			if (current != null && current.mX())
			{
				this.TestConnection(current);
				return;
			}
			pim connection = null;
			try
			{
				connection = this.OpenConnection(this.properties.Sj() + "-sub");
				this.TestConnection(connection);
			}
			finally
			{
				if (connection != null)
				{
					connection.mK();
				}
			}
		}

		/// <summary>
		/// Returns false only when the scheme is one of the five Azure names (compared by qr.Oy
		/// with true), initiateoauth equals OFF, and qr.Oz accepts the access token. Every other
		/// case returns true. A false result makes most public methods return a default or do
		/// nothing.
		/// </summary>
		private bool CanConnect()
		{
			if (qr.Oy(new string[]
			{
				"AzureAD",
				"AzurePassword",
				"AzureMSI",
				"AzureServicePrincipal",
				"AzureServicePrincipalCert"
			}, this.properties.TY(""), true))
			{
				string initiateOAuth = this.properties.TY("initiateoauth");
				string accessToken = this.properties.TY("oauthaccesstoken");
				if (qr.cj(initiateOAuth, "OFF") && qr.Oz(accessToken))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Order matters here. The managed-identity step runs before the primary connection opens,
		/// and the server-reported database is copied into the Database property unless qr.Oz
		/// accepts it. The batch executor is then bound to the new primary connection. Nr, NX and
		/// GX dereference eeg, so GT must run before them.
		/// </summary>
		public void GT()
		{
			if (!CanConnect())
			{
				return;
			}
			this.InitializeManagedIdentity();
			this.eeg = this.OpenConnection(this.properties.Sj());
			string database = this.eeg.ma().H;
			if (!qr.Oz(database))
			{
				this.properties.Gj("Database", this.eeg.ma().H);
			}
			if (this.executorFactory == null)
			{
				this.executorFactory = new pUX(this.properties, this.batchMode);
			}
			this.batchExecutor = this.executorFactory.Q(this.eeg);
		}

		public void Gp()
		{
			if (!CanConnect())
			{
				return;
			}
			if (this.eeg != null)
			{
				this.eeg.mK();
			}
		}

		public wi Nz()
		{
			wi result = this.parent;
			return result;
		}

		public void Gr(ie context)
		{
			if (context is pUc)
			{
				((pUc)context).M();
			}
		}

		/// <summary>
		/// Each caller pairs this with ReleaseUnstored, which closes the connection only if it is
		/// not eeg.
		/// </summary>
		internal pim g()
		{
			pim result;
			if (this.eeg != null)
			{
				result = this.eeg;
			}
			else
			{
				result = this.OpenConnection(this.properties.Sj());
			}
			return result;
		}

		private void ReleaseUnstored(pim connection)
		{
			if (connection != null && connection != this.eeg)
			{
				connection.mK();
			}
		}

		/// <summary>
		/// Rejects a packet size outside 4096 to 32767 inclusive before any connection is created:
		/// 4095 throws djh and 8192 passes. The listener is attached before mL() is called.
		/// </summary>
		private pim OpenConnection(string name)
		{
			pNd options = this.GetConnectionOptions();
			if (!(options.g >= 4096 && options.g <= 32767))
			{
				throw new djh("Connection", "Invalid Property Value For MaxTDSPacketSize", null);
			}
			pNo connection = new pNo(this.properties, this.properties.Ti(), options, name, this);
			connection.x(this.listener);
			connection.mL();
			return connection;
		}

		/// <summary>
		/// Only VV values are kept; anything else is ignored.
		/// </summary>
		public void M(object value)
		{
			if (value is VV)
			{
				this.listener = (VV)value;
			}
		}

		private pNd GetConnectionOptions()
		{
			if (this.connectionOptions == null)
			{
				this.connectionOptions = pNd.A(this.properties);
			}
			return this.connectionOptions;
		}

		private void TestConnection(pim connection)
		{
			pYr reader = null;
			try
			{
				pia command = new pNX(connection.mz(), connection.mq(), "select @@version");
				reader = command.jT();
				if (!reader.mG())
				{
					throw new Exception("Check version failed.");
				}
				string version = (string)reader.l(0);
				if (this.properties != null && this.properties.Ti() != null)
				{
					this.properties.Ti().Np(2, "[Connection: " + this.properties.Sj() + "]", "Connection tested successfully, version: " + version);
				}
			}
			catch (Exception e)
			{
				throw new Exception("Test connection failed, error: " + qr.ym(e));
			}
			finally
			{
				if (reader != null)
				{
					reader.l();
				}
			}
		}

		/// <summary>
		/// The batch methods forward to batchExecutor. They rely on GT having set eeg, and they
		/// throw when eeg.mr() is false. Without an executor, GX returns an empty array, oG and Ga
		/// return 0, and oo returns null.
		/// </summary>
		public void Nr(ie context, Xaq query)
		{
			if (!this.eeg.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			this.EnsureOpen(this.eeg);
			if (this.batchExecutor != null)
			{
				this.batchExecutor.Nr(context, query);
			}
		}

		public void NX(ie context, Xaq query, dXY parameters)
		{
			if (!this.eeg.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			if (this.batchExecutor != null)
			{
				this.batchExecutor.NX(context, query, parameters);
			}
		}

		public void GK()
		{
			if (this.batchExecutor != null)
			{
				this.batchExecutor.GK();
			}
		}

		public int[] GX()
		{
			int[] result;
			if (!this.eeg.mr())
			{
				throw prh.M("DataContext", "Executing concurrent queries is not supported.", new object[0]);
			}
			this.EnsureOpen(this.eeg);
			if (this.batchExecutor != null)
			{
				result = this.batchExecutor.GX();
			}
			else
			{
				result = new int[0];
			}
			return result;
		}

		public int oG(int index)
		{
			int result;
			if (this.batchExecutor != null)
			{
				result = this.batchExecutor.oG(index);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public Exception oo(int index)
		{
			Exception result;
			if (this.batchExecutor != null)
			{
				result = this.batchExecutor.oo(index);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public int Ga()
		{
			int result;
			if (this.batchExecutor != null)
			{
				result = this.batchExecutor.Ga();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public void Nz(string name, string value)
		{
		}

		/// <summary>
		/// Runs select scope_identity() on the given session and connection and wraps the reader in
		/// piN with the connection's mD() options.
		/// </summary>
		internal static jj n(pad session, piL connection, Ur typeMap, Xcj options)
		{
			pNX command = new pNX(session, connection, "select scope_identity()");
			return new piN(command.jT(), options, typeMap, connection.mD());
		}

		/// <summary>
		/// Batch mode name that makes pUX pick pNY; any other name, including the default edx,
		/// leads to pNi.
		/// </summary>
		public static readonly string edv = "BCP";

		public static readonly string edx = "Standard";
	}
}

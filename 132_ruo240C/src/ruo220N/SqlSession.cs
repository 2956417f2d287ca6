/*
 * Session that opens and tracks a server channel, answers metadata requests, runs queries and
 * forwards batch work. Qr opens the stored channel p and builds the batch through SqlTdsClient;
 * until it runs, P opens a fresh channel per call, and ReleaseUnstored closes any channel other
 * than p after use. Metadata methods return empty or placeholder results when the channel is not
 * open, and QJ renders, executes and wraps queries run through an SqlConnection from Qz.
 */
using System;
using ruo220N;

namespace ruo220N
{
	internal sealed class SqlSession : lt, ll, kQ
	{
		/// <summary>
		/// Passed to UFj.j to render parsed queries in QJ when the channel's OJ().V flag is false.
		/// </summary>
		private readonly YQ dialect;

		private kU config;

		/// <summary>
		/// Built in Qr; while null, the batch methods do nothing and return 0, null or an empty
		/// array.
		/// </summary>
		private ll batch;

		/// <summary>
		/// Created on the first call to s() and reused afterwards.
		/// </summary>
		private aw authorization;

		private SqlTdsClient tdsClient;

		private lt parent;

		/// <summary>
		/// Channel stored by Qr and returned by P; QO closes it but keeps the reference.
		/// </summary>
		protected internal Ull p;

		/// <summary>
		/// Filled by GetSettings on first use.
		/// </summary>
		private UHn settings;

		public aw s()
		{
			aw result;
			bool flag = !(this.authorization == null);
			if (!flag)
			{
				this.authorization = new aw(this.config, this);
			}
			result = this.authorization;
			return result;
		}

		/// <summary>
		/// Acts only when the configured scheme value matches AzureMSI: it asks the authorization
		/// handler for a provider with null context and listener, adds a resource value and, when
		/// oauthclientid is set, a client_id, then hands them with a new token store to WH.
		/// </summary>
		private void ConfigureManagedIdentity()
		{
			Ucp tokenStore;
			bool flag = !Sc.Cf("AzureMSI", this.config.Jy(""));
			if (!flag)
			{
				tokenStore = new Ucp();
				aw authHandler = this.s();
				ak context = null;
				VF listener = null;
				ncc provider = authHandler.L(context, listener);
				naU parameters = provider.yX();
				parameters.DD("resource", "https://database.windows.net/");
				string clientId = this.config.Jy("oauthclientid");
				flag = Sc.Cu(clientId);
				if (!flag)
				{
					parameters.DD("client_id", clientId);
				}
				provider.WH(tokenStore, parameters);
			}
		}

		/// <summary>
		/// Uses a new UYY as the dialect.
		/// </summary>
		public SqlSession(iw provider, lt owner) : this(provider, owner, new UYY())
		{
		}

		public SqlSession(iw provider, lt owner, YQ dialect)
		{
			// The cast to kU throws InvalidCastException if provider.m() returns another type.
			this.config = (kU)provider.m();
			this.dialect = dialect;
			this.parent = owner;
		}

		/// <summary>
		/// QT, pQ, Qc, QX, Qk and pp share one pattern: take the channel from P, call one method on
		/// it, then ReleaseUnstored, so before Qr each call opens and closes a channel of its own.
		/// </summary>
		public bool QT()
		{
			Ull channel = this.P();
			bool result = channel.Ou();
			this.ReleaseUnstored(channel);
			return result;
		}

		public void pQ(bool flag)
		{
			Ull channel = this.P();
			channel.Fl(flag);
			this.ReleaseUnstored(channel);
		}

		public void QV()
		{
		}

		public void Qc()
		{
			Ull channel = this.P();
			channel.OW();
			this.ReleaseUnstored(channel);
		}

		public void QX()
		{
			Ull channel = this.P();
			channel.OD();
			this.ReleaseUnstored(channel);
		}

		public int Qk()
		{
			Ull channel = this.P();
			int result = channel.OA();
			this.ReleaseUnstored(channel);
			return result;
		}

		public void pp(int i)
		{
			Ull channel = this.P();
			channel.FQ(i);
			this.ReleaseUnstored(channel);
		}

		public void Qe()
		{
		}

		public Hc up(string text)
		{
			throw new RtS(Sc.kq("The method '{0}' is not supported yet.", "getRelationalCatalogs"));
		}

		public Hc uJ(string text)
		{
			throw new RtS(Sc.kq("The method '{0}' is not supported yet.", "getRelationalUsers"));
		}

		/// <summary>
		/// Fails before any round trip when Sc.Cu holds for the name, matching the No database
		/// selected message.
		/// </summary>
		public void ug(string database)
		{
			bool flag = !Sc.Cu(database);
			if (!flag)
			{
				throw new System.Exception("No database selected");
			}
			USb reader = null;
			Ull channel = this.P();
			try
			{
				// Each ] in the name is doubled so the bracketed identifier cannot close early:
				// a]b becomes USE [a]]b].
				UHR command = new UHR(channel.OS(), channel.Og(), "USE [" + database.Replace("]", "]]") + "]");
				reader = command.OT();
				// Reached only after OT returned, so the cached settings record the database only
				// when USE did not throw; channels opened later by OpenConnection are built from
				// these settings.
				this.GetSettings().L = database;
			}
			finally
			{
				// The reader and any temporary channel are closed whether or not USE succeeded.
				flag = (reader == null);
				if (!flag)
				{
					reader.i();
				}
				this.ReleaseUnstored(channel);
			}
		}

		/// <summary>
		/// This and the metadata methods after it query through a UHX on the channel only when Op()
		/// reports it open; otherwise they return an empty array without a round trip.
		/// </summary>
		public RbU[] z(string catalog, string schema, string table)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RbU[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.ge(catalog, schema, table);
			}
			else
			{
				result = new RbU[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RaO[] W(string catalog, string schema, string table, int i)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RaO[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.pp(catalog, schema, table, i);
			}
			else
			{
				result = new RaO[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RaQ[] Qy()
		{
			Ull channel = this.P();
			// Catalogs are listed only when the channel is open and the current database L is
			// empty or master; otherwise the result is a single catalog named after L, so a
			// session bound to a user database sees just that one.
			bool flag = !Sc.Cu(channel.OJ().L) && !Sc.Cf("master", channel.OJ().L) || !channel.Op();
			RaQ[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.Oy();
			}
			else
			{
				string[] array = new string[1];
				array[0] = channel.OJ().L;
				result = RaQ.B(array);
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RbS[] QM(string catalog)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RbS[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.Fg(catalog);
			}
			else
			{
				// With a closed channel the answer is one schema entry carrying the requested
				// catalog and null in its other fields.
				RbS[] array = new RbS[1];
				array[0] = new RbS(catalog, null, null);
				result = array;
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RbY[] A(string catalog, string schema, string table, string[] types)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RbY[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.pJ(catalog, schema, table, types);
			}
			else
			{
				result = new RbY[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RaS[] M(string catalog, string schema, string table)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RaS[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.gV(catalog, schema, table);
			}
			else
			{
				result = new RaS[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public Rap[] Ql(string catalog, string schema, string table)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			Rap[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.gO(catalog, schema, table);
			}
			else
			{
				result = new Rap[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RbH[] QQ(string catalog, string schema, string name)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RbH[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.Dc(catalog, schema);
			}
			else
			{
				result = new RbH[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		public RbM[] Qp(string catalog, string schema, string name)
		{
			Ull channel = this.P();
			bool flag = !channel.Op();
			RbM[] result;
			if (!flag)
			{
				UHU metadata = new UHX(this.config, channel.OS(), channel.Og());
				result = metadata.gc(catalog, schema, name);
			}
			else
			{
				result = new RbM[0];
			}
			this.ReleaseUnstored(channel);
			return result;
		}

		/// <summary>
		/// With no stored channel and an AzureAD, AzurePassword or AzureMSI scheme but an empty
		/// oauthaccesstoken, this returns null when initiateoauth matches OFF and throws tg
		/// otherwise.
		/// </summary>
		public Fb Qz(Rbe parser)
		{
			bool flag = this.p == null;
			if (flag)
			{
				string text = this.config.Jy("");
				flag = (Sc.Cf(text, "AzureAD") || Sc.Cf(text, "AzurePassword") || Sc.Cf(text, "AzureMSI"));
				if (flag)
				{
					string initiateOAuth = this.config.Jy("initiateoauth");
					string accessToken = this.config.Jy("oauthaccesstoken");
					flag = !Sc.Cu(accessToken);
					if (!flag)
					{
						flag = !Sc.Cf(initiateOAuth, "OFF");
						if (!flag)
						{
							return null;
						}
						throw new tg("DataContext", "The token for Azure doesn't exists.");
					}
				}
			}
			// A stored channel that On() reports false is bypassed: a fresh channel from
			// OpenConnection goes to the connection with ownership, so uD closes it. Otherwise p
			// is shared unowned, and is null if Qr never ran, which QJ's EnsureOpen then rejects.
			flag = (this.p != null && !this.p.On());
			Fb result;
			if (flag)
			{
				result = new SqlConnection((FQ)this.config, parser, this.OpenConnection(), true);
			}
			else
			{
				result = new SqlConnection((FQ)this.config, parser, this.p);
			}
			return result;
		}

		public Rbn pl(Fb connection)
		{
			return null;
		}

		/// <summary>
		/// Throws for a null channel as well as one that Op() reports closed.
		/// </summary>
		private void EnsureOpen(Ull channel)
		{
			bool flag = channel == null || !channel.Op();
			if (flag)
			{
				throw new System.Exception("The connection is not open.");
			}
		}

		/// <summary>
		/// Executes the parser's current query on the connection's channel and returns a result
		/// object chosen by the statement kind h() of parser.K(); the cast requires an
		/// SqlConnection.
		/// </summary>
		public Hc QJ(Fb connection, Rbt parameters, int option)
		{
			Ull channel = ((SqlConnection)connection).h();
			this.EnsureOpen(channel);
			Rbe parser = connection.uA();
			ROH query = parser.K();
			string text;
			// When OJ().V is set, UFR renders query.f() with the parameters; otherwise a
			// NativeQuery call is unwrapped first and the dialect renders the query.
			bool flag = !channel.OJ().V;
			if (!flag)
			{
				text = new UFR().py(query.f(), parameters);
				flag = parser.K().h() == (Rkw)19;
				if (flag)
				{
					// For kind 19 a leading CALL is swapped for EXEC: the index is found in an
					// upper-cased copy, and num + 4 is the position just past those four letters,
					// from which nVb.f takes the rest of the original text.
					string upperText = text.ToUpper();
					flag = upperText.Trim().StartsWith("CALL");
					if (flag)
					{
						int num = upperText.IndexOf("CALL");
						text = "EXEC" + nVb.f(text, num + 4);
					}
				}
			}
			else
			{
				query = this.RewriteNativeQuery(parser, query);
				flag = parameters == null;
				if (!flag)
				{
					text = UFj.j(this.dialect, query, parameters);
				}
				else
				{
					text = UFj.j(this.dialect, query, (Rbt)null);
				}
			}
			Hc result;
			// Kind 28 runs as a procedure call: the rendered text is parsed again, its parameters
			// are looked up in config, and only parameters whose t() is 2 or 4 are collected as
			// outputs for the Ulp result.
			flag = (parser.K().h() == (Rkw)28);
			if (flag)
			{
				ROb statement = RcS.s(new Rkj(text), new UYY());
				RbM[] procedureParameters = this.config.pQ(statement.j(), statement.R(), statement.U());
				Uli command = new UHF(channel.OS(), statement.Rj(), UFj.U(parameters, procedureParameters, channel.OJ()), channel.Og());
				UHj procedureReader = (UHj)command.OT();
				UFj.U<UFi>(channel.OS().G, channel.OS().T, 170, procedureReader.h(), 3);
				UFj.j(170, procedureReader.h());
				RMj outputParameters = new RMj();
				foreach (RbM procedureParameter in procedureParameters)
				{
					flag = procedureParameter.t() == 2 || procedureParameter.t() == 4;
					if (flag)
					{
						outputParameters.R(procedureParameter);
					}
				}
				result = new Ulp(procedureReader, bj.biu, outputParameters.m(), this.config.uT());
			}
			else
			{
				// Kind 29 text gets a trailing semicolon when it lacks one.
				flag = (parser.K().h() == (Rkw)29 && !text.EndsWith(";"));
				if (flag)
				{
					text += ";";
				}
				// With bit 4 of option set on a kind-1 statement the text is wrapped in SET
				// statements; the EndsWith branch keeps exactly one semicolon before the closing
				// SET, so SELECT 1 becomes SET FMTONLY OFF;SET NO_BROWSETABLE ON;SELECT 1;SET
				// NO_BROWSETABLE OFF.
				flag = ((option & 4) == 4 && parser.K().h() == (Rkw)1);
				if (flag)
				{
					flag = text.EndsWith(";");
					if (flag)
					{
						text = "SET FMTONLY OFF;SET NO_BROWSETABLE ON;" + text + "SET NO_BROWSETABLE OFF";
					}
					else
					{
						text = "SET FMTONLY OFF;SET NO_BROWSETABLE ON;" + text + ";SET NO_BROWSETABLE OFF";
					}
				}
				// Parameter encryption is described by the server only when OJ().dbh is set,
				// OJ().F is not -1 and the kind is not 1; this branch sends the command built by
				// encryption.f, not the rendered text.
				flag = (channel.OJ().dbh && channel.OJ().F != -1 && parser.K().h() != (Rkw)1);
				Uli command;
				if (flag)
				{
					UHe encryption = new UHe(query.t(), parameters, UYM.B(channel.OJ().G), channel.OJ().k);
					Uli describeCommand = new UHM(channel.OS(), "sp_describe_parameter_encryption", encryption.d(), channel.Og());
					ij typeMap = null;
					flag = (this.config != null);
					if (flag)
					{
						typeMap = this.config.gI();
					}
					else
					{
						typeMap = bj.biu.G();
					}
					USb describeReader = describeCommand.OT();
					Ulg resultSet = new Ulg(describeReader, typeMap, this.config.uT());
					RMS<Uwc> keys = new RMS<Uwc>();
					// A first result set with 11 columns is read as key rows, after which a new
					// Ulg over the same reader reads the parameter rows; with any other width the
					// first set is read as parameter rows against an empty key list.
					flag = (describeReader.B().Length == 11);
					if (flag)
					{
						this.ReadEncryptionKeys(resultSet, keys);
						resultSet.JO();
						resultSet = new Ulg(describeReader, typeMap, this.config.uT());
					}
					RMS<UwM> encryptedParameters = new RMS<UwM>();
					this.ReadParameterEncryption(resultSet, encryptedParameters, keys);
					resultSet.Je();
					command = new UHM(channel.OS(), 10, encryption.f(encryptedParameters), channel.Og());
				}
				else
				{
					command = new UHR(channel.OS(), channel.Og(), text);
				}
				// The reader is handed to the connection so SqlSession.pJ or SqlConnection.G can
				// close it later.
				USb reader = command.OT();
				flag = (connection is SqlConnection);
				if (flag)
				{
					((SqlConnection)connection).w(reader);
				}
				UFj.U<UFi>(channel.OS().G, channel.OS().T, 170, reader.h(), 3);
				UFj.j(170, reader.h());
				// Kind 4 closes the reader at once and builds an in-memory Ulc with one row, taken
				// from the server through UFj.Y when UHU.Y accepts the columns or from the query
				// and parameters through UFj.R; with no query.t() it has no columns and no rows.
				flag = (parser.K().h() == (Rkw)4);
				if (flag)
				{
					reader.i();
					RaD[] columns = new RaD[0];
					RMS<object[]> rows = new RMS<object[]>();
					flag = (query.t() != null);
					if (flag)
					{
						ROb source = query.t().SV();
						UeO target = UeO.E(source, channel.OJ());
						columns = UHU.E(this.config, target.f, target.J, source.U(), true);
						flag = UHU.Y(columns);
						if (flag)
						{
							rows.Add(UFj.Y(channel.OS(), channel.Og()));
						}
						else
						{
							rows.Add(UFj.R(query, parameters, columns));
						}
					}
					result = new Ulc(columns, rows, 1, bj.biu);
				}
				else
				{
					// For kinds 3 and 6 the affected count is read before i() closes the reader.
					flag = (parser.K().h() == (Rkw)3);
					if (flag)
					{
						int affected = (int)reader.f();
						reader.i();
						result = new Ulc(affected);
					}
					else
					{
						flag = (parser.K().h() == (Rkw)6);
						if (flag)
						{
							int affected = (int)reader.f();
							reader.i();
							result = new Ulc(affected);
						}
						else
						{
							ij typeMap = null;
							flag = (this.config != null);
							if (flag)
							{
								typeMap = this.config.gI();
							}
							else
							{
								typeMap = bj.biu.G();
							}
							// BooleanAsBit is read through Sc.Ck with true as the second argument;
							// the reader stays open inside the returned Ulg.
							typeMap.lS(Sc.Ck(this.config.Jy("BooleanAsBit"), true));
							result = new Ulg(reader, typeMap, this.config.uT());
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Applies only when the select's source SV() has Rl() true and is named NativeQuery; then
		/// the long shape test must hold in full or an exception is thrown. The function's single
		/// argument text becomes a new kind-1 ROH stored into the parser with G, so QJ's later kind
		/// checks see kind 1; other queries return unchanged.
		/// </summary>
		private ROH RewriteNativeQuery(Rbe parser, ROH query)
		{
			bool flag = parser.K() != null && parser.K().v() != null && parser.K().v().SV() != null && parser.K().v().SV().Rl();
			if (flag)
			{
				flag = Sc.Cf(parser.K().v().SV().U(), "NativeQuery");
				if (flag)
				{
					ROw select = parser.K().v();
					flag = (select is ROg && select.SX() == null && !select.SM() && select.Sc().P() == 1 && select.N() && (select.bT() == null || select.bT().P() == 0) && ((ROg)select).C() == null && (select.bI() == null || select.bI().P() == 0) && ((select.P() == null || select.P().P() == 0) && select.j() == null && select.Y() == null && select.SV().a().R().P() == 1));
					if (flag)
					{
						string text = select.SV().a().R().h(0).bJ().f("");
						query = new ROH(text, null, (Rkw)1);
						parser.G(query);
						return query;
					}
					throw new System.Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
				}
			}
			return query;
		}

		/// <summary>
		/// Reads each key row by column index into a Uwc built by UYa.j with one shared UYg; keys
		/// are appended in row order and ReadParameterEncryption indexes them by keyOrdinal - 1, so
		/// rows must arrive in key-ordinal order starting at 1.
		/// </summary>
		private void ReadEncryptionKeys(Ulg reader, RMS<Uwc> keys)
		{
			UYg decryptor = new UYg();
			while (reader.JO())
			{
				int ordinal = (int)reader.QX(0, 11);
				int databaseId = (int)reader.QX(1, 11);
				int keyId = (int)reader.QX(2, 11);
				int keyVersion = (int)reader.QX(3, 11);
				byte[] metadataVersion = (byte[])reader.QX(4, 1);
				byte[] encryptedKey = (byte[])reader.QX(5, 1);
				string providerName = (string)reader.QX(6, 16);
				string masterKeyPath = (string)reader.QX(7, 16);
				string algorithm = (string)reader.QX(8, 16);
				bool enclaveSupported = (bool)reader.QX(9, 3);
				object signature = reader.JD(10);
				Uwc item = UYa.j(decryptor, encryptedKey, providerName, masterKeyPath, algorithm, databaseId, keyId, keyVersion, metadataVersion);
				keys.Add(item);
			}
		}

		private void ReadParameterEncryption(Ulg reader, RMS<UwM> encryptedParameters, RMS<Uwc> keys)
		{
			while (reader.JO())
			{
				int ordinal = (int)reader.QX(0, 11);
				string name = (string)reader.QX(1, 16);
				byte algorithm = (byte)reader.QX(2, 2);
				byte encryptionType = (byte)reader.QX(3, 2);
				int keyOrdinal = (int)reader.QX(4, 11);
				byte normalizationVersion = (byte)reader.QX(5, 2);
				// Only parameters with a positive key ordinal are recorded; ordinal 1 maps to keys
				// index 0, and 0 leaves the parameter out.
				bool flag = keyOrdinal > 0;
				if (flag)
				{
					UwM item = new UwM(ordinal, name, algorithm, encryptionType, normalizationVersion, keys.DH(keyOrdinal - 1));
					encryptedParameters.Add(item);
				}
			}
		}

		/// <summary>
		/// Tests the stored channel when it is open; otherwise P supplies the channel and the
		/// finally closes it, a fresh one when p is null or p itself when it is set but not open.
		/// </summary>
		public void QF()
		{
			Ull channel = this.p;
			bool flag = channel == null || !channel.Op();
			if (flag)
			{
				Ull temporary = null;
				try
				{
					temporary = this.P();
					this.TestConnection(temporary);
				}
				finally
				{
					flag = (temporary == null);
					if (!flag)
					{
						temporary.OQ();
					}
				}
			}
			else
			{
				this.TestConnection(channel);
			}
		}

		/// <summary>
		/// With an AzureAD scheme, an initiateoauth of OFF and an empty access token it returns
		/// without opening anything. Otherwise it runs ConfigureManagedIdentity, stores the opened
		/// channel in p, copies a non-empty database name into the Database setting, creates the
		/// SqlTdsClient once and builds the batch on p.
		/// </summary>
		public void Qr()
		{
			bool flag = !Sc.Cf("AzureAD", this.config.Jy(""));
			if (!flag)
			{
				string initiateOAuth = this.config.Jy("initiateoauth");
				string accessToken = this.config.Jy("oauthaccesstoken");
				flag = (!Sc.Cf(initiateOAuth, "OFF") || !Sc.Cu(accessToken));
				if (!flag)
				{
					return;
				}
			}
			this.ConfigureManagedIdentity();
			this.p = this.OpenConnection();
			string database = this.p.OJ().L;
			flag = !Sc.Cu(database);
			if (!flag)
			{
				this.config.QM("Database", this.p.OJ().L);
			}
			flag = (this.tdsClient == null);
			if (flag)
			{
				this.tdsClient = new SqlTdsClient(this.config);
			}
			this.batch = this.tdsClient.m(this.p);
		}

		public void QO()
		{
			// p is closed but not cleared, so P keeps returning the closed channel and
			// ReleaseUnstored never closes it again.
			this.p.OQ();
		}

		public lt QH()
		{
			return this.parent;
		}

		/// <summary>
		/// Closes the last reader of an SqlConnection; other Fb types are ignored.
		/// </summary>
		public void pJ(Fb connection)
		{
			bool flag = connection is SqlConnection;
			if (flag)
			{
				((SqlConnection)connection).G();
			}
		}

		/// <summary>
		/// Returns the stored channel even when closed, otherwise opens a new one that the caller
		/// must close, as ReleaseUnstored does.
		/// </summary>
		internal Ull P()
		{
			Ull result;
			bool flag = this.p != null;
			if (flag)
			{
				result = this.p;
			}
			else
			{
				result = this.OpenConnection();
			}
			return result;
		}

		private void ReleaseUnstored(Ull channel)
		{
			// Compares references, so only channels other than p are closed; null is ignored.
			bool flag = channel != null && channel != this.p;
			if (flag)
			{
				channel.OQ();
			}
		}

		private Ull OpenConnection()
		{
			UHn connectionSettings = this.GetSettings();
			// dbd must lie within 4096 to 32767 inclusive: 512 throws nSU, 8192 passes. The
			// channel is opened by Ol() before it is returned.
			bool flag = connectionSettings.dbd < 4096 || connectionSettings.dbd > 32767;
			if (flag)
			{
				throw new nSU("Connection", "Invalid Property Value For MaxTDSPacketSize", null);
			}
			UHp connection = new UHp(this.config, this.config.gu(), connectionSettings, this.config.Z(), this);
			connection.Ol();
			return connection;
		}

		/// <summary>
		/// Built from config on the first call and reused; later config changes are not seen,
		/// though ug sets L on this cached object directly.
		/// </summary>
		private UHn GetSettings()
		{
			UHn result;
			if ((result = this.settings) == null)
			{
				result = (this.settings = UHn.d(this.config));
			}
			return result;
		}

		private void TestConnection(Ull channel)
		{
			USb reader = null;
			try
			{
				Uli command = new UHR(channel.OS(), channel.Og(), "select @@version");
				reader = command.OT();
				bool flag = !reader.rk();
				if (flag)
				{
					throw new System.Exception("Check version failed.");
				}
				string text = (string)reader.f(0);
				flag = (this.config != null && this.config.gu() != null);
				if (flag)
				{
					this.config.gu().pS(2, "[Connection: " + this.config.Z() + "]", "Connection tested successfully, version: " + text);
				}
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Test connection failed, error: " + Sc.jH(ex));
			}
			finally
			{
				bool flag = reader != null;
				if (flag)
				{
					reader.i();
				}
			}
		}

		/// <summary>
		/// Throws through EnsureOpen if p is not open, then forwards to the batch when one exists;
		/// QA and pQ forward without that check.
		/// </summary>
		public void pu(ROH query)
		{
			this.EnsureOpen(this.p);
			bool flag = this.batch != null;
			if (flag)
			{
				this.batch.pu(query);
			}
		}

		public void QA(ROH query, Rbt parameters)
		{
			bool flag = this.batch != null;
			if (flag)
			{
				this.batch.QA(query, parameters);
			}
		}

		public void pQ()
		{
			bool flag = this.batch != null;
			if (flag)
			{
				this.batch.pQ();
			}
		}

		public int[] pp()
		{
			// Also checks p first; without a batch it returns an empty array.
			this.EnsureOpen(this.p);
			bool flag = this.batch != null;
			int[] result;
			if (flag)
			{
				result = this.batch.pp();
			}
			else
			{
				result = new int[0];
			}
			return result;
		}

		public int pA(int i)
		{
			bool flag = this.batch != null;
			int result;
			if (flag)
			{
				result = this.batch.pA(i);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public System.Exception pW(int i)
		{
			bool flag = this.batch != null;
			System.Exception result;
			if (flag)
			{
				result = this.batch.pW(i);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public int pJ()
		{
			bool flag = this.batch != null;
			int result;
			if (flag)
			{
				result = this.batch.pJ();
			}
			else
			{
				result = 0;
			}
			return result;
		}
	}
}

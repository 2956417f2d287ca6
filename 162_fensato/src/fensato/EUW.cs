/*
 * Runs one CQL connection. V builds the transport from EUy settings, sends a startup request,
 * authenticates when the reply is EJM, can register for events and switch keyspace, and then marks
 * the connection open. Each request takes a stream id from an EUO pool, goes through SendRequest,
 * and gives back the id carried in the reply header. The prepare and execute methods then run
 * CheckError, while S and X return the raw reply. CheckError reads the server messages that the
 * latest SendRequest put in the shared serverMessages list, so it must run before the next
 * request.
 */
namespace fensato {

	using System;

	internal sealed class EUW : EJA, EJz {

		private byte protocolVersion;
		private EUy properties;
		private IO envelope;
		private EdX transport;
		private EUO streamIds;
		private ry logger;
		private SessionState session;
		private bool connected;
		private string connectionId;
		private EUd dispatcher;
		/// <summary>
		/// SendRequest refills this list for every request, so it only ever holds messages from the
		/// most recent reply.
		/// </summary>
		private VJI<string> serverMessages = new VJI<string>();


		/// <summary>
		/// Only records values. K must supply settings before V, because ConfigureTransport reads
		/// properties. Q and qz touch transport, which is null until V runs.
		/// </summary>
		public EUW(ry logger, byte cqlVersion, string connectionId) {
			protocolVersion = cqlVersion;
			session = new SessionState();
			this.connectionId = connectionId;
			connected = false;
			this.logger = logger;
		}


		public void K(EUy connectionProperties) {
			properties = connectionProperties;
		}


		public void m(IO envelope) {
			this.envelope = envelope;
		}


		/// <summary>
		/// The order matters. The stream-id pool must exist before the first request, and Startup
		/// may change protocolVersion, which every later request is built with. connected becomes
		/// true only if no step threw.
		/// </summary>
		public void V() {
			ConfigureTransport();
			streamIds = new EUO();
			EJd response = Startup();
			CheckError(response);
			if (response is EJM) {
				response = Authenticate(((EJM)response).h());
				CheckError(response);
			}

			// Event registration runs only when properties.n is set and the latest reply is EdS or
			// EJN.
			if (properties.n && (response is EdS || response is EJN)) {
				response = RegisterEvents();
				CheckError(response);
			}

			new EIV(this).h();
			if (!PP.sz(properties.F)) {
				// Calls the private Execute, so CheckError runs here explicitly. The cast throws
				// InvalidCastException if a non-error reply is not EdJ.
				response = this.Execute("USE " + properties.F, null, null);
				CheckError(response);
				session.W = ((EdJ)response).g();
			}

			connected = true;
		}


		/// <summary>
		/// Sets connected to false even when the transport was already closed.
		/// </summary>
		public void Q() {
			if (transport.V()) {
				transport.a();
			}

			connected = false;
		}


		/// <summary>
		/// True only after every step of V has finished, and until Q runs.
		/// </summary>
		public bool r() {
			return connected;
		}


		/// <summary>
		/// Passes null as preparedId, so Execute logs the query text.
		/// </summary>
		public EdJ D(string sQL, EdK parameters) {
			EdJ result = this.r(sQL, null, parameters);
			return result;
		}


		/// <summary>
		/// The id released is the one read from the reply header, not the one taken, so the pool
		/// stays complete only when the reply echoes the request's id. The EdL carries the
		/// consistency code c().i.
		/// </summary>
		public EdJ r(string sQL) {
			EdL request = new EdL(protocolVersion, NextStreamId(), c().i, sQL);
			EJd response = this.SendRequest(request);
			ReleaseStreamId(response.K().o());
			CheckError(response);
			if (response is EdJ) {
				return (EdJ)response;
			}

			Av(0, "Unknown response.");
			throw EUU.h("prepare", "Unknown response.", new object[0]);
		}


		/// <summary>
		/// Same flow as r(string), but builds an ETT from an ETd statement and OWK parameters.
		/// </summary>
		public EdJ Q(ETd sQL, OWK parameters) {
			ETT request = new ETT(protocolVersion, NextStreamId(), c().i, sQL, parameters);
			EJd response = this.SendRequest(request);
			ReleaseStreamId(response.K().o());
			CheckError(response);
			if (response is EdJ) {
				return (EdJ)response;
			}

			Av(0, "Unknown response.");
			throw EUU.h("prepare", "Unknown response.", new object[0]);
		}


		/// <summary>
		/// Handles plain text (null preparedId) and prepared statements alike. Any non-error reply
		/// other than EdJ is logged at level 0 and thrown.
		/// </summary>
		public EdJ r(string sQL, byte[] preparedId, EdK parameters) {
			EJd response = this.Execute(sQL, preparedId, parameters);
			CheckError(response);
			if (response is EdJ) {
				return (EdJ)response;
			}

			Av(0, "Unknown response.");
			throw EUU.h("executeQuery", "Unknown response.", new object[0]);
		}


		/// <summary>
		/// Sends an EdP with page size c().dfw and no prepared id. There is no CheckError, so an
		/// ETS reply reaches the caller as a value.
		/// </summary>
		public EJd S(string sQL) {
			Av(2, PP.MP("CQL query: [{0}].", new string[] { sQL }));
			EdP request = new EdP(protocolVersion, NextStreamId(), c().i, sQL, c().dfw, null);
			EJd response = this.SendRequest(request);
			ReleaseStreamId(response.K().o());
			return response;
		}


		/// <summary>
		/// When a logger exists, the query texts are joined, each followed by PP.atq, only to log
		/// them at level 2. The reply comes back unchecked.
		/// </summary>
		public EJd X(VJI<string> sQLs, VJI<EdK> parameters) {
			EEU builder;
			string item;
			if (logger != null) {
				builder = new EEU();
				EEE<string> enumerator = sQLs.m();
				try {
					while (enumerator.MoveNext()) {
						item = enumerator.Current;
						builder.GC(item);
						builder.GC(PP.atq);
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}

				Av(2, PP.MP("CQL batch queries: [{0}].", new string[] { builder.ToString() }));
			}

			EJX request = new EJX(protocolVersion, NextStreamId(), c().i, sQLs, parameters);
			EJd response = this.SendRequest(request);
			ReleaseStreamId(response.K().o());
			return response;
		}


		public EUy c() {
			return properties;
		}


		public byte S() {
			return protocolVersion;
		}


		/// <summary>
		/// Throws when the pool's j() is true instead of passing on K's -1. This caps requests in
		/// flight at the 128 ids EUO starts with.
		/// </summary>
		private short NextStreamId() {
			if (streamIds.j()) {
				throw EUU.h("executeQuery", "The stream Id reached the maximum value.", new object[0]);
			}

			return streamIds.K();
		}


		private void ReleaseStreamId(short streamId) {
			streamIds.U(streamId);
		}


		/// <summary>
		/// Builds a new EdX for host M and port dft, then adds layers in order: SSH when dgb
		/// (UseSSH) is set, the envelope when present, a firewall when PP.sz(s) is false, and SSL
		/// when g (UseSSL) is set. It ends with connection id, logger, timeout S and a new EUd
		/// dispatcher, which SendRequest needs.
		/// </summary>
		private void ConfigureTransport() {
			transport = new EdX(properties.M, properties.dft);
			if (properties.dgb) {
				transport.L(true);
				transport.g(properties.lI);
				transport.j(properties.dgc);
				transport.w(properties.lM);
				// The SSH password is passed when the auth mode lJ satisfies PP.sz or equals
				// Password. In PUBLIC_KEY mode with a client cert lc, the key details are passed
				// through S instead.
				if (PP.sz(properties.lJ) || PP.xc("Password", properties.lJ)) {
					transport.T(properties.lF);
				}

				transport.X(properties.lh);
				// A Verbosity of 5 or more adds SSH packet logging.
				if (properties.dfu >= 5) {
					transport.K("LogSSHPackets=true");
				}

				if (!PP.sz(properties.lc) && PP.xc("PUBLIC_KEY", properties.lJ)) {
					transport.S(properties.K, properties.lc, properties.ls, properties.lr);
				}

				if (!PP.sz(properties.lJ)) {
					transport.Q(properties.lJ);
				}
			}

			if (envelope != null) {
				transport.a(envelope);
			}

			if (!PP.sz(properties.s)) {
				transport.ua(properties.s);
				transport.ud(properties.O);
				if (!PP.sz(properties.r)) {
					transport.uH(properties.r);
					transport.uL(properties.dfv);
				}

				// FirewallType text picks the ug code: none 0, tunnel 1, socks4 2, socks5 3. Any
				// other text leaves ug uncalled.
				string text = properties.q;
				if (EEK.S(text, "none")) {
					transport.ug(0);
				} else if (EEK.S(text, "tunnel")) {
					transport.ug(1);
				} else if (EEK.S(text, "socks4")) {
					transport.ug(2);
				} else if (EEK.S(text, "socks5")) {
					transport.ug(3);
				}
			}

			if (!properties.dgb) {
				transport.K("ReduceMemoryAllocation=true");
			}

			// A client certificate is set only when PP.sz(v) is false. The server certificate z
			// and mode EXPLICIT are always passed under SSL, and mode NONE otherwise.
			if (properties.g) {
				if (!PP.sz(properties.v)) {
					transport.Y(properties.Q, properties.v, properties.B, properties.k);
				}

				transport.Z(properties.z);
				transport.uM("EXPLICIT");
			} else {
				transport.uM("NONE");
			}

			transport.uu(connectionId);
			transport.uC(logger);
			transport.Y(properties.S);
			dispatcher = new EUd();
			transport.uO(dispatcher);
		}


		/// <summary>
		/// Opens a closed transport, calling X under SSH and w under SSL, and throws if it is still
		/// closed. If the first Edg gets an ETS whose V() is 10, the transport is reset with a()
		/// and the Edg is resent using response.K().e() as the version. For example, with 4
		/// configured and a reply header giving 3, the retry uses 3 and an EdS reply sets
		/// protocolVersion to 3. protocolVersion changes only on an EdS or EJM reply.
		/// </summary>
		private EJd Startup() {
			if (!transport.V()) {
				transport.uj(true);
				if (properties.dgb) {
					transport.X();
				}

				if (properties.g) {
					transport.w();
				}

				if (!transport.V()) {
					throw EUU.h("open", "The connection is not open.", new object[0]);
				}
			}

			byte version = protocolVersion;
			EJd response = this.SendRequest(new Edg(version, NextStreamId()));
			ReleaseStreamId(response.K().o());
			if (response is ETS && ((ETS)response).V() == 10) {
				transport.a();
				version = response.K().e();
				response = this.SendRequest(new Edg(version, NextStreamId()));
				ReleaseStreamId(response.K().o());
			}

			CheckError(response);
			if (response is EdS || response is EJM) {
				protocolVersion = version;
				return response;
			}

			throw EUU.h("startup", "Unknown response.", new object[0]);
		}


		/// <summary>
		/// Handles an ETS reply itself, so its exception has no server messages. Only EdS is
		/// accepted.
		/// </summary>
		private EJd RegisterEvents() {
			EJd response = this.SendRequest(new Edb(protocolVersion, NextStreamId()));
			ReleaseStreamId(response.K().o());
			if (response is ETS) {
				throw EUU.h("registerEvents", "The CQL error message is '{0}'.", new object[] {
				((ETS)response).a()
				});
			}

			if (response is EdS) {
				return response;
			}

			throw EUU.h("registerEvents", "Unknown response.", new object[0]);
		}


		/// <summary>
		/// The branch is chosen by properties.lW through PP.xc. Basic and dse send one EJg holding
		/// the EUQ token of d and N. Ldap first calls directory.w with DefaultLDAPUser and
		/// LDAPPassword, then j with SearchBase and SearchFilter plus d, then w with that result
		/// and N, and finally sends the same token. Kerberos loops: it sends context.vu() and feeds
		/// each EJC challenge's c() to xW until xz() is true or a reply that is not EJC ends the
		/// loop. Only an EJN reply is returned.
		/// </summary>
		private EJd Authenticate(string mechanism) {
			EJd response = null;
			EJg request = null;
			byte[] token = null;
			if (PP.xc(properties.lW, "basic") || PP.xc(properties.lW, "dse")) {
				token = new EUQ().yq(new string[] {
				properties.d,
				properties.N
				});
				request = new EJg(protocolVersion, token, NextStreamId());
				response = this.SendRequest(request);
			} else if (PP.xc(properties.lW, "kerberos")) {
				ECg context = new ECg(envelope);
				context.xN(false);
				EJC challenge = null;
				do {
					response = this.SendRequest(new EJg(protocolVersion, context.vu(), NextStreamId()));
					if (!(response is EJC)) {
						break;
					}

					challenge = (EJC)response;
					context.xW(challenge.c());
				} while (!context.xz());
			} else if (PP.xc(properties.lW, "ldap")) {
				Edr directory = new Edr(properties);
				directory.w(properties.lA, properties.lP);
				string text = directory.j(properties.lU, properties.lT + properties.d);
				directory.w(text, properties.N);
				token = new EUQ().yq(new string[] {
				properties.d,
				properties.N
				});
				request = new EJg(protocolVersion, token, NextStreamId());
				response = this.SendRequest(request);
			}

			ReleaseStreamId(response.K().o());
			if (response is ETS) {
				throw EUU.h("registerEvents", "The CQL error message is '{0}'.", new object[] {
				((ETS)response).a()
				});
			}

			if (response is EJN) {
				return response;
			}

			throw EUU.h("login", "Unknown response.", new object[0]);
		}


		/// <summary>
		/// The text is logged at level 2 only for unprepared queries. Parameters are attached
		/// through e only when they are non-null and c() is above 0.
		/// </summary>
		private EJd Execute(string sQL, byte[] preparedId, EdK parameters) {
			if (null == preparedId) {
				Av(2, PP.MP("CQL query: [{0}].", new string[] { sQL }));
			}

			EdP request = new EdP(protocolVersion, NextStreamId(), c().i, sQL, c().dfw, preparedId);
			if (parameters != null && parameters.c() > 0L) {
				request.e(parameters.V(), parameters.Q(), parameters.r());
			}

			EJd response = this.SendRequest(request);
			ReleaseStreamId(response.K().o());
			return response;
		}


		/// <summary>
		/// Reopens a closed transport, calling X under SSH. The body is serialized into an EJE. An
		/// EUC listener is registered under the key string.Concat(requestBody.S()) before uN sends
		/// the bytes. EIJ.K then waits for the reply, each collected message is logged at level 1,
		/// and the listener is removed under the same key.
		/// </summary>
		private EJd SendRequest(EJf requestBody) {
			EJO EJO;
			if (!transport.V()) {
				transport.uj(true);
				if (properties.dgb) {
					transport.X();
				}

				if (!transport.V()) {
					throw EUU.h("sendRequest", "The connection is not open.", new object[0]);
				}
			}

			EJO = new EJE();
			requestBody.yy(EJO);
			byte[] rawBytes = requestBody.L(EJO);
			EUC tubSocketListener = new EUC(properties.S, this);
			dispatcher.b(string.Concat(requestBody.S()), tubSocketListener);
			transport.uN(rawBytes);
			// Cleared after sending but before EIJ.K reads the reply, so no earlier request's
			// messages remain while waiting.
			serverMessages.Clear();
			EJd response = EIJ.K(tubSocketListener, serverMessages);
			EEE<string> enumerator = serverMessages.m();
			try {
				while (enumerator.MoveNext()) {
					string item = enumerator.Current;
					Av(1, item);
				}

			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			dispatcher.Q(string.Concat(requestBody.S()));
			return response;
		}


		/// <summary>
		/// Returns silently for any reply that is not ETS. For an ETS it logs the error at level 0
		/// and throws. The error text is extended with the latest server messages, separated by
		/// ';', once builder.K() is above 0: error X with messages a and b gives "X. a;b".
		/// </summary>
		private void CheckError(EJd response) {
			EEU builder;
			if (!(response is ETS)) {
				return;
			}

			Av(0, EUU.K("The CQL error message is '{0}'.", new object[] {
			((ETS)response).a()
			}));
			builder = new EEU();
			EEE<string> enumerator = serverMessages.m();
			try {
				while (enumerator.MoveNext()) {
					string item = enumerator.Current;
					if (builder.K() > 0) {
						builder.GC(";");
					}

					builder.GC(item);
				}

			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			if (builder.K() > 0) {
				string message = PP.MP("{0}. {1}", new string[] {
				((ETS)response).a(),
				builder.ToString()
				});
				throw EUU.h("checkError", "The CQL error message is '{0}'.", new object[] {
				message
				});
			}

			throw EUU.h("checkError", "The CQL error message is '{0}'.", new object[] {
			((ETS)response).a()
			});
		}


		/// <summary>
		/// Skipped when logger is null, and every entry is prefixed with the connection id. It is
		/// public because the EUC listener receives this connection.
		/// </summary>
		public void Av(int level, string message) {
			if (logger != null) {
				logger.tu(level, "[Connection: " + connectionId + "]", message);
			}
		}


		/// <summary>
		/// Reads the transport's V() directly, unlike r, which returns the flag that only V and Q
		/// set.
		/// </summary>
		public bool qz() {
			return transport.V();
		}
	}
}

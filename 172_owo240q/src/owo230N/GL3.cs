using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace owo230N
{
	/// <summary>
	/// Externalbrowser authentication
	/// </summary>
	internal class hUh : hXe, pp {
		public string pY() {
			return null;
		}

		/// <summary>
		/// Executes external browser full authentication flow
		/// </summary>
		/// <param name="connProps"> Connection properties (sets keys ssourl, proofkey and tokenurl)</param>
		public void nC(rlK connProps) {
			vj(connProps);

			string snowflakeVersion = a.sk("snowflakeversion");
			// Get SSO URL and token request URL from the IDP using this connection
			string baseUrl = a.sk("url");
			string user = a.sk("user");
			string account = a.sk("account");
			int port = OK.Ax(a.sk("port"), 80);

			if (OK.ip(user)) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"user"}));
			}

			if (OK.ip(account) && !OK.ip(baseUrl)) {
				int schemeEnd = baseUrl.IndexOf("://");
				int hostEnd = baseUrl.IndexOf(".");
				if (schemeEnd > 0 && hostEnd > schemeEnd) {
					account = hhC.Lb(baseUrl, schemeEnd + 3, hostEnd);
				}
			}

			hhb requestUrl = new hhb();
			try {
				requestUrl.kE(baseUrl);
				if (baseUrl[baseUrl.Length - 1] != '/') {
					requestUrl.kE("/");
				}

				requestUrl.kE("session/authenticator-request");
			} catch (Exception ex) {
				throw new IT("", OK.pz(ex), ex);
			}

			hhJ data = new hhJ(); // env
			data.Add("ACCOUNT_NAME");
			data.Add(account);
			data.Add("AUTHENTICATOR");
			data.Add("externalbrowser");
			data.Add("BROWSER_MODE_REDIRECT_PORT");
			data.Add(port);
			data.Add("CLIENT_APP_VERSION");
			data.Add(snowflakeVersion);
			data.Add("CLIENT_APP_ID");
			data.Add("JDBC");
			data.Add("LOGIN_NAME");
			data.Add(user);
			hhJ request = new hhJ();
			request.Add("inFlightCtx");
			request.Add(new hXT());
			request.Add("data");
			request.Add(data);

			var handler = new AuthenticatorResponseHandler();

			using (var parser = new rT(handler)) {
				try {
					String response = W(requestUrl.ToString(), vt(request));
					// Process response from IDP to SF
					parser.v(response);
					parser.x(false);
					parser.g("StringProcessingOptions=1");
					parser.g("CacheContent=False");
					parser.i();
				}
				catch (TU) {
					throw;
				}
				catch (Exception exception) {
					throw new IT("CoreException", OK.pz(exception), exception);
				}
			}

			if (handler.Success) {
				connProps.aj("ssourl", handler.SsoUrl);
				connProps.aj("tokenurl", handler.TokenUrl);
				connProps.aj("proofkey", handler.ProofKey);
				connProps.gY();
			} else {
				hhb error = new hhb();
				if (OK.ip(handler.ErrorMessage) == false) {
					error.kE(handler.ErrorMessage);
				}

				if (OK.ip(handler.ErrorCode) == false) {
					error.kE("(").kE(handler.ErrorCode).kE(")");
				}

				throw new IT("CoreException", error.ToString());
			}
		}

		#region Callbacks

		internal sealed class AuthenticatorResponseHandler : rl {
			/// <summary>
			/// success status
			/// </summary>
			public bool Success;

			///<summary>
			/// SSO identity provider URL
			/// </summary>
			public string SsoUrl;

			///<summary>
			/// Token URL for authentication
			/// </summary>
			public string TokenUrl;

			/// <summary>
			/// Proof Key using SF
			/// </summary>
			public string ProofKey;

			/// <summary>
			/// Error code (e. g. 390191)
			/// </summary>
			public string ErrorCode;

			/// <summary>
			/// Error message (e. g. Invalid SAML Response)
			/// </summary>
			public string ErrorMessage;

			private string currentKey;

			public AuthenticatorResponseHandler() {
				Success = false;
			}

			public void oU(string value) {
				if (OK.Ao("tokenUrl", currentKey)) {
					TokenUrl = NormalizeValue(value);
				}
				else if (OK.Ao("ssoUrl", currentKey)) {
					SsoUrl = NormalizeValue(value);
				}
				else if (OK.Ao("proofkey", currentKey)) {
					ProofKey = NormalizeValue(value);
				}
				else if (OK.Ao("success", currentKey)) {
					try {
						Success = OK.At(value, false);
					}
					catch (Exception) {
					}
				}
				else if (OK.Ao("code", currentKey)) {
					ErrorCode = NormalizeValue(value);
				}
				else if (OK.Ao("message", currentKey)) {
					ErrorMessage = NormalizeValue(value);
				}
			}

			public void C() {
			}

			public void oL(string name) {
				currentKey = null;
			}

			public void @or(int index, string name) {
			}

			public void oX(string name) {
			}

			public void on(string name) {
			}

			public void F() {
			}

			public void op(string name) {
				currentKey = name;
			}

			private string NormalizeValue(string value) {
				if (value == null || !value.Equals("null")) {
					return value;
				}

				return null;
			}
		}

		#endregion
	}

	/// <summary>
	/// Okta authentication
	/// </summary>
	internal class hUw : hXe, pp, ggr {
		// Single Sign On URL returned by the identity provider
		private string ssoUrl;

		public string pY() {
			return null;
		}

		public void nC(rlK connProps) {
			vj(connProps);

			if (OK.ip(connProps.sk("url"))) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"url"}));
			}

			if (OK.ip(connProps.sk("user"))) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"user"}));
			}

			if (OK.ip(connProps.sk("account"))) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"account"}));
			}

			if ((OK.ip(connProps.sk("password")) && OK.ip(connProps.sk("samlresponse")))) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"password"}));
			}

			GetOktaSsoUrl();

			E.qr("samlresponse", new hYq(ssoUrl, (Af)connProps.sw("connection")).vL(connProps));

			hUI loginHandler = new hUI();
			a.LY(loginHandler, E, this);
		}

		private void GetOktaSsoUrl() {
			hhb requestUrl = new hhb();
			String baseUrl = a.sk("url");
			if (baseUrl[baseUrl.Length - 1] != '/') {
				baseUrl += "/";
			}

			requestUrl.kE(baseUrl).kE("session/authenticator-request");

			hhJ data = new hhJ();
			data.Add("ACCOUNT_NAME");
			data.Add(a.sk("account"));
			data.Add("AUTHENTICATOR");
			String domain = OK.An(a.sk("domain"), a.sk("ssoidpdomain"));
			if (OK.ip(domain)) {
				throw new IT("CoreException", "The OKTA Domain was missed from the connection string.");
			}

			data.Add(domain);

			hhJ request = new hhJ();
			request.Add("inFlightCtx");
			request.Add(new hXT());
			request.Add("data");
			request.Add(data);

			rT parser = new rT();
			String errorCode = null;
			String errorMessage = null;

			try {
				String response = W(requestUrl.ToString(), vt(request));
				parser.v(response);
				parser.x(true);
				parser.i();

				Boolean success = false;
				if (parser.c("/json/success")) {
					parser.S("/json/success");
					success = OK.At(parser.J(), false);
				}

				if (success) {
					parser.S("/json/data/ssoUrl");
					ssoUrl = OK.ix(parser.J(), true);
					parser.S("/json/data/tokenUrl");
				}
				else {
					if (parser.c("/json/code")) {
						parser.S("/json/code");
						errorCode = parser.J();
					}

					if (parser.c("/json/message")) {
						parser.S("/json/message");
						errorMessage = parser.J();
					}

					hhb error = new hhb();
					if (OK.ip(errorCode) == false) {
						error.kE("[").kE(errorCode).kE("] ");
					}

					if (OK.ip(errorMessage) == false) {
						error.kE(errorMessage);
					}

					if (error.W() > 0) {
						throw new IT("CoreExceptio", "Error: " + error.ToString());
					}
				}
			}
			catch (TU) {
				throw;
			}
			catch (Exception exception) {
				throw new IT("CoreException", OK.pz(exception), exception);
			}
		}

		public void pv(heX response) {
			a.gY();
		}
	}

	/// <summary>
	/// Class for page cache management for response retrieval in parallel mode.
	/// </summary>
	internal class hUN {
		private gCg<hrp> rows;
		private int pageIndex;

		/// <summary>
		/// Gets row count in the page.
		/// </summary>
		/// <returns></returns>
		public int O() {
			return rows.Ms();
		}

		/// <summary>
		/// Gets row at the specified index.
		/// </summary>
		/// <param name="index">Index for the row.</param>
		/// <returns></returns>
		public hrp S(int index) {
			return rows.qk(index);
		}

		/// <summary>
		/// Add new row to the page.
		/// </summary>
		/// <param name="row">Row to be added.</param>
		public void D(hrp row) {
			rows.Add(row);
		}

		/// <summary>
		/// Creates instance of hUN class with the specified number of rows.
		/// </summary>
		/// <param name="index">Index for the page.</param>
		/// <param name="rowCount">Number of rows.</param>
		public hUN(int index, int rowCount) {
			pageIndex = index;
			rows = new gCg<hrp>(rowCount);
		}

		/// <summary>
		/// Empty contents of the page.
		/// </summary>
		public void u() {
			rows.Clear();
		}

		/// <summary>
		/// Updates the specified number of rows in the page while emptying contents of the page.
		/// </summary>
		/// <param name="index">Index for the page.</param>
		/// <param name="rowCount">Number of rows.</param>
		public void S(int index, int rowCount) {
			rows.Clear();
			rows.S(rowCount);
			pageIndex = index;
		}
	}

	/// <summary>
	/// Class to manage pool of hUN cache objects.
	/// </summary>
	internal class hUJ {
		private Queue pool;
		private object syncRoot = new object();

		public hUJ() {
			pool = new Queue();
		}

		/// <summary>
		/// Checks if any result is available in queue. If not 
		/// creates a new result instance with the provided size.
		/// </summary>
		/// <param name="index">Index for the new result instance.</param>
		/// <param name="size">Expected size of result in bytes(hasn't been accounted for yet).</param>
		/// <returns>Update or new result instance.</returns>
		public hUN S(int index, int size) {
			lock (syncRoot) {
				if (pool.Count == 0) {
					return new hUN(index, size);
				}

				var page = (hUN) pool.Dequeue();
				page.S(index, size);

				return page;
			}
		}

		/// <summary>
		/// Adds the cache instance at the back of the queue, and empties contents
		/// of the result.
		/// </summary>
		/// <param name="page">Retrieved result instance.</param>
		public void O(hUN page) {
			page.u();
			lock (syncRoot) {
				pool.Enqueue(page);
			}
		}
	}

	/// <summary>
	/// JDBC-exclusive authentication 
	/// Supported Authentication Types: Snowflake Native, Multi-Factor Authentication, and Key-Pair
	/// </summary>
	internal class hUI : hXe, pp, wl {
		private Nd parser;
		private string database;
		private string schema;

		public string pY() {
			return null;
		}

		public void nC(rlK connProps) {
			vj(connProps);

			hhb loginUrl = new hhb();
			String baseUrl = connProps.sk("url");
			string authScheme = connProps.sk("");
			if (OK.ip(baseUrl)) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"url"}));
			}

			if (OK.ip(connProps.sk("user")) && !OK.Ao(authScheme, "OAuth") && !OK.Ao(authScheme, "PKCE")) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"user"}));
			}

			if (OK.ip(connProps.sk("account"))) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"account"}));
			}

			if (OK.ip(connProps.sk("password")) && OK.ip(connProps.sk("samlresponse")) && OK.ip(connProps.sk("jwt_token")) &&
			    OK.ip(connProps.sk("externaltoken")) && OK.ip(connProps.sk("oauth_token"))) {
				throw new IT("CoreException", OK.pW("The parameter '{0}' is missing from connection string.",
					new[] {"password"}));
			}

			if (baseUrl[baseUrl.Length - 1] != '/') {
				baseUrl += "/";
			}

			loginUrl.kE(baseUrl).kE("session/v1/login-request").kE("?");

			String warehouse = connProps.sk("warehouse");
			if (OK.ip(warehouse) == false) {
				loginUrl.kE("warehouse=").kE(OK.ix(connProps.sk("warehouse"))).kE("&");
			}

			if (OK.ip(connProps.sk("database")) == false) {
				database = connProps.sk("database");
				loginUrl.kE("databaseName=").kE(OK.ix(database)).kE("&");
			}

			if (OK.ip(connProps.sk("schema")) == false) {
				schema = connProps.sk("schema");
				loginUrl.kE("schemaName=").kE(OK.ix(schema)).kE("&");
			}

			if (OK.ip(connProps.sk("rolename")) == false) {
				loginUrl.kE("roleName=").kE(OK.ix(connProps.sk("rolename"))).kE("&");
			}

			loginUrl.kE("requestId=").kE((OK.ip(E.kL("")) == false ||
			                        OK.ip(E.kL("")) == false
				                       ? "guid"
				                       : OK.V()));

			hhJ request = new hhJ();
			request.Add("inFlightCtx");
			request.Add(new hXT());
			request.Add("data");
			request.Add(BuildLoginData(connProps));

			try {
				String body = vt(request);
				String response = W(loginUrl.ToString(), body);

				parser = new hXV(a);
				parser.A(this);
				parser.i(",");
				parser.u(response, "$.");
				parser.l(true);
			}
			catch (TU) {
				throw;
			}
			catch (Exception exception) {
				throw new IT("CoreException", OK.pz(exception), exception);
			}
		}

		/// <summary>
		/// Creates an hhJ object that is composed of all all client, connection and session parameters
		/// used in the login-request's data.
		/// </summary>
		/// <param name="props">Contains all the data for connection</param>
		/// <returns>Returns an hhJ object with authentication data </returns>
		private hhJ BuildLoginData(rlK props) {
			hhJ clientEnv = new hhJ();
			//Client env
			clientEnv.Add("CRL_ENABLED");
			clientEnv.Add(false);
			clientEnv.Add("APPLICATION");
			clientEnv.Add(props.sk("applicationname"));

			// actual login-request data
			hhJ loginData = new hhJ();
			loginData.Add("ACCOUNT_NAME");
			loginData.Add(props.sk("account"));
			loginData.Add("SESSION_PARAMETERS");
			loginData.Add(BuildSessionParameters(props));
			loginData.Add("CLIENT_APP_VERSION");
			loginData.Add(props.sk("snowflakeversion"));
			loginData.Add("CLIENT_APP_ID");
			loginData.Add("JDBC");

			// MFA
			loginData.Add("EXT_AUTHN_DUO_METHOD");
			if (OK.ip(props.sk("mfapasscode")) == false) {
				loginData.Add("passcode");
				loginData.Add("PASSCODE");
				loginData.Add(props.sk("mfapasscode"));
			}
			else {
				loginData.Add("push");
			}

			loginData.Add("CLIENT_ENVIRONMENT");
			loginData.Add(clientEnv);

			//Authentication type
			string samlResponse = props.sk("samlresponse");
			if (OK.ip(samlResponse) == false) {
				loginData.Add("LOGIN_NAME");
				loginData.Add(props.sk("user"));
				loginData.Add("SAML_RESPONSE");
				loginData.Add(samlResponse);
			}
			else if (OK.ip(a.sk("jwt_token")) == false) {
				loginData.Add("AUTHENTICATOR");
				loginData.Add("SNOWFLAKE_JWT");
				loginData.Add("TOKEN");
				loginData.Add(OK.iM(a.sk("jwt_token"), false));
				loginData.Add("LOGIN_NAME");
				loginData.Add(OK.iM(props.sk("user"), false));
			}
			else if (OK.ip(a.sk("externaltoken")) == false) {
				loginData.Add("PROOF_KEY");
				loginData.Add(OK.iM(a.sk("proofkey"), false));
				loginData.Add("AUTHENTICATOR");
				loginData.Add("EXTERNALBROWSER");
				loginData.Add("TOKEN");
				loginData.Add(OK.iM(a.sk("externaltoken"), false));
				loginData.Add("LOGIN_NAME");
				loginData.Add(OK.iM(props.sk("user"), false));
			}
			else if (OK.ip(a.sk("oauth_token")) == false) {
				loginData.Add("AUTHENTICATOR");
				loginData.Add("OAUTH");
				loginData.Add("TOKEN");
				loginData.Add(OK.iM(a.sk("oauth_token"), false));
			}
			else {
				loginData.Add("PASSWORD");
				loginData.Add(OK.iM(props.sk("password"), false));
				loginData.Add("LOGIN_NAME");
				loginData.Add(OK.iM(props.sk("user"), false));
			}

			return loginData;
		}

		private hhJ BuildSessionParameters(rlK props) {
			hhJ parameters = new hhJ();
			//Session params
			string sessionParameters = props.sk("sessionparameters");
			Boolean ignoreCase = false;
			// Build session parameters if provided
			if (OK.ip(sessionParameters) == false) {
				string[] kvps = OK.KU(sessionParameters, true, ";");
				for (int indexKvp = 0; indexKvp < kvps.Length; indexKvp++) {
					string[] kvp = OK.KU(kvps[indexKvp], true, "=");

					if (kvp.Length != 2) {
						continue;
					}

					if (OK.Ao(kvp[0], "QUOTED_IDENTIFIERS_IGNORE_CASE")) {
						ignoreCase = true;
					}

					if (OK.ip(kvp[0]) == false && OK.ip(kvp[1]) == false) {
						parameters.Add(OK.iM(kvp[0], false));
						parameters.Add(OK.iM(kvp[1], false));
					}
				}
			}

			if (ignoreCase == false && OK.ip(props.sk("ignorecase")) == false) {
				Boolean idc = OK.At(props.sk("ignorecase"), false);
				parameters.Add("QUOTED_IDENTIFIERS_IGNORE_CASE");
				parameters.Add(idc);
			}

			return parameters;
		}

		public void ov(rlK response) {
			heX sessionInfo = response.gI();
			string databaseName = sessionInfo.kL("data.sessioninfo.databasename");
			if (OK.ip(databaseName) == false && OK.ip(database) == false) {
				if (OK.Ao(database, databaseName)) {
					sessionInfo.qr("data.sessioninfo.databasename", database);
				}
			}

			string schemaName = sessionInfo.kL("data.sessioninfo.schemaname");
			if (OK.ip(schemaName) == false && OK.ip(schema) == false) {
				if (OK.Ao(schema, schemaName)) {
					sessionInfo.qr("data.sessioninfo.schemaname", schema);
				}
			}

			response.gY();
		}
	}

	internal class hUT {
		public hUT() {
		}
	}
	
	internal class hUO : pp {
		protected internal hfU d;

		public string pY() {
			return null;
		}

		public void nC(rlK props) {
			d = hfU.Fk(props);
			d.vb("refresh");
			rY(props, d);
			try {
				hfY.x(d, props, true, 0);
				K(props, d);
			}
			catch (IT ex) {
				c(ex);
			}
		}

		public virtual void rY(rlK props, hfU client) {
		}

		public virtual void c(IT error) {
			throw error;
		}

		public virtual void K(rlK props, hfU client) {
			props.aj("OAuthAccessToken", client.Mi());
			props.aj("OAuthRefreshToken", client.Cg());
			props.aj("ExpiresIn", "" + client.Ci());
			props.gY();
		}
	}
	
	internal class hUK : hUO {
		public override void rY(rlK props, hfU client) {
			string baseUrl = props.sk("url");
			if (baseUrl[baseUrl.Length - 1] != '/') {
				baseUrl += "/";
			}

			if (OK.ip(props.sk("OAuthAccessTokenUrl"))) {
				client.vn(OK.pW("{0}oauth/token-request", new object[] {baseUrl}));
			}
			else {
				client.vn(props.sk("OAuthAccessTokenUrl"));
			}

			client.Cw(props.sk("oauthrefreshtoken"));
			client.vE(true);
			client.vr("2.0");
			client.CE("useBasicAuthToGetToken");
		}
	}


	/// <summary>
	/// Parent implementation of the queue access container for download iterators.
	/// </summary>
	internal class hUd : ml {
		private Queue queue;
		private int capacity;
		private object syncRoot;
		private Af connection;
		private hUJ cachePool;

		/// <summary>
		/// Initializes a new instance of the class with the specified queue size and connection.
		/// </summary>
		/// <param name="size">Size of the queue.</param>
		/// <param name="conn">Reference to connection instance.</param>
		public hUd(int size, Af conn) {
			capacity = size;
			syncRoot = new object();
			queue = new Queue(size);
			connection = conn;
			cachePool = new hUJ();
		}

		/// <summary>
		/// Gets cache manager.
		/// </summary>
		/// <returns></returns>
		public hUJ i() {
			return cachePool;
		}

		/// <summary>
		/// Adds the passed value to the queue.  
		/// </summary>
		/// <param name="page">new page get.</param>
		public void vt(hUN page) {
			WaitForCapacity();
			lock (syncRoot) {
				Enqueue(page);
			}
		}

		public hUN D() {
			hUN page;
			while (true) {
				page = TryDequeue();
				if (page != null) {
					return page;
				}

				lock (syncRoot) {
					Wait(syncRoot, 20);
				}
			}
		}

		public void nC() {
		}

		private void WaitForCapacity() {
			bool suspended = false;
			var message = new hhb();
			while (true) {
				if (queue.Count < capacity) {
					if (suspended) {
						message.B(0);
						message.kE("[Download resume] ").kE(queue.Count).kE("/").kE(capacity).kE("(pages)");
						connection.hF(message.ToString(), 5);
					}

					return;
				}

				lock (syncRoot) {
					Wait(syncRoot, 20);
				}

				if (!suspended) {
					message.B(0);
					message.kE("[Download suspend] ").kE(queue.Count).kE("/").kE(capacity).kE("(pages)");
					connection.hF(message.ToString(), 5);
				}

				suspended = true;
			}
		}

		/// <summary>
		/// Removes and returns the next page from the queue, or null when the queue is empty.
		/// </summary>
		/// <returns>Removed value</returns>
		private hUN TryDequeue() {
			lock (syncRoot) {
				if (queue.Count == 0) {
					return null;
				}

				var page = (hUN) queue.Dequeue();
				return page;
			}
		}

		/// <summary>
		/// Adds the specified value to the queue.
		/// </summary>
		/// <param name="page">Value to add.</param>
		private void Enqueue(hUN page) {
			queue.Enqueue(page);
		}

		private void Wait(object monitor, int timeout) {
			Monitor.Wait(monitor, timeout);
		}
	}

	/// <summary>
	/// Defines the class for data compression. The compression is
	/// performed per page.
	/// </summary>
	internal class hUq {
		/// <summary>
		/// Size in bytes of the batch that is responsible to the concurrency threads. 
		/// </summary>
		private int batchSize;

		/// <summary>
		/// Total chunk size in the batch.
		/// </summary>
		private int chunkCount;

		/// <summary>
		/// Index for the currently available chunk in the batch of chunks. 
		/// </summary>
		private int chunkIndex;

		/// <summary>
		/// Manages chunk compression.
		/// </summary>
		private JYT compressor;

		/// <summary>
		/// Reference to the connection instance.
		/// </summary>
		private Af connection;

		/// <summary>
		/// Current chunk of the batch of chunks.
		/// </summary>
		private hUC currentChunk;

		/// <summary>
		/// Current buffer of data to be compressed.
		/// </summary>
		private TV buffer;

		/// <summary>
		/// Queue of available chunks in the batch.
		/// </summary>
		private gCg<hUC> chunks;

		/// <summary>
		/// Creates new instance of the compression class with the passed values.
		/// </summary>
		/// <param name="size">Size of the batch.</param>
		/// <param name="conn">Reference to the connection instance.</param>
		public hUq(int size, Af conn) {
			chunkIndex = 0;
			chunkCount = 0;
			batchSize = size;
			connection = conn;
			buffer = new TV();
			chunks = new gCg<hUC>();
			currentChunk = CreateChunk();
			compressor = new JYT(currentChunk);
			compressor.O(4);
			compressor.u(2);
		}

		/// <summary>
		/// Adds the specified values to the buffer for compression.
		/// </summary>
		/// <param name="data">Bytes for compression.</param>
		/// <param name="rowComplete">True if last row must be added.</param>
		public void K(byte[] data, bool rowComplete) {
			buffer.D(data);
			if (rowComplete) {
				if (buffer.x() > 65536) {
					int chunkSize = currentChunk.O();
					compressor.S(buffer.N(), 0, buffer.x());
					if (chunkSize < batchSize) {
						compressor.B(false);
					}
					else {
						compressor.B(true);
						compressor.i();
						currentChunk = CreateChunk();
						compressor = new JYT(currentChunk);
						compressor.O(4);
						compressor.u(2);
						compressor.e(currentChunk);
					}

					buffer.O();
				}
			}
		}

		/// <summary>
		/// Resets the iterator to read the available chunks for writing to stream.
		/// </summary>
		public void c() {
			chunkIndex = 0;
		}

		/// <summary>
		/// Clears any pages and frees the memory space from the resources.
		/// </summary>
		public void G() {
			chunkIndex = 0;
			chunks.Clear();
			if (currentChunk != null) {
				currentChunk = null;
			}

			if (buffer != null) {
				buffer.O();
				buffer = null;
			}
		}

		/// <summary>
		/// Gets the chunks of the batch.
		/// </summary>
		/// <returns>Chunk array.</returns>
		public TV B() {
			TV result = null;
			if (chunkIndex < chunkCount) {
				var chunk = chunks.qk(chunkIndex);
				result = chunk.e();
				chunkIndex++;
			}

			return result;
		}

		/// <summary>
		/// Completes the last row and adds it to a chunk in the current batch.
		/// </summary>
		public void W() {
			if (buffer.x() > 0) {
				compressor.S(buffer.N(), 0, buffer.x());
			}

			compressor.B(true);
			compressor.i();
			buffer.O();
		}

		/// <summary>
		/// Gets the number of chunks in the current batch.
		/// </summary>
		/// <returns>Chunks count.</returns>
		public int e() {
			return chunkCount;
		}

		/// <summary>
		/// Creates a new chunk object and adds it to the batch.
		/// </summary>
		/// <returns>Chunk object.</returns>
		private hUC CreateChunk() {
			chunkCount++;
			var chunk = new hUC(connection);
			chunks.Add(chunk);
			return chunk;
		}
	}

	/// <summary>
	/// Chunk data to be added to a batch. The chunk data is used for compression 
	/// with concurrent threads.
	/// </summary>
	internal sealed class hUC : hUV {
		private Af connection;
		private TV buffer;

		public hUC(Af conn) {
			connection = conn;
			buffer = new TV();
		}

		public TV e() {
			return buffer;
		}

		public int O() {
			return buffer.x();
		}

		public void vt(byte[] data) {
			try {
				buffer.D(data);
			}
			catch (IT ex) {
				hmC.D(connection, 2, "Compress failed. Error: {0}", new[] {OK.pz(ex)});
			}
		}

		public void vY(byte[] data) {
		}

		public void rs(int code, string message) {
		}
	}

	/// <summary>
	/// Replaces request URLs from a mapping for the matching HTTP method.
	/// </summary>
	internal class hUS : g {
		private rVp<string, string> urlMap = null;

		protected internal hUS() {
			urlMap = new rVp<string, string>();
		}

		public string d(string method, string url) {
			string result = url;
			if (method.Equals(TY.J)) {
				string mappedUrl = urlMap.V(url);
				if (mappedUrl != null) {
					result = mappedUrl;
				}
			}

			return result;
		}

		public static hUS D = new hUS();
	}

	internal class hUY {
		public hUY() {
		}
	}

	internal sealed class hUf : gON {
		private hXg listener;

		public hUf(hXg target) {
			listener = target;
		}

		public void Lw(heY sender, rZI data) {
			if (listener != null) {
				heU item = new heU(data);
				listener.vn(item);
			}
		}
	}

	/// <summary>
	/// Cloud storage upload class.
	/// </summary>
	internal class hUb : hXe, pp {
		private TV payload;
		private Af connection;

		public void x(TV value) {
			payload = value;
		}

		public string pY() {
			return null;
		}

		public void nC(rlK connProps) {
			vj(connProps);

			connection = (Af)a.sw("connection");
			String icIterator = a.sk("_uploaditeratorid");
			String storageType = a.sk("_storagetype");
			if (OK.ip(storageType)) {
				storageType = D();
			}

			if (OK.Ao(storageType, "azure")) {
				String uploadtablename = a.sk("_uploadtablename");
				UploadToAzure(icIterator, uploadtablename);
			}
			else if (OK.Ao(storageType, "aws")) {
				UploadToS3(icIterator);
			}
			else {
				throw new IT("Upload", "Unknown region type " + storageType + ".");
			}
		}

		private void UploadToS3(string iteratorId) {
			int retryCount = 0;
			Exception lastError = null;
			int maxRetryCount = gqp.qv(connection);
			int waitTime = gqp.qg(connection);
			int uploadIndex = OK.Ax(iteratorId, 0);

			E.qr("_s3uploadindex", OK.Az(uploadIndex));

			while (true) {
				try {
					retryCount++;
					hXX.W(E.kL("_uploadobjectidentifier"), E, payload, g);
					break;
				}
				catch (IT ex) {
					TU retryError = null;
					if (ex is TU) {
						retryError = (TU) ex;
					}
					else if (OK.pr(ex, typeof(TU))) {
						Exception inner = ex.InnerException;
						while (inner != null) {
							if (inner is TU) {
								retryError = (TU) inner;
								break;
							}

							inner = inner.InnerException;
						}
					}

					if (retryError == null) {
						lastError = ex;
						break;
					}

					if (retryCount > maxRetryCount) {
						lastError = retryError;
						break;
					}

					if (retryError.x() > 0) {
						waitTime = retryError.x();
					}

					if (g != null) {
						g.r(1, Th.F.l("Uploader"),
							ZS.K("Retrying the request attempt number [{0}] after finding error: {1}",
								new object[] {retryCount, OK.pz(retryError)}));
					}

					Thread.Sleep(waitTime);
				}
				catch (Exception exception) {
					lastError = exception;
					break;
				}
			}

			a.aj("_storagetype", "aws");
			a.aj("_uploaditeratorid", iteratorId);
			if (lastError != null) {
				a.aj("_uploadpendingerror", OK.pz(lastError));
			}

			a.gY();
		}

		private void UploadToAzure(string iteratorId, string tableName) {
			int retryCount = 0;
			Exception lastError = null;
			int waitTime = gqp.qg(connection);
			int maxRetryCount = gqp.qv(connection);

			while (true) {
				try {
					retryCount++;
					var uploader = new hml(E);
					if (g != null) {
						uploader.S(g);
					}

					uploader.y(iteratorId, payload);
					break;
				}
				catch (IT ex) {
					TU retryError = null;
					if (ex is TU) {
						retryError = (TU) ex;
					}
					else if (OK.pr(ex, typeof(TU))) {
						Exception inner = ex.InnerException;
						while (inner != null) {
							if (inner is TU) {
								retryError = (TU) inner;
								break;
							}

							inner = inner.InnerException;
						}
					}

					if (retryError == null) {
						lastError = ex;
						break;
					}

					if (retryCount > maxRetryCount) {
						lastError = retryError;
						break;
					}

					if (retryError.x() > 0) {
						waitTime = retryError.x();
					}

					if (g != null) {
						g.r(1, Th.F.l("Uploader"),
							ZS.K("Retrying the request attempt number [{0}] after finding error: {1}",
								new object[] {retryCount, OK.pz(retryError)}));
					}

					Thread.Sleep(waitTime);
				}
				catch (Exception exception) {
					lastError = exception;
					break;
				}
			}

			a.aj("_uploaditeratorid", iteratorId);
			a.aj("_storagetype", "azure");
			if (lastError != null) {
				a.aj("_uploadpendingerror", OK.pz(lastError));
			}

			a.gY();
		}
	}
}

/*
 * Runs two kinds of login over a channel after the shared prelogin and login-record steps. WEY
 * does a challenge-and-response exchange: a YSR negotiator builds a first message from the
 * settings, the server's reply yields error tokens or a WiE challenge, and the challenge produces
 * the final message, whose reply is handled as the login acknowledgment. WEE sends a LOGIN7
 * carrying a feature extension whose layout depends on authMode. In mode 2, oo reads back an spn
 * and an STS URL and stores them in the properties, and oX then sends the token on its own. In
 * mode 1, oo stops before sending, and oX sends the token inside LOGIN7.
 */
using System;
using ruo200ca.b;

namespace ruo200u {
	internal sealed class WEY : WWn {
		private readonly WYY settings;
		protected internal WEY(WEl channel, WEn session, WYY settings, WWH handler) : base(channel, session, handler) {
			this.settings = settings;
		}
		/// <summary>
		/// WEY does its whole exchange here, so its oo stays empty; T marks the current step for
		/// the base class.
		/// </summary>
		internal override void oX() {
			this.T = WWd.LOGIN7;
			WWS preLoginResponse = this.PU(this.dis, this.settings.S);
			this.Pw(preLoginResponse, this.settings);
			this.T = WWd.PRELOGIN;
			WWY login = new WWX(this.dis, this.settings, this.y);
			base.W(login);
			this.dis.K(login);
			if (this.settings.S) {
				base.v.S(login);
			}
			this.T = WWd.FEDAUTH_TOKEN;
			YSR negotiator = new YSR();
			negotiator.D(this.settings.diy);
			// When Xz.Ho(t) holds, s is passed alone; otherwise the two are joined with a
			// backslash, so t "A" and s "B" give "A\B".
			if (Xz.Ho(this.settings.t)) {
				negotiator.Y(this.settings.s);
			} else {
				negotiator.Y(this.settings.t + "\\" + this.settings.s);
			}
			negotiator.v(this.settings.b);
			negotiator.j();
			byte[] negotiateMessage = Xz.Po(negotiator.Y());
			WER response = N(this.settings, this.dis, negotiateMessage);
			this.T = WWd.AUTHENTICATION;
			// Any failure while parsing the reply becomes an Ev tagged "Protocol".
			uYH<WXp> tokens = new uYH<WXp>();
			try {
				WRl.K(response, tokens, this.settings.K);
			} catch (Exception ex) {
				throw new Ev("Protocol", Xz.eP(ex));
			}
			uYH<Wbv> errors = new uYH<Wbv>();
			WiE challenge = null;
			// Every Wbv is kept as an error, while a later WiE replaces an earlier one, so the
			// last challenge wins.
			var tokenEnumerator = tokens.L();
			try {
				while (tokenEnumerator.MoveNext()) {
					WXp token = tokenEnumerator.Current;
					if (token is Wbv) {
						errors.Add((Wbv)token);
						continue;
					}
					if (token is WiE) {
						challenge = (WiE)token;
					}
				}
			}
			finally {
				if (tokenEnumerator != null) ((IDisposable)tokenEnumerator).Dispose();
			}
			// Messages are joined with Xz.aqf between them and none before the first, and
			// loginName ends up from the last error; errors "a" and "b" give "a", the separator,
			// then "b".
			if (errors.yf() > 0) {
				FdK messages = new FdK();
				string loginName = "";
				var errorEnumerator = errors.L();
				try {
					while (errorEnumerator.MoveNext()) {
						Wbv error = errorEnumerator.Current;
						if (messages.M() > 0) {
							messages.lg(Xz.aqf);
						}
						loginName = error.E;
						messages.lg(error.o);
					}
				}
				finally {
					if (errorEnumerator != null) ((IDisposable)errorEnumerator).Dispose();
				}
				throw WRn.x("SPNEGO login", "Failed to login '{0}', {1}", new object[] { loginName, messages.ToString() });
			}
			negotiator.N(Xz.Pu(challenge.B));
			negotiator.e();
			byte[] authenticateMessage = Xz.Po(negotiator.T());
			// With S false, the login stored on the channel earlier is cleared before the final
			// send; with S true it stays set.
			if (!this.settings.S) {
				this.dis.K(null);
			}
			WER authResponse = this.dis.v(authenticateMessage, 17);
			Wbt loginAck = WRl.M(authResponse, this.settings.K);
			this.i(loginAck, this.settings);
			this.T = WWd.ACK;
		}
		internal override void oo() {
		}
	}

	/// <summary>
	/// Holds the spn, STS URL and access token between oo and oX, so both must run on the same
	/// instance.
	/// </summary>
	internal sealed class WEE : WWn {
		private readonly WYY settings;
		/// <summary>
		/// 2 when built with an Rn, 1 otherwise; it selects the feature-extension layout in
		/// SendLogin and the message oX sends.
		/// </summary>
		private int authMode;
		private int fedAuthWorkflow;
		/// <summary>
		/// First byte of prelogin option 0, or 0 when that option is empty or missing; SendLogin
		/// picks its version from it.
		/// </summary>
		private int serverMajorVersion;
		private iC properties;
		private Rn authProvider;
		private string spn;
		private string stsUrl;
		/// <summary>
		/// Starts empty; its length is written into both token-bearing messages.
		/// </summary>
		private byte[] accessToken;
		public WEE(WEl channel, WEn session, WYY settings, WWH handler, iC properties, Rn authProvider) : base(channel, session, handler)
		{
			this.spn = "";
			this.stsUrl = "";
			this.accessToken = new byte[0];
			this.settings = settings;
			this.authProvider = authProvider;
			this.properties = properties;
			this.authMode = 2;
			this.fedAuthWorkflow = 1;
		}
		public WEE(WEl channel, WEn session, WYY settings, WWH handler, iC properties) : base(channel, session, handler)
		{
			this.spn = "";
			this.stsUrl = "";
			this.accessToken = new byte[0];
			this.settings = settings;
			this.authMode = 1;
			this.properties = properties;
			// A persisted token is loaded now, and LoadAccessToken may later replace it.
			string text = this.properties.Cw("_persist_oauthaccesstoken");
			if (!Xz.Ho(text)) {
				this.accessToken = WXX.K(text, WRX.l);
			}
		}
		internal override void oo() {
			base.T = WWd.LOGIN7;
			WWS preLoginResponse = this.PU(this.dis, this.settings.S);
			this.Pw(preLoginResponse, this.settings);
			base.T = WWd.PRELOGIN;
			WWY login = new WWX(this.dis, this.settings, base.y);
			base.W(login);
			if (this.settings.S) {
				base.v.S(login);
			}
			this.dis.K(login);
			// Mode 1 sends its LOGIN7 only in oX, because the token must go inside it.
			if (this.authMode == 1) {
				return;
			}
			base.T = WWd.FEDAUTH;
			WER response = this.SendLogin();
			uYH<WXp> tokens = new uYH<WXp>();
			WRl.K(response, tokens, this.settings.K);
			WEj.q(170, tokens);
			var tokenEnumerator = tokens.L();
			try {
				// The first WbC supplies spn and STS URL and ends the loop; a WbH with M equal to
				// 20 seen before it throws WWl instead.
				while (tokenEnumerator.MoveNext()) {
					WXp token = tokenEnumerator.Current;
					if (token is WbC) {
						this.spn = ((WbC)token).T;
						this.stsUrl = ((WbC)token).Y;
						break;
					}
					if (token is WbH) {
						WbH errorToken = (WbH)token;
						if (errorToken.M == 20) {
							WXa error = (WXa)errorToken.K;
							throw new WWl(error.S, error.dlt, error.dlu);
						}
					}
				}
			}
			finally {
				if (tokenEnumerator != null) ((IDisposable)tokenEnumerator).Dispose();
			}
			// Stored even when empty, which happens when no WbC arrived.
			this.properties.hr("_persist_spn", this.spn);
			// The tenant is the part of stsUrl after the prefix shown; it is persisted only when
			// stsUrl starts with that prefix.
			if (this.stsUrl.StartsWith("https://login.windows.net/", StringComparison.OrdinalIgnoreCase)) {
				this.properties.hr("_persist_azuretenant", this.stsUrl.Substring("https://login.windows.net/".Length));
			}
			if (Xz.Ho(this.properties.Cw("oauthclientid"))) {
				this.properties.hr("oauthclientid", "YOUR_OAUTH_CLIENT_ID");
			}
		}
		/// <summary>
		/// In mode 2 only the token message is sent here, because LOGIN7 already went out in oo.
		/// </summary>
		internal override void oX() {
			this.LoadAccessToken();
			if (this.authMode == 1) {
				base.T = WWd.FEDAUTH_TOKEN;
				WER response = this.SendLogin();
				Wbt loginAck = WRl.M(response, this.settings.K);
				this.i(loginAck, this.settings);
			} else {
				base.T = WWd.FEDAUTH_TOKEN;
				WER tokenResponse = this.SendFedAuthToken();
				Wbt tokenAck = WRl.M(tokenResponse, this.settings.K);
				this.i(tokenAck, this.settings);
			}
			base.T = WWd.ACK;
			if (!this.settings.S) {
				this.dis.K(null);
			}
		}
		/// <summary>
		/// Option 6 sets fedAuthRequired only when its first byte is 1, and a later option 6
		/// overrides an earlier one. The base handling runs only after that check passes.
		/// </summary>
		protected internal override void Pw(WWS preLoginResponse, WYY loginSettings) {
			bool fedAuthRequired = false;
			var optionEnumerator = preLoginResponse.F().L();
			try {
				while (optionEnumerator.MoveNext())
				{
					WWC option = optionEnumerator.Current;
					if (option.K == 6)
					{
						byte[] value;
						if (option.T is byte[] && (value = (byte[])option.T).Length > 0 && value[0] == 1)
						{
							fedAuthRequired = true;
						}
						else
						{
							fedAuthRequired = false;
						}
					}
					if (option.K == 0)
					{
						byte[] version;
						int majorVersion;
						if (option.T is byte[] && (version = (byte[])option.T).Length > 0)
						{
							majorVersion = (int)version[0];
						}
						else
						{
							majorVersion = 0;
						}
						this.serverMajorVersion = majorVersion;
					}
				}
			}
			finally {
				if (optionEnumerator != null) ((IDisposable)optionEnumerator).Dispose();
			}
			if (!fedAuthRequired)
			{
				throw new Ev("FedAuthLOGIN7Impl", "FedAuth not support on server.");
			}
			base.Pw(preLoginResponse, loginSettings);
		}
		/// <summary>
		/// Each table entry holds an option id, an offset and a length. The offsets 31, 37, 38, 39,
		/// 43 and 44 match the data written after the 255 terminator, with six bytes for option 0,
		/// four for option 3 and one for each other option. Changing any length means shifting
		/// every later offset.
		/// </summary>
		protected internal override WWS PU(WEl channel, bool encrypt)
		{
			WWu preLogin = new WWu();
			preLogin.dJ(0);
			preLogin.XI(31);
			preLogin.XI(6);
			preLogin.dJ(1);
			preLogin.XI(37);
			preLogin.XI(1);
			preLogin.dJ(2);
			preLogin.XI(38);
			preLogin.XI(1);
			preLogin.dJ(3);
			preLogin.XI(39);
			preLogin.XI(4);
			preLogin.dJ(4);
			preLogin.XI(43);
			preLogin.XI(1);
			preLogin.dJ(6);
			preLogin.XI(44);
			preLogin.XI(1);
			preLogin.dJ(255);
			preLogin.XV(base.r);
			preLogin.XI(base.M);
			preLogin.dJ(1);
			preLogin.dJ(0);
			preLogin.XV(1);
			preLogin.dJ(0);
			preLogin.dJ(1);
			WER response = channel.v(preLogin.Xm(), 18);
			WWS result = new WWS(response);
			return result;
		}
		/// <summary>
		/// User name and password stay empty; typeFlags is 32 when Xz.vf("ReadOnly", bt) holds,
		/// otherwise 0.
		/// </summary>
		protected internal WER SendLogin()
		{
			byte optionFlags1 = 224;
			byte optionFlags2 = 3;
			byte typeFlags = (byte)(Xz.vf("ReadOnly", this.settings.bt) ? 32 : 0);
			byte optionFlags3 = 16;
			string userName = "";
			string password = "";
			string applicationName = this.settings.L;
			string serverName = this.settings.C;
			string database = this.settings.Q;
			byte[] clientId = new byte[6];
			WWu featureExtension = new WWu();
			int featureDataLength = 0;
			byte featureOptions = 0;
			long tdsVersion;
			// Writes feature id 2, a length covering the options byte and what follows it, the
			// options, then the data. Mode 2 gives length 2 and options 5, followed by the
			// workflow byte. Mode 1 gives options 3 and length 5 plus the token, so a 100-byte
			// token yields 105.
			switch(this.authMode)
			{
			case 2:
				featureOptions |= 4;
				featureDataLength += 2;
				featureOptions |= 1;
				featureExtension.dJ(2);
				featureExtension.dg(featureDataLength);
				featureExtension.dJ(featureOptions);
				featureExtension.dJ(this.fedAuthWorkflow);
				break;
			case 1:
				featureOptions |= 2;
				featureDataLength = featureDataLength + 5 + this.accessToken.Length;
				featureOptions |= 1;
				featureExtension.dJ(2);
				featureExtension.dg(featureDataLength);
				featureExtension.dJ(featureOptions);
				featureExtension.dg(this.accessToken.Length);
				featureExtension.Xs(this.accessToken);
				break;
			}
			// A major version of 11 or above picks TdsVersion74 and 10 picks TdsVersion73.
			// Anything lower, including the 0 used when option 0 was empty or missing, picks
			// TdsVersion72.
			if (this.serverMajorVersion >= 11)
			{
				tdsVersion = TdsVersion74;
			}
			else
			{
				if (this.serverMajorVersion >= 10)
				{
					tdsVersion = TdsVersion73;
				}
				else
				{
					tdsVersion = TdsVersion72;
				}
			}
			WWu login7 = new WWu();
			WRl.v(login7, tdsVersion, (long)this.settings.djg, 0L, optionFlags1, optionFlags2, typeFlags, optionFlags3, userName, password, applicationName, serverName, database, clientId, featureExtension.Xm());
			byte[] buffer = login7.Xm();
			WER response = this.dis.v(buffer, 16);
			return response;
		}
		/// <summary>
		/// Writes the token length plus 4, then the length, then the bytes; a 100-byte token gives
		/// 104, then 100, then the token.
		/// </summary>
		protected internal WER SendFedAuthToken()
		{
			byte[] token = this.accessToken;
			WWu tokenMessage = new WWu();
			tokenMessage.dg(token.Length + 4);
			tokenMessage.dg(token.Length);
			tokenMessage.Xs(token);
			WER response = this.dis.v(tokenMessage.Xm(), 8);
			return response;
		}
		/// <summary>
		/// Replaces the token only when Xz.Ho does not hold for "oauthaccesstoken"; otherwise the
		/// one loaded by the constructor, or the empty array, stays.
		/// </summary>
		protected internal void LoadAccessToken()
		{
			if (!Xz.Ho(this.properties.Cw("oauthaccesstoken")))
			{
				this.accessToken = WXX.K(this.properties.Cw("oauthaccesstoken"), WRX.l);
			}
		}
		private static long TdsVersion74 = 1946157060L;
		private static long TdsVersion73 = 1930100739L;
		private static long TdsVersion72 = 1913192450L;
	}
}

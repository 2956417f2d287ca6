/*
 * Performs a federated-authentication login split over two calls. OI runs the prelogin and, except
 * for option 1, an initial login. From that login's reply it takes the SPN and authorization URL
 * and stores them in the token store. Ob then loads the access token and either sends the login
 * again carrying it (option 1) or sends the token alone. authOption, fixed in the constructor,
 * selects the path in both steps and the extension bytes in SendLogin. De rejects a server whose
 * prelogin reply lacks the federated flag.
 */
using System;

namespace  ruo220N
{
	sealed class Uew : UlH
	{
		private readonly UHn connection;
		protected internal int authOption;
		protected internal int fedAuthLibrary;
		private int serverVersion = 0;
		private static long TDS74 = 0x74000004;
		private static long TDS73 = 0x730B0003;
		private static long TDS72 = 0x72090002;
		private FQ tokenStore;
		private String spn = "";
		private String authorizationUrl = "";

		// Keep track of the AAD access token;
		private byte[] accessToken = new byte[0];

		public Uew(UeD dao, Uei dap, UHn connection, FQ persistentToken, int authOption) : base(dao, dap)
		{
			this.connection = connection;
			this.tokenStore = persistentToken;
			this.authOption = authOption;

			// fedAuthLibrary is written into the login extension only for options 2 and 3; for
			// option 1 it keeps its default 0.
			if (2 == authOption) //AzureAD
			{
				this.fedAuthLibrary = 2;
			}
			else if (3 == authOption) //AzurePassword
			{
				this.fedAuthLibrary = 1;
			}
			
			// A persisted token loaded here stays in use unless LoadAccessToken finds a usable
			// "oauthaccesstoken" entry later.
			String accessTokenStr = tokenStore.Jy("_persist_oauthaccesstoken");
			if (Sc.Cu(accessTokenStr) == false)
			{
				accessToken = USw.Y(accessTokenStr, UYH.J);
			}
		}

		//step1 to retrieve related information
		override internal void OI()
		{
			base.G = UlF.STATE_LOGIN_BEGIN;
			UlM request = this.DV(this.dao, this.connection.h);
			this.De(request, this.connection);

			base.G = UlF.STATE_LOGIN_WAITING;
			Uln helper = new UlX(this.dao, this.connection);
			this.w(helper);

			bool usingWinAuth = this.connection.h;
			if (usingWinAuth)
			{
				this.dap.K(helper);
			}
			this.dao.m(helper);

			if (1 != this.authOption) //not AzureMSI
			{ //preauth to get spn
				base.G = UlF.STATE_LOGIN_PRELOGINREQUEST;
				USe response = this.SendLogin();
				RMS<UFi> tokens = new RMS<UFi>();
                UYa.d(response, tokens, this.connection.k);
				UFj.j(170, tokens);
				// The loop stops at the first UwV token; if none appears, spn and authorizationUrl
				// keep their empty initial values, and those are what get stored.
				foreach (UFi token in tokens)
				{
					if (token is UwV)
					{
						spn = ((UwV) token).S;
						authorizationUrl = ((UwV) token).f;
						break;
					}

					if (token is Uwp)
					{
						Uwp enVar = (Uwp) token;
						// An environment change of type 0x14 carries federated-authentication
						// routing details and is raised as RoutingException.
						if (enVar.K == 0x14)
						{
							UFz prelFedAuth = (UFz) enVar.J;
							throw new RoutingException(prelFedAuth.j, prelFedAuth.b, prelFedAuth.f);
						}
					}
				}

				this.tokenStore.QM("_persist_spn", spn);
				this.tokenStore.QM("OAuthAuthorizationUrl", authorizationUrl);
			}
		}

		//step2 to send the access token
        override internal void Ob()
		{
			// Reloading here picks up a token placed in the store after construction.
			LoadAccessToken();

			if (1 == this.authOption) //AzureMSI
			{
				base.G = UlF.STATE_LOGIN_PROCESSING;
				USe response = this.SendLogin();
				UOn rsp = UYa.t(response, this.connection.k);
				this.q(rsp, this.connection);
			}
			else
			{
				base.G = UlF.STATE_LOGIN_PROCESSING;
				USe response = this.SendAccessToken();
				UOn rsp = UYa.t(response, this.connection.k);
				this.q(rsp, this.connection);
			}

			base.G = UlF.STATE_LOGGEDIN;

			bool usingWinAuth = this.connection.h;
			if (!usingWinAuth)
			{
				this.dao.m(null);
			}
		}

		protected internal override void De(UlM request, UHn connection)
		{
			bool federatedAuthentication = false;
			// When an option id repeats, the last one decides. With no option 6 at all,
			// federatedAuthentication stays false and the login throws.
			foreach (PreloginOption opt in request.R())
			{
				byte[] buffer;
				if (opt.m == 6)
				{
					if (opt.G is byte[] && 0 < (buffer = (byte[])opt.G).Length)
					{
						federatedAuthentication = (1 == buffer[0]);
					}
					else
					{
						federatedAuthentication = false;
					}
				}
				// The first byte of option 0 becomes serverVersion, which SendLogin uses to pick
				// the login version; an empty or non-byte value gives 0.
				if (opt.m == 0)
				{
					int version;
					if (opt.G is byte[] && 0 < (buffer = (byte[])opt.G).Length)
					{
						version = buffer[0];
					}
                    else
                    {
						version = 0;
                    }
					this.serverVersion = version;
				}
			}
			if (!federatedAuthentication)
			{
				throw new tg("FedAuthLOGIN7Impl", "Federated authentication is not supported on server.");
			}
			base.De(request, connection);
		}

		// Builds and sends the prelogin request
		protected internal override UlM DV(UeD dao, bool windowsAuthentication)
		{
			USz request = new USz();
			request.yu(0);
			request.yI(31);
			request.yI(6);
			request.yu(1);
			request.yI(37);
			request.yI(1);
			request.yu(2);
			request.yI(38);
			request.yI(1);
			request.yu(3);
			request.yI(39);
			request.yI(4);
			request.yu(4);
			request.yI(43);
			request.yI(1);
			request.yu(6);
			request.yI(44);
			request.yI(1);
			request.yu(255);
			request.yk(this.m);
			request.yI(this.C);
			request.yu(1);
			request.yu(0);
			request.yk(1);
			request.yu(0);
			request.yu(1);
			// The reply is wrapped in UlM, whose options De walks through R().
			USe response = dao.m(request.ry(), (short)18);
			UlM buffer = new UlM(response);
			return buffer;
		}

		// Builds and sends the login request
		private USe SendLogin()
		{
			byte opt1 = (byte) 0xE0;
			byte opt2 = 0x03;
			byte opt3 = (byte) (Sc.Cf("ReadOnly", this.connection.JJ) ? 0x20 : 0x00);
			byte opt4 = 0x10;
			String hostname = "";
			String appName = this.connection.U;
			String appId = this.connection.i;
			String host = this.connection.U;
			String dbName = this.connection.L;

			int clientVersion = 0x06000000;
			
			byte[] empty = new byte[6];
			
			USz extensions = new USz();
			int extOptionDataLength = 0;
			byte extOption = 0x00;

			// For options 2 and 3, extOption is 0x04|0x01 = 0x05 with data length 2. For option 1,
			// it is 0x02|0x01 = 0x03 with length 5 plus the token size, e.g. 105 for a 100-byte
			// token. Any other authOption leaves the extension block empty.
			switch (this.authOption)
			{
			case 3: //AzurePassword
			case 2: //Azure AD
				extOption |= 0x04;
				extOptionDataLength += 2;
				extOption |= 0x01;
				extensions.yu(0x02);
				extensions.yD(extOptionDataLength);
				extensions.yu(extOption);
				extensions.yu(this.fedAuthLibrary);
				break;
			case 1: //AzureMSI
				extOption |= 0x02;
				extOptionDataLength = extOptionDataLength + 5 + this.accessToken.Length;
				extOption |= 0x01;
				extensions.yu(0x02);
				extensions.yD(extOptionDataLength);
				extensions.yu(extOption);
				extensions.yD(this.accessToken.Length);
				extensions.yr(this.accessToken);
				extensions.yu(0x04);
				extensions.yD(1);
				extensions.yu(0x02);
				extensions.yu(0x05);
				extensions.yD(0);
				break;
			}

			long loginVersion;
			// serverVersion 11 or above selects TDS74, exactly 10 selects TDS73, and anything
			// lower, including 0 when option 0 was absent, selects TDS72.
			bool isTDSSevenFour = (this.serverVersion >= 11);
			if (isTDSSevenFour)
			{
				loginVersion = TDS74;
			}
            else
            {
				bool isTDSSevenThree = (this.serverVersion >= 10);
				if (isTDSSevenThree)
				{
					loginVersion = TDS73;
				}
				else
				{
					loginVersion = TDS72;
				}
			}

			USz buffer = new USz();
			UYa.V(buffer, loginVersion, this.connection.dbd, clientVersion, opt1, opt2, opt3, opt4, hostname,
				  appName, appId, host, dbName, empty, extensions.ry());

			byte[] array = buffer.ry();
			USe result = dao.m(array, (short)16);
			return result;
		}

		// Sends the access token
		protected internal USe SendAccessToken()
		{
			byte[] token = accessToken;
            USz buffer = new USz();
			// Writes the token length plus 4, then the length, then the bytes: a 100-byte token
			// gives 104, 100 and the 100 bytes.
			buffer.yD(token.Length + 4);
			buffer.yD(token.Length);
			buffer.yr(token);

			USe response = dao.m(buffer.ry(), (short)8);
			return response;
		}

		protected internal void LoadAccessToken()
		{
			// The token loaded by the constructor is replaced only when Sc.Cu is false for this
			// entry.
			if (Sc.Cu(tokenStore.Jy("oauthaccesstoken")) == false)
			{
				accessToken = USw.Y(tokenStore.Jy("oauthaccesstoken"), UYH.J);
			}
		}
	}
}

/*
 * Drives a two-step NTLM exchange through a wrapped NtlmAuthenticator. CreateNegotiateMessage
 * builds the negotiate token and sets state to 1. The caller then supplies the server challenge
 * through SetChallengeToken, and CreateAuthenticateMessage builds the authenticate token and
 * returns state to 0. While state is 1, the platform-NTLM switch cannot be changed. Token getters
 * either return raw bytes or, when encodeToken is set, pass them through StringHelper2.G into a
 * shared encodedToken buffer, and named properties expose these switches.
 */
namespace QueryRewriting
{
	internal sealed class NtlmAuthenticator2 : CryptoSettings
	{
		public NtlmAuthenticator2(object traceProvider, object syslogProvider) : base(syslogProvider)
		{
			// The sink is kept only when traceProvider implements IIndexedSink; otherwise it stays
			// null.
			if (traceProvider is IIndexedSink)
			{
				this.sink = (IIndexedSink)traceProvider;
			}
			this.authenticator = new NtlmAuthenticator(false);
			// ClearState runs before the flags are set, so state is 0 and the SetPlatformNtlm call
			// below cannot throw.
			this.ClearState();
			this.encodeToken = true;
			this.decodeToken = true;
			this.usePlatformNtlm = false;
			// This pushes the initial false into the authenticator, so SetDisableSystemSspi
			// matches the usePlatformNtlm field from the start.
			this.SetPlatformNtlm(this.usePlatformNtlm);
		}

		public void SetUserName(string value)
		{
			this.userName.V(value);
		}

		public string GetUserName()
		{
			return this.userName.b();
		}

		public void SetPassword(string value)
		{
			this.password.V(value);
		}

		public string GetPassword()
		{
			return this.password.b();
		}

		/// <summary>
		/// Only level 1 turns the MIC requirement off, and any other value, including 0, turns it
		/// on. GetNtlmVersion reads the same flag, so SetCompatibilityLevel(1) makes it return 1
		/// and SetCompatibilityLevel(2) makes it return 2.
		/// </summary>
		public void SetCompatibilityLevel(int value)
		{
			if (value == 1)
			{
				this.authenticator.SetMicRequired(false);
				return;
			}
			this.authenticator.SetMicRequired(true);
		}

		public int GetNtlmVersion()
		{
			return this.authenticator.IsMicRequired() ? 2 : 1;
		}

		public byte[] GetAuthenticateToken()
		{
			byte[] result;
			if (this.encodeToken)
			{
				// All three token getters share encodedToken, so each call overwrites whatever an
				// earlier getter left there.
				this.encodedToken.S(StringHelper2.G(this.authenticateToken.Y(), false));
				result = this.encodedToken.Y();
			}
			else
			{
				result = this.authenticateToken.Y();
			}
			return result;
		}

		public void SetChallengeToken(byte[] value)
		{
			this.challengeToken.S(value);
			// With decodeToken set, which is the default, the stored challenge gets an extra step
			// before CreateAuthenticateMessage reads it.
			if (this.decodeToken)
			{
				this.challengeToken.J();
			}
		}

		public byte[] GetChallengeToken()
		{
			byte[] result;
			if (this.encodeToken)
			{
				this.encodedToken.S(StringHelper2.G(this.challengeToken.Y(), false));
				result = this.encodedToken.Y();
			}
			else
			{
				result = this.challengeToken.Y();
			}
			return result;
		}

		public byte[] GetNegotiateToken()
		{
			byte[] result;
			if (this.encodeToken)
			{
				this.encodedToken.S(StringHelper2.G(this.negotiateToken.Y(), false));
				result = this.encodedToken.Y();
			}
			else
			{
				result = this.negotiateToken.Y();
			}
			return result;
		}

		public void SetPlatformNtlm(bool value)
		{
			// A change is rejected only mid-exchange, when state is 1. Setting the same value
			// again is always allowed.
			if (this.state != 0 && this.usePlatformNtlm != value)
			{
				throw new PgpException(101, "Component is busy.");
			}
			this.usePlatformNtlm = value;
			this.authenticator.SetDisableSystemSspi(this.usePlatformNtlm);
		}

		public Certificate GetCredentials()
		{
			return this.authenticator.GetChannelBindings();
		}

		/// <summary>
		/// A null value only disables extended protection and does not clear channel bindings set
		/// by an earlier call.
		/// </summary>
		public void SetCredentials(Certificate value)
		{
			if (value != null)
			{
				this.authenticator.SetChannelBindings(value);
				this.authenticator.SetExtendedProtection(true);
				return;
			}
			this.authenticator.SetExtendedProtection(false);
		}

		public void CreateNegotiateMessage()
		{
			// No challenge exists yet, so CryptoSettings.a goes in the slot where the authenticate
			// step passes the challenge bytes.
			this.negotiateToken.S(this.authenticator.GetAuthenticationToken("NTLM", this.userName.b(), "", this.password.b(), "", CryptoSettings.a, null));
			this.state = 1;
		}

		public void CreateAuthenticateMessage()
		{
			if (this.challengeToken.S() <= 0)
			{
				throw new PgpException(103, "ChallengeToken must be specified.");
			}
			// This fails only when both user and password are empty and platform NTLM is off, so
			// either one alone is enough.
			if (this.userName.S() <= 0 && this.password.S() <= 0 && !this.usePlatformNtlm)
			{
				throw new PgpException(102, "User and password must be specified.");
			}
			this.authenticateToken.S(this.authenticator.GetAuthenticationToken("NTLM", this.userName.b(), "", this.password.b(), "", this.challengeToken.Y(), null));
			// Returning to state 0 lets SetPlatformNtlm change the setting again.
			this.state = 0;
		}

		public void Reset()
		{
			this.ClearState();
		}

		protected internal override string GetNamedProperty(ConfigReader vrp)
		{
			string result = "";
			if (vrp.U("UsePlatformNTLMAPI"))
			{
				if (vrp.k())
				{
					result = (this.usePlatformNtlm ? "True" : "False");
				}
				else
				{
					// Turning the platform API on is refused when CryptoSettings.N() is false, but
					// turning it off is always accepted.
					if (!CryptoSettings.N() && vrp.X())
					{
						throw new PgpException(702, "UsePlatformNTLMAPI is not supported on this operating system.");
					}
					this.SetPlatformNtlm(vrp.X());
				}
			}
			else if (vrp.U("Workstation"))
			{
				if (vrp.k())
				{
					result = this.authenticator.GetTargetName();
				}
				else
				{
					this.authenticator.SetTargetName(vrp.J());
				}
			}
			else if (vrp.U("EncodeToken"))
			{
				if (vrp.k())
				{
					result = (this.encodeToken ? "True" : "False");
				}
				else
				{
					this.encodeToken = vrp.X();
				}
			}
			else if (vrp.U("DecodeToken"))
			{
				if (vrp.k())
				{
					result = (this.decodeToken ? "True" : "False");
				}
				else
				{
					this.decodeToken = vrp.X();
				}
			}
			else if (vrp.U(""))
			{
				if (vrp.k())
				{
					result = (this.authenticator.IsNtlmV2Enabled() ? "True" : "False");
				}
				else
				{
					this.authenticator.SetNtlmV2Enabled(vrp.X());
				}
			}
			else if (vrp.U("CurrentNTLMUser"))
			{
				// CurrentNTLMUser is read-only here, so a write is handed to the base class.
				if (vrp.k())
				{
					result = ((this.authenticator == null) ? "" : this.authenticator.GetUserName());
				}
				else
				{
					result = base.GetNamedProperty(vrp);
				}
			}
			else
			{
				result = base.GetNamedProperty(vrp);
			}
			return result;
		}

		/// <summary>
		/// ClearState, used by the constructor and Reset, leaves the encode, decode and platform
		/// flags and the authenticator settings untouched.
		/// </summary>
		private void ClearState()
		{
			this.userName.c();
			this.password.c();
			this.negotiateToken.c();
			this.challengeToken.c();
			this.authenticateToken.c();
			this.encodedToken.c();
			this.state = 0;
		}

		private NtlmAuthenticator authenticator;

		private TextBuilder2 userName = new TextBuilder2();

		private TextBuilder2 password = new TextBuilder2();

		private TextBuilder2 authenticateToken = new TextBuilder2();

		private TextBuilder2 challengeToken = new TextBuilder2();

		private TextBuilder2 negotiateToken = new TextBuilder2();

		private TextBuilder2 encodedToken = new TextBuilder2();

		private bool encodeToken;

		private bool decodeToken;

		private bool usePlatformNtlm;

		private int state;

		private IIndexedSink sink;
	}
}

/*
 * Obtains, decrypts, verifies and reads SAML security tokens over HTTP for a provider connection.
 * A token comes from one of two places. RequestAssertion resolves the STS address, through a user
 * realm lookup when none is set, and posts a WS-Trust request or a signed Kerberos one.
 * SubmitAssertion takes ready XML instead. Both feed ProcessInputToken, which decrypts the token,
 * parses it into claims, conditions and header fields, and checks its signature.
 * RequestBinaryToken chains an STS token into a second request and keeps the result for
 * GetSharePointOnlineCookie, which sends it with IDCRL settings read from the site's response
 * headers. All parsing shares one xmlReader, and every exchange is appended to raw logs exposed as
 * parameters.
 */
using System;
using System.Linq;

namespace QueryRewriting
{
	/// <summary>
	/// Holds the request settings and the fields filled from the last parsed assertion. Each
	/// ProcessInputToken call overwrites the parsed fields, so values read from it describe only
	/// the latest token.
	/// </summary>
	internal sealed class SamlTokenRequest : IProviderConnection, IFileOperator
	{

		/// <summary>
		/// Minutes added to the current time for the expiry stamp of every outgoing request. With
		/// the default 5, a request built now expires five minutes later.
		/// </summary>
		private int validityMinutes = 5;

		private string applicationUrn = "";

		/// <summary>
		/// Raw token text exactly as last passed to ProcessInputToken, before any decryption.
		/// </summary>
		private string inputToken = "";

		private string assertionId = "";

		private string issueInstant = "";

		private string issuer = "";

		private string notBefore = "";

		private string notOnOrAfter = "";

		private string nameIdentifier = "";

		/// <summary>
		/// ParseAssertion sets this to 0 when the assertion namespace is the SAML 1.0 one and to 1
		/// for SAML 2.0. Outgoing requests and the signature check also read it, so a value set
		/// through SetSamlVersion is replaced by the next parsed token.
		/// </summary>
		private int samlVersion = 0;

		/// <summary>
		/// Picks the defaults in SetServiceMode and the applies-to mapping in ResolveAppliesTo. It
		/// also decides whether ResolveStsAuthUrl may do a realm lookup; modes 2 and 3 never do.
		/// </summary>
		private int serviceMode;

		private string assertionVersion;

		/// <summary>
		/// Rebuilt for every parsed assertion; holds SamlClaim entries in the order they are read.
		/// </summary>
		private ObjectList2 claims;

		private Certificate encryptionKey;

		/// <summary>
		/// Filled by ReadConditions and read back through the AssertionAudienceCount and
		/// AssertionAudienceValue parameters.
		/// </summary>
		private StringList3 audiences = new StringList3();

		private string tokenEndpoint = "";

		private string appliesTo = "";

		private string stsAuthUrl = "";

		private string userRealmEndpoint = "";

		/// <summary>
		/// Either a certificate given through SetSecurityToken or one taken from a verified
		/// assertion. securityTokenFromAssertion records which, so a new token discards only the
		/// second kind.
		/// </summary>
		private Certificate securityToken;

		private bool securityTokenFromAssertion;

		/// <summary>
		/// Assertion XML after decryption, or the input itself when it holds no encrypted data.
		/// ParseAssertion and VerifyAssertionSignature both read it.
		/// </summary>
		private string assertionXml = "";

		private string binarySecurityToken = "";

		/// <summary>
		/// Shared reader used for all assertion parsing. Its current selection is also what the
		/// public XPath helpers at the end of the class report on.
		/// </summary>
		private DavXmlReader xmlReader;

		private IStringWriter stringWriter;

		/// <summary>
		/// Claim type whose first value becomes the name identifier of a SAML 1 assertion while
		/// none has been found.
		/// </summary>
		private string nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";

		/// <summary>
		/// Only chooses what GetEffectiveAssertion returns; decryption itself runs for every token.
		/// </summary>
		private bool decryptAssertion = false;

		/// <summary>
		/// Root path of the assertion in the parsed document. Changing it from "/Assertion" also
		/// makes the signature check canonicalize that element first.
		/// </summary>
		private string assertionXPath = "/Assertion";

		private string encryptedAssertionXPath = "/EncryptedAssertion";

		/// <summary>
		/// When set, the realm lookup sends a placeholder login at this domain instead of the
		/// user's own login.
		/// </summary>
		private string ssoDomain;

		/// <summary>
		/// The four IDCRL fields are filled from the site's authentication headers by
		/// ReadIdcrlParameters and cleared before each read. ObtainBinaryToken and
		/// GetSharePointOnlineCookie consume them.
		/// </summary>
		private string idcrlType = "";

		private string idcrlEndpoint = "";

		private string idcrlRootDomain = "";

		private string idcrlPolicy = "";

		/// <summary>
		/// Collect every request and response since the last ResetRequestLog, separated by lines of
		/// equals signs. They are read through the RawRequest and RawResponse parameters.
		/// </summary>
		private HeaderWriter rawRequest;

		private HeaderWriter rawResponse;

		public SamlTokenRequest(object writer, object context) : base(writer, context)
		{
			// The reader is created once and reused for every token; DecryptIfEncrypted and
			// ParseAssertion prepare it again before loading each document.
			this.xmlReader = new DavXmlReader(this, context);
			this.xmlReader.qm(true);
			// The writer must implement IStringWriter, otherwise this cast throws and construction
			// fails.
			this.stringWriter = (IStringWriter)writer;
			this.claims = new ObjectList2();
			this.samlVersion = 0;
			NQ(true);
		}

		public string GetApplicationUrn()
		{
			string result = this.applicationUrn;
			return result;
		}

		public void SetApplicationUrn(string value)
		{
			this.applicationUrn = value;
		}

		/// <summary>
		/// Returns the decrypted assertion only when decryptAssertion is on. Otherwise it returns
		/// the token exactly as supplied, even if that token was encrypted.
		/// </summary>
		public string GetEffectiveAssertion()
		{
			string result;
			bool flag = this.decryptAssertion;
			if (flag)
			{
				result = this.assertionXml;
			}
			else
			{
				result = this.inputToken;
			}
			return result;
		}

		/// <summary>
		/// The three steps must run in this order. DecryptIfEncrypted sets assertionXml,
		/// ParseAssertion reads it and sets samlVersion and the issuer, and
		/// VerifyAssertionSignature uses all of these. A failure in any step throws and leaves the
		/// fields filled by earlier steps in place.
		/// </summary>
		public void ProcessInputToken(string value)
		{
			this.inputToken = value;
			// A certificate taken from the previous assertion must not check a new one, so it is
			// dropped; one set through SetSecurityToken is kept.
			if (this.securityTokenFromAssertion)
			{
				this.securityToken = null;
				this.securityTokenFromAssertion = false;
			}
			this.DecryptIfEncrypted();
			this.ParseAssertion();
			this.VerifyAssertionSignature();
		}

		public string GetAssertionId()
		{
			string result = this.assertionId;
			return result;
		}

		public void SetAssertionId(string value)
		{
			this.assertionId = value;
		}

		public string GetIssueInstant()
		{
			string result = this.issueInstant;
			return result;
		}

		public void SetIssueInstant(string value)
		{
			this.issueInstant = value;
		}

		public string GetIssuer()
		{
			string result = this.issuer;
			return result;
		}

		public void SetIssuer(string value)
		{
			this.issuer = value;
		}

		public string GetNotBefore()
		{
			string result = this.notBefore;
			return result;
		}

		public void SetNotBefore(string value)
		{
			this.notBefore = value;
		}

		public string GetNotOnOrAfter()
		{
			string result = this.notOnOrAfter;
			return result;
		}

		public void SetNotOnOrAfter(string value)
		{
			this.notOnOrAfter = value;
		}

		public string GetNameIdentifier()
		{
			string result = this.nameIdentifier;
			return result;
		}

		public int GetSamlVersion()
		{
			int result = this.samlVersion;
			return result;
		}

		public void SetSamlVersion(int value)
		{
			this.samlVersion = value;
		}

		public int GetServiceMode()
		{
			int result = this.serviceMode;
			return result;
		}

		/// <summary>
		/// Modes 0 and 1 install the same hard-coded realm lookup, token endpoint and applies-to
		/// values, and any other mode clears all three. Because this overwrites them, custom
		/// endpoints must be set after the mode, not before.
		/// </summary>
		public void SetServiceMode(int value)
		{
			this.serviceMode = value;
			switch (this.serviceMode)
			{
				case 1:
					this.SetUserRealmEndpoint("https://login.microsoftonline.com/GetUserRealm.srf");
					this.SetTokenEndpoint("https://login.microsoftonline.com/RST2.srf");
					this.SetAppliesTo("urn:federation:MicrosoftOnline");
					break;
				case 0:
					this.SetUserRealmEndpoint("https://login.microsoftonline.com/GetUserRealm.srf");
					this.SetTokenEndpoint("https://login.microsoftonline.com/RST2.srf");
					this.SetAppliesTo("urn:federation:MicrosoftOnline");
					break;
				default:
					this.SetUserRealmEndpoint("");
					this.SetTokenEndpoint("");
					this.SetAppliesTo("");
					break;
			}
		}

		public ObjectList2 GetClaims()
		{
			ObjectList2 result = this.claims;
			return result;
		}

		public Certificate GetEncryptionKey()
		{
			Certificate result = this.encryptionKey;
			return result;
		}

		public void SetEncryptionKey(Certificate value)
		{
			this.encryptionKey = value;
		}

		public string GetTokenEndpoint()
		{
			string result = this.tokenEndpoint;
			return result;
		}

		public void SetTokenEndpoint(string value)
		{
			this.tokenEndpoint = value;
		}

		public string GetAppliesTo()
		{
			string result = this.appliesTo;
			return result;
		}

		public void SetAppliesTo(string value)
		{
			this.appliesTo = value;
		}

		public string GetStsAuthUrl()
		{
			string result = this.stsAuthUrl;
			return result;
		}

		public void SetStsAuthUrl(string value)
		{
			this.stsAuthUrl = value;
		}

		public Certificate GetSecurityToken()
		{
			Certificate result = this.securityToken;
			return result;
		}

		public void SetSecurityToken(Certificate value)
		{
			// Marks the certificate as caller-supplied, so ProcessInputToken keeps it and
			// VerifyAssertionSignature does not replace it.
			this.securityToken = value;
			this.securityTokenFromAssertion = false;
		}

		public string GetUserRealmEndpoint()
		{
			string result = this.userRealmEndpoint;
			return result;
		}

		public void SetUserRealmEndpoint(string value)
		{
			this.userRealmEndpoint = value;
		}

		/// <summary>
		/// Starts a fresh raw log, resolves the STS address and posts a token request, then
		/// processes the returned token as SubmitAssertion does. The scope is the applies-to value,
		/// or the application URN when StringHelper2.Ha holds for applies-to. An STS address
		/// containing "kerberosmixed" switches to the signed Kerberos request. Any other address
		/// gets a request with the Bf and Be values in the user and password positions, as in
		/// ObtainBinaryToken.
		/// </summary>
		public void RequestAssertion()
		{
			this.ResetRequestLog();
			string stsUrl = this.ResolveStsAuthUrl();
			bool flag = StringHelper2.Ha(stsUrl);
			if (flag)
			{
				// Raised when StringHelper2.Ha holds for the resolved address; a failed realm
				// lookup also lands here, since it returns "".
				throw new PgpException(603, "Cannot obtain assertion: LocalSTS must be specified.");
			}
			string scope = this.GetAppliesTo();
			flag = StringHelper2.Ha(scope);
			if (flag)
			{
				scope = this.GetApplicationUrn();
			}
			flag = stsUrl.Contains("kerberosmixed");
			if (flag)
			{
				this.RequestKerberosAssertion(scope, stsUrl);
			}
			else
			{
				string request = RequestBuilder2.R(this.GetValidityTimestamps(), this.Bf(), this.Be(), scope, stsUrl, this.GetSamlVersion());
				string response = this.PostRequest(stsUrl, request, "");
				string token = this.ExtractRequestedToken(response);
				this.ProcessInputToken(token);
			}
		}

		/// <summary>
		/// Unlike RequestAssertion, this does not reject a missing STS address; ObtainBinaryToken
		/// then builds the first token locally. The result replaces the stored binary token, which
		/// GetSharePointOnlineCookie later sends.
		/// </summary>
		public void RequestBinaryToken()
		{
			this.ResetRequestLog();
			string stsUrl = this.ResolveStsAuthUrl();
			string scope = this.GetAppliesTo();
			bool flag = StringHelper2.Ha(scope);
			if (flag)
			{
				scope = this.GetApplicationUrn();
			}
			string endpoint = this.GetTokenEndpoint();
			string siteUrn = this.ResolveAppliesTo();
			string token = this.ObtainBinaryToken(this.Bf(), this.Be(), endpoint, stsUrl, siteUrn, scope);
			this.SetBinarySecurityToken(token);
		}

		public void SubmitAssertion(string value)
		{
			this.ProcessInputToken(value);
		}

		public string GetAssertionXml()
		{
			string result = this.assertionXml;
			return result;
		}

		/// <summary>
		/// Handles this class's named settings and passes every other name to the base class. When
		/// k() holds, the current value comes back as text; DecryptIfEncrypted's flag, for example,
		/// gives "True" or "False" through string.Concat. Otherwise a writable name stores the
		/// value from X() or m() and the method returns "". RawRequest, RawResponse and the four
		/// IDCRL names are read-only and ignore a write.
		/// </summary>
		protected internal override string GetParameter(ConfigReader parameter)
		{
			string result;
			bool flag = parameter.U("DecryptAssertion");
			if (flag)
			{
				flag = parameter.k();
				if (flag)
				{
					result = string.Concat(this.decryptAssertion);
					return result;
				}
				this.decryptAssertion = parameter.X();
			}
			else
			{
				flag = parameter.U("RawRequest");
				if (flag)
				{
					flag = parameter.k();
					if (flag)
					{
						result = (this.rawRequest?.W() ?? "");
						return result;
					}
				}
				else
				{
					flag = parameter.U("RawResponse");
					if (flag)
					{
						flag = parameter.k();
						if (flag)
						{
							result = (this.rawResponse?.W() ?? "");
							return result;
						}
					}
					else
					{
						flag = parameter.U("UserRealm");
						if (flag)
						{
							flag = parameter.k();
							if (flag)
							{
								result = (this.GetUserRealmEndpoint() ?? "");
								return result;
							}
							this.SetUserRealmEndpoint(parameter.m());
						}
						else
						{
							flag = parameter.U("SSODomain");
							if (flag)
							{
								flag = parameter.k();
								if (flag)
								{
									result = this.ssoDomain;
									return result;
								}
								this.ssoDomain = parameter.m();
							}
							else
							{
								flag = parameter.U("IDCRL_Type");
								if (flag)
								{
									flag = parameter.k();
									if (flag)
									{
										result = (this.idcrlType ?? "");
										return result;
									}
								}
								else
								{
									flag = parameter.U("IDCRL_EndPoint");
									if (flag)
									{
										flag = parameter.k();
										if (flag)
										{
											result = (this.idcrlEndpoint ?? "");
											return result;
										}
									}
									else
									{
										flag = parameter.U("IDCRL_RootDomain");
										if (flag)
										{
											flag = parameter.k();
											if (flag)
											{
												result = (this.idcrlRootDomain ?? "");
												return result;
											}
										}
										else
										{
											flag = parameter.U("IDCRL_Policy");
											if (flag)
											{
												flag = parameter.k();
												if (flag)
												{
													result = (this.idcrlPolicy ?? "");
													return result;
												}
											}
											else
											{
												// This entry ignores k() and performs the cookie
												// request on every access.
												flag = parameter.U("SPOnlineCookie");
												if (flag)
												{
													result = this.GetSharePointOnlineCookie();
													return result;
												}
												flag = parameter.U("AssertionXPath");
												if (flag)
												{
													flag = parameter.k();
													if (flag)
													{
														result = this.assertionXPath;
														return result;
													}
													this.assertionXPath = parameter.m();
												}
												else
												{
													flag = parameter.U("EncryptedAssertionXPath");
													if (flag)
													{
														flag = parameter.k();
														if (flag)
														{
															result = this.encryptedAssertionXPath;
															return result;
														}
														this.encryptedAssertionXPath = parameter.m();
													}
													else
													{
														// The two audience names are answered here only on a
														// read; a write falls through to the base class.
														flag = (parameter.U("AssertionAudienceCount") && parameter.k());
														if (flag)
														{
															result = string.Concat(this.audiences.X());
															return result;
														}
														flag = (parameter.U("AssertionAudienceValue") && parameter.k());
														if (flag)
														{
															result = this.audiences.c(parameter.S());
															return result;
														}
														result = base.GetParameter(parameter);
														return result;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			result = "";
			return result;
		}

		public string GetBinarySecurityToken()
		{
			string result = this.binarySecurityToken;
			return result;
		}

		public void SetBinarySecurityToken(string value)
		{
			this.binarySecurityToken = value;
		}

		/// <summary>
		/// Both stamps are UTC with whole seconds and a literal Z, and the second lies
		/// validityMinutes after the first.
		/// </summary>
		private string[] GetValidityTimestamps()
		{
			string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
			DateTimeValue created = new DateTimeValue();
			DateTimeValue expires = new DateTimeValue().AddMinutes(this.validityMinutes);
			return new string[]
			{
				created.FormatUtc(format),
				expires.FormatUtc(format)
			};
		}

		/// <summary>
		/// Two-step token exchange. Step one gets a token from RequestBuilder2.Y with user,
		/// password and a new id when StringHelper2.Ha holds for stsUrl, and from an STS request
		/// otherwise. Step two runs only when neither endpoint nor that token passes Ha. It reads
		/// the site's IDCRL settings and posts the token to the endpoint, with the root domain
		/// falling back to siteUrn and the policy to "MBI". The result is extracted from whichever
		/// response was posted last.
		/// </summary>
		private string ObtainBinaryToken(string user, string password, string endpoint, string stsUrl, string siteUrn, string scope)
		{
			string[] timestamps = this.GetValidityTimestamps();
			string token = "";
			string response = "";
			bool flag = StringHelper2.Ha(stsUrl);
			string request;
			if (flag)
			{
				token = RequestBuilder2.Y(user, password, SamlTokenRequest.NewUniqueId());
			}
			else
			{
				request = RequestBuilder2.R(timestamps, user, password, scope, stsUrl, this.GetSamlVersion());
				response = this.PostRequest(stsUrl, request, "");
				token = this.ExtractRequestedToken(response);
			}
			flag = (StringHelper2.Ha(endpoint) || StringHelper2.Ha(token));
			if (!flag)
			{
				// Must run before the request below, because it refreshes the idcrlRootDomain and
				// idcrlPolicy used to build it.
				this.ReadIdcrlParameters(siteUrn);
				request = RequestBuilder2.p(timestamps, token, SamlTokenRequest.NewUniqueId(), StringHelper2.Ha(this.idcrlRootDomain) ? siteUrn : this.idcrlRootDomain, endpoint, StringHelper2.Ha(this.idcrlPolicy) ? "MBI" : this.idcrlPolicy);
				response = this.PostRequest(endpoint, request, "");
			}
			string result = this.ExtractRequestedToken(response);
			return result;
		}

		/// <summary>
		/// Sends a request to the site with headers asking for IDCRL, then reads authentication
		/// parameters from the response headers into the four idcrl fields. Any failure outside the
		/// tolerated request is rethrown as a PgpException that carries only the original message.
		/// </summary>
		private void ReadIdcrlParameters(string siteUrl)
		{
			try
			{
				((CryptoSettings)this).NA(CryptoSettings.a);
				((CryptoSettings)this).Ri(1);
				((CryptoSettings)this).G("utf-8");
				this.dnu("X-FORMS_BASED_AUTH_ACCEPTED:f\r\nX-IDCRL_ACCEPTED:t");
				// An exception from this request is swallowed, so the headers it produced can
				// still be read; the exchange is logged either way.
				try
				{
					this.t(siteUrl);
				}
				catch (Exception)
				{
				}
				finally
				{
					this.LogRequest();
					this.LogResponse();
				}
				string headers = this.IY();
				// The dedicated header is searched first; WWW-Authenticate is used only when the
				// first yields no value.
				string[] headerNames = new string[]
				{
					"X-IDCRL_AUTH_PARAMS_V1",
					"WWW-Authenticate"
				};
				string authParams = "";
				for (int i = 0; i < headerNames.Length; i++)
				{
					string headerName = headerNames[i];
					int num = headers.IndexOf(headerName, StringComparison.Ordinal);
					bool flag = -1 < num;
					if (flag)
					{
						// Skips the header name and the one character after it. In
						// "X-IDCRL_AUTH_PARAMS_V1: a=1" the value thus starts at " a=1", and Trim
						// later drops the space. The value ends at the next carriage return, or at
						// the next line feed when there is none. A header whose end does not lie
						// after its start is passed over.
						num += headerName.Length + 1;
						int end = headers.IndexOf("\r", num, StringComparison.Ordinal);
						bool flag2 = 0 > end;
						if (flag2)
						{
							end = headers.IndexOf("\n", num, StringComparison.Ordinal);
						}
						bool flag3 = end > num;
						if (flag3)
						{
							authParams = StringHelper2.Cg(headers, num, end).Trim();
							break;
						}
					}
				}
				// Cleared before parsing so that values from an earlier site never survive when
				// the new response lacks them.
				this.idcrlType = "";
				this.idcrlEndpoint = "";
				this.idcrlRootDomain = "";
				this.idcrlPolicy = "";
				bool flag4 = !StringHelper2.Ha(authParams);
				if (flag4)
				{
					string[] pairs = StringHelper2.I(authParams, ",", true, false);
					for (int i = 0; i < pairs.Length; i++)
					{
						string[] parts = StringHelper2.I(pairs[i], "=", true, false);
						bool flag5 = 2 != parts.Length;
						if (!flag5)
						{
							string key = parts[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
							string rawValue = parts[1];
							char[] chars = new char[]
							{
								' ',
								'"'
							};
							string value = StringHelper2.Ge(rawValue, chars);
							bool flag = key.Equals("IDCRL TYPE");
							if (flag)
							{
								this.idcrlType = value;
							}
							else
							{
								flag = key.Equals("ENDPOINT");
								if (flag)
								{
									this.idcrlEndpoint = value;
								}
								else
								{
									flag = key.Equals("ROOTDOMAIN");
									if (flag)
									{
										this.idcrlRootDomain = value;
									}
									else
									{
										flag = key.Equals("POLICY");
										if (flag)
										{
											this.idcrlPolicy = value;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new PgpException(ex.Message);
			}
		}

		/// <summary>
		/// Sends the stored binary token to the site's IDCRL endpoint. It returns RS(0) as text
		/// when IU() is above zero, else "". It relies on RequestBinaryToken having run first, both
		/// for the token and for the idcrl fields. Without them, the endpoint
		/// "/_vti_bin/idcrl.svc/" and the scheme "BPOSIDCRL" are used.
		/// </summary>
		private string GetSharePointOnlineCookie()
		{
			string result = "";
			string siteUrl = this.GetApplicationUrn();
			bool flag = StringHelper2.Ha(siteUrl);
			if (flag)
			{
				// Thrown before any network traffic when StringHelper2.Ha holds for the
				// application URN.
				throw new PgpException(602, "Application URN must be set.");
			}
			string endpoint = this.idcrlEndpoint;
			flag = StringHelper2.Ha(endpoint);
			if (flag)
			{
				endpoint = "/_vti_bin/idcrl.svc/";
			}
			string token = this.GetBinarySecurityToken();
			// For a token still starting with its BinarySecurityToken element, the position after
			// the first '>' and the position of the last "</" are passed to StringHelper2.Cg.
			flag = token.StartsWith("<wsse:BinarySecurityToken", StringComparison.Ordinal);
			if (flag)
			{
				int num = token.IndexOf('>') + 1;
				token = StringHelper2.Cg(token, num, token.LastIndexOf("</", StringComparison.Ordinal));
			}
			((CryptoSettings)this).NA(CryptoSettings.a);
			((CryptoSettings)this).Ri(1);
			((CryptoSettings)this).G("utf-8");
			string scheme = this.idcrlType;
			flag = StringHelper2.Ha(scheme);
			if (flag)
			{
				scheme = "BPOSIDCRL";
			}
			// The header value is the scheme, one space, then the token.
			this.dny(scheme + " " + token);
			this.dnu("");
			try
			{
				this.t(siteUrl + endpoint);
				flag = (this.IU() > 0);
				if (flag)
				{
					result = this.RS(0).ToString();
				}
			}
			finally
			{
				this.LogRequest();
				this.LogResponse();
			}
			return result;
		}

		private string ResolveAppliesTo()
		{
			int num = this.GetServiceMode();
			string result;
			if (num != 0)
			{
				if (num != 1)
				{
					result = this.GetApplicationUrn();
				}
				else
				{
					string url = this.GetApplicationUrn().ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
					bool flag = url.StartsWith("urn:", StringComparison.Ordinal);
					if (flag)
					{
						result = this.GetApplicationUrn();
					}
					else
					{
						flag = (0 <= url.IndexOf("crm.dynamics.com", StringComparison.Ordinal));
						if (flag)
						{
							result = "urn:crmna:dynamics.com";
						}
						else
						{
							flag = (0 <= url.IndexOf("crm4.dynamics.com", StringComparison.Ordinal));
							if (flag)
							{
								result = "urn:crmemea:dynamics.com";
							}
							else
							{
								flag = (0 <= url.IndexOf("crm5.dynamics.com", StringComparison.Ordinal));
								if (!flag)
								{
									throw new PgpException("Could not get urn address by Dynamics CRM url.");
								}
								result = "urn:crmapac:dynamics.com";
							}
						}
					}
				}
			}
			else
			{
				result = this.GetApplicationUrn();
			}
			return result;
		}

		/// <summary>
		/// Returns the configured STS URL as is unless StringHelper2.Ha holds for it and the mode
		/// is neither 2 nor 3. In that case it posts a form login to the user realm endpoint and
		/// reads /RealmInfo/STSAuthURL from the reply. Any failure in reading the reply gives "",
		/// which RequestAssertion turns into error 603.
		/// </summary>
		private string ResolveStsAuthUrl()
		{
			bool flag = StringHelper2.Ha(this.GetStsAuthUrl()) && this.GetServiceMode() != 3 && this.GetServiceMode() != 2;
			string result;
			if (!flag)
			{
				result = this.GetStsAuthUrl();
			}
			else
			{
				string realmEndpoint = this.GetUserRealmEndpoint();
				// The login sent is the Bf value, or "dummy@" plus ssoDomain when StringHelper2.Ha
				// does not hold for the domain.
				string login = StringHelper2.Ha(this.ssoDomain) ? this.Bf() : ("dummy@" + this.ssoDomain);
				string response = this.PostRequest(realmEndpoint, "login=" + login + "&xml=1", "application/x-www-form-urlencoded");
				try
				{
					DavXmlReader parser = new DavXmlReader(null, ((CryptoSettings)this).W());
					parser.qm(true);
					parser.duf(response);
					parser.qR("/RealmInfo/STSAuthURL");
					result = parser.nW();
				}
				catch (Exception)
				{
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Posts body to url with UTF-8 and returns the IK() content passed through aH. The content
		/// type is "application/soap+xml" when StringHelper2.Ha holds for contentType. Logging sits
		/// in the finally block, so failed exchanges reach the raw logs too. Any exception is
		/// rethrown as a PgpException carrying only its message.
		/// </summary>
		private string PostRequest(string url, string body, string contentType)
		{
			string result = "";
			try
			{
				((CryptoSettings)this).Ri(1);
				((CryptoSettings)this).NA(StringHelper2.aY(body));
				((CryptoSettings)this).G("utf-8");
				bool flag = StringHelper2.Ha(contentType);
				if (flag)
				{
					this.dnn("application/soap+xml");
				}
				else
				{
					this.dnn(contentType);
				}
				try
				{
					((IProviderConnection)this).b(url);
					result = StringHelper2.aH(this.IK());
				}
				finally
				{
					this.LogRequest();
					this.LogResponse();
				}
			}
			catch (Exception ex)
			{
				throw new PgpException(ex.Message);
			}
			string result2 = result;
			return result2;
		}

		/// <summary>
		/// Reads RequestedSecurityToken from a WS-Trust response. It tries the path inside
		/// RequestSecurityTokenResponseCollection first, then the bare
		/// RequestSecurityTokenResponse. If neither works, the error text comes from a SOAP Fault
		/// when one exists, else from the whole Body, and PgpException 604 is thrown with it.
		/// </summary>
		private string ExtractRequestedToken(string response)
		{
			DavXmlReader parser = new DavXmlReader(null, ((CryptoSettings)this).W());
			string result;
			try
			{
				parser.qm(true);
				parser.duf(response);
				bool flag = parser.TA("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken");
				if (flag)
				{
					result = parser.YO();
					return result;
				}
				parser.qR("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken");
				result = parser.YO();
			}
			catch (Exception ex)
			{
				string text = ex.Message;
				try
				{
					// Within a Fault, the Reason text replaces the fault XML, and any internal
					// error text is appended after a colon. A reason "A" with internal error "B"
					// thus gives "A:B". Errors while building this text are ignored, so some
					// message is always reported.
					bool flag = parser.qh("/Envelope/Body/Fault");
					if (flag)
					{
						parser.qR("/Envelope/Body/Fault");
						text = parser.YJ();
						flag = parser.qh("/Envelope/Body/Fault/Reason/Text");
						if (flag)
						{
							parser.qR("/Envelope/Body/Fault/Reason/Text");
							text = parser.nW();
						}
						flag = parser.qh("/Envelope/Body/Fault/Detail/error/internalerror/Text");
						if (flag)
						{
							parser.qR("/Envelope/Body/Fault/Detail/error/internalerror/Text");
							text = text + ":" + parser.nW();
						}
					}
					else
					{
						flag = parser.qh("/Envelope/Body");
						if (flag)
						{
							parser.qR("/Envelope/Body");
							text = parser.YJ();
						}
					}
				}
				catch (Exception)
				{
				}
				throw new PgpException(604, text);
			}
			return result;
		}

		private static string NewUniqueId()
		{
			string result = StringHelper2.S();
			return result;
		}

		/// <summary>
		/// Resets the shared reader and loads the raw input into it. When EncryptedData exists
		/// under encryptedAssertionXPath, that element is decrypted with the key from
		/// SetEncryptionKey and the result becomes assertionXml. Otherwise the input is copied
		/// unchanged. The reader still holds the input document afterwards, which is why
		/// ParseAssertion reloads it.
		/// </summary>
		private void DecryptIfEncrypted()
		{
			this.xmlReader.dnv();
			this.xmlReader.qm(true);
			this.xmlReader.duf(this.inputToken);
			bool flag = this.xmlReader.qh(this.encryptedAssertionXPath + "/EncryptedData");
			if (flag)
			{
				this.xmlReader.qR(this.encryptedAssertionXPath + "/EncryptedData");
				XmlDecryptor decryptor = new XmlDecryptor(null, ((CryptoSettings)this).W());
				decryptor.SetKeyResolver(this.GetEncryptionKey());
				decryptor.F(this.xmlReader.YJ());
				decryptor.DecryptXml();
				this.assertionXml = decryptor.I();
			}
			else
			{
				this.assertionXml = this.inputToken;
			}
		}

		/// <summary>
		/// Checks the assertion signature with a ReferenceIdAssigner built for the current
		/// samlVersion that uses this object for key information. With a non-default
		/// assertionXPath, the document is first canonicalized over that path with exclusive
		/// canonicalization with comments, and the original element text is kept for a retry. The
		/// certificate found is stored only when none is set, and it is then marked as taken from
		/// the assertion.
		/// </summary>
		private void VerifyAssertionSignature()
		{
			ReferenceIdAssigner assigner = new ReferenceIdAssigner(null, ((CryptoSettings)this).W(), this.samlVersion);
			assigner.SetKeyInfoProvider(this);
			string assertion = this.GetAssertionXml();
			string original = assertion;
			bool flag = !this.assertionXPath.Equals("/Assertion");
			if (flag)
			{
				DavXmlReader parser = new DavXmlReader(null, new object());
				parser.qm(true);
				parser.due(assertion);
				parser.qR(this.assertionXPath);
				original = parser.YJ();
				assertion = SamlTokenRequest.CanonicalizeXml(assertion, this.assertionXPath, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments", "", true, false, true);
			}
			((XmlParser)assigner).F(assertion);
			try
			{
				assigner.c();
				flag = (this.securityToken == null);
				if (flag)
				{
					this.securityToken = assigner.F();
					this.securityTokenFromAssertion = true;
				}
			}
			catch (PgpException ex)
			{
				// The retry with the original text happens only when D() gives 603 and
				// StringHelper2.GM does not hold for the two texts. Any other error is rethrown,
				// and a failure of the retry itself propagates.
				flag = (ex.D() != 603 || StringHelper2.GM(assertion, original));
				if (!flag)
				{
					((XmlParser)assigner).F(original);
					assigner.c();
					flag = (this.securityToken == null);
					if (flag)
					{
						this.securityToken = assigner.F();
						this.securityTokenFromAssertion = true;
					}
				}
				else
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// Runs a CanonicalWriter over xml, restricted to xpath, with the given algorithm and
		/// inclusive prefix list. The booleans reach the writer in the order withComments,
		/// includeAncestors, exclusive, and VerifyAssertionSignature passes true, false, true.
		/// </summary>
		public static string CanonicalizeXml(string xml, string xpath, string algorithm, string inclusivePrefixes, bool withComments, bool includeAncestors, bool exclusive)
		{
			CanonicalWriter writer = new CanonicalWriter();
			TextBuilder2 buffer = new TextBuilder2();
			writer.N(algorithm, buffer);
			writer.b(buffer.b(), xpath, withComments, includeAncestors, inclusivePrefixes, exclusive);
			writer.N(xml, true);
			string result = writer.m();
			return result;
		}

		/// <summary>
		/// Loads assertionXml into the shared reader and refills every parsed field. Claims, name
		/// identifier and validity bounds are reset first so nothing from an earlier token
		/// survives. The header is read before the other parts because every claim records the
		/// issuer.
		/// </summary>
		private void ParseAssertion()
		{
			this.xmlReader.dnv();
			this.xmlReader.qm(true);
			this.xmlReader.duf(this.assertionXml);
			this.claims = new ObjectList2();
			this.nameIdentifier = "";
			this.notBefore = "";
			this.notOnOrAfter = "";
			bool flag = !this.xmlReader.qh(this.assertionXPath);
			if (flag)
			{
				// Error 606 names the missing path; error 601 is raised below for any namespace
				// other than the two SAML assertion namespaces.
				throw new PgpException(606, "Cannot find xpath: " + this.assertionXPath);
			}
			this.xmlReader.qR(this.assertionXPath);
			string namespaceUri = this.GetNamespaceUri();
			flag = namespaceUri.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
			if (flag)
			{
				this.samlVersion = 0;
			}
			else
			{
				flag = namespaceUri.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
				if (!flag)
				{
					throw new PgpException(601, "Unsupported saml version:" + namespaceUri);
				}
				this.samlVersion = 1;
			}
			this.ReadAssertionHeader();
			flag = (this.samlVersion == 1);
			if (flag)
			{
				this.ReadSaml2Subject();
			}
			this.ReadConditions();
			this.ReadAdvice();
			this.ReadStatements();
		}

		/// <summary>
		/// SAML 2 only: turns Subject/NameID into a name identifier claim. Its Format,
		/// NameQualifier, SPNameQualifier and SPProvidedId attributes become claim properties. Any
		/// exception, such as a missing Subject, is swallowed and simply leaves no claim.
		/// </summary>
		private void ReadSaml2Subject()
		{
			try
			{
				this.xmlReader.qR(this.assertionXPath + "/Subject/NameID");
				string nameId = this.xmlReader.nW();
				this.nameIdentifier = nameId;
				bool flag = !StringHelper2.Ha(nameId);
				if (flag)
				{
					SamlClaim claim = new SamlClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", nameId, "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer());
					// These attributes are read from the reader's current node, which is NameID
					// after the selection above.
					string format = this.GetCurrentAttribute("Format");
					flag = !StringHelper2.Ha(format);
					if (flag)
					{
						claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", format);
					}
					string nameQualifier = this.GetCurrentAttribute("NameQualifier");
					flag = !StringHelper2.Ha(nameQualifier);
					if (flag)
					{
						claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/namequalifier", nameQualifier);
					}
					string spNameQualifier = this.GetCurrentAttribute("SPNameQualifier");
					flag = !StringHelper2.Ha(spNameQualifier);
					if (flag)
					{
						claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/spnamequalifier", spNameQualifier);
					}
					string spProvidedId = this.GetCurrentAttribute("SPProvidedId");
					flag = !StringHelper2.Ha(spProvidedId);
					if (flag)
					{
						claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/spprovidedid", spProvidedId);
					}
					this.claims.Add(claim);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Linear search that returns the first claim whose U() equals claimType, or null when none
		/// does.
		/// </summary>
		private SamlClaim FindClaim(string claimType)
		{
			for (int i = 0; i < this.claims.Count; i++)
			{
				SamlClaim result = (SamlClaim)this.claims[i];
				bool flag = result.U().Equals(claimType);
				if (flag)
				{
					result = (SamlClaim)this.claims[i];
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Each SAML 1 statement may carry its own Subject. The claim is added only while no name
		/// identifier claim exists, so the first statement with a usable NameIdentifier wins.
		/// Format and NameQualifier are read from the Subject element. Unlike SAML 2,
		/// nameIdentifier is not set here; ReadAttributeStatement fills it from nameClaimType.
		/// </summary>
		private void AddSaml1Subject(XmlElement statement)
		{
			bool flag = !(null == this.FindClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier"));
			if (!flag)
			{
				XmlElement subject = statement.LS("Subject");
				flag = !(null != subject);
				if (!flag)
				{
					XmlElement nameIdNode = subject.LS("NameIdentifier");
					string nameId = "";
					flag = (null != nameIdNode);
					if (flag)
					{
						nameId = nameIdNode.Cb();
					}
					flag = StringHelper2.Ha(nameId);
					if (!flag)
					{
						SamlClaim claim = new SamlClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", nameId, "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer());
						string format = this.GetAttribute(subject, "Format");
						flag = !StringHelper2.Ha(format);
						if (flag)
						{
							claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", format);
						}
						string nameQualifier = this.GetAttribute(subject, "NameQualifier");
						flag = !StringHelper2.Ha(nameQualifier);
						if (flag)
						{
							claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/namequalifier", nameQualifier);
						}
						this.claims.Add(claim);
					}
				}
			}
		}

		private string GetCurrentAttribute(string name)
		{
			string result = this.FindAttribute(null, name, null);
			return result;
		}

		private string GetAttribute(XmlElement element, string name)
		{
			string result = this.FindAttribute(element, name, null);
			return result;
		}

		/// <summary>
		/// Scans the given element's attributes or, for a null element, the reader's hyf list.
		/// Without a namespace, the first attribute whose S() equals name wins. With one, the
		/// namespace must also match; it is taken from element.t of the attribute's k() value when
		/// c() passes Ha. Returns "" when nothing matches.
		/// </summary>
		private string FindAttribute(XmlElement element, string name, string namespaceUri)
		{
			ObjectList2 attributes = this.xmlReader.hyf;
			bool flag = element != null;
			if (flag)
			{
				attributes = element.T;
			}
			for (int i = 0; i < attributes.Count; i++)
			{
				XmlAttribute attribute = (XmlAttribute)attributes[i];
				flag = attribute.S().Equals(name);
				if (flag)
				{
					flag = StringHelper2.Ha(namespaceUri);
					if (flag)
					{
						string result = attribute.Y();
						return result;
					}
					string attributeNamespace = attribute.c();
					flag = (StringHelper2.Ha(attributeNamespace) && !StringHelper2.Ha(attribute.k()) && element != null);
					if (flag)
					{
						attributeNamespace = element.t(attribute.k());
					}
					flag = attributeNamespace.Equals(namespaceUri);
					if (flag)
					{
						string result = attribute.Y();
						return result;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Validity bounds and audiences come only from the Conditions element; without it,
		/// NotBefore and NotOnOrAfter stay "" as ParseAssertion left them. Each node listed under
		/// AudienceRestriction adds one audience entry.
		/// </summary>
		private void ReadConditions()
		{
			this.audiences.t();
			bool flag = this.xmlReader.qh(this.assertionXPath + "/Conditions");
			if (flag)
			{
				this.xmlReader.qR(this.assertionXPath + "/Conditions");
				this.SetNotBefore(this.GetCurrentAttribute("NotBefore"));
				this.SetNotOnOrAfter(this.GetCurrentAttribute("NotOnOrAfter"));
				flag = this.xmlReader.qh(this.assertionXPath + "/Conditions/AudienceRestriction");
				if (flag)
				{
					this.xmlReader.qR(this.assertionXPath + "/Conditions/AudienceRestriction");
					ObjectList2 audienceNodes = this.xmlReader.YI();
					for (int i = 0; i < audienceNodes.Count; i++)
					{
						this.audiences.F(((XmlElement)audienceNodes[i]).Cb());
					}
				}
			}
		}

		private void ReadAdvice()
		{
			// Exceptions from selecting Advice are swallowed, so an assertion without it still
			// parses.
			try
			{
				this.xmlReader.qR(this.assertionXPath + "/Advice");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Re-selects the assertion root, because the earlier readers moved the shared reader, then
		/// dispatches each of its nA() children by element name. SAML 2 uses AuthnStatement and
		/// AuthzDecisionStatement, while SAML 1 uses the longer names. Children with other names,
		/// such as Conditions, are skipped.
		/// </summary>
		private void ReadStatements()
		{
			string xpath = this.assertionXPath;
			this.xmlReader.qR(xpath);
			int num = this.xmlReader.nA();
			string authenticationName = "AuthenticationStatement";
			string authorizationName = "AuthorizationDecisionStatement";
			bool flag = this.samlVersion == 1;
			if (flag)
			{
				authenticationName = "AuthnStatement";
				authorizationName = "AuthzDecisionStatement";
			}
			for (int i = 0; i < num; i++)
			{
				XmlElement statement = this.xmlReader.qE(i);
				string statementName = statement.q();
				flag = statementName.Equals("AttributeStatement");
				if (flag)
				{
					this.ReadAttributeStatement(statement);
				}
				else
				{
					flag = statementName.Equals(authenticationName);
					if (flag)
					{
						this.ReadAuthenticationStatement(statement);
					}
					else
					{
						flag = statementName.Equals(authorizationName);
						if (flag)
						{
							this.ReadAuthorizationDecision(this.xmlReader, statement);
						}
					}
				}
			}
		}

		/// <summary>
		/// Requires Decision and Resource attributes that fail StringHelper2.Ha and throws
		/// otherwise. For SAML 1, the statement's subject is recorded first.
		/// </summary>
		private void ReadAuthorizationDecision(DavXmlReader reader, XmlElement statement)
		{
			bool flag = 0 == this.samlVersion;
			if (flag)
			{
				this.AddSaml1Subject(statement);
			}
			string decision = this.GetAttribute(statement, "Decision");
			flag = StringHelper2.Ha(decision);
			if (flag)
			{
				throw new PgpException("Decision node not find.");
			}
			string resource = this.GetAttribute(statement, "Resource");
			flag = StringHelper2.Ha(resource);
			if (flag)
			{
				throw new PgpException("Resource node not find.");
			}
			for (int i = 0; i < statement.CN(); i++)
			{
				XmlElement child = statement.LO(i);
				flag = child.q().Equals("Action");
				if (flag)
				{
					string actionNamespace = child.H();
					string action = child.Cb();
				}
				else
				{
					flag = child.q().Equals("Evidence");
					if (flag)
					{
						for (int j = 0; j < child.CN(); j++)
						{
							XmlElement evidence = child.LO(j);
							flag = evidence.q().Equals("AssertionIDRef");
							if (flag)
							{
								string assertionIdRef = evidence.Cb();
							}
							else
							{
								flag = evidence.q().Equals("AssertionURIRef");
								if (flag)
								{
									string assertionUriRef = evidence.Cb();
								}
								else
								{
									flag = evidence.q().Equals("Assertion");
									if (flag)
									{
										string evidenceAssertion = reader.F(evidence.iao, evidence.M);
									}
									else
									{
										flag = evidence.q().Equals("EncryptedAssertion");
										if (flag)
										{
											string evidenceEncryptedAssertion = reader.F(evidence.iao, evidence.M);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private void ReadAuthenticationStatement(XmlElement statement)
		{
			// samlVersion 1 selects the SAML 2 reader; every other value is treated as SAML 1.
			bool flag = 1 == this.samlVersion;
			if (flag)
			{
				this.ReadSaml2Authentication(statement);
			}
			else
			{
				this.ReadSaml1Authentication(statement);
			}
		}

		/// <summary>
		/// Always adds both claims, even when the attributes are missing. The method value passes
		/// through ClaimValueMapper.F with mode 1.
		/// </summary>
		private void ReadSaml1Authentication(XmlElement statement)
		{
			this.AddSaml1Subject(statement);
			this.claims.Add(new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", ClaimValueMapper.F(this.GetAttribute(statement, "AuthenticationMethod"), 1), "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer()));
			this.claims.Add(new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", this.GetAttribute(statement, "AuthenticationInstant"), "http://www.w3.org/2001/XMLSchema#dateTime", this.GetIssuer(), this.GetIssuer()));
		}

		/// <summary>
		/// The instant claim is always added. The method claim is added only when
		/// AuthnContext/AuthnContextClassRef has text, mapped through ClaimValueMapper.F with mode
		/// 2.
		/// </summary>
		private void ReadSaml2Authentication(XmlElement statement)
		{
			string authnInstant = this.GetAttribute(statement, "AuthnInstant");
			SamlClaim value = new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", authnInstant, "http://www.w3.org/2001/XMLSchema#dateTime", this.GetIssuer(), this.GetIssuer());
			this.claims.Add(value);
			XmlElement authnContext = statement.LS("AuthnContext");
			bool flag = authnContext != null;
			if (flag)
			{
				XmlElement classRef = authnContext.LS("AuthnContextClassRef");
				flag = (classRef != null);
				if (flag)
				{
					string method = classRef.Cb();
					flag = !StringHelper2.Ha(method);
					if (flag)
					{
						value = new SamlClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", ClaimValueMapper.F(method, 2), "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer());
						this.claims.Add(value);
					}
				}
			}
		}

		/// <summary>
		/// Adds one claim per AttributeValue of each Attribute child, so a multi-valued attribute
		/// yields several claims with the same type.
		/// </summary>
		private void ReadAttributeStatement(XmlElement statement)
		{
			bool flag = 0 == this.samlVersion;
			if (flag)
			{
				this.AddSaml1Subject(statement);
			}
			for (int i = 0; i < statement.CN(); i++)
			{
				XmlElement attributeNode = statement.LO(i);
				flag = !attributeNode.q().Equals("Attribute");
				if (!flag)
				{
					string claimType = attributeNode.q();
					// The original issuer is looked up in two namespaces in turn; when both fail,
					// each value falls back to the assertion issuer.
					string originalIssuer = this.FindAttribute(attributeNode, "OriginalIssuer", "http://schemas.xmlsoap.org/ws/2009/09/identity/claims");
					flag = StringHelper2.Ha(originalIssuer);
					if (flag)
					{
						originalIssuer = this.FindAttribute(attributeNode, "OriginalIssuer", "http://schemas.microsoft.com/ws/2008/06/identity");
					}
					string nameFormat = "";
					string friendlyName = "";
					flag = 1 == this.samlVersion;
					if (flag)
					{
						claimType = this.GetAttribute(attributeNode, "Name");
						nameFormat = this.GetAttribute(attributeNode, "NameFormat");
						friendlyName = this.GetAttribute(attributeNode, "FriendlyName");
					}
					else
					{
						flag = 0 == this.samlVersion;
						if (flag)
						{
							// SAML 1 claim types join namespace and name with exactly one slash.
							// "urn:example:ns" with "role" gives "urn:example:ns/role", and
							// "urn:example:ns/" gives the same.
							string attributeName = this.GetAttribute(attributeNode, "AttributeName");
							string attributeNamespace = this.GetAttribute(attributeNode, "AttributeNamespace");
							flag = (!StringHelper2.Ha(attributeNamespace) && !attributeNamespace.EndsWith("/", StringComparison.Ordinal));
							if (flag)
							{
								attributeNamespace += "/";
							}
							attributeNamespace += attributeName;
							claimType = attributeNamespace;
						}
					}
					for (int j = 0; j < attributeNode.CN(); j++)
					{
						XmlElement valueNode = attributeNode.LO(j);
						flag = valueNode.q().Equals("AttributeValue");
						if (flag)
						{
							// A prefixed type such as "xs:string" becomes valueNode.t("xs")
							// followed by "#string". A type without a colon, or with the colon
							// first or last, keeps its whole text after "#", as in "#string". With
							// no type at all, the value type stays "".
							string valueType = this.GetAttribute(valueNode, "type");
							string typeNamespace = "";
							string valueTypeUri = "";
							flag = !StringHelper2.Ha(valueType);
							if (flag)
							{
								int num = valueType.IndexOf(":", StringComparison.Ordinal);
								flag = (0 < num && num < valueType.Length - 1);
								if (flag)
								{
									string localType = StringHelper2.Gb(valueType, num + 1);
									string prefix = StringHelper2.Cg(valueType, 0, num);
									typeNamespace = valueNode.t(prefix);
									valueType = localType;
								}
								valueTypeUri = typeNamespace + "#" + valueType;
							}
							flag = StringHelper2.Ha(originalIssuer);
							if (flag)
							{
								originalIssuer = this.GetIssuer();
							}
							string claimValue = valueNode.Cb();
							SamlClaim claim = new SamlClaim(claimType, claimValue, valueTypeUri, this.GetIssuer(), originalIssuer);
							flag = (1 == this.samlVersion);
							if (flag)
							{
								flag = !StringHelper2.Ha(nameFormat);
								if (flag)
								{
									claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/attributename", nameFormat);
								}
								flag = !StringHelper2.Ha(friendlyName);
								if (flag)
								{
									claim.D("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/displayname", friendlyName);
								}
							}
							flag = (0 == this.samlVersion);
							if (flag)
							{
								// For SAML 1, the first value of the nameClaimType attribute fills
								// nameIdentifier while it is still unset.
								flag = (StringHelper2.Ha(this.nameIdentifier) && claimType.Equals(this.nameClaimType));
								if (flag)
								{
									this.nameIdentifier = claimValue;
								}
							}
							this.claims.Add(claim);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads header fields from the root's TS values. SAML 1 supplies AssertionID, Issuer and
		/// IssueInstant, with MajorVersion and MinorVersion joined as "major.minor". SAML 2
		/// supplies ID, IssueInstant and Version, and its issuer comes from a child Issuer element
		/// only when one exists.
		/// </summary>
		private void ReadAssertionHeader()
		{
			bool flag = 0 == this.GetSamlVersion();
			if (flag)
			{
				this.SetAssertionId(this.xmlReader.TS("AssertionID"));
				this.SetIssuer(this.xmlReader.TS("Issuer"));
				this.SetIssueInstant(this.xmlReader.TS("IssueInstant"));
				this.assertionVersion = this.xmlReader.TS("MajorVersion") + "." + this.xmlReader.TS("MinorVersion");
			}
			else
			{
				flag = (1 == this.GetSamlVersion());
				if (flag)
				{
					this.SetAssertionId(this.xmlReader.TS("ID"));
					this.SetIssueInstant(this.xmlReader.TS("IssueInstant"));
					this.assertionVersion = this.xmlReader.TS("Version");
					flag = this.xmlReader.qh(this.assertionXPath + "/Issuer");
					if (flag)
					{
						this.xmlReader.qR(this.assertionXPath + "/Issuer");
						this.SetIssuer(this.xmlReader.YO());
					}
				}
			}
		}

		/// <summary>
		/// Builds a WS-Trust request carrying a Kerberos ticket for the STS and signs its Timestamp
		/// with HMAC-SHA1 using the bytes from cB. It then posts the request and processes the
		/// returned token like any other. The service principal is base.ah(), or "host/" plus Mb()
		/// when StringHelper2.Ha holds for it.
		/// </summary>
		private void RequestKerberosAssertion(string scope, string stsUrl)
		{
			this.Nd(stsUrl);
			this.ddy(this.Mb());
			this.IC(this.MU());
			this.ID(true);
			this.aw();
			string servicePrincipal = StringHelper2.Ha(base.ah()) ? ("host/" + this.Mb()) : base.ah();
			string ticket = this.b("kerberos", "", "", servicePrincipal, "");
			byte[] proofKey = this.cB();
			// These stamps carry milliseconds, unlike those from GetValidityTimestamps.
			string[] timestamps = new string[]
			{
				new DateTimeValue().FormatUtc("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
				new DateTimeValue().AddMinutes(this.validityMinutes).FormatUtc("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")
			};
			string envelope = RequestBuilder2.R(timestamps, ticket, scope, stsUrl);
			// Line breaks and double spaces are removed before signing, so the signed text is
			// exactly the text posted.
			envelope = envelope.Replace("\r\n", "").Replace("  ", "");
			SignatureProcessor signer = new SignatureProcessor(null, new object());
			signer.GetNamedProperty("WSTrustXMlSig=true");
			((XmlParser)signer).F(envelope);
			signer.SetSignatureAlgorithm("HMAC-SHA1");
			signer.SetSignatureValue(proofKey);
			signer.ApplySignatureMethod(4);
			signer.SetBaseUri("/Envelope/Header/Security");
			// The single reference covers the Security header's Timestamp, using exclusive
			// canonicalization, a SHA1 digest and the id "_0".
			SignatureReference reference = new SignatureReference();
			reference.N("EXC_C14N");
			reference.D("SHA1");
			reference.m("_0");
			reference.U("/Envelope/Header/Security/Timestamp");
			signer.GetReferences().Add(reference);
			string keyInfo = "<KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#uuid-92c3368e-c9c8-4f9e-8ab9-b75313d0f382-1\"/></o:SecurityTokenReference></KeyInfo>";
			signer.GetNamedProperty("KeyInfoXML=" + keyInfo);
			signer.SignXml();
			string signedEnvelope = signer.I();
			string response = this.PostRequest(stsUrl, signedEnvelope, "application/soap+xml;charset=utf-8");
			this.ProcessInputToken(this.ExtractRequestedToken(response));
		}

		/// <summary>
		/// Called at the start of each token request so that the raw logs cover only that
		/// operation.
		/// </summary>
		private void ResetRequestLog()
		{
			this.rawRequest = new HeaderWriter();
			this.rawResponse = new HeaderWriter();
		}

		/// <summary>
		/// Appends the request body, with CryptoSettings.a when fbq is null, then the fbr content,
		/// then a separator line. The writer is created on demand, so logging works even before any
		/// reset.
		/// </summary>
		private void LogRequest()
		{
			bool flag = this.rawRequest == null;
			if (flag)
			{
				this.rawRequest = new HeaderWriter();
			}
			byte[] body = (this.fbq != null) ? this.fbq : CryptoSettings.a;
			this.rawRequest.dCL(StringHelper2.aH(body));
			this.rawRequest.dCL(StringHelper2.aH(this.fbr.b()));
			this.rawRequest.dCL("\r\n====================\r\n");
		}

		/// <summary>
		/// Appends ID(), the IY() text and the IK() body, divided by line breaks and closed by a
		/// separator line.
		/// </summary>
		private void LogResponse()
		{
			bool flag = this.rawResponse == null;
			if (flag)
			{
				this.rawResponse = new HeaderWriter();
			}
			this.rawResponse.dCL(base.ID());
			this.rawResponse.dCL("\r\n");
			this.rawResponse.dCL(this.IY());
			this.rawResponse.dCL("\r\n");
			this.rawResponse.dCL(StringHelper2.aH(base.IK()));
			this.rawResponse.dCL("\r\n====================\r\n");
		}

		public void CreateFolder(string path)
		{
		}

		public void DeleteFolder(string path)
		{
		}

		public void CopyFile(string source, string target, string options, bool overwrite)
		{
		}

		public void OpenFile(string path)
		{
		}

		public void ListFiles(string path, string[] patterns)
		{
		}

		public void RenameFile(string path)
		{
		}

		public void MoveFile(string path)
		{
		}

		public void LockFile(string path)
		{
		}

		public void LinkFile(string source, string target)
		{
		}

		public void MoveTree(string source, string target, string options, bool overwrite)
		{
		}

		public void CompareFiles(string first, string second)
		{
		}

		/// <summary>
		/// These helpers act on the shared reader. They report on whatever document ParseAssertion
		/// or DecryptIfEncrypted loaded last and the node last selected, including selections made
		/// during parsing.
		/// </summary>
		public void SelectXPath(string xpath)
		{
			this.xmlReader.qR(xpath);
		}

		public string GetAttributeValue()
		{
			string result = this.xmlReader.nH();
			return result;
		}

		public ObjectList2 GetAllNodes()
		{
			ObjectList2 result = this.xmlReader.Ys();
			return result;
		}

		public ObjectList2 GetSelectedNodes()
		{
			ObjectList2 result = this.xmlReader.YI();
			return result;
		}

		public string GetOuterXml()
		{
			string result = this.xmlReader.Yz();
			return result;
		}

		public string GetNamespaceUri()
		{
			string result = this.xmlReader.nY();
			return result;
		}

		public string GetLocalName()
		{
			string result = this.xmlReader.nU();
			return result;
		}

		public string GetPrefix()
		{
			string result = this.xmlReader.nI();
			return result;
		}

		public string GetSerializedXml()
		{
			string result = this.xmlReader.YJ();
			return result;
		}

		public string GetText()
		{
			string result = this.xmlReader.nW();
			return result;
		}

		/// <summary>
		/// Each of these four methods always throws PgpException with code -1, whatever the
		/// argument.
		/// </summary>
		public void ThrowNotSupportedA(string value)
		{
			throw new PgpException(-1, "not supported.");
		}

		public void ThrowNotSupportedB(string value)
		{
			throw new PgpException(-1, "not supported.");
		}

		public void ThrowNotSupportedC(string value)
		{
			throw new PgpException(-1, "not supported.");
		}

		public void ThrowNotSupportedD(string value)
		{
			throw new PgpException(-1, "not supported.");
		}
	}
}

/*
 * Obtains SAML security tokens from token services over SOAP, then decrypts, parses and verifies
 * them into claims and assertion fields for callers to read. AcquireLocalAssertion finds a token
 * service through ResolveLocalSts, posts a request built by SamlTokenFactory through PostRequest,
 * pulls the token out with ReadRequestedToken and hands it to ProcessAssertion. ProcessAssertion
 * runs DecryptAssertionIfNeeded, ParseAssertion and VerifyAssertion in that order, and all three
 * share the parser field and the assertion fields. AcquireRemoteAssertion instead chains a first
 * token into a second token service and only stores the result, which the SPOnlineCookie item
 * later sends in a header. Every HTTP exchange is appended to rawRequest and rawResponse, and
 * ApplyRequestParameter exposes these logs and the settings as named items.
 */
using System;
using System.Globalization;

namespace Archiving
{
	internal sealed class FederatedTokenClient : EngineInfoProvider, IPartnerProfile
	{
		/// <summary>
		/// ParseAssertion overwrites this from the assertion's namespace, so after a parse it
		/// describes the token received rather than the value set by the caller; request builders
		/// and statement readers branch on it.
		/// </summary>
		private int samlVersion = 0; // SAML version: 0 -- saml 1.1 1 -- saml 2.0
		/// <summary>
		/// Filled by ReadAssertionHeader: for SAML 1.x it is MajorVersion + "." + MinorVersion, so
		/// "1" and "1" give "1.1"; for SAML 2.0 it is the Version attribute as given.
		/// </summary>
		private string samlVersionText; // SAML version (1.0/2.0)
		/// <summary>
		/// SetRealmMode fills in endpoints from this value. ResolveApplicationUrn maps URLs only in
		/// mode 1. Modes 2 and 3 make ResolveLocalSts use the realm hint without doing discovery.
		/// </summary>
		private int realmMode = 0;
		/// <summary>
		/// Also serves as the AppliesTo fallback and as the base of the cookie request URL, to
		/// which the IDCRL endpoint path is appended.
		/// </summary>
		private string applicationUrn = ""; // address of the Dynamics CRM
		/// <summary>
		/// Raw token text exactly as received or passed in. GetAssertion returns it unless
		/// DecryptAssertion is switched on.
		/// </summary>
		private string assertion = "";
		private string realm = "";
		private string requestId = "";
		private string issuer = "";
		private string notBefore = "";
		private string notOnOrAfter = "";
		private string nameId = "";
		private ObjectList claims = new ObjectList();
		/// <summary>
		/// Besides being returned to callers, this key is given to the decryptor when the assertion
		/// holds encrypted data.
		/// </summary>
		private KeyMaterial signingKey = null;
		/// <summary>
		/// Filled from the verification result only while no key is present. A key set by the
		/// caller with SetOutputKey is kept.
		/// </summary>
		private KeyMaterial outputKey = null;
		/// <summary>
		/// Marks an outputKey that came from a verified assertion, so that the next
		/// ProcessAssertion drops it and the new assertion supplies its own key.
		/// </summary>
		private bool outputKeyFromAssertion = false;
		/// <summary>
		/// Offset handed to DateFormatter.O for the second (expiry) timestamp in CreateTimestamps
		/// and AcquireKerberosAssertion.
		/// </summary>
		private int tokenLifetime = 5;
		/// <summary>
		/// Shared by DecryptAssertionIfNeeded, ParseAssertion, the Read* helpers, FindAttribute and
		/// the public node accessors. Its current selection changes as each helper runs, so the
		/// accessors see whatever the last step left selected.
		/// </summary>
		private FeedParser parser = null;
		private ClientContext clientContext = null;
		/// <summary>
		/// Filled by ReadConditions from the AudienceRestriction children and read through the
		/// AssertionAudienceCount and AssertionAudienceValue items.
		/// </summary>
		private StringList audiences = new StringList();
		private string stsUrl="";
		/// <summary>
		/// Only changes which text GetAssertion returns. Whether decryption actually happens
		/// depends on the document content, not on this flag.
		/// </summary>
		private bool decryptAssertion = false;
		/// <summary>
		/// When set, realm discovery sends "dummy@" + this domain as the login instead of the vE()
		/// value.
		/// </summary>
		private string ssoDomain;
		private string appliesTo = "";
		private string realmHint = "";
		private string realmDiscoveryUrl = "";
		/// <summary>
		/// Plain assertion text that ParseAssertion and VerifyAssertion work on. It equals
		/// assertion whenever no encrypted data was found.
		/// </summary>
		private string decryptedAssertion = "";
		/// <summary>
		/// Written by AcquireRemoteAssertion and read by GetSharePointOnlineCookie. It is never
		/// passed through ProcessAssertion.
		/// </summary>
		private string securityToken = "";
		/// <summary>
		/// Transcripts of HTTP traffic. They are recreated at the start of each acquisition and
		/// appended to after each request, including failed ones.
		/// </summary>
		private EscapingBuilder rawRequest = null, rawResponse = null;

		/// <summary>
		/// For SAML 1.x, the first AttributeValue whose claim type equals this string supplies
		/// nameId when no name was set earlier.
		/// </summary>
		private string nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
		/// <summary>
		/// Set through the AssertionXPath item. Any value other than "/Assertion" makes
		/// VerifyAssertion canonicalize the selected subtree before verifying.
		/// </summary>
		private string assertionXPath = "/Assertion";
		/// <summary>
		/// EncryptedData is looked for under this path. The path is set through the
		/// EncryptedAssertionXPath item.
		/// </summary>
		private string encryptedAssertionXPath = "/EncryptedAssertion";
		/// <summary>
		/// These four are filled by ReadIdcrlParameters from a response header. An empty value
		/// falls back to a default where it is used ("BPOSIDCRL", "/_vti_bin/idcrl.svc/", the URN,
		/// "MBI").
		/// </summary>
		private string idcrlType = "";
		private string idcrlEndpoint = "";
		private string idcrlRootDomain = "";
		private string idcrlPolicy = "";

		/// <summary>
		/// 
		/// </summary>
		/// <param name="paramObject1"></param>
		/// <param name="paramObject2"></param>
        public FederatedTokenClient(object paramObject1, object paramObject2)
            : base(paramObject1, paramObject2)
		{
            // The shared parser must exist before ProcessAssertion runs, because the decrypt,
            // parse and accessor methods use it without a null check.
            this.parser = new FeedParser(this, paramObject2);
            this.parser.Ys(true); 
			// paramObject1 must be a ClientContext; the cast throws InvalidCastException for any
			// other type.
			this.clientContext = (ClientContext) paramObject1;
			this.claims = new ObjectList();
			this.samlVersion = 0;
			this.jT(true);
		}

		public string GetApplicationUrn()
		{
            string output = this.applicationUrn;
            return output;
		} 

		public void SetApplicationUrn(string pstrParamVal)
		{
            this.applicationUrn = pstrParamVal;
		} 

		/// <summary>
		/// The DecryptAssertion flag chooses between the plain text produced by
		/// DecryptAssertionIfNeeded and the text as received.
		/// </summary>
		public string GetAssertion()
		{
			string output;
			if (this.decryptAssertion)
			{
                output = this.decryptedAssertion;
                return output;
			}
            output = this.assertion;
            return output;
		} 

		/// <summary>
		/// The order of the steps matters: ParseAssertion reads decryptedAssertion, which
		/// decryption writes, and VerifyAssertion uses the samlVersion that parsing sets.
		/// </summary>
		public void ProcessAssertion(string str)
		{
			this.assertion = str;
			// A key taken from the previous assertion is discarded so that VerifyAssertion stores
			// the new assertion's key; a key set by the caller survives.
			if (this.outputKeyFromAssertion)
			{
				this.outputKey = null;
				this.outputKeyFromAssertion = false;
			}
            this.DecryptAssertionIfNeeded();
            this.ParseAssertion();
            this.VerifyAssertion(); 
		} 

		public string GetRealm()
		{
            string output = this.realm;
            return output;
		} 

		public void SetRealm(string textStr)
		{
			this.realm = textStr;
		} 

		public string GetRequestId()
		{
            string output = this.requestId;
            return output;
		} 

		public void SetRequestId(string textStr)
		{
			this.requestId = textStr;
		} 

		public string GetIssuer()
		{
            string output = this.issuer;
            return output;
		} 

		public void SetIssuer(string textStr)
		{
			this.issuer = textStr;
		} 

		public string GetNotBefore()
		{
			return this.notBefore;
		}

		public void SetNotBefore(string textStr)
		{
			this.notBefore = textStr;
		}

		public string GetNotOnOrAfter()
		{
            string output = this.notOnOrAfter;
            return output;
		} 

		public void SetNotOnOrAfter(string textStr)
		{
			this.notOnOrAfter = textStr;
		} 

		public string GetNameId()
		{
			string output = this.nameId;
			return output;
		}

		/// <summary>
		/// Get saml version
		/// </summary>
		/// <returns>integer</returns>
        public int GetSamlVersion()
		{
			int output = this.samlVersion;
			return output;
		}

		/// <summary>
		/// Set Saml version by Integer
		/// </summary>
		/// <param name="num">1/0</param>
		public void SetSamlVersion(int num)
		{
			this.samlVersion = num;
		}

        public int GetRealmMode()
		{
			int num = this.realmMode;
			return num;
		}

		/// <summary>
		/// Modes 0 and 1 load the fixed discovery URL, STS URL and AppliesTo value, and any other
		/// mode blanks all three. The mode must therefore be set before any custom endpoints, or it
		/// overwrites them.
		/// </summary>
		public void SetRealmMode(int num)
		{
			this.realmMode = num;
			switch (this.realmMode)
			{
				case 1: 
                    {
                        this.SetRealmDiscoveryUrl("https://login.microsoftonline.com/GetUserRealm.srf");
                        this.SetStsUrl("https://login.microsoftonline.com/RST2.srf");
                        this.SetAppliesTo("urn:federation:MicrosoftOnline");
                        break;
                    }
				case 0: 
                    {
                        this.SetRealmDiscoveryUrl("https://login.microsoftonline.com/GetUserRealm.srf");
                        this.SetStsUrl("https://login.microsoftonline.com/RST2.srf");
                        this.SetAppliesTo("urn:federation:MicrosoftOnline");
                        break;
                    }
				default: 
                    {
                        this.SetRealmDiscoveryUrl("");
                        this.SetStsUrl("");
                        this.SetAppliesTo("");
                        break;
                    }
			}
		}

		public ObjectList GetClaims()
		{
            ObjectList output = this.claims;
            return output;
		} 

		public KeyMaterial GetSigningKey()
		{
            KeyMaterial output = this.signingKey;
            return output;
		} 

		public void SetSigningKey(KeyMaterial cxyVal)
		{
            this.signingKey = cxyVal;
		} 

		public string GetStsUrl()
		{
            string output = this.stsUrl;
            return output;
		} 

		public void SetStsUrl(string structure)
		{
			this.stsUrl = structure;
		} 

		public string GetAppliesTo()
		{
            string output = this.appliesTo;
            return output;
		} 

		public void SetAppliesTo(string structName)
		{
			this.appliesTo = structName;
		} 

		public string GetRealmHint()
		{
            string output = this.realmHint;
            return output;
		} 

		public void SetRealmHint(string textStr)
		{
			this.realmHint = textStr;
		} 

		public KeyMaterial GetOutputKey()
		{
            KeyMaterial output = this.outputKey;
            return output; 
		} 

		/// <summary>
		/// Clearing the flag keeps this key across later ProcessAssertion calls, because only keys
		/// taken from assertions are dropped there.
		/// </summary>
		public void SetOutputKey(KeyMaterial cxyVal)
		{
            this.outputKey = cxyVal;
            this.outputKeyFromAssertion = false;
		} 

		public string GetRealmDiscoveryUrl()
		{
            string output = this.realmDiscoveryUrl;
            return output;
		} 

		public void SetRealmDiscoveryUrl(string textStr)
		{
			this.realmDiscoveryUrl = textStr;
		} 

		public void AcquireLocalAssertion()
		{
			// The logs are recreated so that RawRequest and RawResponse show only this
			// acquisition.
			this.ResetTrafficLogs();
			string text = this.ResolveLocalSts();
			// A resolved address that the ByteConverter.wM check rejects stops acquisition with
			// error 603 before any token request is sent.
			if (ByteConverter.wM(text))
			{
				throw new EdiException(603, "Cannot obtain assertion: LocalSTS must be specified.");
			}
			// An AppliesTo value rejected by wM falls back to the application URN.
			string text2 = this.GetAppliesTo();
			if (ByteConverter.wM(text2))
			{
                text2 = this.GetApplicationUrn(); 
			}
			// STS addresses containing "kerberosmixed" go to the signed Kerberos flow, which runs
			// ProcessAssertion itself.
			if (text.Contains("kerberosmixed"))
			{
				this.AcquireKerberosAssertion(text2, text);
			}
			else
			{
				string[] mstrItems = this.CreateTimestamps();
				// The request carries the two timestamps, the vE() and vu() values, the AppliesTo
				// value, the STS address and the current SAML version.
				string textXml = SamlTokenFactory.di(mstrItems, this.vE(), this.vu(), text2, text, this.GetSamlVersion());
				string xml = this.PostRequest(text, textXml, "");
				string text3 = this.ReadRequestedToken(xml);
				this.ProcessAssertion(text3);
			}
		} 

		/// <summary>
		/// Unlike the local flow, an STS address rejected here does not throw: RequestRemoteToken
		/// then builds the first token with SamlTokenFactory.V instead of fetching it.
		/// </summary>
		public void AcquireRemoteAssertion()
		{
			this.ResetTrafficLogs();			
			string text = this.ResolveLocalSts();
			string text2 = this.GetAppliesTo();
			if (ByteConverter.wM(text2))
			{
                text2 = this.GetApplicationUrn(); 
			}
			string mstrValue = this.GetStsUrl();
			// In realm mode 1 the application URL is first turned into a fixed URN, and an unknown
			// host throws at this point.
			string textAddress = this.ResolveApplicationUrn();
			string textStr = this.RequestRemoteToken(this.vE(), this.vu(), mstrValue, text, textAddress, text2);
			// The token is stored as it is and not parsed, so the claims and assertion fields are
			// left unchanged.
			this.SetSecurityToken(textStr);
		} 

		public void ReprocessAssertion(string text)
		{
			this.ProcessAssertion(text);
		} 

		public string GetDecryptedAssertion()
		{
            string output = this.decryptedAssertion;
            return output; 
		} 

		/// <summary>
		/// Each branch matches an item name. When dlz() is true the current value is returned;
		/// otherwise the item's value is stored. Items that can only be read fall through to an
		/// empty result when written.
		/// </summary>
		protected internal override string ApplyRequestParameter(ConfigItem ConnectObjectProperty)
		{
			if (ConnectObjectProperty.dCh("DecryptAssertion"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return this.decryptAssertion.ToString();
				}
				// Only the flag changes here; nothing is decrypted again until the next
				// ProcessAssertion.
				this.decryptAssertion = ConnectObjectProperty.dSi();
			}
			else if (ConnectObjectProperty.dCh("RawRequest"))
			{
				if (ConnectObjectProperty.dlz())
				{
					// Null logs, as before the first acquisition, read as an empty string.
					return (this.rawRequest != null && this.rawRequest.K() != null) ? this.rawRequest.K() : "";
				}
			}
			else if (ConnectObjectProperty.dCh("RawResponse"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return (this.rawResponse != null && this.rawResponse.K() != null) ? this.rawResponse.K() : "";
				}
			}
			else if (ConnectObjectProperty.dCh("UserRealm"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return ((this.GetRealmDiscoveryUrl() != null) ? this.GetRealmDiscoveryUrl() : "");
				}
				this.SetRealmDiscoveryUrl(ConnectObjectProperty.dSW());
			} 
			else if (ConnectObjectProperty.dCh("SSODomain"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return this.ssoDomain;
				}
				this.ssoDomain = ConnectObjectProperty.dSW();
			} 
			else if (ConnectObjectProperty.dCh("IDCRL_Type"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return ((this.idcrlType != null) ? this.idcrlType : "");
				}
			} 
			else if (ConnectObjectProperty.dCh("IDCRL_EndPoint"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return ((this.idcrlEndpoint != null) ? this.idcrlEndpoint : "");
				}
			} 
			else if (ConnectObjectProperty.dCh("IDCRL_RootDomain"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return ((this.idcrlRootDomain != null) ? this.idcrlRootDomain : "");
				}
			} 
			else if (ConnectObjectProperty.dCh("IDCRL_Policy"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return ((this.idcrlPolicy != null) ? this.idcrlPolicy : "");
				}
			} 
			else if (ConnectObjectProperty.dCh("SPOnlineCookie"))
			{
				// Every read of this item sends a new HTTP request and appends to the traffic
				// logs.
				return this.GetSharePointOnlineCookie();
			}
			else if (ConnectObjectProperty.dCh("AssertionXPath"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return this.assertionXPath;
				}
				this.assertionXPath = ConnectObjectProperty.dSW();
			} 
			else if (ConnectObjectProperty.dCh("EncryptedAssertionXPath"))
			{
				if (ConnectObjectProperty.dlz())
				{
					return this.encryptedAssertionXPath;
				}
				this.encryptedAssertionXPath = ConnectObjectProperty.dSW();
			} 
			else
			{
				// The audience items answer only reads; writing them passes to the base class.
				if (ConnectObjectProperty.dCh("AssertionAudienceCount") && ConnectObjectProperty.dlz())
				{
					return this.audiences.r().ToString();
				}
				if (ConnectObjectProperty.dCh("AssertionAudienceValue") && ConnectObjectProperty.dlz())
				{
					// The audience is looked up with the index that dlp() gives.
					return this.audiences.dCh(ConnectObjectProperty.dlp());
				}
				return base.ApplyRequestParameter(ConnectObjectProperty);
			}
			// Reached after a value is stored or after a write to a read-only item.
			return "";
		}

		public string GetSecurityToken()
		{
            string output = this.securityToken;
            return output;
		} 

		public void SetSecurityToken(string text)
		{
			this.securityToken = text;
		} 

		/// <summary>
		/// Returns two strings in the pattern yyyy-MM-dd'T'HH:mm:ss'Z': first from a new
		/// DateFormatter, then from one given O(tokenLifetime).
		/// </summary>
		private string[] CreateTimestamps()
		{
			string formatString = "yyyy-MM-dd'T'HH:mm:ss'Z'";
			DateFormatter dateBefore = new DateFormatter();
			DateFormatter dateAfter = new DateFormatter().O(this.tokenLifetime);
			return new string[]
			{
				dateBefore.M(formatString),
				dateAfter.M(formatString)
			};
		} 

		/// <summary>
		/// 
		/// </summary>
		/// <param name="textName"></param>
		/// <param name="textPass"></param>
		/// <param name="stsAddress"></param>
		/// <param name="textAddress"></param>
		/// <param name="urnAddress"></param>
		/// <param name="appliesToAddress"></param>
		/// <returns></returns>
		private string RequestRemoteToken(string textName, string textPass, string stsAddress, string textAddress, string urnAddress, string appliesToAddress)
		{
			// The same pair of timestamps is used for both stages of the exchange.
			string[] mstrItems = this.CreateTimestamps();
			string textRequest = "";
			string textSoap = "";
			// When the local STS address is rejected by wM, the first token is built directly from
			// the vE()/vu() values and a new identifier, with no network call.
			if (ByteConverter.wM(textAddress))
			{
                textRequest = SamlTokenFactory.V(textName, textPass, NewIdentifier());
            }
			else
			{
                string text4 = SamlTokenFactory.di(mstrItems, textName, textPass, appliesToAddress, textAddress, this.GetSamlVersion());
                textSoap = this.PostRequest(textAddress, text4, "");
                textRequest = this.ReadRequestedToken(textSoap);
            }
			// The second stage runs only when both an STS URL and a first token exist. Otherwise
			// textSoap still holds the local STS response, or "" when none was fetched, and that
			// text is what gets read below.
			if (!ByteConverter.wM(stsAddress) && !ByteConverter.wM(textRequest))
			{
				// The probe to the URN address fills the IDCRL fields that the next line uses.
				this.ReadIdcrlParameters(urnAddress);
                // The root domain falls back to the URN address and the policy falls back to "MBI"
                // when the probe gave none.
                string textXml = SamlTokenFactory.dg(mstrItems, textRequest, NewIdentifier(), ByteConverter.wM(this.idcrlRootDomain) ? urnAddress : this.idcrlRootDomain, stsAddress, ByteConverter.wM(this.idcrlPolicy) ? "MBI" : this.idcrlPolicy);
                textSoap = this.PostRequest(stsAddress, textXml, "");
			}
            string text = this.ReadRequestedToken(textSoap);
            return text;
		} 

		/// <summary>
		/// 
		/// </summary>
		/// <param name="str"></param>
		private void ReadIdcrlParameters(string str)
		{
			// Everything inside is rethrown as an EdiException carrying only the original message.
			try
			{
                this.jn(AuthenticatorBase.d);
                this.Ou(1);
				base.K("utf-8");
                this.dim("X-FORMS_BASED_AUTH_ACCEPTED:f\r\nX-IDCRL_ACCEPTED:t");
				// An exception from the probe is ignored so that the header scan below still runs
				// on whatever response was received.
				try
				{
					base.r(str);
				}
				catch (Exception)
				{
				}
				finally
				{
                    this.LogRequest();
                    this.LogResponse();
				}
                string stringBuffer = this.Rs();
				string[] strArray = new string[]
				{
					"X-IDCRL_AUTH_PARAMS_V1",
					"WWW-Authenticate"
				};

				string text = "";
				// X-IDCRL_AUTH_PARAMS_V1 is tried before WWW-Authenticate, and the first header
				// with a value ends the search.
				for (int i = 0; i < strArray.Length; i++)
				{
					string text2 = strArray[i];
					int num4 = stringBuffer.IndexOf(text2, StringComparison.Ordinal);
					if (num4 >= 0)
					{
						// The start moves past the name and one more character. For
						// "X-IDCRL_AUTH_PARAMS_V1: ..." that is 22 + 1 characters, which lands on
						// the space that Trim later removes.
						num4 += text2.Length + 1;
						// The value ends at the next CR, or at LF when no CR follows. If neither
						// is found the index is -1 and the header is skipped.
						int num5 = stringBuffer.IndexOf("\r", num4, StringComparison.Ordinal);
						if (num5 < 0)
						{
							num5 = stringBuffer.IndexOf("\n", num4, StringComparison.Ordinal);
						}
						if (num5 > num4)
						{
							text = ByteConverter.Nd(stringBuffer, num4, num5).Trim();
							break;
						}
					}
				}
				// The fields are cleared before parsing, so values from an earlier probe never mix
				// with this one.
				this.idcrlType = "";
				this.idcrlEndpoint = "";
				this.idcrlRootDomain = "";
				this.idcrlPolicy = "";
				if (!ByteConverter.wM(text))
				{
					// Each element of the comma-separated result is treated as a key=value pair.
					// Elements that do not give exactly two parts are skipped.
					string[] array = ByteConverter.t(text, ",", true, false);
					for (int j = 0; j < array.Length; j++)
					{
						string[] array2 = ByteConverter.t(array[j], "=", true, false);
						if (array2.Length != 2)
						{
							continue;
						}
						// Keys are compared after invariant uppercasing, so "Endpoint" and
						// "ENDPOINT" both match. Unknown keys are ignored.
						string text3 = array2[0].ToUpper(CultureInfo.InvariantCulture);
						string text4 = ByteConverter.aQ(array2[1], new char[]
						{
							' ',
							'"'
						});
						if (text3.Equals("IDCRL TYPE"))
						{
							this.idcrlType = text4;
						}
						else if (text3.Equals("ENDPOINT"))
						{
							this.idcrlEndpoint = text4;
						}
						else if (text3.Equals("ROOTDOMAIN"))
						{
							this.idcrlRootDomain = text4;
						}
						else if (text3.Equals("POLICY"))
						{
							this.idcrlPolicy = text4;
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(ex.Message);
			}
		} 

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		private string GetSharePointOnlineCookie()
		{
			string result = "";
			string uriNamespace = this.GetApplicationUrn();
			// The URN serves as the base URL of the cookie request, so it is required (error 602).
			if (ByteConverter.wM(uriNamespace))
			{
                throw new EdiException(602, "Application URN must be set."); 
			}
			string idcrlEndpoint = this.idcrlEndpoint;
			if (ByteConverter.wM(idcrlEndpoint))
			{
                idcrlEndpoint = "/_vti_bin/idcrl.svc/"; 
			}
			string assertionXML = this.GetSecurityToken();
			// For a BinarySecurityToken element, Nd receives the position after the first '>' and
			// the position of the last "</" to cut out the element's text.
			if (assertionXML.StartsWith("<wsse:BinarySecurityToken", StringComparison.Ordinal))
			{
				int num = assertionXML.IndexOf('>') + 1;
				assertionXML = ByteConverter.Nd(assertionXML, num, assertionXML.LastIndexOf("</", StringComparison.Ordinal));
			}
            this.jn(AuthenticatorBase.d);
            this.Ou(1);
			base.K("utf-8");

			string text4 = this.idcrlType;
			if (ByteConverter.wM(text4))
			{
                text4 = "BPOSIDCRL"; 
			}
            // The header value is the type, a space and the token, for example "BPOSIDCRL "
            // followed by the token text.
            this.dWz(text4 + " " + assertionXML);
            this.dim("");
			try
			{
                base.r(uriNamespace + idcrlEndpoint);
				// When Rj() is 0 the result stays "".
				if (this.Rj() > 0)
				{
					result = this.OG(0).ToString();
				}
			}
			finally
			{
                this.LogRequest();
                this.LogResponse();
			}
			return result;
		} 

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		private string ResolveApplicationUrn()
		{
			// Only mode 1 maps URLs; every other mode returns the URN as it was set.
			string result;
			switch (this.GetRealmMode())
			{
				case 0: 
                    result = this.GetApplicationUrn(); 
					break;
				case 1: 
                    {
					    // The URL is lowercased and trimmed only for the tests; a value starting
					    // with "urn:" is returned in its original form.
					    string text = this.GetApplicationUrn().ToLower(CultureInfo.InvariantCulture).Trim();
					    if (text.StartsWith("urn:", StringComparison.Ordinal))
					    {
                             result = this.GetApplicationUrn(); 
					    }
					    else if (text.IndexOf("crm.dynamics.com", StringComparison.Ordinal) >= 0)
					    {
						    result = "urn:crmna:dynamics.com";
					    }
					    else if (text.IndexOf("crm4.dynamics.com", StringComparison.Ordinal) >= 0)
					    {
						    result = "urn:crmemea:dynamics.com";
					    }
					    else
					    {
						    if (text.IndexOf("crm5.dynamics.com", StringComparison.Ordinal) < 0)
						    {
							    throw new EdiException("Could not get urn address by Dynamics CRM url.");
						    }
						    result = "urn:crmapac:dynamics.com";
					    }
                        break;
                    }
				default: 
                    result = this.GetApplicationUrn();
					break;
			}
			return result;
		} 

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		private string ResolveLocalSts()
		{
			string result;
			// A realm hint accepted by wM, or realm mode 2 or 3, skips discovery, and in those
			// modes the hint is returned even when it was rejected.
			if (!ByteConverter.wM(this.GetRealmHint()) || (this.GetRealmMode() == 3) || (this.GetRealmMode() == 2))
			{
                result = this.GetRealmHint();
			}
			else
			{
				string uriNamespace = this.GetRealmDiscoveryUrl();
				string userName = ByteConverter.wM(this.ssoDomain) ? this.vE() : "dummy@" + this.ssoDomain;
				// A failed discovery request throws from PostRequest; only failures in reading the
				// reply below become "".
				string xml = this.PostRequest(uriNamespace, "login=" + userName + "&xml=1", "application/x-www-form-urlencoded");
				try
				{
					FeedParser xmlUtil = new FeedParser(null, ((AuthenticatorBase)this).X());
					xmlUtil.Ys(true);
					xmlUtil.dRR(xml);
					xmlUtil.YX("/RealmInfo/STSAuthURL");
					result = xmlUtil.bU();
				}
				catch (Exception)
				{
					// An empty result makes AcquireLocalAssertion throw 603, while
					// AcquireRemoteAssertion falls back to building the token itself.
					result = "";
				}
			}
			return result;
		} 

		/// <summary>
		/// Posts the request body to the address and returns the response text
		/// </summary>
		/// <param name="uriNamespace">The URI</param>
		/// <param name="soapXML">The request body</param>
		/// <param name="contentType">The content type, such as: text/xml, application/soap+xml.</param>
		/// <returns></returns>
		private string PostRequest(string uriNamespace, string soapXML, string contentType)
		{
			string result = "";
			try
			{
                this.Ou(1);
                this.jn(ByteConverter.sg(soapXML));
				base.K("utf-8");
				// A content type rejected by wM defaults to application/soap+xml.
				if (ByteConverter.wM(contentType))
				{
                    this.dWo("application/soap+xml"); 
				}
				else
				{
                    this.dWo(contentType); 
				}
				try
				{
					base.G(uriNamespace);
					result = ByteConverter.su(this.RU());
				}
				finally
				{
                    this.LogRequest();
                    this.LogResponse();
				}
			}
			catch (Exception ex)
			{
				// The original exception type is dropped; callers see only an EdiException with
				// its message.
				throw new EdiException(ex.Message);
			}
			return result;
		} 

		/// <summary>
		/// Extract the requested security token from response XML
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private string ReadRequestedToken(string text)
		{
			FeedParser vVx = new FeedParser(null, ((AuthenticatorBase)this).X()); 
			string text2;
			try
			{
                vVx.Ys(true); 
				vVx.dRR(text);
				// The token is looked for first inside a RequestSecurityTokenResponseCollection
				// and then as a bare RequestSecurityTokenResponse.
				if (vVx.Js("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken"))
				{
					text2 = vVx.bC();
				}
				else
				{
					vVx.YX("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken");
					text2 = vVx.bC();
				}
			}
			catch (Exception ex)
			{
				// The error message starts as the exception text and is replaced by SOAP fault
				// details when they can be read.
				string text3 = ex.Message;
				try
				{
					if (vVx.YO("/Envelope/Body/Fault"))
					{
						vVx.YX("/Envelope/Body/Fault");
						text3 = vVx.bD();
						if (vVx.YO("/Envelope/Body/Fault/Reason/Text"))
						{
							vVx.YX("/Envelope/Body/Fault/Reason/Text");
							text3 = vVx.bU();
						}
						// Detail text is appended after a colon, so a reason "R" and detail "D"
						// give "R:D".
						if (vVx.YO("/Envelope/Body/Fault/Detail/error/internalerror/Text"))
						{
							vVx.YX("/Envelope/Body/Fault/Detail/error/internalerror/Text");
							text3 = text3 + ":" + vVx.bU();
						}
					}
					else if (vVx.YO("/Envelope/Body"))
					{
						vVx.YX("/Envelope/Body");
						text3 = vVx.bD();
					}
				}
				catch (Exception)
				{
				}
				throw new EdiException(604, text3);
			}
			return text2;
		} 

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		private static string NewIdentifier()
		{
            string textStr = ByteConverter.dlz();
            return textStr;
		}

		private void DecryptAssertionIfNeeded()
		{
            // Whether to decrypt depends on the document containing EncryptedData under
            // encryptedAssertionXPath, not on the DecryptAssertion flag.
            this.parser.dig();
            this.parser.Ys(true); 
            this.parser.dRR(this.assertion);
			if (this.parser.YO(this.encryptedAssertionXPath + "/EncryptedData"))
			{
                this.parser.YX(this.encryptedAssertionXPath + "/EncryptedData");
				XmlDecryptor vLhl = new XmlDecryptor(null, ((AuthenticatorBase)this).X());
				// The signing key is given to the decryptor.
				vLhl.SetKeyMaterial(this.GetSigningKey());
				vLhl.w(this.parser.bD());
				vLhl.DecryptXml();
				this.decryptedAssertion = ((IDataValueAccessor) vLhl).c();
			}
			else
			{
				// Unencrypted input is copied so that later steps can always read
				// decryptedAssertion.
				this.decryptedAssertion = this.assertion;
			}
		} 

		private void VerifyAssertion()
		{
			// The samlVersion passed here is the one that ParseAssertion has just set.
			AssertionIdAssigner vai = new AssertionIdAssigner(null, ((AuthenticatorBase)this).X(), this.samlVersion);
			vai.SetAssertionSource(this);
			string text = this.GetDecryptedAssertion();
			string visitor = text;
			// For a custom assertion path the canonicalized subtree is verified first, and visitor
			// keeps the plain subtree as a fallback.
			if (!this.assertionXPath.Equals("/Assertion"))
			{
                FeedParser xmlUtil = new FeedParser(null, new object()); 
                xmlUtil.Ys(true);
                xmlUtil.dRT(text);
                xmlUtil.YX(this.assertionXPath);
				visitor = xmlUtil.bD();
                text = FederatedTokenClient.CanonicalizeXml(text, this.assertionXPath, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments", "", true, false, true);
			}
			vai.w(text);
			try
			{
                // On success the verifier's key is taken only when no key is already set.
                vai.Z();
				if (this.outputKey == null)
				{
					this.outputKey = vai.r();
					this.outputKeyFromAssertion = true;
				}
			}
			catch (EdiException vhl)
			{
				// A retry with the plain subtree happens only for error 603 and only when av
				// reports the two texts as different; every other error propagates.
				if (vhl.G() == 603 && !ByteConverter.av(text, visitor))
				{
					vai.w(visitor);
                    vai.Z();
					if (this.outputKey == null)
					{
						this.outputKey = vai.r();
						this.outputKeyFromAssertion = true;
					}
				}
				else
				{
					throw vhl;
				}
			}
		}

		/// <summary>
		/// Builds exclusive or other canonical XML of the node at xpath using the given algorithm.
		/// The three flags and the prefix list are passed on to P unchanged.
		/// </summary>
		public static string CanonicalizeXml(string xml, string xpath, string algorithm, string namespacePrefixes, bool firstOption, bool secondOption, bool thirdOption)
		{
            C14nBase vsz = new C14nBase();			
			TextBuffer visitor2 = new TextBuffer();
            vsz.e(algorithm, visitor2);
            vsz.P(visitor2.y(), xpath, firstOption, secondOption, namespacePrefixes, thirdOption);
            vsz.f(xml, true);
			string res = vsz.b();
            return res;
		}

		/// <summary>
		/// 
		/// </summary>
		private void ParseAssertion()
		{
            this.parser.dig();
            this.parser.Ys(true); 
            this.parser.dRR(this.decryptedAssertion);
			// Results are reset before any check, so a failed parse leaves empty fields instead of
			// values from the previous assertion.
			this.claims = new ObjectList();
			this.nameId = "";
			this.notBefore = "";
			this.notOnOrAfter = "";
			if (!this.parser.YO(this.assertionXPath))
			{
				// Error 606 means the configured assertion path is not in the document.
				throw new EdiException(606, "Cannot find xpath: " + this.assertionXPath);
			}
            this.parser.YX(this.assertionXPath);
			// The version comes from the namespace of the selected element; any other namespace
			// throws 601.
			string text = this.GetSamlNamespaceUri();
			if (text.Equals("urn:oasis:names:tc:SAML:1.0:assertion"))
			{
				this.samlVersion = 0;
			}
			else if (text.Equals("urn:oasis:names:tc:SAML:2.0:assertion"))
			{
				this.samlVersion = 1;
			}
			else
			{
				throw new EdiException(601, "Unsupported saml version:" + text);
			}
            // The header is read first so that the issuer is known when later steps create claims.
            // A SAML 2.0 NameID is read here, while SAML 1.x names come from the statements.
            this.ReadAssertionHeader();
			if (this.samlVersion == 1)
			{
                this.ReadNameId();
			}
            this.ReadConditions();
            this.ReadAdvice();
            this.ReadStatements();
		}

		/// <summary>
		/// 
		/// </summary>
		private void ReadNameId()
		{
			// A missing Subject/NameID is tolerated: nameId stays empty and no claim is added.
			try
			{
                this.parser.YX(this.assertionXPath + "/Subject/NameID");
				string nameID = this.parser.bU();
				this.nameId = nameID;
				if (!ByteConverter.wM(nameID))
				{
                    NativeItem vJdx = new NativeItem("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", nameID, "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer()); 
					// These attributes come from the current selection, which is the NameID
					// element selected above.
					string textStr = this.GetCurrentAttribute("Format");
					if (!ByteConverter.wM(textStr))
					{
						vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", textStr);
					}
					string textStr2 = this.GetCurrentAttribute("NameQualifier");
					if (!ByteConverter.wM(textStr2))
					{
						vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/namequalifier", textStr2);
					}
					string textStr3 = this.GetCurrentAttribute("SPNameQualifier");
					if (!ByteConverter.wM(textStr3))
					{
						vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/spnamequalifier", textStr3);
					}
					string textStr4 = this.GetCurrentAttribute("SPProvidedId");
					if (!ByteConverter.wM(textStr4))
					{
						vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/spprovidedid", textStr4);
					}
					this.claims.Add(vJdx);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="paramName"></param>
		/// <returns></returns>
		private NativeItem FindClaim(string paramName)
		{
			// Linear search returning the first claim whose j() equals paramName, or null.
			int i = 0;
            while (i < this.claims.Count)
			{
				NativeItem vJdx = (NativeItem) this.claims[i];
				if (vJdx.j().Equals(paramName))
				{
					return vJdx;
				}
				i++;
			}
            return null;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="node"></param>
		private void AddSaml1NameIdentifier(FeedNode node)
		{
			// The check keeps this to one name-identifier claim per parse, even when several
			// statements each contain a Subject.
			if (this.FindClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier") == null)
			{
				FeedNode vTdx = node.oI("Subject");
				if (vTdx != null)
				{
					FeedNode vTdx2 = vTdx.oI("NameIdentifier");
					string requestXML = "";
					if (vTdx2 != null)
					{
						requestXML = vTdx2.vs();
					}
					if (!ByteConverter.wM(requestXML))
					{
						NativeItem vJdx = new NativeItem("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", requestXML, "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer());
						string d = this.GetNodeAttribute(vTdx, "Format");
						if (!ByteConverter.wM(d))
						{
							vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", d);
						}
						string d2 = this.GetNodeAttribute(vTdx, "NameQualifier");
						if (!ByteConverter.wM(d2))
						{
							vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/namequalifier", d2);
						}
						this.claims.Add(vJdx);
					}
				}
			}
		}

		/// <summary>
		/// return attribute value
		/// </summary>
		/// <param name="attrName"></param>
		/// <returns></returns>
		private string GetCurrentAttribute(string attrName)
		{
			return this.FindAttribute(null, attrName, null);
		}

		/// <summary>
		/// return attribute value
		/// </summary>
		/// <param name="node"></param>
		/// <param name="attrName"></param>
		/// <returns></returns>
		private string GetNodeAttribute(FeedNode node, string attrName)
		{
			return this.FindAttribute(node, attrName, null);
		}

		/// <summary>
		/// return attribute value
		/// </summary>
		/// <param name="node"></param>
		/// <param name="attrName"></param>
		/// <param name="paramAttrNameSpace"></param>
		/// <returns></returns>
		private string FindAttribute(FeedNode node, string attrName, string paramAttrNameSpace)
		{
			// With a null node the parser's current attribute list guh is searched.
			ObjectList vTC = this.parser.guh;
			if (node != null)
			{
				vTC = node.d;
			}

			for (int i = 0; i < vTC.Count; i++)
			{
				ElementAttribute vTC2 = (ElementAttribute)vTC[i];
				if (vTC2.A().Equals(attrName))
				{
					// Without a namespace the first attribute matching attrName wins. With one,
					// its b() value, or the node's D lookup of U() when b() fails wM, must equal
					// paramAttrNameSpace.
					if (ByteConverter.wM(paramAttrNameSpace))
					{
						return vTC2.M();
					}
					string obj = vTC2.b();
					if (ByteConverter.wM(obj) && !ByteConverter.wM(vTC2.U()) && node != null)
					{
						obj = node.D(vTC2.U());
					}
					if (obj.Equals(paramAttrNameSpace))
					{
						return vTC2.M();
					}
				}
			}
			// An empty string is returned when nothing matches.
			return "";
		}

		/// <summary>
		/// 
		/// </summary>
		private void ReadConditions()
		{
            this.audiences.y();
			if (this.parser.YO(this.assertionXPath + "/Conditions"))
			{
                this.parser.YX(this.assertionXPath + "/Conditions");
                // Without a Conditions element both dates stay empty, as ParseAssertion reset
                // them.
                this.SetNotBefore(this.GetCurrentAttribute("NotBefore"));
				this.SetNotOnOrAfter(this.GetCurrentAttribute("NotOnOrAfter"));
				if (this.parser.YO(this.assertionXPath + "/Conditions/AudienceRestriction"))
				{
                    this.parser.YX(this.assertionXPath + "/Conditions/AudienceRestriction");
					ObjectList vTC = this.parser.bp();
					// Every node under AudienceRestriction adds its text as one audience.
					for (int i = 0; i < vTC.Count; i++)
					{
						this.audiences.dCR(((FeedNode)vTC[i]).vs());
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private void ReadAdvice()
		{
			try
			{
				// A missing Advice element is tolerated.
				this.parser.YX(this.assertionXPath + "/Advice");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private void ReadStatements()
		{
			string text = this.assertionXPath;
			// The assertion root is selected again because earlier readers moved the selection.
			this.parser.YX(text);
			int num = this.parser.bq();
			string text2 = "AuthenticationStatement";
			string text3 = "AuthorizationDecisionStatement";
			// SAML 2.0 uses the shorter element names AuthnStatement and AuthzDecisionStatement;
			// SAML 1.x uses the longer ones set above.
			if (this.samlVersion == 1)
			{
				text2 = "AuthnStatement";
				text3 = "AuthzDecisionStatement";
			}
			for (int i = 0; i < num; i++)
			{
				FeedNode node = this.parser.JO(i);
				// Nodes with other names, such as Subject or Conditions, fall through without
				// effect.
				string text4 = node.M();
				if (text4.Equals("AttributeStatement"))
				{
					this.ReadAttributeStatement(node);
				}
				else if (text4.Equals(text2))
				{
					this.ReadAuthenticationStatement(node);
				}
				else if (text4.Equals(text3))
				{
                    this.ReadAuthorizationDecision(this.parser, node);
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="xmlUtil"></param>
		/// <param name="node"></param>
		private void ReadAuthorizationDecision(FeedParser xmlUtil, FeedNode node)
		{
			if (this.samlVersion == 0)
			{
				this.AddSaml1NameIdentifier(node);
			}
			string text = this.GetNodeAttribute(node, "Decision");
			// Decision and Resource attributes are required; without either one the whole parse
			// fails.
			if (ByteConverter.wM(text))
			{
				throw new EdiException("Decision node not find.");
			}
			string text2 = this.GetNodeAttribute(node, "Resource");
			if (ByteConverter.wM(text2))
			{
				throw new EdiException("Resource node not find.");
			}
			for (int i = 0; i < node.Z(); i++)
			{
				FeedNode vTdx = node.oD(i);
				if (vTdx.M().Equals("Action"))
				{
					string actionNamespace = vTdx.G();
					string text3 = vTdx.vs();
				}
				else if (vTdx.M().Equals("Evidence"))
				{
					for (int j = 0; j < vTdx.Z(); j++)
					{
						FeedNode vTdx2 = vTdx.oD(j);
						if (vTdx2.M().Equals("AssertionIDRef"))
						{
							string text3 = vTdx2.vs();
						}
						else if (vTdx2.M().Equals("AssertionURIRef"))
						{
							string text4 = vTdx2.vs();
						}
						else if (vTdx2.M().Equals("Assertion"))
						{
							string node2 = xmlUtil.M(vTdx2.V, vTdx2.gwp);
						}
						else if (vTdx2.M().Equals("EncryptedAssertion"))
						{
							string node3 = xmlUtil.M(vTdx2.V, vTdx2.gwp);
						}
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="node"></param>
		private void ReadAuthenticationStatement(FeedNode node)
		{
			if (this.samlVersion == 1)
			{
				this.ReadSaml2AuthnStatement(node);
				return;
			}
			this.ReadSaml1AuthenticationStatement(node);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="node"></param>
		private void ReadSaml1AuthenticationStatement(FeedNode node)
		{
			this.AddSaml1NameIdentifier(node);
			// For SAML 1.x, AuthenticationMethod is passed to AuthMethodMapper.Ex with 1. The
			// issuer serves as both issuer and original issuer.
			NativeItem vJdx = new NativeItem("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", AuthMethodMapper.Ex(this.GetNodeAttribute(node, "AuthenticationMethod"), 1), "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer());
			this.claims.Add(vJdx);
			vJdx = new NativeItem("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", this.GetNodeAttribute(node, "AuthenticationInstant"), "http://www.w3.org/2001/XMLSchema#dateTime", this.GetIssuer(), this.GetIssuer());
			this.claims.Add(vJdx);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="node"></param>
		private void ReadSaml2AuthnStatement(FeedNode node)
		{
			// The instant claim is added even when the attribute is missing, which gives an empty
			// value.
			string text = this.GetNodeAttribute(node, "AuthnInstant");
			NativeItem vJdx = new NativeItem("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", text, "http://www.w3.org/2001/XMLSchema#dateTime", this.GetIssuer(), this.GetIssuer());
			this.claims.Add(vJdx);
			FeedNode vTdx = node.oI("AuthnContext");
			if (vTdx != null)
			{
				FeedNode vTdx2 = vTdx.oI("AuthnContextClassRef");
				if (vTdx2 != null)
				{
					string vs = vTdx2.vs();
					// The method claim is added only when AuthnContextClassRef has text; that text
					// is passed to AuthMethodMapper.Ex with 2.
					if (!ByteConverter.wM(vs))
					{
						vJdx = new NativeItem("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", AuthMethodMapper.Ex(vs, 2), "http://www.w3.org/2001/XMLSchema#string", this.GetIssuer(), this.GetIssuer());
						this.claims.Add(vJdx);
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="node"></param>
		private void ReadAttributeStatement(FeedNode node)
		{
			if (this.samlVersion == 0)
			{
				this.AddSaml1NameIdentifier(node);
			}

			for (int i = 0; i < node.Z(); i++)
			{
				FeedNode vTdx = node.oD(i);
				if (vTdx.M().Equals("Attribute"))
				{
					string text = vTdx.M();
					// OriginalIssuer is looked for in two namespaces in turn; when neither has it,
					// the assertion's issuer is used.
					string text2 = this.FindAttribute(vTdx, "OriginalIssuer", "http://schemas.xmlsoap.org/ws/2009/09/identity/claims");
					if (ByteConverter.wM(text2))
					{
						text2 = this.FindAttribute(vTdx, "OriginalIssuer", "http://schemas.microsoft.com/ws/2008/06/identity");
					}
					string textStr = "";
					string textStr2 = "";
					if (this.samlVersion == 1)
					{
						text = this.GetNodeAttribute(vTdx, "Name");
						textStr = this.GetNodeAttribute(vTdx, "NameFormat");
						textStr2 = this.GetNodeAttribute(vTdx, "FriendlyName");
					}
					else if (this.samlVersion == 0)
					{
						string d = this.GetNodeAttribute(vTdx, "AttributeName");
						string text3 = this.GetNodeAttribute(vTdx, "AttributeNamespace");
						if (!ByteConverter.wM(text3) && !text3.EndsWith("/", StringComparison.Ordinal))
						{
							text3 += "/";
						}
						text3 += d;
						text = text3;
					}
					for (int j = 0; j < vTdx.Z(); j++)
					{
						FeedNode vTdx2 = vTdx.oD(j);
						if (vTdx2.M().Equals("AttributeValue"))
						{
							string d = this.GetNodeAttribute(vTdx2, "type");
							string d2 = "";
							string text4 = "";
							if (!ByteConverter.wM(d))
							{
								// A type such as "xs:string" becomes vTdx2.D("xs") + "#string". A
								// type with no colon, or one at either end, becomes "#" + type,
								// such as "#string", and a missing type gives "".
								int num2 = d.IndexOf(":", StringComparison.Ordinal);
								if (num2 > 0 && num2 < d.Length - 1)
								{
									string text5 = ByteConverter.ap(d, num2 + 1);
									string d3 = ByteConverter.Nd(d, 0, num2);
									d2 = vTdx2.D(d3);
									d = text5;
								}
								text4 = d2 + "#" + d;
							}
							if (ByteConverter.wM(text2))
							{
								text2 = this.GetIssuer();
							}
							string text6 = vTdx2.vs();
							// One claim is created for each AttributeValue, so an attribute with
							// three values yields three claims of the same type.
							NativeItem vJdx = new NativeItem(text, text6, text4, this.GetIssuer(), text2);
							if (this.samlVersion == 1)
							{
								if (!ByteConverter.wM(textStr))
								{
									vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/attributename", textStr);
								}
								if (!ByteConverter.wM(textStr2))
								{
									vJdx.e("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/displayname", textStr2);
								}
							}
							if (this.samlVersion == 0)
							{
								// Only the first value of the name claim type fills nameId, and
								// only for SAML 1.x.
								if (ByteConverter.wM(this.nameId) && text.Equals(this.nameClaimType))
								{
									this.nameId = text6;
								}
							}
							this.claims.Add(vJdx);
						}
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private void ReadAssertionHeader()
		{
			if (this.GetSamlVersion() == 0)
			{
                // For SAML 1.x, realm gets the TG value for AssertionID and requestId the value
                // for IssueInstant; GetRealm and GetRequestId return these.
                this.SetRealm(this.parser.TG("AssertionID"));
                this.SetIssuer(this.parser.TG("Issuer"));
                this.SetRequestId(this.parser.TG("IssueInstant"));
				this.samlVersionText = this.parser.TG("MajorVersion") + "." + this.parser.TG("MinorVersion");
			}
			else if (this.GetSamlVersion() == 1)
			{
                this.SetRealm(this.parser.TG("ID"));
                this.SetRequestId(this.parser.TG("IssueInstant"));
				this.samlVersionText = this.parser.TG("Version");
				// SAML 2.0 puts the issuer in an element, so it is read from the Issuer node
				// instead of an attribute.
				if (this.parser.YO(this.assertionXPath + "/Issuer"))
				{
                    this.parser.YX(this.assertionXPath + "/Issuer");
                    this.SetIssuer(this.parser.bC());
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="uriNamespace"></param>
		/// <param name="soapAddr"></param>
		private void AcquireKerberosAssertion(string uriNamespace, string soapAddr)
		{
            this.jS(soapAddr);
            this.dWm(this.bl());
            this.wt(this.bn());
            this.sa(true);
            this.pJ();
            string uriData = ByteConverter.wM(this.pQ()) ? "host/" + this.bl() : this.pQ();

            string text = this.Wi("kerberos", "", "", uriData, "");
            byte[] array = this.wp();

			string[] array2 = new string[2];
			DateFormatter cxe = new DateFormatter();
			DateFormatter cxe2 = new DateFormatter().O(this.tokenLifetime);
			// This flow uses millisecond precision (.fff), unlike CreateTimestamps.
			array2[0] = cxe.M("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
			array2[1] = cxe2.M("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
			string textXml = SamlTokenFactory.V(array2, text, uriNamespace, soapAddr);
			// Line breaks and double spaces are removed before signing; any edit to the request
			// text must happen before this point, because the signed text is what gets posted.
			textXml = textXml.Replace("\r\n", "").Replace("  ", "");
			XmlSignatureProcessor vak = new XmlSignatureProcessor(null, new object());
			vak.ddB("WSTrustXMlSig=true");
			vak.w(textXml);
			// The HMAC-SHA1 key is the byte array from wp(), taken after the Wi call.
			vak.SetSignatureMethod("HMAC-SHA1");
			vak.SetKeyBytes(array);
			vak.SetSignatureCount(4);
			vak.SetBaseUri("/Envelope/Header/Security");
			// One reference covers the Security/Timestamp element, with exclusive canonicalization
			// and a SHA1 digest.
			XmlReference vLx = new XmlReference();
			vLx.SetTransforms("EXC_C14N");
			vLx.SetDigestMethod("SHA1");
			vLx.SetTypeUri("_0");
			vLx.SetUri("/Envelope/Header/Security/Timestamp");
			vak.GetSignatureList().Add(vLx);
			string text2 = "<KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#uuid-92c3368e-c9c8-4f9e-8ab9-b75313d0f382-1\"/></o:SecurityTokenReference></KeyInfo>";
			vak.ddB("KeyInfoXML=" + text2);
            vak.SignXml();
            string text3 = ((IDataValueAccessor) vak).c();
            string xml = this.PostRequest(soapAddr, text3, "application/soap+xml;charset=utf-8");
            // The token from the response goes through the normal decrypt, parse and verify steps.
            this.ProcessAssertion(this.ReadRequestedToken(xml));
		}

		/// <summary>
		/// 
		/// </summary>
		private void ResetTrafficLogs()
		{
			// Called at the start of both acquisitions; cookie requests append to whatever the
			// last acquisition left.
			this.rawRequest = new EscapingBuilder();
			this.rawResponse = new EscapingBuilder();
		}

		/// <summary>
		/// 
		/// </summary>
		private void LogRequest()
		{
			if (this.rawRequest == null)
			{
				this.rawRequest = new EscapingBuilder();
			}
			// The request bytes are taken from ejz, or from AuthenticatorBase.d when ejz is null.
			byte[] xmlBuffer = (this.ejz != null ? this.ejz : AuthenticatorBase.d);
			this.rawRequest.dCh(ByteConverter.su(xmlBuffer));
			this.rawRequest.dCh(ByteConverter.su(this.eka.V()));
			// A line of equals signs separates one exchange from the next in the transcript.
			this.rawRequest.dCh("\r\n====================\r\n");
		}

		/// <summary>
		/// 
		/// </summary>
		private void LogResponse()
		{
			if (this.rawResponse == null)
			{
				this.rawResponse = new EscapingBuilder();
			}
            // Three parts are appended, separated by CRLF: bz(), Rs() and the decoded RU() bytes.
            this.rawResponse.dCh(this.bz());
            this.rawResponse.dCh("\r\n");
            this.rawResponse.dCh(this.Rs());
            this.rawResponse.dCh("\r\n");
            this.rawResponse.dCh(ByteConverter.su(this.RU()));
            this.rawResponse.dCh("\r\n====================\r\n");
		}

		/// <summary>
		/// These callbacks take no action.
		/// </summary>
		public void OnRequestStarted(string value) { }
		public void OnRequestCompleted(string value) { }
		public void OnHeaderAdded(string name, string value, string extra, bool flag) { }
		public void OnResponseStarted(string value) { }
		public void OnCookiesReceived(string value, string[] values) { }
		public void OnRedirect(string value) { }
		public void OnError(string value) { }
		public void OnTimeout(string value) { }
		public void OnAuthChallenge(string name, string value) { }
		public void OnBodyWritten(string name, string value, string extra, bool flag) { }
		public void OnProgress(string name, string value) { }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="strNode"></param>
		public void SelectNode(string strNode)
		{
			// These accessors work on the shared parser, so results depend on the last
			// ProcessAssertion and any selection made since.
			this.parser.YX(strNode);
		}

		public string GetDocumentText()
		{
			string text = this.parser.bx();
			return text;
		}

		public ObjectList GetAllNodes()
		{
			return this.parser.bb();
		}

		public ObjectList GetSelectedNodes()
		{
			return this.parser.bp();
		}

		public string GetSelectedText()
		{
            string output = this.parser.bs();
            return output;
		}

		public string GetSamlNamespaceUri()
		{
            // ParseAssertion reads this right after selecting the assertion root to decide the
            // SAML version.
            string output = this.parser.bt();
            return output;
		}

		public string GetNodeName()
		{
            string output = this.parser.bG();
            return output;
		}

		public string GetNodeNamespace()
		{
            string output = this.parser.bL();
            return output;
		}

		public string GetNodeInnerXml()
		{
            string output = this.parser.bD();
            return output;
		}

		public string GetNodeInnerText()
		{
            string output = this.parser.bU();
            return output;
		}

		public void ThrowNotSupportedPrimary(string textStr)
		{
			// All four of these methods throw error -1 whatever argument they receive.
			throw new EdiException(-1, "not supported.");
		}

		public void ThrowNotSupportedSecondary(string textName)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void ThrowNotSupportedTertiary(string textStr)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void ThrowNotSupportedQuaternary(string textVal)
		{
			throw new EdiException(-1, "not supported.");
		}
	}
}

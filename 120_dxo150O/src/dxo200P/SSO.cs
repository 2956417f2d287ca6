/*
 * Shared base for the Xero operations. DN must run first: it stores the connection in cro and sets
 * the resource name crn and the schema j, which every later helper reads. De and p prepare request
 * headers, and h/M build the Authorization value for PUBLIC, PARTNER, OAUTH2 or PKCE. Y turns a
 * failed response into an exception. While the error body is parsed, crp is true and the parsers
 * call back into this object, which lets OR fill O with the fields Y reports. The flag b decides
 * whether a 404 is an error.
 */
using System;
using System.Text;
namespace dxo200P
{
	internal partial class SSO : Sj, Sx, SF
	{
		/// <summary>
		/// The Resource value from the connection, such as "Payments" or "Associations"; subclasses
		/// branch on it and build it into URLs.
		/// </summary>
		protected internal string crn;

		/// <summary>
		/// The OAuth state built by the most recent call to M.
		/// </summary>
		protected internal SMI U;

		protected internal RGR cro;

		/// <summary>
		/// Error fields gathered while Y parses an error body; when nothing was collected it stays
		/// null, and Y falls back to the status line.
		/// </summary>
		protected internal Rcx O;

		/// <summary>
		/// True only while Y is parsing an error response; the finally block in Y always resets it.
		/// </summary>
		protected internal bool crp;

		/// <summary>
		/// When true, Y throws on a 404 like any other failure; when false, a 404 makes Y return
		/// normally, which delete operations use.
		/// </summary>
		protected internal bool b;

		protected internal SSO.Rw j;

		/// <summary>
		/// Holds the last certificate-store failure so M can add it to its message once every
		/// lookup has failed.
		/// </summary>
		private Exception certificateError;

		protected internal void DN(RGR connection)
		{
			this.cro = connection;
			this.crn = Fe.hD(this.cro.wU("Resource"), "");
			// The schema is lowercased before comparison, so "PayrollAUS" and "payrollaus" both
			// select PSPayroll. A name matching none of the five leaves j as it was.
			string schema = Fe.hD(this.cro.wU("Schema"), "Accounting").ToLower();
			if (!schema.Equals("accounting"))
			{
				if (!schema.Equals("payrollaus"))
				{
					if (!schema.Equals("files"))
					{
						if (!schema.Equals("assets"))
						{
							if (schema.Equals("projects"))
							{
								this.j = SSO.Rw.PSProjects;
							}
						}
						else
						{
							this.j = SSO.Rw.PSAssets;
						}
					}
					else
					{
						this.j = SSO.Rw.PSFiles;
					}
				}
				else
				{
					this.j = SSO.Rw.PSPayroll;
				}
			}
			else
			{
				this.j = SSO.Rw.PSAccounting;
			}
		}

		protected internal void De(Rcx settings)
		{
			string authMode = settings.lS("XeroAppAuthentication");
			// A UserAgent is added only for these four modes and only when none is already set, so
			// a value the caller supplies is kept.
			bool usesOAuth = Fe.hW(authMode, "PUBLIC") || Fe.hW(authMode, "PARTNER") || Fe.hW(authMode, "OAUTH2") || Fe.hW(authMode, "PKCE");
			string clientId = Fe.hD(settings.lS("OAuthClientID"), "(unknown consumer token)");
			bool needsUserAgent = usesOAuth && settings.lS("UserAgent") == null;
			if (needsUserAgent)
			{
				settings.xI("UserAgent", "Consumer " + clientId + " via EvdeFen Provider Engine");
			}
		}

		/// <summary>
		/// Returns null both when loading fails (the failure is stored in certificateError) and
		/// when the loaded certificate's subject differs from the one requested. A subject of "*"
		/// accepts whichever certificate was loaded.
		/// </summary>
		private MvD LoadCertificate(string subject, SMG signer, string url, string method)
		{
			MvD result;
			try
			{
				MvD certificate = new MvD();
				certificate.Q("UseInternalSecurityAPI=True");
				certificate.Y(signer.aM(method, url));
				certificate.L(0);
				certificate.f();
				certificate.i(Fe.hD(this.cro.wU("CertificateStore"), ""));
				certificate.B(Fe.hD(this.cro.wU("CertificateStoreType"), ""));
				certificate.n(Fe.hD(this.cro.wU("CertificateStorePassword"), ""));
				certificate.f(subject);
				if (Fe.hW(subject, "*") || Fe.hW(subject, certificate.i()))
				{
					result = certificate;
					return result;
				}
			}
			catch (Mvx ex)
			{
				this.certificateError = ex;
			}
			result = null;
			return result;
		}

		public void p(RT request, string operation, bool requireTenant)
		{
			string tenantId = Fe.hD(this.cro.wU("TenantId"), "");
			// The mode is uppercased here, so "oauth2" still requires a tenant. M, by contrast,
			// compares the mode exactly as given.
			string authMode = Fe.hD(this.cro.wU("XeroAppAuthentication"), "PUBLIC").ToUpper();
			bool usesOAuth2 = authMode.Equals("OAUTH2") || authMode.Equals("PKCE");
			// Calls with requireTenant false, or in PUBLIC and PARTNER modes, send no tenant
			// header.
			if (requireTenant && usesOAuth2)
			{
				if (Fe.Dq(tenantId))
				{
					throw new vx("XeroOpsCore", "Tenant ID required when querying " + operation + " with OAUTH mode");
				}
				request.o("Xero-tenant-id", tenantId);
			}
		}

		public string h(string url, string method)
		{
			string authMode = Fe.hD(this.cro.wU("XeroAppAuthentication"), "OAUTH2");
			string clientId = Fe.hD(this.cro.wU("OAuthClientId"), "");
			string clientSecret = Fe.hD(this.cro.wU("OAuthClientSecret"), "");
			string accessToken = Fe.hD(this.cro.wU("OAuthAccessToken"), "");
			string accessTokenSecret = Fe.hD(this.cro.wU("OAuthAccessTokenSecret"), "");
			return this.M(url, method, authMode, clientId, clientSecret, accessToken, accessTokenSecret);
		}

		public string M(string url, string method, string authMode, string clientId, string clientSecret, string accessToken, string accessTokenSecret)
		{
			// PARTNER, OAUTH2 and PKCE need an access token; only PARTNER also needs the token
			// secret.
			if ((authMode.Equals("PARTNER") || authMode.Equals("OAUTH2") || authMode.Equals("PKCE")) && Fe.Dq(accessToken))
			{
				throw new vx("XeroOpsGetData", "OAuthAccessToken must be set.");
			}
			if (authMode.Equals("PARTNER") && Fe.Dq(accessTokenSecret))
			{
				throw new vx("XeroOpsGetData", "OAuthAccessTokenSecret must be set.");
			}
			this.U = new SMI();
			this.U.Q(clientId);
			this.U.Tv(clientSecret);
			this.U.To(accessToken);
			this.U.TN(accessTokenSecret);
			if (authMode.Equals("PARTNER"))
			{
				this.U.TC("RSA-SHA1");
				SMG signer = new SMG(this.cro);
				signer.Db(this.U.f());
				signer.DH(this.U.E());
				signer.DZ(this.U.LL());
				signer.Ux(this.U.n());
				signer.Uv(this.U.z());
				signer.UF(this.U.LX());
				// These oauth_* values are set on the signer before any certificate is loaded,
				// since LoadCertificate passes signer.aM(method, url) into the certificate.
				signer.ay("oauth_consumer_key", signer.UN());
				signer.ay("oauth_nonce", Fe.d());
				signer.ay("oauth_signature_method", signer.UZ());
				signer.ay("oauth_timestamp", string.Concat(signer.Pa()));
				signer.ay("oauth_token", signer.Pv());
				signer.ay("oauth_version", signer.Px());
				string subject = Fe.hD(this.cro.wU("CertificateSubject"), "*");
				MvD certificate = this.LoadCertificate(subject, signer, url, method);
				// If the exact subject isn't found, it is retried with its comma-separated parts
				// reversed. For example, the three parts "A", "B", "C" are rejoined as "C, B, A".
				if (certificate == null && subject.Contains(","))
				{
					RDM reversedSubject = new RDM();
					string[] parts = Fe.KB(subject, ',');
					reversedSubject.lb(parts[parts.Length - 1]);
					int index;
					for (index = parts.Length - 2; index >= 0; index--)
					{
						reversedSubject.lb(", ");
						reversedSubject.lb(parts[index]);
					}
					certificate = this.LoadCertificate(reversedSubject.ToString(), signer, url, method);
				}
				if (certificate == null)
				{
					// certificateError is cleared so the message below reflects only the "*"
					// lookup. If even that fails, the store itself can't be read; otherwise the
					// first certificate's subject is shown to help pick the right subject.
					this.certificateError = null;
					MvD firstCertificate = this.LoadCertificate("*", signer, url, method);
					if (firstCertificate == null)
					{
						string message = "Could not access certificate due to underlying error. " + Fe.aY(this.certificateError) + ". Store: " + this.cro.wU("CertificateStore") + "; Type = " + this.cro.wU("CertificateStoreType");
						throw new vx("XeroOpsCore", message, this.certificateError);
					}
					throw new vx("XeroOpsCore", "Could not find a matching certificate in the store. First certificate found was: " + firstCertificate.i());
				}
				else
				{
					certificate.p();
					signer.Uj(certificate.n());
					return signer.aG(method, url);
				}
			}
			else
			{
				if (authMode.Equals("PUBLIC"))
				{
					try
					{
						return SMw.MO(this.U, method, url);
					}
					catch (Exception ex)
					{
						string oauthError = this.U.LQ();
						if (!Fe.Dq(oauthError))
						{
							throw new vx("XeroOpsCore", "Failure during OAuth: " + oauthError);
						}
						throw new vx("XeroOpsCore", "Failure during OAuth: " + Fe.aY(ex));
					}
				}
				// OAUTH2, PKCE and any other mode not handled above fall through to a bearer
				// token, with no call to SMw.
				return "Bearer " + accessToken;
			}
		}

		public void Y(RGR connection, vx error, string response, RlP headers)
		{
			string contentType = (string)headers.Y("content-type");
			bool isJson = contentType != null && contentType.Contains("json");
			bool isXml = contentType != null && contentType.Contains("xml");
			// Rate-limit errors are classified by the x-rate-limit-problem header. "minute" and
			// "concurrent" stay Fq errors, which tell the caller to wait longer. Any other value
			// becomes a plain error for the daily limit, and without the header the original error
			// is rethrown.
			if (error is Fq)
			{
				if (!headers.ContainsKey("x-rate-limit-problem"))
				{
					throw error;
				}
				string rateProblem = (string)headers.Y("x-rate-limit-problem");
				if (Fe.hW(rateProblem, "minute"))
				{
					throw new Fq("XeroReceiveData", "Exceeded minute limit, try increasing RetryWaitTime");
				}
				if (Fe.hW(rateProblem, "concurrent"))
				{
					throw new Fq("XeroReceiveData", "Exceeded concurrent limit, try increasing RetryWaitTime");
				}
				throw new vx("XeroReceiveData", "Exceeded daily Xero request limit");
			}
			else
			{
				string status = error.OR();
				try
				{
					try
					{
						this.crp = true;
						if (isXml)
						{
							MM xmlParser = new MM(connection);
							xmlParser.m(this);
							xmlParser.h(null, "/ApiException", true);
							xmlParser.B(response);
							xmlParser.T();
						}
						else if (isJson)
						{
							// A JSON body that is a single quoted string has no fields to parse,
							// so O is built directly with type "Unknown error" and the decoded
							// text as detail.
							if (response.StartsWith("\""))
							{
								this.O = connection.DF();
								this.O.xI("type", "Unknown error");
								this.O.xI("detail", Fe.KO(response, true));
							}
							else
							{
								SH jsonParser = new SH(connection);
								jsonParser.u(this);
								jsonParser.E(true);
								jsonParser.h(1);
								jsonParser.W("/");
								jsonParser.Y(response, "/");
							}
						}
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					this.crp = false;
				}
				// Everything except a 404 with b false throws. The messages are tried in order: no
				// parsed fields, validation error message, first field validation error, then
				// type/detail. If none of these match, the status with the cleaned response text
				// is used.
				if (this.b || !status.Contains("404 Not Found"))
				{
					string detail = response;
					try
					{
						detail = Fe.DC(detail);
					}
					catch (Exception)
					{
					}
					if (detail.Equals(""))
					{
						detail = "Please refer to the log file for more information.";
					}
					if (this.O == null)
					{
						throw new vx("XeroReceiveData", status + ": " + detail);
					}
					if (!Fe.Dq(this.O.lS("Elements_DataContractBase_ValidationErrors_ValidationError_Message")))
					{
						throw new vx("XeroReceiveData", string.Concat(new string[]
						{
							this.O.lS("ErrorNumber"),
							": ",
							this.O.lS("Message"),
							": ",
							this.O.lS("Elements_DataContractBase_ValidationErrors_ValidationError_Message")
						}));
					}
					if (!Fe.Dq(this.O.lS("Elements_DataContractBase_ValidationErrors_ValidationError_Message")))
					{
						throw new vx("XeroReceiveData", this.O.lS("ErrorNumber") + ": " + this.O.lS("Elements_DataContractBase_ValidationErrors_ValidationError_Message"));
					}
					if (!Fe.Dq(this.O.lS("fieldValidationErrors.0.title")))
					{
						throw new vx("XeroReceiveData", this.O.lS("fieldValidationErrors.0.title") + ": " + this.O.lS("fieldValidationErrors.0.localisedMessage"));
					}
					if (!Fe.Dq(this.O.lS("detail")))
					{
						throw new vx("XeroReceiveData", this.O.lS("type") + ": " + this.O.lS("detail"));
					}
					throw new vx("XeroReceiveData", status + ": " + detail);
				}
				else
				{
					return;
				}
			}
		}

		public void OS(OMl<Rcx> rows)
		{
		}

		public void OR(RGR connection)
		{
			// Called with the connection while an error body is parsed; the fields it collects
			// become O, which Y reads after parsing.
			this.O = connection.DM();
		}

		protected internal void Db(string resourceId)
		{
			// Rejects any ID that Fe.Dm would change, so only IDs that come back unchanged reach
			// the URL.
			string sanitized = Fe.Dm(resourceId);
			bool invalid = !resourceId.Equals(sanitized);
			if (invalid)
			{
				throw new vx("XeroOpsReceiveData", resourceId + " is not a valid resource ID");
			}
		}

		protected internal string DH(string value)
		{
			// A '|' at index 0, or no '|' at all, leaves the value unchanged. Otherwise the text
			// after the first '|' is handed to RDj.s.
			int separator = value.IndexOf('|');
			string result;
			if (separator > 0)
			{
				result = RDj.s(value, separator + 1);
			}
			else
			{
				result = value;
			}
			return result;
		}

		protected internal string DT(string value)
		{
			RDM encoded = new RDM();
			for (int i = 0; i < value.Length; i++)
			{
				char current = value[i];
				// Characters in this list pass through; each other character is written as its
				// UTF-8 bytes in uppercase hex, e.g. a space becomes "%20" and "é" becomes
				// "%C3%A9".
				if ("!'()-.,=@;$0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz~".IndexOf(current) >= 0)
				{
					encoded.lb(current);
				}
				else
				{
					byte[] bytes = Encoding.UTF8.GetBytes(current.ToString());
					foreach (byte part in bytes)
					{
						encoded.lb("%" + Convert.ToString(part > 0 ? part : part + 256, 16).ToUpper());
					}
				}
			}
			return encoded.ToString();
		}
	}
}

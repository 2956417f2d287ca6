/*
 * Token request whose authorize, token and refresh URLs come either from the login-host templates
 * for AzureEnvironment or from an ADFSServer. The constructor rebuilds the shared static URL
 * tables and keeps either a resource (w) or a scope (K), depending on the endpoint version. NM
 * resolves the tenant j and the server O and recomputes the endpoints before calling base.NM. NJ
 * writes resource or scope, enforces the tenant rule for CLIENT, and forces the grant type to
 * CLIENT or CODE where needed.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
namespace rxo220u
{
	internal class Sde : SdI
	{
		public static string[] G = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/authorize",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
			"{0}/adfs/oauth2/authorize"
		};
		public static string[] y = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/token",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
			"{0}/adfs/oauth2/token"
		};
		public static string[] dcm = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/token",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
			"{0}/adfs/oauth2/token"
		};
		public static string[] d = new string[]
		{
			"https://login.microsoftonline.com/{0}/adminconsent",
			"https://login.microsoftonline.com/{0}/v2.0/adminconsent"
		};
		public static string l = "ADFSServer";
		public static string q = "ApiVersion";
		public static string N = "IncludeNavigationProperties";
		public static string M = "OrganizationUrl";
		public static string f = "AzureTenant";
		public static string dcn = "Tenant";
		public static string R = "http://localhost:33333";
		private string endpointVersion;
		private string authScheme;
		public string O = null;
		public string w = null;
		/// <summary>
		/// j starts as "common". NJ rejects the CLIENT grant while j still holds that value.
		/// </summary>
		public string j = "common";
		public string K = null;
		private bool adminConsent = false;
		public Sde(string resource, cOA parameters)
		{
			this.endpointVersion = parameters.MH("oauthendpointversion");
			this.n = "2.0";
			string text = pO.Qf(parameters.MH("AzureEnvironment"), "GLOBAL");
			// These assignments replace static arrays shared by every Sde, so the most recently
			// built instance decides the templates for all of them. Slots 0 and 1 come from Slt
			// with arguments 1 and 2. Slot 2 keeps the "{0}/adfs" form, and d has no slot 2.
			Sde.G = new string[]
			{
				Slt.m(text, "{0}", 1),
				Slt.m(text, "{0}", 2),
				"{0}/adfs/oauth2/authorize"
			};
			Sde.y = new string[]
			{
				Slt.f(text, "{0}", 1),
				Slt.f(text, "{0}", 2),
				"{0}/adfs/oauth2/token"
			};
			Sde.dcm = new string[]
			{
				Slt.f(text, "{0}", 1),
				Slt.f(text, "{0}", 2),
				"{0}/adfs/oauth2/token"
			};
			Sde.d = new string[]
			{
				Slt.b(text, "{0}", 1),
				Slt.b(text, "{0}", 2)
			};
			// Runs here with j "common" and no O, and runs again in NM once the tenant and server
			// are known.
			this.UpdateEndpoints();
			Sde.C(parameters);
			// When oauthendpointversion passes the "2.0" check, only the scope K is kept.
			// Otherwise the resource w comes from the constructor argument.
			bool flag = !pO.QN(this.endpointVersion, "2.0");
			if (!flag)
			{
				this.K = parameters.MH("scope");
			}
			else
			{
				this.w = resource;
			}
		}
		public static void C(cOA parameters)
		{
			parameters.NH("errormessagepath", "/json/error_description");
			parameters.NH("errorcodepath", "/json/error_codes");
		}
		protected internal override void NM(cef context, cOA parameters)
		{
			Xl connection = (Xl)context.kX("connection");
			this.authScheme = connection.DJ("");
			bool flag = pO.YF(connection.DJ("AzureADResource"));
			if (!flag)
			{
				this.w = connection.DJ("AzureADResource");
			}
			// Tenant order: connection Tenant, then parameter Tenant, then connection AzureTenant,
			// then parameter AzureTenant. The first one pO.YF does not flag wins. If all are
			// flagged, j stays "common".
			flag = pO.YF(connection.DJ(Sde.dcn));
			if (!flag)
			{
				this.j = connection.DJ(Sde.dcn);
			}
			else
			{
				flag = pO.YF(parameters.MH(Sde.dcn));
				if (!flag)
				{
					this.j = parameters.MH(Sde.dcn);
				}
				else
				{
					flag = pO.YF(connection.DJ(Sde.f));
					if (!flag)
					{
						this.j = connection.DJ(Sde.f);
					}
					else
					{
						flag = pO.YF(parameters.MH(Sde.f));
						if (!flag)
						{
							this.j = parameters.MH(Sde.f);
						}
					}
				}
			}
			flag = pO.YF(connection.DJ(Sde.l));
			if (!flag)
			{
				// Any ADFSServer value, after pO.br, sets O. This makes UpdateEndpoints use slot 2
				// regardless of the endpoint version.
				this.O = pO.br(connection.DJ(Sde.l), true);
			}
			flag = pO.YF(this.j);
			if (!flag)
			{
				this.UpdateEndpoints();
			}
			// base.NM runs after UpdateEndpoints, so connection values for OAuthAuthorizationUrl,
			// OAuthAccessTokenUrl and OAuthRefreshTokenURL still override the computed T, q and W.
			base.NM(context, parameters);
		}
		protected internal override void NJ(cef context, cOA parameters)
		{
			// A granttype parameter fills l only when NM left it null.
			bool flag = base.l != null || pO.YF(parameters.MH("granttype"));
			if (!flag)
			{
				base.l = parameters.MH("granttype");
			}
			flag = pO.YF(this.w);
			if (!flag)
			{
				parameters.NI("oauthparam:resource", this.w);
				parameters.NI("param:resource", this.w);
			}
			else
			{
				// With no resource, the scope is sent unless the grant is PASSWORD.
				flag = (pO.YF(this.K) || pO.QN(base.l, "PASSWORD"));
				if (!flag)
				{
					parameters.NI("oauthparam:scope", this.K);
					parameters.NI("param:scope", this.K);
				}
			}
			// Read before base.NJ runs, so oauth_use_jwt is decided by the values as they stood on
			// entry.
			string text = pO.Qf(parameters.MH(""), this.authScheme);
			base.NJ(context, parameters);
			flag = !pO.QN(text, "AzureADOpenID");
			if (!flag)
			{
				parameters.NI("oauth_use_jwt", "false");
			}
			parameters.NI("authscheme", "NONE");
			flag = !(base.l == null || !pO.QN(base.l, "CLIENT"));
			if (flag)
			{
				flag = !pO.QN(this.endpointVersion, "2.0");
				if (!flag)
				{
					flag = !(pO.YF(this.K) || this.K.Contains("/.default") || this.K.IndexOf("https://") <= -1);
					if (flag)
					{
						string[] array = pO.fV(this.K, true, ' ');
						int i = 0;
						while (i < array.Length)
						{
							flag = (array[i].IndexOf("https://") == 0);
							if (flag)
							{
								string text2 = "https://" + pO.WF(array[i]) + "/.default";
								parameters.NI("oauthparam:scope", text2);
								parameters.NI("param:scope", text2);
								break;
							}
							i++;
						}
					}
					parameters.NI("other_options", " ");
				}
				// A CLIENT grant throws when no tenant was resolved and j is still "common".
				flag = this.j.Equals("common");
				if (flag)
				{
					throw new Af("500", "When the client credential grant type, the Tenant must be specified!");
				}
			}
			// Forces l to "CLIENT" after the CLIENT tenant check has already run. That check
			// therefore applies here only when l was already CLIENT on entry.
			flag = pO.QN(this.authScheme, "azureServicePrincipal");
			if (flag)
			{
				base.l = "CLIENT";
				parameters.NI("other_options", " ");
				parameters.NI("grant_type", "client");
			}
			else
			{
				// Otherwise a null l, or adminConsent, falls back to "CODE".
				flag = (base.l != null && !this.adminConsent);
				if (!flag)
				{
					base.l = "CODE";
				}
			}
		}
		private void UpdateEndpoints()
		{
			int num = (pO.QN(this.endpointVersion, "2.0") ? 1 : 0);
			bool flag = pO.YF(this.O);
			if (!flag)
			{
				num = 2;
				bool flag2 = !this.O.ToLower().StartsWith("http:") && !this.O.ToLower().StartsWith("https:");
				if (flag2)
				{
					this.O = "https://" + this.O;
				}
				this.T = pO.rr(Sde.G[num], new string[]
				{
					this.O
				});
				base.q = pO.rr(Sde.y[num], new string[]
				{
					this.O
				});
				this.W = pO.rr(Sde.dcm[num], new string[]
				{
					this.O
				});
			}
			else
			{
				this.T = pO.rr((!this.adminConsent) ? Sde.G[num] : Sde.d[num], new string[]
				{
					this.j
				});
				base.q = pO.rr(Sde.y[num], new string[]
				{
					this.j
				});
				this.W = pO.rr(Sde.dcm[num], new string[]
				{
					this.j
				});
			}
		}
	}
}

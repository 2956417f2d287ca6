/*
 * Azure-specific OAuth client that chooses authorize, token and refresh URLs from the environment,
 * tenant, endpoint version and optional ADFS server, then shapes the request parameters. The
 * constructor rebuilds the static URL template arrays from the AzureEnvironment attribute, so
 * every construction replaces them for all instances. It then builds endpoints with the default
 * common tenant. LoadConnectionSettings later takes tenant and ADFS server from the connection and
 * rebuilds the endpoints before the base class applies explicit URL settings. PrepareRequest sets
 * resource or scope and enforces the client-credential rules around the base request set-up.
 */
using System;
using MelmeTro;

namespace dwo200f
{
	internal class AzureOAuthClient: OAuthClient
	{
		/// <summary>
		/// Templates are indexed 0 for the v1 endpoint, 1 for v2.0 and 2 for ADFS, and
		/// BuildEndpoints relies on that order.
		/// </summary>
		public static string[] AuthorizationUrls = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/authorize",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
			"{0}/adfs/oauth2/authorize"
		};

		public static string[] TokenUrls = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/token",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
			"{0}/adfs/oauth2/token"
		};

		public static string[] RefreshTokenUrls = new string[]
		{
			"https://login.microsoftonline.com/{0}/oauth2/token",
			"https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
			"{0}/adfs/oauth2/token"
		};

		/// <summary>
		/// Admin consent has no ADFS entry, so only indexes 0 and 1 exist; BuildEndpoints reads
		/// this array only outside the ADFS branch.
		/// </summary>
		public static string[] AdminConsentUrls = new string[]
		{
			"https://login.microsoftonline.com/{0}/adminconsent",
			"https://login.microsoftonline.com/{0}/v2.0/adminconsent"
		};

		public static string AdfsServerProperty = "ADFSServer";

		public static string ApiVersionProperty = "ApiVersion";

		public static string IncludeNavigationPropertiesProperty = "IncludeNavigationProperties";

		public static string OrganizationUrlProperty = "OrganizationUrl";

		public static string AzureTenantProperty = "AzureTenant";

		public static string TenantProperty = "Tenant";

		public static string DefaultCallbackUrl = "http://localhost:33333";

		private string endpointVersion;

		public string AdfsServer = null;

		public string Resource = null;

		/// <summary>
		/// Stays common unless LoadConnectionSettings finds a tenant, and PrepareRequest rejects
		/// common for the CLIENT grant.
		/// </summary>
		public string Tenant = "common";

		public string Scope = null;

		private bool adminConsent = false;

		public AzureOAuthClient(string resource, RSBItem item)
		{
			// The endpoint version decides, here and in BuildEndpoints and PrepareRequest, whether
			// scope or resource is used and which template index applies.
			this.endpointVersion = item.GetAttr("oauthendpointversion");
			this.Version = "2.0";
			// GLOBAL is the second argument used with the item's AzureEnvironment value to pick
			// the environment for all four template arrays.
			string value = Hv.om(item.GetAttr("AzureEnvironment"), "GLOBAL");
			AzureOAuthClient.AuthorizationUrls = new string[]
			{
				dUH.p(value, "{0}", 1),
				dUH.p(value, "{0}", 2),
				"{0}/adfs/oauth2/authorize"
			};
			AzureOAuthClient.TokenUrls = new string[]
			{
				dUH.q(value, "{0}", 1),
				dUH.q(value, "{0}", 2),
				"{0}/adfs/oauth2/token"
			};
			AzureOAuthClient.RefreshTokenUrls = new string[]
			{
				dUH.q(value, "{0}", 1),
				dUH.q(value, "{0}", 2),
				"{0}/adfs/oauth2/token"
			};
			AzureOAuthClient.AdminConsentUrls = new string[]
			{
				dUH.T(value, "{0}", 1),
				dUH.T(value, "{0}", 2)
			};
			// Building now means the URL fields are set before any connection settings are loaded.
			this.BuildEndpoints();
			AzureOAuthClient.AddErrorPaths(item);
			// With endpoint version 2.0 the scope attribute is kept and the resource argument is
			// ignored; otherwise only the resource is kept.
			if (Hv.of(this.endpointVersion, "2.0"))
			{
				this.Scope = item.GetAttr("scope");
			}
			else
			{
				this.Resource = resource;
			}
		}

		public static void AddErrorPaths(RSBItem item)
		{
			item.AppendAttr("errormessagepath", "/json/error_description");
			item.AppendAttr("errorcodepath", "/json/error_codes");
		}

		/// <summary>
		/// Tenant comes from the first source holding a value, in this order: connection Tenant,
		/// item Tenant, connection AzureTenant, item AzureTenant. If none has a value it stays
		/// common.
		/// </summary>
		protected internal override void LoadConnectionSettings(RSBContext context, RSBItem item)
		{
			ro connection = (ro)context.GetObject("connection");
			if (!Hv.xz(connection.QC("AzureADResource")))
			{
				this.Resource = connection.QC("AzureADResource");
			}
			if (!Hv.xz(connection.QC(AzureOAuthClient.TenantProperty)))
			{
				this.Tenant = connection.QC(AzureOAuthClient.TenantProperty);
			}
			else if (!Hv.xz(item.GetAttr(AzureOAuthClient.TenantProperty)))
			{
				this.Tenant = item.GetAttr(AzureOAuthClient.TenantProperty);
			}
			else if (!Hv.xz(connection.QC(AzureOAuthClient.AzureTenantProperty)))
			{
				this.Tenant = connection.QC(AzureOAuthClient.AzureTenantProperty);
			}
			else if (!Hv.xz(item.GetAttr(AzureOAuthClient.AzureTenantProperty)))
			{
				this.Tenant = item.GetAttr(AzureOAuthClient.AzureTenantProperty);
			}
			if (!Hv.xz(connection.QC(AzureOAuthClient.AdfsServerProperty)))
			{
				this.AdfsServer = Hv.Do(connection.QC(AzureOAuthClient.AdfsServerProperty), true);
			}
			if (!Hv.xz(this.Tenant))
			{
				// Endpoints are rebuilt before the base call because the base call then replaces
				// any URL for which the connection holds an explicit OAuth URL setting.
				this.BuildEndpoints();
			}
			base.LoadConnectionSettings(context, item);
		}

		protected internal override void PrepareRequest(RSBContext context, RSBItem item)
		{
			if (this.GrantType == null && !Hv.xz(item.GetAttr("granttype")))
			{
				this.GrantType = item.GetAttr("granttype");
			}
			// Resource takes priority over scope. Scope is sent only when no resource is set and
			// the grant type doesn't match PASSWORD.
			if (!Hv.xz(this.Resource))
			{
				item.SetAttr("oauthparam:resource", this.Resource);
				item.SetAttr("param:resource", this.Resource);
			}
			else if (!Hv.xz(this.Scope) && !Hv.of(this.GrantType, "PASSWORD"))
			{
				item.SetAttr("oauthparam:scope", this.Scope);
				item.SetAttr("param:scope", this.Scope);
			}
			base.PrepareRequest(context, item);
			// This is set after the base call so it replaces whatever the base call left in
			// authscheme.
			item.SetAttr("authscheme", "NONE");
			if (this.GrantType != null && Hv.of(this.GrantType, "CLIENT"))
			{
				if (Hv.of(this.endpointVersion, "2.0"))
				{
					if (!Hv.xz(this.Resource) || Hv.xz(this.Scope) || !this.Scope.Contains("/.default"))
					{
						item.SetAttr("oauthparam:scope", "https://graph.microsoft.com/.default");
						item.SetAttr("param:scope", "https://graph.microsoft.com/.default");
					}
					item.SetAttr("other_options", " ");
				}
				// string.Equals is case-sensitive, so only the exact lower-case common default
				// triggers this error.
				if (this.Tenant.Equals("common"))
				{
					throw new RSBException("500", "When the client credential grant type, the Tenant must be specified!");
				}
			}
			// A grant type still unset after all sources defaults to CODE.
			if (this.GrantType == null || this.adminConsent)
			{
				this.GrantType = "CODE";
			}
		}

		/// <summary>
		/// Uses template index 1 for endpoint version 2.0 and 0 otherwise, switching to 2 when the
		/// ADFS server passes the Hv.xz test. It then derives the three URL fields from the chosen
		/// templates together with the ADFS server or the tenant.
		/// </summary>
		private void BuildEndpoints()
		{
			int index = Hv.of(this.endpointVersion, "2.0") ? 1 : 0;
			if (!Hv.xz(this.AdfsServer))
			{
				index = 2;
				if (!this.AdfsServer.ToLower().StartsWith("http:") && !this.AdfsServer.ToLower().StartsWith("https:"))
				{
					this.AdfsServer = "https://" + this.AdfsServer;
				}
				this.AuthorizationUrl = Hv.Dk(AzureOAuthClient.AuthorizationUrls[index], new string[]
				{
					this.AdfsServer
				});
				this.AccessTokenUrl = Hv.Dk(AzureOAuthClient.TokenUrls[index], new string[]
				{
					this.AdfsServer
				});
				this.RefreshTokenUrl = Hv.Dk(AzureOAuthClient.RefreshTokenUrls[index], new string[]
				{
					this.AdfsServer
				});
			}
			else
			{
				this.AuthorizationUrl = Hv.Dk(this.adminConsent ? AzureOAuthClient.AdminConsentUrls[index] : AzureOAuthClient.AuthorizationUrls[index], new string[]
				{
					this.Tenant
				});
				this.AccessTokenUrl = Hv.Dk(AzureOAuthClient.TokenUrls[index], new string[]
				{
					this.Tenant
				});
				this.RefreshTokenUrl = Hv.Dk(AzureOAuthClient.RefreshTokenUrls[index], new string[]
				{
					this.Tenant
				});
			}
		}
	}
}

/*
 * Copies connection values from an ActivityContext onto five kinds of client object, logs their
 * request and response traffic, and converts SharePoint dates and list-template names. Each Apply
 * method passes keys such as siteurl, timeout, user, cookies, the token and Kerberos keys,
 * edition, and the firewall and proxy keys to sL, then hands the results to its client in one
 * fixed order, so later steps such as the single sign-on block can overwrite what earlier steps
 * chose. The Log methods act only when a logfile value is present, and they swallow every
 * exception. One static template map is built on first use and shared by the name and id lookups.
 */
using System;

namespace SharePointProvider
{
  /// <summary>
  /// Holds only static members, so callers use it without creating an instance.
  /// </summary>
  internal sealed class SharePointConnector
  {
    #region utility variables
	/// <summary>
	/// Cache for the template name-to-id table. It stays null until GetListTemplates first runs and
	/// then holds that same ColumnMap, since no shown code writes it again.
	/// </summary>
	private static ColumnMap listTemplates = null;
	public static string ProviderPrefix = "sps";

    #endregion

    #region SharePoint constants
	/// <summary>
	/// Markup fragment for the two logging inputs, logfile and verbosity. It is appended last in
	/// AllInputDefinitions, and the Log methods below pass logfile to sL.
	/// </summary>
	public static string LoggingInputDefinitions = "<input name=logfile      desc='Specifies a file where the request and response XML is logged.'/><input name=verbosity    desc='An integer describing the level of logging detail to use.'/>";
	/// <summary>
	/// Inputs shared by every operation. Only siteurl is marked required=true, and each input
	/// carries a source attribute naming a setting.
	/// </summary>
	public static string CoreInputDefinitions = "<input name=siteurl         desc='The URL to use for connecting to the SharePoint server.' required=true source='sharepoint_url' /><input name=stsurl         desc='The STS URL to use for connecting to the SharePoint server.' source='sharepoint_stsurl' /><input name=user           desc='The user to use for authenticating to the SharePoint server.' required=false source='sharepoint_user' /><input name=password       desc='The password to use for authenticating to the SharePoint server.' required=false source='sharepoint_password' />";
	/// <summary>
	/// Built once when the class initialises, by concatenating CoreInputDefinitions, the
	/// authentication, Kerberos, firewall and proxy inputs, and LoggingInputDefinitions. C# runs
	/// static field initialisers in textual order, so both fragments used here must stay declared
	/// above this field; otherwise they would still be null when it is built.
	/// </summary>
	public static string AllInputDefinitions = CoreInputDefinitions + "<input name=edition        desc='The edition of sharepoint being used. Enter either SharePoint Online or SharePoint OnPremise.' /><input name=cookies        desc='The cookies to use for authenticating to the online SharePoint server.' /><input name=authscheme\t\t  desc='The scheme to use when authenticating to the SharePoint server.' values='BASIC,DIGEST,FORMS,NONE,NTLM,NEGOTIATE,PROPRIETARY' default='NTLM' /><input name=kerberosspn    desc='The Service Principal Name for the Kerberos Domain Controller.' /><input name=usesso         desc='Whether or not to use Single Sign-On to authenticate to SharePoint.' /><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + LoggingInputDefinitions;
	public static string LibraryInputDefinition = "<input name=library      desc='The name of the library on the SharePoint server.' required=true source='sharepoint_library' />";
	public static string ListInputDefinition = "<input name=list             desc='The name of the list on the SharePoint server.' required=true source='sharepoint_list' />";
	/// <summary>
	/// Uses the same input name, list, as ListInputDefinition, but the description also accepts an
	/// ID.
	/// </summary>
	public static string ListIdInputDefinition = "<input name=list      desc='The name or ID of the list on the SharePoint server.' required=true source='sharepoint_list' />";
	public static string OperationPrefix = "spsops";
	/// <summary>
	/// Pattern ConvertSharePointDate parses against. Compact values with no dash are reshaped to
	/// fit it first.
	/// </summary>
	public static string SharePointDateFormat = "yyyy-MM-dd HH:mm:ss";
	/// <summary>
	/// Pattern ConvertSharePointDate renders its result in.
	/// </summary>
	public static string LocalDateFormat = "M/d/yyyy h:mm:ss tt";
	public static string ItemTitleFieldName = "_item_title_";
    public static string ItemDescriptionFieldName = "_item_desc_";
    /// <summary>
    /// Comma-separated copy of the 37 template names that GetListTemplates maps, in the same order.
    /// Add or remove a template in both places together.
    /// </summary>
    public static string ListTemplateNames = "GenericList,DocumentLibrary,Survey,Links,Announcements,Contacts,Events,Tasks,DiscussionBoard,PictureLibrary,DataSources,WebTemplateCatalog,UserInformation,WebPartCatalog,ListTemplateCatalog,XMLForm,MasterPageCatalog,NoCodeWorkflows,WorkflowProcess,WebPageLibrary,CustomGrid,DataConnectionLibrary,WorkflowHistory,GanttTasks,Meetings,Agenda,MeetingUser,Decision,MeetingObjective,TextBox,ThingsToBring,HomePageLibrary,Posts,Comments,Categories,IssueTracking,AdminTasks";
    #endregion
	
	#region Connect methods
	/// <summary>
	/// Pushes the context's values onto a SharePointSession in a fixed order: site URL, timeout and
	/// credentials first, then Name=value strings through Ct, the authentication scheme, tokens,
	/// edition-specific single sign-on, firewall and proxy. Each optional step runs only when xN
	/// returns false for its value; otherwise its calls are skipped entirely.
	/// </summary>
	public static void ApplyConnectionSettings(ActivityContext context, SharePointSession connection)
	{
		connection.CG(context.sL("siteurl"));
		// The timeout text goes through BoolConverter.G and the result is cast to int. Both port
		// values below use the same conversion.
		connection.CJ((int)BoolConverter.G(context.sL("timeout")));
		connection.CP(context.sL("user"));
		connection.t(context.sL("password"));
		String cookies = context.sL("cookies");
		if (!PlatformHelper.xN(cookies))
		{
			// A cookies value of exactly * means the site URL is passed to ResolveCookies and its
			// result is used instead. For example, * becomes HttpCookies= followed by that result,
			// while any other value is sent as given.
			if (cookies.Equals("*"))
			{
				cookies = SharePointConnector.ResolveCookies(context.sL("siteurl"));
			}
			connection.Ct("HttpCookies=" + cookies);
		}
		String recordFile = context.sL("recordtofile");
		if (!PlatformHelper.xN(recordFile))
		{
			// The path is wrapped in double quotes, as KerberosSPN is below, whereas the
			// HttpCookies, Authorization and KerberosToken values are appended bare.
			connection.Ct("RecordToFile=\"" + recordFile + "\"");
		}
		// Sent on every call, whatever the other settings are.
		connection.Ct("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
		// The scheme text is lowercased before the comparisons, so matching ignores case. When xN
		// returns true the text none is used instead, which selects 3. Example: NTLM becomes ntlm
		// and selects 4.
		String authScheme = !PlatformHelper.xN(context.sL("")) ? context.sL("").ToLower() : "none";
		if (authScheme.Equals("basic"))
		{
			connection.U(0);
		}
		else
		{
			if (authScheme.Equals("digest"))
			{
				connection.U(1);
			}
			else
			{
				if (authScheme.Equals("proprietary"))
				{
					connection.U(2);
				}
				else
				{
					if (authScheme.Equals("none"))
					{
						connection.U(3);
					}
					else
					{
						if (authScheme.Equals("ntlm"))
						{
							connection.U(4);
						}
						else
						{
							if (authScheme.Equals("negotiate"))
							{
								connection.U(5);
							}
							else
							{
								// forms has no number of its own. It only adds FormBasedAuth=True,
								// so U is not called at all. A name outside the seven listed
								// passes nothing.
								if (authScheme.Equals("forms"))
								{
									connection.Ct("FormBasedAuth=True");
								}
							}
						}
					}
				}
			}
		}
		// The access token and the Kerberos token are each passed on only when xN returns false
		// for them, each as its own Name=value string.
		if (!PlatformHelper.xN(context.sL("accesstoken")))
		{
			connection.Ct("Authorization=" + context.sL("accesstoken"));
		}
		if (!PlatformHelper.xN(context.sL("kerberostoken")))
		{
			connection.Ct("KerberosToken=" + context.sL("kerberostoken"));
		}
		String kerberosSpn = context.sL("kerberosspn");
		if (!PlatformHelper.xN(kerberosSpn))
		{
			connection.Ct("KerberosSPN=\"" + kerberosSpn + "\"");
		}
		String edition = context.sL("edition");
		// The edition is compared case-sensitively against exactly sharepointonline or online,
		// with no ToLower as used for the scheme. Any other spelling skips single sign-on.
		if (!PlatformHelper.xN(edition) && (edition.Equals("sharepointonline") || edition.Equals("online")))
		{
			// usesso goes through Mk with false as the default argument.
			bool useSso = PlatformHelper.Mk(context.sL("usesso"), false);
			if (useSso)
			{
				connection.Ct("SPOnlineSSO=true");
				// This runs after the scheme chain, so with single sign-on on, 3 replaces whatever
				// number was chosen above. Moving this block earlier would let the chain overwrite
				// it.
				connection.U(3);
				connection.Ct("FollowRedirects=1");
			}
		}
		String firewallServer = context.sL("firewall_server");
		// Firewall values are applied only when xN returns false for firewall_server. The port,
		// user and password are then passed whether or not they are set.
		if (!PlatformHelper.xN(firewallServer))
		{
			connection.n();
			connection.v(context.sL("firewall_server"));
			connection.d((int)BoolConverter.G(context.sL("firewall_port")));
			connection.n(context.sL("firewall_user"));
			connection.S(context.sL("firewall_password"));
			// The type is lowercased before matching: tunnel gives 1, socks4 gives 2 and socks5
			// gives 3. none, or any other value, makes no call to P.
			String firewallType = context.sL("firewall_type").ToLower();
			if (firewallType.Equals("tunnel"))
			{
				connection.P(1);
			}
			else
			{
				if (firewallType.Equals("socks4"))
				{
					connection.P(2);
				}
				else
				{
					if (firewallType.Equals("socks5"))
					{
						connection.P(3);
					}
				}
			}
		}
		String proxyServer = context.sL("proxy_server");
		// Follows the firewall block's pattern, guarded by proxy_server. CU receives 0 before the
		// proxy scheme is matched.
		if (!PlatformHelper.xN(proxyServer))
		{
			connection.F();
			connection.Q(context.sL("proxy_server"));
			connection.l((int)BoolConverter.G(context.sL("proxy_port")));
			connection.CC(context.sL("proxy_user"));
			connection.E(context.sL("proxy_password"));
			connection.CU(0);
			String proxyAuthScheme = "";
			if (!PlatformHelper.xN(context.sL("")))
			{
				proxyAuthScheme = context.sL("").ToLower();
			}
			// Uses the same lowercase matching and numbers 0 to 5 as the main scheme, but there is
			// no forms case and no fallback to none. When xN returns true the text stays empty and
			// r is never called.
			if (proxyAuthScheme.Equals("basic"))
			{
				connection.r(0);
			}
			else
			{
				if (proxyAuthScheme.Equals("digest"))
				{
					connection.r(1);
				}
				else
				{
					if (proxyAuthScheme.Equals("proprietary"))
					{
						connection.r(2);
					}
					else
					{
						if (proxyAuthScheme.Equals("none"))
						{
							connection.r(3);
						}
						else
						{
							if (proxyAuthScheme.Equals("ntlm"))
							{
								connection.r(4);
							}
							else
							{
								if (proxyAuthScheme.Equals("negotiate"))
								{
									connection.r(5);
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same steps, in the same order and with the same scheme, firewall and proxy numbers, as
	/// ApplyConnectionSettings, applied to a ServerConnectionWriter. The five Apply methods differ
	/// only in the member names they call, plus the extra tail in ApplySyncConnectionSettings, so a
	/// change to one normally belongs in all five.
	/// </summary>
	public static void ApplyServerConnectionSettings(ActivityContext context, ServerConnectionWriter connection)
	{
		connection.By(context.sL("siteurl"));
		connection.Bp((int)BoolConverter.G(context.sL("timeout")));
		connection.BJ(context.sL("user"));
		connection.G(context.sL("password"));
		String cookies = context.sL("cookies");
		if (!PlatformHelper.xN(cookies))
		{
			if (cookies.Equals("*"))
			{
				cookies = SharePointConnector.ResolveCookies(context.sL("siteurl"));
			}
			connection.Bo("HttpCookies=" + cookies);
		}
		String recordFile = context.sL("recordtofile");
		if (!PlatformHelper.xN(recordFile))
		{
			connection.Bo("RecordToFile=\"" + recordFile + "\"");
		}
		connection.Bo("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
		// As above, the lowercased text selects 0 to 5 for Q, and none is substituted when xN
		// returns true.
		String authScheme = !PlatformHelper.xN(context.sL("")) ? context.sL("").ToLower() : "none";
		if (authScheme.Equals("basic"))
		{
			connection.Q(0);
		}
		else
		{
			if (authScheme.Equals("digest"))
			{
				connection.Q(1);
			}
			else
			{
				if (authScheme.Equals("proprietary"))
				{
					connection.Q(2);
				}
				else
				{
					if (authScheme.Equals("none"))
					{
						connection.Q(3);
					}
					else
					{
						if (authScheme.Equals("ntlm"))
						{
							connection.Q(4);
						}
						else
						{
							if (authScheme.Equals("negotiate"))
							{
								connection.Q(5);
							}
							else
							{
								if (authScheme.Equals("forms"))
								{
									connection.Bo("FormBasedAuth=True");
								}
							}
						}
					}
				}
			}
		}
		if (!PlatformHelper.xN(context.sL("accesstoken")))
		{
			connection.Bo("Authorization=" + context.sL("accesstoken"));
		}
		if (!PlatformHelper.xN(context.sL("kerberostoken")))
		{
			connection.Bo("KerberosToken=" + context.sL("kerberostoken"));
		}
		String kerberosSpn = context.sL("kerberosspn");
		if (!PlatformHelper.xN(kerberosSpn))
		{
			connection.Bo("KerberosSPN=\"" + kerberosSpn + "\"");
		}
		String edition = context.sL("edition");
		if (!PlatformHelper.xN(edition) && (edition.Equals("sharepointonline") || edition.Equals("online")))
		{
			bool useSso = PlatformHelper.Mk(context.sL("usesso"), false);
			if (useSso)
			{
				connection.Bo("SPOnlineSSO=true");
				// Overrides the number chosen by the scheme chain above, exactly as in the other
				// Apply methods.
				connection.Q(3);
				connection.Bo("FollowRedirects=1");
			}
		}
		String firewallServer = context.sL("firewall_server");
		if (!PlatformHelper.xN(firewallServer))
		{
			connection.l();
			connection.d(context.sL("firewall_server"));
			connection.y((int)BoolConverter.G(context.sL("firewall_port")));
			connection.x(context.sL("firewall_user"));
			connection.m(context.sL("firewall_password"));
			// tunnel, socks4 and socks5 map to 1, 2 and 3 for B. Other values make no call.
			String firewallType = context.sL("firewall_type").ToLower();
			if (firewallType.Equals("tunnel"))
			{
				connection.B(1);
			}
			else
			{
				if (firewallType.Equals("socks4"))
				{
					connection.B(2);
				}
				else
				{
					if (firewallType.Equals("socks5"))
					{
						connection.B(3);
					}
				}
			}
		}
		String proxyServer = context.sL("proxy_server");
		if (!PlatformHelper.xN(proxyServer))
		{
			connection.x();
			connection.Bu(context.sL("proxy_server"));
			connection.BB((int)BoolConverter.G(context.sL("proxy_port")));
			connection.Bm(context.sL("proxy_user"));
			connection.BQ(context.sL("proxy_password"));
			connection.Bd(0);
			String proxyAuthScheme = "";
			if (!PlatformHelper.xN(context.sL("")))
			{
				proxyAuthScheme = context.sL("").ToLower();
			}
			if (proxyAuthScheme.Equals("basic"))
			{
				connection.n(0);
			}
			else
			{
				if (proxyAuthScheme.Equals("digest"))
				{
					connection.n(1);
				}
				else
				{
					if (proxyAuthScheme.Equals("proprietary"))
					{
						connection.n(2);
					}
					else
					{
						if (proxyAuthScheme.Equals("none"))
						{
							connection.n(3);
						}
						else
						{
							if (proxyAuthScheme.Equals("ntlm"))
							{
								connection.n(4);
							}
							else
							{
								if (proxyAuthScheme.Equals("negotiate"))
								{
									connection.n(5);
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// The same sequence again, applied to an AttachmentClient, with gT receiving the Name=value
	/// strings.
	/// </summary>
	public static void ApplyRestConnectionSettings(ActivityContext context, AttachmentClient connection)
	{
		connection.gm(context.sL("siteurl"));
		connection.gs((int)BoolConverter.G(context.sL("timeout")));
		connection.gb(context.sL("user"));
		connection.gL(context.sL("password"));
		String cookies = context.sL("cookies");
		if (!PlatformHelper.xN(cookies))
		{
			// A cookies value of * is resolved through ResolveCookies here as well.
			if (cookies.Equals("*"))
			{
				cookies = SharePointConnector.ResolveCookies(context.sL("siteurl"));
			}
			connection.gT("HttpCookies=" + cookies);
		}
		String recordFile = context.sL("recordtofile");
		if (!PlatformHelper.xN(recordFile))
		{
			connection.gT("RecordToFile=\"" + recordFile + "\"");
		}
		connection.gT("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
		String authScheme = !PlatformHelper.xN(context.sL("")) ? context.sL("").ToLower() : "none";
		if (authScheme.Equals("basic"))
		{
			connection.v(0);
		}
		else
		{
			if (authScheme.Equals("digest"))
			{
				connection.v(1);
			}
			else
			{
				if (authScheme.Equals("proprietary"))
				{
					connection.v(2);
				}
				else
				{
					if (authScheme.Equals("none"))
					{
						connection.v(3);
					}
					else
					{
						if (authScheme.Equals("ntlm"))
						{
							connection.v(4);
						}
						else
						{
							if (authScheme.Equals("negotiate"))
							{
								connection.v(5);
							}
							else
							{
								if (authScheme.Equals("forms"))
								{
									connection.gT("FormBasedAuth=True");
								}
							}
						}
					}
				}
			}
		}
		if (!PlatformHelper.xN(context.sL("accesstoken")))
		{
			connection.gT("Authorization=" + context.sL("accesstoken"));
		}
		if (!PlatformHelper.xN(context.sL("kerberostoken")))
		{
			connection.gT("KerberosToken=" + context.sL("kerberostoken"));
		}
		String kerberosSpn = context.sL("kerberosspn");
		if (!PlatformHelper.xN(kerberosSpn))
		{
			connection.gT("KerberosSPN=\"" + kerberosSpn + "\"");
		}
		String edition = context.sL("edition");
		if (!PlatformHelper.xN(edition) && (edition.Equals("sharepointonline") || edition.Equals("online")))
		{
			bool useSso = PlatformHelper.Mk(context.sL("usesso"), false);
			if (useSso)
			{
				connection.gT("SPOnlineSSO=true");
				// With single sign-on on, this 3 replaces the scheme number picked above.
				connection.v(3);
				connection.gT("FollowRedirects=1");
			}
		}
		String firewallServer = context.sL("firewall_server");
		if (!PlatformHelper.xN(firewallServer))
		{
			connection.a();
			connection.m(context.sL("firewall_server"));
			connection.j((int)BoolConverter.G(context.sL("firewall_port")));
			connection.K(context.sL("firewall_user"));
			connection.w(context.sL("firewall_password"));
			// Same firewall type numbering as the other Apply methods, passed to o.
			String firewallType = context.sL("firewall_type").ToLower();
			if (firewallType.Equals("tunnel"))
			{
				connection.o(1);
			}
			else
			{
				if (firewallType.Equals("socks4"))
				{
					connection.o(2);
				}
				else
				{
					if (firewallType.Equals("socks5"))
					{
						connection.o(3);
					}
				}
			}
		}
		String proxyServer = context.sL("proxy_server");
		if (!PlatformHelper.xN(proxyServer))
		{
			connection.w();
			connection.go(context.sL("proxy_server"));
			connection.gp((int)BoolConverter.G(context.sL("proxy_port")));
			connection.ge(context.sL("proxy_user"));
			connection.gX(context.sL("proxy_password"));
			connection.gY(0);
			String proxyAuthScheme = "";
			if (!PlatformHelper.xN(context.sL("")))
			{
				proxyAuthScheme = context.sL("").ToLower();
			}
			if (proxyAuthScheme.Equals("basic"))
			{
				connection.gv(0);
			}
			else
			{
				if (proxyAuthScheme.Equals("digest"))
				{
					connection.gv(1);
				}
				else
				{
					if (proxyAuthScheme.Equals("proprietary"))
					{
						connection.gv(2);
					}
					else
					{
						if (proxyAuthScheme.Equals("none"))
						{
							connection.gv(3);
						}
						else
						{
							if (proxyAuthScheme.Equals("ntlm"))
							{
								connection.gv(4);
							}
							else
							{
								if (proxyAuthScheme.Equals("negotiate"))
								{
									connection.gv(5);
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// The same sequence applied to a ListsClient, with lM receiving the Name=value strings. Unlike
	/// the other four, it ends with three more settings that are always written.
	/// </summary>
	public static void ApplySyncConnectionSettings(ActivityContext context, ListsClient connection)
	{
		connection.lO(context.sL("siteurl"));
		connection.lU((int)BoolConverter.G(context.sL("timeout")));
		connection.lx(context.sL("user"));
		connection.G(context.sL("password"));
		String cookies = context.sL("cookies");
		if (!PlatformHelper.xN(cookies))
		{
			if (cookies.Equals("*"))
			{
				cookies = SharePointConnector.ResolveCookies(context.sL("siteurl"));
			}
			connection.lM("HttpCookies=" + cookies);
		}
		String recordFile = context.sL("recordtofile");
		if (!PlatformHelper.xN(recordFile))
		{
			connection.lM("RecordToFile=\"" + recordFile + "\"");
		}
		connection.lM("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
		String authScheme = !PlatformHelper.xN(context.sL("")) ? context.sL("").ToLower() : "none";
		if (authScheme.Equals("basic"))
		{
			connection.l(0);
		}
		else
		{
			if (authScheme.Equals("digest"))
			{
				connection.l(1);
			}
			else
			{
				if (authScheme.Equals("proprietary"))
				{
					connection.l(2);
				}
				else
				{
					if (authScheme.Equals("none"))
					{
						connection.l(3);
					}
					else
					{
						if (authScheme.Equals("ntlm"))
						{
							connection.l(4);
						}
						else
						{
							if (authScheme.Equals("negotiate"))
							{
								connection.l(5);
							}
							else
							{
								if (authScheme.Equals("forms"))
								{
									connection.lM("FormBasedAuth=True");
								}
							}
						}
					}
				}
			}
		}
		if (!PlatformHelper.xN(context.sL("accesstoken")))
		{
			connection.lM("Authorization=" + context.sL("accesstoken"));
		}
		if (!PlatformHelper.xN(context.sL("kerberostoken")))
		{
			connection.lM("KerberosToken=" + context.sL("kerberostoken"));
		}
		String kerberosSpn = context.sL("kerberosspn");
		if (!PlatformHelper.xN(kerberosSpn))
		{
			connection.lM("KerberosSPN=\"" + kerberosSpn + "\"");
		}
		String edition = context.sL("edition");
		if (!PlatformHelper.xN(edition) && (edition.Equals("sharepointonline") || edition.Equals("online")))
		{
			bool useSso = PlatformHelper.Mk(context.sL("usesso"), false);
			// Single sign-on again forces 3 through l after the scheme chain.
			if (useSso)
			{
				connection.lM("SPOnlineSSO=true");
				connection.l(3);
				connection.lM("FollowRedirects=1");
			}
		}
		String firewallServer = context.sL("firewall_server");
		if (!PlatformHelper.xN(firewallServer))
		{
			connection.m();
			connection.j(context.sL("firewall_server"));
			connection.n((int)BoolConverter.G(context.sL("firewall_port")));
			connection.P(context.sL("firewall_user"));
			connection.h(context.sL("firewall_password"));
			// tunnel, socks4 and socks5 give 1, 2 and 3 for c. Other values make no call.
			String firewallType = context.sL("firewall_type").ToLower();
			if (firewallType.Equals("tunnel"))
			{
				connection.c(1);
			}
			else
			{
				if (firewallType.Equals("socks4"))
				{
					connection.c(2);
				}
				else
				{
					if (firewallType.Equals("socks5"))
					{
						connection.c(3);
					}
				}
			}
		}
		String proxyServer = context.sL("proxy_server");
		if (!PlatformHelper.xN(proxyServer))
		{
			connection.B();
			connection.lk(context.sL("proxy_server"));
			connection.I((int)BoolConverter.G(context.sL("proxy_port")));
			connection.lr(context.sL("proxy_user"));
			connection.F(context.sL("proxy_password"));
			connection.ll(0);
			String proxyAuthScheme = "";
			if (!PlatformHelper.xN(context.sL("")))
			{
				proxyAuthScheme = context.sL("").ToLower();
			}
			if (proxyAuthScheme.Equals("basic"))
			{
				connection.t(0);
			}
			else
			{
				if (proxyAuthScheme.Equals("digest"))
				{
					connection.t(1);
				}
				else
				{
					if (proxyAuthScheme.Equals("proprietary"))
					{
						connection.t(2);
					}
					else
					{
						if (proxyAuthScheme.Equals("none"))
						{
							connection.t(3);
						}
						else
						{
							if (proxyAuthScheme.Equals("ntlm"))
							{
								connection.t(4);
							}
							else
							{
								if (proxyAuthScheme.Equals("negotiate"))
								{
									connection.t(5);
								}
							}
						}
					}
				}
			}
		}
		// These two strings are sent on every call, after all the connection values.
		connection.lM("SynchronizeEvents=false");
		connection.lM("SSLIncludeCertChain=True");
		// UseManagedSecurityAPI goes through Mk with default false, and an explicit true or false
		// is sent either way, not only when the input is set.
		bool useManagedSecurityApi = PlatformHelper.Mk(context.sL("UseManagedSecurityAPI"), false);
		if (useManagedSecurityApi)
		{
			connection.lM("UseManagedSecurityAPI=true");
		}
		else
		{
			connection.lM("UseManagedSecurityAPI=false");
		}
	}
	/// <summary>
	/// The same sequence applied to a ProxyConnectionWriter, with gf receiving the Name=value
	/// strings.
	/// </summary>
	public static void ApplyProxyConnectionSettings(ActivityContext context, ProxyConnectionWriter connection)
	{
		connection.go(context.sL("siteurl"));
		connection.gp((int)BoolConverter.G(context.sL("timeout")));
		connection.gY(context.sL("user"));
		connection.I(context.sL("password"));
		String cookies = context.sL("cookies");
		if (!PlatformHelper.xN(cookies))
		{
			if (cookies.Equals("*"))
			{
				cookies = SharePointConnector.ResolveCookies(context.sL("siteurl"));
			}
			connection.gf("HttpCookies=" + cookies);
		}
		String recordFile = context.sL("recordtofile");
		if (!PlatformHelper.xN(recordFile))
		{
			connection.gf("RecordToFile=\"" + recordFile + "\"");
		}
		connection.gf("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
		String authScheme = !PlatformHelper.xN(context.sL("")) ? context.sL("").ToLower() : "none";
		if (authScheme.Equals("basic"))
		{
			connection.v(0);
		}
		else
		{
			if (authScheme.Equals("digest"))
			{
				connection.v(1);
			}
			else
			{
				if (authScheme.Equals("proprietary"))
				{
					connection.v(2);
				}
				else
				{
					if (authScheme.Equals("none"))
					{
						connection.v(3);
					}
					else
					{
						if (authScheme.Equals("ntlm"))
						{
							connection.v(4);
						}
						else
						{
							if (authScheme.Equals("negotiate"))
							{
								connection.v(5);
							}
							else
							{
								if (authScheme.Equals("forms"))
								{
									connection.gf("FormBasedAuth=True");
								}
							}
						}
					}
				}
			}
		}
		if (!PlatformHelper.xN(context.sL("accesstoken")))
		{
			connection.gf("Authorization=" + context.sL("accesstoken"));
		}
		if (!PlatformHelper.xN(context.sL("kerberostoken")))
		{
			connection.gf("KerberosToken=" + context.sL("kerberostoken"));
		}
		String kerberosSpn = context.sL("kerberosspn");
		if (!PlatformHelper.xN(kerberosSpn))
		{
			connection.gf("KerberosSPN=\"" + kerberosSpn + "\"");
		}
		String edition = context.sL("edition");
		if (!PlatformHelper.xN(edition) && (edition.Equals("sharepointonline") || edition.Equals("online")))
		{
			bool useSso = PlatformHelper.Mk(context.sL("usesso"), false);
			if (useSso)
			{
				connection.gf("SPOnlineSSO=true");
				// Single sign-on forces 3 through v after the scheme chain, as in the other Apply
				// methods.
				connection.v(3);
				connection.gf("FollowRedirects=1");
			}
		}
		String firewallServer = context.sL("firewall_server");
		if (!PlatformHelper.xN(firewallServer))
		{
			connection.P();
			connection.m(context.sL("firewall_server"));
			connection.j((int)BoolConverter.G(context.sL("firewall_port")));
			connection.K(context.sL("firewall_user"));
			connection.w(context.sL("firewall_password"));
			String firewallType = context.sL("firewall_type").ToLower();
			// Same firewall numbering, passed to o.
			if (firewallType.Equals("tunnel"))
			{
				connection.o(1);
			}
			else
			{
				if (firewallType.Equals("socks4"))
				{
					connection.o(2);
				}
				else
				{
					if (firewallType.Equals("socks5"))
					{
						connection.o(3);
					}
				}
			}
		}
		String proxyServer = context.sL("proxy_server");
		if (!PlatformHelper.xN(proxyServer))
		{
			connection.w();
			connection.gL(context.sL("proxy_server"));
			connection.gg((int)BoolConverter.G(context.sL("proxy_port")));
			connection.gX(context.sL("proxy_user"));
			connection.gH(context.sL("proxy_password"));
			connection.gv(0);
			String proxyAuthScheme = "";
			if (!PlatformHelper.xN(context.sL("")))
			{
				proxyAuthScheme = context.sL("").ToLower();
			}
			if (proxyAuthScheme.Equals("basic"))
			{
				connection.n(0);
			}
			else
			{
				if (proxyAuthScheme.Equals("digest"))
				{
					connection.n(1);
				}
				else
				{
					if (proxyAuthScheme.Equals("proprietary"))
					{
						connection.n(2);
					}
					else
					{
						if (proxyAuthScheme.Equals("none"))
						{
							connection.n(3);
						}
						else
						{
							if (proxyAuthScheme.Equals("ntlm"))
							{
								connection.n(4);
							}
							else
							{
								if (proxyAuthScheme.Equals("negotiate"))
								{
									connection.n(5);
								}
							}
						}
					}
				}
			}
		}
	}
	#endregion

	#region Logging methods
	/// <summary>
	/// When xN returns false for logfile, builds two entries: Request: plus the gT values for
	/// SentHeaders and SOAPRequest, and Response: plus those for TransferredHeaders and
	/// SOAPResponse, each pair joined by CRLF. Both go to x with 2 as the first argument.
	/// </summary>
	public static void LogRestExchange(ActivityContext context, AttachmentClient connection)
	{
		// Any exception during logging is swallowed, so a logging failure never reaches the
		// calling operation.
		try
		{
			String logFile = context.sL("logfile");
			if (!PlatformHelper.xN(logFile))
			{
				String verbosity = context.sL("verbosity");
				LogFileWriter.U(logFile).x(2, "\r\nRequest:" + connection.gT("SentHeaders") + "\r\n" + connection.gT("SOAPRequest"));
				LogFileWriter.U(logFile).x(2, "\r\nResponse:" + connection.gT("TransferredHeaders") + "\r\n" + connection.gT("SOAPResponse"));
			}
		}
		catch (System.Exception)
		{}
	}
	/// <summary>
	/// Same two entries as LogRestExchange, with the values read through Bo from a
	/// ServerConnectionWriter.
	/// </summary>
	public static void LogServerExchange(ActivityContext context, ServerConnectionWriter connection)
	{
		try
		{
			String logFile = context.sL("logfile");
			if (!PlatformHelper.xN(logFile))
			{
				String verbosity = context.sL("verbosity");
				LogFileWriter.U(logFile).x(2, "\r\nRequest:" + connection.Bo("SentHeaders") + "\r\n" + connection.Bo("SOAPRequest"));
				LogFileWriter.U(logFile).x(2, "\r\nResponse:" + connection.Bo("TransferredHeaders") + "\r\n" + connection.Bo("SOAPResponse"));
			}
		}
		catch (System.Exception)
		{}
	}
	/// <summary>
	/// Same two entries, with the values read through Ct from a SharePointSession.
	/// </summary>
	public static void LogConnectionExchange(ActivityContext context, SharePointSession connection)
	{
		try
		{
			String logFile = context.sL("logfile");
			if (!PlatformHelper.xN(logFile))
			{
				String verbosity = context.sL("verbosity");
				LogFileWriter.U(logFile).x(2, "\r\nRequest:" + connection.Ct("SentHeaders") + "\r\n" + connection.Ct("SOAPRequest"));
				LogFileWriter.U(logFile).x(2, "\r\nResponse:" + connection.Ct("TransferredHeaders") + "\r\n" + connection.Ct("SOAPResponse"));
			}
		}
		catch (System.Exception)
		{}
	}
	/// <summary>
	/// Same two entries, with the values read through lM from a ListsClient.
	/// </summary>
	public static void LogSyncExchange(ActivityContext context, ListsClient connection)
	{
		try
		{
			String logFile = context.sL("logfile");
			if (!PlatformHelper.xN(logFile))
			{
				String verbosity = context.sL("verbosity");
				LogFileWriter.U(logFile).x(2, "\r\nRequest:" + connection.lM("SentHeaders") + "\r\n" + connection.lM("SOAPRequest"));
				LogFileWriter.U(logFile).x(2, "\r\nResponse:" + connection.lM("TransferredHeaders") + "\r\n" + connection.lM("SOAPResponse"));
			}
		}
		catch (System.Exception)
		{}
	}
	/// <summary>
	/// Builds one entry, Error returned: plus the exception message, and passes it to x with 3 as
	/// the first argument, where the exchange entries use 2. A null error throws inside the try and
	/// is swallowed, so nothing is written.
	/// </summary>
	public static void LogError(ActivityContext context, System.Exception error)
	{
		try
		{
			String logFile = context.sL("logfile");
			if (!PlatformHelper.xN(logFile))
			{
				LogFileWriter.U(logFile).x(3, "\r\nError returned:" + error.Message);
			}
		}
		catch (System.Exception)
		{}
	}
	/// <summary>
	/// Same two entries as the other exchange loggers, with the values read through gf from a
	/// ProxyConnectionWriter.
	/// </summary>
	public static void LogProxyExchange(ActivityContext context, ProxyConnectionWriter connection)
	{
		try
		{
			String logFile = context.sL("logfile");
			if (!PlatformHelper.xN(logFile))
			{
				String verbosity = context.sL("verbosity");
				if (PlatformHelper.xN(verbosity))
				{
					verbosity = "2";
				}
				String timestamp = DateTimeFormatter.a().Q(PlatformHelper.cmq);
				LogFileWriter.U(logFile).x(2, "\r\nRequest:" + connection.gf("SentHeaders") + "\r\n" + connection.gf("SOAPRequest"));
				LogFileWriter.U(logFile).x(2, "\r\nResponse:" + connection.gf("TransferredHeaders") + "\r\n" + connection.gf("SOAPResponse"));
			}
		}
		catch (System.Exception)
		{}
	}
	/// <summary>
	/// Logs the exchange before the error, so the error entry follows the request and response in
	/// the file. Each call swallows its own exceptions, so a failure in the first does not stop the
	/// second.
	/// </summary>
	public static void LogRestExchangeAndError(ActivityContext context, AttachmentClient connection, System.Exception error)
	{
		LogRestExchange(context, connection);
		LogError(context, error);
	}
	/// <summary>
	/// Same exchange-then-error order for a ServerConnectionWriter.
	/// </summary>
	public static void LogServerExchangeAndError(ActivityContext context, ServerConnectionWriter connection, System.Exception error)
	{
		LogServerExchange(context, connection);
		LogError(context, error);
	}
	/// <summary>
	/// Same exchange-then-error order for a SharePointSession.
	/// </summary>
	public static void LogConnectionExchangeAndError(ActivityContext context, SharePointSession connection, System.Exception error)
	{
		LogConnectionExchange(context, connection);
		LogError(context, error);
	}
	/// <summary>
	/// Same exchange-then-error order for a ListsClient.
	/// </summary>
	public static void LogSyncExchangeAndError(ActivityContext context, ListsClient connection, System.Exception error)
	{
		LogSyncExchange(context, connection);
		LogError(context, error);
	}
	/// <summary>
	/// Same exchange-then-error order for a ProxyConnectionWriter.
	/// </summary>
	public static void LogProxyExchangeAndError(ActivityContext context, ProxyConnectionWriter connection, System.Exception error)
	{
		LogProxyExchange(context, connection);
		LogError(context, error);
	}
	#endregion
	
	#region sharepoint specific utility methods
	/// <summary>
	/// Converts a SharePoint date string into LocalDateFormat. When the value cannot be parsed, it
	/// returns the value instead of throwing.
	/// </summary>
	public static String ConvertSharePointDate(String value)
	{
		// A value for which xN returns true is returned as it came in.
		if (PlatformHelper.xN(value))
		{
			return value;
		}
		// A value with no dash and more than eight characters is treated as compact. The pieces
		// from m over 0 to 4, 4 to 6 and 6 to 8 are joined with dashes, and the rest from G at 8
		// is appended, giving the four-two-two dashed layout of SharePointDateFormat. Values of
		// eight or fewer characters, or any value already containing a dash, skip this step.
		if (value.IndexOf("-") < 0 && value.Length > 8)
		{
			value = StringHelper.m(value, 0, 4) + "-" + StringHelper.m(value, 4, 6) + "-" + StringHelper.m(value, 6, 8) + StringHelper.G(value, 8);
		}
		// Parses with v against SharePointDateFormat and renders with Q in LocalDateFormat. If
		// either throws, the catch returns the value as it stands after the reshaping above, not
		// the original input.
		try
		{
			return DateTimeFormatter.v(value, SharePointDateFormat).Q(LocalDateFormat);
		}
		catch (System.Exception)
		{
			return value;
		}
	}
	public static String BuildXPathAttributeSelector(String name)
	{
		String selector = "./@" + name;
		return selector;
	}
	/// <summary>
	/// Builds the name-to-id table on the first call and stores it in listTemplates, and later
	/// calls return that stored map. Ids are stored as strings, and the names match
	/// ListTemplateNames one for one.
	/// </summary>
	private static ColumnMap GetListTemplates()
	{
		if (SharePointConnector.listTemplates != null)
		{
			return SharePointConnector.listTemplates;
		}
		SharePointConnector.listTemplates = new ColumnMap();
		SharePointConnector.listTemplates.j("GenericList", "100");
		SharePointConnector.listTemplates.j("DocumentLibrary", "101");
		SharePointConnector.listTemplates.j("Survey", "102");
		SharePointConnector.listTemplates.j("Links", "103");
		SharePointConnector.listTemplates.j("Announcements", "104");
		SharePointConnector.listTemplates.j("Contacts", "105");
		SharePointConnector.listTemplates.j("Events", "106");
		SharePointConnector.listTemplates.j("Tasks", "107");
		SharePointConnector.listTemplates.j("DiscussionBoard", "108");
		SharePointConnector.listTemplates.j("PictureLibrary", "109");
		SharePointConnector.listTemplates.j("DataSources", "110");
		SharePointConnector.listTemplates.j("WebTemplateCatalog", "111");
		SharePointConnector.listTemplates.j("UserInformation", "112");
		SharePointConnector.listTemplates.j("WebPartCatalog", "113");
		SharePointConnector.listTemplates.j("ListTemplateCatalog", "114");
		SharePointConnector.listTemplates.j("XMLForm", "115");
		SharePointConnector.listTemplates.j("MasterPageCatalog", "116");
		SharePointConnector.listTemplates.j("NoCodeWorkflows", "117");
		SharePointConnector.listTemplates.j("WorkflowProcess", "118");
		SharePointConnector.listTemplates.j("WebPageLibrary", "119");
		SharePointConnector.listTemplates.j("CustomGrid", "120");
		SharePointConnector.listTemplates.j("DataConnectionLibrary", "130");
		SharePointConnector.listTemplates.j("WorkflowHistory", "140");
		SharePointConnector.listTemplates.j("GanttTasks", "150");
		SharePointConnector.listTemplates.j("Meetings", "200");
		SharePointConnector.listTemplates.j("Agenda", "201");
		SharePointConnector.listTemplates.j("MeetingUser", "202");
		SharePointConnector.listTemplates.j("Decision", "204");
		SharePointConnector.listTemplates.j("MeetingObjective", "207");
		SharePointConnector.listTemplates.j("TextBox", "210");
		SharePointConnector.listTemplates.j("ThingsToBring", "211");
		SharePointConnector.listTemplates.j("HomePageLibrary", "212");
		SharePointConnector.listTemplates.j("Posts", "301");
		SharePointConnector.listTemplates.j("Comments", "302");
		SharePointConnector.listTemplates.j("Categories", "303");
		SharePointConnector.listTemplates.j("IssueTracking", "1100");
		SharePointConnector.listTemplates.j("AdminTasks", "1200");
		return SharePointConnector.listTemplates;
	}
	/// <summary>
	/// Looks the name up with ContainsKey and returns the paired id string, or null when the name
	/// is absent. For example, Tasks gives 107.
	/// </summary>
	public static String GetListTemplateId(String name)
	{
		ColumnMap templates = SharePointConnector.GetListTemplates();
		if (templates.ContainsKey(name))
		{
			return (String)templates.Vu(name);
		}
		return null;
	}
	/// <summary>
	/// Reverse lookup by a linear scan of the keys from the cursor returned by h. Each paired id is
	/// compared to the input after lowercasing both, and the first match wins: 107 gives Tasks, and
	/// an id with no pair gives null. Input for which xN returns true is returned unchanged.
	/// </summary>
	public static String FindListTemplateName(String id)
	{
		if (PlatformHelper.xN(id))
		{
			return id;
		}
		ColumnMap templates = SharePointConnector.GetListTemplates();
		ValueCursor cursor = templates.h();
		while (cursor.sX())
		{
			String name = (String)cursor.sM();
			if (((String)templates.Vu(name)).ToLower().Equals(id.ToLower()))
			{
				return name;
			}
		}
		return null;
	}
	/// <summary>
	/// Used by every Apply method when the cookies input is *. A site URL for which xN returns true
	/// yields an empty string without calling WininetCookies.GetCookies.
	/// </summary>
	private static String ResolveCookies(String siteUrl)
	{
		if (PlatformHelper.xN(siteUrl))
		{
			return "";
		}
		return WininetCookies.GetCookies(siteUrl);
	}
	#endregion
  }
}

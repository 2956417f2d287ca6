/*
 * Builds OAuth login URLs for several cloud login hosts, copies connection properties onto request
 * items for OAuth and SSO setups, and runs insert and delete requests against SharePoint lists.
 * ConnectionPropertyBase.Initialize runs a fixed sequence: store the connection and item, write
 * the auth attributes, write the SSO attributes if the scheme is SSO, then call a hook. For
 * SharePoint, each operation's Exec first calls InitializeRequest, which applies
 * SharePointConnectionSettings and copies AND-joined equality conditions from the query onto the
 * item. When the settings say so, SharePointConnectionSettings fetches an auth cookie through
 * AuthCookieRequest and persists it. Exec then tries a bulk path that turns temporary-table rows
 * into indexed attributes, and otherwise falls back to a request for a single item. Data passes
 * between these steps as item attributes and as persisted connection properties.
 */
using System;
using System.Globalization;

namespace dwo220T {
    // Helper class for authorization code grant steps
    class AzureLoginEndpoints {
        // Returns the login host for the given cloud
        private static String GetLoginHost(String cloud)
        {
            // The default host is used for any cloud string that matches none of the four names
            // below, including an empty one. The match is exact and case-sensitive, so "china"
            // falls back to the default. A null cloud throws NullReferenceException at the first
            // Equals call.
            String url = "https://login.microsoftonline.com/";
            if (cloud.Equals("CHINA"))
{
                url = "https://login.chinacloudapi.cn/";
            }
 else
{
                if (cloud.Equals("GERMANY"))
{
                    url = "https://login.microsoftonline.de/";
                }
 else
{
                    if (cloud.Equals("USGOVT"))
{
                        url = "https://login.microsoftonline.us/";
                    }
 else
{
                        // USGOVTDOD resolves to the same host as USGOVT. The branch is kept
                        // separate, so the two names stay distinct values that both select that
                        // host.
                        if (cloud.Equals("USGOVTDOD"))
{
                            url = "https://login.microsoftonline.us/";
                        }
}
}
}
            return url;
        }
        /// <summary>
        /// The result is the base from GetOAuthBaseUrl with "authorize" appended. For example,
        /// version 2 and tenant "t1" give the host followed by "t1/oauth2/v2.0/authorize".
        /// </summary>
        public static String GetAuthorizeUrl(String cloud, String tenantId, Int32 version)
{
            String url = GetOAuthBaseUrl(cloud, tenantId, version) + "authorize";
            return url;
        }
        /// <summary>
        /// Same base as GetAuthorizeUrl, ending in "token" instead. Any version other than 2, such
        /// as 1, leaves out the "v2.0/" segment and gives host + "t1/oauth2/token".
        /// </summary>
        public static String GetTokenUrl(String cloud, String tenantId, Int32 version)
{
            String url = GetOAuthBaseUrl(cloud, tenantId, version) + "token";
            return url;
        }
        /// <summary>
        /// Returns a prefix that always ends in "/", so callers can append the endpoint name
        /// directly. The tenant segment is added only when Wv.gm reports false for tenantId, and in
        /// that case the prefix starts with "oauth2/" right after the host.
        /// </summary>
        private static String GetOAuthBaseUrl(String cloud, String tenantId, Int32 version)
{
            String url = GetLoginHost(cloud);
            if (!Wv.gm(tenantId))
{
                url += tenantId + "/";
            }
            url += "oauth2/";
            if (version==2)
{
                url += "v2.0/";
            }
            return url;
        }
        /// <summary>
        /// Unlike the OAuth URLs, the admin consent URL has no "oauth2/" segment. Version 2 with
        /// tenant "t1" gives host + "t1/v2.0/adminconsent", and version 1 gives host +
        /// "t1/adminconsent".
        /// </summary>
        public static String GetAdminConsentUrl(String cloud, String tenantId, Int32 version)
{
            String url = GetLoginHost(cloud);
            if (!Wv.gm(tenantId))
{
                url += tenantId + "/";
            }
            if (version==2)
{
                url += "v2.0/";
            }
            url = url + "adminconsent";
            return url;
        }
  }
    class EmptyHelperA {

  }
    /// <summary>
    /// Orders entries so that pinned ones come first. Entries with the same pinned flag are ordered
    /// by lowercased name through Wv.cB. Either argument not being a NamedEntryComparer makes the
    /// pair compare as equal (0).
    /// </summary>
    class NamedEntryComparer : System.Collections.IComparer {
        public Int32 Compare(Object first, Object second)
{
            Int32 result;
            if (first is NamedEntryComparer && second is NamedEntryComparer)
{
                NamedEntryComparer left=(NamedEntryComparer)first;
                NamedEntryComparer right=(NamedEntryComparer)second;
                // A pinned left entry against an unpinned right entry gives -1, so the pinned one
                // sorts first. The reverse case gives 1.
                if (left.pinned && !right.pinned)
{
                    result = -1;
                }
 else
{
                    if (!left.pinned && right.pinned)
{
                        result = 1;
                    }
 else
{
                        // ToLower with no arguments uses the current culture, so the name
                        // comparison can differ between cultures.
                        String leftName=left.GetName().ToLower();
                        String rightName=right.GetName().ToLower();
                        result = Wv.cB(leftName, rightName);
                    }
}
            }
 else
{
                // punt
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// The readonly fields are assigned only by a constructor or initializer. The class shown
        /// declares neither, so these fields keep their default values.
        /// </summary>
        readonly Boolean pinned;
        readonly String name;
        public String GetName()
        {
            String value=this.name;
            return value;
        }
}
    /// <summary>
    /// Holds a single condition: a column name, an operator, a comparison value and the owning
    /// table, each set through its own setter.
    /// </summary>
    class ColumnCondition {
        public ColumnCondition() { }
        String column,value;
        gfE table;
        /// <summary>
        /// The operator starts as default(giu) until SetOperator is called.
        /// </summary>
        giu op = default(giu);
        gCx<String> values = null;
        public String GetColumn()
        {
            String result=column;
            return result;
        }
        public void SetColumn(String newColumn)
        {
            column = newColumn;
        }
        public void SetOperator(giu newOperator)
        {
            op = newOperator;
        }
        public void SetValue(String newValue)
        {
            value = newValue;
        }
        public gfE GetTable()
{
            gfE result=table;
            return result;
        }
        public void SetTable(gfE newTable)
        {
            table = newTable;
        }
}

    class EmptyHelperB {
        
    }

    abstract partial class ConnectionPropertyBase : QoH {

        /// <summary>
        /// These URL and credential fields are meant to be filled in before Initialize runs.
        /// ApplyAuthSettings copies them onto the item for the OAuth1 and OAuth2 schemes.
        /// </summary>
        protected internal String authorizeUrl = null;

        protected internal String requestTokenUrl = null;

        protected internal String accessTokenUrl = null;

        protected internal String scope = null;

        protected internal da connection = null;

        protected internal MelmeTro.RSBItem item = null;

        /// <summary>
        /// OAuth2 is the default scheme, so a class that never sets authScheme gets the OAuth2
        /// attributes written by ApplyAuthSettings.
        /// </summary>
        protected internal AuthScheme authScheme = AuthScheme.OAuth2;

        protected internal String clientId = null;

        protected internal String clientSecret = null;

        protected internal bool useProviderCallback = false;

        /// <summary>
        /// The callback URL starts from Qaa.R. It is passed to Qaa.f or Qaa.i together with the
        /// client credentials.
        /// </summary>
        protected internal String callbackUrl = Qaa.R;

        /// <summary>
        /// The order matters: SetContext stores connection and item, and every later step
        /// dereferences both. SSO attributes are written only when authScheme is SSO, and
        /// OnInitialized runs last, after all attributes are in place.
        /// </summary>
        public virtual void Initialize(MelmeTro.RSBContext context, da connectionInfo, MelmeTro.RSBItem targetItem)
{
            SetContext(context, connectionInfo, targetItem);
            ApplyAuthSettings();
            if (authScheme==AuthScheme.SSO)
{
                ApplySsoSettings();
            }
            OnInitialized();
        }

        public virtual void SetContext(MelmeTro.RSBContext context, da connectionInfo, MelmeTro.RSBItem targetItem)
{
            connection = connectionInfo;
            item = targetItem;
            // lC.D receives the item and the connection after both fields are stored. It is the
            // same call SharePointConnectionSettings.Apply makes.
            lC.D(targetItem, connectionInfo);
        }

        /// <summary>
        /// The callback flag is always written. OAuth2 writes the access token and authorize URLs,
        /// and OAuth1 also writes the request token URL and scope. Any other scheme, including SSO,
        /// gets only the callback flag here.
        /// </summary>
        public virtual void ApplyAuthSettings()
{
            item.SetAttr("useEvdeFenCallback", Wv.gf(useProviderCallback));
            if (authScheme==AuthScheme.OAuth2)
{
                Qaa.f(connection, item, clientId, clientSecret, callbackUrl);
                item.SetAttr("access_token_url", accessTokenUrl);
                item.SetAttr("authorize_url", authorizeUrl);
            }
 else
{
                if (authScheme==AuthScheme.OAuth1)
{
                    Qaa.i(connection, item, clientId, clientSecret, callbackUrl);
                    item.SetAttr("authorize_url", authorizeUrl);
                    item.SetAttr("request_token_url", requestTokenUrl);
                    item.SetAttr("access_token_url", accessTokenUrl);
                    item.SetAttr("scope", this.scope);
                }
}
        }

        /// <summary>
        /// The five SSO properties go through SetProperty with its defaults: optional, any value,
        /// no URL trimming, and the item's own value preferred.
        /// </summary>
        public virtual void ApplySsoSettings()
{
            SetProperty ("usesso");
            SetProperty ("SSOProvider");
            SetProperty ("SSOLoginUrl");
            SetProperty ("SSOUser");
            SetProperty ("SSOPassword");
            // Each key and value in the parsed SSOProperties is copied onto the item as a separate
            // attribute. Any exception stops the copy silently, so attributes written before the
            // failure stay on the item.
            try {
                PkQ properties=lC.I(connection.nA("SSOProperties"));
                Puz keys=properties.Q();
                while
(keys.fu())
{
                    String key=(String)keys.iZ();
                    String value=(String)properties.y(key);
                    item.SetAttr(key, value);
                }
            }  catch (Exception)
{
                // swallow
            }
        }

        /// <summary>
        /// An empty hook that subclasses can override. Initialize calls it after all auth
        /// attributes have been written.
        /// </summary>
        public virtual void OnInitialized()
        {
        }

        /// <summary>
        /// The overloads differ only in which arguments they fill with defaults: required false,
        /// allowedValues null (no check), isUrl false, defaultValue null and preferItemValue true.
        /// All of them end in the six-argument virtual SetProperty.
        /// </summary>
        protected internal bool SetProperty (String name)
{
            Boolean result = SetProperty(name, false);
            return result;
        }

        protected internal bool SetProperty(String name, String allowedValues)
{
            Boolean result = SetProperty(name, false, allowedValues);
            return result;
        }

        protected internal Boolean SetProperty (String name, Boolean required)
{
            Boolean result = SetProperty(name, required, null, false);
            return result;
        }

        protected internal Boolean SetProperty (String name, Boolean required, String allowedValues)
{
            Boolean result = SetProperty(name, required, allowedValues, false);
            return result;
        }

        protected internal Boolean SetProperty (String name, Boolean required, String allowedValues, Boolean isUrl)
{
            Boolean result = SetProperty(name, required, allowedValues, isUrl, null);
            return result;
        }

        protected internal Boolean SetProperty (String name, Boolean required, String allowedValues, Boolean isUrl, String defaultValue)
{
            Boolean result = SetProperty(name, required, allowedValues, isUrl, defaultValue, true);
            return result;
        }
        /// <summary>
        /// Returns true when an attribute was written and false when nothing was set. An item value
        /// is considered only when the connection also has a value for the name. With no connection
        /// value, the default is used, and a required property with no default throws a "500" error
        /// instead.
        /// </summary>
        protected internal virtual Boolean SetProperty (String name, Boolean required, String allowedValues, Boolean isUrl, String defaultValue, Boolean preferItemValue)
        {
            Boolean isSet = true;
            if (!Wv.gm(connection.nA(name)))
{
                // With preferItemValue true and the item already holding an attribute for which
                // Wv.gm reports false, the item keeps its own value. Otherwise the connection
                // value is used.
                String value = preferItemValue && !Wv.gm(item.GetAttr(name)) ? item.GetAttr(name) : connection.nA(name);
                value = NormalizeUrl(value, isUrl);
                // Validation runs after URL trimming, so the allowed list is compared against the
                // trimmed value.
                ValidateValue(name, value, allowedValues);
                // The attribute key comes from GetAttributeName. By default this is the property
                // name itself, but overrides can map it to a different attribute key.
                item.SetAttr(GetAttributeName(name), value);
            }
 else
{
                if (required && Wv.gm(defaultValue))
{
                    throw QCn.O ("500", "{0} connection property is required.", new [] { name});
                }
 else
{
                    if (!Wv.gm(defaultValue))
{
                        item.SetAttr(GetAttributeName(name), defaultValue);
                    }
 else
{
                        isSet = false; // do not ever set "null" properties in the item
                    }
}
}
            return isSet;
        }
        /// <summary>
        /// Removes a single trailing "/" when isUrl is true, for example "site/" becomes "site". A
        /// null value with isUrl true would throw at EndsWith. With isUrl false the value is
        /// returned unchanged, even if null.
        /// </summary>
        protected internal virtual String NormalizeUrl (String value, Boolean isUrl)
{
            String result;
            if (!isUrl)
{
                result = value;
            }
 else
{
                if (value.EndsWith("/"))
{
                    result = PkH.Sl(value, 0, value.Length - 1);
                }
 else
{
                    result = value;
                }
}
            return result;
        }

        protected internal virtual String GetAttributeName (String name)
{
            String result = name;
            return result;
        }

        /// <summary>
        /// A null allowedValues skips validation completely. Otherwise the list is split on commas
        /// and the value must satisfy Wv.wq against at least one candidate. For example, "A,B" with
        /// value "C" matches neither candidate and throws.
        /// </summary>
        protected internal static void ValidateValue (String name, String value, String allowedValues)
{
            if (allowedValues != null)
{
                Boolean matched = false;
                String[] candidates = Wv.cN(allowedValues, ",");
                foreach
(String candidate in candidates)
{
                    // The loop keeps calling Wv.wq after a match is found, but the || means
                    // matched stays true once it has been set.
                    matched = matched || Wv.wq(candidate, value);
                }
                if (!matched)
{
                    throw QCn.O ("500", "The specified value: [{0}] is not valid for property: [{1}].", new [] { value, name});
                }
            }
        }

  }
    // Sets the connection properties used for SharePoint requests.
    class SharePointConnectionSettings {
        /// <summary>
        /// Copies the SharePoint connection settings onto the item and checks the auth
        /// combinations. For online or SSO editions it may also refresh the auth cookie. The order
        /// matters: the password and SSO flags worked out early are used by the edition check at
        /// the end.
        /// </summary>
        public static void Apply(MelmeTro.RSBContext context, MelmeTro.RSBItem item, Mx connection)
{
            Boolean useSso;
            Boolean hasPassword = false;
            // The site URL is the only mandatory setting. An empty url throws before any other
            // attribute is written.
            if (!Wv.gm(connection.nA("url")))
{
                item.SetAttr("siteurl", connection.nA("url"));
            }
 else
{
                throw Qnk.r("SharePoint Exception", "The site URL cannot be empty.", new object[0]);
            }
            // stsurl and user are copied from the connection only when the item has no value yet,
            // so values already on the item win. The ssodomain below always overwrites.
            if (Wv.gm(item.GetAttr("stsurl")) && !Wv.gm(connection.nA("stsurl")))
{
                item.SetAttr("stsurl", connection.nA("stsurl"));
            }
            if (Wv.gm(item.GetAttr("user")) && !Wv.gm(connection.nA("user")))
{
                item.SetAttr("user", connection.nA("user"));
            }
            if (!Wv.gm(connection.nA("ssodomain")))
{
                item.SetAttr("ssodomain", connection.nA("ssodomain"));
            }
            useSso = UsesSso(connection);
            item.SetAttr("UseSSO", Wv.gf(useSso));
            if (!Wv.gm(connection.nA("")))
{
                // The scheme is upper-cased before comparison. OAUTH is rejected here, and
                // KERBEROSDELEGATION is stored as PROPRIETARY.
                String scheme = connection.nA("").ToUpper();
                if (scheme.Equals("OAUTH"))
{
                    throw Qnk.r("SharePoint Exception", "AuthScheme=OAuth is only supported on Sharepoint Online and when Schema=REST.", new object[0]);
                }
                if (scheme.Equals("KERBEROSDELEGATION"))
{
                    scheme = "PROPRIETARY";
                }
                item.SetAttr("authscheme", scheme);
            }
            // hasPassword becomes true if the item already has a password or one is copied from
            // the connection. The SharePoint Online check further down relies on this flag.
            if (!Wv.gm(item.GetAttr("password")))
{
                hasPassword = true;
            }
 else
{
                if (!Wv.gm(connection.nA("password")))
{
                    item.SetAttr("password", connection.nA("password"));
                    hasPassword = true;
                }
            }
            if (Wv.wq(item.GetAttr("authscheme"), "NONE"))
{
                item.SetAttr("authscheme", "NONE");
            }
            if (!Wv.gm(connection.nA("kerberosspn")))
{
                item.SetAttr("kerberosspn", connection.nA("kerberosspn"));
            }
            if (!Wv.gm(connection.nA("accesstoken")))
{
                item.SetAttr("accesstoken", connection.nA("accesstoken"));
            }
            if (!Wv.gm(connection.nA("oauthclientid")))
{
                item.SetAttr("client_id", connection.nA("oauthclientid"));
            }
            if (!Wv.gm(connection.nA("oauthclientsecret")))
{
                item.SetAttr("client_secret", connection.nA("oauthclientsecret"));
            }
            if (!Wv.gm(connection.nA("CallbackUrl")))
{
                item.SetAttr("CallbackUrl", connection.nA("CallbackUrl"));
            }
            // folderoption defaults to RecursiveAll when the connection does not supply it.
            if (Wv.gm(connection.nA("folderoption")))
{
                item.SetAttr("folderoption", "RecursiveAll");
            }
 else
{
                item.SetAttr("folderoption", connection.nA("folderoption"));
            }
            if (!Wv.gm(connection.nA("")))
{
                if (Wv.wv(connection.nA(""), false))
{
                    item.SetAttr("usentlmv2", "false");
                }
 else
{
                    item.SetAttr("usentlmv2", "true");
                }
            }
            if (!Wv.gm(connection.nA("usedisplaynames")))
{
                item.SetAttr("usedisplaynames", connection.nA("usedisplaynames"));
            }
            if (!Wv.gm(connection.nA("_subsite")))
{
                item.SetAttr("_subsite", connection.nA("_subsite"));
            }
            // lC.D runs after all the attributes above have been set and before ConnectionId and
            // the edition-specific attributes are written.
            lC.D(item, connection);
            String userConnection = connection.nA("_userconnection");
            if (!Wv.gm(userConnection))
{
                item.SetAttr("ConnectionId", userConnection);
            }
            if (!Wv.gm(connection.nA("isofflinetestrequest")))
{
                item.SetAttr("isofflinetestrequest", connection.nA("isofflinetestrequest"));
            }
            if (!Wv.gm(connection.nA("sharepointedition")))
{
                // The edition is lowercased and its spaces removed, so "SharePoint Online" becomes
                // "sharepointonline". The result is stored and then matched below.
                String edition = connection.nA("sharepointedition").ToLower();
                edition = edition.Replace(" ", "");
                item.SetAttr("edition", edition);
                Boolean onPremiseSso = edition.Equals("sharepointonpremise") && (Wv.wq(connection.nA(""), "ADFS") || Wv.wv(connection.nA("usesso"), false));
                // Cookie-based login applies to the online editions, or to the on-premise edition
                // when the ADFS or usesso check holds.
                if (edition.Equals("sharepointonline") || edition.Equals("online") || onPremiseSso)
{
                    if (Wv.gm(connection.nA("")) || connection.nA("").Equals("NTLM"))
{
                        item.SetAttr("authscheme", "BASIC");
                    }
                    // An explicit authcookie skips all of this. Without one, SSO, or a user
                    // together with a password, is needed before the SSO URLs are copied and
                    // RefreshAuthCookie runs.
                    if (Wv.gm(connection.nA("authcookie")))
{
                        if (!(useSso || (!Wv.gm(connection.nA("user")) && hasPassword)))
{
                            throw Qnk.r("SharePoint Exception", "You must either set an auth cookie or specify a username and password to connect to SharePoint Online.", new object[0]);
                        }
                        item.SetAttr("SSOLoginUrl", connection.nA("SSOLoginUrl"));
                        item.SetAttr("SSOProperties", connection.nA("SSOProperties"));
                        RefreshAuthCookie(context, item, connection);
                    }
                }
            }
        }
        /// <summary>
        /// When GetCookieState returns "old", a new cookie and expiry are fetched and saved both on
        /// the item and as _persist_ properties on the connection. Later calls then find them
        /// there. When it returns "new", the persisted cookie is reused without a request.
        /// </summary>
        public static void RefreshAuthCookie (MelmeTro.RSBContext context, MelmeTro.RSBItem item, Mx connection)
{
            if (GetCookieState(context).Equals("old"))
{
                AuthCookieRequest request = new AuthCookieRequest();
                request.Fetch(context, item);
                try {
                    item.SetAttr("cookies", request.AuthCookie);
                    // Persisting the expiry under _persist_expires is what GetCookieState reads on
                    // the next call to decide whether a new fetch is needed.
                    connection.lZ("_persist_authcookie", request.AuthCookie);
                }  catch (Exception)
{
                    throw Qnk.r("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[] { "_persist_authcookie",request.AuthCookie});
                }

                try {
                    item.SetAttr("expires", request.Expires);
                    connection.lZ("_persist_expires", request.Expires);
                }  catch (Exception)
{
                    throw Qnk.r("SharePoint Exception", "Connection set property error, Property: {0} , Value: {1}", new object[] { "_persist_expires",request.Expires});
                }

            }
 else
{
                    item.SetAttr("cookies", connection.nA("_persist_authcookie"));
            }

        }

        /// <summary>
        /// Reads the connection from the context, not from the caller's argument. A missing expiry
        /// counts as "old", so the first call always triggers a fetch. Int64.Parse throws
        /// FormatException if the stored expiry is not an integer.
        /// </summary>
        public static String GetCookieState(MelmeTro.RSBContext context)
{
            Mx connection = (Mx) (context.GetObject("connection"));

            String state = "old";
            if (!Wv.gm(connection.nA("_persist_expires")))
{
                Int64 expires = Int64.Parse(connection.nA("_persist_expires"));
                // Both values are in whole minutes since the Unix epoch. For example, expires 1000
                // and now 980 leave 20 minutes, and anything at or below 30 counts as "old". A
                // margin of 31 gives "new".
                Int64 now= (Int64) (TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes);
                if (expires-now <= 30)
{
                    state = "old";
                }
 else
{
                    state = "new";
                }
            }
            return state;
        }

        /// <summary>
        /// SSO is used when the scheme string from the connection matches one of the four named SSO
        /// providers through Wv.wq, or when the usesso flag passes Wv.wv.
        /// </summary>
        public static Boolean UsesSso(da connectionInfo)
{
            String scheme = connectionInfo.nA("");
                Boolean sso = Wv.wq(scheme, "ADFS") || Wv.wq(scheme, "OneLogin") || Wv.wq(scheme, "OKTA") ||
                Wv.wq(scheme, "PingFederate") || Wv.wv(connectionInfo.nA("usesso"), false);
            return sso;
        }

    }

    /// <summary>
    /// Shared state and steps for the SharePoint operations. Each operation calls InitializeRequest
    /// first, which fills context, item, connection, query and state. TryBulkOperation and
    /// GetColumnMap depend on those fields being set.
    /// </summary>
    class SharePointOperationBase {

        protected internal MelmeTro.RSBContext context = null;

        protected internal MelmeTro.RSBItem item = null;

        protected internal Mx connection = null;

        protected internal gfW query = null;

        protected internal guQ parameters = null;

        protected internal Qon state = null;

        protected internal Pun pendingItems = new Pun();

        protected internal void InitializeRequest (MelmeTro.RSBContext context)
{
            this.context = context;
            
            // A new item is created and the input item is passed to Wv.OA with it. The connection
            // settings and WHERE values then add attributes on top of that.
            item = context.CreateItem();
            Wv.OA(context.GetInputItem(), this.item, false);
            
            connection = (Mx) (context.GetObject("connection"));
            query = (gfW) (context.GetObject("query"));
            parameters = (guQ) (context.GetObject("parameters"));
            
            this.state = new Qon();
            
            // Apply needs the item and connection set just above. The WHERE values are applied
            // afterwards, so an equality condition on a column replaces a setting of the same
            // attribute name.
            SharePointConnectionSettings.Apply(context, this.item, connection);
            ApplyWhereValues(query, this.item);

            this.item.SetAttr("preauthenticate", "true");
        }

        /// <summary>
        /// Returns false when the operation name selects no bulk source, or when the query has
        /// none. The caller then falls back to its single-item path. The callback must be the class
        /// that matches the operation, because a different type throws InvalidCastException at the
        /// cast.
        /// </summary>
        protected internal Boolean TryBulkOperation (String operation, MelmeTro.RSBCallback callback)
{
            Boolean handled = false;

            gfd source = null;
            String kind = "";
            if (operation.Equals("spsUpdate"))
{
                kind = "update";
                if (!Wv.gm(((QoE) (callback)).j.GetAttr("continueonerror")))
{
                    this.item.SetAttr("continueonerror", ((QoE) (callback)).j.GetAttr("continueonerror"));
                }
                source = query.JW().N();
            }
 else
{
                if (operation.Equals("spsDelete"))
{
                    kind = "delete";
                    if (!Wv.gm(((SharePointDeleteOperation) (callback)).item.GetAttr("continueonerror")))
{
                        this.item.SetAttr("continueonerror", ((SharePointDeleteOperation) (callback)).item.GetAttr("continueonerror"));
                    }
                    source = query.k().r();
                }
 else
{
                    if (operation.Equals("spsInsert"))
{
                        kind = "insert";
                        if (!Wv.gm(((SharePointInsertOperation) (callback)).item.GetAttr("continueonerror")))
{
                            this.item.SetAttr("continueonerror", ((SharePointInsertOperation) (callback)).item.GetAttr("continueonerror"));
                        }
                        source = query.D().b();
                    }
}
}
            // Everything below runs only for a bulk statement. The rows come from the connection's
            // temporary table, and the list name is replaced by its internal table name when gCC
            // knows it.
            if (!(source == null))
{
                handled = true;

                Boolean useDisplayNames = Wv.wv(connection.nA("UseDisplayNames"), false);

                String tempTable = "";
                tempTable = source.O();
                // An empty temporary table name cannot be looked up, so the operation stops here
                // before any store access.
                if (tempTable.Equals(""))
{
                    throw new Wg("Unable to determine the name of the temporary table used to perform the bulk operation!");
                }

                String listName = query.J().O();
                gfE table = query.J().PZ();
                PkQ columns = GetColumnMap(table);
                tg tempStore = connection.Rl();
                MelmeTro.RSBItem[] rows;
                try {
                    rows = tempStore.C(tempTable);
                } catch (Exception ex)
{
                    throw new MelmeTro.RSBException("", PyH.r(ex));
                }
                try {
                    gCC tables = new gCC(connection.lc(null, null, null));
                    if (tables.p(listName))
{
                        listName = tables.dA(listName, "internaltablename");
                    }
                } catch (Exception ex)
{
                    throw Qnk.r("SharePoint Exception", PyH.r(ex), new object[0]);
                }
                this.item.SetAttr("List", listName);
                this.item.SetAttr("ItemCount", "" + rows.Length);
                Pun fieldNames = new Pun();
                // For each distinct column, fieldname and format are written once, at the index
                // equal to the number of columns already seen. Row values go to "attr_" plus the
                // lowercased internal name, at the row's index. For example, two rows with columns
                // Title and Age give fieldname at 0 and 1 and two indexed values for each attr_
                // key.
                for
(Int32 row = 0; row < rows.Length; row++) {
                    MelmeTro.RSBItem current = rows[row];
                    for
(Int32 index = 0; index < current.ListAttrs("*").Length; index++) {
                        String columnName = current.ListAttrs("*")[index].ToString().ToLower();
                        SharePointOperationBase.ColumnInfo column = (SharePointOperationBase.ColumnInfo) columns.y(columnName);
                        // Every column in a temporary row must exist in the list's column map, so
                        // one unknown column stops the whole bulk request.
                        if (column == null)
{
                            throw new Wg("The '" + columnName + "' column is not found in table.");
                        }
                        if (!fieldNames.Contains(column.InternalName.ToLower()))
{
                            this.item.SetAttr("fieldname", column.InternalName, fieldNames.F());
                            this.item.SetAttr("format", "" + column.Format, fieldNames.F());
                            fieldNames.Add(column.InternalName.ToLower());
                        }
                        String attrName = "attr_" + column.InternalName.ToLower();
                        // With UseDisplayNames on, the value is read using the lowercased display
                        // name. Otherwise it is read using the internal name.
                        String value = current.GetAttr(useDisplayNames ? columnName : column.InternalName);
                        // The check is by reference identity against QSM.deu, not by content. A
                        // value that is that exact instance is written as an empty string.
                        if (Object.ReferenceEquals(QSM.deu, value))
{
                            this.item.SetAttr(attrName, "", row);
                        }
 else
{
                            this.item.SetAttr(attrName, value, row);
                        }
                    }
                }
                // pendingItems is emptied before the bulk call. The call receives the original
                // callback, so the per-row results go to the operation.
                this.pendingItems.Clear();
                if (kind.Equals("insert"))
{
                    ((PtC) (context)).Call(new Qvf(), this.item, callback);
                }
 else
{
                    if (kind.Equals("update"))
{
                        // Update and delete set itemid to a fixed marker before the call, and
                        // insert does not set itemid at all.
                        this.item.SetAttr("itemid", "placeholder");
                        ((PtC) (context)).Call(new Qnz(), this.item, callback);
                    }
 else
{
                        if (kind.Equals("delete"))
{
                            this.item.SetAttr("itemid", "placeholder");
                            ((PtC) (context)).Call(new QES(), this.item, callback);
                        }
}
}
            }
            return handled;
        }

        /// <summary>
        /// Maps each lowercased column name to its internal column name and format, so lookups are
        /// not case-sensitive. Any metadata failure is rethrown as a SharePoint Exception carrying
        /// PyH.r of the original.
        /// </summary>
        protected internal PkQ GetColumnMap(gfE table)
{
            PkQ map = new PkQ();
            String tableName = table.W();
            String catalog = table.H();
            String schema = table.Q();
            try {
                gnx[] fields = lC.a(connection, catalog, schema, tableName);
                foreach
(gnx field in fields)
{
                    String name = field.Bd();
                    SharePointOperationBase.ColumnInfo info = new SharePointOperationBase.ColumnInfo(field.qj("internalcolumnname"),field.Bn());
                    map.U(name.ToLower(), info);
                }
            } catch (Exception ex)
{
                throw Qnk.r("SharePoint Exception", PyH.r(ex), new object[0]);
            }
            return map;
        }

        /// <summary>
        /// A null query, or a null statement from query.J(), leaves the target unchanged.
        /// </summary>
        public static void ApplyWhereValues (gfW query, MelmeTro.RSBItem target)
{
            if (query == null)
{
                return;
            }
            gdE statement = query.J();
            if (!(statement == null))
{
                gHH condition = statement.El();
                CollectEqualityValues(condition, target);
            }
        }

        /// <summary>
        /// Walks the condition tree recursively. Only Equal comparisons with a gbr on the left and
        /// a gMa on the right are copied, and only through AND nodes. OR branches and other
        /// operators add nothing. For example, ID = 5 AND Title = 'x' sets ID to "5" and Title to
        /// "x", while 5 = ID is ignored.
        /// </summary>
        private static void CollectEqualityValues (gHH condition, MelmeTro.RSBItem target)
{
            if (condition is gHM)
{
                gHM comparison = (gHM) (condition);
                if (comparison.F() == giu.Equal)
{
                    if (comparison.y() is gbr && comparison.r() is gMa)
{
                        gbr column = (gbr) (comparison.y());
                        gMa literal = (gMa) (comparison.r());
                        // The literal is converted with U(""). If the same column appears twice
                        // under AND, the later one overwrites the earlier.
                        String value = literal.EX().U("");
                        target.SetAttr(column.Eh(), value);
                    }
                }
            }
 else
{
                if (condition is gHb)
{
                    gHb logical = (gHb) (condition);
                    if (logical.Eo() == gbM.And)
{
                        if (logical.Ei() is gHH)
{
                            CollectEqualityValues((gHH) (logical.Ei()), target);
                        }
                        if (logical.Ef() is gHH)
{
                            CollectEqualityValues((gHH) (logical.Ef()), target);
                        }
                    }
                }
}
        }

        /// <summary>
        /// Column metadata used by the bulk path: the internal column name written as fieldname,
        /// and the numeric format written as format.
        /// </summary>
        internal sealed class ColumnInfo {
            public String InternalName;
            public Int32 Format;
            public ColumnInfo (String internalName, Int32 format)
{
                InternalName = internalName;
                Format = format;
            }
    }
    }

    /// <summary>
    /// Gets an auth cookie by running a QEE request with this object as the callback. FireItem
    /// collects the result rows, and Fetch reads the first one. The connection is set here
    /// directly, because InitializeRequest is never called.
    /// </summary>
    class AuthCookieRequest : SharePointOperationBase, MelmeTro.RSBCallback {

        public String AuthCookie = null;
        public String Expires = null;


        private Pun rows = new Pun();


        public void Fetch (MelmeTro.RSBContext context, MelmeTro.RSBItem target)
{

            connection = (Mx) (context.GetObject("connection"));

            ((PtC) (context)).Call(new QEE(), target, this);
            try {
                // No rows leaves AuthCookie and Expires at their previous values, which are null
                // on a new instance. Only the first row is used.
                if (this.rows.F() > 0)
{

                    PvS row = (PvS) (this.rows.md(0));

                    if (row.e("cookie") > 0)
{
                        AuthCookie = row.C("cookie");
                    }

                    if (row.e("expires") > 0)
{
                        this.Expires = row.C("expires");
                    }
 else
{
                        // When no expiry comes back, it is set to one day from now in minutes
                        // since the Unix epoch, which is the current value plus 1440.
                        // GetCookieState compares against this.
                        Int64 ticks = DateTime.UtcNow.AddDays(1.0).Ticks;
                        Int64 minutes;
                        minutes = (Int64) (TimeSpan.FromTicks(ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes);

                        this.Expires = "" + minutes;
                    }
                } 
            } catch (Exception)
{
                // Any failure while reading the row becomes a single generic SharePoint Exception,
                // and the original exception is not included.
                throw Qnk.r("SharePoint Exception", "Connection set property failed.", new object[0]);
            }

            // The rows are cleared so that a second Fetch on the same instance does not read the
            // first response. The exception path above leaves before this line.
            this.rows.Clear();
        }

        public void FireItem (MelmeTro.RSBItem result)
{
            PvS row = ((PEE) (result)).D();

            this.rows.Add (row);
        }

    }

    /// <summary>
    /// Deletes list items. The bulk path handles statements with a temporary table, and everything
    /// else deletes one item whose key value comes from the item attributes.
    /// </summary>
    class SharePointDeleteOperation : SharePointOperationBase, MelmeTro.RSBOperation, MelmeTro.RSBCallback {


        private Puu<MelmeTro.RSBItem> results = new Puu<MelmeTro.RSBItem>();

        public void Exec (MelmeTro.RSBContext context)
{
            InitializeRequest (context);

            String operation = "spsDelete";

            String itemId = "";
            String listName = query.J().PZ().W();

            Boolean handled = false;

            String internalName;

            if (listName == null)
{

                throw Qnk.r("Delete", "The list must be specified.", new object[0]);
            }

            // This object is passed as the callback, so the bulk results arrive in FireItem and
            // are collected in results.
            handled = this.TryBulkOperation(operation, this);

            if (!handled)
{
                internalName = null;
                try {
                    gCC tables = new gCC(connection.lc(null, null, null));
                    if (tables.p(listName))
{
                        internalName = tables.dA(listName, "internaltablename");
                    }
                } catch (Exception ex)
{
                    throw Qnk.r("SharePoint Exception", PyH.r(ex), new object[0]);
                }

                try {
                    // Looks for the first field whose Bh() is true and takes its value from the
                    // item. If that field has no value, the exception thrown inside is caught by
                    // the catch below and rethrown wrapped in a SharePoint Exception. If no field
                    // has Bh() true, itemId stays empty.
                    gnx[] fields = lC.KR (connection, listName);

                    foreach (gnx field in fields)
{
                        string fieldName = field.Bd();
                        if (field.Bh())
{
                            if (this.item.GetAttr(fieldName) != null)
{
                                itemId = this.item.GetAttr(fieldName);
                                break;
                            }
 else
{
                                throw Qnk.r("SharePoint Exception", "Specify the {0} to delete data from {1}.", new object[] {fieldName, listName});
                            }
                        }
                    }

                } catch (Exception ex)
{
                    throw Qnk.r("SharePoint Exception", PyH.r(ex), new object[0]);
                }

                // internalName stays null when gCC does not know the list, and in that case null
                // is written as the list attribute.
                this.item.SetAttr("itemid", itemId);

                if (!Wv.gm(context.GetInput("fileref")))
{
                    this.item.SetAttr("fileref", context.GetInput("fileref"));
                }
                this.item.SetAttr("list", internalName);

                ((PtC) (context)).Call(new QES(), this.item);
            }
 else
{
                // In the bulk case, the results gathered through FireItem are passed to lC.r along
                // with the connection's store.
                lC.r (null, connection.Rl(), this.results);
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String Info()
{
            String info = "";

            return info;
        }

        public void FireItem (MelmeTro.RSBItem result)
{
            this.results.Add (result);
        }

    }

    /// <summary>
    /// Inserts list items. The bulk path handles temporary-table statements. Otherwise a single
    /// item is built from the INSERT column values that match the list's fields.
    /// </summary>
    class SharePointInsertOperation : SharePointOperationBase, MelmeTro.RSBOperation, MelmeTro.RSBCallback {

        private Puu<MelmeTro.RSBItem> results = new Puu<MelmeTro.RSBItem>();

        public void Exec (MelmeTro.RSBContext context)
{
            InitializeRequest (context);

            String operation = "spsInsert";

            // The id input is read before InitializeRequest's item is used, then written unchanged
            // as the id attribute in the single-item path.
            String id = context.GetInput("id");
            
            String listName = query.J().PZ().W();

            Boolean handled = false;

            String internalName;

            if (listName == null)
{

                throw Qnk.r("Insert", "The list in which the item is to be inserted must be specified.", new object[0]);

            }

            handled = this.TryBulkOperation(operation, this);

            if (!handled)
{
                internalName = null;
                try {
                    gCC tables = new gCC(connection.lc(null, null, null));
                    if (tables.p(listName))
{
                        internalName = tables.dA(listName, "internaltablename");
                    }
                } catch (Exception ex)
{
                    throw Qnk.r("SharePoint Exception", PyH.r(ex), new object[0]);
                }

                this.item.SetAttr("id", id);
                this.item.SetAttr("list", internalName);

                try {
                    // The indexed name, value and format attributes are cleared first, so
                    // attributes from earlier steps do not end up in the appended triples.
                    this.item.ClearAttrs("name");
                    this.item.ClearAttrs("value");
                    this.item.ClearAttrs("format");
                    gnx[] fields = lC.KR (connection, listName);

                    gHQ<gHa> columns = query.J().Eu();
                    foreach (gnx field in fields)
{
                        string fieldName = field.Bd();
                        string value = null;
                        // For each list field, the first query column with a matching name and a
                        // non-null Eq() supplies the value. When EE() is true the value is empty.
                        // Otherwise it is converted with the invariant culture, so numbers and
                        // dates do not depend on the server culture.
                        using (gHx<gHa> entries = columns.e())
{
                            while (entries.MoveNext())
{
                                gHa column = entries.Current;
                                if (column is gbr && Wv.wq(fieldName, column.Eh()) && column.Eq() != null)
{
                                    if (column.EE())
{
                                        value = "";
                                    }
 else
{
                                        value = column.Eq().EX().U("", CultureInfo.InvariantCulture);
                                    }
                                    break;
                                }
                            }
                        }

                        // Fields where Bg() is true, and fields with no matching column, add
                        // nothing. Each included field adds one triple under name#, value# and
                        // format#.
                        if ((!field.Bg()) && value != null)
{
                            this.item.SetAttr("name#", field.qj("internalcolumnname"));
                            this.item.SetAttr("value#", value);
                            this.item.SetAttr("format#", "" + field.Bn());
                        }
                    }

                } catch (Exception ex)
{
                    throw Qnk.r("SharePoint Exception", PyH.r(ex), new object[0]);
                }

                ((PtC) (context)).Call(new Qvf(), this.item);

            }
 else
{
                // In the bulk case, the results gathered through FireItem are passed to lC.r, as
                // in the delete operation.
                lC.r (null, connection.Rl(), this.results);
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String Info()
{
            String info = "";

            return info;
        }

        /// <summary>
        /// Gathers each result item delivered during the bulk call. Exec then passes them on in one
        /// call to lC.r.
        /// </summary>
        public void FireItem (MelmeTro.RSBItem result)
{
            this.results.Add (result);
        }

    }
}

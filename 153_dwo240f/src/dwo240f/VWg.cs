/*
 * Copies AWS authentication settings from a gOZ settings object, and optionally from a
 * credentials-file profile, onto an RSBItem, fetching temporary credentials when the auth scheme
 * calls for them. VWg.G picks one path: EC2 role or web identity, a SAML identity provider,
 * Cognito, or static keys. The temporary paths store their results in settings under _accesskey,
 * _secretkey, _sessiontoken and _expires, so later calls reuse them until IsExpired reports them
 * stale. VWg.a requests temporary credentials on demand and writes them to the output item. VWD
 * adds an attachment through a VqT client and builds its result row in gY. VWJ uploads a local
 * file through a VJZ client.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using MelmeTro;

namespace dwo240f {
    internal class VWg {
        /// <summary>
        /// G copies each of these under the same attribute name, taking the profile section's value
        /// before the settings value.
        /// </summary>
        private static string[] ProfileProperties = {
            "MfaSerialNumber",
            "MfaToken",
            "TemporaryTokenDuration",
            "AwsExternalId",
            "AWSWebIdentityToken",
            "PageSize",
            "Timeout",
            "Location",
            "hidingrequest",
            "hidingresponse"
        };

        /// <summary>
        /// Each name is first copied from the settings key with an AWS prefix, so AccessKey is read
        /// from AWSAccessKey. The profile or the plain key is tried only afterwards, when LA.Gh
        /// holds for the attribute.
        /// </summary>
        private static string[] ConnectionProperties = {
            "AccessKey",
            "SecretKey",
            "Region",
            "RoleARN",
            "PrincipalARN",
            "UseVirtualHosting"
        };

        /// <summary>
        /// Shared by RefreshTemporaryCredentials and UseCognitoCredentials, so only one thread at a
        /// time refetches and rewrites the cached credential values in settings.
        /// </summary>
        private static object CredentialsLock = new object();

        public static void c(RSBItem item, fk connection) {
            l(item, new DDE(connection));
        }

        /// <summary>
        /// IO.a is applied to settings.LV() before the credential logic in G runs; the b overload
        /// calls G directly and skips that step.
        /// </summary>
        public static void l(RSBItem item, gOZ settings) {
            IO.a(item, settings.LV());

            G(item, settings);
        }

        public static void b(RSBItem item, fk connection) {
            G(item, new DDE(connection));
        }

        /// <summary>
        /// Order matters here. Plain properties are copied first, the auth-specific branch may then
        /// set AccessKey, SecretKey and SecurityToken, and the final block can replace them with
        /// the cached values in settings.
        /// </summary>
        public static void G(RSBItem item, gOZ settings) {
            string authScheme = settings.EA("");
            // The result is null when no credentials file is in use. The call throws when a file
            // is found but lacks the requested profile, and that exception propagates out of G.
            JCN.yz profile = n(settings);

            JTA provider;
            bool useOriginalCredentials;
            bool useEc2Roles;
            bool useWebIdentity;
            bool hasSessionToken;
            JCB credentialsProvider;

            foreach (string name in ConnectionProperties) {
                CopyProperty(settings, null, item, "AWS" + name, name);
                // The profile and the unprefixed key are consulted only when LA.Gh holds for what
                // the prefixed key produced, so an AWS-prefixed setting takes precedence over
                // both.
                if (LA.Gh(item.GetAttr(name))) {
                    CopyProperty(settings, profile, item, name, name);
                }
            }

            foreach (string name in ProfileProperties) {
                CopyProperty(settings, profile, item, name);
            }

            if (LA.Gh(settings.EA("_role_session_name")) == false) {
                item.SetAttr("_role_session_name", settings.EA("_role_session_name"));
            }

            LA.w(item, new string[0], new string[0],
                new string[] {
                    "/json/__type"
                }, new string[] {
                    "ExpiredTokenException"
                }, "CONTAINS");

            // The provider from JTN.U is tested only when neither the EC2-role nor the
            // web-identity path applies. Any value other than the four tested below falls through
            // to the static-key branch.
            provider = JTN.U(settings);

            // This flag is read from the item, after the copying above. It decides both whether
            // cached EC2 or web-identity credentials are refetched and whether the final block
            // overrides the keys.
            useOriginalCredentials = LA.LS(item.GetAttr("UseOriginalCredentials"), false);
            // The EC2 role path is enabled by either the auth-scheme test or a UseEC2Roles flag,
            // read from the profile first, then from settings, and defaulting to false. Web
            // identity depends on the scheme test alone.
            useEc2Roles = LA.NL(authScheme, "AwsEC2Roles") || ReadBoolSetting(
                settings, profile, "UseEC2Roles",
                false
            );
            useWebIdentity = LA.NL(authScheme, "AwsWebIdentity");

            if (useEc2Roles || useWebIdentity) {
                hasSessionToken = !LA.Gh(settings.EA("_sessiontoken"));

                // A fetch is attempted only when UseOriginalCredentials is set or no _sessiontoken
                // is cached. Otherwise the cached keys reach the item through the block at the end
                // of G.
                if (useOriginalCredentials || !hasSessionToken) {
                    item.SetAttr("Ec2Credentials", "true");
                    // JCk serves the EC2 role case and JTD the web identity case. Both go through
                    // the same locked refresh.
                    if (useEc2Roles)
                        credentialsProvider = new JCk();
                    else
                        credentialsProvider = new JTD();
                    RefreshTemporaryCredentials(settings, item, credentialsProvider);
                }
            } else if ((provider == JTA.Okta) || (provider == JTA.ADFS)
                || (provider == JTA.AzureAD)
                || (provider == JTA.PingFederate)) {
                // For the four SAML providers, the token duration is passed as Duration, and
                // TemporaryCredentials is always set before UseSamlCredentials runs.
                if (!LA.Gh(ReadSetting(settings, profile, "TemporaryTokenDuration")))
                    item.SetAttr("Duration", ReadSetting(settings, profile, "TemporaryTokenDuration"));
                item.SetAttr("TemporaryCredentials", "true");
                UseSamlCredentials(settings, item);
            } else if (LA.NL(authScheme, "AwsCognitoBasic") ||
                LA.NL(authScheme, "AwsCognitoSrp")) {

                // Cognito results are only stored in settings. The block at the end of G copies
                // them onto the item, unless UseOriginalCredentials is set.
                UseCognitoCredentials(settings);
            } else {
                // check some required properties
                if (LA.Gh(item.GetAttr("AccessKey"))
                    && (LA.Gh(settings.EA("user")) == false)) {
                    // When LA.Gh holds for the copied AccessKey, the user setting fills it in. If
                    // LA.Gh holds for both, G throws a connection exception. SecretKey and
                    // password below follow the same rule.
                    item.SetAttr("AccessKey", settings.EA("user"));
                } else if (LA.Gh(item.GetAttr("AccessKey"))) {
                    throw JCE.x("Connection Exception", "An Access Key must be specified.");
                }

                if (LA.Gh(item.GetAttr("SecretKey"))
                    && (LA.Gh(settings.EA("password")) == false)) {
                    item.SetAttr("SecretKey", settings.EA("password"));
                } else if (LA.Gh(item.GetAttr("SecretKey"))) {
                    throw JCE.x("Connection Exception", "A Secret Key must be specified.");
                }

                // SecurityToken comes from SecurityToken in the profile or settings, or else from
                // AwsSessionToken. Either source marks the credentials as temporary.
                if (LA.Gh(ReadSetting(settings, profile, "SecurityToken")) == false) {
                    item.SetAttr("SecurityToken", ReadSetting(settings, profile, "SecurityToken"));
                    item.SetAttr("TemporaryCredentials", "true");
                } else if (LA.Gh(settings.EA("AwsSessionToken")) == false) {
                    item.SetAttr("SecurityToken", ReadSetting(settings, profile, "AwsSessionToken"));
                    item.SetAttr("TemporaryCredentials", "true");
                }

                if (LA.Gh(ReadSetting(settings, profile, "MfaSerialNumber")) == false) {
                    // Stored under the attribute name MfaSerial rather than under the property
                    // name.
                    item.SetAttr("MfaSerial", ReadSetting(settings, profile, "MfaSerialNumber"));
                }

                if (LA.Gh(ReadSetting(settings, profile, "MfaToken")) == false) {
                    item.SetAttr("MfaToken", ReadSetting(settings, profile, "MfaToken"));
                }

                if (LA.Gh(ReadSetting(settings, profile, "TemporaryTokenDuration")) == false) {
                    item.SetAttr("Duration", ReadSetting(settings, profile, "TemporaryTokenDuration"));
                }
            }

            // This and the block below run after every branch, whichever path G took.
            if (LA.Gh(settings.EA("ServerSideEncryption")) == false) {
                item.SetAttr("ServerSideEncryption",
                    settings.EA("ServerSideEncryption"));
            }

            // Because this runs last, cached temporary keys in settings replace any keys copied or
            // set above. With UseOriginalCredentials set, the item keeps what the branches chose.
            if (useOriginalCredentials == false) {
                if (LA.Gh(settings.EA("_accesskey")) == false) {
                    item.SetAttr("AccessKey", settings.EA("_accesskey"));
                }

                if (LA.Gh(settings.EA("_secretkey")) == false) {
                    item.SetAttr("SecretKey", settings.EA("_secretkey"));
                }

                if (LA.Gh(settings.EA("_sessiontoken")) == false) {
                    item.SetAttr("SecurityToken", settings.EA("_sessiontoken"));
                }
            }
        }

        //
        // Find the profile section in the credentials file. The [default]
        // profile is used unless another one is specified.
        //
        public static JCN.yz n(gOZ settings) {
            string path = settings.EA("AWSCredentialsFile");
            string authScheme = settings.EA("");

            string profileName;
            JCN credentialsFile;
            JCN.yz section;

            if (LA.Gh(path) && LA.NL(authScheme, "AWSCredentialsFile")) {
                path = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
                if (Environment.OSVersion.Version.Major >= 6) {
                    path = Directory.GetParent(path).ToString();
                }
                if (LA.Gh(path) == false) {
                    // The separator follows the path itself: any forward slash selects /,
                    // otherwise \ is used, and a trailing separator is not doubled.
                    if (path.IndexOf("/") > -1) {
                        path = path + (path.EndsWith("/") ? "" : "/") + ".aws/credentials";
                    } else {
                        path = path + (path.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
                    }
                }
            }

            if (LA.Gh(path) == false) {
                profileName = LA.LU(settings.EA("AWSCredentialsFileProfile"), "default");
                credentialsFile = new JCN(path);

                // A profile that is missing from an existing file is an error rather than a
                // fallback to settings. R catches this exception; G lets it propagate.
                if (credentialsFile.i().ContainsKey(profileName)) {
                    section = credentialsFile.i().S(profileName);
                }
                else {
                    throw new RSBException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profileName + "].");
                }
            }
            else {
                // Null tells ReadSetting, ReadBoolSetting and CopyProperty to consult settings
                // only.
                section = null;
            }

            return section;
        }

        //
        // Pull from the cred file, and if empty, try the settings
        //
        private static string ReadSetting(gOZ settings, JCN.yz profile, string name) {
            string value;

            // Any non-null profile value wins, even an empty one. CopyProperty, by contrast,
            // passes over profile values for which LA.Gh holds.
            if ((profile != null) && (profile.j(name) != null)) {
                value = profile.j(name);
            }
            else {
                value = settings.EA(name);
            }

            return value;
        }

        private static bool ReadBoolSetting(gOZ settings, JCN.yz profile, string name, bool defaultValue) {
            bool result;

            // The profile string is parsed with LA.LS, and the settings value is read through VZ.
            // Both use the same defaultValue.
            if ((profile != null) && (profile.j(name) != null)) {
                result = LA.LS(profile.j(name), defaultValue);
            }
            else {
                result = settings.VZ(name, defaultValue);
            }

            return result;
        }

        //
        // Pull from the cred file, and if empty, try the settings
        //
        private static void CopyProperty(gOZ settings, JCN.yz profile, RSBItem item,
            string name) {
            CopyProperty(settings, profile, item, name, name);
        }

        private static void CopyProperty(gOZ settings, JCN.yz profile,
            RSBItem item, string name, string attribute) {

            if ((profile != null) && (LA.Gh(profile.j(name)) == false)) {
                item.SetAttr(attribute, profile.j(name));
            } else if (LA.Gh(settings.EA(name)) == false) {
                item.SetAttr(attribute, settings.EA(name));
            }
        }

        /// <summary>
        /// The expiry is tested once without the lock and again inside it. When several threads
        /// find the cache stale, only the first fetches; the others wait and then see the new
        /// _expires and skip the fetch. Either way, the item ends up with the keys cached in
        /// settings.
        /// </summary>
        private static void RefreshTemporaryCredentials(gOZ settings, RSBItem item, JCB provider) {
            string keepAlive;
            bool expired = U(settings);

            if (expired) {
                lock (CredentialsLock) {
                    expired = U(settings);
                    if (expired) {

                        //
                        // Prevent the HTTP keepalive since it's likely a single request
                        //
                        keepAlive = item.GetAttr("usehttpkeepalive");
                        // The earlier value is restored only when LA.Gh does not hold for it.
                        // Otherwise the item keeps false after the fetch.
                        item.SetAttr("usehttpkeepalive", "false");
                        provider.EC((fk) settings.LV(), item);

                        if (LA.Gh(keepAlive) == false) {
                            item.SetAttr("usehttpkeepalive", keepAlive);
                        }

                        // Success is judged by the session token alone. The other three values are
                        // stored as returned.
                        if (LA.Gh(provider.H()) == false) {
                            settings.Wg("_accesskey", provider.j());
                            settings.Wg("_secretkey", provider.n());
                            settings.Wg("_sessiontoken", provider.H());
                            settings.Wg("_expires", provider.t());
                        } else {
                            throw JCE.x("500", JCE.EC("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
                        }
                    }
                }
            }

            item.SetAttr("AccessKey", settings.EA("_accesskey"));
            item.SetAttr("SecretKey", settings.EA("_secretkey"));
            item.SetAttr("SecurityToken", settings.EA("_sessiontoken"));
        }

        public static bool S(fk connection) {
            return R(new DDE(connection));
        }

        /// <summary>
        /// Returns false early for the awsokta/awsadfs scheme test or any provider other than
        /// JTA.None. With a role ARN, it returns false under awsrootkeys, or under web identity
        /// when a token is set. Without a role, it returns false under TemporaryCredentials. It
        /// returns true when both MFA settings are set, and otherwise returns whether a role ARN
        /// was found. For example, with no role and both MfaSerialNumber and MfaToken set, it
        /// returns true; with only one of them set, it returns false.
        /// </summary>
        public static bool R(gOZ settings) {
            string authScheme = LA.LU(settings.EA(""), "").ToLower();

            JTA provider;
            JCN.yz profile;
            string roleArn;
            bool hasRole;

            if (LA.oE(new string[] {
                    "awsokta",
                    "awsadfs"
            }, authScheme, true)) {
                return false;
            }

            // Errors from JTN.U and from n are swallowed, so a bad provider setting or a missing
            // profile leaves the provider unchecked or the profile null.
            try {
                provider = JTN.U(settings);

                //
                // If we are using an identity provider, return false.
                //
                if (provider != JTA.None) {
                    return false;
                }
            } catch (RSBException) {
            }

            profile = null;
            try {
                profile = n(settings);
            } catch (RSBException) { }

            // see if in section
            roleArn = LA.LU(ReadSetting(settings, profile, "AWSRoleARN"), settings.EA("RoleARN"));
            // The role is looked up as AWSRoleARN in the profile or settings, with RoleARN from
            // settings as LA.LU's second argument.
            hasRole = (LA.Gh(roleArn) == false);

            if (hasRole) {
                if (LA.NL("awsrootkeys", authScheme)
                    || (LA.NL("AwsWebIdentity", authScheme) && LA.Gh(settings.EA("AWSWebIdentityToken")) == false)) {

                    return false;
                }
            }
            else {
                if (LA.NL("TemporaryCredentials", authScheme)) {
                    return false;
                }
            }

            // The MFA test reads settings only, not the profile, unlike the role lookup above.
            if (LA.Gh(settings.EA("MfaSerialNumber")) == false
                && LA.Gh(settings.EA("MfaToken")) == false) {
                return true;
            }

            return hasRole;
        }

        public static void e(RSBContext context, fk connection, RSBItem item) {
            t(context, new DDE(connection), item);
        }

        public static void b(RSBContext context, fk connection, RSBItem item, bool push) {
            a(context, new DDE(connection), item, push);
        }

        /// <summary>
        /// t always pushes the output row. a lets the caller hold the row back by passing push
        /// false.
        /// </summary>
        public static void t(RSBContext context, gOZ settings, RSBItem item) {
            a(context, settings, item, true);
        }

        public static void a(RSBContext context, gOZ settings, RSBItem item, bool push) {
            // The attributes set below go on this new request item, not on the caller's item, and
            // the provider is given the request item.
            RSBItem request = context.CreateItem();
            LA.bP(item, request, false);
            // roleArn is resolved with LA.LU from the item's RoleARN/AWSRoleARN pair first and the
            // settings pair second.
            string itemRoleArn = LA.LU(request.GetAttr("RoleARN"), request.GetAttr("AWSRoleARN"));
            string settingsRoleArn = LA.LU(settings.EA("RoleARN"), settings.EA("AWSRoleARN"));

            // NormalizeEndpoint runs only when LA.LU returns non-null, and it is called with an
            // empty scheme.
            string endpoint = LA.LU(settings.EA("STSEndpointOverride"), null);
            if (endpoint != null) {
                endpoint = NormalizeEndpoint(endpoint, "");
            }

            string roleArn;
            JCB provider;

            string accessKey;
            string secretKey;
            string sessionToken;
            string expires;

            //
            // Create the temporary token
            //
            roleArn = LA.LU(itemRoleArn, settingsRoleArn);
            request.SetAttr("RoleARN", roleArn);
            request.SetAttr("TemporaryCredentials", "true");
            request.SetAttr("STSEndpointOverride", endpoint);

            // A resolved role selects JTs; without one, JTJ is used. Both receive the same request
            // item.
            if (LA.Gh(roleArn) == false) {
                provider = new JTs();
            }
            else {
                provider = new JTJ();
            }

            provider.EC((fk) settings.LV(), request);

            accessKey = provider.j();
            secretKey = provider.n();
            sessionToken = provider.H();
            expires = provider.t();

            // The call throws only when LA.Gh holds for all four values. A partial result is
            // cached and returned as is.
            if (LA.Gh(accessKey)
                && LA.Gh(secretKey)
                && LA.Gh(sessionToken)
                && LA.Gh(expires)) {
                throw JCE.x("500",
                    "Unable to retrieve temporary credentials with Role: [{0}].", roleArn);
            }
            settings.Wg("_accesskey", accessKey);
            settings.Wg("_secretkey", secretKey);
            settings.Wg("_sessiontoken", sessionToken);
            settings.Wg("_expires", expires);

            // The expiry lifetime is the difference of the two DP() values; an expiry DP of 5000
            // and a current DP of 4400 give 600. It is negative when the expiry has already
            // passed.
            if (LA.Gh(expires) == false) {
                // Compute the expiresIn time so we don't have to later.
                long expiresAt = Af.w(expires, "").DP();
                long now = Af.gf().DP();

                context.GetOutputItem(
                    ).SetAttr("credentialsexpiresin", (expiresAt - now).ToString());
            }

            // All four values, including empty ones, are packed through LA.EV into one
            // semicolon-separated key=value string. These are the same keys that settings uses for
            // the cache.
            context.GetOutputItem().SetAttr(
                "credentialstoken", LA.EV(
                "_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}",
                        new string[] { accessKey, secretKey, sessionToken, expires }));

            if (push) {
                context.PushItem();
            }
        }

        /// <summary>
        /// Returns the endpoint unchanged when LA.Gh does not hold for url.y(). Otherwise it
        /// prefixes the scheme, adding :// unless the LA.oo test finds it already there, and
        /// returns o() of the rebuilt LW. A UriFormatException is rethrown as JJq.
        /// </summary>
        private static string NormalizeEndpoint(string endpoint, string scheme) {

            LW url;

            try {
                url = new LW(endpoint);

                if (LA.Gh(url.y()) == false) {
                    return endpoint;
                }
                else {
                    if (!LA.oo(scheme, "://", false)) {
                        return new LW(scheme + "://" + endpoint).o();
                    }
                    else {
                        return new LW(scheme + endpoint).o();
                    }
                }
            } catch (UriFormatException ex) {
                throw new JJq(LA.hx(ex));
            }
        }

        //
        // Will create the temporary token if needed
        //
        private static void UseSamlCredentials(gOZ settings, RSBItem item) {
            // With unexpired cached values, nothing is fetched and only the three SetAttr calls at
            // the end run.
            bool expired = U(settings);
            Ak logger = settings.LV().WO();

            if (expired) {
                JCB credentialsProvider;

                // JTN.a is applied to settings and item before the provider is read again from
                // settings.
                JTN.a(settings, item);
                JTA provider = JTN.U(settings);
                string samlResponse = null;

                if (provider == JTA.Okta) {
                    samlResponse = new JTq(
                        settings).CI(null);
                }
                else if (provider == JTA.ADFS) {
                    samlResponse = new JTW(
                        settings, "urn:amazon:webservices").CI(null);
                }
                else if (provider == JTA.AzureAD) {
                    // AzureAD takes its response from the item's Token or OAuthAccessToken
                    // attribute after Jfs.H; the other providers return it from CI.
                    Jfs.H(settings, item, null, null);
                    samlResponse = LA.LU(
                    item.GetAttr("Token"), item.GetAttr("OAuthAccessToken"));
                }
                else if (provider == JTA.PingFederate) {
                    samlResponse = new JTL(settings, settings.EA("SSOExchangeUrl")).CI(null);
                }

                if (LA.Gh(samlResponse) == false) {
                    item.SetAttr("SamlAssertion", samlResponse);

                    // ARNs are parsed from the response only when LA.Gh holds for RoleARN or
                    // PrincipalARN. Both attributes are then replaced from the single pair found.
                    if (LA.Gh(item.GetAttr("RoleARN")) ||
                        LA.Gh(item.GetAttr("PrincipalARN"))) {

                        if (logger != null) {
                            logger.L(5, qC.X, "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.");
                        }

                        string samlXml = LA.sp(samlResponse);

                        JAM<string[]> arns = ParseArns(samlXml);

                        // Any pair count other than one, including zero, throws.
                        if (arns.TA() == 1) {
                            item.SetAttr("RoleARN", arns.Pk(0)[0]);
                            item.SetAttr("PrincipalARN", arns.Pk(0)[1]);
                        }
                        else {
                            if (logger != null) {
                                logger.L(5, qC.X, "Found more than one RoleARN/PrincipalARN pair in the " +
                                    "SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
                            }

                            throw new RSBException("AmazonAdoUtilsV2",
                                "Found more than one RoleARN/PrincipalARN pair in the " +
                                "SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
                        }
                    }

                    // UseLakeFormation, which defaults to false, selects JCP over JTg as the
                    // provider that exchanges the assertion.
                    if (settings.VZ("UseLakeFormation", false))
                        credentialsProvider = new JCP();
                    else
                        credentialsProvider = new JTg();

                    credentialsProvider.EC((fk) settings.LV(), item);
                    if (LA.Gh(credentialsProvider.H()) == false) {
                        settings.Wg("_accesskey", credentialsProvider.j());
                        settings.Wg("_secretkey", credentialsProvider.n());
                        settings.Wg("_sessiontoken", credentialsProvider.H());
                        settings.Wg("_expires", credentialsProvider.t());
                    } else {
                        throw JCE.x("500",
                            JCE.EC(
                            "Unable to retrieve temporary credentials with Role: [{0}]."),
                                item.GetAttr("RoleARN"));
                    }
                } else {
                    throw JCE.x("500",
                        JCE.EC(
                        "Unable to retrieve the SAML response from the {0} identity provider."),
                        JTN.x(provider));
                }
            }

            item.SetAttr("AccessKey", settings.EA("_accesskey"));
            item.SetAttr("SecretKey", settings.EA("_secretkey"));
            item.SetAttr("SecurityToken", settings.EA("_sessiontoken"));
        }

        /// <summary>
        /// Parses _expires with an ISO-style pattern ending in a numeric time zone; the Cognito
        /// path passes UNIX instead.
        /// </summary>
        public static bool U(gOZ settings) {
            return IsExpired(settings, "yyyy-MM-dd'T'HH:mm:ssZ");
        }

        //
        // Check if the credentials expire within 2 minutes (120 seconds)
        //
        private static bool IsExpired(gOZ settings, string format) {
            // When LA.Gh holds for _expires, the credentials count as expired without any parsing,
            // which forces a fetch on first use.
            if (LA.Gh(settings.EA("_expires"))) {
                return true;
            }

            Af expiresAt = Af.w(settings.EA("_expires"), format);
            Af now = Af.gf();

            // The comparison is strictly less-than: a difference of 119 counts as expired, and 120
            // or more does not.
            return (expiresAt.DP() - now.DP()
                    < 120L);
        }

        //
        // Each pair holds the RoleARN first and the PrincipalARN second
        //
        private static JAM<string[]> ParseArns(string samlXml) {
            // Walks the SAML XML with VuJ. It finds a Response root under either prefix, then the
            // first AttributeStatement with an attribute whose LA.NL tests on reader.m and
            // reader.c pass. It then reads each value of that statement as a comma-separated pair.
            // XPath indices are 1-based, hence statement + 1 and value + 1.
            JAM<string[]> arns = new JAM<string[]>();

            VuJ reader = new VuJ((OA)null);
            reader.ID(samlXml);
            string root = null;
            // samlp is tried before saml2p, and the first root that reader.T accepts is used.
            foreach (string path in new string[] { "/samlp:Response", "/saml2p:Response" }) {
                if (reader.T(path)) {
                    root = path;
                    break;
                }
            }

            if (LA.Gh(root)) {
                throw new RSBException("AmazonAdoUtilsV2",
                    "Getting Arn is failed. The XPath is not found.");
            }
            reader.C(root + "/Assertion/AttributeStatement");
            int statementCount = reader.v();

            bool found = false;
            int statement;
            for (statement = 0; statement < statementCount; statement++) {
                reader.C(
                    root + "/Assertion/AttributeStatement/["
                    + (statement + 1) + "]");

                int attributeCount = reader.i();
                for (int attribute = 0; attribute < attributeCount;
                    attribute++) {

                    if (LA.NL("Name", reader.m(attribute))
                        && LA.NL("https://aws.amazon.com/SAML/Attributes/Role", reader.c(attribute))) {
                        found = true;
                        break;
                    }
                }
                if (found) {
                    break;
                }
            }

            if (found == false) {
                throw new RSBException("AmazonAdoUtilsV2",
                    "Getting Arn failed. The Arn Attribute was not found.");
            }

            // The break leaves statement at the matching index, so this path still addresses the
            // statement that was found.
            reader.C(
                root + "/Assertion/AttributeStatement/["
                + (statement + 1) + "]");
            int valueCount;
            int value;

            valueCount = reader.v();
            for (value = 0; value < valueCount; value++) {
                reader.C(root + "/Assertion/AttributeStatement/["
                    + (statement + 1)
                    + "]/[" + (value + 1) + "]");

                string text = reader.T();
                string[] parts = LA.NS(text, ",");
                // A value that does not split into exactly two parts aborts the whole parse, for
                // example a value holding three comma-separated ARNs.
                if ((parts == null) || (parts.Length != 2)) {
                    throw new RSBException("AmazonAdoUtilsV2",
                        "Getting Arn failed. The Arn format is incorrect. arns:" + text);
                }

                string[] pair = null;

                //
                // we want the first one to be Role ARN and 2nd
                // to be Security Provider arn
                //
                if (parts[0].Contains(":role")
                    && parts[1].Contains(":saml-provider")) {
                    // Either order is accepted and stored with the role first. A value where both
                    // parts, or neither part, match the expected markers is skipped without error.
                    pair = parts;
                } else if (parts[1].Contains(":role")
                && parts[0].Contains(":saml-provider")) {
                    pair = new string[] { parts[1], parts[0] };
                }
                if (pair != null)
                    arns.Add(pair);
            }
            return arns;
        }

        private static void UseCognitoCredentials(gOZ settings) {
            // Uses the same double-checked locking as RefreshTemporaryCredentials, but with
            // UNIX-format expiry, and writes the fetched values to settings only.
            bool expired = IsExpired(settings, "UNIX");

            if (expired) {
                lock (CredentialsLock) {
                    expired = IsExpired(settings, "UNIX");
                    if (expired) {
                        JCr client = new JCr(settings);
                        client.a();
                        // Success is judged by the session token from b(). A failure throws
                        // without touching the cache.
                        if (LA.Gh(client.b()) == false) {
                            settings.Wg("_accesskey", client.w());
                            settings.Wg("_secretkey", client.c());
                            settings.Wg("_sessiontoken", client.b());
                            settings.Wg("_expires", client.S());
                        } else {
                            throw JCE.x("500",
                                JCE.EC("Unable to retrieve the temporary AWS credentials from AWS Cognito."));
                        }
                    }
                }
            }
        }

        public VWg() { }
    }

    internal class VWD : RSBOperation, WA {
        /// <summary>
        /// Set in Exec before any client call and read by gY. After validation it always ends with
        /// a slash, so gY can append the returned path directly, as in site becoming site/.
        /// </summary>
        private string siteUrl;

        public void Exec(RSBContext context) {
            VqT client = new VqT((object)this);
            VqM.y(context, client);

            string list;
            string itemId;
            string file;
            string cookies;
            fk connection;

            if (LA.R()) {
                LA.TL(context, null);
                client.ss("UsePlatformHTTPClient=true");
            }

            // ss is called with the bare name, and a result for which LA.Gh does not hold is
            // passed back as HttpCookies=value.
            cookies = client.ss("HttpCookies");
            if (LA.Gh(cookies) == false) {
                client.ss("HttpCookies=" + cookies);
            }

            // Missing list, itemid and file inputs become empty strings, and backslashes in file
            // become forward slashes.
            list = context.GetInput("list") == null ? "" : context.GetInput("list");
            itemId = context.GetInput("itemid") == null ? "" : context.GetInput("itemid");
            file = context.GetInput("file") == null ? "" : context.GetInput("file").Replace("\\", "/");

            if (LA.Gh(file) == false) {
                connection = (fk)context.GetObject("connection");
                connection.G(hD.W, "AddAttachment");
            }

            try {
                siteUrl = context.GetInput("siteurl");
                if (LA.Gh(siteUrl)) {
                    throw VAB.y("SharePoint Exception", "URL is null or empty.");
                }
                siteUrl = siteUrl.EndsWith("/") ? siteUrl : siteUrl + "/";

                client.nX(this);
                client.p(list);
                client.nw("/soap:Envelope/soap:Body/AddAttachmentResponse/");

                // Streamed content takes precedence over the file path. In that case the filename
                // input becomes the attachment name and is required; without it, VqD 908 is
                // thrown, which the catch below turns into a Success=false row.
                if (context.GetObject("stream:content") != null) {
                    if (LA.Gh(context.GetInput("filename"))) {
                        throw new VqD(908, "FileName is required when content is not null");
                    }
                    file = context.GetInput("filename");
                    client.G((JDW)context.GetObject("stream:content"));
                }

                client.v(itemId, file);
            } catch (VqD ex) {
                VqM.y(context, client, ex);
                VqM.m(context, ex);
                context.SetOutput("Success", "false");
                context.SetOutput("URL", (string)null);
                context.PushItem();
            } catch (RSBException ex) {
                VqM.y(context, client, ex);
                throw;
            }

            VqM.w(context, client);
        }

        public string Info() {
            string info = null;
            return info;
        }

        public void gY(RSBContext context) {
            RSBItem output = context.GetOutputItem();
            string result = output.GetAttr("addattachmentresult");

            output.UseVectorItem(false);

            // Failure is signalled when LA.Gh holds for the result; otherwise url is siteUrl
            // followed by the returned path.
            if (LA.Gh(result)) {
                output.SetAttr("Success", "false");
            } else {
                output.SetAttr("url", siteUrl + result);
                output.SetAttr("Success", "true");
            }

            context.PushItem();
        }
    }

    internal class VWJ : RSBOperation, VDZ {
        /// <summary>
        /// Kept so that the certificate callback V can pass the running context to VB.n.
        /// </summary>
        private RSBContext currentContext;

        public void Exec(RSBContext context) {
            currentContext = context;
            VJZ client = new VJZ((object)this);
            VqM.y(context, client);

            VqM.S("library", context);

            Exception error;

            string file;
            string name;
            string comment;
            RSBFileService fileService;

            if (LA.R()) {
                LA.TL(context, null);
                client.ji("UsePlatformHTTPClient=true");
            }

            // A failure in BR is reported and wrapped in EM, ending Exec before any input is
            // checked.
            try {
                client.BR(context.GetInput("library"));
            } catch (Exception ex) {
                error = ex;
                VqM.y(context, client, error);
                throw new EM(error);
            }

            file = context.GetInput("file");
            name = context.GetInput("name");
            comment = VqM.o(
                "comment", context, "");

            if (LA.Gh(file)) {
                throw VAB.y("SharePoint Exception", "The local filename is invalid.");
            }

            // get file name from the path
            if (LA.Gh(name)) {
                // The name is taken from the file path through file.service only when no name
                // input is given. An IOException is wrapped in EM.
                fileService = (RSBFileService)context.GetService("file.service");
                try {
                    name = fileService.GetFileName(
                        file);
                } catch (IOException ex) {
                    throw new EM(ex);
                }
            }

            try {
                client.t(file);
                client.Q(name, comment);

                VqM.w(context, client);
                context.SetOutput("result", "true");
                context.PushItem("Successfully added the document to document library " + context.GetInput("library"), null);
            } catch (Exception ex) {
                error = ex;
                VqM.y(context, client, error);
                VqM.m(context, error);
            }
        }

        public string Info() {
            string info = "";
            return info;
        }

        #region VDZ
        public void s(
            string first, string second,
            string third, string fourth, string fifth,
            string sixth, string seventh, bool flag) {
        }

        public void B(
            string first, string second,
            string third, long length,
            string fifth, string sixth) {
        }

        public void k(int code,
            string description, string detail) {
        }

        /// <summary>
        /// accept[0] carries the incoming decision into VB.n and receives its answer. If VB.n
        /// throws, accept[0] keeps its incoming value.
        /// </summary>
        public void V(byte[] certificate,
            string subject, string issuer,
            string status, bool[] accept) {
            try {
                accept[0] = VB.n(currentContext, certificate, accept[0]);
            }
            catch (Exception) {
            }
        }
        #endregion
    }
}

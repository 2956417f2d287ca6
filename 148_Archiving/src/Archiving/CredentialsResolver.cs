/*
 * Works out which AWS credentials a connection should use and writes them into a settings object
 * (IConfigSource), reading connection values through ISettingsStore and an optional
 * credentials-file profile. ConfigureCredentials is the main path: it copies plain settings, then
 * branches on the auth scheme to EC2/web-identity role credentials, SAML identity providers,
 * Cognito, or static access keys. Temporary credentials fetched by the refresh methods and by
 * AssumeRoleInternal are cached in the store under _accesskey, _secretkey, _sessiontoken and
 * _expires, and IsExpired decides when that cache must be refetched. A single static lock
 * serializes the EC2/web-identity and Cognito refreshes across all callers.
 */
namespace Archiving {
    using System;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Web;

    internal class CredentialsResolver
    {
        /// <summary>
        /// Names copied by ConfigureCredentials from the profile first and then the store, each
        /// under its own name.
        /// </summary>
        private static string[] profileSettings;
        /// <summary>
        /// Names that ConfigureCredentials first copies from the store under an "AWS" prefix (for
        /// example "AWSRegion" into "Region") before falling back to the plain name.
        /// </summary>
        private static string[] awsSettings;
        /// <summary>
        /// One lock object shared by every store, so role and Cognito refreshes for different
        /// connections also wait on each other.
        /// </summary>
        private static object syncRoot;
        public static void ApplyCredentials(IConfigSource settings, EvdeFenConnection connection)
        {
            ApplyCredentialSettings(settings, new SettingsAdapter(connection));
        }

        /// <summary>
        /// Runs ConnectionFactory3.b on the underlying store before ConfigureCredentials, so any
        /// settings it writes are in place before credentials are resolved.
        /// </summary>
        public static void ApplyCredentialSettings(IConfigSource settings, ISettingsStore store)
        {
            ConnectionFactory3.b(settings, store.GetStore());
            ConfigureCredentials(settings, store);
        }

        public static void PrepareSettings(IConfigSource settings, EvdeFenConnection connection)
        {
            ConfigureCredentials(settings, new SettingsAdapter(connection));
        }

        /// <summary>
        /// Step order matters: plain settings and endpoint first, then the scheme branch that may
        /// fetch or cache temporary credentials, and last the cached
        /// _accesskey/_secretkey/_sessiontoken values, which override whatever the branches wrote
        /// unless UseOriginalCredentials is set.
        /// </summary>
        public static void ConfigureCredentials(IConfigSource settings, ISettingsStore store)
        {
            string authScheme = store.ResolveKey("");
            // May be null when no credentials file applies; every reader of the profile below
            // checks for null.
            ProfileReader.ProfileSection profile = ReadCredentialsProfile(store);
            // For each name the store's "AWS"-prefixed value is tried first, without the profile;
            // the profile or store value under the plain name is copied only when StringUtil.lS
            // still holds for the result.
            foreach (string name in awsSettings) {
                CopySetting(store, null, settings, "AWS" + name, name);
                if (StringUtil.lS(settings.pi(name))) {
                    CopySetting(store, profile, settings, name, name);
                }
            }
        
            foreach (string name in profileSettings) {
                CopySetting(store, profile, settings, name);
            }
        
            // Any endpoint override is passed through NormalizeEndpoint, which may add a scheme
            // prefix, before it is stored.
            string endpoint = StringUtil.No(store.ResolveKey("STSEndpointOverride"), null);
            if (endpoint != null) {
                endpoint = NormalizeEndpoint(endpoint, "");
            }
        
            // Written in all cases, including when endpoint stayed null.
            settings.Sl("STSEndpointOverride", endpoint);
            // For the Keycloak scheme the OAuth access token is carried over as the web identity
            // token used by the STS web-identity request.
            if (StringUtil.Nu(authScheme, "Keycloak")) {
                CopySetting(store, null, settings, "oauthaccesstoken", "AWSWebIdentityToken");
            }
        
            if (!StringUtil.lS(store.ResolveKey("_role_session_name"))) {
                settings.Sl("_role_session_name", store.ResolveKey("_role_session_name"));
            }
        
            StringUtil.R(settings, new string[0], new string[0], new string[] { "/json/__type" }, new string[] { "ExpiredTokenException" }, "CONTAINS");
            AuthScheme scheme = AuthSchemeResolver.ResolveScheme(store);
            bool useOriginal = StringUtil.NR(settings.pi("UseOriginalCredentials"), false);
            // EC2 roles can be enabled by the auth scheme or by UseEC2Roles in the profile or
            // store; web identity by the scheme or by the UseWebIdentityCredentials setting.
            bool useEc2Roles = StringUtil.Nu(authScheme, "AwsEC2Roles") || GetProfileBool(store, profile, "UseEC2Roles", false);
            bool useWebIdentity = StringUtil.Nu(authScheme, "AwsWebIdentity") || StringUtil.NR(settings.pi("UseWebIdentityCredentials"), false);
            if (useEc2Roles || useWebIdentity) {
                bool hasSessionToken = !StringUtil.lS(store.ResolveKey("_sessiontoken"));
                // A fresh role fetch happens only when UseOriginalCredentials is on or
                // hasSessionToken is false; otherwise the cached session token from an earlier
                // call is reused by the final block of this method.
                if (useOriginal || !hasSessionToken) {
                    settings.Sl("Ec2Credentials", "true");
                    StsCredentialsRequest request;
                    // When both flags hold, EC2 instance-metadata credentials take precedence over
                    // the web identity request.
                    if (useEc2Roles) {
                        request = new Ec2MetadataCredentials();
                    } else {
                        request = new AssumeRoleWithWebIdentityRequest();
                    }
        
                    RefreshRoleCredentials(store, settings, request);
                }
            } else if (scheme == AuthScheme.Azure || scheme == AuthScheme.Okta || scheme == AuthScheme.ADFS || scheme == AuthScheme.OneLogin) {
                if (!StringUtil.lS(GetProfileValue(store, profile, "TemporaryTokenDuration"))) {
                    settings.Sl("Duration", GetProfileValue(store, profile, "TemporaryTokenDuration"));
                }
        
                settings.Sl("TemporaryCredentials", "true");
                RefreshSamlCredentials(store, settings);
            } else if (StringUtil.Nu(authScheme, "AwsCognitoBasic") || StringUtil.Nu(authScheme, "AwsCognitoSrp")) {
                // Cognito writes only to the store cache; the settings receive those keys through
                // the cached-value block at the end of this method when useOriginal is false.
                RefreshCognitoCredentials(store);
            } else {
                // Static-key path: an AccessKey already in settings is kept; otherwise the store's
                // user value is used, and when neither applies the call fails with "An Access Key
                // must be specified."
                if (StringUtil.lS(settings.pi("AccessKey")) && !StringUtil.lS(store.ResolveKey("user"))) {
                    settings.Sl("AccessKey", store.ResolveKey("user"));
                } else if (StringUtil.lS(settings.pi("AccessKey"))) {
                    throw CredentialException.BR("An Access Key must be specified.");
                }
        
                // The same rule for SecretKey, with the store's password value as the fallback.
                if (StringUtil.lS(settings.pi("SecretKey")) && !StringUtil.lS(store.ResolveKey("password"))) {
                    settings.Sl("SecretKey", store.ResolveKey("password"));
                } else if (StringUtil.lS(settings.pi("SecretKey"))) {
                    throw CredentialException.BR("A Secret Key must be specified.");
                }
        
                // A SecurityToken from the profile or store wins over AwsSessionToken; either one
                // sets TemporaryCredentials to true.
                if (!StringUtil.lS(GetProfileValue(store, profile, "SecurityToken"))) {
                    settings.Sl("SecurityToken", GetProfileValue(store, profile, "SecurityToken"));
                    settings.Sl("TemporaryCredentials", "true");
                } else if (!StringUtil.lS(store.ResolveKey("AwsSessionToken"))) {
                    settings.Sl("SecurityToken", GetProfileValue(store, profile, "AwsSessionToken"));
                    settings.Sl("TemporaryCredentials", "true");
                }
        
                if (!StringUtil.lS(GetProfileValue(store, profile, "MfaSerialNumber"))) {
                    settings.Sl("MfaSerial", GetProfileValue(store, profile, "MfaSerialNumber"));
                }
        
                if (!StringUtil.lS(GetProfileValue(store, profile, "MfaToken"))) {
                    settings.Sl("MfaToken", GetProfileValue(store, profile, "MfaToken"));
                }
        
                if (!StringUtil.lS(GetProfileValue(store, profile, "TemporaryTokenDuration"))) {
                    settings.Sl("Duration", GetProfileValue(store, profile, "TemporaryTokenDuration"));
                }
            }
        
            if (!StringUtil.lS(store.ResolveKey("ServerSideEncryption"))) {
                settings.Sl("ServerSideEncryption", store.ResolveKey("ServerSideEncryption"));
            }
        
            // Cached temporary credentials are applied last so they replace static or
            // branch-written keys; UseOriginalCredentials skips this and keeps the keys resolved
            // above.
            if (!useOriginal) {
                if (!StringUtil.lS(store.ResolveKey("_accesskey"))) {
                    settings.Sl("AccessKey", store.ResolveKey("_accesskey"));
                }
        
                if (!StringUtil.lS(store.ResolveKey("_secretkey"))) {
                    settings.Sl("SecretKey", store.ResolveKey("_secretkey"));
                }
        
                if (!StringUtil.lS(store.ResolveKey("_sessiontoken"))) {
                    settings.Sl("SecurityToken", store.ResolveKey("_sessiontoken"));
                }
            }
        }

        /// <summary>
        /// Returns the requested section of an AWS credentials file, or null when no file path is
        /// set. An unknown profile name throws rather than returning null.
        /// </summary>
        public static ProfileReader.ProfileSection ReadCredentialsProfile(ISettingsStore store)
        {
            string path = store.ResolveKey("AWSCredentialsFile");
            string authScheme = store.ResolveKey("");
            // The default file location is derived only when no path is configured and the auth
            // scheme is AWSCredentialsFile.
            if (StringUtil.lS(path) && StringUtil.Nu(authScheme, "AWSCredentialsFile")) {
                path = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
                if (Environment.OSVersion.Version.Major >= 6) {
                    path = Directory.GetParent(path).ToString();
                }
        
                if (!StringUtil.lS(path)) {
                    // The separator is picked by whether the derived path already contains a
                    // forward slash, and a trailing separator is not doubled.
                    if (path.IndexOf("/") > -1) {
                        path = path + (path.EndsWith("/") ? "" : "/") + ".aws/credentials";
                    } else {
                        path = path + (path.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
                    }
                }
            }
        
            if (!StringUtil.lS(path)) {
                // The profile name comes from AWSCredentialsFileProfile, with "default" as the
                // alternative passed to StringUtil.No.
                string profileName = StringUtil.No(store.ResolveKey("AWSCredentialsFileProfile"), "default");
                ProfileReader reader = new ProfileReader(path);
                if (reader.GetProfiles().ContainsKey(profileName)) {
                    return reader.GetProfiles().e(profileName);
                } else {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Couldn't find any configurations for profile [" + profileName + "]."));
                }
            }
        
            return null;
        }

        /// <summary>
        /// Profile entries take priority; the store is consulted only when there is no profile or
        /// the profile returns null for the name.
        /// </summary>
        private static string GetProfileValue(ISettingsStore store, ProfileReader.ProfileSection profile, string name)
        {
            if (profile != null && profile.GetSetting(name) != null) {
                return profile.GetSetting(name);
            }
        
            return store.ResolveKey(name);
        }

        /// <summary>
        /// Boolean counterpart of GetProfileValue; the default applies both to parsing the profile
        /// entry and to the store read.
        /// </summary>
        private static bool GetProfileBool(ISettingsStore store, ProfileReader.ProfileSection profile, string name, bool defaultValue)
        {
            if (profile != null && profile.GetSetting(name) != null) {
                return StringUtil.NR(profile.GetSetting(name), defaultValue);
            }
        
            return store.ReadBool(name, defaultValue);
        }

        private static void CopySetting(ISettingsStore store, ProfileReader.ProfileSection profile, IConfigSource settings, string name)
        {
            CopySetting(store, profile, settings, name, name);
        }

        /// <summary>
        /// Writes targetName from the profile's sourceName when StringUtil.lS is false for it,
        /// otherwise from the store; when both fail that check nothing is written and any existing
        /// entry in settings stays.
        /// </summary>
        private static void CopySetting(ISettingsStore store, ProfileReader.ProfileSection profile, IConfigSource settings, string sourceName, string targetName)
        {
            if (profile != null && StringUtil.lS(profile.GetSetting(sourceName)) == false) {
                settings.Sl(targetName, profile.GetSetting(sourceName));
            } else if (StringUtil.lS(store.ResolveKey(sourceName)) == false) {
                settings.Sl(targetName, store.ResolveKey(sourceName));
            }
        }

        /// <summary>
        /// Double-checked refresh: the expiry test runs once without the lock and again inside it,
        /// so threads that waited while another thread refreshed reuse the new cache instead of
        /// calling STS again.
        /// </summary>
        private static void RefreshRoleCredentials(ISettingsStore store, IConfigSource settings, StsCredentialsRequest request)
        {
            if (IsExpired(store)) {
                lock (syncRoot) {
                    if (IsExpired(store)) {
                        // One settings entry is saved before PrepareRequest and written back
                        // afterwards, so the request's change to it is undone; keep-alive is
                        // turned off for the metadata/STS call.
                        string previous = settings.pi("");
                        settings.Sl("usehttpkeepalive", "false");
                        request.PrepareRequest(store.GetStore(), settings);
                        if (!StringUtil.lS(previous)) {
                            settings.Sl("", previous);
                        }
        
                        // The four values are cached only when a session token came back;
                        // otherwise the call fails with the message about configuring a Role.
                        if (!StringUtil.lS(request.GetSessionToken())) {
                            store.WriteString("_accesskey", request.GetAccessKeyId());
                            store.WriteString("_secretkey", request.GetSecretAccessKey());
                            store.WriteString("_sessiontoken", request.GetSessionToken());
                            store.WriteString("_expires", request.GetExpiration());
                        } else {
                            throw CredentialException.Bk("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.");
                        }
                    }
                }
            }
        
            // Runs whether or not a refresh happened, so settings always receive the current
            // cached values.
            settings.Sl("AccessKey", store.ResolveKey("_accesskey"));
            settings.Sl("SecretKey", store.ResolveKey("_secretkey"));
            settings.Sl("SecurityToken", store.ResolveKey("_sessiontoken"));
        }

        public static bool ShouldAssumeRole(EvdeFenConnection connection)
        {
            return ShouldAssumeRole(new SettingsAdapter(connection));
        }

        /// <summary>
        /// Decides whether an explicit AssumeRole or GetSessionToken call is needed. Returns false
        /// for Okta/ADFS schemes and for any scheme AuthSchemeResolver recognises; otherwise true
        /// when both MFA serial and token are set, or when a role ARN is configured.
        /// </summary>
        public static bool ShouldAssumeRole(ISettingsStore store)
        {
            string authScheme = StringUtil.No(store.ResolveKey(""), "").ToLower();
            if (StringUtil.dp(new string[2] { "awsokta", "awsadfs" }, authScheme, true)) {
                return false;
            }
        
            // A LogException from resolving the scheme or reading the profile is swallowed so the
            // decision can continue with no resolved scheme or a null profile.
            try {
                if (AuthSchemeResolver.ResolveScheme(store) != AuthScheme.None) {
                    return false;
                }
            } catch (LogException) {
            }
        
            ProfileReader.ProfileSection profile = null;
            try {
                profile = ReadCredentialsProfile(store);
            } catch (LogException) {
            }
        
            // The profile's AWSRoleARN wins over the store's RoleARN.
            string roleArn = StringUtil.No(GetProfileValue(store, profile, "AWSRoleARN"), store.ResolveKey("RoleARN"));
            bool hasRole = !StringUtil.lS(roleArn);
            if (hasRole) {
                // With a role, root-key auth and web identity that already has a token do not need
                // AssumeRole.
                if (StringUtil.Nu("awsrootkeys", authScheme) || (StringUtil.Nu("AwsWebIdentity", authScheme) && !StringUtil.lS(store.ResolveKey("AWSWebIdentityToken")))) {
                    return false;
                }
            } else {
                if (StringUtil.Nu("TemporaryCredentials", authScheme)) {
                    return false;
                }
            }
        
            // MFA serial plus token forces a session-token call even without a role, since
            // AssumeRoleInternal then picks GetSessionTokenRequest.
            if (!StringUtil.lS(store.ResolveKey("MfaSerialNumber")) && !StringUtil.lS(store.ResolveKey("MfaToken"))) {
                return true;
            }
        
            return hasRole;
        }

        public static void AssumeRoleWithSettings(IConnectionContext context, EvdeFenConnection connection, IConfigSource settings)
        {
            AssumeRoleCredentials(context, new SettingsAdapter(connection), settings);
        }

        public static void AssumeRoleCredentials(IConnectionContext context, ISettingsStore store, IConfigSource settings)
        {
            AssumeRoleInternal(context, store, settings, true);
        }

        /// <summary>
        /// Fetches temporary credentials through STS and caches them in the store; the commit flag
        /// decides whether context.YE is called at the end.
        /// </summary>
        public static void AssumeRoleInternal(IConnectionContext context, ISettingsStore store, IConfigSource settings, bool commit)
        {
            IConfigSource requestSettings = context.YQ();
            StringUtil.Wz(settings, requestSettings, false);
            // Role lookup order: request RoleARN, request AWSRoleARN, store RoleARN, store
            // AWSRoleARN; the chosen value is written back as RoleARN.
            string requestRole = StringUtil.No(requestSettings.pi("RoleARN"), requestSettings.pi("AWSRoleARN"));
            string storeRole = StringUtil.No(store.ResolveKey("RoleARN"), store.ResolveKey("AWSRoleARN"));
            string roleArn = StringUtil.No(requestRole, storeRole);
            requestSettings.Sl("RoleARN", roleArn);
            requestSettings.Sl("TemporaryCredentials", "true");
            StsCredentialsRequest request;
            // With a role ARN an AssumeRole call is made; without one GetSessionToken is used
            // instead.
            if (!StringUtil.lS(roleArn)) {
                request = new AssumeRoleRequest();
            } else {
                request = new GetSessionTokenRequest();
            }
        
            request.PrepareRequest(store.GetStore(), requestSettings);
            string accessKey = request.GetAccessKeyId();
            string secretKey = request.GetSecretAccessKey();
            string sessionToken = request.GetSessionToken();
            string expiration = request.GetExpiration();
            // Throws only when all four returned values fail the StringUtil.lS check; a partial
            // result is still cached below.
            if (StringUtil.lS(accessKey) && StringUtil.lS(secretKey) && StringUtil.lS(sessionToken) && StringUtil.lS(expiration)) {
                throw CredentialException.Bk("Unable to retrieve temporary credentials with Role: [{0}].", new object[] { roleArn });
            }
        
            store.WriteString("_accesskey", accessKey);
            store.WriteString("_secretkey", secretKey);
            store.WriteString("_sessiontoken", sessionToken);
            store.WriteString("_expires", expiration);
            if (!StringUtil.lS(expiration)) {
                // credentialsexpiresin is the difference of the two wd() values; for example 5000
                // and 1400 give "3600".
                long expiresAt = DateTimeValue.e(expiration, "").wd();
                long now = DateTimeValue.w().wd();
                context.YB().Sl("credentialsexpiresin", string.Concat(expiresAt - now));
            }
        
            // The four values are also packed into a single semicolon-separated key=value string
            // under credentialstoken.
            context.YB().Sl("credentialstoken", StringUtil.lk("_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}", accessKey, secretKey, sessionToken, expiration));
            if (commit) {
                context.YE();
            }
        }

        /// <summary>
        /// Leaves url unchanged when UriInfo finds a scheme in it; otherwise rebuilds it with the
        /// given scheme, adding "://" between them or not depending on StringUtil.dF applied to
        /// scheme and "://".
        /// </summary>
        private static string NormalizeEndpoint(string url, string scheme)
        {
            try {
                UriInfo uri = new UriInfo(url);
                if (StringUtil.lS(uri.GetScheme())) {
                    if (!StringUtil.dF(scheme, "://", false)) {
                        return new UriInfo(scheme + "://" + url).ToBuilderString();
                    }
        
                    return new UriInfo(scheme + url).ToBuilderString();
                }
        
                return url;
            } catch (UriFormatException ex) {
                // Parse failures surface as the wrapped exception from ExceptionFactory rather
                // than as UriFormatException.
                throw ExceptionFactory.WrapException(ex);
            }
        }

        /// <summary>
        /// SAML path: when the cache is expired, gets a SAML response from the configured identity
        /// provider, exchanges it through STS and caches the result; the cached keys are then
        /// copied into settings in every case.
        /// </summary>
        private static void RefreshSamlCredentials(ISettingsStore store, IConfigSource settings)
        {
            ConnectionLogger logger = store.GetStore().GetTracer();
            if (IsExpired(store)) {
                AuthSchemeResolver.CopySsoProperties(store, settings);
                AuthScheme scheme = AuthSchemeResolver.ResolveScheme(store);
                string samlResponse = null;
                // Each scheme has its own way of obtaining the response; Azure takes it from the
                // Token or OAuthAccessToken setting after OAuthParamWriter runs.
                if (scheme == AuthScheme.Okta) {
                    samlResponse = new OktaProvider(store).Authenticate(null);
                } else if (scheme == AuthScheme.ADFS) {
                    samlResponse = new AdfsProvider(store, "urn:amazon:webservices").Authenticate(null);
                } else if (scheme == AuthScheme.Azure) {
                    OAuthParamWriter.WriteAccessParams(store, settings, null, null);
                    samlResponse = StringUtil.No(settings.pi("Token"), settings.pi("OAuthAccessToken"));
                } else if (scheme == AuthScheme.OneLogin) {
                    samlResponse = new SamlTokenRequester(store, store.ResolveKey("SSOExchangeUrl")).RequestSamlAssertion(null);
                }
        
                if (!StringUtil.lS(samlResponse)) {
                    settings.Sl("", samlResponse);
                    // When either ARN is not set, both are taken from the SAML response,
                    // overwriting any value already present.
                    if (StringUtil.lS(settings.pi("RoleARN")) || StringUtil.lS(settings.pi("PrincipalARN"))) {
                        if (logger != null) {
                            logger.dd(5, LogEntry.InfoConnection, "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.");
                        }
        
                        string decoded = StringUtil.SE(samlResponse);
                        ValueList<string[]> arns = ExtractRoleArns(decoded);
                        // The pair is used only when arns.n() equals 1; any other result,
                        // including a response that yielded no pairs, throws the same error.
                        if (arns.n() == 1) {
                            // Index 0 is the role and index 1 the SAML provider, the order
                            // ExtractRoleArns guarantees.
                            settings.Sl("RoleARN", arns.w(0)[0]);
                            settings.Sl("PrincipalARN", arns.w(0)[1]);
                        } else {
                            if (logger != null) {
                                logger.dd(5, LogEntry.InfoConnection, "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
                            }
        
                            throw ExceptionFactory.CreateDefaultError(new ErrorReport("Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually."));
                        }
                    }
        
                    StsCredentialsRequest request;
                    // UseLakeFormation switches the exchange to the Lake Formation SAML request;
                    // otherwise a plain AssumeRoleWithSAML request is used.
                    if (store.ReadBool("UseLakeFormation", false)) {
                        request = new LakeFormationSamlCredentials();
                    } else {
                        request = new AssumeRoleWithSamlRequest();
                    }
        
                    request.PrepareRequest(store.GetStore(), settings);
                    // As with EC2 roles, the cache is written only when a session token came back;
                    // otherwise the call fails naming the role ARN.
                    if (!StringUtil.lS(request.GetSessionToken())) {
                        store.WriteString("_accesskey", request.GetAccessKeyId());
                        store.WriteString("_secretkey", request.GetSecretAccessKey());
                        store.WriteString("_sessiontoken", request.GetSessionToken());
                        store.WriteString("_expires", request.GetExpiration());
                    } else {
                        throw CredentialException.Bk("Unable to retrieve temporary credentials with Role: [{0}].", new object[] { settings.pi("RoleARN") });
                    }
                } else {
                    // Reached when the provider returned no response, including for a scheme none
                    // of the branches above handles.
                    throw CredentialException.Bk("Unable to retrieve the SAML response from the {0} identity provider.", new object[] { AuthSchemeResolver.GetSchemeName(scheme) });
                }
            }
        
            settings.Sl("AccessKey", store.ResolveKey("_accesskey"));
            settings.Sl("SecretKey", store.ResolveKey("_secretkey"));
            settings.Sl("SecurityToken", store.ResolveKey("_sessiontoken"));
        }

        /// <summary>
        /// Uses the ISO-style format for _expires values written by the STS-based refreshes;
        /// Cognito passes "UNIX" instead.
        /// </summary>
        public static bool IsExpired(ISettingsStore store)
        {
            return IsExpired(store, "yyyy-MM-dd'T'HH:mm:ssZ");
        }

        /// <summary>
        /// With no cached expiry the credentials count as expired, forcing a first fetch. Otherwise
        /// expired means the two wd() values differ by less than 120: a difference of 119 refreshes
        /// early, 120 does not.
        /// </summary>
        private static bool IsExpired(ISettingsStore store, string format)
        {
            if (StringUtil.lS(store.ResolveKey("_expires"))) {
                return true;
            }
        
            DateTimeValue expires = DateTimeValue.e(store.ResolveKey("_expires"), format);
            DateTimeValue now = DateTimeValue.w();
            return expires.wd() - now.wd() < 120L;
        }

        /// <summary>
        /// Returns role/provider ARN pairs from the Role attribute of a SAML response, each as
        /// [roleArn, principalArn].
        /// </summary>
        private static ValueList<string[]> ExtractRoleArns(string samlResponse)
        {
            ValueList<string[]> result = new ValueList<string[]>();
            InterchangeReader reader = new InterchangeReader((ReaderSink)null);
            reader.RemoveKey(samlResponse);
            string root = null;
            // Both the samlp and saml2p namespace prefixes are accepted for the Response root; the
            // first present wins.
            foreach (string path in new string[2] { "/samlp:Response", "/saml2p:Response" }) {
                if (reader.IsPresent(path)) {
                    root = path;
                    break;
                }
            }
        
            if (StringUtil.lS(root)) {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Getting Arn is failed. The XPath is not found."));
            }
        
            reader.SetDelimiter(root + "/Assertion/AttributeStatement");
            int statementCount = reader.GetSectionCount();
            bool found = false;
            int statement;
            // Paths use 1-based indexes, hence statement + 1. The search stops at the first
            // statement holding a field named "Name" whose format is the AWS Role attribute URI.
            for (statement = 0; statement < statementCount; statement++) {
                reader.SetDelimiter(root + "/Assertion/AttributeStatement/[" + (statement + 1) + "]");
                int fieldCount = reader.GetFieldCount();
                for (int field = 0; field < fieldCount; field++) {
                    if (StringUtil.Nu("Name", reader.GetFieldName(field)) && StringUtil.Nu("https://aws.amazon.com/SAML/Attributes/Role", reader.GetFieldFormat(field))) {
                        found = true;
                        break;
                    }
                }
        
                if (found) {
                    break;
                }
            }
        
            if (!found) {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Getting Arn failed. The Arn Attribute was not found."));
            }
        
            reader.SetDelimiter(root + "/Assertion/AttributeStatement/[" + (statement + 1) + "]");
            int valueCount = reader.GetSectionCount();
            // Each value under the attribute must be exactly two comma-separated parts, or the
            // whole extraction throws.
            for (int index = 0; index < valueCount; index++) {
                reader.SetDelimiter(root + "/Assertion/AttributeStatement/[" + (statement + 1) + "]" + "/[" + (index + 1) + "]");
                string value = reader.GetQuoteChar();
                string[] parts = StringUtil.WI(value, ",");
                if (parts == null || parts.Length != 2) {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Getting Arn failed. The Arn format is incorrect. arns:" + value));
                }
        
                string[] pair = null;
                // Order is normalized so the role comes first:
                // "arn:aws:iam::1:saml-provider/P,arn:aws:iam::1:role/R" becomes
                // ["arn:aws:iam::1:role/R", "arn:aws:iam::1:saml-provider/P"]; values matching
                // neither order are skipped silently.
                if (parts[0].Contains(":role") && parts[1].Contains(":saml-provider")) {
                    pair = parts;
                } else if (parts[1].Contains(":role") && parts[0].Contains(":saml-provider")) {
                    pair = new string[2] { parts[1], parts[0] };
                }
        
                if (pair != null) {
                    result.Add(pair);
                }
            }
        
            return result;
        }

        /// <summary>
        /// Same double-checked locking as RefreshRoleCredentials, with the expiry read in "UNIX"
        /// format; unlike the other refreshes it writes only the store cache and leaves settings to
        /// ConfigureCredentials.
        /// </summary>
        private static void RefreshCognitoCredentials(ISettingsStore store)
        {
            if (IsExpired(store, "UNIX")) {
                lock (syncRoot) {
                    if (IsExpired(store, "UNIX")) {
                        CognitoAuthenticator authenticator = new CognitoAuthenticator(store);
                        authenticator.GetCredentials();
                        // A result without a session token is treated as failure and nothing is
                        // cached.
                        if (!StringUtil.lS(authenticator.GetSessionToken())) {
                            store.WriteString("_accesskey", authenticator.GetAccessKeyId());
                            store.WriteString("_secretkey", authenticator.GetSecretKey());
                            store.WriteString("_sessiontoken", authenticator.GetSessionToken());
                            store.WriteString("_expires", authenticator.GetExpiration());
                        } else {
                            throw CredentialException.Bk("Unable to retrieve the temporary AWS credentials from AWS Cognito.");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the name lists and the shared lock before any static method can run.
        /// </summary>
        static CredentialsResolver()
        {
            profileSettings = new string[] { "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId", "AWSWebIdentityToken", "PageSize", "Timeout", "Location", "hidingrequest", "hidingresponse" };
            awsSettings = new string[] { "AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting" };
            syncRoot = new object();
        }
    }
}

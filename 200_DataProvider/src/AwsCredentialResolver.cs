/*
 * Resolves AWS credentials for a connection and hands them, with related settings, to the property
 * bag used to configure a client. ResolveCredentials merges connection options with an optional
 * credentials-file profile, then takes one source in a fixed order: EC2 instance roles or web
 * identity, a SAML identity provider (Okta, ADFS, Azure AD, PingFederate), Cognito, or static
 * access and secret keys. Temporary credentials from STS or Cognito are cached on the connection
 * as _accesskey, _secretkey, _sessiontoken and _expires, refreshed when IsSessionExpiring says so,
 * and then passed to the bag. AssumeRoleCore separately fetches role or session-token credentials
 * for a request and reports them in the request's output.
 */
using System;
using System.IO;

namespace DataProvider {

  #region Public Class: AwsCredentialResolver
  internal class AwsCredentialResolver {

    /// <summary>
    /// Names passed to the bag under the same name, each looked up in the profile first and the
    /// connection second through SetPropertyIfExist.
    /// </summary>
    private static readonly string[] BASE_PROPERTIES = { "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration",
                                                         "AwsExternalId", "AWSWebIdentityToken", "PageSize", "Timeout",
                                                         "Location", "hidingrequest", "hidingresponse"};

    private static readonly string[] BASE_STS_PROPERTIES = { "AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting" };
    /// <summary>
    /// One lock for the whole process, used by the instance-role and Cognito refreshes;
    /// IsSessionExpiring is checked again inside it so a thread that waited does not refresh
    /// credentials another thread has just stored.
    /// </summary>
    private static object _lockObject = new object();

    public static void ApplyConnectionCredentials(AttributeCollection2 propertyBag, ConnectionContext connection) {
      ApplyCredentialSettings(propertyBag, new SettingsAccessor(connection));
    }

    /// <summary>
    /// ConnectionHelper.BuildConnectionProperties runs before ResolveCredentials;
    /// ConfigureCredentials takes the same path without that first step.
    /// </summary>
    public static void ApplyCredentialSettings(AttributeCollection2 propertyBag, IPropertyStore connection) {
      ConnectionHelper.BuildConnectionProperties(propertyBag, connection.GetConnection());
      ResolveCredentials(propertyBag, connection);
    }

    public static void ConfigureCredentials(AttributeCollection2 propertyBag, ConnectionContext connection) {
      ResolveCredentials(propertyBag, new SettingsAccessor(connection));
    }

    /// <summary>
    /// Populate credentials based on the profile if it is set
    /// </summary>
    /// <param name="bag">Properties used to configure the client</param>
    /// <param name="connection">Properties of the connection</param>
    public static void ResolveCredentials(AttributeCollection2 bag, IPropertyStore connection) {
      string authScheme = connection.GetOption("");
      // LoadCredentialsProfile returns null when no credentials file location results and throws
      // when the file lacks the chosen profile, which aborts the whole resolution.
      AwsProfileReader.ProfileSection currentProfile = LoadCredentialsProfile(connection);

      // The AWS-prefixed connection option is tried first, without the profile, so AWSRegion feeds
      // Region; the unprefixed name, profile first, is tried only when vO holds for the bag's
      // value afterwards.
      foreach (string propertyName in BASE_STS_PROPERTIES) {
        SetPropertyIfExist(connection, null, bag, "AWS" + propertyName, propertyName);
        if (StringUtil.vO(bag.Lf(propertyName))) {
          SetPropertyIfExist(connection, currentProfile, bag, propertyName, propertyName);
        }
      }

      foreach (string propertyName in BASE_PROPERTIES) {
        SetPropertyIfExist(connection, currentProfile, bag, propertyName);
      }

      if (!StringUtil.vO(connection.GetOption("_role_session_name"))) {
        bag.XP("_role_session_name", connection.GetOption("_role_session_name"));
      }

      StringUtil.U(bag, new string[0], new string[0], new string[] { "/json/__type" }, new string[] { "ExpiredTokenException" }, "CONTAINS");

      SsoScheme scheme = SchemeFactory.ResolveSchemeFromSettings(connection);
      // UseOriginalCredentials comes from the bag and defaults to false; when true, a cached
      // session token does not prevent a new instance fetch, and the final block does not pass the
      // cached keys.
      bool useOriginalCredentials = StringUtil.tX(bag.Lf("UseOriginalCredentials"), false);
      // The profile's UseEC2Roles takes precedence over the connection's, as GetValueOrDefault
      // reads the profile first.
      bool useEC2Roles = StringUtil.tA(authScheme, "AwsEC2Roles") || GetValueOrDefault(connection, currentProfile, "UseEC2Roles", false);
      bool useWebIdentity = StringUtil.tA(authScheme, "AwsWebIdentity");

      // Branch order sets priority: EC2 roles or web identity, then the SAML schemes, then
      // Cognito, and only otherwise static keys.
      if (useEC2Roles || useWebIdentity) {
        bool hasSessionToken = !StringUtil.vO(connection.GetOption("_sessiontoken"));
        if (useOriginalCredentials || !hasSessionToken) {
          bag.XP("Ec2Credentials", "true");
          StsCredentialsBase amazonClient;
          // When both EC2 roles and web identity apply, EC2 instance credentials are used.
          if (useEC2Roles) {
            amazonClient = new Ec2InstanceCredentials();
          } else {
            amazonClient = new AssumeRoleWithWebIdentityCredentials();
          }
          SetCredentialsFromInstance(connection, bag, amazonClient);
        }
      } else if (scheme == SsoScheme.Okta || scheme == SsoScheme.ADFS || scheme == SsoScheme.AzureAD || scheme == SsoScheme.PingFederate) {
        if (!StringUtil.vO(GetValueOrDefault(connection, currentProfile, "TemporaryTokenDuration"))) {
          bag.XP("Duration", GetValueOrDefault(connection, currentProfile, "TemporaryTokenDuration"));
        }
        bag.XP("TemporaryCredentials", "true");
        SetCredentialsFromSaml(connection, bag);
      } else if (StringUtil.tA(authScheme, "AwsCognitoBasic") || StringUtil.tA(authScheme, "AwsCognitoSrp")) {
        // This branch only refreshes the cached values on the connection; they reach the bag in
        // the final block unless UseOriginalCredentials is set.
        SetCredentialsFromCognito(connection);
      } else {
        // A key already in the bag from the AWS-prefixed option or the profile wins; the
        // connection's user and password are the fallbacks, and an error is raised when vO still
        // holds for the bag's key.
        if (StringUtil.vO(bag.Lf("AccessKey")) && !StringUtil.vO(connection.GetOption("user"))) {
          bag.XP("AccessKey", connection.GetOption("user"));
        } else if (StringUtil.vO(bag.Lf("AccessKey"))) {
          throw LocalizedErrors.CreateError("Connection Exception", "An Access Key must be specified.", new object[0]);
        }

        if (StringUtil.vO(bag.Lf("SecretKey")) && !StringUtil.vO(connection.GetOption("password"))) {
          bag.XP("SecretKey", connection.GetOption("password"));
        } else if (StringUtil.vO(bag.Lf("SecretKey"))) {
          throw LocalizedErrors.CreateError("Connection Exception", "A Secret Key must be specified.", new object[0]);
        }

        // SecurityToken, profile first, is preferred over AwsSessionToken; either one also sets
        // TemporaryCredentials to true.
        string securityToken = GetValueOrDefault(connection, currentProfile, "SecurityToken");
        if (!StringUtil.vO(securityToken)) {
          bag.XP("SecurityToken", securityToken);
          bag.XP("TemporaryCredentials", "true");
        } else if (!StringUtil.vO(connection.GetOption("AwsSessionToken"))) {
          bag.XP("SecurityToken", GetValueOrDefault(connection, currentProfile, "AwsSessionToken"));
          bag.XP("TemporaryCredentials", "true");
        }

        // MfaSerialNumber is passed under the shorter key MfaSerial, while MfaToken keeps its
        // name.
        string mfa = GetValueOrDefault(connection, currentProfile, "MfaSerialNumber");
        if (!StringUtil.vO(mfa)) {
          bag.XP("MfaSerial", mfa);
        }

        mfa = GetValueOrDefault(connection, currentProfile, "MfaToken");
        if (!StringUtil.vO(mfa)) {
          bag.XP("MfaToken", mfa);
        }

        string duration = GetValueOrDefault(connection, currentProfile, "TemporaryTokenDuration");
        if (!StringUtil.vO(duration)) {
          bag.XP("Duration", duration);
        }
      }

      // ServerSideEncryption is passed whichever credential source was chosen.
      if (!StringUtil.vO(connection.GetOption("ServerSideEncryption"))) {
        bag.XP("ServerSideEncryption", connection.GetOption("ServerSideEncryption"));
      }

      // Cached temporary values on the connection are passed last for every branch, so values from
      // an earlier refresh or role assumption follow the keys chosen above.
      if (!useOriginalCredentials) {
        if (!StringUtil.vO(connection.GetOption("_accesskey"))) {
          bag.XP("AccessKey", connection.GetOption("_accesskey"));
        }
        if (!StringUtil.vO(connection.GetOption("_secretkey"))) {
          bag.XP("SecretKey", connection.GetOption("_secretkey"));
        }
        if (!StringUtil.vO(connection.GetOption("_sessiontoken"))) {
          bag.XP("SecurityToken", connection.GetOption("_sessiontoken"));
        }
      }
    }

    /// <summary>
    /// Reads the credentials file only when a location results from AWSCredentialsFile or the
    /// default path below; without one it returns null, and GetValueOrDefault then falls back to
    /// connection options.
    /// </summary>
    public static AwsProfileReader.ProfileSection LoadCredentialsProfile(IPropertyStore connection) {
      string credentialsFileLocation = connection.GetOption("AWSCredentialsFile");

      string currentDatabase = connection.GetOption("");
      // The default path is built only when vO holds for AWSCredentialsFile and the tA check
      // against AWSCredentialsFile passes: the parent of the ApplicationData folder, one level
      // higher still on OS major version 6 or above.
      if (StringUtil.vO(credentialsFileLocation) && StringUtil.tA(currentDatabase, "AWSCredentialsFile")) {
        credentialsFileLocation = Directory.GetParent(System.Environment.
                            GetFolderPath(System.Environment.
                            SpecialFolder.ApplicationData)).FullName;
        // For Win7 above, last Directory.GetParent is needed because we're missing one step
        if (System.Environment.OSVersion.Version.Major >= 6) {
          credentialsFileLocation = Directory.GetParent(credentialsFileLocation).ToString();
        }
        if (!StringUtil.vO(credentialsFileLocation)) {
          // The separator follows the base path: a base containing / gets .aws/credentials, any
          // other gets .aws\credentials, with a separator added only when the base does not
          // already end in one.
          if (credentialsFileLocation.IndexOf("/") > -1) {
            credentialsFileLocation = credentialsFileLocation + (credentialsFileLocation.EndsWith("/") ? "" : "/") + ".aws/credentials";
          } else {
            credentialsFileLocation = credentialsFileLocation + (credentialsFileLocation.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
          }
        }
      }

      if (!StringUtil.vO(credentialsFileLocation)) {
        string profileToUse = StringUtil.tQ(connection.GetOption("AWSCredentialsFileProfile"), "default");
        AwsProfileReader profileConfiguration = new AwsProfileReader(credentialsFileLocation);
        // A file without the chosen profile throws a DetailedException rather than returning null.
        if (profileConfiguration.GetProfiles().ContainsKey(profileToUse)) {
          return profileConfiguration.GetProfiles().j(profileToUse);
        } else {
          throw new DetailedException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profileToUse + "].");
        }
      }
      return null;
    }

    /// <summary>
    /// Any non-null profile value wins here, even one for which vO holds; SetPropertyIfExist
    /// applies the vO check instead.
    /// </summary>
    private static string GetValueOrDefault(IPropertyStore connection, AwsProfileReader.ProfileSection profile, string propertyName) {
      return profile != null && profile.GetValue(propertyName) != null ? profile.GetValue(propertyName) : connection.GetOption(propertyName);
    }

    /// <summary>
    /// The profile's string goes through tX with defaultValue; otherwise the connection's
    /// GetBoolOption gives the result with the same default.
    /// </summary>
    private static bool GetValueOrDefault(IPropertyStore connection, AwsProfileReader.ProfileSection profile, string propertyName, bool defaultValue) {
      return profile != null && profile.GetValue(propertyName) != null ? StringUtil.tX(profile.GetValue(propertyName), defaultValue) : connection.GetBoolOption(propertyName, defaultValue);
    }

    private static void SetPropertyIfExist(IPropertyStore connection, AwsProfileReader.ProfileSection profile, AttributeCollection2 bag, string propertyName) {
      SetPropertyIfExist(connection, profile, bag, propertyName, propertyName);
    }

    /// <summary>
    /// When vO holds for both sources nothing is passed, so the bag keeps whatever it had under
    /// bagPropertyName.
    /// </summary>
    private static void SetPropertyIfExist(IPropertyStore connection, AwsProfileReader.ProfileSection profile, AttributeCollection2 bag, string propertyName, string bagPropertyName) {
      if (profile != null && !StringUtil.vO(profile.GetValue(propertyName))) {
        bag.XP(bagPropertyName, profile.GetValue(propertyName));
      } else if (!StringUtil.vO(connection.GetOption(propertyName))) {
        bag.XP(bagPropertyName, connection.GetOption(propertyName));
      }
    }

    /// <summary>
    /// Fetches instance or web-identity credentials only when the cache is expiring, under
    /// _lockObject, and always finishes by passing the cached values to the bag.
    /// </summary>
    private static void SetCredentialsFromInstance(IPropertyStore connection, AttributeCollection2 bag, StsCredentialsBase amazonClient) {
      if (IsSessionExpiring(connection)) {
        lock (_lockObject) {
          if (IsSessionExpiring(connection)) {
            string cachedCredentials = bag.Lf("");

            bag.XP("usehttpkeepalive", "false");
            amazonClient.ExecuteRequest((ConnectionContext)connection.GetConnection(), bag);
            if (!StringUtil.vO(cachedCredentials)) {
              bag.XP("", cachedCredentials);
            }

            // When vO holds for the returned session token, an error asking for a configured role
            // is raised and the connection's cache is left unchanged.
            if (!StringUtil.vO(amazonClient.GetSessionToken())) {
              connection.SetOption("_accesskey", amazonClient.GetAccessKeyId());
              connection.SetOption("_secretkey", amazonClient.GetSecretAccessKey());
              connection.SetOption("_sessiontoken", amazonClient.GetSessionToken());
              connection.SetOption("_expires", amazonClient.GetExpiration());
            } else {
              throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
            }
          }
        }
      }

      // Runs whether or not this call refreshed, so values stored by another thread are used too.
      bag.XP("AccessKey", connection.GetOption("_accesskey"));
      bag.XP("SecretKey", connection.GetOption("_secretkey"));
      bag.XP("SecurityToken", connection.GetOption("_sessiontoken"));
    }

    public static bool NeedsRoleAssumption(ConnectionContext connection) {
      return CheckRoleAssumption(new SettingsAccessor(connection));
    }

    /// <summary>
    /// Checks if the connection requires assuming a role.
    /// </summary>
    /// <param name="connection">Properties of the connection</param>
    /// <returns>True if a role must be assumed, false otherwise</returns>
    public static bool CheckRoleAssumption(IPropertyStore connection) {
      // Returns false for csp values awsokta and awsadfs and for any SSO scheme other than None;
      // errors while resolving the scheme or loading the profile are ignored so the remaining
      // checks still run.
      var csp = StringUtil.tQ(connection.GetOption(""), "").ToLower();
      if (StringUtil.tg(new string[] { "awsokta", "awsadfs" }, csp, true))
        return false;

      try {
        var authScheme = SchemeFactory.ResolveSchemeFromSettings(connection);
        if (authScheme != SsoScheme.None) {
          return false;
        }
      } catch (DetailedException) {
      }

      AwsProfileReader.ProfileSection profileConfiguration = null;
      try {
        profileConfiguration = LoadCredentialsProfile(connection);
      } catch (DetailedException) {
        // If we get a parsing exception, then let's fallover to what is in the connection.
      }

      // The profile's AWSRoleARN, falling back to the connection's AWSRoleARN, is combined through
      // tQ with the connection's RoleARN.
      string roleArn = StringUtil.tQ(GetValueOrDefault(connection, profileConfiguration, "AWSRoleARN"), connection.GetOption("RoleARN"));
      bool hasRoleArn = !StringUtil.vO(roleArn);
      if (hasRoleArn) {
        // With a role ARN, only awsrootkeys, or AwsWebIdentity with an AWSWebIdentityToken,
        // continues; without one, TemporaryCredentials returns false.
        if (!StringUtil.tA("awsrootkeys", csp) && (!StringUtil.tA("AwsWebIdentity", csp) || StringUtil.vO(connection.GetOption("AWSWebIdentityToken")))) {
          return false;
        }
      } else {
        if (StringUtil.tA("TemporaryCredentials", csp)) {
          return false;
        }
      }

      // When vO is false for both MFA options the result is true; otherwise it is whether a role
      // ARN was found, so awsrootkeys with a RoleARN and no MFA still returns true.
      if (!StringUtil.vO(connection.GetOption("MfaSerialNumber")) && !StringUtil.vO(connection.GetOption("MfaToken"))) {
        return true;
      } else {
        return hasRoleArn;
      }
    }

    public static bool IsSsoOnlyLogin(ConnectionContext connection) {
      // True only for an EC2-role login without SSOProperties for which vO is false on both
      // MfaSerialNumber and MfaToken; every other case returns false.
      if (!StringUtil.tA(connection.GetConnectionOption(""), "AwsEC2Roles") && !connection.GetBoolValue("UseEC2Roles", false)) {
        return false;
      }
      if (!StringUtil.vO(connection.GetConnectionOption("SSOProperties"))) {
        return false;
      }
      if (!StringUtil.vO(connection.GetConnectionOption("MfaSerialNumber")) && !StringUtil.vO(connection.GetConnectionOption("MfaToken"))) {
        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// ApplyRoleCredentials and AssumeRoleCredentialsDefault always pass includeSSOProps as true;
    /// only AssumeRoleCredentials lets the caller choose.
    /// </summary>
    public static void ApplyRoleCredentials(RequestContext sso, ConnectionContext connection, AttributeCollection2 propertyBag) {
      AssumeRoleCredentialsDefault(sso, new SettingsAccessor(connection), propertyBag);
    }

    public static void AssumeRoleCredentials(RequestContext sso, ConnectionContext connection, AttributeCollection2 propertyBag, bool includeSSOProps) {
      AssumeRoleCore(sso, new SettingsAccessor(connection), propertyBag, includeSSOProps);
    }

    public static void AssumeRoleCredentialsDefault(RequestContext sso, IPropertyStore connection, AttributeCollection2 propertyBag) {
      AssumeRoleCore(sso, connection, propertyBag, true);
    }

    /// <summary>
    /// Retrieve temporary credentials and keep all information in the connection
    /// </summary>
    public static void AssumeRoleCore(RequestContext sso, IPropertyStore connection, AttributeCollection2 propertyBag, bool includeSSOProps) {
      AttributeCollection2 ssoProperties = sso.OQ();
      StringUtil.Uk(propertyBag, ssoProperties, false);

      // The request's role ARN comes before the connection's in candidateRoleArn; when vO holds
      // for it, a session-token request replaces the role assumption.
      var roleARN = StringUtil.tQ(ssoProperties.Lf("RoleARN"), ssoProperties.Lf("AWSRoleARN"));
      var connectionRoleARN = StringUtil.tQ(connection.GetOption("RoleARN"), connection.GetOption("AWSRoleARN"));
      string stsEndpointOverride = StringUtil.tQ(connection.GetOption("STSEndpointOverride"), null);
      if (stsEndpointOverride != null) {
        stsEndpointOverride = NormalizeUrl(stsEndpointOverride, "");
      }

      string candidateRoleArn = StringUtil.tQ(roleARN, connectionRoleARN);
      ssoProperties.XP("RoleARN", candidateRoleArn);
      ssoProperties.XP("TemporaryCredentials", "true");
      ssoProperties.XP("STSEndpointOverride", stsEndpointOverride);

      StsCredentialsBase amazonClient;
      if (!StringUtil.vO(candidateRoleArn)) {
        amazonClient = new AssumeRoleCredentials();
      } else {
        amazonClient = new GetSessionTokenCredentials();
      }

      amazonClient.ExecuteRequest((ConnectionContext)connection.GetConnection(), ssoProperties);
      var tmpAccessKey = amazonClient.GetAccessKeyId();
      var tmpSecretKey = amazonClient.GetSecretAccessKey();
      var tmpSessionToken = amazonClient.GetSessionToken();
      var tmpTokenExpire = amazonClient.GetExpiration();
      // An error is raised only when vO holds for all four results; a partial result is cached on
      // the connection as it is.
      if (StringUtil.vO(tmpAccessKey) && StringUtil.vO(tmpSecretKey) && StringUtil.vO(tmpSessionToken) && StringUtil.vO(tmpTokenExpire)) {
        throw LocalizedErrors.CreateError("500", "Unable to retrieve temporary credentials with Role: [{0}].", new object[] { candidateRoleArn });
      }
      connection.SetOption("_accesskey", tmpAccessKey);
      connection.SetOption("_secretkey", tmpSecretKey);
      connection.SetOption("_sessiontoken", tmpSessionToken);
      connection.SetOption("_expires", tmpTokenExpire);
      // credentialsexpiresin is the expiry's EF value minus the current one, so 3600 when the
      // token's value is 3600 above now.
      if (!StringUtil.vO(tmpTokenExpire)) {
        long tokenExpire = DateTimeParser.T(tmpTokenExpire, "").EF();
        long currentTime = DateTimeParser.E().EF();
        sso.OV().XP("credentialsexpiresin", "" + (tokenExpire - currentTime));
      }

      // The template's keys match the connection options set above, so the returned
      // credentialstoken carries the same four values.
      string credentialsStr = "_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}";
      sso.OV().XP("credentialstoken", StringUtil.rb(credentialsStr, new string[] { tmpAccessKey, tmpSecretKey, tmpSessionToken, tmpTokenExpire }));
      if (includeSSOProps) {
        sso.Oh();
      }
    }

    private static string NormalizeUrl(string url, string scheme) {
      try {
        UrlParts uriConstraints = new UrlParts(url);
        // When vO is false for the parsed scheme the URL is returned unchanged; otherwise scheme
        // is prepended, with :// inserted when the tr check on scheme fails, and any
        // UriFormatException becomes an EndpointException.
        if (!StringUtil.vO(uriConstraints.GetScheme())) {
          return url;
        } else if (!StringUtil.tr(scheme, "://", false)) {
          return new UrlParts(scheme + "://" + url).GetNormalizedUri();
        } else {
          return new UrlParts(scheme + url).GetNormalizedUri();
        }
      } catch (UriFormatException e) {
        throw new EndpointException(StringUtil.xB(e));
      }
    }

    private static void SetCredentialsFromSaml(IPropertyStore connection, AttributeCollection2 bag) {
      // The SAML exchange runs only when the cached credentials are expiring; otherwise only the
      // final pass to the bag happens.
      bool requireNew = IsSessionExpiring(connection);
      Logger log = connection.GetConnection().GetEventLog();
      if (requireNew) {
        SchemeFactory.ReadPropertiesFrom(connection, bag);
        SsoScheme scheme = SchemeFactory.ResolveSchemeFromSettings(connection);
        string samlResponse = null;
        // Okta, ADFS and PingFederate return the assertion from their authenticators, while Azure
        // AD takes Token or OAuthAccessToken from the bag after ApplyOAuth1Params.
        if (scheme == SsoScheme.Okta) {
          samlResponse = new OktaAuthenticator(connection).GetSamlResponse(null);
        } else if (scheme == SsoScheme.ADFS) {
          samlResponse = new AdfsSamlCredentials(connection, "urn:amazon:webservices").GetAssertion(null);
        } else if (scheme == SsoScheme.AzureAD) {
          OAuthParams.ApplyOAuth1Params(connection, bag, null, null);
          samlResponse = StringUtil.tQ(bag.Lf("Token"), bag.Lf("OAuthAccessToken"));
        } else if (scheme == SsoScheme.PingFederate) {
          samlResponse = new PingFederateAuthenticator(connection, connection.GetOption("SSOExchangeUrl")).GetSamlAssertion(null);
        }

        if (!StringUtil.vO(samlResponse)) {
          bag.XP("", samlResponse);
          // When vO holds for RoleARN or PrincipalARN, both come from the decoded response: if
          // arns.d() is 1 the first pair supplies them, otherwise a DetailedException asks for
          // them to be set manually.
          if (StringUtil.vO(bag.Lf("RoleARN")) || StringUtil.vO(bag.Lf("PrincipalARN"))) {
            if (log != null) {
              log.a(5, LogEntry.InfoConnectionLog, "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.", new object[0]);
            }
            string decodedResponse = StringUtil.Ij(samlResponse);
            ResultList<string[]> arns = ExtractRoleArns(decodedResponse);
            if (arns.d() == 1) {
              bag.XP("RoleARN", arns.K(0)[0]);
              bag.XP("PrincipalARN", arns.K(0)[1]);
            } else {
              if (log != null) {
                log.a(5, LogEntry.InfoConnectionLog, "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.", new object[0]);
              }
              throw new DetailedException("AmazonAdoUtilsV2", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
            }
          }

          StsCredentialsBase amazonClient;
          // UseLakeFormation switches to the Lake Formation SAML client; both clients are handed
          // the same bag.
          if (connection.GetBoolOption("UseLakeFormation", false)) {
            amazonClient = new LakeFormationSamlCredentials();
          } else {
            amazonClient = new AssumeRoleWithSamlCredentials();
          }
          amazonClient.ExecuteRequest((ConnectionContext)connection.GetConnection(), bag);
          // Credentials are cached only when a session token came back; otherwise the error names
          // the RoleARN from the bag.
          if (!StringUtil.vO(amazonClient.GetSessionToken())) {
            connection.SetOption("_accesskey", amazonClient.GetAccessKeyId());
            connection.SetOption("_secretkey", amazonClient.GetSecretAccessKey());
            connection.SetOption("_sessiontoken", amazonClient.GetSessionToken());
            connection.SetOption("_expires", amazonClient.GetExpiration());
          } else {
            throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to retrieve temporary credentials with Role: [{0}].", new object[0]), new object[] { bag.Lf("RoleARN") });
          }
        } else {
          throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to retrieve the SAML response from the {0} identity provider.", new object[0]), new object[] { SchemeFactory.GetSchemeName(scheme) });
        }
      }

      bag.XP("AccessKey", connection.GetOption("_accesskey"));
      bag.XP("SecretKey", connection.GetOption("_secretkey"));
      bag.XP("SecurityToken", connection.GetOption("_sessiontoken"));
    }

    public static bool IsSessionExpiring(IPropertyStore connection) {
      // Public callers use this date pattern, while the Cognito path passes UNIX instead.
      return IsSessionExpiring(connection, "yyyy-MM-dd'T'HH:mm:ssZ");
    }

    private static bool IsSessionExpiring(IPropertyStore connection, string datePattern) {
      // When vO holds for _expires the session counts as expiring, which forces the first fetch;
      // otherwise fewer than 120 EF units left means expiring, so a gap of 119 or a negative one
      // returns true and 120 returns false.
      if (StringUtil.vO(connection.GetOption("_expires"))) {
        return true;
      } else {
        DateTimeParser tokenExpire = DateTimeParser.T(connection.GetOption("_expires"), datePattern);
        DateTimeParser currentTime = DateTimeParser.E();
        return (tokenExpire.EF() - currentTime.EF() < 120L);
      }
    }

    private static ResultList<string[]> ExtractRoleArns(string samlResponse) {
      ResultList<string[]> arns = new ResultList<string[]>();
      XmlNavigator navigator = new XmlNavigator((EventHandlerBase)null);
      navigator.Al(samlResponse);

      string responsePath = null;
      // Both the samlp and saml2p prefixes are accepted for the root Response, and the first one
      // found is used for every later path.
      foreach (string path in new string[] { "/samlp:Response", "/saml2p:Response" }) {
        if (navigator.AO(path)) {
          responsePath = path;
          break;
        }
      }
      if (StringUtil.vO(responsePath)) {
        throw new DetailedException("AmazonAdoUtilsV2", "Getting Arn is failed. The XPath is not found.");
      }

      navigator.z(responsePath + "/Assertion/AttributeStatement");
      int statementCount = navigator.m();
      bool found = false;
      int statementIndex = 0;
      // Paths use 1-based indexes, so statementIndex 0 selects [1]; the loops stop at the first
      // statement with a Name attribute equal to the AWS Role attribute URI, leaving
      // statementIndex on it.
      for (; statementIndex < statementCount; statementIndex++) {
        navigator.z(responsePath + "/Assertion/AttributeStatement/[" + (statementIndex + 1) + "]");
        int attributeCount = navigator.A();
        for (int attributeIndex = 0; attributeIndex < attributeCount; attributeIndex++) {
          if (StringUtil.tA("Name", navigator.I(attributeIndex)) && StringUtil.tA("https://aws.amazon.com/SAML/Attributes/Role", navigator.U(attributeIndex))) {
            found = true;
            break;
          }
        }
        if (found) {
          break;
        }
      }
      if (!found) {
        throw new DetailedException("AmazonAdoUtilsV2", "Getting Arn failed. The Arn Attribute was not found.");
      }

      navigator.z(responsePath + "/Assertion/AttributeStatement/[" + (statementIndex + 1) + "]");
      int valueCount = navigator.m();
      for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
        navigator.z(responsePath + "/Assertion/AttributeStatement/[" + (statementIndex + 1) + "]/[" + (valueIndex + 1) + "]");
        string value = navigator.Y();
        // Each value must give exactly two parts from UX on commas, else it throws; pairs are
        // stored as role then provider in either input order, so x:saml-provider/p,y:role/r
        // becomes {y:role/r, x:saml-provider/p}, and values matching neither order are dropped.
        string[] parts = StringUtil.UX(value, ",");
        if (parts == null || parts.Length != 2) {
          throw new DetailedException("AmazonAdoUtilsV2", "Getting Arn failed. The Arn format is incorrect. arns:" + value);
        }
        string[] pair = null;
        if (parts[0].Contains(":role") && parts[1].Contains(":saml-provider")) {
          pair = parts;
        } else if (parts[1].Contains(":role") && parts[0].Contains(":saml-provider")) {
          pair = new string[] { parts[1], parts[0] };
        }
        if (pair != null) {
          arns.Add(pair);
        }
      }
      return arns;
    }

    /// <summary>
    /// Same double-checked refresh as SetCredentialsFromInstance, but the expiry uses the UNIX
    /// pattern and the results stay on the connection until the final block of ResolveCredentials
    /// passes them to the bag.
    /// </summary>
    private static void SetCredentialsFromCognito(IPropertyStore connection) {
      if (IsSessionExpiring(connection, "UNIX")) {
        lock (_lockObject) {
          if (IsSessionExpiring(connection, "UNIX")) {
            CognitoAuthenticator cognitoAuthenticator = new CognitoAuthenticator(connection);
            cognitoAuthenticator.FetchIdentityCredentials();
            if (!StringUtil.vO(cognitoAuthenticator.GetSessionToken())) {
              connection.SetOption("_accesskey", cognitoAuthenticator.GetAccessKeyId());
              connection.SetOption("_secretkey", cognitoAuthenticator.GetSecretKey());
              connection.SetOption("_sessiontoken", cognitoAuthenticator.GetSessionToken());
              connection.SetOption("_expires", cognitoAuthenticator.GetExpiration());
            } else {
              throw LocalizedErrors.CreateError("500", LocalizedErrors.FormatMessage("Unable to retrieve the temporary AWS credentials from AWS Cognito.", new object[0]), new object[0]);
            }
          }
        }
      }
    }
  }
  #endregion
}

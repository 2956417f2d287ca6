/*
 * Builds the AWS authentication attributes of a request item from a connection's properties and,
 * when one is configured, a profile in an AWS credentials file. LoadConnectionPropsAws first
 * copies plain settings, then picks one credential path from the auth scheme and account type: EC2
 * instance metadata, a SAML or JWT assertion exchanged through STS, Cognito via SPNEGO, or static
 * access and secret keys. Temporary credentials from those paths are cached on the connection as
 * _accesskey, _secretkey, _sessiontoken and _expires. They are refreshed only when CheckExpiration
 * reports them missing or near expiry, and copied back into the item unless UseOriginalCredentials
 * is true. One static lock serializes the EC2 and Cognito refreshes.
 */
using System;
using System.Collections;
using System.IO;
using MelmeTro;

namespace EvdeFen.AmazonADO {
  internal class AmazonAdoUtilsV2 {
    /// <summary>
    /// Static, so one lock covers every call in the process. The EC2 and Cognito paths repeat their
    /// expiry check inside it, so a thread that waited reuses the credentials the first thread just
    /// cached instead of fetching again.
    /// </summary>
    private static object syncObj = new object();

    /// <summary>
    /// Copied under the same name. A non-empty credentials-file value wins over the connection
    /// property, and nothing is written when both are empty.
    /// </summary>
    private static string[] COPY_KEYS = { "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId",
      "PageSize", "Timeout", "Location", "hidingrequest", "hidingresponse" };

    /// <summary>
    /// Each key is tried first as an AWS-prefixed connection property (AWSRegion for Region). Only
    /// if the item attribute is still empty is the bare name tried, in the profile and then on the
    /// connection.
    /// </summary>
    private static string[] AWS_COPY_KEYS = { "AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting" };

    /// <summary>
    /// The standard loader runs first, so the AWS step works on an item that already holds the
    /// standard settings.
    /// </summary>
    public static void LoadConnectionProps(RSBItem outparams, RSBConnection conn) {
      Custom.LoadConnectionPropsStandard(outparams, conn);
      LoadConnectionPropsAws(outparams, conn);
    }

    public static void LoadConnectionPropsAws(RSBItem outparams, RSBConnection conn) {
      string customType = conn.GetProperty(AmazonAdoConnectionPropertyV2.AUTH_SCHEME);
      // Null when no credentials file applies. Throws when a file is set but lacks the requested
      // profile.
      Profile.Credentials credentials = AmazonAdoUtilsV2.GetCredentials(conn);
      foreach (string key in AWS_COPY_KEYS) {
        // Null credentials limit the prefixed lookup to connection properties, since profiles hold
        // the bare names.
        OptCopy(conn, null, outparams, "AWS" + key, key);
        // An attribute already present, whether from the prefixed copy or the standard loader, is
        // kept.
        if (String.IsNullOrEmpty(outparams.GetAttr(key))) {
          OptCopy(conn, credentials, outparams, key, key);
        }
      }
      foreach (string key in COPY_KEYS) {
        OptCopy(conn, credentials, outparams, key);
      }
      // Registers a retry condition that matches ExpiredTokenException in the /json/__type element
      // of a response, using CONTAINS matching.
      KnowledgeConvert.SetRetryCondition(outparams, new string[0], new string[0], new string[] { "/json/__type" }, new string[] { "ExpiredTokenException" }, "CONTAINS");
      AmazonAdoEnumsV2.AWSAccountType accountType = AmazonAdoAccount.GetAccountType(conn);
      // Read from the item, so it only takes effect if the standard loader or a copy step has put
      // it there; it defaults to false.
      bool useOriginalCredentials = KnowledgeConvert.ToBoolean(outparams.GetAttr("UseOriginalCredentials"), false);

      // The branches are exclusive and tested in this order, so an EC2 role setting wins over a
      // SAML or JWT account type, and that wins over Cognito.
      if (KnowledgeConvert.EqualsIgnoreCase(customType, "AwsEC2Roles") || UseProperty(conn, credentials, "UseEC2Roles", false)) {
        // With a cached session token and UseOriginalCredentials false, nothing is fetched here;
        // the cached keys are applied by the block at the end instead.
        if (useOriginalCredentials || String.IsNullOrEmpty(conn.GetProperty("_sessiontoken"))) {
          outparams.SetAttr("Ec2Credentials", "true");
          GetEc2Credentials(conn, outparams);
        }
      } else if (accountType == AmazonAdoEnumsV2.AWSAccountType.AwsOkta || accountType == AmazonAdoEnumsV2.AWSAccountType.AwsAdfs
          || accountType == AmazonAdoEnumsV2.AWSAccountType.GenericSAML || accountType == AmazonAdoEnumsV2.AWSAccountType.Jwt) {
        if (!String.IsNullOrEmpty(GetProperty(conn, credentials, "TemporaryTokenDuration"))) {
          outparams.SetAttr("Duration", GetProperty(conn, credentials, "TemporaryTokenDuration"));
        }
        // RoleARN is duplicated under the RoleArn spelling before UseSaml runs. UseSaml may then
        // fill RoleARN itself from the assertion.
        outparams.SetAttr("RoleArn", outparams.GetAttr("RoleARN"));
        outparams.SetAttr("TemporaryCredentials", "true");
        UseSaml(conn, outparams);
      } else if (KnowledgeConvert.EqualsIgnoreCase(customType, "AwsCognitoBasic") || KnowledgeConvert.EqualsIgnoreCase(customType, "AwsCognitoSrp")) {
        // Cognito only caches keys on the connection; they reach the item through the _accesskey
        // block at the end of this method.
        ExecuteSpnego(conn);
      } else {
        // For static keys, an explicit AccessKey wins, then the connection's user. With neither,
        // the connection fails. SecretKey falls back to password in the same way.
        if (String.IsNullOrEmpty(outparams.GetAttr("AccessKey")) && !String.IsNullOrEmpty(conn.GetProperty("user"))) {
          outparams.SetAttr("AccessKey", conn.GetProperty("user"));
        } else if (String.IsNullOrEmpty(outparams.GetAttr("AccessKey"))) {
          throw CommonException.Create("Connection Exception", "An Access Key must be specified.");
        }
        if (String.IsNullOrEmpty(outparams.GetAttr("SecretKey")) && !String.IsNullOrEmpty(conn.GetProperty("password"))) {
          outparams.SetAttr("SecretKey", conn.GetProperty("password"));
        } else if (String.IsNullOrEmpty(outparams.GetAttr("SecretKey"))) {
          throw CommonException.Create("Connection Exception", "A Secret Key must be specified.");
        }
        // A security token marks the keys as temporary. Without one, the MFA serial, MFA token and
        // duration are passed on instead, for a session to be requested.
        if (!String.IsNullOrEmpty(GetProperty(conn, credentials, "SecurityToken"))) {
          outparams.SetAttr("SecurityToken", GetProperty(conn, credentials, "SecurityToken"));
          outparams.SetAttr("TemporaryCredentials", "true");
        } else if (!String.IsNullOrEmpty(conn.GetProperty("AwsSessionToken"))) {
          outparams.SetAttr("SecurityToken", GetProperty(conn, credentials, "AwsSessionToken"));
          outparams.SetAttr("TemporaryCredentials", "true");
        } else {
          // The item name is MfaSerial, not MfaSerialNumber.
          if (!String.IsNullOrEmpty(GetProperty(conn, credentials, "MfaSerialNumber"))) {
            outparams.SetAttr("MfaSerial", GetProperty(conn, credentials, "MfaSerialNumber"));
          }
          if (!String.IsNullOrEmpty(GetProperty(conn, credentials, "MfaToken"))) {
            outparams.SetAttr("MfaToken", GetProperty(conn, credentials, "MfaToken"));
          }
          if (!String.IsNullOrEmpty(GetProperty(conn, credentials, "TemporaryTokenDuration"))) {
            outparams.SetAttr("Duration", GetProperty(conn, credentials, "TemporaryTokenDuration"));
          }
        }
      }
      if (!String.IsNullOrEmpty(conn.GetProperty("ServerSideEncryption"))) {
        outparams.SetAttr("ServerSideEncryption", conn.GetProperty("ServerSideEncryption"));
      }
      if (!String.IsNullOrEmpty(conn.GetProperty("_role_session_name"))) {
        outparams.SetAttr("_role_session_name", conn.GetProperty("_role_session_name"));
      }
      // Cached temporary keys from any branch overwrite the item's keys unless
      // UseOriginalCredentials is true. Each key is applied only when it is non-empty, so a
      // partial cache replaces only part of the keys.
      if (!useOriginalCredentials) {
        if (!String.IsNullOrEmpty(conn.GetProperty("_accesskey"))) {
          outparams.SetAttr("AccessKey", conn.GetProperty("_accesskey"));
        }
        if (!String.IsNullOrEmpty(conn.GetProperty("_secretkey"))) {
          outparams.SetAttr("SecretKey", conn.GetProperty("_secretkey"));
        }
        if (!String.IsNullOrEmpty(conn.GetProperty("_sessiontoken"))) {
          outparams.SetAttr("SecurityToken", conn.GetProperty("_sessiontoken"));
        }
      }
    }

    /// <summary>
    /// Uses the AWSCredentialsFile path if set. Otherwise it derives a default path, but only when
    /// the auth scheme is AWSCredentialsFile. It returns the profile named by
    /// AWSCredentialsFileProfile, or default, and returns null when no path results.
    /// </summary>
    public static Profile.Credentials GetCredentials(RSBConnection conn) {
      String sessionFile = conn.GetProperty("AWSCredentialsFile");
      String authScheme = (conn.GetProperty(AmazonAdoConstants.CONNPROP_AUTHSCHEME) == null) ? "" : conn.GetProperty(AmazonAdoConstants.CONNPROP_AUTHSCHEME);
      if (String.IsNullOrEmpty(sessionFile) && KnowledgeConvert.EqualsIgnoreCase(authScheme, "AWSCredentialsFile")) {
        sessionFile = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
        // If Windows version is after Vitsa, AppData/Roaming folder is deeper than other versions.
        // Usually, Default user directory in Windows is like C:/Users/(user name)/AppData/Roaming.
        if (Environment.OSVersion.Version.Major >= 6) {
          sessionFile = Directory.GetParent(sessionFile).ToString();
        }
        // Credential profile file location in Windows default is C:/Users/(user name)/.aws/credentials
        if (!String.IsNullOrEmpty(sessionFile)) {
          // Reuses the separator style already in the path: any forward slash leads to
          // .aws/credentials, otherwise .aws\credentials is appended.
          if (sessionFile.IndexOf("/") > -1) {
            sessionFile += ((sessionFile.EndsWith("/")) ? "" : "/") + ".aws/credentials";
          } else {
            sessionFile += ((sessionFile.EndsWith("\\")) ? "" : "\\") + ".aws\\credentials";
          }
        }
      }
      if (!String.IsNullOrEmpty(sessionFile)) {
        String profile = KnowledgeConvert.FirstNonEmpty(conn.GetProperty("AWSCredentialsFileProfile"), "default");
        Profile profiles = new Profile(sessionFile);
        if (profiles.ProfileDict().ContainsKey(profile)) {
          return profiles.ProfileDict().Get(profile);
        } else {
          // A configured file without the profile is an error; the code does not fall back to
          // connection properties.
          throw new RSBException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profile + "].");
        }
      }
      return null;
    }

    /// <summary>
    /// A profile value that is not null, even an empty one, takes precedence over the connection
    /// property.
    /// </summary>
    private static string GetProperty(RSBConnection conn, Profile.Credentials credentials, string connectionprop) {
      if (credentials != null && (credentials.GetData(connectionprop) != null)) {
        return credentials.GetData(connectionprop);
      } else {
        return conn.GetProperty(connectionprop);
      }
    }

    /// <summary>
    /// Same precedence as GetProperty. A profile value is parsed as a boolean, with defaultValue
    /// used if parsing does not yield one.
    /// </summary>
    private static bool UseProperty(RSBConnection conn, Profile.Credentials credentials, string connectionprop, bool defaultValue) {
      if ((credentials != null) && (credentials.GetData(connectionprop) != null)) {
        return KnowledgeConvert.ToBoolean(credentials.GetData(connectionprop), defaultValue);
      } else {
        return conn.UseConnectionProperty(connectionprop, defaultValue);
      }
    }

    private static void OptCopy(RSBConnection conn, Profile.Credentials credentials, RSBItem outParams, String connectionprop) {
      OptCopy(conn, credentials, outParams, connectionprop, connectionprop);
    }

    //Loads credential data into the output item if it is not null or empty. (checks the credentials first)
    private static void OptCopy(RSBConnection conn, Profile.Credentials credentials, RSBItem outParams, String connectionprop, String rsbkey) {
      // Unlike GetProperty, an empty profile value falls through to the connection. When both
      // values are empty, nothing is written, so an existing attribute survives.
      if (credentials != null && !String.IsNullOrEmpty(credentials.GetData(connectionprop))) {
        outParams.SetAttr(rsbkey, credentials.GetData(connectionprop));
      } else {
        if (!(String.IsNullOrEmpty(conn.GetProperty(connectionprop)))) {
          outParams.SetAttr(rsbkey, conn.GetProperty(connectionprop));
        }
      }
    }

    /// <summary>
    /// Double-checked refresh. The unlocked check skips the lock while the cache is fresh, and the
    /// locked check stops a second waiting thread from fetching again.
    /// </summary>
    private static void GetEc2Credentials(RSBConnection conn, RSBItem outParams) {
      if (CheckExpirationSaml(conn)) {
        lock (syncObj) {
          if (CheckExpirationSaml(conn)) {
            // Keep-alive is forced off for the metadata request, and the caller's value is
            // restored afterwards. An originally empty value is left as false.
            string usehttpkeepalive = outParams.GetAttr("usehttpkeepalive");
            outParams.SetAttr("usehttpkeepalive", "false");
            EvdeFen.AmazonADO.AwsEc2MetadataClientV2 client = new EvdeFen.AmazonADO.AwsEc2MetadataClientV2(conn);
            client.FetchCredentials(outParams);
            if (!String.IsNullOrEmpty(usehttpkeepalive)) {
              outParams.SetAttr("usehttpkeepalive", usehttpkeepalive);
            }
            // Only a non-empty session token counts as success; then all four values, including
            // the expiry, are cached on the connection.
            if (!String.IsNullOrEmpty(client.SecurityToken)) {
              conn.AddConnectionProperty("_accesskey", client.AccessKey);
              conn.AddConnectionProperty("_secretkey", client.SecretKey);
              conn.AddConnectionProperty("_sessiontoken", client.SecurityToken);
              conn.AddConnectionProperty("_expires", client.Expiration);
            } else {
              throw CommonException.Create("500", CommonException.Create("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
            }
          }
        }
      }
      // Runs whether or not a refresh happened, so the item always receives the currently cached
      // keys.
      outParams.SetAttr("AccessKey", conn.GetProperty("_accesskey"));
      outParams.SetAttr("SecretKey", conn.GetProperty("_secretkey"));
      outParams.SetAttr("SecurityToken", conn.GetProperty("_sessiontoken"));
    }

    /// <summary>
    /// Returns false for the root-key, Okta or ADFS names and for any readable account type other
    /// than Federate. Returns true when both an MFA serial and an MFA token are set, or when a role
    /// ARN is found in the profile or the connection.
    /// </summary>
    public static bool UseSaml(RSBConnection conn) {
      string account = KnowledgeConvert.FirstNonEmpty(conn.GetProperty(""), "").ToLower();
      if ("awsrootkeys".Equals(account) || "awsokta".Equals(account) || "awsadfs".Equals(account)) {
        return false;
      }
      try {
        var accountType = AmazonAdoAccount.GetAccountType(conn);
        if (accountType != AmazonAdoEnumsV2.AWSAccountType.Federate) {
          return false;
        }
      } catch (RSBException) {
        // proceed if any issues reading accountType from JSON response or conn params
      }
      if (!String.IsNullOrEmpty(conn.GetProperty("MfaSerialNumber")) && !String.IsNullOrEmpty(conn.GetProperty("MfaToken"))) {
        return true;
      }
      // A missing profile or a credentials-file error is ignored here, and the connection's
      // AWSRoleARN or RoleARN is checked instead.
      try {
        Profile.Credentials credentials = AmazonAdoUtilsV2.GetCredentials(conn);
        if (credentials != null && !String.IsNullOrEmpty(credentials.GetData("RoleARN"))) {
          return true;
        }
      } catch (RSBException) {
      }
      return (!String.IsNullOrEmpty(KnowledgeConvert.FirstNonEmpty(conn.GetProperty("AWSRoleARN"), conn.GetProperty("RoleARN"))));
    }

    /// <summary>
    /// Works on a copy of outParams, so the STS attributes added below stay out of the caller's
    /// item. The returned keys are cached on the connection and also pushed as one output row.
    /// </summary>
    public static void GetMfaMemberCredentials(RSBContext ctx, RSBConnection conn, RSBItem outParams) {
      RSBItem ritem = ctx.CreateItem();
      KnowledgeConvert.CopyAttrs(outParams, ritem, false);

      // Item values beat connection values. Within each source, RoleARN beats AWSRoleARN.
      string roleArn = KnowledgeConvert.FirstNonEmpty(ritem.GetAttr("RoleARN"), ritem.GetAttr("AWSRoleARN"));
      //maintain role arn precedence
      string cRoleARN = KnowledgeConvert.FirstNonEmpty(conn.GetProperty("RoleARN"), conn.GetProperty("AWSRoleARN"));
      string roleArnToUse = KnowledgeConvert.FirstNonEmpty(roleArn, cRoleARN);
      ritem.SetAttr("RoleArn", roleArnToUse);
      ritem.SetAttr("TemporaryCredentials", "true");
      ritem.SetAttr("encodingsensitiveattributes", "true");
      ritem.SetAttr("sensitiveresponseattributes", "AccessKeyId,SecretAccessKey,SessionToken");
      RSBOperation op = new OP_GETMEMBERSTSCREDENTIALSV2();
      // A known role ARN selects the ABAC member operation; without one, the plain member
      // operation runs.
      if (!String.IsNullOrEmpty(roleArnToUse)) {
        op = new OP_GETMEMBERSTSCREDENTIALSABACV2();
      }

      RSBItem[] resp = ctx.GetFeed(op, ritem);
      // Only the first returned row is used. An empty result is an error that names the role.
      if (resp.Length > 0) {
        string accessKey = resp[0].GetAttr("accesskeyid");
        string secretKey = resp[0].GetAttr("secretaccesskey");
        string sessionToken = resp[0].GetAttr("sessiontoken");
        string expiration = resp[0].GetAttr("expiration");
        conn.AddConnectionProperty("_accesskey", accessKey);
        conn.AddConnectionProperty("_secretkey", secretKey);
        conn.AddConnectionProperty("_sessiontoken", sessionToken);
        conn.AddConnectionProperty("_expires", expiration);
        // credentialsexpiresin is the expiry minus the current time in GetTime units, so an expiry
        // of 3600000 against a current time of 3000000 gives 600000. It is set only when an
        // expiration came back.
        if (!String.IsNullOrEmpty(expiration)) {          
            long expireStamp = KnowledgeDate.Parse(expiration, "").GetTime();
            long currentStamp = KnowledgeDate.Now().GetTime();
            ctx.GetOutputItem().SetAttr("credentialsexpiresin", (expireStamp - currentStamp).ToString());
        }
        // Packs the four values under the same names as the connection cache, separated by
        // semicolons, so the string mirrors the cached properties.
        ctx.GetOutputItem().SetAttr("credentialstoken", String.Format("_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}", accessKey, secretKey, sessionToken, expiration));
        ctx.PushItem();
      } else {
        throw CommonException.Create("500", CommonException.Create("Unable to retrieve temporary credentials with Role: [{0}]."), roleArnToUse);
      }
    }

    /// <summary>
    /// When the cache is missing or near expiry, gets an assertion from the identity provider for
    /// the account type. It fills RoleARN and PrincipalARN from the assertion if either is empty,
    /// exchanges the assertion through STS or Lake Formation, and caches the result. The item
    /// receives the cached keys in every case.
    /// </summary>
    private static void UseSaml(RSBConnection conn, RSBItem outParams) {
      if (CheckExpirationSaml(conn)) {
        AmazonAdoAccount.LoadSamlProps(conn, outParams);
        AmazonAdoEnumsV2.AWSAccountType accountType = AmazonAdoAccount.GetAccountType(conn);
        string assertion = null;
        if (accountType == AmazonAdoEnumsV2.AWSAccountType.AwsOkta) {
          assertion = (new AwsOktaClientV2(conn).GetAssertion(null));
        } else if (accountType == AmazonAdoEnumsV2.AWSAccountType.AwsAdfs) {
          assertion = (new AwsAdfsClientV2(conn, "urn:amazon:webservices").GetAssertion(null));
        } else if (accountType == AmazonAdoEnumsV2.AWSAccountType.GenericSAML) {
          // For GenericSAML the OAuth call writes its token into outParams, and Token, or else
          // OAuthAccessToken, is used as the assertion.
          AmazonAdoOAuth.GetToken(conn, outParams, null, null);
          assertion = KnowledgeConvert.FirstNonEmpty(outParams.GetAttr("Token"), outParams.GetAttr("OAuthAccessToken"));
        } else if (accountType == AmazonAdoEnumsV2.AWSAccountType.Jwt) {
          assertion = (new AwsJwtClientV2(conn, conn.GetProperty("SSOExchangeUrl")).GetAssertion(null));
        }
        if (!String.IsNullOrEmpty(assertion)) {
          outParams.SetAttr("SamlAssertion", assertion);
          // If either ARN is missing, both are taken from the decoded assertion. Any pair count
          // other than one throws.
          if (String.IsNullOrEmpty(outParams.GetAttr("RoleARN")) ||
              String.IsNullOrEmpty(outParams.GetAttr("PrincipalARN"))) {
            if (conn.GetLogger() != null) {
              conn.GetLogger().Log(5, LogCategories.Info, "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.");  
            }
            string samlResponse = KnowledgeConvert.DecodeBase64(assertion); 
            ArrayList arns = ExtractArnsFromSamlResponse(samlResponse);
            if (arns.Count == 1)
			{
			  // Each pair arrives ordered with the role first and the provider second.
			  outParams.SetAttr("RoleARN", ((string[])arns[0])[0]);
			  outParams.SetAttr("PrincipalARN", ((string[])arns[0])[1]);
			}
			else {
            if (conn.GetLogger() != null) {
              conn.GetLogger().Log(5, LogCategories.Info, "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");  
            }
			  throw new RSBException("AmazonAdoUtilsV2","Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
			}
          }
          
          // Select the appropriate STS Client
          AmazonAdoRecord sts;
          // UseLakeFormation picks the client. Both clients expose the same four credential fields
          // used below.
          if (conn.UseConnectionProperty("UseLakeFormation", defaultValue: false)) {
            sts = new AmazonAdoRecordLakeFormation();
          }else{
            sts = new AmazonAdoRecordSTS();
          }

          // Retrieve credentials
          sts.AssumeRoleWithSAML(conn, outParams);
          if (!String.IsNullOrEmpty(sts.SessionToken)) {
            conn.AddConnectionProperty("_accesskey", sts.AccessKeyId);
            conn.AddConnectionProperty("_secretkey", sts.SecretAccessKey);
            conn.AddConnectionProperty("_sessiontoken", sts.SessionToken);
            conn.AddConnectionProperty("_expires", sts.Expiration);
          } else {
            throw CommonException.Create("500", CommonException.Create("Unable to retrieve temporary credentials with Role: [{0}]."), outParams.GetAttr("RoleARN"));
          }
        } else {
          throw CommonException.Create("500", CommonException.Create("Unable to retrieve the SAML response from the {0} identity provider."), AmazonAdoAccount.GetAccountTypeName(accountType));
        }
      }
      outParams.SetAttr("AccessKey", conn.GetProperty("_accesskey"));
      outParams.SetAttr("SecretKey", conn.GetProperty("_secretkey"));
      outParams.SetAttr("SecurityToken", conn.GetProperty("_sessiontoken"));
    }

    /// <summary>
    /// GetEc2Credentials calls this as well, so EC2 expirations are parsed with this same format.
    /// </summary>
    public static bool CheckExpirationSaml(RSBConnection conn) {
      return CheckExpiration(conn, "yyyy-MM-dd'T'HH:mm:ssZ"); //Saml STS expiration dates are in this format.
    }

    /// <summary>
    /// True means a refresh is needed: there is no cached expiry, or fewer than 120 GetTime units
    /// remain before it, which includes values already past. The Cognito path passes the UNIX
    /// format instead.
    /// </summary>
    private static bool CheckExpiration(RSBConnection conn, string format) {
      if (String.IsNullOrEmpty(conn.GetProperty("_expires"))) {
        return true;
      }
      KnowledgeDate expires = KnowledgeDate.Parse(conn.GetProperty("_expires"), format);
      KnowledgeDate now = KnowledgeDate.Now();
      return expires.GetTime() - now.GetTime() < 120L;
    }
    
    /// <summary>
    /// Finds the response root under either the samlp or saml2p prefix. It then locates the first
    /// AttributeStatement child whose Name is the AWS Role attribute and turns each of its values
    /// into a pair of role ARN and provider ARN.
    /// </summary>
    private static ArrayList ExtractArnsFromSamlResponse(String xmlResoponse) {
      ArrayList attrs = new ArrayList();
      QueryNode node = new QueryNode(null);
      node.SetSource(xmlResoponse);
      string[] basePaths = new string[]{"/samlp:Response", "/saml2p:Response"};
      string basePath = null;
      foreach (string path in basePaths) {
        if (node.TryXPath(path)) {
          basePath = path;
          break;
        }
      }

      if (String.IsNullOrEmpty(basePath)) {
        throw new RSBException("AmazonAdoUtilsV2", "Getting Arn is failed. The XPath is not found.");
      }

      //Select nodes that are children of an "Attribute" NODE from the AttributeStatement 
      //Format: <Attribute name_attr="::"><AttributeValue>::</AttributeValue></Attribute>
      node.XPath(basePath + "/Assertion/AttributeStatement");
      int attrCount= node.NodeCount();
      bool foundArn = false;
      int x;
      for (x = 0; x < attrCount; x++) {
        // XPath positions start at 1, hence x + 1.
        node.XPath(basePath + "/Assertion" + "/AttributeStatement/[" + (x + 1) + "]");
        int resultCount = node.AttrCount();
        for (int y = 0; y < resultCount; y++) {
          if (KnowledgeConvert.EqualsIgnoreCase("Name", node.NodeName(y)) && 
              KnowledgeConvert.EqualsIgnoreCase("https://aws.amazon.com/SAML/Attributes/Role", node.AttrValue(y))) {
            foundArn = true;
            break;
          }
        }
        
        if (foundArn) {
          break;
        }
      }
      
      if (!foundArn) {
        throw new RSBException("AmazonAdoUtilsV2","Getting Arn failed. The Arn Attribute was not found.");
      }
      
      // x still holds the matching attribute's index, because both loops break as soon as it is
      // found.
      node.XPath(basePath + "/Assertion/AttributeStatement/[" + (x + 1) + "]");
      int valueCount = node.NodeCount();
      //Get Arn and PrincipalArn (multiple or single Arn/Principal pairs will be returned).
      for (int y = 0; y < valueCount; y++) {
        node.XPath(basePath + "/Assertion" + "/AttributeStatement/[" + (x + 1) + "]/[" +(y + 1) + "]");
        String arns = node.GetNode();
        string[] arnPair = KnowledgeConvert.Split(arns, ",");
        // Each value must split into exactly two comma-separated parts, otherwise the whole
        // extraction fails.
        if (arnPair == null || arnPair.Length != 2) {
          throw new RSBException("AmazonAdoUtilsV2","Getting Arn failed. The Arn format is incorrect. arns:" + arns);
        }
        
        //arns can come in either role-provider order
        string[] orderedArnPair = null; 
        // A value of provider then role is swapped into role then provider. A pair that matches
        // neither order is skipped without error.
        if (arnPair[0].Contains(":role") && arnPair[1].Contains(":saml-provider")) {
          orderedArnPair = arnPair;
        } else if (arnPair[1].Contains(":role") && arnPair[0].Contains(":saml-provider")) {
          //reverse the pair so it's role-provider
          orderedArnPair = new string[]{arnPair[1], arnPair[0]};
        } 
        
        if (orderedArnPair != null) {
          attrs.Add(orderedArnPair);
        }
      }
      
      return attrs;
    }
    
    /// <summary>
    /// Same double-checked locking as the EC2 path, but with UNIX-format expiry. Keys are only
    /// cached on the connection, and LoadConnectionPropsAws copies them into the item afterwards.
    /// </summary>
    private static void ExecuteSpnego(RSBConnection conn) {
      if (CheckExpiration(conn, "UNIX")) {
        lock (syncObj) {
          if (CheckExpiration(conn, "UNIX")) {
            AmazonAdoSpnegowithAwsCognito_Unix cognitoMethod = new AmazonAdoSpnegowithAwsCognito_Unix(conn);
            cognitoMethod.TryExecuteSpnegowithAwsCognito();
            if (!String.IsNullOrEmpty(cognitoMethod.Token)) {
              conn.AddConnectionProperty("_accesskey", cognitoMethod.AccessKey);
              conn.AddConnectionProperty("_secretkey", cognitoMethod.SecretKey);
              conn.AddConnectionProperty("_sessiontoken", cognitoMethod.Token);
              conn.AddConnectionProperty("_expires", cognitoMethod.Expiration);
            } else {
              throw CommonException.Create("500", CommonException.Create("Unable to retrieve the temporary AWS credentials from AWS Cognito."));
            }
          }
        }
      }
    }
  }
}

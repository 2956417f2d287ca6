/*
 * Fills an outgoing request with AWS identity settings taken from connection properties and, when
 * one is found, a profile in a shared credentials file. It then takes one of three routes to keys:
 * instance-role credentials fetched by o, federated SSO credentials fetched by
 * updateFederatedCredentials, or keys given directly. Fetched temporary credentials are cached
 * back into the properties under _accesskey, _secretkey, _sessiontoken and _expires.
 * isEC2CredentialsExpired reads _expires to decide whether a fetch runs again. Unless
 * UseOriginalCredentials is set, g ends by copying the cached values over the keys it set earlier.
 */
using System;
using System.Threading;
using System.IO;
using rxo200P;

namespace rxo200P
{
  /// <summary>
  /// Helper class to create REST service request.
  /// </summary>
  internal class WPd
  {
    /// <summary>
    /// Despite the name, each of these is copied onto the request under the same name by
    /// addToRequest. A profile value takes precedence over a property value.
    /// </summary>
    private static String[] ignoredProperties = {
      "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId",
      "PageSize", "Timeout", "Location", "hidingrequest", "hidingreponse"
    };

    /// <summary>
    /// Each name is first read from properties with an "AWS" prefix, so AWSAccessKey is tried
    /// before AccessKey.
    /// </summary>
    private static String[] identityProperties = {
      "AccessKey", "SecretKey",
      "Region", "RoleARN",
      "PrincipalARN", "UseVirtualHosting"
    };

    /// <summary>
    /// Shared by every call to o, so only one thread at a time refreshes the cached instance-role
    /// credentials.
    /// </summary>
    internal static Object syncRoot = new Object();

    /// <summary>
    /// Setup integration request with properties available.
    /// </summary>
    /// <param name="httpService">Service used to fetch credentials</param>
    /// <param name="request">Integration request</param>
    /// <param name="props">Properties</param>
    public static void g(iVj httpService, iBq request, Bg props)
    {
      Boolean hasProfile;
      WqL.JU profileConfig = null;

      String credFile = props.yD("AWSCredentialsFile");
      // A path is derived only when no AWSCredentialsFile property is given and the value under
      // RPB._B matches "AWSCredentialsFile" through LF.CY.
      if (LF.Sk(credFile) && LF.CY(props.yD(RPB._B), "AWSCredentialsFile"))
      {
        credFile = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
        if (Environment.OSVersion.Version.Major >= 6)
        {
          credFile = Directory.GetParent(credFile).ToString();
        }
        if (!LF.Sk(credFile))
        {
          // The separator style follows whether the path contains a forward slash. A separator is
          // appended only when the path does not already end with one.
          if (credFile.IndexOf("/") > -1)
          {
            credFile = credFile + (credFile.EndsWith("/") ? "" : "/") + ".aws/credentials";
          } 
          else
          {
            credFile = credFile + (credFile.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
          }
        }
      }
      if (!LF.Sk(credFile))
      {
        // The profile name comes from AWSCredentialsFileProfile, with "default" given to LF.Cp as
        // the alternative. A profile absent from the file stops setup with an HB exception instead
        // of falling back to properties.
        String profile = LF.Cp(props.yD("AWSCredentialsFileProfile"), "default");
        WqL credFileObj = new WqL(credFile);
        hasProfile = credFileObj.r().ContainsKey(profile);
        if (hasProfile)
        {
          profileConfig = credFileObj.r().F(profile);
        }
        else
        {
          throw new HB("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profile + "].");
        }
      }
      // Preset the required params from the properties.
      foreach(String property in identityProperties)
      {
        // profileConfig is null here, so the AWS-prefixed name is read only from properties. The
        // unprefixed name, with the profile taking precedence, is consulted only when LF.Sk holds
        // for what the request now has under that name.
        setRequestValue(props, null, request, "AWS" + property, property);
        if (LF.Sk(request.bP(property)))
        {
          setRequestValue(props, profileConfig, request, property, property);
        }
      }
      // When AWSRegion matches NORTHERNVIRGINIA and a plain Region property is also set, Region
      // replaces the value copied from AWSRegion.
      if (!LF.Sk(props.yD("AWSRegion")) && LF.CY(props.yD("AWSRegion"), "NORTHERNVIRGINIA") && !LF.Sk(props.yD("Region")))
      {
        request.PN("Region", props.yD("Region"));
      }

      // Read from Properties and add additional params to the request.
      foreach (String header in ignoredProperties)
      {
        addToRequest(props, profileConfig, request, header);
      }

      LF.e(request, new String[0], new String[0], new String[] { "/json/__type" }, new String[] { "ExpiredTokenException" }, "CONTAINS");

      // Read after the copies above, so it may come from properties or the profile. It governs
      // both the instance-role branch and the final override at the end of g.
      Boolean useOriginalCredentials = LF.Cf(request.bP("UseOriginalCredentials"), false);
      // Instance-role mode is chosen by the value under RPB._B or by UseEC2Roles, and it takes
      // priority over SSO and explicit keys.
      if (LF.CY(props.yD(RPB._B), "AwsEC2Roles") || getValue(props, profileConfig, "UseEC2Roles", false))
      {
        // Set the credentials to use EC2 Instance Properties
        if (useOriginalCredentials || LF.Sk(props.yD("_sessiontoken")))
        {
          request.PN("Ec2Credentials", "true");
          o(httpService, props, request);
        }
      }
      else if (!LF.Sk(getValue(props, profileConfig, "SSOProperties")))
      {
        if (LF.Sk(request.bP("RoleARN")))
        {
          throw WPZ.n("", "Please enter RoleArn in order to complete the SSO login.");
        }
        if (LF.Sk(request.bP("PrincipalARN")))
        {
          throw WPZ.n("", "Please enter PrincipalArn in order to complete the SSO login.");
        }
        if (!LF.Sk(getValue(props, profileConfig, "TemporaryTokenDuration")))
        {
          request.PN("Duration", getValue(props, profileConfig, "TemporaryTokenDuration"));
        }
        // The role is also copied under the differently cased name RoleArn.
        request.PN("RoleArn", request.bP("RoleARN"));
        request.PN("TemporaryCredentials", "true");
        updateFederatedCredentials(httpService, props, request);
      }
      else
      {
        // Creds are available.
        if (LF.Sk(request.bP("AccessKey")) && !LF.Sk(props.yD("user")))
        {
          request.PN("AccessKey", props.yD("user"));
        }
        else if (LF.Sk(request.bP("AccessKey")))
        {
          throw WPZ.n("Connection Exception", "An Access Key must be specified.");
        }
        if(LF.Sk(request.bP("SecretKey")) && !LF.Sk(props.yD("password")))
        {
          request.PN("SecretKey", props.yD("password"));
        }
        else if (LF.Sk(request.bP("SecretKey")))
        {
          throw WPZ.n("Connection Exception", "A Secret Key must be specified.");
        }

        // A session token is taken from SecurityToken (profile first), or else from
        // AwsSessionToken. MFA and duration settings are passed only when neither exists.
        if (!LF.Sk(getValue(props, profileConfig, "SecurityToken")))
        {
          request.PN("SecurityToken", getValue(props, profileConfig, "SecurityToken"));
          request.PN("TemporaryCredentials", "true");
        }
        else if (!LF.Sk(props.yD("AwsSessionToken")))
        {
          request.PN("SecurityToken", props.yD("AwsSessionToken"));
          request.PN("TemporaryCredentials", "true");
        }
        else
        {
          if (!LF.Sk(getValue(props, profileConfig, "MfaSerialNumber")))
          {
            request.PN("MfaSerial", getValue(props, profileConfig, "MfaSerialNumber"));
          }

          if (!LF.Sk(getValue(props, profileConfig, "MfaToken")))
          {
            request.PN("MfaToken", getValue(props, profileConfig, "MfaToken"));
          }

          if (!LF.Sk(getValue(props, profileConfig, "TemporaryTokenDuration")))
          {
            request.PN("Duration", getValue(props, profileConfig, "TemporaryTokenDuration"));
          }
        }
      }

      if (!LF.Sk(props.yD("_role_session_name")))
      {
        request.PN("_role_session_name", props.yD("_role_session_name"));
      }

      // Cached temporary credentials overwrite the keys set above unless UseOriginalCredentials is
      // true. For example, a cached _sessiontoken replaces a SecurityToken read from the profile.
      if (!useOriginalCredentials)
      {
        if (!LF.Sk(props.yD("_accesskey")))
        {
          request.PN("AccessKey", props.yD("_accesskey"));
        }
        if (!LF.Sk(props.yD("_secretkey")))
        {
          request.PN("SecretKey", props.yD("_secretkey"));
        }
        if (!LF.Sk(props.yD("_sessiontoken")))
        {
          request.PN("SecurityToken", props.yD("_sessiontoken"));
        }
      }
    }

    /// <summary>
    /// Returns the profile entry whenever it is non-null and falls back to properties otherwise.
    /// setRequestValue instead tests the profile value with LF.Sk.
    /// </summary>
    private static String getValue(Bg props, WqL.JU profileConfig, String key)
    {
      String retVal;

      if (profileConfig != null && profileConfig.r(key) != null)
      {
        retVal = profileConfig.r(key);
      }
      else
      {
        retVal = props.yD(key);
      }

      return retVal;
    }

    private static Boolean getValue(Bg props, WqL.JU profileConfig, String key, Boolean defaultVal)
    {
      Boolean retVal;

      if (profileConfig != null && profileConfig.r(key) != null)
      {
        retVal = LF.Cf(profileConfig.r(key), defaultVal);
      }
      else
      {
        retVal = props.HS(key, defaultVal);
      }

      return retVal;
    }

    private static void addToRequest(yP callContext, WqL.JU profileConfig, iBq request, String headerName)
    {
      setRequestValue(callContext, profileConfig, request, headerName, headerName);
    }

    /// <summary>
    /// Writes nothing when neither source has a value, leaving any existing request value
    /// untouched.
    /// </summary>
    private static void setRequestValue(yP callContext, WqL.JU profileConfig, iBq request, String configName, String requestName)
    {
      bool hasProfileVal = (profileConfig != null && !LF.Sk(profileConfig.r(configName)));
      bool hasCallContextVal = !LF.Sk(callContext.yD(configName));

      if (hasProfileVal)
      {
        request.PN(requestName, profileConfig.r(configName));
      }
      else if (hasCallContextVal)
      {
        request.PN(requestName, callContext.yD(configName));
      }
    }

    public static void o(iVj httpService, Bg props, iBq request)
    {
      // The expiry test runs once outside the lock and again inside it. A thread that waited on
      // the lock therefore skips the fetch when another thread has just refreshed.
      if (isEC2CredentialsExpired(props))
      {
        Monitor.Enter(syncRoot);
        try
        {
          if (isEC2CredentialsExpired(props))
          {
            // Check the expiration to make sure another thread didn't just update the creds
            String useProxy = request.bP("");
            request.PN("usehttpkeepalive", "false");
            iBq[] results = httpService.RS(new Wqi(), request);
            if (!LF.Sk(useProxy))
            {
              request.PN("", useProxy);
            }
            // The fetch counts only if results[0] has a Token. Its accesskeyid, secretaccesskey,
            // token and expiration values become the cached properties.
            if (results.Length > 0 && !LF.Sk(results[0].bP("Token")))
            {
              props.Hu("_accesskey", results[0].bP("accesskeyid"));
              props.Hu("_secretkey", results[0].bP("secretaccesskey"));
              props.Hu("_sessiontoken", results[0].bP("token"));
              props.Hu("_expires", results[0].bP("expiration"));
            }
            else
            {
              throw WPZ.n("500", WPZ.V("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
            }
          }
        }
        finally
        {
          Monitor.Exit(syncRoot);
        }
      }
      // Runs whether or not a refresh happened, so a still-valid cache is applied without an HTTP
      // call.
      request.PN("AccessKey", props.yD("_accesskey"));
      request.PN("SecretKey", props.yD("_secretkey"));
      request.PN("SecurityToken", props.yD("_sessiontoken"));
    }

    private static void updateFederatedCredentials(iVj httpService, Bg props, iBq request)
    {
      if (isEC2CredentialsExpired(props))
      {
        WOT.V(props, request);
        WOV identityProvider = WOT.e(props, request);
        String samlResponse = null;

        // Okta, Ping and ADFS fetch the SAML response over httpService, while AAD takes Token or
        // OAuthAccessToken through LF.Cp. Any other provider leaves samlResponse null, which leads
        // to the exception below.
        if (identityProvider == WOV.OKTA)
        {
          WOj oktaIdp = new WOj(request.bP("IdpSystemUserName"), request.bP("IdpSystemPassword"), request.bP("OktaDomain"), request.bP("OktaAppEmbedLink"), request.bP("OktaApiToken"));
          oktaIdp.h(request);
          samlResponse = oktaIdp.NC(httpService);
        }
        else if (identityProvider == WOV.PING)
        {
          WOL pingIdProvider = new WOL(request.bP("IdpSystemUserName"), request.bP("IdpSystemPassword"), request.bP("IdpUrl"), "urn:amazon:webservices");
          pingIdProvider.t(request);
          samlResponse = pingIdProvider.NC(httpService);
        }
        else if (identityProvider == WOV.AAD)
        {
          samlResponse = LF.Cp(request.bP("Token"), request.bP("OAuthAccessToken"));
        }
        else if (identityProvider == WOV.ADFS)
        {
          WOs adfsIdProvider = new WOs(request.bP("IdpUrl"), request.bP("adfsrelyingpartyname"), request);
          samlResponse = adfsIdProvider.NC(httpService);
        }

        if (!LF.Sk(samlResponse))
        {
          // The session token is read from sessiontoken here, whereas o reads token.
          request.PN(RPB.uJ, samlResponse);
          iBq[] results = httpService.RS(new Wqe(), request);
          if (results.Length > 0)
          {
            props.Hu("_accesskey", results[0].bP("accesskeyid"));
            props.Hu("_secretkey", results[0].bP("secretaccesskey"));
            props.Hu("_sessiontoken", results[0].bP("sessiontoken"));
            props.Hu("_expires", results[0].bP("expiration"));
          }
          else
          {
            throw WPZ.n("500", WPZ.V("Unable to retrieve temporary credentials with Role: [{0}]."), request.bP("RoleARN"));
          }
        }
        else
        {
          throw WPZ.n("500",
            WPZ.V("Unable to retrieve the SAML response from the {0} identity provider."),
            WOT.k(identityProvider));
        }
      }

      request.PN("AccessKey", props.yD("_accesskey"));
      request.PN("SecretKey", props.yD("_secretkey"));
      request.PN("SecurityToken", props.yD("_sessiontoken"));
    }

    /// <summary>
    /// Check if we have an cached ACCESS KEY IDs and SECRET ACCESS KEY
    /// </summary>
    /// <param name="props">Connection properties</param>
    /// <returns>True if the cached temporary credentials are expired (or if we don't have any); otherwise False</returns>
    private static Boolean isEC2CredentialsExpired(Bg props)
    {
      // A missing _expires counts as expired, so the first call always fetches.
      Boolean isExpired = false;
      if (!LF.Sk(props.yD("_expires")))
      {
        HT tokenDate = HT.Y(props.yD("_expires"), "yyyy-MM-dd'T'HH:mm:ssZ");
        HT now = HT.d();
        // The threshold is strict: an eR difference of 119 triggers a refresh, while 120 does not.
        if ((tokenDate.eR() - now.eR()) < 120)  // if there is less than 2 minutes in the credentials lifespan, refresh!
        {
          isExpired = true;
        }
      }
      else
      {
        isExpired = true;
      }

      return isExpired;
    }
  }
}

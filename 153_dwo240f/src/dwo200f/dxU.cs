/*
 * Resolves AWS credentials and region onto a request item from three sources: rsbContext values
 * read with QC, an optional AWS credentials-file profile, and temporary credentials held on
 * rsbContext under the keys _accesskey, _secretkey, _sessiontoken and _expires. r is the entry
 * point. It locates the credentials file, copies required and optional properties, and then takes
 * one of three paths: EC2 role, SSO through a SAML identity provider, or access and secret keys.
 * The EC2 and SSO paths request new temporary credentials when CredentialsExpiring returns true,
 * pass them to aH under the underscore keys, and copy them onto the item. The static cva object
 * serializes the EC2 refresh.
 */
using System;
using SysIO = System.IO;
using MelmeTro;

namespace dwo200f
{
    class dxU
    {
		/// <summary>
		/// Optional settings, each copied under its own name: the profile value wins, then the
		/// rsbContext value, and nothing is written when neither passes the Hv.xz test.
		/// </summary>
		private static String[] PropertiesToCopy = { "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId", "PageSize", "Timeout", "Location", "hidingrequest", "hidingreponse" };
		/// <summary>
		/// Each name is tried first as "AWS"+name on rsbContext, then as the bare name in the
		/// profile and on rsbContext. For example, AccessKey tries AWSAccessKey, then the profile
		/// AccessKey, then rsbContext AccessKey.
		/// </summary>
		private static String[] REQUIRED_PROPERTIES = { "AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting" };

		public static void r(RSBContext context, RSBItem rsbItem, xj rsbContext)
		{
			dxl.PQ awsProfile = null;
			String awsCredFilePath = rsbContext.QC("AWSCredentialsFile");
			// A default path is built only when no AWSCredentialsFile value passes Hv.xz and Hv.of
			// matches rsbContext.QC("") against "AWSCredentialsFile".
			if (Hv.xz(awsCredFilePath) && (Hv.of(rsbContext.QC(""), "AWSCredentialsFile"))) {
				// The path starts from the parent of ApplicationData and takes one more parent
				// step when the OS major version is 6 or higher. For example,
				// C:\Users\me\AppData\Roaming becomes C:\Users\me, and the result is
				// C:\Users\me\.aws\credentials.
				awsCredFilePath = SysIO.Directory.GetParent(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)).FullName;
				if (((System.Environment.OSVersion.Version.Major >= 6))) {
					awsCredFilePath = SysIO.Directory.GetParent(awsCredFilePath).ToString();
				}
				if (!Hv.xz(awsCredFilePath)) {
					// The separator style follows the base path: "/home/me" becomes
					// "/home/me/.aws/credentials", and a path without "/" gets backslashes.
					if ((awsCredFilePath.IndexOf("/") > -1)) {
						awsCredFilePath = String.Concat(awsCredFilePath, awsCredFilePath.EndsWith("/") ? "" : "/", ".aws/credentials");
					}
					else {
						awsCredFilePath = String.Concat(awsCredFilePath, awsCredFilePath.EndsWith("\\") ? "" : "\\", ".aws\\credentials");
					}
				}
			}

			if (!Hv.xz(awsCredFilePath)) {
				String profile = Hv.om(rsbContext.QC("AWSCredentialsFileProfile"), "default");
				dxl credFile = new dxl(awsCredFilePath);
				// The ContainsKey check makes an unknown profile name end in an RSBException that
				// names it.
				if (credFile.D().ContainsKey(profile)) {
					awsProfile = credFile.D().D(profile);
				}
				else {
					throw new RSBException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profile + "].");
				}
			}

			foreach (String property in REQUIRED_PROPERTIES)
			{
				CopyProperty(rsbContext, null, rsbItem, "AWS" + property, property);
				// The profile and bare-name fallback runs only when the AWS-prefixed copy left
				// Hv.xz true for the attribute.
				if (Hv.xz(rsbItem.GetAttr(property))) {
					CopyProperty(rsbContext, awsProfile, rsbItem, property, property);
				}
			}
			// When Hv.of matches AWSRegion against NORTHERNVIRGINIA and rsbContext has a Region,
			// that Region replaces the one the loop copied from AWSRegion.
			if ((!Hv.xz(rsbContext.QC("AWSRegion")) && Hv.of(rsbContext.QC("AWSRegion"), "NORTHERNVIRGINIA") && !Hv.xz(rsbContext.QC("Region")))) {
				rsbItem.SetAttr("Region", rsbContext.QC("Region"));
			}

			foreach (String property in PropertiesToCopy)
			{
				CopyProperty(rsbContext, awsProfile, rsbItem, property);
			}

			Hv.J(rsbItem, new String[] {}, new String[] {}, new String[] { "/json/__type" }, new String[] { "ExpiredTokenException" }, "CONTAINS");

			// useOriginalCredentials is read once and controls both the EC2 branch and the final
			// override of the item's keys.
			bool useOriginalCredentials = Hv.ol(rsbItem.GetAttr("UseOriginalCredentials"), false);

			if (Hv.of(rsbContext.QC(""), "AwsEC2Roles") || GetProfileBool(rsbContext, awsProfile, "UseEC2Roles", false)) {
				bool hasWebIdentityProperties = !Hv.xz(rsbContext.QC("_sessiontoken"));
				// J is skipped when a _sessiontoken exists and UseOriginalCredentials is off. The
				// cached token is then applied by the override at the end of the method.
				if (useOriginalCredentials || !hasWebIdentityProperties) {
					rsbItem.SetAttr("Ec2Credentials", "true");
					J(context, rsbContext, rsbItem);
				}
			}
			else if (!Hv.xz(GetProfileValue(rsbContext, awsProfile, "SSOProperties"))) {
				if (Hv.xz(rsbItem.GetAttr("RoleARN"))) {
					throw dxr.oQ("", "Please enter RoleArn in order to complete the SSO login.");
				}
				if (Hv.xz(rsbItem.GetAttr("PrincipalARN"))) {
					throw dxr.oQ("", "Please enter PrincipalArn in order to complete the SSO login.");
				}
				if (!Hv.xz(GetProfileValue(rsbContext, awsProfile, "TemporaryTokenDuration"))) {
					rsbItem.SetAttr("Duration", GetProfileValue(rsbContext, awsProfile, "TemporaryTokenDuration"));
				}
				rsbItem.SetAttr("RoleArn", rsbItem.GetAttr("RoleARN"));

				rsbItem.SetAttr("TemporaryCredentials", "true");

				GetSsoCredentials(context, rsbContext, rsbItem);
			}
			else {
				// AccessKey falls back to user and SecretKey to password. When every source is
				// empty, a Connection Exception is thrown.
				if (Hv.xz(rsbItem.GetAttr("AccessKey")) && !Hv.xz(rsbContext.QC("user"))) {
					rsbItem.SetAttr("AccessKey", rsbContext.QC("user"));
				}
				else if (Hv.xz(rsbItem.GetAttr("AccessKey"))) {
					throw dxr.oQ("Connection Exception", "An Access Key must be specified.");
				}

				if (Hv.xz(rsbItem.GetAttr("SecretKey")) && !Hv.xz(rsbContext.QC("password"))) {
					rsbItem.SetAttr("SecretKey", rsbContext.QC("password"));
				}
				else if (Hv.xz(rsbItem.GetAttr("SecretKey"))) {
					throw dxr.oQ("Connection Exception", "A Secret Key must be specified.");
				}

				// A SecurityToken, otherwise AwsSessionToken, marks the credentials as temporary.
				// Only without one are the MFA serial, MFA token and duration copied, under the
				// names MfaSerial, MfaToken and Duration.
				if (!Hv.xz(GetProfileValue(rsbContext, awsProfile, "SecurityToken"))) {
					rsbItem.SetAttr("SecurityToken", GetProfileValue(rsbContext, awsProfile, "SecurityToken"));
					rsbItem.SetAttr("TemporaryCredentials", "true");
				}
				else if (!Hv.xz(rsbContext.QC("AwsSessionToken"))) {
					rsbItem.SetAttr("SecurityToken", rsbContext.QC("AwsSessionToken"));
					rsbItem.SetAttr("TemporaryCredentials", "true");
				}
				else {
					if (!Hv.xz(GetProfileValue(rsbContext, awsProfile, "MfaSerialNumber"))) {
						rsbItem.SetAttr("MfaSerial", GetProfileValue(rsbContext, awsProfile, "MfaSerialNumber"));
					}
					if (!Hv.xz(GetProfileValue(rsbContext, awsProfile, "MfaToken"))) {
						rsbItem.SetAttr("MfaToken", GetProfileValue(rsbContext, awsProfile, "MfaToken"));
					}
					if (!Hv.xz(GetProfileValue(rsbContext, awsProfile, "TemporaryTokenDuration"))) {
						rsbItem.SetAttr("Duration", GetProfileValue(rsbContext, awsProfile, "TemporaryTokenDuration"));
					}
				}
			}

			if (!Hv.xz(rsbContext.QC("_role_session_name"))) {
				rsbItem.SetAttr("_role_session_name", rsbContext.QC("_role_session_name"));
			}

			// Unless UseOriginalCredentials is true, any cached underscore values replace the
			// item's keys on every path, including the access-key path.
			if (!useOriginalCredentials) {
				if (!Hv.xz(rsbContext.QC("_accesskey"))) {
					rsbItem.SetAttr("AccessKey", rsbContext.QC("_accesskey"));
				}
				if (!Hv.xz(rsbContext.QC("_secretkey"))) {
					rsbItem.SetAttr("SecretKey", rsbContext.QC("_secretkey"));
				}
				if (!Hv.xz(rsbContext.QC("_sessiontoken"))) {
					rsbItem.SetAttr("SecurityToken", rsbContext.QC("_sessiontoken"));
				}
			}
		}

		private static String GetProfileValue(xj rsbContext, dxl.PQ awsProfile, String name)
		{
			// The profile entry is tested against null rather than with Hv.xz, unlike
			// CopyProperty, so any non-null profile entry is returned.
			return (!(awsProfile == null || awsProfile.k(name) == null)) ? awsProfile.k(name) : rsbContext.QC(name);
		}

		private static bool GetProfileBool(xj rsbContext, dxl.PQ awsProfile, String name, bool def)
		{
			// The same null rule applies: profile text goes through Hv.ol with the default, and
			// otherwise rsbContext.aR supplies the value.
			return (!(awsProfile == null || awsProfile.k(name) == null)) ? Hv.ol(awsProfile.k(name), def) : rsbContext.aR(name, def);
		}

		private static void CopyProperty(ro rsbContext, dxl.PQ awsProfile, RSBItem item, String name)
		{
			CopyProperty(rsbContext, awsProfile, item, name, name);
		}

		/// <summary>
		/// name is the lookup key in both sources, and attr is the item attribute that gets
		/// written.
		/// </summary>
		private static void CopyProperty(ro rsbContext, dxl.PQ awsProfile, RSBItem item, String name, String attr)
		{
			if (!(awsProfile == null) && !Hv.xz(awsProfile.k(name))) {
				item.SetAttr(attr, awsProfile.k(name));
			}
			else if (!Hv.xz(rsbContext.QC(name))) {
				item.SetAttr(attr, rsbContext.QC(name));
			}
		}

		public static void J(RSBContext context, xj rsbContext, RSBItem rsbItem)
		{
			if (CredentialsExpiring(rsbContext)) {
				lock (cva)
				{
					// The expiry check is repeated inside the lock on cva, so a thread that waited
					// there checks _expires again before it issues another dxx request.
					if (CredentialsExpiring(rsbContext)) {
						// Keep-alive is forced to "false" for the dxx feed. The old value is
						// restored only if it fails Hv.xz, so an unset value stays "false"
						// afterward.
						String httpKeepAlive = rsbItem.GetAttr("usehttpkeepalive");
						rsbItem.SetAttr("usehttpkeepalive", "false");
						RSBItem[] rsbItems = context.GetFeed(new dxx(), rsbItem);
						if (!Hv.xz(httpKeepAlive)) {
							rsbItem.SetAttr("usehttpkeepalive", httpKeepAlive);
						}
						// A first row with a Token is required. Its accesskeyid, secretaccesskey,
						// token and expiration go to aH, and no rows or no Token throws.
						if (rsbItems.Length > 0 && !Hv.xz(rsbItems[0].GetAttr("Token"))) {
							rsbContext.aH("_accesskey", rsbItems[0].GetAttr("accesskeyid"));
							rsbContext.aH("_secretkey", rsbItems[0].GetAttr("secretaccesskey"));
							rsbContext.aH("_sessiontoken", rsbItems[0].GetAttr("token"));
							rsbContext.aH("_expires", rsbItems[0].GetAttr("expiration"));
						}
						else {
							throw dxr.oQ("500", dxr.XQ("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
						}
					}
				}
			}

			// This runs whether or not a refresh happened, so the item always gets the current
			// underscore values.
			rsbItem.SetAttr("AccessKey", rsbContext.QC("_accesskey"));
			rsbItem.SetAttr("SecretKey", rsbContext.QC("_secretkey"));
			rsbItem.SetAttr("SecurityToken", rsbContext.QC("_sessiontoken"));
		}

		private static void GetSsoCredentials(RSBContext context, xj rsbContext, RSBItem rsbItem)
		{
			if (CredentialsExpiring(rsbContext)) {
				dHy.nC(rsbContext, rsbItem);
				// dHy.nC runs before dHy.nV picks the provider. Three providers get an assertion
				// from a helper class, and the PingOne branch reuses the Token or OAuthAccessToken
				// attribute.
				dHk IdpProvider = dHy.nV(rsbContext, rsbItem);
				String StsAssertion = null;
				if (IdpProvider == dHk.Okta)
				{
					dHB saml = new dHB(rsbItem.GetAttr("IdpSystemUserName"), rsbItem.GetAttr("IdpSystemPassword"), rsbItem.GetAttr("OktaDomain"), rsbItem.GetAttr("OktaAppEmbedLink"), rsbItem.GetAttr("OktaApiToken"));
					saml.x(rsbItem);
					StsAssertion = saml.PI(context);
				}
				else if (IdpProvider == dHk.OneLogin)
				{
					dHU saml = new dHU(rsbItem.GetAttr("IdpSystemUserName"), rsbItem.GetAttr("IdpSystemPassword"), rsbItem.GetAttr("IdpUrl"), "urn:amazon:webservices");
					saml.f(rsbItem);
					StsAssertion = saml.PI(context);
				}
				else if (IdpProvider == dHk.PingOne)
				{
					StsAssertion = Hv.om(rsbItem.GetAttr("Token"), rsbItem.GetAttr("OAuthAccessToken"));
				}
				else if (IdpProvider == dHk.ADFS)
				{
					dHc saml = new dHc(rsbItem.GetAttr("IdpUrl"), rsbItem.GetAttr("adfsrelyingpartyname"), rsbItem);
					StsAssertion = saml.PI(context);
				}
				// If Hv.xz holds for the assertion, an exception names the provider through
				// dHy.PB. Otherwise the assertion is sent as SamlAssertion through the dxy feed,
				// whose first row supplies sessiontoken rather than the token used in J.
				if (!Hv.xz(StsAssertion)) {
					rsbItem.SetAttr("SamlAssertion", StsAssertion);
					RSBItem[] items = context.GetFeed(new dxy(), rsbItem);
					if (items.Length > 0) {
						rsbContext.aH("_accesskey", items[0].GetAttr("accesskeyid"));
						rsbContext.aH("_secretkey", items[0].GetAttr("secretaccesskey"));
						rsbContext.aH("_sessiontoken", items[0].GetAttr("sessiontoken"));
						rsbContext.aH("_expires", items[0].GetAttr("expiration"));
					}
					else {
						throw dxr.oQ("500", dxr.XQ("Unable to retrieve temporary credentials with Role: [{0}]."), rsbItem.GetAttr("RoleARN"));
					}
				}
				else {
					throw dxr.oQ("500", dxr.XQ("Unable to retrieve the SAML response from the {0} identity provider."), dHy.PB(IdpProvider));
				}
			}
			rsbItem.SetAttr("AccessKey", rsbContext.QC("_accesskey"));
			rsbItem.SetAttr("SecretKey", rsbContext.QC("_secretkey"));
			rsbItem.SetAttr("SecurityToken", rsbContext.QC("_sessiontoken"));
		}

		private static bool CredentialsExpiring(xj rsbContext)
		{
			bool expiringSoon = false;
			// The result is true when Hv.xz holds for _expires. Otherwise expiration.HF() minus
			// now.HF() is compared with 120: a difference of 119 returns true and 120 returns
			// false.
			if (!Hv.xz(rsbContext.QC("_expires"))) {
				ax expiration = ax.Y(rsbContext.QC("_expires"), "yyyy-MM-dd'T'HH:mm:ssZ");
				ax now = ax.i();
				if ((expiration.HF() - now.HF()) < 120) {
					expiringSoon = true;
				}
			}
			else {
				expiringSoon = true;
			}
			return expiringSoon;
		}

		/// <summary>
		/// Being static, this lock is shared by every caller in the process, so EC2 refreshes for
		/// different rsbContext objects wait on each other.
		/// </summary>
		internal static object cva = new object();
	}
}

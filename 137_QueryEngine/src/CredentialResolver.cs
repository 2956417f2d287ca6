/*
 * Fills a request node with AWS credentials and related settings taken from connection options
 * and, optionally, from a profile in an AWS credentials file. PopulateCredentials first copies the
 * listed settings, then takes one route: EC2 instance role, a SAML exchange with an SSO provider,
 * Cognito, or static keys with an optional session token or MFA values. The temporary routes cache
 * keys, token and expiry in the connection options _accesskey, _secretkey, _sessiontoken and
 * _expires. They refresh those values only when IsTokenExpired reports expiry, and the cached
 * values then reach the node.
 */
using System;
using System.IO;

namespace QueryEngine
{
	internal class CredentialResolver
	{
		public static void ApplyCredentials(IDocumentNode node, DataConnection connection)
		{
			DbUtilities.AddConnectionOptions(node, connection);
			CredentialResolver.PopulateCredentials(node, connection);
		}

		/// <summary>
		/// The profile is read once at the start, and each later lookup checks the profile before
		/// the connection option. LoadCredentialsProfile throws when a requested profile is absent
		/// from the file, so that error stops population here.
		/// </summary>
		public static void PopulateCredentials(IDocumentNode node, DataConnection connection)
		{
			string authScheme = connection.GetOptionString("");
			CredentialsFile.Section profile = CredentialResolver.LoadCredentialsProfile(connection);
			string[] awsProperties = CredentialResolver.AwsProperties;
			// For each AWS property, the option with the AWS prefix (for example AWSAccessKey) is
			// copied from the connection only. The unprefixed name, profile first, is tried only
			// when that left the attribute empty.
			for (int i = 0; i < awsProperties.Length; i++)
			{
				string property = awsProperties[i];
				CredentialResolver.CopySetting(connection, null, node, "AWS" + property, property);
				if (StringUtil.IsNullOrEmpty(node.GetAttribute(property)))
				{
					CredentialResolver.CopySetting(connection, profile, node, property, property);
				}
			}
			// Pass-through settings keep their own name, and a non-empty profile value wins over
			// the connection option.
			string[] passThroughProperties = CredentialResolver.PassThroughProperties;
			for (int i = 0; i < passThroughProperties.Length; i++)
			{
				string property = passThroughProperties[i];
				CredentialResolver.CopySetting(connection, profile, node, property);
			}
			IDocumentNode target = node;
			string[] keys = new string[0];
			string[] values = new string[0];
			string[] paths = new string[]
			{
				"/json/__type"
			};
			string[] patterns = new string[]
			{
				"ExpiredTokenException"
			};
			// Hands AddRetryConditions one path and pattern pair, with the CONTAINS mode and no
			// key/value pairs.
			StringUtil.AddRetryConditions(target, keys, values, paths, patterns, "CONTAINS");
			SsoProviderType authType = SsoSettingsReader.GetAuthType(connection);
			// UseOriginalCredentials defaults to false. When true, it forces the EC2 route to run
			// and skips the overwrite with cached keys at the end of this method.
			bool useOriginalCredentials = StringUtil.ToBool(node.GetAttribute("UseOriginalCredentials"), false);
			// The EC2 role route is chosen either by the scheme value AwsEC2Roles (ignoring case)
			// or by a true UseEC2Roles setting, checking the profile first.
			if (StringUtil.EqualsIgnoreCase(authScheme, "AwsEC2Roles") || CredentialResolver.GetBoolSetting(connection, profile, "UseEC2Roles", false))
			{
				bool hasSessionToken = !StringUtil.IsNullOrEmpty(connection.GetOptionString("_sessiontoken"));
				// Without UseOriginalCredentials, an existing cached session token skips this
				// block. The cached keys then reach the node through the overrides at the end of
				// the method.
				if (useOriginalCredentials || !hasSessionToken)
				{
					node.SetAttribute("Ec2Credentials", "true");
					CredentialResolver.ApplyEc2Credentials(connection, node);
				}
			}
			else
			{
				// The four SSO provider types share one path: an optional Duration, RoleArn copied
				// from RoleARN, the temporary flag, and the SAML exchange.
				if (authType == SsoProviderType.Okta || authType == SsoProviderType.Adfs || authType == SsoProviderType.OAuth || authType == SsoProviderType.PingFederate)
				{
					if (!StringUtil.IsNullOrEmpty(CredentialResolver.GetSetting(connection, profile, "TemporaryTokenDuration")))
					{
						node.SetAttribute("Duration", CredentialResolver.GetSetting(connection, profile, "TemporaryTokenDuration"));
					}
					// The value comes from the RoleARN attribute, which the AWS property loop
					// filled from AWSRoleARN, RoleARN or the profile.
					node.SetAttribute("RoleArn", node.GetAttribute("RoleARN"));
					node.SetAttribute("TemporaryCredentials", "true");
					CredentialResolver.ApplySamlCredentials(connection, node);
				}
				else if (StringUtil.EqualsIgnoreCase(authScheme, "AwsCognitoBasic") || StringUtil.EqualsIgnoreCase(authScheme, "AwsCognitoSrp"))
				{
					CredentialResolver.ApplyCognitoCredentials(connection);
				}
				else
				{
					// Static keys: an empty AccessKey falls back to the user option, and the
					// connection fails if both are empty. SecretKey does the same with the
					// password option.
					if (StringUtil.IsNullOrEmpty(node.GetAttribute("AccessKey")) && !StringUtil.IsNullOrEmpty(connection.GetOptionString("user")))
					{
						node.SetAttribute("AccessKey", connection.GetOptionString("user"));
					}
					else if (StringUtil.IsNullOrEmpty(node.GetAttribute("AccessKey")))
					{
						throw ErrorFactory.Create("Connection Exception", "An Access Key must be specified.", new object[0]);
					}
					if (StringUtil.IsNullOrEmpty(node.GetAttribute("SecretKey")) && !StringUtil.IsNullOrEmpty(connection.GetOptionString("password")))
					{
						node.SetAttribute("SecretKey", connection.GetOptionString("password"));
					}
					else if (StringUtil.IsNullOrEmpty(node.GetAttribute("SecretKey")))
					{
						throw ErrorFactory.Create("Connection Exception", "A Secret Key must be specified.", new object[0]);
					}
					// A SecurityToken setting, or else an AwsSessionToken option, marks the
					// credentials as temporary. MFA serial, MFA token and duration are copied only
					// when neither is present.
					if (!StringUtil.IsNullOrEmpty(CredentialResolver.GetSetting(connection, profile, "SecurityToken")))
					{
						node.SetAttribute("SecurityToken", CredentialResolver.GetSetting(connection, profile, "SecurityToken"));
						node.SetAttribute("TemporaryCredentials", "true");
					}
					else if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("AwsSessionToken")))
					{
						node.SetAttribute("SecurityToken", CredentialResolver.GetSetting(connection, profile, "AwsSessionToken"));
						node.SetAttribute("TemporaryCredentials", "true");
					}
					else
					{
						if (!StringUtil.IsNullOrEmpty(CredentialResolver.GetSetting(connection, profile, "MfaSerialNumber")))
						{
							node.SetAttribute("MfaSerial", CredentialResolver.GetSetting(connection, profile, "MfaSerialNumber"));
						}
						if (!StringUtil.IsNullOrEmpty(CredentialResolver.GetSetting(connection, profile, "MfaToken")))
						{
							node.SetAttribute("MfaToken", CredentialResolver.GetSetting(connection, profile, "MfaToken"));
						}
						if (!StringUtil.IsNullOrEmpty(CredentialResolver.GetSetting(connection, profile, "TemporaryTokenDuration")))
						{
							node.SetAttribute("Duration", CredentialResolver.GetSetting(connection, profile, "TemporaryTokenDuration"));
						}
					}
				}
			}
			// These two options are copied whichever route ran above.
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("ServerSideEncryption")))
			{
				node.SetAttribute("ServerSideEncryption", connection.GetOptionString("ServerSideEncryption"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("_role_session_name")))
			{
				node.SetAttribute("_role_session_name", connection.GetOptionString("_role_session_name"));
			}
			// With UseOriginalCredentials, the keys chosen above stay as they are. Otherwise each
			// non-empty cached value replaces the matching node attribute.
			if (useOriginalCredentials)
			{
				return;
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("_accesskey")))
			{
				node.SetAttribute("AccessKey", connection.GetOptionString("_accesskey"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("_secretkey")))
			{
				node.SetAttribute("SecretKey", connection.GetOptionString("_secretkey"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetOptionString("_sessiontoken")))
			{
				node.SetAttribute("SecurityToken", connection.GetOptionString("_sessiontoken"));
			}
		}

		/// <summary>
		/// Returns null when no file path is configured and the scheme is not AWSCredentialsFile,
		/// so a null profile means connection options alone. An explicit AWSCredentialsFile path
		/// always wins over the default location.
		/// </summary>
		public static CredentialsFile.Section LoadCredentialsProfile(DataConnection connection)
		{
			string path = connection.GetOptionString("AWSCredentialsFile");
			string authScheme = connection.GetOptionString("");
			if (StringUtil.IsNullOrEmpty(path) && StringUtil.EqualsIgnoreCase(authScheme, "AWSCredentialsFile"))
			{
				path = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
				if (Environment.OSVersion.Version.Major >= 6)
				{
					path = Directory.GetParent(path).ToString();
				}
				if (!StringUtil.IsNullOrEmpty(path))
				{
					// A forward slash anywhere in the path selects Unix separators; otherwise
					// backslashes are used for the appended part.
					if (path.IndexOf("/") > -1)
					{
						path = path + (path.EndsWith("/") ? "" : "/") + ".aws/credentials";
					}
					else
					{
						path = path + (path.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
					}
				}
			}
			if (!StringUtil.IsNullOrEmpty(path))
			{
				// The profile name defaults to "default". A file without the requested profile
				// raises an error instead of returning null.
				string profileName = StringUtil.Coalesce(connection.GetOptionString("AWSCredentialsFileProfile"), "default");
				CredentialsFile credentialsFile = new CredentialsFile(path);
				if (credentialsFile.GetProfiles().ContainsKey(profileName))
				{
					return credentialsFile.GetProfiles().Get(profileName);
				}
				throw new CdcException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profileName + "].");
			}
			return null;
		}

		/// <summary>
		/// A non-null profile value wins even when it is empty. Only a null profile value falls
		/// through to the connection option.
		/// </summary>
		private static string GetSetting(DataConnection connection, CredentialsFile.Section profile, string name)
		{
			if (profile != null && profile.GetValue(name) != null)
			{
				return profile.GetValue(name);
			}
			return connection.GetOptionString(name);
		}

		/// <summary>
		/// Same precedence as GetSetting. A profile value is converted with the same default used
		/// for the connection option.
		/// </summary>
		private static bool GetBoolSetting(DataConnection connection, CredentialsFile.Section profile, string name, bool defaultValue)
		{
			if (profile != null && profile.GetValue(name) != null)
			{
				return StringUtil.ToBool(profile.GetValue(name), defaultValue);
			}
			return connection.GetBoolOption(name, defaultValue);
		}

		private static void CopySetting(IResultSource source, CredentialsFile.Section profile, IDocumentNode node, string name)
		{
			CredentialResolver.CopySetting(source, profile, node, name, name);
		}

		/// <summary>
		/// Unlike GetSetting, an empty profile value does not win here, and the connection option
		/// is used instead. When both are empty, nothing is set and any existing attribute stays.
		/// </summary>
		private static void CopySetting(IResultSource source, CredentialsFile.Section profile, IDocumentNode node, string name, string targetName)
		{
			if (profile != null && !StringUtil.IsNullOrEmpty(profile.GetValue(name)))
			{
				node.SetAttribute(targetName, profile.GetValue(name));
				return;
			}
			if (!StringUtil.IsNullOrEmpty(source.GetOptionString(name)))
			{
				node.SetAttribute(targetName, source.GetOptionString(name));
			}
		}

		/// <summary>
		/// Expiry is tested before and again after taking the shared lock. Threads that waited find
		/// the options already refreshed and skip the fetch.
		/// </summary>
		private static void ApplyEc2Credentials(DataConnection connection, IDocumentNode node)
		{
			if (CredentialResolver.IsTokenExpired(connection))
			{
				object obj = CredentialResolver.syncLock;
				lock (obj)
				{
					if (CredentialResolver.IsTokenExpired(connection))
					{
						// One node attribute is saved before the fetch and put back only if it was
						// non-empty. usehttpkeepalive stays false afterwards.
						string savedValue = node.GetAttribute("");
						node.SetAttribute("usehttpkeepalive", "false");
						Ec2MetadataCredentials credentials = new Ec2MetadataCredentials(connection);
						credentials.Fetch(node);
						if (!StringUtil.IsNullOrEmpty(savedValue))
						{
							node.SetAttribute("", savedValue);
						}
						// A fetch that yields no session token is reported as no role being
						// configured.
						if (StringUtil.IsNullOrEmpty(credentials.SessionToken()))
						{
							throw ErrorFactory.Create("500", ErrorFactory.Localize("Unable to get Amazon EC2 credentials. Please make sure a Role is configured.", new object[0]), new object[0]);
						}
						connection.SetOption("_accesskey", credentials.AccessKeyId());
						connection.SetOption("_secretkey", credentials.SecretAccessKey());
						connection.SetOption("_sessiontoken", credentials.SessionToken());
						connection.SetOption("_expires", credentials.Expiration());
					}
				}
			}
			// Runs whether or not a refresh happened, so the node gets the cached values in both
			// cases.
			node.SetAttribute("AccessKey", connection.GetOptionString("_accesskey"));
			node.SetAttribute("SecretKey", connection.GetOptionString("_secretkey"));
			node.SetAttribute("SecurityToken", connection.GetOptionString("_sessiontoken"));
		}

		/// <summary>
		/// Returns false for the three listed scheme names and for any recognized SSO auth type;
		/// errors while reading the auth type are ignored. With both MFA values set it returns
		/// true. Otherwise it returns true only if a role ARN is found in the profile or the
		/// connection.
		/// </summary>
		public static bool UsesIamKeys(DataConnection connection)
		{
			// The scheme is lowercased with null treated as empty, so the comparisons ignore case.
			string authScheme = StringUtil.Coalesce(connection.GetOptionString(""), "").ToLower();
			if ("awsrootkeys".Equals(authScheme) || "awsokta".Equals(authScheme) || "awsadfs".Equals(authScheme))
			{
				return false;
			}
			try
			{
				SsoProviderType authType = SsoSettingsReader.GetAuthType(connection);
				if (authType != SsoProviderType.Unknown)
				{
					return false;
				}
			}
			catch (CdcException)
			{
			}
			if (StringUtil.IsNullOrEmpty(connection.GetOptionString("MfaSerialNumber")) || StringUtil.IsNullOrEmpty(connection.GetOptionString("MfaToken")))
			{
				try
				{
					// A missing profile raises CdcException. It is swallowed so that the
					// connection's role options are checked next.
					CredentialsFile.Section profile = CredentialResolver.LoadCredentialsProfile(connection);
					if (profile != null && !StringUtil.IsNullOrEmpty(profile.GetValue("RoleARN")))
					{
						return true;
					}
				}
				catch (CdcException)
				{
				}
				return !StringUtil.IsNullOrEmpty(StringUtil.Coalesce(connection.GetOptionString("AWSRoleARN"), connection.GetOptionString("RoleARN")));
			}
			return true;
		}

		/// <summary>
		/// Copies the node's attributes into a new input and looks up the role ARN: input before
		/// connection, RoleARN before AWSRoleARN within each. A found ARN selects AssumeRole;
		/// without one, GetSessionToken runs. The first result row's values are cached in the
		/// underscore options and also written to the editor output.
		/// </summary>
		public static void AssumeRoleCredentials(IDocumentEditor editor, DataConnection connection, IDocumentNode node)
		{
			IDocumentNode input = editor.CreateInput();
			StringUtil.CopyAttributes(node, input, false);
			string inputRoleArn = StringUtil.Coalesce(input.GetAttribute("RoleARN"), input.GetAttribute("AWSRoleARN"));
			string connectionRoleArn = StringUtil.Coalesce(connection.GetOptionString("RoleARN"), connection.GetOptionString("AWSRoleARN"));
			string roleArn = StringUtil.Coalesce(inputRoleArn, connectionRoleArn);
			input.SetAttribute("RoleArn", roleArn);
			input.SetAttribute("TemporaryCredentials", "true");
			input.SetAttribute("encodingsensitiveattributes", "true");
			// Names the three returned secret fields as sensitive for the action.
			input.SetAttribute("sensitiveresponseattributes", "AccessKeyId,SecretAccessKey,SessionToken");
			IReportWriter action = new GetSessionTokenAction();
			if (!StringUtil.IsNullOrEmpty(roleArn))
			{
				action = new AssumeRoleAction();
			}
			IDocumentNode[] results = editor.Execute(action, input);
			if (results.Length > 0)
			{
				string accessKey = results[0].GetAttribute("accesskeyid");
				string secretKey = results[0].GetAttribute("secretaccesskey");
				string sessionToken = results[0].GetAttribute("sessiontoken");
				string expiration = results[0].GetAttribute("expiration");
				connection.SetOption("_accesskey", accessKey);
				connection.SetOption("_secretkey", secretKey);
				connection.SetOption("_sessiontoken", sessionToken);
				connection.SetOption("_expires", expiration);
				if (!StringUtil.IsNullOrEmpty(expiration))
				{
					// credentialsexpiresin is the expiry minus now, in epoch seconds. An expiry
					// one hour ahead gives 3600.
					long expiresAt = TimeValueBox.Parse(expiration, "").ToEpochSeconds();
					long now = TimeValueBox.Now().ToEpochSeconds();
					editor.GetOutput().SetAttribute("credentialsexpiresin", string.Concat(expiresAt - now));
				}
				// The token string uses the same key names as the cached connection options,
				// separated by semicolons.
				editor.GetOutput().SetAttribute("credentialstoken", StringUtil.Format("_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}", new string[]
				{
					accessKey,
					secretKey,
					sessionToken,
					expiration
				}));
				editor.WriteOutput();
				return;
			}
			// No result rows means failure. The role ARN, which may be empty for the session-token
			// action, is passed as the message argument.
			throw ErrorFactory.Create("500", ErrorFactory.Localize("Unable to retrieve temporary credentials with Role: [{0}].", new object[0]), new object[]
			{
				roleArn
			});
		}

		/// <summary>
		/// Refreshes only when the cached credentials are expired. It loads the SSO properties,
		/// gets a SAML response from the matching provider, fills in a missing role/principal pair
		/// from the assertion, and exchanges the response for temporary keys that it caches in the
		/// underscore options.
		/// </summary>
		private static void ApplySamlCredentials(DataConnection connection, IDocumentNode node)
		{
			if (CredentialResolver.IsTokenExpired(connection))
			{
				SsoSettingsReader.LoadSsoProperties(connection, node);
				SsoProviderType authType = SsoSettingsReader.GetAuthType(connection);
				string samlResponse = null;
				if (authType == SsoProviderType.Okta)
				{
					samlResponse = new OktaAuthenticator(connection).GetSamlResponse(null);
				}
				else if (authType == SsoProviderType.Adfs)
				{
					samlResponse = new AdfsSamlProvider(connection, "urn:amazon:webservices").GetSamlResponse(null);
				}
				else if (authType == SsoProviderType.OAuth)
				{
					OAuthParameters.AddOAuthParameters(connection, node, null, null);
					// For OAuth, the Token attribute set by AddOAuthParameters, falling back to
					// OAuthAccessToken, serves as the response.
					samlResponse = StringUtil.Coalesce(node.GetAttribute("Token"), node.GetAttribute("OAuthAccessToken"));
				}
				else if (authType == SsoProviderType.PingFederate)
				{
					samlResponse = new PingFederateAuthenticator(connection, connection.GetOptionString("SSOExchangeUrl")).GetSamlResponse(null);
				}
				if (!StringUtil.IsNullOrEmpty(samlResponse))
				{
					node.SetAttribute("", samlResponse);
					// If either ARN is missing, the response is base64-decoded to XML and the
					// pairs are read from it. Exactly one pair is accepted, and any other count,
					// including zero, throws.
					if (StringUtil.IsNullOrEmpty(node.GetAttribute("RoleARN")) || StringUtil.IsNullOrEmpty(node.GetAttribute("PrincipalARN")))
					{
						if (connection.GetLogger() != null)
						{
							connection.GetLogger().Log(5, "", "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.");
						}
						string samlXml = StringUtil.DecodeBase64(samlResponse);
						JsonColumnList<string[]> arns = CredentialResolver.ExtractRoleArns(samlXml);
						if (arns.GetCount() == 1)
						{
							// ExtractRoleArns orders each pair with the role first and the
							// principal second.
							node.SetAttribute("RoleARN", arns.GetAt(0)[0]);
							node.SetAttribute("PrincipalARN", arns.GetAt(0)[1]);
						}
						else
						{
							if (connection.GetLogger() != null)
							{
								connection.GetLogger().Log(5, "", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
							}
							throw new CdcException("AmazonAdoUtilsV2", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
						}
					}
					SamlAssertionBase assertion;
					// UseLakeFormation selects the Lake Formation exchange instead of
					// AssumeRoleWithSAML. Both expose the same result getters.
					if (connection.GetBoolOption("UseLakeFormation", false))
					{
						assertion = new LakeFormationCredentials();
					}
					else
					{
						assertion = new AssumeRoleWithSamlAction();
					}
					assertion.Authenticate(connection, node);
					// An exchange that returns no session token is treated as failure and reported
					// with the role ARN.
					if (!StringUtil.IsNullOrEmpty(assertion.GetSessionToken()))
					{
						connection.SetOption("_accesskey", assertion.GetAccessKeyId());
						connection.SetOption("_secretkey", assertion.GetSecretAccessKey());
						connection.SetOption("_sessiontoken", assertion.GetSessionToken());
						connection.SetOption("_expires", assertion.GetExpiration());
					}
					else
					{
						throw ErrorFactory.Create("500", ErrorFactory.Localize("Unable to retrieve temporary credentials with Role: [{0}].", new object[0]), new object[]
						{
							node.GetAttribute("RoleARN")
						});
					}
				}
				else
				{
					// An empty or missing SAML response is reported with the provider's name.
					throw ErrorFactory.Create("500", ErrorFactory.Localize("Unable to retrieve the SAML response from the {0} identity provider.", new object[0]), new object[]
					{
						SsoSettingsReader.GetAuthTypeName(authType)
					});
				}
			}
			// As on the EC2 path, the node receives the cached values whether or not a refresh
			// ran.
			node.SetAttribute("AccessKey", connection.GetOptionString("_accesskey"));
			node.SetAttribute("SecretKey", connection.GetOptionString("_secretkey"));
			node.SetAttribute("SecurityToken", connection.GetOptionString("_sessiontoken"));
		}

		public static bool IsTokenExpired(DataConnection connection)
		{
			// Parses the expiry as date-time with an offset. The Cognito path passes the UNIX
			// format to IsExpired instead.
			return CredentialResolver.IsExpired(connection, "yyyy-MM-dd'T'HH:mm:ssZ");
		}

		/// <summary>
		/// A missing _expires counts as expired. Otherwise the credentials count as expired when
		/// fewer than 120 seconds remain, so they are renewed ahead of the deadline. For example,
		/// expiry at 10:00:00 with now 09:58:30 leaves 90 seconds and returns true; now 09:57:00
		/// leaves 180 and returns false.
		/// </summary>
		private static bool IsExpired(DataConnection connection, string format)
		{
			if (StringUtil.IsNullOrEmpty(connection.GetOptionString("_expires")))
			{
				return true;
			}
			TimeValueBox expires = TimeValueBox.Parse(connection.GetOptionString("_expires"), format);
			TimeValueBox now = TimeValueBox.Now();
			return expires.ToEpochSeconds() - now.ToEpochSeconds() < 120L;
		}

		/// <summary>
		/// Locates the Response root under either prefix, scans each AttributeStatement for an
		/// attribute whose Name is the Role attribute URL, then reads every child of that statement
		/// as a comma-separated pair.
		/// </summary>
		private static JsonColumnList<string[]> ExtractRoleArns(string samlXml)
		{
			JsonColumnList<string[]> arns = new JsonColumnList<string[]>();
			SamlDocument document = new SamlDocument(null);
			document.Load(samlXml);
			string root = null;
			string[] roots = new string[]
			{
				"/samlp:Response",
				"/saml2p:Response"
			};
			for (int i = 0; i < roots.Length; i++)
			{
				string candidate = roots[i];
				if (document.Exists(candidate))
				{
					root = candidate;
					break;
				}
			}
			// If neither root prefix is present, the search ends with an error.
			if (StringUtil.IsNullOrEmpty(root))
			{
				throw new CdcException("AmazonAdoUtilsV2", "Getting Arn is failed. The XPath is not found.");
			}
			document.SelectPath(root + "/Assertion/AttributeStatement");
			int statementCount = document.GetChildCount();
			bool found = false;
			int j = 0;
			while (j < statementCount)
			{
				// Path indexes are 1-based, so the 0-based counter j is written as [j + 1].
				document.SelectPath(string.Concat(new object[]
				{
					root,
					"/Assertion/AttributeStatement/[",
					j + 1,
					"]"
				}));
				int attributeCount = document.GetAttributeCount();
				int k = 0;
				while (k < attributeCount)
				{
					// Both comparisons ignore case. The first match stops both loops and leaves j
					// on the matching statement.
					if (StringUtil.EqualsIgnoreCase("Name", document.GetAttributeName(k)) && StringUtil.EqualsIgnoreCase("https://aws.amazon.com/SAML/Attributes/Role", document.GetAttributeValue(k)))
					{
						found = true;
						break;
					}
					k++;
				}
				if (found)
				{
					break;
				}
				j++;
			}
			if (!found)
			{
				throw new CdcException("AmazonAdoUtilsV2", "Getting Arn failed. The Arn Attribute was not found.");
			}
			document.SelectPath(string.Concat(new object[]
			{
				root,
				"/Assertion/AttributeStatement/[",
				j + 1,
				"]"
			}));
			int valueCount = document.GetChildCount();
			int l = 0;
			while (l < valueCount)
			{
				document.SelectPath(string.Concat(new object[]
				{
					root,
					"/Assertion/AttributeStatement/[",
					j + 1,
					"]/[",
					l + 1,
					"]"
				}));
				string value = document.GetText();
				string[] parts = StringUtil.Split(value, ",");
				// A value that does not split into exactly two parts aborts the whole extraction.
				// A two-part value without one part containing :role and the other containing
				// :saml-provider is skipped. For example, x:saml-provider/P,x:role/R becomes
				// [x:role/R, x:saml-provider/P].
				if (parts != null && parts.Length == 2)
				{
					string[] pair = null;
					if (parts[0].Contains(":role") && parts[1].Contains(":saml-provider"))
					{
						pair = parts;
					}
					else if (parts[1].Contains(":role") && parts[0].Contains(":saml-provider"))
					{
						pair = new string[]
						{
							parts[1],
							parts[0]
						};
					}
					if (pair != null)
					{
						arns.Add(pair);
					}
					l++;
					continue;
				}
				throw new CdcException("AmazonAdoUtilsV2", "Getting Arn failed. The Arn format is incorrect. arns:" + value);
			}
			return arns;
		}

		/// <summary>
		/// Uses the same check-lock-check pattern and shared lock as the EC2 path, but reads the
		/// expiry in UNIX format and leaves the node alone. PopulateCredentials copies the cached
		/// keys at its end unless UseOriginalCredentials is set.
		/// </summary>
		private static void ApplyCognitoCredentials(DataConnection connection)
		{
			if (CredentialResolver.IsExpired(connection, "UNIX"))
			{
				object obj = CredentialResolver.syncLock;
				lock (obj)
				{
					if (CredentialResolver.IsExpired(connection, "UNIX"))
					{
						CognitoSession session = new CognitoSession(connection);
						session.FetchCredentials();
						// A missing session token after the fetch is reported as a Cognito
						// failure.
						if (!StringUtil.IsNullOrEmpty(session.SessionToken()))
						{
							connection.SetOption("_accesskey", session.AccessKeyId());
							connection.SetOption("_secretkey", session.SecretKey());
							connection.SetOption("_sessiontoken", session.SessionToken());
							connection.SetOption("_expires", session.Expiration());
							return;
						}
						throw ErrorFactory.Create("500", ErrorFactory.Localize("Unable to retrieve the temporary AWS credentials from AWS Cognito.", new object[0]), new object[0]);
					}
				}
			}
		}

		/// <summary>
		/// Builds the two property lists and the lock once, before the class is first used.
		/// AwsProperties are looked up with and without the AWS prefix; PassThroughProperties only
		/// under their own names.
		/// </summary>
		static CredentialResolver()
		{
			string[] properties = new string[]
			{
				"MfaSerialNumber",
				"MfaToken",
				"TemporaryTokenDuration",
				"AwsExternalId",
				"PageSize",
				"Timeout",
				"Location",
				"hidingrequest",
				"hidingresponse"
			};
			CredentialResolver.PassThroughProperties = properties;
			properties = new string[]
			{
				"AccessKey",
				"SecretKey",
				"Region",
				"RoleARN",
				"PrincipalARN",
				"UseVirtualHosting"
			};
			CredentialResolver.AwsProperties = properties;
			CredentialResolver.syncLock = new object();
		}

		private static string[] PassThroughProperties;

		private static string[] AwsProperties;

		/// <summary>
		/// Static, so EC2 and Cognito refreshes on different connections wait on each other.
		/// </summary>
		private static object syncLock;
	}
}

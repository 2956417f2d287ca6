/*
 * Base for objects that fetch STS credentials and keep them in shared fields. Initialize builds an
 * HttpRequest2 for a form-encoded call that accepts XML, marks the credential fields as sensitive,
 * resolves the region and endpoint, and sets x-amz-date. AssumeRole sends a request and, when
 * asked, fills AccessKeyId, SecretAccessKey, SessionToken and Expiration from the reply. The reply
 * is read as XML when SetRootElementName was given a non-empty name, and as JSON otherwise.
 */
namespace DataProvider
{
	internal abstract class StsCredentialsBase
	{
		private string rootElementName;

		protected internal string AccessKeyId;

		protected internal string SecretAccessKey;

		protected internal string SessionToken;

		protected internal string Expiration;

		protected internal HttpRequest2 Request;

		protected internal string Region;

		/// <summary>
		/// Holds the same instant written to x-amz-date in Initialize, so a signature built from it
		/// agrees with that header.
		/// </summary>
		protected internal DateTimeParser RequestTime;

		public abstract void ExecuteRequest(ConnectionContext context, AttributeCollection2 settings);
		public void Initialize(ConnectionContext context, AttributeCollection2 settings)
		{
			AttributeCollection2 retrySettings = ReaderFactory.Create();
			StringUtil.SetErrorPaths(retrySettings, XmlPathSettings.ErrorMessagePaths, XmlPathSettings.ErrorCodePaths);
			Request = new HttpRequest2(settings, context.GetEventLog());
			Request.SetAccept("application/xml");
			Request.SetContentType("application/x-www-form-urlencoded; charset=utf-8");
			Request.ApplyRetrySettings(retrySettings);
			this.ConfigureRequest(Request);
			// For an empty Region setting, GetRegionSystemName("") returns NORTHERNVIRGINIA, so
			// ResolveRegion keeps the empty value. Region then becomes "", and BuildStsEndpoint
			// uses the default region's endpoint.
			Region = StringUtil.Coalesce(ResolveRegion(settings), "");
			Request.SetUrl(BuildStsEndpoint(settings, Region));
			RequestTime = DateTimeParser.UtcNow();
			Request.SetHeader("x-amz-date", RequestTime.Format(""));
		}

		public void ConfigureRequest(HttpRequest2 request)
		{
			request.SetEncodeSensitivePostData(true);
			request.SetEncodeSensitiveAttributes(true);
			request.GetSensitiveResponseAttributes().Add("AccessKeyId");
			request.GetSensitiveResponseAttributes().Add("SecretAccessKey");
			request.GetSensitiveResponseAttributes().Add("SessionToken");
		}

		/// <summary>
		/// formFields is a flat list of name, value pairs read two at a time, and pairs with empty
		/// values are skipped. method defaults to POST. The HttpRequest is reset in finally even
		/// when sending or parsing throws, and the raw response is returned.
		/// </summary>
		public string AssumeRole(HttpRequest2 request, string method, string body, RecordList2<string> formFields, bool parseResponse)
		{
			HttpRequest http = null;
			string response;
			try
			{
				http = new HttpRequest(request);
				bool skip = StringUtil.IsNullOrEmpty(body);
				if (!skip)
				{
					http.SetBody(body);
				}
				skip = formFields == null;
				if (!skip)
				{
					for (int index = 0; index < formFields.Length(); index += 2)
					{
						string name = formFields.GetAt(index);
						string value = formFields.GetAt(index + 1);
						skip = StringUtil.IsNullOrEmpty(value);
						if (!skip)
						{
							http.AddFormField(name, value);
						}
					}
				}
				string result = new ReplayListener().Send(http, StringUtil.Coalesce(method, "POST"));
				skip = !parseResponse;
				if (!skip)
				{
					ParseCredentials(result);
				}
				response = result;
			}
			finally
			{
				bool flag = http != null;
				if (flag)
				{
					http.Reset();
				}
			}

			return response;
		}

		private void ParseCredentials(string response)
		{
			// No root name means a JSON reply. A reply that has both Code and Message is thrown as
			// an error carrying those values.
			bool hasRoot = !StringUtil.IsNullOrEmpty(rootElementName);
			if (!hasRoot)
			{
				JsonDocument json = new JsonDocument();
				json.SetOption(true);
				json.Load(response);
				json.Parse();
				string path = "/json/";
				hasRoot = !json.HasPath(path + "Code") || !json.HasPath(path + "Message");
				if (!hasRoot)
				{
					string code = ReadValue(json, path + "Code", null);
					string message = ReadValue(json, path + "Message", null);
					throw LocalizedErrors.CreateError(code, message, new object[0]);
				}
				AccessKeyId = ReadValue(json, path + "AccessKeyId", "Unable to retrieve the AccessKeyID.");
				SecretAccessKey = ReadValue(json, path + "SecretAccessKey", "Unable to retrieve the SecretAccessKey.");
				Expiration = ReadValue(json, path + "Expiration", "Unable to retrieve the Expiration time.");
				// SessionToken is read first and Token is the Coalesce fallback; if the result is
				// empty the call throws.
				this.SessionToken = StringUtil.Coalesce(ReadValue(json, path + "SessionToken", null), ReadValue(json, path + "Token", null));
				hasRoot = !StringUtil.IsNullOrEmpty(this.SessionToken);
				if (!hasRoot)
				{
					throw new DetailedException("", "Unable to retrieve the SessionToken.");
				}
			}
			else
			{
				XmlNavigator xml = new XmlNavigator();
				xml.SetOption(true);
				xml.Load(response);
				// For example, root AssumeRole reads
				// /AssumeRoleResponse/AssumeRoleResult/Credentials/. All four values are required
				// on this path.
				string path = "/" + rootElementName + "Response/" + rootElementName + "Result/Credentials/";
				AccessKeyId = ReadValue(xml, path + "AccessKeyId", "Unable to retrieve the AccessKeyID.");
				SecretAccessKey = ReadValue(xml, path + "SecretAccessKey", "Unable to retrieve the SecretAccessKey.");
				this.SessionToken = ReadValue(xml, path + "SessionToken", "Unable to retrieve the SessionToken.");
				Expiration = ReadValue(xml, path + "Expiration", "Unable to retrieve the Expiration time.");
			}
		}

		/// <summary>
		/// Handles only XmlNavigator and JsonDocument. For a missing path or any other document
		/// type, it throws errorMessage when that is non-empty and returns "" otherwise.
		/// </summary>
		private static string ReadValue(object document, string path, string errorMessage)
		{
			if (document is XmlNavigator)
			{
				XmlNavigator xml = (XmlNavigator)document;
				if (xml.HasPath(path))
				{
					xml.Select(path);
					return StringUtil.Unescape(xml.GetValue(), true);
				}
			}
			else if (document is JsonDocument)
			{
				JsonDocument json = (JsonDocument)document;
				if (json.HasPath(path))
				{
					json.Select(path);
					return StringUtil.Unescape(json.GetValue(), true);
				}
			}
			bool noError = StringUtil.IsNullOrEmpty(errorMessage);
			if (!noError)
			{
				throw new DetailedException("", errorMessage);
			}
			
			return "";
		}

		/// <summary>
		/// A known code is kept as it is. Anything else is treated as a system name and mapped to
		/// its code, which throws for unknown names.
		/// </summary>
		public static string ResolveRegion(AttributeCollection2 settings)
		{
			string region = settings.GetValue("Region");
			bool known = !StringUtil.IsNullOrEmpty(SigV4Signer.GetRegionSystemName(region));
			if (!known)
			{
				region = SigV4Signer.GetRegionDomain(region);
			}
			string result = region;

			return result;
		}

		public static string BuildStsEndpoint(AttributeCollection2 settings, string region)
		{
			string endpoint = StringUtil.Coalesce(settings.GetValue("STSEndpointOverride"), "https://sts." + SigV4Signer.GetRegionEndpoint(region) + "/");

			return endpoint;
		}

		public static string GetRoleSessionName(AttributeCollection2 settings)
		{
			// Uses _role_session_name when it is set; otherwise a fixed prefix followed by a new
			// id.
			string name = StringUtil.Coalesce(settings.GetValue("_role_session_name"), "EvdeFen_" + StringUtil.NewId());

			return name;
		}

		public void SetRootElementName(string name)
		{
			rootElementName = name;
		}

		public string GetAccessKeyId()
		{
			string value = AccessKeyId;

			return value;
		}

		public string GetSecretAccessKey()
		{
			string value = SecretAccessKey;

			return value;
		}

		public string GetSessionToken()
		{
			string value = this.SessionToken;

			return value;
		}

		public string GetExpiration()
		{
			string value = Expiration;

			return value;
		}
	}
}

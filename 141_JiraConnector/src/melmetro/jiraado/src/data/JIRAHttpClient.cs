/*
 * Extends the REST client with Jira-specific behaviour. It chooses between OAuth 1.0 signing and
 * the base authentication. It attaches file content to UPLOAD requests. It parses JSON responses
 * into flat columns. It converts Jira error responses into provider exceptions. A rate-limit reset
 * header seen in a response sets the retry delay that OnError later gives to retryable exceptions.
 * OnStatus records the first non-zero HTTP status, unless an error is already set.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class JIRAHttpClient : RestClient
	{
		internal static byte[] SharedData;
		/// <summary>
		/// Milliseconds until the rate limit resets, set from response headers; it stays -1 until a
		/// usable X-Ratelimit-Reset header arrives.
		/// </summary>
		private int m_retryDelay = -1;

		public JIRAHttpClient()
		{
		}

		public JIRAHttpClient(ProcedureContext context) : base(context)
		{
		}

		public JIRAHttpClient(ProcedureContext context, ResultParser parser) : base(context, parser)
		{
		}

		/// <summary>
		/// The signature is computed over the current HTTP method and URL, so the request must be
		/// set up before this is called.
		/// </summary>
		private string GetOAuth1Header(ProcedureContext context)
		{
			OAuthSignatureSettings settings = OAuthSignatureSettings.FromContext(context);
			settings.SetSignatureMethod(1);
			settings.SetCertificateStore(context.GetInput("CertificateStore"));
			settings.SetCertificateStoreType(context.GetInput("CertificateStoreType"));
			settings.SetCertificatePassword(context.GetInput("CertificatePassword"));
			settings.SetCertificateSubject(context.GetInput("CertificateSubject"));
			settings.SetToken(context.GetInput("token"));
			return OAuthSigner.GetAuthorizationHeader(settings, this.Http.GetMethod(), this.Http.GetUrl());
		}

		public override void Authenticate()
		{
			// With SSO enabled no authorization is added here at all. OAuth 1.0 without a token
			// also sends no header. Every other case falls back to the base client.
			bool useSso = Utils.ToBoolean(Context.GetInput("usesso"), false);
			if (!useSso)
			{
				string token = Context.GetInput("token");
				if (Utils.EqualsIgnoreCase(Context.GetInput("OAuthVersion"), "1.0"))
				{
					if (!Utils.IsNullOrEmpty(token))
					{
						this.Http.SetAuthorization(GetOAuth1Header(Context));
					}
				}
				else
				{
					base.Authenticate();
				}
			}
		}

		public override void OnBeforeRequest(string url)
		{
			base.OnBeforeRequest(url);
			// Upload content is taken from the first source present: ContentEncoded as base64,
			// then FilePath read from disk, then the "stream:content" object. If none is present
			// the request fails before it is sent.
			if (Utils.EqualsIgnoreCase(this.Http.GetMethod(), "UPLOAD"))
			{
				this.Http.AddHeader("X-Atlassian-Token", "nocheck");
				byte[] content;
				if (!Utils.IsNullOrEmpty(Context.GetInput("ContentEncoded")))
				{
					content = Utils.FromBase64(Context.GetInput("ContentEncoded"));
				}
				else if (!Utils.IsNullOrEmpty(Context.GetInput("FilePath")))
				{
					content = FileUtils.ReadAllBytes(Context, Context.GetInput("FilePath"), 2);
				}
				else if (Context.GetObject("stream:content") != null)
				{
					content = Utils.ReadStream((DataStream)Context.GetObject("stream:content"));
				}
				else
				{
					throw JIRAErrors.Create("500", "Column '{0}' or '{1}' is required.", "FilePath", "ContentEncoded");
				}
				// The file is always sent as form field "file"; a missing file name is sent as an
				// empty string.
				this.Request.AddFile("file", Utils.IfEmpty(Context.GetInput("filename"), ""), content);
			}
		}

		public override ResultParser CreateResultParser()
		{
			JsonResultParser parser = new JsonResultParser(Context, false);
			// Flat naming joins nested JSON names with '_', and "json" is treated as the root
			// element.
			parser.Options.SetColumnNaming(ColumnNaming.Flat);
			parser.Options.SetSeparator('_');
			parser.Options.SetRootElement("json");
			parser.Options.SetClient(this);
			parser.Initialize();
			return parser;
		}

		public override void OnError(Exception ex)
		{
			if (ex == null)
			{
				return;
			}

			string message = Utils.NormalizeMessage(Utils.GetMessage(ex));
			// Errors for boards without sprint support are matched here; they end OnError without
			// throwing, so the caller sees no failure.
			bool isSprintError = message.Contains("The board does not support sprints") || message.Contains("This board has no columns with a mapped status") || message.Contains("The board must be ordered by Rank in order to add a sprint");
			string tableName = Context.GetInput("tablename");
			// A 400 on IssueCustomFieldOptions for a field without options or without a global
			// context is treated like a missing row.
			bool hasNoOptions = Utils.EqualsIgnoreCase(tableName, "IssueCustomFieldOptions") && this.Request.GetStatusCode() == 400 && (Utils.Contains(message, "does not support options.", true) || Utils.Contains(message, "Global context does not exist for the field", true));

			if (isSprintError)
			{
				return;
			}

			if (Utils.EqualsIgnoreCase(message, "gh.epic.error.not.found."))
			{
				throw JIRAErrors.Create("404", "The [Epic Link] must specify the Key column of an issue of type 'Epic'", "");
			}

			// A 404, or a Jira message saying a key or id does not exist, becomes
			// RowNotFoundException for table operations, but not for stored procedures or test
			// connections.
			bool isNotFound = (this.Request.GetStatusCode() == 404 || IsKeyNotFoundMessage(message)) && !Utils.ToBoolean(Context.GetInput("IsStoredProcedure"), false) && !Utils.ToBoolean(Context.GetInput("IsTestConnection"), false);
			if (isNotFound || hasNoOptions)
			{
				throw new RowNotFoundException("A row with that key was not found");
			}

			// Authorization failures are detected by text in the message, including the literal
			// "401".
			if (message.Contains("You cannot edit") || message.Contains("Unauthorized") || message.Contains("401"))
			{
				if (Utils.ToBoolean(Context.GetInput("IsLDAP"), false))
				{
					// For LDAP connections the stored cookies are cleared before the 401 is
					// thrown.
					ConnectionSettings settings = ((ProviderConnection)Context.GetObject("connection")).GetSettings();
					SettingsHelper.SetValue(settings, "Cookies", null);
					throw new UnauthorizedException("401", message);
				}
				// The 401 is skipped only when IgnorePermissionsErrors and _noCriteriaSpecified
				// are both true; in that case OnError returns without throwing.
				if (!(Utils.ToBoolean(Context.GetInput("IgnorePermissionsErrors"), false) && Utils.ToBoolean(Context.GetInput("_noCriteriaSpecified"), false)))
				{
					throw JIRAErrors.Create("401", "You are not authorized for this operation.");
				}
			}
			else
			{
				RetryableException retryable = ex as RetryableException;
				if (retryable != null)
				{
					// The delay comes from the last rate-limit header seen, or -1 when none was
					// parsed.
					retryable.SetRetryDelay(m_retryDelay);
					throw retryable;
				}
				throw new ProviderException("JIRA Exception", Utils.GetMessage(ex));
			}
		}

		public override void OnResponseHeader(string name, string value)
		{
			if (Utils.EqualsIgnoreCase(name, "X-Ratelimit-Reset"))
			{
				try
				{
					// Example: a reset time 5000 ms from now gives a retry delay of 5100 ms. If
					// the value cannot be parsed, the previous delay is kept.
					long resetTime = DateTimeValue.Parse(value, false, true).ToUnixMillis();
					long delay = resetTime - DateTimeValue.Now().ToUnixMillis();
					m_retryDelay = (int)delay + 100;
				}
				catch (ProviderException)
				{
				}
			}
		}

		public override void OnStatus(int code, string description)
		{
			if (StatusError == null && code != 0)
			{
				StatusError = new RestClient.HttpStatusError(code.ToString(), description);
			}
		}

		/// <summary>
		/// Matches Jira's wording for unknown issue keys or ids, and for issues the user cannot
		/// see.
		/// </summary>
		private bool IsKeyNotFoundMessage(string message)
		{
			return message.Contains("does not exist for the field 'id'")
				|| message.Contains("for field 'key' is invalid")
				|| message.Contains("for field 'id' is invalid")
				|| message.Contains("does not exist for field 'key'")
				|| message.Contains("does not exist for field 'id'")
				|| message.Contains("Issue does not exist or you do not have permission to see it");
		}
	}
}

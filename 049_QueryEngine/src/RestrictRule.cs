/*
 * Guards script execution by checking the current request against the allowed HTTP methods, user
 * names, roles and tokens, then against the configured authorize and authenticate operations. A
 * tag with children works as a block (Mode 1): Execute runs the children only when IsAuthorized
 * succeeds, and runs the attached else keyword otherwise. A childless tag (Mode 0) must sit at the
 * top of the script; on failure it sets the WWW-Authenticate header and a 401 or 403 status. The
 * constructor turns the tag's attributes into expressions, and IsAuthorized evaluates them on each
 * call. IsAuthorized also stores the last operation's error message and code, which GetOutcome and
 * GetStatus return. WriteCompiled emits block mode as code, and CompileToString emits declaration
 * mode.
 */
using System;
using System.Web;
using System.Security;
using System.Security.Principal;

namespace QueryEngine
{
	/* **************************************
	   * Class RestrictRule
	   *
	   * Let user specify one or more restrictions.
	   *
	   * Example:<restrict user="xxxxx" role="xxxxx" authtoken="xxxxx" authscheme="xxxxx">
	   *
	   **************************************/
	internal sealed class RestrictRule : KeywordBase, IInitKeyword {
		
		#region Class Variables


		/// <summary>
		/// Maps the several tag spellings to this keyword; the constructor asks it for the name the
		/// source tag used, and GetKeyword returns that name for errors and generated code.
		/// </summary>
		internal static ServiceNames KeywordDefinition = new ServiceNames("restrict",  "rsb:restrict", "api:restrict", "arc:restrict", new string[0]);
		  
		private ValueSource node     = null;
		private KeywordBase elseKeyword  = null;
		private string keyword = null;
		  
			/// <summary>
			/// Becomes false only when a visibility attribute equals "local" ignoring case; any
			/// other value keeps it true. It is passed into generated code but not read by
			/// IsAuthorized.
			/// </summary>
			public bool LocalOnly = true; // remotevisible
		  
			/// <summary>
			/// 0 means a childless declaration and 1 means a block wrapping child keywords. The
			/// mode decides which compile method is allowed and whether a failed check sets the
			/// response status.
			/// </summary>
			public int Mode = 0;
		  
			/// <summary>
			/// Restriction attributes are kept as expressions and evaluated against the context on
			/// every IsAuthorized call. Null means the attribute was absent, and that check is
			/// skipped.
			/// </summary>
			private ScriptExpression role = null; // init role  
		  
			private ScriptExpression user = null; // init user  
			private ScriptExpression authToken = null; // init authtoken  
			private ScriptExpression authScheme = null; // init authscheme  
			private ScriptExpression method = null; // init method  
		
			/// <summary>
			/// Set from the first result row of the last authenticate or authorize operation in
			/// IsAuthorized. They keep their earlier values when an operation returns no rows.
			/// </summary>
			private string errorMessage = "";
			private string errorCode = "";
			
			
			/// <summary>
			/// Used to compute the script path sent to the authorize operation, relative to the
			/// script root.
			/// </summary>
			private string sourcePath = null;

		#endregion Class Variables

		public RestrictRule(ValueSource source) {
			
			node = source;
			
			this.keyword = KeywordDefinition.GetName(source);
			
			sourcePath = node.Document.FilePath;
			
			this.elseKeyword = null;			
			
			// Having any child nodes switches the rule to block mode.
			CellBatch children = node.GetChildren();
			
			if (!(children == null || children.Count() <= 0))
			{
				
				this.Mode = 1;			
				
			}
			
			if (this.Mode == 0)
			{
				
				// A childless restrict is accepted only directly under the root row-set node, so
				// the parent is validated and its keyword type is checked.
				NodeValidator.Validate(source.GetParent());
				
				if ((! (source.GetParent().Keyword is RowSetNode))) {
					
					throw new KeywordException(GetKeyword(), GetKeyword() + " can only appear at the top of the script.", source);
					
				}
							
			}

			
			int count = 0;
			AttributeEnumerator attributes = source.Attributes.Iterate();
			
			// Names are matched ignoring case. "user" is matched as a prefix, so a name such as
			// "users" also sets the user expression. Any unknown name aborts construction with a
			// KeywordException.
			while (attributes.HasNext()) {
				
				ArgumentItem attribute = (ArgumentItem) attributes.Next();
				
				string name    = attribute.GetName();
				string value    = attribute.GetValue();
				
				if (name.ToLower().StartsWith("user"))                              {
					
					this.user = new ScriptExpression(value, node);
					
				} else if (StringUtil2.EqualsIgnoreCase(name, "role"))                       {
					
					this.role = new ScriptExpression(value, node);
					
				} else if (StringUtil2.EqualsIgnoreCase(name, "authtoken"))                  {
					
					this.authToken = new ScriptExpression(value, node);
					
				} else if (StringUtil2.EqualsIgnoreCase(name, "visibility"))                 {
					
					this.LocalOnly = (! StringUtil2.EqualsIgnoreCase(value, "local"));
					
				} else if (StringUtil2.EqualsIgnoreCase(name, "authscheme"))                 {
					
					this.authScheme = new ScriptExpression(value, node);
					
				} else if (StringUtil2.EqualsIgnoreCase(name, "method"))                     {
					this.method = new ScriptExpression(value, node);
					
				} else {
					throw new KeywordException(GetKeyword(), "Unknown attribute " + name + ".", source);
				}
				
				count++;
				
			}
		}

		/// <summary>
		/// Builds a rule from plain names with no source node, and empty names leave that check
		/// off. Mode stays 0 and node stays null, so Execute does nothing, and CompileDeclaration
		/// skips the node comment.
		/// </summary>
		public RestrictRule(string userName, string roleName, string path)
		{
			
			if (! Helpers.IsEmpty(userName))
			{
				
				this.user = new ScriptExpression(userName, null);
				
			}
			
			if (! Helpers.IsEmpty(roleName))
			{
				
				role = new ScriptExpression(roleName, null);
				
			}	
			
			sourcePath = path;
		}
		
		/// <summary>
		/// In block mode, runs the children in order when authorized, or runs the else keyword if
		/// one is attached. In declaration mode it does nothing.
		/// </summary>
		public void Execute(RequestContext3 context) {
			
			
			if (Mode == 1) {
				
				if ((IsAuthorized(context))) {
					
					CellBatch children = node.GetChildren();
					
					AttributeEnumerator items = children.Iterate();
					
					while (items.HasNext()) {
						ValueSource child = (ValueSource) items.Next();
						KeywordBase childKeyword = (KeywordBase) child.Keyword;
						// Children that carry no keyword are skipped.
						if ((childKeyword != null))
						{
							childKeyword.Execute(context);
						}
					}
					
					
				} else if ((elseKeyword != null)) {
					
					
					elseKeyword.Execute(context);
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Checks the HTTP method first and returns false at once if it is refused, before any
		/// status is set. The user, role and token checks then run in that order, each only while
		/// no earlier one has succeeded. If all fail, the configured operations are tried. On
		/// success with a known user, the user name is stored on the server object.
		/// </summary>
		public bool IsAuthorized(RequestContext3 context) {
			
			WebSession session = WebSessions.Current();
			
			// Without a web session, the method is read from the context's default message rather
			// than from an HTTP request.
			string httpMethod = (session == null) ? context.GetMessage().Get("") : session.GetRequest().GetMethod();
			
			
			
			string allowedMethods = (method == null) ? null : method.Evaluate(context);
			
			// The allowed list is split on commas, semicolons and whitespace. "*" admits any
			// method, and other entries are compared ignoring case, so method="GET, post" admits a
			// POST request. A list with no entries leaves methodAllowed false, and the request is
			// refused.
			if ((allowedMethods != null)) {
				
				bool methodAllowed = false;
				
				string[] methods = StringUtil.Split(allowedMethods, true, new char[]{',',';',' ','\t','\n'}, true, true);
				
				if ( !(methods == null || methods.Length <= 0) )
				{
					
					int index = 0;
					while ((!methodAllowed) && index < methods.Length) {
						
						methodAllowed = ((StringUtil.AreEqual("*", methods[index])) || StringUtil.EqualsIgnoreCase(httpMethod, methods[index]));
						index++;
					}
				}
				
				if ( !(methodAllowed) )
				{
					return false;
				}
				
			}
			

			bool authorized            = false;
			
			string allowedUsers    = (this.user == null) ? null     : this.user.Evaluate(context);
			
			string allowedRoles    = (role == null) ? null     : role.Evaluate(context);
			string[] roles = SplitNames(allowedRoles);
			
			// Tokens are split on the same separators and later compared with exact,
			// case-sensitive equality.
			string[] tokens = (authToken == null) ? null     : StringUtil.Split(authToken.Evaluate(context), true, new char[]{',',';',' ','\t','\n'}, true, true);
			
			string userName = null;
			string token = null;
			bool tokenFromUrl = false;
			
			// The token is looked up in order: three query parameter keys, then the "@"-prefixed
			// auth token parameter, then an "@" segment in the path. The first one found wins.
			if ( !(session == null) ) {
				
				userName = session.GetUser();
				token = session.GetRequest().GetQueryParameter(AuthParamKeys.EvdeFenAuthTokenKey);
				
				if ((token == null)) {
					token = session.GetRequest().GetQueryParameter(AuthParamKeys.MelmeTroAuthTokenKey);
				}
				
				if ((token == null)) {
					token = session.GetRequest().GetQueryParameter(AuthParamKeys.ArcEsbAuthTokenKey);
				}
				
				if ((token == null)) {
					token = session.GetRequest().GetParameter("@" + AuthParamKeys.AuthTokenKey);
					// Becomes true only when the raw URL contains the "@" key after its first
					// character. The flag is passed to the authenticate operation.
					tokenFromUrl = (session.GetRequest().GetRawUrl().IndexOf("@" + AuthParamKeys.AuthTokenKey) > 0);
				}
				
				if ((token == null)) {
					token = GetMarkedSegment(session);
					if ((token != null)) {
						tokenFromUrl = true;
					}
				}
				
			}
			
			
			// When the request supplies no token, the token from the context settings is used.
			// This includes the case with no session.
			if ((token == null)) {
				
				token = context.Settings.AuthToken;
				
			}

			// Needs a session user name. It is compared ignoring case against SplitNames, which
			// for values containing a backslash also yields the SplitDomainNames forms.
			if ( !(allowedUsers == null)
					&& (! Helpers.IsEmpty(userName)) ) {
				authorized = (StringUtil.ContainsIgnoreCase(userName, SplitNames(allowedUsers)));
			}
			
			// userName is set only from the session at this point, so the session is non-null
			// whenever this runs. The first matching role ends the loop.
			if ( !(roles == null)
					&& (! authorized)
					&& (! Helpers.IsEmpty(userName)) ) {
				int index = 0;
				while (index < roles.Length) {
					if ((session.IsInRole(roles[index]))) {
						authorized = true;
						break;
					}
					index++;
				}
			}

			if ( !(tokens == null)
					&& (! authorized)
					&& (! Helpers.IsEmpty(token)) ) {
				int index = 0;
				while (index < tokens.Length) {
					if ((token.Equals(tokens[index]))) {
						authorized = true;
						break;
					}
					index++;
				}
			}

			// The operations run through a FeedQueryContext over a child context. Its settings
			// come from FeatureFlags.Copy, with Parent cleared.
			if ((! authorized)) {
				var childContext = context.CreateChild(context.GetScope(), context.Inputs, context.Outputs);
				childContext.Settings = FeatureFlags.Copy(context.Settings);
				childContext.Settings.Parent = null;
				RequestContext2 apiContext = new FeedQueryContext(childContext);
				
				string scriptPath = Helpers.NormalizePath(sourcePath);
				string rootPath = Helpers.NormalizePath(context.Settings.ScriptRoot);
				
				// Strips the root prefix by its length. For example, a root of "/www" and a script
				// of "/www/api/x.rsb" give "/api/x.rsb".
				if ((scriptPath.IndexOf(rootPath) != -1)
						&& (rootPath.Length < scriptPath.Length)) {
					scriptPath = StringUtil2.Substring(scriptPath, rootPath.Length);
				}
				
				// Works as a block that can be left early with break. First asks the authorize
				// operation about the session user, flagged as a web server user. Only the first
				// result row is read, and "allow" must equal "true" ignoring case. On denial
				// userName is cleared, so a later failure reports 401 unless authentication
				// supplies a user.
				while (true) {
					if ((StringUtil.IsNullOrEmpty(ParameterMapper.AuthorizeOperation) || StringUtil.IsNullOrEmpty(userName))) break;
					
					ColumnSpec2 input = apiContext.NewRow();
					input.Set(AuthParamKeys.UserKey, userName);
					input.Set(AuthParamKeys.RolesKey, "");
					if ( !(session == null) ) {
						input.Set(AuthParamKeys.MethodKey, httpMethod);
						input.Set(AuthParamKeys.IpAddressKey, session.GetRequest().GetRemoteAddress());
					} else {
						input.Set(AuthParamKeys.MethodKey, httpMethod);
					}
					input.Set(AuthParamKeys.ScriptKey, scriptPath);
					input.Set(AuthParamKeys.AuthTokenKey, token);
					input.Set(AuthParamKeys.AllowedUsersKey, allowedUsers);
					input.Set(AuthParamKeys.AllowedRolesKey, allowedRoles);
					input.Set(AuthParamKeys.IsWebServerUserKey, "true");
					
					var results = apiContext.Invoke(ParameterMapper.AuthorizeOperation, input, apiContext.GetOutput());
					
					if (!(results == null || results.Length <= 0)) {
						var result = results[0];
						var allowed = result.Get(AuthParamKeys.AllowKey);
						
						errorMessage = result.Get(AuthParamKeys.ErrorMessageKey);
						errorCode = result.Get(AuthParamKeys.ErrorCodeKey);

						if ((allowed != null) && StringUtil2.EqualsIgnoreCase(allowed, "true")) {
							
							authorized = true;
						}
					}
					
					if ((! authorized)) {
						userName = null;
					}
					break;
				}

				// Skipped once authorized. Otherwise it tries credentials from the Authorization
				// header, authenticates them, and then authorizes again.
				while (true) {
					if ((authorized)) break;

					string password         = "";
					string loginUser      = userName;
					string scheme     = "";
					
					if ( !(session == null) ) {
						
						ResponseMessage message = context.GetMessage("");
						string authorization = message.Get("Authorization");
						
						if ( !(authorization == null || authorization.Length <= 0) )
						{
							
							// Needs a scheme and a value separated by a space. Basic decodes
							// base64 and splits at the first colon, so "u1:p1" gives user "u1" and
							// password "p1". Bearer uses the fixed user "SSO" with the credential
							// as the password. Other schemes keep the session user and an empty
							// password but still pass the scheme on.
							string[] parts = StringUtil2.Split(authorization, " ");
							if (parts.Length > 1) {
								scheme = parts[0];

								var credentials = parts[1];

								if (scheme.ToLower().Equals("basic")) {
									loginUser = Helpers.DecodeBase64(credentials);
									int separator = loginUser.IndexOf(':');
									if ((separator >= 0)) {
										password = StringUtil2.Substring(loginUser, separator + 1);
										loginUser = StringUtil2.Substring(loginUser, 0, separator);
									}
								} else if (scheme.ToLower().Equals("bearer")) {
									loginUser = "SSO";
									password = credentials;
								}
							}
						}
					}

					// Runs when an authenticate operation is configured and there is a login user
					// or a token. An allow result does not authorize by itself. It only sets
					// userName, ending as the result's user unless Helpers.SameText finds the
					// session user equal to it.
					if ((! StringUtil.IsNullOrEmpty(ParameterMapper.AuthenticateOperation))
							&& ((! Helpers.IsEmpty(loginUser)) || (! Helpers.IsEmpty(token)))) {
						ColumnSpec2 login = apiContext.NewRow();
						login.Set(AuthParamKeys.UserKey, loginUser);
						login.Set(AuthParamKeys.PasswordKey, password);
						login.Set(AuthParamKeys.AuthMethodKey, scheme);
						login.Set(AuthParamKeys.AuthTokenKey, token);
						login.Set(AuthParamKeys.AuthTokenFromUrlKey, System.Convert.ToString(tokenFromUrl));

						var results = apiContext.Invoke(ParameterMapper.AuthenticateOperation, login, apiContext.GetOutput());

						if (!(results == null || results.Length <= 0)) {
							var result = results[0];
							var allowed = result.Get(AuthParamKeys.AllowKey);
							
							errorMessage = result.Get(AuthParamKeys.ErrorMessageKey);
							errorCode = result.Get(AuthParamKeys.ErrorCodeKey);

							if ((allowed != null) && StringUtil2.EqualsIgnoreCase(allowed, "true")) {
								if ((session != null)) {
									userName = session.GetUser();
								}
								if ((Helpers.IsEmpty(userName))) {
									userName = result.Get(AuthParamKeys.UserKey);
								} else if (! Helpers.SameText(userName, result.Get(AuthParamKeys.UserKey))) {
									userName = result.Get(AuthParamKeys.UserKey);
								}
							}
						}
					}

					// The second authorize call is not flagged as a web server user and omits the
					// token key. It needs a user or a token, and its result alone decides
					// authorized.
					if (! (StringUtil.IsNullOrEmpty(ParameterMapper.AuthorizeOperation) || (Helpers.IsEmpty(userName) && Helpers.IsEmpty(token)) ))
					{
						ColumnSpec2 input = apiContext.NewRow();
						input.Set(AuthParamKeys.UserKey, userName);
						input.Set(AuthParamKeys.RolesKey, "");
						if ( !(session == null) ) {
							input.Set(AuthParamKeys.MethodKey, httpMethod);
							input.Set(AuthParamKeys.IpAddressKey, session.GetRequest().GetRemoteAddress());
						} else {
							input.Set(AuthParamKeys.MethodKey, httpMethod);
						}

						input.Set(AuthParamKeys.ScriptKey, scriptPath);
						input.Set(AuthParamKeys.AllowedUsersKey, allowedUsers);
						input.Set(AuthParamKeys.AllowedRolesKey, allowedRoles);
						input.Set(AuthParamKeys.IsWebServerUserKey, "false");
						
						var results = apiContext.Invoke(ParameterMapper.AuthorizeOperation, input, apiContext.GetOutput());
						
						if (!(results == null || (results.Length <= 0))) {
							
							var result = results[0];
							var allowed = result.Get(AuthParamKeys.AllowKey);
							
							errorMessage = result.Get(AuthParamKeys.ErrorMessageKey);
							errorCode = result.Get(AuthParamKeys.ErrorCodeKey);

							if ((allowed != null) && StringUtil2.EqualsIgnoreCase(allowed, "true")) {
								authorized = true;
							}
						}
					}

					break;
				}
			}
			
			// Stores the name on the "_rsb" server object variable of the context.
			if (authorized && (! Helpers.IsEmpty(userName))) {
				var serverObject = (ServerObject) context.Variables.Get("_rsb");
				serverObject.User = userName;
			}

			// Only declaration-mode failures with a session get here. authScheme defaults to
			// Basic, and values other than the four listed set no header. The status is 401 when
			// no user was identified and 403 when a known user was refused.
			if ((Mode != 1)
					&& (! authorized)
					&& (session != null)) {
				ResponseMessage message = context.GetMessage("");
				
				string schemes = (authScheme == null) ? "Basic" : authScheme.Evaluate(context);
				
				if (StringUtil.EqualsIgnoreCase(schemes, "Basic")) {
					message.Set("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
				}
				if (StringUtil.EqualsIgnoreCase(schemes, "NTLM")) {
					message.Set("WWW-Authenticate", "NTLM");
				}
				if (StringUtil.EqualsIgnoreCase(schemes, "Negotiate")) {
					message.Set("WWW-Authenticate", "Negotiate");
				}
				if (StringUtil.EqualsIgnoreCase(schemes, "Digest")) {
					message.Set("WWW-Authenticate", "Digest");
				}
				
				ResponseMessage response = context.GetMessage("_response");
				if (Helpers.IsEmpty(userName)) {
					response.Set("statuscode", "401");
					response.Set("statusdescription", "Unauthorized.");
					session.GetResponse().SetStatus(401, "Unauthorized.");
				} else {
					response.Set("statuscode", "403");
					response.Set("statusdescription", "Forbidden.");
					session.GetResponse().SetStatus(403, "Forbidden.");
				}
			}
			
			return authorized;
		}
		
		/// <summary>
		/// Returns the error message from the last operation run by IsAuthorized.
		/// </summary>
		public string GetOutcome() {
			return this.errorMessage;
		}
		/// <summary>
		/// Returns the error code from the last operation run by IsAuthorized.
		/// </summary>
		public string GetStatus() {
			return this.errorCode;
		}
		
		/// <summary>
		/// Accepts only else keywords, and any other source is ignored. The else node is attached
		/// to this rule's node, and Execute and CompileBlock use it.
		/// </summary>
		public void AttachElse(ValueSource source) {
			
			if ((source.Keyword is ElseKeyword)) {
				node.Attach(source);
				this.elseKeyword = (ElseKeyword) source.Keyword;
			}
		}
		public static string GetMarkedSegment(WebSession session) {
			
			if (session == null) {
				return null;
			}
			
			string marked = null;
			string path = session.GetRequest().GetPath();
			string basePath = session.GetRequest().GetApplicationPath();
			string rest = StringUtil2.Substring(path, basePath.Length);
			if (rest.Length > 1) {
				string[] segments = StringUtil2.Split(rest, "/");
				foreach (var segment in segments) {
					if ((segment.StartsWith("@")) && (segment.Length > 1)) {
						marked = StringUtil2.Substring(segment, 1);
						break;
					}
				}
			}
			return marked;
		}
		
		/// <summary>
		/// Returns null for null or empty input. Space is not a separator here, so names may
		/// contain spaces. When there is a backslash, each name is interleaved with the
		/// SplitDomainNames entry at the same index, so both forms are compared.
		/// </summary>
		private static string[] SplitNames(string value) {
			
			if ((StringUtil.IsNullOrEmpty(value))) {
				return null;
			}

			string[] names = StringUtil.Split(value, true, new char[]{',',';','\t','\n'}, true, true);
			if (value.IndexOf('\\') < 0) {
				return names;
			}

			string[] domainNames = StringUtil.SplitDomainNames(value, true, new char[]{',',';','\t','\n'}, true, true, true);
			string[] combined = new string[names.Length + domainNames.Length];
			for (int index = 0; index < names.Length && index < domainNames.Length; index++) {
				combined[index * 2] = names[index];
				combined[index * 2 + 1] = domainNames[index];
			}
				
			return combined;
		}
		
		public string GetKeyword() {
			return this.keyword;
		}
		
		/// <summary>
		/// Block mode compiles to an if around a constructed rule's authorization call. Children
		/// are compiled inside it, and the else keyword goes in an else branch. Only
		/// DefaultCodeBuilder is supported.
		/// </summary>
		public void WriteCompiled(CodeBuilderBase builder) {
			
			if (Mode == 0) {
				throw new SinkException(ServiceNames.ErrorCode(GetKeyword(), "compile"), "The file RSBRestrictKeyWord only should be compiled via RSBRootKeyWord.");
			}
			if ((builder is DefaultCodeBuilder)) {
				CompileBlock((DefaultCodeBuilder) builder);
			} else {
				builder.ThrowUnsupported(GetKeyword());
			}
		}
		private void CompileBlock(DefaultCodeBuilder builder) {
			
			if ( !(node == null) ) {
				builder.WriteNodeComment(node).NewLine();
			}
			
			builder.Write("if (");
			builder.WriteConstructorCall("RSBRestrictKeyWord", GetKeyword(), Mode, this.user, role, authToken, LocalOnly, authScheme, method, "getFileBeingParsed()").Write(".isAuthorized(");
			builder.WriteCurrentContext().Write(")) {").NewLine().Indent();
			
			CellBatch children = node.GetChildren();
			
			AttributeEnumerator items = children.Iterate();
			
			while (items.HasNext()) {
				ValueSource child = (ValueSource) items.Next();
				KeywordBase childKeyword = (KeywordBase) child.Keyword;
				
				if ((childKeyword != null)) {
					childKeyword.WriteCompiled(builder);
				}
			}
			
			if ( !(elseKeyword == null) ) {
				
				builder.Outdent().Write("} else {").NewLine().Indent();

				elseKeyword.WriteCompiled(builder);
				
			}
			
			builder.Outdent().Write("}").NewLine();
		}
		
		/// <summary>
		/// Declaration mode compiles to a variable declaration holding the constructed rule, and
		/// the variable's name is returned. Unsupported builders throw through ThrowUnsupported.
		/// </summary>
		public string CompileToString(CodeBuilderBase builder) {
			
			if (Mode == 1) {
				throw new SinkException(ServiceNames.ErrorCode(GetKeyword(), "compile"), "The block RSBRestrictKeyWord only should not be compiled via compileInit.");
			}
			if ((builder is DefaultCodeBuilder)) {
				return this.CompileDeclaration((DefaultCodeBuilder) builder);
			}
			else {
				builder.ThrowUnsupported(GetKeyword());
			}
			
			return null;
		}
		
		private string CompileDeclaration(DefaultCodeBuilder builder) {
			
			if ( !(node == null) ) {
				builder.WriteNodeComment(node).NewLine();
			}
						
			string variable = builder.DeclareNew("RSBRestrictKeyWord", GetKeyword(), Mode, this.user, role, authToken, LocalOnly, authScheme, method, "getFileBeingParsed()");
			
			
			builder.EndStatement();
			
			return variable;
		}

		/// <summary>
		/// Replaces the path used to build the script path for the authorize operation.
		/// </summary>
		public void SetSourcePath(string path) {
			sourcePath = path;
		}
	}
}

/*
 * Turns a restrict element of a parsed script into an access check that is applied at run time or
 * emitted as generated code. The constructor reads the attributes into expressions and picks a
 * phase. An element with children becomes a block (phase 1) that guards them and an optional else
 * block. An element without children (phase 0) must sit directly under the root and gates the
 * whole script. IsAuthorized evaluates the expressions per request, falls back to the configured
 * authenticate and authorize scripts, and in phase 0 also writes the challenge header and status.
 * The last script result is kept in userName and authToken for GetUserName and GetAuthToken.
 */
using System;

namespace Ado.Email
{
    /// <summary>
    /// Wraps the RSBRestrictKeyWord.
    /// </summary>
    internal sealed class RestrictKeyword : ScriptNode, IScriptBlock
    {
            
        /// <summary>
        /// Static spec with the accepted spellings of the keyword and an empty attribute array; the
        /// constructor resolves the element's name against it.
        /// </summary>
        internal static KeywordSpec KeywordDefinition = new KeywordSpec("restrict", "rsb:restrict", "api:restrict", "arc:restrict", new string[]{});

        /// <summary>
        /// The parsed element; it stays null when the object is built with the three-string
        /// constructor.
        /// </summary>
        private ScriptElement element = null;

        /// <summary>
        /// The block that runs when the request is not authorized.
        /// </summary>
        private ScriptNode elseBlock = null;
        
        /// <summary>
        /// Resolved keyword name, used in error messages and emitted code; it stays null with the
        /// three-string constructor.
        /// </summary>
        private string name = null;

        /// <summary>
        /// Becomes false only when the visibility attribute equals "local", ignoring case; it is
        /// passed into the emitted constructor call.
        /// </summary>
        public bool isPublic = true;

        /// <summary>
        /// 0 means a top-level gate with no children, 1 means a block wrapping children; EmitCode
        /// works only for phase 1 and CompileBlock only for phase 0.
        /// </summary>
        public int phase = 0;
        /// <summary>
        /// Each expression is evaluated on every IsAuthorized call; a null field means the
        /// attribute was absent, so that check is skipped.
        /// </summary>
        private ScriptExpression roles = null;
        private ScriptExpression users = null;
        private ScriptExpression authTokens = null;
        private ScriptExpression authScheme = null;
        private ScriptExpression methods = null;
        /// <summary>
        /// Hold the ResultUser and ResultToken values from the most recent script run, and stay
        /// empty strings until one runs.
        /// </summary>
        private String userName = "";
        private String authToken = "";

        /// <summary>
        /// Source file path of the script, shortened against the root path to form the resource
        /// value passed to the authorize script.
        /// </summary>
        private String resourcePath = null;

        public RestrictKeyword(ScriptElement scriptElement)
        {
            element = scriptElement;

            name = KeywordDefinition.ResolveName(scriptElement);
            resourcePath = this.element.SourceFile.Path;
            elseBlock = null;
            RowValues children = this.element.GetChildren();
            // Any child element makes this a block keyword.
            if (children != null && children.Count() > 0)
            {
                phase = 1;
            }
            // A childless restrict is a whole-script gate, so it is rejected unless its parent is
            // the root keyword.
            if (0 == phase)
            {
                ScriptHelper.CheckNotNull(scriptElement.GetParent());
                if (!(scriptElement.GetParent().Keyword is RootKeyword))
                {
                    throw new ScriptException(GetName(), GetName() + " can only appear at the top of the script.", scriptElement);
                }
            }
            // Each attribute maps to one field and an unknown name throws; a repeated attribute
            // overwrites the earlier value.
            for (NodeEnumerator attributes = scriptElement.Attributes.Enumerate(); attributes.HasNext(); )
            {
                ScriptAttribute attribute = (ScriptAttribute)attributes.Next();
                String attributeName = attribute.GetName();
                String value = attribute.GetValue();
                // Prefix match, so any attribute whose name starts with "user" (for example
                // "users") fills the user list.
                if (attributeName.ToLower().StartsWith("user"))
                {
                    users = new ScriptExpression(value, this.element);
                    continue;
                }
                if (TextUtil.EqualsIgnoreCase(attributeName, "role"))
                {
                    roles = new ScriptExpression(value, this.element);
                    continue;
                }
                if (TextUtil.EqualsIgnoreCase(attributeName, "authtoken"))
                {
                    authTokens = new ScriptExpression(value, this.element);
                    continue;
                }
                if (TextUtil.EqualsIgnoreCase(attributeName, "visibility"))
                {
                    this.isPublic = !TextUtil.EqualsIgnoreCase(value, "local");
                    continue;
                }
                if (TextUtil.EqualsIgnoreCase(attributeName, "authscheme"))
                {
                    authScheme = new ScriptExpression(value, this.element);
                    continue;
                }
                if (TextUtil.EqualsIgnoreCase(attributeName, "method"))
                {
                    this.methods = new ScriptExpression(value, this.element);
                    continue;
                }
                throw new ScriptException(GetName(), "Unknown attribute " + attributeName + ".", scriptElement);
            }

        }

        /// <summary>
        /// Builds a check without a script element: null or empty arguments leave the matching
        /// expression null, the expressions get a null element, and phase stays 0.
        /// </summary>
        public RestrictKeyword(string allowedUsers, string allowedRoles, string path)
        {
            if (!StringUtil.IsNullOrEmpty(allowedUsers))
            {
                users = new ScriptExpression(allowedUsers, null);
            }
            if (!StringUtil.IsNullOrEmpty(allowedRoles))
            {
                roles = new ScriptExpression(allowedRoles, null);
            }
            resourcePath = path;
        }

        /// <summary>
        /// Does nothing outside phase 1. If access is granted, each child that has a keyword is
        /// applied in order; otherwise only the attached else block is applied, if there is one.
        /// </summary>
        public void ApplyAuthorization(ExecutionContext context)
        {
            if (phase != 1)
            {
                return;
            }
            if (IsAuthorized(context))
            {
                RowValues children = element.GetChildren();
                for (NodeEnumerator nodes = children.Enumerate(); nodes.HasNext(); )
                {
                    ScriptElement child = (ScriptElement)nodes.Next();
                    ScriptNode node = (ScriptNode)child.Keyword;
                    if (node != null)
                    {
                        node.ApplyAuthorization(context);
                    }
                }
            }
            else
            {
                if (elseBlock != null)
                {
                    elseBlock.ApplyAuthorization(context);
                }
            }
        }

        /// <summary>
        /// Checks run in this order: HTTP method filter, allowed users, roles, tokens, then the
        /// authorize and authenticate scripts. The method filter alone can reject; every later
        /// check can only grant.
        /// </summary>
        public bool IsAuthorized(ExecutionContext context)
        {
            // Without a current request, the method comes from the context input under the empty
            // key.
            RequestInfo request = ContextHolder.GetCurrentRequest();
            string
                method = request == null ? context.GetInput().Get("") : request.GetRequest().GetMethod();
            string
                allowedMethods = methods == null ? null : methods.Evaluate(context);
            // Separators are comma, semicolon, space, tab and newline; "*" matches any method and
            // other entries compare ignoring case. For example "GET, post" with method POST splits
            // to GET and post, and the second entry matches. If the split yields no entries,
            // methodAllowed stays false and the call returns false.
            if (allowedMethods != null)
            {
                bool methodAllowed = false;

                string[] methodList = StringUtil2.Split(allowedMethods, true, new char[]
                    {
                        ',', ';', ' ', '\t', '\n'
                    }, true, true);
                if (methodList != null && methodList.Length > 0)
                {
                    for (int index = 0;
                         (!methodAllowed && index < methodList.Length);
                         index ++)
                    {
                        methodAllowed = StringUtil2.AreEqual("*", methodList[index]) || StringUtil2.EqualsIgnoreCase(method, methodList[index]);
                    }
                }

                if (!methodAllowed)
                {
                    return false;
                }
            }
            bool authorized = false;

            string allowedUsers = users == null ? null : users.Evaluate(context);
            string allowedRoles = roles == null ? null : roles.Evaluate(context);
            // Role names may expand to both domain-qualified and domain-stripped forms (see
            // SplitNames).
            string[] roleList = SplitNames(allowedRoles);

            string[] tokenList = authTokens == null ? null : StringUtil2.Split(authTokens.Evaluate(context), true, new char[]
            {
                ',', ';', ' ', '\t', '\n'
            }, true, true);

            string user = null;

            string token = null;
            bool tokenInUrl = false;
            // Token lookup order is the three auth token headers, then the "@"-prefixed request
            // parameter, then an "@" path segment. tokenInUrl is set when the query string
            // contains the parameter name or when the token came from the path.
            if (request != null)
            {
                user = request.GetUserName();

                token = request.GetRequest().GetHeader(AuthParams.AuthTokenHeader);
                if (token == null)
                {
                    token = request.GetRequest().GetHeader(AuthParams.AuthTokenAltHeader);
                }
                if (token == null)
                {
                    token = request.GetRequest().GetHeader(AuthParams.LegacyAuthTokenHeader);
                }
                if (token == null)
                {
                    token = request.GetRequest().GetParameter("@" + AuthParams.AuthToken);
                    tokenInUrl = request.GetRequest().GetQueryString().IndexOf("@" + AuthParams.AuthToken) >= 0;
                }
                if (token == null)
                {
                    token = GetPathVariable(request);
                    if (token != null)
                    {
                        tokenInUrl = true;
                    }
                }
            }
            // Used when no request supplied a token, including when there is no request at all.
            if (token == null)
            {
                token = context.RequestState.AuthToken;
            }
            // User and role checks need a non-empty user name from the request.
            if (allowedUsers != null && !StringUtil.IsNullOrEmpty(user))
            {
                authorized = StringUtil2.ContainsIgnoreCase(user, SplitNames(allowedUsers));
            }
            if (roleList != null && !authorized && !StringUtil.IsNullOrEmpty(user))
            {
                for (int index = 0;
                     index < roleList.Length;
                     index ++)
                {
                    if (request.IsInRole(roleList[index]))
                    {
                        authorized = true;
                        break;
                    }
                }
            }
            if (tokenList != null && !authorized && !StringUtil.IsNullOrEmpty(token))
            {
                for (int index = 0;
                     index < tokenList.Length;
                     index ++)
                {
                    // Token comparison is exact and case-sensitive, unlike the user and method
                    // checks.
                    if (token.Equals(tokenList[index]))
                    {
                        authorized = true;
                        break;
                    }
                }
            }
            // Fallback path: the scripts run in a new context whose request state comes from
            // RequestCache.Copy and has its Handler cleared.
            if (!authorized)
            {
                ExecutionContext authContext = context.CreateContext(context.GetWriter(), context.Scope, context.Options);

                authContext.RequestState = RequestCache.Copy(context.RequestState);
                authContext.RequestState.Handler = null;
                ScriptRunner runner = new ScriptEngine(authContext);
                // The root path is located anywhere in the resource, and then root.Length
                // characters are cut from the front. For example "/app/www/a.rsb" with root
                // "/app/www" becomes "/a.rsb".
                string resource = StringUtil.NormalizePath(resourcePath);
                string root = StringUtil.NormalizePath(context.RequestState.RootPath);
                if (resource.IndexOf(root) != -1 && root.Length < resource.Length)
                {
                    resource = TextUtil.SubstringFrom(resource, root.Length);
                }
                // First authorize run, for a user the request already identified; the script sees
                // Authenticated as "true" and the token.
                if (!StringUtil2.IsNullOrEmpty(AuthScripts.AuthorizeScript)
                    && !StringUtil2.IsNullOrEmpty(user))
                {
                    RowItem input = runner.CreateRow();

                    input.Set(AuthParams.User, user);
                    input.Set(AuthParams.Extra, "");

                    if (request != null)
                    {
                        input.Set(AuthParams.Method, method);
                        input.Set(AuthParams.RemoteAddress, request.GetRequest().GetRemoteAddress());
                    }
                    else
                    {
                        input.Set(AuthParams.Method, method);
                    }
                    input.Set(AuthParams.Resource, resource);
                    input.Set(AuthParams.AuthToken, token);
                    input.Set(AuthParams.Users, allowedUsers);
                    input.Set(AuthParams.Roles, allowedRoles);
                    input.Set(AuthParams.Authenticated, "true");
                    RowItem[] results = runner.RunScript(AuthScripts.AuthorizeScript, input, runner.GetResultWriter());
                    // Only the first result row is read; userName and authToken are overwritten
                    // even when access is refused.
                    if (results != null && results.Length > 0)
                    {
                        RowItem result = results[0];

                        string
                            authorizedValue = result.Get(AuthParams.Authorized);
                        userName = result.Get(AuthParams.ResultUser);
                        authToken = result.Get(AuthParams.ResultToken);
                        if (authorizedValue != null && TextUtil.EqualsIgnoreCase(authorizedValue, "true"))
                        {
                            authorized = true;
                        }
                    }
                    // Clearing the user makes the credential parsing below fall back to the
                    // Authorization header instead of the request identity.
                    if (!authorized)
                    {
                        user = null;
                    }
                }
                // Basic credentials are decoded and split at the first colon, so decoded
                // "admin:pw" gives login "admin" and password "pw". Bearer sets login "SSO" and
                // passes the token as the password. Any other scheme leaves login as the current
                // user.
                if (!authorized)
                {
                    string
                        password = "",
                        login = user,
                        scheme = "";
                    if (request != null)
                    {
                        // The headers come from the context item under the empty key, and are read
                        // only when a request exists.
                        HeaderCollection headers = context.GetItem("");
                        string
                            authorization = headers.Get("Authorization");
                        if (authorization != null && authorization.Length > 0)
                        {
                            string[] parts = TextUtil.Split(authorization, " ");
                            if (parts.Length > 1)
                            {
                                scheme = parts[0];
                                string
                                    credentials = parts[1];

                                if (scheme.ToLower().Equals("basic"))
                                {
                                    login = StringUtil.DecodeBase64(credentials);
                                    int separator = login.IndexOf(':');

                                    if (separator >= 0)
                                    {
                                        password = TextUtil.SubstringFrom(login, separator + 1);
                                        login = TextUtil.Substring(login, 0, separator);
                                    }
                                }
                                else
                                {
                                    if (scheme.ToLower().Equals("bearer"))
                                    {
                                        login = "SSO";
                                        password = credentials;
                                    }
                                }
                            }
                        }
                    }
                    // Runs when there is a login or a token to check; tokenInUrl is passed as the
                    // text of the boolean.
                    if (!StringUtil2.IsNullOrEmpty(AuthScripts.AuthenticateScript)
                        && (!StringUtil.IsNullOrEmpty(login) || !StringUtil.IsNullOrEmpty(token)))
                    {
                        RowItem authInput = runner.CreateRow();
                        authInput.Set(AuthParams.User, login);
                        authInput.Set(AuthParams.Password, password);
                        authInput.Set(AuthParams.AuthScheme, scheme);
                        authInput.Set(AuthParams.AuthToken, token);
                        authInput.Set(AuthParams.TokenInUrl, System.Convert.ToString(tokenInUrl));
                        RowItem[] results = runner.RunScript(AuthScripts.AuthenticateScript, authInput, runner.GetResultWriter());
                        if (results != null && results.Length > 0)
                        {
                            RowItem result = results[0];

                            string
                                authorizedValue = result.Get(AuthParams.Authorized);
                            userName = result.Get(AuthParams.ResultUser);
                            authToken = result.Get(AuthParams.ResultToken);
                            // A successful authenticate does not grant access on its own. In every
                            // branch below, user ends up equal to the script's User value, which
                            // the second authorize run then judges.
                            if (authorizedValue != null && TextUtil.EqualsIgnoreCase(authorizedValue, "true"))
                            {
                                if (request != null)
                                {
                                    user = request.GetUserName();
                                }
                                if (StringUtil.IsNullOrEmpty(user))
                                {
                                    user = result.Get(AuthParams.User);
                                }
                                else
                                {
                                    if (!StringUtil.AreEqual(user, result.Get(AuthParams.User)))
                                    {
                                        user = result.Get(AuthParams.User);
                                    }
                                }
                            }
                        }
                    }
                    // Second authorize run, with Authenticated "false" and no AuthToken in the
                    // input; it runs when a user or a token is present.
                    if (!StringUtil2.IsNullOrEmpty(AuthScripts.AuthorizeScript)
                        && (!StringUtil.IsNullOrEmpty(user) || !StringUtil.IsNullOrEmpty(token)))
                    {
                        RowItem input = runner.CreateRow();

                        input.Set(AuthParams.User, user);
                        input.Set(AuthParams.Extra, "");

                        if (request != null)
                        {
                            input.Set(AuthParams.Method, method);
                            input.Set(AuthParams.RemoteAddress, request.GetRequest().GetRemoteAddress());
                        }
                        else
                        {
                            input.Set(AuthParams.Method, method);
                        }
                        input.Set(AuthParams.Resource, resource);
                        input.Set(AuthParams.Users, allowedUsers);
                        input.Set(AuthParams.Roles, allowedRoles);
                        input.Set(AuthParams.Authenticated, "false");
                        RowItem[] results = runner.RunScript(AuthScripts.AuthorizeScript, input, runner.GetResultWriter());
                        if (results != null && results.Length > 0)
                        {
                            RowItem result = results[0];

                            string
                                authorizedValue = result.Get(AuthParams.Authorized);
                            userName = result.Get(AuthParams.ResultUser);
                            authToken = result.Get(AuthParams.ResultToken);
                            if (authorizedValue != null && TextUtil.EqualsIgnoreCase(authorizedValue, "true"))
                            {
                                authorized = true;
                            }
                        }
                    }
                }
            }
            // The granted user is recorded on the ResponseOverride stored under "_rsb".
            if (authorized && !StringUtil.IsNullOrEmpty(user))
            {
                ResponseOverride responseOverride = (ResponseOverride)context.Items.Get("_rsb");
                responseOverride.User = user;
            }
            // Only the top-level gate answers a refusal itself; in phase 1 the caller chooses the
            // else block.
            if (phase != 1)
            {
                if (authorized)
                {
                    return true;
                }
                if (request != null)
                {
                    HeaderCollection headers = context.GetItem("");
                    // Defaults to Basic. Only a value that equals one of the four names exactly
                    // (ignoring case) sets a challenge header, so a combined value such as
                    // "Basic,NTLM" sets none.
                    string
                        schemes = authScheme == null ? "Basic" : authScheme.Evaluate(context);
                    if (StringUtil2.EqualsIgnoreCase(schemes, "Basic"))
                    {
                        headers.Set("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
                    }
                    if (StringUtil2.EqualsIgnoreCase(schemes, "NTLM"))
                    {
                        headers.Set("WWW-Authenticate", "NTLM");
                    }
                    if (StringUtil2.EqualsIgnoreCase(schemes, "Negotiate"))
                    {
                        headers.Set("WWW-Authenticate", "Negotiate");
                    }
                    if (StringUtil2.EqualsIgnoreCase(schemes, "Digest"))
                    {
                        headers.Set("WWW-Authenticate", "Digest");
                    }
                    HeaderCollection response = context.GetItem("_response");
                    // No identified user gives 401 so the client can send credentials; a known but
                    // refused user gives 403.
                    if (StringUtil.IsNullOrEmpty(user))
                    {
                        response.Set("statuscode", "401");
                        response.Set("statusdescription", "Unauthorized.");
                        request.GetResponse().SetStatus(401, "Unauthorized.");
                    }
                    else
                    {
                        response.Set("statuscode", "403");
                        response.Set("statusdescription", "Forbidden.");
                        request.GetResponse().SetStatus(403, "Forbidden.");
                    }
                }
            }
            return authorized;
        }

        /// <summary>
        /// Returns the script's ResultUser from the last IsAuthorized call, which may be null if
        /// the result row lacked it.
        /// </summary>
        public String GetUserName()
        {
            return userName;
        }

        public string GetAuthToken()
        {
            return authToken;
        }

        /// <summary>
        /// Stores the KeyWord that comes after this one in the RSB.
        /// </summary>
        public void SetElseBlock(ScriptElement next)
        {
            // Only an AuthBlock keyword is attached and kept as the else branch; any other element
            // is ignored.
            if (next.Keyword is AuthBlock)
            {
                this.element.Attach(next);
                elseBlock = (AuthBlock)next.Keyword;
            }
        }

        public static string GetPathVariable(RequestInfo request)
        {
            string
                variable = null;

            if (request != null)
            {
                string
                    path = request.GetRequest().GetPath(),
                    applicationPath = request.GetRequest().GetApplicationPath(),
                    relativePath = TextUtil.SubstringFrom(path, applicationPath.Length);
                if (relativePath.Length > 1)
                {
                    string[] segments = TextUtil.Split(relativePath, "/");
                    foreach (string segment in segments)
                    {
                        if (segment.StartsWith("@") && segment.Length > 1)
                        {
                            variable = TextUtil.SubstringFrom(segment, 1);
                            break;
                        }
                    }
                }
            }

            return variable;
        }

        /// <summary>
        /// Returns null for empty input. Space is not a separator here, so names may contain
        /// spaces. Without a backslash the plain split is returned. With one, full and
        /// domain-stripped names are interleaved, so "DOM\\svc;web" gives DOM\svc, svc, web, web.
        /// The loop stops at the shorter list, so unmatched slots stay null.
        /// </summary>
        private static string[] SplitNames(string names)
        {
            if (StringUtil2.IsNullOrEmpty(names))
            {
                return null;
            }
            else
            {
                string[] fullNames = StringUtil2.Split(names, true, new char[]{',', ';', '\t', '\n'}, true, true);
                if (names.IndexOf('\\') < 0)
                {
                    return fullNames;
                }
                else
                {
                    string[] shortNames = StringUtil2.SplitStripDomain(names, true, new char[]{',', ';', '\t', '\n'}, true, true, true);
                    string[] combined = new string[fullNames.Length + shortNames.Length];
                    for (int index = 0;
                         (index < fullNames.Length && index < shortNames.Length);
                         index ++)
                    {
                        combined[(index * 2)] = fullNames[index];
                        combined[(index * 2) + 1] = shortNames[index];
                    }
                    return combined;
                }
            }
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Phase 0 throws because a top-level gate is compiled through CompileBlock. A CodeEmitter
        /// receives the full if block; any other writer receives only the name.
        /// </summary>
        public void EmitCode(ICodeWriter writer)
        {
            if (phase == 0)
            {
                throw new CompilerException(KeywordSpec.BuildErrorCode(GetName(), "compile"), "The file RSBRestrictKeyWord only should be compiled via RSBRootKeyWord.");
            }

            if (writer is CodeEmitter)
            {
                WriteAuthorizationBlock((CodeEmitter)writer);
            }
            else
            {
                writer.WriteName(GetName());
            }
        }

        /// <summary>
        /// Emits "if (new RSBRestrictKeyWord(args).isAuthorized(context)) { children } else { else
        /// block }". The constructor argument order matches WriteDeclaration, and the else branch
        /// is written only when an else block is attached.
        /// </summary>
        private void WriteAuthorizationBlock(CodeEmitter emitter)
        {
            if (this.element != null)
            {
                emitter.WriteSourceInfo(this.element).NewLine();
            }
            emitter.Write("if (");
            emitter.WriteNew("RSBRestrictKeyWord", GetName(), phase, users, roles, authTokens, isPublic, authScheme, methods, "getFileBeingParsed()").Write(".isAuthorized(");
            emitter.WriteContext().Write(")) {").NewLine().Indent();

            RowValues children = element.GetChildren();
            for (NodeEnumerator nodes = children.Enumerate(); nodes.HasNext(); )
            {
                ScriptElement child = (ScriptElement)nodes.Next();
                ScriptNode node = (ScriptNode)child.Keyword;
                if (node != null)
                {
                    node.EmitCode(emitter);
                }
            }
            if (elseBlock != null)
            {
                emitter.Outdent().Write("} else {").NewLine().Indent();
                elseBlock.EmitCode(emitter);
            }
            emitter.Outdent().Write("}").NewLine();
        }

        /// <summary>
        /// Mirrors EmitCode: phase 1 throws, phase 0 declares a variable and returns its name, and
        /// a writer that is not a CodeEmitter gets the name and a null return.
        /// </summary>
        public string CompileBlock(ICodeWriter writer)
        {
            if (phase == 1)
            {
                throw new CompilerException(KeywordSpec.BuildErrorCode(GetName(), "compile"), "The block RSBRestrictKeyWord only should not be compiled via compileInit.");
            }

            if (writer is CodeEmitter)
            {
                return WriteDeclaration((CodeEmitter)writer);
            }
            else
            {
                writer.WriteName(GetName());
                return null;
            }
        }

        private string WriteDeclaration(CodeEmitter emitter)
        {
            if (this.element != null)
            {
                emitter.WriteSourceInfo(this.element).NewLine();
            }
            // Declares the checker with the same arguments and order as the inline form in
            // WriteAuthorizationBlock; the emitter is flushed before the variable name is
            // returned.
            string             variable = emitter.DeclareVariable("RSBRestrictKeyWord", GetName(), phase, users, roles, authTokens, isPublic, authScheme, methods, "getFileBeingParsed()");
            emitter.Flush();

            return variable;
        }

        /// <summary>
        /// Replaces the path used to compute the resource passed to the authorize script.
        /// </summary>
        public void SetResourcePath(string path)
        {
            resourcePath = path;
        }
    }
}

/*
 * Enforces a restrict element in a query script: it is built from a parsed node's attributes or
 * from plain strings, decides per request whether the caller may proceed, and emits code for
 * itself. A node with children becomes a block form (stage 1) whose children run only when
 * CheckAccess passes, with an optional else block otherwise. A childless node (stage 0) must sit
 * directly under the root and compiles to a standalone construction. CheckAccess tries the local
 * user, role and token lists first, then Authorize, Login and a second Authorize call through an
 * ApiClient, and on failure writes challenges and a 401 or 403.
 */
using System;

namespace QueryEngine
{
	internal sealed class RestrictStatement : ScriptElement, ICompilable
	{
		/// <summary>
		/// Parsed node this statement came from; its children are the guarded body. It stays null
		/// when the string-based constructor is used.
		/// </summary>
		private NavigatorNode source;
		/// <summary>
		/// Else section attached by AttachElseBlock; ApplyTo runs it when access is denied and
		/// WriteCode emits it as the else branch.
		/// </summary>
		private ScriptElement block;
		private string fileBeingParsed = null;
		public bool IsLocal = true;
		/// <summary>
		/// 0 means the node had no children (top-level form, compiled through Compile); 1 means it
		/// has children (block form, run by ApplyTo and emitted by WriteTo).
		/// </summary>
		public int stage = 0;
		private AttributeValue roleExpression = null;
		private AttributeValue userExpression = null;
		private AttributeValue authTokenExpression = null;
		private AttributeValue authSchemeExpression = null;
		/// <summary>
		/// Overwritten with the AuthUser value of every authorization or login response, so it
		/// holds the last response's value and is read back through GetAuthUser.
		/// </summary>
		private string dataspaceExpression = "";
		private string databaseExpression = "";
		/// <summary>
		/// Resource path sent to the authorization calls; it starts as the owning file's path and
		/// can be replaced by SetBasePath.
		/// </summary>
		private string entityExpression = null;

		public RestrictStatement(NavigatorNode s)
		{
			this.source = s;
			this.fileBeingParsed = KeywordDefinition.ResolveName(s);
			this.entityExpression = this.source.Owner.FilePath;
			this.block = null;
			NodeList i = this.source.GetChildren();
			IValueHolder c;
			QualifiedAttribute att;
			string name, value;
			// True when the node has no children, which leaves stage at 0.
			bool found = (i == null || !(i.Count() > 0));
			if (!found)
			{
				this.stage = 1;
			}
			found = !(this.stage == 0);
			if (!found)
			{
				// The parent's element is created first so that its UserData can be tested; a
				// childless restrict is accepted only when that parent is the root.
				ElementFactory.Create(s.GetParent());
				found = s.GetParent().UserData is RootElement;
				if (!found)
				{
					throw new RuleCompileException(this.GetDisplayName(), (this.GetDisplayName() + " can only appear at the top of the script."), s);
				}
			}
			for (c = s.Attributes.GetIterator(); c.MoveNext();)
			{
				att = (QualifiedAttribute)c.GetValue();
				name = att.GetLocalName();
				value = att.GetValue();
				// Any attribute whose name starts with "user" in any case counts as the user list,
				// so longer names with that prefix are accepted too. The remaining names are
				// compared whole, ignoring case.
				found = !name.ToLower().StartsWith("user");
				if (!found)
				{
					this.userExpression = new AttributeValue(value, this.source);
				}
				else
				{
					found = !TextUtil.EqualsIgnoreCase(name, "role");
					if (!found)
					{
						this.roleExpression = new AttributeValue(value, this.source);
					}
					else
					{
						found = !TextUtil.EqualsIgnoreCase(name, "authtoken");
						if (!found)
						{
							this.authTokenExpression = new AttributeValue(value, this.source);
						}
						else
						{
							found = !TextUtil.EqualsIgnoreCase(name, "visibility");
							if (!found)
							{
								this.IsLocal = !TextUtil.EqualsIgnoreCase(value, "local");
							}
							else
							{
								found = !TextUtil.EqualsIgnoreCase(name, "authscheme");
								if (!found)
								{
									this.authSchemeExpression = new AttributeValue(value, this.source);
								}
								else
								{
									// An attribute outside the recognised set stops compilation
									// here rather than being ignored.
									throw new RuleCompileException(this.GetDisplayName(), ("Unknown attribute " + name + "."), s);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a statement without a source node: empty user or role strings leave the matching
		/// expression null, so that check is skipped in CheckAccess. Stage stays 0.
		/// </summary>
		public RestrictStatement(string userExpression, string roleExpression, string entityName)
		{
			bool found = PathResolver.IsEmpty(userExpression);
			if (!found)
			{
				this.userExpression = new AttributeValue(userExpression, (NavigatorNode)null);
			}
			found = PathResolver.IsEmpty(roleExpression);
			if (!found)
			{
				this.roleExpression = new AttributeValue(roleExpression, (NavigatorNode)null);
			}
			this.entityExpression = entityName;
		}

		public void ApplyTo(ExecutionContext req)
		{
			IValueHolder i;
			NavigatorNode s;
			ScriptElement w;
			// Only the block form does anything here; a stage 0 statement is a no-op at run time
			// through this method.
			bool found = !(this.stage == 1);
			if (!found)
			{
				found = !this.CheckAccess(req);
				if (!found)
				{
					// Children run in document order. Nodes with no ScriptElement attached are
					// skipped, and an attached else node was already removed from this list.
					i = this.source.GetChildren().GetIterator();
					for (; i.MoveNext();)
					{
						s = (NavigatorNode)i.GetValue();
						w = (ScriptElement)s.UserData;
						found = w == null;
						if (!found)
						{
							w.ApplyTo(req);
						}
					}
				}
				else
				{
					found = this.block == null;
					if (!found)
					{
						this.block.ApplyTo(req);
					}
				}
			}
		}

		public bool CheckAccess(ExecutionContext req)
		{
			bool authorized = false;
			// Expressions are evaluated against the current request each call, so the lists can
			// depend on request values.
			string userList = (this.userExpression == null ? null : this.userExpression.Evaluate(req));
			string roleList = (this.roleExpression == null ? null : this.roleExpression.Evaluate(req));
			string[] roles = RestrictStatement.splitList(roleList);
			string[] authTokens = (this.authTokenExpression == null ? null : StringHelper.SplitList(this.authTokenExpression.Evaluate(req), true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true));
			IEntryContainer session = RequestScope.Current();
			string userString = null;
			string checkToken = null;
			bool tokenInUrl = false;
			// With no request scope there is no user and no request token, so only the settings
			// token below can apply.
			bool found = session == null;
			if (!found)
			{
				userString = session.GetUser();
				// The token is looked up in order: primary header, alternate header, the parameter
				// name as a header, the "@"-prefixed query value, then an "@" path segment. The
				// first non-null value wins.
				checkToken = session.GetRequest().GetHeader(AuthFields.TokenHeader);
				found = !(checkToken == null);
				if (!found)
				{
					checkToken = session.GetRequest().GetHeader(AuthFields.TokenHeaderAlt);
				}
				found = !(checkToken == null);
				if (!found)
				{
					checkToken = session.GetRequest().GetHeader(AuthFields.TokenParameter);
				}
				found = !(checkToken == null);
				if (!found)
				{
					checkToken = session.GetRequest().GetQueryValue("@" + AuthFields.AuthToken);
					// tokenInUrl records that the token came from the URL rather than a header; it
					// is passed on to the Login call.
					tokenInUrl = session.GetRequest().GetQueryString().IndexOf("@" + AuthFields.AuthToken) >= 0;
				}
				found = !(checkToken == null);
				if (!found)
				{
					checkToken = RestrictStatement.ExtractAtSegment(session);
					found = checkToken == null;
					if (!found)
					{
						tokenInUrl = true;
					}
				}
			}
			found = !(checkToken == null);
			if (!found)
			{
				// With no token from the request, the configured settings token is used, even when
				// no session exists.
				checkToken = req.Settings.AuthToken;
			}
			found = userList == null || PathResolver.IsEmpty(userString);
			if (!found)
			{
				authorized = StringHelper.ContainsAny(userString, RestrictStatement.splitList(userList));
			}
			// This loop runs only when userString is non-empty, which implies a session exists, so
			// session.IsInRole cannot be reached with a null session.
			found = roles == null || authorized || PathResolver.IsEmpty(userString);
			if (!found)
			{
				for (int i = 0; i < roles.Length; i++)
				{
					found = !session.IsInRole(roles[i]);
					if (!found)
					{
						authorized = true;
						break;
					}
				}
			}
			found = authTokens == null || authorized || PathResolver.IsEmpty(checkToken);
			if (!found)
			{
				for (int i = 0; i < authTokens.Length; i++)
				{
					// Each configured token is compared with FixedTimeEquals; the first match
					// authorizes.
					found = !RestrictStatement.FixedTimeEquals(checkToken, authTokens[i]);
					if (!found)
					{
						authorized = true;
						break;
					}
				}
			}
			found = authorized;
			if (!found)
			{
				IEntry reqEntry;
				IEntry[] respReqs;
				IEntry respReq;
				string result;
				// The external calls run in a child context whose settings are a clone with
				// Handler cleared, so changes there do not touch the caller's settings.
				ExecutionContext childContext = req.CreateChild(req.GetScope(), req.Input, req.Output);
				childContext.Settings = FeatureFlags.Clone(req.Settings);
				childContext.Settings.Handler = null;
				IDocumentNode client = new ApiClient(childContext);
				string resourcePath = PathResolver.Normalize(this.entityExpression);
				string basePath = PathResolver.Normalize(req.Settings.BasePath);
				// The base path is stripped only when it occurs in the resource path and is
				// shorter. Example: resource "/app/api/x" and base "/app" give "/api/x". The cut
				// takes the first basePath.Length characters even when the match is not at the
				// start.
				found = resourcePath.IndexOf(basePath) == -1 || !(basePath.Length < resourcePath.Length);
				if (!found)
				{
					resourcePath = TextUtil.Substring(resourcePath, basePath.Length);
				}
				// An empty Authorize mode skips this first external check.
				found = StringHelper.IsEmpty(AuthMode.Authorize);
				if (!found)
				{
					reqEntry = client.CreateEntry();
					reqEntry.SetValue(AuthFields.User, userString);
					reqEntry.SetValue(AuthFields.Credential, "");
					found = session == null;
					if (!found)
					{
						reqEntry.SetValue(AuthFields.Origin, session.GetRequest().GetOrigin());
						reqEntry.SetValue(AuthFields.RemoteHost, session.GetRequest().GetRemoteAddress());
					}
					else
					{
						reqEntry.SetValue(AuthFields.Origin, req.GetInputRecord().GetValue(""));
					}
					reqEntry.SetValue(AuthFields.ResourcePath, resourcePath);
					reqEntry.SetValue(AuthFields.AuthToken, checkToken);
					reqEntry.SetValue(AuthFields.Users, userList);
					reqEntry.SetValue(AuthFields.Roles, roleList);
					// Only the first response entry is read; its Result must equal "true",
					// ignoring case, to authorize.
					respReqs = client.Invoke(AuthMode.Authorize, reqEntry, client.CreateOutput());
					found = respReqs == null || !(respReqs.Length > 0);
					if (!found)
					{
						respReq = respReqs[0];
						result = respReq.GetValue(AuthFields.Result);
						this.dataspaceExpression = respReq.GetValue(AuthFields.AuthUser);
						this.databaseExpression = respReq.GetValue(AuthFields.AuthRoles);
						found = result == null || !TextUtil.EqualsIgnoreCase(result, "true");
						if (!found)
						{
							authorized = true;
						}
					}
				}
				found = authorized;
				if (!found)
				{
					string password = "";
					string loginUser = userString;
					string authScheme = "";
					found = session == null;
					if (!found)
					{
						ResultRecord reqVars = req.GetRecord("");
						string authHeader = reqVars.GetValue("Authorization");
						found = authHeader == null || !(authHeader.Length > 0);
						if (!found)
						{
							// The header is split on spaces into scheme and credentials; a header
							// with one part leaves loginUser as the session user and the password
							// empty.
							string[] authParts = TextUtil.Split(authHeader, " ");
							found = authParts.Length <= 1;
							if (!found)
							{
								authScheme = authParts[0];
								string authCredentials = authParts[1];
								found = !authScheme.ToLower().Equals("basic");
								if (!found)
								{
									// For Basic, the decoded text is split at the first colon:
									// "u:p:q" gives user "u" and password "p:q". Text with no
									// colon is used whole as the user name.
									loginUser = PathResolver.DecodeBase64(authCredentials);
									int sepIndex = loginUser.IndexOf(':');
									found = sepIndex < 0;
									if (!found)
									{
										password = TextUtil.Substring(loginUser, sepIndex + 1);
										loginUser = TextUtil.Substring(loginUser, 0, sepIndex);
									}
								}
							}
						}
					}
					// Login is called only when its mode is set and there is a user name or a
					// token to log in with.
					found = StringHelper.IsEmpty(AuthMode.Login) || PathResolver.IsEmpty(loginUser) && PathResolver.IsEmpty(checkToken);
					if (!found)
					{
						IEntry loginEntry = client.CreateEntry();
						loginEntry.SetValue(AuthFields.User, loginUser);
						loginEntry.SetValue(AuthFields.Password, password);
						loginEntry.SetValue(AuthFields.AuthScheme, authScheme);
						loginEntry.SetValue(AuthFields.AuthToken, checkToken);
						loginEntry.SetValue(AuthFields.TokenInUrl, tokenInUrl.ToString());
						respReqs = client.Invoke(AuthMode.Login, loginEntry, client.CreateOutput());
						found = respReqs == null || !(respReqs.Length > 0);
						if (!found)
						{
							respReq = respReqs[0];
							result = respReq.GetValue(AuthFields.Result);
							this.dataspaceExpression = respReq.GetValue(AuthFields.AuthUser);
							this.databaseExpression = respReq.GetValue(AuthFields.AuthRoles);
							found = result == null || !TextUtil.EqualsIgnoreCase(result, "true");
							if (!found)
							{
								found = session == null;
								if (!found)
								{
									// After a successful login the session user is preferred; the
									// response's User value is used only when the session still
									// reports none.
									userString = session.GetUser();
								}
								found = !PathResolver.IsEmpty(userString);
								if (!found)
								{
									userString = respReq.GetValue(AuthFields.User);
								}
							}
						}
					}
					// The second Authorize uses the user resolved by login. Unlike the first call
					// it sends no AuthToken field.
					found = StringHelper.IsEmpty(AuthMode.Authorize) || PathResolver.IsEmpty(userString) && PathResolver.IsEmpty(checkToken);
					if (!found)
					{
						reqEntry = client.CreateEntry();
						reqEntry.SetValue(AuthFields.User, userString);
						reqEntry.SetValue(AuthFields.Credential, "");
						found = session == null;
						if (!found)
						{
							reqEntry.SetValue(AuthFields.Origin, session.GetRequest().GetOrigin());
							reqEntry.SetValue(AuthFields.RemoteHost, session.GetRequest().GetRemoteAddress());
						}
						else
						{
							reqEntry.SetValue(AuthFields.Origin, req.GetInputRecord().GetValue(""));
						}
						reqEntry.SetValue(AuthFields.ResourcePath, resourcePath);
						reqEntry.SetValue(AuthFields.Users, userList);
						reqEntry.SetValue(AuthFields.Roles, roleList);
						respReqs = client.Invoke(AuthMode.Authorize, reqEntry, client.CreateOutput());
						found = respReqs == null || !(respReqs.Length > 0);
						if (!found)
						{
							respReq = respReqs[0];
							result = respReq.GetValue(AuthFields.Result);
							this.dataspaceExpression = respReq.GetValue(AuthFields.AuthUser);
							this.databaseExpression = respReq.GetValue(AuthFields.AuthRoles);
							found = result == null || !TextUtil.EqualsIgnoreCase(result, "true");
							if (!found)
							{
								authorized = true;
							}
						}
					}
				}
			}
			// On success with a known user, that user is written to the SessionState stored under
			// "_rsb" in the request items.
			found = !authorized || PathResolver.IsEmpty(userString);
			if (!found)
			{
				SessionState sesh = (SessionState)req.Items.Get("_rsb");
				sesh.User = userString;
			}
			// Challenges and an error status are sent only on failure when a live session can
			// carry the response.
			found = authorized || session == null;
			if (!found)
			{
				ResultRecord respVar = req.GetRecord("");
				// The configured scheme list defaults to Basic; one WWW-Authenticate value is
				// added for each scheme it matches.
				string authSchemes = this.authSchemeExpression == null ? "Basic" : this.authSchemeExpression.Evaluate(req);
				found = !StringHelper.Matches(authSchemes, "Basic");
				if (!found)
				{
					respVar.AddValue("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
				}
				found = !StringHelper.Matches(authSchemes, "NTLM");
				if (!found)
				{
					respVar.AddValue("WWW-Authenticate", "NTLM");
				}
				found = !StringHelper.Matches(authSchemes, "Negotiate");
				if (!found)
				{
					respVar.AddValue("WWW-Authenticate", "Negotiate");
				}
				found = !StringHelper.Matches(authSchemes, "Digest");
				if (!found)
				{
					respVar.AddValue("WWW-Authenticate", "Digest");
				}
				ResultRecord responseVars = req.GetRecord("_response");
				// No user at all yields 401 so the client can authenticate; a known but rejected
				// user yields 403.
				found = !PathResolver.IsEmpty(userString);
				if (!found)
				{
					responseVars.AddValue("statuscode", "401");
					responseVars.AddValue("statusdescription", "Unauthorized.");
					session.GetResponse().SendError(401, "Unauthorized.");
				}
				else
				{
					responseVars.AddValue("statuscode", "403");
					responseVars.AddValue("statusdescription", "Forbidden.");
					session.GetResponse().SendError(403, "Forbidden.");
				}
			}
			return authorized;
		}

		public string GetAuthUser()
		{
			return this.dataspaceExpression;
		}

		public string GetAuthRoles()
		{
			return this.databaseExpression;
		}

		/// <summary>
		/// Only an else-section node is taken; it is removed from the children so ApplyTo and
		/// WriteCode do not treat it as part of the guarded body.
		/// </summary>
		public void AttachElseBlock(NavigatorNode s)
		{
			bool found = !(s.UserData is ElseSectionType);
			if (!found)
			{
				this.source.RemoveChild(s);
				this.block = (ElseSectionType)s.UserData;
			}
		}

		public static string ExtractAtSegment(IEntryContainer req)
		{
			string found;
			if (req == null)
			{
				found = null;
			}
			else
			{
				string rtnString = null;
				string reqPath = req.GetRequest().GetPath();
				string basePath = req.GetRequest().GetBasePath();
				string subPath = TextUtil.Substring(reqPath, basePath.Length);
				bool isShort = subPath.Length <= 1;
				if (!isShort)
				{
					string[] subDirs = TextUtil.Split(subPath, "/");
					foreach (string subDir in subDirs)
					{
						isShort = !subDir.StartsWith("@") || !(subDir.Length > 1);
						if (!isShort)
						{
							rtnString = TextUtil.Substring(subDir, 1);
							break;
						}
					}
				}
				found = rtnString;
			}
			return found;
		}

		/// <summary>
		/// Compares every character up to the shorter length without stopping early, and folds the
		/// length difference into the result, so any mismatch or length change gives false. Two
		/// nulls compare equal.
		/// </summary>
		private static bool FixedTimeEquals(string a, string b)
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			int diff = a.Length ^ b.Length;
			for (int i = 0; i < a.Length && i < b.Length; i++)
			{
				diff |= a[i] ^ b[i];
			}
			return diff == 0;
		}

		/// <summary>
		/// Splits a list on commas, semicolons and whitespace and returns null for empty input.
		/// When the text contains a backslash, processed and raw split entries are interleaved in
		/// pairs.
		/// </summary>
		private static string[] splitList(string stringToSplit)
		{
			string[] found;
			if (StringHelper.IsEmpty(stringToSplit))
			{
				found = null;
			}
			else
			{
				string[] rtnList = StringHelper.SplitList(stringToSplit, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);
				bool noEscape = stringToSplit.IndexOf('\\') < 0;
				if (!noEscape)
				{
					string[] rawList = StringHelper.SplitListRaw(stringToSplit, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true, true);
					string[] newList = new string[rtnList.Length + rawList.Length];
					int i = 0;
					for (; i < rtnList.Length && i < rawList.Length; i++)
					{
						newList[i * 2] = rtnList[i];
						newList[i * 2 + 1] = rawList[i];
					}
					found = newList;
				}
				else
				{
					found = rtnList;
				}
			}
			return found;
		}

		public string GetDisplayName()
		{
			return this.fileBeingParsed;
		}

		/// <summary>
		/// Emits the block form only; a stage 0 statement throws here because it is meant to go
		/// through Compile. A writer that is not a CodeWriter just receives the display name.
		/// </summary>
		public void WriteTo(ICodeWriter comp)
		{
			bool found = !(this.stage == 0);
			if (!found)
			{
				throw new ConnectionException(KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "compile"), ("The file RSBRestrictKeyWord"
					+ " only should be compiled via RSBRootKeyWord."));
			}
			found = !(comp is CodeWriter);
			if (!found)
			{
				this.WriteCode((CodeWriter)comp);
			}
			else
			{
				comp.Write(this.GetDisplayName());
			}
		}

		/// <summary>
		/// Emits "if (new construction.isAuthorized(context)) {" with the statement's settings as
		/// constructor arguments. The children's code goes inside, then the else block's code if
		/// one is attached.
		/// </summary>
		private void WriteCode(CodeWriter comp)
		{
			IValueHolder i;
			NavigatorNode s;
			ScriptElement w;
			bool found = this.source == null;
			if (!found)
			{
				comp.Mark(this.source).NewLine();
			}
			comp.Append("if (");
			object[] args = new object[]{
				this.GetDisplayName(),
				this.stage,
				this.userExpression,
				this.roleExpression,
				this.authTokenExpression,
				this.IsLocal,
				this.authSchemeExpression,
				"getFileBeingParsed()"
			};
			comp.AppendConstruction("RSBRestrictKeyWord", args).Append(".isAuthorized(");
			comp.AppendContext().Append(")) {").NewLine().Indent();
			i = this.source.GetChildren().GetIterator();
			for (; i.MoveNext();)
			{
				s = (NavigatorNode)i.GetValue();
				w = (ScriptElement)s.UserData;
				found = w == null;
				if (!found)
				{
					w.WriteTo(comp);
				}
			}
			found = this.block == null;
			if (!found)
			{
				comp.Unindent().Append("} else {").NewLine().Indent();
				this.block.WriteTo(comp);
			}
			comp.Unindent().Append("}").NewLine();
		}

		/// <summary>
		/// The counterpart of WriteTo: the block form throws here, and a stage 0 statement returns
		/// a construction expression string. For other writers it returns null.
		/// </summary>
		public string Compile(ICodeWriter comp)
		{
			string found;
			bool found_0 = !(this.stage == 1);
			if (!found_0)
			{
				throw new ConnectionException(KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "compile"), ("The block RSBRestrictKeyWord"
					+ " only should not be compiled via compileInit."));
			}
			found_0 = !(comp is CodeWriter);
			if (!found_0)
			{
				found = this.CompileCode((CodeWriter)comp);
			}
			else
			{
				comp.Write(this.GetDisplayName());
				found = null;
			}
			return found;
		}

		/// <summary>
		/// Builds the same constructor arguments as WriteCode but returns the construction as a
		/// string and ends the statement, with no guarded body.
		/// </summary>
		private string CompileCode(CodeWriter comp)
		{
			string rtnString;
			bool found = this.source == null;
			if (!found)
			{
				comp.Mark(this.source).NewLine();
			}
			object[] args = new object[]{
				this.GetDisplayName(),
				this.stage,
				this.userExpression,
				this.roleExpression,
				this.authTokenExpression,
				this.IsLocal,
				this.authSchemeExpression,
				"getFileBeingParsed()"
			};
			rtnString = comp.FormatConstruction("RSBRestrictKeyWord", args);
			comp.EndStatement();
			return rtnString;
		}

		public void SetBasePath(string entityName)
		{
			this.entityExpression = entityName;
		}

		/// <summary>
		/// Shared descriptor whose ResolveName supplies each instance's display name.
		/// </summary>
		internal static KeywordDescriptor KeywordDefinition = new KeywordDescriptor("restrict", "rsb:restrict", "api:restrict",
			"arc:restrict", new string[0]);
	}
}

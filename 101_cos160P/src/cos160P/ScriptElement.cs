/*
 * Represents an rsb:script element and runs it. The constructor reads the method, language, inline
 * js or python code and operation attributes. AddChild moves error handlers, rsb:info, the cache,
 * access rules and the finally clause out of the node tree into fields, gathers include text per
 * language, and records nested scripts in Children. Execute either forwards to a lone nested
 * script or checks access rules, the request method and the operation, serves info requests, and
 * then runs the child nodes in order or assembles code for an operation named after the language.
 * The cache and the finally clause wrap that last stage.
 */
using System;

namespace cos160P {
internal class ScriptElement : IExecutable, IScriptElement
{
	private XmlNode element;
	private IOutputCache cache = null;
	private ObjectList errorHandlers = new ObjectList();
	private AttributeMap languageImports = new AttributeMap();
	/// <summary>
	/// Stays true only when an rsb:info child supplied the info. When Execute has to create a
	/// default ResponseBuilder it sets this to false, and info defaults are then not applied to the
	/// items.
	/// </summary>
	private bool applyInfo = true;

	/// <summary>
	/// "*" matches any operation. Any other value must equal the script's source path exactly,
	/// otherwise a nested script returns early in Execute.
	/// </summary>
	public String Operation = "*";

	/// <summary>
	/// Inline code from a js or python* attribute. When it is non-empty, it replaces the code
	/// gathered from CodeItem children.
	/// </summary>
	private String scriptCode = null;

	public ObjectList Children = new ObjectList();

	public String Language = null;

	private ObjectList accessRules = new ObjectList();

	private String method = null;

	private ResponseBuilder info = null;

	private FinallyClause finallyClause = null;

	public ScriptElement()
	{
	}

	/// <summary>
	/// Reads the attributes of the rsb:script element
	/// </summary>
	public ScriptElement( XmlNode node)
	{
		this.element = node;
		NodeEnumerator attributes;
		XmlAttribute attribute;
		String name;
		String value;
		if (this.element.GetParent() != null)
		{
			// ContextRegistry.G is called on the parent before the check. A parent whose Tag is
			// not a ScriptElement makes the nesting invalid.
			ContextRegistry.G(this.element.GetParent());
			if (!(this.element.GetParent().Tag is ScriptElement))
			{
				throw new MelmeTroScriptException("rsb:script", "rsb:script can not be used here.", this.element);
			} 
		} 

		attributes = this.element.Namespaces.OK();
		while (attributes.OC())
		{
			attribute = (XmlAttribute)attributes.Or();
			name = attribute.GetLocalName();
			value = attribute.GetValue();
			// The method is stored in lower case, but the request method it is later compared with
			// is not lowered, so a request value of POST does not match post.
			if (TextUtil.e(name, "method"))
			{
				this.method = value.ToLower();
			}
			else if (name.StartsWith("lang"))
			{
				this.Language = value;
			}
			else if (name.Equals("js"))
			{
				this.scriptCode = value;
				this.Language = "js";
			}
			else if (name.StartsWith("python"))
			{
				this.scriptCode = value;
				this.Language = name;
			}
			else if (TextUtil.e(name, "operation"))
			{
				this.Operation = value;
			}
			else
			{ 
				throw new MelmeTroScriptException("rsb:set", "Unknown attribute \"" + name + "\".", this.element);
			} 
		}
	}

	/// <summary>
	/// Adds an access rule that applies to this script
	/// </summary>
	public void AddAccessRule( AccessRule rule )
	{   
		// Only rules whose X is 0 are kept; any other rule is dropped without an error.
		if (rule.X == 0)
		{
			this.accessRules.e(rule);
		} 
	}

	/// <summary>
	/// Executes the script
	/// </summary>
	public virtual void Execute( ExecutionContext context )
	{   
		ObjectList children = this.element.GetChildren();
		// A script with no info whose only child is another script hands over completely, so the
		// wrapper applies none of its own checks, cache or finally clause.
		if (this.info == null && children.Or() == 1 && ((XmlNode)children.u(0)).Tag is ScriptElement)
		{
			ScriptElement inner = (ScriptElement)(((XmlNode)children.u(0)).Tag);
			inner.Execute(context);
			return;
		} 

		// The info is created once and kept on the element, so later runs skip this. Setting
		// applyInfo to false stops defaults from being applied below.
		if (this.info == null)
		{
			this.info = new ResponseBuilder(PathUtil.X(this.element.Resolver.cgj));
			this.info.blb = true;
			this.applyInfo = false;
		} 

		if (this.info.u == null || this.info.u.Equals(""))
		{
			this.info.u = PathUtil.X(this.element.Resolver.cgj);
		} 

		// The info is registered under the source path only when nothing is stored there yet, so
		// the first script run for a file keeps that entry.
		if (context.blf.X.q(PathUtil.X(this.element.Resolver.cgj)) == null)
		{
			context.blf.X.N(PathUtil.X(this.element.Resolver.cgj), this.info);
		} 

		context.d();
		context.Hn(this.element.Index);
		bool allowed = true;
		bool inherited = true;
		// Having any rule at all makes access opt-in. The first rule whose l(context) is true
		// grants access and ends the loop. Otherwise the last non-empty message from the failing
		// rules is appended to the denial text.
		if (this.accessRules.Or() > 0)
		{
			allowed = false;
		} 

		String deniedMessage = "";
		String ruleTarget = "";
		NodeEnumerator rules = this.accessRules.OK();
		while (rules.OC())
		{
			AccessRule rule = (AccessRule)rules.Or();
			if (rule.l(context))
			{
				allowed = true;
				break;
			} 

			String message = rule.V();
			if (!PathUtil.d(message))
			{
				deniedMessage = message;
			} 

			String target = rule.u();
			if (!PathUtil.d(target))
			{
				ruleTarget = target;
			} 
		}

		rules = this.accessRules.OK();
		while (rules.OC())
		{
			AccessRule rule = (AccessRule)rules.Or();
			if (!rule.I)
			{
				inherited = false;
				break;
			} 
		}

		UserSession session = SessionProvider.y();
		// A denial is handled by session state. No session, or a null u(), gives a plain
		// restriction error. A null T() or a false q() sets status 418 and throws
		// AuthenticationRequiredException. Otherwise the error names the user from T().
		if (allowed == false)
		{
			if (session == null || session.u() == null)
			{
				throw new MelmeTroScriptException("rsb:restrict", "This user is not allowed access to the requested resource." + deniedMessage, this.element);
			} 

			if (session.T() == null || !session.q())
			{
				session.u().X(418, "Access denied. " + deniedMessage);
				throw new AuthenticationRequiredException(new MelmeTroScriptException("rsb:restrict", "Authentication is required for access to this resource. " + deniedMessage, this.element));
			} 

			throw new MelmeTroScriptException("rsb:restrict", "User [" + (session == null ? "No User" : session.T()) + "] is not allowed to access to this resource. " + deniedMessage, this.element);
		} 

		// For a non-inherited rule, when the session's p().j() path equals this script's path
		// after lowercasing, status 401 is set and Q() is called on u(). Execution still
		// continues.
		if (inherited == false)
		{
			String userPath = "";
			if (session != null && session.p() != null)
			{
				userPath = PathUtil.X(session.p().j()).ToLower();
				if (PathUtil.X(this.element.Resolver.cgj.ToLower()).Equals(userPath))
				{
					session.u().X(401, "Access denied");
					session.u().Q();
				} 
			} 
		} 

		String requestMethod = context.b().P("");
		// A null method on either side lets the script run; otherwise it runs only on an exact
		// match. For example, method post with a get request returns here silently.
		if (!(this.method == null || requestMethod == null || this.method.Equals(requestMethod)))
		{
			return;
		}

		// The non-empty methods of nested scripts are joined with ", " (for example "get, post")
		// and passed to info.d.
		String methods = "";
		int i = 0;
		while (i < this.Children.Or())
		{
			ScriptElement child = (ScriptElement)(this.Children.u(i));
			if (!(child.method == null || child.method.Equals("")))
			{
				if (!methods.Equals(""))
				{
					methods = methods + ", ";
				} 

				methods = methods + child.method;
			} 

			++i;
		}

		this.info.d(methods);
		// A nested script outside a connector continues only when Operation is "*" or equals the
		// source path; otherwise it returns here.
		if (this.element.GetParent() != null && !this.element.GetParent().GetLocalName().Equals("rsb:connector") && !this.Operation.Equals("*") && !this.element.Resolver.cgj.Equals(this.Operation))
		{
			return;
		}

		// An info request writes the info through G(context) instead of running the script, then
		// clears blf.e so the request counts as handled.
		if (context.blf.e != null && context.blf.e.Equals("info"))
		{
			if (this.info != null)
			{
				this.info.G(context);
			}
			else
			{
				String format = context.blf.q;
				if (format != null && (format.Equals("iqy") || format.Equals("wsdl")))
				{
					ResponseBuilder defaultInfo = new ResponseBuilder("rsbscript");
					defaultInfo.G(context);
				}
				else
				{
					throw new MelmeTroScriptException("rsb:script", "Info is not available for the called operation.", this.element);
				} 
			} 

			context.blf.e = null;
			return;
		} 

		try
		{
			try
			{
				// When the cache's W() is true after its Execute, the run ends here without
				// running children. The finally clause still runs.
				if (this.cache != null)
				{
					this.cache.Execute(context);
					if (this.cache.W())
					{
						return;
					} 
				} 

				if (this.applyInfo == true)
				{
					ColumnCopier defaults = null;
					// Sources ending in .rsd or .rsc build defaults with info.y, and other files
					// use info.R; both read context.l().
					if (this.element.Resolver.cgj != null && (this.element.Resolver.cgj.EndsWith(".rsd") || this.element.Resolver.cgj.EndsWith(".rsc")))
					{
						defaults = this.info.y(context.l(), context);
					}
					else
					{
						defaults = this.info.R(context.l(), context);
					} 

					ColumnCopier input = context.s("_input");
					ColumnCopier output = context.b();
					i = 0;
					// Entries of H and O at the same index are read in step and copied into the
					// output item through TZ, so O must hold at least as many entries as H.
					while (i >= 0 && i < this.info.H.Or())
					{
						String name = (String)(this.info.H.u(i));
						String value = (String)(this.info.O.u(i));
						output.TZ(name, value);
						++i;
					}

					// When Sq().x is true, UE(null) and Ow() are called on the _input item before
					// UT receives the defaults.
					if (context.Sq().x)
					{
						input.UE(null);
						input.Ow();
					} 

					input.UT(defaults);
				} 

				// With no language, child nodes run in document order. A BreakException silently
				// ends the loop. Other errors go to HandleError, and non-MelmeTro exceptions are
				// first turned into code "system".
				if (this.Language == null)
				{
					try
					{
						children = this.element.GetChildren();
						NodeEnumerator nodes = children.OK();
						while (nodes.OC())
						{
							XmlNode child = (XmlNode)nodes.Or();
							IExecutable executable = (IExecutable)child.Tag;
							if (executable != null)
							{
								executable.Execute(context);
							} 
						}
					}
					catch (BreakException)
					{
					}
					catch (MelmeTroException error)
					{
						this.HandleError(error, context);
					}
					catch (Exception ex)
					{
						MelmeTroException error = new MelmeTroException("system", ErrorFormatter.N(ex));
						this.HandleError(error, context);
					}
				}
				else
				{
					String operationName = this.Language;
					// A language without a dot gets Execute appended, so js gives jsExecute. A
					// language that contains a dot is used as the operation name as is.
					if (this.Language.IndexOf('.') == -1)
					{
						operationName = this.Language + "Execute";
					} 

					TextBuilder code = new TextBuilder();
					// Imports come first, from the outermost enclosing script inward. Then comes
					// the inline code or, when there is none, the text of each CodeItem child in
					// order.
					this.AppendImports(code, this.Language);
					children = this.element.GetChildren();
					if (this.scriptCode == null || this.scriptCode.Equals(""))
					{
						NodeEnumerator nodes = children.OK();
						while (nodes.OC())
						{
							XmlNode child = (XmlNode)nodes.Or();
							if (child.Tag is CodeItem)
							{
								CodeItem item = (CodeItem)(child.Tag);
								item.I = true;
								String text = item.j(null);
								code.UC(text);
							}
						}
					}
					else
					{
						code.UC(this.scriptCode);
					} 

					// The code, blf.B and, when info exists, the info's W() value become
					// parameters. The output item is merged into them through UT, and everything
					// goes to context.N as the fifth argument.
					ColumnCopier parameters = new ColumnCopier();
					parameters.Tg("rsb:script", code.ToString());
					parameters.Tg("_rsbfile", context.blf.B);
					if (this.info != null)
					{
						parameters.Tg("rsb:defaultprefix", this.info.W());
					} 

					ColumnCopier output = context.b();
					parameters.UT(output);
					context.N(operationName, (ColumnCopier)null, (IResultCallback)null, (ColumnCopier)null, parameters);
				}

				// The cache receives e(context, null) on success and the exception itself on
				// failure. The exception is then rethrown unchanged.
				if (this.cache != null)
				{
					this.cache.e(context, null);
				} 
			}
			catch (Exception ex)
			{
				if (this.cache != null)
				{
					this.cache.e(context, ex);
				} 

				throw;
			}
		}
		finally
		{
			// This runs after success, after failure and after the early cache return. It does not
			// run after the returns earlier in Execute, since those come before the try.
			if (this.finallyClause != null)
			{
				this.finallyClause.Execute(context);
			} 
		}
	}

	/// <summary>
	/// Appends the imports declared for a language, starting with the enclosing scripts
	/// </summary>
	/// <param name="code">Generated code buffer</param>
	/// <param name="language">Script language</param>
	private void AppendImports( TextBuilder code,  String language)
	{
		// Recursing before appending puts the outermost script's imports ahead of the inner ones
		// in the buffer.
		if (this.element.GetParent() != null)
		{
			XmlNode parent = this.element.GetParent();
			if (parent.Tag != null && (parent.Tag is ScriptElement))
			{
				ScriptElement outer = (ScriptElement)(parent.Tag);
				outer.AppendImports(code, language);
			} 
		} 

		if (this.languageImports.q(language) != null)
		{
			code.UC((String)(this.languageImports.q(language)));
		} 
	}

	/// <summary>
	/// Returns the cache object
	/// </summary>
	public virtual IOutputCache GetCache()
	{
		ObjectList children = this.element.GetChildren();
		IOutputCache result;
		// This uses the same lone-child rule as Execute, so a wrapper script reports its inner
		// script's cache.
		if (this.cache == null && children.Or() == 1 && ((XmlNode)children.u(0)).Tag is ScriptElement)
		{
			ScriptElement inner = (ScriptElement)(((XmlNode)children.u(0)).Tag);
			result = inner.GetCache();
		}
		else
		{
			result = this.cache;
		} 

		return result;
	}

	/// <summary>
	/// Returns the info element
	/// </summary>
	public virtual ResponseBuilder GetResponse()
	{ 
		ObjectList children = this.element.GetChildren();
		ResponseBuilder result;
		// This delegates like Execute. Otherwise it refreshes the methods list on info and returns
		// it, which is null if no rsb:info was given and Execute has not yet created a default.
		if (this.info == null && children.Or() == 1 && ((XmlNode)children.u(0)).Tag is ScriptElement)
		{
			ScriptElement inner = (ScriptElement)(((XmlNode)children.u(0)).Tag);
			result = inner.GetResponse();
		}
		else
		{
			String methods = "";
			int i = 0;
			while (i < this.Children.Or())
			{
				ScriptElement child = (ScriptElement)(this.Children.u(i));
				if (!(child.method == null || child.method.Equals("")))
				{
					if (!methods.Equals(""))
					{
						methods = methods + ", ";
					} 

					methods = methods + child.method;
				} 

				++i;
			}

			if (this.info != null)
			{
				this.info.d(methods);
			} 

			result = this.info;
		} 

		return result;
	}

	/// <summary>
	/// Returns the source file name of the script
	/// </summary>
	public virtual String GetSourcePath()
	{
		String path = this.element.Resolver.cgj;
		return path;
	}

	private void HandleError( MelmeTroException error,  ExecutionContext context)
	{
		// Handlers run in the order they were added. Each one receives the error through G and
		// runs, and the first whose N() is true stops the loop. If none returns true, the original
		// error is rethrown.
		bool handled = false;
		int i = 0;
		while (i < this.errorHandlers.Or())
		{
			IErrorHandler handler = (IErrorHandler)(this.errorHandlers.u(i));
			handler.G(error);
			handler.Execute(context);
			if (handled = handler.N())
			{
				break;
			} 

			++i;
		}

		if (!handled)
		{
			throw error;
		} 
	}

	/// <summary>
	/// Takes over the special child elements of the script
	/// </summary>
	/// <param name="child">Child element</param>
	public virtual void AddChild( XmlNode child )
	{
		// Handlers, info, cache, rules and the finally clause are removed from the node tree so
		// Execute's child loop never runs them. Nested scripts and include tags stay in the tree.
		if (child.Tag is IErrorHandler)
		{
			this.element.RemoveChild(child);
			this.errorHandlers.e(child.Tag);
		}
		else if (child.Tag is InfoProvider)
		{
			if (this.info == null)
			{
				this.info = ((InfoProvider)(child.Tag)).OH();
			}
			else
			{
				// A repeated rsb:info, rsb:cache or rsb:finally is an error, while any number of
				// error handlers and access rules is allowed.
				throw new MelmeTroScriptException("rsb:script", "rsb:info can not be repeated within a rsb:script section.", this.element);
			} 

			this.element.RemoveChild(child);
		}
		else if (child.Tag is ScriptElement)
		{
			ScriptElement script = (ScriptElement)(child.Tag);
			this.Children.e(script);
		}
		else if (child.Tag is IOutputCache)
		{
			if (this.cache == null)
			{
				this.cache = (IOutputCache)(child.Tag);
			}
			else
			{
				throw new MelmeTroScriptException("rsb:script", "rsb:cache can not be repeated within a rsb:script section.", this.element);
			} 

			this.element.RemoveChild(child);
		}
		else if (child.Tag is AccessRule)
		{
			this.AddAccessRule((AccessRule)(child.Tag));
			this.element.RemoveChild(child);
		}
		else if (child.Tag is FinallyClause)
		{
			if (this.finallyClause == null)
			{
				this.finallyClause = (FinallyClause)(child.Tag);
			}
			else
			{
				throw new MelmeTroScriptException("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.element);
			} 

			this.element.RemoveChild(child);
		}
		else if (child.Tag is IncludeTag)
		{
			IncludeTag include = (IncludeTag)(child.Tag);
			String language = include.GetLanguage();
			if (language != null)
			{
				String content = include.LoadContent();
				if (content != null)
				{
					// Content from several includes for the same language is concatenated in
					// arrival order. Includes with no language or null content add nothing.
					if (this.languageImports.ContainsKey(language))
					{
						this.languageImports.N(language, (String)(this.languageImports.q(language)) + content);
					}
					else
					{
						this.languageImports.N(language, content);
					} 
				} 
			} 
		} 
	}
}
}

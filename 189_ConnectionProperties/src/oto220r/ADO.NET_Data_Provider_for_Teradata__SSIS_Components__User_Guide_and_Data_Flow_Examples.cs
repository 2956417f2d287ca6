/*
 * Implements an include keyword. The constructor reads the node's attributes into a file
 * expression, a language and a resolve-local flag, and may load the referenced script right away.
 * At run time, aq calls context.C, runs b, calls context.H when Sq is thrown, and calls context.y
 * in every case. b loads the script through LoadScript, pushes script.nE() onto context.cwq.n,
 * runs the script and pops it. LoadScript resolves the path, tries several loaders in turn and
 * caches each result in this instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Web;
using System.Drawing.Imaging;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Net.Mail;
using System.Net.Sockets;
using System.Management;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Transactions;


namespace oto220r
{
	sealed class WKF : WHN
	{
		public WKF(WPJ node)
		{
			element = node;
			keywordName = cvo.r(node);
			workingDirectory = element.ctx.ctm;
			global::Wdt attributes = element.ctr.d();
			bool resolveLocal = false;
			while(attributes.ng())
			{
				global::WRV attribute = (global::WRV)attributes.nn();
				string attributeName = attribute.A();
				string attributeValue = attribute.G();
				// Names starting with "file" or "document" match in any case, but "resolvelocal"
				// and "language" match case-sensitively. Any other name throws.
				if (attributeName.ToLower().StartsWith("file") || attributeName.ToLower().StartsWith("document"))
				{
					fileExpression = new WPR(attributeValue, element);
				}
				else if (attributeName.StartsWith("resolvelocal"))
				{
					if (attributeValue.ToLower().Equals("true"))
					{
						resolveLocal = true;
					}
				}
				else if (attributeName.StartsWith("language"))
				{
					language = attributeValue;
				}
				else
				{
					throw new WHq(this.on(), "Unknown attribute " + attributeName + ".", element);
				}
			}
			// Throws when language is set but the file expression is null or renders as an empty
			// string.
			if (!(language == null || (fileExpression != null && !fileExpression.ToString().Equals(""))))
			{
				throw new WHq(this.on(), "The file to be included must be specified when language is set.", element);
			}
			global::WPZ script;
			// Only with resolvelocal="true" and no language is the script loaded at construction
			// time. It is loaded with a null context and uses the working directory as its script
			// directory.
			if (resolveLocal && language == null && fileExpression != null)
			{
				script = this.LoadScript(null, fileExpression.ToString(), true);
				if (script != null)
				{
					element.m().t = script.nE();
				}
			}
		}
		
		public void aq(WKR context)
		{
			// A keyword with a language set does nothing here; b() then exposes that language.
			if (language != null)
			{
				return;
			}
			context.Oy(element.T);
			context.C(this);
			try
			{
				global::oto220r.WKF.b(this, context);
			}
			catch (Sq ex)
			{
				context.H(this, ex);
				throw;
			}
			finally
			{
				context.y(this);
			}
		}
		
		public static void b(global::oto220r.WKF keyword, WKR context)
		{
			if (keyword.language != null)
			{
				return;
			}
			if (keyword.fileExpression == null)
			{
				throw new WHq(keyword.on(), "The file to be included must be specified.", keyword.element);
			}
			global::WPZ script = keyword.LoadScript(context, keyword.fileExpression.j(context), false);
			if (script != null)
			{
				// Limits nesting depth: once the stack holds more than 200 entries, for example
				// 201, the next include throws instead of running.
				if (context.cwq.n.C() > 200)
				{
					throw new WHq(keyword.on(), "Unable to include file because scripts circular references.", keyword.element);
				}
				context.cwq.n.N(script.nE());
				try
				{
					script.JT(context);
				}
				finally
				{
					// Popping in finally keeps the stack balanced even when JT throws.
					context.cwq.n.K();
				}
			}
		}

		public string b()
		{
			string result = language;
			return result;
		}
		
		/// <summary>
		/// Reads the raw file text, resolved against the working directory. The text is cached
		/// under the resolved path in the same cache that LoadScript uses.
		/// </summary>
		public string u()
		{
			string path = global::oto220r.WCK.v(null, workingDirectory, fileExpression.ToString());
			if (cache.ContainsKey(path))
			{
				return (string)cache.w(path);
			}
			string content = null;
			try
			{
				content = global::oto220r.WCK.Q(null, path);
			}
			catch (global::Sq ex)
			{
				throw new global::oto220r.WHq(this.on(), "Unable to read the file specified in include." + WRX.N((System.Exception)ex), element);
			}
			cache.H(path, content);
			return content;
		}

		private global::WPZ LoadScript(WKR context, string file, bool useWorkingDirectory)
		{
			try
			{
				string originalPath = file;
				string cacheKey = file;
				// The key is the file string exactly as given, before prefix stripping and path
				// resolution.
				if (cache.ContainsKey(cacheKey))
				{
					return (global::WPZ)cache.w(cacheKey);
				}
				if (file != null && !file.Equals(""))
				{
					string baseDirectory = workingDirectory;
					if (file.StartsWith("compiled://"))
					{
						file = Wdm.r(file, "compiled://".Length);
					}
					// A path containing '~' goes through WCK.Ug, which also replaces originalPath.
					// Otherwise the path is combined with the working directory when one exists.
					if (file.IndexOf('~') != -1)
					{
						originalPath = file = global::oto220r.WCK.Ug(context, file);
					}
					else if (baseDirectory != null)
					{
						file = global::oto220r.WCK.v(context, baseDirectory, file);
					}
					string resolvedPath = file;
					string scriptDirectory = global::oto220r.WCK.j(file);
					if (useWorkingDirectory)
					{
						scriptDirectory = baseDirectory;
					}
					global::WPZ script = null;
					// Loaders run in order: WCK.I, but only when WmA.C(1) holds; then WCK.u; then
					// WCK.I; and finally a new WKA parsed by y().
					if (WmA.C(1))
					{
						script = global::oto220r.WCK.I(context, resolvedPath, scriptDirectory);
					}
					if (script == null)
					{
						script = global::oto220r.WCK.u(context, file, workingDirectory, originalPath);
					}
					if (script == null)
					{
						script = global::oto220r.WCK.I(context, resolvedPath, scriptDirectory);
					}
					if (script == null)
					{
						global::oto220r.WKA parsed = new global::oto220r.WKA(resolvedPath, scriptDirectory);
						parsed.y();
						script = parsed;
					}
					// A parsed WKA's root node and this element are linked in both directions
					// through O and f.
					if (script is global::oto220r.WKA)
					{
						if (element != null)
						{
							global::WPJ root = ((global::oto220r.WKA)script).cvb;
							element.O(root);
							root.f(element);
						}
					}
					cache.H(cacheKey, script);
					return script;
				}
			}
			catch (System.Exception ex)
			{
				throw new global::oto220r.WHq(this.on(), "Could not include file " + file + ". " + WRX.N(ex), element);
			}
			// A null or empty file returns null and is not cached.
			return null;
		}
		
		public string on()
		{
			string result = keywordName;
			return result;
		}
		
		public void ac(global::WCC writer)
		{
			// A WCm writer receives a generated call expression; any other writer receives only
			// the keyword name.
			if (writer is global::WCm)
			{
				this.WriteCompiled((global::WCm)writer);
			}
			else
			{
				writer.b(this.on());
			}
		}
		
		private void WriteCompiled(global::WCm writer)
		{
			if (element != null)
			{
				writer.C(element).v();
			}
			// The arguments passed are the keyword name, the file expression, the language and the
			// literal text "getWorkingDirectory()".
			writer.y("RSBIncludeKeyWord").y(".Exec(").N("RSBIncludeKeyWord", new object[]{this.on(), fileExpression, language, "getWorkingDirectory()"}).y(", ");
			writer.b().y(")").u();
		}

		internal static global::WXL cvo = new global::WXL("include", "rsb:include", "api:include", "arc:include", new string[0]);

		private global::WPJ element;
		
		private global::WPR fileExpression;
		
		private string keywordName = null;
		
		private Wdb cache = new Wdb();
		
		private string language = null;
		
		private string workingDirectory = null;
	}
}

/*
 * Implements the "include" element: attributes on the source element give a file expression, an
 * optional language and a resolvelocal flag. At run time the file is resolved to a script, which
 * then runs with the caller's context while its MV() value sits on a stack capped at 200 entries.
 * Resolved scripts and file text are kept in one per-instance cache. When a language is set,
 * nothing runs and MA returns the file's raw text instead. The element can also write itself out
 * as code.
 */
using System;
using CRC98BA;
using CRC166F;
using CRC57B0;
using CS8C6B;
using CSAAE7;

namespace ue240u
{
	internal sealed class IMw : IIe
	{
		internal static Iro q;
		private IkC element;

		private Ikq fileExpression;

		private string tagName;

		private Ier cache;

		private string language;

		private string baseDirectory;

		static IMw()
		{
			q = new Iro("include", "rsb:include", "api:include", "arc:include", new string[0]);
		}

		public IMw(IkC source)
		{
			tagName = null;
			cache = new Ier();
			language = null;
			baseDirectory = null;
			element = source;
			tagName = q.t(source);
			baseDirectory = element.dbr.dbd;
			IeI attributes = element.l.O();
			bool resolveLocal = false;
			while (attributes.kx())
			{
				IoH attribute = (IoH)attributes.kQ();
				string name = attribute.X();
				string value = attribute.f();
				// Names match by prefix, so "fileName" or "documentPath" also count; only the file
				// and document checks ignore case.
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					fileExpression = new Ikq(value, element);
				}
				else if (name.StartsWith("resolvelocal"))
				{
					if (value.ToLower().Equals("true"))
					{
						resolveLocal = true;
					}
				}
				else
				{
					if (!name.StartsWith("language"))
					{
						// Any name not starting with file, document, resolvelocal or language is
						// rejected here.
						throw new IIl(MQ(), "Unknown attribute " + name + ".", element);
					}
					language = value;
				}
			}
			if (language != null && (fileExpression == null || fileExpression.ToString().Equals("")))
			{
				throw new IIl(MQ(), "The file to be included must be specified when language is set.", element);
			}
			// With resolvelocal the script is resolved at build time, using the base directory as
			// its script directory, and its MV() value is stored on the element.
			if (resolveLocal && language == null && fileExpression != null)
			{
				IkZ script = ResolveScript(null, fileExpression.ToString(), true);
				if (script != null)
				{
					element.R().dbq = script.MV();
				}
			}
		}

		public void Nb(IMq context)
		{
			if (language != null)
			{
				return;
			}
			context.eW(element.dbm);
			context.L(this);
			// L and y bracket the run; y is in finally, so it runs even after X has been reported
			// an FD failure.
			try
			{
				X(this, context);
			}
			catch (FD ex)
			{
				context.X(this, ex);
				throw;
			}
			finally
			{
				context.y(this);
			}
		}

		public static void X(IMw include, IMq context)
		{
			if (include.language != null)
			{
				return;
			}
			if (include.fileExpression == null)
			{
				throw new IIl(include.MQ(), "The file to be included must be specified.", include.element);
			}
			IkZ script = include.ResolveScript(context, include.fileExpression.O(context), false);
			if (script == null)
			{
				return;
			}
			// The check comes before the push, so 201 entries already on the stack make the next
			// include throw; deep nesting is reported as a circular reference.
			if (context.n.A.K() > 200)
			{
				throw new IIl(include.MQ(), "Unable to include file because scripts circular references.", include.element);
			}
			context.n.A.O(script.MV());
			try
			{
				// The pop sits in finally, so the stack stays balanced when the script throws.
				script.Gp(context);
			}
			finally
			{
				context.n.A.P();
			}
		}

		public string MT()
		{
			return language;
		}

		public string MA()
		{
			// Unlike ResolveScript, this keys the cache by the resolved path.
			string path = ICA.I(null, baseDirectory, fileExpression.ToString());
			if (cache.ContainsKey(path))
			{
				return (string)cache.m(path);
			}
			string content = null;
			try
			{
				content = ICA.O(null, path);
			}
			catch (FD ex)
			{
				throw new IIl(MQ(), "Unable to read the file specified in include." + Ios.j(ex), element);
			}
			cache.t(path, content);
			return content;
		}

		private IkZ ResolveScript(IMq context, string file, bool resolveLocal)
		{
			try
			{
				string originalPath = file;
				string cacheKey = file;
				// Keyed by the file string as given, before prefix stripping or path resolution.
				if (cache.ContainsKey(cacheKey))
				{
					return (IkZ)cache.m(cacheKey);
				}
				if (file != null && !file.Equals(""))
				{
					string directory = baseDirectory;
					if (file.StartsWith("compiled://"))
					{
						file = Iex.X(file, "compiled://".Length);
					}
					// A '~' path is resolved by VX, which also replaces originalPath; otherwise
					// the file is joined to the base directory when there is one.
					if (file.IndexOf('~') != -1)
					{
						originalPath = (file = ICA.VX(context, file));
					}
					else if (directory != null)
					{
						file = ICA.I(context, directory, file);
					}
					string fullPath = file;
					string scriptDirectory = ICA.K(file);
					if (resolveLocal)
					{
						scriptDirectory = directory;
					}
					IkZ script = null;
					// Lookup order: s (only when INt.t(1) holds), then W, then s, then a freshly
					// parsed IMt.
					if (INt.t(1))
					{
						script = ICA.s(context, fullPath, scriptDirectory);
					}
					if (script == null)
					{
						script = ICA.W(context, file, baseDirectory, originalPath);
					}
					if (script == null)
					{
						script = ICA.s(context, fullPath, scriptDirectory);
					}
					if (script == null)
					{
						IMt parsed = new IMt(fullPath, scriptDirectory);
						parsed.e();
						script = parsed;
					}
					if (script is IMt && element != null)
					{
						// A newly parsed script's root and this element are linked to each other.
						IkC root = ((IMt)script).Q;
						element.y(root);
						root.j(element);
					}
					cache.t(cacheKey, script);
					return script;
				}
			}
			catch (Exception ex)
			{
				throw new IIl(MQ(), "Could not include file " + file + ". " + Ios.j(ex), element);
			}
			// A null or empty file gives null, which X treats as nothing to run.
			return null;
		}

		public string MQ()
		{
			return tagName;
		}

		public void Nh(ICw writer)
		{
			if (writer is ICY)
			{
				// ICY writers get generated code; any other writer gets only the tag name.
				WriteCode((ICY)writer);
			}
			else
			{
				writer.Aj(MQ());
			}
		}

		private void WriteCode(ICY writer)
		{
			if (element != null)
			{
				writer.f(element).K();
			}
			writer.C("RSBIncludeKeyWord").C(".Exec(");
			ICY target = writer;
			object[] arguments = new object[4]
			{
				MQ(),
				fileExpression,
				language,
				"getWorkingDirectory()"
			};
			target.f("RSBIncludeKeyWord", arguments).C(", ");
			writer.e().C(")").U();
		}
	}
}

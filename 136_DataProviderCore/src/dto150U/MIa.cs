/*
 * Implements rsb:include: the constructor reads the file expression and the resolvelocal and
 * language options, and may load the script while parsing. Otherwise oE loads the script relative
 * to the including node's base directory and runs it in the current context. Loaded scripts are
 * kept in cache by path, and k() keeps raw file text in the same cache. A depth counter on
 * context.bqj.U stops nested includes from running without end.
 */
namespace dto150U
{
	using System;

	internal sealed class MIa : MQt
	{
		private Max file = null;
		private Mxr cache = new Mxr();
		private MHH node;
		private bool resolveLocal = false;
		private string language = null;

		public MIa(MHH a)
		{
			node = a;
			Mxl attributes = node.cgk.V();
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				// Any attribute name starting with "file" or "document", in any case, sets the
				// target; a later match overwrites an earlier one.
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					file = new Max(value, node);
				}
				else if (name.StartsWith("resolvelocal"))
				{
					if (value.ToLower().Equals("true"))
					{
						resolveLocal = true;
					}
				}
				else if (name.StartsWith("language"))
				{
					language = value;
				}
				else
				{
					throw new MfY("rsb:include", "Unknown attribute " + name + ".", node);
				}
			}
			// Setting language requires a non-empty file.
			if ((language != null) && ((file == null) || file.ToString().Equals("")))
			{
				throw new MfY("rsb:include", "The file to be included must be specified when language is set.", node);
			}
			// With resolvelocal="true" and no language, the script is loaded once here, without a
			// context, and stored in cgo of node.a().
			if (resolveLocal && (language == null) && (file != null))
			{
				MfI script = this.LoadScript(null, file.ToString());
				node.a().cgo = script;
			}
		}

		public void oE(MIw context)
		{
			// With language set, oE runs nothing; the file text is read through k() instead.
			if (language != null)
			{
				return;
			}
			context.a();
			context.Ai(node.cgm);
			if (file == null)
			{
				throw new MfY("rsb:include", "The file to be included must be specified.", node);
			}
			MfI script = this.LoadScript(context, file.W(context));
			if (script != null)
			{
				// Once more than 200 scripts are on the stack, the next include throws instead of
				// nesting further.
				if (context.bqj.U.c() > 200)
				{
					throw new MfY("rsb:include", "Unable to include file because scripts circular references.", node);
				}
				// Push before running and pop in finally, so the depth stays balanced even when
				// the script throws.
				context.bqj.U.W(script);
				try
				{
					script.oE(context);
				}
				finally
				{
					context.bqj.U.Q();
				}
			}
		}

		public string F()
		{
			string result = language;
			return result;
		}

		public string k()
		{
			string path = MjI.V(null, node.cgp.chr, file.ToString());
			// Keyed by the resolved path, so repeated calls read the file only once.
			if (this.cache.ContainsKey(path))
			{
				return (string)this.cache.H(path);
			}
			string content = null;
			try
			{
				content = MjI.a(null, path);
			}
			catch (MfP ex)
			{
				throw new MfY("rsb:include", "Unable to read the file specified in include." + MHQ.O(ex), node);
			}
			this.cache.N(path, content);
			return content;
		}

		private MfI LoadScript(MIw context, string path)
		{
			try
			{
				string key = path;
				// The key is the path as given, before '~' or base-directory resolution.
				if (this.cache.ContainsKey(key))
				{
					return ((Mac)this.cache.H(key)).x;
				}
				if ((path != null) && (!path.Equals("")))
				{
					string baseDir = node.cgp.chr;
					Mac loaded = null;
					// Paths containing '~' resolve through MjI.U; other paths are resolved against
					// the including file's directory when it is known.
					if (path.IndexOf('~') != -1)
					{
						path = MjI.U(context, path);
					}
					else if (baseDir != null)
					{
						path = MjI.V(context, baseDir, path);
					}
					string fullPath = path;
					string scriptDir = MjI.l(path);
					// With resolvelocal, Mac receives the including node's base directory instead
					// of the loaded file's directory.
					if (resolveLocal)
					{
						scriptDir = baseDir;
					}
					loaded = new Mac(fullPath, scriptDir);
					loaded.O();
					node.O(loaded.R);
					loaded.R.W(node);
					if (loaded != null)
					{
						this.cache.N(key, loaded);
						return loaded.x;
					}
				}
			}
			catch (Exception ex)
			{
				throw new MfY("rsb:include", "Could not include file " + path + ". " + MHQ.O(ex), node);
			}
			// A null or empty path gives null, which oE treats as nothing to run.
			return null;
		}
	}
}

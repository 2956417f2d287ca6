/*
 * Handles an include element: Hl evaluates the file path at run time, parses that file into a
 * cached script and runs it, pushing the script on context.I.bex for the call. When language is
 * set, Hl returns at once and w() exposes the language instead.
 */
using System;
namespace dxo150O
{
	internal sealed class LOO : Lxs
	{
		private Lkm element;
		private LfN fileExpression;
		/// <summary>
		/// Holds parsed Lfi objects keyed by the unresolved path from U(context, path), and raw
		/// file text keyed by the resolved full path from U().
		/// </summary>
		private LGA cache = new LGA();
		private bool resolveLocal = false;
		private string language = null;

		public void Hl(LOW context)
		{
			if (language != null)
			{
				return;
			}

			context.i();
			context.Va(element.cbd);
			if (fileExpression == null)
			{
				throw new LVE("rsb:include", "The file to be included must be specified.", element);
			}
			LVC script = this.U(context, fileExpression.d(context));
			if (script != null)
			{
				// More than 200 entries on bex are refused as circular, so a file that includes
				// itself stops instead of recursing without end.
				if (context.I.bex.b() > 200)
				{
					throw new LVE("rsb:include", "Unable to include file because scripts circular references.", element);
				}

				context.I.bex.R(script);

				try
				{
					script.Hl(context);
				}
				finally
				{
					context.I.bex.V();
				}
			}
		}

		public string w()
		{
			string result = language;
			return result;
		}

		public string U()
		{
			string fullTemplatePath = LDC.i(null, element.m.cch, fileExpression.ToString());
			string content;

			if (cache.ContainsKey(fullTemplatePath))
			{
				content = (string) cache.x(fullTemplatePath);
			}
			else
			{
				string text = null;
				try
				{
					text = LDC.Y(null, fullTemplatePath);
				}
				catch (CodedException ex)
				{
					throw new LVE("rsb:include", "Unable to read the file specified in include." + LkV.U(ex), element);
				}
				cache.g(fullTemplatePath, text);
				content = text;
			}

			return content;
		}

		private LVC U(LOW context, string path)
		{
			string key, basePath;

			try
			{
				// The key is the evaluated path before '~' or base-directory resolution, so two
				// spellings of one file are parsed and cached separately.
				key = path;

				if (cache.ContainsKey(key))
				{
					return ((Lfi) cache.x(key)).S;
				}

				// A null or empty path returns null, so Hl runs nothing.
				if (path != null && !path.Equals(""))
				{
					basePath = element.m.cch;
					Lfi included = null;
					if (path.IndexOf('~') != -1)
					{
						path = LDC.U(context, path);
					}
					else if (basePath != null)
					{
						path = LDC.i(context, basePath, path);
					}

					string fullPath = path;
					string directory = LDC.U(path);

					// With resolvelocal set, the included script resolves relative to the
					// including file's base path.
					if (resolveLocal)
					{
						directory = basePath;
					}

					included = new Lfi(fullPath, directory);
					included.h();
					element.R(included.L);
					included.L.Y(element);
					if (included != null)
					{
						cache.g(key, included);
						return included.S;
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new LVE("rsb:include", "Could not include file " + path + ". " + LkV.U(ex), element);
			}

			return null;
		}

		public LOO(Lkm node)
		{
			element = node;
			for (LGU iterator = element.cbb.b(); iterator.He(); )
			{
				Lkk attribute = (Lkk) iterator.HX();
				string name = attribute.O();
				string text = attribute.g();
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					fileExpression = new LfN(text, element);
				}
				else if (name.StartsWith("resolvelocal"))
				{
					if (text.ToLower().Equals("true"))
					{
						resolveLocal = true;
					}
				}
				else if (name.StartsWith("language"))
				{
					language = text;
				}
				else
				{
					throw new LVE("rsb:include", "Unknown attribute " + name + ".", element);
				}
			}

			if (language != null && (fileExpression == null || fileExpression.ToString().Equals("")))
			{
				throw new LVE("rsb:include", "The file to be included must be specified when language is set.", element);
			}

			// The script is parsed here with a null context, using the raw attribute text, and
			// attached to the element.
			if (resolveLocal && language == null && fileExpression != null)
			{
				LVC script = this.U(null, fileExpression.ToString());
				element.w().u = script;
			}
		}
	}
}

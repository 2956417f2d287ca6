/*
 * Tag handlers are built from a parsed tag node. Each constructor walks the node's attributes,
 * keeps each recognized one as an ADF expression or a plain string, and throws Aqo naming the tag
 * for any other attribute. It then checks which attribute combinations are required. The ADK
 * subclasses record a comparison kind in d and leave evaluation to inherited ADK logic, except
 * that ADx evaluates its 'value' form itself. ApA adds a library import to the context at run
 * time, ApE copies a file's bytes into the current output, and Apt loads, caches and runs another
 * script.
 */
namespace dlo150H 
{
	internal sealed class ADx : ADK
	{
		private ADF valueExpr = null;

		public ADx(AGp a)
		{
			bpm = a;
			S = null;
			AHG attributes = bpm.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (AoJ.W(name, "attr"))
				{
					M = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "item"))
				{
					j = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "action"))
				{
					bpl = value;
				}
				else if (AoJ.W(name, "value"))
				{
					valueExpr = new ADF(value, bpm);
				}
				else
				{
					throw new Aqo("rsb:check", "Unknown attribute " + name + ".", bpm);
				}
			}
			// d is "hasvalue" for both forms; the 'value' form never reaches the base evaluation,
			// because Ld handles it itself.
			d = "hasvalue";
			if (M == null && valueExpr == null)
			{
				throw new Aqo("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", bpm);
			}
			// The 'value' form stands alone: combining it with 'attr', or with a non-null J, is
			// rejected.
			if (valueExpr != null && (M != null || this.J != null))
			{
				throw new Aqo("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", bpm);
			}
		}

		public override void Ld(Apq a)
		{
			if (valueExpr == null)
			{
				base.Ld(a);
			}
			else
			{
				string value = valueExpr.R(a);
				// Only an empty string, or a value AoJ.W matches to "false", counts as false. Any
				// other result runs the children.
				if (!(value.Equals("") || AoJ.W(value, "false")))
				{
					AHW children = bpm.o();
					AHG enumerator = children.m();
					while (enumerator.LX())
					{
						AGp child = (AGp)enumerator.LM();
						// Child nodes whose S is null are skipped. The other handlers run in child
						// order with the same context.
						AFC handler = (AFC)child.S;
						if (handler != null)
						{
							handler.Ld(a);
						}
					}
				}
				else
				{
					// The false branch runs S only when it is non-null. This constructor leaves S
					// null, so it has to be assigned elsewhere.
					if (S != null)
					{
						S.Ld(a);
					}
				}
			}
		}
	}

	internal sealed class ADV : ADK
	{
		private string caseMode = null;

		public ADV(AGp a)
		{
			bpm = a;
			S = null;
			AHG attributes = bpm.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (AoJ.W(name, "attr"))
				{
					M = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "action"))
				{
					bpl = value;
				}
				else if (AoJ.W(name, "item"))
				{
					j = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "value"))
				{
					A = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "case"))
				{
					caseMode = value;
				}
				else
				{
					throw new Aqo("rsb:equals", "Unknown attribute " + name + ".", bpm);
				}
			}
			d = "equals";
			// Either word matches in any letter case: case="Ignore" gives equalsignorecase, while
			// case="exact" or no case attribute keeps "equals".
			if (caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive")))
			{
				d = "equalsignorecase";
			}
			// 'item' cannot stand in for either required attribute here.
			if (M == null || A == null)
			{
				throw new Aqo("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", bpm);
			}
		}
	}

	internal sealed class ADL : ADK
	{
		public ADL(AGp a)
		{
			bpm = a;
			S = null;
			AHG attributes = bpm.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (AoJ.W(name, "attr"))
				{
					M = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "action"))
				{
					bpl = value;
				}
				else if (AoJ.W(name, "item"))
				{
					j = new ADF(value, bpm);
				}
				else
				{
					throw new Aqo("rsb:notnull", "Unknown attribute " + name + ".", bpm);
				}
			}
			d = "notnull";
			// 'item' alone also passes this check, even though the message names only 'attr'.
			if (M == null && j == null)
			{
				throw new Aqo("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", bpm);
			}
		}
	}

	internal sealed class ADZ : ADK
	{
		public ADZ(AGp a)
		{
			bpm = a;
			S = null;
			AHG attributes = bpm.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (AoJ.W(name, "attr"))
				{
					M = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "value"))
				{
					A = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "item"))
				{
					j = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "action"))
				{
					bpl = value;
				}
				else
				{
					throw new Aqo("rsb:notequals", "Unknown attribute " + name + ".", bpm);
				}
			}
			d = "notequals";
			// Both 'attr' and 'value' are required; 'item' does not replace either.
			if (M == null || A == null)
			{
				throw new Aqo("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", bpm);
			}
		}
	}

	internal sealed class Apu : ADK
	{
		public Apu(AGp a)
		{
			bpm = a;
			S = null;
			AHG attributes = bpm.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (AoJ.W(name, "attr"))
				{
					M = new ADF(value, bpm);
				}
				else if (AoJ.W(name, "action"))
				{
					bpl = value;
				}
				else if (AoJ.W(name, "item"))
				{
					j = new ADF(value, bpm);
				}
				else
				{
					throw new Aqo("rsb:notexist", "Unknown attribute " + name + ".", bpm);
				}
			}
			d = "null";
			// Same rule as ADL: 'attr' or 'item' alone is enough.
			if (M == null && j == null)
			{
				throw new Aqo("rsb:null", "Attribute 'attr' must be specified for rsb:null.", bpm);
			}
		}
	}

	internal sealed class ApA : AFC
	{
		private ADF lib;

		protected internal AGp N;

		private ADF ns;

		private ADF prefix;

		public ApA(AGp a)
		{
			N = a;
			Aps.G(a.x());
			AHG attributes = N.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (AoJ.W(name, "lib"))
				{
					lib = new ADF(value, N);
				}
				else if (AoJ.W(name, "prefix"))
				{
					prefix = new ADF(value, N);
				}
				else if (AoJ.W(name, "ns"))
				{
					ns = new ADF(value, N);
				}
				else
				{
					throw new Aqo("rsb:import", "Unknown attribute " + name + ".", N);
				}
			}
			if (lib == null)
			{
				throw new Aqo("rsb:import", "Attribute 'lib' must be specified for rsb:import.", N);
			}
			// 'prefix' needs 'ns', but 'ns' may be given without 'prefix'.
			if (prefix != null && ns == null)
			{
				throw new Aqo("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", N);
			}
		}

		public void Ld(Apq a)
		{
			ApZ imports = a.D();
			// The expressions are evaluated against the context on every run. An absent 'ns' or
			// 'prefix' is passed to rX as null.
			imports.rX(lib.R(a), ns != null ? ns.R(a) : null, prefix != null ? prefix.R(a) : null);
		}
	}

	internal sealed class ApE : AFC
	{
		private AGp tag;

		private ADF file;

		public ApE(AGp a)
		{
			tag = a;
			AHG attributes = tag.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				// Any attribute whose name starts with "file" or "document", in any case (for
				// example "FileName"), sets the file. If several appear, the last one wins.
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					file = new ADF(value, tag);
				}
				else
				{
					throw new Aqo("rsb:includec", "Unknown attribute " + name + ".", tag);
				}
			}
		}

		public void Ld(Apq a)
		{
			a.p();
			a.bq(tag.cff);
			AFx output = a.n();
			// With no output, nothing is read, and a missing file attribute goes unreported.
			if (output == null)
			{
				return;
			}
			if (file == null)
			{
				throw new Aqo("rsb:includec", "Missing file attribute.", tag);
			}
			string path = file.R(a);
			try
			{
				// A null or empty path includes nothing and raises no error.
				if (path != null && !path.Equals(""))
				{
					string basePath = tag.cfh.cgf;
					// A path containing '~' is resolved by AJn.x. Otherwise it is resolved against
					// the including document's cgf when that is set, and used as given when it is
					// not.
					if (path.IndexOf('~') != -1)
					{
						path = AJn.x(a, path);
					}
					else if (basePath != null)
					{
						path = AJn.m(a, basePath, path);
					}
					AFx input = null;
					try
					{
						AJm fileSystem = new AJI(a);
						input = (AFx)fileSystem.VI(path, "r", false);
						byte[] buffer = new byte[10240];
						int read;
						// The copy runs in 10240-byte chunks until rB returns 0 or less. A
						// 25000-byte file is written as 10240, 10240 and 4520 bytes.
						while ((read = input.rB(buffer, 0, 10240)) > 0)
						{
							output.LO(AYZ.F(buffer, 0, read));
						}
					}
					finally
					{
						// Errors from closing are swallowed so they cannot replace a copy error or
						// the result.
						try
						{
							if (input != null)
							{
								input.JH();
							}
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any failure inside the outer try is rethrown as Aqo carrying the resolved path.
				throw new Aqo("rsb:includec", "Could not include file " + path + ". " + AGA.k(ex), tag);
			}
		}
	}

	internal sealed class Apt : AFC
	{
		private AGp tag;

		private ADF file;

		/// <summary>
		/// One map holds two kinds of entries: LoadScript stores ADY objects under the unresolved
		/// path, and n stores file text under the resolved path.
		/// </summary>
		private AHm cache = new AHm();

		private bool resolveLocal = false;

		private string language = null;

		public Apt(AGp a)
		{
			tag = a;
			AHG attributes = tag.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					file = new ADF(value, tag);
				}
				else if (name.StartsWith("resolvelocal"))
				{
					// This name match is case-sensitive, unlike the file match. The value "true"
					// is accepted in any case.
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
					throw new Aqo("rsb:include", "Unknown attribute " + name + ".", tag);
				}
			}
			if (language != null && (file == null || file.ToString().Equals("")))
			{
				throw new Aqo("rsb:include", "The file to be included must be specified when language is set.", tag);
			}
			// With resolveLocal and no language, the script is loaded once at parse time with no
			// context, from the file expression's raw text. It is then stored on tag.x().S.
			if (resolveLocal && language == null && file != null)
			{
				Aqn script = LoadScript(null, file.ToString());
				tag.x().S = script;
			}
		}

		public void Ld(Apq a)
		{
			// The language form outputs nothing here; R and n expose its language and file text
			// instead.
			if (language != null)
			{
				return;
			}
			a.p();
			a.bq(tag.cff);
			if (file == null)
			{
				throw new Aqo("rsb:include", "The file to be included must be specified.", tag);
			}
			Aqn script = LoadScript(a, file.R(a));
			if (script != null)
			{
				// The depth check happens before the push. A script is pushed for its run and
				// popped in finally, so the count reflects only includes still running. The 201st
				// nested include throws.
				if (a.bpx.X.i() > 200)
				{
					throw new Aqo("rsb:include", "Unable to include file because scripts circular references.", tag);
				}
				a.bpx.X.R(script);
				try
				{
					script.Ld(a);
				}
				finally
				{
					a.bpx.X.a();
				}
			}
		}

		public string R()
		{
			return language;
		}

		public string n()
		{
			// Resolves the raw file text against cgf with no context. The first call reads the
			// file through AJn.k and caches the text; later calls return the cached string.
			string path = AJn.m((Apq)null, tag.cfh.cgf, file.ToString());
			string content;
			if (cache.ContainsKey((object)path))
			{
				content = (string)cache.a(path);
			}
			else
			{
				content = null;
				try
				{
					content = AJn.k((Aqq)null, path);
				}
				catch (AqH ex)
				{
					throw new Aqo("rsb:include", "Unable to read the file specified in include." + AGA.k(ex), tag);
				}
				cache.C(path, content);
			}
			return content;
		}

		private Aqn LoadScript(Apq context, string path)
		{
			try
			{
				string key = path;
				if (cache.ContainsKey((object)key))
				{
					// A cache hit skips resolving and reloading the path and returns the stored
					// script.
					return ((ADY)cache.a(key)).y;
				}
				if (path != null && !path.Equals(""))
				{
					string basePath = tag.cfh.cgf;
					if (path.IndexOf('~') != -1)
					{
						path = AJn.x(context, path);
					}
					else if (basePath != null)
					{
						path = AJn.m(context, basePath, path);
					}
					string scriptPath = path;
					// Nested includes resolve relative to the included file's location, or to the
					// including document's base when resolveLocal is set.
					string scriptBase = AJn.E(path);
					if (resolveLocal)
					{
						scriptBase = basePath;
					}
					ADY loaded = new ADY(scriptPath, scriptBase);
					// After l() runs, loaded.e is passed to tag.m and given the tag through W.
					// Only then is it cached, so a cache hit never returns an entry without these
					// steps.
					loaded.l();
					tag.m(loaded.e);
					loaded.e.W(tag);
					cache.C(key, loaded);
					return loaded.y;
				}
			}
			catch (System.Exception ex)
			{
				throw new Aqo("rsb:include", "Could not include file " + path + ". " + AGA.k(ex), tag);
			}
			// A null or empty path gives null, and Ld then runs nothing.
			return null;
		}
	}
}

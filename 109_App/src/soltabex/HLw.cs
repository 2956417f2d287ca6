/*
 * Loads another script file and runs it inside the current context. GetScript resolves a name,
 * parses it into an HvN and caches it under the name as given. MB evaluates the file expression on
 * each run and runs the fetched script under a nesting limit. With resolvelocal true and no
 * language, the constructor loads the script once from the expression's text. When language is
 * set, MB does nothing.
 */
using System;
using System.Web;

namespace soltabex
{
	/// <summary>
	/// Represents the rsb:include action.
	/// </summary>
	internal sealed class HLw : HOs
	{
		public HLw(HwB ele)
		{
            element = ele;

			HTF ai = element.l.l();
			while(ai.MP())
			{
				Hwj attr = (Hwj) ai.MQ();
				string attrname = attr.N();
				string val = attr.g();
				if(attrname.ToLower().StartsWith("file") || attrname.ToLower().StartsWith("document"))
					fileExpr = new HvP(val, element);
                else if (attrname.StartsWith("resolvelocal"))
                {
                    // Only "true", in any case, turns this on. Unlike "file", the "resolvelocal"
                    // and "language" names are matched case-sensitively by prefix.
                    if (val.ToLower().Equals("true"))
                        resolveLocal = true;
                }
				else if(attrname.StartsWith("language"))
				{
					language = val;
				}
				else 
					throw new HOM("rsb:include", "Unknown attribute " + attrname + ".", element);
			}
			if((language != null) && ((fileExpr == null) || fileExpr.ToString().Equals("")))
				throw new HOM("rsb:include", "The file to be included must be specified when language is set.", element);
			if(resolveLocal && (language == null) && (fileExpr != null))
			{
				// this is if a static script
				HOi script = GetScript(null, fileExpr.ToString());
				element.v().e = script;
			}
		}
		
		public void MB(HLC cd) 
		{
			if(language != null) 
			{
				return;
			}
			cd.H();
			cd.wd(element.cgg);

			if(fileExpr == null)
			{
				throw new HOM("rsb:include", "The file to be included must be specified.", element);
			}
			HOi script = GetScript(cd, fileExpr.Y(cd));
			if(script != null)
			{
                // Each include adds its script to cd.n.E and removes it in finally, and it refuses
                // once cd.n.E.v() exceeds 200. A file that includes itself therefore fails instead
                // of recursing without end.
                if (cd.n.E.v() > 200)
                    throw new HOM("rsb:include", "Unable to include file because scripts circular references.", element);
                cd.n.E.m(script);
                try
                {
				    script.MB(cd);
                }
                finally
                {
                    cd.n.E.Y();
                }
			}
		}

		public string p()
		{
			return language;
		}

		public string d()
		{
			string rootdir = Hdi.a(null, element.i.chj, fileExpr.ToString());

			// d caches the resolved path as a string in the same per-instance cache that GetScript
			// fills by unresolved name.
			if(scriptCache.ContainsKey(rootdir))
				return ((string) scriptCache.f(rootdir));
			string filename = null;
			try
			{
				filename =  Hdi.p(null, rootdir);
			}
			catch(HOu e)
			{
				throw new HOM("rsb:include", "Unable to read the file specified in include."+ Hwe.m(e), element); 
			}

			scriptCache.O(rootdir, filename);

			return filename;
		}	

		private HOi GetScript(HLC cd, string FileName)
		{
			try
			{
                string InFileName = FileName;

                // The lookup uses the name as passed, before any '~' or root resolution. A null or
                // empty name is neither loaded nor cached.
                if (scriptCache.ContainsKey(InFileName))
                    return ((HvN)scriptCache.f(InFileName)).j;

				if(FileName != null && !FileName.Equals(""))
				{
					string rootdir = element.i.chj;

					if (FileName.IndexOf('~') != -1)
					{
						FileName = Hdi.z(cd, FileName);
					}
					else if(rootdir != null)
					{
						FileName = Hdi.a(cd, rootdir, FileName);
					}

					string rr1 = FileName;
					string path = Hdi.k(FileName);
					// With resolvelocal, the script's path is the element's chj value instead of
					// what Hdi.k derives from the resolved name.
					if(resolveLocal)
						path = rootdir;
					HvN scr = new HvN(rr1, path);
					scr.T();
					element.O(scr.r);
						
					scr.r.T(element);
					if(scr != null)
					{
						{
							scriptCache.O(InFileName, scr);
						}

						return scr.j;
					}
				}

			}
			catch (Exception e)
			{
				throw new HOM("rsb:include", "Could not include file "+FileName+". "+Hwe.m(e), element);
			}

			return null;
		}

        private string language = null;
        private HwB element;
        private bool resolveLocal = false;
        // Caches loaded scripts and resolved files by name.
        private HTz scriptCache = new HTz();
        private HvP fileExpr;
    }
}

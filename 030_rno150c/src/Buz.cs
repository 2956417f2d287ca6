/*
 * Handles an include tag that runs another script file within the current context. The constructor
 * validates the attributes. When resolvelocal is true and no language is set, it also parses the
 * file immediately from the expression's unevaluated text and stores the script on node.G().u. At
 * run time fE evaluates the path, gets the parsed script from LoadScript, and executes it under a
 * nesting limit. The single cache holds two kinds of entry: LoadScript stores parsed files under
 * the path text it receives, and y stores file contents under the resolved path.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;
namespace rno150c
{
	internal sealed class Buz : BiF
    {
        private BCu node;

        private Bug fileExpr;

        /// <summary>
        /// Lives as long as this tag object and is never cleared. So each file is parsed or read
        /// once per tag, and later changes to the file are not seen.
        /// </summary>
        private BvS cache = new BvS();

        /// <summary>
        /// Only a value that lowercases to "true" sets this flag, and any other value leaves it
        /// false.
        /// </summary>
        private bool resolveLocal = false;

        /// <summary>
        /// When set, fE returns without doing anything, and the constructor insists that a file be
        /// named.
        /// </summary>
        private string language = null;

        public Buz(BCu tag)
		{
            node = tag;

			Bvo enumerator = node.s.V();

			while (enumerator.fP())
			{
				BCY attribute = (BCY)enumerator.fT();

				string localName = attribute.U();

				string value = attribute.O();

                if (localName.ToLower().StartsWith("file") || localName.ToLower().StartsWith("document"))
                {
                    fileExpr = new Bug(value, node);
                }
                else if (localName.StartsWith("resolvelocal"))
                {
                    if (value.ToLower().Equals("true"))
                    {
                        resolveLocal = true;
                    }
                }
                else if (localName.StartsWith("language"))
                {
                    this.language = value;
                }
                else
                {
                    throw new BYv("rsb:include", "Unknown attribute " + localName + ".", node);
                }
            }

            // Construction fails when a language is set but there is no non-empty file expression.
            if (this.language != null && (fileExpr != null && !fileExpr.ToString().Equals("")) == false)
            {
                throw new BYv("rsb:include", "The file to be included must be specified when language is set.", node);
            }

            if (this.resolveLocal == true && this.language == null && fileExpr != null)
			{
                // A null context is passed because no run is active yet, and the raw expression
                // text serves as the path.
                BYn script = this.LoadScript(null, fileExpr.ToString());

                node.G().u = script;
			}

		}

        public void fE(BDi context)
        {
            if (this.language != null)
            {
                return;
            }
            else 
            {
                context.F();
                context.ms(node.W);
                if (fileExpr == null)
                {
                    throw new BYv("rsb:include", "The file to be included must be specified.", node);
                }
                // The expression is evaluated on each run, but the parsed result is reused
                // whenever the evaluated text repeats.
                BYn script = this.LoadScript(context, fileExpr.p(context));
                
                // LoadScript returns null for a null or empty path, so an include that evaluates
                // to "" runs nothing.
                if (script != null)
                {
                    // Before each nested run, R() on context.box.u is compared with 200. A count
                    // above 200 is reported as circular includes, so the script is not run again.
                    if (context.box.u.R() > 200)
                    {
                        throw new BYv("rsb:include", "Unable to include file because scripts circular references.", node);
                    }

                    context.box.u.V((object)script);

                    try
                    {
                        script.fE(context);
                    }
                    finally
                    {
                        // This call sits in finally, so it runs even when the included script
                        // throws.
                        context.box.u.V();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the script language given for the include, if any.
        /// </summary>
        public string H()
        {
            string res = this.language;
            return res;
        }

        /// <summary>
        /// Returns the content of the included file as a string, read once and then cached.
        /// </summary>
        public string y()
        {
            // The key is the path resolved against node.cic.d with no context. A BYm read failure
            // is rethrown as an rsb:include error, and nothing is cached in that case.
            string path = Bgn.l((BDi)null, node.cic.d, fileExpr.ToString());

            if (this.cache.ContainsKey((object)path))
            {
                return (string)this.cache.w(path);
            }
            else
            {
                string res = null;
                try
                {
                    res = Bgn.H((BYi)null, path);
                }
                catch (BYm e)
                {
                    throw new BYv("rsb:include", "Unable to read the file specified in include." + Boe.c(e), node);
                }

                this.cache.S(path, res);
                return res;
            }
        }

        /// <summary>
        /// Loads the included file and parses it into a script tree.
        /// </summary>
        private BYn LoadScript(BDi context, string path)
        {

            try
            {
                string cacheKey = path;

                // A hit returns the stored script's bob without resolving or parsing again. The
                // key is the path as received, before resolution.
                if (this.cache.ContainsKey((object)cacheKey))
                {
                    return ((BuA)this.cache.w(cacheKey)).bob;
                }
                else if (path != null && !path.Equals(""))
                {
                    
                    string baseDir = node.cic.d;

                    BuA scriptFile = null;
                    // Uses the same resolution rules as file inclusion: a path containing ~ goes
                    // through the context, and otherwise the path is joined with baseDir when one
                    // is set.
                    if (path.IndexOf('~') != -1)
                        path = Bgn.l(context, path);
                    else if (baseDir != null)
                        path = Bgn.l(context, baseDir, path);

                    var currentPath = Bgn.j(path);
                    // With resolvelocal, the tag's own base directory replaces the directory that
                    // Bgn.j derives from the resolved path, and that directory is passed to BuA as
                    // currentPath.
                    if (resolveLocal == true)
                    {
                        currentPath = baseDir;
                    }

                    scriptFile = new BuA(path, currentPath);
                    scriptFile.p();

                    node.w(scriptFile.M);

                    scriptFile.M.y(node);

                    if (scriptFile != null)
                    {
                        // Caching happens only after parsing succeeds. A thrown exception skips
                        // it, so a later call tries again.
                        this.cache.S(cacheKey, scriptFile);
                        return scriptFile.bob;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from parsing, is rethrown naming the path, which may
                // already be the resolved form.
                throw new BYv("rsb:include", "Could not include file " + path + ". " + Boe.c(ex), node);
            }
            // Reached only for a null or empty path.
            return null;
        }
                

	}
}

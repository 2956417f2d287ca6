/*
 * Implements rsb:include, which runs another script file within the current context. If
 * 'resolvelocal' is set and 'language' is not, the constructor loads the script at once and
 * attaches it to element.t().N; in every case jO loads it again on each run. LoadScript caches a
 * CJx under the unresolved name, while c caches raw file text under the resolved path. Both use
 * the same CyB, which lives as long as this Chv.
 */
using System;

namespace dlo150p
{
    //<rsb:include>
    internal sealed class Chv : Cot
    {
        private Cxe element;
        private CJa fileExpr = null;

        //Local cache.
        private CyB cache = new CyB();
        /// <summary>
        /// Set only when the lowercased 'resolvelocal' value is "true"; any other value leaves it
        /// false.
        /// </summary>
        private bool resolveLocal = false;
        private string language = null;

        public Chv(Cxe b)
        {
            this.element = b;
            ListEnumerator eEnum = this.element.cpf.L();
            while (eEnum.jW())
            {
                Cxh cxh = (Cxh)eEnum.ji();
                string sName = cxh.r();
                string sValue = cxh.X();
                if (sName.ToLower().StartsWith("file") ||
                    sName.ToLower().StartsWith("document"))
                {
                    this.fileExpr = new CJa(sValue, this.element);
                    continue;
                }
                else if (sName.StartsWith("resolvelocal"))
                {
                    if (sValue.ToLower().Equals("true"))
                    {
                        this.resolveLocal = true;
                    }
                }
                else if (sName.StartsWith("language"))
                {
                    language = sValue;
                }
                else
                {
                    throw new Cad("rsb:include",
                                   "Unknown attribute " + sName + ".", this.element);
                }
            }

            // This check reads fileExpr's ToString text, so a file attribute whose text is empty
            // counts as missing.
            if (language != null && (this.fileExpr == null || this.fileExpr.ToString().Equals("")))
            {
                throw new Cad("rsb:include",
                              "The file to be included must be specified when language is set.", this.element);
            }

            if (this.resolveLocal && this.language == null && this.fileExpr != null)
            {
                // The load passes null for the context and uses the expression's ToString text as
                // the name, so the name is used as written rather than evaluated.
                Caf local_file = LoadScript(null, this.fileExpr.ToString());
                this.element.t().N = local_file;
            }
        }

        public void jO(ChJ b)
        {
            // Do not execute at this time if specified in a different language
            if (this.language != null)
            {
                return;
            }
            b.D();
            b.@is(element.B);   // Begin writing into the compiler-defined sub-script
            if (this.fileExpr == null)
            {
                throw new Cad("rsb:include", "The file to be included must be specified.", this.element);
            }
            //Get the Caf
            Caf caf = this.LoadScript(b, this.fileExpr.J(b));
            if (caf != null)
            {
                //Attempt to prevent circular references.
                if (b.bxw.I.K() > 200)
                {
                    // The limit counts depth; it does not detect cycles. Any nesting beyond what
                    // the 200 check allows is refused, whether it is circular or not.
                    throw new Cad("rsb:include",
                                  "Unable to include file because " + "scripts circular references.", this.element);
                }
                else
                {
                    b.bxw.I.w(caf);
                    try
                    {
                        caf.jO(b);
                    }
                    finally
                    {
                        b.bxw.I.I();
                    }
                }
            }
        }

        public string S()
        {
            return this.language;
        }

        /// <summary>
        /// Resolves the raw expression text against element.cpk.cqi and reads that file. The
        /// contents are cached by path, so later calls skip the read; only CodedException is
        /// wrapped into a Cad.
        /// </summary>
        public string c()
        {
            // Read in the file from the disk.
            string filePath = Cff.L(null, element.cpk.cqi, this.fileExpr.ToString());
            if (this.cache.ContainsKey(filePath))
            {
                return (string)this.cache.D(filePath);
            }
            string sFilecontent = null;
            try
            {
                sFilecontent = Cff.F(null, filePath);
            }
            catch (CodedException ex)
            {
                throw new Cad("rsb:include",
                               "Unable to read the file specified in include." + CxP.p(ex), this.element);
            }
            this.cache.r(filePath, sFilecontent);
            return sFilecontent;
        }

        //Returns a Caf
        private Caf LoadScript(ChJ b, string s1)
        {
            try
            {
                // The key is the name as given, before tilde or root resolution. A name therefore
                // keeps returning the first CJx built for it in this Chv.
                string cacheName = s1;
                if (cache.ContainsKey(cacheName))
                {
                    return ((CJx)cache.D(cacheName)).M;
                }
                // A null or empty name skips loading, and LoadScript returns null, which jO treats
                // as nothing to run.
                if (!(s1 == null || s1.Equals("")))
                {
                    //Obtain the root path of the folder containing "root" files
                    string root = element.cpk.cqi;

                    CJx cjx = null;
                    //If the file name contains a tilde, the specified path is relative
                    //to the local machine
                    if (s1.IndexOf('~') != -1)
                    {
                        s1 = Cff.Q(b, s1);
                    }
                    else
                    {
                        if (root != null)
                        {
                            s1 = Cff.L(b, root, s1);
                        }
                    }
                    string filename = s1;
                    // fileroot comes from Cff.o on the resolved path. With resolvelocal set, the
                    // including element's own root is used instead.
                    string fileroot = Cff.o(s1);
                    if (resolveLocal)
                    {
                        fileroot = root;
                    }
                    cjx = new CJx(filename, fileroot);
                    // cjx.K runs before its E is linked to this element through element.g and E.c.
                    // The CJx is cached only after all three calls succeed, so a failure leaves
                    // nothing cached.
                    cjx.K();
                    element.g(cjx.E);
                    cjx.E.c(element);
                    if (cjx != null)
                    {
                        cache.r(cacheName, cjx);
                        return cjx.M;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Cad("rsb:include",
                              "Could not include file " + s1 + ". " + CxP.p(ex), element);
            }
            return null;
        }
    }
}

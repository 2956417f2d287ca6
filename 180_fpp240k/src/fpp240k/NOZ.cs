/*
 * Reads an include node's attributes into a target file, an optional language and the working
 * directory, and at run time resolves, compiles and runs that target on the given interpreter.
 * Precompile is the shared resolver: the constructor calls it early with no interpreter when
 * resolvelocal is true, and R calls it on each run. Its results go into includecache, which T also
 * uses for raw file text. When a language is set, Dv and R do nothing, and the target is exposed
 * only through V and T. DM picks the emitted form by the emitter's type.
 */
using System;
using System.Data.Common;

namespace fpp240k {
/// <summary>
/// Handles the include keyword, which includes another script file within the script.
/// </summary>
internal sealed class NOZ : Ney {
        private NHr rsbnode;
        private NON preincludefile;
        private string tagname = null;
        /// <summary>
        /// T and Precompile share this store with different key forms: T uses the resolved path and
        /// stores text, Precompile uses the path as passed in and stores compiled scripts.
        /// </summary>
        private UserInputStore includecache = new UserInputStore();
        private string preincludelanguage = null;
        private string workingdir = null;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="node">RSBNode.</param>
        public NOZ(NHr node) 
                {
            rsbnode = node;
            tagname = C.X(node);
            workingdir=rsbnode.m.csn;

                        Nfi attrs = rsbnode.a.O();
                        Boolean resolvelocal = false;
                        
            // Attribute names are matched by prefix. The file and document checks ignore case, but
            // resolvelocal and language are case-sensitive. A later file or document attribute
            // replaces an earlier one, and any other name throws at construction.
            while (attrs.Fx()) {
                NHp attr = (NHp) attrs.Fh();
                string name = attr.f();
                string value = attr.V();
                        if (name.ToLower().StartsWith("file") || 
                            name.ToLower().StartsWith("document"))
                              preincludefile = new NON(value, rsbnode);
                        else if(name.StartsWith("resolvelocal")){
                              // Only the value true, in any case, turns resolvelocal on. Any other
                              // value leaves it false without error.
                              if(value.ToLower().Equals("true"))
                                       resolvelocal = true;
                        }else if(name.StartsWith("language")){
                              preincludelanguage = value;
                        }else
                                throw new NeA(Yh(), "Unknown attribute " + name + ".", 
                                    rsbnode);
            }

                        // With language set there is no script to run, so an empty or missing
                        // target is rejected at construction rather than left to fail in T.
                        if(preincludelanguage != null && (preincludefile == null || preincludefile.ToString().Equals(""))){
				throw new NeA(Yh(), "The file to be included must be specified when language is set.", rsbnode); 
                        }

                        // This early compile has no interpreter and passes islanguage true, so the
                        // working directory, not the file's own folder, is the lookup folder. A
                        // null result leaves rsbnode.f().T unchanged.
                        if(resolvelocal && preincludelanguage == null && preincludefile != null){
                             NOv compiled = this.Precompile(null, preincludefile.ToString(), true);
                             if(compiled != null)
                                  rsbnode.f().T = compiled.YD();
                        }
                }

        /// <summary>
        /// The Exec function runs the included script.
        /// </summary>
        /// <param name="callback">A script interpreter.</param>
        public void Dv(NDN callback) {
                        // A node with a language never executes its file. Its content is read
                        // through T instead.
                        if(preincludelanguage != null) return;
                   
                        callback.pQ(rsbnode.g);
                        callback.n(this);
                        // The X call in finally runs whether R succeeds or throws. A JB is first
                        // passed to E and then rethrown unchanged.
                        try {
                            R(this, callback);
                        } catch (JB e) {
                            callback.E(this, e);
                            throw;
                        } finally {
                            callback.X(this);
                        }
                }

        public static void R(NOZ node,  NDN ci){
                        if(node.preincludelanguage != null) return;

                        if(node.preincludefile == null) {
                            throw new NeA(node.Yh(), "The file to be included must be specified.", node.rsbnode);
                        }
                        // Unlike the constructor, this path is evaluated against the interpreter
                        // and passes islanguage false, so the included file's own folder becomes
                        // the lookup folder.
                        NOv included = node.Precompile(ci, node.preincludefile.J(ci), false);
                        if(included != null){
                             // The limit is checked before adding the new entry. A chain deeper
                             // than 200 is reported as circular, even when the files differ.
                             if(ci.l.cmm.B() > 200) 
                                    throw new NeA(node.Yh(), "Unable to include file because scripts circular references.", 
				        node.rsbnode); 

                             // The call with YD comes before execution and the argument-less n
                             // comes in finally, so cmm is restored even when DZ throws.
                             ci.l.cmm.n(included.YD());
                             try
                             {
                                 included.DZ(ci);
                             }finally
                             {
                                 ci.l.cmm.n();
                             }

                        }
        }

        /// <summary>
        /// This function returns a String containing the Page Language directive.
        /// </summary>
        /// <returns>Include Language Directive.</returns>
        public string V() {
                      return  preincludelanguage;
                }

        /// <summary>
        /// This function returns a String containing the Include File contents.
        /// </summary>
        /// <returns>Include File Contents</returns>
        public string T() {
                        // Results are cached by resolved path, so repeated calls read the file
                        // only once. A failed read is wrapped with the tag name and is not cached.
                        string pathnfile = NLH.q(null, workingdir, preincludefile.ToString());
                     
                         if(includecache.ContainsKey(pathnfile))
                            return (string) includecache.T((object) pathnfile);

                         String data = null;
                         try
                         {
                            data = NLH.EU(null, pathnfile);
                         }catch(JB e){
                            throw new NeA(Yh(), "Unable to read the file specified in include." +  NHD.K(e), rsbnode);
                         }

                         includecache.p((object) pathnfile, (object) data);
                         return data;
                }

        /// <summary>
        /// The Precompile function loads and caches the compiled include script.
        /// </summary>
        /// <param name="callback">A script interpreter.</param>
        /// <param name="path">Include file path.</param>
        /// <param name="islanguage">Whether the working directory is used as the include folder.</param>
        /// <returns>Compiled Include file.</returns>
        private NOv Precompile(NDN callback, string path, bool islanguage) {
                        NOv includescript = null;
          
                        try
                        {

                          string f = null;
                          string fp = path;
                          string key = path;
                          NOv inclfile = null;

                          // The lookup uses the path before any rewriting, so two spellings of the
                          // same file get separate entries. A null or empty path falls through and
                          // returns null.
                          if (includecache.ContainsKey(key)) 
                                    return (NOv) includecache.T(key);
                          else if (path != null && !path.Equals("")) {
                              f = workingdir;
                              if(path.StartsWith("compiled://")){
                                       path = Npe.L(path, "compiled://".Length);
                              }
                              // A path containing '~' is resolved by NLH.Ej, and fp takes that
                              // result. Otherwise only path is joined to the working directory,
                              // and fp keeps the value passed in.
                              if(path.IndexOf('~') != -1)//ASP.NET root 
                                       fp = path = NLH.Ej(callback, path);
                              else if(f != null)
                                       path = NLH.q(callback, f, path);

                              string pfile = path;
                              string pfld = NLH.J(path);

                              if(islanguage) pfld = f;
                              inclfile = null;
                              // The lookups run in a fixed order. NLH.J runs first only when
                              // NLM.B(1) holds, then NLH.m, then NLH.J again. Only if every lookup
                              // returns null is a new NOM built and V called on it.
                              if(NLM.B(1)) inclfile = NLH.J(callback, pfile, pfld);
                              if(inclfile == null) inclfile = NLH.m(callback, path, workingdir, fp);
                              if(inclfile == null) inclfile = NLH.J(callback, pfile, pfld);
                              if(inclfile == null){
                                  NOM oi = new NOM(pfile, pfld);
                                  oi.V();
                                  inclfile = oi;
                              }

                              // A newly built NOM's node t and this node are linked to each other.
                              // Cached or looked-up results skip this step.
                              if(inclfile is NOM && rsbnode != null){
                                   NHr childnode = ((NOM) inclfile).t ;
                                   rsbnode.C(childnode);
                                   childnode.J(rsbnode);
                              }

                              includecache.p(key, inclfile);
                            
                            return inclfile;
                          }
                        }
                        catch (System.Exception e)
                        {
                            // Every failure is wrapped here. By this point path may already hold
                            // the stripped or joined form rather than the caller's value.
                            throw new NeA(Yh(), "Could not include file " + path + ". " + NHD.K(e), rsbnode);
                        }
                      
                        return includescript;
                }

	public string Yh() {
	    return tagname;
	  }

        /// <summary>
        /// Emits the code for the Exec function.
        /// </summary>
        /// <param name="emitter">An instance of a NKZ.</param>
        public void DM(NKZ emitter) {
                 // Only an NLK emitter gets the full precompiled call. Any other emitter receives
                 // just the tag name.
                 if (emitter is NLK) {
                     EmitPrecompiled((NLK)emitter);
                 } else {
                     emitter.z(Yh());
                 }
        }

        /// <summary>
        /// Emits the code for the Exec function in the Precompiler.
        /// </summary>
        /// <param name="writer">An instance of a NLK.</param>
        private void EmitPrecompiled(NLK writer) {
                  if(rsbnode != null){
		    writer.p(rsbnode).I();
		  }
		  // The output has the form RSBIncludeKeyWord.Exec(, then the constructor arguments, a
		  // comma, the O() output and the closing parenthesis. The working directory is written as
		  // a getWorkingDirectory() call, not as the value stored here.
		  writer.B("RSBIncludeKeyWord").B(".Exec(");
		  writer.R("RSBIncludeKeyWord", Yh(), preincludefile, preincludelanguage, "getWorkingDirectory()").B(", ");
		  writer.O().B(")").J();
 		}

        /// <summary>
        /// Static class member containing the names of the include keyword. 
        /// </summary>
        internal static NDw C = new NDw("include", "rsb:include", "api:include", "arc:include", new string[0]);
        }

}

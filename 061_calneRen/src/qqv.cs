/*
 * Builds runtime handlers for script elements from their parsed tags. Each condition class walks
 * its tag's attributes once and stores each recognised one as a Tvc expression or as raw text in
 * inherited fields. It throws TdH on any unrecognised name, then sets the operator string e and
 * checks that the required attributes are present. CheckElement also runs its own branch when
 * 'value' is given. IncludeElement resolves, parses and caches another script file, links the
 * result with its own tag, and runs it under a nesting limit kept on the context's script list.
 */
using System;

namespace calneRen 
{
    /// <summary>
    /// Implements <em>rsb:check</em>.
    /// </summary>
    internal sealed class CheckElement : TvP
    {
        /// <summary>
        /// Set only by the 'value' attribute; while null, NX defers entirely to the base class, and
        /// when set it replaces the attr-based test.
        /// </summary>
        private Tvc valueExpression = null;
        /// <summary>
        /// Attributes may appear in any order because the required-attribute rules are checked only
        /// after the loop has seen them all; a repeated attribute overwrites the earlier one.
        /// </summary>
        public CheckElement(TAG element)
        {
            A = element;
            u = null;
            Tcm attributes = A.U.l();
            while (attributes.Hk())
            {
                TAS attribute = (TAS)attributes.HF();
                string name = attribute.J();
				string text = attribute.S();
                if (TNN.B(name, "attr"))
                {
					U = new Tvc(text, A);
				}
                else
                {
					if (TNN.B(name, "item"))
					{
						this.h = new Tvc(text, A);
					}
					else
					{
						if (TNN.B(name, "action"))
						{
							T = text;
						}
						else
						{
							if (TNN.B(name, "value"))
							{
								this.valueExpression = new Tvc(text, A);
							}
							else
							{
								throw new TdH("rsb:check", "Unknown attribute " + name + ".", A);
							}
						}
					}
				}
            }

            // The operator string is fixed to hasvalue whatever attributes were given; at least
            // one of attr or value must be present, so an element carrying only item or action is
            // rejected.
            this.e = "hasvalue";
            if (this.U == null && this.valueExpression == null) {
                throw new TdH("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", A);
            }
            // Having value together with U or X set throws, so the value form is only accepted
            // when it stands without attr.
            if (this.valueExpression != null && !(this.U == null && this.X == null)) {
                throw new TdH("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", A);
            }
        }

        /// <summary>
        /// With no value expression the base class handles the element. Otherwise the expression is
        /// evaluated to text and treated as true unless it is empty or matches false by TNN.B; for
        /// example "0" or "no" run the children, while "" or "false" do not.
        /// </summary>
        public override void NX(TyN context){
			if (this.valueExpression == null) {
				base.NX(context);
			}
            else
            {
				string result = this.valueExpression.y(context);
				if(!result.Equals("") &&
                    !TNN.B(result, "false")) 
                {
					// Each child tag's x is cast to TJB and run in document order; children whose
					// x is null are skipped rather than treated as errors.
					TcS children = A.R();
					Tcm items = children.l();
					while (items.Hk())
					{
						TAG child = (TAG)items.HF();
                        TJB handler = (TJB)child.x;
                        if (handler != null) {
							handler.NX(context);
						}
					}					
				}
                else
                {
                    // The false branch runs u only when something has assigned it, since the
                    // constructor leaves it null.
                    if (this.u != null) {
                        this.u.NX(context);
                    }
                }
			}
		}
    }

    /// <summary>
    /// Implements <em><rsb:equals></em>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <em>attr</em> and <em>value</em> are compared in either case sensitive or
    /// case insensitive string comparison.
    /// If they equal, then the contained statements get executed.
    /// </para>
    /// </remarks>
    internal sealed class EqualsElement : TvP
    {
        /// <summary>
        /// Holds the raw case attribute; only its lowercased value decides the comparison mode.
        /// </summary>
        string caseMode = null;

        public EqualsElement(TAG element)
        {
            A = element;
            u = null;

            Tcm attributes = A.U.l();
            while (attributes.Hk())
            {
                TAS attribute = (TAS)attributes.HF();
                string name = attribute.J();
				string text = attribute.S();
                if (TNN.B(name, "attr"))
                {
					U = new Tvc(text, A);
				}
                else
                {
                    if (TNN.B(name, "action"))
                    {
                        T = text;
                    }
                    else
                    {
                        if (TNN.B(name, "item"))
                        {
                            this.h = new Tvc(text, A);
                        }
                        else
                        {
                            if(TNN.B(name,"value"))
                            {
                                bmz=new Tvc(text,A);
                            }
                            else
                            {
                                if(TNN.B(name,"case"))
                                {
                                    caseMode = text;
                                }
                                else
                                {
                                    throw new TdH("rsb:equals", "Unknown attribute " + name + ".", A);
                                }
                            }       
                        }
                    }
				}
            }

            // Any case value other than ignore or insensitive, compared after lowercasing, keeps
            // the case-sensitive operator; for example case="IGNORE" becomes equalsignorecase
            // while case="yes" stays equals.
            this.e = "equals";
            if(this.caseMode!=null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive"))) {
                this.e = "equalsignorecase";
            }            
            // Both attr and value are mandatory; item does not stand in for attr here, unlike in
            // notnull.
            if(this.U==null || this.bmz==null) {
                throw new TdH("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", A);
            }
        }
    }

    /// <summary>
    /// Defines methods and fields required to implement <em>rsb:notnull</em>.
    /// </summary>
    internal sealed class NotNullElement : TvP
    {

        /// <summary>
        /// Constructor of <em>rsb:notnull</em>.
        /// </summary>
        /// <param name="element">Element in a <em>.grf</em> file.</param>
        public NotNullElement(TAG element)
        {
            A = element;
            u = null;

            Tcm attributes = A.U.l();
            while (attributes.Hk())
            {
                TAS attribute = (TAS)attributes.HF();
                string name = attribute.J();
				string text = attribute.S();
                if (TNN.B(name, "attr"))
                {
					U = new Tvc(text, A);
				}
                else
                {
                    if (TNN.B(name, "action"))
                    {
                        T = text;
                    }
                    else
                    {
						if (TNN.B(name, "item"))
						{
							this.h = new Tvc(text, A);
						}
						else
						{
							throw new TdH("rsb:notnull", "Unknown attribute " + name + ".", A);
						}
					}
				}
            }

			// Either attr or item satisfies the requirement, even though the error text names only
			// attr; only when both are missing does construction fail.
			this.e = "notnull";
            if (this.U == null && this.h == null)
            {
                throw new TdH("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", A);
            }
        }
    }

    /// <summary>
    /// Implements <em><rsb:notequals></em>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If <em>attr</em> and <em>value</em> are not equal then
    /// the contained statements get executed. 
    /// </para>
    /// </remarks>
    internal sealed class NotEqualsElement : TvP
    {

        /// <summary>
        /// Like equals but with no case attribute, so a case attribute is rejected as unknown and
        /// the operator is always notequals.
        /// </summary>
        public NotEqualsElement(TAG element)
        {
            A = element;
            u = null;

            Tcm attributes = A.U.l();
            while (attributes.Hk())
            {
                TAS attribute = (TAS)attributes.HF();
                string name = attribute.J();
				string text = attribute.S();
                if (TNN.B(name, "attr"))
                {
					U = new Tvc(text, A);
                }
                else {
                    if (TNN.B(name, "value"))
					{
						this.bmz = new Tvc(text, A);
					}
					else
					{
						if (TNN.B(name, "item"))
						{
							this.h = new Tvc(text, A);
						}
                        else
                        {
                            if (TNN.B(name, "action"))
                            {
                                T = text;
                            }
                            else
                            {
                                throw new TdH("rsb:notequals", "Unknown attribute " + name + ".", A);
                            }
                        }
					}
				}
            }

            this.e = "notequals";
            if (this.U == null || this.bmz==null) {
                throw new TdH("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", A);
            }
        }
    }

    /// <summary>
    /// Implements <em><rsb:notexist></em>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// It traverses to the contained statements if a given attribute has no value.
    /// </para>
    /// </remarks>
    internal sealed class NotExistElement : TvP
    {
        /// <summary>
        /// Constructor of <em>rsb:notexist</em>.
        /// </summary>
        /// <param name="element">Element in a <em>.grf</em> file</param>
        public NotExistElement(TAG element)
        {
            A = element;
            u = null;

            Tcm attributes = A.U.l();
            while (attributes.Hk()) 
            {
                TAS attribute = (TAS)attributes.HF();
                string name = attribute.J();
				string text = attribute.S();
                if (TNN.B(name, "attr"))
                {
					U = new Tvc(text, A);
				}
                else
                {
                    if (TNN.B(name, "action"))
                    {
                        T = text;
                    }
                    else
                    {
						if (TNN.B(name, "item"))
						{
							this.h = new Tvc(text, A);
						}
						else
						{
							throw new TdH("rsb:notexist", "Unknown attribute " + name + ".", A);
						}
					}
				}
            }

			// The operator stored is null; the missing-attribute error is labelled rsb:null while
			// unknown attributes are reported under rsb:notexist, and as with notnull, item alone
			// is enough.
			this.e = "null";
            if (this.U == null && this.h==null)
            {
                throw new TdH("rsb:null", "Attribute 'attr' must be specified for rsb:null.", A);
            }
        }
    }

    /// <summary>
    /// Implements the rsb:include element.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The content of the file specified in the <code><rsb:include></code> element is read and parsed. The contents are then substituted for the <code><rsb:include></code> element.
    /// </para>
    /// </remarks>
    internal sealed class IncludeElement : TJB
    {
        /// <summary>
        /// The tag this handler was built from; its cen.c supplies the base path for resolving
        /// relative file names.
        /// </summary>
        private TAG element;

        /// <summary>
        /// File to include.
        /// </summary>
        private Tvc file;
		/// <summary>
		/// Shared by S and Load: S stores file text keyed by the resolved path, while Load stores
		/// parsed TvK objects keyed by the path exactly as passed in.
		/// </summary>
		private Tcr cache = new Tcr();
		/// <summary>
		/// Set from resolvelocal only when its text is true in any case; it also triggers loading
		/// during construction and makes Load use the including file's base path as the parsed
		/// script's directory.
		/// </summary>
		private bool resolveLocal = false;
		private string language = null;

		public IncludeElement(TAG element) 
		{
			this.element = element;

			Tcm attributes = this.element.U.l();
			while (attributes.Hk())
			{
				TAS attribute = (TAS)attributes.HF();
				string name = attribute.J();
				string text = attribute.S();

				// File and document prefixes are matched case-insensitively, but resolvelocal and
				// language are matched by case-sensitive StartsWith, so any name beginning with
				// these prefixes is accepted.
				if (name.ToLower().StartsWith("file")
                    || name.ToLower().StartsWith("document"))
				{
					file = new Tvc(text, this.element);
				}
				else 
				{
					if (name.StartsWith("resolvelocal")) 
					{
						if (text.ToLower().Equals("true")) 
						{
							resolveLocal = true;
						}
					}
					else 
					{
						if (name.StartsWith("language")) 
						{
							language = text;
						}
						else
						{
							throw new TdH("rsb:include", "Unknown attribute " + name + ".", this.element);
						}
					}
				}
			}

			// A language needs a non-empty file, judged by the unevaluated expression text.
			if (language != null && (file == null || file.ToString().Equals("")))
			{
				throw new TdH("rsb:include", "The file to be included must be specified when language is set.", this.element);
			}

			// With resolvelocal and no language the file is loaded now, with no context, using the
			// expression's literal text as the path, and the result is stored on the tag returned
			// by t().
			if (resolveLocal && language == null && file != null) 
			{
				Tdy script = this.Load(null, file.ToString());
                this.element.t().x = script;
			}
		}

		/// <summary>
		/// Does nothing when a language is set. Otherwise the file expression is evaluated in the
		/// context at run time, so the same tag can include different files.
		/// </summary>
		public void NX(TyN context)
		{
            if (this.language == null)
            {

                context.P();
                context.pj(this.element.cel);
                if (file == null)
                {
                    throw new TdH("rsb:include", "The file to be included must be specified.", this.element);
                }
                // Load returns null for an empty path, in which case nothing runs.
                Tdy script = this.Load(context, file.y(context));

                if (script != null)
                {
                    // Nesting limit: once K() on the context's script list exceeds 200, for
                    // example at 201, including again throws, so include chains that refer back to
                    // themselves end in an error instead of recursing further.
                    if (context.e.s.K() > 200)
                    {
                        throw new TdH("rsb:include", "Unable to include file because scripts circular references.", element);
                    }

                    // The script is added before it runs and g is called in finally, so that call
                    // happens even when the included script throws.
                    context.e.s.t(script);
                    try
                    {
                        script.NX(context);
                    }
                    finally
                    {
                        context.e.s.g();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the language attribute, or null when none was given.
        /// </summary>
        public string D() {
            string result = language;
            return result;
        }

		/// <summary>
		/// Reads the file's raw text rather than parsing it; the path is resolved from the tag's
		/// base path and the literal file text with no context, and the text is cached so later
		/// calls skip the read.
		/// </summary>
		public string S() 
		{
			//the url needs to have a unique name, combined with the context now
			string path = TXy.f(null, element.cen.c, file.ToString());
			if (this.cache.ContainsKey(path)) 
			{
                return (string)this.cache.U(path);
			}
			else
			{
				string content = null;
				try 
				{
					content = TXy.m((TdN)null, path);
				}
				catch (TdG ex) 
				{
                    // A read failure of type TdG is rewrapped as TdH with TAv.W(ex) appended to
                    // the message.
                    throw new TdH("rsb:include", "Unable to read the file specified in include." + TAv.W(ex), element);
				}
				this.cache.t(path, content);
				return content;
			}
		}

		/// <summary>
		/// Loads and parses the script file specified in the include element and caches the result. Returns null if no file is specified.
		/// </summary>
		/// <param name="context">The execution context, or null while the element is constructed.</param>
        /// <param name="path">The path of the file to include.</param>
		/// <returns>The parsed script, or null.</returns>
		private Tdy Load(TyN context, string path) 
		{
			try 
			{
				// The cache key is the path before resolution, so the same literal path reuses the
				// earlier parse even if its resolved location would differ.
				string key = path;

				if (this.cache.ContainsKey(key)) 
				{
					return ((TvK)this.cache.U(key)).n;
				}

				if (path != null && !path.Equals(""))
				{
					string basePath = element.cen.c;
					TvK parsed = null;
					// A path containing ~ is resolved by TXy.W alone; otherwise it is combined
					// with the base path when there is one, and used as given when there is not.
					if (path.IndexOf('~') != -1) 
					{
						path = TXy.W(context,path);
					}
					else 
					{
						if (basePath != null) 
						{
							path = TXy.f(context, basePath, path);
						}
					}
					string resolvedPath=path;
					string directory = TXy.y(path);

					// resolvelocal replaces the directory of the included file with the including
					// file's base path.
					if (this.resolveLocal) 
					{
						directory = basePath;
					}

					// The parsed result is linked both ways with this tag, the tag getting
					// parsed.bmv through n and bmv getting the tag through v, before the result is
					// cached.
					parsed = new TvK(resolvedPath, directory);
					parsed.c();
					element.n(parsed.bmv);
					parsed.bmv.v(element);
					if (parsed != null) 
					{
						this.cache.t(key, parsed);
						return parsed.n;
					}
                }
			}
			catch (System.Exception ex) 
			{
                // Every exception from resolving or parsing, TdH included, is rewrapped here; path
                // may already hold the resolved form at that point.
                throw new TdH("rsb:include", "Could not include file " + path + ". " + TAv.W(ex), element);
			}
			// Reached only for a null or empty path, which is neither cached nor loaded.
			return null;
		}
	}
}

/*
 * Runs a script element. The constructor reads the method, language, inline code and operation
 * attributes, and jU is called for each child node to collect error handlers, an info block,
 * nested scripts, a cache, restrictions, a finally block and per-language code snippets. jO then
 * works in a fixed order: forwarding to a lone nested script, registering info, checking
 * restrictions, filtering on request method and operation, answering info requests, consulting the
 * cache and loading input into "_input". Last, it either runs the child statements or builds a
 * script text and passes it to context.g. B and D expose the cache and info, using the same
 * forwarding rule as jO.
 */
namespace dlo150p
{
    using System;

    internal class Caf : Cot, CaP
    {
        private Cxe element;
        private CaS cache = null;
        private ObjectList errorHandlers = new ObjectList();
        private CyB codeSnippets = new CyB();
        /// <summary>
        /// Stays true only when info came from an info child through jU. jO sets it false when it
        /// has to make a default info, and then the input-loading step is skipped.
        /// </summary>
        private bool hasInfo = true;
        /// <summary>
        /// "*" accepts any operation. Otherwise, outside a connector, jO runs only when the
        /// script's file equals this value.
        /// </summary>
        public string U = "*";
        private string inlineScript = null;
        /// <summary>
        /// Nested scripts recorded by jU; listMethods reads their methods and Cao also fills this
        /// list.
        /// </summary>
        public ObjectList q = new ObjectList();
        /// <summary>
        /// Script language. Null means the child statements run directly; otherwise the assembled
        /// script text goes to context.g.
        /// </summary>
        public string bwb = null;
        /// <summary>
        /// Holds only restrictions whose x is 0, as filtered by o.
        /// </summary>
        private ObjectList restrictions = new ObjectList();
        private string httpMethod = null;
        private Chf info = null;
        private CJr finallyBlock = null;

        public Caf()
        {
        }

        /// <summary>
        /// When element.t() returns a node, ChG.S is called on it, and construction fails unless
        /// that node's N is a Caf.
        /// </summary>
        public Caf(Cxe node)
        {
            this.element = node;
            if (this.element.t() != null)
            {
                ChG.S(this.element.t());
                if (!(this.element.t().N is Caf))
                {
                    throw new Cad("rsb:script", "rsb:script can not be used here.", this.element);
                }
            }

            ListEnumerator attributes = this.element.cpf.L();
            while (attributes.jW())
            {
                Cxh attribute = (Cxh) attributes.ji();
                string name = attribute.r();
                string value = attribute.X();
                // Checks run in this order: method is stored lowercased; any name starting with
                // lang sets only the language; js sets inline code with language "js"; a name
                // starting with python sets inline code and becomes the language itself; operation
                // sets U; any other name fails construction.
                if (Cuo.S(name, "method"))
                {
                    this.httpMethod = value.ToLower();
                }
                else if (name.StartsWith("lang"))
                {
                    this.bwb = value;
                }
                else if (name.Equals("js"))
                {
                    this.inlineScript = value;
                    this.bwb = "js";
                }
                else if (name.StartsWith("python"))
                {
                    this.inlineScript = value;
                    this.bwb = name;
                }
                else if (Cuo.S(name, "operation"))
                {
                    this.U = value;
                }
                else
                {
                    throw new Cad("rsb:set", "Unknown attribute \"" + name + "\".", this.element);
                }
            }
        }

        public void o(Ceu restriction)
        {
            if (restriction.x == 0)
            {
                this.restrictions.m(restriction);
            }
        }

        public virtual void jO(ChJ context)
        {
            ObjectList children = this.element.w();
            // A script with no info of its own whose only child is a script just forwards to that
            // child, so none of the steps below run for the wrapper.
            if (this.info == null && children.t() == 1 && ((Cxe) children.u(0)).N is Caf)
            {
                Caf inner = (Caf) ((Cxe) children.u(0)).N;
                inner.jO(context);
                return;
            }

            // Without an info child, a default info named after the file is made and flagged
            // through bxs.
            if (this.info == null)
            {
                this.info = new Chf(Cff.B(this.element.cpk.cqh));
                this.info.bxs = true;
                this.hasInfo = false;
            }

            if (this.info.bxo == null || this.info.bxo.Equals(""))
            {
                this.info.bxo = Cff.B(this.element.cpk.cqh);
            }

            // The first info registered under a file name is kept; later scripts in the same file
            // do not replace it.
            if (context.bxw.k.D(Cff.B(this.element.cpk.cqh)) == null)
            {
                context.bxw.k.r(Cff.B(this.element.cpk.cqh), this.info);
            }

            context.D();
            context.@is(this.element.B);

            // Access starts granted only when there is no restriction. The first restriction whose
            // S accepts the context grants it, and denialMessage keeps the last non-empty g text
            // among the restrictions checked before that.
            bool allowed = this.restrictions.t() <= 0;
            bool fileAccessible = true;
            string denialMessage = "";
            ListEnumerator enumerator = this.restrictions.L();
            while (enumerator.jW())
            {
                Ceu restriction = (Ceu) enumerator.ji();
                if (restriction.S(context))
                {
                    allowed = true;
                    break;
                }

                if (!Cff.r(restriction.g()))
                {
                    denialMessage = restriction.g();
                }
            }

            // Any restriction whose J is false marks the file as not directly accessible.
            enumerator = this.restrictions.L();
            while (enumerator.jW())
            {
                Ceu restriction = (Ceu) enumerator.ji();
                if (!restriction.J)
                {
                    fileAccessible = false;
                    break;
                }
            }

            CJB request = Cmv.I();
            // Denial ends in one of three errors. No request or no request.D() gives a plain Cad,
            // and a non-null request.M() with request.i() true gives a Cad that names that value.
            // Otherwise request.D().i receives the denial text and the Cad is wrapped in
            // ScriptExecutionException.
            if (!allowed)
            {
                if (request == null || request.D() == null)
                {
                    throw new Cad("rsb:restrict", "This user is not allowed access to the requested resource." + denialMessage, this.element);
                }

                if (request.M() != null && request.i())
                {
                    throw new Cad("rsb:restrict", "User [" + request.M() + "] is not allowed to access to this resource. " + denialMessage, this.element);
                }

                request.D().i(418, "Access denied. " + denialMessage);
                throw new ScriptExecutionException(new Cad("rsb:restrict", "Authentication is required for access to this resource. " + denialMessage, this.element));
            }

            // This does not stop execution. When the requested file, compared lowercased, is this
            // script's file, the two response calls are made and the steps below still run.
            if (!fileAccessible && request != null && request.w() != null)
            {
                string requestedFile = Cff.B(request.w().W()).ToLower();
                if (Cff.B(this.element.cpk.cqh.ToLower()).Equals(requestedFile))
                {
                    request.D().i(401, "Access denied");
                    request.D().B();
                }
            }

            // A script with a method runs only when that method equals the context's request
            // method. A mismatch returns silently, before the try, so the finally block does not
            // run.
            string requestMethod = context.VB().m("");
            if (this.httpMethod != null && requestMethod != null && !this.httpMethod.Equals(requestMethod))
            {
                return;
            }

            // The info receives the comma-joined methods of the nested scripts, such as "get,
            // post".
            this.info.A(this.listMethods());
            // Outside a connector, a script tied to an operation returns silently unless its file
            // equals U.
            if (this.element.t() != null && !this.element.t().S().Equals("rsb:connector") && !this.U.Equals("*") && !this.element.cpk.cqh.Equals(this.U))
            {
                return;
            }

            // When context.bxw.u is "info", info.t(context) runs instead of the script. bxw.u is
            // then cleared, so later scripts in the same run do not see the request again.
            if (context.bxw.u != null && context.bxw.u.Equals("info"))
            {
                if (this.info != null)
                {
                    this.info.t(context);
                }
                else
                {
                    string format = context.bxw.W;
                    if (format != null && (format.Equals("iqy") || format.Equals("wsdl")))
                    {
                        Chf scriptInfo = new Chf("rsbscript");
                        scriptInfo.t(context);
                    }
                    else
                    {
                        throw new Cad("rsb:script", "Info is not available for the called operation.", this.element);
                    }
                }

                context.bxw.u = null;
                return;
            }

            try
            {
                // When cache.g() reports true after cache.jO, the run ends here, but the finally
                // block below still executes.
                if (this.cache != null)
                {
                    this.cache.jO(context);
                    if (this.cache.g())
                    {
                        return;
                    }
                }

                // .rsd and .rsc files read input through info.A and other files through info.L.
                // The info's bxm and bxn entries, paired by index, are set on context.VB() with
                // OM. The input is then merged into "_input", which is first passed to jT(null)
                // and jV() when context.iM().U holds.
                if (this.hasInfo)
                {
                    Cat input;
                    string file = this.element.cpk.cqh;
                    if (file != null && (file.EndsWith(".rsd") || file.EndsWith(".rsc")))
                    {
                        input = this.info.A(context.Vg(), context);
                    }
                    else
                    {
                        input = this.info.L(context.Vg(), context);
                    }

                    Cat target = context.F("_input");
                    Cat defaults = context.VB();
                    int index = 0;
                    while (index < this.info.bxm.t())
                    {
                        string name = (string) this.info.bxm.u(index);
                        string value = (string) this.info.bxn.u(index);
                        defaults.OM(name, value);
                        index++;
                    }

                    if (context.iM().U)
                    {
                        target.jT(null);
                        target.jV();
                    }

                    target.ja(input);
                }

                if (this.bwb == null)
                {
                    // Child nodes run in order. Cax ends the remaining statements quietly, coded
                    // errors go to handleError, and any other exception becomes a "system"
                    // CodedException first.
                    try
                    {
                        ListEnumerator statements = this.element.w().L();
                        while (statements.jW())
                        {
                            Cxe child = (Cxe) statements.ji();
                            Cot statement = (Cot) child.N;
                            if (statement != null)
                            {
                                statement.jO(context);
                            }
                        }
                    }
                    catch (Cax)
                    {
                    }
                    catch (CodedException error)
                    {
                        this.handleError(error, context);
                    }
                    catch (System.Exception ex)
                    {
                        this.handleError(new CodedException("system", CxP.p(ex)), context);
                    }
                }
                else
                {
                    string operation = this.bwb;
                    // The called operation is the language plus "Execute" unless the language
                    // contains a dot. So "js" calls "jsExecute", while a dotted name is used as
                    // written.
                    if (this.bwb.IndexOf('.') == -1)
                    {
                        operation = this.bwb + "Execute";
                    }

                    Cue script = new Cue();
                    // The script text is built from the snippets of enclosing scripts, outermost
                    // first, then this script's own snippets. After them comes the inline code,
                    // or, when there is none, the text of every Cea child read after its J is set.
                    this.appendSnippets(script, this.bwb);
                    if (this.inlineScript != null && !this.inlineScript.Equals(""))
                    {
                        script.Mj(this.inlineScript);
                    }
                    else
                    {
                        ListEnumerator statements = this.element.w().L();
                        while (statements.jW())
                        {
                            Cxe child = (Cxe) statements.ji();
                            if (child.N is Cea)
                            {
                                Cea text = (Cea) child.N;
                                text.J = true;
                                script.Mj(text.Y(null));
                            }
                        }
                    }

                    // The script text, context.bxw.J, the info's J() value and every attribute of
                    // context.VB() travel in the item passed to context.g.
                    Cat scriptInput = new Cat();
                    scriptInput.Oj("rsb:script", script.ToString());
                    scriptInput.Oj("_rsbfile", context.bxw.J);
                    if (this.info != null)
                    {
                        scriptInput.Oj("rsb:defaultprefix", this.info.J());
                    }

                    scriptInput.ja(context.VB());
                    context.g(operation, (Cat) null, (Coa) null, (Cat) null, scriptInput);
                }

                // cache.Q is called with null on success and with the exception on failure, and
                // that exception is then rethrown.
                if (this.cache != null)
                {
                    this.cache.Q(context, (System.Exception) null);
                }
            }
            catch (System.Exception ex)
            {
                if (this.cache != null)
                {
                    this.cache.Q(context, ex);
                }

                throw;
            }
            finally
            {
                // Runs for every outcome reached inside the try, including the cache-hit return
                // and rethrown errors.
                if (this.finallyBlock != null)
                {
                    this.finallyBlock.jO(context);
                }
            }
        }

        /// <summary>
        /// Joins the non-empty methods of nested scripts with ", "; the result is empty when none
        /// has a method.
        /// </summary>
        private string listMethods()
        {
            string methods = "";
            int index = 0;
            while (index < this.q.t())
            {
                Caf child = (Caf) this.q.u(index);
                if (child.httpMethod != null && !child.httpMethod.Equals(""))
                {
                    if (!methods.Equals(""))
                    {
                        methods += ", ";
                    }

                    methods += child.httpMethod;
                }

                index++;
            }

            return methods;
        }

        /// <summary>
        /// Recurses into the enclosing script first, so outer snippets come before inner ones for
        /// the same language.
        /// </summary>
        private void appendSnippets(Cue script, string language)
        {
            Cxe parent = this.element.t();
            if (parent != null && parent.N is Caf)
            {
                Caf outer = (Caf) parent.N;
                outer.appendSnippets(script, language);
            }

            if (this.codeSnippets.D(language) != null)
            {
                script.Mj((string) this.codeSnippets.D(language));
            }
        }

        /// <summary>
        /// B and D use the same single-nested-script forwarding as jO, so a wrapper reports its
        /// child's cache and info. D also refreshes the method list on a non-null info before
        /// returning it.
        /// </summary>
        public virtual CaS B()
        {
            ObjectList children = this.element.w();
            if (this.cache == null && children.t() == 1 && ((Cxe) children.u(0)).N is Caf)
            {
                Caf inner = (Caf) ((Cxe) children.u(0)).N;
                return inner.B();
            }

            return this.cache;
        }

        public virtual Chf D()
        {
            ObjectList children = this.element.w();
            if (this.info == null && children.t() == 1 && ((Cxe) children.u(0)).N is Caf)
            {
                Caf inner = (Caf) ((Cxe) children.u(0)).N;
                return inner.D();
            }

            string methods = this.listMethods();
            if (this.info != null)
            {
                this.info.A(methods);
            }

            return this.info;
        }

        public virtual string r()
        {
            return this.element.cpk.cqh;
        }

        /// <summary>
        /// Handlers run in the order jU added them. Each receives the error through w and then
        /// runs, and the loop stops at the first whose p() is true. With no handler, or none
        /// returning true, the error is rethrown.
        /// </summary>
        private void handleError(CodedException error, ChJ context)
        {
            bool handled = false;
            int index = 0;
            while (index < this.errorHandlers.t())
            {
                Cav handler = (Cav) this.errorHandlers.u(index);
                handler.w(error);
                handler.jO(context);
                handled = handler.p();
                if (handled)
                {
                    break;
                }

                index++;
            }

            if (!handled)
            {
                throw error;
            }
        }

        /// <summary>
        /// Error handlers, info, cache, restrictions and the finally block are removed from the
        /// element's children with element.L, so jO never runs them as statements; nested scripts
        /// and snippets stay in place. Info, cache and finally may each appear only once.
        /// </summary>
        public virtual void jU(Cxe node)
        {
            if (node.N is Cav)
            {
                this.element.L(node);
                this.errorHandlers.m(node.N);
            }
            else if (node.N is Cha)
            {
                if (this.info != null)
                {
                    throw new Cad("rsb:script", "rsb:info can not be repeated within a rsb:script section.", this.element);
                }

                this.info = ((Cha) node.N).B();
                this.element.L(node);
            }
            else if (node.N is Caf)
            {
                Caf child = (Caf) node.N;
                this.q.m(child);
            }
            else if (node.N is CaS)
            {
                if (this.cache != null)
                {
                    throw new Cad("rsb:script", "rsb:cache can not be repeated within a rsb:script section.", this.element);
                }

                this.cache = (CaS) node.N;
                this.element.L(node);
            }
            else if (node.N is Ceu)
            {
                this.o((Ceu) node.N);
                this.element.L(node);
            }
            else if (node.N is CJr)
            {
                if (this.finallyBlock != null)
                {
                    throw new Cad("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.element);
                }

                this.finallyBlock = (CJr) node.N;
                this.element.L(node);
            }
            else if (node.N is Chv)
            {
                // Snippet code with a language is appended to earlier code for that language in
                // document order. A snippet whose language or code is null is dropped.
                Chv snippet = (Chv) node.N;
                string language = snippet.S();
                if (language != null)
                {
                    string code = snippet.c();
                    if (code != null)
                    {
                        if (this.codeSnippets.ContainsKey(language))
                        {
                            this.codeSnippets.r(language, (string) this.codeSnippets.D(language) + code);
                        }
                        else
                        {
                            this.codeSnippets.r(language, code);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Implements the render keyword. The constructor compiles the attribute expressions, and Vw
 * collects catch children and one finally child. pl evaluates the template, loads that script and
 * refuses to run it if its normalised path is already on the script stack bfx. Otherwise it pushes
 * the script and runs it in a child context. The child writes to a buffer when a "to" target or
 * onerror=clear is given, and to the current stream otherwise. Errors from the template go to the
 * catch handlers. An unhandled error, or one raised by a handler, is rethrown only after the
 * script is popped and the finally child has run.
 */
using System;
using System.Web;

namespace welleFen
{
    //====================================================================
    // START CLASS
    //====================================================================

    /// <summary>
    /// <p>Implements the rsb:render keyword that executes a template
    /// script and writes its output to the response or to an item.</p>
    /// </summary>
    internal sealed class CHV : CRC, CRq, CFB
    {
        public CHV(CjV keyword)
        {
            _keyword = keyword;
            this._handlers = new Cid();
            Cis attributes = keyword.cgg.s();
            while (attributes.Vk())
            {
                CjX attribute = (CjX)attributes.pz();
                string name = attribute.s();
                string value = attribute.v();
                // Any name starting with "template" in any case, such as "templatefile", sets the
                // template; a later match replaces an earlier one.
                if (name.ToLower().StartsWith("template"))
                {
                    _template = new CyB(value, _keyword);
                }
                else if (Cma.W(name, "in") || Cma.W(name, "input"))
                {
                    _input = new CyB(value, _keyword);
                }
                else if (Cma.W(name, "out") || Cma.W(name, "output"))
                {
                    _output = new CyB(value, _keyword);
                }
                else if (Cma.W(name, "to"))
                {
                    _target = new CyB(value, _keyword);
                }
                else if (Cma.W(name, "onerror"))
                {
                    _onError = value;
                }
                else
                {
                    throw new CRG("rsb:render", "Unknown keyword parameter " + name + ".", _keyword);
                }
            }
            // A template is the only required attribute.
            if (_template == null)
            {
                throw new CRG("rsb:render", "The parameter template must be specified.", _keyword);
            }
            if (_constructionError != null)
            {
                throw new CRG("rsb:render", _constructionError, _keyword);
            }
        }

        /// <summary>
        /// Executes the reflector.
        /// </summary>
        public void pl(Cpl context)
        {
            context.e();
            context.Qo(_keyword.cgl);
            Cpl child = null;
            Cmd buffer = null;
            // CUN.F receives the evaluated template, the render input item and the two-slot array.
            // Slot 0 is then used as the template location.
            CUN.F(_template.j(context), _inputItem, _templateParts);
            // The template location is resolved relative to the script on top of the bmc stack.
            string scriptPath = (string)context.bmc.K();
            Cyo template = new Cyo(CUN.q(context, scriptPath, _templateParts[0]), scriptPath);
            template.j();
            // Both the template path and each stacked script path pass through CUN.W and CUN.Aq
            // before comparison. Two spellings of one file therefore still count as a circular
            // reference.
            string templatePath = CUN.Aq(CUN.W(template.r.o()));
            for (int i = 0; i < context.N.bfx.e(); i++)
            {
                CRN script = (CRN)context.N.bfx.b(i);
                string path = CUN.Aq(CUN.W(script.o()));
                if (path.Equals(templatePath))
                {
                    throw new CRG("rsb:render", "Unable to render template because scripts circular references.", _keyword);
                }
            }
            // Every exit after this push goes through the finally block, which pops the script
            // again.
            context.N.bfx.g(template.r);
            // With onerror=clear and no target, output is buffered and written to the stream only
            // after the template finishes. If an error escapes the template, the buffer is never
            // copied, so the failed template's partial output is dropped.
            if (_target != null || (_onError != null && Cma.W(_onError, "clear")))
            {
                buffer = new Cmd();
                child = context.P((CFB)this, null, (CRy)buffer);
            }
            else
            {
                child = context.P((CFB)this, null, context.Sl());
            }
            // The child shares N and w with the parent, so it sees the same script stack and the
            // same value of w.
            child.N = context.N;
            child.w = context.w;
            // The child's _input receives the render input item first, then each item named in the
            // input attribute, in the listed order.
            CyC input = child.C("_input");
            input.VR(_inputItem);
            if (_input != null)
            {
                // The input attribute is evaluated, lowercased and split by CUN.Pd. A name with no
                // matching item stops the render with an error.
                Cid names = CUN.Pd(_input.j(context).ToLower(), null);
                for (int i = 0; i < names.b(); i++)
                {
                    CyC source = context.b((string)names.D(i));
                    if (source == null)
                    {
                        throw new CRG("rsb:render", "Item " + (string)names.D(i) + " used as an input item does not exist.", _keyword);
                    }
                    input.VR(source);
                }
            }
            if (_output != null)
            {
                // Output item names are lowercased and split the same way, and each item is
                // registered in the child's blv under its bjt.
                Cid names = CUN.Pd(_output.j(context).ToLower(), null);
                for (int i = 0; i < names.b(); i++)
                {
                    CyC outputItem = context.D((string)names.D(i));
                    child.blv.b(outputItem.bjt, outputItem);
                }
            }
            try
            {
                try
                {
                    template.L(child);
                    if (buffer != null)
                    {
                        // Only the buffered case needs copying; unbuffered output has already gone
                        // to the current stream.
                        byte[] output = buffer.b();
                        try
                        {
                            if (output != null && output.Length > 0)
                            {
                                if (_target == null)
                                {
                                    context.Sl().VU(output);
                                }
                                else
                                {
                                    string target = _target.j(context);
                                    // A target such as "doc.body" splits at the first dot into
                                    // item "doc", found through context.C, and attribute "body". A
                                    // target with no dot, or with a dot in first position such as
                                    // ".x", names an attribute of the item from context.H().
                                    int dot = target.IndexOf('.');
                                    CyC targetItem = null;
                                    if (dot > 0)
                                    {
                                        targetItem = context.C(Cma.C(target, 0, dot));
                                        target = Cma.o(target, dot + 1);
                                    }
                                    else
                                    {
                                        targetItem = context.H();
                                    }
                                    // The buffered bytes are decoded with Cji.j and stored as one
                                    // attribute value.
                                    targetItem.wz(target, Cji.j(output));
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Failures while copying or storing the output are rethrown as a CRG
                            // for this keyword.
                            throw new CRG("rsb:render", Cjq.e(ex), _keyword);
                        }
                    }
                }
                catch (CRo)
                {
                }
                catch (CRt ex)
                {
                    // CRo is swallowed by the catch above without any handling; only CRt errors
                    // reach the catch handlers.
                    this.HandleError(context, ex);
                }
            }
            finally
            {
                // Popping here keeps bfx balanced even when the template or a handler fails.
                context.N.bfx.I();
                try
                {
                    // The finally child runs in the parent context, after the pop and whether or
                    // not an error occurred.
                    if (this.R != null)
                    {
                        this.R.pl(context);
                    }
                }
                finally
                {
                    // The pending error is cleared before it is thrown, so the next run of this
                    // reflector starts without it.
                    if (_pendingError != null)
                    {
                        CRt error = _pendingError;
                        _pendingError = null;
                        throw error;
                    }
                }
            }
        }

        private void HandleError(Cpl context, CRt error)
        {
            // Each handler receives the error and is executed. The loop stops at the first handler
            // whose W() returns true. If a handler throws a CRt, that error replaces the original
            // one and no further handler runs. If no handler claims the error, the original one is
            // kept for rethrow.
            bool handled = false;
            try
            {
                for (int i = 0; i < this._handlers.b(); i++)
                {
                    CRE handler = (CRE)this._handlers.D(i);
                    handler.W(error);
                    handler.pl(context);
                    handled = handler.W();
                    if (handled)
                    {
                        break;
                    }
                }
            }
            catch (CRt ex)
            {
                _pendingError = ex;
                handled = true;
            }
            if (!handled)
            {
                _pendingError = error;
            }
        }
        // implementation of the CRq interface methods.


        public void Vw(CjV child)
        {
            // Catch children are kept in the order they are added, which is also the order
            // HandleError tries them.
            if (child.Q is CRE)
            {
                this._keyword.C(child);
                this._handlers.a(child.Q);
            }
            else if (child.Q is Cys)
            {
                // Only one finally child is accepted; a second one throws while the script is
                // parsed.
                if (this.R == null)
                {
                    this.R = (Cys)child.Q;
                }
                else
                {
                    throw new CRG("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", _keyword);
                }
                this._keyword.C(child);
            }
            else
            {
                // Any other child type only records a message in this field and is not added.
                this._constructionError = "Only rsb:catch or rsb:finally may be used within rsb:render.";
            }
        }


        /// <summary>
        /// Items reaching this CFB while the template runs are not written anywhere by this
        /// reflector.
        /// </summary>
        public void ww(Cpl b, CyC e)
        {
        }

        // the keyword in the script hierarchy.
        private CjV _keyword;
        // the input items part of the keyword.
        private CyB _input = null;
        // the output items part of the keyword.
        private CyB _output = null;
        // the template part of the keyword.
        private CyB _template = null;
        // the target of the rendered output.
        private CyB _target = null;
        // field holding the script to finally execute.
        internal Cys R = null;

        // retains the rsb:catch children of this element.
        private Cid _handlers = new Cid();

        // indicates an error while constructing this
        // object.
        private string _constructionError = null;

        // used to catch and optionaly re-throw the exception.
        private CRt _pendingError = null;

        // the input XML item.
        private CyC _inputItem = new CyC("rsb:render input item");

        // Indicates what to do when an error occurres.
        private string _onError = null;


        /// <summary>
        /// Filled by CUN.F on every run and reused, so it holds only the latest run's values.
        /// </summary>
        private string[] _templateParts = new string[2];
    }
    //====================================================================
    // END CLASS
    //====================================================================
}

/*
 * Runs the children of a catch element when an error handed over through R matches the element's
 * code pattern. The constructor accepts the element only under a call, try, render or script
 * parent, and only with a code attribute; without that attribute the pattern is "*". R stores the
 * error and clears the handled flag. Ih then compares the error's code with the pattern. On a
 * match it fills a reused error item with the message, code and details, pushes that item, runs
 * each child handler, and pops and resets the item in a finally block; x reports whether the last
 * Ih matched.
 */
using System;

namespace obritec
{

    sealed internal class gFK : gFI
    {
        private bool handled;
        private gPS codePattern;
        private String code;
        private gPI errorItem;
        private gPn error;
        private gWT element;
        private String errorItemName = null;

        public gFK(gWT node)
            : base()
        {
            element = node;
            this.handled = false;
            gTm.d(element.Q());
            if (element.Q().E().Equals("call") == false
                   && element.Q().E().Equals("try") == false
                   && element.Q().E().Equals("render") == false
                   && element.Q().E().Equals("script") == false)
            {
                throw new gPO("rsb:catch", "rsb:catch is not allowed as a child of "
                       + element.Q().s() + ".", element);
            }
            codePattern = new gPS("*", element);
            gIP attrs = element.t.C();
            while (attrs.qp())
            {
                gWm attr = (gWm)attrs.qg();
                String name = attr.J();
                String value = attr.v();
                if (name.Equals("code"))
                {
                    codePattern = new gPS(value, element);
                }
                else
                {
                    throw new gPO("rsb:catch", "Unknown attribute " + name + ".", element);
                }
            }
        }

        public bool x()
        {
            bool result = this.handled;
            return result;
        }

        public void Ih(gmX context)
        {
            context.H();
            context.Se(element.o);
            if (this.error == null)
                return;

            // The pattern's value is evaluated once and kept in code for later errors, unless
            // codePattern.A() is true, in which case it is evaluated again on every call.
            if (codePattern.A() || code == null)
            {
                code = codePattern.W(context);
            }
            // On a mismatch handled stays false, so the loop in the calling element moves on to
            // the next catch handler.
            if (gnL.gW(this.error.W(), code) != true)
                return;
            this.handled = true;
            String message = this.error.U();
            gPI current = context.C();
            // The error item and its name are created on the first match and reused for every
            // later error.
            if (errorItem == null || errorItemName == null)
            {
                errorItemName = context.SD("_error");
                errorItem = context.Z(errorItemName);
            }
            errorItem.uX("_description", message);
            errorItem.uX("_message", message);
            errorItem.uX("_code", this.error.W());
            errorItem.uX("_details", this.error.A());
            errorItem.Iz(current);
            context.SW(errorItem);
            try
            {
                gIP children = element.J().C();
                while (children.qp())
                {
                    gWT child = (gWT)children.qg();
                    gFI handler = (gFI)child.x;
                    if (handler != null)
                        handler.Ih(context);
                }
            }
            finally
            {
                context.qi();
                errorItem.qY(null);
                errorItem.IV();
            }
        }

        public void R(gPn caught)
        {
            this.handled = false;
            this.error = caught;
        }
    }

}

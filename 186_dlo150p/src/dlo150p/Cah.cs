/*
 * Script-facing interface over one ChJ context. It wraps the context's input, output and context
 * items in Chd. Call requests go to context.g when given an operation name or to context.B when
 * given a km, jd sends the output item to the response writer, and query runs feed operations
 * through CJu. The output and context wrappers are marked with J(true) wherever this class creates
 * or receives them, and C refuses an output item whose u() is false.
 */
namespace dlo150p
{
    using Microsoft.VisualBasic.CompilerServices;
    using System.Web;
    internal sealed class Cah : CaJ
    {
        private Coa responseWriter = null;
        private ChJ context = null;
        private Chd inputItem = null;
        private Chd contextItem = null;
        private Chd outputItem = null;

        /// <summary>
        /// Each wrapper is made only when the context returns that item, so a field stays null
        /// otherwise; the writer comes from context.r().
        /// </summary>
        public Cah(ChJ context)
        {
            this.context = context;
            Cat item = context.VD();
            if (item != null)
            {
                this.outputItem = new Chd(item);
                this.outputItem.J(true);
            }

            item = context.Vg();
            if (item != null)
            {
                this.inputItem = new Chd(item);
            }

            item = context.VB();
            if (item != null)
            {
                this.contextItem = new Chd(item);
                this.contextItem.J(true);
            }

            this.responseWriter = context.r();
        }

        /// <summary>
        /// Uses the given wrappers as they are, marking output and contextItem with J(true) but not
        /// input.
        /// </summary>
        public Cah(ChJ context, Chd input, Chd output, Chd contextItem, Coa writer)
        {
            this.context = context;
            this.outputItem = output;
            this.outputItem.J(true);
            this.inputItem = input;
            this.contextItem = contextItem;
            this.contextItem.J(true);
            this.responseWriter = writer;
        }

        /// <summary>
        /// g and jP reject a null operation, then call with no input, listener, output or extra
        /// item.
        /// </summary>
        public void g(string operationName)
        {
            if (operationName == null)
            {
                throw new CodedException("rsb:call", "The operation must be specified.");
            }
            else
            {
                this.context.g(operationName, (Cat) null, (Coa) null, (Cat) null, (Cat) null);
            }
        }

        public void jP(km operation)
        {
            if (operation == null)
            {
                throw new CodedException("rsb:call", "The operation must be specified.");
            }
            else
            {
                this.context.B(operation, (Cat) null, (Coa) null, (Cat) null, (Cat) null);
            }
        }

        /// <summary>
        /// Rq, VE and f are e, m and C without an operation name.
        /// </summary>
        public void Rq(km operation, Chu input)
        {
            this.e((string) null, operation, input);
        }

        /// <summary>
        /// An operation name, when given, is used over operation. A null input becomes a new empty
        /// item, and an input that is not a Chd is rejected before any call.
        /// </summary>
        public void e(string operationName, km operation, Chu input)
        {
            Chd item = null;
            if (operationName == null && operation == null)
            {
                throw new CodedException("rsb:call", "The operation must be specified.");
            }
            else
            {
                if (input == null)
                {
                    input = new Chd(new Cat());
                }

                if (input is Chd)
                {
                    item = (Chd) input;
                }
                else
                {
                    throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
                }

                if (operationName != null)
                {
                    this.context.g(operationName, item.J(), (Coa) null, (Cat) null, (Cat) null);
                }
                else
                {
                    this.context.B(operation, item.J(), (Coa) null, (Cat) null, (Cat) null);
                }
            }
        }

        public void VE(km operation, Chu input, mx handler)
        {
            this.m((string) null, operation, input, handler);
        }

        /// <summary>
        /// Same steps as e, except that the handler is wrapped in a CaC and passed as the call's
        /// listener.
        /// </summary>
        public void m(string operationName, km operation, Chu input, mx handler)
        {
            Chd item = null;
            CaC listener = null;
            if (operationName == null && operation == null)
            {
                throw new CodedException("rsb:call", "The operation must be specified.");
            }
            else
            {
                if (input == null)
                {
                    input = new Chd(new Cat());
                }

                if (input is Chd)
                {
                    item = (Chd) input;
                }
                else
                {
                    throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
                }

                listener = new CaC(handler);
                if (operationName != null)
                {
                    this.context.g(operationName, item.J(), (Coa) listener, (Cat) null, (Cat) null);
                }
                else
                {
                    this.context.B(operation, item.J(), (Coa) listener, (Cat) null, (Cat) null);
                }
            }
        }

        public void f(km operation, Chu input, mx handler, Chu output)
        {
            this.C((string) null, operation, input, handler, output);
        }

        /// <summary>
        /// Like m with an output item added. A missing output is created and marked with J(true),
        /// both items must be Chd, and the call goes ahead only when outItem.u() is true.
        /// </summary>
        public void C(string operationName, km operation, Chu input, mx handler, Chu output)
        {
            Chd inItem = null;
            Chd outItem = null;
            CaC listener;
            if (operationName == null && operation == null)
            {
                throw new CodedException("rsb:call", "The operation must be specified.");
            }
            else
            {
                if (input == null)
                {
                    input = new Chd(new Cat());
                }

                if (output == null)
                {
                    output = new Chd(new Cat());
                    ((Chd) output).J(true);
                }

                if (input is Chd)
                {
                    inItem = (Chd) input;
                }
                else
                {
                    throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
                }

                if (output is Chd)
                {
                    outItem = (Chd) output;
                }
                else
                {
                    throw new CodedException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
                }

                if (!outItem.u())
                {
                    throw new CodedException("rsb:call", "Input item cannot be used as an output item for another operation.");
                }

                listener = new CaC(handler);
                if (operationName != null)
                {
                    this.context.g(operationName, inItem.J(), (Coa) listener, outItem.J(), (Cat) null);
                }
                else
                {
                    this.context.B(operation, inItem.J(), (Coa) listener, outItem.J(), (Cat) null);
                }
            }
        }

        /// <summary>
        /// Clears the named attribute on the output item; jd passes "*".
        /// </summary>
        public void js(string name)
        {
            this.outputItem.ClearAttrs(name);
        }

        /// <summary>
        /// Returns a new empty wrapper marked with J(true), like the output item.
        /// </summary>
        public Chu jl()
        {
            Cat item = new Cat();
            Chd wrapper = new Chd(item);
            wrapper.J(true);
            Chu result = wrapper;
            return result;
        }

        public ChJ o()
        {
            ChJ result = this.context;
            return result;
        }

        /// <summary>
        /// VM and RN build a CJu from the context, context.bya.B() and the operation, then share
        /// query.
        /// </summary>
        public Chu[] VM(string operationName, Chu input, Chu output)
        {
            CJu feed = new CJu(this.context, (string) this.context.bya.B(), operationName);
            Chu[] results = this.query(feed, input, output);
            return results;
        }

        public string jW(string name)
        {
            string value = this.inputItem.GetAttr(name);
            return value;
        }

        public string RT(string name, int position)
        {
            string value = this.inputItem.GetAttr(name, position);
            return value;
        }

        public int ji(string name)
        {
            int count = this.inputItem.GetAttrCount(name);
            return count;
        }

        public Chu bf()
        {
            Chu result = this.inputItem;
            return result;
        }

        public Chu bz()
        {
            Chu result = this.contextItem;
            return result;
        }

        public Chu bk()
        {
            Chu result = this.outputItem;
            return result;
        }

        /// <summary>
        /// A null path returns null without reaching Cff.Q.
        /// </summary>
        public string jy(string path)
        {
            string result;
            if (path == null)
            {
                result = null;
            }
            else
            {
                result = Cff.Q(this.context, path);
            }

            return result;
        }

        /// <summary>
        /// Sends the output item to the writer, as the copy from Cat.u(item, true) when
        /// context.bxw.p is set. The finally clears every output attribute, even when the write
        /// fails, so each pushed item starts empty.
        /// </summary>
        public void jd()
        {
            try
            {
                Cat item = this.outputItem.J();
                if (this.context.bxw.p)
                {
                    Cat copy = Cat.u(item, true);
                    item = copy;
                }

                this.responseWriter.Ri(this.context, item);
            }
            finally
            {
                this.js("*");
            }
        }

        /// <summary>
        /// Sets the rss title and description on the output item and pushes it at once.
        /// </summary>
        public void RH(string title, string description)
        {
            this.outputItem.SetAttr("rss:title", title);
            this.outputItem.SetAttr("rss:description", description);
            this.jd();
        }

        public void Rx(string name, string value)
        {
            this.outputItem.SetAttr(name, value);
        }

        public void Vj(string name, string value, int position)
        {
            this.outputItem.SetAttr(name, value, position);
        }

        public object jC(string name)
        {
            object value = this.context.VQ(name);
            return value;
        }

        public Chu[] RN(km operation, Chu input)
        {
            CJu feed = new CJu(this.context, (string) this.context.bya.B(), operation);
            Chu[] results = this.query(feed, input, null);
            return results;
        }

        public Chu[] VM(km operation, Chu input, Chu output)
        {
            CJu feed = new CJu(this.context, (string) this.context.bya.B(), operation);
            Chu[] results = this.query(feed, input, output);
            return results;
        }

        /// <summary>
        /// feed.bxb records whether an input was given. A given input goes to context.Vn before the
        /// feed runs and context.VQ() is called in the finally, so the two calls stay paired even
        /// on failure.
        /// </summary>
        private Chu[] query(CJu feed, Chu input, Chu output)
        {
            Chu[] results = new Chu[]{};
            feed.j = CJu.V;
            ObjectList records;
            try
            {
                if (input != null)
                {
                    feed.bxb = true;
                    this.context.Vn(((Chd) input).J());
                }
                else
                {
                    feed.bxb = false;
                }

                // Without an output item, feed.m runs against the context; otherwise feed.B
                // receives the output's item.
                if (output == null)
                {
                    feed.m(this.context);
                }
                else
                {
                    feed.B(this.context, ((Chd) output).J());
                }

                records = feed.n();
                // Results start from the second record. With four records, the context item gets
                // records.e(0) through CopyFrom when no output was given, and the array holds
                // records 1 to 3. Zero or one record gives an empty array.
                if (records != null && records.t() > 1)
                {
                    if (output == null)
                    {
                        this.contextItem.CopyFrom(new Chd((Cat) records.e(0)));
                    }

                    results = new Chu[records.t() - 1];
                    int index = 1;
                    while (index < records.t())
                    {
                        results[index - 1] = new Chd((Cat) records.u(index));
                        index++;
                    }
                }
            }
            finally
            {
                if (input != null)
                {
                    this.context.VQ();
                }
            }

            return results;
        }
    }
}

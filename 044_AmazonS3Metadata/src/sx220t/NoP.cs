/*
 * Writes an Atom XML feed of rows into the inherited fxm buffer and sends it in batches through
 * FZ. The first mV call writes the XML declaration and the opening root element. Each row then
 * adds one element block, and the buffer is flushed whenever 151 rows have gathered. FF closes the
 * root element only if a row opened it, requests status 204 when the operation lists no outputs,
 * and flushes whatever remains.
 */
namespace sx220t
{
    using System;

    internal sealed class NoP : Nom
    {
        /// <summary>
        /// e records whether the document opening has been written, so FF only closes a root
        /// element that exists. l counts the rows written since the last flush.
        /// </summary>
        protected internal bool e = false;
        protected internal int l = 0;

        public override void FF(utw proc)
        {
            if (this.e)
            {
                this.W();
            }
            // Status 204 is requested when there is no operation or its output list is empty. D
            // leaves any status of 400 or more untouched.
            if ( this.fxo == null || this.fxo.gfa.i() <= 0)
            {
                this.D(204);
            }
            this.FZ(proc);
        }

        public override void mV(utw proc, NZZ row)
        {
            if (!this.e)
            {
                this.n();
                this.e = true;
            }
            this.R(row);
            this.l++;
            // The test is greater than 150, so the flush happens when l reaches 151 and the
            // counter then restarts. This keeps at most 151 row blocks in fxm at once.
            if (this.l > 150)
            {
                this.FZ(proc);
                this.l = 0;
            }
        }

        protected internal void n()
        {
            this.fxm.Jg("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            // The root element is named by the title g. The m prefix is bound to the namespace
            // that k() picks from the version fxl.
            this.fxm.Jg("<" + this.g + " xmlns=\"http://www.w3.org/2005/Atom\" ");
            this.fxm.Jg("xmlns:m=\"" + this.k() + "\" >\r\n");
        }

        protected internal void R(NZZ row)
        {
            // The m:type value joins container V and title g with an Output suffix. For example, V
            // "Db" and g "Orders" give "Db.OrdersOutput".
            string typeName = "\"" + this.V + "." + this.g + "Output\"";
            this.fxm.Jg(c + "<element m:type=" + typeName + ">\r\n");
            // Two cases. With no operation, or no "*" entry among its outputs, every field from
            // Vd("*") is written except names ending in "@type". Otherwise each declared output
            // name is written in list order.
            if (!Nom.k(this.fxo))
            {
                uNm names = row.Vd("*", false);
                int count = 0;
                for (int i = 0; i < names.i(); i++)
                {
                    string name = (string) names.D(i);
                    if (name.EndsWith("@type"))
                    {
                        continue;
                    }
                    string value = row.Y(name);
                    if ( value != null)
                    {
                        this.fxm.Jg(fxg + "<" + name + ">");
                        // A value is passed through NJI.M before it becomes element text. A null
                        // value instead becomes an empty element marked m:null="true".
                        this.fxm.Jg(NJI.M(value));
                        this.fxm.Jg("</" + name + ">\r\n");
                    }
                    else
                    {
                        this.fxm.Jg(fxg + "<" + name + " m:null=\"true\"/>\r\n");
                    }
                    count++;
                }
            }
            else
            {
                for (int i = 0; i < this.fxo.gfa.i(); i++)
                {
                    NJN output = (NJN) this.fxo.gfa.D(i);
                    string name = output.o;
                    string value = row.Y(name);
                    if ( value != null)
                    {
                        this.fxm.Jg(fxg + "<" + name + ">");
                        this.fxm.Jg(NJI.M(value));
                        this.fxm.Jg("</" + name + ">\r\n");
                    }
                    else
                    {
                        this.fxm.Jg(fxg + "<" + name + " m:null=\"true\"/>\r\n");
                    }
                }
            }
            this.fxm.Jg(c + "</element>\r\n");
        }

        protected internal void W()
        {
            this.fxm.Jg("</" + this.g + ">");
        }

        /// <summary>
        /// The status is changed only while the current one is below 400, so an error status set
        /// earlier survives.
        /// </summary>
        protected internal void D(int i)
        {
            uVr context = uNy.W();
            if ( context != null && context.m().V() < 400)
            {
                context.m().Q(i);
            }
        }
    }
}

/*
 * Abstract base for the format handlers that consume response content. The constructor stores the
 * item, calls jy to configure the handler, and by default calls Bn; content then arrives through
 * jL, jj and XL, and BO finishes the run. Path settings are shared through the i, h and X maps and
 * the D and E lists, which v fills from an OpSettings CTO or, failing that, from indexed item
 * properties. t maps the runtime class to a CTR value, and the static J builds a handler for a CTR
 * value.
 */
namespace zenrovik
{
    internal abstract class CTX
    {
        public XRV p = null;
        public CP M;
        /// <summary>
        /// CTa.BO writes this value and CTd.e reads it; a 0 or 1 makes e check the buffered
        /// response body.
        /// </summary>
        protected internal int dct = 0;

        public abstract void jL(string contentType);
        public abstract void jy(XRV item);
        public abstract void jj(object listener);
        public abstract void Bn();
        public abstract void XL(char[] buffer, int offset, int count);
        public abstract void BO();
        public Xbe i = new Xbe();
        public Xbe h = new Xbe();
        public Xbe X = new Xbe();
        public hkk<string> D = new hkk<string>();
        public hkk<string> E = new hkk<string>();

        public CTX()
        {
        }

        public CTX(XRV item)
            : this(item, true)
        {
        }

        public CTX(XRV item, bool initialize)
        {
            p = item;
            // jy is virtual and runs inside this constructor, before the subclass constructor
            // body. For example, CTs opens its file only after its jy and Bn have run.
            jy(item);
            if (initialize)
            {
                Bn();
            }
        }

        public virtual void BV()
        {
            M = new CP(p);
        }

        public CTR t()
        {
            CTR result;
            // Types are tested in the order shown and the first match wins. CTL derives from CTP,
            // so it returns CTR.m.
            if (this is CTa)
            {
                result = CTR.d;
            }
            else if (this is CTP)
            {
                result = CTR.m;
            }
            else if (this is CTu)
            {
                result = CTR.p;
            }
            else if (this is CTe)
            {
                result = CTR.K;
            }
            else if (this is Cki)
            {
                result = CTR.e;
            }
            else if (this is Ckh)
            {
                result = CTR.W;
            }
            else if (this is CkC)
            {
                result = CTR.s;
            }
            else if (this is CkY)
            {
                result = CTR.u;
            }
            else if (this is CTs)
            {
                result = CTR.k;
            }
            else if (this is CTC)
            {
                result = CTR.f;
            }
            else
            {
                result = CTR.Z;
            }
            return result;
        }

        public void v(XRV item)
        {
            // Without OpSettings the settings are read from indexed item properties by s;
            // otherwise they are copied from the CTO.
            CTO settings = (CTO)item.Lf("OpSettings");
            if (settings == null)
            {
                s(item);
                return;
            }
            i.C(settings.p());
            h.C(settings.K());
            this.D.t(settings.s());
            this.E.t(settings.v());
            X.C(settings.b());
        }

        /// <summary>
        /// Any CTR value not listed yields a CTg. CTR.k opens a CTs on the "filepath" property, and
        /// "append" defaults to true.
        /// </summary>
        public static CTX J(CTR format, XRV item)
        {
            CTX result = null;
            if (format == CTR.d)
            {
                result = new CTa(item);
            }
            else if (format == CTR.m)
            {
                result = new CTP(item);
            }
            else if (format == CTR.p)
            {
                result = new CTu(item);
            }
            else if (format == CTR.K)
            {
                result = new CTe(item);
            }
            else if (format == CTR.g)
            {
                result = new CTL(item);
            }
            else if (format == CTR.e)
            {
                result = new Cki(item);
            }
            else if (format == CTR.W)
            {
                result = new Ckh(item);
            }
            else if (format == CTR.k)
            {
                result = new CTs(item, item.Lw("filepath"), fb.hk(item.Lw("append"), true));
            }
            else
            {
                result = new CTg(item);
            }
            return result;
        }

        public void s(XRV item)
        {
            // Each loop pairs entry n of a path property with entry n of its name property, up to
            // the count LT gives. For example, two aggregatename entries lead to two i.F calls,
            // (aggregatepath[0], aggregatename[0]) and then index 1.
            int index = 0;
            while (index < item.LT("aggregatename"))
            {
                i.F(item.TP("aggregatepath", index), item.TP("aggregatename", index));
                index++;
            }
            index = 0;
            while (index < item.LT("elementname"))
            {
                h.F(item.TP("elementpath", index), item.TP("elementname", index));
                index++;
            }
            index = 0;
            while (index < item.LT("repeatelementxpath"))
            {
                this.D.Add(item.TP("repeatelementxpath", index));
                index++;
            }
            index = 0;
            while (index < item.LT("subrepeatelement"))
            {
                this.E.Add(item.TP("subrepeatelement", index));
                index++;
            }
            index = 0;
            while (index < item.LT("delimitedname"))
            {
                X.F(item.TP("delimitedpath", index), item.TP("delimitedname", index));
                index++;
            }
        }

        /// <summary>
        /// Returns null by default; CTP and CTu override it to return their handler's U().
        /// </summary>
        public virtual string Bh()
        {
            string result = null;
            return result;
        }
    }
}

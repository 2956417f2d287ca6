/*
 * Wraps YHz, with 2 as its third argument, and adds an OAuth helper e of type YrT. The constructor
 * and ZG both configure e with the same authorization URL, token URL and scope. Ap maps AccessKey
 * and SecretKey onto P/h and jj/hF, refuses a list of names with error 202, routes names that e.pA
 * accepts to e, and copies LogLevel writes to e. Before each request, rQ passes e.I() to base.pC
 * whenever e.a() is true and pC has stored nothing.
 */
namespace frp240r
{
    internal partial class YcX : YHz<uHu, uHH, uHK>
    {
        public YcX(object owner, object context)
            : base(owner, context, 2)
        {
            I = new YSV();
            O = new YSV();
            k = new YSV();
            // esv holds the last value passed to pC. rKy returns it, and rQ checks whether it is
            // empty.
            esv = new uMP();
            e = new YrT(null, context, this);
            e.f("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
        }

        protected internal override uHu rKo()
        {
            uHu result = new uHu();
            return result;
        }

        protected internal override uHH rKS()
        {
            uHH result = new uHH();
            return result;
        }

        protected internal override uHK rKw()
        {
            uHK result = new uHK();
            return result;
        }

        protected internal override YSV rKN()
        {
            YSV list = I;
            return list;
        }

        protected internal override YSV rKH()
        {
            YSV list = O;
            return list;
        }

        protected internal override YSV rKD()
        {
            YSV list = k;
            return list;
        }

        /// <summary>
        /// The value is kept in esv before it goes to the base, so rKy reports it from esv.
        /// </summary>
        public override void pC(string value)
        {
            esv.rlX(value);
            base.pC(value);
        }

        public override string rKy()
        {
            string text = esv.t();
            return text;
        }

        /// <summary>
        /// After the base reset, esv is cleared and e is set up again with the same three arguments
        /// as in the constructor.
        /// </summary>
        public override void ZG()
        {
            base.ZG();
            esv.x();
            e.f("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
        }

        protected internal override string Ap(VXM property)
        {
            string text;
            if (property.Y("AccessKey"))
            {
                // The argument-less Y() chooses between returning the current value and storing
                // property.V(); a store returns "".
                if (property.Y())
                {
                    text = P();
                }
                else
                {
                    h(property.V());
                    text = "";
                }
            }
            else if (property.Y("SecretKey"))
            {
                if (property.Y())
                {
                    text = jj();
                }
                else
                {
                    hF(property.V());
                    text = "";
                }
            }
            else if (property.Y("CopyPartRange") || property.Y("EnableTransferAcceleration") || property.Y("IncludePartMD5") || property.Y("MaxParts") || property.Y("PartNumberMarker") || property.Y("ProductToken") || property.Y("ResponseCacheControl") || property.Y("ResponseContentDisposition") || property.Y("ResponseContentEncoding") || property.Y("ResponseContentLanguage") || property.Y("ResponseContentType") || property.Y("ResponseExpires") || property.Y("SessionToken") || property.Y("SimpleUploadLimit") || property.Y("UserToken") || property.Y("UseServerSideEncryption") || property.Y("UseTransferAcceleration"))
            {
                // These names are refused as unknown before e or the base can handle them.
                throw new uXP(202, "Unknown config property name \"" + property.u() + "\".");
            }
            else if (e != null && e.pA(property))
            {
                text = e.pe(property);
            }
            else if (property.Y("LogLevel"))
            {
                if (property.Y())
                {
                    text = base.Ap(property);
                }
                else
                {
                    // The result of e.pe is discarded; the base still handles the property, so
                    // both e and the base receive the LogLevel value.
                    e.pe(property);
                    text = base.Ap(property);
                }
            }
            else
            {
                text = base.Ap(property);
            }

            return text;
        }

        protected internal override void rQ(string target, int method, byte[] data, int length, bool flag)
        {
            // e.I() goes to base.pC rather than this.pC, so esv stays empty and this branch runs
            // again on every later request. When e.g() is true, e.pv(false) runs first.
            if (e.a() && esv.g() == 0)
            {
                if (e.g())
                {
                    e.pv(false);
                }

                base.pC(e.I());
            }

            base.rQ(target, method, data, length, flag);
        }

        /// <summary>
        /// Left empty, so these calls are dropped rather than forwarded.
        /// </summary>
        public override void Q(int number, string first, string second, long length, string third, string fourth, string fifth)
        {
        }
    }
}

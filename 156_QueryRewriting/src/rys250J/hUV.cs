using System;

namespace rys250J
{
    /// <summary>
    /// Encrypted Data,
    /// Encrypted Key,
    /// </summary>
    internal sealed class hUV : hjW, System.ICloneable
    {
        /// <summary>
        /// Whether this is a encrypted key.
        /// </summary>
        public bool D;

        /// <summary>
        /// Id attribute.
        /// </summary>
		public hXc Y = new hXc();

        /// <summary>
        /// DigestMethod Algorithm attribute.
        /// </summary>
		public hXc e = new hXc();

        /// <summary>
        /// EncryptionMethod Algorithm attribute.
        /// </summary>
		public hXc V = new hXc();

        /// <summary>
        /// Type attribute.
        /// </summary>
		public hXc t = new hXc();

        /// <summary>
        /// KeyInfo.
        /// </summary>
		public hUd kkb = new hUd();

        /// <summary>
        /// CipherValue value.
        /// </summary>
		public hXc L = new hXc();

        /// <summary>
        /// MimeType attribute.
        /// </summary>
		public hXc u = new hXc();

        /// <summary>
        /// Mgf Algorithm attribute.
        /// </summary>
		public hXc s = new hXc();

        /// <summary>
        /// OAEPparams value.
        /// </summary>
		public hXc c = new hXc();

        /// <summary>
        /// All DataReference's URI value.
        /// </summary>
		public XWr h = new XWr();

		public hXc n = new hXc();

        /// <summary>
        /// Constructs a new XML Encrypted Data and Key object.
        /// </summary>
        public hUV()
        {
            nDD();
        }

        /// <summary>
        /// Reset this object to contain nothing.
        /// </summary>
        public override void nDD()
        {
            Y.c();
            V.c();
            e.c();
            t.c();
            L.c();
            n.c();
            kkb.nDD();
            s.c();
            c.c();
            h.G();
            D = false;
        }

        /// <summary>
        /// Parse a subset of XML encrypted data or encrypted key to extract
        /// the encrypted <c>CipherValue</c> and its attributes.
        /// </summary>
        ///<remarks>
        /// EncryptedData Parser
        /// </remarks>
        /// <param name="xml">The XML text of the element.</param>
        /// <param name="isKey">Whether the element is an <c>EncryptedKey</c>.</param>
        public void G(string xml, bool isKey)
        {
            D = isKey;
            hXc pathFormat = new hXc();
            hhA parser;
            int count, index;
            hXc uri;
            bool flag = !isKey;
            if (!flag)
            {
                pathFormat.c("/EncryptedKey{0}");
            }
            else
            {
                pathFormat.c("/EncryptedData{0}");
            }

            parser = new hhA(null, new object());
            parser.VH(true);
            parser.nKK(xml);
            s(parser, WD(pathFormat.V(), ""),
			"Id", Y);
            s(parser, WD(pathFormat.V(), ""),
			"Type", t);
            flag = isKey;
            if (!flag)
            {
                s(parser, WD(pathFormat.V(), ""),
			    "MimeType", u);
            }

            s(parser, WD(pathFormat.V(), "/EncryptionMethod"),
			"Algorithm", V);
            flag = !isKey;
            if (!flag)
            {
                s(parser, WD(pathFormat.V(), "/EncryptionMethod/DigestMethod"),
			    "Algorithm", e);
                s(parser, WD(pathFormat.V(), "/EncryptionMethod/MGF"),
			    "Algorithm", s);
                d(parser, WD(pathFormat.V(), "/EncryptionMethod/OAEPparams"),
			    c);
            }

            kkb.T(null, parser, xml, WD(pathFormat.V(), ""), null, false);
            d(parser, WD(pathFormat.V(), "/CipherData/CipherValue"),
			L);
            flag = !isKey;
            if (!flag)
            {
                flag = !parser.Vi("/EncryptedKey/ReferenceList/DataReference");
                if (!flag)
                {
                    parser.VZ("/EncryptedKey/ReferenceList");
                    count = parser.VV();
                    for (index = 0; index < count; index++)
                    {
                        uri = new hXc();
                        s(parser, WK("/EncryptedKey/ReferenceList/[{0}]", index + 1),
					    "URI", uri);
                        flag = uri.q() <= 0;
                        if (!flag)
                        {
                            flag = !(uri.Gi(0) == '#');
                            if (!flag)
                            {
                                uri.q(1);
                            }

                            h.F(uri.V());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Override Clone method to make a clone of this object.
        /// </summary>
        /// <returns>The copy of this object.</returns>
        public object Clone()
        {
            hUV copy = new hUV();
            copy.Y.c(Y.V());
            copy.V.c(V.V());
            copy.e.c(e.V());
            copy.s.c(s.V());
            copy.c.c(c.V());
            copy.t.c(t.V());
            copy.L.c(L.V());
            copy.u.c(u.V());
            for (int index = 0; index < h.l(); index++)
            {
                copy.h.F(h.P(index));
            }

            object result;
            copy.n.c(n.V());
            copy.D = D;
            copy.kkb.Y.c(kkb.Y.V());
            copy.kkb.e.c(kkb.e.V());
            copy.kkb.V.c(kkb.V.V());
            copy.kkb.t.c(kkb.t.V());
            copy.kkb.L.c(kkb.L.V());
            copy.kkb.u.c(kkb.u.V());
            copy.kkb.s.c(kkb.s.V());
            copy.kkb.c.c(kkb.c.V());
            copy.kkb.n.c(kkb.n.V());
            copy.kkb.kka = kkb.kka;
            result = copy;
            return result;
        }
    }
}

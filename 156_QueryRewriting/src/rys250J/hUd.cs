using System;

namespace rys250J
{
    /// <summary>
    /// The XmlKeyInfo class, used to store all information of an XML key info.
    /// </summary>
    internal sealed class hUd : hjW
    {
        /// <summary>
        /// Whether the last <c>ParseKeyInfo</c> could parse the key info
        /// correctly. If yes, the <c>Certificate</c> and <c>SubjectName</c>
        /// is also set.
        /// </summary>
        public bool kka;

        /// <summary>
        /// The <c>Id</c> content of the <c>KeyInfo</c>.
        /// </summary>
		public hXc Y = new hXc();

        /// <summary>
        /// The <c>KeyName</c> of the <c>KeyInfo</c>.
        /// </summary>
		public hXc e = new hXc();

        /// <summary>
        /// The <c>KeyValue</c> of the <c>KeyInfo</c>.
        /// </summary>
		public hXc V = new hXc();

        /// <summary>
        /// The <c>X509Data</c> of the <c>KeyInfo</c>.
        /// </summary>
		public hXc t = new hXc();

        /// <summary>
        /// The Type of the <c>RetrievalMethod</c> in <c>KeyInfo</c>.
        /// </summary>
		public hXc L = new hXc();

        /// <summary>
        /// The URI of the <c>RetrievalMethod</c> in <c>KeyInfo</c>.
        /// </summary>
		public hXc u = new hXc();

        /// <summary>
        /// The Transforms of the <c>RetrievalMethod</c> in <c>KeyInfo</c>.
        /// </summary>
		public hXc s = new hXc();

        /// <summary>
        /// The raw XML text of the <c>KeyInfo</c>.
        /// </summary>
		public hXc c = new hXc();

        /// <summary>
        /// The original <c>KeyInfo</c>.
        /// </summary>
		public hXc n = new hXc();

        /// <summary>
        /// All original <c>X509Certificates</c> in <c>KeyInfo</c>.
        /// </summary>
        public XWr D = new XWr();

        /// <summary>
        /// <c>XmlKeyInfo</c> construct to initialize a new empty KeyInfo.
        /// </summary>
        public hUd()
        {
            nDD();
        }

        /// <summary>
        /// Reset everything in this <c>XmlKeyInfo</c>.
        /// </summary>
        public override void nDD()
        {
            Y.c();
            e.c();
            V.c();
            t.c();
            L.c();
            u.c();
            s.c();
            c.c();
            D.G();
            kka = false;
        }

        /// <summary>
        /// Parse a subset of XML key info to extract the Key
        /// information. See <a href="http://www.w3.org/TR/xmldsig-core/#sec-KeyInfo">
        /// this</a> section for more details.
        /// </summary>
        ///<remarks>
        /// KeyInfo Parser
        /// PGPData is not supported.
        /// </remarks>
		/// <param name="listener">Receives the parse errors, may be null.</param>
		/// <param name="parser">The XML parser used to read the key info.</param>
		/// <param name="xml">The XML text holding the key info.</param>
		/// <param name="parentPath">The parent node xpath.</param>
		/// <param name="certificate">The certificate to fill from the key info, may be null.</param>
		/// <param name="required">Whether a missing X509Data or KeyValue is reported.</param>
        public void T(hjn listener, hhA parser, string xml, string parentPath, eLA certificate, bool required)
        {
            e("Parsing KeyInfo element:");
            e(xml);
            parser.VH(true);
            parser.nKK(xml);
            string path;
            int index, transformCount;
            hXc transformPath;
            int transformPathLength;
            string algorithm;
            hXc transform, content;
            bool skip = !parser.Vi(h("{0}{1}", parentPath, "/KeyInfo/PGPData"));
            if (!skip)
            {
                throw new htc(602, "PGPData format is not supported.");
            }

            e("Parsing KeyInfo attribute: /KeyInfo: id");
            s(parser, h("{0}{1}", parentPath, "/KeyInfo"), "id", Y);
            e("Parsing KeyInfo text: /KeyInfo/KeyName");
            d(parser, h("{0}{1}", parentPath, "/KeyInfo/KeyName"), e);
            e("Parsing KeyInfo attribute: /KeyInfo/RetrievalMethod: URI");
            s(parser, h("{0}{1}", parentPath, "/KeyInfo/RetrievalMethod"), "URI", u);
            e("Parsing KeyInfo attribute: /KeyInfo/RetrievalMethod: Type");
            s(parser, h("{0}{1}", parentPath, "/KeyInfo/RetrievalMethod"), "Type", L);
            e("Parsing KeyInfo content: /KeyInfo/X509Data");
            V(parser, h("{0}{1}", parentPath, "/KeyInfo/X509Data"), t);
            e("Parsing KeyInfo content: /KeyInfo/KeyValue");
            V(parser, h("{0}{1}", parentPath, "/KeyInfo/KeyValue"), V);
            skip = t.q() <= 0;
            if (!skip)
            {
                t.c(WD("<X509Data>{0}</X509Data>", t.V()));
            }

            e("Parsing KeyInfo: Resetting X509 Certificates Begin");
            D.G();
            e("Parsing KeyInfo: Resetting X509 Certificates Finish");
            path = h("{0}{1}", parentPath, "/KeyInfo/X509Data/X509Certificate");
            skip = !parser.Vi(path);
            if (!skip)
            {
                index = 1;
                path = l("{0}{1}[{2}]", parentPath, "/KeyInfo/X509Data/X509Certificate", index);
                e("Parsing KeyInfo/X509Data/X509Certificate: "
					+ "Parsing and Appending X509 Certificates Begin");
                while (parser.Vi(path))
                {
                    parser.VZ(path);
                    D.F(parser.VL());
                    index++;
                    path = l("{0}{1}[{2}]", parentPath, "/KeyInfo/X509Data/X509Certificate", index);
                }

                e("Parsing KeyInfo/X509Data/X509Certificate: "
					+ "Parsing and Appending X509 Certificates Finish");
            }

            transformCount = -1;
            skip = !parser.Vi(h("{0}{1}", parentPath, "/KeyInfo/RetrievalMethod/Transforms"));
            if (!skip)
            {
                parser.VZ(h("{0}{1}", parentPath, "/KeyInfo/RetrievalMethod/Transforms"));
                transformCount = parser.VV();
            }

            transformPath = new hXc();
            transformPath.c(h("{0}{1}", parentPath, "/KeyInfo/RetrievalMethod/Transforms"));
            transformPathLength = transformPath.q();
            e("Parsing KeyInfo/RetrievalMethod/Transforms: "
				+ "Parsing and Appending RetrievalMethodTransforms Begin");
            for (index = 0; index < transformCount; index++)
            {
                transformPath.Gt(transformPathLength);
                transformPath.G(WK("/[{0}]", index + 1));
                parser.VZ(transformPath.V());
                algorithm = parser.VD("Algorithm");
                transform = new hXc();
                i(algorithm, transform);
                skip = s.q() <= 0;
                if (!skip)
                {
                    s.G(",");
                }

                s.G(transform.V());
            }

            e("Parsing KeyInfo/RetrievalMethod/Transforms: "
				+ "Parsing and Appending RetrievalMethodTransforms Finish");
            skip = certificate == null;
            if (!skip)
            {
                skip = t.q() <= 0 && !(V.q() > 0);
                if (!skip)
                {
                    content = new hXc();
                    skip = t.q() <= 0;
                    if (!skip)
                    {
                        e("Parsing KeyInfo: Appending X509Data to Certificate Content");
                        content.G(t.V());
                    }
                    else
                    {
                        e("Parsing KeyInfo: Appending KeyValue to Certificate Content");
                        content.G(V.V());
                    }

                    try
                    {
                        e("Parsing KeyInfo: Setting Store to ParseCert");
                        certificate.F(XYn.nHa(content.V()));
                        e("Parsing KeyInfo: Setting StoreType to ParseCert");
                        certificate.r(17);
                        e("Parsing KeyInfo: Setting Subject to ParseCert");
                        certificate.G("*");
                    }
                    catch (System.Exception ex)
                    {
                        skip = listener == null;
                        if (!skip)
                        {
                            listener.v(611, "Failed to parse certificate: " + htc.T(ex));
                        }

                        kka = false;
                        return;
                    }

                    kka = true;
                }
                else
                {
                    skip = !required;
                    if (!skip)
                    {
                        skip = listener == null;
                        if (!skip)
                        {
                            listener.v(611, "Failed to parse certificate: KeyInfo does not " +
							"contain X509Data or KeyValue.");
                        }

                        kka = false;
                    }
                }
            }
        }

        /// <summary>
        /// Generate the raw text of this <c>XmlKeyInfo</c>.
        /// </summary>
        /// <param name="output">The output data is appended to it.</param>
        /// <param name="clear">Whether to clear this key info after writing to output.</param>
        public void d(hXc output, bool clear)
        {
            hXc header, footer, body;
            XWr transforms;
            int index;
            hXc transform;
            bool skip = c.q() <= 0;
            if (!skip)
            {
                output.LO(c);
                skip = !clear;
                if (!skip)
                {
                    c.c();
                }
            }
            else
            {
                header = new hXc();
                footer = new hXc();
                body = new hXc();
                skip = Y.q() <= 0;
                if (!skip)
                {
                    body.G(h("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">",
					"http://www.w3.org/2000/09/xmldsig#",
					Y.V()));
                }
                else
                {
                    header.G(WD("<KeyInfo xmlns=\"{0}\">",
					"http://www.w3.org/2000/09/xmldsig#"));
                }

                skip = e.q() <= 0;
                if (!skip)
                {
                    body.G(WD("<KeyName>{0}</KeyName>", e.V()));
                }

                skip = V.q() <= 0;
                if (!skip)
                {
                    body.G(WD("<KeyValue>{0}</KeyValue>",
					V.V()));
                }

                skip = u.q() <= 0 && L.q() <= 0 && !(s.q() > 0);
                if (!skip)
                {
                    body.G("<RetrievalMethod");
                    skip = u.q() <= 0;
                    if (!skip)
                    {
                        body.G(WD(" URI=\"{0}\"", u.V()));
                    }

                    skip = L.q() <= 0;
                    if (!skip)
                    {
                        body.G(WD(" Type=\"{0}\"", L.V()));
                    }

                    skip = s.q() <= 0;
                    if (!skip)
                    {
                        body.G(">");
                        transforms = new XWr();
                        i(s.V(), ",", transforms);
                        skip = transforms.l() <= 0;
                        if (!skip)
                        {
                            body.G("<Transforms>");
                            for (index = 0; index < transforms.l(); index++)
                            {
                                transform = new hXc();
                                i(transforms.P(index), transform);
                                body.G(WD("<Transform Algorithm=\"{0}\"></Transform>", transform.V()));
                            }

                            body.G("</Transforms>");
                        }

                        body.G("</RetrievalMethod>");
                    }
                    else
                    {
                        body.G("/>");
                    }
                }

                skip = t.q() <= 0;
                if (!skip)
                {
                    body.G(t.V());
                }

                skip = n.q() <= 0;
                if (!skip)
                {
                    body.G(n.V());
                }

                footer.G("</KeyInfo>");
                skip = body.q() <= 0;
                if (!skip)
                {
                    output.G(header.V());
                    output.G(body.V());
                    output.G(footer.V());
                }
            }
        }
    }
}

/*
 * Turns the rows of a query into inserts: W either hands one case to v or calls C, which writes a
 * single multipart batch body with one changeset part per row, each a POST whose body comes from
 * G. C then stores the body and batch id in the base property bag, sends it through p.Ko with an
 * rUV, and passes the responses to rHC.s along with the mapping and the internal columns gathered
 * by Q. The bool field p only decides whether a slash follows the table URL, while base.p is the
 * property bag inherited from rHC.
 */
using System;
using System.Text;
using System.Net;


namespace renreVex
{
    class rHG : rHC, ob
    {
        /// <summary>
        /// Passed to v, together with d and g, on the non-batch path.
        /// </summary>
        internal pwl<string, nmt> dzv = new pwl<string, nmt>();

        protected internal string g = "";

        protected internal string d = "";

        /// <summary>
        /// When true, a "/" follows the table URL and U() in each POST request line; rHV clears it.
        /// </summary>
        protected internal bool p = true;

        public string tV()
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// G runs before W; rHV's Ln sets flags and the url property between these two calls.
        /// </summary>
        public void Ln(pQU p)
        {
            G(p);
            W(p);
        }

        public void W(pQU p)
        {
            base.p.SF("useidurl", "" + Y);
            nQJ query = (nQJ)p.@in("query");
            // v with the "insert" operation is used only when h() exists and its X() is null; any
            // other case goes to C.
            if (query.h() != null && query.h().X() == null)
            {
                v(p, dzv, new rUt(), d, g, "", "insert", null);
            }
            else
            {
                C(p);
            }
        }

        private void C(pQU p)
        {
            nQJ query = (nQJ)p.@in("query");
            // With HTTPTestFile set, both boundaries are the literal "guid", so the body is the
            // same on every run; otherwise each is a fresh GUID.
            bool flag = !bw.QV(X.uM("HTTPTestFile"));
            string value = (flag) ? "guid" : Guid.NewGuid().ToString();
            pmV batch = new pmV();
            batch.Fo("--batch_" + value + "\r\n");
            string value2 = (flag) ? "guid" : Guid.NewGuid().ToString();
            batch.Fo("Content-Type: multipart/mixed; boundary=changeset_" + value2 + "\r\n\r\n");
            nHG metadata = lV.C(p, query.a().D(), true);
            string segment = query.h().X().YE()
                .X();
            string tablename = metadata.a();
            string value3 = bw.Yv(base.p.Fu("batch_tablehref"), metadata.Yd("other:TableHref"));
            string item = pmC.U(value3, value3.IndexOf("://") + 3);
            if (item.IndexOf("/") > -1)
            {
                item = pmC.s(item, 0, item.IndexOf("/"));
            }
            double numericVersion = a();
            string text2 = T(metadata);
            pwl<string, rCV> keycolmap = new pwl<string, rCV>();
            pwl<string, string> internalServerColumns = new pwl<string, string>();
            rGn columnInfo = new rGn();
            Q(tablename, p, keycolmap, internalServerColumns, columnInfo);
            mJ mapping = X.Lj();
            mQ schema = null;
            mb model = null;
            // True when either test-file property is present; passed on to G for every row.
            bool useJSONLite = !bw.QV(X.uM("GenerateHTTPTestFile")) || !bw.QV(X.uM("HTTPTestFile"));
            // Any failure while building the row reader or the model is rethrown as Km.
            try
            {
                schema = mapping.a(new nQG(segment));
                model = new mb(schema, query.h().X().Yj(), query.h().Yj(), query.h().YE(), (sl)(object)X);
            }
            catch (Exception ex)
            {
                throw new Km(pts.h(ex));
            }
            if (schema.tt() > 0)
            {
                int i = 0;
                // Each row read by tu() becomes one changeset part, and its Content-ID is the
                // 1-based row number placed in slot 10.
                while (schema.tu())
                {
                    batch.Fo("--changeset_" + value2 + "\r\n");
                    batch.Fo("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                    pmV batchPart = batch;
                    string[] obj = new string[12]
                    {
                        "POST ",
                        value3,
                        this.U(),
                        this.p ? "/" : "",
                        " HTTP/1.1\r\nHost: ",
                        item,
                        this.U(),
                        "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: ",
                        text2,
                        "\r\nContent-ID: ",
                        null,
                        "\r\n"
                    };
                    int num3 = i + 1;
                    obj[10] = num3.ToString();
                    batchPart.Fo(string.Concat(obj));
                    // When u is set, every part also carries a cookie header and an X-CSRF-Token
                    // header taken from connection properties.
                    if (u)
                    {
                        batch.Fo("Cookie: " + X.uM("_sapcookie") + "\r\n");
                        batch.Fo("X-CSRF-Token: " + X.uM("") + "\r\n");
                    }
                    if (text2.Equals("application/atom+xml"))
                    {
                        batch.Fo("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
                    }
                    else
                    {
                        batch.Fo("accept: application/json\r\n");
                    }
                    string text3 = G(schema, text2, numericVersion, columnInfo, keycolmap, internalServerColumns, model, "", "", "insert", useJSONLite);
                    // The XML declaration is added only to a non-empty body whose type contains
                    // "xml", while the Accept header above needs an exact atom+xml match.
                    if (!bw.QV(text3) && text2.Contains("xml"))
                    {
                        text3 = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + text3;
                    }
                    batch.Fo("Content-Length: " + bw.ID(text3).Length + "\r\n");
                    batch.Fo("\r\n" + text3 + "\r\n\r\n");
                    i++;
                }
            }
            // Closing boundaries are written even when no row was read, leaving an empty
            // changeset.
            batch.Fo("--changeset_" + value2 + "--\r\n\r\n");
            batch.Fo("--batch_" + value + "--\r\n");
            base.p.SF("batchid", value);
            base.p.SF("postdata", batch.ToString());
            base.p.SF("continueonerror", X.uM("ContinueOnError"));
            D(base.p);
            base.p.SF("parentType", "Singleton");
            pJw[] array = p.Ko(new rUV(), base.p);
            rHC.s(p, mapping, internalServerColumns, array, Y);
        }
    }
}

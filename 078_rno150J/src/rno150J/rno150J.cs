/*
 * Turns result rows into OData-style response bodies in four formats: XGM writes plain XML, XGS
 * writes a JSON "d"/"results" array, XGZ writes an Atom feed or a single Atom entry, its subclass
 * XqW writes verbose JSON, and XqX writes an AtomPub service document. Each writer follows the
 * same call pattern. BV reads the feed settings and the operation from the context, td handles one
 * row, BC closes the document, and tO reports an error. Text is built in a buffer and written to
 * an output stream by a flush method. Row writers flush once more than 150 rows have been buffered
 * since the last flush, and they flush again at the end.
 */
using System;
using System.Runtime.CompilerServices;
using System.Management;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Web;
namespace rno150J
{
    /// <summary>
    /// Produces a plain XML document. The root element is named after the feed title, and each row
    /// becomes an &lt;element&gt; with one child per column in the operation's bhx list. td depends
    /// on title, container and operation having been set by BV.
    /// </summary>
    internal sealed class XGM : XGY, XGR
    {
        /// <summary>
        /// Sets the Content-Type on context.b(""), writes an &lt;error&gt; document holding the
        /// error's A() code and u() message, and flushes with status 400. The whole body sits in a
        /// try block whose catch is empty, so a failure while reporting an error does not raise a
        /// second exception.
        /// </summary>
        public void tO(XJY context, XeW error)
        {
            try
            {
                context.b("").nJ("Content-Type", "application/xml;charset=utf-8");
                this.output.CB("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.output.CB("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.output.CB(XGM.Indent + "<code>" + XpH.f(error.A()) + "</code>\r\n");
                this.output.CB(XGM.Indent + "<message xml:lang=\"en-US\">" + XpH.f(error.u()) + "</message>\r\n");
                this.output.CB("</error>");
                this.Flush(context, 400);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Writes the closing root tag only if td opened the root, because no text was written when
        /// there were no rows. Status is 204 when the operation's bhx list has zero entries, and
        /// 200 otherwise. For example, an operation with three output columns ends with 200.
        /// </summary>
        public void BC(XJY context)
        {
            if (this.started)
            {
                this.output.CB("</" + this.title + ">");
            }
            if (this.operation.bhx.c() <= 0)
            {
                this.Flush(context, 204);
                return;
            }
            this.Flush(context);
        }

        /// <summary>
        /// Does nothing unless context.p() returns settings that contain odata:title. When
        /// context.bik.I.j() is positive, the operation comes from the XqH returned by
        /// context.bik.I.r(). Otherwise it is looked up in context.bik.j under the "_opname"
        /// setting.
        /// </summary>
        public void BV(XJY context)
        {
            XeC feed = context.p();
            if (feed != null && feed.y("odata:title") != null)
            {
                this.title = feed.y("odata:title");
                this.container = feed.y("odata:container");
                if (context.bik.I.j() > 0)
                {
                    XqH source = (XqH)context.bik.I.r();
                    if (source != null)
                    {
                        this.operation = source.j();
                    }
                }
                else
                {
                    string opName = feed.nq("_opname", false);
                    if (opName != null)
                    {
                        this.operation = (XJH)context.bik.j.j(opName);
                    }
                }
            }
        }

        /// <summary>
        /// The started flag makes the XML declaration and the opening root tag appear only once,
        /// before the first row. A later BC uses the same flag to decide whether to close the root.
        /// </summary>
        public void td(XJY context, XeC row)
        {
            if (!this.started)
            {
                this.output.CB("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.output.CB("<" + this.title + " xmlns=\"http://www.w3.org/2005/Atom\" ");
                this.output.CB("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" >\r\n");
                this.started = true;
            }
            // Builds the m:type value from container and title. For example, container "Sales" and
            // title "Orders" give "InternalSalesSchema.OrdersOutput".
            string type = "\"Internal" + this.container + "Schema." + this.title + "Output\"";
            this.output.CB(XGM.Indent + "<element m:type=" + type + ">\r\n");
            for (var i = 0; i <= this.operation.bhx.c() - 1; i++)
            {
                XpK colInfo = (XpK)this.operation.bhx.K(i);
                string key = colInfo.M;
                // Values are read by the column's M name. A null value becomes a self-closing
                // element with m:null="true". Only the value passes through XpH.f; the element
                // names are inserted as they stand.
                string val = row.y(key);
                if (val != null)
                {
                    this.output.CB(XGM.DoubleIndent + "<" + key + ">");
                    this.output.CB(XpH.f(val));
                    this.output.CB("</" + key + ">\r\n");
                }
                else
                {
                    this.output.CB(XGM.DoubleIndent + "<" + key + " m:null=\"true\"/>\r\n");
                }
            }
            this.output.CB(XGM.Indent + "</element>\r\n");
            // pendingRows counts rows since the last flush. When the 151st row is added, Flush
            // sends the batch with status 200 and the counter returns to zero.
            this.pendingRows++;
            if (this.pendingRows > 150)
            {
                this.Flush(context);
                this.pendingRows = 0;
            }
        }

        protected internal void Flush(XJY context)
        {
            this.Flush(context, 200);
        }

        /// <summary>
        /// Sets the HTTP status only when the current status from XHY.K() is below 400, so an error
        /// status that is already set is not replaced by 200 or 204. The buffered text is encoded
        /// by XTK.NI and written to context.bip when that stream exists. output.m(0) runs after
        /// that whether or not a stream was present.
        /// </summary>
        protected internal void Flush(XJY context, int nStatusCode)
        {
            try
            {
                XJJ httpContext = XHY.K();
                if (httpContext != null)
                {
                    if (httpContext.Bx().Lx() < 400)
                    {
                        httpContext.Bx().LW(nStatusCode);
                    }
                }
                byte[] bytes = null;
                XqT os = context.bip;
                bytes = XTK.NI(this.output.ToString());
                if (os != null)
                {
                    os.BF(bytes);
                    os.Bt();
                }
                this.output.m(0);
            }
            catch (Exception ex)
            {
                // Every failure during the status change or the write is rethrown as an XeW with
                // code "rsb:ds_response". Its message includes the text XTv.c gives for the
                // original exception.
                throw new XeW("rsb:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + XTv.c(ex));
            }
        }

        private XOW output = new XOW();
        private bool started = false;
        private XJH operation = null;
        private string title = "";
        private string container = "";
        /// <summary>
        /// Number of rows added since the last flush. td compares it with 150.
        /// </summary>
        private int pendingRows = 0;
        public XGM()
        {
        }
        private static string Indent = "  ";
        /// <summary>
        /// Two spaces per level; DoubleIndent is four spaces.
        /// </summary>
        private static string DoubleIndent = Indent + Indent;
    }

    /// <summary>
    /// JSON version of XGM. The body has the shape {"d":{"results":[...]}}, and BV and both Flush
    /// methods work the same way.
    /// </summary>
    internal sealed class XGS : XGY, XGR
    {
        /// <summary>
        /// Both parts of the error are passed through Xqq.w before being placed in a JSON error
        /// object, and the result is flushed with 400. There is no try block here, so an exception
        /// thrown by Flush reaches the caller.
        /// </summary>
        public void tO(XJY context, XeW error)
        {
            string ecode = Xqq.w(error.A());
            string emessage = Xqq.w(error.u());
            this.output.CB("{ \"error\": { \"code\":\"" + ecode + "\", \"message\":{ \"lang\":\"en-US\", \"value\":\"" + emessage + "\" } } }");
            this.Flush(context, 400);
        }

        /// <summary>
        /// When at least one row was written, closes the results array, the "d" object and the
        /// outer object. The status rule is the same as in XGM: 204 for an operation with zero
        /// output columns, otherwise 200.
        /// </summary>
        public void BC(XJY context)
        {
            if (this.started)
            {
                this.output.CB("\r\n" + XGS.DoubleIndent + "]\r\n" + XGS.Indent + "}\r\n}");
            }
            if (this.operation.bhx.c() <= 0)
            {
                this.Flush(context, 204);
            }
            else
            {
                this.Flush(context);
            }
        }

        public void BV(XJY context)
        {
            XeC feed = context.p();
            if (feed != null && feed.y("odata:title") != null)
            {
                this.title = feed.y("odata:title");
                this.container = feed.y("odata:container");
                if (context.bik.I.j() > 0)
                {
                    XqH source = (XqH)context.bik.I.r();
                    if (source != null)
                    {
                        this.operation = source.j();
                    }
                }
                else
                {
                    string opName = feed.nq("_opname", false);
                    if (opName != null)
                    {
                        this.operation = (XJH)context.bik.j.j(opName);
                    }
                }
            }
        }

        public void td(XJY context, XeC row)
        {
            if (!this.started)
            {
                this.output.CB("{\r\n");
                this.output.CB(XGS.Indent + "\"d\" : {\r\n");
                this.output.CB(XGS.DoubleIndent + "\"results\": [\r\n");
                this.started = true;
            }
            string type = "\"Internal" + this.container + "Schema." + this.title + "Output\"";
            // rowCount is never reset, while pendingRows is reset on each flush. As a result, the
            // comma before every row except the first still appears after a batch has been
            // flushed. For example, the third row gets ",\r\n" in front of it.
            if (this.rowCount > 0)
            {
                this.output.CB(",\r\n");
            }
            this.output.CB(XGS.TripleIndent + "{ ");
            this.output.CB("\"__metadata\":{ \"type\":" + type + " }");
            for (var i = 0; i <= this.operation.bhx.c() - 1; i++)
            {
                XpK colInfo = (XpK)this.operation.bhx.K(i);
                var key = colInfo.M;
                var val = row.y(key);
                // Every column of the operation is emitted, whatever its type. Non-null values are
                // always quoted strings passed through Xqq.w, and null values become JSON null.
                this.output.CB(", \"" + key + "\":");
                if (val != null)
                {
                    this.output.CB("\"" + Xqq.w(val) + "\"");
                }
                else
                {
                    this.output.CB("null");
                }
            }
            this.output.CB(" }");
            this.rowCount++;
            // Same batching as XGM: a flush after the 151st row since the last flush.
            this.pendingRows++;
            if (this.pendingRows > 150)
            {
                this.Flush(context);
                this.pendingRows = 0;
            }
        }

        protected internal void Flush(XJY context)
        {
            this.Flush(context, 200);
        }

        protected internal void Flush(XJY context, int nStatusCode)
        {
            try
            {
                XJJ httpContext = XHY.K();
                if (httpContext != null)
                {
                    if (httpContext.Bx().Lx() < 400)
                    {
                        httpContext.Bx().LW(nStatusCode);
                    }
                }
                byte[] bytes = null;
                XqT os = context.bip;
                bytes = XTK.NI(this.output.ToString());
                if (os != null)
                {
                    os.BF(bytes);
                    os.Bt();
                }
                this.output.m(0);
            }
            catch (Exception ex)
            {
                throw new XeW("rsb:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + XTv.c(ex));
            }
        }

        private XOW output = new XOW();
        private bool started = false;
        private XJH operation = null;
        private string title = "";
        private string container = "";
        private int pendingRows = 0;
        /// <summary>
        /// Total rows written. It decides whether a comma goes before the next row.
        /// </summary>
        private int rowCount = 0;
        public XGS()
        {
        }
        private static string Indent = "  ";
        private static string DoubleIndent = Indent + Indent;
        private static string TripleIndent = DoubleIndent + Indent;
    }

    /// <summary>
    /// Writes either an Atom &lt;feed&gt; with one &lt;entry&gt; per row or, when FormatAsEntry is
    /// set, one standalone &lt;entry&gt;. BV builds the column map t (lowercased name to original
    /// name and type) from the operation's R list, plus the optional select set bfc. The virtual
    /// methods nI, na, BR and tZ build the document, and XqW overrides them to produce JSON.
    /// </summary>
    internal class XGZ : XGY, XGR
    {
        /// <summary>
        /// headerWritten is set before nI runs, so BC and td do not write the header again if nI
        /// fails. An XeW thrown by nI is passed to tO instead of escaping.
        /// </summary>
        private void WriteHeader(XJY context, XeC row)
        {
            this.headerWritten = true;
            try
            {
                this.nI(context, row);
            }
            catch (XeW fe)
            {
                this.tO(context, fe);
            }
        }

        /// <summary>
        /// Rebuilds N as the key segment of an entry and sets bfe to the key text. When keyColumn
        /// is set and XpH.c is false for its value, that value passed through XpH.f is used;
        /// otherwise the running row number bff is used. The key is quoted only when the column's
        /// type in t is "string". For example, an int key of 42 gives "(42)", a string key abc
        /// gives "('abc')", and with no key column the third row gives "(3)".
        /// </summary>
        protected internal void K(XeC row)
        {
            this.N.m(0);
            this.N.CB("(");
            if (this.keyColumn != null && !XpH.c(row.y(this.keyColumn)))
            {
                this.bfe = XpH.f(row.y(this.keyColumn));
            }
            else
            {
                this.bfe = "" + this.bff;
            }
            string xtype = this.keyColumn != null ? this.G(this.keyColumn.ToLower()) : "";
            if (xtype.ToLower().Equals("string"))
            {
                this.N.CB("'" + XpH.f(this.bfe) + "'");
            }
            else
            {
                this.N.CB(this.bfe);
            }
            this.N.CB(")");
        }

        /// <summary>
        /// In feed mode with no rows, td never wrote the header, so it is written here to give a
        /// complete empty feed. BR then closes the document.
        /// </summary>
        public void BC(XJY context)
        {
            if (!this.headerWritten && !this.formatAsEntry)
            {
                this.WriteHeader(context, null);
            }
            this.BR(context);
        }

        /// <summary>
        /// When the current status is below 400, sets 500 if na found a second row in single-entry
        /// mode and 400 otherwise. Any exception while setting the status is ignored, and tZ writes
        /// the body either way.
        /// </summary>
        public void tO(XJY context, XeW error)
        {
            XJJ httpContext = XHY.K();
            if (httpContext != null)
            {
                try
                {
                    if (httpContext.Bx().Lx() < 400)
                    {
                        if (this.multipleEntries)
                        {
                            httpContext.Bx().LW(500);
                        }
                        else
                        {
                            httpContext.Bx().LW(400);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            this.tZ(context, error);
        }

        public virtual void BV(XJY context)
        {
            // XpH.tq decides single-entry mode from context.bik. bfa is taken from context.p()
            // only when it was not set beforehand, and httpMethod is read from it for S.
            if (XpH.tq("FormatAsEntry", context.bik))
            {
                this.formatAsEntry = true;
            }
            if (this.bfa == null)
            {
                this.bfa = context.p();
            }
            this.httpMethod = this.bfa.y("");
            if (context.bik.I.j() > 0)
            {
                XqH source = (XqH)context.bik.I.r();
                if (source != null)
                {
                    this.operation = source.j();
                }
            }
            else
            {
                string opName = this.bfa.nq("_opname", false);
                if (opName != null)
                {
                    this.operation = (XJH)context.bik.j.j(opName);
                }
            }
            // The title goes to c and the link to l. When l contains ".rsc", it becomes XFY.E(l,
            // 0, i + 4) followed by "/", where i + 4 is the position just after ".rsc".
            if (this.bfa != null && this.bfa.y("odata:title") != null)
            {
                this.c = this.bfa.y("odata:title");
                this.l = this.bfa.y("odata:link");
                if (this.l == null)
                {
                    this.l = "";
                }
                var i = this.l.IndexOf(".rsc");
                if (i > -1)
                {
                    this.l = XFY.E(this.l, 0, i + 4) + "/";
                }
            }
            // In single-entry mode there is no enclosing <feed>, so the namespace and xml:base
            // attributes are collected here and placed on the <entry> element by BuildEntry.
            if (this.formatAsEntry && this.entryNamespaces != null)
            {
                this.entryNamespaces.CB(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
                this.entryNamespaces.CB(" xmlns=\"").CB("http://www.w3.org/2005/Atom").CB("\"");
                this.entryNamespaces.CB(" xmlns:m=\"").CB("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata").CB("\"");
                this.entryNamespaces.CB(" xmlns:info=\"").CB("http://ops.example/ns/v2/").CB("\"");
                this.entryNamespaces.CB(" xml:base=\"").CB(this.l).CB("\"");
            }
            if (this.bfa != null)
            {
                // The odata:select list is split by XUG.Cg. Each name is stored lowercased, mapped
                // to its original form, so the filter in BuildEntry ignores letter case.
                var selectCol = this.bfa.nq("odata:select", true);
                if (!XpH.c(selectCol))
                {
                    var arrSel = XUG.Cg(selectCol, true);
                    for (var i = 0; i <= arrSel.Length - 1; i++)
                    {
                        this.bfc.v(arrSel[i].ToLower(), arrSel[i]);
                    }
                }
            }
            if (this.operation != null)
            {
                // For each of the operation's R columns, the key is the column's f name, or its M
                // name when XUG.DB(f) is true. The key is stored lowercased with a cx that holds
                // the name and the d type. A second column with the same lowercased name goes into
                // the same slot.
                for (var i = 0; i <= this.operation.R.c() - 1; i++)
                {
                    XpK colInfo = (XpK)this.operation.R.K(i);
                    string key = colInfo.f;
                    if (XUG.DB(key))
                    {
                        key = colInfo.M;
                    }
                    var xtype = colInfo.d;
                    this.t.v(key.ToLower(), new XGZ.cx(key, xtype));
                }
            }
            if (this.bfa != null)
            {
                // When odata:key contains a colon, keyColumn becomes XFY.A applied from the
                // position after the first colon.
                this.keyColumn = this.bfa.y("odata:key");
                if (this.keyColumn != null && this.keyColumn.IndexOf(':') > -1)
                {
                    this.keyColumn = XFY.A(this.keyColumn, this.keyColumn.IndexOf(':') + 1);
                }
                this.container = this.bfa.y("odata:container");
            }
        }

        public void td(XJY context, XeC row)
        {
            if (!this.headerWritten && !this.formatAsEntry)
            {
                this.WriteHeader(context, row);
            }
            this.na(context, row);
        }

        /// <summary>
        /// Maps a column's declared type, compared case-insensitively, to an Edm type name. "date"
        /// and "datetime" give Edm.DateTime, "int" and "integer" give Edm.Int32, "bool" and
        /// "boolean" give Edm.Boolean, "double" gives Edm.Double, and "decimal" gives Edm.Decimal.
        /// A column missing from t also returns "", because G gives "" for it. An empty result
        /// means BuildEntry writes no m:type and XqW skips the property.
        /// </summary>
        protected internal string p(string column)
        {
            string xtype = this.G(column);
            if (xtype != null && !xtype.ToLower().Equals("string"))
            {
                if (xtype.ToLower().Equals("datetime") || xtype.ToLower().Equals("date"))
                {
                    return XGZ.a;
                }
                else if (xtype.ToLower().Equals("int") || xtype.ToLower().Equals("integer"))
                {
                    return XGZ.Y;
                }
                else if (xtype.ToLower().Equals("bool") || xtype.ToLower().Equals("boolean"))
                {
                    return XGZ.r;
                }
                else if (xtype.ToLower().Equals("double"))
                {
                    return XGZ.Q;
                }
                else if (xtype.ToLower().Equals("decimal"))
                {
                    return XGZ.bet;
                }
                else
                {
                    return "";
                }
            }
            // Reached only when the type is null or "string", so such columns are marked
            // Edm.String.
            return XGZ.I;
        }

        /// <summary>
        /// Writes s to bez when that stream is set, and otherwise to context.bip. Failures are
        /// rethrown as an XeW with code "rsb:ds_response".
        /// </summary>
        protected internal void E(XJY context)
        {
            try
            {
                byte[] bytes = null;
                XqT os = this.bez;
                bytes = XTK.NI(this.s.ToString());
                if ((os == null) && (context.bip != null))
                {
                    os = context.bip;
                }
                if (os != null)
                {
                    os.BF(bytes);
                    os.Bt();
                }
                this.s.m(0);
            }
            catch (Exception ex)
            {
                throw new XeW("rsb:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + XTv.c(ex));
            }
        }

        /// <summary>
        /// Only for a POST request, compared through XFY.i. Sets a Location header of l + c + post
        /// and a statuscode of 201. For example, c "Orders" and post "(42)" give a Location ending
        /// in "Orders(42)".
        /// </summary>
        protected internal void S(XJY context, string post)
        {
            if (this.httpMethod != null && XFY.i(this.httpMethod, "post"))
            {
                if (context.b("") != null)
                {
                    context.b("").nJ("Location", this.l + this.c + post);
                    context.b("").nJ("statuscode", "201");
                }
            }
        }

        /// <summary>
        /// Writes an XML error document to s and sends it through E. formatAsEntry is then set so
        /// that a later BC neither writes a feed header nor closes a feed. BR writes nothing more
        /// unless an entry was stored. Exceptions are swallowed.
        /// </summary>
        protected internal virtual void tZ(XJY context, XeW error)
        {
            try
            {
                context.b("").nJ("Content-Type", "application/xml;charset=utf-8");
                this.s.CB("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.s.CB("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.s.CB("<code>" + XpH.f(error.A()) + "</code>\r\n");
                this.s.CB("<message>" + XpH.f(error.u()) + "</message>\r\n");
                this.s.CB("</error>");
                this.E(context);
                this.formatAsEntry = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The feed header uses l as xml:base and c as the title. The id is l + c + "/". updated
        /// comes from atom:updated when given, and from XpH.v() otherwise. These are followed by
        /// the operation's H() text, a self link and, when odata:count is non-empty, an m:count
        /// element. The row argument is not read.
        /// </summary>
        protected internal virtual void nI(XJY context, XeC row)
        {
            this.s.CB("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            this.s.CB("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            this.s.CB("xml:base=\"" + this.l + "\" ");
            this.s.CB("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" ");
            this.s.CB("xmlns:info=\"http://ops.example/ns/v2/\" ");
            this.s.CB("xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
            this.s.CB(">\r\n");
            this.s.CB(XGZ.Indent + "<title type=\"text\">");
            this.s.CB(this.c);
            this.s.CB("</title>\r\n");
            this.s.CB(XGZ.Indent + "<id>" + this.l + this.c + "/</id>\r\n");
            this.s.CB(XGZ.Indent + "<updated>");
            if (this.bfa.nq("atom:updated", true) == null)
            {
                this.s.CB(XpH.v());
            }
            else
            {
                this.s.CB(this.bfa.nq("atom:updated", true));
            }
            this.s.CB("</updated>\r\n");
            if (this.operation != null)
            {
                this.s.CB(this.operation.H());
            }
            this.s.CB(XGZ.Indent + "<link rel=\"self\" title=\"" + this.c + "\" href=\"" + this.c + "\" />\r\n");
            var count = this.bfa.nq("odata:count", true);
            if (!XpH.c(count))
            {
                //WRITE COUNT - inline count - if required
                this.s.CB(XGZ.Indent + "<m:count>" + count + "</m:count>");
            }
        }

        protected internal virtual void na(XJY context, XeC row)
        {
            // bff is incremented before BuildEntry calls K, so row numbers used as keys start at
            // 1.
            this.bff++;
            if (this.formatAsEntry)
            {
                // The single entry is held in entryXml and only written by BR. A second row throws
                // an XeW and sets multipleEntries, so tO reports 500 and the held entry is never
                // sent.
                if (!this.entryWritten)
                {
                    this.entryXml = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
                    this.entryXml += this.BuildEntry(context, row);
                    this.entryWritten = true;
                }
                else
                {
                    this.multipleEntries = true;
                    throw new XeW("rsb:dataservices", "Multiple entries found for key-based query.");
                }
            }
            else
            {
                this.s.CB(this.BuildEntry(context, row));
                // Feed entries are sent through E once more than 150 have been buffered since the
                // last flush.
                this.C++;
                if (this.C > 150)
                {
                    this.E(context);
                    this.C = 0;
                }
            }
        }

        /// <summary>
        /// In feed mode, adds a next link when odata:nexturl is present, with each "&amp;" written
        /// as "&amp;amp;" so the attribute stays valid XML, then closes the feed and flushes. In
        /// single-entry mode, writes the held entry only if one was built, so zero rows produce no
        /// body.
        /// </summary>
        protected internal virtual void BR(XJY context)
        {
            if (!this.formatAsEntry)
            {
                var cnt = context.p().y("odata:nexturl");
                if (cnt != null)
                {
                    this.s.CB("<link rel=\"next\" href=\"").CB(cnt.Replace("&", "&amp;")).CB("\" />\r\n");
                }
                this.s.CB("</feed>\r\n");
                this.E(context);
            }
            else if (this.entryWritten)
            {
                this.s.CB(this.entryXml);
                this.E(context);
            }
        }

        private string BuildEntry(XJY context, XeC row)
        {
            this.entryBuffer.m(0);
            // K runs first because N and bfe supply the title, the id, the edit link and, in
            // single-entry mode, the Location header through S.
            this.K(row);
            if (this.formatAsEntry)
            {
                this.entryBuffer.CB("<entry");
                this.entryBuffer.CB(this.entryNamespaces.ToString());
                this.entryBuffer.CB(">\n");
                this.S(context, this.N.ToString());
            }
            else
            {
                this.entryBuffer.CB("<entry>\n");
            }
            this.entryBuffer.CB("<title>").CB(this.bfe).CB("</title>");
            this.entryBuffer.CB("<id>").CB(XpH.f(this.l) + XpH.f(this.c) + this.N.ToString()).CB("</id>");
            if (this.container != null && this.container.Length > 0)
            {
                this.entryBuffer.CB("<category term=\"" + "Internal" + this.container + "Schema." + this.c + "\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />");
            }
            // An edit link is written only when a key column is configured and XUG.DB is false for
            // that column's value in the row.
            if (this.keyColumn != null && !XUG.DB(row.y(this.keyColumn)))
            {
                this.entryBuffer.CB("<link rel=\"edit\" title=\"").CB(this.c).CB("\" href=\"").CB(this.c).CB(this.N.ToString()).CB("\"/>");
            }
            this.entryBuffer.CB("<content type=\"application/xml\">\n").CB("\t\t<m:properties>\n");
            // Properties follow the keys of t, which are lowercased. A key missing from a
            // non-empty select set bfc is skipped, and v gives back the original column name for
            // the d: element.
            XFG keys = this.t.i();
            while (keys.Ld())
            {
                string key = (string)keys.LY();
                if (this.bfc.c() > 0 && !this.bfc.ContainsKey(key))
                {
                    continue;
                }
                var val = row.y(key);
                var type = this.p(key);
                var name = this.v(key);
                this.entryBuffer.CB("<d:").CB(name);
                // For a typed property, a null value gets m:null="true". A DateTime value is
                // parsed by XbS.v with the invariant culture and reformatted with P. A Boolean
                // value becomes "true" or "false" according to XUG.Ce. A null value is always
                // closed as an empty element, with or without a type.
                if (!XpH.c(type))
                {
                    this.entryBuffer.CB(" m:type=\"").CB(type).CB("\"");
                    if (val == null)
                    {
                        this.entryBuffer.CB(" m:null=\"true\"");
                    }
                    else if (type.Equals(XGZ.a))
                    {
                        var val2 = XbS.v(val, false, System.Globalization.CultureInfo.InvariantCulture);
                        val = val2.X(XGZ.P);
                    }
                    else if (type.Equals(XGZ.r))
                    {
                        val = XUG.Ce(val, false) ? "true" : "false";
                    }
                }
                if (val == null)
                {
                    this.entryBuffer.CB("/>");
                }
                else
                {
                    this.entryBuffer.CB(">").CB(XpH.f(val)).CB("</d:").CB(name).CB(">");
                }
            }
            this.entryBuffer.CB("\t\t</m:properties>\n");
            this.entryBuffer.CB("</content>\n");
            this.entryBuffer.CB("</entry>");
            var xml = this.entryBuffer.ToString();
            return xml;
        }

        /// <summary>
        /// Returns the original-case column name stored in t for a lowercased key, or "" when the
        /// key is empty by XpH.c or not in t. G works the same way but returns the stored type.
        /// </summary>
        protected internal string v(string alias)
        {
            if (XpH.c(alias) || !this.t.ContainsKey(alias))
            {
                return "";
            }
            else
            {
                var cx = (XGZ.cx)this.t.j(alias);
                return cx.p;
            }
        }

        protected internal string G(string alias)
        {
            if (XpH.c(alias) || !this.t.ContainsKey(alias))
            {
                return "";
            }
            else
            {
                var cx = (XGZ.cx)this.t.j(alias);
                return cx.B;
            }
        }

        /// <summary>
        /// Main output buffer. E sends its contents, and XqW builds its JSON here.
        /// </summary>
        protected internal XOW s = new XOW();
        private bool headerWritten = false;
        private bool entryWritten = false;
        private bool multipleEntries = false;
        /// <summary>
        /// Optional output stream that E prefers over context.bip.
        /// </summary>
        public XqT bez = null;
        protected internal XeC bfa = null;
        private string entryXml = "";
        protected internal string l = "";
        protected internal string c = "";
        /// <summary>
        /// Set by BV from FormatAsEntry, and also by tZ after an error document has been written.
        /// </summary>
        private bool formatAsEntry = false;
        private XJH operation = null;
        private string httpMethod = null;
        protected internal XFA bfc = new XFA();
        private XOW entryBuffer = new XOW();
        private XOW entryNamespaces = new XOW();
        /// <summary>
        /// Key segment such as "(42)" built by K for the current row.
        /// </summary>
        protected internal XOW N = new XOW();
        internal string bfe = "";
        protected internal XFA t = new XFA();
        private string keyColumn = null;
        /// <summary>
        /// C counts rows since the last flush; bff counts all rows and numbers the entries that
        /// have no key.
        /// </summary>
        protected internal int C = 0;
        private string container = "";
        protected internal int bff = 0;
        public XGZ()
        {
        }
        /// <summary>
        /// Output format for DateTime values, for example 2024-01-05T13:45:00.
        /// </summary>
        public static string P = "yyyy-MM-ddTHH:mm:ss";
        public static string I = "Edm.String";
        public static string a = "Edm.DateTime";
        public static string Y = "Edm.Int32";
        public static string r = "Edm.Boolean";
        public static string Q = "Edm.Double";
        public static string bet = "Edm.Decimal";
        private static string Indent = "  ";
        private static string Indent2 = XGZ.Indent + XGZ.Indent;
        private static string Indent3 = XGZ.Indent2 + XGZ.Indent;
        private static string Indent4 = XGZ.Indent3 + XGZ.Indent;
        private static string Indent5 = XGZ.Indent4 + XGZ.Indent;
        /// <summary>
        /// Holds a column's original name p and its declared type B, keyed in t by the lowercased
        /// name.
        /// </summary>
        protected internal sealed class cx
        {
            public String p;
            public String B;
            public cx(string p, string B)
            {
                this.p = p;
                this.B = B;
            }
        }
    }

    /// <summary>
    /// Verbose JSON form of XGZ. Every row goes into one results array, and each object starts with
    /// "__metadata" holding the entry uri and type. The constructor fixes version at "2.0", which
    /// selects the {"d":{"results":[...]}} shape and the __next and __count fields.
    /// </summary>
    internal sealed class XqW : XGZ
    {
        private string version;
        private int entryCount;
        private string entityType = null;
        private string entityUrl = null;
        public XqW()
        {
            this.entryCount = 0;
            this.version = "2.0"; 
        }
        public override void BV(XJY context)
        {
            // context.bik.y is cleared before the base setup runs. Afterwards entityType becomes
            // "Internal{container}Schema.{title}" and entityUrl becomes l + c, which WriteMetadata
            // uses for every row.
            context.bik.y = null;
            base.BV(context);
            var container = this.bfa.y("odata:container");
            var title = this.bfa.y("odata:title");
            this.entityType = "Internal" + container + "Schema." + title;
            this.entityUrl = this.l + this.c;
        }
        /// <summary>
        /// Builds an object of the form
        /// {"error":{"code":...,"message":{"lang":"en-US","value":...}}} in s, with both error
        /// texts passed through Xqq.w. The three closing braces close message, error and the outer
        /// object.
        /// </summary>
        protected internal override void tZ(XJY context, XeW error)
        {
            string ecode = Xqq.w(error.A());
            string emessage = Xqq.w(error.u());
            base.s.CB("{\r\n");
            base.s.CB("\"error\": {\r\n");
            this.WriteProperty("code", XGZ.I, ecode);
            this.WriteSeparator();
            base.s.CB("\"message\": {\r\n");
            this.WriteProperty("lang", XGZ.I, "en-US");
            this.WriteSeparator();
            this.WriteProperty("value", XGZ.I, emessage);
            base.s.CB("\r\n}");
            base.s.CB("\r\n}");
            base.s.CB("\r\n}");
        }
        protected internal override void nI(XJY context, XeC row)
        {
            // The callback wrapper is opened only when odata:callback is non-empty and passes
            // IsCallbackName. BR checks the same condition before writing ");", so the open and
            // close always match.
            var callback = this.bfa.nq("odata:callback", true);
            if (!XpH.c(callback) && XqW.IsCallbackName(callback))
            {
                this.s.CB(callback).CB("(");
            }
            if (this.version.Equals("1.0"))
            {
                base.s.CB("{\r\n");
                base.s.CB("\"d\" : ");
            }
            else
            {
                base.s.CB("{\r\n");
                base.s.CB("\"d\" : {\r\n");
                base.s.CB("\"results\": ");
            }
            base.s.CB("[");
        }
        protected internal override void na(XJY context, XeC row)
        {
            // Unlike the base class there is no single-entry mode: every row is added to s. K runs
            // first so that N is ready for S and for the uri in WriteMetadata.
            this.bff++;
            this.K(row);
            this.S(context, this.N.ToString());
            // entryCount is never reset, so a comma is written before every object except the
            // first, even across flushes.
            if (this.entryCount > 0)
            {
                this.s.CB(", ");
            }
            this.s.CB("\r\n{");
            this.WriteMetadata(this.entityUrl, this.entityType);
            XFG keys = this.t.i();
            while (keys.Ld())
            {
                string key = (string)keys.LY();
                if (this.bfc.c() > 0 && !this.bfc.ContainsKey(key))
                {
                    continue;
                }
                var type = this.p(key);
                // Only columns with a non-empty Edm type are written. The separator can always
                // come before each property because WriteMetadata has already opened the object
                // with the __metadata member.
                if (type.Length > 0)
                {
                    var val = row.y(key);
                    this.WriteSeparator();
                    var name = this.v(key);
                    this.WriteProperty(name, type, val);
                }
            }
            base.s.CB("\r\n}");
            
            this.C++;
            if (this.C > 150)
            {
                this.E(context);
                this.C = 0;
            }
            this.entryCount++;
        }
        /// <summary>
        /// Closes the results array. With version "2.0" it then adds "__next" when odata:nexturl is
        /// set and "__count" as a string when odata:count is non-empty, and closes the "d" and
        /// outer objects. Finally it closes the callback wrapper and flushes with E.
        /// </summary>
        protected internal override void BR(XJY context)
        {
            base.s.CB("\r\n]");
            if (this.version.Equals("1.0"))
            {
                base.s.CB("}");
            }
            else
            {
                var cnt = context.p().y("odata:nexturl");
                if (cnt != null)
                {
                    base.s.CB(", \"__next\": \"" + cnt + "\"\r\n");
                }
                string count = this.bfa.nq("odata:count", true);
                if (!XpH.c(count))
                {
                    base.s.CB(", \"__count\": \"" + count + "\"\r\n");
                }
                else
                {
                    base.s.CB("\r\n");
                }
                base.s.CB("}\r\n");
                base.s.CB("}");
            }
            var callback = this.bfa.nq("odata:callback", true);
            if (!XpH.c(callback) && XqW.IsCallbackName(callback))
            {
                this.s.CB(");");
            }
            this.E(context);
        }
        /// <summary>
        /// Accepts only letters, digits, '_', '$' and '.'. For example, "cb.handle" passes and
        /// "a(b)" fails. An empty name returns true, but both callers reject empty names with XpH.c
        /// first.
        /// </summary>
        private static bool IsCallbackName(string name)
        {
            foreach (char ch in name)
            {
                if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$' && ch != '.')
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Writes "__metadata": {"uri": url + N, "type": reltype}. The comma goes between the two
        /// members only when both are present. With entityUrl ending in "Orders" and N "(42)", the
        /// uri ends in "Orders(42)".
        /// </summary>
        private void WriteMetadata(string url, string reltype)
        {
            base.s.CB("\r\n\"").CB(XqW.J).CB("\": {\r\n");
            if (url != null)
            {
                base.s.CB("\"").CB(XqW.f).CB("\": \"").CB(url).CB(this.N.ToString()).CB("\"");
            }
            if (reltype != null)
            {
                if (url != null)
                {
                    this.WriteSeparator();
                }
                base.s.CB("\"").CB(XqW.M).CB("\": \"").CB(reltype).CB("\"\r\n");
            }
            base.s.CB("}");
        }
        private void WriteSeparator()
        {
            base.s.CB(", ");
        }
        /// <summary>
        /// A null value gives null. String and Double values are quoted after Xqq.w, and DateTime
        /// values are quoted after Xqq.u. Int32 values are written as they stand, Boolean values
        /// through Xqq.j, and Decimal values through Xqq.w without quotes. Nothing is written when
        /// the name or the type is null.
        /// </summary>
        private void WriteProperty(string name, string type, string val)
        {
            if (name != null && type != null)
            {
                base.s.CB("\"").CB(name).CB("\": ");
                if (val == null)
                {
                    base.s.CB("null");
                }
                else if (type.Equals(XGZ.I) || type.Equals(XGZ.Q))
                {
                    base.s.CB("\"").CB(Xqq.w(val)).CB("\" ");
                }
                else if (type.Equals(XGZ.a))
                {
                    base.s.CB("\"").CB(Xqq.u(val)).CB("\"");
                }
                else if (type.Equals(XGZ.Y))
                {
                    base.s.CB(val);
                }
                else if (type.Equals(XGZ.r))
                {
                    base.s.CB(Xqq.j(val));
                }
                else if (type.Equals(XGZ.bet))
                {
                    base.s.CB(Xqq.w(val));
                }
            }
        }
        public static string J = "__metadata";
        public static string f = "uri";
        public static string M = "type";
    }

    /// <summary>
    /// Builds a service document: a &lt;service&gt; with one &lt;workspace&gt; and one
    /// &lt;collection&gt; for each row that carries a field whose local name is "title". Text goes
    /// into H and is written by Flush to l when that is set, and to context.bip otherwise. The
    /// header is written and flushed before the first collection, and every row is flushed as soon
    /// as it is added.
    /// </summary>
    internal class XqX : XGY, XGR
    {
        public void BC(XJY context)
        {
            if (!this.headerWritten)
            {
                this.WriteServiceHeader(context);
            }
            this.hP();
            this.Flush(context);
        }
        /// <summary>
        /// If the header has not been written yet, sets rss:title and rss:description on the
        /// settings from context.p() and writes the header. It then adds rsb:ecode and rsb:emessage
        /// elements and flushes. This method does not change the HTTP status.
        /// </summary>
        public void tO(XJY context, XeW error)
        {
            XeC fc = null;
            string errstr = "";
            errstr = errstr + error.u();
            if (!this.headerWritten)
            {
                if (context != null && fc == null)
                {
                    fc = context.p();
                }
                if (fc != null)
                {
                    fc.nJ("rss:title", "Error code: " + error.u());
                    fc.nJ("rss:description", "Error : " + error.u());
                }
                this.WriteServiceHeader(context);
                this.headerWritten = true;
            }
            this.H.CB("<rsb:ecode>" + XpH.f(error.A()) + "</rsb:ecode>");
            this.H.CB("<rsb:emessage>" + XpH.f(errstr) + "</rsb:emessage>");
            this.Flush(context);
        }
        /// <summary>
        /// Sets the Content-Type from hY and DataServiceVersion from hd followed by ";", giving
        /// "1.0;" here. Both are virtual so subclasses can change them.
        /// </summary>
        public void BV(XJY context)
        {
            if (context.b("") != null)
            {
                context.b("").nJ("Content-Type", this.hY());
                context.b("").nJ("DataServiceVersion", this.hd() + ";");
            }
        }

        public void td(XJY context, XeC row)
        {
            if (!this.headerWritten)
            {
                this.WriteServiceHeader(context);
            }
            bool found = false;
            string resource_name = "";
            string resource_modelpath = "";
            if (row != null)
            {
                // Scans the row's field names, splitting each at its first colon into a prefix and
                // a local name. The first name whose local part matches "title" by XFY.i has its
                // value read with the prefix put back. For example, "odata:title" gives prefix
                // "odata", and row.y("odata:title") becomes the collection name.
                XAZ ns = row.ns(null, false);
                for (var i = 0; i <= ns.c() - 1; i++)
                {
                    resource_name = (string)ns.D(i);
                    int k = resource_name.IndexOf(':');
                    if (k != -1)
                    {
                        resource_modelpath = XFY.E(resource_name, 0, k);
                        resource_name = XFY.A(resource_name, k + 1);
                    }
                    if (XFY.i(resource_name, "title"))
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    this.BM(row.y(resource_modelpath + ":" + resource_name));
                }
            }
            // Flushes after every row, so each collection is sent as soon as it is written.
            this.Flush(context);
        }

        /// <summary>
        /// Starts the service document with href as xml:base and opens the workspace. The workspace
        /// title is ct, or "Default" when ct is null.
        /// </summary>
        protected internal virtual void nt(string ct, string href)
        {
            this.H.CB("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            this.H.CB("<service xml:base=\"");
            if (ct == null)
            {
                ct = "Default";
            }
            this.H.CB(href);
            this.H.CB("\" ");
            this.H.CB("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            this.H.CB("xmlns:app=\"http://www.w3.org/2007/app\" ");
            this.H.CB("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            this.H.CB(XqX.Indent + "<workspace>\r\n");
            this.H.CB(XqX.Indent2 + "<atom:title>" + ct + "</atom:title>\r\n");
        }

        /// <summary>
        /// Both the collection href and its atom:title are the row's title passed through XpH.f.
        /// </summary>
        protected internal virtual void BM(string title)
        {
            this.H.CB(XqX.Indent2 + "<collection href=\"");
            this.H.CB(XpH.f(title));
            this.H.CB("\">\r\n");
            this.H.CB(XqX.Indent3 + "<atom:title>");
            this.H.CB(XpH.f(title));
            this.H.CB("</atom:title>\r\n");
            this.H.CB(XqX.Indent2 + "</collection>\r\n");
        }

        protected internal virtual void hP()
        {
            this.H.CB(XqX.Indent + "</workspace>\r\n</service>\r\n");
        }

        protected internal virtual string hY()
        {
            string contentType = "application/xml;charset=utf-8";
            return contentType;
        }

        protected internal virtual string hd()
        {
            string odataVersion = "1.0";
            return odataVersion;
        }

        /// <summary>
        /// H is replaced with a new XOW after each write, so nothing already sent is written twice.
        /// Failures are rethrown as an XeW that includes XTv.c's text.
        /// </summary>
        private void Flush(XJY context)
        {
            try
            {
                byte[] bytes = null;
                XqT os = this.l;
                bytes = XTK.NI(this.H.ToString());
                if ((os == null) && (context.bip != null))
                {
                    os = context.bip;
                }
                if (os != null)
                {
                    os.BF(bytes);
                    os.Bt();
                }
                this.H = new XOW();
            }
            catch (Exception ex)
            {
                throw new XeW("rsb:atom_repsonse", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + XTv.c(ex));
            }
        }
        private void WriteServiceHeader(XJY context)
        {
            // headerWritten is set first, so td, BC and tO do not write the header a second time.
            this.headerWritten = true;
            XeC fc = context.p();
            // title starts from the "title" setting and href from "rss:link". odata:title and
            // odata:link take precedence when present. When odata:link contains ".rsc", href
            // becomes XFY.E(href, 0, i + 4) followed by "/".
            string title = fc.y("title");
            string href = fc.y("rss:link");
            if (fc != null && fc.y("odata:title") != null)
            {
                title = fc.y("odata:title");
            }
            if (fc != null && fc.y("odata:link") != null)
            {
                href = fc.y("odata:link");
                if (href == null)
                {
                    href = "";
                }
                var i = href.IndexOf(".rsc");
                if (i > -1)
                {
                    href = XFY.E(href, 0, i + 4) + "/";
                }
            }
            this.nt(title, href);
            this.Flush(context);
        }
        private bool headerWritten = false;
        protected internal XOW H = new XOW();
        /// <summary>
        /// Optional output stream that Flush prefers over context.bip.
        /// </summary>
        public XqT l = null;
        public XqX()
        {
        }
        private static string Indent = "  ";
        private static string Indent2 = XqX.Indent + XqX.Indent;
        private static string Indent3 = XqX.Indent2 + XqX.Indent;
        private static string Indent4 = XqX.Indent3 + XqX.Indent;
        private static string Indent5 = XqX.Indent4 + XqX.Indent;
    }
}

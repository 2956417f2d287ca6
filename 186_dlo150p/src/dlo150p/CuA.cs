/*
 * Formats query results for data-service clients in three ways. Coy writes an Atom feed or a
 * single standalone entry, Cou overrides Coy's hooks to write JSON, and Cod writes an AtomPub
 * service document that lists collections. For Coy and Cou, jd reads the request settings (title,
 * link, key, selection, container) and builds the bts column map. Ri then starts the response with
 * the first record and writes one entry per record, and jl closes it. Text accumulates in C, and F
 * writes it out every 151 records and at the end. Errors routed to RW set the HTTP status and
 * produce the body through Rs.
 */
using System;
using System.Globalization;

namespace dlo150p
{
    /// <summary>
    /// Generic output writer supporting the pagination and output logic common 
    /// to all output formats.
    /// </summary>
    internal class Coy : CoJ, Coa
    {        
        /// <summary>
        /// Date format for DateTime properties.
        /// </summary>
        public static String n = "yyyy-MM-ddTHH:mm:ss";
        
        /// <summary>
        /// Property type strings in ATOM.
        /// </summary>
        public static String b = "Edm.String";
        public static String m = "Edm.DateTime";
        public static String a = "Edm.Int32";
        public static String btk = "Edm.Boolean";
        public static String btl = "Edm.Double";
        public static String t = "Edm.Decimal";

        /// <summary>
        /// Start the HTTP response.
        /// </summary>
        private void StartResponse(ChJ context, Cat record)
        {
            // responseStarted is set before Ry runs, so a failure inside Ry does not lead the next
            // Ri or jl to write a header again. A CodedException from Ry is answered through RW.
            this.responseStarted = true;
            try
            {
               this.Ry(context, record);
            }
            catch (CodedException error)
            {
                this.RW(context, error);
            }
        }
        
        /// <summary>
        /// Write the evaluated key to the response - normalized as a string
        /// to support evaluation of a quoted key in a filter expression.
        /// </summary>
        protected internal void I(Cat record)
        {
            // U is rebuilt for every record as "(key)", and the key text L is also kept for the
            // entry title.
            this.U.Y(0);
            this.U.Mj("(");
            // When no key column is configured, or the key value is empty per Cff.r, the running
            // count btv serves as the key. The first entry from RC therefore gets "(1)".
            if (this.keyField == null || Cff.r(record.m(this.keyField)))
            {
                this.L = "" + this.btv;
            }
            else
            {
                this.L = Cff.Y(record.m(this.keyField));
            }
            
            // The key type is looked up by lower-cased name because jd stores bts keys
            // lower-cased. Example: value 42 of type int gives "(42)", and value abc of type
            // string gives "('abc')".
            String type = this.keyField != null ? this.J(this.keyField.ToLower()) : "";
            if (type.ToLower().Equals("string"))
            {
                this.U.Mj("'" + Cff.Y(this.L) + "'");
            }
            else
            {
                this.U.Mj(this.L);
            }
    
            this.U.Mj(")");
        }

        /// <summary>
        /// Terminiate the entry or feed.
        /// </summary>
        public void jl(ChJ context)
        {
            // In feed mode with no records, the feed header is still written so that jV closes a
            // feed that has one. Single-entry mode starts nothing here.
            if (!this.responseStarted && !this.formatAsEntry)
            {
                this.StartResponse(context, null);
            }
            this.jV(context);
        }
        
        /// <summary>
        /// Set the current exception into the HTTP response and also reset
        /// the HTTP status code.
        /// </summary>
        public void RW(ChJ context, CodedException error)
        {
            
            CJB httpContext = Cmv.I();
            if (httpContext != null)
            {
                try
                {
                    // set the HTTP status code to the appropriate error code
                    // unless it was already set by a script
                    if (httpContext.D().u() < 400)
                    {
                        if (this.keyQueryFailed)
                        {
                            // ID-based query error - intentionally send a server error code so
                            // that ODATA chokes on the response.
                            httpContext.D().J(500);
                        }
                        else
                        {
                            httpContext.D().J(400);
                        }
                    }
                }
                catch (Exception)
                {
                    // NOOP
                }
            }
            // The body comes from the overridable Rs, so each format supplies its own error
            // markup.
            this.Rs(context, error);
        }
        
        /// <summary>
        /// Initialize the HTTP response.
        /// </summary>
        public virtual void jd(ChJ context)
        {
            // check if we should skip the feed decoration
            if (Cff.e("FormatAsEntry", context.bxw))
            {
                // Once set, formatAsEntry makes RC cache a single entry instead of appending to a
                // feed. It also makes Ri and jl skip the feed header.
                this.formatAsEntry = true;
            }
            // A request already held in R is kept; context.Q() is consulted only while R is null.
            if (this.R == null)
            {
                this.R = context.Q();
            }

            this.requestMethod = R.m("");
            
            // Get the OP
            if(context.bxw.I.K() > 0)
            {
                // The first call in context.bxw.I supplies the output description. The _opname
                // lookup in context.bxw.k is used only when that collection is empty.
                Caf call = (Caf)context.bxw.I.B();
                if(call != null)
                {
                    this.output = call.D();
                }
            }
            else
            {
                string opName = R.OR("_opname", false);
                if(opName != null)
                {
                    this.output = (Chf)context.bxw.k.D(opName);
                }
            }
            
            if (this.R != null && this.R.m("odata:title") != null)
            {
                this.y = R.m("odata:title");
                this.g = R.m("odata:link");
                if(this.g == null)
                {
                    this.g = "";
                }
                // The link is cut just after ".rsc" and given a trailing slash, so ids and
                // Location headers built from g + y start at the service root. Example:
                // "svc.rsc/Orders" becomes "svc.rsc/". A link without ".rsc" is kept as it is.
                int index = this.g.IndexOf(".rsc");
                if(index > -1)
                {
                    this.g = Cuo.t(this.g, 0, index + 4) + "/";
                }
            }
            
            // NOTE: this logic assumes that since we use xmlns:* in key places the 
            // child nodes do not need the declarations.
            if (this.formatAsEntry && this.entryNamespaces != null)
            {
                // Built only for single-entry output, this text is inserted into the <entry> start
                // tag by BuildEntry, with xml:base carrying the escaped link g.
                this.entryNamespaces.Mj(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
                this.entryNamespaces.Mj("").Mj("http://www.w3.org/2005/Atom").Mj("\""); 
                this.entryNamespaces.Mj("").Mj("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata").Mj("\""); 
                this.entryNamespaces.Mj("").Mj("http://ns.vendor.example/ops/v2/").Mj("\"");
                this.entryNamespaces.Mj(" xml:base=\"").Mj(Cff.Y(this.g)).Mj("\"");
            }
            
            // check for a property selection
            String columns = R.OR("odata:select", true);
            if (!Cff.r(columns))
            {
                // Selected names are keyed lower-cased in btq, with the original spelling as the
                // value, so BuildEntry can test them against the lower-cased bts keys.
                String[] properties = Cru.Rh(columns, true);
                for (int i = 0; i < properties.Length; i++)
                {
                    this.btq.r(properties[i].ToLower(), properties[i]);
                }
            }

            // create a map of columns to AltName values. this will be used to look up a column
            // alt name when writing properties.
            if(this.output != null)
            {
                // Each column in output.C is keyed by its lower-cased alternate name. The dE holds
                // that name in its original case plus the type from col.l. When Cru.qn(col.s)
                // holds, col.U is used as the name instead.
                for (int i = 0; i < this.output.C.t(); i++)
                {
                    CfP col = (CfP)this.output.C.e(i);
                    String altName = col.s;
                    if(Cru.qn(altName))
                    {
                        altName = col.U;
                    }
                    String nm = col.l;
                    this.bts.r(altName.ToLower(), new Coy.dE(altName, nm));
                }
            }
            // check for a fully-qualified key field name
            this.keyField = R.m("odata:key");
            // Only the part after the first colon is kept, so "tbl:id" becomes "id". That name is
            // then read directly from each record.
            if (this.keyField != null && this.keyField.IndexOf(':') > -1)
            {
                this.keyField = Cuo.c(this.keyField, this.keyField.IndexOf(':') + 1);
            }
            
            // check for a container
            this.container = R.m("odata:container");
        }

        /// <summary>
        /// Write an entry to the feed. If we're creating individual entries this logic will
        /// intialize the entry and write it. If we're creating a feed this logic will
        /// write a record to the feed.
        /// </summary>
        public void Ri(ChJ context, Cat record)
        {
            // start the feed before the first entry
            if (!this.responseStarted && !this.formatAsEntry)
            {
                this.StartResponse(context, record);
            }
            // write the node
            this.RC(context, record);
        }

        /// <summary>
        /// Get the XML type for the specified type.
        /// </summary>
        protected internal String Q(String field)
        {
            // Type names are compared case-insensitively, and a null name maps to Edm.String. A
            // field absent from bts yields "" from J and so "" here, as do unrecognized names such
            // as "float". Callers treat "" as untyped.
            String typeName = this.J(field);
            return typeName == null || typeName.ToLower().Equals("string") ? Coy.b
                : typeName.ToLower().Equals("datetime") || typeName.ToLower().Equals("date") ? Coy.m
                    : typeName.ToLower().Equals("int") || typeName.ToLower().Equals("integer") ? Coy.a
                        : typeName.ToLower().Equals("bool") || typeName.ToLower().Equals("boolean") ? Coy.btk
                            : typeName.ToLower().Equals("double") ? Coy.btl
                                : typeName.ToLower().Equals("decimal") ? Coy.t : "";
        }

        /// <summary>
        /// Write the buffered ATOM document to the response.
        /// </summary>
        protected internal void F(ChJ context)
        {
            try
            {
                byte[] buf = null;
                // The cached writer K takes precedence, with context.R as the fallback. With
                // neither, nothing is written, but the buffer is still reset.
                Col writer = this.K;
                buf = CxS.t(this.C.ToString());
                if (writer == null && context.R != null)
                {
                    writer = context.R;
                }

                if (writer != null)
                {
                    writer.jE(buf);
                    writer.bN();
                }
                this.C.Y(0);   
            }
            catch (Exception e)
            {
                throw new CodedException("rsb:ds_response", "Unable to write an ATOM feed to the response stream." +
                    "The write failed because of the following error." +
                    CxP.p(e));
            }
        }
                
        /// <summary>
        /// Try to set the Location header to the resource URL for the new 
        /// resource.
        /// </summary>
        protected internal void c(ChJ context, String key)
        {
            // Only a POST request gets a Location header, which Cuo.S decides against the stored
            // method. Example: g "svc.rsc/", y "Orders" and key "(5)" give "svc.rsc/Orders(5)",
            // and the _response status code becomes 201.
            if (this.requestMethod != null && Cuo.S(this.requestMethod, "post"))
            {
                if (context.K("") != null)
                {
                    context.K("").Ob("Location", this.g + this.y + key);
                    context.K("_response").Ob("statuscode", "201");
                }
            }
        }

        /// <summary>
        /// Write an error response.
        /// </summary>
        protected internal virtual void Rs(ChJ context, CodedException error)
        {
            try
            {                
                // Any exception while building or writing the error body is caught and discarded,
                // so Rs never throws.
                context.K("").Ob("Content-Type", "application/xml;charset=utf-8");

                this.C.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");    
                this.C.Mj("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.C.Mj("<code>" + Cff.Y(error.B()) + "</code>\r\n");
                this.C.Mj("<message>" + Cff.Y(error.m()) + "</message>\r\n");
                this.C.Mj("</error>");
                
                this.F(context);
                // Switching to entry mode after the error is sent stops later Ri and jl calls from
                // starting or closing a feed around the error document. jV then writes only a
                // cached entry, if one exists.
                this.formatAsEntry = true;
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Write the HTTP response.
        /// </summary>
        protected internal virtual void Ry(ChJ context, Cat record)
        {
            this.C.Mj("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            this.C.Mj("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            this.C.Mj("xml:base=\"" + Cff.Y(this.g) + "\" ");
            this.C.Mj("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" ");
            this.C.Mj("xmlns:info=\"http://ns.vendor.example/ops/v2/\" ");
            this.C.Mj("xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
            this.C.Mj(">\r\n");
            this.C.Mj(Coy.Indent + "<title type=\"text\">");
            this.C.Mj(Cff.Y(this.y));
            this.C.Mj("</title>\r\n");
            this.C.Mj(Coy.Indent + "<id>" + Cff.Y(this.g) + Cff.Y(this.y) + "/</id>\r\n");
            this.C.Mj(Coy.Indent + "<updated>");
            
            // When the request has no atom:updated value, Cff.o() supplies the text. Otherwise the
            // request value is escaped and written.
            if (this.R.OR("atom:updated", true) == null)
            {
                this.C.Mj(Cff.o());
            }
            else
            {
                this.C.Mj(Cff.Y(this.R.OR("atom:updated", true)));
            }
                       
            this.C.Mj("</updated>\r\n");
            if (this.output != null)
            {
                // The output description adds its own markup through I().
                this.C.Mj(this.output.I());
            }

            this.C.Mj(Coy.Indent + "<link rel=\"self\" title=\"" + Cff.Y(this.y) + "\" href=\"" + 
                Cff.Y(this.y) + "\" />\r\n");

            // check for a count - can optionally be included
            // in the response in the event we omit for perf reasons
            // within the request query and rely on the provider
            // to give us the count.
            String count = this.R.OR("odata:count", true);
            if (!Cff.r(count))
            {
                this.C.Mj(Coy.Indent + "<m:count>" + Cff.Y(count) + "</m:count>");   
            }
        }
        
        /// <summary>
        /// Write an individual <entry> to the HTTP response.
        /// </summary>
        protected internal virtual void RC(ChJ context, Cat record)
        {
            // btv counts every entry, including one that triggers the multiple-entries error, and
            // supplies the fallback key in I.
            this.btv++;
            if (this.formatAsEntry)
            {
                if(this.entryWritten)
                {
                    // ID-based query - we should have only one record.
                    this.keyQueryFailed = true;
                    // keyQueryFailed makes RW answer with status 500 instead of 400.
                    throw new CodedException("rsb:dataservices", "Multiple entries found for key-based query.");
                }
                else
                {
                    // The single entry is held in cachedEntry with its own XML declaration and is
                    // written only by jV. This way an error on a second record can still replace
                    // the whole response.
                    this.cachedEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
                    this.cachedEntry += this.BuildEntry(context, record);
                    this.entryWritten = true;
                }
            }
            else
            {
                this.C.Mj(this.BuildEntry(context, record));
                this.btt++;
                // btt reaches 151 on the 151st entry since the last flush, which sends the buffer
                // and resets the count.
                if(this.btt > 150)
                {
                    this.F(context);
                    this.btt = 0;
                }
            }
        }
        
        /// <summary>
        /// Create the individual entry markup and return it as a
        /// String.
        /// </summary>
        private String BuildEntry(ChJ context, Cat record)
        {
            // entryBuffer is shared across calls, so it is emptied first, and the returned string
            // holds only this record's markup.
            this.entryBuffer.Y(0);
            this.I(record);
            if (this.formatAsEntry)
            {
                this.entryBuffer.Mj("<entry" + this.entryNamespaces.ToString() + ">\n");
                // In single-entry mode the key predicate is also passed to c as the Location
                // suffix; c acts only for POST requests.
                this.c(context, this.U.ToString());
            }
            else
            {
                this.entryBuffer.Mj("<entry>\n");
            }
            this.entryBuffer.Mj("<title>").Mj(this.L).Mj("</title>");
            this.entryBuffer.Mj("<id>").Mj(Cff.Y(this.g) + Cff.Y(this.y) + this.U.ToString()).Mj(
                "</id>");
            // type is similar to namespaces in XML - assign it by default to the table
            if (this.container != null && this.container.Length > 0)
            {
                this.entryBuffer.Mj("<category term=\"Internal" + Cff.Y(this.container) + "Schema." + 
                    Cff.Y(this.y) + "\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />");
            }
            // An edit link needs a configured key column whose value Cru.qn does not flag. The
            // counter fallback alone never produces one.
            if (this.keyField != null && !Cru.qn(record.m(this.keyField)))
            {
                this.entryBuffer.Mj("<link rel=\"edit\" title=\"").Mj(Cff.Y(this.y)).Mj("\" href=\"").Mj(
                Cff.Y(this.y)).Mj(this.U.ToString()).Mj("\"/>");
            }
            this.entryBuffer.Mj("<content type=\"application/xml\">\n").Mj("\t\t<m:properties>\n");
            
            ListEnumerator e = this.bts.A();
            while (e.jW())
            {
                String field = (String)e.ji();
                // A field is skipped only when a selection exists and does not contain it, so
                // without odata:select every mapped column is written. Both sets use lower-cased
                // names.
                if (!(this.btq.u() > 0 && !this.btq.ContainsKey(field)))
                {
                    // The record is read by the lower-cased alternate name, while the element name
                    // comes from o in its original spelling.
                    String value = record.m(field);
                    String edmType = this.Q(field);
                    field = this.o(field);
                    this.entryBuffer.Mj("<d:").Mj(field);
                    // Untyped fields get neither m:type nor m:null. A null value still becomes a
                    // self-closing element.
                    if (!Cff.r(edmType))
                    {
                        this.entryBuffer.Mj(" m:type=\"").Mj(edmType).Mj("\"");
                        if (value == null)
                        {
                            this.entryBuffer.Mj(" m:null=\"true\"");
                        }
                        else if (edmType.Equals(Coy.m))
                        {
                            // DateTime values are parsed with the invariant culture and rewritten
                            // with pattern n, so the text does not follow server locale settings.
                            Cro ds = Cro.t(value, false, System.Globalization.CultureInfo.InvariantCulture);
                            value = ds.Y(Coy.n);
                        }
                        else if (edmType.Equals(Coy.btk))
                        {
                            // Boolean values are written as the literal "true" or "false", chosen
                            // by Cru.m(value, false).
                            value = Cru.m(value, false) ? "true" : "false";
                        }
                    }

                    if (value == null)
                    {
                        entryBuffer.Mj("/>");
                    }
                    else
                    {
                        entryBuffer.Mj(">").Mj(Cff.Y(value)).Mj("</d:").Mj(field).Mj(">");
                    }
                }
            }

            entryBuffer.Mj("\t\t</m:properties>\n");
            entryBuffer.Mj("</content>\n");
            entryBuffer.Mj("</entry>");
            String entry = entryBuffer.ToString();
            return entry;
        }
        
        /// <summary>
        /// Terminate the HTTP response.
        /// </summary>
        protected internal virtual void jV(ChJ context)
        {
            // In feed mode the optional next link goes before the closing tag. odata:nexturl is
            // read from context.Q() rather than from the cached R.
            if (!this.formatAsEntry)
            {
                String key = context.Q().m("odata:nexturl");
                if (key != null)
                {
                    this.C.Mj("<link rel=\"next\" href=\"").Mj(Cff.Y(key)).Mj(
                        "\" />\r\n");
                }
                this.C.Mj("</feed>\r\n");
                this.F(context);
            }
            else
            {
                // In single-entry mode nothing is sent when no record arrived.
                if (this.entryWritten)
                {
                    this.C.Mj(this.cachedEntry);
                    this.F(context);
                }
            }
        }
        
        /// <summary>
        /// Get the ATOM name for a field.
        /// </summary>
        protected internal String o(String field)
        {
            // The lookup expects a lower-cased key, as stored in jd. An empty or unknown field
            // returns "" rather than null.
            return !Cff.r(field) && this.bts.ContainsKey(field) ? 
                ((dE)this.bts.D(field)).h : "";
        }

        /// <summary>
        /// Get the type for a column.
        /// </summary>
        protected internal String J(String field)
        {
            return !Cff.r(field) && this.bts.ContainsKey(field) ? 
                ((dE)this.bts.D(field)).A : "";
        }

        /// <summary>
        /// HTTP response buffer.
        /// </summary>
        protected internal Cue C = new Cue();
        
        /// <summary>
        /// Has an HTTP response has been started?
        /// </summary>
        private bool responseStarted = false;
        private bool entryWritten = false;
        /// <summary>
        /// Set in RC when a single-entry request yields a second record, and read by RW to choose
        /// status 500.
        /// </summary>
        private bool keyQueryFailed = false;
        
        /// <summary>
        /// Cached output response writer.
        /// </summary>
        public Col K = null;
        
        /// <summary>
        /// Request information.
        /// </summary>
        protected internal Cat R = null;

        /// <summary>
        /// Cached single-entry markup.
        /// </summary>
        private String cachedEntry = "";

        /// <summary>
        /// Cached base URL and resource name of the first-requested resource.
        /// </summary>
        protected internal String g = "";
        /// <summary>
        /// g holds the link trimmed after ".rsc" and y holds the odata:title value. Ids are built
        /// as g + y + key predicate.
        /// </summary>
        protected internal String y = "";
        
        /// <summary>
        /// Should this response be formatted as a single Entry instead of
        /// a feed?
        /// </summary>
        private bool formatAsEntry = false;
        
        /// <summary>
        /// Output data structure.
        /// </summary>
        private Chf output = null;
        
        /// <summary>
        /// HTTP request method.
        /// </summary>
        private String requestMethod = null;
       
        /// <summary>
        /// Selected properties.
        /// </summary>
        protected internal CyB btq = new CyB();
        
        /// <summary>
        /// Buffer for the entry being built.
        /// </summary>
        private Cue entryBuffer = new Cue();
        
        /// <summary>
        /// Namespace declarations for a standalone entry.
        /// </summary>
        private Cue entryNamespaces = new Cue();
        
        /// <summary>
        /// Key predicate of the current entry.
        /// </summary>
        protected internal Cue U = new Cue();
        
        /// <summary>
        /// Object to hold the evaluated key.
        /// </summary>
        internal String L = "";
        
        /// <summary>
        /// Property info.
        /// </summary>
        protected internal CyB bts = new CyB();
        
        /// <summary>
        /// Pairs a column's display name h with its type name A, stored in bts under the
        /// lower-cased alternate name.
        /// </summary>
        protected internal sealed class dE
        {
            public String h;
            public String A;
            public dE(String name, String type)
            {
                this.h = name;
                this.A = type;
            }
        }
        
        /// <summary>
        /// Column read from each record to build the key; jd removes any prefix before ':'.
        /// </summary>
        private String keyField = null;

        /// <summary>
        /// Number of records written to the feed.
        /// </summary>
        protected internal int btt = 0;
        
        private String container = "";

        /// <summary>
        /// Running count of entries used as the fallback key. Unlike btt it is never reset.
        /// </summary>
        protected internal int btv = 0;
        
        private static String Indent = "  ";
    }

    /// <summary>
    /// Output writer supporting the JSON (Javascript object notation) format of
    /// Microsoft ADO.NET Data Services.
    /// </summary>
    internal sealed class Cou : Coy
    {
        private string version;
        private int entryCount;
        private string typeName = null;
        private string entryUri = null;

        /// <summary>
        /// version is set to "2.0" here, which selects the d/results layout with __next and __count
        /// in Ry and jV.
        /// </summary>
        public Cou()
        {
            entryCount = 0;
            this.version = "2.0";
        }
        
        public override void jd(ChJ context)
        {
            context.bxw.c = null;
            
            base.jd(context);
            
            String namespaceName = this.R.m("odata:container");
            String cls = this.R.m("odata:title");
            // Example: container "Sales" and title "Orders" give "InternalSalesSchema.Orders".
            // entryUri (g + y) prefixes every entry's uri.
            this.typeName = "Internal" + namespaceName + "Schema." + cls;
            this.entryUri = this.g + this.y;
        }
        
        protected internal override void Rs(ChJ context, CodedException error)
        {
            // The JSON error object is only appended to C and goes out when F next runs. RW has
            // already set the status before this is called.
            String code = CoG.D(error.B());
            String mess = CoG.D(error.m());
           
            base.C.Mj("{\r\n");
            base.C.Mj("\"error\": {\r\n");
            // Code, language and message are passed as Edm.String, so WriteProperty quotes and
            // escapes each of them.
            this.WriteProperty("code", Coy.b, code);
            this.WriteSeparator();
            base.C.Mj("\"message\": {\r\n");
            this.WriteProperty("lang", Coy.b, "en-US");
            this.WriteSeparator();
            this.WriteProperty("value", Coy.b, mess);
            base.C.Mj("\r\n}");
            base.C.Mj("\r\n}");
            base.C.Mj("\r\n}");
        }

        protected internal override void Ry(ChJ context, Cat record)
        {
            // A JSONP callback wraps the whole document. jV reads the same value again and appends
            // the matching ");".
            String callback = this.GetCallback();
            if (!Cff.r(callback))
            {
                base.C.Mj(callback).Mj("(");
            }
            if (this.version.Equals("1.0"))
            {
                base.C.Mj("{\r\n");
                base.C.Mj("\"d\" : ");
            }
            else
            {
                base.C.Mj("{\r\n");
                base.C.Mj("\"d\" : {\r\n");
                base.C.Mj("\"results\": ");
            }
            
            base.C.Mj("[");
        }

        protected internal override void RC(ChJ context, Cat record)
        {
            this.btv++;
            this.I(record);
            this.c(context, U.ToString());
            // entryCount decides whether a comma precedes the object in the results array. It is
            // incremented only after the entry is complete.
            if (this.entryCount > 0)
            {
                base.C.Mj(", ");
            }
            base.C.Mj("\r\n{");
            // __metadata is always written first, which is why every following property can be
            // preceded by a separator.
            this.WriteMetadata(this.entryUri, this.typeName);
            ListEnumerator e = this.bts.A();
            while (e.jW())
            {
                String field = (String)e.ji();
                if (!(this.btq.u() > 0 && !this.btq.ContainsKey(field)))
                {
                    String edmType = this.Q(field);
                    // Columns whose type maps to no Edm name are left out entirely, whereas
                    // BuildEntry writes them untyped.
                    if (edmType.Length > 0)
                    {
                        String value = record.m(field);
                        this.WriteSeparator();
                        field = this.o(field);
                        this.WriteProperty(field, edmType, value);
                    }
                }
            }
            base.C.Mj("\r\n}");
            this.btt++;
            // Flushes on the 151st entry since the last flush and resets the count.
            if(this.btt > 150)
            {
                this.F(context);
                this.btt = 0;
            }
            this.entryCount++;
        }

        protected internal override void jV(ChJ context)
        {
            // Closes the results array, then adds __next and __count as siblings of results inside
            // d before closing d and the outer object. The count is written as a JSON string, for
            // example "__count": "42".
            base.C.Mj("\r\n]");
            if (this.version.Equals("1.0"))
            {
                base.C.Mj("}");
            }
            else
            {
                String key = context.Q().m("odata:nexturl");
                if (key != null)
                {
                    base.C.Mj(", \"__next\": \"" + CoG.D(key) + "\"\r\n");    
                }
                String count = this.R.OR("odata:count", true);
                if (!Cff.r(count))
                {
                    base.C.Mj(", \"__count\": \"" + CoG.D(count) + "\"\r\n");    
                }
                else
                {
                    base.C.Mj("\r\n");
                }
                base.C.Mj("}\r\n");
                base.C.Mj("}");
            }

            String callback = this.GetCallback();
            if (!Cff.r(callback))
            {
                base.C.Mj(");");
            }

            this.F(context);
        }

        private String GetCallback()
        {
            // An empty callback is returned unchanged. Otherwise any character other than a
            // letter, digit, '_', '$' or '.' rejects it with null, so "app.cb_1" passes and
            // "cb();" does not.
            String callback = this.R.OR("odata:callback", true);
            if (Cff.r(callback))
            {
                return callback;
            }
            foreach (char ch in callback)
            {
                if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '$' && ch != '.')
                {
                    return null;
                }
            }
            return callback;
        }

        private void WriteMetadata(String uri, String type)
        {
            // Produces a __metadata object holding "uri" (the escaped uri plus the key predicate
            // U) and "type". A part whose argument is null is skipped, and so is the separator
            // when uri is absent.
            base.C.Mj("\r\n\"").Mj(Cou.H).Mj("\": {\r\n");
            if (uri != null)
            {
                base.C.Mj("\"").Mj(Cou.W).Mj("\": \"").Mj(
                    CoG.D(uri)).Mj(this.U.ToString()).Mj("\"");
            }
            if (type != null)
            {
                if (uri != null)
                {
                    this.WriteSeparator();
                }
                base.C.Mj("\"").Mj(Cou.A).Mj("\": \"").Mj(CoG.D(type)).Mj(
                                "\"\r\n");
            }
            base.C.Mj("}");
        }

        private void WriteSeparator()
        {
            base.C.Mj(", ");
        }

        private void WriteProperty(String name, String type, String value)
        {
            // Nothing is written when name or type is null, and a null value becomes the literal
            // null. Strings and doubles are quoted and escaped with a trailing space, and DateTime
            // goes through CoG.A inside quotes. Int32 is written raw, Boolean goes through CoG.w,
            // and Decimal goes through CoG.D without quotes. Every non-empty result of Q falls
            // into one of these branches.
            if (name != null && type != null)
            {
                base.C.Mj("\"").Mj(name).Mj("\": ");
                if (value == null)
                {
                    base.C.Mj("null");
                }
                else if (type.Equals(Coy.b) || type.Equals(Coy.btl))
                {
                    base.C.Mj("\"").Mj(
                        CoG.D(value)).Mj("\" ");
                }
                else if (type.Equals(Coy.m))
                {
                    base.C.Mj("\"").Mj(
                        CoG.A(value)).Mj("\"");
                }
                else if (type.Equals(Coy.a))
                {
                    base.C.Mj(value);
                }
                else if (type.Equals(Coy.btk))
                {
                    base.C.Mj(CoG.w(value));
                }
                else if (type.Equals(Coy.t))
                {
                    base.C.Mj(CoG.D(value));
                }
            }
        }
        
        public static string H = "__metadata";
        public static string W = "uri";
        public static string A = "type";
    }

    /// <summary>
    /// Output writer supporting the older RSS/AtomPub (search collection) output format of
    /// Microsoft ADO.NET Data Services.
    /// </summary>
    internal class Cod : CoJ, Coa
    {
        
        /// <summary>
        /// Has the HTTP response been started?
        /// </summary>
        private bool started = false;
        /// <summary>
        /// Buffer for the service document. Flush replaces it with a new Cue after each write.
        /// </summary>
        protected internal Cue j = new Cue();
        
        /// <summary>
        /// Cached output response writer.
        /// </summary>
        public Col M = null;
        
        private static String Indent = "  ";
        private static String Indent2 = Indent + Indent;
        private static String Indent3 = Indent2 + Indent;
        
        /// <summary>
        /// Close the response.
        /// </summary>
        public void jl(ChJ context)
        {
            // With no records the header is still written, so the closing tags from bC have
            // matching service and workspace start tags.
            if (!this.started)
            {
                this.WriteHeader(context);
            }
            this.bC();
            this.Flush(context);
        }

        /// <summary>
        /// Write the error information to the response.
        /// </summary>
        public void RW(ChJ context, CodedException error)
        {
            Cat request = null;
            String message = "";
            message += error.m();
            if (!this.started)
            {
                if (context != null && request == null)
                {
                    request = context.Q();
                }

                // Before the header exists, the error text is stored on the request as rss:title
                // and rss:description.
                if (request != null)
                {
                    request.Ob("rss:title", "Error code: " + error.m());
                    request.Ob("rss:description", "Error : " + error.m());
                }
                this.WriteHeader(context);
                this.started = true;
            }
            // The error code and message are appended after the header as rsb:ecode and
            // rsb:emessage and sent at once.
            this.j.Mj("<rsb:ecode>" + Cff.Y(error.B()) + "</rsb:ecode>");
            this.j.Mj("<rsb:emessage>" + Cff.Y(message) + "</rsb:emessage>");
            this.Flush(context);
        }
        
        /// <summary>
        /// Initialize the HTTP response.
        /// </summary>
        public void jd(ChJ context)
        {
            if (context.K("") != null)
            {
                // Content type and version come from the virtual bP and ba. These give
                // "application/xml;charset=utf-8" and "1.0;" unless a subclass overrides them.
                context.K("").Ob("Content-Type", this.bP());
                context.K("").Ob("DataServiceVersion", this.ba() + ";");
            }
        }

        /// <summary>
        /// Write an entry to the feed.
        /// </summary>
        /// <param name="record">Entry to write</param>
        public void Ri(ChJ context, Cat record)
        {
            if (!this.started)
            {
                this.WriteHeader(context);
            }
            bool found = false;
            String key = "";
            string prefix = "";

            if (record != null)
            {
                // Each record contributes at most one collection, taken from the first key whose
                // part after ':' matches "title" per Cuo.S. Example: "rss:title" splits into
                // prefix "rss" and "title", and the value is read back under "rss:title".
                ObjectList keys = record.OO(null, false);
                for (int i = 0; i < keys.t(); i++)
                {
                    key = (string)keys.u(i);
                    int colon = key.IndexOf(':');
                    if (colon > -1)
                    {
                        prefix = Cuo.t(key, 0, colon);
                        key = Cuo.c(key, colon + 1);
                    }
                    if (Cuo.S(key, "title"))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    this.jR(record.m(prefix + ":" + key));
                }
            }
            
            // Every record is flushed at once instead of in 151-record chunks.
            this.Flush(context);
        }
        
        // Write feed boilerplate.
        protected internal virtual void RP(String title, String url)
        {
            this.j.Mj("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            this.j.Mj("<service xml:base=\"");
            // A missing title becomes "Default", and the url is escaped before going into
            // xml:base.
            if (title == null)
            {
                title = "Default";
            }
            this.j.Mj(url == null ? url : Cff.Y(url));
            this.j.Mj("\" ");
            this.j.Mj("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            this.j.Mj("xmlns:app=\"http://www.w3.org/2007/app\" ");
            this.j.Mj("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            this.j.Mj(Indent + "<workspace>\r\n");
            this.j.Mj(Indent2 + "<atom:title>" + Cff.Y(title) + "</atom:title>\r\n");
        }
        
        // Write individual collection boilerplate.
        protected internal virtual void jR(String key)
        {
            // The collection's href and its title both carry the record's escaped title value.
            this.j.Mj(Indent2 + "<collection href=\"");
            this.j.Mj(Cff.Y(key));
            this.j.Mj("\">\r\n");
            this.j.Mj(Indent3 + "<atom:title>");
            this.j.Mj(Cff.Y(key));
            this.j.Mj("</atom:title>\r\n");
            this.j.Mj(Indent2 + "</collection>\r\n");
        }

        // Close the service document.
        protected internal virtual void bC()
        {
            this.j.Mj(Indent + "</workspace>\r\n</service>\r\n");
        }

        // Get the HTTP response content type.
        protected internal virtual String bP()
        {
            String title = "application/xml;charset=utf-8";
            return title;
        }

        // Get the HTTP response version.
        protected internal virtual String ba()
        {
            String title = "1.0";
            return title;
        }
        
        /// <summary>
        /// Write the buffered RSS document to the response.
        /// </summary>
        private void Flush(ChJ context)
        {
            try
            {
                byte[] buf = null;
                Col writer = this.M;
                buf = CxS.t(this.j.ToString());
                if (writer == null && context.R != null)
                {
                    writer = context.R;
                }

                if (writer != null)
                {
                    writer.jE(buf);
                    writer.bN();
                }
                // A fresh Cue replaces the buffer after each write, so the next flush sends only
                // new text.
                this.j = new Cue();
            }
            catch (Exception e)
            {
                throw new CodedException("rsb:atom_repsonse", "Unable to write an ATOM feed to the response stream." +
                    "The write failed because of the following error." +
                    CxP.p(e));
            }
        }
        
        /// <summary>
        /// Write the service document header.
        /// </summary>
        private void WriteHeader(ChJ context)
        {
            // started is set first so that Ri and jl write the header only once. title and link
            // default to the request's title and rss:link values, and odata:title and odata:link
            // replace them when present. The link is cut after ".rsc" and given a trailing slash,
            // so "svc.rsc/Orders" becomes "svc.rsc/".
            this.started = true;
            Cat request = context.Q();
            String title = request.m("title");
            String link = request.m("rss:link");
            if (request != null && request.m("odata:title") != null)
            {
                title = request.m("odata:title");
            }
            if (request != null && request.m("odata:link") != null)
            {
                link = request.m("odata:link");
                if(link == null)
                {
                    link = "";
                }
                int index = link.IndexOf(".rsc");
                if(index > -1)
                {
                    link = Cuo.t(link, 0, index + 4) + "/";
                }
            }
            this.RP(title, link);
            this.Flush(context);
        }
    }
}

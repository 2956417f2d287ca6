/*
 * Base for response writers that build output text in the shared uuI buffer fxm and send it to a
 * stream with FZ. FC must run first: it resolves the version fxl through G and sets the response
 * headers. It also reads the title and container from settings and finds the operation fxo, either
 * from a pending batch or from the _opname setting. Subclasses write rows in mV and finish in FF.
 * On failure, UU sets an error status and UV writes an error body, as JSON when CC() is true and
 * as XML otherwise. The static D and the A/R helpers format dates and single JSON name/value pairs
 * according to fxl.
 */
namespace sx220t
{
    using System;

    internal abstract class Nom : NoB, axt
    {
        public NgK fxk = null;
        /// <summary>
        /// fxl is the working version number. It starts at h (4) and is compared throughout with
        /// the constants e, U, w and h, which hold 1 to 4.
        /// </summary>
        protected internal double fxl = h;
        /// <summary>
        /// o is the version text that G derives from fxl, such as "4.0", and FC sends it in a
        /// version header.
        /// </summary>
        protected internal string o = "";
        protected internal uuI fxm = new uuI();
        protected internal bool fxn = false;
        protected internal bool E = false;
        protected internal string V = "MelmeTroDB";
        protected internal string g = "";
        protected internal utE fxo = null;
        /// <summary>
        /// This format is replaced in FC when the odata:datetimeformat setting is non-empty. It is
        /// sent as X-DateTime-Format and is handed to D through S().
        /// </summary>
        private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.ffffzzz";
        public static double e = 1d;
        public static double U = 2d;
        public static double w = 3d;
        public static double h = 4d;
        protected internal static string P = "Edm.String";
        protected internal static string y = "Edm.DateTime";
        protected internal static string W = "Edm.Int32";
        protected internal static string M = "Edm.Boolean";
        protected internal static string fxe = "Edm.Double";
        protected internal static string X = "Edm.Decimal";
        protected internal static string j = "Edm.Binary";
        protected internal static string Q = "Edm.Guid";
        protected internal static string d = "String";
        protected internal static string H = "DateTimeOffset";
        protected internal static string b = "Date";
        protected internal static string I = "Int32";
        protected internal static string fxf = "Boolean";
        protected internal static string r = "Double";
        protected internal static string a = "Decimal";
        protected internal static string l = "Binary";
        protected internal static string u = "Guid";
        /// <summary>
        /// Each indentation string adds two spaces: c is 2 spaces, fxg 4, fxh 6, K 8 and fxi 10.
        /// </summary>
        protected internal static string c = "  ";
        protected internal static string fxg = c + c;
        protected internal static string fxh = fxg + c;
        protected internal static string K = fxh + c;
        protected internal static string fxi = K + c;
        private static long EpochTicks = 621355968000000000L;

        public abstract void FF(utw proc);

        public abstract void mV(utw proc, NZZ row);

        public virtual void FC(utw proc)
        {
            // G runs first so that o already holds the version text written into the header below.
            this.G(proc);
            NZZ settings = proc.b();
            if ( !tQr.ai(settings.VN("odata:datetimeformat", true)))
            {
                dateTimeFormat = settings.VN("odata:datetimeformat", true);
            }
            if ( proc.o("") != null)
            {
                // The X-Powered-By value depends on the odata:isfreelicense and odata:appname
                // settings. A custom app name is sent exactly as configured.
                if ( proc.i(7) )
                {
                    if ( tQr.Eb(settings.VN("odata:isfreelicense", true), true))
                    {
                        proc.o("").VT("X-Powered-By", "EvdeFen API Server - Free License");
                    }
                    else
                    {
                        string str = settings.VN("odata:appname", true);
                        if ( tQr.Ef("EvdeFen APIServer", str))
                        {
                            proc.o("").VT("X-Powered-By", "EvdeFen API Server");
                        }
                        else
                        {
                            proc.o("").VT("X-Powered-By", str);
                        }
                    }
                }
                proc.o("").VT("Content-Type", this.FJ(proc));
                proc.o("").VT("X-DateTime-Format", dateTimeFormat);
                // An empty o or "4.0" uses the OData-Version header, while "1.0" to "3.0" use
                // DataServiceVersion. The value always gets a trailing semicolon, as in "3.0;".
                if (tQr.ai(o) || o.Equals("4.0"))
                {
                    proc.o("").VT("OData-Version", o + ";");
                }
                else
                {
                    proc.o("").VT("DataServiceVersion", o + ";");
                }
            }
            this.g = settings.Y("odata:title");
            this.V = settings.Y("odata:container");
            // A pending batch entry takes precedence, and its operation comes from p(). Otherwise
            // the _opname setting names an operation that is looked up through proc.h.V and cast
            // to utE.
            if ( proc.h.fwp.u() > 0)
            {
                uaF batch = (uaF) proc.h.fwp.o();
                if ( batch != null)
                {
                    this.fxo = batch.p();
                }
            }
            else
            {
                string opName = settings.VN("_opname", false);
                if ( opName != null)
                {
                    this.fxo = (utE) proc.h.V.v(opName);
                }
            }
        }

        public virtual void UU(utw proc, thD error)
        {
            uVr context = uNy.W();
            if ( context != null)
            {
                try
                {
                    if ( context.m().V() < 400)
                    {
                        // The status defaults to 500 when E is set and 400 otherwise, and
                        // error:statusCode can override it. It is applied only while no status of
                        // 400 or more is set. Exceptions here are swallowed so that UV still
                        // writes the body.
                        int statusCode = this.E ? 500 : 400;
                        statusCode = tQr.EW(proc.b().Y("error:statusCode"), statusCode);
                        context.m().Q(statusCode);
                    }
                }
                catch (Exception)
                {
                }
            }
            this.UV(proc, error);
        }

        /// <summary>
        /// Returns true at the first entry of gfa whose o equals "*". A null operation or an empty
        /// list gives false.
        /// </summary>
        public static bool k(utE operation)
        {
            bool result = false;
            if ( operation != null)
            {
                for (int i = 0; i < operation.gfa.i(); i++)
                {
                    NJN tInput = (NJN) operation.gfa.D(i);
                    if ( tInput.o.Equals("*"))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Versions up to U (2) produce an escaped \/Date(ms)\/ form, with ms = (ticks -
        /// EpochTicks) / 10000; for example, 20000 ticks past EpochTicks gives \/Date(2)\/, and an
        /// unparsable source gives \/Date(0)\/. Versions of w (3) and above format with the given
        /// format, or with yyyy-MM-dd when the version is at least h and type is "date". A parse
        /// failure at those versions returns the source. Versions between 2 and 3 return the source
        /// unchanged.
        /// </summary>
        public static string D(string source, string type, double version, string format)
        {
            string result;
            if ( version <= U)
            {
                long num = 0L;
                try
                {
                    thr date = thr.k(source);
                    num = (date.i() - EpochTicks) / 10000L;
                }
                catch (Exception)
                {
                }
                result = "\\/Date(" + num + ")\\/";
            }
            else if ( version >= w)
            {
                try
                {
                    thr date = thr.p(source, false, System.Globalization.CultureInfo.InvariantCulture);
                    result = date.VX(version >= h && type.Equals("date") ? "yyyy-MM-dd" : format);
                }
                catch (Exception)
                {
                    result = source;
                }
            }
            else
            {
                result = source;
            }
            return result;
        }

        /// <summary>
        /// CC selects between JSON and Atom/XML output in FJ and UV. This base returns false, so
        /// XML is produced unless an override returns true.
        /// </summary>
        protected internal virtual bool CC()
        {
            bool result = false;
            return result;
        }

        protected internal virtual string FJ(utw request)
        {
            string result = CC() ? "application/json;charset=utf-8" : "application/atom+xml;charset=utf-8";
            return result;
        }

        /// <summary>
        /// k, n and Y each return the older namespace URI when fxl is 3 or less and the newer one
        /// above 3. t makes the same split between FunctionImport and ActionImport.
        /// </summary>
        protected internal string k()
        {
            string result = fxl <= w ? "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" : "http://docs.oasis-open.org/odata/ns/metadata";
            return result;
        }

        protected internal string n()
        {
            string result = fxl <= w ? "http://schemas.microsoft.com/ado/2007/08/dataservices" : "http://docs.oasis-open.org/odata/ns/data";
            return result;
        }

        protected internal string Y()
        {
            string result = fxl <= w ? "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme" : "http://docs.oasis-open.org/odata/ns/scheme";
            return result;
        }

        protected internal string t()
        {
            string result = fxl <= w ? "FunctionImport" : "ActionImport";
            return result;
        }

        protected internal string S()
        {
            string result = dateTimeFormat;
            return result;
        }

        /// <summary>
        /// Writes fxm to fxk, falling back to proc.gfx when fxk is null. Jy is called even when
        /// there are no bytes. The buffer is cleared with p(0) even when no stream exists, so its
        /// text is then discarded. Any failure becomes thD rsb:ds_response carrying the inner error
        /// text.
        /// </summary>
        protected internal virtual void FZ(utw proc)
        {
            try
            {
                NgK stream = this.fxk;
                byte[] bytes = NZJ.c(fxm.ToString());
                if (stream == null && proc.gfx != null)
                {
                    stream = proc.gfx;
                }
                if ( stream != null)
                {
                    if ( bytes != null && bytes.Length > 0)
                    {
                        stream.Cm(bytes);
                    }
                    stream.Jy();
                }
                fxm.p(0);
            }
            catch (Exception e)
            {
                throw new thD("rsb:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + NZh.W(e));
            }
        }

        /// <summary>
        /// The error body is appended after whatever fxm already holds and is then flushed through
        /// FZ. Every exception is swallowed, so this method itself never throws.
        /// </summary>
        protected internal virtual void UV(utw proc, thD e)
        {
            try
            {
                if (this.CC())
                {
                    string code = Noo.v(e.Y());
                    string message = Noo.v(e.R());
                    this.fxm.Jg("{\r\n");
                    // Version 3 wraps the body in "odata.error" and other versions in "error". At
                    // version 4 and above, message is a plain string, for example {"error":
                    // {"code": ..., "message": ...}}. Lower versions nest lang and value inside a
                    // message object.
                    if (this.fxl == w)
                    {
                        this.fxm.Jg("\"odata.error\": {\r\n");
                    }
                    else
                    {
                        this.fxm.Jg("\"error\": {\r\n");
                    }
                    this.A("code", code);
                    this.f();
                    if (this.fxl >= h)
                    {
                        this.A("message", message);
                    }
                    else
                    {
                        this.fxm.Jg("\"message\": {\r\n");
                        this.A("lang", "en-US");
                        this.f();
                        this.A("value", message);
                        this.fxm.Jg("\r\n}");
                    }
                    this.fxm.Jg("\r\n}");
                    this.fxm.Jg("\r\n}");
                }
                else
                {
                    if (!NJP.f(0))
                    {
                        proc.o("").VT("Content-Type", "application/xml");
                    }
                    this.fxm.Jg("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                    this.fxm.Jg("<error xmlns=\"" + this.k() + "\">\r\n");
                    this.fxm.Jg("<code>").Jg(NJI.M(e.Y())).Jg("</code>\r\n");
                    this.fxm.Jg("<message");
                    // The xml:lang attribute on the message element is written only for versions
                    // up to 3.
                    if (this.fxl <= w)
                    {
                        this.fxm.Jg(" xml:lang=\"en-US\"");
                    }
                    this.fxm.Jg(">").Jg(NJI.M(e.R())).Jg("</message>\r\n");
                    this.fxm.Jg("</error>");
                }
                this.FZ(proc);
            }
            catch (Exception)
            {
            }
        }

        protected internal void q(uuI buffer)
        {
            buffer.Jg(", ");
        }

        protected internal void f()
        {
            q(fxm);
        }

        protected internal void A(string name, string value)
        {
            A(name, "string", value);
        }

        protected internal void A(string name, string type, string value)
        {
            R(name, type, value, fxm);
        }

        /// <summary>
        /// Writes "name": value into buf according to the type after tQr.av. An empty type counts
        /// as string, and empty text of a non-string type becomes null. Dates go through D with fxl
        /// and S(), and integers are written bare. Booleans become true or false by tQr.EC.
        /// Decimals, doubles and other strings pass through Noo.v, and binary values are quoted
        /// unchanged. A null name writes nothing.
        /// </summary>
        protected internal void R(string name, string type, string value, uuI buf)
        {
            if ( NJI.i(type))
            {
                type = "string";
            }
            type = tQr.av(type);
            if ( name != null)
            {
                buf.Jg("\"").Jg(name).Jg("\": ");
                if ( "".Equals(value) && !type.Equals("string"))
                {
                    value = null;
                }
                if ( value == null)
                {
                    buf.Jg("null");
                }
                else if ( type.Equals("datetime") || type.Equals("date"))
                {
                    buf.Jg("\"").Jg(D(value, type, fxl, S())).Jg("\"");
                }
                else if ( type.Equals("int") || type.Equals("int16") || type.Equals("int32") || type.Equals("int64") || type.Equals("integer") || type.Equals("long"))
                {
                    buf.Jg(value);
                }
                else if ( type.Equals("bool") || type.Equals("boolean"))
                {
                    value = tQr.EC(value, false) ? "true" : "false";
                    buf.Jg(value);
                }
                else if ( type.Equals("decimal") || type.Equals("double"))
                {
                    Noo.v(value, buf);
                }
                else if ( type.Equals("binary") || type.Equals("base64binary") || type.Equals("hexbinary"))
                {
                    buf.Jg("\"").Jg(value).Jg("\"");
                }
                else
                {
                    buf.Jg("\"");
                    Noo.v(value, buf);
                    buf.Jg("\"");
                }
            }
        }

        /// <summary>
        /// Starts from odata:defaultversion when it is set, falling back to h if it will not parse.
        /// The first non-empty header among OData-MaxVersion, MaxDataServiceVersion, OData-Version
        /// and DataServiceVersion then overrides it, keeping the current fxl when unparsable. o
        /// follows by thresholds: for example, 3.5 gives "3.0" and 0.5 gives "1.0".
        /// </summary>
        public void G(utw proc)
        {
            NZZ headers = proc.o("");
            if ( !tQr.ai(proc.b().VN("odata:defaultversion", true)))
            {
                fxl = this.ParseVersion(proc.b().VN("odata:defaultversion", true), h);
            }
            if ( headers != null)
            {
                if ( !tQr.ai(headers.Y("OData-MaxVersion")))
                {
                    fxl = this.ParseVersion(headers.Y("OData-MaxVersion"), fxl);
                }
                else if ( !tQr.ai(headers.Y("MaxDataServiceVersion")))
                {
                    fxl = this.ParseVersion(headers.Y("MaxDataServiceVersion"), fxl);
                }
                else if ( !tQr.ai(headers.Y("OData-Version")))
                {
                    fxl = this.ParseVersion(headers.Y("OData-Version"), fxl);
                }
                else if ( !tQr.ai(headers.Y("DataServiceVersion")))
                {
                    fxl = this.ParseVersion(headers.Y("DataServiceVersion"), fxl);
                }
            }
            if (fxl >= h)
            {
                o = "4.0";
            }
            else if (fxl >= w)
            {
                o = "3.0";
            }
            else if (fxl >= U)
            {
                o = "2.0";
            }
            else
            {
                o = "1.0";
            }
        }

        /// <summary>
        /// Literal forms are checked first. "1.0;NetFx", "2.0;NetFx" and "3.0;NetFx" all map to 3,
        /// and "4.0;", "3.0;" and "2.0;" map to their own numbers. Any other text goes to tQr.o
        /// with the supplied default.
        /// </summary>
        private double ParseVersion(string s, double defaultVersion)
        {
            double result;
            if ( "1.0;NetFx".Equals(s) || "2.0;NetFx".Equals(s) || "3.0;NetFx".Equals(s))
            {
                result = 3d;
            }
            else if ( "4.0;".Equals(s))
            {
                result = 4d;
            }
            else if ( "3.0;".Equals(s))
            {
                result = 3d;
            }
            else if ( "2.0;".Equals(s))
            {
                result = 2d;
            }
            else
            {
                result = tQr.o(s, defaultVersion, tQr.P);
            }
            return result;
        }
    }
}

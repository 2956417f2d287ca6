/*
 * Request handler that chooses a response parser by outputFormat and gathers description fields
 * for sub-table requests. Gk reads issubtable and issubtableupdate and resets the per-request
 * state. Ar appends each non-empty description with ", " between entries. Nx, after the base call,
 * writes the joined text as a response field for updates, or parses it as JSON for sub-tables. ST
 * turns failed replies into specific exceptions, and r drops a lone whitespace byte arriving as
 * the first chunk.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// Selects the response parser (raw, csv or json) and handles error responses
    /// </summary>
    internal class lRt : lQe
    {
        
        private System.Boolean isSubTable;
        
        private System.Boolean isSubTableUpdate;
        
        /// <summary>
        /// Comma-joined description texts gathered by Ar.
        /// </summary>
        private UxQ descriptions = new UxQ();
        
        /// <summary>
        /// Lets Nx decide whether the descriptions form an array or a single object.
        /// </summary>
        private System.Int32 descriptionCount = 0;
        
        /// <summary>
        /// Stays true until the first chunk with a equal to 1 that is not a single whitespace byte.
        /// </summary>
        private System.Boolean firstChunk = true;
        
        /// <summary>
        /// Set through J; raw and csv select other parsers, and any other value uses JSON.
        /// </summary>
        private System.String outputFormat = "json";
        
        public override void Gk(System.String a, System.String b)
        {
            this.isSubTable = tN.MJ(((lQh)(this)).W.IV("issubtable"), false);
            this.isSubTableUpdate = tN.MJ(((lQh)(this)).W.IV("issubtableupdate"), false);
            this.h().g(this.isSubTable || this.isSubTableUpdate);
            // Reset per request, so a reused handler does not carry descriptions over from the
            // last request.
            this.firstChunk = true;
            this.descriptionCount = 0;
            this.descriptions.t(0);
            base.Gk(a, b);
        }
        
        public override void Ar(UeU a)
        {
            System.String description = a.Fp().IL("description");
            if (!tN.Iw(description))
            {
                this.descriptionCount = this.descriptionCount + 1;
                // With descriptions a and b the buffer holds "a, b", and the count of 2 makes Nx
                // take the bracket branch.
                if (this.descriptionCount > 1)
                {
                    this.descriptions.FO(", ");
                }
                this.descriptions.FO(description);
            }
        }
        
        /// <summary>
        /// Called after completing execution of any command.
        /// </summary>
        public override void Nx()
        {
            base.Nx();
            // For updates the joined text is stored as a response field and then Fq is called,
            // without parsing.
            if (this.isSubTableUpdate)
            {
                ((lQh)(this)).W.Ue("response", this.descriptions.ToString());
                ((lQh)(this)).W.Fq();
            }
            else if (this.isSubTable && this.descriptionCount > 0)
            {
                lo reader = new lo(((lQh)(this)).W);
                // Several descriptions are wrapped in brackets. A single one configures reader
                // with /json/objects and the repeat paths that GetRepeatElementPaths strips.
                if (this.descriptionCount > 1)
                {
                    this.descriptions.qD(0, "[").FO("]");
                }
                else
                {
                    NQy<System.String> paths = new NQy<System.String>();
                    paths.Add("/json/objects");
                    reader.g(paths);
                    reader.f(this.GetRepeatElementPaths());
                }
                this.ParseResponse(reader, this.descriptions.ToString());
            }
        }
        
        /// <summary>
        /// If reader.C() is 0 after parsing, the raw HTTP reply is read into a fresh reader, and
        /// failures while reading it are ignored. A first entry whose messages_type is fatal raises
        /// lRR.o with code 500 and its messages_text.
        /// </summary>
        private void ParseResponse(lo reader, System.String json)
        {
            reader.m(true);
            reader.n(false);
            reader.X(lo.adt);
            reader.Y(json, o.h, "/json", true);
            if (reader.C() == 0)
            {
                reader = new lo(((lQh)(this)).W);
                reader.Y(new UyV(), "/json", true);
                try
                {
                    reader.B(new UZ().m(base.X));
                }
                catch (System.Exception)
                {
                }
                if (reader.n().jL() > 0)
                {
                    Ugt message = reader.n().GG(0);
                    if (tN.MS(message.IL("messages_type"), "fatal"))
                    {
                        throw lRR.o("500", message.IL("messages_text"));
                    }
                }
            }
        }
        
        /// <summary>
        /// Find out exactly what a response is and reject it if we can't use it
        /// </summary>
        public override void ST(System.Exception a)
        {
            // Only a non-null a reaches the mappings. A 200 reply where tN.FX fails for B() and
            // json gives Invalid URL, 404 gives SD, and every other status goes to lRh.d, which
            // always throws. So base.ST runs only when a is null.
            if (a != null)
            {
                if (base.X.t() == 200 && !tN.FX(base.X.B(), "json", true))
                {
                    throw lRR.o("Invalid URL", "The specified URL is incorrect for a Splunk connection. Example of a correct url format: http://localhost:8089");
                }
                if (base.X.t() == 404)
                {
                    throw new SD(tN.pF(a));
                }
                lRh.d(new UZ().m(base.X), base.X.t(), a);
            }
            base.ST(a);
        }
        
        /// <summary>
        /// Called internally to prepare for command table execution.
        /// 
        /// We set a Connect Timeout of 10 seconds to fail quickly.
        /// </summary>
        public override void NT()
        {
            base.NT();
            base.c.mb(10000);
            System.String contentType = ((lQh)(this)).W.IV("ContentType");
            // Content-Type is set only when ContentType is given and tN.MS does not match it with
            // application/json.
            if (!(contentType == null || tN.MS(contentType, "application/json")))
            {
                base.c.E("Content-Type", contentType);
            }
        }
        
        /// <summary>
        /// raw gives lQF, and csv gives lQR with a tR whose d is false. Anything else gives lQB set
        /// for ldjson with '_' and the repeat paths from h(), plus subrepeatelementxpath when set.
        /// /json/init_offset is mapped to rows@next first.
        /// </summary>
        public override lQt NL()
        {
            lQt parser;
            if (this.outputFormat.Equals("raw"))
            {
                parser = new lQF(((lQh)(this)).W);
            }
            else if (this.outputFormat.Equals("csv"))
            {
                lQR csvParser = new lQR(((lQh)(this)).W, null);
                tR settings = new tR(((lQh)(this)).W);
                settings.d(false);
                csvParser.SH(settings);
                parser = csvParser;
            }
            else
            {
                this.h().a("/json/init_offset", "rows@next");
                lQB jsonParser = new lQB(((lQh)(this)).W, false);
                NQy<System.String> paths = this.h().t();
                System.String subPath = ((lQh)(this)).W.IV("subrepeatelementxpath");
                if (!tN.Iw(subPath))
                {
                    paths.Add(subPath);
                }
                jsonParser.k.B("ldjson");
                jsonParser.k.s(lZ.O);
                jsonParser.k.v('_');
                jsonParser.k.X(paths);
                parser = jsonParser;
            }
            return parser;
        }
        
        public override void r(System.Int32 a, System.Int64 b, System.Int32 c, System.Byte[] d)
        {
            // A one-byte whitespace chunk is dropped and firstChunk stays true, so the following
            // chunk is checked too.
            if (a == 1 && this.firstChunk)
            {
                if (this.IsWhitespaceChunk(d))
                {
                    return;
                }
                this.firstChunk = false;
            }
            base.r(a, b, c, d);
        }
        
        /// <summary>
        /// Rebuilds h().J() with repeatelementxpath removed from every key and the values kept, so
        /// /json/entry/name becomes /name under /json/entry. String.Replace throws if
        /// repeatelementxpath is null or empty.
        /// </summary>
        private UyV GetRepeatElementPaths()
        {
            System.String repeatPath = ((lQh)(this)).W.IV("repeatelementxpath");
            UyV source = new UyV();
            UyV result = new UyV();
            source.J(this.h().J());
            Uyg keys = tN.pw(source);
            while (keys.SA())
            {
                System.String key = ((System.String)(keys.SV()));
                result.E(key.Replace(repeatPath, ""), source.s(key));
            }
            return result;
        }
        
        private System.Boolean IsWhitespaceChunk(System.Byte[] data)
        {
            // Each byte is cast straight to a char, so only a single-byte whitespace such as a
            // space or newline matches.
            return data.Length == 1 && System.Char.IsWhiteSpace(((System.Char)(data[0])));
        }
        
        public void J(System.String a)
        {
            this.outputFormat = a;
        }
        
        public lQS h()
        {
            return ((lQS)(object)(base.c));
        }
    }
}

/*
 * Runs one HTTP exchange against the search service's REST API by overriding hooks of the base
 * request lifecycle. bK resets the per-request state before delegating to the base. Fx then
 * gathers description values from responses into one comma-joined buffer. After the base finishes,
 * KY either hands that buffer to h under "response" (update mode) or, in sub-table mode, parses it
 * through CheckResponse. Kb picks a raw, CSV or line-delimited JSON reader from the format set by
 * n, F drops leading lone-whitespace chunks, and tl and KS shape error reporting and
 * authentication.
 */
using System;
using System.Collections;
namespace fu220A
{
    class YgI : YXu
    {
        /// <summary>
        /// Both flags are recomputed in bK on every request; in KY isSubTableUpdate is checked
        /// first and wins over isSubTable.
        /// </summary>
        bool isSubTable = false;
        bool isSubTableUpdate = false;
        public override void bK(string method, string url)
        {
            isSubTable = pf.vQ(this.h.ic("issubtable"), false);
            isSubTableUpdate = pf.vQ(this.h.ic("issubtableupdate"), false);
            // The request is told whether either sub-table flag is set before the base request
            // starts.
            P().tt(isSubTable || isSubTableUpdate);
            // Without this reset, counts and text left from an earlier request on this instance
            // would be merged into this one.
            atStart = true;
            descriptionCount = 0;
            descriptions.R(0);
            base.bK(method, url);
        }
        /// <summary>
        /// Number of accepted descriptions. It picks the separator in Fx and decides in KY whether
        /// the buffer is wrapped as an array.
        /// </summary>
        int descriptionCount = 0;
        cvk descriptions = new cvk();
        public override void Fx(cra response)
        {
            string description = response.dG().id("description");
            // Only descriptions that pf.DY does not reject are appended and counted.
            if (!pf.DY(description))
            {
                // The count is raised before the comparison, so only the second and later values
                // get a separator: A, B, C yields "A, B, C".
                if ((descriptionCount = descriptionCount + 1) > 1)
                {
                    descriptions.db(", ");
                }
                descriptions.db(description);
            }
        }
        /// <summary>
        /// Stays true until F meets, at index 1, a chunk that is not a lone whitespace byte; bK
        /// sets it back to true.
        /// </summary>
        bool atStart = true;
        /// <summary>
        /// Kb compares this with "raw" and "csv" and treats any other value as JSON.
        /// </summary>
        string format = "json";
        public override void KY()
        {
            base.KY();
            // Update mode passes the joined descriptions on unparsed and skips the checks below.
            if (isSubTableUpdate)
            {
                this.h.jS("response", descriptions.ToString());
                this.h.dU();
                return;
            }
            // Nothing to check outside sub-table mode or when no description was collected.
            if ((!isSubTable) || descriptionCount <= 0)
            {
                return;
            }
            Yg parser = new Yg(this.h);
            // With two or more descriptions, "[" is put in front and "]" appended so the
            // comma-joined objects read as one array. A single description is parsed with
            // /json/objects as its repeat path and the relative path map instead.
            if (descriptionCount > 1)
            {
                descriptions.bp(0, "[").db("]");
            }
            else
            {
                WhI<string> paths = new WhI<string>();
                paths.Add("/json/objects");
                parser.I(paths);
                parser.L(RelativeXPaths());
            }
            CheckResponse(parser, descriptions.ToString());
        }
        /// <summary>
        /// Parses content under /json. If that parse reports zero, a second parser reads the raw
        /// response U, and a first message of type "fatal" is raised as a 500 error carrying that
        /// message's text.
        /// </summary>
        void CheckResponse(Yg parser, string content)
        {
            parser.R(true);
            parser.o(false);
            parser.M(Yg.agm);
            parser.u(content, this.g.s, "/json", true);
            if (parser.s() == 0)
            {
                parser = new Yg(this.h);
                parser.C(new cvn(), "/json", true);
                // Failures while reading the raw response are swallowed, so only an explicit fatal
                // message raises an error here.
                try
                {
                    parser.J(new cQ().I(U));
                }
                catch (Exception)
                { }
                if (parser.f().Vd() > 0)
                {
                    cQJ message = parser.f().bG(0);
                    if (pf.vH(message.id("messages_type"), "fatal"))
                    {
                        throw YgW.o("500", message.id("messages_text"), new object[] { });
                    }
                }
            }
        }
        public override void tl(Exception error)
        {
            // A log entry is written only when b.If() returns a non-null value.
            if (error != null && this.b.If() != null)
            {
                Dn.B(this.b.If()).T(2, "[{0}|Q-Id]\t[{1}|{2}] {3}",
                    new string[] { this.b.w(), "SplunkReq", "HandleExc", pf.eF(error) }, "SplunkReq", "HandleExc");
            }
            if (error != null)
            {
                if (!(error is pI))
                {
                    if ((U.C() == 200) && !(pf.Je(U.f(), "json", true) && pf.Je(U.f(), "csv", true)))
                    {
                        throw YgW.o("Invalid URL", "The specified URL is incorrect for a Splunk connection. Example of a correct url format: " +
                                                 "http://localhost:8089", new object[] { });
                    }
                }
                // Checked for every non-null error, whether or not it is a pI.
                if (U.C() == 404)
                {
                    throw new WWs(pf.eF(error));
                }
                if (error is pI)
                {
                    cL errorReader = new cL(U.f(), this.b);
                    errorReader.E(true);
                    errorReader.J(e.n());
                    // When the body yields no message text, control falls through to the base with
                    // the original error.
                    if (!pf.DY(errorReader.k()))
                    {
                        base.tl(new pI("" + U.C(), errorReader.k()));
                        return;
                    }
                }
            }
            base.tl(error);
        }
        /// <summary>
        /// Besides the base setup, sets 10000 through b.pn and forwards a ContentType setting as
        /// the Content-Type header unless it is null or matches application/json.
        /// </summary>
        public override void Kj()
        {
            base.Kj();
            b.pn(10000);
            string contentType = h.ic("ContentType");
            if (!(contentType == null || pf.vH(contentType, "application/json")))
            {
                b.I("Content-Type", contentType);
            }
        }
        public override YXr Kb()
        {
            if (format.Equals("raw"))
            {
                return new Ybb(h);
            }
            if (format.Equals("csv"))
            {
                YXk csvReader = new YXk(h, null);
                pu csvSettings = new pu(h);
                csvSettings.L(false);
                csvReader.tp(csvSettings);
                return csvReader;
            }
            P().y("/json/init_offset", "rows@next");
            YbE jsonReader = new YbE(h, false);
            WhI<string> paths = P().C();
            // An optional sub repeat-element path is added to the request's own path list before
            // the JSON reader receives it.
            string subPath = h.ic("subrepeatelementxpath");
            if (!pf.DY(subPath))
            {
                paths.Add(subPath);
            }
            jsonReader.u.s("ldjson");
            jsonReader.u.J(YQ.e);
            jsonReader.u.A('_');
            jsonReader.u.C(paths);
            return jsonReader;
        }
        public void n(string value)
        {
            format = value;
        }
        /// <summary>
        /// With the accesstoken scheme, the token is sent as "Bearer &lt;token&gt;" and must be
        /// set, otherwise a 500 error is thrown; every other scheme uses the base behaviour.
        /// </summary>
        public override void KS()
        {
            if (pf.vH(h.ic("authscheme"), "accesstoken"))
            {
                string token = h.ic("accesstoken");
                if (!pf.DY(token))
                {
                    b.Z("Bearer " + token);
                }
                else
                {
                    throw YXv.y("500", "The AccessToken property must be set when using AuthScheme=AccessToken.");
                }
            }
            else
            {
                base.KS();
            }
        }
        bool IsSingleWhitespace(byte[] data)
        {
            // The byte is cast to char, so only single-byte whitespace such as a space, tab or
            // newline qualifies.
            bool result = data.Length == 1 && Char.IsWhiteSpace((char)data[0]);
            return result;
        }
        public override void F(int index, long offset, int count, byte[] data)
        {
            // Only chunks at index 1 are filtered, and only until the first chunk that is not a
            // lone whitespace byte.
            if (index == 1 && this.atStart)
            {
                if (IsSingleWhitespace(data))
                {
                    return;
                }
                else
                {
                    atStart = false;
                }
            }
            base.F(index, offset, count, data);
        }
        /// <summary>
        /// Copies the request's path map and removes every occurrence of repeatelementxpath from
        /// each key, keeping the values. For example, with /json/objects the key /json/objects/name
        /// becomes /name.
        /// </summary>
        cvn RelativeXPaths()
        {
            string repeatPath = h.ic("repeatelementxpath");
            cvn allPaths = new cvn();
            cvn relativePaths = new cvn();
            allPaths.T((Hashtable)P().h());
            cvc keys = pf.eJ(allPaths);
            while (keys.tm())
            {
                string key = (string)keys.tt();
                relativePaths.C(key.Replace(repeatPath, ""), allPaths.L(key));
            }
            return relativePaths;
        }
        public Ybp P()
        {
            // Throws InvalidCastException if b is not a Ybp.
            Ybp request = (Ybp)this.b;
            return request;
        }
    }
}

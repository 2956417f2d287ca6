/*
 * Ytr answers, through a set of overridden hooks, whether parts of a statement are accepted. jQ
 * builds a YtM handler and clears the inherited flags if the handler's check fails; the later
 * hooks ask that handler about single clauses and call A on what it throws on. Ytk adds the key
 * list {"datamodelid"} under "datasets" to Y. YtQ holds string helpers: a regex test, regex
 * matching, splitting on unquoted pipes, and the servicesNS path prefix. Ygc builds, once, a
 * static map from table name to the REST paths used for each operation.
 */
using System;
namespace fu220A
{
    class Ytr : WIb
    {
        YtM handler = null;
        WLp statement = null;
        bool supported = false;
        public Ytr()
        {
        }
        /// <summary>
        /// Keeps the statement and handler for the later hooks. Any exception while building the
        /// handler is swallowed and the base still runs.
        /// </summary>
        protected internal override WIa jQ(WLp source)
        {
            WIa result;
            try
            {
                statement = source;
                handler = new YtM(source, WOp.Select);
                handler.lX(ME.k(bml, statement.u()));
                handler.lD(ME.E(bml, null, null, statement.u(), true, true));
                // When handler.w() is false, all eleven inherited flags are cleared; otherwise
                // handler.R() runs.
                if (!handler.w())
                {
                    bmd = false;
                    n = false;
                    X = false;
                    bmj = false;
                    Q = false;
                    i = false;
                    blz = false;
                    bma = false;
                    bmb = false;
                    bmc = false;
                    this.O = false;
                }
                else
                {
                    handler.R();
                }
            }
            catch (Exception)
            {
            }
            result = base.jQ(source);
            return result;
        }
        /// <summary>
        /// Only Dg is caught: the request is marked through A and the hook returns false.
        /// </summary>
        protected internal override bool je(WgY request)
        {
            bool result = false;
            try
            {
                result = handler.B(request, statement);
            }
            catch (Dg)
            {
                A(request);
            }
            bool value = result;
            return value;
        }
        /// <summary>
        /// Checks the statement's Wp() part rather than the passed request, and on Dg marks that
        /// part with A.
        /// </summary>
        protected internal override bool jb(Wfz request)
        {
            bool result = false;
            try
            {
                result = handler.B(statement.Wp());
            }
            catch (Dg)
            {
                A(statement.Wp());
            }
            bool value = result;
            return value;
        }
        /// <summary>
        /// The answer is kept in supported so that jS can consult it; any exception counts as
        /// false.
        /// </summary>
        protected internal override bool jY(Wgc request)
        {
            this.supported = false;
            try
            {
                this.supported = handler.X(request);
            }
            catch (Exception)
            {
            }
            bool value = this.supported;
            return value;
        }
        /// <summary>
        /// The finally block also runs when handler.g throws. If the last answer was false and the
        /// statement has a VO() part, the result is forced to false and the request is marked with
        /// A.
        /// </summary>
        protected internal override bool jS(Wgc request)
        {
            bool result = false;
            try
            {
                try
                {
                    result = handler.g(statement.T());
                }
                catch (Exception)
                {
                    this.supported = false;
                }
            }
            finally
            {
                if (!(this.supported || statement.VO() == null))
                {
                    result = false;
                    this.A(request);
                }
            }
            bool value = result;
            return value;
        }
        /// <summary>
        /// Returns true at once when request.Wc().f(0) is 0; otherwise, or if that lookup throws,
        /// the base decides.
        /// </summary>
        protected internal override bool jV(Wgc request)
        {
            try
            {
                if (request.Wc().f(0) == 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return base.jV(request);
        }
        /// <summary>
        /// Both handler checks must pass, and the second runs only if the first does; any exception
        /// marks the request with A and yields false.
        /// </summary>
        protected internal override bool jj(WgX request)
        {
            bool result = false;
            try
            {
                result = handler.h((Wgc)request, new cvk()) && handler.I();
            }
            catch (Exception)
            {
                this.A(request);
            }
            bool value = result;
            return value;
        }
    }
    class Ytk : YXI
    {
        public override void mN()
        {
            Y.em("datasets", new string[] { "datamodelid" });
        }
    }
    class YtQ
    {
        /// <summary>
        /// Tests pattern against text by checking the E() value of the first match.
        /// </summary>
        public static bool u(string text, string pattern)
        {
            bool found = !pf.DY(new nz(pattern).h(text).E());
            return found;
        }
        /// <summary>
        /// Collects group 0 of the first match and of each following one; with no first match the
        /// list stays empty.
        /// </summary>
        public static WhI<string> k(string text, string pattern)
        {
            WhI<string> matches = new WhI<string>();
            nu match = new nz(pattern).h(text);
            WhI<string> result;
            if (!pf.DY(match.E()))
            {
                do
                {
                    matches.Add(match.C(0));
                }
                while (match.s());
            }
            result = matches;
            return result;
        }
        /// <summary>
        /// The appended pipe closes the last segment, so it is emitted by the same branch as the
        /// others. A backslash skips the next character and double quotes toggle quoted mode, so in
        /// a|"b|c"|d only the first and last pipes split. Segments that trim to empty are dropped.
        /// </summary>
        public static WhI<string> h(string text)
        {
            text += "|";
            WhI<string> parts = new WhI<string>();
            int lastPipe = -1;
            bool escaped = false;
            bool quoted = false;
            int length = text.Length;
            for (int index = 0; index < length; index++)
            {
                char current = text[index];
                if (escaped)
                {
                    escaped = false;
                    continue;
                }
                if (current == '\\')
                {
                    escaped = true;
                    continue;
                }
                if (current == '"')
                {
                    quoted = !quoted;
                    continue;
                }
                if (quoted || current != '|' || index <= lastPipe + 1)
                {
                    continue;
                }
                string part = cvL.QW(text, lastPipe + 1, index).Trim();
                lastPipe = index;
                if (!(part.Length == 0))
                {
                    parts.Add(part);
                }
            }
            WhI<string> result = parts;
            return result;
        }
        /// <summary>
        /// authScheme goes through pf.vb with "Basic" before the test. User admin with Basic gives
        /// servicesNS/admin/, while the accesstoken scheme gives servicesNS/-/ for any user.
        /// </summary>
        public static string I(string user, string authScheme)
        {
            string path = "servicesNS/" + (pf.vH(pf.vb(authScheme, "Basic"), "accesstoken") ? "-" : user) + "/";
            return path;
        }
    }
    class Ygc
    {
        public static cXs<string, cXs<WOp, string[]>> x = null;
        /// <summary>
        /// The static constructor fills x before any use of Ygc, and the null check turns a repeat
        /// call of g into a no-op.
        /// </summary>
        static Ygc()
        {
            g();
        }
        static void g()
        {
            cXs<WOp, string[]> operations;
            if (x == null)
            {
                x = new cXs<string, cXs<WOp, string[]>>();
                operations = new cXs<WOp, string[]>();
                // Placeholders such as {sid}, {name} and {datamodelid} are templates. datasets
                // uses one path for all four operations, and searchjobsresults supports only
                // Select.
                operations.em(WOp.Select, new string[] { "services/search/jobs", "services/search/jobs/{sid}" });
                operations.em(WOp.Insert, new string[] { "services/search/jobs" });
                operations.em(WOp.Update, new string[] { "services/search/jobs/{sid}" });
                operations.em(WOp.Delete, new string[] { "services/search/jobs/{sid}" });
                x.em("searchjobs", operations);
                operations = new cXs<WOp, string[]>();
                operations.em(WOp.Select, new string[] { "services/search/jobs/{sid}/results" });
                x.em("searchjobsresults", operations);
                operations = new cXs<WOp, string[]>();
                operations.em(WOp.Select, new string[] { "services/datamodel/model", "services/datamodel/model/{name}" });
                operations.em(WOp.Insert, new string[] { "services/datamodel/model" });
                operations.em(WOp.Update, new string[] { "services/datamodel/model/{name}" });
                operations.em(WOp.Delete, new string[] { "services/datamodel/model/{name}" });
                x.em("datamodels", operations);
                operations = new cXs<WOp, string[]>();
                operations.em(WOp.Select, new string[] { "services/datamodel/model/{datamodelid}" });
                operations.em(WOp.Insert, new string[] { "services/datamodel/model/{datamodelid}" });
                operations.em(WOp.Update, new string[] { "services/datamodel/model/{datamodelid}" });
                operations.em(WOp.Delete, new string[] { "services/datamodel/model/{datamodelid}" });
                x.em("datasets", operations);
            }
        }
    }
}

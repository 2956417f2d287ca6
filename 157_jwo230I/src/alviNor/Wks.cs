/*
 * Runs a query against one report view and feeds its rows to the table. Ug finds the view's
 * ReportURL and turns the WHERE clause into parameters through WkF. It collects the repeat paths
 * the selected columns need and configures a Wik handler with the column XPath maps and flattened
 * prompt values, then runs one request. Bytes arrive in y and go to an error buffer or a utf-8 CL,
 * and vN forwards character chunks to the handler. Any buffered error or captured exception is
 * thrown before handler.vy() is called.
 */
namespace alviNor
{
    using System;
    #region Using directives
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Web;
    using System.Xml.XPath;
    #endregion
    internal class Wks : Wiz, LP, Wg, AQ
    {
        private CY errorBuffer;
        private System.Exception error;
        private CL decoder;
        private tv handler;
        /// <summary>
        /// Flattened pairs of column name and display value: name0, value0, name1, value1 and so
        /// on.
        /// </summary>
        private string[] promptValues;
        private bool expandRepeats;
        public void Ug(WWY table)
        {
            Rzs statement;
            RzP query;
            string reportName;
            xWP[] reports;
            System.Exception ex;
            string reportUrl;
            iF columns;
            WkF prompts;
            RCR<string> parameters;
            xjF<string, string> values;
            WMj keys;
            int index;
            string key;
            string value;
            RCR<string> repeats;
            RiM<RLL> items;
            RLL item;
            string subrepeat;
            xxY column;
            WL request;
            WF client;
            string message;
            XW(table);
            statement = (Rzs) table.dH("query");
            query = statement.B();
            reportName = query.T();
            expandRepeats = WiR.L(o);
            try
            {
                // Lookup failures are rethrown through WiL.V. When several views match the name,
                // the first one supplies the URL.
                reports = o.gK(o.yz(), "Reports", reportName);
            }
            catch (System.Exception caught)
            {
                ex = caught;
                throw WiL.V(ex);
            }
            if (reports.Length == 0)
            {
                throw WiL.n("No report found with the name: {0}.", new string[]{reportName});
            }
            // This is the same other:ReportURL key that WkA.vX writes on each view row.
            reportUrl = reports[0].KO("other:ReportURL");
            if (sR.TV(reportUrl))
            {
                throw WiL.n("Report view [{0}] did not set a report URL.", new string[]{reportName});
            }
            columns = Hk.a((DW) o, o.yz(), "Reports", query.T());
            // Order matters here: w fills the prompt state, then e throws for missing required
            // prompts and returns the parameters, then u gives the display values.
            prompts = new WkF(columns);
            prompts.w(query.ci());
            parameters = prompts.e();
            values = prompts.u();
            keys = sR.RB<string, string>(values);
            // Example: values {Status: Active, Org: X1} becomes [Status, Active, Org, X1], in the
            // order in which sR.RB yields the keys.
            promptValues = new string[values.V() * 2];
            for (index = 0; keys.Mv(); index += 2)
            {
                key = (string) keys.MN();
                value = values.Y(key);
                promptValues[index] = key;
                promptValues[index + 1] = value;
            }
            decoder = new CL("utf-8", (AQ) this);
            // Report_Entry is always a repeat path. With expansion on, each selected Rkt column
            // adds its Subrepeat, and an xYO item adds the Subrepeat of every column. Values
            // already listed, or for which sR.TV holds, are skipped.
            repeats = new RCR<string>();
            repeats.Add("/Report_Data/Report_Entry");
            if (expandRepeats)
            {
                items = query.ct().a();
                try
                {
                    while (items.MoveNext())
                    {
                        item = items.Current;
                        if (item is xYO)
                        {
                            for (index = 0; index < columns.P(); index++)
                            {
                                subrepeat = columns.AF(index, "other:Subrepeat");
                                if (!(sR.TV(subrepeat) || repeats.Contains(subrepeat)))
                                {
                                    repeats.Add(subrepeat);
                                }
                            }
                        }
                        else if (item is Rkt)
                        {
                            column = columns.Y(item.T());
                            subrepeat = column.KO("other:Subrepeat");
                            if (!(sR.TV(subrepeat) || repeats.Contains(subrepeat)))
                            {
                                repeats.Add(subrepeat);
                            }
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable) items).Dispose();
                    }
                }
            }
            // Non-aggregate XPaths go to gp and aggregate ones to gi, following the
            // other:IsAggregate flag that WkW writes.
            handler = new Wik(table, expandRepeats, promptValues);
            handler.x(false);
            handler.j(false);
            handler.gp(prompts.k(false));
            handler.gi(prompts.k(true));
            handler.I("root");
            handler.P(true);
            handler.gU(repeats);
            // The prompt parameters travel with the request built from the report URL.
            request = k(reportUrl, false, parameters);
            client = new WF(request);
            client.e((Wg) this);
            try
            {
                // Exceptions are stored rather than thrown, so they can be combined with any
                // buffered message; client.s is called in finally either way.
                client.o();
            }
            catch (System.Exception caught)
            {
                ex = caught;
                if (this.error == null)
                {
                    this.error = ex;
                }
            }
            finally
            {
                client.s();
            }
            message = null;
            if (errorBuffer != null)
            {
                message = errorBuffer.Q();
            }
            if (this.error != null)
            {
                message = sR.RL(message, sR.lY(this.error));
            }
            // A message containing the invalid-ID phrase is raised as RWv instead of Mu,
            // separating bad prompt IDs from other failures.
            if (message != null && message.Contains(" is not a valid ID value for type "))
            {
                throw new RWv(message);
            }
            if (!sR.TV(message))
            {
                if (this.error != null)
                {
                    throw new Mu("Workday", message, this.error);
                }
                else
                {
                    throw new Mu("Workday", message);
                }
            }
            // handler.vy is reached only when no error message was found.
            handler.vy();
        }
        public string Uy()
        {
            string result = null;
            return result;
        }
        public void vN(char[] text, int start, int length)
        {
            handler.vg(text, start, length);
        }
        /// <summary>
        /// A status other than 200 creates an empty errorBuffer, so the byte chunks that y receives
        /// next are kept as the message.
        /// </summary>
        public void d(string version, int status, string description)
        {
            if (status != 200)
            {
                errorBuffer = new CY();
            }
        }
        public void vv(int code, string description)
        {
            // Returns for code 0 or when the buffer already has content; an empty buffer created
            // by d is replaced by one starting with "[code] description".
            if (code == 0 || (errorBuffer != null && errorBuffer.V() > 0))
            {
                return;
            }
            errorBuffer = new CY();
            try
            {
                errorBuffer.I("[").I(code + "").I("] ").I(description);
            }
            catch (Mu)
            {
            }
        }
        public void y(int direction, byte[] text, int start, int length)
        {
            if (this.error != null)
            {
                return;
            }
            if (errorBuffer != null)
            {
                try
                {
                    // The 8192 limit is checked before appending, so the buffer can exceed it by
                    // one chunk. At 8000, a 1000-byte chunk is still added, giving 9000, and later
                    // chunks are dropped.
                    if (errorBuffer.V() < 8192)
                    {
                        errorBuffer.o(text, start, start + length);
                    }
                }
                catch (Mu)
                {
                }
            }
            else
            {
                try
                {
                    this.decoder.T(text, start, length);
                }
                catch (System.Exception ex)
                {
                    this.error = ex;
                }
            }
        }
        /// <summary>
        /// The remaining interface members are empty, so those callbacks do nothing here.
        /// </summary>
        public void vN(int f, string g)
        {
        }
        public void E(string f, int g, string h)
        {
        }
        public void vg(int f, string g)
        {
        }
        public void vA(string f, string g)
        {
        }
        public void l(int f, string g, string h)
        {
        }
        public void vy(string f, bool[] g)
        {
        }
        public void g(string f, string g, string h, string i, string j, bool k)
        {
        }
        public void y(byte[] f, string g, string h, string i, bool[] j)
        {
        }
        public void z(string f)
        {
        }
        public void vN(int f)
        {
        }
        public void S(int f)
        {
        }
    }
}

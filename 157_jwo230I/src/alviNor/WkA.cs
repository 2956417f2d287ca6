/*
 * Lists the reports named by a custom report URL as view rows of a table. Ug checks the URL
 * against the API URL from Y() and requires a token, then runs one request. Byte chunks arrive in
 * y and go either to an error buffer or to a utf-8 CL, and vN forwards character chunks to the tu
 * handler. vX turns a row that carries the Report, Namespace and owner columns Ug maps from
 * Report_Entry XPaths into a view row stored in reports under its built URL. After the request,
 * any buffered error or captured exception is thrown; otherwise the stored views are emitted,
 * filtered by the requested TableName.
 */
namespace alviNor
{
    using System;
    using System.Runtime.InteropServices;
    #region Using directives
    using System.Linq;
    using System.Xml.XPath;
    #endregion
    internal class WkA : Wiz, LP, Wg, AQ, FY
    {
        /// <summary>
        /// Once vv creates this buffer, y sends every later byte chunk here instead of to the
        /// decoder, so the message holds the "[code] description" prefix followed by those bytes.
        /// </summary>
        private CY errorBuffer;
        /// <summary>
        /// Holds the first exception from the request or the decoder; once it is set, y drops all
        /// further bytes.
        /// </summary>
        private System.Exception error;
        private CL decoder;
        private tu handler;
        private string apiUrl;
        private string tableName;
        /// <summary>
        /// View rows keyed by their built report URL; a null value marks a URL that occurred more
        /// than once, and Ug skips it.
        /// </summary>
        private xjF<string, WFQ> reports;
        public void Ug(WWY table)
        {
            string reportUrl, token;
            WL request;
            WF client;
            WMN paths;
            string message;
            xjF<string, string> names;
            WFQ report;
            string name;
            XW(table);
            // The table is kept in dmy so that vX can create view rows from it with Xb.
            dmy = table;
            // When Hk.kL(table) is false, no request is made and no rows are emitted.
            if (!Hk.kL(table))
            {
                return;
            }
            reportUrl = o.JJ("CustomReportURL");
            apiUrl = Y();
            // BuildReportUrl also roots every view URL at apiUrl.
            if (!reportUrl.StartsWith(apiUrl))
            {
                throw WiL.n("CustomReportURL does not look like a report. {0} must start with RaaS API URL {1}.", new string[]{reportUrl, apiUrl});
            }
            token = dmz.Wy("token");
            if (sR.TV(token))
            {
                throw WiL.n("No access token could be found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.", new string[0]);
            }
            tableName = table.dd("TableName");
            request = k(reportUrl, false, null);
            client = new WF(request);
            client.e((Wg) this);
            // The CL gets this object as its AQ callback and the tu handler gets it as its FY
            // callback, so both stages call back into this class.
            decoder = new CL("utf-8", (AQ) this);
            handler = new tu(table);
            handler.V((FY) this);
            // Each XPath under Report_Entry maps to a column name that vX reads; the owner IDs and
            // their type attributes become lists that vX reads by the same index.
            paths = new WMN();
            paths.k("/Report_Data/Report_Entry/Report_Name", "Report");
            paths.k("/Report_Data/Report_Entry/Web_Service_Namespace", "Namespace");
            paths.k("/Report_Data/Report_Entry/Brief_Description", "BriefDesc");
            paths.k("/Report_Data/Report_Entry/Report_Owner/ID", "OwnerIDs");
            paths.k("/Report_Data/Report_Entry/Report_Owner/ID@type", "OwnerTypes");
            handler.gp(paths);
            handler.x(false);
            handler.G("/Report_Data/Report_Entry");
            reports = new xjF<string, WFQ>();
            // Exceptions from client.o are stored rather than thrown, so the buffered message and
            // the exception can be reported together; client.s is called in finally either way.
            try
            {
                client.o();
            }
            catch (Exception ex)
            {
                if (this.error == null)
                {
                    this.error = ex;
                }
            }
            finally
            {
                client.s();
            }
            // The message starts from the buffer, e.g. "[404] Not Found" followed by whatever
            // bytes y appended, and is combined through sR.RL with the text of any captured
            // exception.
            message = null;
            if (errorBuffer != null)
            {
                message = errorBuffer.Q();
            }
            if (this.error != null)
            {
                message = sR.RL(message, sR.lY(this.error));
            }
            // A non-empty message aborts with Mu, with the captured exception as inner cause when
            // there is one.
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
            // An empty reports map means no Report_Entry passed the checks in vX.
            if (reports.V() == 0)
            {
                throw new kR("Workday", "The CustomReportURL report does not list any valid RaaS reports. Please review the troubleshooting guide in the documentation.", null);
            }
            names = new xjF<string, string>();
            // Each remaining view has its TableName passed through WBC.I together with the shared
            // names map. When a TableName was requested, only views whose resulting name matches
            // it go on. Xy().Wt(false), KX, tN and XU then fill and emit one row per view.
            foreach (string key in sR.n<string, WFQ>(reports, true))
            {
                report = reports.Y(key);
                if (report == null)
                {
                    continue;
                }
                name = WBC.I(names, report.Wy("TableName"));
                if (!sR.TV(tableName) && !sR.Rj(name, tableName))
                {
                    continue;
                }
                table.Xy().Wt(false);
                sR.KX(report, table.Xy(), false);
                table.tN("TableName", name);
                table.XU();
            }
        }
        public string Uy()
        {
            string result = null;
            return result;
        }
        public void vv(int code, string description)
        {
            // Only the first nonzero code creates the buffer; later calls return at once, so the
            // first code and description are the ones kept.
            if (code == 0 || errorBuffer != null)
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
        /// <summary>
        /// Each chunk is dropped after an error, goes into errorBuffer once vv has created it, and
        /// otherwise goes to the decoder. A decoder exception is stored in error, which stops all
        /// further processing.
        /// </summary>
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
                    // The third argument here is the end offset start + length, whereas the
                    // decoder receives the length itself.
                    errorBuffer.o(text, start, start + length);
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
        /// Forwards each character chunk unchanged to the tu handler.
        /// </summary>
        public void vN(char[] text, int start, int length)
        {
            this.handler.vg(text, start, length);
        }
        /// <summary>
        /// Builds apiUrl/owner/name, where name is the report name with its characters restricted.
        /// A first character other than a letter or '_' adds the XMLNAME_ prefix; letters, digits,
        /// '_', '-' and '.' are kept; any other character becomes '_'. Example: "9 Month Review"
        /// gives "XMLNAME_9_Month_Review". report must have at least one character, because
        /// report[0] is read first.
        /// </summary>
        private string BuildReportUrl(string report, string owner)
        {
            Wee name;
            char first;
            int index;
            char current;
            bool isLetterOrDigit, isValid;
            string[] parts;
            name = new Wee();
            first = report[0];
            if (first != '_' && !char.IsLetter(first))
            {
                name.WF("XMLNAME_");
            }
            for (index = 0; index < report.Length; index++)
            {
                current = report[index];
                isLetterOrDigit = char.IsLetterOrDigit(current);
                // A letter or digit above code 127 makes the whole result null, while non-ASCII
                // characters that are neither letters nor digits fall through to the '_'
                // replacement.
                if (isLetterOrDigit && current > 127)
                {
                    return null;
                }
                isValid = (isLetterOrDigit || current == '_' || current == '-' || current == '.');
                if (isValid)
                {
                    name.WF(current);
                }
                else
                {
                    name.WF('_');
                }
            }
            // The owner and the built name each pass through sR.TT before they are joined.
            parts = new string[]{apiUrl, "/", sR.TT(owner), "/", sR.TT(name.ToString())};
            return string.Concat(parts);
        }
        /// <summary>
        /// vX returns early when the current row lacks a Namespace, a Report, a System_User_ID
        /// owner or a buildable URL, according to sR.TV.
        /// </summary>
        public void vX(WWY table)
        {
            WFQ row;
            string urn;
            string report;
            int index;
            string ownerType;
            string owner;
            string url;
            row = table.Xy();
            urn = row.Wy("Namespace");
            if (sR.TV(urn))
            {
                return;
            }
            report = row.Wy("Report");
            if (sR.TV(report))
            {
                return;
            }
            owner = null;
            // Takes the first owner whose entry at the same index in OwnerTypes matches
            // System_User_ID; owners of any other type are ignored.
            for (index = 0; index < row.WJ("OwnerIDs"); index++)
            {
                ownerType = row.tF("OwnerTypes", index);
                if (!sR.Rj(ownerType, "System_User_ID"))
                {
                    continue;
                }
                owner = row.tF("OwnerIDs", index);
                break;
            }
            if (sR.TV(owner))
            {
                return;
            }
            url = BuildReportUrl(report, owner);
            if (sR.TV(url))
            {
                return;
            }
            // A second report with the same URL replaces the stored view with null, and any
            // further ones keep it null. Every report sharing that URL is therefore left out, not
            // only the later ones.
            if (this.reports.ContainsKey(url))
            {
                this.reports.j(url, null);
                return;
            }
            else
            {
                // The description falls back through sR.RL to a fixed text.
                string description = sR.RL(row.Wy("BriefDesc"), "This report did not provide a description");
                // View rows are created from the table that Ug saved in dmy, so vX relies on Ug
                // having set it first.
                WFQ view = dmy.Xb();
                view.tH("TableName", report);
                view.tH("other:ReportURL", url);
                view.tH("other:ReportURN", urn);
                view.tH("Description", description);
                view.tH("TableType", "VIEW");
                view.tH("BaseCatalogName", o.yz());
                view.tH("BaseSchemaName", "Reports");
                reports.j(url, view);
                return;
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
        public void d(string f, int g, string h)
        {
        }
    }
}

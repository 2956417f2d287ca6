/*
 * Builds an insert record for a GP object and sends it through context.BS. For sales lines it
 * first fetches the existing document by key with KNv and takes the inner content of the
 * Get…ByKeyResult element from the first row that YO collected. It then adds the new line inside
 * a:Lines and submits the merged record with KNH. Otherwise it takes insert_record, and any
 * <LinesRecord/> marker is replaced by rows that h, YX and E build while lines_inputxml is parsed;
 * the result is sent with KNo. Errors raised inside the parse callbacks are collected in
 * parseErrors and thrown as KUm once parsing ends.
 */
namespace dpp150Q
{
    using System;

    class Kwe : KwX, li, NQ, lQ
    {
        private KgX rows = new KgX();
        private Kgz linesXml = new Kgz();
        private bool inRow = false;
        private string currentElement = "";
        private string parseErrors = "";
        /// <summary>
        /// {0} is the outer element name and {1} the body. It declares the a and i prefixes that
        /// the GP body elements and nil markers use.
        /// </summary>
        private static string recordTemplate = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
        /// <summary>
        /// Wraps content {1} in an a:-prefixed element named {0}.
        /// </summary>
        private static string lineTemplate = "<a:{0}>{1}</a:{0}>";
        private la parser;
        private KjK currentLine;

        public void Ym(Kaf context)
        {
            I(context);

            bool isSalesLines = KbK.ll(X.GetAttr("issaleslines"), false);
            string createObject = context.XY("createobject");
            string gpObject = context.XY("gpobject");
            if (isSalesLines)
            {
                string lineElement = Kgw.r(m, 0, m.Length - 1);
                string linesKey = R.GetAttr("insert_lineskey");
                string lineRecord = R.GetAttr("insert_linerecord");
                X.SetAttr("id", linesKey);
                // YO appends this call's results to rows, and row 0 is read next, so this fetch
                // must yield at least one row.
                context.BS(new KNv(), X, this);
                Kyj row = (Kyj)rows.H(0);
                string response = row.J("gp:response");
                // For gpObject "SalesOrder" this finds "GetSalesOrderByKeyResult" inside the
                // opening tag, moves past that tag's '>', and ends at
                // "</GetSalesOrderByKeyResult>", so only the child elements remain.
                int resultStart = response.IndexOf("Get" + gpObject + "ByKeyResult");
                int contentStart = response.IndexOf(">", resultStart) + 1;
                int contentEnd = response.IndexOf("</Get" + gpObject + "ByKeyResult>");
                response = Kgw.r(response, contentStart, contentEnd);
                lineRecord = String.Format(lineTemplate, lineElement, lineRecord);
                // A populated a:Lines gets the new line appended before its closing tag, and a
                // self-closed empty <a:Lines/> is expanded to hold it.
                if (response.IndexOf("</a:Lines>") != -1)
                {
                    response = response.Replace("</a:Lines>", lineRecord + "</a:Lines>");
                }
                else
                {
                    response = response.Replace("<a:Lines/>", "<a:Lines>" + lineRecord + "</a:Lines>");
                }
                // When KbK.lB holds for createobject, the record element is named after gpobject
                // instead.
                if (KbK.lB(createObject))
                {
                    createObject = gpObject;
                }
                X.SetAttr("record", String.Format(recordTemplate, createObject, response));
                context.BS(new KNH(), X, this);
            }
            else
            {
                if (KbK.lB(createObject))
                {
                    createObject = gpObject;
                }
                string record = R.GetAttr("insert_record");
                if (record.IndexOf("<LinesRecord/>") != -1)
                {
                    string linesInput = R.GetAttr("lines_inputxml");
                    parser = new la(this);
                    parser.a(false);
                    parser.r(linesInput);
                    // Callback errors do not stop the parser, so they are checked only after it
                    // returns.
                    if (!KbK.lB(parseErrors))
                    {
                        throw new KUm(parseErrors);
                    }
                    record = record.Replace("<LinesRecord/>", linesXml.ToString());
                }
                // Cleared so that rows holds only what the KNo call delivers through YO.
                rows.Clear();
                X.SetAttr("record", String.Format(recordTemplate, createObject, record));
                context.BS(new KNo(), X, this);
            }
        }
        public string qW()
        {
            string result = "";
            return result;
        }
        public void YO(KjK row)
        {
            Kyj item = ((KjR)row).p();
            rows.Add(item);
        }
        public void YX(byte[] data)
        {
            try
            {
                // Text outside a Row is ignored. Inside a Row it is stored on currentLine under
                // the local name of the enclosing element, which h recorded.
                if (inRow)
                {
                    string text = KbK.lN(KbK.lh(data, "utf-8"));
                    currentLine.SetAttr(currentElement, text);
                }
            }
            catch (Exception ex)
            {
                parseErrors += KbK.RB(ex);
            }
        }
        public void h(string namespaceUri, string localName, string qualifiedName, bool skip)
        {
            // Each Row start creates a fresh line object from d. Any other element inside a Row
            // only sets the attribute name that the next text goes to.
            if (localName.Equals("Row"))
            {
                inRow = true;
                currentLine = d.UP();
            }
            else if (inRow)
            {
                currentElement = localName;
            }
        }
        public void E(string namespaceUri, string localName, string qualifiedName, bool skip)
        {
            if (localName.Equals("Row"))
            {
                inRow = false;
                try
                {
                    // The line is tagged with table m + "Lines", and the "line" attribute of the
                    // first jP result is appended to linesXml, so each Row adds one fragment in
                    // document order.
                    currentLine.SetAttr("table", m + "Lines");
                    KjK[] lines = ((Kam)(object)d).jP(new KwK(), currentLine);
                    linesXml.SA(((KjK)lines[0]).GetAttr("line").ToString());
                }
                catch (Exception ex)
                {
                    parseErrors += KbK.RB(ex);
                }
            }
        }
        /// <summary>
        /// The remaining handler callbacks are deliberately empty.
        /// </summary>
        public void YS(string value)
        {
        }
        public void Bz(string name, string value)
        {
        }
        public void YW(string value)
        {
        }
        public void BC(int code, string value)
        {
        }
        public void Bk(string name, string[] values)
        {
        }
        public void Yl(string value)
        {
        }
        public void Yn(string value)
        {
        }
        public void Yf(string value)
        {
        }
        public void BD(string name, string value)
        {
        }
    }
}

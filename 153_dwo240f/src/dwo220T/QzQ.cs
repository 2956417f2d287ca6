/*
 * Builds a schema script as XML text for a table read from an XML source, then writes it to a
 * file, to a stream taken from the context, or to a FileData output. Exec resets the per-attribute
 * widths and picks OldCreateSchema or CreateSchema from BackwardsCompatibilityMode. Both validate
 * the request, open the output, then run QzW with this object as callback, so each FireItem call
 * adds a column and raises the recorded widths. After all columns are in, the header, settings and
 * method scripts are appended to one buffer, which SaveSchema writes out in a single step. Exec's
 * finally block calls io() on any stream that was set, even when generation throws.
 */
using System;
using System.IO;

namespace dwo220T
{
    internal class QzQ : QzP, MelmeTro.RSBOperation, MelmeTro.RSBCallback
    {
        public QzQ() : base()
        {

        }

        /// <summary>
        /// Filled by FireItem with one Qzr per reported item and read by WriteHeader to produce the
        /// column lines.
        /// </summary>
        private Puu<Qzr> columns = new Puu<Qzr>();
        /// <summary>
        /// Largest encoded length seen for each key in widthAttributes. Exec sets every key to 0
        /// before any column arrives, and a width still at 0 makes PaddedAttribute leave that
        /// attribute out of every column line.
        /// </summary>
        private PoP<string, int> columnWidths = new PoP<string, int>();
        /// <summary>
        /// Keys read from each item in FireItem, and the same keys PaddedAttribute uses to look up
        /// padding widths.
        /// </summary>
        private static string[] widthAttributes = { "ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat" };
        /// <summary>
        /// Holds the whole script. SaveSchema takes its text only at the end, so an exception
        /// earlier leaves the buffer unwritten.
        /// </summary>
        private Pkl output = new Pkl();
        /// <summary>
        /// Set by OpenOutput, either from yi.C on a computed file path or from the context's
        /// stream:FileStream object. When neither yields a stream, writeToOutput is set instead.
        /// </summary>
        private Plf outputStream;
        /// <summary>
        /// Operation name placed in every api:call of the generated method scripts. It is protected
        /// internal, so it can be changed from outside this class before Exec runs.
        /// </summary>
        protected internal string providerOperation = "xmlproviderGet";
        private bool writeToOutput = false;

        #region Implementation of MelmeTro.RSBOperation

        /// <summary>
        /// Order matters here: widths must be zeroed before a schema method runs, because FireItem
        /// only raises a width when a value is longer than the stored one.
        /// </summary>
        public void Exec(MelmeTro.RSBContext c)
        {
            s(c);

            due.r(ni.e, "CreateSchema");

            foreach (string name in widthAttributes)
            {
                columnWidths.Rf(name, 0);
            }

            try
            {
                // BackwardsCompatibilityMode defaults to false, so CreateSchema is the path taken
                // unless the attribute is set.
                if (Wv.wv(dud.GetAttr("BackwardsCompatibilityMode"), false))
                {
                    OldCreateSchema(c);
                }
                else
                {
                    CreateSchema(c);
                }
            }
            finally
            {
                // Runs whether or not generation threw. An exception from io() is dropped, since
                // one thrown from a finally block would replace the exception already in flight.
                if (outputStream != null)
                {
                    try
                    {
                        outputStream.io();
                    }
                    catch (Exception) {}
                }
            }
        }

        #endregion

        /// <summary>
        /// Older layout: names are written as given, with no key or References attributes. The URI
        /// goes out as lowercase uri and the input XPath as RepeatElement. There is no table lookup
        /// and no generation options.
        /// </summary>
        public void OldCreateSchema(MelmeTro.RSBContext c)
        {
            // Non-flatten validation: URI and XPath must both be present or both be empty.
            ValidateRequest(dud, false);

            string method = Wv.wf(dud.GetAttr("Method"), "GET").ToUpper();
            string param = dud.GetAttr("Data");
            string contenttype = dud.GetAttr("ContentType");
            string tablename = dud.GetAttr("TableName");

            OpenOutput(tablename); // Validate Filename and Location, open output file.

            dud.SetAttr("table", tablename);

            // QzW runs with this object as callback, and each item it reports reaches FireItem, so
            // columns are filled before the check below.
            c.Call(new QzW(), dud, this);

            // Finding no columns is an error rather than producing an empty schema.
            if (columns.H() == 0)
            {
                throw new MelmeTro.RSBException("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
            }

            WriteHeader(tablename, false);

            output.hA("  <api:set attr=\"uri\" value=\"").hA(FormatUri(dud.GetAttr("URI"))).
                hA("\" />\n\n");

            output.hA("  <!-- Column XPaths are relative to a RepeatElement that splits the XML into rows. -->").
                hA("\n");
            output.hA("  <api:set attr=\"RepeatElement\" value=\"").hA(EscapeAttributeValue(dud.GetAttr("XPath"))).hA("\" />\n\n");

            WriteMethods(method, param, contenttype);
            output.hA("</api:script>");
            SaveSchema(c, tablename);
        }

        /// <summary>
        /// Relational layout: columns get keys and references, and the script carries format,
        /// PushAttributes, URI, XPath and parent-path settings.
        /// </summary>
        public void CreateSchema(MelmeTro.RSBContext c)
        {
            // With flatten true the XPath is never treated as empty, so only a missing URI fails
            // validation.
            ValidateRequest(dud, true);

            string method = Wv.wf(dud.GetAttr("Method"), "GET").ToUpper();
            string param = dud.GetAttr("Data");
            string contenttype = dud.GetAttr("ContentType");
            string tablename = dud.GetAttr("TableName");

            OpenOutput(tablename); // Validate Filename and Location, open output file.

            dud.SetAttr("table", tablename);

            gCx<string> options = new gCx<string>();
            // The option list is upper-cased before Wv.cN splits it on commas. Matching below is
            // exact against upper-case names, so for example omituri in any case matches OMITURI.
            string[] optionsArray = Wv.cN(Wv.wf(dud.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
            for (int i = 0; i < optionsArray.Length; i++)
            {
                options.Add(optionsArray[i]);
            }

            // Set before the QzW call below, so it is already on the request when that call runs.
            if (options.Contains("XPATHOUTPUTPREFIX"))
            {
                dud.SetAttr("xpathoutputprefix", "true");
            }
            c.Call(new QzW(), dud, this);

            if (columns.H() == 0)
            {
                throw new MelmeTro.RSBException("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
            }

            String xPath = null;
            String parentTablePath = null;

            // Looks up the table's own xpath and parenttablepath. Any failure is swallowed,
            // leaving both null, so the input XPath is written and no ParentTablePath line
            // appears.
            try 
            {
                gui table = lC.V(c, tablename, false);
                xPath = table.qj("xpath");
                parentTablePath = table.qj("parenttablepath");
            } 
            catch (Exception) 
            {
                
            }

            WriteHeader(tablename, true);

            // XMLFormat defaults to XML. Only XMLTABLE, in any case, writes an XMLFormat line;
            // every other value writes DataModel instead.
            bool isXmlTable = Wv.wf(dud.GetAttr("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE");

            if (isXmlTable)
            {
                output.hA("  <api:set attr=\"XMLFormat\" value=\"").hA(dud.GetAttr("XMLFormat")).hA("\" />\n");
            }
            else 
            {
                output.hA("  <api:set attr=\"DataModel\" value=\"").hA(dud.GetAttr("DataModel")).hA("\" />\n");
            }

            // PushAttributes defaults to false and is lower-cased, so TRUE is written as true.
            output.hA("  <api:set attr=\"PushAttributes\" value=\"").hA(Wv.wf(dud.GetAttr("PushAttributes"), "false").ToLower()).hA("\" />\n");

            if (!options.Contains("OMITURI"))
            {
                output.hA("  <api:set attr=\"URI\" value=\"").hA(FormatUri(dud.GetAttr("URI"))).hA("\" />\n");
            }

            output.hA("\n");

            // An XPath from the table found above is written as it is; the input XPath is written
            // with EscapeAttributeValue, like the ParentTablePath below.
            if (!Wv.gm(xPath))
            {
                output.hA("  <api:set attr=\"XPath\" value=\"").hA(xPath).hA("\" />\n");
            } 
            else 
            {
                output.hA("  <api:set attr=\"XPath\" value=\"").hA(EscapeAttributeValue(dud.GetAttr("XPath"))).hA("\" />\n");
            }

            // Written only when the table lookup above returned a non-empty parent path.
            if (!Wv.gm(parentTablePath))
            {
                output.hA("  <api:set attr=\"ParentTablePath\" value=\"").hA(EscapeAttributeValue(parentTablePath)).hA("\" />\n");
            }

            output.hA("\n");

            WriteMethods(method, param, contenttype);
            output.hA("</api:script>");
            SaveSchema(c, tablename);
        }

        #region HIDDEN

        /// <summary>
        /// Must run after the QzW call, since it writes one line per buffered column. The table
        /// name goes through EncodeText before becoming the title.
        /// </summary>
        private void WriteHeader(string tablename, bool forRelational)
        {
            output.hA("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");

            output.hA("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from XML. -->\n");

            output.hA("  <api:info title=\"").hA(EncodeText(tablename)).hA("\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
            output.hA("    <!-- You can modify the name, type, and column size here. -->\n");
            foreach (Qzr column in columns)
            {
                WriteColumn(column, forRelational);
            }
            output.hA("  </api:info>\n\n");
        }

        /// <summary>
        /// Pads every segment to a fixed width so the attributes line up in columns from one line
        /// to the next.
        /// </summary>
        private void WriteColumn(Qzr column, bool forRelational)
        {
            // Relational schemas write the name as converted by Wv.IA, while FireItem measured the
            // raw name. If the converted name is longer than the width, the padding loop in
            // PaddedAttribute adds no spaces.
            string tmpColname = forRelational ? Wv.IA(column.columnName, false, true) : column.columnName;

            output.hA("    <attr").hA(PaddedAttribute("ColumnName", tmpColname, "name"));

            output.hA(PaddedAttribute("DataTypeName", column.dataType, "xs:type"));

            // Both readonly strings are 18 characters long, with two trailing spaces after true
            // and one after false, so later attributes stay aligned.
            if (column.isReadOnly)
            {
                output.hA(" readonly=\"true\"  ");
            }
            else
            {
                output.hA(" readonly=\"false\" ");
            }

            if (forRelational)
            {
                if (column.isKey)
                {
                    output.hA(" key=\"true\" ");
                }
                else
                {
                    // Twelve spaces, the same length as the key="true" segment, so keyless rows
                    // stay aligned.
                    output.hA("            ");
                }
            }

            // Attribute uses the key itself as the attribute name, so this writes
            // other:xPath="..." padded to that key's width.
            output.hA(Attribute("other:xPath", column.xPath));

            output.hA(Attribute("other:valueFormat", column.valueFormat));

            if (forRelational)
            {
                output.hA(PaddedAttribute("References", column.references, "references"));
            }

            output.hA(" />\n");
        }

        /// <summary>
        /// Only the GET script does real work: it sets method, optionally contenttype and data,
        /// then calls providerOperation and pushes. The POST, MERGE and DELETE scripts each throw
        /// code 500 inside their call.
        /// </summary>
        private void WriteMethods(string method, string param, string contenttype)
        {
            output.hA("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
            output.hA("  <api:script method=\"GET\">\n");
            output.hA("    <api:set attr=\"method\" value=\"").hA(EscapeAttributeValue(method)).hA("\"/>\n");
            // contenttype is written only when Data is non-empty, so a ContentType given without
            // Data is dropped.
            if (!Wv.gm(param))
            {
                if (!Wv.gm(contenttype))
                {
                    output.hA("    <api:set attr=\"contenttype\" value=\"").hA(EscapeAttributeValue(contenttype)).hA("\"/>\n");
                }
                // Data becomes element text after Wv.gj, without the bracket and backslash
                // escaping that EscapeAttributeValue adds.
                output.hA("    <api:setc attr=\"data\">").hA(Wv.gj(param)).hA("</api:setc>\n");
            }
            output.hA("    <api:call op=\"").hA(providerOperation).hA("\">\n");
            output.hA("      <api:push/>\n");
            output.hA("    </api:call>\n");
            output.hA("  </api:script>\n\n");
            output.hA("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
            output.hA("  <api:script method=\"POST\">\n");
            output.hA("    <api:set attr=\"method\" value=\"POST\"/>\n");
            output.hA("    <api:call op=\"").hA(providerOperation).hA("\">\n");
            output.hA("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
            output.hA("      <api:push/>\n");
            output.hA("    </api:call>\n");
            output.hA("  </api:script>\n\n");
            output.hA("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
            output.hA("  <api:script method=\"MERGE\">\n");
            output.hA("    <api:set attr=\"method\" value=\"PUT\"/>\n");
            output.hA("    <api:call op=\"").hA(providerOperation).hA("\">\n");
            output.hA("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
            output.hA("      <api:push/>\n");
            output.hA("    </api:call>\n");
            output.hA("  </api:script>\n\n");
            output.hA("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
            output.hA("  <api:script method=\"DELETE\">\n");
            output.hA("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
            output.hA("    <api:call op=\"").hA(providerOperation).hA("\">\n");
            output.hA("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
            output.hA("      <api:push/>\n");
            output.hA("    </api:call>\n");
            output.hA("  </api:script>\n\n");
        }

        /// <summary>
        /// Both branches take the same buffer text. The output branch passes it through Wv.xd into
        /// FileData; the stream branch writes it with yi.C as utf-8. The result and the pushed item
        /// are set either way.
        /// </summary>
        private void SaveSchema(MelmeTro.RSBContext c, string tablename)
        {
            string zip;
            if (this.writeToOutput)
            {
                zip = Wv.xd(this.output.ToString());
                c.SetOutput("FileData", zip);
            }
            else
            {
                yi.C(outputStream, this.output.ToString(), "utf-8");
            }

            c.SetOutput("result", "Success");
            c.PushItem("Schema: " + tablename + ".rsd", "The schema was created.");
        }

        #endregion

        #region Helpful

        /// <summary>
        /// Values that Wv.gm reports empty are returned unchanged; all others pass through Wv.gj
        /// twice. FireItem measures widths with this same method, so the recorded widths match what
        /// PaddedAttribute subtracts.
        /// </summary>
        private string EncodeText(string str1)
        {
            string str2;
            if (Wv.gm(str1))
            {
                str2 = str1;
            }
            else
            {
                str2 = Wv.gj(Wv.gj(str1));
            }
            return str2;
        }

        /// <summary>
        /// Backslashes are doubled before the brackets are escaped, so the backslashes added for
        /// brackets are not doubled again. Example, after Wv.gj: a[1]\b becomes a\[1\]\\b.
        /// </summary>
        private string EscapeAttributeValue(string str)
        {
            string result;
            if (Wv.gm(str))
            {
                result = str;
            }
            else
            {
                str = Wv.gj(str);
                str = str.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
                result = str;
            }
            return result;
        }

        /// <summary>
        /// Uses the width key as the written attribute name, with the same padding rules as
        /// PaddedAttribute.
        /// </summary>
        private string Attribute(string str1, string str2)
        {
            return PaddedAttribute(str1, str2, str1);
        }

        /// <summary>
        /// Returns an empty string when the key's width is 0. Otherwise, as long as the encoded
        /// value fits the width, the result is 1 + name length + 3 + width characters: a value
        /// fills its share and spaces pad the rest, while an empty value becomes all spaces.
        /// Example: ColumnName width 8 and name "name" with value Id give name="Id" after one
        /// space, then 6 spaces, 16 in all. An empty value gives 1 + 4 + 3 + 8 = 16 spaces.
        /// </summary>
        private string PaddedAttribute(string str1, string str2, string str3)
        {
            int length = columnWidths.H(str1);

            if (0 == length)
            {
                return "";
            }

            Pkl space = new Pkl(" ");

            str2 = this.EncodeText(str2);
            if (!Wv.gm(str2))
            {
                if (str1.Length > 0)
                {
                    space.hA(str3).hA("=\"").hA(str2).hA("\"");
                }
                length -= str2.Length;
            }
            else
            {
                length += str3.Length + 3;
            }

            for(int i=length; i>0; i--)
            {
                space.hA(" ");
            }
            return space.ToString();
        }

        private string FormatUri(string str)
        {
            string[] values = Wv.cN(str, d);
            Pkl t = new Pkl();

            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                {
                    t.hA(",");
                }

                if (QtM.O(values[i]))
                {
                    t.hA(values[i].Replace("\\", "/"));
                }
                else if (values[i].StartsWith("file://"))
                {
                    t.hA("file://").hA(Wv.W(values[i].Substring(7)));
                }
                else
                {
                    t.hA(Wv.W(values[i]));
                }
            }

            return EscapeAttributeValue(t.ToString());
        }

        /// <summary>
        /// Path choice: FileName is joined to FileLocation, or to due.te() when there is no
        /// location. With no FileName but a FileLocation, the file is named Wv.IA of the table name
        /// plus .rsd. With neither, the context's stream:FileStream object is used, and if that is
        /// null too, the script goes to FileData.
        /// </summary>
        private void OpenOutput(string tablename)
        {
            string filename = dud.GetAttr("FileName");
            string filelocation = duc.GetInput("FileLocation");
            string filepath = null;
            string filepath_default = Wv.wf(filelocation, due.te());

            if (!Wv.gm(filename))
            {
                filepath = Wv.e(filepath_default, filename);
            }
            else if (!Wv.gm(filelocation))
            {
                filename = Wv.IA(tablename, false, true) + ".rsd";
                filepath = Wv.e(filelocation, filename);
            }

            if (filepath != null)
            {
                due.r(ni.U, "CreateSchema");
                // FileMode.Create creates the file or overwrites an existing one at that path.
                this.outputStream = (Plf)yi.C(duc, filepath, FileMode.Create, false);
            } 
            else 
            {
                this.outputStream = (Plf)duc.GetObject("stream:FileStream"); 
                this.writeToOutput = (outputStream == null);
            }
        }

        #endregion

        #region Implementation of MelmeTroOperation

        public string Info()
        {
            string str = "";
            return str;
        }

        #endregion

        #region Implementation of MelmeTro.RSBCallback

        /// <summary>
        /// Throws only when exactly one of uri and xpath is empty; both present or both empty pass.
        /// With flatten true, xpathIsEmpty is always false, so the check reduces to requiring a
        /// uri.
        /// </summary>
        private void ValidateRequest(MelmeTro.RSBItem request, bool flatten)
        {
            bool uriIsEmpty = Wv.gm(request.GetAttr("uri"));
            bool xpathIsEmpty = !flatten && Wv.gm(request.GetAttr("xpath"));

            bool bothEmpty = uriIsEmpty && xpathIsEmpty;
            bool eitherEmpty = uriIsEmpty || xpathIsEmpty;

            if (eitherEmpty && !bothEmpty)
            {
                throw new MelmeTro.RSBException("XMLConnection", "A URI, JSONPath, and either a FileLocation or FileName parameter must be specified.");
            }
        }

        /// <summary>
        /// Called once per item reported during the QzW run. It copies the item's fields into a Qzr
        /// and raises each tracked width to the encoded length of that attribute. Null attributes
        /// are skipped, and an empty one has length 0, so it never raises a width.
        /// </summary>
        public void FireItem(MelmeTro.RSBItem c)
        {
            Qzr column = new Qzr();

            column.columnName = c.GetAttr("ColumnName");
            column.dataType = c.GetAttr("DataTypeName");

            // Both flags default to false when the attribute is missing.
            column.isReadOnly = Wv.wv(c.GetAttr("IsReadOnly"), false);
            column.isKey = Wv.wv(c.GetAttr("IsKey"), false);

            column.xPath = c.GetAttr("other:xPath");
            column.valueFormat = c.GetAttr("other:valueFormat");

            column.references = c.GetAttr("References");

            foreach (String key in widthAttributes)
            {
                String value = c.GetAttr(key);

                if (value == null)
                {
                    continue;
                }

                int length = EncodeText(value).Length;

                if (length > columnWidths.H(key))
                {
                    columnWidths.Rf(key, length);
                }
            }

            this.columns.Add(column);
        }
        #endregion
    }

    /// <summary>
    /// Plain holder for one column. Fields start as empty strings and false, and FireItem
    /// overwrites them with whatever GetAttr returns, null included.
    /// </summary>
    internal sealed class Qzr
    {
        internal string columnName = "";

        internal string dataType = "";

        internal bool isReadOnly = false;

        internal bool isKey = false;

        internal string xPath = "";

        internal string valueFormat = "";

        internal string references = "";

        public Qzr()
        {
        }
    }
}

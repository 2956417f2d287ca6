/*
 * Three operation classes are built on VLT. VLf generates an .rsd schema script. It runs a VLX
 * call that feeds rows back through FireItem into m_rows, derives columns from those rows,
 * measures every column field so attributes can be padded into aligned text, appends the
 * api:script markup to the shared sb writer, then writes the result to a stream or returns it as
 * the FileData output. VLI calls initialize and implicitClose and swallows any exception. VLY runs
 * reads: it either resumes an iterator kept in the state store under an iterator id, or prepares
 * capabilities for a fresh query and calls VLT helpers with itself as the callback. VLf and VLY
 * both branch on the BackwardsCompatibilityMode capability.
 */
using System;

using MelmeTro;
using System.IO;

namespace dwo240f
{
	#region VLf
	/// <summary>
	/// Generation state lives in fields: m_rows, m_maxLengths, sb and fileStream. Nothing here
	/// clears m_rows or sb, so a second Exec on the same instance would append to the earlier rows
	/// and script text.
	/// </summary>
	internal class VLf : VLT, MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
        /// <summary>
        /// Set by openFileStream. When it is non-null, writeToDataLocation writes the script to it
        /// and the finally block in Exec closes it. It stays null if generation throws before
        /// openFileStream runs.
        /// </summary>
        private JDW fileStream;
        /// <summary>
        /// Kept in a field rather than a local because computeMaxLengths and addColumn read it
        /// later to choose which column property holds the XPath. It must therefore be set before
        /// either of them runs.
        /// </summary>
        private bool isBackwardsCompatibilityMode;
        public void Exec(MelmeTro.RSBContext context)
        {
            initialize(context);

            g_logger.Log(LoggingLevel.Verbose, "CreateSchema");
            
            this.isBackwardsCompatibilityMode = LA.LS(this.capabilities.GetAttr("BackwardsCompatibilityMode"), false);
            bool a;
            // The whole generation path runs inside try so the stream opened near its end is
            // closed even when a later step throws.
            try
            {
                a = !this.isBackwardsCompatibilityMode;
                if (!a)
                {
                    backwardsCompatibilityCreateSchema(context);
                }
                else
                {
                    normalCreateSchema(context);
                }
            }
            finally
            {
                a = this.fileStream == null;
                if (!a)
                {
                    // Exceptions from Close are swallowed here. An exception thrown out of finally
                    // would replace the one still propagating from the try block.
                    try
                    {
                        this.fileStream.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Legacy layout. XPath is required and is written as RepeatElement, the uri line uses
        /// lowercase "uri", and no XMLFormat, DataModel, PushAttributes or ParentTablePath lines
        /// are written. The order matters: the VLX call fills m_rows, getCols reads m_rows,
        /// computeMaxLengths must run before addComments because the padding depends on
        /// m_maxLengths, and openFileStream runs only after the script text is complete.
        /// </summary>
        public void backwardsCompatibilityCreateSchema(MelmeTro.RSBContext context)
        {
            // Passing false makes the xpath check in checkRequiredProperties apply.
            checkRequiredProperties(this.capabilities, false);
            string text = LA.LU(this.capabilities.GetAttr("Method"), "GET").ToUpper();
            string text2 = this.capabilities.GetAttr("Data");
            string text3 = this.capabilities.GetAttr("ContentType");
            string text4 = this.capabilities.GetAttr("TableName");
            bool a = LA.LS(this.capabilities.GetAttr("WriteToFile"), true);
            string text5 = this.g_logger.getDataLocation();
            // This check runs before the VLX call, so a missing Location fails before any data is
            // fetched.
            checkWriteFileDataLocation(a, text5);
            this.capabilities.SetAttr("table", text4);
            // Passing this as the callback routes every item VLX fires into m_rows through
            // FireItem.
            context.Call(new VLX(), this.capabilities, this);
            DDW[] cols = getCols(text4);
            computeMaxLengths(cols);
            addComments(cols, text4, false);
            this.sb.Append("  <api:set attr=\"uri\" value=\"" + convertedURI(this.capabilities.GetAttr("URI")) + "\" />\n\n");
            this.sb.Append("  <!-- Column XPaths are relative to a RepeatElement that splits the XML into rows. -->\n");
            // The XPath value goes through convertEscapesPath, so brackets and backslashes in it
            // are written escaped.
            this.sb.Append("  <api:set attr=\"RepeatElement\" value=\"" + convertEscapesPath(this.capabilities.GetAttr("XPath")) + "\" />\n\n");
            generateSchemaFileCallMethods(text, text2, text3);
            this.sb.Append("</api:script>");
            openFileStream(text4, a, text5);
            writeToDataLocation(context, text4);
        }
        /// <summary>
        /// Normal layout. Generation options are read first, a stored table definition may supply
        /// the xpath and parent path, and columns are written as an XML view, which adds key and
        /// References attributes and passes names through LA.oK. The call order matches the legacy
        /// method.
        /// </summary>
        public void normalCreateSchema(MelmeTro.RSBContext context)
        {
            // Passing true skips the xpath requirement, because a stored definition or the XPath
            // capability can supply the value later.
            checkRequiredProperties(this.capabilities, true);
            string text = LA.LU(this.capabilities.GetAttr("Method"), "GET").ToUpper();
            string text2 = this.capabilities.GetAttr("Data");
            string text3 = this.capabilities.GetAttr("ContentType");
            string text4 = this.capabilities.GetAttr("TableName");
            bool a = LA.LS(this.capabilities.GetAttr("WriteToFile"), true);
            string text5 = this.g_logger.getDataLocation();
            checkWriteFileDataLocation(a, text5);
            this.capabilities.SetAttr("table", text4);
            gEA<string> @string = new gEA<string>();
            // Upper-casing happens before LA.NS, so the Contains checks below compare against
            // upper-case option names.
            string[] array = LA.NS(LA.LU(this.capabilities.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
            for (int i = 0; i < array.Length; i++)
            {
                string item = array[i];
                @string.Add(item);
            }
            if (@string.Contains("XPATHOUTPUTPREFIX"))
            {
                // This is set before the VLX call so that the call sees it in capabilities.
                this.capabilities.SetAttr("xpathoutputprefix", "true");
            }
            context.Call(new VLX(), this.capabilities, this);
            DDW[] cols = getCols(text4);
            computeMaxLengths(cols);
            string xpath = null;
            string text6 = null;
            // A failing lookup is ignored. xpath and text6 keep their null values for the checks
            // further down.
            try
            {
                DJf tableDef = IO.S(context, text4, false);
                xpath = tableDef.ML("xpath");
                text6 = tableDef.ML("parenttablepath");
            }
            catch (System.Exception)
            {
            }
            addComments(cols, text4, true);
            // Only an XMLFormat that upper-cases to XMLTABLE writes the XMLFormat line. Any other
            // value writes the DataModel line instead.
            bool a2 = LA.LU(this.capabilities.GetAttr("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE");
            if (a2)
            {
                this.sb.Append("  <api:set attr=\"XMLFormat\" value=\"" + this.capabilities.GetAttr("XMLFormat") + "\" />\n");
            }
            else
            {
                this.sb.Append("  <api:set attr=\"DataModel\" value=\"" + this.capabilities.GetAttr("DataModel") + "\" />\n");
            }
            this.sb.Append("  <api:set attr=\"PushAttributes\" value=\"" + LA.LU(this.capabilities.GetAttr("PushAttributes"), "false").ToLower() + "\" />\n");
            // The OMITURI option removes the URI line from the generated script.
            bool flag = @string.Contains("OMITURI");
            if (!flag)
            {
                this.sb.Append("  <api:set attr=\"URI\" value=\"" + convertedURI(this.capabilities.GetAttr("URI")) + "\" />\n");
            }
            this.sb.Append("\n");
            // A stored-definition xpath wins; otherwise the XPath capability is written. The
            // capability value passes through convertEscapesPath here.
            if (LA.Gh(xpath) == false)
            {
                this.sb.Append("  <api:set attr=\"XPath\" value=\"" + xpath + "\" />\n");
            }
            else
            {
                this.sb.Append("  <api:set attr=\"XPath\" value=\"" + convertEscapesPath(this.capabilities.GetAttr("XPath")) + "\" />\n");
            }
            // The parent path from the stored definition is escaped through convertEscapesPath,
            // unlike the stored xpath written above.
            if (LA.Gh(text6) == false)
            {
                this.sb.Append("  <api:set attr=\"ParentTablePath\" value=\"" + convertEscapesPath(text6) + "\" />\n");
            }
            this.sb.Append("\n");
            generateSchemaFileCallMethods(text, text2, text3);
            this.sb.Append("</api:script>");
            // The file is opened only after the script text is complete, so a failure during
            // generation leaves no partly written output.
            openFileStream(text4, a, text5);
            writeToDataLocation(context, text4);
        }
        public string Info()
        {
            string text = "";
            return text;
        }
        /// <summary>
        /// uri is always required. xpath is required only when isNormalCreateSchema is false, which
        /// matches the second error message.
        /// </summary>
        private void checkRequiredProperties(MelmeTro.RSBItem capabilities, bool isNormalCreateSchema)
        {
            bool a = !LA.Gh(capabilities.GetAttr("uri"));
            if (!a)
            {
                throw new MelmeTro.RSBException("XMLConnection", "A URI must be specified using the connection property or procedure parameter.");
            }
            // In normal mode the || short-circuits, so the xpath check never fails.
            a = (isNormalCreateSchema || !LA.Gh(capabilities.GetAttr("xpath")));
            if (!a)
            {
                throw new MelmeTro.RSBException("XMLConnection", "When BackwardsCompatibilityMode=true, XPath must be specified using the connection property or procedure parameter.");
            }
        }

        /// <summary>
        /// Callback for the VLX call in both create paths. Every fired item is kept, without
        /// filtering, for getCols.
        /// </summary>
        public void FireItem(MelmeTro.RSBItem i)
        {
            this.m_rows.Add(i);
        }
        /// <summary>
        /// Builds columns from the collected rows through gqC. An empty result throws, so
        /// generation stops before any file is opened.
        /// </summary>
        private DDW[] getCols(string tableName)
        {
            gqC gqC = new gqC(this.g_logger, null);
            DDW[] array = gqC.getResultColumns(tableName, this.m_rows, false);
            bool a = array.Length == 0;
            if (a)
            {
                throw new MelmeTro.RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
            }
            return array;
        }
        /// <summary>
        /// Opens the root api:script element and the api:info block, writes one attr line per
        /// column, then closes api:info. The root element stays open; each create method closes it
        /// after generateSchemaFileCallMethods.
        /// </summary>
        private void addComments(DDW[] cols, string tableName, bool isXMLView)
        {
            this.sb.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
            this.sb.Append("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from XML. -->\n");
            this.sb.Append("  <api:info title=\"" + escapeColDefEntity(tableName) + "\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
            this.sb.Append("    <!-- You can modify the name, type, and column size here. -->\n");
            DDW[] array = cols;
            for (int i = 0; i < array.Length; i++)
            {
                DDW item = array[i];
                addColumn(item, isXMLView);
            }
            this.sb.Append("  </api:info>\n\n");
        }
        /// <summary>
        /// Each attribute is built by generateXMLAttributes, which pads it to the widest value
        /// measured in computeMaxLengths so the attr lines align. The keys passed here must be the
        /// same ones measured there. A measured width of zero drops that attribute from every line,
        /// for example when no column has a valueFormat.
        /// </summary>
        private void addColumn(DDW column, bool isXMLView)
        {
            string value = isXMLView ? LA.oK(column.U(), false, true) : column.U();
            InternalWriter sb = this.sb;
            sb.Append("    <attr" + generateXMLAttributes("ColumnName", value, "name"));
            this.sb.Append(generateXMLAttributes("DataTypeName", gWf.EM(column.b()), "xs:type"));
            // IO.Qw returns at least three strings, read here as size, precision and scale by
            // index 0, 1 and 2.
            string[] array = IO.Qw(column);
            this.sb.Append(generateXMLAttributes("ColumnSize", array[0], "columnsize"));
            this.sb.Append(generateXMLAttributes("precision", array[1], "precision"));
            this.sb.Append(generateXMLAttributes("scale", array[2], "scale"));
            // Both readonly variants are 18 characters wide. ' readonly="true"' is 16 characters
            // plus two trailing spaces, and ' readonly="false"' is 17 plus one, so later
            // attributes stay aligned.
            bool flag = column.sO();
            if (flag)
            {
                this.sb.Append(" readonly=\"true\"  ");
            }
            else
            {
                this.sb.Append(" readonly=\"false\" ");
            }
            flag = isXMLView;
            if (flag)
            {
                // Columns without a key get a run of blanks instead, so the XPath attribute that
                // follows stays in line with rows that have one.
                flag = column.sq();
                if (flag)
                {
                    this.sb.Append(" key=\"true\" ");
                }
                else
                {
                    this.sb.Append("            ");
                }
            }
            // The column property name for the XPath depends on the mode. The written attribute is
            // other:xPath in both cases, so its width key stays the same.
            flag = this.isBackwardsCompatibilityMode;
            if (flag)
            {
                this.sb.Append(escapeXMLAttribute("other:xPath", column.ML("other:xPath")));
            }
            else
            {
                this.sb.Append(escapeXMLAttribute("other:xPath", column.ML("xPath")));
            }
            this.sb.Append(escapeXMLAttribute("other:valueFormat", column.ML("valueFormat")));
            flag = isXMLView;
            // References are written only in the XML view, which is used only by
            // normalCreateSchema.
            if (flag)
            {
                this.sb.Append(generateXMLAttributes("References", column.sw(), "references"));
            }
            this.sb.Append(" />\n");
        }
        /// <summary>
        /// Writes four api:script blocks for GET, POST, MERGE and DELETE, each calling
        /// availableOperation. Only GET pushes results. The other three throw code 500 inside the
        /// call before their push. The MERGE block sets the method to PUT.
        /// </summary>
        private void generateSchemaFileCallMethods(string method, string data, string contentType)
        {
            this.sb.Append("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
            this.sb.Append("  <api:script method=\"GET\">\n");
            this.sb.Append("    <api:set attr=\"method\" value=\"" + convertEscapesPath(method) + "\"/>\n");
            // contenttype is nested under the data check, so a content type given without data is
            // not written.
            bool flag = LA.Gh(data) == false;
            if (flag)
            {
                flag = LA.Gh(contentType) == false;
                if (flag)
                {
                    this.sb.Append("    <api:set attr=\"contenttype\" value=\"" + convertEscapesPath(contentType) + "\"/>\n");
                }
                // data passes through LA.Gv only. Unlike attribute values, it gets no bracket or
                // backslash escaping.
                this.sb.Append("    <api:setc attr=\"data\">" + LA.Gv(data) + "</api:setc>\n");
            }
            this.sb.Append("    <api:call op=\"" + this.availableOperation + "\">\n");
            this.sb.Append("      <api:push/>\n");
            this.sb.Append("    </api:call>\n");
            this.sb.Append("  </api:script>\n\n");
            this.sb.Append("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
            this.sb.Append("  <api:script method=\"POST\">\n");
            this.sb.Append("    <api:set attr=\"method\" value=\"POST\"/>\n");
            this.sb.Append("    <api:call op=\"" + this.availableOperation + "\">\n");
            this.sb.Append("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
            this.sb.Append("      <api:push/>\n");
            this.sb.Append("    </api:call>\n");
            this.sb.Append("  </api:script>\n\n");
            this.sb.Append("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
            this.sb.Append("  <api:script method=\"MERGE\">\n");
            this.sb.Append("    <api:set attr=\"method\" value=\"PUT\"/>\n");
            this.sb.Append("    <api:call op=\"" + this.availableOperation + "\">\n");
            this.sb.Append("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
            this.sb.Append("      <api:push/>\n");
            this.sb.Append("    </api:call>\n");
            this.sb.Append("  </api:script>\n\n");
            this.sb.Append("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
            this.sb.Append("  <api:script method=\"DELETE\">\n");
            this.sb.Append("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
            this.sb.Append("    <api:call op=\"" + this.availableOperation + "\">\n");
            this.sb.Append("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
            this.sb.Append("      <api:push/>\n");
            this.sb.Append("    </api:call>\n");
            this.sb.Append("  </api:script>\n\n");
        }
        /// <summary>
        /// With no stream, the script passes through LA.sW and is returned as the FileData output.
        /// Otherwise it is written to the stream as utf-8. Either way the result output is Success
        /// and one item naming "&lt;table&gt;.rsd" is pushed.
        /// </summary>
        private void writeToDataLocation(MelmeTro.RSBContext context, string tableName)
        {
            bool flag = this.fileStream == null;
            if (flag)
            {
                string @string = LA.sW(this.sb.ToString());
                context.SetOutput("FileData", @string);
            }
            else
            {
                gsA.a((Stream)this.fileStream, this.sb.ToString(), "utf-8");
            }
            context.SetOutput("result", "Success");
            context.PushItem("Schema: " + tableName + ".rsd", "The schema was created.");
        }
        /// <summary>
        /// LA.Gv is applied twice to any value for which LA.Gh is false. Other values, including
        /// whatever LA.Gh accepts, are returned unchanged.
        /// </summary>
        private string escapeColDefEntity(string orgString)
        {
            string result;
            bool flag = LA.Gh(orgString);
            if (flag)
            {
                result = orgString;
            }
            else
            {
                result = LA.Gv(LA.Gv(orgString));
            }
            return result;
        }
        /// <summary>
        /// After LA.Gv, backslashes are doubled first and brackets escaped second, so the
        /// backslashes added before brackets are not doubled again. For example, a[1]\b becomes
        /// a\[1\]\\b.
        /// </summary>
        private string convertEscapesPath(string val)
        {
            string result;
            bool flag = LA.Gh(val);
            if (flag)
            {
                result = val;
            }
            else
            {
                val = LA.Gv(val);
                val = val.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
                result = val;
            }
            return result;
        }
        /// <summary>
        /// attrName serves both as the width key in m_maxLengths and as the written XML attribute
        /// name.
        /// </summary>
        private string escapeXMLAttribute(string attrName, string atrValue)
        {
            string result = generateXMLAttributes(attrName, atrValue, attrName);
            return result;
        }
        /// <summary>
        /// The width num is the widest escaped value for attrType. A non-empty value writes
        /// name="value" and pads with num minus the value length. An empty value writes no
        /// attribute but pads num + name length + 3 spaces, covering '=' and two quotes. For "name"
        /// with width 8, an empty slot gets 15 spaces, the same as name="xxxxxxxx" (4 + 2 + 8 + 1).
        /// </summary>
        private string generateXMLAttributes(string attrType, string attrValue, string xmlAttrName)
        {
            int num = this.m_maxLengths.S(attrType);
            // A zero width means no column had a non-empty value for this key, so the attribute
            // and its padding are omitted entirely.
            bool flag = num == 0;
            string result;
            if (flag)
            {
                result = "";
            }
            else
            {
                InternalWriter eyq = new InternalWriter(" ");
                // The value is escaped before measuring, matching addMaxLength, which also
                // measures the escaped form.
                attrValue = escapeColDefEntity(attrValue);
                flag = !LA.Gh(attrValue);
                int num2;
                if (flag)
                {
                    flag = attrType.Length > 0;
                    if (flag)
                    {
                        eyq.Append(xmlAttrName).Append("=\"").Append(attrValue).Append("\"");
                    }
                    num2 = attrValue.Length;
                }
                else
                {
                    num2 = 0;
                    num += xmlAttrName.Length + 3;
                }
                for (int i = num2; i < num; i++)
                {
                    eyq.Append(" ");
                }
                result = eyq.ToString();
            }
            return result;
        }
        private string convertedURI(string URI)
        {
            string[] array = LA.NS(URI, this.g_delimiters);
            InternalWriter eyq = new InternalWriter();
            for (int i = 0; i < array.Length; i++)
            {
                bool flag = i > 0;
                if (flag)
                {
                    eyq.Append(",");
                }
                flag = VVI.y(array[i]);
                if (flag)
                {
                    eyq.Append(array[i].Replace("\\", "/"));
                }
                else
                {
                    flag = array[i].StartsWith("file://");
                    if (flag)
                    {
                        eyq.Append("file://").Append(LA.G(array[i].Substring(7)));
                    }
                    else
                    {
                        eyq.Append(LA.G(array[i]));
                    }
                }
            }
            string result = convertEscapesPath(eyq.ToString());
            return result;
        }
        /// <summary>
        /// The FileName capability, or the table name through LA.oK plus ".rsd", is combined with
        /// dataLocation through LA.LL. With WriteToFile, gsA.a opens the path with mode 2.
        /// Otherwise the stream comes from the "stream:FileStream" object. If that object is null,
        /// writeToDataLocation returns the script as FileData instead.
        /// </summary>
        private void openFileStream(string tableName, bool writeToFile, string dataLocation)
        {
            string text = LA.LU(this.capabilities.GetAttr("FileName"), LA.oK(tableName, false, true) + ".rsd");
            string p = LA.LL(dataLocation, text);
            bool flag = writeToFile;
            if (flag)
            {
                this.fileStream = (JDW)gsA.a(this.g_streamOutput, p, 2, false);
            }
            else
            {
                this.fileStream = (JDW)this.g_streamOutput.GetObject("stream:FileStream");
            }
        }
        /// <summary>
        /// The Location check applies only when writing to a file. In that case a value for which
        /// LA.Gh is true throws, and otherwise a warning is logged.
        /// </summary>
        private void checkWriteFileDataLocation(bool writeToFile, string dataLocation)
        {
            bool flag = writeToFile;
            if (flag)
            {
                flag = LA.Gh(dataLocation);
                if (flag)
                {
                    throw hN.w("JSON", LA.EY("The connection property '{0}' must be specified.", "Location"), new object[0]);
                }
                g_logger.Log(LoggingLevel.Warning, "CreateSchema");
            }
        }
        /// <summary>
        /// Makes one pass over all columns before any attr line is written, so that each field's
        /// width is the maximum across all columns. It must run before addComments.
        /// </summary>
        private void computeMaxLengths(DDW[] cols)
        {
            DDW[] array = cols;
            for (int i = 0; i < array.Length; i++)
            {
                DDW column = array[i];
                addMaxLength("ColumnName", column.U());
                addMaxLength("DataTypeName", gWf.EM(column.b()));
                // Size, precision and scale are measured from the column's own numbers, while
                // addColumn writes the strings returned by IO.Qw.
                addMaxLength("ColumnSize", "" + column.j());
                addMaxLength("precision", "" + column.p());
                addMaxLength("scale", "" + column.t());
                bool flag = this.isBackwardsCompatibilityMode;
                if (flag)
                {
                    addMaxLength("other:xPath", column.ML("other:xpath"));
                }
                else
                {
                    addMaxLength("other:xPath", column.ML("xpath"));
                }
                addMaxLength("other:valueFormat", column.ML("valueFormat"));
                addMaxLength("References", column.sw());
            }
        }
        /// <summary>
        /// Every key is registered with width 0 even when the value is null, and the key then keeps
        /// the longest escaped length seen. For example, values "id", "name" and then null leave a
        /// width of 4.
        /// </summary>
        private void addMaxLength(string fieldName, string fieldValue)
        {
            bool flag = !this.m_maxLengths.ContainsKey(fieldName);
            if (flag)
            {
                this.m_maxLengths.put(fieldName, 0);
            }
            flag = fieldValue == null;
            if (!flag)
            {
                int num = escapeColDefEntity(fieldValue).Length;
                flag = (num <= this.m_maxLengths.S(fieldName));
                if (!flag)
                {
                    this.m_maxLengths.put(fieldName, num);
                }
            }
        }
        /// <summary>
        /// Filled only by FireItem during the VLX call and read by getCols.
        /// </summary>
        private gEA<MelmeTro.RSBItem> m_rows = new gEA<MelmeTro.RSBItem>();
        private DPL<string, int> m_maxLengths = new DPL<string, int>();
        /// <summary>
        /// Shared writer that every append method in VLf writes into, in call order.
        /// </summary>
        private InternalWriter sb = new InternalWriter();
		/// <summary>
		/// Operation name written into each api:call element of the generated script.
		/// </summary>
		protected internal string availableOperation = "xmlproviderGet";
		private static string[] COL_TYPE = new string[]
		{
			"ColumnName",
			"DataTypeName",
			"References",
			"other:xPath",
			"other:valueFormat"
		};
	}
	#endregion

	#region VLI
	/// <summary>
	/// Exec calls initialize and then implicitClose. Any exception from either call is caught and
	/// discarded, so Exec does not throw to its caller.
	/// </summary>
	internal class VLI : VLT, MelmeTro.RSBOperation
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			try
			{
				initialize(context);
				implicitClose();
			}
			catch (System.Exception)
			{
			}
		}
		public string Info()
		{
			string text = "";
			return text;
		}
	}
	#endregion

	#region VLY
	/// <summary>
	/// Exec runs execV1 when BackwardsCompatibilityMode is set and execV2 otherwise. Fresh queries
	/// pass this as the callback, so FireItem pushes their rows. A resumed iterator instead
	/// continues through VLT.t.
	/// </summary>
	internal class VLY : VLT, MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
		private bool isDone;
		public string Info()
		{
			string text = "";
			return text;
		}
		public void Exec(MelmeTro.RSBContext context)
		{
			initialize(context);
			bool flag = !LA.LS(this.capabilities.GetAttr("BackwardsCompatibilityMode"), false);
			if (!flag)
			{
				execV1(context);
			}
			else
			{
				execV2(context);
			}
		}
		/// <summary>
		/// The iterator id is "XML-" plus the IO.aR result. It is stored in capabilities and keys
		/// the state store, so a later call with the same id can resume the stored m_result instead
		/// of querying again.
		/// </summary>
		public void execV1(MelmeTro.RSBContext context)
		{
			string text = "XML-" + IO.aR(context, this.capabilities);
			this.capabilities.SetAttr("iteratorid", text);
			// b is the fallback passed with the enablepaging capability. It is true only when
			// outputTable exists, its kind is neither Dsf.aa nor Dsf.ab, and K() is false.
			bool b = this.outputTable != null && this.outputTable.U() != Dsf.aa && this.outputTable.U() != Dsf.ab && !this.outputTable.K();
			this.enablePaging = LA.LS(this.capabilities.GetAttr("enablepaging"), b);
			gEL stateStore = (gEL)context.GetObject("statestore");
			VMg state = (VMg)stateStore.qY(text);
			bool flag = state != null;
			if (flag)
			{
				this.m_result = state.a;
			}
			else
			{
				this.m_result = null;
			}
			// Resuming needs a stored result and paging switched off. With paging on, the query
			// path below runs even when state exists. A resumed result either continues through
			// VLT.t or is ended when HasNext is false.
			flag = (this.m_result == null || this.enablePaging);
			if (!flag)
			{
				flag = this.m_result.HasNext();
				if (flag)
				{
					VLT.t(this.g_streamOutput, this.capabilities, this.m_result);
				}
				else
				{
					this.m_result.End();
				}
			}
			else
			{
				this.capabilities.SetAttr("usevectoritems", "TRUE");
				this.capabilities.SetAttr("getallrepeatelementtags", LA.LU(this.capabilities.GetAttr("getallrepeatelementtags"), "FALSE"));
				flag = this.enablePaging;
				if (flag)
				{
					// pushrowsnext is always the inverse of enablePaging.
					this.capabilities.SetAttr("pushrowsnext", "FALSE");
				}
				else
				{
					this.capabilities.SetAttr("pushrowsnext", "TRUE");
				}
				// When no repeatelement is set, each piece LA.oj returns from the ';'-separated
				// xpath becomes repeatelement at index 0, 1 and so on.
				flag = (this.capabilities.GetAttrCount("repeatelement") == 0 && !LA.Gh(this.capabilities.GetAttr("xpath")));
				if (flag)
				{
					int num = 0;
					string[] array = LA.oj(this.capabilities.GetAttr("xpath"), true, ";");
					for (int i = 0; i < array.Length; i++)
					{
						string item = array[i];
						this.capabilities.SetAttr("repeatelement", item, num);
						num++;
					}
				}
				// K() true takes the stored-procedure path, whose columns come from
				// getStoredProcedureColumns.
				flag = this.outputTable.K();
				if (flag)
				{
					VMD columns = getStoredProcedureColumns();
					addSplitAggregates(this.capabilities, columns);
					call(this.g_streamOutput, columns, this.capabilities, this, !this.enablePaging);
				}
				else
				{
					gYX query = this.outputTable.b();
					DsJ table = query.uM();
					string text2 = table.e();
					// When VVI.y accepts the uri, VVI.c given the table name may supply a
					// replacement. Only a result for which LA.Gh is false replaces it.
					flag = VVI.y(this.capabilities.GetAttr("uri"));
					if (flag)
					{
						string text3 = VVI.c(this.g_streamOutput, text2);
						flag = LA.Gh(text3) == false;
						if (flag)
						{
							this.capabilities.SetAttr("uri", text3);
						}
					}
					DDW[] cols = IO.t(this.g_logger, table.S(), table.l(), table.e());
					VMD columns = new VMD(cols);
					addSplitAggregates(this.capabilities, columns);
					this.capabilities.SetAttr("query:table", table.e());
					bool b2 = this.outputTable.U() == Dsf.ac || this.outputTable.U() == Dsf.ae || this.outputTable.U() == Dsf.ad || this.outputTable.U() == Dsf.af;
					this.isDone = !b2;
					call(this.g_streamOutput, columns, this.capabilities, this, !this.enablePaging);
					flag = this.isDone;
					if (!flag)
					{
						this.g_streamOutput.SetOutput("@affectedrows", "1");
						this.g_streamOutput.PushItem();
					}
				}
			}
		}
		/// <summary>
		/// For each column whose valueformat equals "aggregate", ignoring case, the lower-cased
		/// xPath and name are appended to splitaggregatepath and splitaggregatename. Both lists are
		/// appended in column order, so equal positions describe the same column.
		/// </summary>
		private void addSplitAggregates(MelmeTro.RSBItem capabilities, VMD cols)
		{
			int num = cols.y();
			for (int i = 0; i < num; i++)
			{
				string text = LA.LU(cols.a(i, "other:valueformat"), "");
				bool flag = !text.ToLower().Equals("aggregate");
				if (!flag)
				{
					string str = LA.LU(cols.a(i, "other:xPath"), "").ToLower();
					string str2 = cols.o(i);
					capabilities.AppendAttr("splitaggregatepath", str);
					capabilities.AppendAttr("splitaggregatename", str2.ToLower());
				}
			}
		}
		/// <summary>
		/// Resumes like execV1. When the iterator is exhausted, it also applies any stored updates.
		/// Without paging it may set pusherrorsinresultset. A null outputTable runs a Vuf call.
		/// Otherwise the column setup depends on XMLTABLE, an xpath data model, or the default
		/// model.
		/// </summary>
		public void execV2(MelmeTro.RSBContext context)
		{
			string text = "XML-" + IO.aR(context, this.capabilities);
			this.capabilities.SetAttr("iteratorid", text);
			bool b = this.outputTable != null && this.outputTable.U() != Dsf.aa && this.outputTable.U() != Dsf.ab && !this.outputTable.K();
			this.enablePaging = LA.LS(this.capabilities.GetAttr("enablepaging"), b);
			gEL stateStore = (gEL)context.GetObject("statestore");
			VMg state = (VMg)stateStore.qY(text);
			bool flag = state != null;
			if (flag)
			{
				this.m_result = state.a;
			}
			else
			{
				this.m_result = null;
			}
			flag = (this.m_result == null || this.enablePaging);
			if (!flag)
			{
				flag = this.m_result.HasNext();
				if (flag)
				{
					VLT.t(this.g_streamOutput, this.capabilities, this.m_result);
				}
				else
				{
					this.m_result.End();
					// state cannot be null here, because m_result was non-null and was taken from
					// state.
					Vuf updates = state.D;
					flag = updates != null;
					if (flag)
					{
						i(updates);
					}
				}
			}
			else
			{
				flag = this.enablePaging;
				if (flag)
				{
					this.capabilities.SetAttr("pushrowsnext", "FALSE");
				}
				else
				{
					this.capabilities.SetAttr("pushrowsnext", "TRUE");
					bool flag2 = K(this.g_streamOutput, this.capabilities);
					if (flag2)
					{
						this.capabilities.SetAttr("pusherrorsinresultset", "TRUE");
					}
				}
				flag = (this.outputTable == null);
				if (flag)
				{
					Vuf vuf = new Vuf();
					vuf.n(dtk);
					// With no output table, the call goes through a new Vuf with this as the
					// callback.
					this.g_streamOutput.Call(new Vuf(), this.capabilities, this);
				}
				else
				{
					flag = this.outputTable.K();
					if (flag)
					{
						flag = (this.capabilities.GetAttrCount("repeatelement") == 0 && !LA.Gh(this.capabilities.GetAttr("xpath")));
						if (flag)
						{
							int num = 0;
							string[] array = LA.oj(this.capabilities.GetAttr("xpath"), true, ";");
							for (int i = 0; i < array.Length; i++)
							{
								string item = array[i];
								this.capabilities.SetAttr("repeatelement", item, num);
								num++;
							}
						}
						VMD columns = getStoredProcedureColumns();
						addSplitAggregates(this.capabilities, columns);
						call(this.g_streamOutput, columns, this.capabilities, this, !this.enablePaging);
					}
					else
					{
						// The data model comes from the datamodel capability when that is set,
						// otherwise from g_logger.Wu. flag3 selects the xpath model when the value
						// upper-cases to SBA_DataModelTypeXpath.
						flag = LA.Gh(this.capabilities.GetAttr("datamodel")) == false;
						bool flag3;
						string text2;
						if (flag)
						{
							text2 = LA.LU(this.capabilities.GetAttr("datamodel"), VLT.SBA_DestinationTypeDataModel);
							flag3 = text2.ToUpper().Equals(VLT.SBA_DataModelTypeXpath);
						}
						else
						{
							text2 = LA.LU(this.g_logger.Wu("DataModel"), VLT.SBA_DestinationTypeDataModel);
							flag3 = text2.ToUpper().Equals(VLT.SBA_DataModelTypeXpath);
						}
						gYX query = this.outputTable.b();
						DsJ table = query.uM();
						this.capabilities.SetAttr("query:table", table.e());
						flag = LA.LU(this.capabilities.GetAttr("xmlformat"), "XML").ToUpper().Equals("XMLTABLE");
						if (flag)
						{
							DJf tableDef;
							// The definition is required here. RSBException is rethrown unchanged
							// and any other exception is wrapped in EM before VLT.p applies the
							// definition.
							try
							{
								tableDef = IO.S(context, table.e(), true);
							}
							catch (MelmeTro.RSBException)
							{
								throw;
							}
							catch (System.Exception ex)
							{
								throw new EM(ex);
							}
							VLT.p(this.capabilities, tableDef);
						}
						else
						{
							flag = flag3;
							if (flag)
							{
								string text3 = "";
								string text4 = "";
								string text5 = "";
								string text6 = "";
								// For the table "a.b.c", num2 is 3, so text4 is "c". num3 is 1, so
								// text3 is "a" and text5 is "b.c", and because 1 < 3, text6 is
								// "b". For "a.c", text6 stays empty. A name with no dot, or whose
								// only dot is at index 0, leaves all four empty.
								int num2 = table.e().LastIndexOf('.');
								flag = (num2 > 0);
								if (flag)
								{
									text4 = table.e().Substring(num2 + 1);
									int num3 = table.e().IndexOf('.');
									text3 = table.e().Substring(0, num3);
									text5 = table.e().Substring(num3 + 1);
									flag = (num3 < num2);
									if (flag)
									{
										text6 = table.e().Substring(num3 + 1, num2 - num3 - 1);
									}
								}
								string text7 = null;
								string text8 = null;
								try
								{
									DJf tableDef;
									if (LA.Gh(text4))
									{
										tableDef = IO.S(context, table.e(), true);
									}
									else
									{
										tableDef = IO.S(context, text4, true);
									}
									text7 = tableDef.ML("xpath");
									text8 = tableDef.ML("parenttablepath");
									// A definition whose xpath ends with the last name segment
									// clears text3 and text5, so the table is not treated as
									// nested under a parent.
									flag = (text7 != null && !LA.Gh(text4) && text7.EndsWith(text4));
									if (flag)
									{
										text3 = "";
										text5 = "";
									}
								}
								catch (System.Exception)
								{
								}
								// With a parent name but no xpath, the parent definition's xpath
								// is tried first, then the XPath capability. If both are empty,
								// this throws. For "a.b.c", parenttablepath becomes the VLT.v
								// result plus ".b".
								flag = (!LA.Gh(text3) && LA.Gh(text7));
								if (flag)
								{
									try
									{
										DJf parentDef = IO.S(context, text3, false);
										text7 = parentDef.ML("xpath");
									}
									catch (System.Exception)
									{
									}
									flag = LA.Gh(text7);
									if (flag)
									{
										text7 = this.capabilities.GetAttr("xpath");
									}
									flag = LA.Gh(text7);
									if (flag)
									{
										throw new MelmeTro.RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
									}
									string text9 = VLT.v(this.capabilities, text7, text3, text5, text2);
									this.capabilities.SetAttr("parenttablepath", LA.Gh(text6) ? text9 : (text9 + "." + text6));
								}
								else
								{
									flag = LA.Gh(text7);
									if (flag)
									{
										text7 = this.capabilities.GetAttr("xpath");
									}
									flag = LA.Gh(text8) == false;
									if (flag)
									{
										this.capabilities.SetAttr("parenttablepath", text8);
									}
									VLT.v(this.capabilities, text7, text3, text5, text2);
								}
							}
							else
							{
								// The default model splits on the first dot, so "a.b.c" gives
								// text4 "a" and text5 "b.c".
								string text4 = "";
								string text5 = "";
								int num2 = table.e().IndexOf('.');
								flag = (num2 > 0);
								if (flag)
								{
									text4 = table.e().Substring(0, num2);
									text5 = table.e().Substring(num2 + 1);
								}
								bool flag4 = false;
								string text7 = null;
								try
								{
									DJf tableDef;
									if (LA.Gh(text4))
									{
										tableDef = IO.S(context, table.e(), false);
									}
									else
									{
										tableDef = IO.S(context, text4, false);
									}
									text7 = tableDef.ML("xpath");
									// flag4 records that a definition was found, even if its xpath
									// is empty.
									flag4 = true;
								}
								catch (System.Exception)
								{
								}
								flag = LA.Gh(text7);
								if (flag)
								{
									text7 = this.capabilities.GetAttr("xpath");
								}
								flag = !LA.Gh(text4);
								if (flag)
								{
									// For dotted names, finding no definition and no xpath gives
									// the first error. A definition found but no xpath from either
									// source gives the second.
									flag = (!flag4 && LA.Gh(text7));
									if (flag)
									{
										throw new MelmeTro.RSBException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath.");
									}
									flag = LA.Gh(text7);
									if (flag)
									{
										throw new MelmeTro.RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
									}
								}
								VLT.v(this.capabilities, text7, text4, text5, text2);
							}
						}
						JAM<string> childColumns = new JAM<string>();
						// Only Dsf.aa statements collect child columns: select-list names with a
						// dot after the first character are passed to C.
						flag = this.outputTable.U() == Dsf.aa;
						if (flag)
						{
							gZh statement = (gZh)this.outputTable.x();
							gXL<gXg> columnList = statement.uu();
							gXu<gXg> enumerator = columnList.Q();
							try
							{
								while (enumerator.MoveNext())
								{
									gXg column = enumerator.Current;
									flag = column.R().IndexOf('.') > 0;
									if (flag)
									{
										childColumns.Add(column.R());
									}
								}
							}
							finally
							{
								flag = enumerator == null;
								if (!flag)
								{
									((System.IDisposable)enumerator).Dispose();
								}
							}
						}
						bool flag5 = this.outputTable.U() == Dsf.ac || this.outputTable.U() == Dsf.ae || this.outputTable.U() == Dsf.ad || this.outputTable.U() == Dsf.af;
						this.isDone = !flag5;
						DDW[] cols = IO.t(this.g_logger, table.S(), table.l(), table.e());
						C(this.g_streamOutput, childColumns, new VMD(cols), this.capabilities, this, !this.enablePaging);
						flag = this.isDone;
						if (!flag)
						{
							this.g_streamOutput.SetOutput("@affectedrows", "1");
							this.g_streamOutput.PushItem();
						}
					}
				}
			}
		}
		/// <summary>
		/// Non-RSB exceptions from outputTable.i() are wrapped, and a null procedure throws. In the
		/// loop, the index advances only for entries whose b(i) equals 6. For any other entry,
		/// columnInfo.b(columnInfo.n(i)) is called and the same index is checked again.
		/// </summary>
		private VMD getStoredProcedureColumns()
		{
			DsJ procedure;
			try
			{
				procedure = this.outputTable.i();
			}
			catch (MelmeTro.RSBException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.RSBException("JSON", LA.hx(ex), ex);
			}
			bool flag = procedure == null;
			if (flag)
			{
				throw new MelmeTro.RSBException("JSON", "Could not determine result columns for stored procedure");
			}
			gEg columnInfo = this.g_logger.t(procedure.S(), procedure.l(), procedure.e());
			int i = 0;
			while (i < columnInfo.c())
			{
				flag = (columnInfo.b(i) == 6);
				if (!flag)
				{
					columnInfo.b(columnInfo.n(i));
				}
				else
				{
					i++;
				}
			}
			VMD result = new VMD(columnInfo);
			return result;
		}
		/// <summary>
		/// With paging and a resultSetUpdates object, each row that resultSetUpdates.a accepts is
		/// passed to p. Every call ends with a PushItem of the output item.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem i)
		{
			bool flag = this.enablePaging;
			if (flag)
			{
				flag = (this.resultSetUpdates != null);
				if (flag)
				{
					flag = this.resultSetUpdates.a(i);
					if (flag)
					{
						this.resultSetUpdates.p(i);
					}
				}
			}
			flag = !this.isDone;
			if (flag)
			{
				string attr = i.GetAttr("@affectedrows");
				flag = LA.Gh(attr);
				// Rows that already carry @affectedrows skip the extra push. Only the first row
				// passes the isDone check.
				if (flag)
				{
					// The vector-item setting of i is copied to rSBItem, which is used with LA.bP
					// around the extra @affectedrows push.
					MelmeTro.RSBItem rSBItem = this.g_streamOutput.CreateItem();
					flag = i.IsVectorItem();
					if (flag)
					{
						rSBItem.UseVectorItem(true);
					}
					LA.bP(i, rSBItem, false);
					this.g_streamOutput.SetOutput("@affectedrows", "1");
					this.g_streamOutput.PushItem();
					LA.bP(rSBItem, this.g_streamOutput.GetOutputItem(), false);
				}
				this.isDone = true;
			}
			this.g_streamOutput.PushItem();
		}
	}
	#endregion
}

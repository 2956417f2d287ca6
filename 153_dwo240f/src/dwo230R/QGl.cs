/*
 * Builds a schema script (an .rsd document) from the columns that a QGT operation reports for a
 * JSON source, and either writes it to a file or stream or returns it as output. Exec zeroes the
 * width table and hands off to Exec_back or Exec_new. Both modes validate the request, run QGT
 * with this object as the callback so that FireItem collects one QGB per column and the widest
 * escaped value of each tracked attribute, then write the script into xDoc. The order is header
 * and column lines, mode settings, then the method footer. WriteFinalResult must run before
 * PushResult, because it sets outputStream, which PushResult reads.
 */
using System.IO;

using MelmeTro;
using System;


namespace dwo230R
{
    /// <summary>
    /// Generate a schema file from the columns detected in the JSON document.
    /// </summary>
    internal class QGl : QQZ, MelmeTro.RSBOperation, MelmeTro.RSBCallback
    {
        /// <summary>
        /// Operation name written into every api:call element of the generated footer scripts.
        /// </summary>
        protected internal string I = "jsonproviderGet";

        /// <summary>
        /// Stays null until WriteFinalResult assigns it; PushResult returns the text as FileData
        /// output instead of writing while it is null.
        /// </summary>
        private NxO outputStream;         // file stream

        /// <summary>
        /// Columns and widths accumulate on the instance through FireItem, while xDoc is built up
        /// during one call.
        /// </summary>
        public void Exec(MelmeTro.RSBContext context)
        {
            this.W(context);
            base.N.J(ve.g, "CreateSchema");
            foreach (String s in ColumnAttrs)
            {
                // Every tracked attribute starts at width 0, so FormatAttr later emits nothing for
                // an attribute that no column ever supplied.
                attrWidths.rB(s, 0);
            }

            try
            {
                // BackwardsCompatibilityMode defaults to false, so the new layout is chosen unless
                // the attribute reads as true.
                if (KK.Rk(dsp.GetAttr("BackwardsCompatibilityMode"), false))
                    Exec_back(context);
                else
                    Exec_new(context);
            }
            finally
            {
                if (outputStream != null)
                {
                    // Runs whether or not generation threw; any exception from se is ignored so it
                    // cannot replace the original failure.
                    try { outputStream.se(); } catch (Exception) { }
                }
            }
        }



        //
        // false = new version
        // true = old version
        //

        public void Exec_back(MelmeTro.RSBContext context)
        {
            // Old mode requires both uri and jsonpath.
            this.CheckRequest(dsp, false);

            string sMethod = KK.Rx(dsp.GetAttr("Method"), "GET").ToUpper();
            string sData = dsp.GetAttr("Data");
            string sContentType = dsp.GetAttr("ContentType");
            string sTableName = dsp.GetAttr("TableName");
            bool bWriteToFile = KK.Rk(dsp.GetAttr("WriteToFile"), true);
            string sPath = base.N.JW();
            CheckLocation(bWriteToFile, sPath);

           dsp.SetAttr("table", sTableName);
            // QGT calls FireItem back once per detected column, filling columns and attrWidths
            // before anything is written.
            context.Call(new QGT(), dsp, this);

            if (columns.F() == 0)
                throw new MelmeTro.RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");


            // Passing false keeps column names unconverted and writes valueFormat instead of key,
            // references and pushElementName.
            WriteHeader_RowsOnly(sTableName, false);
            xDoc.Kw("  <api:set attr=\"BackwardsCompatibilityMode\" value=\"" + EscapeValue(dsp.GetAttr("BackwardsCompatibilityMode")) + "\" />\n");
            xDoc.Kw("  <api:set attr=\"uri\" value=\"" + FormatUri(dsp.GetAttr("URI")) + "\" />\n\n");
            xDoc.Kw("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
            // The JSONPath of the request becomes the RepeatElement that splits rows in the old
            // layout.
            xDoc.Kw("  <api:set attr=\"RepeatElement\" value=\"" + EscapeValue(dsp.GetAttr("JSONPath")) + "\" />\n\n");

            WriteFooter(sMethod, sData, sContentType);
            xDoc.Kw("</api:script>");
            // Picks the output stream first; PushResult then writes to it or falls back to
            // FileData output.
            WriteFinalResult(sTableName, bWriteToFile, sPath);
            PushResult(context, sTableName);
        }



        public void Exec_new(MelmeTro.RSBContext context)
        {
            // New mode requires only uri; JSONPath may come from the reference row or default to
            // empty below.
            this.CheckRequest(dsp, true);

            string sMethod = KK.Rx(dsp.GetAttr("Method"), "GET").ToUpper();
            string sData = dsp.GetAttr("Data");
            string sContentType = dsp.GetAttr("ContentType");
            string sTableName = dsp.GetAttr("TableName");
            bool bWriteToFile = KK.Rk(dsp.GetAttr("WriteToFile"), true);
            string sPath = base.N.JW();
            CheckLocation(bWriteToFile, sPath);

            dsp.SetAttr("table", sTableName);
            context.Call(new QGT(), dsp, this);

            if (columns.F() == 0)
                throw new MelmeTro.RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");

            string sChildPath = null;
            string sChildTable = null;
            string sParentTablePath = null;

            try
            {
                // Any failure in this lookup is swallowed, leaving all three values null so the
                // later fallbacks and omissions apply.
                Nly oRefRow = Wa.b(context, sTableName, false);
                sChildPath = oRefRow.qu("jsonpath");
                sChildTable = oRefRow.qu("parenttablename");
                sParentTablePath = oRefRow.qu("parenttablepath");
            }
            catch (Exception) { }

            BmU<string>  oHashSet = new BmU<string>();

            // Options are upper-cased before splitting on commas, so "omituri" matches the OMITURI
            // check below.
            string[] asOptions = KK.ak(KK.Rx(dsp.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
            
            for (int k = 0; k < asOptions.Length; k++)
                oHashSet.Add(asOptions[k]);

            WriteHeader_RowsOnly(sTableName, true);
            bool bShowJSONFormat = false;

            // JSONFormat defaults to JSON; only a different value is written out, and that value
            // is written as given.
            if (!KK.Rx(dsp.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSON"))
            {
                xDoc.Kw("  <api:set attr=\"JSONFormat\" value=\"" + dsp.GetAttr("JSONFormat") + "\" />\n");
                // Only JSONROWS suppresses the DataModel line; any other non-JSON format still
                // gets DataModel.
                bShowJSONFormat = dsp.GetAttr("JSONFormat").ToUpper().Equals("JSONROWS");
            }

            if (!bShowJSONFormat)
                xDoc.Kw("  <api:set attr=\"DataModel\" value=\"" + dsp.GetAttr("DataModel") + "\" />\n");

            if (!oHashSet.Contains("OMITURI"))
                xDoc.Kw("  <api:set attr=\"URI\" value=\"" + FormatUri(dsp.GetAttr("URI")) + "\" />\n");

            xDoc.Kw("\n");


            // When the reference row gives no path, the request's JSONPath is used, or an empty
            // string if that is missing too.
            if (KK.aG(sChildPath))
                sChildPath = KK.Rx(dsp.GetAttr("JSONPath"), "");


            xDoc.Kw("  <api:set attr=\"JSONPath\" value=\"" + EscapeValue(sChildPath) + "\" />\n");

            // ParentTableName and ParentTablePath lines appear only when the reference row
            // supplied them.
            if (!KK.aG(sChildTable))
                xDoc.Kw("  <api:set attr=\"ParentTableName\" value=\"" + EscapeValue(sChildTable) + "\" />\n");

            if (!KK.aG(sParentTablePath))
                xDoc.Kw("  <api:set attr=\"ParentTablePath\" value=\"" + EscapeValue(sParentTablePath) + "\" />\n");

            xDoc.Kw("\n");
            WriteFooter(sMethod, sData, sContentType);
            xDoc.Kw("</api:script>");
            WriteFinalResult(sTableName, bWriteToFile, sPath);
            PushResult(context, sTableName);
        }



        // Add the result elements
        private void WriteHeader_RowsOnly(String sTable, bool bGenerateSchema)
        {

            // Opens the script and the info block; the title is escaped twice because it sits
            // inside an attribute value.
            xDoc.Kw("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
            xDoc.Kw("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
            xDoc.Kw("  <api:info title=\"" + EscapeTwice(sTable) + "\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
            xDoc.Kw("    <!-- You can modify the name, type, and column size here. -->\n");

            // Writes one attr line per column, in the order FireItem received them.
            foreach (QGB col in columns)
            {
                AddLayoutAttrsForColumn(col, bGenerateSchema);
            }

            xDoc.Kw("  </api:info>\n\n");
        }






        private void AddLayoutAttrsForColumn(QGB col, bool bGenerateSchema)
        {
            // In new mode the name goes through KK.mU; in old mode it is written exactly as
            // reported.
            string sColName = bGenerateSchema ? KK.mU(col.b, false, true) : col.b;

            xDoc.Kw("    <attr").Kw(FormatAttr("ColumnName", sColName, "name"));
            xDoc.Kw(FormatAttr("DataTypeName", col.r, "xs:type"));
            
            // Both readonly literals are 18 characters wide, so the fields after them stay aligned
            // across lines.
            if (col.d != false)
            {
                xDoc.Kw(" readonly=\"true\"  ");
            }
            else
            {
                xDoc.Kw(" readonly=\"false\" ");
            }
            
            if (bGenerateSchema)
            {
                if (col.dsr == true)
                {
                    xDoc.Kw(" key=\"true\" ");
                }
                else
                {
                    // Twelve spaces match the width of ` key="true" `, which keeps non-key lines
                    // aligned with key lines.
                    xDoc.Kw("            ");
                }
            }

            
            // The two-argument FormatAttr emits the tracked attribute name itself as the
            // attribute.
            xDoc.Kw(FormatAttr("other:xPath", col.S));
            
            if (bGenerateSchema)
            {
                xDoc.Kw(FormatAttr("References", col.G, "references"));
                xDoc.Kw(FormatAttr("other:pushElementName", col.o));
            }
            else
                xDoc.Kw(FormatAttr("other:valueFormat", col.F));

            xDoc.Kw(" />\n");
        }



        /// <summary>
        /// Only the GET script does real work. The POST, MERGE (sent as PUT) and DELETE scripts
        /// each throw a 500 before pushing.
        /// </summary>
        private void WriteFooter(string sMethod, string sData, string sContentType)
        {
            xDoc.Kw("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
            xDoc.Kw("  <api:script method=\"GET\">\n");
            xDoc.Kw("    <api:set attr=\"method\" value=\"" + EscapeValue(sMethod) + "\"/>\n");

            // Request data, and with it the content type, is written only when data is present; a
            // content type without data is dropped.
            if (!KK.aG(sData))
            {
                if (!KK.aG(sContentType))
                    xDoc.Kw("    <api:set attr=\"contenttype\" value=\"" + EscapeValue(sContentType) + "\"/>\n");

                xDoc.Kw("    <api:setc attr=\"data\">" + KK.aJ(sData) + "</api:setc>\n");
            }

            xDoc.Kw("    <api:call op=\"" + I + "\">\n");
            xDoc.Kw("      <api:push/>\n");
            xDoc.Kw("    </api:call>\n");
            xDoc.Kw("  </api:script>\n\n");

            xDoc.Kw("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
            xDoc.Kw("  <api:script method=\"POST\">\n");
            xDoc.Kw("    <api:set attr=\"method\" value=\"POST\"/>\n");
            xDoc.Kw("    <api:call op=\"" + I + "\">\n");
            xDoc.Kw("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
            xDoc.Kw("      <api:push/>\n");
            xDoc.Kw("    </api:call>\n");
            xDoc.Kw("  </api:script>\n\n");

            xDoc.Kw("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
            xDoc.Kw("  <api:script method=\"MERGE\">\n");
            xDoc.Kw("    <api:set attr=\"method\" value=\"PUT\"/>\n");
            xDoc.Kw("    <api:call op=\"" + I + "\">\n");
            xDoc.Kw("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
            xDoc.Kw("      <api:push/>\n");
            xDoc.Kw("    </api:call>\n");
            xDoc.Kw("  </api:script>\n\n");

            xDoc.Kw("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
            xDoc.Kw("  <api:script method=\"DELETE\">\n");
            xDoc.Kw("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
            xDoc.Kw("    <api:call op=\"" + I + "\">\n");
            xDoc.Kw("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
            xDoc.Kw("      <api:push/>\n");
            xDoc.Kw("    </api:call>\n");
            xDoc.Kw("  </api:script>\n\n");
        }





        private void PushResult(MelmeTro.RSBContext context, string name)
        {
            string sData;

            if (outputStream == null)
            {
                // With no stream the document passes through KK.Ch and is returned as the FileData
                // output.
                sData = KK.Ch(xDoc.ToString());
                context.SetOutput("FileData", sData);
            }
            else
                BBh.J(outputStream, xDoc.ToString(), "utf-8");

            // Stuff the result
            context.SetOutput("result", "Success");
            // The reported item name always uses the table name plus .rsd, even if FileName chose
            // a different file.
            context.PushItem("Schema: " + name + ".rsd", "The schema was created.");
        }



        /// <summary>
        /// Values flagged by KK.aG come back unchanged; anything else has KK.aJ applied two times.
        /// </summary>
        private string EscapeTwice(string val)
        {
            string ret;

            // FireItem measures widths with this same function, so padding widths and emitted
            // values agree.
            if (KK.aG(val))
                ret = val;
            else
                ret = KK.aJ(KK.aJ(val));

            return ret;
        }



        private string EscapeValue(string val)
        {
            string ret;

            // Values flagged by KK.aG come back unchanged.
            if (KK.aG(val))
                ret = val;
            else
            {
                val = KK.aJ(val);
                // The backslash is doubled first; if the brackets were escaped first, the
                // backslashes added for them would be doubled again.
                val = val.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
                ret = val;
            }

            return ret;
        }


        private string FormatAttr(string attrName, string val)
        {
            string ret = FormatAttr(attrName, val, attrName);
            return ret;
        }

        // if the attribute has no recorded width then no attribute/value pair is emitted.
        private string FormatAttr(string attrName, string val, string emitAttrName)
        {
            // The width is the longest twice-escaped value that FireItem saw for this attribute; 0
            // means no column supplied it.
            int iColMax = attrWidths.b(attrName);

            if (iColMax == 0)
            {
                return "";
            }

            jNx oSS = new jNx(" ");
            val = EscapeTwice(val);
            
            int x;

            if (!KK.aG(val))
            {
            
                if (attrName.Length > 0)
                {
                    oSS.Kw(emitAttrName).Kw("=\"").Kw(val).Kw("\"");
                }

                x = val.Length;
            }
            else
            {
                x = 0;
                // An absent value is padded over the whole width that a pair would take, that is
                // the name, '=' and two quotes. With width 10 and name "name", the value "id"
                // gives name="id" (9 characters) plus 8 spaces, while an empty value gives 10+4+3
                // = 17 spaces, the same total.
                iColMax += 0 + emitAttrName.Length + 3;
            }

            // pad the attribute up to the column width with spaces.
            int z = x;
            // The padding counts only the value's length, because the name="" overhead is the same
            // for every non-empty value.
            while (z < iColMax)
            {
                oSS.Kw(" ");
                z++;
            }

            return oSS.ToString();
        }




        private string FormatUri(string p)
        {
            // Splits on the separator held in V and rejoins the parts with commas, handling each
            // part on its own.
            string[]  jj = KK.ak(p, V);

            jNx oSS = new jNx();

            for (int i = 0; i < jj.Length; i++)
            {
                if (i > 0)
                {
                    oSS.Kw(",");
                }

                // Parts that jZa.Q accepts only have their backslashes turned into forward
                // slashes, with no further conversion.
                if (jZa.Q(jj[i]))
                {
                    oSS.Kw(jj[i].Replace("\\", "/"));
                    continue;
                }

                if (jj[i].StartsWith("file://") )
                {
                    oSS.Kw("file://").Kw(KK.C(jj[i].Substring(7)));
                    continue;
                }

                oSS.Kw(KK.C(jj[i]));
            }

            // The rejoined string also goes through EscapeValue, so brackets and backslashes in
            // the URIs are escaped.
            string retVal = EscapeValue(oSS.ToString());
            return retVal;
        }


        private void WriteFinalResult(String sTable, bool bWriteToFile, String sPath)
        {
            // FileName overrides the default of the converted table name plus ".rsd"; the result
            // is joined onto the location path.
            String sFileName = KK.Rx(dsp.GetAttr("FileName"), KK.mU(sTable, false, true) + ".rsd");
            String sTablePath = KK.U(sPath, sFileName);

            if (bWriteToFile)
            {
                outputStream = (NxO)BBh.Y(dso, sTablePath, 0x0002, false);
            }
            else
            {
                // When not writing to a file, the stream comes from the "stream:FileStream"
                // object; if that is null, the output goes to FileData instead.
                outputStream = (NxO)dso.GetObject("stream:FileStream");
            }
        }



        private void CheckLocation(bool p, String s)
        {

            // Location is required only when writing to a file; otherwise the path is unused and
            // nothing is checked or logged.
            if (p)
            {
                if (KK.aG(s))
                {
                    throw Zj.J("JSON", KK.CG("The connection property '{0}' must be specified.", "Location"), new object[0]);
                }

                base.N.J(ve.p, "CreateSchema");
            }
        }

        public String Info()
        {
            String name = "";
            return name;
        }

        private void CheckRequest(MelmeTro.RSBItem oRequest, bool bNewMode)
        {
            if (KK.aG(oRequest.GetAttr("uri")))
            {
                throw new MelmeTro.RSBException("JSONConnection", "A URI must be specified using the connection property or procedure parameter.");
            }

            // Only old mode needs jsonpath up front, since new mode can take it from the reference
            // row.
            if (!bNewMode && KK.aG(oRequest.GetAttr("jsonpath")))
            {
                throw new MelmeTro.RSBException("JSONConnection", "When BackwardsCompatibilityMode=true, JSONPath must be specified using the connection property or procedure parameter.");
            }
        }


        /// <summary>
        /// Callback from QGT, once per detected column. It copies the reported attributes into a
        /// QGB and widens attrWidths to the longest twice-escaped value seen for each tracked
        /// attribute.
        /// </summary>
        public void FireItem(MelmeTro.RSBItem col)
        {
            QGB d = new QGB();
            d.b = col.GetAttr("ColumnName");
            d.r = col.GetAttr("DataTypeName");
            d.d = KK.Rk(col.GetAttr("IsReadOnly"), false);
            d.dsr = KK.Rk(col.GetAttr("IsKey"), false);
            d.S = col.GetAttr("other:xPath");
            d.F = col.GetAttr("other:valueFormat");
            d.G = col.GetAttr("References");
            d.o = col.GetAttr("other:pushElementName");

            foreach (string s in ColumnAttrs)
            {
                string val = col.GetAttr(s);

                // Attributes the column did not report leave the width unchanged; an empty value
                // still reaches the comparison.
                if (val == null)
                    continue;

                int iLenUtf8Upval = EscapeTwice(val).Length;

                if (iLenUtf8Upval > attrWidths.b(s))
                {
                    attrWidths.rB(s, iLenUtf8Upval);
                }

            }

            columns.Add(d);
        }


        private jNB<QGB> columns = new jNB<QGB>();
        private Nmy<string, int> attrWidths = new Nmy<string, int>();
        private jNx xDoc = new jNx();

        /// <summary>
        /// These are the attributes that get padded columns. IsReadOnly and IsKey are not listed,
        /// because they are written as fixed-width literals.
        /// </summary>
        static private string[] ColumnAttrs = new string[] { "ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat", "other:pushElementName" };
    }

    /// <summary>
    /// Holds one detected column. The fields are filled in FireItem: b name, r type, d read-only,
    /// dsr key, S xPath, F valueFormat, G references, o pushElementName.
    /// </summary>
    internal sealed class QGB
    {
        internal string b = "";
        internal string r = "";
        internal bool d = false;
        internal bool dsr = false;
        internal string S = "";
        internal string F = "";
        internal string G = "";
        internal string o = "";
    }

    /// <summary>
    /// Runs W and then k on the context, and ignores any exception from either call.
    /// </summary>
    internal class QGN : QQZ, MelmeTro.RSBOperation
    {
        public void Exec(MelmeTro.RSBContext context)
        {
            try
            {
                this.W(context);
                k();
            }
            catch (Exception) { }
        }

        public String Info()
        {
            String name = "";
            return name;
        }
    }
}

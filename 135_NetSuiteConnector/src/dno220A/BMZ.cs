/*
 * Builds a schema file for a NetSuite Restlet table. Yq checks permission and inputs, then runs
 * the Restlet request through the inherited d call, passing this object along. Afterwards it
 * requires that gc has added at least one column. Given one field description, gc writes one or
 * two attr lines into the shared attributes buffer and counts them in columnCount. The static
 * helpers choose each line's XML type, local path and column name, and usedPaths keeps local paths
 * unique across fields. Finally Yq wraps the buffered lines in an api:script document and writes
 * it under the SuiteTalk subfolder of Location.
 */
using System;
using System.Security;
using System.Data.Common;
using System.CodeDom;
using gcl;
using System.Data.CData.ODBCm;

namespace dno220A
{
    internal class BMZ : BMq, Wl, Gi
    {
        /// <summary>
        /// Number of attr lines written by gc so far. Each helper call raises it by exactly the
        /// number of lines it writes, and Yq refuses to write a schema while it is zero.
        /// </summary>
        private int columnCount = 0;
        /// <summary>
        /// When true, column names come from each field's label, otherwise from its name; Yq may
        /// replace it from the uselabels input.
        /// </summary>
        private bool useLabels = true;
        /// <summary>
        /// When true, a non-summary select field becomes two columns, _text and _value. When false
        /// it becomes one string column whose local path ends in [0].
        /// </summary>
        private bool flattenSelects = true;
        /// <summary>
        /// Chooses decimal over double for currency, float and percent fields; Yq reads it from the
        /// connection before any field is handled.
        /// </summary>
        private bool useDecimals = true;
        /// <summary>
        /// Collects the attr lines that Yq later places inside api:info.
        /// </summary>
        private Uvf attributes = new Uvf();
        private yXR<string> columnNames = new yXR<string>();
        /// <summary>
        /// Lower-cased local paths already handed out, so a repeated path gets a numeric suffix;
        /// each key and its value are the same string.
        /// </summary>
        private UEM<string, string> usedPaths = new UEM<string, string>();

        /// <summary>
        /// Order matters here. useDecimals, useLabels and flattenSelects are read by gc, so they
        /// must be set before the request runs, and the file is written only after the run has
        /// produced columns.
        /// </summary>
        public void Yq(UJv input) {
            this.A(input);
            bool flag = this.dhv.xr(Hi.F);
            if (!flag)
            {
                throw pU.j("CreateSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[]
                {
                    "CreateRestletSchema"
                });
            }
            this.useDecimals = this.dhv.xk(Biy.Z, this.useDecimals);
            string tableName = input.Jt("tablename");
            flag = !ap.uW(tableName);
            if (!flag)
            {
                throw BiU.A("500", "Please specify a table name to save the reslet schema with.", new object[0]);
            }
            // Backslashes are doubled first and then brackets are escaped, so a[b] becomes a\[b\].
            tableName = BMZ.EscapeBrackets(ap.VP(tableName));
            string description = BMZ.EscapeBrackets(input.Jt("description"));
            flag = !ap.uW(description);
            if (!flag)
            {
                // An empty description falls back to a sentence built from the escaped table name.
                description = "The Restlet table " + tableName + ".";
            }
            string location = this.dhv.mc("Location");
            flag = !ap.uW(location);
            if (!flag)
            {
                throw BiU.A("CreateSavedSearchSchema", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", new object[0]);
            }
            BMq.P(input, this.l, 0);
            // The separator from UGX.W() is appended when missing so that SuiteTalk joins onto the
            // folder path.
            flag = !location.EndsWith(UGX.W());
            if (flag)
            {
                location += UGX.W();
            }
            string deploymentNum = input.Jt("deploymentnum");
            string scriptId = input.Jt("scriptid");
            string searchId = input.Jt("searchid");
            // The uselabels and flattenSelects inputs go through ap.Ic, with the current field
            // value as the fallback.
            this.useLabels = ap.Ic(input.Jt("uselabels"), this.useLabels);
            this.flattenSelects = ap.Ic(input.Jt("flattenSelects"), this.flattenSelects);
            BMq.U(this.dhv, this.l);
            try
            {
                this.d(new Boq(), input, this.l, this);
            }
            catch (To ex)
            {
                // An INVALID_PAGE_RANGE error is taken to mean the Restlet returned no rows and is
                // replaced by a clearer message; any other To error is rethrown unchanged.
                flag = !ap.bd(ex).Contains("INVALID_PAGE_RANGE");
                if (flag)
                {
                    throw;
                }
                throw BiU.A("500", "There were 0 results returned from the Restlet. A schema can only be created if there is at least 1 result.", new object[0]);
            }
            // columnCount is only raised in gc, so zero here means no field became a column during
            // the run above.
            flag = this.columnCount == 0;
            if (flag)
            {
                throw BiU.A("500", "Unable to read the Restlet response. Only restlets that return a paged search result are supported at this time.", new object[0]);
            }
            string str = tableName + ".rsd";
            // Both paths are resolved to full form and compared ignoring case. A table name such
            // as ../other resolves outside the SuiteTalk folder and is rejected before anything is
            // written.
            string schemaFolder = System.IO.Path.GetFullPath(location + "SuiteTalk" + UGX.W());
            location = location + "SuiteTalk" + UGX.W() + str;
            flag = !System.IO.Path.GetFullPath(location).StartsWith(schemaFolder, StringComparison.OrdinalIgnoreCase);
            if (flag)
            {
                throw BiU.A("500", "The table name must not refer to a location outside the schema folder.", new object[0]);
            }
            Uvf uvf = new Uvf();
            // The buffered attr lines go inside api:info. They are followed by api:set lines for
            // searchid, scriptid and deploymentnum and a GET script that calls
            // netsuiteadoExecuteRestlet.
            uvf.cw("<api:script xmlns:api=\"http://scriptns.example/ns?v1\">\r\n\r\n");
            uvf.cw("  <api:info title=\"").cw(ap.Vg(tableName)).cw("\" other:version=\"").cw("20").cw("\" description=\"").cw(ap.Vg(description)).cw("\">\r\n\r\n");
            uvf.cw(this.attributes);
            uvf.cw("  </api:info>\r\n\r\n");
            uvf.cw("  <api:set attr=\"searchid\" value=\"").cw(ap.Vg(ap.Vg(searchId))).cw("\"/>\r\n");
            uvf.cw("  <api:set attr=\"scriptid\" value=\"").cw(ap.Vg(ap.Vg(scriptId))).cw("\"/>\r\n");
            uvf.cw("  <api:set attr=\"deploymentnum\" value=\"").cw(ap.Vg(ap.Vg(deploymentNum))).cw("\"/>\r\n\r\n");
            uvf.cw("<api:script method='GET'>\r\n");
            uvf.cw("  <api:call op='netsuiteadoExecuteRestlet'>\r\n");
            uvf.cw("    <api:push/>\r\n");
            uvf.cw("  </api:call>\r\n");
            uvf.cw("\r\n</api:script>\r\n\r\n\r\n");
            uvf.cw("</api:script>");
            // vC.H writes the document to the computed file; the result row then reports success,
            // the file path and the column count.
            vC.H(this.q, uvf.ToString(), location, 2, false);
            this.q.ne("result", "success");
            this.q.ne("schemafile", location);
            this.q.ne("columns", string.Concat(this.columnCount));
            this.q.np("Schema: " + tableName + ".rsd", "The schema " + location + " was created.");
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string gS() {
            string result = "";
            return result;
        }

        /// <summary>
        /// Turns one field description into attr lines. A field with a summary gets a path of the
        /// form (localpath), made unique through usedPaths. A non-GROUP summary takes its type from
        /// the summary kind: COUNT gives int, SUM or AVERAGE give double, anything else string.
        /// GROUP keeps the field's own select handling.
        /// </summary>
        public void gc(UHE field) {
            string type = field.JD("type");
            // Default sizes for type code 16, the same code F and v pass to CR.y for their string
            // columns.
            int[] sizes = yKp.P(this.dhv, 16, null, null, null, false);
            bool flag = !ap.uW(field.JD("summary"));
            if (flag)
            {
                // The inner d call uses unique false, so only the wrapped form (name) is
                // registered in usedPaths, not the bare name.
                string path = this.d("(" + BMZ.d(field, true, false, this.usedPaths) + ")", this.usedPaths);
                string summary = field.JD("summary");
                flag = !summary.Equals("GROUP");
                if (flag)
                {
                    string dataType = "string";
                    flag = summary.Equals("COUNT");
                    if (flag)
                    {
                        dataType = "int";
                    }
                    else
                    {
                        bool flag2 = summary.Equals("SUM") || summary.Equals("AVERAGE");
                        if (flag2)
                        {
                            dataType = "double";
                        }
                    }
                    int[] summarySizes = yKp.P(this.dhv, yKp.K(dataType), null, null, null, false);
                    BMZ.H(this.attributes, summary, path, this.columnNames, this.useLabels, field, summarySizes, dataType);
                    this.columnCount++;
                }
                else
                {
                    // A GROUP summary on the select field named subsidiarynohierarchy, as ap.IO
                    // compares it, is written as a single column through H instead of being split.
                    bool flag4 = type.Equals("select") && ap.IO(field.JD("name"), "subsidiarynohierarchy");
                    if (flag4)
                    {
                        BMZ.H(this.attributes, summary, path, this.columnNames, this.useLabels, field, sizes, type);
                        this.columnCount++;
                    }
                    else
                    {
                        bool flag3 = type.Equals("select");
                        if (flag3)
                        {
                            BMZ.F(this.attributes, summary, path, this.columnNames, this.useLabels, field, sizes, type, this.flattenSelects);
                            this.columnCount += 2;
                        }
                        else
                        {
                            BMZ.F(this.attributes, summary, path, this.columnNames, this.useLabels, field, sizes, type, this.flattenSelects);
                            this.columnCount++;
                        }
                    }
                }
            }
            else
            {
                // Without a summary, a select field is split into two columns only when
                // flattenSelects is on. Otherwise it falls through to G as one string column,
                // since P maps select to string, and its local path gets [0].
                flag = (!ap.uW(type) && type.Equals("select") && this.flattenSelects);
                if (flag)
                {
                    string localPath = BMZ.d(field, this.flattenSelects, false, this.usedPaths);
                    BMZ.v(this.attributes, this.columnNames, this.useLabels, field, sizes, localPath);
                    this.columnCount += 2;
                }
                else
                {
                    string dataType = BMZ.P(field.JD("type"), this.useDecimals);
                    int[] typeSizes = yKp.P(this.dhv, yKp.K(dataType), null, null, null, false);
                    BMZ.G(this.attributes, this.columnNames, this.useLabels, field, typeSizes, dataType, this.flattenSelects, this.usedPaths);
                    this.columnCount++;
                }
            }
            // Each field's lines end with a line break so fields stay on separate lines in
            // api:info.
            this.attributes.cw("\r\n");
        }

        /// <summary>
        /// Writes summary columns whose xs:type is always string. A select field gives two lines,
        /// named with _text and _value, whose local paths end in /text and /value, with [0] before
        /// that when flatten is off. Any other field gives one line. For summary GROUP and path
        /// (customer.entityid), the local path becomes [GROUP(customer.entityid)] because it
        /// contains a dot.
        /// </summary>
        public static void F(Uvf output, string summary, string path, yXR<string> names, bool useLabels, UHE field, int[] sizes, string type, bool flatten) {
            string text = BMZ.P(summary + path);
            bool flag = !type.Equals("select");
            if (!flag)
            {
                output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
                {
                    ap.fk(ap.M(names, (useLabels ? field.JD("label") : field.JD("name")) + "_text", true), false, true),
                    summary + path,
                    "string",
                    CR.y(16, sizes[0], sizes[1], sizes[2]),
                    text + ((!flatten) ? "[0]" : "") + "/text",
                    ""
                }));
                output.cw("\r\n");
                output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
                {
                    ap.fk(ap.M(names, (useLabels ? field.JD("label") : field.JD("name")) + "_value", true), false, true),
                    summary + path,
                    "string",
                    CR.y(16, sizes[0], sizes[1], sizes[2]),
                    text + ((!flatten) ? "[0]" : "") + "/value",
                    ""
                }));
                return;
            }
            output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
            {
                ap.fk(ap.M(names, useLabels ? field.JD("label") : field.JD("name"), true), false, true),
                summary + path,
                "string",
                CR.y(16, sizes[0], sizes[1], sizes[2]),
                text,
                ""
            }));
        }

        /// <summary>
        /// Writes one summary column named summary_label, or summary_name when labels are off. Its
        /// xs:type is the given type and its size code is yKp.K of that type. The local path is
        /// summary plus path without brackets, for example COUNT(internalid).
        /// </summary>
        public static void H(Uvf output, string summary, string path, yXR<string> names, bool useLabels, UHE field, int[] sizes, string type) {
            output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
            {
                ap.fk(ap.M(names, summary + "_" + (useLabels ? field.JD("label") : field.JD("name")), true), false, true),
                summary + path,
                type,
                CR.y(yKp.K(type), sizes[0], sizes[1], sizes[2]),
                summary + path,
                ""
            }));
        }

        /// <summary>
        /// Writes the two columns of a flattened select field. Both use the field name as desc and
        /// the same string size, and their local paths add .0.text and .0.value to the given path.
        /// </summary>
        public static void v(Uvf output, yXR<string> names, bool useLabels, UHE field, int[] sizes, string path) {
            output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
            {
                ap.fk(ap.M(names, (useLabels ? field.JD("label") : field.JD("name")) + "_text", true), false, true),
                field.JD("name"),
                "string",
                CR.y(16, sizes[0], sizes[1], sizes[2]),
                path + ".0.text",
                ""
            }));
            output.cw("\r\n");
            output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
            {
                ap.fk(ap.M(names, (useLabels ? field.JD("label") : field.JD("name")) + "_value", true), false, true),
                field.JD("name"),
                "string",
                CR.y(16, sizes[0], sizes[1], sizes[2]),
                path + ".0.value",
                ""
            }));
        }

        /// <summary>
        /// Writes one column for a plain field. The local path comes from d with unique true, so it
        /// is registered in usedPaths and may gain a suffix; j adds the percent marker for percent
        /// fields.
        /// </summary>
        public static void G(Uvf output, yXR<string> names, bool useLabels, UHE field, int[] sizes, string type, bool flatten, UEM<string, string> usedPaths) {
            output.cw(ap.TY("    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>", new string[]
            {
                ap.fk(ap.M(names, useLabels ? field.JD("label") : field.JD("name"), true), false, true),
                field.JD("name"),
                type,
                CR.y(yKp.K(type), sizes[0], sizes[1], sizes[2]),
                BMZ.d(field, flatten, true, usedPaths),
                BMZ.j(field)
            }));
        }

        /// <summary>
        /// Maps a field type to the schema type. Any type not listed, such as select, becomes
        /// string, and currency, float and percent become decimal or double depending on
        /// useDecimals.
        /// </summary>
        public static string P(string fieldType, bool useDecimals) {
            string text = "string";
            bool flag = fieldType.Equals("date");
            if (flag)
            {
                text = "date";
            }
            else
            {
                bool flag2 = fieldType.Equals("datetime") || fieldType.Equals("datetimetz");
                if (flag2)
                {
                    text = "datetime";
                }
                else
                {
                    bool flag3 = fieldType.Equals("timeofday");
                    if (flag3)
                    {
                        text = "time";
                    }
                    else
                    {
                        bool flag4 = fieldType.Equals("currency") || fieldType.Equals("float") || fieldType.Equals("percent");
                        if (flag4)
                        {
                            text = (useDecimals ? "decimal" : "double");
                        }
                        else
                        {
                            bool flag5 = fieldType.Equals("integer");
                            if (flag5)
                            {
                                text = "int";
                            }
                            else
                            {
                                bool flag6 = fieldType.Equals("checkbox");
                                if (flag6)
                                {
                                    text = "boolean";
                                }
                            }
                        }
                    }
                }
            }
            return text;
        }


        /// <summary>
        /// Builds a field's local path from join.name, or from the name alone when there is no
        /// join. For example, customer.entityid is bracketed by P as [customer.entityid]. With
        /// unique true the name first passes through the usedPaths registry, and a select field
        /// gets a [0] suffix when flatten is off.
        /// </summary>
        public static string d(UHE field, bool flatten, bool unique, UEM<string, string> usedPaths) {
            string text = "";
            bool flag = !ap.uW(field.JD("join"));
            if (flag)
            {
                text = (unique ? BMZ.P(BMZ.d(field.JD("join") + "." + field.JD("name"), usedPaths)) : BMZ.P(field.JD("join") + "." + field.JD("name")));
            }
            else
            {
                text = unique ? BMZ.P(BMZ.d(field.JD("name"), usedPaths)) : BMZ.P(field.JD("name"));
            }
            bool flag2 = flatten || !field.JD("type").Equals("select");
            if (!flag2)
            {
                text += "[0]";
            }
            return text;
        }

        /// <summary>
        /// Returns the ispercent attribute with a trailing space for percent fields and an empty
        /// string otherwise, so it can fill the last slot of the attr template directly.
        /// </summary>
        public static string j(UHE field)
        {
            string result = "";
            string type = field.JD("type");
            bool flag = !ap.uW(type);
            if (flag)
            {
                bool flag2 = type.Equals("percent");
                if (flag2)
                {
                    result = "other:ispercent=\"true\" ";
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps a path in brackets when it contains a dot or slash after its first character; a
        /// dot at index 0, as in .x, leaves the path unchanged.
        /// </summary>
        public static string P(string path)
        {
            bool flag = path.IndexOf('.') > 0 || path.IndexOf('/') > 0;
            string result;
            if (flag)
            {
                result = "[" + path + "]";
            }
            else
            {
                result = path;
            }
            return result;
        }
        /// <summary>
        /// Makes a name unique among usedPaths ignoring case. The lower-cased form is the key, and
        /// when it is taken the first free suffix _1, _2 and so on is appended. If amount and
        /// amount_1 are registered, Amount returns Amount_2 and registers amount_2; the returned
        /// name keeps the caller's casing.
        /// </summary>
        public static string d(string name, UEM<string, string> usedPaths)
        {
            string text = name.ToLower();
            bool flag = usedPaths.Contains(text);
            if (flag)
            {
                // The loop has no upper bound and stops at the first suffix not yet in usedPaths.
                for (int i = 1; ; i++)
                {
                    bool flag2 = !usedPaths.ContainsKey(text + "_" + i);
                    if (flag2)
                    {
                        name = name + "_" + i;
                        text = text + "_" + i;
                        break;
                    }
                }
            }
            usedPaths.L(text, text);
            return name;
        }

        /// <summary>
        /// null passes through. Backslashes are doubled before brackets are escaped, so the
        /// backslashes added for brackets are not doubled again.
        /// </summary>
        private static string EscapeBrackets(string value)
        {
            string result;
            bool flag = value == null;
            if (flag)
            {
                result = value;
            }
            else
            {
                value = value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
                result = value;
            }
            return result;
        }
    }
}

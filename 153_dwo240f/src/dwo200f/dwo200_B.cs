/*
 * Generates a schema script file (XML text in the api: namespace) that describes the columns of a
 * JSON source, writes it to disk and reports the outcome. doG.Exec chooses one of two generators
 * from the BackwardsCompatibilityMode attribute. Each generator checks the attributes on cvk and
 * resolves the output path. It then runs doN through context.Call with itself as callback, so
 * FireItem fills the shared columns and columnWidths fields before the attr lines and fixed
 * GET/POST/MERGE/DELETE blocks are emitted. doW runs p and then k and discards any exception they
 * throw.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Security;
using MelmeTro;
#pragma warning disable 1574, 1584, 1591

namespace dwo200f
{
    /// <summary>
    /// Acts both as the operation and as the callback of the doN call it makes, so column data
    /// flows back into this instance's fields through FireItem.
    /// </summary>
    internal class doG : doS, RSBOperation, RSBCallback
    {


        /// <summary>
        /// p runs first, before q or W reads any attribute from cvk; the branch chosen depends only
        /// on BackwardsCompatibilityMode.
        /// </summary>
        public void Exec(RSBContext context)
        {
            p(context);
            cvl.h(Gx.R, "CreateSchema");

            // Hv.ol is given false as its fallback; when it yields true, the older generator q
            // runs, otherwise W.
            bool useCurrentMode = !Hv.ol(cvk.GetAttr("BackwardsCompatibilityMode"), false);

            if (!useCurrentMode)
                q(context);
            else
                W(context);
        }


        /// <summary>
        /// Older generator: it requires both URI and JSONPath, writes the JSONPath as
        /// RepeatElement, and emits only name, type, readonly, xPath and valueFormat per column.
        /// </summary>
        public void q(RSBContext context)
        {
            ValidateParameters(cvk);

            // obtain the target schema name
            string tableName = cvk.GetAttr("TableName");

            // set the target schema name
            string schemaName = GetSchemaFileName(tableName);

            // cvk is the item handed to doN on the next line, so the table name travels with it
            // under the "table" key.
            cvk.SetAttr("table", tableName);

            // doN reports each column by calling FireItem on this instance; columns and
            // columnWidths must be filled before the loop below reads them.
            context.Call(new doN(), cvk, this);

            // Fails here rather than writing a schema with an empty api:info block.
            if (columns.b() == 0)
                throw new RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");


            // format the output
            qyl schemaFileText = new qyl();

            string description = "Generated schema file.";

            // Only the table name is passed through SecurityElement.Escape in this header; the
            // description is a fixed literal with nothing to escape.
            schemaFileText.CZ("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
            schemaFileText.CZ("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
            schemaFileText.CZ("  <api:info title=\"" + SecurityElement.Escape(tableName) + "\" desc=\"" + description + "\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
            schemaFileText.CZ("    <!-- You can modify the name, type, and column size here.  -->\n");
            // Each column becomes one attr line, with every attribute padded to the widest value
            // seen in FireItem so the attributes line up in columns.
            for (int x = 0; x < columns.b(); x++)
            {

                dol column = columns.v(x);
                qyl attrText = new qyl();
                // For example, with names "id" and "title" columnWidths.x is 5, so "id" gets three
                // trailing spaces and "title" none.
                attrText.CZ("    <attr " + PadAttribute("name", column.p, columnWidths.x));
                attrText.CZ(" " + PadAttribute("xs:type", column.T, columnWidths.e));

                // Both readonly variants take 17 characters, so the following attributes stay
                // aligned whichever one is written.
                if (column.l)
                {
                    attrText.CZ(" readonly=\"true\" ");
                }
                else
                {
                    attrText.CZ(" readonly=\"false\"");
                }

                // An absent xPath is replaced by padding only, and no other:xPath attribute is
                // written.
                if (!Hv.xz(column.k))
                    attrText.CZ(" " + PadAttribute("other:xPath", column.k, columnWidths.O));
                else
                    attrText.CZ(" " + PadAttribute("", "", columnWidths.O));

                if (!Hv.xz(column.x))
                    attrText.CZ(" " + PadAttribute("other:valueFormat", column.x, columnWidths.u));
                else
                    attrText.CZ(" " + PadAttribute("", "", columnWidths.u));

                attrText.CZ(" />\n");
                schemaFileText.CZ(attrText.ToString());
            }

            schemaFileText.CZ("  </api:info>\n\n");

            // The mode flag is written back into the schema so the generated file is read with the
            // same mode it was built under.
            schemaFileText.CZ("  <api:set attr=\"BackwardsCompatibilityMode\" value=\"" + SecurityElement.Escape(cvk.GetAttr("BackwardsCompatibilityMode")) + "\" />\n");
            // FormatUri rewrites each comma-separated URI before it is XML-escaped.
            schemaFileText.CZ("  <api:set attr=\"uri\" value=\"" + SecurityElement.Escape(FormatUri(cvk.GetAttr("URI"))) + "\" />\n\n");

            // specify the json path here using the JSONPath string
            schemaFileText.CZ("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
            schemaFileText.CZ("  <api:set attr=\"RepeatElement\" value=\"" + SecurityElement.Escape(cvk.GetAttr("JSONPath")) + "\" />\n\n");

            schemaFileText.CZ("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
            schemaFileText.CZ("  <api:script method=\"GET\">\n");
            // cvq names the operation that every generated method block calls; changing the field
            // changes all four blocks.
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");

            schemaFileText.CZ("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
            schemaFileText.CZ("  <api:script method=\"POST\">\n");
            schemaFileText.CZ("    <api:set attr=\"method\" value=\"POST\"/>\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");

            schemaFileText.CZ("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
            schemaFileText.CZ("  <api:script method=\"MERGE\">\n");
            schemaFileText.CZ("    <api:set attr=\"method\" value=\"PUT\"/>\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");

            schemaFileText.CZ("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
            schemaFileText.CZ("  <api:script method=\"DELETE\">\n");
            schemaFileText.CZ("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");


            schemaFileText.CZ("</api:script>");

            // set the location and name for the output file
            string schemaOutputFile = schemaName;

            // Derives the final file name from the extension of schemaName; any exception leaves
            // schemaOutputFile equal to schemaName.
            try
            {
                // create the file name
                string extension = Hv.z(schemaName);
                // LastIndexOf is used so that an earlier occurrence of the extension text
                // elsewhere in the path is not taken as the split point.
                int startIndex = schemaName.LastIndexOf(extension);
                string outputFile = qyo.b(schemaName, 0, startIndex);
                // The name is rebuilt from the part before the extension, Hv.Fn applied to the
                // extension, and Hv.N applied to the full original name.
                schemaOutputFile = outputFile + Hv.Fn(extension, false, true) + Hv.N(schemaOutputFile);

            }
            catch (System.Exception)
            {
                // we can continue here - we'll just output to the specified location.
            }

            // write out the file using a text stream
            Hv.T(context, Hv.bE(schemaFileText.ToString()), schemaOutputFile);

            // return a result
            context.SetOutput("result", "Success");
            // The item title always uses tableName plus ".rsd", even when the file written has a
            // different name.
            context.PushItem("Schema: " + tableName + ".rsd", "The schema " + schemaOutputFile + " was created.");
        }




        /// <summary>
        /// Current generator: URI is required but JSONPath may come from the table lookup below. It
        /// also writes key, references and pushElementName, plus JSONFormat, DataModel,
        /// ParentTableName and ParentTablePath.
        /// </summary>
        public void W(RSBContext context)
        {
            // Passing true skips the JSONPath check, because jsonPath can be filled from the table
            // wrapper later.
            ValidateConnectionParameters(cvk, true);

            // obtain the target schema name
            string tableName = cvk.GetAttr("TableName");

            // set the target schema name
            string schemaName = GetSchemaFileName(tableName);

            cvk.SetAttr("table", tableName);

            context.Call(new doN(), cvk, this);

            if (columns.b() == 0)
                throw new RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");

            // These stay null if the lookup below throws; a null jsonPath then falls back to the
            // JSONPath attribute.
            string jsonPath = null;
            string parentTableName = null;
            string parentTablePath = null;
            // Lookup failures are swallowed so that schema generation still proceeds with
            // attribute values alone.
            try {
                var tableWrapper = ok.T(context, tableName, false);
                jsonPath = tableWrapper.de("jsonpath");
                parentTableName = tableWrapper.de("parenttablename");
                parentTablePath = tableWrapper.de("parenttablepath");
            } catch (System.Exception) {
                
            }

            // Options are upper-cased before splitting, so "omituri" and "OmitUri" both match the
            // OMITURI test below.
            pjk<string> generateSchemaOptions = new pjk<string>();
            // Hv.om with "" lets a missing option string pass to the split as an empty value.
            string[] partsSchemaOptions = Hv.DJ(Hv.om(cvk.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
            for (int x = 0; x < partsSchemaOptions.Length; x++)
                generateSchemaOptions.Add(partsSchemaOptions[x]);
          

            // format the output
            qyl schemaFileText = new qyl();

            string description = "Generated schema file.";

            schemaFileText.CZ("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
            schemaFileText.CZ("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
            schemaFileText.CZ("  <api:info title=\"" + SecurityElement.Escape(tableName) + "\" desc=\"" + description + "\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
            schemaFileText.CZ("    <!-- You can modify the name, type, and column size here. -->\n");
            for (int x = 0; x < columns.b(); x++)
            {

                dol column = columns.v(x);
                qyl attrText = new qyl();
                // Unlike q, the column name goes through Hv.Fn before padding, while its width
                // still comes from the raw name length measured in FireItem.
                attrText.CZ("    <attr " + PadAttribute("name", Hv.Fn(column.p, false, true), columnWidths.x));
                attrText.CZ(" " + PadAttribute("xs:type", column.T, columnWidths.e));

                // Both readonly variants here are 18 characters, which keeps the key column
                // aligned.
                if (column.l)
                {
                    attrText.CZ(" readonly=\"true\"  ");
                }
                else
                {
                    attrText.CZ(" readonly=\"false\" ");
                }

                // ` key="true" ` is 12 characters, matched by the 12 spaces written when the
                // column is not a key.
                if (column.a)
                {
                    attrText.CZ(" key=\"true\" ");
                }
                else
                {
                    attrText.CZ("            ");
                }

                if (!Hv.xz(column.k))
                    attrText.CZ(" " + PadAttribute("other:xPath", column.k, columnWidths.O));
                else
                {
                    // Filler width is the attribute text length plus the column width:
                    // other:xPath="" is 14 characters. With the leading space, both branches then
                    // span 15 + width. When no column has an xPath, the width is 0 and nothing is
                    // written.
                    if (columnWidths.O > 0)
                        attrText.CZ(" " + PadAttribute("", "", 14 + columnWidths.O));
                }

                if (!Hv.xz(column.u))
                    attrText.CZ(" " + PadAttribute("references", column.u, columnWidths.R));
                else
                {
                    // 13 is the length of references="", so absent references line up with present
                    // ones.
                    if (columnWidths.R > 0)
                        attrText.CZ(" " + PadAttribute("", "", 13 + columnWidths.R));
                }

                if (!Hv.xz(column.o))
                    attrText.CZ(" " + PadAttribute("other:pushElementName", column.o, columnWidths.Y));
                else
                {
                    // 24 is the length of other:pushElementName="", matching the width of a
                    // written attribute with an empty value.
                    if (columnWidths.Y > 0)
                        attrText.CZ(" " + PadAttribute("", "", 24 + columnWidths.Y));
                }


                attrText.CZ(" />\n");
                schemaFileText.CZ(attrText.ToString());
            }

            schemaFileText.CZ("  </api:info>\n\n");

            bool isJsonRows = false;
            // With "JSON" as the Hv.om fallback, a missing format counts as plain JSON and no
            // JSONFormat line is written.
            if (!Hv.om(cvk.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSON"))
            {
                schemaFileText.CZ("  <api:set attr=\"JSONFormat\" value=\"" + SecurityElement.Escape(cvk.GetAttr("JSONFormat")) + "\" />\n");
                // JSONROWS is matched case-insensitively through ToUpper, and it suppresses the
                // DataModel line below.
                isJsonRows = cvk.GetAttr("JSONFormat").ToUpper().Equals("JSONROWS");
            }

            if (!isJsonRows)
                schemaFileText.CZ("  <api:set attr=\"DataModel\" value=\"" + SecurityElement.Escape(cvk.GetAttr("DataModel")) + "\" />\n");

            // The URI line is written unless the OMITURI option was given.
            if (!generateSchemaOptions.Contains("OMITURI"))
            {
                schemaFileText.CZ("  <api:set attr=\"URI\" value=\"" + SecurityElement.Escape(FormatUri(cvk.GetAttr("URI"))) + "\" />\n");
            }

            schemaFileText.CZ("\n");

            // specify the json path here using the JSONPath string
            if (Hv.xz(jsonPath))
                jsonPath = Hv.om(cvk.GetAttr("JSONPath"), "");

            // we need to escape any square brackets in the jsonpath return value for the code-driven schema.
            jsonPath = Hv.iF(jsonPath, "[", "\\[");
            // Brackets are backslash-escaped before XML escaping; for example, $.a[*] becomes
            // $.a\[*\].
            jsonPath = Hv.iF(jsonPath, "]", "\\]");

            schemaFileText.CZ("  <api:set attr=\"JSONPath\" value=\"" + SecurityElement.Escape(jsonPath) + "\" />\n");
            // Parent table settings are written only when the lookup returned non-empty values.
            if (!Hv.xz(parentTableName))
                schemaFileText.CZ("  <api:set attr=\"ParentTableName\" value=\"" + SecurityElement.Escape(parentTableName) + "\" />\n");
            if (!Hv.xz(parentTablePath))
                schemaFileText.CZ("  <api:set attr=\"ParentTablePath\" value=\"" + SecurityElement.Escape(parentTablePath) + "\" />\n");
            schemaFileText.CZ("\n");

            schemaFileText.CZ("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
            schemaFileText.CZ("  <api:script method=\"GET\">\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");

            schemaFileText.CZ("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
            schemaFileText.CZ("  <api:script method=\"POST\">\n");
            schemaFileText.CZ("    <api:set attr=\"method\" value=\"POST\"/>\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");

            schemaFileText.CZ("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
            schemaFileText.CZ("  <api:script method=\"MERGE\">\n");
            schemaFileText.CZ("    <api:set attr=\"method\" value=\"PUT\"/>\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");

            schemaFileText.CZ("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
            schemaFileText.CZ("  <api:script method=\"DELETE\">\n");
            schemaFileText.CZ("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
            schemaFileText.CZ("    <api:call op=\"" + cvq + "\">\n");
            schemaFileText.CZ("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
            schemaFileText.CZ("      <api:push/>\n");
            schemaFileText.CZ("    </api:call>\n");
            schemaFileText.CZ("  </api:script>\n\n");


            schemaFileText.CZ("</api:script>");

            // set the location and name for the output file
            string schemaOutputFile = schemaName;

            // Same file-name derivation as in q: any exception leaves schemaOutputFile as
            // schemaName.
            try
            {
                // create the file name
                string extension = Hv.z(schemaName);
                int startIndex = schemaName.LastIndexOf(extension);
                string outputFile = qyo.b(schemaName, 0, startIndex);
                schemaOutputFile = outputFile + Hv.Fn(extension, false, true) + Hv.N(schemaOutputFile);

            }
            catch (System.Exception)
            {
                // we can continue here - we'll just output to the specified location.
            }

            // write out the file using a text stream
            Hv.T(context, Hv.bE(schemaFileText.ToString()), schemaOutputFile);

            // return a result
            context.SetOutput("result", "Success");
            context.PushItem("Schema: " + tableName + ".rsd", "The schema " + schemaOutputFile + " was created.");

        }

        /// <summary>
        /// Returns name="escaped value" followed by spaces up to width. Padding counts the raw
        /// value length, not the escaped length, and no spaces are added when the value is already
        /// at least width long. With an empty name only spaces are returned; for example, ("", "",
        /// 5) yields five spaces. name and value must be non-null.
        /// </summary>
        private string PadAttribute(string name, string value, int width)
        {
            qyl sb = new qyl();
            if (name.Length > 0)
            {
                sb.CZ(name + "=\"" + SecurityElement.Escape(value) + "\"");
            }

            // For example, name "id" with width 8 produces name="id" followed by six spaces.
            for (int i = value.Length; i < width; i++)
            {
                sb.CZ(" ");
            }

            string result = sb.ToString();
            return result;
        }



        /// <summary>
        /// Splits on the cvj separator and rejoins the parts with commas, rewriting each part by
        /// its kind.
        /// </summary>
        private string FormatUri(string uris)
        {
            string[] parts = Hv.DJ(uris, cvj);

            qyl builder = new qyl();
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    builder.CZ(",");
                }

                if (!parts[i].ToLower().StartsWith("http://") && !parts[i].ToLower().StartsWith("https://") && !dxj.D(parts[i]))
                {
                    builder.CZ(parts[i].Replace("\\", "/"));
                }
                else if (parts[i].StartsWith("file://"))
                {
                    builder.CZ("file://").CZ( Hv.iF(Hv.b(parts[i].Substring(7)), "\\", "\\\\"));
                }
                else
                {
                    // escape the slashes
                    builder.CZ(Hv.iF(Hv.b(parts[i]), "\\", "\\\\"));
                }
            }

            string result = builder.ToString();
            return result;
        }




        /// <summary>
        /// FileName is returned unchanged unless it is empty or qyo.U holds for it and tableName +
        /// ".rsd". In those cases it is joined to a location taken from FileLocation or, failing
        /// that, from cvl.pH().
        /// </summary>
        private string GetSchemaFileName(string tableName)
        {
            string fileName = cvk.GetAttr("FileName");

            string location;
            if (Hv.xz(fileName) || qyo.U(fileName, tableName + ".rsd"))
            {
                // An explicit FileLocation takes precedence over the cvl.pH() value.
                if (!Hv.xz(cvk.GetAttr("FileLocation")))
                {
                    location = Hv.om(cvk.GetAttr("FileLocation"), "");
                }
                else if (!Hv.xz(cvl.pH()))
                {
                    location = Hv.om(cvl.pH(), "");
                }
                else
                {
                    // This is reached only when FileName is empty or matched by qyo.U, and neither
                    // location source has a value.
                    throw new RSBException("JSONCreateSchema", "You must set the FileLocation parameter for the schema file to be generated.");
                }

                // A given FileName is kept and only placed under the location; otherwise the table
                // name plus ".rsd" is used.
                if (!Hv.xz(fileName))
                {
                    fileName = Hv.f(location, fileName);
                }
                else
                {
                    fileName = Hv.f(location, tableName + ".rsd");
                }
            }

            string result = fileName;
            return result;
        }

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string Info()
        {
            string info = "";
            return info;
        }
        /// <summary>
        /// Filled by FireItem in the order doN reports columns and never cleared here, so it holds
        /// every column fired to this instance.
        /// </summary>
        private qoN<dol> columns = new qoN<dol>();

        /// <summary>
        /// Running maximum lengths per field: x for name, e for type, O for xPath, u for
        /// valueFormat, R for references and Y for pushElementName. Each starts at whatever dom
        /// initialises it to.
        /// </summary>
        private dom columnWidths = new dom();



        /// <summary>
        /// Operation name written into each api:call op attribute of the generated schema.
        /// </summary>
        protected internal string cvq = "jsonproviderGet";


        /// <summary>
        /// Used by q, which also requires JSONPath.
        /// </summary>
        private void ValidateParameters(RSBItem item)
        {
            ValidateConnectionParameters(item, false);
        }

        /// <summary>
        /// Throws exactly when one of uri and jsonpath is missing and the other is present; with
        /// ignoreJsonPath set, it throws exactly when uri is missing.
        /// </summary>
        private void ValidateConnectionParameters(RSBItem item, bool ignoreJsonPath)
        {
            bool uriMissing = Hv.xz(item.GetAttr("uri"));
            // With ignoreJsonPath true this is always false, so allMissing becomes false and
            // anyMissing reduces to uriMissing.
            bool jsonPathMissing = !ignoreJsonPath && Hv.xz(item.GetAttr("jsonpath"));
            bool fileLocationMissing = Hv.xz(item.GetAttr("filelocation"));
            bool fileNameMissing = Hv.xz(item.GetAttr("filename"));
            // The file flags are combined into allMissing only while anyMissing is false, when
            // allMissing is already false, so they do not change the outcome.
            bool allMissing = uriMissing & jsonPathMissing;
            bool anyMissing = uriMissing | jsonPathMissing;
            bool valid = anyMissing;
            if (!valid)
            {
                allMissing &= fileLocationMissing | fileNameMissing;
            }

            // For example, uri set and jsonpath empty gives anyMissing true and allMissing false,
            // so it throws; both empty gives allMissing true, so it passes.
            valid = !anyMissing ? true : allMissing;
            if (!valid)
            {
                throw new RSBException("JSONConnection", "A URI, JSONPath, and either a FileLocation or FileName parameter must be specified.");
            }
        }

        /// <summary>
        /// Called once per item reported by the doN call. It records the column and widens the
        /// matching columnWidths entry whenever a value is longer than the current maximum.
        /// </summary>
        public void FireItem(RSBItem item)
        {

            // The attribute names read here are those reported by the doN call, such as ColumnName
            // and DataTypeName.
            dol column = new dol();
            column.p = item.GetAttr("ColumnName");
            column.T = item.GetAttr("DataTypeName");
            column.l = Hv.ol(item.GetAttr("IsReadOnly"), false);
            column.a = Hv.ol(item.GetAttr("IsKey"), false);
            column.k = item.GetAttr("other:xPath");
            column.x = item.GetAttr("other:valueFormat");
            column.u = item.GetAttr("References");
            column.o = item.GetAttr("other:pushElementName");

            // Null values are skipped, so a field that is null for every column keeps its initial
            // width.
            if (column.p != null && column.p.Length > columnWidths.x)
            {
                columnWidths.x = column.p.Length;
            }

            if (column.T != null && column.T.Length > columnWidths.e)
            {
                columnWidths.e = column.T.Length;
            }

            if (column.k != null && column.k.Length > columnWidths.O)
            {
                columnWidths.O = column.k.Length;
            }

            if (column.x != null && column.x.Length > columnWidths.u)
            {
                columnWidths.u = column.x.Length;
            }

            if (column.u != null && column.u.Length > columnWidths.R)
            {
                columnWidths.R = column.u.Length;
            }

            if (column.o != null && column.o.Length > columnWidths.Y)
            {
                columnWidths.Y = column.o.Length;
            }

            // Columns are appended in arrival order, which is the order of the attr lines written
            // in q and W.
            columns.Add(column);
        }
    }


    /// <summary>
    /// Runs p and then k, and is not given any callback.
    /// </summary>
    internal class doW : doS, RSBOperation
    {

        public void Exec(RSBContext context)
        {
            // Any exception from p or k is caught and discarded, so Exec never throws and k is
            // skipped if p fails.
            try
            {
                p(context);
                k();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public string Info()
        {
            string info = "";
            return info;
        }


    }
}

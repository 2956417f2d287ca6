/*
 * Turns an LDAP objectClass definition passed in the schema input into the text of an RSB table
 * script. The pu override runs when XWC.xe calls pu on an XWn instance, after the connection
 * properties have been copied in. It reads NAME, DESC, SUP, MUST and MAY out of the schema by
 * position, then writes five fixed key columns and one padded attr line per required and per
 * optional attribute. Fixed GET, POST, MERGE and DELETE blocks that all call ldapadoLDAP come
 * next. The finished text is passed to d.Do under the name Script. For CreateTableFromSchema,
 * XWC.xe follows pu with d.iW() and skips YJ.
 */
using System;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g
{
    ///<summary>
    ///Customizes the XWC.  Given a schema of LDAP, this extension will generate the output.
    ///</summary>
    ///<remarks>
    ///The XWn works by parsing the LDAP schema that is given as input.  It retrieves the necessary information to 
    ///generate the RSB script writing into the 'Script' output column.  It is the callers responsibility to take
    ///this script and use it to create an RSB.
    ///</remarks>
    internal class XWn : XWC {
        /// <summary>
        /// The prefixes include their trailing quote or space, so index = IndexOf + Length lands on
        /// the first character of the value; NAME ' has length 6.
        /// </summary>
        private static string NamePrefix = "NAME '";
        private static string DescPrefix = "DESC '";
        private static string SupPrefix = "SUP ";
        private static string MustPrefix = "MUST ";
        private static string MayPrefix = "MAY ";
        /// <summary>
        /// Attribute names found in this list are written fully upper-case; all others only get
        /// their first character upper-cased.
        /// </summary>
        private static string[] UpperCaseAttributes = { "SN", "CN", "OU", "ST", "L" };

        /// <summary>
        /// Runs inside XWC.xe after XWo.a and the admindn/dn remapping, so a schema supplied either
        /// as an input or as the connection's Schema property is seen here.
        /// </summary>
        protected internal override void pu(Xaa inputs) {
            // A schema that Xor.Xk rejects stops the whole operation before any parsing.
            if (Xor.Xk(inputs.Qh("schema"))) {
                throw XWe.y("CreateTableFromSchemaException", "The schema must be included as input.");
            }

            string schema = inputs.Qh("schema");
            string tableName = "";
            string tableDescription = "";
            string tableParentName = "";
            string[] tableRequiredAttributes = null;
            string[] tableOptionalAttributes = null;
            int index;

            // Get the name of the new schema class
            if (schema.IndexOf(NamePrefix) < 0) {
                throw XWe.y("CreateTableFromSchemaException", "The schema element NAME is required.");
            }
            // NAME is the only part that is required; it is checked with < 0, while the later
            // parts use > 0, so a DESC, SUP, MUST or MAY at position 0 is treated as absent.
            index = schema.IndexOf(NamePrefix) + NamePrefix.Length;
            string tempSchema = Xry.a(schema, index);
            tableName = Xry.P(tempSchema, 0, tempSchema.IndexOf("'")).Trim();

            // Get the tableDescription of the new schema class
            if (schema.IndexOf(DescPrefix) > 0) {
                // The description end is the first single quote in tempSchema, which starts at the
                // description's first character.
                index = schema.IndexOf(DescPrefix) + DescPrefix.Length;
                tempSchema = Xry.a(schema, index);
                tableDescription = Xry.P(tempSchema, 0, tempSchema.IndexOf("'")).Trim();
            }

            // Get the parent name of the new schema class
            if (schema.IndexOf(SupPrefix) > 0) {
                // The parent name is the text after SUP, not inside quotes.
                index = schema.IndexOf(SupPrefix) + SupPrefix.Length;
                tempSchema = Xry.a(schema, index);
                // The end is the space position when it comes before the newline position, and the
                // newline position otherwise.
                if (tempSchema.IndexOf(" ") < tempSchema.IndexOf("\n")) {
                    tableParentName = Xry.P(tempSchema, 0, tempSchema.IndexOf(" ")).Trim();
                } else {
                    tableParentName = Xry.P(tempSchema, 0, tempSchema.IndexOf("\n")).Trim();
                }
            }

            // Get the tableRequiredAttributes of the new schema class
            if (schema.IndexOf(MustPrefix) > 0) {
                // Unlike the DESC, SUP and MAY branches, these positions are measured in the full
                // schema string, not in tempSchema.
                index = schema.IndexOf(MustPrefix) + MustPrefix.Length;
                tempSchema = Xry.a(schema, index);
                // The default end is where MAY starts, so for MUST cn MAY ( x ) the required text
                // stops just before MAY.
                int finalIndex = schema.IndexOf(MayPrefix);
                // A parenthesised list moves the start one character past the ( and makes the end
                // the first ) in the whole schema.
                if (tempSchema.StartsWith("(")) {
                    index++;
                    finalIndex = schema.IndexOf(")");
                } else {
                    if (finalIndex < 0) {
                        finalIndex = schema.IndexOf(")");
                    }
                }
                tempSchema = Xry.P(schema, index, finalIndex);
                // Entries still have $ removed and are trimmed again in the output loop below.
                tableRequiredAttributes = Xor.n(tempSchema, true, " $");
            }

            // Get the tableOptionalAttributes of the new schema class
            if (schema.IndexOf(MayPrefix) > 0) {
                index = schema.IndexOf(MayPrefix) + MayPrefix.Length;
                tempSchema = Xry.a(schema, index);
                // For MAY the start likewise skips a leading (, but the end is then the first )
                // found in tempSchema.
                if (tempSchema.StartsWith("(")) {
                    index++;
                }
                tempSchema = Xry.a(schema, index);
                // tempSchema is re-read from the adjusted index, so this ) position is relative to
                // the list's own start.
                int finalIndex = tempSchema.IndexOf(")");
                tempSchema = Xry.P(tempSchema, 0, finalIndex);
                tableOptionalAttributes = Xor.n(tempSchema, true, " $");
            }


            Xra script = new Xra();
            script.pW("");
            script.pW("  <rsb:info title=\"" + tableName + "\" description=\"Create, retrieve, update, and delete " + tableName + " entries in LDAP.\">\n");
            // The description comment and the parent banner are written only when Xor.Xk rejects
            // neither value.
            if (!Xor.Xk(tableDescription)) {
                script.pW("    <!-- Schema Description of " + tableName + ": " + tableDescription + " -->\n");
            }
            if (!Xor.Xk(tableParentName)) {
                script.pW("    <!-- ********************************************************************************" + Xor.I(tableParentName,".","*") + " -->\n");
                script.pW("    <!-- *Parent column definitions from the schema for " + tableParentName+" are inherited by this object.* -->\n");
                script.pW("    <!-- *Please copy these columns from the table generated from the " + tableParentName + " schema.        * -->\n");
                script.pW("    <!-- ********************************************************************************" + Xor.I(tableParentName, ".", "*") +" -->\n");
            }
            // These five columns are written for every schema regardless of its contents, and Id
            // and DN are both marked as keys.
            script.pW("\n    <!-- Required Columns -->\n");
            script.pW("    <attr name=\"Id\"          xs:type=\"string\" readonly=\"true\"  key=\"true\"       desc=\"The full distinguished name.\" />\n");
            script.pW("    <attr name=\"DN\"          xs:type=\"string\" readonly=\"true\"  key=\"true\"       desc=\"The full distinguished name.\" />\n");
            script.pW("    <attr name=\"RDN\"         xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The relative distinguished name.\"/>\n");
            script.pW("    <attr name=\"BaseDN\"      xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The base distinguished name.\" />\n");
            script.pW("    <attr name=\"ObjectClass\" xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The objectClass of the entity.\" />");

            script.pW("\n    <!-- " + tableName + " Required Attributes -->\n");
            // A schema without MUST or MAY leaves the array null, and only the section header
            // comment is written.
            if (tableRequiredAttributes != null) {
                for (index = 0; index < tableRequiredAttributes.Length; index++) {
                    string attr = tableRequiredAttributes[index].Replace("$","").Trim();
                    // For example sn becomes "SN", while telephoneNumber keeps its rest and starts
                    // with an upper-case letter inside quotes.
                    if (IsUpperCaseAttribute(attr)) {
                        attr = "\"" + attr.ToUpper() + "\"";
                    } else {
                        attr = "\"" + Xry.P(attr, 0, 1).ToUpper() + Xry.a(attr, 1) + "\"";
                    }

                    // The quoted name is padded with spaces up to 30 characters; "Mail" is 6
                    // characters with its quotes, so 24 spaces are added, and longer names are
                    // left as they are.
                    int start = attr.Length;
                    while (start < 30) {
                        attr += " ";
                        start++;
                    }

                    // The padded, quoted name is used both as the name value and inside the desc
                    // text.
                    script.pW("    <attr name=" + attr + "other:dataFormat=\"delimitedData\" xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The required attribute " + attr + " for the " + tableName + " objectClass.\"/>\n");
                }
            }

            script.pW("\n    <!-- " + tableName + " Optional Attributes -->\n");
            if (tableOptionalAttributes != null) {
                for (index = 0; index < tableOptionalAttributes.Length; index++) {
                    string attr = tableOptionalAttributes[index].Replace("$", "").Trim();
                    if (IsUpperCaseAttribute(attr)) {
                        attr = "\"" + attr.ToUpper() + "\"";
                    } else {
                        attr = "\"" + Xry.P(attr, 0, 1).ToUpper() + Xry.a(attr, 1) + "\"";
                    }

                    int start = attr.Length;
                    while (start < 30) {
                        attr += " ";
                        start++;
                    }
                    // Optional attributes are written exactly like required ones, apart from the
                    // word optional in desc.
                    script.pW("    <attr name=" + attr + "other:dataFormat=\"delimitedData\" xs:type=\"string\" readonly=\"false\" required=\"false\" desc=\"The optional attribute " + attr + " for the " + tableName + " objectClass.\"/>\n");
                }
            }

            // Every generated table gets the same splitColumns# and delimiter settings and the
            // same four method blocks, which differ only in the action value they set.
            script.pW("\n    <!-- Psuedo-Column Definitions -->\n    <input name=\"*\"            desc=\"Passes through all inputs.\"/>" +
                "  </rsb:info>\n" +
                "  \n" +
                "  <!-- Important Table Settings -->  \n" +
                "  <rsb:set attr=\"splitColumns#\" value=\"\"/>\n" +
                "  <rsb:set attr=\"delimiter\" value=\";\"/>\n" +
                "\n" +
                "  <!-- Operation Definitions -->\n" +
                "  <rsb:script method=\"GET\">\n" +
                "    <rsb:set attr=\"action\" value=\"Get\" />\n" +
                "    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n" +
                "      <rsb:push item=\"toout\"/>\n" +
                "    </rsb:call>\n" +
                "  </rsb:script>\n" +
                "  \n" +
                "  <rsb:script method=\"POST\">\n" +
                "    <rsb:set attr=\"action\" value=\"Post\" />\n" +
                "    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n" +
                "      <rsb:push item=\"toout\"/>\n" +
                "    </rsb:call>\n" +
                "  </rsb:script>\n" +
                "  \n" +
                "  <rsb:script method=\"MERGE\">\n" +
                "    <rsb:set attr=\"action\" value=\"Merge\" />\n" +
                "    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n" +
                "      <rsb:push item=\"toout\"/>\n" +
                "    </rsb:call>\n" +
                "  </rsb:script>\n" +
                "  \n" +
                "  <rsb:script method=\"DELETE\">\n" +
                "    <rsb:set attr=\"action\" value=\"Delete\" />\n" +
                "    <rsb:call op=\"ldapadoLDAP\" out=\"toout\" ignoreprefix=\"ldap\">\n" +
                "      <rsb:push item=\"toout\"/>\n" +
                "    </rsb:call>\n" +
                "  </rsb:script>\n" +
                "\n" +
                "</rsb:script>");
            // d is the XHy that XWC.xe stored before calling pu.
            d.Do("Script", script.ToString());
        }

        /// <summary>
        /// Returns true at the first entry of UpperCaseAttributes that Xry.K matches, and false
        /// once all five have been tried.
        /// </summary>
        private bool IsUpperCaseAttribute(string attribute) {
            foreach (string item in UpperCaseAttributes) {
                if (Xry.K(attribute, item)) {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Builds an .rsd schema script for an SAP query. aY runs two requests through wS with this object
 * as receiver, setting operation before each one so CI knows what the incoming rows hold. During
 * sapListQueries, CI gathers the query's variant names into a comma-separated string; during
 * sapGetQueryInfo, it turns each row into a QueryField. aY then writes output fields as attr
 * elements and all other fields as input elements. It checks the requested variant against the
 * gathered list, adds Workspace and Variant inputs, and saves the script into the Location folder.
 */
using System;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using EvdeFen.Api;
using EvdeFen.ApiScript;
using EvdeFen.Security;
using EvdeFen.Classic;
using EvdeFen.Collections;
using EvdeFen.Dts;
using EvdeFen.Ssis;
using EvdeFen.Jsse;
using EvdeFen.Web;

namespace rys250J {
    internal class iUi : iSU, AY, QiX {
        /// <summary>
        /// QueryField entries in the order sapGetQueryInfo returned them.
        /// </summary>
        private iVB fields = new iVB();
        /// <summary>
        /// Comma-separated variant names from sapListQueries; empty when none came back.
        /// </summary>
        private string variants = "";
        /// <summary>
        /// Name of the request in flight. It must be set before each wS call, because CI branches
        /// on it.
        /// </summary>
        private string operation = "";

        public string xn() {
            string result = "";
            return result;
        }

        public void aY(iej context) {
            i(context);
            R.j(AS.S, "CreateQuerySchema");
            string query = context.RC("query");
            string tableName = context.RC("tablename");
            bool ok = !tQ.nd(tableName);
            if (!ok) {
                // With no tablename, the query name also names the schema and its file.
                tableName = query;
            }
            string userGroup = context.RC("usergroup");
            // A '*' anywhere in the query name stops schema creation before any request runs.
            ok = query.IndexOf("*") <= -1;
            if (!ok) {
                throw iSW.V(rio.SqlStateErrorProtectionType, "The query cannot contain a '*' when creating a schema for the query.");
            }
            string location = R.tL("Location");
            ok = !tQ.nd(location);
            if (!ok) {
                throw iSW.V(rio.SqlStateErrorProtectionType, "The Location connection property must be specified. The Location is the folder where schema files are created.");
            }
            operation = "sapListQueries";
            ((ieg)context).wS(new iSj(), ebm, this);
            operation = "sapGetQueryInfo";
            ((ieg)context).wS(new iSP(), ebm, this);
            string description = context.RC("QueryDescription");
            ok = description != null && !description.Equals("");
            if (!ok) {
                description = "The SAP query " + query + ".";
            }
            string schemaName = tQ.nM(tableName);
            ok = !schemaName.StartsWith("_");
            if (!ok) {
                schemaName = iVm.W(schemaName, 1);
            }
            string fileName = schemaName + ".rsd";
            ok = location.EndsWith(idZ.b());
            if (!ok) {
                location += idZ.b();
            }
            location += fileName;
            iVA script = new iVA();
            script.pI("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
            script.pI("  <api:info title=\"").pI(schemaName).pI("\"");
            script.pI("  other:version=\"").pI("20").pI("\"");
            script.pI(" other:saptabletype=\"").pI("SAPQuery").pI("\"");
            script.pI(" description=\"").pI(description).pI(".\">\n\n");
            script.pI("    <!--You may add to or remove from the columns below.-->\n");
            bool inputsStarted = false;
            for (int index = 0; index < fields.T(); index++) {
                QueryField field = (QueryField)fields.s(index);
                string other = "";
                string restrictions = "";
                int[] defaults = QQm.Y(R, QQm.s(field.A()), null, null, null, false);
                // A positive FieldLength overrides the default column size; precision and scale
                // start from the type defaults.
                int columnSize = field.ebw > 0 ? field.ebw : defaults[0];
                int precision = defaults[1];
                int scale = defaults[2];
                // A FieldInputIndex value, when present, is written as an other attribute.
                ok = tQ.nd(field.M);
                if (!ok) {
                    other = " other='" + field.M + "'";
                }
                ok = !field.b.Equals("output");
                if (!ok) {
                    // Output fields mapped to double take scale from FieldDecimals and precision
                    // from FieldLength, plus two characters of size: a length of 10 with 2
                    // decimals gives size 12, precision 10 and scale 2.
                    ok = !field.A().Equals("double") && !field.A().Equals("decimal");
                    if (!ok) {
                        scale = field.i;
                        precision = field.ebw;
                        columnSize = field.ebw + 2;
                    }
                    restrictions = LX.W(QQm.s(field.A()), columnSize, precision, scale);
                    // Descriptions are XML-escaped with SecurityElement.Escape; an empty
                    // FieldDescription falls back to the field name.
                    script.pI("    <attr name='" + tQ.eJ(field.S, false, true) + "' xs:type='" + field.A() + "'" + restrictions + other + " description='" + System.Security.SecurityElement.Escape(field.Y.Equals("") ? field.S : field.Y) + "' readonly='true'/>\n");
                } else {
                    // Any field whose class is not output becomes an input, and a blank line is
                    // written once before the first of them.
                    ok = inputsStarted;
                    if (!ok) {
                        script.pI("\n");
                        inputsStarted = true;
                    }
                    restrictions = LX.W(QQm.s(field.A()), columnSize, precision, scale);
                    script.pI("    <input name='" + tQ.eJ(field.S, false, true) + "' xs:type='" + field.A() + "'" + restrictions + other + " description='" + System.Security.SecurityElement.Escape(field.Y.Equals("") ? field.S : field.Y) + "' readonly='true'/>\n");
                }
            }
            string variant = "";
            // A requested variant needs a non-empty variant list and must appear in it; the second
            // check is a substring test on the comma-joined string.
            ok = tQ.nd(context.RC("variant"));
            if (!ok) {
                variant = tQ.YF(context.RC("variant"));
            }
            ok = tQ.nd(variant) || !tQ.nd(variants);
            if (!ok) {
                throw iSW.V(rio.SqlStateErrorProtectionType, "A variant cannot not be specified for this query. There are no variants available for the query.");
            }
            ok = tQ.nd(variant) || variants.Contains(variant);
            if (!ok) {
                throw iSW.V(rio.SqlStateErrorProtectionType, "The specified variant is not available for this query. The available variants are the following: {0}.", tQ.YH(variants));
            }
            // Workspace defaults to Global when the connection supplies none.
            script.pI("    <input name='Workspace' xs:type='string' description='The workspace to use when executing the query.' values='Global,Local' default='").pI(tQ.Ec(context.RC("Workspace"), "Global")).pI("'/>\n");
            // The Variant input lists every gathered variant and adds a default only when a
            // variant was requested.
            script.pI("    <input name='Variant' xs:type='string' description='The variant for the query.' values='").pI(variants).pI("'").pI(!tQ.nd(variant)?" default='"+tQ.YF(context.RC("variant"))+"'":"").pI("/>\n");
            script.pI("  </api:info>\n\n");
            // usergroup is set in the outer script, outside the GET body.
            script.pI("  <api:set attr=\"usergroup\" value=\"").pI(userGroup).pI("\"/>");
            script.pI("  \n\n");
            script.pI("<api:script method='GET'>\n");
            script.pI("  <api:set attr=\"queryname\" value=\"").pI(query).pI("\"/>\n");
            script.pI("  <api:call op='sapadoExecuteQuery' out='outi'>\n");
            script.pI("    <api:push item='outi'/>\n");
            script.pI("  </api:call>\n");
            script.pI("\n</api:script>\n\n\n");
            script.pI("</api:script>");
            R.j(AS.D, "CreateQuerySchema");
            // The full path in location, not just the file name, is passed as the target.
            QAF.e(context, script.ToString(), location, 2, false);
            context.tH("result", "success");
            context.tH("schemafile", location);
            context.tg("Schema: " + tableName + ".rsd", "The schema " + location + " was created.");
        }

        public void CI(iXU row) {
            // During sapListQueries, each row adds one Variant, comma-joined with no leading
            // comma. Under any other operation, the row is treated as a query field.
            bool ok = !operation.Equals("sapListQueries");
            if (!ok) {
                ok = variants.Length <= 0;
                if (!ok) {
                    variants += "," + tQ.YF(row.pf("Variant"));
                } else {
                    variants = tQ.YF(row.pf("Variant"));
                }
            } else {
                QueryField field = new QueryField();
                field.Y = row.pf("FieldDescription");
                field.b = row.pf("FieldClass");
                field.M = row.pf("FieldInputIndex");
                // FieldApiName, when present, is used instead of FieldName as the column name.
                ok = tQ.nd(row.pf("FieldApiName"));
                if (!ok) {
                    field.S = tQ.nM(row.pf("FieldApiName"));
                } else {
                    field.S = tQ.nM(row.pf("FieldName"));
                }
                field.X(row.pf("FieldType"));
                // A missing FieldDecimals or FieldLength leaves i or ebw at 0, and a zero length
                // later falls back to the default size.
                ok = tQ.nd(row.pf("FieldDecimals"));
                if (!ok) {
                    field.i = tQ.Hg(row.pf("FieldDecimals"));
                }
                ok = tQ.nd(row.pf("FieldLength"));
                if (!ok) {
                    field.ebw = tQ.Hg(row.pf("FieldLength"));
                }
                fields.Add(field);
            }
        }

        /// <summary>
        /// Column metadata from one sapGetQueryInfo row: Y description, S name, b field class, M
        /// input index, ebw length and i decimals. The data type is set only through X.
        /// </summary>
        internal sealed class QueryField {
            private string dataType = "";
            public string Y = "";
            public string S = "";
            public string b = "";
            public string M = "";
            public int ebw = 0;
            public int i = 0;

            public QueryField() {
            }

            public string A() {
                string result = dataType;
                return result;
            }

            public void X(string fieldType) {
                dataType = MapFieldType(fieldType);
            }

            /// <summary>
            /// Lower-cases the type first, so matching ignores case. date, time and integer pass
            /// through, packeddecimal and float become double, and everything else, including an
            /// empty type, becomes string. A null type throws on ToLower.
            /// </summary>
            private string MapFieldType(string fieldType) {
                string mapped = "";
                fieldType = fieldType.ToLower();
                bool ok = !fieldType.Equals("date");
                if (!ok) {
                    mapped = "date";
                } else {
                    ok = !fieldType.Equals("time");
                    if (!ok) {
                        mapped = "time";
                    } else {
                        ok = !fieldType.Equals("integer");
                        if (!ok) {
                            mapped = "integer";
                        } else {
                            ok = !fieldType.Equals("packeddecimal") && !fieldType.Equals("float");
                            if (!ok) {
                                mapped = "double";
                            } else {
                                mapped = "string";
                            }
                        }
                    }
                }
                string result = mapped;
                return result;
            }
        }
    }
}

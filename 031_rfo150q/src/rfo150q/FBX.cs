/*
 * Produces column metadata for one table. Gm asks an FqD call for the table's field descriptions,
 * with this object as the row callback, and Ie turns each field into a column row on the shared
 * input through dO and dC. The input and connection are kept in fields because Ie needs them while
 * the call is still running. Each field's soaptype decides the reported data type, size and scale,
 * and its flags decide the key, read-only and nullable attributes. When the connection requests
 * pseudo columns, two extra string columns are appended after the real ones.
 */
using System;
using System.Data.SqlTypes;
using SelneVio.cb;
using SelneVio.cd;
using SelneVio.cf;
using SelneVio.ck;
using SelneVio.cn;
using SelneVio.cv;
using SelneVio.co;
using SelneVio.cp;

namespace rfo150q
{
    class FBX : FoT, Hs, oC
    {
        /// <summary>
        /// Lower-cased in Gm so that the site comparison in Ie can use an exact match.
        /// </summary>
        String tableName = "";
        FDX input = null;
        FKE connection = null;

        /// <summary>
        /// Returns an empty description, unlike the other operations.
        /// </summary>
        public String Pm()
        {
            String result = "";

            return result;
        }

        public void Gm(FDX context)
        {
            // Stored before the call below because Ie writes every column to this input while that
            // call runs.
            this.input = context;

            FAo languageService = (FAo)context.Wj("language.service");
            this.connection = languageService.WX("_connection");

            Y(context);

            this.tableName = context.WO("tableName");
            // A null table name stays null instead of being lowered.
            this.tableName = this.tableName != null ? this.tableName.ToLower() : this.tableName;

            String columnName = context.WO("ColumnName");

            this.P.PS("objectname", this.tableName);
            this.P.PS("fieldname", columnName);

            ((FDU)(context)).n(new FqD(), this.P, this, context.Wd());

            // Pseudo columns are added only when this connection value is exactly *=*. A null
            // value, or any other text including different spacing, leaves only the real fields.
            String pseudoColumns = this.connection.ve("pseudocolumns");
            bool check = pseudoColumns == null || !pseudoColumns.Equals("*=*");
            if (check == false)
            {
                // Each pseudo column has its attributes set on the context and is then emitted
                // with dC, the same pattern that Ie uses for real fields.
                context.dO("ColumnName", "SOQL");
                context.dO("IsKey", "false");
                context.dO("IsNullable", "false");
                context.dO("ColumnSize", "2000");
                context.dO("NumericScale", "0");
                context.dO("SystemDataType", "String");
                context.dO("IsPseudoColumn", "true");
                context.dO("IsReadOnly", "false");
                context.dO("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
                context.dC("SOQL", "SQOL");

                context.dO("ColumnName", "ExternalIdColumn");
                context.dO("IsKey", "false");
                context.dO("IsNullable", "false");
                context.dO("ColumnSize", "2000");
                context.dO("NumericScale", "0");
                context.dO("SystemDataType", "String");
                context.dO("IsPseudoColumn", "true");
                context.dO("IsReadOnly", "false");
                context.dO("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
                context.dC("ExternalIdColumn", "ExternalIdColumn");
            }
        }

        /// <summary>
        /// Called once per field description. It writes the column's attributes onto the shared
        /// input and emits them with dC, or returns early for address fields.
        /// </summary>
        public void Ie(FKE field)
        {
            input.Wt().vd(null);
            // The relationship lists are copied as given, even for address fields that are skipped
            // later.
            input.dO("relationshipnames", field.ve("relationshipnames"));
            input.dO("childtableRelatedFields", field.ve("childtableRelatedFields"));
            input.dO("childtables", field.ve("childtables"));

            String columnName = field.ve("name");

            // Only a field whose name FwG.h matches against ID is flagged as the key; every other
            // field gets iskey false.
            bool isId = FwG.h(columnName, "ID");
            if (isId)
            {
                input.dO("iskey", "true");
            }
            else
            {
                input.dO("iskey", "false");
            }

            input.dO("columnname", columnName);

            // Joins every referenced table with commas. For example, referenceto values Account
            // and Contact give Account,Contact, and a single value Account gives Account.
            int referenceCount = field.vt("referenceto");
            String references = "";

            for (int index = 0; index < referenceCount; index++)
            {
                if (index > 0)
                {
                    references += ",";
                }

                references += field.Pb("referenceto", index);
            }

            input.dO("referenceto", references);

            // references gets a Table.Id target only when exactly one table is referenced. Account
            // becomes Account.Id, while Account,Contact or no reference at all leaves it empty.
            if (references.Length > 0 && references.IndexOf(",") == -1)
            {
                references += ".Id";

                input.dO("references", references);
            }
            else
            {
                input.dO("references", "");
            }

            String relationshipName = field.ve("relationshipname");

            // A missing relationship name is stored as an empty string rather than null.
            if (relationshipName == null)
            {
                relationshipName = "";
            }

            input.dO("relationshipName", relationshipName);

            String soapType = field.ve("soaptype");

            String type = field.ve("type");

            // Address fields are not published as columns: returning here skips dC, so none of the
            // attributes set above become a column.
            bool isAddress = FwG.h(type, "address");
            if (isAddress)
            {
                return;
            }
            else
            {
                // numericscale starts at 0 and is raised only by the double and int branches or by
                // the site override below.
                input.dO("int_DSType", soapType);
                input.dO("numericscale", "0");

                // defaultedOnCreate is read through FvE.Ry with false as the fallback, and the
                // result is stored as a string.
                input.dO("isdbgenerated", "" + FvE.Ry(field.ve("defaultedOnCreate"), false));

                // Picklist entries are written as indexed values, one slot per entry, so the
                // label, value, active flag and default flag of entry 2 all share index 2.
                int picklistCount = field.vt("picklistvalues_value");
                for (int index = 0; index < picklistCount; index++)
                {
                    input.tq("picklist_isactive", field.Pb("picklistvalues_active", index), index);
                    input.tq("picklist_isdefault", field.Pb("picklistvalues_defaultvalue", index), index);
                    input.tq("picklist_label", field.Pb("picklistvalues_label", index), index);
                    input.tq("picklist_value", field.Pb("picklistvalues_value", index), index);
                }

                // A non-empty columnsize on the connection overrides each field's length. Double
                // and int columns still replace it below with precision or digits.
                String columnSize = connection.ve("columnsize");
                bool isEmpty = columnSize == null || columnSize.Equals("");
                if (isEmpty == false)
                {
                    input.dO("columnsize", columnSize);
                }
                else
                {
                    input.dO("columnsize", field.ve("length"));
                }

                // The first matching soaptype wins. Double, boolean, int, date and datetime map to
                // their own names, with date still reporting systemdatatype datetime. Every other
                // type becomes string.
                bool matches = FwG.h(soapType, "xsd:double");
                if (matches == true)
                {
                    // For doubles the size and scale come from the field itself; for example,
                    // precision 18 and scale 2 give columnsize 18 and numericscale 2.
                    input.dO("systemdatatype", "double");
                    input.dO("datatype", "double");
                    input.dO("columnsize", field.ve("precision"));
                    input.dO("numericscale", field.ve("scale"));
                }
                else
                {
                    matches = FwG.h(soapType, "xsd:boolean");
                    if (matches == true)
                    {
                        input.dO("systemdatatype", "boolean");
                        input.dO("datatype", "boolean");
                    }
                    else
                    {
                        matches = FwG.h(soapType, "xsd:int");
                        if (matches == true)
                        {
                            // Integers take their size from digits rather than from length.
                            input.dO("systemdatatype", "int");
                            input.dO("datatype", "int");
                            input.dO("columnsize", field.ve("digits"));
                            input.dO("numericscale", field.ve("scale"));
                        }
                        else
                        {
                            matches = FwG.h(soapType, "xsd:date");
                            if (matches == true)
                            {
                                input.dO("systemdatatype", "datetime");
                                input.dO("datatype", "date");
                            }
                            else
                            {
                                matches = FwG.h(soapType, "xsd:datetime");
                                if (matches == true)
                                {
                                    input.dO("systemdatatype", "datetime");
                                    input.dO("datatype", "datetime");
                                }
                                else
                                {
                                    input.dO("systemdatatype", "string");
                                    input.dO("datatype", "string");
                                }
                            }
                        }
                    }
                }

                String updatable = field.ve("updatable");
                String nillable = field.ve("nillable");
                String createable = field.ve("createable");

                // A column counts as writable if it can be either updated or created; only fields
                // that allow neither are marked read-only.
                bool isUpdatable = updatable != null && FwG.h(updatable, "true");
                if (isUpdatable)
                {
                    input.dO("isreadonly", "false");
                }
                else
                {
                    bool isCreateable = createable != null && FwG.h(createable, "true");
                    if (isCreateable)
                    {
                        input.dO("isreadonly", "false");
                    }
                    else
                    {
                        input.dO("isreadonly", "true");
                    }
                }

                // isnullable defaults to false when nillable is missing.
                bool isNillable = nillable != null && FwG.h(nillable, "true");
                if (isNillable)
                {
                    input.dO("isnullable", "true");
                }
                else
                {
                    input.dO("isnullable", "false");
                }

                // Built through FBY.E, whose table holds a Japanese entry for this format. For
                // example, a label Name yields the description Label Name corresponds to this
                // field.
                String description = FBY.E("Label {0} corresponds to this field.", field.ve("label"));

                input.dO("description", description);

                // The site table's two usage columns, matched in any casing, are forced to double
                // with size 10 and scale 2. This overrides whatever the type mapping above chose,
                // and it relies on tableName having been lowered in Gm.
                bool isSite = this.tableName.Equals("site");
                if (isSite)
                {
                    bool isUsageColumn = columnName.ToLower().Equals("dailybandwidthused") || columnName.ToLower().Equals("dailyrequesttimeused");
                    if (isUsageColumn)
                    {
                        input.dO("systemdatatype", "double");
                        input.dO("datatype", "double");
                        input.dO("columnsize", "10");
                        input.dO("numericscale", "2");
                    }
                }

                // Emits the column under its field name with every attribute set above.
                input.dC(columnName, columnName);
            }
        }
    }
}

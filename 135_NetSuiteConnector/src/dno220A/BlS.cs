/*
 * Builds a schema file for a NetSuite saved search. Yq validates permission and Location, builds a
 * SOAP search request for the chosen search type and saved search id, and runs it with this object
 * passed along; gc stores every row it gets in dhu. Yq then walks the sampled rows, creating one
 * column per plain key and columns per custom field, held in separate maps. Each map is sorted by
 * name and written as read-only attr lines in an api:script file under the SuiteTalk folder of
 * Location. SortColumns, GetCustomFieldType and CreateLabelColumn support that walk.
 */
using System;
using System.Security;
using System.Data.Common;
using System.CodeDom;
using gcl;
using System.Data.CData.ODBCm;

namespace dno220A {
    internal class BlS : BMq, Wl, Gi
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string gS() {
            string result = "";
            return result;
        }

        /// <summary>
        /// All request settings in l must be in place and dhu cleared before X runs, because the
        /// column walk below reads only the rows left in dhu.
        /// </summary>
        public void Yq(UJv input) {
            this.A(input);
            this.q = input;
            bool useDecimals = true;
            useDecimals = this.dhv.xk(Biy.Z, useDecimals);
            bool flag2 = this.dhv.xr(Hi.F);
            if (!flag2) {
                throw pU.j("CreateSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[]
                {
                    "CreateSavedSearchSchema"
                });
            }
            string location = this.dhv.mc("Location");
            if (ap.uW(location))
            {
                throw BiU.A("CreateSavedSearchSchema", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", new object[0]);
            }
            // versionYear stays 2013 unless the version has at least four characters, in which
            // case its first four are read through ap.uI. It selects the custom field key used
            // below.
            string version = BMq.ji(this.dhv);
            int versionYear = 2013;
            bool flag3 = version.Length >= 4;
            if (flag3)
            {
                versionYear = ap.uI(UvU.C(version, 0, 4));
            }
            // Rows are fetched in pages of 1000, with the total limited by resultstosample,
            // default 50.
            this.l.tg("pagesize", string.Concat(1000));
            this.l.tg("limit", ap.Ia(input.Jt("resultstosample"), "50"));
            string namespaceUri = "";
            string searchType = input.Jt("SearchType");
            string savedSearchAttribute = "";
            string searchRecordType = "";
            // Four search types have fixed namespaces and record types built from the version. Any
            // other type is looked up through CR.q and takes other:namespaceuri and
            // other:searchname from that table, falling back to empty strings.
            bool flag4 = searchType.Equals("GroupMember");
            if (flag4)
            {
                namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
                searchRecordType = "GroupMemberSearchBasic";
            }
            else
            {
                bool flag5 = searchType.Equals("Item");
                if (flag5)
                {
                    namespaceUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
                    searchRecordType = "ItemSearchAdvanced";
                }
                else
                {
                    bool flag6 = searchType.Equals("Transaction");
                    if (flag6)
                    {
                        namespaceUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
                        searchRecordType = "TransactionSearchAdvanced";
                    }
                    else
                    {
                        bool flag7 = searchType.Equals("CustomRecord");
                        if (flag7)
                        {
                            namespaceUri = "urn:customization_" + version + ".setup.webservices.netsuite.com";
                            searchRecordType = "CustomRecordSearchAdvanced";
                        }
                        else
                        {
                            ypq table = CR.q(this.dhv, null, null, searchType, true, true);
                            namespaceUri = ap.Ia(table.pm("other:namespaceuri"), "");
                            searchRecordType = ap.Ia(table.pm("other:searchname"), "");
                        }
                    }
                }
            }
            this.l.tg("searchid", input.Jt("SavedSearchId"));
            this.l.tg("pageindex", "0");
            // Clearing dhu drops rows from an earlier run before X fills it again.
            this.dhu.Clear();
            bool flag8 = !ap.uW(input.Jt("savedsearchid"));
            if (flag8)
            {
                // Only set when a saved search id is given, so otherwise searchRecord carries no
                // savedSearchId attribute.
                savedSearchAttribute = " platformSearch:savedSearchId=\"" + ap.Vg(ap.Vg(input.Jt("savedsearchid"))) + "\"";
            }
            string query = string.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>", new object[]
            {
                version,
                namespaceUri,
                searchRecordType,
                savedSearchAttribute
            });
            this.l.tg("query", query);
            this.l.tg("isjoin", "true");

            this.X(new Bia(), input, this.l, this);
            UEM<string, BlS.ColumnInfo> columns = new UEM<string, BlS.ColumnInfo>();
            UGl<string> seenNames = new UGl<string>();
            UEM<string, BlS.ColumnInfo> customColumns = new UEM<string, BlS.ColumnInfo>();
            // Each sampled row is scanned on its own. columns and customColumns accumulate across
            // rows, and seenNames, shared by both, decides whether a column is new or already
            // known.
            for (int i = 0; i < this.dhu.E(); i++)
            {
                UGl<string> rowNames = new UGl<string>();
                UHE row = this.dhu.K(i);
                string[] keys = row.JS("*");
                string customFieldKey = "customfieldlist_customfield_internalid";
                // For versions after 2013, custom fields are keyed by scriptid instead of
                // internalid.
                bool flag9 = versionYear > 2013;
                if (flag9)
                {
                    customFieldKey = "customfieldlist_customfield_scriptid";
                }
                UGl<string> customKeys = new UGl<string>();
                int keyIndex = 0;
                while (keyIndex < keys.Length)
                {
                    // A key becomes a regular column candidate unless it is part of a custom field
                    // list, is pageindex or searchid, repeats within the row, or ends with
                    // platformcommon. Of the rejected keys, only those ending in the custom field
                    // key are kept for the custom pass.
                    bool flag10 = !keys[keyIndex].Contains("customfieldlist") && !ap.IO(keys[keyIndex], "pageindex") && !ap.IO(keys[keyIndex], "searchid") && !rowNames.Contains(keys[keyIndex]) && !keys[keyIndex].EndsWith("platformcommon");
                    if (flag10)
                    {
                        rowNames.Add(keys[keyIndex]);
                    }
                    else
                    {
                        bool flag11 = keys[keyIndex].EndsWith(customFieldKey);
                        if (flag11)
                        {
                            customKeys.Add(keys[keyIndex]);
                        }
                    }
                    keyIndex++;
                }
                for (int j = 0; j < rowNames.E(); j++)
                {
                    BlS.ColumnInfo column = new BlS.ColumnInfo();
                    column.Name = rowNames.K(j);
                    // Keys holding more than one value in the row are skipped as regular columns.
                    bool flag12 = row.Jq(column.Name) > 1;
                    if (!flag12)
                    {
                        string value = row.JD(column.Name);
                        // The _searchvalue suffix is removed, so tranid_searchvalue and tranid
                        // share the column tranid.
                        column.Name = column.Name.Replace("_searchvalue", "");
                        bool flag13 = !seenNames.Contains(column.Name);
                        if (flag13)
                        {
                            seenNames.Add(column.Name);
                            column.Description = "The SavedSearch column " + column.Name + ".";
                            // New columns get fN options with the flags below and a date pattern
                            // with milliseconds and offset before their fC is created.
                            fN options = new fN();
                            options.i();
                            options.s = true;
                            options.J = true;
                            options.o = true;
                            options.g = true;
                            options.k = true;
                            options.q = new string[]
                            {
                                "yyyy-MM-dd'T'HH:mm:ss.fffzzz"
                            };
                            column.Column = new fC(column.Name, options);
                        }
                        else
                        {
                            column = columns.E(column.Name);
                        }
                        // A column whose A() already reports string takes no further samples;
                        // otherwise T receives this row's value.
                        bool flag14 = !column.Column.A().Equals("string");
                        if (flag14)
                        {
                            column.Column.T(value);
                        }
                        columns.L(column.Name, column);
                    }
                }
                foreach (string key in customKeys)
                {
                    // The text before customfieldlist is the prefix for joined fields. For
                    // customerjoin_customfieldlist_customfield_scriptid it is customerjoin_, so
                    // sibling keys are read under customerjoin_customfieldlist_customfield_.
                    string prefix = UvU.C(key, 0, key.IndexOf("customfieldlist"));
                    string namePrefix = prefix;
                    string fieldPrefix = prefix + "customfieldlist_customfield_";
                    // A custom key holds one value per custom field in the row. Index k lines up
                    // with the k-th entry of the searchvalue, searchvalue_type,
                    // searchvalue_internalid and customlabel keys.
                    for (int k = 0; k < row.Jq(key); k++)
                    {
                        string fieldId = row.tY(key, k);
                        BlS.ColumnInfo column = new BlS.ColumnInfo();
                        bool flag15 = !seenNames.Contains(namePrefix + fieldId);
                        if (flag15)
                        {
                            seenNames.Add(namePrefix + fieldId);
                            column.IsCustom = true;
                            column.Name = namePrefix + fieldId;
                            fN options = new fN();
                            options.i();
                            options.s = true;
                            options.J = true;
                            options.o = true;
                            options.g = true;
                            options.k = true;
                            options.q = new string[]
                            {
                                "yyyy-MM-dd'T'HH:mm:ss.fffzzz"
                            };
                            column.Column = new fC(column.Name, options);
                        }
                        else
                        {
                            // A known field is looked up under its plain name first and then under
                            // the _internalId form, since the internal id branch below stores it
                            // under that name.
                            column = customColumns.E(namePrefix + fieldId);
                            bool flag16 = column == null;
                            if (flag16)
                            {
                                column = customColumns.E(namePrefix + fieldId + "_internalId");
                            }
                        }
                        string value = "";
                        string valueType = this.GetCustomFieldType(row.tY(fieldPrefix + "searchvalue_type", k));
                        // A field that returns an internal id gets a column ending in _internalId,
                        // a fresh ColumnInfo if the current one lacks that suffix. It also gets a
                        // companion customlabel column when a label is present.
                        bool flag17 = row.Jq(fieldPrefix + "searchvalue_internalid") > k && !ap.uW(row.tY(fieldPrefix + "searchvalue_internalid", k));
                        if (flag17)
                        {
                            bool flag18 = !column.Name.EndsWith("_internalId");
                            if (flag18)
                            {
                                column = new BlS.ColumnInfo();
                                column.IsCustom = true;
                                column.Name = namePrefix + fieldId + "_internalId";
                                fN options = new fN();
                                options.i();
                                options.s = true;
                                options.J = true;
                                options.o = true;
                                options.g = true;
                                options.k = true;
                                options.q = new string[]
                                {
                                    "yyyy-MM-dd'T'HH:mm:ss.fffzzz"
                                };
                                column.Column = new fC(column.Name, options);
                            }
                            value = row.tY(fieldPrefix + "searchvalue_internalid", k);
                            bool flag19 = row.Jq(fieldPrefix + "customlabel") > k && !ap.uW(row.tY(fieldPrefix + "customlabel", k));
                            if (flag19)
                            {
                                BlS.ColumnInfo labelColumn = this.CreateLabelColumn(column, "customlabel");
                                customColumns.L(labelColumn.Name, labelColumn);
                            }
                        }
                        else
                        {
                            // Otherwise a non-empty searchvalue sets the type from
                            // searchvalue_type when that is known. If not, the value is fed to T
                            // unless the column is already string.
                            bool flag20 = row.Jq(fieldPrefix + "searchvalue") > k && !ap.uW(row.tY(fieldPrefix + "searchvalue", k));
                            if (flag20)
                            {
                                value = row.tY(fieldPrefix + "searchvalue", k);
                                bool flag21 = !valueType.Equals("unknown");
                                if (flag21)
                                {
                                    column.Column.d(valueType);
                                }
                                else
                                {
                                    bool flag22 = !column.Column.A().Equals("string");
                                    if (flag22)
                                    {
                                        column.Column.T(value);
                                    }
                                }
                            }
                        }
                        // Storing and describing the column after both branches covers new, reused
                        // and renamed _internalId columns alike.
                        customColumns.L(column.Name, column);
                        column.Description = "The CustomField column " + column.Name + ".";
                    }
                }
            }
            // The two maps are sorted separately, so every regular column is written before any
            // custom one.
            UGl<BlS.ColumnInfo> sortedColumns = this.SortColumns(columns);
            UGl<BlS.ColumnInfo> sortedCustomColumns = this.SortColumns(customColumns);
            string searchName = BlS.EscapeBrackets(this.q.Jt("SavedSearch"));
            string description = BlS.EscapeBrackets(this.q.Jt("SavedSearchDescription"));
            bool flag23 = description == null || description.Equals("");
            if (flag23)
            {
                description = "The SavedSearch " + searchName + ".";
            }
            bool flag24 = !location.EndsWith(UGX.W());
            if (flag24)
            {
                location += UGX.W();
            }
            // The table name comes from ap.uz of the saved search name, minus one leading
            // underscore, and also names the .rsd file.
            string tableName = ap.uz(searchName);
            bool flag25 = tableName.IndexOf('_') == 0;
            if (flag25)
            {
                tableName = UvU.K(tableName, 1);
            }
            string fileName = tableName + ".rsd";
            string schemaFolder = System.IO.Path.GetFullPath(location + "SuiteTalk" + UGX.W());
            location = location + "SuiteTalk" + UGX.W() + fileName;
            // Both sides are resolved to full paths and compared ignoring case, so a name that
            // resolves outside the SuiteTalk folder is rejected before anything is written.
            bool outsideFolder = !System.IO.Path.GetFullPath(location).StartsWith(schemaFolder, StringComparison.OrdinalIgnoreCase);
            if (outsideFolder)
            {
                throw BiU.A("CreateSavedSearchSchema", "The saved search name must not refer to a location outside the schema folder.", new object[0]);
            }
            Uvf uvf = new Uvf();
            uvf.cw("<api:script xmlns:api=\"http://scriptns.example/ns?v1\">\r\n\r\n");
            // The description is escaped with SecurityElement.Escape, which replaces <, >, &,
            // quote and apostrophe with XML entities.
            uvf.cw("  <api:info title=\"").cw(tableName).cw("\" description=\"").cw(SecurityElement.Escape(description)).cw("\" other:version=\"").cw("20").cw("\">\r\n\r\n");
            bool isId = false;
            int dataType = -1;
            for (int index = 0; index < sortedColumns.E(); index++)
            {
                dataType = -1;
                isId = false;
                BlS.ColumnInfo column = sortedColumns.K(index);
                // An unknown type becomes string. Only a column with a known type is checked for
                // an internalid name, so only those get isId and the size of 32 below.
                bool flag27 = column.Column.A().Equals("unknown");
                if (flag27)
                {
                    column.Column.d("string");
                }
                else
                {
                    bool flag28 = ap.IO(column.Name, "internalid") || column.Name.ToLower().EndsWith("_internalid");
                    if (flag28)
                    {
                        isId = true;
                        column.Column.d("string");
                    }
                }
                // With useDecimals, a double column is written with type code 7 in place of the
                // code yKp.K gives.
                bool flag29 = useDecimals && column.Column.A().Equals("double");
                if (flag29)
                {
                    dataType = 7;
                }
                else
                {
                    dataType = yKp.K(column.Column.A());
                }
                int[] sizes = yKp.P(this.dhv, dataType, null, null, null, false);
                bool flag30 = isId;
                if (flag30)
                {
                    sizes[0] = 32;
                }
                // Every column is written readonly, with its own name as savedsearchcolumnname and
                // its IsCustom flag as iscustom.
                uvf.cw("    <attr name=\"").cw(ap.fk(column.Name, false, true)).cw("\" xs:type=\"").cw(yKp.s(dataType)).cw("\" ").cw(CR.y(dataType, sizes[0], sizes[1], sizes[2])).cw(" description=\"").cw(column.Description).cw("\" other:iscustom=\"").cw(column.IsCustom).cw("\" other:savedsearchcolumnname=\"").cw(column.Name).cw("\" readonly=\"true\"/>\r\n");
            }
            // The same steps run for custom columns, which follow the regular ones.
            for (int index = 0; index < sortedCustomColumns.E(); index++)
            {
                dataType = -1;
                isId = false;
                BlS.ColumnInfo column = sortedCustomColumns.K(index);
                bool flag31 = column.Column.A().Equals("unknown");
                if (flag31)
                {
                    column.Column.d("string");
                }
                else
                {
                    bool flag32 = ap.IO(column.Name, "internalid") || column.Name.ToLower().EndsWith("_internalid");
                    if (flag32)
                    {
                        isId = true;
                        column.Column.d("string");
                    }
                }
                bool flag34 = useDecimals && column.Column.A().Equals("double");
                if (flag34)
                {
                    dataType = 7;
                }
                else
                {
                    dataType = yKp.K(column.Column.A());
                }
                int[] sizes = yKp.P(this.dhv, dataType, null, null, null, false);
                bool flag33 = isId;
                if (flag33)
                {
                    sizes[0] = 32;
                }
                uvf.cw("    <attr name=\"").cw(ap.fk(column.Name, false, true)).cw("\" xs:type=\"").cw(yKp.s(dataType)).cw("\" ").cw(CR.y(dataType, sizes[0], sizes[1], sizes[2])).cw(" description=\"").cw(column.Description).cw("\" other:iscustom=\"").cw(column.IsCustom).cw("\" other:savedsearchcolumnname=\"").cw(column.Name).cw("\" readonly=\"true\"/>\r\n");
            }
            // The script sets savedsearchid, searchtype and isjoin, then calls
            // netsuiteadoExecuteSavedSearch.
            uvf.cw("  </api:info>\r\n\r\n\r\n\r\n");
            uvf.cw("<api:script method=\"GET\">\r\n");
            uvf.cw("  <api:set attr=\"savedsearchid\" value=\"" + input.Jt("SavedSearchId") + "\"/>\r\n");
            uvf.cw("  <api:set attr=\"searchtype\" value=\"" + searchType + "\"/>\r\n");
            uvf.cw("  <api:set attr=\"isjoin\" value=\"true\"/>\r\n");
            uvf.cw("  <api:call op=\"netsuiteadoExecuteSavedSearch\">\r\n");
            uvf.cw("    <api:push/>\r\n");
            uvf.cw("  </api:call>\r\n");
            uvf.cw("\r\n</api:script>\r\n\r\n\r\n");
            uvf.cw("</api:script>");
            vC.H(this.q, uvf.ToString(), location, 2, false);
            this.q.ne("result", "success");
            this.q.ne("schemafile", location);
            // The reported count is the size of the regular columns map.
            this.q.ne("columns", string.Concat(columns.X()));
            this.q.np("Schema: " + searchName + ".rsd", "The schema " + location + " was created.");
        }

        /// <summary>
        /// Insertion sort by name: each name goes before the first sorted name it compares lower
        /// than under culture-sensitive string.CompareTo, or is appended. Input b, a, c gives a, b,
        /// c, and the work grows with the square of the column count.
        /// </summary>
        private UGl<BlS.ColumnInfo> SortColumns(UEM<string, BlS.ColumnInfo> columns)
        {
            UGl<BlS.ColumnInfo> sorted = new UGl<BlS.ColumnInfo>();
            UGi names = columns.d();
            while (names.Fq())
            {
                string name = (string)names.FD();
                bool inserted = false;
                int index = 0;
                while (index < sorted.E())
                {
                    string other = sorted.K(index).Name;
                    bool flag2 = name.CompareTo(other) < 0;
                    if (flag2)
                    {
                        sorted.i(columns.E(name), index);
                        inserted = true;
                        break;
                    }
                    index++;
                }
                bool flag3 = !inserted;
                if (flag3)
                {
                    sorted.Add(columns.E(name));
                }
            }
            return sorted;
        }

        /// <summary>
        /// Appends each received row to dhu, where Yq reads it after X returns.
        /// </summary>
        public void gc(UHE row) {
            this.dhu.Add(row);
        }

        /// <summary>
        /// Maps a custom field reference type to a column type. Empty gives unknown, which Yq
        /// treats as no type information. BooleanCustomFieldRef gives boolean, DateCustomFieldRef
        /// datetime, DoubleCustomFieldRef double, LongCustomFieldRef integer, and any other
        /// non-empty name string.
        /// </summary>
        private string GetCustomFieldType(string typeName) {
            string result = "unknown";
            bool flag = ap.uW(typeName);
            if (!flag)
            {
                bool flag2 = typeName.Equals("BooleanCustomFieldRef");
                if (flag2)
                {
                    result = "boolean";
                }
                else
                {
                    bool flag3 = typeName.Equals("DateCustomFieldRef");
                    if (flag3)
                    {
                        result = "datetime";
                    }
                    else
                    {
                        bool flag4 = typeName.Equals("DoubleCustomFieldRef");
                        if (flag4)
                        {
                            result = "double";
                        }
                        else
                        {
                            bool flag5 = typeName.Equals("LongCustomFieldRef");
                            if (flag5)
                            {
                                result = "integer";
                            }
                            else
                            {
                                result = "string";
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Names the new column after the source up to its last underscore plus the suffix, so
        /// custbody5_internalId gives custbody5_customlabel. The new entry shares the source's fC
        /// object, so a type change to one shows in both, and the source's Description is set here
        /// too.
        /// </summary>
        private BlS.ColumnInfo CreateLabelColumn(BlS.ColumnInfo source, string suffix) {
            BlS.ColumnInfo column = new BlS.ColumnInfo();
            string text = source.Name;
            column.IsCustom = source.IsCustom;
            column.Flagged = source.Flagged;
            column.Column = source.Column;
            column.Name = UvU.C(text, 0, text.LastIndexOf("_")) + "_" + suffix;
            source.Description = "The CustomField column " + source.Name + ".";
            return column;
        }

        /// <summary>
        /// null passes through; backslashes are doubled before brackets get a backslash, so the
        /// added ones are not doubled again.
        /// </summary>
        private static string EscapeBrackets(string value) {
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

        /// <summary>
        /// One sampled column. Name is the schema column name, Column the fC that holds its type,
        /// IsCustom marks custom field columns, and Description is written into the attr line.
        /// Flagged is only copied by CreateLabelColumn.
        /// </summary>
        internal sealed class ColumnInfo
        {
            public string Name;
            public string Description;
            public bool Flagged = false;
            public bool IsCustom = false;
            public fC Column = null;
        }
    }
}

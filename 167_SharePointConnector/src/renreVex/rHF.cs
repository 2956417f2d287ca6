/*
 * Builds the column schema for one list. Ln resolves the requested list into its internal name,
 * base template and version-view details through dze.V. It then fetches the raw fields through uY,
 * with this object as the callback, and calls h. The callback to collects each field into dzc,
 * handling key fields apart from the rest. h applies the connection options for hidden,
 * predefined, lookup and ID columns, maps source types to data types, renames duplicate names and
 * writes each column out through dzd.
 */
using System;

namespace renreVex
{
    internal class rHF : rHw, ob, FU
    {
        /// <summary>
        /// Set in Ln from the "isversionview" entry of the table lookup; it decides which fetcher
        /// Ln uses.
        /// </summary>
        private bool isVersionView = false;
        /// <summary>
        /// IsTitleColumn walks this array and titleInternalNames by the same index, so both arrays
        /// must keep the same length.
        /// </summary>
        private static string[] titleDisplayNames = new string[] { "title" };
        public void Ln(pQU query)
        {
            T(query);
            string originalTableName = "";
            string listName = query.iB("List");
            base.h.SF("List", query.iB("List"));
            string baseTemplate = "";
            try
            {
                // Both "list" and "query:table" get the internal table name, so the fetch below
                // addresses the list by that name rather than by the name the query gave.
                nrt tables = dze.V(null, null, listName, true);
                if (tables.D(listName))
                {
                    base.h.SF("list", tables.MB(listName, "internaltablename"));
                    base.h.SF("query:table", tables.MB(listName, "internaltablename"));
                    baseTemplate = bw.Yv(tables.MB(listName, "basetemplate"), "");
                    
                    isVersionView = bw.YE(tables.MB(listName, "isversionview"), false);
                    if (isVersionView)
                    {
                        originalTableName = tables.MB(listName, "originaltablename");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the lookup is rethrown as a "SharePoint Exception" whose detail
                // is built from the original exception by pts.h.
                throw rtw.J("SharePoint Exception", pts.h(ex), new object[0]);
            }
            // The list name as requested is the fallback for both keys, decided by bw.QV on
            // "list".
            if (bw.QV(base.h.Fu("list")))
            {
                base.h.SF("list", listName);
                base.h.SF("query:table", listName);
            }
            // Emptied so that dzc holds only the fields that to receives during the uY call below.
            this.dzc.Clear();
            // A version view is fetched through rxb against its original list; every other table
            // uses rFH.
            if ((isVersionView) && !(bw.QV(originalTableName)))
            {
                base.h.SF("list", originalTableName);
                ((pQI)(query)).uY(new rxb(), base.h, this);
                string edition = base.h.Fu("edition");
                // The comparison is exact, so only "sharepointonline" and "online" count as online
                // editions.
                bool isOnline = ((edition.Equals("sharepointonline")) || (edition.Equals("online")));
                
                if (isOnline)
                {
                    // Both synthetic fields are appended after the fetch, so they come last and
                    // pass through h like other fields. "VersionID" maps to int unless the list is
                    // named calendar, and "VersionLabel" maps to a string of size 255.
                    pJw versionIdField = nrn.v();
                    versionIdField.SF("hidden", "false");
                    versionIdField.SF("iskey", "false");
                    versionIdField.SF("isreadonly", "true");
                    versionIdField.SF("name", "VersionID");
                    versionIdField.SF("displayname", "Version ID");
                    versionIdField.SF("description", "The version id of current item.");
                    versionIdField.SF("type", "integer");
                    versionIdField.SF("IsNullable", "true");
                    this.dzc.Add(versionIdField);
                    pJw versionLabelField = nrn.v();
                    versionLabelField.SF("hidden", "false");
                    versionLabelField.SF("iskey", "false");
                    versionLabelField.SF("isreadonly", "true");
                    versionLabelField.SF("name", "VersionLabel");
                    versionLabelField.SF("displayname", "Version Label");
                    versionLabelField.SF("description", "The version label of current item.");
                    versionLabelField.SF("type", "text");
                    versionLabelField.SF("IsNullable", "true");
                    this.dzc.Add(versionLabelField);
                }
            }
            else
            {
                ((pQI)(query)).uY(new rFH(), base.h, this);
            }
            // h reads the fields gathered in dzc, so it must run after the fetch above.
            this.h(listName, baseTemplate);
        }


        /// <summary>
        /// Turns each collected field into a column and optionally adds an "_ID" companion. It then
        /// renames columns that share a name and writes all columns out in collection order.
        /// </summary>
        public void h(string listName, string baseTemplate)
        {
            nrH<pJw> columns = new nrH<pJw>();
            pwl<string, nrH<pJw>> columnsByName = new pwl<string, nrH<pJw>>();
            bool showHidden = bw.YE(dze.uM("showhiddencolumns"), false);
            bool showPredefined = bw.YE(dze.uM("showpredefinedcolumns"), true);
            bool useSimpleNames = bw.YE(dze.uM("usesimplenames"), false);
            // Lookups stay included only when both getlookupfields and IncludeLookupColumns allow
            // them; normalizeschema below turns them off regardless.
            bool includeLookups = bw.YE(dze.uM("getlookupfields"), true);
            if (includeLookups)
            {
                includeLookups = bw.YE(dze.uM("IncludeLookupColumns"), true);
            }
            bool useDisplayNames = bw.YE(dze.uM("usedisplaynames"), false);
            bool normalizeSchema = bw.YE(dze.uM("normalizeschema"), false);
            bool createMultiLookupIds = bw.YE(dze.uM("createmultilookupidcolumns"), true);
            bool createIds = bw.YE(dze.uM("createidcolumns"), true);
            bool appendInternalName = bw.YE(dze.uM("appendInternalName"), false);
            if ((normalizeSchema))
            {
                includeLookups = false;
            }
            // Used as the data type for calculated fields. It defaults to "Calculated" and is
            // lowercased, so the default leaves calculated fields to the ordinary mapping below.
            string calculatedType = dze.uM("calculateddatatype");
            if ((bw.QV(calculatedType)))
            {
                calculatedType = "Calculated";
            }
            calculatedType = calculatedType.ToLower();
            int index;
            for (index = 0; (index < this.dzc.G()); index++)
            {
                pJw field = ((pJw)(this.dzc.C(index)));
                bool isKey = bw.YE(field.Fu("iskey"), false);
                bool isHidden = bw.YE(field.Fu("hidden"), false);
                bool fromBaseType = bw.YE(field.Fu("frombasetype"), false);
                int columnSize = bw.Ya(field.Fu("columnsize"), 0);
                string columnName = field.Fu("displayname");
                string internalName = field.Fu("name");
                // The internal name is used whenever usedisplaynames is off or bw.QV holds for the
                // display name.
                if (((bw.QV(columnName)) || !useDisplayNames))
                {
                    columnName = internalName;
                }
                // With display names on, a field shown as "title" is dropped unless its internal
                // name also matches "title", so one column keeps that name.
                if (useDisplayNames && this.IsTitleDisplayName(columnName) && !IsTitleColumn(columnName, internalName))
                {
                    continue;
                }
                // Key fields, and the FileRef field of a document library, are kept even when the
                // hidden or predefined options would drop them.
                if (!((isKey) || (baseTemplate.Equals("DocumentLibrary") && (columnName.ToLower().Equals("fileref")))))
                {
                    if (((isHidden) && !(showHidden)))
                    {
                        continue;
                    }
                    if (((fromBaseType) && !(showPredefined)))
                    {
                        continue;
                    }
                }
                if ((useSimpleNames))
                {
                    columnName = bw.LI(columnName);
                }
                else
                {
                    columnName = bw.Lb(columnName);
                }
                string fieldType = field.Fu("type").ToLower();
                pJw column = dzd.Fx();
                // When lookups are off, only lookup and user fields are dropped; lookupmulti and
                // taxonomy fields pass this check.
                if ((((fieldType.Equals("user")) || (fieldType.Equals("lookup"))) && !(includeLookups)))
                {
                    continue;
                }
                column.SF("BaseCatalogName", dze.ut());
                column.SF("BaseSchemaName", dze.uK());
                column.SF("IsHidden", bw.QG(isHidden));
                column.SF("other:frombasetype", bw.QG(fromBaseType));
                column.SF("other:datasourcedatatype", field.Fu("type"));
                column.SF("other:displayname", columnName);
                // In a document library, FileRef is marked as the key whatever its own iskey says;
                // IsNullable below still follows the field's own iskey.
                if (((baseTemplate.Equals("DocumentLibrary")) && (columnName.ToLower().Equals("fileref"))))
                {
                    column.SF("IsKey", "true");
                }
                else
                {
                    column.SF("IsKey", bw.QG(isKey));
                }
                // A field whose internal name matches basename through bw.Yu is always writable;
                // every other field takes its readonly entry.
                if ((bw.Yu("basename", internalName)))
                {
                    column.SF("IsReadOnly", "false");
                }
                else
                {
                    column.SF("IsReadOnly", bw.QG(bw.YE(field.Fu("readonly"), false)));
                }
                column.SF("internalcolumnname", internalName);
                column.SF("ColumnName", columnName);
                column.SF("Description", (columnName + (" of type " + field.Fu("type"))));
                // The calculated check comes first. If calculateddatatype is set to "string", a
                // "calculated(number)" field becomes "string"; with the default it falls to the
                // next branch and becomes "double".
                if (((fieldType.StartsWith("calculated")) && !(calculatedType.Equals("calculated"))))
                {
                    column.SF("DataTypeName", calculatedType);
                }
                else if (((fieldType.Equals("number")) || (fieldType.Equals("calculated(number)"))))
                {
                    column.SF("DataTypeName", "double");
                }
                else if (((fieldType.Equals("currency")) || (fieldType.Equals("calculated(currency)"))))
                {
                    column.SF("DataTypeName", "decimal");
                }
                else if (((fieldType.Equals("integer")) || (fieldType.Equals("counter"))) && !(listName.ToLower().Equals("calendar")))
                {
                    column.SF("DataTypeName", "int");
                }
                else if ((fieldType.Equals("boolean")))
                {
                    column.SF("DataTypeName", "boolean");
                }
                else if (((fieldType.Equals("datetime")) || (fieldType.Equals("calculated(datetime)"))))
                {
                    column.SF("DataTypeName", "datetime");
                }
                else if ((fieldType.Equals("note")))
                {
                    column.SF("DataTypeName", "string");
                    // string.Concat(int.MaxValue) gives "2147483647" as the size of note fields.
                    column.SF("ColumnSize", string.Concat(int.MaxValue));
                }
                else if ((fieldType.Equals("text")))
                {
                    column.SF("DataTypeName", "string");
                    column.SF("ColumnSize", "255");
                }
                else
                {
                    column.SF("DataTypeName", "string");
                    // All remaining types become strings, with a size only when the field gave a
                    // positive columnsize.
                    if ((columnSize > 0))
                    {
                        column.SF("ColumnSize", bw.QF(columnSize));
                    }
                }
                // Page content columns of the pages list get a fixed size of 10000, replacing any
                // size set above. Names are compared after bw.LI and lowercasing.
                if (((listName.ToLower().Equals("pages")) && ((bw.LI(columnName).ToLower().Equals("page_content")) || (bw.LI(columnName).ToLower().Equals("publishingpagecontent")))))
                {
                    column.SF("ColumnSize", "10000");
                }
                // Only non-key columns are nullable.
                column.SF("IsNullable", bw.QG(!(isKey)));
                columns.Add(column);
                // Columns are grouped by their final name so duplicates can be renamed after the
                // loop. The stored key is other:displayname, which equals columnName at this
                // point.
                if ((columnsByName.v(columnName) != null))
                {
                    nrH<pJw> sameNamed = columnsByName.v(columnName);
                    sameNamed.Add(column);
                }
                else
                {
                    nrH<pJw> newGroup = new nrH<pJw>();
                    newGroup.Add(column);
                    columnsByName.T(column.Fu("other:displayname"), newGroup);
                }
                // Every companion needs createidcolumns. Lookup, user and taxonomyfieldtype fields
                // then always get one; lookupmulti fields get one only when
                // createmultilookupidcolumns is on. Example: a lookup column "Owner" also yields
                // "Owner_ID" of type int.
                if (((createIds) && (((fieldType.Equals("lookupmulti")) && (createMultiLookupIds)) || ((fieldType.Equals("lookup")) || (fieldType.Equals("user")) || (fieldType.Equals("taxonomyfieldtype"))))))
                {
                    column = dzd.Fx();
                    columnName = (columnName + "_ID");
                    column.SF("BaseCatalogName", dze.ut());
                    column.SF("BaseSchemaName", dze.uK());
                    column.SF("IsHidden", bw.QG(isHidden));
                    column.SF("other:frombasetype", bw.QG(fromBaseType));
                    column.SF("other:datasourcedatatype", (field.Fu("type") + "_id"));
                    column.SF("other:displayname", columnName);
                    // Only the companion copies the field's filterable entry, under the Filterable
                    // key that rHE.KY checks.
                    column.SF("Filterable", field.Fu("filterable"));
                    column.SF("IsKey", bw.QG(isKey));
                    column.SF("IsReadOnly", bw.QG(bw.YE(field.Fu("readonly"), false)));
                    column.SF("internalcolumnname", internalName);
                    column.SF("ColumnName", columnName);
                    column.SF("Description", ("The id value of " + (internalName + ".")));
                    column.SF("DataTypeName", "int");
                    column.SF("IsNullable", bw.QG(!(isKey)));
                    columns.Add(column);
                    if ((columnsByName.v(columnName) != null))
                    {
                        nrH<pJw> sameNamed = columnsByName.v(columnName);
                        sameNamed.Add(column);
                    }
                    else
                    {
                        nrH<pJw> newGroup = new nrH<pJw>();
                        newGroup.Add(column);
                        columnsByName.T(column.Fu("other:displayname"), newGroup);
                    }
                }
            }
            // Groups with more than one column are renamed in place, updating both
            // other:displayname and ColumnName.
            pmY names = columnsByName.l();
            while (((names.wA())))
            {
                string name = ((string)(names.wp()));
                if (((columnsByName.v(name).YK() > 1)))
                {
                    nrH<pJw> group = columnsByName.v(name);
                    int position;
                    for (position = 0; (position < group.YK()); position++)
                    {
                        pJw column = group.Sz(position);
                        string uniqueName = column.Fu("other:displayname");
                        // With appendInternalName and display names both on, predefined columns
                        // get "_" plus their internal name, even the first in the group. Other
                        // columns keep the first name and number the rest from 2, so three
                        // "Status" columns become "Status", "Status2" and "Status3".
                        if (((((appendInternalName) && (useDisplayNames)) && (bw.YE(column.Fu("other:frombasetype"), false)))))
                        {
                            uniqueName = (uniqueName + ("_" + column.Fu("internalcolumnname")));
                        }
                        else if ((position > 0))
                        {
                            uniqueName = (uniqueName + (position + 1));
                        }
                        column.SF("other:displayname", uniqueName);
                        column.SF("ColumnName", uniqueName);
                    }
                }
            }
            // Columns go out in the order collected, each companion right after its source. The
            // renaming above changed these same objects.
            using (pml<pJw> enumerator = columns.a())
            {
                while (((enumerator.MoveNext())))
                {
                    pJw column = enumerator.Current;
                    pJw row = dzd.Fn();
                    row.FK("*");
                    row.FS(column);
                    dzd.Fz();
                }
            }
        }


        public string tV()
        {
            string result = "";
            return result;
        }


        private bool IsTitleDisplayName(string displayName)
        {
            bool matches = false;
            int index;
            for (index = 0; (index < titleDisplayNames.Length); index++)
            {
                matches = (matches || (pmC.N(displayName, titleDisplayNames[index])));
            }
            return matches;
        }
        private static string[] titleInternalNames = new string[] { "title" };


        private bool IsTitleColumn(string displayName, string internalName)
        {
            bool matches = false;
            int index;
            for (index = 0; (index < titleDisplayNames.Length); index++)
            {
                // Both the display name and the internal name must match at the same index.
                matches = (matches || ((pmC.N(displayName, titleDisplayNames[index])) && (pmC.N(internalName, titleInternalNames[index]))));
            }
            return matches;
        }


        public void to(pJw field)
        {
            // Key fields reach dzc through y with index 0; all other fields are appended with Add.
            if ((bw.YE(field.Fu("iskey"), false)))
            {
                this.dzc.y(field, 0);
            }
            else
            {
                this.dzc.Add(field);
            }
        }
    }
}

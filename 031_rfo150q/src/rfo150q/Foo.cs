/*
 * Creates a schema file from a SOQL query. Gm sends the query, limited to one row, through an FqH
 * call, and Ie records the column names found in that row's sf: values. With at least one column,
 * Gm writes TableName.rsd into the connection's Location folder, declaring each column as a
 * 2000-character string and embedding the original query. A table name that would place the file
 * outside Location is rejected.
 */
using System;
using rfo150q.rfp120q;
using rfo150q;
using SelneVio.cb;
using SelneVio.co;
using SelneVio.cd;

namespace rfo150q
{
    class Foo : FoT, Hs, oC
    {
        /// <summary>
        /// Filled only by Ie during the call in Gm; its order decides the order of the attributes
        /// in the file.
        /// </summary>
        private FJE<String> columnNames = new FJE<String>();
        public void Gm(FDX input)
        {
            Y(input);

            FAo languageService = (FAo)input.Wj("language.service");
            FKE connection = languageService.WX("_connection");

            String tableName = input.WO("TableName");
            String soql = input.WO("SOQL");

            String location = connection.ve("Location");

            bool check = !FvE.Bj(location);
            if (check == false)
            {
                throw new FvX("Please set the Location connection string property. The Location is the folder where schema files are created; it must be specified to define new schemas.");
            }
            // Any existing limit is cut at its last occurrence, ignoring case, and LIMIT 1 is
            // appended, because one row is enough to discover the columns. For example, SELECT Id
            // FROM Account LIMIT 50 becomes SELECT Id FROM Account followed by LIMIT 1, and a
            // query with no limit simply gets LIMIT 1 added.
            int limitIndex = soql.ToLower().LastIndexOf("limit");
            this.P.PS("query", limitIndex > 0 ? FwG.s(soql, 0, limitIndex) + " LIMIT 1" : soql + " LIMIT 1");

            O.Clear();

            ((FDU)(input)).tu(new FqH(), this.P, this);

            // An empty result leaves no column names, so no schema can be built and the operation
            // stops with a 500 error.
            check = columnNames.V() >= 1;
            if (check == false)
            {
                throw new FDE("500", "No results returned. Cannot build schema file.");
            }

            String description = input.WO("TableDescription");
            check = description != null && !description.Equals("");
            if (check == false)
            {
                description = "A view for a predefined SOQL query.";
            }

            // FJY.i() is appended when missing, so that the table name lands inside the folder
            // instead of being joined onto the folder's name.
            check = location.EndsWith(FJY.i());
            if (check == false)
            {
                location += FJY.i();
            }

            String folder = location;
            location = location + tableName + ".rsd";
            // A name such as ..\other would resolve outside Location and is refused before
            // anything is written.
            if (!IsInsideFolder(folder, location))
            {
                throw new FvX("The table name '" + tableName + "' does not resolve to a file inside the Location folder.");
            }

            FwY schema = new FwY();
            schema.vf("");
            schema.vf("  <rsb:info title='" + tableName + "' desc='" + System.Security.SecurityElement.Escape(description) + "'>\n");
            schema.vf("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
            for (int index = 0; index < columnNames.V(); index++)
            {
                schema.vf("    <attr name='" + columnNames.E(index) + "' xs:type='string' columnsize='2000' />\n");
            }

            schema.vf("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
            schema.vf("  </rsb:info>\n\n");
            schema.vf("  <rsb:set attr='BatchSize' value='500'/>\n");
            // The original query is stored, not the LIMIT 1 version, after encoding by FvE.BR.
            schema.vf("  <rsb:set attr='Query' value='" + FvE.BR(soql) + "'/>\n\n");
            schema.vf("  <rsb:script method='GET'>\n  <rsb:set attr='table' value='" + tableName + "'/>\n");
            schema.vf("    <rsb:call op='salesforceadoExecuteSOQL' output='out'>\n");
            schema.vf("      <!-- You can modify the names of the fields here.  The attr name must match the values in the rsb:info block.  Do not modify the names in the value attribute. -->\n");
            for (int index = 0; index < columnNames.V(); index++)
            {
                // Each attribute is set from the field of the same name and defaults to empty when
                // that field is absent.
                schema.vf("      <rsb:set attr='" + columnNames.E(index) + "'  value=\"[" + columnNames.E(index) + " | def('')]\" />\n");
            }
            schema.vf("      <rsb:push/>\n");
            schema.vf("    </rsb:call>\n");
            schema.vf("\n  </rsb:script>\n");
            schema.vf("</rsb:script>");
            // The success result and file path are published only after the write, followed by a
            // one-line summary row from dC.
            FvE.p(input, schema.ToString(), location, false);
            input.dO("result", "success");
            input.dO("schemafile", location);
            input.dC("Schema: " + tableName + ".rsd", "The schema " + location + " was created.");
        }

        /// <summary>
        /// Compares full paths after appending a separator to the folder, ignoring case. With the
        /// folder C:\data, the path C:\data2\x.rsd is therefore rejected rather than mistaken for a
        /// child.
        /// </summary>
        private static bool IsInsideFolder(String folder, String path)
        {
            String basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            String targetPath = System.IO.Path.GetFullPath(path);
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public String Pm()
        {
            FwY info = new FwY();

            info.vf("<rsb:info title='CreateTableSchema' desc='Creates a schema file for the specified SOQL query.'>");
            info.vf("<input name='TableName'       desc='The name of the table for which to create a schema.' required='True'/>");
            info.vf("<input name='SOQL'             desc='The SOQL query to issue to Salesforce.' required='True'/>");
            info.vf("<input name='TableDescription' desc='An optional description of the table.'/>");
            info.vf("<output name='Result'          desc='Returns Success or Failure.'/>");
            info.vf("<output name='SchemaFile'      desc='The generated schema file.'/>");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }

        /// <summary>
        /// Names without the sf: prefix are skipped, as are the paging and size entries ending in
        /// querylocator, totalrecords, done or _size.
        /// </summary>
        public void Ie(FKE row)
        {
            FDn record = ((FKD)(row)).N();
            FJw values = record.N();
            FJK keys = FvE.mm(values);

            while (keys.Wr())
            {
                String columnName = keys.WH().ToString();
                bool skip = columnName.StartsWith("sf:") == false
                    || columnName.EndsWith("querylocator")
                    || columnName.EndsWith("totalrecords")
                    || columnName.EndsWith("done")
                    || columnName.EndsWith("_size");
                if (skip == false)
                {
                    columnName = FwG.A(columnName, "sf:".Length);

                    // Child-record fields drop records_ but keep the underscore. For example,
                    // Contacts_records_Name becomes Contacts_Name: the first 9 characters are kept
                    // and copying resumes at index 17.
                    skip = columnName.ToLower().Contains("_records_");
                    if (skip == true)
                    {
                        int recordsIndex = columnName.IndexOf("_records_");
                        this.columnNames.Add(FwG.s(columnName, 0, recordsIndex + 1) + FwG.A(columnName, recordsIndex + "_records_".Length));
                    }
                    else
                    {
                        this.columnNames.Add(columnName);
                    }
                }
            }
        }
    }
}

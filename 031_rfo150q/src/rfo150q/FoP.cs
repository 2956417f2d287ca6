/*
 * Generates a schema file for a report. Gm runs an Fqm call whose result rows reach Ie, which
 * collects one attribute line per distinct sf: field. Gm then fills schemaTemplate with the
 * escaped report name, description, collected columns and report id, and writes the result as
 * ReportName.rsd in the output folder. The output folder and report name are validated only after
 * the call has run. Column lines and names accumulate in instance fields for the life of the
 * object.
 */
using System;
using SelneVio.c4;

namespace rfo150q
{
    class FoP : FoT, Hs, oC
    {
        /// <summary>
        /// Holds the formatted columnTemplate lines, which fill slot {2} of schemaTemplate.
        /// </summary>
        private FwY columnDefinitions = new FwY();
        /// <summary>
        /// Tracks the names already written, so each column appears once even when it occurs in
        /// many rows.
        /// </summary>
        private FJE<String> addedColumns = new FJE<String>();

        public String Pm()
        {
            FwY info = new FwY();

            info.vf("<rsb:info                     desc='Creates a custom schema file based on the specified report.'>");
            info.vf("<input name='ReportName'       desc='The name for the new table.' required='true' />");
            info.vf("<input name='Description'     desc='An optional description for the table.' />");
            info.vf("<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
            info.vf("<input name='ReportId'        desc='The Id for the report in Salesforce.' />");
            info.vf("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
            info.vf("<output name='SchemaFile'     desc='The generated schema file.' />");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }

        public void Gm(FDX input)
        {
            Y(input);
            FvE.z(input.We(), this.P, false);
            this.P.PS("connectionobject", For.E(input));

            ((FDU)(input)).tu(new Fqm(), this.P, this);

            FAo languageService = (FAo)input.Wj("language.service");
            FKE connection = languageService.WX("_connection");

            // An empty OutputFolder input falls back to the connection's location value.
            String outputFolder = FvE.Bj(l.WO("outputfolder")) ? connection.ve("location") : l.WO("outputfolder");
            String reportName = l.WO("reportname");
            // A missing description is replaced by an empty string before it is escaped.
            String description = l.WO("description") == null ? "" : l.WO("description");
            String reportId = l.WO("reportid");
            
            bool isValid = !FvE.Bj(outputFolder);
            if (isValid == false)
            {
                throw FqB.Q("CreateReportSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", new object[0]);
            }

            isValid = !FvE.Bj(reportName);
            if (isValid == false)
            {
                throw FqB.Q("CreateReportSchemaException", "The table name is null or empty.", new object[0]);
            }

            // The file name is the report name plus .rsd, combined with the folder by FvE.Q; for
            // example, Sales becomes Sales.rsd.
            String schemaFile = FvE.Q(outputFolder, reportName + ".rsd");

            try
            {
                // The name, description and report id are XML-escaped before going into slots 0, 1
                // and 3, while the column lines in slot 2 are inserted as they are.
                FvE.p(l, String.Format(this.schemaTemplate, System.Security.SecurityElement.Escape(reportName), System.Security.SecurityElement.Escape(description), columnDefinitions.ToString(), System.Security.SecurityElement.Escape(reportId)), schemaFile, false);
            }
            catch (FDE ex)
            {
                // Only FDE failures are rewrapped with their message; any other exception passes
                // through unchanged.
                throw FqB.Q("CreateReportSchemaException", "An error occurred when writing to the file: {0}", new object[]{ex.Message});
            }
        }

        public void Ie(FKE row)
        {
            // Each name that vX returns for the sf:* pattern loses its three-character prefix, so
            // sf:Amount becomes the column Amount.
            String[] matches = row.vX("sf:*");

            String[] fields = matches;
            for (int index = 0; index < fields.Length; index++)
            {
                String field = fields[index];
                String columnName = FwG.A(field, "sf:".Length);

                bool isAdded = addedColumns.Contains(columnName);
                if (isAdded == true)
                {
                    continue;
                }

                columnDefinitions.vf(String.Format(columnTemplate, columnName));
                addedColumns.Add(columnName);
            }
        }
        /// <summary>
        /// Slot {0} is the title, {1} the description, {2} the column lines and {3} the report id.
        /// The script then calls the custom report operation and maps the sf:-prefixed output back
        /// to plain names.
        /// </summary>
        private string schemaTemplate = "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2/\">\r\n  <rsb:info title=\"{0}\"    desc=\"{1}\">\r\n\r\n    <!-- Column definitions -->\r\n{2}  </rsb:info>\r\n\r\n  <rsb:set attr=\"reportid\" value=\"{3}\" />\r\n  <rsb:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n\r\n  <rsb:script method=\"GET\">\r\n    <rsb:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n      <rsb:map from=\"out\" to=\"mappedout\" map=\"* = sf:*\"/>\r\n      <rsb:push item=\"mappedout\" />\r\n    </rsb:call>\r\n  </rsb:script>\r\n\r\n</rsb:script>";
        /// <summary>
        /// Every report column is declared as a read-only, optional string.
        /// </summary>
        private string columnTemplate = "    <attr  name=\"{0}\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" />\r\n";
    }
}

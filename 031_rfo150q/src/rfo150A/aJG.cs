/*
 * Builds a schema script from the rows of a report call. hF sets up S, runs aMQ through tW with
 * this object as the row callback, and kS turns the sf:-prefixed attribute names of each returned
 * row into attr lines. After tW returns, hF formats those accumulated lines, the report name, the
 * description and the report id into one script and passes it with a .rsd path to aBo.f.
 * columnDefinitions and addedColumns are instance fields that kS fills and nothing here clears, so
 * tW has to run before the template is formatted.
 */
using System;

namespace rfo150A
{
    internal class aJG : acZ, va, cU
    {
        /// <summary>
        /// Collects one formatted columnTemplate line per distinct column; its ToString() fills
        /// placeholder {2} of the script template.
        /// </summary>
        private axx columnDefinitions = new axx();

        /// <summary>
        /// Names already written to columnDefinitions, so a column that shows up in several rows is
        /// emitted only once.
        /// </summary>
        private aIo<string> addedColumns = new aIo<string>();

        private string columnTemplate = "    <attr  name=\"{0}\"  xs:type=\"string\"  readonly=\"true\"  required=\"false\" />\r\n";

        public aJG()
        {
        }

        public string iF()
        {
            axx info = new axx();
            info.vo("<rsb:info                     desc='Creates a custom schema file based on the specified report.'>");
            info.vo("<input name='ReportName'       desc='The name for the new table.' required='true' />");
            info.vo("<input name='Description'     desc='An optional description for the table.' />");
            info.vo("<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
            info.vo("<input name='ReportId'        desc='The Id for the report in Salesforce.' />");
            info.vo("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
            info.vo("<output name='SchemaFile'     desc='The generated schema file.' />");
            info.vo("</rsb:info>");
            return info.ToString();
        }

        public void hF(aRy request)
        {
            this.x(request);
            aBo.lf(request.uS(), this.S, false);
            this.S.iC("connectionobject", aJa.U(request));
            ((aRI)request).tW(new aMQ(), this.S, this);
            aHf languageService = (aHf)request.ue("language.service");
            aso connection = languageService.up("_connection");
            // The OutputFolder input is used first, and the connection's location value only when
            // that input fails the aBo.iU check. The folder is tested before the report name, so
            // when both are missing the caller gets the output-folder error.
            string outputFolder = (!aBo.iU(this.coo.uN("outputfolder")) ? this.coo.uN("outputfolder") : connection.vS("location"));
            string reportName = this.coo.uN("reportname");
            // A missing description becomes an empty string. A missing reportId stays null, and
            // string.Format renders a null argument as empty text.
            string description = (this.coo.uN("description") == null ? "" : this.coo.uN("description"));
            string reportId = this.coo.uN("reportid");
            if (!aBo.iU(outputFolder))
            {
                if (!aBo.iU(reportName))
                {
                    string schemaFile = aBo.m(outputFolder, string.Concat(reportName, ".rsd"));
                    try
                    {
                        string template = "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">\r\n  <rsb:info title=\"{0}\"    desc=\"{1}\">\r\n\r\n    <!-- Column definitions -->\r\n{2}  </rsb:info>\r\n\r\n  <rsb:set attr=\"reportid\" value=\"{3}\" />\r\n  <rsb:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n\r\n  <rsb:script method=\"GET\">\r\n    <rsb:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n      <rsb:map from=\"out\" to=\"mappedout\" map=\"* = sf:*\"/>\r\n      <rsb:push item=\"mappedout\" />\r\n    </rsb:call>\r\n  </rsb:script>\r\n\r\n</rsb:script>";
                        object[] values = new object[] { reportName, description, this.columnDefinitions.ToString(), reportId };
                        aBo.f(this.coo, string.Format(template, values), schemaFile, false);
                    }
                    catch (aRo ex)
                    {
                        // Only aRo failures are rewrapped here, with the original message placed
                        // inside the CreateReportSchemaException text.
                        throw aZW.c("CreateReportSchemaException", "An error occurred when writing to the file: {0}", new object[] { ex.Message });
                    }
                }
                else
                {
                    throw aZW.c("CreateReportSchemaException", "The table name is null or empty.", new object[0]);
                }
            }
            else
            {
                throw aZW.c("CreateReportSchemaException", "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", new object[0]);
            }
        }

        public void kS(aso row)
        {
            string[] names = row.vp("sf:*");
            for (int i = 0; i < names.Length; i++)
            {
                // axt.m gets the raw name and the length of the "sf:" prefix, and its result is
                // the name that is checked and written.
                string name = axt.m(names[i], "sf:".Length);
                // Example: if two rows both carry sf:Amount, the first adds an attr line and
                // records the name, and the second finds it in addedColumns and adds nothing.
                if (!this.addedColumns.Contains(name))
                {
                    object[] values = new object[] { name };
                    this.columnDefinitions.vo(string.Format(this.columnTemplate, values));
                    this.addedColumns.Add(name);
                }
            }
        }
    }
}

/*
 * Builds a schema script for a custom report. ExecuteReportSchema runs a CustomReportRouter
 * request with this object as the IQueryProgress sink. It then fills a fixed api:script template
 * with the collected column definitions and writes it to a file, to a supplied stream, or to the
 * FileData output. AppendColumnDefinition adds one attr line and one comma-terminated name per
 * column row to two instance buffers, which ExecuteReportSchema reads after the request. Those
 * buffers and the cached column indexes are never reset here, so a second run on the same instance
 * appends to the first run's columns.
 */
using System;
using System.IO;
using System.Data.Common;
using System.Data.SqlTypes;

namespace SalesforceConnector
{
    internal class ReportSchemaBuilder : SalesforceCommand, IOperation, IQueryProgress
    {
        public String GetNullText()
        {
            String text = null;
            return text;
        }
        private QueryTextBuilder columnDefinitions = new QueryTextBuilder();
        private QueryTextBuilder columnNames = new QueryTextBuilder();
        /// <summary>
        /// Both stay -1 until the first row. The positions looked up for columnname and datatype on
        /// that row are then reused for every later row.
        /// </summary>
        private int nameColumnIndex = -1;
        private int typeColumnIndex = -1;
        public void ExecuteReportSchema(IExecutionContext executionContext)
        {
            Initialize(executionContext);
            SafeStringUtil.yz(executionContext.IY(), requestOptions, false);
            String location, reportName, description, reportId;
            IFileReader fileStream = (IFileReader)executionContext.Ar("stream:FileStream");
            bool writeToFile = SafeStringUtil.yH(context.AX("WriteToFile"), true);
            bool flag = !(connection is ConfigProvider);
            if (!flag)
            {
                ((ConfigProvider)connection).y(executionContext.AX("ConstraintType"), "CreateReportSchema");
            }
            requestOptions.Ts("connectionobject", base.connectionObject);
            requestOptions.Ts("creatingschema", "true");
            ((IQueryRunner)executionContext).NM(new CustomReportRouter(), requestOptions, this);
            location = ((ConfigProvider)connection).yP();
            reportName = context.AX("reportname");
            // A missing description becomes an empty string so the Replace in the template
            // arguments never runs on null.
            description = context.AX("description") == null ? "" : context.AX("description");
            reportId = context.AX("reportid");
            flag = !writeToFile;
            if (!flag)
            {
                flag = !SafeStringUtil.Pd(location);
                if (!flag)
                {
                    throw ErrorMessages.CreateException("CreateReportSchemaException", "The Location connection property is required if the WriteToFile input is set to true.", new Object[] { });
                }
                ((ConfigProvider)connection).y(ConfigKeys.dwh, "CreateReportSchema");
            }
            flag = !SafeStringUtil.Pd(reportName);
            if (!flag)
            {
                throw ErrorMessages.CreateException("CreateReportSchemaException", "The table name is null or empty.", new Object[] { });
            }
            // The target is Location joined with the report name plus .rsd.
            String schemaPath = SafeStringUtil.n(location, reportName + ".rsd");
            // Checked only when writing. It stops a report name such as ..\x from placing the file
            // outside Location.
            flag = !writeToFile || IsInsideFolder(location, schemaPath);
            if (!flag)
            {
                throw ErrorMessages.CreateException("CreateReportSchemaException", "The schema file must be located inside the Location folder.", new Object[] { });
            }
            // Only AppendColumnDefinition fills this buffer, so it must have received at least one
            // column row during the router request.
            flag = !(columnDefinitions.p() == 0);
            if (!flag)
            {
                throw new ConfigurationError("SalesforceError", "No columns found for report [" + reportName + "].");
            }
            try
            {
                // Template slots: {0} escaped report name; {1} description with backslashes
                // doubled, then passed through PI and PS; {2} version 20; {3} attr lines; {4}
                // escaped report id; {5} column names each followed by a comma, e.g. Name,Amount,
                // with a trailing comma.
                String schema = SafeStringUtil.kB("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n" +
                    "  <api:info title=\"{0}\"    desc=\"{1}\" other:version=\"{2}\">\r\n" +
                    "\r\n" +
                    "    <!-- Column definitions -->\r\n" +
                    "{3}\r\n" +
                    "    <input  name='ReportFilter' desc='Filter in the form of SQL condition (EX: WHERE CREATE_DATE&gt;&quot;2015-01-01&quot;). Used to sort and get specific rows.'/>\r\n" +
                    "  </api:info>\r\n" +
                    "\r\n" +
                    "  <api:set attr=\"reportid\" value=\"{4}\" />\r\n" +
                    "  <api:set attr=\"operationname\" value=\"salesforceGetCustomReport\" />\r\n" +
                    "  <api:set attr=\"allcolumns\" value=\"{5}\" />\r\n" +
                    "  <api:set attr=\"UseReportAPI\" value=\"true\" />\r\n" +
                    "\r\n" +
                    "  <api:script method=\"GET\">\r\n" +
                    "    <api:call op=\"salesforceadoExecuteOperation\" output=\"out\">\r\n" +
                    "      <api:push item=\"out\" />\r\n" +
                    "    </api:call>\r\n" +
                    "  </api:script>\r\n" +
                    "\r\n" +
                    "</api:script>", new String[] { System.Security.SecurityElement.Escape(reportName), SafeStringUtil.PS(SafeStringUtil.PI(description.Replace("\\", "\\\\"))), "20", columnDefinitions.ToString(), System.Security.SecurityElement.Escape(reportId), columnNames.ToString() });
                // Output goes to a file when WriteToFile holds, else to the stream when one was
                // supplied, else the schema text is returned in FileData.
                bool returnData = false;
                flag = !writeToFile;
                if (!flag)
                {
                    FileBytes.K(executionContext, schema, schemaPath, 2, false, "utf-8");
                }
                else
                {
                    flag = fileStream == null;
                    if (!flag)
                    {
                        fileStream.Ah(SafeStringUtil.Gu(schema));
                    }
                    else
                    {
                        returnData = true;
                    }
                }
                executionContext.IN().Il().Clear();
                executionContext.su("Success", "true");
                executionContext.su("FileData", returnData ? SafeStringUtil.GE(schema) : "");
                executionContext.su("SchemaFile", reportName + ".rsd");
            }
            catch (ConfigurationError error)
            {
                // A ConfigurationError is rethrown as a CreateReportSchemaException that carries
                // its text.
                throw ErrorMessages.CreateException("CreateReportSchemaException", "An error occurred when writing to the file: {0}", new Object[] { SafeStringUtil.qP(error) });
            }
            catch (IOException)
            {
            }
            executionContext.IM();
        }
        /// <summary>
        /// Both paths are resolved to full form, and the target must start with the folder plus a
        /// trailing separator, so folder /a/b does not admit /a/bc/x.rsd. An empty folder means the
        /// current directory, and case is ignored.
        /// </summary>
        private static bool IsInsideFolder(String folder, String path)
        {
            String baseFolder = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// The data type goes through TypeMapper to produce the size values passed to
        /// MetadataHelper.y. other:internalName is added only when the row has a non-null
        /// internalName.
        /// </summary>
        public void AppendColumnDefinition(IOptionBag row)
        {
            String columnName, dataType, internalName;
            bool flag = nameColumnIndex != -1 && typeColumnIndex != -1;
            if (!flag)
            {
                nameColumnIndex = row.GM("columnname");
                typeColumnIndex = row.GM("datatype");
            }
            columnName = row.Gk(nameColumnIndex);
            dataType = row.Gk(typeColumnIndex);
            internalName = row.Gk("internalName");
            int typeCode = TypeMapper.i(dataType);
            int[] sizes = TypeMapper.t(connection, typeCode, null, null, false);
            columnDefinitions.GD(SafeStringUtil.kB("    <attr  name=\"{0}\"  xs:type=\"{1}\" {2}  readonly=\"true\"  required=\"false\" {3} />\r\n", new String[] { SafeStringUtil.yt(columnName, false, true), dataType, MetadataHelper.y(typeCode, sizes[0], sizes[1], sizes[2]), internalName == null ? "" : "other:internalName=\"" + internalName + "\"" }));
            columnNames.GD(columnName).GD(",");
        }
    }
}

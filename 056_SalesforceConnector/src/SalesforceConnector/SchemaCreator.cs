/*
 * Generates a schema script either for a whole table or for a fixed SOQL query.
 * ExecuteCreateSchema first validates TableName and the output path. Without SOQL it calls
 * WriteTableSchema, which rewrites the table and column attributes taken from metadata. With SOQL
 * it finds the source table name, from the parsed query or from a token scan in ExtractTableName,
 * then calls WriteQuerySchema. That method runs the query with LIMIT 1 through QueryOperation2,
 * with this object as IQueryProgress sink, so that CollectColumnNames fills the columnNames and
 * aliasMapping buffers that become attr lines and an AliasMapping setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.Common;
using System.Data.SqlTypes;

namespace SalesforceConnector
{
    internal class SchemaCreator : SalesforceCommand, IOperation, IQueryProgress
    {
        public void ExecuteCreateSchema(IExecutionContext executionContext)
        {
            Initialize(executionContext);
            String tableName = executionContext.AX("TableName");
            String soql = executionContext.AX("SOQL");
            String fileName = executionContext.AX("FileName");
            IFileReader fileStream = (IFileReader)executionContext.Ar("stream:FileStream");
            bool writeToFile = SafeStringUtil.yH(context.AX("WriteToFile"), true);
            bool flag = !(connection is ConfigProvider);
            if (!flag)
            {
                ((ConfigProvider)connection).y(executionContext.AX("ConstraintType"), "CreateSchema");
            }
            String location = ((ConfigProvider)connection).yP();
            // The file name is FileName when Pd returns false for it, otherwise TableName plus
            // .rsd, placed under the connection's Location.
            String schemaPath = SafeStringUtil.n(location, !SafeStringUtil.Pd(fileName) ? fileName : (tableName + ".rsd"));
            flag = !writeToFile;
            if (!flag)
            {
                flag = !SafeStringUtil.Pd(schemaPath);
                if (!flag)
                {
                    throw ErrorMessages.CreateException("CreateSchema", "The Location connection property is required if the WriteToFile input is set to true.", new Object[] { });
                }
                // Rejects a FileName such as ..\x.rsd that would resolve outside Location.
                flag = IsInsideFolder(location, schemaPath);
                if (!flag)
                {
                    throw ErrorMessages.CreateException("CreateSchema", "The schema file must be located inside the Location folder.", new Object[] { });
                }
                ((ConfigProvider)connection).y(ConfigKeys.dwh, "CreateSchema");
            }
            else
            {
                // When not writing, schemaPath is blanked. Both writers test it with Pd to choose
                // between the file and the stream or FileData outputs, and report it as
                // schemafile.
                schemaPath = "";
            }
            flag = !SafeStringUtil.Pd(tableName);
            if (!flag)
            {
                // TableName is required in both modes: it names the table to describe, or titles
                // the query view.
                throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new Object[] { "TableName", "CreateSchema" });
            }
            flag = !SafeStringUtil.Pd(soql);
            if (!flag)
            {
                try
                {
                    WriteTableSchema(executionContext, schemaPath, tableName, fileStream);
                }
                catch (Exception ex)
                {
                    throw new ConfigurationError("CreateSchema", SafeStringUtil.qP(ex));
                }
            }
            else
            {
                String originalTableName = null;
                ExecutionResult parsedQuery = ExecutionResult.S(soql);
                bool needsParsing = true;
                // The parser result is used only when eml is null and L() returns an object. In
                // every other case needsParsing stays true and ExtractTableName runs.
                flag = !(parsedQuery.eml == null);
                if (!flag)
                {
                    IOffsetExpression fromPart = parsedQuery.L();
                    flag = fromPart == null;
                    if (!flag)
                    {
                        originalTableName = ((IQueryObject)fromPart).b();
                        needsParsing = false;
                    }
                }

                flag = !needsParsing;
                if (!flag)
                {
                    try
                    {
                        originalTableName = ExtractTableName(soql);
                    }
                    catch (Exception ex)
                    {
                        throw new SalesforceJobException(ex);
                    }
                }
                WriteQuerySchema(executionContext, tableName, soql, schemaPath, originalTableName, fileStream);
            }
        }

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
        /// Tokens are read after SELECT until one equals FROM while none of v() and x() equal a
        /// comma or a dot. The k of the token after that FROM is returned as the table name.
        /// </summary>
        private String ExtractTableName(String soql)
        {
            SoqlTokenizer tokenizer = new SoqlTokenizer(soql);
            tokenizer.S("SELECT");
            bool found = false;
            while (!found)
            {
                SoqlToken token = tokenizer.c();
                found = !tokenizer.v().n(",") && !tokenizer.v().n(".") && !tokenizer.x().n(".") && !tokenizer.x().n(",") && token.n("FROM");
            }
            String tableName = tokenizer.c().k;
            return tableName;
        }

        private void WriteQuerySchema(IExecutionContext executionContext, String tableName, String query, String schemaPath, String originalTableName, IFileReader fileStream)
        {
            // The search runs on lower-cased text and uses the last occurrence. When it is found
            // past position 0, the query is cut there through ColumnPathHelper.d and " LIMIT 1" is
            // added. Otherwise " LIMIT 1" is appended, e.g. SELECT Id FROM Account becomes SELECT
            // Id FROM Account LIMIT 1. One row suffices because only column names are used.
            int limitIndex = query.ToLower().LastIndexOf("limit");

            requestOptions.Ts("query", limitIndex > 0 ? ColumnPathHelper.d(query, 0, limitIndex) + " LIMIT 1" : query + " LIMIT 1");
            // resultRows is cleared before the run, but columnNames and aliasMapping are not
            // cleared here.
            resultRows.Clear();
            ((IQueryRunner)executionContext).NM(new QueryOperation2(), requestOptions, this);
            // Columns come only from CollectColumnNames. With none, there is nothing to describe.
            bool flag = columnNames.p() >= 1;
            if (!flag)
            {
                throw new ConfigurationError("500", "No results returned. Cannot build schema file.");
            }
            String tableDescription = executionContext.AX("TableDescription");
            // The fallback description applies when TableDescription is null or empty.
            flag = tableDescription != null && !tableDescription.Equals("");
            if (!flag)
            {
                tableDescription = "A view for a predefined SOQL query.";
            }
            QueryTextBuilder schema = new QueryTextBuilder();
            schema.GD("<api:script xmlns:api='http://apiscript.com/ns?v1'>\n\n");
            // The title uses tableName as given. The description has its backslashes doubled and
            // passes through PS twice.
            schema.GD("  <api:info title='").GD(tableName).GD("' other:version='").GD("20").GD("' desc='").GD(SafeStringUtil.PS(SafeStringUtil.PS(tableDescription.Replace("\\", "\\\\")))).GD("'>\n");
            schema.GD("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
            for (int index = 0; index < columnNames.p(); index++)
            {
                String internalName = columnNames.t(index);
                // With stripCustomSuffix set, a name ending in __c is cut to Length - 3 through
                // ColumnPathHelper.d for display. other:internalname keeps the full name.
                String displayName = (stripCustomSuffix && internalName.EndsWith("__c")) ? ColumnPathHelper.d(internalName, 0, internalName.Length - 3) : internalName;
                // rows@next is skipped here because it is written once below as an input, not an
                // attr.
                flag = displayName.ToLower().Equals("rows@next");
                if (!flag)
                {
                    // Every query column gets the same MetadataHelper.y arguments, whatever the
                    // field's real type.
                    schema.GD("    <attr name='").GD(SafeStringUtil.yt(displayName, false, true)).GD("'").GD(MetadataHelper.y(16, 2000, 0, 0)).GD(" other:internalname='" + internalName + "' ").GD("/>\n");
                }
            }
            schema.GD("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
            schema.GD("  </api:info>\n\n");
            schema.GD("  <api:set attr='BatchSize' value='500'/>\n");
            // The stored query is the one passed in, not the LIMIT 1 version used to read the
            // columns.
            schema.GD("  <api:set attr='Query' value='").GD(SafeStringUtil.PS(SafeStringUtil.PS(query))).GD("'/>\n");

            // AliasMapping is written only when aliasMapping.p() is above zero, that is, after
            // CollectColumnNames recorded a renamed column.
            flag = aliasMapping.p() <= 0;
            if (!flag)
            {
                schema.GD("  <api:set attr='AliasMapping' value='").GD(aliasMapping).GD("'/>\n");
            }
            flag = originalTableName == null;
            if (!flag)
            {
                schema.GD("  <api:set attr='OriginalTableName' value='").GD(originalTableName).GD("'/>\n");
            }
            schema.GD("\n");
            schema.GD("  <api:script method=\"GET\">\n");
            schema.GD("    <api:call op=\"salesforceadoSelect\">\n");
            schema.GD("      <api:push />\n");
            schema.GD("    </api:call>\n");
            schema.GD("  </api:script>\n\n");
            schema.GD("</api:script>");

            // Output goes to the file when Pd returns false for schemaPath, else to the stream,
            // else the text is returned in FileData.
            bool returnData = false;
            flag = SafeStringUtil.Pd(schemaPath);
            if (!flag)
            {
                FileBytes.K(executionContext, schema.ToString(), schemaPath, 2, false, "utf-8");
            }
            else
            {
                flag = fileStream == null;
                if (!flag)
                {
                    try
                    {
                        fileStream.Ah(SafeStringUtil.Gu(schema.ToString()));
                    }
                    catch (IOException)
                    {
                    }
                }
                else
                {
                    returnData = true;
                }
            }
            executionContext.IN().GN(true);
            executionContext.IN().Il().Clear();
            executionContext.su("result", "success");
            executionContext.su("FileData", returnData ? SafeStringUtil.GE(schema.ToString()) : "");
            executionContext.su("schemafile", schemaPath);
            executionContext.IM();
        }

        /// <summary>
        /// The table and its columns are loaded from metadata, and both are rebuilt with filtered
        /// attributes before rendering. Attributes starting with rss: are dropped. Others gain an
        /// OTHER: prefix unless they already start with other: in any case. For example,
        /// description becomes OTHER:description and rss:x disappears.
        /// </summary>
        private void WriteTableSchema(IExecutionContext executionContext, String schemaPath, String tableName, IFileReader fileStream)
        {
            IConnection connectionInfo = (IConnection)executionContext.Ar("connection");
            IFieldDescription table = MetadataHelper.Q(executionContext, tableName, true);
            ColumnDescriptor[] columns = MetadataHelper.Xi(connectionInfo, tableName);
            ColumnDescriptor[] copiedColumns = new ColumnDescriptor[columns.Length];
            String[] attributeNames = table.Dw();
            ColumnDictionary attributes = new ColumnDictionary();
            for (int index = 0; index < attributeNames.Length; index++)
            {
                String attributeName = attributeNames[index];
                bool flag = attributeName.ToLower().StartsWith("rss:");
                if (!flag)
                {
                    attributes.d(!attributeName.ToLower().StartsWith("other:") ? "OTHER:" + attributeName : attributeName, table.FM(attributeName));
                }
            }

            // A new table description is built from the original parts plus the filtered attribute
            // set.
            table = new IFieldDescription(table.g(), table.n(), table.t(), table.R(), table.c(), table.O(), table.i(), ObjectDescriptorFactory.d(null, attributes));

            int copiedCount = 0;
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnDescriptor column = columns[index];
                attributes = new ColumnDictionary();
                attributeNames = column.Dw();
                for (int attributeIndex = 0; attributeIndex < attributeNames.Length; attributeIndex++)
                {
                    bool flag = attributeNames[attributeIndex].ToLower().StartsWith("rss:");
                    if (!flag)
                    {
                        attributes.d(!attributeNames[attributeIndex].ToLower().StartsWith("other:") ? "OTHER:" + attributeNames[attributeIndex] : attributeNames[attributeIndex], column.FM(attributeNames[attributeIndex]));
                    }
                }
                // copiedCount always equals index here, so every column is copied, in order.
                copiedColumns[copiedCount++] = new ColumnDescriptor(column, attributes);
            }
            String schema = MetadataHelper.Q(table, copiedColumns, null, null, null, null, null, false);
            bool returnData = false;
            bool skip = SafeStringUtil.Pd(schemaPath);
            if (!skip)
            {
                FileBytes.x(executionContext, schema, schemaPath, 2, false);
            }
            else
            {
                skip = fileStream == null;
                if (!skip)
                {
                    fileStream.Ah(SafeStringUtil.Gu(schema));
                }
                else
                {
                    returnData = true;
                }
            }
            executionContext.IN().GN(true);
            executionContext.IN().Il().Clear();
            executionContext.su("result", "success");
            executionContext.su("FileData", returnData ? SafeStringUtil.GE(schema) : "");
            executionContext.su("schemafile", schemaPath);
            executionContext.IM();
        }

        public String GetNullText()
        {
            String text = null;
            return text;
        }

        /// <summary>
        /// Filled by CollectColumnNames and read by WriteQuerySchema.
        /// </summary>
        private ResultList<string> columnNames = new ResultList<string>();
        /// <summary>
        /// Holds original=new; pairs for columns whose names contained a slash.
        /// </summary>
        private QueryTextBuilder aliasMapping = new QueryTextBuilder();

        /// <summary>
        /// Names ending in querylocator, totalrecords, done or _size are skipped. A name containing
        /// _records_ is rebuilt around that marker. A name containing / is passed through ym with /
        /// and ., and its old and new forms are recorded in aliasMapping.
        /// </summary>
        public void CollectColumnNames(IOptionBag row)
        {
            IResultRow resultRow = ((IResultSource)row).a();
            String[] names = SafeStringUtil.ME(resultRow.S());
            foreach (string name in names)
            {
                String column = name;
                bool flag = column.EndsWith("querylocator") || column.EndsWith("totalrecords") || column.EndsWith("done") || column.EndsWith("_size");
                if (!flag)
                {
                    flag = !column.ToLower().Contains("_records_");
                    if (!flag)
                    {
                        int position = column.IndexOf("_records_");
                        // The part from ColumnPathHelper.d over 0 to position + 1 is joined with
                        // the part from ColumnPathHelper.TP starting just past the nine-character
                        // marker.
                        columnNames.Add(ColumnPathHelper.d(column, 0, position + 1) + ColumnPathHelper.TP(column, position + "_records_".Length));
                    }
                    else
                    {
                        flag = !column.Contains("/");
                        if (!flag)
                        {
                            String originalName = column;
                            column = SafeStringUtil.ym(column, "/", ".");
                            aliasMapping.GD(originalName).GD("=").GD(column).GD(";");
                        }
                        columnNames.Add(column);
                    }
                }
            }
        }
    }
}

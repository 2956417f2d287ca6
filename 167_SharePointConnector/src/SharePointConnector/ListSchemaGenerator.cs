/*
 * Generates an .rsd script that describes a SharePoint list's columns plus a GET block that lists
 * its items. Execute checks the output location, then runs a DescribeListOperation with itself as
 * callback. AddColumn turns each row passed to it into a ColumnDefinition in the shared columns
 * sink, which Execute then reads. If the describe step leaves Success as false, the output is
 * Failure. Otherwise the script is written to a file under Location, written to a supplied stream,
 * or returned as base64, and Result, SchemaFile and Columns are pushed.
 */
using System;
using System.IO;

namespace SharePointConnector {
      internal class ListSchemaGenerator : IOperation, IFeedCallback {
            public string GetTitle() {
                  string title = "";
                  return title;
            }

            public void Execute(RequestContext context) {
                  BatchPart input = context.CreateItem();
                  input.CopyFrom(context.GetInputItem());
                  ClientConnection connection = (ClientConnection)context.GetObject("connection");
                  SharePointConnectionBuilder.ApplyConnectionSettings(context, input, connection);
                  // This stream is used only when WriteToFile is false.
                  InputStream fileStream = (InputStream)context.GetObject("stream:FileStream");
                  string location = connection.GetProperty("Location");
                  // WriteToFile defaults to true, which makes the Location connection property
                  // required.
                  bool writeToFile = StringHelper.ParseBool(context.GetValue("WriteToFile"), true);
                  string table = context.GetValue("table");
                  if (writeToFile) {
                        if (StringHelper.IsNullOrEmpty(location)) {
                              throw new ConnectorException("Connection", StringHelper.Format("The connection property '{0}' must be specified.", "Location"));
                        }

                        connection.LogAction(ActionTypes.StoredProcedure, "CreateSchema");
                        // A trailing separator is added so that the folder's full path works as a
                        // prefix and the file name can be appended directly.
                        if (!location.EndsWith(PathUtil.GetSeparator())) {
                              location += PathUtil.GetSeparator();
                        }

                        string folder = Path.GetFullPath(location);
                        location = location + table + ".rsd";
                        // Rejects a table name whose resolved file path falls outside Location,
                        // such as one starting with '../'; the prefix comparison ignores case.
                        if (!Path.GetFullPath(location).StartsWith(folder, StringComparison.OrdinalIgnoreCase)) {
                              throw new ConnectorException("Connection", StringHelper.Format("The schema file for table '{0}' must be located inside the folder given by '{1}'.", table, "Location"));
                        }
                  }

                  input.SetValue("list", table);
                  // A fresh sink keeps columns from an earlier Execute call from being counted
                  // again.
                  columns = new DataSink();
                  ((IOperationRunner)context).RunOperation(new DescribeListOperation(), input, this);
                  // Success is read from the output item after the describe step has run.
                  if (StringHelper.EqualsIgnoreCase(context.GetOutputItem().GetValue("Success"), "false")) {
                        context.SetOutput("Result", "Failure");
                        context.PushOutput();
                  }
                  else {
                        string description = context.GetValue("TableDescription");
                        bool hasDescription = description != null && !description.Equals("");
                        if (!hasDescription) {
                              description = "The SAP table " + table;
                        }

                        TextBuilder builder = new TextBuilder();
                        builder.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
                        string[] parts = new string[5];
                        parts[0] = "  <api:info title=\"";
                        parts[1] = EscapeValue(table, true);
                        parts[2] = "\" description=\"";
                        parts[3] = EscapeValue(description, true);
                        parts[4] = ".\">\n\n";
                        builder.Append(string.Concat(parts));
                        // The editing hint is written once, just before the first non-key column.
                        bool commentWritten = false;
                        for (int index = 0; index < columns.Size(); index++) {
                              string keyAttribute = "";
                              ColumnDefinition column = (ColumnDefinition)columns.Get(index);
                              if (column.IsKeyColumn) {
                                    // Closes the xs:type quote and opens a key attribute, so a key
                                    // column renders as xs:type='integer' key='true'
                                    // description='...
                                    keyAttribute = "' key='true";
                              }
                              else if (!commentWritten) {
                                    builder.Append("    <!--You may add to or remove from the columns below.-->\n");
                                    commentWritten = true;
                              }

                              parts = new string[14];
                              parts[0] = "    <attr name='";
                              // The column name is made into an identifier before escaping.
                              parts[1] = EscapeValue(StringHelper.MakeIdentifier(column.Name, false, true), true);
                              parts[2] = "' xs:type='";
                              parts[3] = column.GetDataType();
                              parts[4] = keyAttribute;
                              parts[5] = "' description='";
                              // An empty description falls back to the column name.
                              parts[6] = EscapeValue(column.Description.Equals("") ? column.Name : column.Description, true);
                              parts[7] = "' readonly='true' other='";
                              parts[8] = EscapeValue(column.Type, true);
                              parts[9] = "' other:internalname='";
                              parts[10] = EscapeValue(column.InternalName, true);
                              parts[11] = "' other:dataSourceDataType='";
                              parts[12] = column.GetDataType();
                              parts[13] = "'/>\n";
                              builder.Append(string.Concat(parts));
                        }

                        builder.Append("  </api:info>\n\n\n\n");
                        builder.Append("<api:script method='GET'>\n");
                        builder.Append("  <api:set attr='operationname' value='spsListItems'/>\n");
                        builder.Append("  <api:set attr='list' value='" + EscapeValue(table, true) + "'/>\n");
                        builder.Append("  <api:set attr='maxresults' value=\"[_query.limit | def('')]\"/>\n");
                        builder.Append("  <api:set attr='filter' value=\"[_input.CAMLQuery | def('')]\"/>\n");
                        builder.Append("  <api:call op='sharepointadoExecuteSelect' output='outcol'>\n");
                        builder.Append("    <api:map from='outcol' to='toout' map='* = *' />");
                        builder.Append("    <api:push item='toout'/>\n");
                        builder.Append("  </api:call>\n");
                        builder.Append("\n</api:script>\n\n\n");
                        builder.Append("</api:script>");
                        // Exactly one destination is used: the file when WriteToFile is true, else
                        // the supplied stream, else a base64 FileData output.
                        if (writeToFile) {
                              FileReaderHelper.WriteFile(context, builder.ToString(), location, 2, false);
                        }
                        else if (fileStream != null) {
                              try {
                                    fileStream.Write(StringHelper.GetBytes(builder.ToString()));
                              }
                              catch (IOException ex) {
                                    // Write failures on the stream are rethrown as a
                                    // ClientException.
                                    throw new ClientException(ex);
                              }
                        }
                        else {
                              context.SetOutput("FileData", StringHelper.ToBase64(builder.ToString()));
                        }

                        context.SetOutput("Result", "Success");
                        // When no file is written, this is the Location property as read, without
                        // the table file name appended.
                        context.SetOutput("SchemaFile", location);
                        context.SetOutput("Columns", StringHelper.FromInt(columns.Size()));
                        context.PushOutput();
                  }
            }

            /// <summary>
            /// Maps one describe row to a column. The internal name is taken from the same name
            /// value, and IsKeyColumn keeps its false default.
            /// </summary>
            public void AddColumn(BatchPart row) {
                  ColumnDefinition column = new ColumnDefinition();
                  column.Type = row.GetValue("type");
                  column.Name = row.GetValue("name");
                  column.DisplayName = row.GetValue("displayname");
                  column.IsRequired = StringHelper.ParseBool(row.GetValue("isrequired"), false);
                  column.InternalName = row.GetValue("name");
                  column.Description = "An automatically generated column representing the " + column.DisplayName + " field in SharePoint.";
                  columns.Add(column);
            }

            /// <summary>
            /// Returns null or empty input unchanged. Otherwise it applies XML escaping twice, so
            /// '&amp;' becomes '&amp;amp;amp;'. With escapeBrackets set, it also backslash-escapes
            /// backslashes and square brackets.
            /// </summary>
            private string EscapeValue(string value, bool escapeBrackets) {
                  if (StringHelper.IsNullOrEmpty(value)) {
                        return value;
                  }

                  value = StringHelper.EscapeXml(StringHelper.EscapeXml(value));
                  if (escapeBrackets) {
                        // Backslashes are doubled first, so the backslashes added before brackets
                        // are not doubled again. For example, 'a[b]' becomes 'a\[b\]'.
                        value = value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
                  }

                  return value;
            }

            private DataSink columns = new DataSink();

            /// <summary>
            /// Holds the metadata for one list column as the schema script needs it.
            /// </summary>
            internal sealed class ColumnDefinition {
                  public string Name;
                  public string DisplayName;
                  public string Type;
                  public string Description;
                  public string InternalName;
                  private string dataType = "";
                  public bool IsKeyColumn = false;
                  public bool IsRequired = false;

                  public ColumnDefinition() {
                  }

                  /// <summary>
                  /// The type is resolved on first use and cached. Every branch of ResolveDataType
                  /// sets a non-empty value, so resolution happens once.
                  /// </summary>
                  public string GetDataType() {
                        if ("".Equals(dataType)) {
                              ResolveDataType();
                        }

                        return dataType;
                  }

                  /// <summary>
                  /// Maps SharePoint field types to script types. For example, Currency maps to
                  /// decimal and Counter to integer, while any unlisted or null type maps to
                  /// string.
                  /// </summary>
                  private void ResolveDataType() {
                        if ("AllDayEvent".Equals(Type) || "Attachments".Equals(Type) || "Boolean".Equals(Type) || "Recurrence".Equals(Type)) {
                              dataType = "boolean";
                        }
                        else if ("Counter".Equals(Type) || "Integer".Equals(Type) || "WorkflowEventType".Equals(Type) || "ModStat".Equals(Type)) {
                              dataType = "integer";
                        }
                        else if ("Number".Equals(Type)) {
                              dataType = "double";
                        }
                        else if ("Currency".Equals(Type)) {
                              dataType = "decimal";
                        }
                        else if ("DateTime".Equals(Type)) {
                              dataType = "datetime";
                        }
                        else {
                              dataType = "string";
                        }
                  }
            }
      }
}

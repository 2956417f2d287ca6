/*
 * Turns connection settings and request inputs into outgoing request messages, then reshapes the
 * responses. EntityQueryOperation.Execute runs Initialize, then
 * ConnectionSettingsBuilder.ApplyQbxmlVersion, then ProcessQuery, in that order. ProcessQuery
 * picks an add or update operation name from ObjectType and EntityName and fills the shared
 * Message. It can expand a temporary table of rows into numbered entries, then sends Message with
 * itself as the sink whose CollectRecord fills Records. CloseConnectionOperation gathers the
 * NameIndex keys that map to the current connection id, removes them and sends a CloseConnection.
 * ConnectionSettingsBuilder turns settings into a quoted attribute string and extra message
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace QbXmlRequests
{
     using Microsoft.VisualBasic;
     using System.Windows.Forms;
     /// <summary>
     /// Builds one add or update request per call. It uses the inherited ObjectType, EntityName,
     /// Message, Records, ChildTables and LineKey state, so those must be set before ProcessQuery
     /// runs.
     /// </summary>
     internal class EntityQueryOperation : QbRequestBuilder, IRequestProcessor, IResponseSink
     {
          /// <summary>
          /// The order matters: Initialize sets up Message and the connection state that both
          /// ApplyQbxmlVersion and ProcessQuery write to or read from.
          /// </summary>
          public void Execute(RequestContext request)
          {
               Initialize(request);
               ConnectionSettingsBuilder.ApplyQbxmlVersion(request, Message);
               ProcessQuery(request);
          }

          /// <summary>
          /// The work runs in four stages: choose the operation name, describe the result columns
          /// and custom fields, expand bulk rows when a temporary table is given, then send the
          /// message and post-process the collected Records by ObjectType.
          /// </summary>
          public void ProcessQuery(RequestContext request)
          {
               // Starts empty so that an ObjectType matching none of the branches below leaves it
               // unset for the check after them.
               string operation = "";
               QueryRequest query = ((QueryRequest) (request.TC("query")));
               string prefix;
               QueryRequestBuilder builder;
               ColumnCollection columns;
               string selectedColumns;
               string customFieldMode;
               ResponseData bulkMessage;
               ColumnDescriptor[] childColumns;
               ResultList listColumns;
               int rowIndex;
               ResponseRow column;
               IQueryExecutor executor;
               string tempTable;
               ResponseData[] rows;
               ListReference singleValues;
               string behaviorName;
               string[] columnNames;
               ResponseData row;
               int columnIndex;
               string columnName;
               // Known types get the entity name appended to the operation. For example,
               // EntityName "Customer" gives "qbAddCustomer".
               if ((ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction")))
               {
                    operation = "qbAdd" + EntityName;
               }
               else
               {
                    // Generic types use the bare "qbAdd" name and also call ApplyQueryOutput, with
                    // this instance as the sink.
                    if ((ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("OtherCollection")))
                    {
                         operation = "qbAdd";
                         ApplyQueryOutput(request, this);
                    }
                    else
                    {
                         // Line items default to an add. They switch to "qbUpdate" plus the entity
                         // name, and copy the id into Message, unless FlagHelper.rW flags the
                         // prefixed id input.
                         if (ObjectType.Equals("LineItem"))
                         {
                              operation = "qbAdd" + EntityName;
                              prefix = GetEntityPrefix();
                              if (!FlagHelper.rW(request.TF(prefix + "id")))
                              {
                                   operation = "qbUpdate" + EntityName;
                                   Message.EB("id", request.TF(prefix + "id"));
                              }

                              // Registers the "ADD" behavior for the line entries whether the
                              // outer operation is an add or an update.
                              AddLineBehaviors(request, "ADD");
                         }

                    }

               }


               // Rejects ObjectType values that none of the branches above handled, before any
               // message content is built.
               if (FlagHelper.rW(operation))
               {
                    throw ErrorFactory.b("500", "Unknown {0}. Please set one of the following: {1}.", "ObjectType", "KnownList, KnownTransaction, LineItem, List, or Transaction.");
               }

               // The builder is set up from the child definition of the query's target table, the
               // normalizeschema setting and a row limit. It then resolves the column list, which
               // goes into Message as includeretelements.
               builder = new QueryRequestBuilder();
               columns = QbRequestBuilder.GetChildDefinition(request, query.i().U());
               builder.SetResultColumns(columns);
               builder.SetNormalizeSchema(Connection.c("normalizeschema", false));
               builder.SetRowLimit(QbRequestBuilder.ParseDecimal(Connection.lW("")));
               // Individual column selection means a star select is expanded into named columns.
               // That gives GetSelectedColumns an explicit list to send.
               builder.SetStarSelectMode("selectindividualcolumns");
               builder.ApplyColumns(query.ff(), Context.TF("aggregatecolumns"));
               selectedColumns = builder.GetSelectedColumns();
               Message.EB("includeretelements", selectedColumns);
               AddChildTables(this);
               customFieldMode = Connection.lW(ConnectionSettingsBuilder.CustomFieldMode);
               // Both lists go through the same helper. Custom fields use the connection's
               // CustomFieldMode setting, while contact info always uses "XML" mode.
               AddCustomFieldList(Message, request, "customfields", "CustomField", "customfield_name", "customfield_value", customFieldMode);
               AddCustomFieldList(Message, request, "additionalcontactinfo", "ContactInfo", "contactinfo_name", "contactinfo_value", "XML");
               // A bulk insert applies only when the query carries a source below ff(). Only
               // line-item tables accept it; any other ObjectType raises an error here.
               if (((query.ff() != null) && (query.ff().i() != null)))
               {
                    if (!ObjectType.Equals("LineItem"))
                    {
                         throw ErrorFactory.b("500", "Bulk inserts to the {0} are not allowed at this time. Only bulk inserts to line-item tables are currently available.", query.i().U());
                    }

                    bulkMessage = request.MB();
                    childColumns = QbRequestBuilder.GetChildColumns(Context, query.i().U());
                    listColumns = new ResultList();
                    // At this point Records is read as column metadata. Each row whose islist flag
                    // is set adds its lowercased column name to listColumns, and those columns may
                    // repeat per row.
                    for (rowIndex = 0; (rowIndex < Records.L()); rowIndex++)
                    {
                         column = ((ResponseRow) (Records.q(rowIndex)));
                         if (FlagHelper.Z(column.p("islist"), false))
                         {
                              listColumns.Add(column.p("columnname").ToLower());
                         }

                    }
                    // Cleared so this metadata cannot mix with the response rows that
                    // CollectRecord appends later.
                    Records.Clear();
                    executor = Connection.X();
                    tempTable = query.ff().i().xg().N();
                    try
                    {
                         // Reads every row of the named temporary table through the executor. Any
                         // failure is rethrown as a HandlerException carrying the formatted
                         // message.
                         rows = ((FlagHelper.rW(tempTable)) ? null : executor.i(tempTable));
                    }
                    catch(Exception ex)
                    {
                         throw new HandlerException(ErrorMessageFormatter.U(ex));
                    }

                    // singleValues remembers the first value seen for each non-list column. That
                    // way a value shared by all rows is written to Message only once.
                    singleValues = new ListReference();
                    // The behavior name for LineKey is used below to mark each expanded row with
                    // its own numbered entry.
                    behaviorName = GetBehaviorName(LineKey);
                    if ((rows.Length > 0))
                    {
                         // Column names come from the first row only, so every row is read through
                         // that same set of columns.
                         columnNames = rows[0].MJ("*");
                         for (rowIndex = 0; (rowIndex < rows.Length); rowIndex++)
                         {
                              row = rows[rowIndex];
                              for (columnIndex = 0; (columnIndex < columnNames.Length); columnIndex++)
                              {
                                   columnName = columnNames[columnIndex];
                                   if (!listColumns.Contains(columnName))
                                   {
                                        // A non-list column must hold the same value in every row.
                                        // For example, memo "A" in row 1 and "B" in row 2 raises
                                        // the error, while "A" in both rows is written just once.
                                        if (singleValues.ContainsKey(columnName))
                                        {
                                             if (!singleValues.N(columnName).Equals(row.TK(columnName)))
                                             {
                                                  throw ErrorFactory.b("500", "Multiple values found for the {0} column. Please specify only a single value.", columnName);
                                             }

                                        }
                                        else
                                        {
                                             Message.EB(columnName, row.TK(columnName));
                                             singleValues.N(columnName, row.TK(columnName));
                                        }

                                   }
                                   else
                                   {
                                        // List columns are written under the column name plus "#",
                                        // once per row. Three rows therefore give three "name#"
                                        // entries in row order.
                                        Message.EB(columnName + "#", row.TK(columnName));
                                   }

                              }
                              // The numbering is 1-based. Rows 0, 1 and 2 produce behaviorName#1,
                              // #2 and #3, each set to "ADD".
                              Message.EB((behaviorName + "#" + (rowIndex + 1)), "ADD");
                         }
                         // If the shared single values include the entity's id column, the
                         // operation becomes an update of that id. For example, EntityName
                         // "Invoice" looks up "invoiceid" and switches to "qbUpdateInvoice".
                         if (singleValues.Contains(EntityName.ToLower() + "id"))
                         {
                              operation = "qbUpdate" + EntityName;
                              Message.EB("id", ((string) (singleValues.N(EntityName.ToLower() + "id"))));
                         }

                    }

                    // Runs after the rows have been copied into Message. A failure here still
                    // aborts the request, wrapped in a HandlerException.
                    try
                    {
                         executor.G(tempTable);
                    }
                    catch(Exception ex)
                    {
                         throw new HandlerException(ex);
                    }

               }

               // Clearing Records before the send means CollectRecord fills it only with this
               // response's rows. The operation name is turned into a request object through
               // KeyCache and sent via Iu, with this instance as the sink.
               Records.Clear();
               ((RequestProcessor)(request)).Iu(QbRequestBuilder.KeyCache.G(operation), Message, this);
               // Lowercased so that later key lookups on the collected rows use the same case as
               // the names written earlier.
               if (!FlagHelper.rW(LineKey))
               {
                    LineKey = LineKey.ToLower();
               }

               // List and transaction results are reshaped in one of two ways. With no child
               // tables the outputs are renamed directly; otherwise result rows are built across
               // the child tables.
               if ((ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction")))
               {
                    if (ChildTables.L() < 1)
                    {
                         ApplyRenamedOutputs();
                    }
                    else
                    {
                         BuildResultRows();
                    }

               }
               else
               {
                    // Line items go through GetNextPageToken, keyed by LineKey. Other collections
                    // have their fields added per row, and any other ObjectType gets no
                    // post-processing.
                    if (ObjectType.Equals("LineItem"))
                    {
                         GetNextPageToken(LineKey, true);
                    }
                    else
                    {
                         if (ObjectType.Equals("OtherCollection"))
                         {
                              AddRowFields(LineKey);
                         }

                    }

               }

          }

          /// <summary>
          /// Returns an rsb:info block describing the inputs and outputs, assembled one element per
          /// MP call and read back through ToString.
          /// </summary>
          public string GetDescription()
          {
               InfoBuilder info = new InfoBuilder();
               info.MP("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
               info.MP("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
               info.MP("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
               info.MP("<input name='conn'            desc='The connection property.' />");
               info.MP("<input name='tablename'       desc='Optional input in case the table name is different from the entity name.' />");
               info.MP("<input name='*'               desc='Inputs may vary for various operations.' />");
               info.MP("<output name='id'             desc='Id of the returned entity.' />");
               info.MP("<output name='*'              desc='Entities may be returned with many values.' />");
               info.MP("</rsb:info>");
               string description = info.ToString();
               return description;
          }

          /// <summary>
          /// Sink callback for each response row. The cast means a ResponseData that is not a
          /// ResponseAccessor throws InvalidCastException instead of being added.
          /// </summary>
          public void CollectRecord(ResponseData response)
          {
               ResponseRow record = ((ResponseAccessor) (response)).y();
               Records.Add(record);
          }

     }

     /// <summary>
     /// Sends a close request for every NameIndex entry tied to the current connection, and drops
     /// those entries from the index.
     /// </summary>
     internal class CloseConnectionOperation : QbRequestBuilder, IRequestProcessor
     {
          /// <summary>
          /// All the work happens in Initialize, so Execute only delegates to it.
          /// </summary>
          public void Execute(RequestContext request)
          {
               Initialize(request);
          }

          /// <summary>
          /// Sets Context, Connection and Message itself, then applies the connection parameters
          /// before adding the connection guids.
          /// </summary>
          public void Initialize(RequestContext request)
          {
               Context = request;
               Connection = ((ConnectionSettings) (request.TC("connection")));
               Message = request.MB();
               FlagHelper.Dg(request.MO(), Message, false);
               ConnectionSettingsBuilder.ApplyConnectionParameters(request, Message);
               // Each NameIndex key whose stored value equals this connection's id is written as
               // an indexed connectionguid (0, 1, 2, …) and then removed from NameIndex. Keys for
               // other connections are left untouched.
               string connectionId = Connection.Hc();
               int index = 0;
               IConnectionCursor cursor;
               for (cursor = NameIndex.L(); cursor.Pv(); )
               {
                    string key = cursor.PQ().ToString();
                    if (connectionId.Equals(NameIndex.N(key)))
                    {
                         Message.IO("connectionguid", key, index++);
                         NameIndex.c(key);
                    }

               }
               ((RequestProcessor)(request)).EY(new CloseConnection(), Message);
          }

          /// <summary>
          /// Returns a fixed rsb:info block that declares a single success output.
          /// </summary>
          public string GetDescription()
          {
               InfoBuilder info = new InfoBuilder();
               info.MP("<rsb:info                     desc='Close any open connections to QuickBooks as the ADO.NET connection is closed.'>");
               info.MP("<output name='success'        desc='Whether the test was successful or not.' />");
               info.MP("</rsb:info>");
               string description = info.ToString();
               return description;
          }

     }

     /// <summary>
     /// Translates named connection settings into message parameters. ApplyConnectionParameters
     /// builds the conn attribute string, and ApplyQbxmlVersion resolves which version value to
     /// send.
     /// </summary>
     internal class ConnectionSettingsBuilder
     {
          /// <summary>
          /// Appends attributes to one InfoBuilder and writes it as "conn", then copies the other
          /// per-connection options into parameters. Settings that FlagHelper.rW flags are skipped,
          /// so unset options add nothing.
          /// </summary>
          public static void ApplyConnectionParameters(RequestContext request, ResponseData parameters)
          {
               ConnectionSettings settings = ((ConnectionSettings) (request.TC("connection")));
               // A URL and a company file together are rejected before anything is written to
               // parameters.
               if ((!FlagHelper.rW(settings.lW("url")) && !FlagHelper.rW(settings.lW(CompanyFile))))
               {
                    throw ErrorFactory.b("500", "You may specify only a URL or a company file. If you are using the RemoteConnector, the Company File parameter will be ignored. Set the company file in the Remote Connector.");
               }

               // Without a URL the local connection flag is added unless ConnectDirectly is true.
               // If no culture is given, the current thread culture is applied to the settings.
               bool noUrl = FlagHelper.rW(settings.lW("url"));
               bool connectDirectly = settings.c(ConnectDirectly, false);
               InfoBuilder conn = new InfoBuilder();
               if (noUrl)
               {
                    if (!connectDirectly)
                    {
                         conn.MP("UseLocalConnection=\"true\" ");
                    }

                    if (FlagHelper.rW(settings.lW("culture")))
                    {
                         settings.Hb().y(CultureInfo.CurrentCulture);
                    }

               }
               else
               {
                    // User and password are sent only together with a URL; the local path never
                    // includes them.
                    AppendAttribute(conn, settings, "url");
                    AppendAttribute(conn, settings, "user");
                    AppendAttribute(conn, settings, "password");
               }

               // Each of these is appended only when set, in this fixed order, through
               // AppendAttribute.
               AppendAttribute(conn, settings, ApplicationName);
               AppendAttribute(conn, settings, CompanyFile);
               AppendAttribute(conn, settings, UseRds);
               AppendAttribute(conn, settings, "Timeout");
               AppendAttribute(conn, settings, DelayAfterClose);
               AppendAttribute(conn, settings, "FirewallServer");
               AppendAttribute(conn, settings, "FirewallPassword");
               AppendAttribute(conn, settings, "FirewallUser");
               AppendAttribute(conn, settings, "FirewallPort");
               // The match is case-insensitive through ToUpper: TUNNEL maps to 1, SOCKS4 to 2 and
               // SOCKS5 to 3. Any other value adds no FirewallType attribute at all.
               if (!FlagHelper.rW(settings.lW("FirewallType")))
               {
                    string value = settings.lW("FirewallType").ToUpper();
                    if (value.Equals("TUNNEL"))
                    {
                         conn.MP("FirewallType=\"" + 1 + "\" ");
                    }
                    else
                    {
                         if (value.Equals("SOCKS4"))
                         {
                              conn.MP("FirewallType=\"" + 2 + "\" ");
                         }
                         else
                         {
                              if (value.Equals("SOCKS5"))
                              {
                                   conn.MP("FirewallType=\"" + 3 + "\" ");
                              }

                         }

                    }

               }

               // The match is case-insensitive: BASIC 0, DIGEST 1, PROPRIETARY 2, NONE 3, NTLM 4.
               // Unrecognized schemes add no ProxyAuthorization attribute.
               if (!FlagHelper.rW(settings.lW("ProxyAuthScheme")))
               {
                    string value = settings.lW("ProxyAuthScheme").ToUpper();
                    if (value.Equals("BASIC"))
                    {
                         conn.MP("ProxyAuthorization=\"" + 0 + "\" ");
                    }
                    else
                    {
                         if (value.Equals("DIGEST"))
                         {
                              conn.MP("ProxyAuthorization=\"" + 1 + "\" ");
                         }
                         else
                         {
                              if (value.Equals("PROPRIETARY"))
                              {
                                   conn.MP("ProxyAuthorization=\"" + 2 + "\" ");
                              }
                              else
                              {
                                   if (value.Equals("NONE"))
                                   {
                                        conn.MP("ProxyAuthorization=\"" + 3 + "\" ");
                                   }
                                   else
                                   {
                                        if (value.Equals("NTLM"))
                                        {
                                             conn.MP("ProxyAuthorization=\"" + 4 + "\" ");
                                        }

                                   }

                              }

                         }

                    }

               }

               // The match is case-insensitive: AUTO 0, ALWAYS 1, NEVER 2, TUNNEL 3. Other values
               // add no ProxySSL attribute.
               if (!FlagHelper.rW(settings.lW("ProxySSLType")))
               {
                    string sslType = settings.lW("ProxySSLType").ToUpper();
                    if (sslType.Equals("AUTO"))
                    {
                         conn.MP("ProxySSL=\"" + 0 + "\" ");
                    }
                    else
                    {
                         if (sslType.Equals("ALWAYS"))
                         {
                              conn.MP("ProxySSL=\"" + 1 + "\" ");
                         }
                         else
                         {
                              if (sslType.Equals("NEVER"))
                              {
                                   conn.MP("ProxySSL=\"" + 2 + "\" ");
                              }
                              else
                              {
                                   if (sslType.Equals("TUNNEL"))
                                   {
                                        conn.MP("ProxySSL=\"" + 3 + "\" ");
                                   }

                              }

                         }

                    }

               }

               AppendAttribute(conn, settings, "ProxyServer");
               AppendAttribute(conn, settings, "ProxyPort");
               AppendAttribute(conn, settings, "ProxyUser");
               AppendAttribute(conn, settings, "ProxyPassword");
               // The finished string is a run of name="value" pairs, each followed by a space. For
               // example, a URL plus a timeout gives url="…" Timeout="30" .
               parameters.EB("conn", conn.ToString());
               QueryHelpers.o(parameters, ((IConnectionSettings) (settings)));
               if (!FlagHelper.rW(settings.lW("SSLAcceptServerCert")))
               {
                    parameters.EB("SSLServerCert", settings.lW("SSLAcceptServerCert"));
               }

               // The page size defaults to "500" and is replaced only by a non-flagged PageSize
               // setting. The value is passed through as text without parsing.
               string pageSize = "500";
               if (!FlagHelper.rW(settings.lW("PageSize")))
               {
                    pageSize = settings.lW("PageSize");
               }

               parameters.EB("pagesize", pageSize);
               // The connection-level default is copied only when FlagHelper.rW flags both the
               // message's own IncludeLineItems value and its id. This keeps a value the request
               // already set, and leaves out single-id lookups.
               if (!FlagHelper.rW(settings.lW(IncludeLineItems)))
               {
                    if ((FlagHelper.rW(parameters.TK(IncludeLineItems)) && FlagHelper.rW(parameters.TK("id"))))
                    {
                         parameters.EB("includelineitems", settings.lW(IncludeLineItems).ToLower());
                    }

               }

               // Same rule as for line items, applied to the linked-transaction option and written
               // under "includelinkedtxns".
               if (!FlagHelper.rW(settings.lW(IncludeLinedTxns)))
               {
                    if ((FlagHelper.rW(parameters.TK(IncludeLinedTxns)) && FlagHelper.rW(parameters.TK("id"))))
                    {
                         parameters.EB("includelinkedtxns", settings.lW(IncludeLinedTxns).ToLower());
                    }

               }

               if (!FlagHelper.rW(settings.lW(WriteToFile)))
               {
                    parameters.EB("writetofile", settings.lW(WriteToFile));
               }

               if (!FlagHelper.rW(settings.lW(DelayAfterOpen)))
               {
                    parameters.EB("delayafteropen", settings.lW(DelayAfterOpen));
               }

               if (!FlagHelper.rW(settings.lW(UseDefaultAddress)))
               {
                    parameters.EB("UseDefaultAddress", settings.lW("UseDefaultAddress"));
               }

               if (!FlagHelper.rW(settings.lW(SimplifyAggregates)))
               {
                    parameters.EB("SimplifyAggregates", settings.lW(SimplifyAggregates));
               }

               if (!FlagHelper.rW(settings.lW("culture")))
               {
                    parameters.EB("rcculture", settings.lW("culture"));
               }

               if (!FlagHelper.rW(settings.lW("Location")))
               {
                    parameters.EB("location", settings.lW("Location"));
               }

          }

          /// <summary>
          /// An explicit version other than QBDEFAULT (checked case-insensitively) is cached under
          /// _temp_qbxmlversion and sent as-is, and the method returns. Otherwise VersionDetector
          /// supplies the version cached under that key, subject to the FlagHelper.rW check, and
          /// the stored value is sent.
          /// </summary>
          public static void ApplyQbxmlVersion(RequestContext request, ResponseData parameters)
          {
               ConnectionSettings settings = ((ConnectionSettings) (request.TC("connection")));
               string version = settings.lW(QbXmlVersion);
               if ((!FlagHelper.rW(version) && !version.ToUpper().Equals("QBDEFAULT")))
               {
                    settings.YY("_temp_qbxmlversion", settings.lW(QbXmlVersion));
                    parameters.EB("qbxmlversion", settings.lW(QbXmlVersion));
                    return;
               }

               if (FlagHelper.rW(settings.lW("")))
               {
                    settings.YY("_temp_qbxmlversion", new VersionDetector().GetSupportedVersion(request, parameters));
               }

               parameters.EB("qbxmlversion", settings.lW(""));
          }

          /// <summary>
          /// Writes name="value" followed by a space, only when the setting is not flagged. For
          /// example, name "Timeout" with value "30" appends Timeout="30" followed by a space.
          /// </summary>
          public static void AppendAttribute(InfoBuilder builder, ConnectionSettings settings, string name)
          {
               if (!FlagHelper.rW(settings.lW(name)))
               {
                    builder.MP((name + ("=\"" + (settings.lW(name) + "\" "))));
               }

          }

          /// <summary>
          /// These setting names are the lookup keys for ConnectionSettings. Those passed to
          /// AppendAttribute also become the attribute names in the conn string, so renaming one
          /// changes the output.
          /// </summary>
          public static string ApplicationName = "ApplicationName";
          public static string CompanyFile = "CompanyFile";
          public static string ConnectDirectly = "ConnectDirectly";
          public static string CustomFieldMode = "CustomFieldMode";
          public static string DelayAfterClose = "DelayAfterClose";
          public static string DelayAfterOpen = "DelayAfterOpen";
          public static string IncludeLineItems = "IncludeLineItems";
          public static string IncludeLinedTxns = "IncludeLinedTxns";
          public static string QbXmlVersion = "QBXMLVersion";
          public static string SimplifyAggregates = "SimplifyAggregates";
          public static string UseDefaultAddress = "UseDefaultAddress";
          public static string UseRds = "UseRDS";
          public static string WriteToFile = "WriteToFile";
          public static string XmlFormat = "XML";
     }

}

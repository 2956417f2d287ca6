/*
 * Sends an update for the current query to an OData source, either as one request or as a
 * multipart batch, choosing the path from DataSourceTable.G(query). The single path walks the
 * table's columns from GetColumnsOperation2, turns each column that has a value into a numbered
 * property or a navigation link in QueryParams, and runs UpdateEntityCommand. The batch path reads
 * the rows of a temporary table, writes one PATCH part per row into a changeset, and runs
 * ExecuteBatchCommand. It then writes each row's key values and its success or error into
 * LastResultInfo. Records from every run reach base.EntityRecords through AddRecord.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace ODataConnector {
  class UpdateCommand : ODataQueryBuilder, IAction, IConfigurable {
    #region RSB Query Implementation

    /// <summary>
    /// Initialize runs first, then ExecuteUpdate with the same context.
    /// </summary>
    public void ExecuteRequest(ActionContext context) {
      Initialize(context);
      this.ExecuteUpdate(context);
    }
    public void ExecuteUpdate(ActionContext context) {
      ConnectionService service = (ConnectionService)context.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");
      ConnectionInfo query = service.TL("_query");

      // useEtags comes from PayloadUtil.G on useetags with true as the second argument. It decides
      // both whether an etag column is skipped as input and whether the batch parts carry If-Match
      // headers.
      bool useEtags = PayloadUtil.G(connection.WZ("useetags"), true);
      DataSourceTable.ExecutionMode mode = DataSourceTable.G(query);
      bool flag = mode == DataSourceTable.ExecutionMode.Batch;
      if(!flag) { 
        QueryParams.kg("query:table", query.WZ("table"));
        QueryParams.kg("connectionobject", connection.WZ("connectionobject"));
        base.EntityRecords.Clear();
        context.nA(new GetColumnsOperation2(), QueryParams, this);
        for(int i = 0; i < base.EntityRecords.m(); i++) {
          DataRecord column = (DataRecord)base.EntityRecords.o(i);
          // entityname and schemanamespace are taken from the first column record only, and only
          // when both are present.
          flag = (!(i == 0) || PayloadUtil.IB(column.P("entityname")) || PayloadUtil.IB(column.P("schemanamespace")));
          if(!flag) {
            QueryParams.kg("entityname", column.P("entityname"));
            QueryParams.kg("schemanamespace", column.P("schemanamespace"));
          }
          string dataType = column.P("other:datasourcedatatype");
          flag = (!PayloadUtil.IB(dataType));
          if(!flag) {
            dataType = ODataQueryBuilder.ToEdmTypeName(column.P("systemdatatype"));
          }
          string intName = column.P("other:int_columnname");
          bool isCollection = false;
          flag = PayloadUtil.IB(column.P("other:iscollection"));
          if(!flag) {
            isCollection = PayloadUtil.G(column.P("other:iscollection"), false);
          }
          // A collection column's type is wrapped, so a column of type T is sent as
          // '#Collection(T)'.
          flag = !isCollection;
          if(!flag) {
            dataType = "#Collection(" + dataType + ")";
          }
          string columnName = column.P("columnname");

          // Columns with an "MelmeTro." internal name never reach the payload.
          flag = (!PayloadUtil.IB(intName) && intName.StartsWith("MelmeTro."));
          if(flag) {
            //Ignore Rsb columns.
            continue;
          } else {
            // Columns without an internal name use their column name. An 'id' column is skipped
            // when UseIdUrl is on and an 'etag' column when useEtags is on, both compared ignoring
            // case.
            flag = (!PayloadUtil.IB(intName));
            if(!flag) {
              intName = columnName;

              bool isMatch = intName.ToLower().Equals("id");
              flag = (!isMatch || !this.UseIdUrl);
              if(!flag) {//ignore the id column as those type of columns are handled automatically
                continue;
              }
              else {
                isMatch = intName.ToLower().Equals("etag");
                flag = (!isMatch || !useEtags);
                if(!flag) {//ignore the etag column as those type of columns are handled automatically
                  continue;
                }
              }
            }

            // Columns for which this.Engine.TJ returns null are left out, so the payload covers
            // only columns that have a value there.
            flag = (!(this.Engine.TJ(columnName) == null));
            if(!flag) {
              continue;
            }

            bool isNavigation = PayloadUtil.G(column.P("other:isnavigation"), false);
            flag = (isNavigation);
            if(!flag) { //Not a link field, add a property.
              // Every property column passes the same '#'-suffixed keys with its own name, value
              // and type.
              QueryParams.kg("propertyname#", intName);
              QueryParams.kg("propertyvalue#", this.Engine.TJ(column.P("columnname")));
              QueryParams.kg("propertytype#", dataType);
            } else { //Is a navigation field, add to properties and then link.
              DataSourceTable table = new DataSourceTable(this.Engine);

              string value = this.Engine.TJ(columnName);
              ConnectionInfo[] links = new ConnectionInfo[1];
              // Values starting with '<', '[' or '{', or containing '#temp' past the first
              // character, are handled as complex data through DataSourceTable.U and K. Any other
              // value is a single link.
              flag = !(value.ToLower().IndexOf("#temp") > 0 ||
                value.IndexOf('<') == 0 || value.IndexOf('[') == 0 || value.IndexOf('{') == 0);
              if(!flag) {
                //Complex Type
                links = table.U(value, columnName, intName, true, true);
                table.K(value);
              } else {
                //Everything else uses the ID
                flag = !(this.UseIdUrl);
                // Linking by id requires UseIdUrl; without it the update fails with
                // InvalidLinkException.
                if(!flag) {
                  ConnectionInfo link = this.Engine.TW();
                  links[0] = link;
                  // A full http or https URL is used as the link id unchanged. Any other value is
                  // treated as a key and passed to BuildEntityUrl, together with the linked
                  // column's data source type, the OData version and the navigation entity set.
                  flag = value.ToLower().IndexOf("http://") == 0 || value.ToLower().IndexOf("https://") == 0;
                  if(!flag) {
                    this.ResolveLinkedColumns(this.entityLinks, columnName, column.P("other:navigationentityset"), connection);
                    ConnectionInfo linkColumn = this.entityLinks.N(columnName);
                    value = this.BuildEntityUrl(linkColumn.WZ("other:datasourcedatatype"), value, this.GetODataVersion(connection), column.P("other:navigationentityset"));
                  }
                  link.kg("id", value);
                } else {
                  throw new InvalidLinkException("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
                }
              }

              bool navIsCollection = PayloadUtil.G(column.P("naviscollection"), false);
              string contentType = this.GetContentType(connection, this.GetODataVersion(connection));

              string entityset = this.BuildCollectionPayload(column.P("other:navigationentityset"), context, links, intName, navIsCollection, contentType, "  ");

              // The link payload is added only when BuildCollectionPayload returns something that
              // PayloadUtil.IB does not flag.
              flag = PayloadUtil.IB(entityset);
              if(!flag) {
                QueryParams.kg("link#", entityset);
              }
            }
          }
        }

        QueryParams.kg("entityset", query.WZ("table"));
        // The record id is resolved only after all properties and links are in QueryParams.
        QueryParams.kg("id", this.ResolveRecordId(false, QueryParams));
        this.DetectODataVersion(QueryParams);
        base.EntityRecords.Clear();
        context.nA(new UpdateEntityCommand(), QueryParams, this);
        // When UseIdUrl is on and the update returned a record whose id is blank, the input id is
        // written back as the output id.
        flag = (this.UseIdUrl && base.EntityRecords.m() > 0);
        if(flag) {
          DataRecord result = (DataRecord)(base.EntityRecords.o(0));
          flag = !PayloadUtil.IB(result.P("id"));
          if(!flag) {
            this.Engine.ML("id", this.Engine.TJ("id"));
          }
        }
        this.ProcessAllRecords();
      }
      else { // Perform the update in bulk using a batch update request
        #region Batch Update

        // Two GUIDs give separate batch and changeset boundaries. The changeset header names its
        // boundary, and every part and both closing markers below reuse the same strings.
        Guid guid = Guid.NewGuid();
        string batchId = guid.ToString();
        DescriptionBuilder body = new DescriptionBuilder();
        guid = Guid.NewGuid();
        string changesetId = guid.ToString();
        body.gL("--batch_" + batchId + "\r\n");

        body.gL("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");

        string tempTable = query.WZ("TempSelectTable");
        string tableName = query.WZ("Table");
        // The batch path requires TempSelectTable, the temporary table whose rows are sent.
        flag = !tempTable.Equals("");
        if(!flag) {
          throw LocalizedMessages.CreateException("Update", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
        }

        //Get the table URL for the requested table.
        QueryParams.kg("tablename", tableName); //Original Table Name
        QueryParams.kg("connectionobject", ConnectionSettingsMapper.GetConnectionObject(context));

        base.EntityRecords.Clear();
        context.nA(new GetTablesOperation(), QueryParams, this);
        flag = !(base.EntityRecords.m() == 0);
        if(!flag) {
          throw LocalizedMessages.CreateException("Update", "Unable to find a table that matches {0}.", new object[] { context.TJ("tablename") });
        }
        tableName = ((DataRecord)base.EntityRecords.o(0)).P("tablename");
        string tableHref = ((DataRecord)base.EntityRecords.o(0)).P("tablehref");
        // The host is the part of tableHref after '://', cut at the next '/'; every PATCH part
        // uses it in its Host header.
        string host = StringUtil.o(tableHref, tableHref.IndexOf(@"://") + 3);
        flag = host.IndexOf(@"/") > -1;
        if(flag) {
          host = StringUtil.H(host, 0, host.IndexOf(@"/"));
        }
        string schemaNamespace = "";
        string entityName = "";
        NameList columnMap = new NameList();
        NameList keyColumns = new NameList();

        schemaNamespace = ((DataRecord)base.EntityRecords.o(0)).P("schemanamespace");
        entityName = ((DataRecord)base.EntityRecords.o(0)).P("entityname");
        double version = this.GetODataVersion(connection);
        string contentType = this.GetContentType(connection, version);
        EntityLinkCache linkCache = new EntityLinkCache();

        // LoadEntityMetadata fills columnMap, keyColumns and linkCache, which BuildEntityKey and
        // BuildEntryPayload then use for each row.
        this.LoadEntityMetadata(tableName, context, columnMap, keyColumns, linkCache);

        DataSourceTable dataTable = new DataSourceTable(this.Engine);
        ConnectionInfo[] rows = dataTable.d(tempTable);
        ObjectList keyValues = new ObjectList();
        //Sets up a command for each row.

        flag = (rows.Length > 0);
        if(flag) {
          string[] columnNames = rows[0].gn("*");

          for (int i = 0; i < rows.Length; i++) {
            ConnectionInfo row = rows[i];
            string etag = row.WZ("etag");
            string entityKey = this.BuildEntityKey(columnMap, row, tableHref, version);

            body.gL("--changeset_" + changesetId + "\r\n");
            body.gL("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
            // Content-ID counts from 1, so the first row's part has Content-ID 1.
            body.gL("PATCH " + entityKey + " HTTP/1.1\r\nHost: " + host + "\r\n" + "Accept-Encoding: gzip, deflate\r\n" + "Content-Type: " + contentType + "\r\n" + "Content-ID: " + (i+1) + "\r\n");
            flag = contentType.Equals("application/atom+xml");
            if(!flag) {
              body.gL("accept: application/json\r\n");
            } else {
              body.gL("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
            }
            // With ETags on, a row's etag becomes the If-Match value, and a blank etag becomes
            // '*'.
            flag = !useEtags;
            if(!flag) {
              body.gL((!PayloadUtil.IB(etag)) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
            }

            body.gL("\r\n");

            // keyValues gets one entry per row, in row order: the entity key under 'Id' when
            // UseIdUrl is on, otherwise each key column with the row's value. Results are later
            // matched to rows by this position.
            flag = !this.UseIdUrl;
            if(!flag) { //Look for the Id or Key Column
              NameList rowKeys = new NameList();
              rowKeys.Y("Id", entityKey);
              keyValues.Add(rowKeys);
            }
            else {
              NameList rowKeys = new NameList();
              for(KeyEnumerator keys = keyColumns.i(); keys.WJ();) { //Loop through the potential keys
                string key = (string)keys.Wy();
                string keyColumn = (string)keyColumns.r(key);
                rowKeys.Y(keyColumn, row.WZ(keyColumn));
              }
              keyValues.Add(rowKeys);
            }

            string payload = this.BuildEntryPayload(rows[i], contentType, version, linkCache, columnMap, keyColumns, columnNames, "");
            // XML payloads get an XML declaration in front; blank payloads and non-XML content
            // types are sent unchanged.
            flag = (PayloadUtil.IB(payload) || !contentType.Contains("xml"));
            if(!flag) {
              payload = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + payload;
            }
            body.gL(payload + "\r\n\r\n");
          }
        }
        body.gL("--changeset_" + changesetId + "--\r\n\r\n");
        body.gL("--batch_" + batchId + "--\r\n");
        QueryParams.kg("batchid", batchId);
        QueryParams.kg("postdata", body.ToString());
        QueryParams.kg("continueonerror", connection.WZ("continueonerror"));
        this.DetectODataVersion(QueryParams);
        base.EntityRecords.Clear();
        context.nA(new ExecuteBatchCommand(), QueryParams, this);

        //Create the results temp table.
        dataTable.t("LastResultInfo");

        ColumnDefinition[] resultColumns = null;
        // With UseIdUrl on, the result columns are a single Id column (VARCHAR 2000); otherwise
        // there is one VARCHAR 255 column per key column.
        flag = !this.UseIdUrl;
        if (!flag) {
          resultColumns = new ColumnDefinition[1] {
            new ColumnDefinition("Id", "VARCHAR", 2000)
          };
        }
        else {
          resultColumns = new ColumnDefinition[keyColumns.P()];
          int index = 0;
          for (KeyEnumerator keys = keyColumns.i(); keys.WJ();) {
            string key = (string)keys.Wy();
            resultColumns[index++] = (new ColumnDefinition((string)keyColumns.r(key), "VARCHAR", 255));
          }
        }
        ColumnDefinition[] columns = dataTable.N(resultColumns);

        //Create a reference for the custom column names.
        string[] keyColumnNames = new string[columns.Length];

        //Loop through the results to find out what to output
        int successIndex = -1, errorIndex = -1;
        // keyColumnNames maps each output column position to the rowKeys entry that fills it.
        // Status columns get '', so they are not filled from keys, and only the Success and
        // ErrorMessage positions are remembered for filling below.
        int columnIndex = 0;
        for (; columnIndex < columns.Length; columnIndex++)
        {
          flag = (columns[columnIndex].X().Equals("Success"));
          if(flag) {
            //The value of the Success column
            keyColumnNames[columnIndex] = "";
            successIndex = columnIndex;
          }
          else {
            flag = (columns[columnIndex].X().Equals("ErrorStatusCode"));
            if(flag) { //The status code for the update command
              keyColumnNames[columnIndex] = "";
            }
            else {
              flag = (columns[columnIndex].X().Equals("ErrorMessage"));
              if(flag) { //The error message for the update command
                keyColumnNames[columnIndex] = "";
                errorIndex = columnIndex;
              }
              else {
                flag = (columns[columnIndex].X().Equals("ErrorDescription")); //One column or the other will have an error message.
                if(flag) { //The error description for the update command
                  keyColumnNames[columnIndex] = "";
                }
                else {
                  flag = (this.UseIdUrl && columns[columnIndex].X().Equals("Id"));
                  if(flag) {
                    keyColumnNames[columnIndex] = "Id";
                  }
                  else {
                    flag = (keyColumns.ContainsValue(columns[columnIndex].X()));
                    if(flag) {
                      for(KeyEnumerator keys = keyColumns.i(); keys.WJ();) {//Loop through the potential keys
                        string key = (string)keys.Wy();
                        string keyColumn = (string)keyColumns.r(key);
                        flag = (keyColumn.Equals(columns[columnIndex].X()));
                        if(flag) {
                          keyColumnNames[columnIndex] = keyColumn;
                          break;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }

        //Loop through and pull the results of the batch update out.
        int count = (base.EntityRecords.m() > keyValues.m()) ? keyValues.m() : base.EntityRecords.m(); //Count of the batch returned records can be less than the original requested amount depending on the provider.
        int j = 0;
        // Results pair with rows by position. If 5 rows were sent and 3 results came back, only
        // the first 3 rows get a LastResultInfo entry.
        for (; j < count; j++) {
          NameList rowKeys = (NameList)keyValues.o(j); //Column + Value pairs.  Used to map to the custom column output.
          DataRecord result = (DataRecord)base.EntityRecords.B(j);
          string[] values = new string[columns.Length];
          columnIndex = 0;
          for (; columnIndex < keyColumnNames.Length; columnIndex++) {
            flag = PayloadUtil.IB(keyColumnNames[columnIndex]); //Look for Id/Key columns from the command and set the value
            if(!flag) {
              values[columnIndex] = (string)rowKeys.r(keyColumnNames[columnIndex]);
            }
          }
          string errorMessage = result.P("error_message");
          flag = (successIndex > -1);
          if(flag) {
            // Success is 'True' exactly when the result's error_message passes PayloadUtil.IB.
            // ErrorMessage receives the same text, while ErrorStatusCode and ErrorDescription are
            // never filled.
            values[successIndex] = PayloadUtil.IB(errorMessage) ? "True" : "False";
          }

          flag = (errorIndex > -1);
          if(flag) {
            values[errorIndex] = errorMessage;
          }
          
          dataTable.o("LastResultInfo", columns, values);
        }

        dataTable.t(tempTable);
        #endregion
      }
    }
    /// <summary>
    /// Returns the same fixed rsb:info text as the search command, built line by line through
    /// DescriptionBuilder.
    /// </summary>
    public string GetDescription() {
      DescriptionBuilder info = new DescriptionBuilder();
      info.gL("<rsb:info                     " +
            "desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      info.gL("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.gL("<output name='id'             desc='Id of the returned entity.' />");
      info.gL("<output name='*'              desc='Entities may be returned with many values.' />");
      info.gL("</rsb:info>");
      string result = info.ToString();

      return result;
    }
    /// <summary>
    /// Appends the record from the wrapped item to base.EntityRecords, which is cleared before each
    /// context.nA call here and read afterwards.
    /// </summary>
    public void AddRecord(ConnectionInfo item) {
      DataRecord record = ((EntityWrapper)(object)item).t();
      base.EntityRecords.Add(record);
    }
    #endregion

    /// <summary>
    /// Link column metadata keyed by column name. ResolveLinkedColumns fills it, and the data
    /// source type is read from it when an entity URL is built for a link.
    /// </summary>
    internal EntityMap<string, ConnectionInfo> entityLinks = new EntityMap<string, ConnectionInfo>();
  }
}

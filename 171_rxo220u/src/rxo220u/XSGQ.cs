/*
 * Runs update and upload statements against a remote list, document, user-group and view service,
 * and parses JSON REST responses into row entries. Each statement's execute configures a client
 * from the context properties and may switch it to the platform HTTP client. It then checks the
 * required properties, fills in the request fields, sends the request and writes output values and
 * rows through the context. Statements that implement a listener interface register with their
 * client, which calls resultComplete for each result item; that callback shares fields with
 * execute, such as a mode value or phase flags. RestConnection builds request settings from the
 * same properties and sends GET or POST requests. It feeds each received chunk to a
 * RestJsonParser, whose nested Handler turns reader events into state transitions and hands each
 * finished RestEntry to a RowHandler.
 */
using System;
using System.IO;

namespace rxo220u{
  /// <summary>
  /// Updates list items in one of two modes: bulk, when an itemcount property is given, or a single
  /// item identified by itemid with parallel name/value columns. The itemCount field set here is
  /// read later by resultComplete to decide which output values to write.
  /// </summary>
  internal class UpdateListItemsStatement : Statement, ResultListener{
    public void execute(StatementContext context){
      ListItemsClient client = new ListItemsClient(this);
      // The client is configured from the context before the platform HTTP option is applied, so
      // that option is added on top of the configured settings.
      StatementHelper.configure(context, client);
      bool flag = Util.usePlatformHttpClient();
      if(flag){
        // When the platform HTTP client is in use, the context setting is cleared and the client
        // is told through a request parameter instead.
        Util.setPlatformHttpClient(context, null);
        client.AddParam("UsePlatformHTTPClient=true");
      }
      // Both list and itemid are checked before any request is built, and outside the try blocks,
      // so a missing property is not passed through showError or handleError.
      StatementHelper.checkProperty("list", context);
      StatementHelper.checkProperty("itemid", context);
      try{
        // A RequestException here is shown and handed to handleError, while a ClientException is
        // shown and rethrown, which ends execute.
        client.HeaderInit(context.getProperty("list"));
        flag = Util.isEmpty(context.getProperty("continueonerror"));
        if(! flag){
          // ContinueOnError is sent only when the property is non-empty; its text is passed
          // through unchanged.
          client.AddParam("ContinueOnError=" +
            context.getProperty("continueonerror"));
        }
      }catch(RequestException requestError){
        StatementHelper.showError(context, client, requestError);
        StatementHelper.handleError(context, requestError);
      }catch(ClientException clientError){
        StatementHelper.showError(context, client, clientError);
        throw;
      }
      // getColumn gives the number of entries in each column, and the two counts must match. For
      // example, three names and two values raise the error below before any item is marshalled.
      int nameCount = context.getColumn("name");
      int valueCount = context.getColumn("value");
      flag = (nameCount == valueCount);
      if(! flag){
        throw Errors.create("SharePoint Exception",
          "Your parameter names and values must contain the same number of entries.", new object[0]);
      }
      try{
        flag = Util.isEmpty(context.getProperty("itemcount"));
        if(! flag){
          // The -1 passed to toInt is also the field's initial value, which resultComplete treats
          // as single-item mode. A count that parses to -1 or 0 runs the loop zero times.
          itemCount = Util.toInt(context.getProperty("itemcount"), (-1));
          for(int row = 0; row < itemCount; row++){
            client.SetRowPosition();
            // Each row declares as many elements as there are entries in the fieldname column.
            client.MarshalStart(row, context.getColumn("fieldname"));
            for(int field = 0; field < client.GetItemCount(row); field++){
              client.MarshalElementStart(row, field);
              // The field name is read by field index, but the value further down is read by row
              // index from the column named after that field, so column name and row position
              // together select one cell.
              string fieldName = context.GetItem("fieldname", field);
              client.MarshalTag(row, fieldName);
              // If a property named attr_ plus the field name exists, the value is read from that
              // column instead. For example, field Title with an attr_Title property reads column
              // attr_Title at this row.
              flag = context.getProperties().find("attr_"+fieldName).Length > 0;
              if(flag){
                fieldName = "attr_"+fieldName;
              }
              string value = context.GetItem(fieldName, row);
              // Non-empty values are decoded, and empty or null values become an empty string.
              value = ! Util.isEmpty(value) ? Util.decode(value) : "";
              // The format comes from the format column at the same field index and defaults to
              // String. It is lowercased, so DateTime and datetime are treated the same.
              string format = Util.coalesce(context.GetItem("format", field), "String");
              flag = Util.isEmpty(format);
              if(! flag){
                format = format.ToLower();
                flag = format.Equals("datetime") && ! Util.isEmpty(value);
                if(flag){
                  // Only non-empty values are reformatted as dates, so an empty datetime cell is
                  // sent as an empty string.
                  value = StatementHelper.formatDateTime(value);
                }else{
                  flag = format.Equals("boolean");
                  if(flag){
                    // Boolean cells become 1 or 0. For example, true becomes 1, and text that does
                    // not parse falls back to false and becomes 0. Any other format sends the
                    // value unchanged.
                    value = Util.toBoolean(value, false) ? "1" : "0";
                  }
                }
              }
              client.AddItemText(row, value);
            }
          }
        }else{
          // Single-item path: element 0 of the last row is the ID tag holding itemid, and elements
          // 1 to valueCount are the name/value pairs.
          client.SetRowPosition();
          int lastRow = client.GetRowCount() - 1;
          // valueCount+1 makes room for the ID element. With two pairs, three elements at indices
          // 0, 1 and 2 are declared.
          client.MarshalStart(lastRow, valueCount+1);
          client.MarshalElementStart(lastRow, 0);
          client.MarshalTag(lastRow, "ID");
          client.AddItemText(lastRow, context.getProperty("itemid"));
          for(int index = 0; index < valueCount; index++){
            // formatValue applies the per-entry format here, where the bulk path uses its own
            // inline handling of datetime and boolean.
            string value = StatementHelper.formatValue(
              context.GetItem("value", index),
              Util.coalesce(context.GetItem("format", index), "String"));
            client.MarshalElementStart(lastRow, index+1);
            client.MarshalTag(lastRow, context.GetItem("name", index));
            client.AddItemText(lastRow, value);
          }
        }
        ((ClientListenerHost)client).addListener(this);
        client.MarshalEnd();
      }catch(RequestException requestError){
        StatementHelper.showError(context, client, requestError);
        // In bulk mode, error code 909 is shown but not passed to handleError, so execute goes on
        // to outputData. Every other request error, and every error in single mode, goes to
        // handleError.
        flag = ! Util.isEmpty(context.getProperty("itemcount")) &&
          requestError.getErrorCode() == 909;
        if(! flag){
          StatementHelper.handleError(context, requestError);
        }
      }catch(ClientException clientError){
        StatementHelper.showError(context, client, clientError);
        throw;
      }
      StatementHelper.outputData(context, client);
    }

    public String getResponseType(){
      string responseType = "";
      return responseType;
    }

    /// <summary>
    /// Called once per result item. Every item gets an id output from ows_id and ends with its own
    /// finished row.
    /// </summary>
    public void resultComplete(StatementContext context){
      ResultItem item = context.getResultItem();
      context.setOutputValue("id",
        context.getResultItem().getValue("ows_id"));
      // In bulk mode, success depends on whether the item has an errortext value; in single mode,
      // the title is reported along with one affected row.
      bool flag = (itemCount > -1);
      if(flag){
        flag = Util.isEmpty(item.getValue("errortext"));
        if(flag){
          context.setOutputValue("Success", "true");
        }else{
          context.setOutputValue("Success", "false");
          context.setOutputValue("ErrorMessage",
            item.getValue("errortext"));
        }
      }
      else{
        context.setOutputValue("title",
          item.getValue("ows_title"));
        context.setOutputValue("@affectedrows", "1");
        context.setOutputValue("result", "true");
      }
      context.finishRow();
    }

    /// <summary>
    /// Stays -1 unless execute parses a non-empty itemcount property, and that value selects bulk
    /// output in resultComplete.
    /// </summary>
    private int itemCount = (-1);
  }

  /// <summary>
  /// Applies each non-empty list property with its own UpdateList call, in a fixed order, and
  /// writes output data after each call. The title update is the last, and the outputData call
  /// after it runs in every case. So even with no property set, one outputData call happens.
  /// </summary>
  internal class UpdateListStatement : Statement{
    public void execute(StatementContext context){
      ListsClient client = new ListsClient(this);
      StatementHelper.configure(context, client);
      bool flag = Util.usePlatformHttpClient();
      if(flag){
        Util.setPlatformHttpClient(context, null);
        client.setHostOption("UsePlatformHTTPClient=true");
      }
      // The list name is not checked here, so a missing list property is passed on to each
      // UpdateList call as it is.
      string listName = context.getProperty("list");
      try{
        flag = Util.isEmpty(context.getProperty("allowmultiresponses"));
        if(! flag){
          client.UpdateList(listName, "AllowMultiResponses",
            context.getProperty("allowmultiresponses"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("description"));
        if(! flag){
          client.UpdateList(listName, "Description",
            context.getProperty("description"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("direction"));
        if(! flag){
          client.UpdateList(listName, "Direction",
            context.getProperty("direction"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("enableassignedtoemail"));
        if(! flag){
          client.UpdateList(listName, "EnableAssignedToEmail",
            context.getProperty("enableassignedtoemail"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("enableattachments"));
        if(! flag){
          client.UpdateList(listName, "EnableAttachments",
            context.getProperty("enableattachments"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("enablemoderation"));
        if(! flag){
          client.UpdateList(listName, "EnableModeration",
            context.getProperty("enablemoderation"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("enableversioning"));
        if(! flag){
          client.UpdateList(listName, "EnableVersioning",
            context.getProperty("enableversioning"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("hidden"));
        if(! flag){
          client.UpdateList(listName, "Hidden",
            context.getProperty("hidden"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("multipledatalist"));
        if(! flag){
          client.UpdateList(listName, "MultipleDataList",
            context.getProperty("multipledatalist"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("ordered"));
        if(! flag){
          client.UpdateList(listName, "Ordered",
            context.getProperty("ordered"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("showuser"));
        if(! flag){
          client.UpdateList(listName, "ShowUser",
            context.getProperty("showuser"));
          StatementHelper.outputData(context, client);
        }
        flag = Util.isEmpty(context.getProperty("title"));
        if(! flag){
          client.UpdateList(listName, "Title",
            context.getProperty("title"));
        }
        StatementHelper.outputData(context, client);
      }catch(Exception error){
        StatementHelper.showError(context, client, error);
        StatementHelper.handleError(context, error);
      }
      // This row is written after the try, so it is also written when handleError returns without
      // throwing.
      context.setOutputValue("result", "success");
      context.finishRow();
    }

    public String getResponseType(){
      string responseType = "";
      return responseType;
    }
  }

  /// <summary>
  /// Updates one column of a list in three phases driven by the findingList and findingColumn
  /// flags. GetLists confirms the list exists, GetListFields confirms the column exists, and
  /// UpdateListFields applies the changes. resultComplete reads the flags to interpret each result
  /// item, so the flags must be switched between the calls in the order shown.
  /// </summary>
  internal class UpdateColumnStatement : Statement, ResultListener{
    /// <summary>
    /// Kept so the phase logic shares the statement's context with the callback.
    /// </summary>
    private StatementContext context;

    public void execute(StatementContext context){
      this.context = context;
      client = new ListsClient(this);
      StatementHelper.configure(context, client);
      ((ClientListenerHost)client).addListener(this);
      this.listName = context.getProperty("list");
      this.columnName = context.getProperty("ColumnName");
      // While findingList is true, each returned list passes through resultComplete, which sets
      // listFound when a title equals the list name, ignoring case.
      client.GetLists();
      bool flag = listFound;
      if(! flag){
        throw Errors.create("500", "The list {0} was not found.",
          new string[]{this.listName});
      }
      // The phase is switched before GetListFields so its items are matched against the column
      // name instead of the list name.
      findingList = false;
      findingColumn = true;
      client.GetListFields(this.listName);
      // matched is set when an item's colname, or its displayname when colname is empty, matches
      // ColumnName.
      flag = matched;
      if(! flag){
        throw Errors.create("500", "The {0} column is not found.",
          new string[]{this.columnName});
      }
      // From here on, resultComplete treats items as update results and overwrites matched with
      // the failure test.
      findingColumn = false;
      flag = Util.isEmpty(context.getProperty("DisplayName"));
      if(! flag){
        // Every setter below targets field entry 0, the single column being updated. Each one runs
        // only when its property is non-empty.
        client.SetDisplayName(0, context.getProperty("DisplayName"));
      }
      flag = Util.isEmpty(context.getProperty("DefaultValue"));
      if(! flag){
        client.SetDefaultValue(0, context.getProperty("DefaultValue"));
      }
      flag = Util.isEmpty(context.getProperty("ColumnType"));
      if(! flag){
        client.SetColumnType(0,
          StatementHelper.parseColumnType(context.getProperty("ColumnType")));
      }
      flag = Util.isEmpty(context.getProperty("MaxLength"));
      if(! flag){
        // A MaxLength that does not parse falls back to 2000.
        int maxLength = Util.toInt(
          context.getProperty("MaxLength"), 2000);
        client.SetMaxLength(0, maxLength);
      }
      flag = Util.isEmpty(context.getProperty("PrimaryKey"));
      if(! flag){
        bool primaryKey = Util.toBoolean(
          context.getProperty("PrimaryKey"), false);
        client.SetPrimaryKey(0, primaryKey);
      }
      flag = Util.isEmpty(context.getProperty("ReadOnly"));
      if(! flag){
        bool readOnly = Util.toBoolean(
          context.getProperty("ReadOnly"), false);
        client.SetReadOnly(0, readOnly);
      }
      flag = Util.isEmpty(context.getProperty("Required"));
      if(! flag){
        bool required = Util.toBoolean(
          context.getProperty("Required"), false);
        client.SetRequired(0, required);
      }
      client.SetAction(0, 2);
      // The result path points at the UpdateFields results, so the items resultComplete sees in
      // the update phase come from there.
      client.SetResultPath("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields");
      try{
        client.UpdateListFields(this.listName);
      }catch(RequestException requestError){
        StatementHelper.showError(context, client, requestError);
        StatementHelper.handleError(context, requestError);
      }catch(ClientException clientError){
        StatementHelper.showError(context, client, clientError);
        throw;
      }
      // If resultComplete pushed no row during the update, a Success row is written so the
      // statement still outputs one row.
      if(! resultPushed){
        context.setOutputValue("Result", "Success");
        context.finishRow();
      }
    }

    public String getResponseType(){
      string responseType = null;
      return responseType;
    }

    /// <summary>
    /// The first match in each search phase sticks: once listFound or matched is true, later items
    /// are ignored.
    /// </summary>
    public void resultComplete(StatementContext context){
      ResultItem item = context.getResultItem();
      bool flag = findingList;
      if(flag){
        flag = listFound || ! Util.equalsIgnoreCase(this.listName,
          item.getValue("title"));
        if(! flag){
          listFound = true;
        }
      }else{
        flag = findingColumn;
        if(flag){
          flag = matched ||
            ! Util.matches(
              Util.coalesce(
                item.getValue("colname"), item.getValue("displayname")),
                this.columnName, true);
          if(! flag){
            matched = true;
          }
        }else{
          // In the update phase, an errortext that matches failed turns the row into Failed;
          // otherwise it is Success.
          matched = Util.matches(
            item.getValue("method.errortext"), "failed", true);
          item.remove("*");
          // The item's children are replaced with an empty list before the row is finished.
          item.setChildren(new ResultItemList());
          flag = matched;
          if(flag){
            context.setOutputValue("Result", "Failed");
          }else{
            context.setOutputValue("Result", "Success");
          }
          context.finishRow();
          // Stops execute from writing a second Success row.
          resultPushed = true;
        }
      }
    }

    internal ListsClient client = null;
    private bool matched = false;
    private bool listFound = false;
    private string columnName = "";
    private string listName = "";
    /// <summary>
    /// The flags start in the list-search phase; execute changes them as each request is sent.
    /// </summary>
    private bool findingList = true;
    private bool findingColumn = false;
    private bool resultPushed = false;
  }

  /// <summary>
  /// Builds a single group entry at index 0, sets each non-empty property on it and sends
  /// UpdateGroups. It then writes one row from the values read back from the client, followed by
  /// outputData.
  /// </summary>
  internal class UpdateGroupStatement : Statement{
    public void execute(StatementContext context){
      client = new UserGroupClient();
      StatementHelper.configure(context, client);
      bool flag = Util.usePlatformHttpClient();
      if(flag){
        Util.setPlatformHttpClient(context, null);
        client.setHostOption("UsePlatformHTTPClient=true");
      }
      try{
        client.AddGroup();
        flag = Util.isEmpty(context.getProperty("name"));
        if(! flag){
          client.SetGroupName(0,
            context.getProperty("name"));
        }
        flag = Util.isEmpty(context.getProperty("description"));
        if(! flag){
          client.SetGroupDescription(0,
            context.getProperty("description"));
        }
        flag = Util.isEmpty(context.getProperty("permissions"));
        if(! flag){
          // The permissions text is converted with toNumber and cast to long before being set.
          client.SetGroupPermissions(0,
            (long)Util.toNumber(context.getProperty("permissions")));
        }
        flag = Util.isEmpty(context.getProperty("newname"));
        if(! flag){
          // newname is set separately from name, so the group is addressed by name while the new
          // name is sent alongside.
          client.SetGroupNewName(0, context.getProperty("newname"));
        }
        client.UpdateGroups();
      }catch(RequestException requestError){
        StatementHelper.showError(context, client, requestError);
        StatementHelper.handleError(context, requestError);
      }catch(ClientException clientError){
        StatementHelper.showError(context, client, clientError);
        throw;
      }
      // Written after the try, so a request error that handleError does not rethrow still produces
      // this row from whatever the client holds.
      context.setOutputValue("@affectedrows", "1");
      context.setOutputValue("name", client.GetGroupName(0));
      context.setOutputValue("description", client.GetGroupDescription(0));
      // Concatenation with an empty string turns the long permissions value into text.
      context.setOutputValue("permissions",
        "" + client.GetGroupPermissions(0));
      context.finishRow();
      StatementHelper.outputData(context, client);
    }

    public String getResponseType(){
      string responseType = "";
      return responseType;
    }

    private UserGroupClient client;
  }

  /// <summary>
  /// Updates one user entry at index 0 from the non-empty name, loginname, email and notes
  /// properties. When the request error message matches SoapServerException, the succeeded flag
  /// suppresses the output row, but outputData still runs.
  /// </summary>
  internal class UpdateUserStatement : Statement, UserGroupListener{
    public void execute(StatementContext context){
      this.context = context;
      client = new UserGroupClient(this);
      StatementHelper.configure(context, client);
      bool flag = Util.usePlatformHttpClient();
      if(flag){
        Util.setPlatformHttpClient(context, null);
        client.setHostOption("UsePlatformHTTPClient=true");
      }
      try{
        client.AddUser();
        flag = Util.isEmpty(context.getProperty("name"));
        if(! flag){
          client.SetUserName(0,
            context.getProperty("name"));
        }
        flag = Util.isEmpty(context.getProperty("loginname"));
        if(! flag){
          client.SetUserLoginName(0,
            context.getProperty("loginname"));
        }
        flag = Util.isEmpty(context.getProperty("email"));
        if(! flag){
          client.SetUserEmail(0,
            context.getProperty("email"));
        }
        flag = Util.isEmpty(context.getProperty("notes"));
        if(! flag){
          client.SetUserNotes(0,
            context.getProperty("notes"));
        }
        client.UpdateUsers();
      }catch(RequestException requestError){
        StatementHelper.showError(context, client, requestError);
        // This test runs before handleError, so the flag is already set if handleError returns
        // instead of throwing.
        flag = Util.matches(
          Util.getMessage(requestError),
          "SoapServerException", true);
        if(flag){
          succeeded = false;
        }
        StatementHelper.handleError(context, requestError);
      }catch(ClientException clientError){
        StatementHelper.showError(context, client, clientError);
        throw;
      }
      flag = ! succeeded;
      if(! flag){
        context.setOutputValue("@affectedrows", "1");
        context.setOutputValue("name", client.GetUserName(0));
        context.setOutputValue("loginname", client.GetUserLoginName(0));
        // Null email and notes are written as empty strings. groupname comes from the context
        // property, not from the client.
        context.setOutputValue("email", client.GetUserEmail(0) != null ?
          client.GetUserEmail(0) : "");
        context.setOutputValue("notes", client.GetUserNotes(0) != null ?
          client.GetUserNotes(0) : "");
        context.setOutputValue("groupname", context.getProperty("groupname") != null ?
          context.getProperty("groupname") : "");
        context.finishRow();
      }
      StatementHelper.outputData(context, client);
    }

    public String getResponseType(){
      string responseType = "";
      return responseType;
    }

    /// <summary>
    /// These UserGroupListener callbacks have empty bodies, so the output depends only on the
    /// values read back from the client in execute.
    /// </summary>
    public void UpdateGroup(int index, string name){
    }

    public void UpdateList(string listName, string title,
        string description, string baseType, string url){
    }

    public void UpdateUser(string loginName, bool isAdmin, string name, string email,
        long permissions, string notes){
    }

    public void UpdateUser(string loginName, string id, bool isAdmin, bool isDomainGroup,
        string name, string email, string notes, string sid){
    }

    /// <summary>
    /// Starts true and is cleared only on a SoapServerException match.
    /// </summary>
    private bool succeeded = true;
    private UserGroupClient client;
    private StatementContext context;
  }

  /// <summary>
  /// Updates a view. viewid and type must be present, and the other properties are passed as they
  /// come. After UpdateView, the values the client holds are echoed as output.
  /// </summary>
  internal class UpdateViewStatement : Statement, ViewListener{
    public void execute(StatementContext context){
      this.context = context;
      ViewsClient client = new ViewsClient(this);
      StatementHelper.configure(context, client);
      bool flag = Util.usePlatformHttpClient();
      if(flag){
        Util.setPlatformHttpClient(context, null);
        client.setHostOption("UsePlatformHTTPClient=true");
      }
      StatementHelper.checkProperty("viewid", context);
      StatementHelper.checkProperty("type", context);
      client.SetList(context.getProperty("list"));
      client.SetName(context.getProperty("name"));
      client.SetViewId(context.getProperty("viewid"));
      client.SetFields(context.getProperty("fields"));
      // isdefault falls back to false when it is missing or does not parse.
      client.SetDefault(Util.toBoolean(context.getProperty("isdefault"), false));
      client.SetQuery(context.getProperty("query"));
      client.SetViewType(context.getProperty("type"));
      try{
        client.UpdateView();
        StatementHelper.outputData(context, client);
        context.setOutputValue("result", "true");
        context.setOutputValue("viewid", client.GetViewId());
        context.setOutputValue("name", client.GetName());
        context.setOutputValue("list", client.GetList());
        context.setOutputValue("fields", client.GetFields());
        // Concatenating a C# bool gives True or False, with a capital first letter.
        context.setOutputValue("isdefault", "" + client.IsDefault());
        context.setOutputValue("query", client.GetQuery());
        context.setOutputValue("type", client.GetViewType());
        // Any exception from the update or the echo is shown and handed to handleError, so the
        // diagnostic is added only on success.
        context.addDiagnostic("Successfully updated the view.", null);
      }catch(Exception error){
        StatementHelper.showError(context, client, error);
        StatementHelper.handleError(context, error);
      }
    }

    public String getResponseType(){
      string responseType = "";
      return responseType;
    }

    public void addViewField(int index, string fieldName){
    }

    public void UpdateView(string viewName, string title,
        string url, string type, bool isDefault){
    }

    private StatementContext context;
  }

  /// <summary>
  /// Uploads a document to a library and can optionally look up the new item's ID. Content is taken
  /// from a DataStream sub-object first, then from the filecontent text, then from the file path.
  /// </summary>
  internal class UploadDocumentStatement : Statement, DocumentListener{
    public void execute(StatementContext context){
      this.context = context;
      DocumentsClient client = new DocumentsClient(this);
      StatementHelper.configure(context, client);
      bool flag = Util.usePlatformHttpClient();
      if(flag){
        Util.setPlatformHttpClient(context, null);
        client.setHostOption("UsePlatformHTTPClient=true");
      }
      StatementHelper.checkProperty("library", context);
      string file = context.getProperty("file");
      string content = context.getProperty("filecontent");
      // The sub-object counts only if it is a DataStream; any other type falls through to
      // filecontent or file.
      object uploadStream = context.getResultSubObject("FileUploadStream");
      // The URL is built from siteurl, library and name. The name becomes the item name when it is
      // present.
      SharePointUrl url = StatementHelper.parseUrl(
        context.getProperty("siteurl"),
        context.getProperty("library"),
        context.getProperty("name"));
      // With no name, the item name is derived from the file property through the file service. An
      // IOException is wrapped in DriverException outside the try, so it is not shown through
      // showError.
      flag = Util.isEmpty(url.ItemName);
      if(flag){
        FileService fileService =
          (FileService)context.getService("file.service");
        try{
          url.ItemName = fileService.getFileName(file);
        }catch(IOException ioError){
          throw new DriverException(ioError);
        }
      }
      try{
        client.SetSiteURL(url.SiteUrl);
        client.SetListID(url.ListId);
        flag = (uploadStream is DataStream);
        if(flag){
          client.AddFileContent((DataStream)uploadStream);
        }else{
          flag = Util.isEmpty(content);
          if(! flag){
            // filecontent is turned into bytes and wrapped as a stream, so text content overrides
            // the file path.
            DataStream contentStream = new ByteArrayStream(Util.getBytes(content));
            client.AddFileContent(contentStream);
          }else{
            client.SetFile(file);
          }
        }
        client.EnableUploadStream(true);
        // The result path selects the returned row fields, so client.Items holds the uploaded
        // item's values after UploadFile.
        client.SetResultPath("soap:Envelope/soap:Body/GetListItemsResponse/*/listitems/rs:data/z:row/*/");
        client.UploadFile(url.ItemName);
        StatementHelper.outputData(context, client);
        context.setOutputValue("result", "true");
        // The extra output and lookup run only when ReturnID equals true, ignoring case.
        flag = Util.isEmpty(context.getProperty("ReturnID")) ||
          ! Util.equalsIgnoreCase(context.getProperty("ReturnID"), "true");
        if(! flag){
          flag = client.Items.size() > 0;
          if(flag){
            ResultItem item = client.Items.elementAt(0);
            string[] names = item.getNames();
            // Every value of the first returned item is copied to the output, and document_name is
            // also written a second time as FileRef.
            for(int index = 0; index < names.Length; index++){
              string name = names[index];
              flag = Util.equalsIgnoreCase("document_name", name);
              if(flag){
                context.setOutputValue("FileRef",
                  item.getValue(name));
              }
              context.setOutputValue(name, item.getValue(name));
            }
          }
          try{
            // The lookup uses list if it is set and library otherwise, and name if it is set and
            // the derived item name otherwise. This way the same item is found even when the name
            // was derived from the file.
            SharePointUrl itemUrl = StatementHelper.parseUrl(
              context.getProperty("siteurl"),
              Util.isEmpty(context.getProperty("list")) ?
                context.getProperty("library") : context.getProperty("list"),
              Util.isEmpty(context.getProperty("name")) ?
                url.ItemName : context.getProperty("name")
              );
            client.SetListID(itemUrl.ListId);
            client.GetListItem(itemUrl.ItemName);
            flag = client.Items.size() > 0;
            if(flag){
              context.setOutputValue("ID",
                client.Items.elementAt(0).getValue("ows_id"));
            }
          }catch(Exception lookupError){
            context.setOutputValue("ID", "");
            StatementHelper.showError(context, client, lookupError);
          }
          StatementHelper.outputData(context, client);
        }
        context.addDiagnostic("Successfully uploaded the document to document " +
          "library " + context.getProperty("library"), null);
      }catch(Exception error){
        StatementHelper.showError(context, client, error);
        StatementHelper.handleError(context, error);
      }
    }

    public String getResponseType(){
      string responseType = "";
      return responseType;
    }

    public void AddListBinaryFieldIntoRequest(string name, string title, string file, string fileName,
        string site, string library, string url, bool enabled){
    }

    public void AddListFieldIntoRequest(string name, string displayName,
        string type, long maxLength, string defaultValue, string description){
    }

    private StatementContext context;
  }

  /// <summary>
  /// Event-driven state machine over JSON reader events. startElement pushes the state returned by
  /// OnMarshalStart, and endElement calls OnResultEndEnd with the state on top of the stack and the
  /// text gathered so far, then pops it. An item under d/results becomes a RestEntry row; with
  /// singleEntity, d itself is the row. Nested metadata, deferred links and result collections
  /// become child entries, and an error object fills errorCode and errorMessage.
  /// </summary>
  internal class RestJsonParser{
    private StateStack states;
    private JsonReader reader;
    private string currentName;
    private TextBuffer text;
    private RowHandler handler;
    private RestEntry row = null;
    private RestEntry child = null;
    /// <summary>
    /// Holds the entry being built for one element of a nested results collection until the end of
    /// that element attaches it to child.
    /// </summary>
    private RestEntry deferred = null;
    /// <summary>
    /// When true, the element directly under the root is the only entity, and its row is emitted
    /// when the root element ends instead of once per results item.
    /// </summary>
    private bool singleEntity = false;
    private string errorCode = null;
    private string errorMessage = null;

    public RestJsonParser(RowHandler handler, bool singleEntity){
      this.singleEntity = singleEntity;
      this.handler = handler;
      InitParser();
      InitState();
    }

    /// <summary>
    /// A recorded error makes every later call throw before any more data is parsed. Because
    /// InitState sets errorMessage to an empty string, the first call always proceeds.
    /// </summary>
    public void Parse(string data){
      bool flag = Util.isEmpty(errorMessage);
      if(! flag){
        throw new ClientException("", errorMessage);
      }
      reader.parse(data);
      reader.flush();
    }

    /// <summary>
    /// Returns null only when both code and message are empty; either one alone is enough to build
    /// an error.
    /// </summary>
    public ClientException GetError(){
      ClientException error;
      bool flag = Util.isEmpty(errorCode) && Util.isEmpty(errorMessage);
      if(! flag){
        error = Errors.create(errorCode, errorMessage, new object[0]);
      }else{
        error = null;
      }
      return error;
    }

    /// <summary>
    /// Returns the state for a newly started element based on its parent's state. Unrecognised
    /// names give 255, and nothing under a 255 element matches any case, so that subtree is
    /// ignored.
    /// </summary>
    protected internal int OnMarshalStart(int state, string name){
      int nextState = 255;
      bool flag;
      switch(state){
        case (0):
          flag = Util.equalsIgnoreCase(name, "json");
          if(flag){
            nextState = 1;
          }
          break;
        case (1):
          flag = Util.equalsIgnoreCase(name, "error");
          if(flag){
            nextState = 18;
          }
          else{
            // With singleEntity, any name other than error under the root becomes entity state 49
            // with a new row, overriding the d match.
            flag = Util.equalsIgnoreCase(name, "d");
            if(flag){
              nextState = 17;
            }
            flag = singleEntity;
            if(flag){
              nextState = 49;
              this.row = new RestEntry();
            }
          }
          break;
        case (17):
          flag = Util.equalsIgnoreCase(name, "results");
          if(flag){
            nextState = 33;
          }
          break;
        case (18):
          flag = Util.equalsIgnoreCase(name, "message");
          if(flag){
            nextState = 34;
          }else{
            flag = Util.equalsIgnoreCase(name, "code");
            if(flag){
              nextState = 35;
            }
          }
          break;
        case (33):
          // Each element of the results array starts a fresh row.
          this.row = new RestEntry();
          nextState = 49;
          break;
        case (34):
          this.row = new RestEntry();
          nextState = 50;
          break;
        case (49):
          // Under an entity, __metadata leads to 65, whose children (81) fill the row's Id, Uri
          // and Type. Any other property leads to 66.
          flag = Util.equalsIgnoreCase(name, "__metadata");
          if(flag){
            nextState = 65;
          }else{
            nextState = 66;
          }
          break;
        case (65):
          nextState = 81;
          break;
        case (66):
          flag = Util.equalsIgnoreCase(name, "__metadata");
          if(flag){
            // The child entry is created only once per property, so metadata, deferred and results
            // parts of one property go into the same entry.
            nextState = 82;
            flag = (this.child == null);
            if(flag){
              this.child = new RestEntry();
            }
          }else{
            flag = Util.equalsIgnoreCase(name, "__deferred");
            if(flag){
              nextState = 84;
              flag = (this.child == null);
              if(flag){
                this.child = new RestEntry();
              }
            }else{
              flag = Util.equalsIgnoreCase(name, "results");
              if(flag){
                flag = (this.child == null);
                if(flag){
                  this.child = new RestEntry();
                }
                // A nested results array marks the child as a collection. Each element's children
                // (113) go into one deferred entry, which is attached when the element ends.
                child.IsCollection = true;
                nextState = 85;
              }else{
                nextState = 83;
              }
            }
          }
          break;
        case (82):
          nextState = 97;
          break;
        case (84):
          nextState = 98;
          break;
        case (83):
          nextState = 99;
          break;
        case (85):
          nextState = 100;
          break;
        case (100):
          flag = (deferred == null);
          if(flag){
            deferred = new RestEntry();
          }
          nextState = 113;
          break;
      }
      return nextState;
    }

    protected internal void OnResultEndEnd(int state, string name, string value){
      // The literal null, in any case, becomes a C# null; every other value is unescaped.
      bool flag = ! Util.equalsIgnoreCase("null", value);
      if(! flag){
        value = null;
      }else{
        value = Util.unescape(value, true);
      }
      switch(state){
        case (1):
          flag = singleEntity;
          if(flag){
            // In single-entity mode, the row is emitted when the root element ends (state 1), and
            // the row and child are cleared for the next parse.
            GenerateOneRow(this.row);
            this.row = null;
            this.child = null;
          }
          break;
        case (35):
          flag = Util.equalsIgnoreCase("code", name);
          if(flag){
            errorCode = value;
          }
          break;
        case (50):
          // Under error/message, the element named value carries the message text.
          flag = Util.equalsIgnoreCase("value", name);
          if(flag){
            errorMessage = value;
          }
          break;
        case (49):
          flag = ! singleEntity;
          if(flag){
            // In results mode, each entity element's end emits its row and resets row, child and
            // deferred.
            GenerateOneRow(this.row);
            this.row = null;
            this.child = null;
            deferred = null;
          }
          break;
        case (81):
          flag = Util.equalsIgnoreCase("id", name);
          if(flag){
            this.row.Id = value;
          }else{
            flag = Util.equalsIgnoreCase("uri", name);
            if(flag){
              this.row.Uri = value;
            }else{
              flag = Util.equalsIgnoreCase("type", name);
              if(flag){
                this.row.Type = value;
              }
            }
          }
          break;
        case (66):
          flag = name.StartsWith("_metadata");
          if(! flag){
            // A property is added by name together with either its child entry, when nested
            // content created one, or its plain value. child is then cleared, so the next property
            // starts empty.
            this.row.Names.Add(name);
            flag = (child != null);
            if(flag){
              this.row.Values.Add(child);
              child = null;
            }else{
              this.row.Values.Add(value);
            }
          }
          break;
        case (83):
          flag = name.StartsWith("_metadata");
          if(! flag){
            child.Names.Add(name);
            child.Values.Add(value);
          }
          break;
        case (97):
          flag = Util.equalsIgnoreCase("id", name);
          if(flag){
            child.Id = value;
          }else{
            flag = Util.equalsIgnoreCase("uri", name);
            if(flag){
              child.LinkUri = value;
            }else{
              flag = Util.equalsIgnoreCase("type", name);
              if(flag){
                child.Type = value;
              }
            }
          }
          break;
        case (98):
          flag = Util.equalsIgnoreCase("uri", name);
          if(flag){
            child.LinkUri = value;
          }
          break;
        case (100):
          flag = (deferred != null);
          if(flag){
            // Collection elements are added to the child with an empty name, so Names and Values
            // stay the same length.
            child.Names.Add("");
            child.Values.Add(deferred);
            deferred = null;
          }
          break;
        case (113):
          deferred.Names.Add(name);
          deferred.Values.Add(value);
          break;
      }
    }

    protected internal void OnMarshalEnd(int state, string name){
    }

    /// <summary>
    /// Rows are dropped silently when no handler was given.
    /// </summary>
    protected internal void GenerateOneRow(RestEntry entry){
      bool flag = this.handler != null;
      if(flag){
        this.handler.OnRow(entry);
      }
    }

    private void InitParser(){
      reader = new JsonReader(new Handler(this));
    }

    private void InitState(){
      states = new StateStack();
      text = new TextBuffer();
      currentName = "";
      errorMessage = "";
    }

    /// <summary>
    /// Adapts reader callbacks to the parser's state machine. A ClientException in either element
    /// callback is caught, and only the first one is kept as errorMessage, which makes the next
    /// Parse call throw.
    /// </summary>
    private sealed class Handler : JsonHandlerBase, JsonHandler{
      private RestJsonParser parser;

      public Handler(RestJsonParser parser){
        this.parser = parser;
      }

      public void characters(string data){
        // Text accumulates until the next end element, which consumes it and resets the buffer.
        parser.text.append(data);
      }

      public void endElement(string name){
        try{
          parser.OnResultEndEnd((int)parser.states.peek(), name, parser.text.ToString());
          parser.states.pop();
        }catch(ClientException error){
          bool flag = Util.isEmpty(parser.errorMessage);
          if(flag){
            parser.errorMessage = Util.format("The XML could not be parsed: {0}",
              new string[]{Util.getMessage(error)});
          }
        }
        // Cleared even after an error, so text does not carry over into the next element's value.
        parser.text.setLength(0);
      }

      public void entity(int type, string data){
      }

      public void comment(string data){
      }

      public void processingInstruction(string data){
      }

      public void startDocument(){
      }

      public void endDocument(){
      }

      public void startElement(string name){
        try{
          parser.currentName = name;
          // An empty stack means the root element, which starts from state 0.
          int state = parser.OnMarshalStart(parser.states.count() == 0 ? 0 : (int)parser.states.peek(), parser.currentName);
          parser.OnMarshalEnd(state, parser.currentName);
          parser.states.push(state);
        }catch(ClientException error){
          bool flag = Util.isEmpty(parser.errorMessage);
          if(flag){
            parser.errorMessage = Util.format("The XML could not be parsed: {0}",
              new string[]{Util.getMessage(error)});
          }
        }
      }
    }
  }

  /// <summary>
  /// Names and Values are parallel lists: Values[i] belongs to Names[i] and holds either a string
  /// or a nested RestEntry. Uri is set from entity metadata and LinkUri from nested metadata or
  /// deferred links.
  /// </summary>
  internal class RestEntry{
    public string Id;
    public string Type;
    public string Uri;
    public string LinkUri;
    public bool IsCollection;
    public ObjectList Names =
      new ObjectList();
    public ObjectList Values =
      new ObjectList();
  }

  /// <summary>
  /// Sends REST requests and streams the response bytes into the given parser. Initialize or
  /// SetSiteURL must run before GetRestAPI, since it reads siteUrl. A parse error caught during
  /// transfer is kept and rethrown by SendRequest on a 400 response that carries no message of its
  /// own.
  /// </summary>
  internal class RestConnection : RequestListener, TransferListener{
    protected internal StatementContext context;
    protected internal RestJsonParser parser;

    public RestConnection(StatementContext context, RestJsonParser parser){
      this.parser = parser;
      this.context = context;
    }

    /// <summary>
    /// SiteURL, user and password are each required and all fail with the same message. SSODomain
    /// is optional.
    /// </summary>
    public void Initialize(){
      string url = context.getProperty("SiteURL");
      bool flag = Util.isEmpty(url);
      if(flag){
        throw Errors.create("SharePointBase",
          "The user, password, or site URL cannot be empty.", new object[0]);
      }
      SetSiteURL(url);
      string userName = context.getProperty("user");
      flag = Util.isEmpty(userName);
      if(flag){
        throw Errors.create("SharePointBase",
          "The user, password, or site URL cannot be empty.", new object[0]);
      }
      SetUser(userName);
      string pass = context.getProperty("password");
      flag = Util.isEmpty(pass);
      if(flag){
        throw Errors.create("SharePointBase",
          "The user, password, or site URL cannot be empty.", new object[0]);
      }
      SetPassword(pass);
      string domain = context.getProperty("SSODomain");
      flag = Util.isEmpty(domain);
      if(! flag){
        SetSSODomain(domain);
      }
      string edition = context.getProperty("edition");
      // Online mode needs one of two exact edition names, and the comparison is case-sensitive.
      SetOnline(
        !Util.isEmpty(edition) &&
        (edition.Equals("sharepointonline") ||
         edition.Equals("online")));
      SetUseSSO(Util.toBoolean(
        context.getProperty("UseSSO"), false));
    }

    public void SetSiteURL(string url){
      // Removes a single trailing slash. For example, site/ becomes site, while site// keeps one
      // slash.
      bool flag = Util.isEmpty(url) ||
        ! url.EndsWith("/");
      if(! flag){
        siteUrl
          = StringUtil.substring(url, 0, url.Length - 1);
      }else{
        siteUrl = url;
      }
    }

    public void SetUser(string value){
      user = value;
    }

    public void SetPassword(string value){
      password = value;
    }

    public void SetSSODomain(string value){
      ssoDomain = value;
    }

    public void SetOnline(bool value){
      online = value;
    }

    public void SetUseSSO(bool value){
      useSso = value;
    }

    public string GetRestAPI(){
      string restUrl;
      // A URL that still ends with a slash gets _api/web appended directly. Otherwise a slash is
      // added first, so site becomes site/_api/web.
      if(siteUrl.EndsWith("/")){
        restUrl = siteUrl + "_api/web";
      }else{
        restUrl = siteUrl + "/_api/web";
      }
      return restUrl;
    }

    public void SendRequest(StatementContext context, string url, string method, string body){
      RequestSettings settings =
        CreateSettings(context, url);
      HttpRequest request = new HttpRequest(settings);
      request.setListener((RequestListener)this);
      bool flag;
      try{
        flag = Util.equalsIgnoreCase("GET", method);
        if(flag){
          // GET and POST are matched ignoring case; only POST sends the body.
          request.execute(method);
        }else{
          flag = Util.equalsIgnoreCase("POST", method);
          if(flag){
            request.setBody(body);
            request.execute("POST");
          }else{
            Errors.create("SharePoint Exception",
              "The " + method + " method is not supported.", new object[0]);
          }
        }
      }catch(ClientException error){
        // On a 400 with an empty exception message, the parse error recorded in OnTransfer is
        // thrown instead. Other failures are rethrown as they are, and the request is closed in
        // every case.
        flag = (request.getStatusCode() == 400);
        if(flag){
          flag = Util.isEmpty(error.getMessage()) &&
            (pendingError != null);
          if(flag){
            throw pendingError;
          }
          throw error;
        }
        throw;
      }
      finally{
        flag = request != null;
        if(flag){
          request.close();
        }
      }
    }

    /// <summary>
    /// Encodes in place and returns the same array, or null for null input. Any + in the encoded
    /// output becomes %20, so a space encoded as + ends up as %20.
    /// </summary>
    public string[] EncodeValues(string[] values){
      string[] encoded;
      bool flag = values == null;
      if(! flag){
        int index = 0;
        while(index < values.Length){
          values[index]
  = Util.replace(Util.urlEncode(values[index]), "+", "%20");
          index++;
        }
        encoded = values;
      }else{
        encoded = values;
      }
      return encoded;
    }

    /// <summary>
    /// Settings start from all the context properties. Options are then added for the certificate
    /// chain, the authentication scheme, tokens and the Kerberos SPN, and the Accept header asks
    /// for verbose JSON.
    /// </summary>
    private RequestSettings CreateSettings(StatementContext context, string url){
      RequestSettings settings =
        new RequestSettings(context.getProperties());
      settings.addOption(
        "SSLIncludeCertChain=True");
      string authScheme
  = !Util.isEmpty(context.getProperty("")) ?
   context.getProperty("").ToLower() : "none";
      bool flag = authScheme.Equals("negotiate");
      if(flag){
        settings.addOption(
          "AllowNTLMFallback=True");
        settings.addOption(
          "PreAuthenticate=True");
        settings.addOption(
          "RetryErrorCodes=415");
      }else if(authScheme.Equals("forms")){
        settings.addOption(
          "FormBasedAuth=True");
      }
      flag = Util.isEmpty(context.getProperty("accesstoken"));
      if(! flag){
        settings.addOption(
          "Authorization=" + context.getProperty("accesstoken"));
      }
      flag = Util.isEmpty(context.getProperty("kerberostoken"));
      if(! flag){
        settings.addOption(
          "KerberosToken=" + context.getProperty("kerberostoken"));
      }
      string spn
  = context.getProperty("kerberosspn");
      flag = Util.isEmpty(spn);
      if(! flag){
        settings.addOption(
          "KerberosSPN=\"" + spn + "\"");
      }
      string edition
        = context.getProperty("edition");
      flag = !Util.isEmpty(edition) &&
        (edition.Equals("sharepointonline") ||
         edition.Equals("online"));
      // Redirects are followed only for an online edition with usesso set to true.
      if(flag){
        bool sso = Util.toBoolean(
          context.getProperty("usesso"), false);
        flag = sso;
        if(flag){
          settings.addOption(
            "FollowRedirects=1");
        }
      }
      string cookies = context.getProperty("cookies");
      flag = Util.isEmpty(cookies);
      if(! flag){
        // The value * means the cookies are fetched for siteurl. The resulting value is parsed as
        // a URL, and its host and path are passed to setCookie.
        flag = cookies.Equals("*");
        if(flag){
          cookies = GetCookies(context.getProperty("siteurl"));
        }
        Url cookieUrl = Url.parse(cookies);
        settings.setCookie(cookieUrl.host(), cookieUrl.path());
      }
      settings.HeaderSet("Accept", "application/json; odata=verbose");
      settings.setUrl(url);
      return settings;
    }

    private static string GetCookies(string url){
      string cookies;
      // An empty site URL gives an empty cookie string without calling SsoHelper.
      bool flag = Util.isEmpty(url);
      if(flag){
        cookies = "";
      }else{
        cookies = SsoHelper.getCookies(url);
      }
      return cookies;
    }

    public void OnStatus(int code, string description){
    }

    public void OnConnected(string host, int code, string description){
    }

    public void OnDisconnected(int code, string description){
    }

    public void OnEndTransfer(int direction){
    }

    public void OnError(int code, string description){
    }

    public void OnHeader(string field, string value){
    }

    public void OnLog(int level, string message, string type){
    }

    public void OnRedirect(string location, bool[] accept){
    }

    public void OnSslServerAuthentication(byte[] certificate, string subject, string issuer,
        string status, bool[] accept){
    }

    public void OnSslStatus(string message){
    }

    public void OnSetCookie(string name, string value, string expires, string domain,
        string path, bool secure){
    }

    public void OnStartTransfer(int direction){
    }

    public void OnConnectionStatus(string eventName, int code, string description){
    }

    /// <summary>
    /// Only transfers in direction 1 are handled. Each chunk is appended, and the buffer's string
    /// is passed to the parser.
    /// </summary>
    public void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] data){
      bool flag = (direction == 1);
      if(flag){
        try{
          buffer.append(data);
          flag = parser != null;
          if(flag){
            parser.Parse(buffer.readString());
          }
        }catch(ClientException error){
          // Kept instead of thrown here, so SendRequest can surface it after the request fails.
          pendingError = error;
        }
      }
    }

    private string siteUrl;
    private string user;
    private string password;
    private string ssoDomain;
    private bool online;
    private bool useSso;
    /// <summary>
    /// Set only by a parse failure in OnTransfer and read only by SendRequest.
    /// </summary>
    private ClientException pendingError;
    private ResponseBuffer buffer = new ResponseBuffer();
  }
}

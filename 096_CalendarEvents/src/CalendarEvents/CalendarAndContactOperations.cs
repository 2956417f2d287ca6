/*
 * Turns Calendars, ContactGroups and Contacts requests into a chosen command object plus one
 * prepared attribute bag, then hands both to request.hC. Each Execute merges the request's values
 * into an input bag, adds connection settings through ConnectionSettingsCopier, rewrites query
 * parameters, and picks a command from the action (Get, Post, Merge or Delete), throwing for any
 * other action. Each HandleResponse call reshapes one response bag, counts it in ItemCount against
 * MaxItemCount, and decides whether to write a rows@next token and call Context.ka. That token has
 * the form position:count, and the next Execute splits it at the last colon to restore both.
 * Execute sets Context, which HandleResponse uses, so Execute must run on an instance first.
 */
using System;

namespace CalendarEvents {
  /// <summary>
  /// Selects a calendar-list or calendar command from the action and from LC on ID, checks which
  /// field combinations each command accepts, and converts reminders between semicolon-joined
  /// ReminderMethods/ReminderMinutes columns and indexed remindersmethod/remindersminutes
  /// attributes.
  /// </summary>
  class CalendarsOperation : ICommandHandler, IOperation {
    /// <summary>
    /// Set by Execute and used again by HandleResponse for Context.ka.
    /// </summary>
    protected internal RequestContext Context;
    protected internal string OperationName;
    protected internal ICommandHandler Operation;

    //talk about query capabilities
    public string GetDescription() {
      // Returns builder.ToString() after the rsb:info lines below are passed to XG; inputs and
      // outputs use the * wildcard, so no particular column is declared.
      TextBuilder builder = new TextBuilder();
      builder.XG("<rsb:info                     desc='Perform an operation on calendars.'>");
      builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.XG("<output name='id'             desc='Id of the returned entity.' />");
      builder.XG("<output name='*'              desc='Entities may be returned with many values.' />");
      builder.XG("</rsb:info>");

      string description = builder.ToString();
      return description;
    }

    /// <summary>Runs the requested operation on calendars.</summary>
    /// <param name="request">Provides access to all of the query meta data supplied by the client.</param>
    public void Execute(RequestContext request) {
      this.OperationName = "";
      this.Context = request;
      string action;
      // The bag starts from request.kS() with request.kh() copied in; connection settings, paging
      // and reminder attributes are then added to this same bag, which is what hC receives.
      AttributeBag input = request.kS();
      input.CopyFrom(request.kh());
      action = request.kJ("action");
      ConnectionSettingsCopier.CopyConnectionSettings(request, input);
      QueryRewriter.Rewrite(request, input, "Calendars", new string[]{"maxresults","maxitems","orderby"});

      // Read unconditionally here; a value of 0 turns off both limit tests in HandleResponse.
      this.MaxItemCount = ValueHelper.kQ(input.GetAttr("MaxItems"));

      // rows@next is split at the last colon, so a page token that itself contains colons stays
      // whole. For abc:25 the separator is 3: StringHelper2.m gets 0 to 3 for pagetoken and
      // StringHelper2.L starts at 4 for the count. A token with no colon is ignored.
      bool flag = ValueHelper.LC(input.GetAttr("rows@next"));
      if (flag == false) {
        string next = input.GetAttr("rows@next");
        flag = next.Contains(":");
        if (flag == true) {
          int separator = next.LastIndexOf(":");
          input.SetAttr("pagetoken", StringHelper2.m(next, 0, separator));
          // Restoring ItemCount keeps counting across pages, so MaxItems bounds the running total
          // rather than each page.
          this.ItemCount = ValueHelper.kQ(StringHelper2.L(next, separator + 1));
        }
      }
      flag = action.Equals("Get");
      if (flag == true) {
        // Context was set from request above, so this is the same service ConnectionSettingsCopier
        // reads.
        IConfigService config = (IConfigService)Context.kR("language.service");
        // Every attribute name in _where must be id or showhidden after ToLower, so any other
        // filter throws before a command is chosen; a null bag skips the check.
        AttributeBag where = config.kY("_where");
        flag = where == null;
        if (flag == false) {
          foreach(string name in where.ListAttrs()) {
            flag = name.ToLower().Equals("id") ||
                   name.ToLower().Equals("showhidden");
            if (flag == false)throw ErrorFactory4.A("CalendarsException", "Only filtering by Id is supported for the {0} table.", new object[]{"Calendars"});
          }
        }
        flag = ValueHelper.LC(request.kJ("ID"));
        if (flag == false) { // use a specific calendar.		
          this.OperationName = "googlecalListGet"; this.Operation = this.Operation = new CalendarGetAction(); //CalendarList
        } else { // use all calendars.		
          this.OperationName = "googlecalListList"; this.Operation = this.Operation = new ListCalendarsCommand(); //Calendars
        }
      } else {
        flag = action.Equals("Post");
        if (flag == true) { // Add an existing calendar to the list.
          flag = ValueHelper.LC(request.kJ("ID"));
          if (flag == false) {
            this.OperationName = "googlecalListInsert"; this.Operation = this.Operation = new CalendarListInsertAction(); //CalendarListInsert
            // Only the list-insert and list-update commands get reminder expansion; the create
            // path below refuses reminder fields instead.
            SetReminders(input);
          } else { // Create a blank calendar.			
            this.OperationName = "googlecalInsert"; this.Operation = this.Operation = new CalendarInsertAction(); //CalendarInsert			
            // flag is the negation of LC, so the throw runs when LC is true for Summary.
            flag = !ValueHelper.LC(request.kJ("Summary"));
            if (flag == false) {
              throw ErrorFactory4.A("CalendarsException", "You must specify a calendar summary (title) to create a calendar.", new object[0]);
            }
            // Both reminder fields must give true from LC; if either gives false the create is
            // refused.
            flag = ValueHelper.LC(request.kJ("ReminderMethods")) && ValueHelper.LC(request.kJ("ReminderMinutes"));
            if (flag == false) {
              throw ErrorFactory4.A("CalendarsException", "You cannot set reminders when creating a new calendar. Default reminders will be used.", new object[0]);
            }
          }
        } else {
          flag = action.Equals("Merge");
          if (flag == true) {
            // Negated as for Summary: the throw runs when LC is true for ID.
            flag = !ValueHelper.LC(request.kJ("ID"));
            if (flag == false) {
              throw ErrorFactory4.A("CalendarsException", "You must specify a calendar Id to update a calendar.", new object[0]);
            }
            // && binds tighter than ||, so this is two chains: the throw runs only when LC is
            // false for at least one group (a) field and at least one group (b) field. With LC
            // false only for ColorId, the first chain fails, the second holds, and the check
            // passes.
            flag = ValueHelper.LC(request.kJ("ColorId")) && ValueHelper.LC(request.kJ("Hidden")) && ValueHelper.LC(request.kJ("Selected")) && ValueHelper.LC(request.kJ("SummaryOverride")) && ValueHelper.LC(request.kJ("ReminderMethods")) && ValueHelper.LC(request.kJ("ReminderMinutes")) || ValueHelper.LC(request.kJ("Description")) && ValueHelper.LC(request.kJ("Location")) && ValueHelper.LC(request.kJ("Summary")) && ValueHelper.LC(request.kJ("Timezone"));
            if (flag == false) {
              throw ErrorFactory4.A("CalendarsException", "You can update only either one of the following combinations, used to perform different operations: (a) ColorId, Hidden, Selected SummaryOverride, and Reminders or (b) Description, Location, Summary, and Timezone. ", new object[0]);
            }
            // When any group (a) field is set, the list-entry update runs; otherwise the calendar
            // metadata update runs if any group (b) field is set; with neither set, it throws.
            flag = ValueHelper.LC(request.kJ("ColorId")) && ValueHelper.LC(request.kJ("Hidden")) && ValueHelper.LC(request.kJ("Selected")) && ValueHelper.LC(request.kJ("SummaryOverride")) && ValueHelper.LC(request.kJ("ReminderMethods")) && ValueHelper.LC(request.kJ("ReminderMinutes"));
            if (flag == false) { //user wants to update the visual changes i.e The color, hidden, selected, summaryoverride and reminders
              this.OperationName = "googlecalListUpdate"; this.Operation = this.Operation = new UpdateCalendarListCommand(); //CalendarListUpdate
              SetReminders(input);
            } else { // user wants to update metadata
              flag = ValueHelper.LC(request.kJ("Description")) && ValueHelper.LC(request.kJ("Location")) && ValueHelper.LC(request.kJ("Summary")) && ValueHelper.LC(request.kJ("Timezone"));
              if (flag == false) {
                this.OperationName = "googlecalUpdate"; this.Operation = this.Operation = new UpdateCalendarCommand();
              } else {
                throw ErrorFactory4.A("CalendarsException", "You can update only either one of the following combinations, used to perform different operations: (a) ColorId, Hidden, Selected SummaryOverride, and Reminders or (b) Description, Location, Summary, and Timezone. ", new object[0]);
              }
            }
          } else {
            flag = action.Equals("Delete");
            if (flag == true) {

              // As with Merge, the negated LC means a throw when LC is true for ID.
              flag = !ValueHelper.LC(request.kJ("ID"));
              if (flag == false) {
                throw ErrorFactory4.A("CalendarsException", "You must specify a calendar Id to delete a calendar.", new object[0]);
              }
              this.OperationName = "googlecalListDelete";
              this.Operation = this.Operation = new CalendarListDeleteAction(); //CalendarListDelete
            } else {
              throw ErrorFactory4.A("CalendarsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
            }
          }
        }
      }
      // Every branch above either assigns Operation or throws, so hC receives a command on every
      // path that reaches it, together with the bag and this instance.
      request.hC(this.Operation, input, this);
    }

    /// <summary>
    /// Counts rows handled so far, including those restored from rows@next.
    /// </summary>
    protected internal int ItemCount = 0;
    protected internal int MaxItemCount = 0;

    /// <summary>
    /// Joins the indexed remindersmethod and remindersminutes values into ReminderMethods and
    /// ReminderMinutes strings separated by semicolon and space, the format SetReminders splits;
    /// reminders email/10 and popup/30 yield email; popup and 10; 30. With a RemindersMethod count
    /// of 0 nothing is set.
    /// </summary>
    private void CollectReminders(AttributeBag response) {
      int count = response.GetAttrCount("RemindersMethod");
      if (count == 0)
        return;
      string methods = "";
      string minutes = "";
      for (int index = 0; index < count; ++index) {
        if (methods.Length > 0)
          methods = methods + "; ";
        if (minutes.Length > 0)
          minutes = minutes + "; ";
        methods = methods + response.GetAttr("remindersmethod", index);
        minutes = minutes + response.GetAttr("remindersminutes", index);
      }
      response.SetAttr("ReminderMethods", methods);
      response.SetAttr("ReminderMinutes", minutes);
    }

    /// <summary>Reads a row of response data from the server.</summary>
    /// <param name="response">The object from which to read the data.</param>
    public void HandleResponse(AttributeBag response) {
      // Reminders are joined before counting, so every row handed on carries the flat columns.
      CollectReminders(response);
      ItemCount++;
      // Trace with MaxItemCount 2: row one gives ItemCount 1, passes both tests, and gets a token
      // if LC is false for nextpagetoken; row two gives 2, meets the >= test, so no token but ka
      // still runs; row three gives 3 and is skipped without ka.
      bool done = ItemCount > MaxItemCount && MaxItemCount != 0;
      if (done == false) {
        done = ValueHelper.LC(response.GetAttr("nextpagetoken")) || ItemCount >= MaxItemCount && MaxItemCount != 0;
        if (done == false) {
          // Joins nextpagetoken and the running count with a colon, matching the split in Execute.
          response.SetAttr("rows@next", response.GetAttr("nextpagetoken") + ":" + ItemCount);
        }
        Context.ka();
      }
    }

    /// <summary>
    /// Nothing happens when both inputs are null; one without the other throws. Presence is a null
    /// test, not LC, so an empty string still splits into one part. Equal-length splits are written
    /// trimmed at matching indexes: email; popup with 10; 30 gives email and 10 at index 0, popup
    /// and 30 at index 1.
    /// </summary>
    public void SetReminders(AttributeBag input) {
      string[] methods;
      string[] minutes;
      bool flag = input.GetAttr("ReminderMethods") != null || input.GetAttr("ReminderMinutes") != null;
      if (!flag)
        return;
      flag = input.GetAttr("ReminderMethods") != null && input.GetAttr("ReminderMinutes") != null;
      if (!flag) {
        throw ErrorFactory4.A("CalendarsException", "You must specify the same number of ReminderMethods and ReminderMinutes.", new object[0]);
      }
      methods = input.GetAttr("ReminderMethods").Split(new char[1] {';'});
      minutes = input.GetAttr("ReminderMinutes").Split(new char[1] {';'});
      flag = methods.Length == minutes.Length;
      if (!flag) {
        throw ErrorFactory4.A("CalendarsException", "You must specify the same number of ReminderMethods and ReminderMinutes.", new object[0]);
      }
      for (int index = 0; index < methods.Length; ++index) {
        input.SetAttr("remindersmethod", methods[index].Trim(), index);
        input.SetAttr("remindersminutes", minutes[index].Trim(), index);
      }
    }
  }
}//closing brace for namespace

namespace CalendarEvents {
  class ConnectionSettingsCopier {
    /// <summary>
    /// Each Execute calls this after merging the request values into the bag and before
    /// QueryRewriter.Rewrite; each setting with LC false is written under a fixed target name, such
    /// as OAuthAccessToken to authtoken.
    /// </summary>
    public static void CopyConnectionSettings(RequestContext request, AttributeBag target) {
      IConfigService config = (IConfigService)request.kR("language.service");
      // connection is dereferenced with no null check, so kY must return a bag for _connection.
      AttributeBag connection = config.kY("_connection");
      bool empty = ValueHelper.LC(connection.GetAttr("Email"));
      if (empty == false) {
        target.SetAttr("email", connection.GetAttr("Email"));
      }
      empty = ValueHelper.LC(connection.GetAttr("KeepAlive"));
      if (empty == false) {
        // KeepAlive and IncludeMessage are upper-cased on copy; every other value is copied as
        // read.
        target.SetAttr("keepalive", connection.GetAttr("KeepAlive").ToUpper());
      }
      empty = ValueHelper.LC(connection.GetAttr("RecordToFile"));
      if (empty == false) {
        target.SetAttr("recordtofile", connection.GetAttr("RecordToFile"));
      }
      empty = ValueHelper.LC(connection.GetAttr("DeveloperToken"));
      if (empty == false) {
        target.SetAttr("developertoken", connection.GetAttr("DeveloperToken"));
      }
      empty = ValueHelper.LC(connection.GetAttr("ClientCustomerId"));
      if (empty == false) {
        target.SetAttr("clientcustomerid", connection.GetAttr("ClientCustomerId"));
      }
      empty = ValueHelper.LC(connection.GetAttr("APIVersion"));
      if (empty == false) {
        target.SetAttr("apiversion", connection.GetAttr("APIVersion"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthAccessToken"));
      if (empty == false) {
        target.SetAttr("authtoken", connection.GetAttr("OAuthAccessToken"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthClientId"));
      if (empty == false) {
        target.SetAttr("client_id", connection.GetAttr("OAuthClientId"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthClientSecret"));
      if (empty == false) {
        target.SetAttr("client_secret", connection.GetAttr("OAuthClientSecret"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthRefreshToken"));
      if (empty == false) {
        target.SetAttr("refreshtoken", connection.GetAttr("OAuthRefreshToken"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthLaunchBrowserCmd"));
      if (empty == false) {
        target.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTIssuer"));
      if (empty == false) {
        target.SetAttr("jwt_issuer", connection.GetAttr("OAuthJWTIssuer"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTSubject"));
      if (empty == false) {
        target.SetAttr("jwt_subject", connection.GetAttr("OAuthJWTSubject"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTValidityTime"));
      if (empty == false) {
        target.SetAttr("jwt_validity_time", connection.GetAttr("OAuthJWTValidityTime"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTCertType"));
      if (empty == false) {
        target.SetAttr("jwt_cert_store_type", connection.GetAttr("OAuthJWTCertType"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTCert"));
      if (empty == false) {
        // A JWT certificate also sets oauth_use_jwt to true; no other setting here writes that
        // flag.
        target.SetAttr("jwt_cert_store", connection.GetAttr("OAuthJWTCert"));
        target.SetAttr("oauth_use_jwt", "true");
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTCertPassword"));
      if (empty == false) {
        target.SetAttr("jwt_cert_store_password", connection.GetAttr("OAuthJWTCertPassword"));
      }
      empty = ValueHelper.LC(connection.GetAttr("OAuthJWTCertSubject"));
      if (empty == false) {
        target.SetAttr("jwt_cert_subject", connection.GetAttr("OAuthJWTCertSubject"));
      }
      empty = ValueHelper.LC(connection.GetAttr("IncludeMessage"));
      if (empty == false) {
        target.SetAttr("IncludeMessage", connection.GetAttr("IncludeMessage").ToUpper());
      }
      empty = ValueHelper.LC(connection.GetAttr("InternalConfig"));
      if (empty == false) {
        target.SetAttr("internalconfig", connection.GetAttr("InternalConfig"));
      }
      empty = ValueHelper.LC(connection.GetAttr("CalendarId"));
      if (empty == false) {
        target.SetAttr("CalendarId", connection.GetAttr("CalendarId"));
      }
      empty = ValueHelper.LC(connection.GetAttr("DocumentId"));
      if (empty == false) {
        target.SetAttr("DocumentId", connection.GetAttr("DocumentId"));
      }
      empty = ValueHelper.LC(connection.GetAttr("UseManagedSecurityAPI"));
      if (empty == false) {
        target.SetAttr("usemanagedsecurityapi", connection.GetAttr("UseManagedSecurityAPI"));
      }
      empty = ValueHelper.LC(connection.GetAttr("ShowDeleted"));
      if (empty == false) {
        target.SetAttr("showdeleted", connection.GetAttr("ShowDeleted"));
      }
      ValueHelper.xl(target, connection);
    }
  }
}//closing brace for namespace

namespace CalendarEvents {
  /// <summary>
  /// Dispatches contact-group requests to get, list, create, update or delete commands, deriving
  /// selflink or editlink from Id, and pages by a numeric start index rather than a page token.
  /// </summary>
  class ContactGroupsOperation : ICommandHandler, IOperation {
    protected internal RequestContext Context;
    protected internal string OperationName;
    protected internal ICommandHandler Operation;

    public string GetDescription() {
      // Talk about query capabilities.
      TextBuilder builder = new TextBuilder();
      builder.XG("<rsb:info                     desc='Perform an operation on contact groups.'>");
      builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.XG("<output name='id'             desc='Id of the returned entity.' />");
      builder.XG("<output name='*'              desc='Entities may be returned with many values.' />");
      builder.XG("</rsb:info>");

      string description = builder.ToString();
      return description;
    }

    public void Execute(RequestContext request) {
      this.OperationName = "";
      this.Context = request;
      AttributeBag input = request.kS();
      input.CopyFrom(request.kh());
      string action = request.kJ("action");
      ConnectionSettingsCopier.CopyConnectionSettings(request, input);
      QueryRewriter.Rewrite(request, input, "ContactGroups", new string[]{"maxresults","maxitems","startmodifieddate","endmodifieddate","orderby"});

      // Here rows@next is read from the request rather than from the merged bag. With a colon it
      // splits at the last one into startindex and the restored ItemCount; without one the whole
      // token becomes startindex and ItemCount keeps its value.
      string next = request.kJ("rows@next");
      bool flag = ValueHelper.LC(next);
      if (flag == false) {
        next = request.kJ("rows@next");
        flag = next.Contains(":");
        if (flag == true) {
          int separator = next.LastIndexOf(":");
          input.SetAttr("startindex", StringHelper2.m(next, 0, separator));
          this.ItemCount = ValueHelper.kQ(StringHelper2.L(next, separator + 1));
        } else {
          input.SetAttr("startindex", next);
        }
      }
      // Read only when LC is false for maxitems; otherwise MaxItemCount stays 0, which
      // HandleResponse treats as no limit.
      flag = ValueHelper.LC(input.GetAttr("maxitems"));
      if (flag == false) {
        this.MaxItemCount = ValueHelper.kQ(input.GetAttr("MaxItems"));
      }
      flag = action.Equals("Get");
      if (flag == true) {
        // The command choice tests Id on the request, while selflink is built from Id in the bag
        // and only when LC is false there.
        flag = ValueHelper.LC(request.kJ("Id"));
        if (flag == false) {
          flag = ValueHelper.LC(input.GetAttr("Id"));
          if (flag == false) {
            string id = input.GetAttr("Id");
            // The link comes from ValueHelper.V applied to Id with the strings /base/ and /full/;
            // Merge and Delete derive editlink the same way.
            input.SetAttr("selflink", ValueHelper.V(id, "/base/", "/full/"));
          }
          this.OperationName = "googleContactGroupGet";
          this.Operation = this.Operation = new ContactGroupGetAction();
        } else {
          this.OperationName = "googleContactGroupList";
          this.Operation = this.Operation = new ContactGroupListAction();
        }
      } else {
        flag = action.Equals("Post");
        if (flag == true) {
          this.OperationName = "googleContactGroupCreate";
          this.Operation = this.Operation = new ContactGroupCreateAction();
        } else {
          flag = action.Equals("Merge");
          if (flag == true) {
            flag = ValueHelper.LC(input.GetAttr("Id"));
            if (flag == false) {
              string id = input.GetAttr("Id");
              input.SetAttr("editlink", ValueHelper.V(id, "/base/", "/full/"));
            }
            this.OperationName = "googleContactGroupUpdate";
            this.Operation = this.Operation = new ContactGroupUpdateAction();
          } else {
            flag = action.Equals("Delete");
            if (flag == true) {
              flag = ValueHelper.LC(input.GetAttr("Id"));
              if (flag == false) {
                string id = input.GetAttr("Id");
                input.SetAttr("editlink", ValueHelper.V(id, "/base/", "/full/"));
              }
              this.OperationName = "googleContactGroupDelete";
              this.Operation = this.Operation = new ContactGroupDeleteAction();
            } else {
              throw ErrorFactory4.A("ContactGroupsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
            }
          }
        }
      }
      request.hC(this.Operation, input, this);
    }

    protected internal int MaxItemCount = 0;
    protected internal int ItemCount = 0;

    public void HandleResponse(AttributeBag response) {
      int nextIndex = 0;
      // nextIndex stays 0 when LC is true for nextindex, and a value of 0 or less means no
      // continuation token.
      bool flag = ValueHelper.LC(response.GetAttr("nextindex"));
      if (flag == false) {
        nextIndex = ValueHelper.kQ(response.GetAttr("nextindex"));
      }
      // Id is filled from editlink only when LC is true for Id and false for editlink; otherwise
      // Id is left as is.
      flag = !ValueHelper.LC(response.GetAttr("Id")) || ValueHelper.LC(response.GetAttr("editlink"));
      if (flag == false) {
        response.SetAttr("Id", response.GetAttr("editlink"));
      }
      this.ItemCount++;
      flag = this.ItemCount > MaxItemCount && this.MaxItemCount != 0;
      if (flag == false) {
        // Same limit logic as the calendar handler, but continuation also needs nextIndex above 0;
        // with MaxItemCount 0 and nextindex 26, each row gets ValueHelper.Lt(26), a colon and its
        // ItemCount.
        flag = nextIndex <= 0 || this.ItemCount >= MaxItemCount && this.MaxItemCount != 0;
        if (flag == false) {
          // Execute splits this at the last colon into startindex and ItemCount on the next
          // request.
          response.SetAttr("rows@next", ValueHelper.Lt(nextIndex) + ":" + this.ItemCount);
        }
        this.Context.ka();
      }
    }
  }
}//closing brace for namespace

namespace CalendarEvents {
  /// <summary>
  /// Maps flat contact columns to indexed typed attributes on requests and folds returned typed
  /// attributes back into flat semicolon lists, driven by the parallel arrays below.
  /// </summary>
  class ContactsOperation : ICommandHandler, IOperation {
    protected internal RequestContext Context;
    protected internal string OperationName;
    protected internal ICommandHandler Operation;
    /// <summary>
    /// ContactFieldKeys and ContactFieldNames are parallel, 21 entries each, passed together to
    /// JoinAttributes for each response; index 1 pairs event_customtype with CustomEventTypes, so
    /// reordering one array alone mismatches columns.
    /// </summary>
    protected internal string[] ContactFieldKeys = new string[21] {"event_anniversary", "event_customtype", "event_custom", "group", "email_home", "email_work", "email_customtype", "email_custom", "phonenumber_home", "phonenumber_work", "phonenumber_mobile", "phonenumber_googlevoice", "homefax", "workfax", "pager", "phonenumber_customtype", "phonenumber_custom", "address_home", "address_work", "address_customtype", "address_custom"};
    protected internal string[] ContactFieldNames = new string[21] {"Anniversaries", "CustomEventTypes", "CustomEvents", "Groups", "HomeEmailAddresses","WorkEmailAddresses", "CustomEmailAddressTypes", "CustomEmailAddresses", "HomePhoneNumbers", "WorkPhoneNumbers","MobilePhoneNumbers", "GoogleVoicePhoneNumbers", "HomeFaxes", "WorkFaxes", "Pagers", "CustomPhoneNumberTypes","CustomPhoneNumbers", "HomeAddresses", "WorkAddresses", "CustomAddressTypes", "CustomAddresses"};
    /// <summary>
    /// ContactListNames, ContactFieldCategories and ContactFieldLabels are parallel, 17 entries
    /// each, and drive ExpandLists: Anniversaries goes to category event with label ANNIVERSARY,
    /// CustomEvents has an empty label so its types come from a custom types column, and Groups has
    /// an empty category so values go straight to group.
    /// </summary>
    protected internal string[] ContactListNames = new string[17] {"Anniversaries", "CustomEvents", "Groups", "HomeEmailAddresses", "WorkEmailAddresses","CustomEmailAddresses", "HomePhoneNumbers", "WorkPhoneNumbers", "MobilePhoneNumbers", "GoogleVoicePhoneNumbers","HomeFaxes", "WorkFaxes", "Pagers", "CustomPhoneNumbers", "HomeAddresses", "WorkAddresses", "CustomAddresses"};
    protected internal string[] ContactFieldCategories = new string[17] {"event", "event", "", "emailaddress", "emailaddress","emailaddress", "phonenumber", "phonenumber", "phonenumber", "phonenumber","phonenumber", "phonenumber", "phonenumber", "phonenumber","address", "address", "address"};
    protected internal string[] ContactFieldLabels = new string[17] {"ANNIVERSARY", "", "group", "HOME", "WORK", "", "HOME", "WORK", "MOBILE", "GOOGLEVOICE","HOMEFAX", "WORKFAX", "PAGER", "", "HOME", "WORK", ""};
    /// <summary>
    /// RelationTypes, ImProtocols and WebsiteTypes are the type names CombineTypedValues looks up,
    /// lowercased, under keys such as relation_father, and emits as written.
    /// </summary>
    protected internal string[] RelationTypes = new string[14] {"ASSISTANT", "BROTHER", "CHILD", "DOMESTICPARTNER", "FATHER", "FRIEND", "MANAGER", "MOTHER", "PARENT", "PARTNER", "REFERREDBY", "RELATIVE", "SISTER", "SPOUSE"};
    protected internal string[] ImProtocols = new string[8] {"GOOGLETALK", "AIM", "YAHOO",	"SKYPE", "QQ", "MSN", "ICQ", "JABBER" };
    protected internal string[] WebsiteTypes = new string[6] { "HOMEPAGE", "BLOG", "PROFILE", "HOME", "WORK", "FTP" };
    /// <summary>
    /// Parallel with NameFieldNames, givenName with FirstName through billinginfo with BillingInfo;
    /// requests pass the pair to MoveAttributes and responses to CopyAttributes.
    /// </summary>
    protected internal string[] NameAttributes = new string[6] { "givenName", "additionalName", "familyName", "orgname", "orgtitle", "billinginfo" };
    protected internal string[] NameFieldNames = new string[6] { "FirstName", "MiddleName", "LastName", "OrganizationName", "OrganizationTitle", "BillingInfo" };

    public string GetDescription() {
      // Talk about query capabilities.
      TextBuilder builder = new TextBuilder();
      builder.XG("<rsb:info                     desc='Perform an operation on contacts.'>");
      builder.XG("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.XG("<output name='id'             desc='Id of the returned entity.' />");
      builder.XG("<output name='*'              desc='Entities may be returned with many values.' />");
      builder.XG("</rsb:info>");

      string description = builder.ToString();
      return description;
    }

    public void Execute(RequestContext request) {
      this.OperationName = "";
      this.Context = request;
      AttributeBag input = request.kS();
      input.CopyFrom(request.kh());
      string action = request.kJ("action");
      ConnectionSettingsCopier.CopyConnectionSettings(request, input);
      QueryRewriter.Rewrite(request, input, "Contacts", new string[] {"maxresults","maxitems","startmodifieddate","endmodifieddate","query","orderby"});

      // Same handling as contact groups: split at the last colon into startindex and ItemCount, or
      // used whole when there is no colon.
      string next = request.kJ("rows@next");
      bool flag = ValueHelper.LC(request.kJ("rows@next"));
      if (flag == false) {
        next = request.kJ("rows@next");
        flag = next.Contains(":");
        if (flag == true) {
          int separator = next.LastIndexOf(":");
          input.SetAttr("startindex", StringHelper2.m(next, 0, separator));
          this.ItemCount = ValueHelper.kQ(StringHelper2.L(next, separator + 1));
        } else {
          input.SetAttr("startindex", next);
        }
      }
      flag = ValueHelper.LC(input.GetAttr("maxitems"));
      if (flag == false) {
        this.MaxItemCount = ValueHelper.kQ(input.GetAttr("MaxItems"));
      }
      flag = action.Equals("Get");
      if (flag == true) {
        flag = ValueHelper.LC(request.kJ("Id"));
        if (flag == false) { // detail record
          this.OperationName = "googleContactGet";
          this.Operation = this.Operation = new ContactGetAction();
          // selflink, and editlink for Merge and Delete, are copied from Id unchanged, unlike
          // contact groups, which derive them through ValueHelper.V.
          input.SetAttr("selflink", input.GetAttr("Id"));
        } else {
          this.OperationName = "googleContactList";
          this.Operation = this.Operation = new ContactListAction();
        }
      } else {
        flag = action.Equals("Post");
        if (flag == true) {
          this.OperationName = "googleContactCreate"; this.Operation = this.Operation = new ContactCreateAction();
        } else {
          flag = action.Equals("Merge");
          if (flag == true) {
            this.OperationName = "googleContactUpdate"; this.Operation = this.Operation = new ContactUpdateAction();
            input.SetAttr("editlink", input.GetAttr("Id"));
          } else {
            flag = action.Equals("Delete");
            if (flag == true) {
              this.OperationName = "googleContactDelete"; this.Operation = this.Operation = new ContactDeleteAction();
              input.SetAttr("editlink", input.GetAttr("Id"));
            } else {
              throw ErrorFactory4.A("ContactsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
            }
          }
        }
      }
      // These conversions run for every action once a command is chosen, so a Get or Delete
      // carrying list columns is expanded and checked too.
      GoogleAttributeHelper.MoveAttributes(input, NameAttributes, NameFieldNames);
      ExpandLists(input, ContactFieldCategories, ContactFieldLabels, ContactListNames);
      ExpandTypedValues(input, "relation");
      ExpandTypedValues(input, "website");
      ExpandTypedValues(input, "im");

      // Each check compares the attribute counts of the two names, not the semicolon-separated
      // entries inside them; entry shortfalls in custom lists are caught earlier in ExpandLists.
      ValidateCustomCounts(input, "CustomEventTypes", "CustomEvents");
      ValidateCustomCounts(input, "CustomEmailAddressTypes", "CustomEmailAddresses");
      ValidateCustomCounts(input, "CustomPhoneNumberTypes", "CustomPhoneNumbers");
      ValidateCustomCounts(input, "CustomAddressTypes", "CustomAddresses");

      request.hC(this.Operation, input, this);
    }

    protected internal int MaxItemCount = 0; // number of records to get from the server		
    protected internal int ItemCount = 0;

    public void HandleResponse(AttributeBag response) {
      GoogleAttributeHelper.JoinAttributes(response, this.ContactFieldKeys, this.ContactFieldNames);
      CombineTypedValues(response, RelationTypes, "relation");
      CombineTypedValues(response, this.WebsiteTypes, "website");
      CombineTypedValues(response, ImProtocols, "im");

      GoogleAttributeHelper.CopyAttributes(response, NameAttributes, NameFieldNames);

      // ggl:Id is taken from editlink on every row, without the LC checks the contact-groups
      // handler applies to Id.
      response.SetAttr("ggl:Id", response.GetAttr("editlink"));
      int nextIndex = 0;
      bool flag = ValueHelper.LC(response.GetAttr("nextindex"));
      if (flag == false) {
        nextIndex = ValueHelper.kQ(response.GetAttr("nextindex"));
      }
      this.ItemCount++;
      flag = this.ItemCount > MaxItemCount && MaxItemCount != 0;
      if (flag == false) {
        // Continuation needs nextIndex above 0 and, with a nonzero MaxItemCount, ItemCount below
        // it; rows past a nonzero limit skip ka.
        flag = nextIndex <= 0 || ItemCount >= MaxItemCount && MaxItemCount != 0;
        if (flag == false) {
          response.SetAttr("rows@next", ValueHelper.Lt(nextIndex) + ":" + this.ItemCount);
        }
        this.Context.ka();
      }
    }

    /// <summary>
    /// Throws naming both attributes when their counts differ; two names that are both absent pass,
    /// since their counts agree.
    /// </summary>
    private void ValidateCustomCounts(AttributeBag bag, string typesName, string valuesName) {
      if (bag.GetAttrCount(typesName) != bag.GetAttrCount(valuesName)) {
        throw ErrorFactory4.A("ContactsException", "You must specify the same number of values for both {0} and {1}.", new object[] { typesName, valuesName });
      }
    }

    /// <summary>
    /// For each list column present, splits its value on ';' and writes each trimmed entry one of
    /// three ways: with an empty category, under the label name (Groups to group); with an empty
    /// label, under the category with its type taken by position from the
    /// Custom&lt;category&gt;Types value; otherwise under the category with the fixed label as its
    /// type.
    /// </summary>
    private void ExpandLists(AttributeBag bag, string[] categories, string[] labels, string[] listNames) {
      for (int index = 0; index < categories.Length; index++) {
        if (bag.GetAttrCount(listNames[index]) > 0) {
          string[] values = bag.GetAttr(listNames[index]).Split(new char[] { ';' });
          for (int valueIndex = 0; valueIndex < values.Length; valueIndex++) {
            if (categories[index].Equals("")) {
              bag.SetAttr(labels[index], values[valueIndex].Trim(), bag.GetAttrCount(labels[index]));
            } else if (labels[index].Equals("")) {
              // The key is built from the category as written, for example Customphonenumber plus
              // Types; with no such value the empty array makes any custom entry throw.
              string customTypesValue = bag.GetAttr("Custom" + categories[index] + "Types");
              string[] customTypes = (customTypesValue == null) ? new string[0] : customTypesValue.Split(new char[] { ';' });
              // Custom types beyond the number of values are ignored; fewer types throw.
              if (customTypes.Length < values.Length) {
                throw ErrorFactory4.A("ContactsException", "You must specify the same number of values for both {0} and {1}.", new object[] { "Custom" + categories[index] + "Types", listNames[index] });
              }
              bag.SetAttr(categories[index] + "type", customTypes[valueIndex].Trim(), bag.GetAttrCount(categories[index] + "type"));
              bag.SetAttr(categories[index], values[valueIndex].Trim(), bag.GetAttrCount(categories[index]));
            } else {
              // Each write uses the current count as its index, so lists sharing a category, such
              // as HomePhoneNumbers 111; 222 then WorkPhoneNumbers 333, give phonenumbertype HOME,
              // HOME, WORK aligned with phonenumber 111, 222, 333.
              bag.SetAttr(categories[index] + "type", labels[index], bag.GetAttrCount(categories[index] + "type"));
              bag.SetAttr(categories[index], values[valueIndex].Trim(), bag.GetAttrCount(categories[index]));
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs only when LC is false for both prefix Types and prefix Values; one without the other is
    /// left as is. Equal-length splits become indexed pairs, so relationTypes FATHER; FRIEND with
    /// relationValues x; y give relationtype FATHER, FRIEND and relation x, y.
    /// </summary>
    private void ExpandTypedValues(AttributeBag bag, string prefix) {
      if (!ValueHelper.LC(bag.GetAttr(prefix + "Types")) && !ValueHelper.LC(bag.GetAttr(prefix + "Values"))) {
        string[] types = bag.GetAttr(prefix + "Types").Split(new char[] { ';' });
        string[] values = bag.GetAttr(prefix + "Values").Split(new char[] { ';' });
        if (types.Length != values.Length) {
          throw ErrorFactory4.A("ContactsException", "{0}Types and {1}Values are not the same length.", new object[] { prefix, prefix });
        }

        int count = types.Length;
        for (int index = 0; index < count; index++)  // Loop all Values.  If there is more than one value this is a list.
        {
          bag.SetAttr(prefix + "type", types[index].Trim(), bag.GetAttrCount(prefix + "type"));
          bag.SetAttr(prefix, values[index].Trim(), bag.GetAttrCount(prefix));
        }
      }
    }

    /// <summary>
    /// Builds prefix Types and prefix Values as parallel lists joined by semicolon and space: for
    /// each name in typeNames it reads every value under prefix_name in lower case and records the
    /// name as given, then appends custom pairs. website_homepage a and website_blog b yield
    /// HOMEPAGE; BLOG and a; b.
    /// </summary>
    private void CombineTypedValues(AttributeBag bag, string[] typeNames, string prefix) {
      // combine query results into contact feed schema.
      string types = "";
      string values = "";
      for (int typeIndex = 0; typeIndex < typeNames.Length; typeIndex++) {
        int count = bag.GetAttrCount(prefix + "_" + typeNames[typeIndex].ToLower());
        if (count > 0) {
          for (int valueIndex = 0; valueIndex < count; valueIndex++) {
            // The separator is decided by types alone and added to both strings, keeping entry
            // positions aligned.
            if (types.Length > 0) {
              types = types + "; ";
              values = values + "; ";
            }
            types = types + typeNames[typeIndex];
            values = values + bag.GetAttr(prefix + "_" + typeNames[typeIndex].ToLower(), valueIndex);
          }
        }
      }
      // Custom pairs are added only when both customtype and custom exist, and are counted by
      // customtype.
      if (bag.GetAttrCount(prefix + "_customtype") > 0 && bag.GetAttrCount(prefix + "_custom") > 0) {
        int count = bag.GetAttrCount(prefix + "_customtype");
        for (int valueIndex = 0; valueIndex < count; valueIndex++) {
          if (types.Length > 0) {
            types = types + "; ";
            values = values + "; ";
          }
          types = types + bag.GetAttr(prefix + "_customtype", valueIndex);
          values = values + bag.GetAttr(prefix + "_custom", valueIndex);
        }
      }
      // With no typed values found, neither attribute is written.
      if (types.Length > 0) {
        bag.SetAttr(prefix + "Types", types);
        bag.SetAttr(prefix + "Values", values);
      }
    }
  }
}//closing brace for namespace

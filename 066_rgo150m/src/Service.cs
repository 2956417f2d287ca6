/*
 * Handles four tables: Calendars, ContactGroups, Contacts and Directions. Each tn method builds an
 * input from the context, merges connection settings through TRp.N and passes the table name and
 * paging column names to TRz.e. It then picks an operation object from the action and ends with
 * context.wg(operation, input, this). The tZ methods take result rows, rename or join their
 * fields, write a rows@next token for the next page and apply the maxItems limit before calling
 * currentContext.qV. tn must run first, because tZ relies on the currentContext (and, in TRv, the
 * input) it stores.
 */
namespace rgo150m {
	using System;
	using System.ComponentModel;
	using System.Configuration.Install;
	using System.ServiceProcess;
	using rgo373m;

    /// <summary>
    /// Calendars handler: it maps Get, Post, Merge and Delete onto one of several calendar
    /// operations, and on returned rows it joins indexed reminder entries into two text columns.
    /// </summary>
    internal class TRe : az, Hw {
      /// <summary>
      /// Set in tn and used by tZ to call qV, so tZ cannot work before tn has run.
      /// </summary>
      protected internal Tpp currentContext;
      /// <summary>
      /// Count of rows seen so far. A rows@next token can restore it, and tZ appends it to the
      /// token it writes, so the count carries across requests.
      /// </summary>
      protected internal int rowIndex = 0;
      /// <summary>
      /// Zero means no limit; any other value caps how many rows tZ passes on.
      /// </summary>
      protected internal int maxItems = 0;
      protected internal string operationName;
      protected internal az operation;
      /// <summary>
      /// Returns a fixed rsb:info description of the table's inputs and outputs, built line by line
      /// through TuY.
      /// </summary>
      public string tO() {
        TuY b = new TuY();
        b.SK("<rsb:info                     desc='Perform an operation on calendars.'>");
        b.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
        b.SK("<output name='id'             desc='Id of the returned entity.' />");
        b.SK("<output name='*'              desc='Entities may be returned with many values.' />");
        b.SK("</rsb:info>");
        string c = b.ToString();
        return c;
      }
      public void tn(Tpp context) {
        operationName = "";
        currentContext = context;
        string action;
        TMY input = context.qt();
        input.YM(context.qw());
        action = context.qC("action");
        // Connection settings are merged before TRz.e and before the action checks below, which
        // read from the same input object that wg finally receives.
        TRp.N(context, input);
        TRz.e(context, input, "Calendars", new string[] {"maxresults","maxitems","orderby"});
        maxItems = TIw.Op(input.Yf("MaxItems"));
        // tZ writes the token in the shape "<nextpagetoken>:<rowIndex>". A token with no colon is
        // ignored here, so paging then starts from the current field values.
        if (!TIw.Ou(input.Yf("rows@next"))) {
          string nextToken = input.Yf("rows@next");
          if (nextToken.Contains(":")) {
            // The last colon is used because the appended row index is an integer and has no
            // colon, while the page token part may. For "tok:a:20" the split position is the colon
            // before 20, so "tok:a" is the page token part and "20" the row index part.
            int separatorIndex = nextToken.LastIndexOf(":");
            input.JP("pagetoken", Tup.x(nextToken, 0, separatorIndex));
            rowIndex = TIw.Op(Tup.L(nextToken, separatorIndex + 1));
          }
        }
        // Actions are compared case-sensitively with Equals; anything other than Get, Post, Merge
        // or Delete ends in the final throw.
        if (action.Equals("Get")) {
          TeD languageService = (TeD)currentContext.qA("language.service");
          // Each column named in the _where value is checked. Only id and showhidden, in any
          // letter case, are accepted, so a filter on any other column fails before an operation
          // is chosen.
          TMY whereClause = languageService.qK("_where");
          if ((whereClause != null)) {
            string[] columns = whereClause.YC();
            for (int index = 0;
            index < columns.Length; index = (index + 1)) {
              string column = columns[index];
              if ((!(column.ToLower().Equals("id") || column.ToLower().Equals("showhidden")))) {
                throw DTg.k("CalendarsException", "Only filtering by Id is supported for the {0} table.", new object[] {"Calendars"});
              }
            }
          }
          if ((!(TIw.Ou(context.qC("ID"))))) {
            operationName = "googlecalListGet";
            operation = operation = new DBz();
          } else {
            operationName = "googlecalListList";
            operation = operation = new DKT();
          }
        } else {
          // Post has two paths. With an ID it uses googlecalListInsert and runs j for reminders.
          // Without one it uses googlecalInsert, which requires Summary and refuses reminder
          // values.
          if (action.Equals("Post")) {
            if (!TIw.Ou(context.qC("ID"))) {
              operationName = "googlecalListInsert";
              operation = operation = new DKc();
              j(input);
            } else {
              operationName = "googlecalInsert";
              operation = operation = new DBH();
              if ((TIw.Ou(context.qC("Summary")))) {
                throw DTg.k("CalendarsException", "You must specify a calendar summary (title) to create a calendar.", new object[0]);
              }
              // Either reminder column with a value stops the request here, since j is only run on
              // the list-entry paths.
              if ((!(TIw.Ou(context.qC("ReminderMethods")) && TIw.Ou(context.qC("ReminderMinutes"))))) {
                throw DTg.k("CalendarsException", "You cannot set reminders when creating a new calendar. Default reminders will be used.", new object[0]);
              }
            }
          } else {
            if (action.Equals("Merge")) {
              if ((TIw.Ou(context.qC("ID")))) {
                throw DTg.k("CalendarsException", "You cannot set reminders when creating a new calendar. Default reminders will be used.", new object[0]);
              }
              // Because && binds tighter than ||, this reads as: not (TIw.Ou for all of ColorId
              // through ReminderMinutes, or TIw.Ou for all of Description through Timezone). It
              // throws when each group has a column failing TIw.Ou, as with ColorId and Summary
              // given together.
              if (!((TIw.Ou(context.qC("ColorId")) && TIw.Ou(context.qC("Hidden")) && TIw.Ou(context.qC("Selected")) && TIw.Ou(context.qC("SummaryOverride")) && TIw.Ou(context.qC("ReminderMethods")) && TIw.Ou(context.qC("ReminderMinutes"))) || TIw.Ou(context.qC("Description")) && TIw.Ou(context.qC("Location")) && TIw.Ou(context.qC("Summary")) && TIw.Ou(context.qC("Timezone")))) {
                throw DTg.k("CalendarsException", "You can update only either one of the following combinations, used to perform different operations: (a) ColorId, Hidden, Selected SummaryOverride, and Reminders or (b) Description, Location, Summary, and Timezone. ", new object[0]);
              }
              // Any first-group column selects googlecalListUpdate, and j converts the reminder
              // strings for it.
              if ((!(TIw.Ou(context.qC("ColorId")) && TIw.Ou(context.qC("Hidden")) && TIw.Ou(context.qC("Selected")) && TIw.Ou(context.qC("SummaryOverride")) && TIw.Ou(context.qC("ReminderMethods")) && TIw.Ou(context.qC("ReminderMinutes"))))) {
                operationName = "googlecalListUpdate";
                operation = operation = new DKD();
                j(input);
              } else {
                // Otherwise any of Description, Location, Summary or Timezone updates the calendar
                // itself. If neither set has a value, the request fails.
                if (!(TIw.Ou(context.qC("Description")) && TIw.Ou(context.qC("Location")) && TIw.Ou(context.qC("Summary")) && TIw.Ou(context.qC("Timezone")))) {
                  operationName = "googlecalUpdate";
                  operation = operation = new DKK();
                } else {
                  throw DTg.k("CalendarsException", "You can update only either one of the following combinations, used to perform different operations: (a) ColorId, Hidden, Selected SummaryOverride, and Reminders or (b) Description, Location, Summary, and Timezone. ", new object[0]);
                }
              }
            } else {
              // Delete needs an ID and always uses the list-entry operation googlecalListDelete.
              if (action.Equals("Delete")) {
                if ((TIw.Ou(context.qC("ID")))) {
                  throw DTg.k("CalendarsException", "You must specify a calendar Id to delete a calendar.", new object[0]);
                }
                operationName = "googlecalListDelete";
                operation = operation = new DBR();
              } else {
                throw DTg.k("CalendarsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
              }
            }
          }
        }
        // Every other branch throws, so only a supported action with a chosen operation reaches
        // this call.
        context.wg(operation, input, this);
      }
      /// <summary>
      /// Joins reminder entries, counts the row and decides whether to pass it to qV and whether to
      /// give it a rows@next token.
      /// </summary>
      public void tZ(TMY row) {
        JoinReminders(row);
        rowIndex = (rowIndex + 1);
        // With maxItems 3, rows numbered 1 to 3 reach qV and row 4 onward is dropped; with
        // maxItems 0 every row passes.
        if ((!((rowIndex > maxItems) && (!(maxItems == 0))))) {
          // A token is written only when TIw.Ou is false for nextpagetoken and the limit is not
          // yet reached. With maxItems 3, rows 1 and 2 get one but row 3 does not, so no further
          // page is offered once the limit is met. Page token "abc" at row 2 gives "abc:2".
          if ((!(TIw.Ou(row.Yf("nextpagetoken")) || ((rowIndex >= maxItems) && (!(maxItems == 0)))))) {
            row.JP("rows@next", (row.Yf("nextpagetoken") + (":" + rowIndex)));
          }
          currentContext.qV();
        }
      }
      /// <summary>
      /// Turns the semicolon-separated ReminderMethods and ReminderMinutes strings into
      /// remindersmethod and remindersminutes entries paired by position. "email;popup" with
      /// "10;30" gives two pairs, while "email" with "10;30" throws. Each piece is trimmed, so
      /// "email; popup" works the same.
      /// </summary>
      public void j(TMY input) {
        if (((input.Yf("ReminderMethods") != null) || (input.Yf("ReminderMinutes") != null))) {
          // Reached when at least one of the two is non-null; this rejects the case where only one
          // is.
          if ((!((input.Yf("ReminderMethods") != null) && (input.Yf("ReminderMinutes") != null)))) {
            throw DTg.k("CalendarsException", "You must specify the same number of ReminderMethods and ReminderMinutes.", new object[0]);
          }
          string[] methods = input.Yf("ReminderMethods").Split(';');
          string[] minutes = input.Yf("ReminderMinutes").Split(';');
          if ((!(methods.Length == minutes.Length))) {
            throw DTg.k("CalendarsException", "You must specify the same number of ReminderMethods and ReminderMinutes.", new object[0]);
          }
          for (int index = 0;
          index < methods.Length; index = (index + 1)) {
            input.wB("remindersmethod", methods[index].Trim(), index);
            input.wB("remindersminutes", minutes[index].Trim(), index);
          }
        }
      }
      /// <summary>
      /// Counterpart of j: builds "; "-separated ReminderMethods and ReminderMinutes from indexed
      /// entries, which j can later split and trim back. Entries email/10 and popup/30 give "email;
      /// popup" and "10; 30".
      /// </summary>
      private void JoinReminders(TMY row) {
        // The count comes from Yh of RemindersMethod only, and the same count indexes the minutes
        // entries. When it is zero, neither column is written.
        int count = row.Yh("RemindersMethod");
        if ((!(count == 0))) {
          string methods = "";
          string minutes = "";
          for (int index = 0;
          index < count; index = (index + 1)) {
            // A separator is added only once a string is non-empty, so the first item has none.
            if ((methods.Length > 0)) {
              methods = (methods + "; ");
            }
            if ((minutes.Length > 0)) {
              minutes = (minutes + "; ");
            }
            methods = (methods + row.Jn("remindersmethod", index));
            minutes = (minutes + row.Jn("remindersminutes", index));
          }
          row.JP("ReminderMethods", methods);
          row.JP("ReminderMinutes", minutes);
        }
      }
      public TRe() : base() {
      }
    }

    /// <summary>
    /// Copies connection-level settings into a request input; all four handlers call it first.
    /// </summary>
    internal class TRp {
      /// <summary>
      /// Each connection property is copied only when TIw.Ou is false for it, under the key name
      /// given here. Properties failing that test get no JP call.
      /// </summary>
      public static void N(Tpp context, TMY input) {
        TeD languageService = (TeD)context.qA("language.service");
        TMY connection = languageService.qK("_connection");
        if ((!(TIw.Ou(connection.Yf("Email"))))) {
          input.JP("email", connection.Yf("Email"));
        }
        if ((!(TIw.Ou(connection.Yf("KeepAlive"))))) {
          // KeepAlive and IncludeMessage are upper-cased on the way; the other values are copied
          // as given.
          input.JP("keepalive", connection.Yf("KeepAlive").ToUpper());
        }
        if ((!(TIw.Ou(connection.Yf("RecordToFile"))))) {
          input.JP("recordtofile", connection.Yf("RecordToFile"));
        }
        if ((!(TIw.Ou(connection.Yf("DeveloperToken"))))) {
          input.JP("developertoken", connection.Yf("DeveloperToken"));
        }
        if ((!(TIw.Ou(connection.Yf("ClientCustomerId"))))) {
          input.JP("clientcustomerid", connection.Yf("ClientCustomerId"));
        }
        if ((!(TIw.Ou(connection.Yf("APIVersion"))))) {
          input.JP("apiversion", connection.Yf("APIVersion"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthAccessToken"))))) {
          input.JP("authtoken", connection.Yf("OAuthAccessToken"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthClientId"))))) {
          input.JP("client_id", connection.Yf("OAuthClientId"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthClientSecret"))))) {
          input.JP("client_secret", connection.Yf("OAuthClientSecret"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthRefreshToken"))))) {
          input.JP("refreshtoken", connection.Yf("OAuthRefreshToken"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthLaunchBrowserCmd"))))) {
          input.JP("launch_browser_cmd", connection.Yf("OAuthLaunchBrowserCmd"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTIssuer"))))) {
          input.JP("jwt_issuer", connection.Yf("OAuthJWTIssuer"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTSubject"))))) {
          input.JP("jwt_subject", connection.Yf("OAuthJWTSubject"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTValidityTime"))))) {
          input.JP("jwt_validity_time", connection.Yf("OAuthJWTValidityTime"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTCertType"))))) {
          input.JP("jwt_cert_store_type", connection.Yf("OAuthJWTCertType"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTCert"))))) {
          // OAuthJWTCert is the only setting that also adds oauth_use_jwt "true"; the other JWT
          // settings do not add it.
          input.JP("jwt_cert_store", connection.Yf("OAuthJWTCert"));
          input.JP("oauth_use_jwt", "true");
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTCertPassword"))))) {
          input.JP("jwt_cert_store_password", connection.Yf("OAuthJWTCertPassword"));
        }
        if ((!(TIw.Ou(connection.Yf("OAuthJWTCertSubject"))))) {
          input.JP("jwt_cert_subject", connection.Yf("OAuthJWTCertSubject"));
        }
        if ((!(TIw.Ou(connection.Yf("IncludeMessage"))))) {
          input.JP("IncludeMessage", connection.Yf("IncludeMessage").ToUpper());
        }
        if ((!(TIw.Ou(connection.Yf("InternalConfig"))))) {
          input.JP("internalconfig", connection.Yf("InternalConfig"));
        }
        if ((!(TIw.Ou(connection.Yf("CalendarId"))))) {
          input.JP("CalendarId", connection.Yf("CalendarId"));
        }
        if ((!(TIw.Ou(connection.Yf("DocumentId"))))) {
          input.JP("DocumentId", connection.Yf("DocumentId"));
        }
        if ((!(TIw.Ou(connection.Yf("UseManagedSecurityAPI"))))) {
          input.JP("usemanagedsecurityapi", connection.Yf("UseManagedSecurityAPI"));
        }
        if ((!(TIw.Ou(connection.Yf("ShowDeleted"))))) {
          input.JP("showdeleted", connection.Yf("ShowDeleted"));
        }
        // Called last, after every property above has been handled.
        TIw.en(input, connection);
      }
    }

    /// <summary>
    /// ContactGroups handler: it maps actions onto the contact group operations and pages with a
    /// numeric start index.
    /// </summary>
    internal class TRJ : az, Hw {
      protected internal Tpp currentContext;
      protected internal int maxItems = 0;
      protected internal int rowIndex = 0;
      protected internal string operationName;
      protected internal az operation;
      public string tO() {
        TuY b = new TuY();
        b.SK("<rsb:info                     desc='Perform an operation on contact groups.'>");
        b.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
        b.SK("<output name='id'             desc='Id of the returned entity.' />");
        b.SK("<output name='*'              desc='Entities may be returned with many values.' />");
        b.SK("</rsb:info>");
        string c = b.ToString();
        return c;
      }
      public void tn(Tpp context) {
        operationName = "";
        currentContext = context;
        TMY input = context.qt();
        input.YM(context.qw());
        string action = context.qC("action");
        TRp.N(context, input);
        TRz.e(context, input, "ContactGroups", new string[] {"maxresults","maxitems","startmodifieddate","endmodifieddate","orderby"});
        // Unlike the Calendars handler, the token is read from the context instead of the input,
        // and a token without a colon is used whole as startindex.
        if ((!(TIw.Ou(context.qC("rows@next"))))) {
          string nextToken = context.qC("rows@next");
          if (nextToken.Contains(":")) {
            int separatorIndex = nextToken.LastIndexOf(":");
            // The part before the last colon becomes startindex and the part after restores
            // rowIndex, matching the "<nextindex>:<rowIndex>" shape that tZ writes.
            input.JP("startindex", Tup.x(nextToken, 0, separatorIndex));
            rowIndex = TIw.Op(Tup.L(nextToken, separatorIndex + 1));
          } else {
            input.JP("startindex", nextToken);
          }
        }
        // When the test fails, maxItems keeps its field value, zero unless set earlier.
        if ((!(TIw.Ou(input.Yf("maxitems"))))) {
          maxItems = TIw.Op(input.Yf("MaxItems"));
        }
        if (action.Equals("Get")) {
          // A Get with an Id selects the single-group operation. Its selflink is derived by TIw.v
          // from the Id with the "/base/" and "/full/" arguments, and Merge and Delete do the same
          // for editlink.
          if ((!(TIw.Ou(context.qC("Id"))))) {
            if ((!(TIw.Ou(input.Yf("Id"))))) {
              string id = input.Yf("Id");
              input.JP("selflink", TIw.v(id, "/base/", "/full/"));
            }
            operationName = "googleContactGroupGet";
            operation = new Dcq();
          } else {
            operationName = "googleContactGroupList";
            operation = new DcF();
          }
        } else {
          if (action.Equals("Post")) {
            operationName = "googleContactGroupCreate";
            operation = new DcN();
          } else {
            if (action.Equals("Merge")) {
              if ((!(TIw.Ou(input.Yf("Id"))))) {
                string id = input.Yf("Id");
                input.JP("editlink", TIw.v(id, "/base/", "/full/"));
              }
              operationName = "googleContactGroupUpdate";
              operation = new Dca();
            } else {
              if (action.Equals("Delete")) {
                if ((!(TIw.Ou(input.Yf("Id"))))) {
                  string id = input.Yf("Id");
                  input.JP("editlink", TIw.v(id, "/base/", "/full/"));
                }
                operationName = "googleContactGroupDelete";
                operation = new Dcg();
              } else {
                throw DTg.k("ContactGroupsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
              }
            }
          }
        }
        context.wg(operation, input, this);
      }
      /// <summary>
      /// Copies editlink into Id when TIw.Ou is true for Id but not for editlink. It then applies
      /// the same maxItems and rows@next rules as the Calendars handler, except that a nextindex of
      /// zero or less ends paging.
      /// </summary>
      public void tZ(TMY row) {
        int nextIndex = 0;
        // nextIndex stays 0 when the test fails, which suppresses the token below.
        if ((!(TIw.Ou(row.Yf("nextindex"))))) {
          nextIndex = TIw.Op(row.Yf("nextindex"));
        }
        if ((TIw.Ou(row.Yf("Id")) && (!(TIw.Ou(row.Yf("editlink")))))) {
          row.JP("Id", row.Yf("editlink"));
        }
        rowIndex = (rowIndex + 1);
        if ((!((rowIndex > maxItems) && (!(maxItems == 0))))) {
          if ((!((nextIndex <= 0) || ((rowIndex >= maxItems) && (!(maxItems == 0)))))) {
            // For nextindex 26 at row 25, the token is TIw.OE(26) followed by ":25", which tn
            // later splits at the last colon.
            row.JP("rows@next", (TIw.OE(nextIndex) + (":" + rowIndex)));
          }
          currentContext.qV();
        }
      }
      public TRJ() : base() {
      }
    }

    /// <summary>
    /// Contacts handler: besides choosing the operation, it splits semicolon lists in the input
    /// into indexed typed entries and joins them back on each returned row.
    /// </summary>
    internal class TRM : az, Hw {
      protected internal Tpp currentContext;
      /// <summary>
      /// attributeNames and columnNames are parallel arrays of 21 entries each; position pairs
      /// them, for example email_home with HomeEmailAddresses, so they must stay aligned.
      /// </summary>
      protected internal string[] attributeNames = new string[] {"event_anniversary","event_customtype","event_custom","group","email_home","email_work","email_customtype","email_custom","phonenumber_home","phonenumber_work","phonenumber_mobile","phonenumber_googlevoice","homefax","workfax","pager","phonenumber_customtype","phonenumber_custom","address_home","address_work","address_customtype","address_custom"};
      protected internal string[] columnNames = new string[] {"Anniversaries","CustomEventTypes","CustomEvents","Groups","HomeEmailAddresses","WorkEmailAddresses","CustomEmailAddressTypes","CustomEmailAddresses","HomePhoneNumbers","WorkPhoneNumbers","MobilePhoneNumbers","GoogleVoicePhoneNumbers","HomeFaxes","WorkFaxes","Pagers","CustomPhoneNumberTypes","CustomPhoneNumbers","HomeAddresses","WorkAddresses","CustomAddressTypes","CustomAddresses"};
      /// <summary>
      /// listColumns, listAttributes and listTypes are parallel arrays of 17 entries each, read by
      /// SplitListColumns. HomeEmailAddresses pairs with emailaddress and HOME. An empty attribute
      /// (Groups) sends values to the type key itself, and an empty type marks a custom column.
      /// </summary>
      protected internal string[] listColumns = new string[] {"Anniversaries","CustomEvents","Groups","HomeEmailAddresses","WorkEmailAddresses","CustomEmailAddresses","HomePhoneNumbers","WorkPhoneNumbers","MobilePhoneNumbers","GoogleVoicePhoneNumbers","HomeFaxes","WorkFaxes","Pagers","CustomPhoneNumbers","HomeAddresses","WorkAddresses","CustomAddresses"};
      protected internal string[] listAttributes = new string[] {"event","event","","emailaddress","emailaddress","emailaddress","phonenumber","phonenumber","phonenumber","phonenumber","phonenumber","phonenumber","phonenumber","phonenumber","address","address","address"};
      protected internal string[] listTypes = new string[] {"ANNIVERSARY","","group","HOME","WORK","","HOME","WORK","MOBILE","GOOGLEVOICE","HOMEFAX","WORKFAX","PAGER","","HOME","WORK",""};
      /// <summary>
      /// Type lists that JoinTypedValues walks in array order, so joined types come out grouped in
      /// this order.
      /// </summary>
      protected internal string[] relationTypes = new string[] {"ASSISTANT","BROTHER","CHILD","DOMESTICPARTNER","FATHER","FRIEND","MANAGER","MOTHER","PARENT","PARTNER","REFERREDBY","RELATIVE","SISTER","SPOUSE"};
      protected internal string[] imTypes = new string[] {"GOOGLETALK","AIM","YAHOO","SKYPE","QQ","MSN","ICQ","JABBER"};
      protected internal string[] websiteTypes = new string[] {"HOMEPAGE","BLOG","PROFILE","HOME","WORK","FTP"};
      /// <summary>
      /// Parallel arrays passed to TRO.v on input and TRO.j on rows.
      /// </summary>
      protected internal string[] nameAttributes = new string[] {"givenName","additionalName","familyName","orgname","orgtitle","billinginfo"};
      protected internal string[] nameColumns = new string[] {"FirstName","MiddleName","LastName","OrganizationName","OrganizationTitle","BillingInfo"};
      protected internal string operationName;
      protected internal int maxItems = 0;
      protected internal int rowIndex = 0;
      protected internal az operation;
      public string tO() {
        TuY b = new TuY();
        b.SK("<rsb:info                     desc='Perform an operation on contacts.'>");
        b.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
        b.SK("<output name='id'             desc='Id of the returned entity.' />");
        b.SK("<output name='*'              desc='Entities may be returned with many values.' />");
        b.SK("</rsb:info>");
        string c = b.ToString();
        return c;
      }
      public void tn(Tpp context) {
        this.operationName = "";
        currentContext = context;
        TMY input = context.qt();
        input.YM(context.qw());
        string action = context.qC("action");
        TRp.N(context, input);
        TRz.e(context, input, "Contacts", new string[] {"maxresults","maxitems","startmodifieddate","endmodifieddate","query","orderby"});
        if ((!(TIw.Ou(context.qC("rows@next"))))) {
          string nextToken = context.qC("rows@next");
          if (nextToken.Contains(":")) {
            int separatorIndex = nextToken.LastIndexOf(":");
            input.JP("startindex", Tup.x(nextToken, 0, separatorIndex));
            rowIndex = TIw.Op(Tup.L(nextToken, separatorIndex + 1));
          } else {
            input.JP("startindex", nextToken);
          }
        }
        if ((!(TIw.Ou(input.Yf("maxitems"))))) {
          maxItems = TIw.Op(input.Yf("MaxItems"));
        }
        // A Get with an Id copies the Id to selflink, and Merge and Delete copy it to editlink,
        // without the TIw.v conversion the ContactGroups handler applies.
        if (action.Equals("Get")) {
          if ((!(TIw.Ou(context.qC("Id"))))) {
            this.operationName = "googleContactGet";
            operation = new DcI();
            input.JP("selflink", input.Yf("Id"));
          } else {
            this.operationName = "googleContactList";
            operation = new DcO();
          }
        } else {
          if (action.Equals("Post")) {
            this.operationName = "googleContactCreate";
            operation = new DcS();
          } else {
            if (action.Equals("Merge")) {
              this.operationName = "googleContactUpdate";
              operation = new DcH();
              input.JP("editlink", input.Yf("Id"));
            } else {
              if (action.Equals("Delete")) {
                this.operationName = "googleContactDelete";
                operation = new Dcw();
                input.JP("editlink", input.Yf("Id"));
              } else {
                throw DTg.k("ContactsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
              }
            }
          }
        }
        // These steps run for every action, after the operation is chosen and before wg.
        TRO.v(input, this.nameAttributes, this.nameColumns);
        SplitListColumns(input, this.listAttributes, this.listTypes, this.listColumns);
        this.SplitTypedValues(input, "relation");
        this.SplitTypedValues(input, "website");
        this.SplitTypedValues(input, "im");
        // Checked after splitting, so a count mismatch between a custom types column and its
        // values column stops the request before wg.
        CheckCustomCounts(input, "CustomEventTypes", "CustomEvents");
        CheckCustomCounts(input, "CustomEmailAddressTypes", "CustomEmailAddresses");
        CheckCustomCounts(input, "CustomPhoneNumberTypes", "CustomPhoneNumbers");
        CheckCustomCounts(input, "CustomAddressTypes", "CustomAddresses");
        context.wg(operation, input, this);
      }
      /// <summary>
      /// TRO.c gets attributeNames and columnNames, typed lists are joined into Types and Values
      /// pairs, TRO.j gets the name arrays, and ggl:Id takes editlink. The paging rules are then
      /// the same as in the ContactGroups handler.
      /// </summary>
      public void tZ(TMY row) {
        TRO.c(row, this.attributeNames, this.columnNames);
        JoinTypedValues(row, this.relationTypes, "relation");
        JoinTypedValues(row, this.websiteTypes, "website");
        JoinTypedValues(row, this.imTypes, "im");
        TRO.j(row, this.nameAttributes, this.nameColumns);
        row.JP("ggl:Id", row.Yf("editlink"));
        int nextIndex = 0;
        if ((!(TIw.Ou(row.Yf("nextindex"))))) {
          nextIndex = TIw.Op(row.Yf("nextindex"));
        }
        rowIndex = (rowIndex + 1);
        if ((!((rowIndex > maxItems) && (!(maxItems == 0))))) {
          if ((!((nextIndex <= 0) || ((rowIndex >= maxItems) && (!(maxItems == 0)))))) {
            row.JP("rows@next", (TIw.OE(nextIndex) + (":" + rowIndex)));
          }
          currentContext.qV();
        }
      }
      /// <summary>
      /// Compares Yh of the two columns and throws, naming both, when the results differ; equal
      /// results pass, zero for both included.
      /// </summary>
      private void CheckCustomCounts(TMY input, string typesColumn, string valuesColumn) {
        if ((!(input.Yh(typesColumn) == input.Yh(valuesColumn)))) {
          throw DTg.k("ContactsException", "You must specify the same number of values for both {0} and {1}.", new object[] {typesColumn,valuesColumn});
        }
      }
      /// <summary>
      /// For each column where Yh is above zero, splits its value on ';' and trims each piece.
      /// HomeEmailAddresses "a; b" yields two emailaddress values, each with emailaddresstype HOME.
      /// Columns sharing an attribute, like the three email columns, feed the same keys, and the
      /// position argument is Yh of that key at each call.
      /// </summary>
      private void SplitListColumns(TMY input, string[] attributes, string[] types, string[] columns) {
        for (int column = 0;
        column < attributes.Length; column = (column + 1)) {
          if ((input.Yh(columns[column]) > 0)) {
            string[] values = input.Yf(columns[column]).Split(';');
            for (int index = 0;
            index < values.Length; index = (index + 1)) {
              if ((attributes[column].Equals(""))) {
                input.wB(types[column], values[index].Trim(), input.Yh(types[column]));
              } else {
                if ((types[column].Equals(""))) {
                  // The key is "Custom" + attribute + "Types". A null value gives an empty list,
                  // so any values then fail the check below.
                  string customTypesValue = input.Yf(("Custom" + (attributes[column] + "Types")));
                  string[] customTypes = (customTypesValue == null) ? new string[0] : customTypesValue.Split(';');
                  // Fewer custom types than values throws. Extra types are ignored, because only
                  // indexes below values.Length are read.
                  if ((customTypes.Length < values.Length)) {
                    throw DTg.k("ContactsException", "You must specify the same number of values for both {0} and {1}.", new object[] {("Custom" + (attributes[column] + "Types")),columns[column]});
                  }
                  input.wB((attributes[column] + "type"), customTypes[index].Trim(), input.Yh((attributes[column] + "type")));
                  input.wB(attributes[column], values[index].Trim(), input.Yh(attributes[column]));
                } else {
                  input.wB((attributes[column] + "type"), types[column], input.Yh((attributes[column] + "type")));
                  input.wB(attributes[column], values[index].Trim(), input.Yh(attributes[column]));
                }
              }
            }
          }
        }
      }
      /// <summary>
      /// Runs only when TIw.Ou is false for both nameTypes and nameValues; their split lists must
      /// be the same length. relationTypes "MOTHER; FRIEND" with relationValues "X; Y" gives two
      /// trimmed relationtype and relation pairs, while a third value without a type throws.
      /// </summary>
      private void SplitTypedValues(TMY input, string name) {
        if ((!TIw.Ou(input.Yf((name + "Types"))) && !TIw.Ou(input.Yf((name + "Values"))))) {
          string[] types = input.Yf((name + "Types")).Split(';');
          string[] values = input.Yf((name + "Values")).Split(';');
          if ((!(types.Length == values.Length))) {
            throw DTg.k("ContactsException", "{0}Types and {1}Values are not the same length.", new object[] {name,name});
          }
          int count = types.Length;
          for (int index = 0;
          index < count; index = (index + 1)) {
            input.wB((name + "type"), types[index].Trim(), input.Yh((name + "type")));
            input.wB(name, values[index].Trim(), input.Yh(name));
          }
        }
      }
      /// <summary>
      /// Builds "; "-separated nameTypes and nameValues from the row. It first takes entries under
      /// name_&lt;type&gt; for each known type, in knownTypes order, then the custom pairs. One
      /// website_homepage and two website_blog entries give websiteTypes "HOMEPAGE; BLOG; BLOG".
      /// </summary>
      private void JoinTypedValues(TMY row, string[] knownTypes, string name) {
        string types = "";
        string values = "";
        for (int typeIndex = 0;
        typeIndex < knownTypes.Length; typeIndex = (typeIndex + 1)) {
          int count = row.Yh((name + ("_" + knownTypes[typeIndex].ToLower())));
          if ((count > 0)) {
            for (int index = 0;
            index < count; index = (index + 1)) {
              // Both strings get a separator whenever types is non-empty, which keeps the n-th
              // type aligned with the n-th value.
              if ((types.Length > 0)) {
                types = (types + "; ");
                values = (values + "; ");
              }
              types = (types + knownTypes[typeIndex]);
              values = (values + row.Jn((name + ("_" + knownTypes[typeIndex].ToLower())), index));
            }
          }
        }
        // Custom pairs are added only when Yh is above zero for both customtype and custom; the
        // loop runs over the customtype value.
        if (((row.Yh((name + "_customtype")) > 0) && (row.Yh((name + "_custom")) > 0))) {
          int customCount = row.Yh((name + "_customtype"));
          for (int index = 0;
          index < customCount; index = (index + 1)) {
            if ((types.Length > 0)) {
              types = (types + "; ");
              values = (values + "; ");
            }
            types = (types + row.Jn((name + "_customtype"), index));
            values = (values + row.Jn((name + "_custom"), index));
          }
        }
        // Nothing is written when no typed entries were found.
        if ((types.Length > 0)) {
          row.JP((name + "Types"), types);
          row.JP((name + "Values"), values);
        }
      }
      public TRM() : base() {
      }
    }

    /// <summary>
    /// Directions handler: it supports only Get, sets origin and destination from location or
    /// address columns, and renames returned fields.
    /// </summary>
    internal class TRv : az, Hw {
      protected internal Tpp currentContext;
      protected internal int rowCount = 0;
      protected internal TMY input;
      public string tO() {
        TuY b = new TuY();
        b.SK("<rsb:info                     desc='Returns Google directions for a specified origin and destination.'>");
        b.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
        b.SK("<output name='id'             desc='Id of the returned entity.' />");
        b.SK("<output name='*'              desc='Entities may be returned with many values.' />");
        b.SK("</rsb:info>");
        string c = b.ToString();
        return c;
      }
      public void tn(Tpp context) {
        currentContext = context;
        input = context.qt();
        input.YM(context.qw());
        TRp.N(context, input);
        TRz.e(context, input, "Directions", new string[] {"maxitems"});
        string action;
        action = context.qC("action");
        if (action.Equals("Get")) {
          // Each endpoint needs a location or an address, and the location wins when TIw.Ou is
          // false for it.
          if ((TIw.Ou(input.Yf("StartAddress")) && TIw.Ou(input.Yf("StartLocation")))) {
            throw DTg.k("DirectionsException", "You must specify either a StartAddress or a StartLocation.", new object[0]);
          }
          if ((!(TIw.Ou(input.Yf("StartLocation"))))) {
            input.JP("origin", input.Yf("StartLocation"));
          } else {
            input.JP("origin", input.Yf("StartAddress"));
          }
          if ((TIw.Ou(input.Yf("EndAddress")) && TIw.Ou(input.Yf("EndLocation")))) {
            throw DTg.k("DirectionsException", "You must specify either an EndAddress or EndLocation.", new object[0]);
          }
          if ((!(TIw.Ou(input.Yf("EndLocation"))))) {
            input.JP("destination", input.Yf("EndLocation"));
          } else {
            input.JP("destination", input.Yf("EndAddress"));
          }
          if ((!(TIw.Ou(input.Yf("TravelMode"))))) {
            // TravelMode and OptimizeWaypoints are upper-cased before being added.
            input.JP("mode", input.Yf("TravelMode").ToUpper());
          }
          if ((!(TIw.Ou(input.Yf("OptimizeWaypoints"))))) {
            input.JP("waypoints_optimize", input.Yf("OptimizeWaypoints").ToUpper());
          }
        } else {
          // Every action other than Get is refused, including Post, Merge and Delete.
          throw DTg.k("DirectionsException", "This action is not supported. This table supports only SELECT statements.", new object[0]);
        }
        context.wg(new DTB(), input, this);
      }
      /// <summary>
      /// Reads maxItems from the stored input on every row, then copies the snake_case fields
      /// present on the row to column names. No rows@next token is written, so this table does not
      /// page across requests.
      /// </summary>
      public void tZ(TMY row) {
        // With maxItems 2, the first two rows pass and later rows are skipped, since rowCount
        // grows only for rows that pass. With 0 or less, every row passes.
        int maxItems = TIw.m(input.Yf("maxItems"), 0);
        if ((!((maxItems > 0) && (rowCount >= maxItems)))) {
          rowCount = (rowCount + 1);
          if ((!(TIw.Ou(row.Yf("start_address"))))) {
            row.JP("StartAddress", row.Yf("start_address"));
          }
          if ((!(TIw.Ou(row.Yf("end_address"))))) {
            row.JP("EndAddress", row.Yf("end_address"));
          }
          if ((!(TIw.Ou(row.Yf("start_location"))))) {
            row.JP("StartLocation", row.Yf("start_location"));
          }
          if ((!(TIw.Ou(row.Yf("end_location"))))) {
            row.JP("EndLocation", row.Yf("end_location"));
          }
          if ((!(TIw.Ou(row.Yf("step_html_instructions"))))) {
            row.JP("StepHTMLInstructions", row.Yf("step_html_instructions"));
          }
          if ((!(TIw.Ou(row.Yf("step_distance"))))) {
            row.JP("StepDistance", row.Yf("step_distance"));
          }
          if ((!(TIw.Ou(row.Yf("step_duration"))))) {
            row.JP("StepDuration", row.Yf("step_duration"));
          }
          if ((!(TIw.Ou(row.Yf("step_start_location"))))) {
            row.JP("StepStartLocation", row.Yf("step_start_location"));
          }
          if ((!(TIw.Ou(row.Yf("step_end_location"))))) {
            row.JP("StepEndLocation", row.Yf("step_end_location"));
          }
          if ((!(TIw.Ou(row.Yf("travel_mode"))))) {
            row.JP("TravelMode", row.Yf("travel_mode"));
          }
          currentContext.qV();
        }
      }
      public TRv() : base() {
      }
    }
}

/*
 * Four handlers built on ApiClientBase each turn named inputs into one HTTP call and turn the JSON
 * reply back into output rows. One lists calendar-list entries with optional paging and filters,
 * one updates a calendar-list entry with reminders and display flags, one lists user settings, and
 * one updates calendar metadata. Each handler sends its request through the inherited this.u,
 * parses the reply with a fresh JsonNavigator held in the inherited cws field, and copies the
 * field names and values into parameters through Pe. ConnectorBase configures a ConnectorRequest
 * from the token, timeout, proxy, firewall and internalconfig inputs, and can log each exchange to
 * a file with authorization headers redacted. PermissionAdder and FolderCreator call Configure
 * first, set request properties, make one call between LogRequest and a finally-guarded
 * LogResponse, and report Success. Each GetDescription returns rsb:info markup that lists the
 * inputs and outputs of its handler.
 */
using System;
using App.Buffers;

namespace App.Buffers
{
  /// <summary>
  /// Reads one page of calendar-list entries and writes one output row per returned item, with
  /// nested default reminders flattened into numbered-style output names.
  /// </summary>
  internal class CalendarListReader : ApiClientBase, IApiHandler
  {
    /// <summary>
    /// Builds the query string from the optional inputs and sends it with no body. It then walks
    /// /json/items by one-based index and emits each item's fields, its flattened reminders and the
    /// page token before closing the row.
    /// </summary>
    public void Execute(IRequestParameters parameters)
    {
      ((IRequestContext)this).V = parameters;
      string url;
      string uri;
      JsonObject query;
      string maxResults;
      string minAccessRole;
      string pageToken;
      string showHidden;
      TextBuilder queryString;
      IKeyCursor keys;
      string response;
      string nextPageToken;
      int itemCount;

      if (StringHelper.n())
      {
        StringHelper.nG(parameters, null);
      }

      url = this.u(parameters, ApiClientBase.V);
      uri = ApiClientBase.r;

      // The input names are lowercase but the query keys keep the API's camelCase spelling. Each
      // of maxresults, minaccessrole and pagetoken is added only when StringHelper.wA returns
      // false for its value.
      query = new JsonObject();
      maxResults = parameters.bM("maxresults");

      if (!StringHelper.wA(maxResults))
      {
        query.u("maxResults", maxResults);
      }

      minAccessRole = parameters.bM("minaccessrole");

      if (!StringHelper.wA(minAccessRole))
      {
        query.u("minAccessRole", minAccessRole);
      }

      pageToken = parameters.bM("pagetoken");

      if (!StringHelper.wA(pageToken))
      {
        query.u("pageToken", pageToken);
      }

      showHidden = parameters.bM("showhidden");
      // Unlike the other three keys, showHidden is added on every call, so the query string always
      // contains at least one pair and always starts with "?".
      query.u("showHidden", StringHelper.wK(StringHelper.i(showHidden, false)).ToLower());
      queryString = new TextBuilder();
      keys = query.p();

      // Pairs are joined in the order keys.bj() yields them. The first pair gets "?" because
      // queryString.Q() is still zero, and every later pair gets "&". For example, maxresults 10
      // with showhidden false gives "?maxResults=10&showHidden=false" when the keys come out in
      // that order.
      while (keys.bU())
      {
        string key = (string)keys.bj();
        string value = (string)query.u(key);

        if (queryString.Q() == 0)
        {
          queryString.Wg("?");
        }
        else
        {
          queryString.Wg("&");
        }

        queryString.Wg(key).Wg("=").Wg(value);
      }

      // The query string is appended to the shared base path in ApiClientBase.r, so uri is that
      // path alone only if the loop produced nothing.
      uri = uri + queryString.ToString();
      response = "";

      try
      {
        // The read passes ApiConstants.r with a null body, while the update handlers pass
        // ApiConstants.O with a JSON body and a content type.
        response = this.u(ApiConstants.r, null, url, uri);
      }
      catch (ApiException e)
      {
        if (!StringHelper.wA(response))
        {
          throw new ApiResponseException(response);
        }

        this.J(e);
      }

      // A new navigator is created on every Execute, and its options are set before r(response) is
      // given the reply text, so nothing carries over from an earlier call.
      this.cws = new JsonNavigator();
      this.cws.G(true);
      this.cws.X("CacheContent=true");
      this.cws.X("ReturnRawString=false");

      this.cws.r(response);
      // The token is read once from the top level before stepping into the items, and it is then
      // written into every item row.
      nextPageToken = this.v("/json/nextPageToken/");
      this.cws.D("/json/items");
      itemCount = this.cws.D();

      // Item indices in the path start at 1, while the field indices used with c and B below start
      // at 0.
      for (int item = 1; item <= itemCount; item++)
      {
        this.cws.D("/json/items/[" + item + "]");

        // This bound calls cws.D() again on every pass, and c(field) and B(field) take no path.
        // The loop therefore relies on each D(path) call inside the reminders branch being matched
        // by one of the D("..") calls.
        for (int field = 0; field < this.cws.D(); field++)
        {
          string value = this.cws.c(field);
          string name = this.cws.B(field);

          // Each reminder attribute is emitted as "reminders" + name + "#". For example, method
          // "popup" and minutes "10" become remindersmethod# = popup and remindersminutes# = 10,
          // once per reminder in the same row.
          if (name.Equals("defaultReminders"))
          {
            this.cws.D("/json/items/[" + item + "]/defaultReminders");

            for (int reminder = 1; reminder <= this.cws.D(); reminder++)
            {
              this.cws.D("/json/items/[" + item + "]/defaultReminders/[" + reminder + "]");

              for (int attribute = 0; attribute < this.cws.D(); attribute++)
              {
                string reminderValue = this.cws.c(attribute);
                string reminderName = this.cws.B(attribute);
                parameters.Pe("reminders" + reminderName + "#", reminderValue);
              }

              this.cws.D("..");
            }

            // This D("..") and the one inside the reminder loop pair with the two descents above,
            // returning to the item's level for the next field.
            this.cws.D("..");
          }
          else
          {
            parameters.Pe(name, value);
          }
        }

        // When the reply has no items, this loop never runs, so no rows are written and the
        // next-page token is not reported.
        parameters.Pe("nextpagetoken", nextPageToken);
        // Ph is called once per item with a one-based label such as "Calendar List 3".
        parameters.Ph("Calendar List " + item, null);
      }
    }
    /// <summary>
    /// The seven ApiConstants fragments are appended in the same order by all four ApiClientBase
    /// handlers. The output names listed below are the lowercase forms that callers expect,
    /// including the reminders# names built in Execute.
    /// </summary>
    public string GetDescription()
    {
      TextBuilder builder = new TextBuilder();
      builder.Wg("<rsb:info desc='List calendars on the user&apos;s calendar list.'>");
      builder.Wg(ApiConstants.s);
      builder.Wg(ApiConstants.x);
      builder.Wg(ApiConstants.J);
      builder.Wg(ApiConstants.i);
      builder.Wg(ApiConstants.cwn);
      builder.Wg(ApiConstants.G);
      builder.Wg(ApiConstants.C);
      builder.Wg("<input name=maxresults         desc='Maximum number of entries returned on one result page.'/>");
      builder.Wg("<input name=minaccessrole      desc='The minimum access role for the user in the returned entires. Optional. The default is no restriction.' values='freeBusyReader,owner,reader,writer' />");
      builder.Wg("<input name=pagetoken          desc='Token specifying which result page to return.'/>");
      builder.Wg("<input name=showhidden         desc='Whether to show hidden entries. Optional. The default is False.' default='false'/>");
      builder.Wg("<output name=kind              desc='The type of the resource.'/>");
      builder.Wg("<output name=id                desc='The identifier of the calendar.'/>");
      builder.Wg("<output name=etag              desc='The ETag of the resource.'/>");
      builder.Wg("<output name=summary           desc='Title of the calendar. Read-only.'/>");
      builder.Wg("<output name=description       desc='Description of the calendar. Optional. Read-only.'/>");
      builder.Wg("<output name=location          desc='Geographic location of the calendar as free-form text. Optional. Read-only.'/>");
      builder.Wg("<output name=timezone          desc='The time zone of the calendar. Optional. Read-only.'/>");
      builder.Wg("<output name=summaryoverride   desc='The summary that the authenticated user has set for this calendar.'/>");
      builder.Wg("<output name=colorid           desc='The color of the calendar. This is an ID referring to an entry in the \"calendar\" section of the colors definition (see the \"colors\" endpoint).'/>");
      builder.Wg("<output name=hidden            desc='Whether the calendar has been hidden from the list.'/>");
      builder.Wg("<output name=selected          desc='Whether the calendar content shows up in the calendar UI.'/>");
      builder.Wg("<output name=accessrole        desc='The effective access role that the authenticated user has on the calendar.'/>");
      builder.Wg("<output name=remindersmethod#  desc='The method used by this reminder.'/>");
      builder.Wg("<output name=remindersminutes# desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
      builder.Wg("<output name=nextpagetoken     desc='The token that can be used to request the next page of this result.'/>");
      builder.Wg("</rsb:info>");
      string s = builder.ToString();
      return s;
    }

  }

  /// <summary>
  /// Updates one calendar-list entry by id, sending only the fields that were supplied, then copies
  /// the returned entry into a single output row.
  /// </summary>
  internal class CalendarListUpdater : ApiClientBase, IApiHandler
  {
    public void Execute(IRequestParameters parameters)
    {
      ((IRequestContext)this).V = parameters;
      string id;
      int methodCount; int minutesCount;
      string url;
      string uri;
      JsonArray reminders;
      bool clearReminders;
      JsonObject body;
      string colorId; string hidden; string selected; string summaryOverride; string json; string response;
      int fieldCount;

      if (StringHelper.n())
      {
        StringHelper.nG(parameters, null);
      }

      // The id is checked before any URL is built or request is sent, so a missing id fails
      // without network traffic.
      id = parameters.bM("id");

      if (StringHelper.wA(id))
      {
        throw ErrorFactory.m("ListUpdateException", "The Id must be specified.", new object[0]);
      }

      // The two reminder lists are paired by index. Two methods with one minutes value, for
      // example, is rejected here before any reminder is examined.
      methodCount = parameters.bS("remindersmethod");
      minutesCount = parameters.bS("remindersminutes");

      if (methodCount != minutesCount)
      {
        throw new ApiResponseException("The remindersmethod and remindersminutes must be equal.");
      }

      url = this.u(parameters, ApiClientBase.V);
      // The entry path is the calendar-list base ApiClientBase.r followed by the id after it
      // passes through StringHelper.wQ.
      uri = ApiClientBase.r + "/" + StringHelper.wQ(id);
      reminders = new JsonArray();
      clearReminders = false;

      for (int index = 0; index < methodCount; index++)
      {
        JsonObject reminder = new JsonObject();
        // The method is lowercased before the check, so "Email" and "SMS" pass and are sent in
        // lowercase. Any other value throws at its index.
        string method = parameters.aZ("remindersmethod", index).ToLower();

        if (!(method.Equals("email") || method.Equals("popup") || method.Equals("sms")))
        {
          throw ErrorFactory.m("ListUpdateException", "Only Email, Popup, or SMS are valid inputs for the RemindersMethod.", new object[0]);
        }

        string minutes = parameters.aZ("remindersminutes", index);
        int minutesValue = IntParser.l(minutes);

        // A negative minutes value stops the loop but keeps the reminders already collected.
        // Minutes 10 then -1 sends one reminder, and -1 first sends an empty defaultReminders
        // array. Any reminders after the negative one are dropped.
        if (minutesValue < 0)
        {
          clearReminders = true;
          break;
        }

        reminder.u("method", method);
        // The original minutes text is stored, not the parsed minutesValue, which is used only for
        // the sign test.
        reminder.u("minutes", minutes);
        reminders.Add(reminder);
      }

      body = new JsonObject();
      body.u("id", id);

      // When no reminder inputs are given, defaultReminders is omitted. An empty array is sent
      // only when a negative minutes value was seen first.
      if (reminders.Q() > 0 || clearReminders)
      {
        body.u("defaultReminders", reminders);
      }

      colorId = parameters.bM("colorid");

      if (!StringHelper.wA(colorId))
      {
        body.u("colorId", colorId);
      }

      hidden = parameters.bM("hidden");

      if (!StringHelper.wA(hidden))
      {
        // hidden and selected are written only when supplied, using the same lowercased
        // StringHelper.wK form as showHidden in the list call.
        body.u("hidden", StringHelper.wK(StringHelper.i(hidden, false)).ToLower());
      }

      selected = parameters.bM("selected");

      if (!StringHelper.wA(selected))
      {
        body.u("selected", StringHelper.wK(StringHelper.i(selected, false)).ToLower());
      }

      summaryOverride = parameters.bM("summaryoverride");

      if (!StringHelper.wA(summaryOverride))
      {
        body.u("summaryOverride", summaryOverride);
      }

      json = this.n(body);
      response = "";

      try
      {
        // The body produced by this.n(body) is sent with content type application/json, and the
        // reply is read back below.
        response = this.u(ApiConstants.O, json, url, uri, "application/json");
      }
      catch (ApiException e)
      {
        if (!StringHelper.wA(response))
        {
          throw new ApiResponseException(response);
        }

        this.J(e);
      }

      this.cws = new JsonNavigator();
      this.cws.G(true);
      this.cws.X("CacheContent=true");
      this.cws.X("ReturnRawString=false");

      this.cws.r(response);
      // The reply is a single entry at the top level rather than an items array, so the fields are
      // read from /json/ with the same reminder flattening and ".." balancing as the list handler.
      this.cws.D("/json/");
      fieldCount = this.cws.D();

      for (int field = 0; field < fieldCount; field++)
      {
        string value = this.cws.c(field);
        string name = this.cws.B(field);

        if (name.Equals("defaultReminders"))
        {
          this.cws.D("/json/defaultReminders");

          for (int reminder = 1; reminder <= this.cws.D(); reminder++)
          {
            this.cws.D("/json/defaultReminders/[" + reminder + "]");

            for (int attribute = 0; attribute < this.cws.D(); attribute++)
            {
              string reminderValue = this.cws.c(attribute);
              string reminderName = this.cws.B(attribute);
              parameters.Pe("reminders" + reminderName + "#", reminderValue);
            }

            this.cws.D("..");
          }

          this.cws.D("..");
        }
        else
        {
          parameters.Pe(name, value);
        }
      }

      // The row label uses the input id, not a value from the reply.
      parameters.Ph("Update Calendar List " + id, null);
    }
    /// <summary>
    /// The inputs list the reminder pairs with "#" to show that they repeat, matching the indexed
    /// reads through parameters.aZ in Execute.
    /// </summary>
    public string GetDescription()
    {
      TextBuilder builder = new TextBuilder();
      builder.Wg("<rsb:info desc='Updates a calendar on the user&apos;s calendar list.'>");
      builder.Wg(ApiConstants.s);
      builder.Wg(ApiConstants.x);
      builder.Wg(ApiConstants.J);
      builder.Wg(ApiConstants.i);
      builder.Wg(ApiConstants.cwn);
      builder.Wg(ApiConstants.G);
      builder.Wg(ApiConstants.C);
      builder.Wg("<input name=id                 desc='The calendar identifier.' required=true />");
      builder.Wg("<input name=remindersmethod#   desc='The method used by this reminder. \"email\" - Reminders are sent via email. \"sms\" - Reminders are sent via SMS. \"popup\" - Reminders are sent via a UI popup.' values='Email,SMS,Popup' />");
      builder.Wg("<input name=remindersminutes#  desc='The number of minutes before the start of the event when the reminder should trigger.' />");
      builder.Wg("<input name=colorid            desc='The color of the calendar. This is an ID referring to an entry in the \"calendar\" section of the colors definition (see the \"colors\" endpoint).'/>");
      builder.Wg("<input name=hidden             desc='Whether the calendar has been hidden from the list. The default is False.' default='false'/>");
      builder.Wg("<input name=selected           desc='Whether the calendar content shows up in the calendar UI. The default is False.' default='false'/>");
      builder.Wg("<input name=summaryoverride    desc='The summary that the authenticated user has set for this calendar.'/>");
      builder.Wg("<output name=kind              desc='The type of the resource.'/>");
      builder.Wg("<output name=id                desc='The identifier of the calendar.'/>");
      builder.Wg("<output name=etag              desc='The ETag of the resource.'/>");
      builder.Wg("<output name=summary           desc='Title of the calendar. Read-only.'/>");
      builder.Wg("<output name=description       desc='Description of the calendar. Optional. Read-only.'/>");
      builder.Wg("<output name=location          desc='Geographic location of the calendar as free-form text. Optional. Read-only.'/>");
      builder.Wg("<output name=timezone          desc='The time zone of the calendar. Optional. Read-only.'/>");
      builder.Wg("<output name=summaryoverride   desc='The summary that the authenticated user has set for this calendar.'/>");
      builder.Wg("<output name=colorid           desc='The color of the calendar. This is an ID referring to an entry in the \"calendar\" section of the colors definition (see the \"colors\" endpoint).'/>");
      builder.Wg("<output name=hidden            desc='Whether the calendar has been hidden from the list.'/>");
      builder.Wg("<output name=selected          desc='Whether the calendar content shows up in the calendar UI.'/>");
      builder.Wg("<output name=accessrole        desc='The effective access role that the authenticated user has on the calendar.'/>");
      builder.Wg("<output name=remindersmethod#  desc='The method used by this reminder.'/>");
      builder.Wg("<output name=remindersminutes# desc='Number of minutes before the start of the event when the reminder should trigger.'/>");
      builder.Wg("</rsb:info>");
      string s = builder.ToString();
      return s;
    }

  }

  /// <summary>
  /// Lists all user settings and writes one row per setting, with each setting's fields copied as
  /// they come.
  /// </summary>
  internal class SettingsReader : ApiClientBase, IApiHandler
  {
    public void Execute(IRequestParameters parameters)
    {
      ((IRequestContext)this).V = parameters;
      string url;
      string uri;
      string response;

      if (StringHelper.n())
      {
        StringHelper.nG(parameters, null);
      }

      url = this.u(parameters, ApiClientBase.V);
      // This call sends no query string and no body, only the settings path ApiClientBase.cwr.
      uri = ApiClientBase.cwr;

      response = "";

      try
      {
        response = this.u(ApiConstants.r, null, url, uri);
      }
      catch (ApiException e)
      {
        if (!StringHelper.wA(response))
        {
          throw new ApiResponseException(response);
        }

        this.J(e);
      }

      this.cws = new JsonNavigator();
      this.cws.G(true);
      this.cws.X("CacheContent=true");
      this.cws.X("ReturnRawString=false");
      this.cws.r(response);
      this.cws.D("/json/items");

      // Unlike the list handler, the count is re-read through cws.D() on every pass, and each item
      // is entered with a relative "./[n]" path. Each pass must therefore end with the D("..")
      // below so that the next pass starts from /json/items again.
      for (int item = 1; item <= this.cws.D(); item++)
      {
        this.cws.D("./[" + item + "]");

        for (int field = 0; field < this.cws.D(); field++)
        {
          string name = this.cws.B(field);
          string value = this.cws.c(field);
          parameters.Pe(name, value);
        }

        // The row is closed before stepping back out, and each label is numbered from 1, for
        // example "Setting 1".
        parameters.Ph("Setting " + item, null);
        this.cws.D("..");
      }
    }
    public string GetDescription()
    {
      TextBuilder builder = new TextBuilder();
      builder.Wg("<rsb:info desc='List all user settings for the authenticated user.'>");
      builder.Wg(ApiConstants.s);
      builder.Wg(ApiConstants.x);
      builder.Wg(ApiConstants.J);
      builder.Wg(ApiConstants.i);
      builder.Wg(ApiConstants.cwn);
      builder.Wg(ApiConstants.G);
      builder.Wg(ApiConstants.C);
      builder.Wg("<output name=kind           desc='Type of the resource (\"calendar#setting\").'/>");
      builder.Wg("<output name=etag           desc='ETag of the resource.'/>");
      builder.Wg("<output name=id             desc='Name of the user setting.'/>");
      builder.Wg("<output name=value          desc='Value of the user setting. The format of the value depends on the ID of the setting.'/>");
      builder.Wg("</rsb:info>");
      string s = builder.ToString();
      return s;
    }

  }

  /// <summary>
  /// Updates a calendar's summary, description, location and time zone by id, then copies the
  /// returned top-level fields into one row.
  /// </summary>
  internal class CalendarUpdater : ApiClientBase, IApiHandler
  {
    public void Execute(IRequestParameters parameters)
    {
      ((IRequestContext)this).V = parameters;
      string id;
      string url;
      string uri;
      JsonObject body;
      string summary;
      string description;
      string location; string timezone;
      string json;
      string response;
      int fieldCount;

      if (StringHelper.n())
      {
        StringHelper.nG(parameters, null);
      }

      id = parameters.bM("id");

      if (StringHelper.wA(id))
      {
        throw ErrorFactory.m("UpdateException", "The Id must be specified.", new object[0]);
      }

      url = this.u(parameters, ApiClientBase.V);
      // This handler uses the base path ApiClientBase.D, not the calendar-list path r used by
      // CalendarListUpdater.
      uri = ApiClientBase.D + "/" + StringHelper.wQ(id);
      body = new JsonObject();
      summary = parameters.bM("summary");
      description = parameters.bM("description");
      location = parameters.bM("location");
      timezone = parameters.bM("timezone");

      // Each field is added only when StringHelper.wA returns false for it. If none is supplied,
      // an empty JSON object is sent. The timezone input is sent under the key timeZone.
      if (!StringHelper.wA(summary))
      {
        body.u("summary", summary);
      }

      if (!StringHelper.wA(description))
      {
        body.u("description", description);
      }

      if (!StringHelper.wA(location))
      {
        body.u("location", location);
      }

      if (!StringHelper.wA(timezone))
      {
        body.u("timeZone", timezone);
      }

      json = this.n(body);
      response = "";

      try
      {
        response = this.u(ApiConstants.O, json, url, uri, "application/json");
      }
      catch (ApiException e)
      {
        if (!StringHelper.wA(response))
        {
          throw new ApiResponseException(response);
        }

        this.J(e);
      }

      this.cws = new JsonNavigator();
      this.cws.G(true);
      this.cws.X("CacheContent=true");
      this.cws.X("ReturnRawString=false");
      this.cws.r(response);
      this.cws.D("/json");
      // Only top-level fields are copied, with no nested handling, and the names are written as
      // the reply spells them.
      fieldCount = this.cws.D();

      for (int field = 0; field < fieldCount; field++)
      {
        string value = this.cws.c(field);
        string name = this.cws.B(field);
        parameters.Pe(name, value);
      }

      // The label uses the summary input, so when no summary was supplied the label carries no
      // title.
      parameters.Ph("Update Calendar " + summary, null);
    }

    public string GetDescription()
    {
      TextBuilder builder = new TextBuilder();
      builder.Wg("<rsb:info desc='Updates metadata for a calendar.'>");
      builder.Wg(ApiConstants.s);
      builder.Wg(ApiConstants.x);
      builder.Wg(ApiConstants.J);
      builder.Wg(ApiConstants.i);
      builder.Wg(ApiConstants.cwn);
      builder.Wg(ApiConstants.G);
      builder.Wg(ApiConstants.C);
      builder.Wg("<input name=id             desc='The calendar identifier.' required=true />");
      builder.Wg("<input name=summary        desc='Title of the calendar.'/>");
      builder.Wg("<input name=description    desc='Description of the calendar.'/>");
      builder.Wg("<input name=location       desc='Geographic location of the calendar as free-form text.'/>");
      builder.Wg("<input name=timezone       desc='The time zone of the calendar.'/>");
      builder.Wg("<output name=kind          desc='The type of the resource.'/>");
      builder.Wg("<output name=id            desc='The calendar identifier.'/>");
      builder.Wg("<output name=etag          desc='The ETag of the resource.'/>");
      builder.Wg("<output name=summary       desc='Title of the calendar.'/>");
      builder.Wg("<output name=description   desc='Description of the calendar.'/>");
      builder.Wg("<output name=location      desc='Geographic location of the calendar as free-form text.'/>");
      builder.Wg("<output name=timezone      desc='The time zone of the calendar.'/>");
      builder.Wg("</rsb:info>");
      string s = builder.ToString();
      return s;
    }
  }

  /// <summary>
  /// Shared connection setup for the handlers built on ConnectorRequest. It holds the request, the
  /// token and the parameter schema, and provides file logging of each exchange.
  /// </summary>
  internal class ConnectorBase : IRequestContext, IConnectorCallbacks
  {

    /// <summary>
    /// Must run before any other use of Request, because Request is null until this line. Each call
    /// replaces Request with a new ConnectorRequest, so settings from earlier calls do not carry
    /// over.
    /// </summary>
    public void Configure(IRequestParameters parameters)
    {
      this.Request = new ConnectorRequest();
      this.Request.X(this);
      this.V = parameters;
      int timeout;
      string authScheme;
      string proxyAuthToken;
      string proxySslType;
      string firewallServer;
      string firewallUser;
      string firewallType;

      // OAuthAccessToken takes precedence over authtoken. If neither is supplied, setup stops with
      // an exception before any request setting is made.
      if (!StringHelper.wA(parameters.bM("OAuthAccessToken")))
      {
        this.AccessToken = parameters.bM("OAuthAccessToken");
      }
      else if (!StringHelper.wA(parameters.bM("authtoken")))
      {
        this.AccessToken = parameters.bM("authtoken");
      }
      else
      {
        throw ConnectorExceptionFactory.J("Google Drive Exception", "You must supply the OAuthAccessToken.", new object[0]);
      }

      // The token is passed with a "Bearer " prefix.
      this.Request.y("Bearer " + this.AccessToken);
      // Only a parsed value greater than zero is passed to XA. Zero or a negative result leaves
      // the request's own timeout unchanged.
      timeout = IntParser.l(this.V.bM("timeout"));

      if (timeout > 0)
      {
        this.Request.XA(timeout);
      }

      // This is an exact, case-sensitive comparison with lowercase "true".
      if (this.V.bM("proxy_auto").Equals("true"))
      {
        this.Request.XG("RaiseProxyReadErrors=false");
        this.Request.XG("ProxyAutoDetect=true");
      }

      // Manual proxy settings apply only when proxy_server is given and auto-detection is not on.
      // ProxyPort is always sent inside this block, even when proxy_port is blank.
      if (!StringHelper.wA(this.V.bM("proxy_server")) && !this.V.bM("proxy_auto").Equals("true"))
      {
        this.Request.XG("ProxyServer=" + this.V.bM("proxy_server"));
        this.Request.XG("ProxyPort=" + this.V.bM("proxy_port"));
        authScheme = this.V.bM("proxy_authscheme");

        // The mapping is basic 0, digest 1, proprietary 2, none 3, ntlm 4. A value that matches no
        // branch sends no ProxyAuthScheme setting.
        if (!StringHelper.wA(authScheme))
        {
          if (StringMatcher.A(authScheme, "basic"))
          {
            this.Request.XG("ProxyAuthScheme=" + 0);
          }
          else if (StringMatcher.A(authScheme, "digest"))
          {
            this.Request.XG("ProxyAuthScheme=" + 1);
          }
          else if (StringMatcher.A(authScheme, "proprietary"))
          {
            this.Request.XG("ProxyAuthScheme=" + 2);
          }
          else if (StringMatcher.A(authScheme, "none"))
          {
            this.Request.XG("ProxyAuthScheme=" + 3);
          }
          else if (StringMatcher.A(authScheme, "ntlm"))
          {
            this.Request.XG("ProxyAuthScheme=" + 4);
          }
        }

        if (!StringHelper.wA(this.V.bM("proxy_user")))
        {
          this.Request.XG("ProxyUser=" + this.V.bM("proxy_user"));
        }

        if (!StringHelper.wA(this.V.bM("proxy_password")))
        {
          this.Request.XG("ProxyPassword=" + this.V.bM("proxy_password"));
        }

        proxyAuthToken = this.V.bM("proxy_authtoken");

        if (!StringHelper.wA(proxyAuthToken))
        {
          this.Request.XG("ProxyAuthorization=" + proxyAuthToken);
        }

        // The mapping is auto 0, always 1, never 2, tunnel 3. An unmatched or empty value sends no
        // ProxySSLType setting.
        proxySslType = this.V.bM("proxy_ssltype");

        if (StringMatcher.A(proxySslType, "auto"))
        {
          this.Request.XG("ProxySSLType=" + 0);
        }
        else if (StringMatcher.A(proxySslType, "always"))
        {
          this.Request.XG("ProxySSLType=" + 1);
        }
        else if (StringMatcher.A(proxySslType, "never"))
        {
          this.Request.XG("ProxySSLType=" + 2);
        }
        else if (StringMatcher.A(proxySslType, "tunnel"))
        {
          this.Request.XG("ProxySSLType=" + 3);
        }
      }

      // Firewall settings are independent of the proxy block and apply whenever firewall_server is
      // given.
      firewallServer = this.V.bM("firewall_server");

      if (!StringHelper.wA(firewallServer))
      {
        this.Request.w();
        this.Request.i(firewallServer);
        this.Request.A(IntParser.l(this.V.bM("firewall_port")));
        firewallUser = this.V.bM("firewall_user");

        // firewall_password is passed only together with a firewall_user.
        if (!StringHelper.wA(firewallUser))
        {
          this.Request.G(firewallUser);
          this.Request.r(this.V.bM("firewall_password"));
        }

        firewallType = this.V.bM("firewall_type");

        // The mapping is none 0, tunnel 1, socks4 2, socks5 3. Any other value leaves Request.H
        // uncalled.
        if (StringMatcher.A(firewallType, "none"))
        {
          this.Request.H(0);
        }
        else if (StringMatcher.A(firewallType, "tunnel"))
        {
          this.Request.H(1);
        }
        else if (StringMatcher.A(firewallType, "socks4"))
        {
          this.Request.H(2);
        }
        else if (StringMatcher.A(firewallType, "socks5"))
        {
          this.Request.H(3);
        }
      }

      // Raw internalconfig entries are applied last, after every token, timeout, proxy and
      // firewall setting above. The loop count comes from V.bR().We rather than from the bS count
      // used in the test.
      if (this.V.bS("internalconfig") > 0)
      {
        int configCount = this.V.bR().We("internalconfig");

        for (int index = 0; index < configCount; index++)
        {
          this.Request.XG(this.V.aZ("internalconfig", index));
        }
      }
    }
    /// <summary>
    /// Must follow Configure, because it uses both Request and V.
    /// </summary>
    protected internal void LogRequest(string operation)
    {
      // This setting is sent before the logfile check, so it applies even when no log file is
      // configured.
      this.Request.XG("TransferredRequest=On");
      string logFile = StringHelper.E(this.V.bM("logfile"), "");

      if (StringHelper.wA(logFile))
      {
        return;
      }

      FileLogger logger = FileLogger.H(logFile);
      // The one-line request entry is written at level 2, while LogResponse writes the full
      // headers and bodies at level 3.
      int level = 2;
      string format = "[Request] {0}";
      string[] arguments = new string[1];
      arguments[0] = operation;
      logger.J(level, format, arguments);
    }

    /// <summary>
    /// Writes the status line at level 2, then a request block and a response block at level 3,
    /// each read from Request settings after the call.
    /// </summary>
    protected internal void LogResponse()
    {
      string logFile = StringHelper.E(this.V.bM("logfile"), "");

      if (StringHelper.wA(logFile))
      {
        return;
      }

      FileLogger logger = FileLogger.H(logFile);
      int level = 2;
      string format = "[Response] {0}";
      string[] arguments = new string[1];
      arguments[0] = this.Request.XG("StatusLine");
      logger.J(level, format, arguments);
      TextBuilder builder = new TextBuilder();
      builder.Wg("[Request]\r\n[HTTP Headers]\r\n");
      // Sent headers pass through RedactAuthorization before they are written, so the bearer token
      // from Configure is not stored in the log.
      builder.Wg(RedactAuthorization(this.Request.XG("SentHeaders")));
      builder.Wg(this.Request.XG("TransferredRequest"));
      FileLogger.H(logFile).J(3, builder.ToString());
      // The same builder is reused for the response block after builder.J(0), so its earlier
      // request text is written before this call.
      builder.J(0);
      builder.Wg("[Response]\r\n[HTTP Headers]\r\n").Wg(this.Request.XG("StatusLine")).Wg("\r\n");
      builder.Wg(this.Request.XG("TransferredHeaders"));
      builder.Wg(this.Request.XG("TransferredData"));
      FileLogger.H(logFile).J(3, builder.ToString());

    }

    /// <summary>
    /// Splits on CRLF and replaces the value of each Authorization or Proxy-Authorization line,
    /// matched case-insensitively, while keeping the header name. A null or empty input is returned
    /// unchanged.
    /// </summary>
    private static string RedactAuthorization(string headers)
    {
      if (string.IsNullOrEmpty(headers))
      {
        return headers;
      }

      string[] lines = headers.Split(new string[] { "\r\n" }, StringSplitOptions.None);

      for (int index = 0; index < lines.Length; index++)
      {
        if (lines[index].StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase) || lines[index].StartsWith("Proxy-Authorization:", StringComparison.OrdinalIgnoreCase))
        {
          // The text up to and including the first colon is kept. For example, "Authorization:
          // Bearer abc" becomes "Authorization: [redacted]", and "proxy-authorization: Basic xyz"
          // becomes "proxy-authorization: [redacted]".
          lines[index] = lines[index].Substring(0, lines[index].IndexOf(':') + 1) + " [redacted]";
        }
      }

      return string.Join("\r\n", lines);
    }

    /// <summary>
    /// Every IConnectorCallbacks handler below has an empty body, so any callback that reaches this
    /// object has no effect.
    /// </summary>
    public void OnProgress(string first, string second, bool flag)
    {
    }

    public void OnMessage(string first, string second)
    {
    }

    public void OnCode(int code, string text)
    {
    }

    public void OnError(int code, string description)
    {
    }

    public void OnFlag(string text, bool flag)
    {
    }

    public void OnRecord(string first, string second, int third, int fourth, string fifth)
    {
    }

    public void OnRecordDetail(string first, string second, string third, string fourth, int fifth, string sixth)
    {
    }

    public void OnRecordFull(string first, string second, string third, string fourth, string fifth, bool flag)
    {
    }

    public void OnCount(string text, int count, string detail)
    {
    }

    public void OnData(int first, long second, int third, byte[] data)
    {
    }

    /// <summary>
    /// Remains null until Configure assigns a new ConnectorRequest.
    /// </summary>
    protected internal ConnectorRequest Request = null;
    protected internal string AccessToken = "";
    protected internal string AuxiliaryText = null;
    /// <summary>
    /// NamespaceDeclaration is static, so it is initialized before this instance initializer runs,
    /// and the schema always starts with that namespace element.
    /// </summary>
    protected internal string ParameterSchema = NamespaceDeclaration + "<input name=OAuthAccessToken desc='The OAuth access token obtained by completing the GetOAuthAccessToken stored procedure.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";

    public static string NamespaceDeclaration = "<ns prefix='ggd' name='http://www.schemas.example/ns?GoogleDriveOps/v1/' />";

  }

  /// <summary>
  /// Adds one permission to a resource through the configured ConnectorRequest and reports Success
  /// and the new permission id.
  /// </summary>
  internal class PermissionAdder : ConnectorBase, IApiHandler
  {
    public string GetDescription()
    {
      TextBuilder builder = new TextBuilder();
      builder.Wg("<rsb:info desc='Adds a permission to a resource on a user&apos;s Google Drive.' >");
      // The shared connection inputs from ConnectorBase are listed before this handler's own
      // inputs.
      builder.Wg(this.ParameterSchema);
      builder.Wg("<input  name=ResourceId     desc='The Id of the resource. required='true' />");
      builder.Wg("<input  name=Role           desc='The role specified for the permission.' values='READER,WRITER,OWNER' default='READER' required='true' />");
      builder.Wg("<input  name=Type           desc='Defines a user, group, or domain that the permission role will apply to.' values='USER,GROUP,DOMAIN,ANYONE' default='USER' required='true' />");
      builder.Wg("<input  name=Value          desc='The email address or domain that the permission will apply to. If the Type is ANYONE, leave empty.' required='true' />");
      builder.Wg("<input  name=AdditionalRole desc='Defines additional roles that will apply to the user, group, or domain.  Currently, only COMMENTER is available.' values='COMMENTER' />");
      builder.Wg("<output name=Success        desc='Whether the operation was successful or not.' />");
      builder.Wg("<output name=PermissionId   desc='The Id of the newly created folder.' />");
      string s = builder.ToString();
      return s;
    }

    /// <summary>
    /// Configure runs first because every Request call below needs the request it creates.
    /// </summary>
    public void Execute(IRequestParameters parameters)
    {
      this.Configure(parameters);
      Request.XT(parameters.bM("ResourceId"));
      string role = parameters.bM("Role");

      // The mapping is READER 0, WRITER 1, OWNER 2. An unmatched role leaves Request.k uncalled.
      if (StringMatcher.A(role, "READER"))
      {
        Request.k(0);
      }
      else if (StringMatcher.A(role, "WRITER"))
      {
        Request.k(1);
      }
      else if (StringMatcher.A(role, "OWNER"))
      {
        Request.k(2);
      }

      string type = parameters.bM("Type");

      // The mapping is USER 0, GROUP 1, DOMAIN 2, ANYONE 3. An unmatched type leaves Request.z
      // uncalled.
      if (StringMatcher.A(type, "USER"))
      {
        Request.z(0);
      }
      else if (StringMatcher.A(type, "GROUP"))
      {
        Request.z(1);
      }
      else if (StringMatcher.A(type, "DOMAIN"))
      {
        Request.z(2);
      }
      else if (StringMatcher.A(type, "ANYONE"))
      {
        Request.z(3);
      }

      // Value and AdditionalRole are passed through StringHelper.E with an empty default.
      Request.XL(StringHelper.E(parameters.bM("Value"), ""));
      Request.O(StringHelper.E(parameters.bM("AdditionalRole"), ""));
      string permissionId = "";

      // LogResponse sits in finally, so the exchange is logged even when vm throws. The exception
      // then still propagates, and no Success output is written.
      try
      {
        this.LogRequest("AddPermission");
        permissionId = Request.vm();
      }

      finally
      {
        this.LogResponse();
      }

      // Success is TRUE only when StringHelper.wA returns false for the returned id. Otherwise
      // only Success = FALSE is written.
      if (!StringHelper.wA(permissionId))
      {
        parameters.Pe("Success", "TRUE");
        parameters.Pe("PermissionId", permissionId);
      }
      else
      {
        parameters.Pe("Success", "FALSE");
      }

      parameters.bI();
    }

  }

  /// <summary>
  /// Creates one folder through the configured ConnectorRequest and reports Success and the new
  /// folder id.
  /// </summary>
  internal class FolderCreator : ConnectorBase, IApiHandler
  {
    public string GetDescription()
    {
      TextBuilder builder = new TextBuilder();
      builder.Wg("<rsb:info desc='Creates a folder on a user&apos;s Google Drive.' >");
      builder.Wg(this.ParameterSchema);
      builder.Wg("<input  name=Title         desc='The name of the folder to be created. required='true' />");
      builder.Wg("<input  name=Description   desc='A short description of the file or folder.' />");
      builder.Wg("<input  name=Starred       desc='Whether or not the resource is starred.' default='FALSE' values='TRUE,FALSE' />");
      builder.Wg("<input  name=Restricted    desc='Whether or not the resource is restricted.' default='FALSE' values='TRUE,FALSE' />");
      builder.Wg("<input  name=Hidden        desc='Whether or not the resource is hidden.' default='FALSE' values='TRUE,FALSE' />");
      builder.Wg("<input  name=Parents#      desc='A list of the parent Ids for the newly created folder.' />");
      builder.Wg("<output name=Success       desc='Whether the operation was successful or not.' />");
      builder.Wg("<output name=Id            desc='The Id of the newly created folder.' />");
      string s = builder.ToString();
      return s;
    }

    public void Execute(IRequestParameters parameters)
    {
      this.Configure(parameters);
      // This setting is sent before any folder property is set.
      Request.XG("IncludeFolderProperties=true");

      if (!StringHelper.wA(parameters.bM("Description")))
      {
        Request.XM(parameters.bM("Description"));
      }

      // All three flags are passed on every call, each through StringHelper.i with a false
      // default.
      Request.Xr(StringHelper.i(parameters.bM("Starred"), false));
      Request.Xi(StringHelper.i(parameters.bM("Restricted"), false));
      Request.Xy(StringHelper.i(parameters.bM("Hidden"), false));

      // When the Parents test passes, each indexed parents value is passed to XS in order from
      // index 0.
      if (!StringHelper.wA(parameters.bM("Parents")))
      {
        int i;
        for (i = 0; i < parameters.bS("parents"); i++)
        {
          Request.XS(parameters.aZ("parents", i));
        }
      }

      string folderId = "";

      // LogRequest runs before the call and LogResponse runs in finally, so a failing Xn is still
      // logged and its exception is not swallowed.
      try
      {
        this.LogRequest("CreateFolder");
        folderId = Request.Xn(parameters.bM("Title"));
      }

      finally
      {
        this.LogResponse();
      }

      // Success and Id are written the same way as in PermissionAdder.
      if (!StringHelper.wA(folderId))
      {
        parameters.Pe("Success", "TRUE");
        parameters.Pe("Id", folderId);
      }
      else
      {
        parameters.Pe("Success", "FALSE");
      }

      parameters.bI();
    }

  }

}

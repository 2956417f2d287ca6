/*
 * Command classes that each read their inputs from the context returned by command.R(), build a
 * URL from gLM.K and a fixed path, create a request through gLM.H, and send it with a gyF sender
 * that is given the command itself. Classes implementing gLO give the sender a response parser
 * through SP, and those implementing ON also receive each parsed row in Lv, where they write the
 * output fields and call vC. fy must run first, because SP and Lv read the context field it
 * stores. gLK holds a message table and builds the bv errors thrown here. gLL, gLc and gLD handle
 * tokens through a gcH client and gcE instead of gyF.
 */
using System;
using System.Data.Common;

namespace fn240G {
  /// <summary>
  /// Holds message texts and builds bv errors, using the shared instance e as their message source.
  /// </summary>
  class gLK : N {
    private MFw<string, string> messages = null;
    protected internal gLK() {
      this.messages = new MFw<string, string>();
      // Both keys are registered with empty translation text.
      this.messages.K("Column {0} is required", "");
      this.messages.K("Operator {0} not supported", "");
    }
    /// <summary>
    /// Passes the shared instance e to Tg.X with the code and format arguments, so callers can
    /// write throw gLK.fG(...) directly.
    /// </summary>
    public static bv fG(string code, string format, params object[] args) {
      bv error = Tg.X(e, code, format, args);
      return error;
    }
    /// <summary>
    /// Returns the key unchanged unless language equals Tg.D and Pi.hF returns false for the stored
    /// translation, in which case the translation is returned. A null language throws, because
    /// Equals is called on it.
    /// </summary>
    public string u(string language, string key) {
      string text = key;
      string translated, result;
      bool skip = !language.Equals(Tg.D);
      if (!skip) {
        translated = this.messages.p(key);
        skip = Pi.hF(translated);
        if (!skip) {
          text = translated;
        }
      }
      result = text;
      return result;
    }
    /// <summary>
    /// Shared instance passed to Tg.X by fG.
    /// </summary>
    public static gLK e = new gLK();
  }
  /// <summary>
  /// Posts one exception entry for a report as an XML body and sets Success once the send returns.
  /// </summary>
  class gLF : gyR, gLO {
    private string baseUrl;
    private ggH context;
    public void fy(Lc connection, izc query, gyE command) {
      context = command.R();
      string index = gLM.c(context.QG("Index"), "Index");
      string reportId = gLM.c(context.QG("ReportId"), "ReportId");
      string objectId = context.QG("ObjectId");
      string objectType = context.QG("ObjectType");
      string exceptionCode = gLM.c(context.QG("ExceptionCode"), "ExceptionCode");
      baseUrl = gLM.K(connection);
      // reportId goes into the URL path as given.
      string url = gLM.w(baseUrl, "expense/expensereport/v1.1/report/" + reportId + "/Exceptions");
      gEc body = new gEc();
      body.dd(" <Exceptions xmlns=\"http://www.concursolutions.com/api/expense/expensereport/2011/03\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
      body.dd(" <Exception>\n");
      // Each value passes through Pi.hz before it is placed between the element tags.
      body.dd("   <Index> " + Pi.hz(index) + "</Index>\n");
      body.dd("   <ObjectType> " + Pi.hz(objectType) + "</ObjectType>\n");
      body.dd("   <ExceptionCode> " + Pi.hz(exceptionCode) + "</ExceptionCode>\n");
      gS request;
      gyF sender;
      // When objectType matches "report", the ObjectId element carries reportId, so the ObjectId
      // input is ignored for report-level exceptions.
      bool isReport = Pi.ln(objectType, "report");
      if (!isReport) {
        body.dd("   <ObjectId> " + Pi.hz(objectId) + "</ObjectId>\n");
      } else {
        body.dd("  <ObjectId> " + Pi.hz(reportId) + "</ObjectId>\n");
      }
      body.dd(" </Exception>\n");
      body.dd("</Exceptions>\n");
      request = gLM.H(connection, url, "application/xml");
      // Passing this lets the sender call SP to obtain the response parser.
      sender = new gyF(request, (gLO)this);
      sender.w(body.ToString());
      sender.l();
      // Success is set only after sender.l() returns, so an exception from the send leaves it
      // unset.
      context.Iu("Success", "true");
      context.vC();
    }
    public OR SP(string path, RS response) {
      // The null ON handler means no Lv callbacks; this class does not implement ON.
      OR parser = gLM.w(context, path, (ON)null, response);
      return parser;
    }
  }
  /// <summary>
  /// Creates a purchase request from the command's field definitions as a JSON body and returns the
  /// new id.
  /// </summary>
  class gLw : gyR, gLO, ON {
    private ggH context;
    public void fy(Lc connection, izc query, gyE command) {
      context = command.R();
      // The base URL comes from command.i(), not from the connection passed in.
      string url = gLM.w(gLM.K(command.i()), "/purchaserequest/v4/purchaserequests");
      gS request = gLM.H(connection, url, "application/json");
      gyF sender = new gyF(request, (gLO)this);
      sender.w(BuildRequestBody(command));
      sender.l();
    }
    private string BuildRequestBody(gyE command) {
      // Field definitions for the "CreatePurchaseRequest" operation come from cP.l, using the
      // schema values of command.i().
      MgD[] fields = cP.l(context, command.i().rz(), command.i().fu(), "CreatePurchaseRequest");
      Oc writer = new Oc();
      writer.p(true);
      // One paths instance is shared by every field, so all values are written into the same JSON
      // document.
      Aw paths = new Aw(new Tc(2, 1));
      string value, path;
      int valueType;
      string body;
      foreach (MgD field in fields) {
        value = context.QG(field.p());
        // A field is left out when Pi.hF returns true for its value, or when its IsResultOutput
        // attribute is true (Pi.lU defaults to false).
        bool skip = Pi.hF(value) || Pi.lU(field.yS("IsResultOutput"), false);
        if (!skip) {
          valueType = cP.Bg(field.U(), OE<OP>.l);
          skip = Pi.hF(field.yS("other:aggregatepath"));
          // When an aggregate path is given, it replaces other:path and the value type becomes
          // OE<OP>.ahc, whatever the field's own type.
          if (!skip) {
            path = field.yS("other:aggregatepath");
            valueType = OE<OP>.ahc;
          } else {
            // Without an aggregate path, other:path is used, with the field name as fallback
            // through Pi.lG.
            path = Pi.lG(field.yS("other:path"), field.p());
          }
          writer.N(gLM.x("/json", path, paths), value, valueType);
        }
      }
      body = writer.ToString();
      return body;
    }
    public OR SP(string path, RS response) {
      OH parser;
      gEE columns;
      OR result;
      try {
        // The parser maps /json/id to the column id, sends rows to Lv and reads from the /json
        // root. Any exception while setting it up returns null.
        parser = new OH(context);
        columns = new gEE();
        columns.F("/json/id", "id");
        parser.Lk(columns);
        parser.Y(false);
        parser.p(response);
        parser.t(this);
        parser.e("/json");
        result = parser;
      } catch (Exception) {
        result = null;
      }
      return result;
    }
    public void Lv(ggH row) {
      // The id is read before dB("*") is called on the row, then written back as the Id output.
      string id = row.vB().du("id");
      row.vB().dB("*");
      row.vB().Ik("Success", "true");
      row.vB().Ik("Id", id);
      row.vC();
    }
  }
  /// <summary>
  /// Uploads an itinerary from FileLocation or from the content stream, then exposes the returned
  /// /Itinerary element as Content.
  /// </summary>
  class gLy : gyR, gLO, ON {
    private ggH context;
    public void fy(Lc connection, izc query, gyE command) {
      context = command.R();
      string fileLocation = context.QG("FileLocation");
      gMw content = (gMw)context.Qv("stream:content");
      string loginId = context.QG("LoginId");
      string url = gLM.w(gLM.K(connection), "/api/travel/trip/v1.1");
      gS request;
      gyF sender;
      bool skip = Pi.hF(loginId);
      if (!skip) {
        // The base URL has no query yet, so the login parameters start with "?".
        url = url + "?userid_type=login&user_id=" + loginId;
      }
      request = gLM.H(connection, url, "application/xml");
      // FileLocation wins over the stream. With neither one set, the command throws a 500 error
      // before anything is sent.
      skip = Pi.hF(fileLocation);
      if (!skip) {
        request.K(fileLocation);
      } else {
        skip = content == null;
        if (!skip) {
          request.w(content);
        } else {
          string code = "500";
          string format = "{0} must be set.";
          object[] args = new object[1];
          args[0] = "FileLocation or Content";
          throw gLK.fG(code, format, args);
        }
      }
      // No w call is made: the body is the file or stream attached to the request.
      sender = new gyF(request, (gLO)this);
      sender.l();
    }
    public OR SP(string path, RS response) {
      Au parser;
      gEE columns;
      OR result;
      try {
        parser = new Au(context);
        parser.J(response);
        columns = new gEE();
        // The whole /Itinerary element is mapped to the single Content column.
        columns.F("/Itinerary", "Content");
        parser.hI(columns);
        parser.g(this);
        parser.s(false);
        parser.A(true);
        parser.i("/Itinerary");
        result = parser;
      } catch (Exception) {
        result = null;
      }
      return result;
    }
    public void Lv(ggH row) {
      row.vC();
    }
  }
  /// <summary>
  /// Obtains an OAuth token, first trying a refresh with the persisted refresh token when the
  /// connection is in company-level mode.
  /// </summary>
  class gLL : gyR {
    public void fy(Lc connection, izc query, gyE command) {
      ggH context = command.R();
      gcH client = gLg.U(context.vf(), connection);
      string refreshToken;
      bv refreshError;
      gyR refreshCommand;
      string authMode;
      // connection.fr("") must match "CompanyLevelAuth" to take the company-credential path;
      // otherwise username and password are used.
      bool skip = !Pi.ln(connection.fr(""), "CompanyLevelAuth");
      if (!skip) {
        refreshToken = connection.fr("_persist_oauthrefreshtoken");
        skip = Pi.hF(refreshToken);
        if (!skip) {
          refreshError = null;
          try {
            refreshCommand = new gLD();
            // gLD writes its outputs into the same command context, so a successful refresh
            // returns straight away with those values.
            refreshCommand.fy(connection, query, command);
          } catch (bv error) {
            // Only a bv whose message contains "bad or expired refresh token" (Pi.AA with true) is
            // kept so that full authentication can follow. Any other bv is rethrown, and other
            // exception types are not caught.
            skip = !Pi.AA(Pi.JR(error), "bad or expired refresh token", true);
            if (!skip) {
              refreshError = error;
            } else {
              throw;
            }
          }
          if (refreshError == null) {
            return;
          }
        }
        client.Y(connection.fr("CompanyId"));
        client.c(connection.fr("CompanyRequestToken"));
        // Company id and request token go in as the client credentials, marked with credtype
        // authtoken.
        client.gR().F("credtype", "authtoken");
      } else {
        client.Y(connection.fr("username"));
        client.c(connection.fr("password"));
      }
      skip = Pi.hF(context.QG("scope"));
      if (!skip) {
        client.gR().F("scope", context.QG("scope"));
      }
      authMode = context.QG("AuthMode");
      // Only an AuthMode matching "WEB" uses gcE.g mode 0. An empty or any other value uses mode
      // 1.
      skip = Pi.hF(authMode) || !Pi.ln(authMode, "WEB");
      if (!skip) {
        gcE.g(client, context, true, 0);
      } else {
        gcE.g(client, context, true, 1);
      }
      context.Iu("OAuthAccessToken", client.N());
      context.Iu("OAuthRefreshToken", client.sR());
      context.Iu("ExpiresIn", string.Concat(client.sb()));
      // GeoLocation is written only by this path; a refresh through gLD does not set it.
      context.Iu("GeoLocation", string.Concat(client.gR().U("geolocation")));
      context.vC();
    }
  }
  /// <summary>
  /// Builds the authorization URL for the client without sending anything, and returns it as the
  /// url output.
  /// </summary>
  class gLc : gyR {
    public void fy(Lc connection, izc query, gyE command) {
      ggH context = command.R();
      gcH client = gLg.U(context.vf(), connection);
      string url;
      bool skip = Pi.hF(context.QG("scope"));
      if (!skip) {
        client.gR().F("scope", context.QG("scope"));
      }
      skip = Pi.hF(client.gJ());
      if (!skip) {
        // The value from client.gJ() is lowercased before it is set as response_type.
        client.gR().F("response_type", client.gJ().ToLower());
      }
      url = gcE.R(client, context, true);
      context.Iu("url", url);
      context.vC();
    }
  }
  /// <summary>
  /// Sends a workflow action with an optional comment for a report, and turns a failure status in
  /// the response into an error.
  /// </summary>
  class gLS : gyR, ON, gLO {
    private ggH context;
    public void fy(Lc connection, izc query, gyE command) {
      context = command.R();
      string action = gLM.c(context.QG("Action"), "Action");
      string comment = gLM.c(context.QG("Comment"), "Comment");
      string workflowId = gLM.c(context.QG("WorkflowId"), "WorkflowId");
      string url = gLM.w(gLM.K(connection), "/api/expense/expensereport/v1.1/report/" + workflowId + "/workflowaction");
      gEc body = new gEc();
      body.dd("<WorkflowAction xmlns=\"http://www.concursolutions.com/api/expense/expensereport/2011/03\">\n");
      body.dd("  <Action> " + Pi.hz(action) + "</Action>\n");
      gS request;
      gyF sender;
      // With no comment, only the "send back to employee" action throws; other actions are sent
      // without a Comment element.
      bool hasComment = !Pi.hF(comment);
      if (!hasComment) {
        bool skip = !Pi.ln(action, "send back to employee");
        if (!skip) {
          string code = "500";
          string format = "Comment is required when action is set to {0}";
          object[] args = new object[1];
          args[0] = action;
          throw gLK.fG(code, format, args);
        }
      } else {
        body.dd("  <Comment> " + Pi.hz(comment) + "</Comment>\n");
      }
      body.dd("</WorkflowAction>\n");
      request = gLM.H(connection, url, "application/xml");
      sender = new gyF(request, (gLO)this);
      sender.w(body.ToString());
      sender.l();
    }
    public void Lv(ggH row) {
      string status = row.vB().du("status");
      string message = row.vB().du("message");
      // A status matching "failure" throws, with the response message filled into the "{0}"
      // format, so Success is never set for that row.
      bool skip = !Pi.ln(status, "failure");
      if (!skip) {
        string code = "500";
        string format = "{0}";
        object[] args = new object[1];
        args[0] = message;
        throw gLK.fG(code, format, args);
      }
      row.vB().Ik("Success", "true");
      row.vC();
    }
    public OR SP(string path, RS response) {
      Av parser;
      OR result;
      try {
        parser = new Av(context);
        parser.J(response);
        parser.g(this);
        // Rows are read from the /ActionStatus element and passed to Lv.
        parser.i("/ActionStatus");
        result = parser;
      } catch (Exception) {
        result = null;
      }
      return result;
    }
  }
  /// <summary>
  /// Refreshes the OAuth token and writes the access token, refresh token and ExpiresIn outputs.
  /// </summary>
  class gLD : gyR {
    public void fy(Lc connection, izc query, gyE command) {
      ggH context = command.R();
      gcH client = gLg.U(context.vf(), connection);
      // A refresh token given as input takes priority over the one persisted on the connection.
      bool skip = Pi.hF(context.QG("oauthrefreshtoken"));
      if (!skip) {
        client.DG(context.QG("oauthrefreshtoken"));
      } else {
        client.DG(connection.fr("_persist_oauthrefreshtoken"));
      }
      client.FG("refresh");
      gcE.g(client, context, true, 0);
      this.i(context, client);
    }
    /// <summary>
    /// Unlike gLL, it writes no GeoLocation.
    /// </summary>
    public void i(ggH context, gcH client) {
      context.Iu("OAuthAccessToken", client.N());
      context.Iu("OAuthRefreshToken", client.sR());
      context.Iu("ExpiresIn", string.Concat(client.sb()));
      context.vC();
    }
  }
  /// <summary>
  /// Submits a report by id without a body and sets Success after the send returns.
  /// </summary>
  class gLX : gyR, gLO {
    private ggH context;
    public void fy(Lc connection, izc query, gyE command) {
      this.context = command.R();
      string reportId = gLM.c(this.context.QG("ReportId"), "ReportId");
      string url = gLM.w(gLM.K(connection), "/api/expense/expensereport/v1.1/report/" + reportId + "/submit");
      gS request = gLM.H(connection, url, "application/json");
      gyF sender = new gyF(request, (gLO)this);
      sender.l();
      this.context.Iu("Success", "true");
      this.context.vC();
    }
    public OR SP(string path, RS response) {
      OR parser = gLM.w(this.context, path, (ON)null, response);
      return parser;
    }
  }
  /// <summary>
  /// Updates an existing trip from FileLocation or the content stream. Unlike gLy, it writes no
  /// Success output.
  /// </summary>
  class gLz : gyR, ON, gLO {
    private ggH context;
    public void fy(Lc connection, izc query, gyE command) {
      this.context = command.R();
      string tripId = gLM.c(this.context.QG("TripId"), "TripId");
      string fileLocation = this.context.QG("FileLocation");
      gMw content = (gMw)this.context.Qv("stream:content");
      string loginId = this.context.QG("LoginId");
      string url = gLM.w(gLM.K(connection), "/api/travel/trip/v1.1?tripId=" + tripId);
      gS request;
      gyF sender;
      bool skip = Pi.hF(loginId);
      if (!skip) {
        // tripId already starts the query string, so the login parameters are joined with "&".
        url = url + "&userid_type=login&user_id=" + loginId;
      }
      request = gLM.H(connection, url, "application/xml");
      sender = new gyF(request, (gLO)this);
      skip = Pi.hF(fileLocation);
      if (!skip) {
        request.K(fileLocation);
      } else {
        skip = content == null;
        if (!skip) {
          request.w(content);
        } else {
          string code = "500";
          string format = "{0} must be set.";
          object[] args = new object[1];
          args[0] = "FileLocation or Content";
          throw gLK.fG(code, format, args);
        }
      }
      sender.l();
    }
    public OR SP(string path, RS response) {
      Au parser;
      gEE columns;
      OR result;
      try {
        parser = new Au(this.context);
        parser.J(response);
        columns = new gEE();
        columns.F("/Itinerary", "Content");
        parser.hI(columns);
        parser.g(this);
        parser.s(false);
        parser.A(true);
        parser.i("/Itinerary");
        result = parser;
      } catch (Exception) {
        result = null;
      }
      return result;
    }
    public void Lv(ggH row) {
      row.vC();
    }
  }
}

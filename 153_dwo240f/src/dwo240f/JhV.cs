/*
 * Runs a generic Box API call. Exec sends the url input with the requesttype verb, and for GET it
 * sets up a Wu parser that maps JSON under the repeat element to rows, using the element map and
 * the aggregate paths. Response bytes arrive through the callback V and go to the parser while the
 * transfer runs. Each parsed row reaches gY, which raises Box error rows and, when rowCount
 * matches the parser's count, writes a rows@next paging token. Stream errors are stored and
 * rethrown after the transfer, and request errors go through HandleRequestError.
 */
namespace dwo240f
{
  internal class JhV : MelmeTro.RSBOperation, WW, MelmeTro.RSBCallback, Jg, Js
  {
    public static readonly string U = "application/json";
    public static readonly string B = "application/json-patch+json";
    /// <summary>
    /// rowCount counts the rows seen in this call, and resultsSoFar the rows from earlier pages
    /// taken from the resultsSoFar input. Their sum is the running total in the paging token.
    /// </summary>
    private int limit = -1;
    private int rowCount = 0;
    private int resultsSoFar = 0;
    /// <summary>
    /// Holds the request URL; gY rewrites it to point at the next page.
    /// </summary>
    private string url = "";
    private bool hasError = false;
    private Wu parser;
    private string errorMessage;
    private int errorCode;
    private MelmeTro.RSBException streamError;
    private EO streamDecoder = new EO();

    public void gY(MelmeTro.RSBContext context)
    {
      ++this.rowCount;
      MelmeTro.RSBItem outputItem = context.GetOutputItem();
      // Rows with type error raise an exception. The one exception is a 404 error while the
      // recurring input is set, which passes through as a normal row.
      if (!LA.Gh(outputItem.GetAttr("type")) && LA.NL(outputItem.GetAttr("type"), "error") && !(LA.NL(outputItem.GetAttr("status"), "404") && !LA.Gh(context.GetInput("recurring"))))
      {
        string message;
        // All context_info_errors_message values are joined with ", ", so a and b become "a, b".
        // When there are none, the message attribute is used.
        if (!LA.Gh(context.GetOutputItem().GetAttr("context_info_errors_message", 0)))
        {
          message = "";
          int index = 0;
          while (!LA.Gh(context.GetOutputItem().GetAttr("context_info_errors_message", index)))
          {
            message += context.GetOutputItem().GetAttr("context_info_errors_message", index);
            ++index;
            if (!LA.Gh(context.GetOutputItem().GetAttr("context_info_errors_message", index)))
              message += ", ";
          }
        }
        else
          message = context.GetOutputItem().GetAttr("message");
        throw new MelmeTro.RSBException(context.GetOutputItem().GetAttr("status"), message);
      }
      if (this.hasError)
      {
        string message = !LA.Gh(context.GetOutputItem().GetAttr("message")) ? context.GetOutputItem().GetAttr("message") : this.errorMessage;
        throw new MelmeTro.RSBException(string.Concat((object) this.errorCode), message);
      }
      // Paging runs only when rowCount equals parser.U().Lq(). The first available style is used:
      // chunk_size with stream_position, then total_count with offset, then next_marker.
      if (this.parser.U().Lq() == this.rowCount)
      {
        string nextKey = "rows@next";
        string nextMarker = outputItem.GetAttr("next_marker");
        if (!LA.Gh(outputItem.GetAttr("chunk_size", 0)))
        {
          // Example: a url with stream_position=100 and next_stream_position 250 becomes
          // stream_position=250. If the url has no such parameter, it is appended.
          if (this.url.Contains("stream_position="))
          {
            int start = this.url.IndexOf("stream_position=") + "stream_position=".Length;
            string position = JqD.H(this.url, start);
            this.url = LA.ot(this.url, "stream_position=" + position, "stream_position=" + outputItem.GetAttr("next_stream_position", 0));
          }
          else
            this.url = this.url + "&stream_position=" + outputItem.GetAttr("next_stream_position", 0);
          // The token is written only when parser.U().Lq() is at most chunk_size.
          if (this.parser.U().Lq() <= int.Parse(outputItem.GetAttr("chunk_size", 0)))
            context.SetOutput(nextKey, "|" + this.url + "|" + (this.rowCount + this.resultsSoFar).ToString());
        }
        else if (!LA.Gh(outputItem.GetAttr("total_count", 0)))
        {
          if (this.url.Contains("offset="))
          {
            int startIndex = this.url.IndexOf("offset=");
            int valueStart = startIndex + 7;
            int offset = int.Parse(JqD.H(this.url, valueStart));
            // The 7 skips the length of offset=. The offset advances by at least 30: offset=0 with
            // rowCount 25 gives offset=30, and offset=30 with rowCount 100 gives offset=130.
            this.url = LA.ot(this.url, "offset=" + offset.ToString(), "offset=" + (offset + System.Math.Max(this.rowCount, 30)).ToString());
          }
          else
            this.url = this.url + "&offset=" + (this.rowCount + this.resultsSoFar).ToString();
          // A token is written only while rowCount plus resultsSoFar is below total_count: 25 of
          // 26 continues, 26 of 26 stops.
          if (this.rowCount + this.resultsSoFar < int.Parse(outputItem.GetAttr("total_count", 0)))
            context.SetOutput(nextKey, "|" + this.url + "|" + (this.rowCount + this.resultsSoFar).ToString());
        }
        else if (!LA.Gh(nextMarker))
        {
          // The 8 skips the length of &marker=. An existing marker value is replaced, otherwise
          // the marker is appended, and this style always writes a token.
          if (this.url.Contains("&marker="))
          {
            string marker = JqD.H(this.url, this.url.IndexOf("&marker=") + 8);
            this.url = LA.ot(this.url, "&marker=" + marker, "&marker=" + nextMarker);
          }
          else
            this.url = this.url + "&marker=" + nextMarker;
          context.SetOutput(nextKey, "|" + this.url + "|" + (this.rowCount + this.resultsSoFar).ToString());
        }
      }
      context.PushItem();
    }

    public void Exec(MelmeTro.RSBContext context)
    {
      string accessToken = context.GetInput("accesstoken");
      if (LA.Gh(accessToken))
        throw JXY.c("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
      string sharedLinkPassword = "";
      string repeatElement = "/json";
      bool isJsonPatch = false;
      bool sendRequest = false;
      JAC elementMap = new JAC();
      this.url = context.GetInput("url");
      string requestType = context.GetInput("requesttype");
      string table = context.GetInput("query:table");
      bool isMetadataInstances = LA.NL(table, "filemetadatainstances");
      this.parser = new Wu(context);
      // For the filemetadatainstances table, these parser options are set here and again in the
      // GET branch, and the input element map is not applied.
      if (isMetadataInstances)
      {
        this.parser.uf(false);
        this.parser.up(1);
        this.parser.uN(false);
      }
      this.parser.w(true);
      this.parser.v(Wu.s);
      VJ vJ = new VJ(context.GetInputItem(), IO.cQ(context));
      vJ.H(JhV.U);
      vJ.Q("Bearer " + context.GetInput("accesstoken"));
      string asUserId = context.GetInput("AsUserId");
      if (!LA.Gh(asUserId))
        vJ.G("As-User", asUserId);
      vJ.jQ(this.url);
      // These paging fields are always mapped, so gY can read them from each row.
      elementMap.j("/json/next_stream_position", "next_stream_position");
      elementMap.j("/json/chunk_size", "chunk_size");
      elementMap.j("/json/total_count", "total_count");
      elementMap.j("/json/offset", "offset");
      elementMap.j("/json/next_marker", "next_marker");
      if (!LA.Gh(context.GetInput("sharedlinkpassword")))
        sharedLinkPassword = context.GetInput("sharedlinkpassword");
      // A shared link, with its password if one is given, goes into a BoxApi header. Without a
      // link the password is unused, and the shareditems table instead calls JXY.a with the table
      // name.
      if (!LA.Gh(context.GetInput("sharedlink")))
        vJ.G("BoxApi", "shared_link=" + context.GetInput("sharedlink") + (LA.Gh(sharedLinkPassword) ? "" : "&shared_link_password=" + sharedLinkPassword));
      else if (LA.NL("shareditems", table))
        JXY.a(table);
      if (!LA.Gh(context.GetInput("isjsonpatch")))
        isJsonPatch = LA.LS(context.GetInput("isjsonpatch"), true);
      // postData stays null for GET and DELETE, so no body is attached.
      string postData = (string) null;
      if (requestType.Equals("GET"))
      {
        if (!LA.Gh(context.GetInput("limit")))
          this.limit = int.Parse(context.GetInput("limit"));
        if (!LA.Gh(context.GetInput("resultsSoFar")))
          this.resultsSoFar = int.Parse(context.GetInput("resultsSoFar"));
        JAC paths = new JAC();
        for (int index = 0; index < context.GetInputCount("aggregatexpaths"); ++index)
          paths.j(context.GetInput("aggregatexpaths", index).ToLower(), context.GetInput("aggregatenames", index).ToLower());
        if (!isMetadataInstances)
        {
          for (int index = 0; index < context.GetInputCount("elementmap:path"); ++index)
            elementMap.j(context.GetInput("elementmap:path", index).ToLower(), context.GetInput("elementmap:name", index).ToLower());
        }
        if (!LA.Gh(context.GetInput("subRepeatElement")))
          this.parser.e(context.GetInput("subRepeatElement"));
        if (!LA.Gh(context.GetInput("repeatElementXpath")))
          repeatElement = context.GetInput("repeatElementXpath");
        this.parser.ux((WW) this);
        if (isMetadataInstances)
        {
          this.parser.up(1);
          this.parser.uf(false);
          this.parser.uN(false);
        }
        else
        {
          this.parser.j(false);
          this.parser.ug("json");
          this.parser.uS(paths);
        }
        this.parser.w(true);
        sendRequest = true;
      }
      else if (requestType.Equals("POST"))
      {
        vJ.Wv(JhV.U);
        postData = context.GetInput("postdata");
        sendRequest = true;
      }
      else if (requestType.Equals("PUT"))
      {
        // PUT uses the JSON Patch type when isjsonpatch holds and plain JSON otherwise; POST
        // always uses plain JSON.
        if (isJsonPatch)
          vJ.Wv(JhV.B);
        else
          vJ.Wv(JhV.U);
        postData = context.GetInput("postdata");
        vJ.jQ(this.url);
        sendRequest = true;
      }
      else if (requestType.Equals("DELETE"))
        sendRequest = true;
      Ju transfer = new Ju(vJ);
      transfer.S((Jg) this);
      if (postData != null)
        transfer.c(postData);
      // Any other requesttype returns here without sending anything or producing rows.
      if (!sendRequest)
        return;
      this.parser.i(elementMap, repeatElement, true);
      try
      {
        transfer.U(requestType);
      }
      catch (MelmeTro.RSBException ex)
      {
        // When HandleRequestError swallows an error, Exec goes on to finish the parser.
        this.HandleRequestError(ex, asUserId);
      }
      finally
      {
        transfer.v();
      }
      // streamError is rethrown only after ju.v() has run in finally.
      if (this.streamError != null)
      {
        throw this.streamError;
      }
      this.parser.m();
    }

    /// <summary>
    /// Maps request failures in order. A message containing both 401 and Unauthorized becomes qZ. A
    /// 404 code, or one of the two listed 400 messages, becomes gJT Key not found. When AsUserId is
    /// set, messages containing any of the three permission texts are dropped. Anything else is
    /// rethrown.
    /// </summary>
    private void HandleRequestError(MelmeTro.RSBException error, string asUserId)
    {
      string message = LA.hx(error);
      string code = error.GetCode();
      if (LA.ob(message, "401", true) && LA.ob(message, "Unauthorized", true))
        throw new qZ(code, error);
      if (LA.NL("404", code) || LA.oE(new string[2]
      {
        "[400] Bad Request. 'file_version' is required.",
        "[400] Invalid metadata scope."
      }, message.Trim(), true))
        throw new gJT("Key not found!");
      bool ignored = false;
      string[] ignoredMessages = new string[3]
      {
        "Access denied - insufficient permission",
        "User must accept custom terms of service before action can be taken.",
        "User needs to complete email confirmation"
      };
      if (!LA.Gh(asUserId))
      {
        foreach (string ignoredMessage in ignoredMessages)
        {
          if (LA.ob(message, ignoredMessage, true))
            ignored = true;
        }
      }
      if (!ignored)
        throw error;
    }

    public void gX(gEA<MelmeTro.RSBItem> items)
    {
    }

    public void FireItem(MelmeTro.RSBItem rowItem)
    {
    }

    public void gs(int code, string text)
    {
    }

    public void r(string name, int code, string text)
    {
    }

    public void gg(int code, string text)
    {
    }

    public void gs(int code)
    {
    }

    public void gD(int code, string text)
    {
    }

    public void gJ(string name, string value)
    {
    }

    public void k(int code, string name, string text)
    {
    }

    public void gV(string name, bool[] flags)
    {
    }

    public void D(string first, string second, string third, string fourth, string fifth, bool flag)
    {
    }

    public void V(byte[] data, string first, string second, string third, bool[] flags)
    {
    }

    public void gg(string text)
    {
    }

    public void gD(int code)
    {
    }

    public void P(string name, int code, string text)
    {
    }

    /// <summary>
    /// Only chunks with kind 1 are used. Each one goes through streamDecoder, and the result is
    /// handed to the parser. An RSBException is kept in streamError instead of leaving the
    /// callback, and Exec throws it after the transfer.
    /// </summary>
    public void V(int kind, long offset, int length, byte[] data)
    {
      if (kind != 1)
        return;
      try
      {
        this.streamDecoder.a(data);
        this.parser.x(this.streamDecoder.c());
      }
      catch (MelmeTro.RSBException ex)
      {
        this.streamError = ex;
      }
    }

    public string Info()
    {
      string str = (string) null;
      return str;
    }
  }
}

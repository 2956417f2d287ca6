/*
 * Opens a long-lived Twitter streaming connection and turns its line-delimited JSON into rows. Run
 * reads logging, xpath mapping and request settings from the context, passes this object to the
 * registry and configures a JsonFetcher. StartStream then picks the endpoint and sends the
 * request. Chunks arrive in OnData, which joins them into whole lines. Disconnect, delete, limit
 * and scrub_geo messages are diverted through TryHandleControlMessage to HandleResponse, and every
 * other line goes to the fetcher. The fields responseType, streamError, firstChunk,
 * skipUntilLineEnd and lineBuffer carry state between these callbacks for the life of one stream.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.IO.Compression;

namespace TwitterConnector {
  internal class FilterStreamConnector : TwitterOperationBase, CommandBase, RequestHandler, IStreamHandler, IResponseHandler {
    public void Run(OperationContext ctx) {
      context = ctx;
      // verbosity and logFile are used only by HandleResponse, which writes a trace line when
      // verbosity is 2 or more.
      verbosity = StringUtil.Pb(context.Gr("verbosity"));
      logFile = context.Gr("logfile");
      connectionId = GetConnectionId(ctx);
      ConnectionPropertySet event_xpath_names = new ConnectionPropertySet();
      ConnectionPropertySet aggregate_xpath_names = new ConnectionPropertySet();

      // The repeat element path is prefixed to every aggregate and element-map xpath. With the
      // default /json, an aggregate xpath /user/name becomes /json/user/name, keyed to the
      // aggregatenames entry with the same index.
      string repeatelement_path = context.Gr("repeatelementpath");
      if (StringUtil.Pl(repeatelement_path)) {
        repeatelement_path = "/json";
      }
      // Each loop runs over the count of the xpath list and reads the name with the same index.
      for (int i = 0; i < context.Gt("aggregatexpaths"); i++) {
        aggregate_xpath_names.l(repeatelement_path + context.An("aggregatexpaths", i), context.An("aggregatenames", i));
      }
      for (int i = 0; i < context.Gt("elmentmapxpaths"); i++) {
        event_xpath_names.l(repeatelement_path + context.An("elmentmapxpaths", i), context.An("elmentmapnames", i));
      }
      // Free-form parameter:name and parameter:value pairs go into the requestParams field.
      // StartStream later checks that field for follow, track or locations.
      for (int i = 0; i < context.Gt("parameter:name"); i++) {
        requestParams.l(context.An("parameter:name", i), context.An("parameter:value", i));
      }
      if (!StringUtil.Pl(ctx.Gr("streamingfilterlevel"))) {
        requestParams.l("filter_level", ctx.Gr("streamingfilterlevel"));
      }
      // connectionId is null here unless GetConnectionId found its flag set.
      registry = new ConnectionRegistry(context.BP(), connectionId);
      registry.O(this);
      registry.v(true);
      fetcher = new JsonFetcher(ctx);
      fetcher.Q(false);
      fetcher.d(false);
      // The page size comes from streampagesize; 50 is passed as the second argument to
      // StringUtil.O.
      fetcher.Y(StringUtil.O(ctx.Gr("streampagesize"), 50));
      fetcher.T(JsonFetcher.biu);
      fetcher.f(aggregate_xpath_names);
      fetcher.K(event_xpath_names, repeatelement_path, true);
      // As in the non-streaming operations, any exception becomes a ProtocolVersionException, and
      // Q runs on the registry when g returns false.
      try {
        StartStream();
      }
      catch (Exception e) {
        throw new ProtocolVersionException(StringUtil.bS(e));
      }
      finally {
        if (!registry.g()) {
          registry.Q();
        }
      }
    }

    /// <summary>
    /// Returns the connectionid input only when StringUtil.TF returns true for the looked-up flag;
    /// in every other case it returns null.
    /// </summary>
    private static string GetConnectionId(OperationContext ctx) {
      string ret = null;
      if (StringUtil.TF(ctx.Gr(""), false)) {
        ret = ctx.Gr("connectionid");
      }

      return ret;
    }

    /// <summary>
    /// Chooses the endpoint from streamtype and sends the request with the shared requestParams.
    /// HandleDisconnect calls this again, which reuses the same parameters.
    /// </summary>
    private void StartStream() {

      InitializeAuthentication();
      string URL = "";
      string Method = "GET";

      // streamtype is lowercased before comparison, so "Public" and "PUBLIC" both select the
      // public branch.
      string streamType = context.Gr("streamtype").ToLower();
      if (streamType.Equals("public")) {
        // A public stream that has a follow, track or locations parameter is POSTed to
        // filter.json. Without any of these it is a GET to sample.json, and every request
        // parameter is cleared. This includes filter_level, and the clearing carries over to later
        // reconnects.
        if (requestParams.ContainsKey("follow") || requestParams.ContainsKey("track") || requestParams.ContainsKey("locations")) {
          URL = "https://stream.twitter.com/1.1/statuses/filter.json";
          Method = "POST";
        }
        else {
          URL = "https://stream.twitter.com/1.1/statuses/sample.json";
          requestParams.Clear();
        }

      }
      else if (streamType.Equals("user")) {
        URL = "https://userstream.twitter.com/1.1/user.json";
      }
      else if (streamType.Equals("site")) {
        URL = "https://sitestream.twitter.com/1.1/site.json";
      }
      else {
        // Any streamtype other than public, user or site fails here, before a request is sent.
        throw new ConnectionException("500", "Invalid stream type.");
      }

      SendRequest(registry, Method, URL, requestParams);
    }

    /// <summary>
    /// Builds a log message from the current row for the control message type that
    /// TryHandleControlMessage last recorded in responseType. The values are 2 for limit, 3 for
    /// disconnect, 4 for scrub_geo and 5 for delete.
    /// </summary>
    public void HandleResponse(OperationContext ctx) {
      StringBuilderList s = new StringBuilderList();

      IInfoRow c = context.BJ();
      if (responseType == 2) {
        s.Cn("Response: LIMIT, Track =  ").Cn(c.BH("track"));
      }
      else if (responseType == 3) {
        s.Cn("Response: DISCONNECT, ");
        s.Cn(" Code=").Cn(c.BH("code"));
        s.Cn(" Stream Name=").Cn(c.BH("stream_name"));
        s.Cn(" Reason=").Cn(c.BH("reason"));

        // Only a disconnect message goes beyond logging: its code field, converted with
        // StringUtil.Pb, decides in HandleDisconnect whether the stream is restarted.
        HandleDisconnect(StringUtil.Pb(c.BH("code")));
      }
      else if (responseType == 4) {
        s.Cn("Response: SCRUB GEO, ");

        s.Cn("User Id=").Cn(c.BH("user_id"));
        s.Cn("User Id Str=").Cn(c.BH("user_id_str"));
        s.Cn("Up To Status Id=").Cn(c.BH("up_to_status_id"));
        s.Cn("Up To Status Id Str=").Cn(c.BH("up_to_status_id_str"));
      }
      else if (responseType == 5) {
        s.Cn("Response: DELETE, ");

        s.Cn("Id=").Cn(c.BH("id"));
        s.Cn("").Cn(c.BH(""));
        s.Cn("User Id=").Cn(c.BH("user_id"));
        s.Cn("User Id Str=").Cn(c.BH("user_id_str"));
      }
      else {
        // responseType 1, the initial value, or any other unlisted value produces no message and
        // no logging.
        return;
      }

      if (verbosity >= 2) {
        TraceWriter.v(this.logFile).E(verbosity, "[Connection: " + connectionId + "] " + s.ToString());
      }
    }

    /// <summary>
    /// Among the stream callbacks, only OnStreamError and OnData act. This and the other handlers
    /// are empty, so those events are ignored.
    /// </summary>
    public void OnStatus(List2<IInfoRow> rb) {
    }

    public void OnStreamLimit(int nTotalEvents, String strTotalBytes) {
    }

    public void OnWarning(String strOrigination, int nCode, String strReason) { }

    public void OnDisconnectNotice(int nPacketSize, String strDataAvailable) { }

    /// <summary>
    /// Calls fetcher.E only on the first error, when streamError is still null and nEvents is 1. A
    /// ConnectionException from that call is kept in streamError, which then makes OnData drop all
    /// further data.
    /// </summary>
    public void OnStreamError(int nEvents) {
      if (streamError == null && nEvents == 1) {
        try {
          fetcher.E();
        }
        catch (ConnectionException e) {
          streamError = e;
        }
      }
    }

    public void OnScrubGeo(int nTotalBytes, String strTotalBytes) { }

    public void OnDeleteNotice(String strType, String strInfo) { }

    public void OnUnknownEvent(int nStatus, string strDescription, string strLocation) { }

    public void OnTrackInfo(String strOrginalMessage, Boolean[] bModify) { }

    public void OnFollowEvent(String strXPath, String strKlassName, String strContent, String strContentType, String strTarget, Boolean bNotifyTarget) {

    }

    public void OnBinaryData(Byte[] arrData, String strMimeType, String strEncoding, String strMessageType, Boolean[] bModify) {

    }

    public void OnRawLine(String strAlert) { }

    public void OnHeartbeat(int statusRet) { }

    public void OnControlMessage(String strOrigination, int nCode, String strReason) { }

    /// <summary>
    /// Receives raw stream bytes and joins them into complete lines. The first chunk is prefixed
    /// with "[", and each finished line gets a trailing comma, so the text handed to fetcher.g
    /// reads as successive entries of one JSON array.
    /// </summary>
    public void OnData(int state, long total_count, int dataSize, Byte[] arrData) {
      // Data is ignored after an error has been recorded, and for any state other than 1.
      if (streamError != null || state != 1) {
        return;
      }
      try {
        string tmp;
        decoder.O(arrData);
        string temp = decoder.i();
        // firstChunk is cleared on first use, so only the very first chunk of the stream gets the
        // "[" prefix.
        if (firstChunk) {
          firstChunk = false;
          tmp  = "[" + temp;
        } else {
          tmp = temp;
        }

        // After a control message, chunks are discarded until one ends in CR, LF or CRLF. That
        // ending chunk is discarded too, and normal buffering resumes with the next one.
        if (skipUntilLineEnd) {
          if (tmp.EndsWith("\r\n") || tmp.EndsWith("\r") || tmp.EndsWith("\n")) {
            skipUntilLineEnd = false;
          }
          return;
        }
        
        // A bare line ending is dropped when lineBuffer.O() returns 0, so keep-alive newlines
        // between messages are not sent as empty entries.
        if ((tmp.Equals("\r\n") || tmp.Equals("\r") || tmp.Equals("\n")) && lineBuffer.O() == 0) {
          return;
        }
        
        // Control messages are recognised only by the start of the current chunk, not of the
        // buffered line.
        if (TryHandleControlMessage(tmp)) {
          skipUntilLineEnd = true;
          return;
        }

        // Example: the chunk {"text": has no line ending and is only appended to the buffer. The
        // next chunk "hi"}\r\n completes it. The joined text then goes through StringUtil.PS, gets
        // a "," appended, c(0) is called on the buffer, and the result is handed to fetcher.g.
        if (tmp.EndsWith("\r\n") || tmp.EndsWith("\r") || tmp.EndsWith("\n")) {
          lineBuffer.Cn(tmp);
          tmp = StringUtil.PS(lineBuffer.ToString()) + ",";
          lineBuffer.c(0);

          fetcher.g(tmp);
        }
        else {
          lineBuffer.Cn(tmp);
        }
      } catch (ConnectionException e) {
        streamError = e;
      }

    }

    /// <summary>
    /// Uses a fresh JsonFetcher for each candidate chunk and gives it this object through R.
    /// Example: a chunk starting {"limit":{ is read at /json/limit with responseType 2. It returns
    /// false and leaves responseType unchanged when the chunk starts with none of the four
    /// prefixes.
    /// </summary>
    private Boolean TryHandleControlMessage(string response_string) {
      string streamingMsgPath = "";
      JsonFetcher disp = new JsonFetcher(context);
      disp.R(this);

      if (response_string.StartsWith("{\"disconnect\":{")) {
        streamingMsgPath = "/json/disconnect";
        responseType = 3;
      }
      else if (response_string.StartsWith("{\"delete\":{")) {
        streamingMsgPath = "/json/delete/status";
        responseType = 5;
      }
      else if (response_string.StartsWith("{\"limit\":{")) {
        streamingMsgPath = "/json/limit";
        responseType = 2;
      }
      else if (response_string.StartsWith("{\"scrub_geo\":{")) {
        streamingMsgPath = "/json/scrub_geo";
        responseType = 4;
      }
      else {
        return false;
      }

      disp.v(response_string, streamingMsgPath);

      return true;
    }

    /// <summary>
    /// Disconnect codes 1, 4, 7, 10, 11 and 12 end handling without reconnecting. Any other code
    /// calls StartStream again with the same registry and parameters.
    /// </summary>
    private void HandleDisconnect(int code) {
      if (code == 1 || code == 4 || code == 7 || code == 10 || code == 11 || code == 12) {
      }
      else {
        StartStream();
      }
    }

    /// <summary>
    /// The descriptor lists shared auth, connection, status, entity, user and auth output
    /// fragments. It has no stream-specific inputs, although Run reads several more keys from the
    /// context.
    /// </summary>
    public String GetDescriptor() {
      StringBuilderList sb = new StringBuilderList();

      sb.Cn("<rsb:info desc='Stream for status messages.'>");
      sb.Cn(TwitterOperationBase.AuthInputSchema);
      sb.Cn(TwitterOperationBase.ConnectionInputSchema);
      sb.Cn(TwitterOperationBase.StatusOutputs(""));
      sb.Cn(TwitterOperationBase.EntityOutputs(""));
      sb.Cn(TwitterOperationBase.UserOutputs("from_user_"));
      sb.Cn(TwitterOperationBase.AuthOutputSchema);
      sb.Cn("</rsb:info>");

      string ret = sb.ToString();
      return ret;
    }

    /// <summary>
    /// Written by TryHandleControlMessage and read by HandleResponse. It keeps the last control
    /// type until the next control message overwrites it.
    /// </summary>
    private int responseType = 1;
    /// <summary>
    /// Once set, streamError stays set for the instance, and OnData and OnStreamError both stop
    /// acting on new events.
    /// </summary>
    private ConnectionException streamError = null;
    private JsonFetcher fetcher;

    private int verbosity = 1;
    private bool firstChunk = true;
    private string logFile = null;
    private string connectionId = null;
    /// <summary>
    /// Set after a control message so the rest of its line is not buffered as data.
    /// </summary>
    private bool skipUntilLineEnd = false;
    /// <summary>
    /// Holds a partial line across OnData calls until a chunk ending in a line break completes it.
    /// </summary>
    private StringBuilderList lineBuffer = new StringBuilderList();
    /// <summary>
    /// This is a field rather than a local so that Run fills it, StartStream reads or clears it,
    /// and reconnects reuse it.
    /// </summary>
    private ConnectionPropertySet requestParams = new ConnectionPropertySet();

    private ConnectionRegistry registry;
    private StreamDecoder decoder = new StreamDecoder();
  }
}

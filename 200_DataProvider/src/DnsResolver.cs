/*
 * Resolves DNS names. Query builds a query packet and sends it over a datagram channel, a TCP
 * transport or an HTTPS channel. ForwardData parses each reply into three record lists, one each
 * for answer, authority and additional records, decoding either a binary wire message or a JSON
 * body, logging it and reporting the outcome to the listener. When a wait is required, Query pumps
 * events until ForwardData has set a status. A separate path passes lookups to a system DNS API,
 * whose entries arrive through OnDnsEntry. Query locks on base.P, and the dispatching flag, the
 * record lists and the status fields are shared by these methods.
 */
namespace DataProvider {
  using System;
  using System.Collections;
  using System.Net.Sockets;
  using System.Text;
  using System.Data;
  using System.Globalization;
  using nsoftware.Sys.Internal.Public.CDNSAPIDLL;


  /// <summary>
  /// The owner also serves as the response listener when it implements IDnsResponseListener. All
  /// result, error and log events go to it, and they are dropped when it is null.
  /// </summary>
  internal sealed class DnsResolver : MxQueryResolver {
    private string domain = "";
    /// <summary>
    /// Query treats type 100 as a reverse lookup: it rewrites the domain into an in-addr.arpa or
    /// ip6.arpa name and sends it as type 12 (PTR).
    /// </summary>
    private int queryType = 1;
    private bool recursive = true;
    private int queryClass = 1;
    private int queryFlags = 0;
    /// <summary>
    /// Holds the rcode from the reply. It is 100 when no records were found or the system API path
    /// failed. GetPreambleLength returns it.
    /// </summary>
    private int statusCode = 0;
    private string statusText = "";
    private bool responseTruncated = false;
    private ByteBuffer responseBuffer = new ByteBuffer();
    /// <summary>
    /// Index 0 holds answer records, 1 authority records and 2 additional records. Every reader and
    /// writer of the lists assumes this order.
    /// </summary>
    private ItemList[] records = new ItemList[3];
    /// <summary>
    /// Set while a binary reply is being dispatched. Query pumps events until it clears before
    /// starting a new lookup, so a new query cannot clear results while the listener is still
    /// reading them.
    /// </summary>
    private bool dispatching = false;
    private bool protocolLogEnabled = false;
    private TextBuilder2 protocolLog = new TextBuilder2();
    private IDnsResponseListener listener = null;
    private TcpDnsTransport tcpTransport = null;
    private bool useTcp = false;
    /// <summary>
    /// In mode 0, each binary reply sets useTcp from its TC bit, and a truncated reply starts a
    /// repeat query over TCP.
    /// </summary>
    private int connectionMode = 1;
    /// <summary>
    /// 0 means no channel, so the base-class send path is used. 3 selects the HTTPS channel. Any
    /// other value selects the packet channel.
    /// </summary>
    private int resolverMode = 0;
    private IDnsChannel channel = null;
    private string dohServer = "";
    /// <summary>
    /// Value 2, together with resolver mode 3, makes ForwardData parse the reply as JSON instead of
    /// as a binary DNS message.
    /// </summary>
    private int dohMethod = 0;
    private bool useDnsApi = false;
    private bool useIdns = false;

    /// <summary>
    /// listener is assigned before Initialize runs, so any channel that SetResolverMode creates
    /// later is built with it.
    /// </summary>
    public DnsResolver(object owner, object context) : base(owner, context) {
      bool noListener = !(owner is IDnsResponseListener);
      if (!noListener) {
        listener = (IDnsResponseListener)owner;
      }

      this.Initialize();
    }

    public override void Reset() {
      this.Initialize();
    }

    /// <summary>
    /// Restores every setting to its default and replaces the buffer, log and record lists with
    /// fresh objects. It also creates a new TCP transport, so no state from an earlier query
    /// survives a Reset. An ArchiveException from base.r(true) is ignored.
    /// </summary>
    private void Initialize() {
      domain          = "";
      queryType       = 1;
      recursive       = true;
      queryClass      = 1;
      queryFlags      = 0;
      statusCode      = 0;
      statusText      = "";
      responseBuffer  = new ByteBuffer();
      records         = new ItemList[3];
      dispatching     = false;
      protocolLogEnabled = false;
      protocolLog     = new TextBuilder2();
      tcpTransport    = null;
      useTcp          = false;
      connectionMode  = 1;
      // Mode 0 leaves channel null, so all transport helpers route to the base-class members until
      // SetResolverMode is called again.
      SetResolverMode(0);
      dohServer       = "";
      dohMethod       = 0;
      useIdns         = false;
      tcpTransport = new TcpDnsTransport(base.P, this);
      // The lists must exist before ClearResults runs, because it calls Clear on each of them.
      for (int index = 0; index < records.Length; index++) {
        records[index] = new ItemList();
      }

      SetRecursion(true);
      ClearResults();
      try {
        base.r(true);
      } catch (ArchiveException) {}
    }

    /// <summary>
    /// Resets only the per-query results: status, truncation, queryClass and the three record
    /// lists. Configuration such as the server, the query type and the transport choice is kept.
    /// </summary>
    private void ClearResults() {
      statusCode        = 0;
      statusText        = "";
      queryClass        = 1;
      responseTruncated = false;
      for (int index = 0; index < records.Length; index++) {
        records[index].Clear();
      }

      bool logDisabled = !protocolLogEnabled;
      if (!logDisabled) {
        protocolLog.o(0);
      }
    }

    public override void SetServer(string server) {
      bool inactive = !this.bby();
      if (!inactive) {
        ZP(false);
      }
      bool plainServer = StringHelper.yC(server) || !server.ToLower(CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal);
      if (!plainServer) {
        dohServer = server;
      } else {
        base.SetServer(server);
      }
    }

    public int GetQueryType() {
      int type = queryType;
      return type;
    }

    public String GetDomainName() {
      String name = this.domain;
      return name;
    }

    public void SetRecursion(bool value) {
      this.recursive = value;
    }

    public override int GetPreambleLength() {
      int code = statusCode;
      return code;
    }

    public override String GetResultText() {
      String text = this.statusText;
      return text;
    }

    /// <summary>
    /// Each call replaces the channel with a new instance built from the current listener, so
    /// switching modes discards any state held by the old channel.
    /// </summary>
    public void SetResolverMode(int mode) {
      this.resolverMode = mode;
      int selected = mode;
      switch (selected) {
      case 0:
        channel = null;
        break;
      case 3:
        channel = new DnsHttpChannel(listener, base.P, this);
        break;
      default:
        channel = new DnsPacketChannel(listener, base.P, this);
        break;
      }
    }

    public int GetServerName() {
      int mode = this.resolverMode;
      return mode;
    }

    public String GetServerAddress() {
      String server = this.dohServer;
      return server;
    }

    public int GetDohMethod() {
      int method = this.dohMethod;
      return method;
    }

    /// <summary>
    /// Stops the active transport first. fh() is called on the TCP transport only when TCP is in
    /// use and tcpTransport.Sb() is true.
    /// </summary>
    public override void Start() {
      StopTransport();
      bool skip = !useTcp || !tcpTransport.Sb();
      if (!skip) {
        tcpTransport.fh();
      }
    }

    /// <summary>
    /// The base class and the TCP transport both receive the same timeout value.
    /// </summary>
    internal override void ApplyTimeout(int timeout) {
      base.ApplyTimeout(timeout);
      tcpTransport.cO(timeout);
    }

    /// <summary>
    /// This helper and the ones below route to the channel when one is set and otherwise to a
    /// base-class member, so the rest of the class never checks the resolver mode itself.
    /// </summary>
    private bool IsTransportActive() {
      bool active;
      bool noChannel = channel == null;
      if (!noChannel) {
        active = channel.IsActive();
      } else {
        active = this.bby();
      }
      return active;
    }

    private void SetTransportActive(bool active) {
      bool noChannel = channel == null;
      if (!noChannel) {
        channel.SetActive(active);
      } else {
        ZP(active);
      }
    }

    private void SendPacket(byte[] packet) {
      bool noChannel = channel == null;
      if (!noChannel) {
        channel.SendQuery(packet);
      } else {
        I(packet);
      }
    }

    private void ProcessEvents() {
      bool noChannel = channel == null;
      if (!noChannel) {
        channel.CloseTransport();
      } else {
        this.fy();
      }
    }

    private void ResetTransportState() {
      bool noChannel = channel == null;
      if (!noChannel) {
        channel.ResetTransport();
      } else {
        this.r();
      }
    }

    private void StopTransport() {
      bool noChannel = channel == null;
      if (!noChannel) {
        channel.AbortTransport();
      } else {
        this.CancelQuery();
      }
    }

    /// <summary>
    /// With TCP enabled, the transport is set up from fw(), qn() and qy(), and yZ(true, true) is
    /// called only when Sb() is false. Without TCP, the channel or base transport is activated only
    /// if it is not already active. In both cases an existing connection is reused and only a log
    /// line is written.
    /// </summary>
    private void Connect() {
      LogError($"Connect to DNS Server: {this.qn()}:{this.qy()}", "Info");
      // ct(null) runs on the TCP transport on every call, before the choice between TCP and the
      // other transports.
      tcpTransport.ct(null);
      bool noTcp = !useTcp;
      if (!noTcp) {
        LogMessage("UseTCP is enabled", "Info");
        bool connected = tcpTransport.Sb();
        if (!connected) {
          tcpTransport.cL(fw());
          tcpTransport.fD(this.qn());
          tcpTransport.vf(this.qy());
          tcpTransport.yZ(true, true);
        } else {
          LogMessage("Already connected", "Info");
        }
      } else {
        bool active = IsTransportActive();
        if (!active) {
          SetTransportActive(true);
        } else {
          LogMessage("Already connected", "Info");
        }
      }
    }

    /// <summary>
    /// Deactivates the channel or base transport and then calls yZ(false, true) on the TCP
    /// transport, so both paths are handled whichever one was used.
    /// </summary>
    private void Disconnect() {
      SetTransportActive(false);
      tcpTransport.yZ(false, true);
    }

    /// <summary>
    /// Runs one lookup under a lock on base.P. It first pumps events until any dispatch in progress
    /// ends, then clears the previous results, so a new query never empties lists a listener is
    /// still reading.
    /// </summary>
    private void Query(String name) {
      lock (base.P) {
        while (dispatching) {
          ProcessEvents();
        }
        ClearResults();
        this.domain = StringHelper.C(name);
        // System DNS API path. Reverse lookups (type 100) are rejected with error 223, and results
        // arrive through OnDnsEntry. After the call, the record check sets the final status: 0 and
        // "OK" when any list holds a record, otherwise 100.
        bool check = !useDnsApi;
        if (!check) {
          check = !(queryType == 100);
          if (!check) {
            throw new ArchiveException(223, "Invalid QueryType.");
          }
          try {
            DnsHelper.QueryDnsRecords(name, queryType, new DNSEntryCallback(OnDnsEntry));
          } catch (Exception e) {
            statusCode = 100;
            statusText = "Internal error: " + e.Message;
          }
          bool noRecords = records[0].Count <= 0 && records[1].Count <= 0 && !(records[2].Count > 0);
          if (!noRecords) {
            statusCode = 0;
            statusText = "OK";
          } else {
            statusCode = 100;
            statusText = "No records were found.";
          }
          return;
        }
        // An empty name is not an error. The transports are closed and the method returns, leaving
        // status 0 with empty status text.
        bool hasDomain = !(domain.Length == 0);
        if (!hasDomain) {
          Disconnect();
          return;
        }
        // This calls the base-class GetServerName, which returns a string here. This class's own
        // GetServerName returns resolverMode.
        bool hasServer = !(base.GetServerName().Length == 0);
        if (!hasServer) {
          String message = "Could not determine DNS Server address. Please supply in DNSServer property.";
          throw new ArchiveException(224, message);
        }
        this.Connect();
        int type = queryType;
        switch (type) {
        case 100:
          domain = GetReverseName(domain);
          type = 12;
          break;
        }
        // In HTTPS mode the ID is forced to 0 before it is written into the header.
        bool isHttps = resolverMode == 3;
        if (isHttps) {
          QueryId = 0;
        }
        // Builds the 12-byte header. The ID is written big-endian. The lowest bit of the first
        // flag byte is the recursion-desired bit, and the second flag byte is zero. The question
        // count is 1, and the answer, authority and additional counts are 0.
        ByteBuffer request = new ByteBuffer();
        request.AppendByte((byte)((QueryId & 0xFF00) >> 8));
        request.AppendByte((byte)(QueryId & 0x00FF));
        request.AppendByte((byte)((recursive ? 1 : 0)));
        request.AppendByte(0);
        request.AppendByte(0);
        request.AppendByte(1);
        request.AppendByte(0);
        request.AppendByte(0);
        request.AppendByte(0);
        request.AppendByte(0);
        request.AppendByte(0);
        request.AppendByte(0);
        LogMessage("Request: id = " + QueryId + ", recursive = " + recursive + ", domain: " + name, "Info");
        // Encodes the name as length-prefixed labels by scanning for dots. For example,
        // "mail.example.com" becomes 4 "mail" 7 "example" 3 "com" and then the closing zero. A
        // trailing dot ends the scan without adding an empty label.
        byte position = 0;
        byte[] nameBytes = StringHelper.rZ(domain);
        // When UseIDNs is on and yB(domain) is false, the name is converted with rH before
        // encoding. The variable convert is then reused as the end-of-name test inside the loop.
        bool convert = useIdns && !StringHelper.yB(domain);
        if (convert) {
          nameBytes = StringHelper.rZ(StringHelper.rH(domain));
        }
        for (; position < nameBytes.Length; ) {
          byte start = position;
          for (; position < nameBytes.Length && nameBytes[position] != '.'; ) {
            position++;
          }
          request.AppendByte((byte)(position - start));
          request.AppendRange(nameBytes, start, position);
          convert = position >= nameBytes.Length;
          if (!convert) {
            position++;
          }
        }
        // After the closing zero comes QTYPE, with a zero high byte and the type cast to a byte as
        // the low byte; for example, PTR becomes 00 0C. QCLASS 00 01 follows.
        request.AppendByte(0);
        // 0-Length ends the name
        request.AppendByte(0);
        request.AppendByte((byte)type);
        request.AppendByte(0);
        request.AppendByte(1);
        // IN/Internet
        QueryId++;
        // For example, an ID of 0x7FFF increments to 0x8000 and the mask wraps it to 0, so the top
        // bit of the 16-bit field is never set.
        QueryId &= 0x7FFF; // Keep ID positive
        // ResetTransportState and the TCP transport's r() both run before every send.
        ResetTransportState();
        ((ComponentBase)tcpTransport).r();
        SendRequest(request.ToArray());
        // When fw() is positive, the call blocks, pumping events until ForwardData has set
        // statusText and finished dispatching. Otherwise Query returns immediately, and
        // ForwardData raises the result later.
        bool wait = fw() > 0;
        if (wait) {
          while (statusText.Length == 0 || dispatching) {
            ProcessEvents();
          }
        }
      }
    }

    /// <summary>
    /// Callback for the system DNS API path. The section name picks the list. Any section other
    /// than answer or authority, including unknown names, goes to the additional list.
    /// </summary>
    public void OnDnsEntry(string name, int type, int ttl, int recordClass, string section, string data, string extra, ArrayList fields) {
      int list = 2;
      bool check = !StringHelper.sj("additional", section);
      if (!check) {
        list = 2;
      } else {
        check = !StringHelper.sj("authority", section);
        if (!check) {
          list = 1;
        } else {
          check = !StringHelper.sj("answer", section);
          if (!check) {
            list = 0;
          }
        }
      }
      records[list].Add(new DnsResourceRecord(fields, recordClass, name, ttl, type));
    }

    /// <summary>
    /// TCP messages go through tcpTransport.SendMessage. All others go through the channel or the
    /// base path that SendPacket selects.
    /// </summary>
    private void SendRequest(byte[] packet) {
      bool noTcp = !useTcp;
      if (!noTcp) {
        tcpTransport.SendMessage(packet);
      } else {
        SendPacket(packet);
      }
    }

    /// <summary>
    /// Builds the reverse-lookup name, trying IPv4 first. The four dotted parts are prepended one
    /// by one, so numeric parts w.x.y.z become z.y.x.w.in-addr.arpa. Any exception while reading
    /// them empties the result, and the IPv6 form is tried. If that also yields nothing,
    /// ArchiveException 225 is thrown.
    /// </summary>
    private String GetReverseName(String address) {
      PathSegment parts = new PathSegment(address, ".");
      string reversed = "";
      try {
        // pieces of address
        for (int index = 0; index < 4; index++) {
          int part = StringHelper.rL(parts.g());
          reversed = part + "." + reversed;
        }
        reversed += "in-addr.arpa";
      } catch (Exception) {
        reversed = "";
      }
      bool notIPv4 = reversed.Length == 0;
      if (notIPv4) {
        // For IPv6, each non-empty group is left-padded to four hex digits and its digits are
        // prepended one at a time, which reverses the nibble order. For example, group "db8" adds
        // "8.b.d.0." to the front. An inner empty group stands for the compressed run and expands
        // into (8 minus the non-empty count) groups of "0.0.0.0.".
        string[] groups = StringHelper.U(address, ":", true, true);
        try {
          int nonEmpty = 0;
          // count non-empty pieces of address
          for (int index = 0; index < groups.Length; index++) {
            bool filled = groups[index].Length > 0;
            if (filled) {
              nonEmpty++;
            }
          }

          // pieces of address
          for (int index = 0; index < groups.Length; index++) {
            string group = groups[index];
            bool empty = group.Length == 0;
            if (empty) {
              // Empty pieces at either end add nothing; only an inner empty piece supplies the
              // zero groups.
              bool inner = index != 0 && index < groups.Length - 1;
              if (inner) {
                for (int count = 0; count < 8 - nonEmpty; count++) {
                  reversed = "0.0.0.0." + reversed;
                }
              }
            } else {
              int digit;
              for (digit = (4 - group.Length); digit > 0; digit--) {
                reversed = "0." + reversed;
              }

              for (digit = 0; digit < group.Length; digit++) {
                reversed = group[digit] + "." + reversed;
              }
            }
          }

          reversed += "ip6.arpa";
        } catch (Exception) {
          reversed = "";
        }
      }
      bool failed = reversed.Length == 0;
      if (failed) {
        throw new ArchiveException(225, "Could not parse address <" + address + ">.");
      }
      return reversed;
    }

    /// <summary>
    /// Returns true only when the path exists and its text is exactly "true". A missing flag reads
    /// as false.
    /// </summary>
    private bool GetJsonFlag(IEdiWriter json, String path) {
      bool value;
      bool found = json.AV(path);
      if (found) {
        value = json.E().Equals("true");
      } else {
        value = false;
      }
      return value;
    }

    /// <summary>
    /// A missing array path yields an empty node, so callers can read its count without a null
    /// check.
    /// </summary>
    private JsonNode2 GetJsonArray(IEdiWriter json, String path) {
      JsonNode2 node;
      bool found = json.AV(path);
      if (found) {
        node = json.K();
      } else {
        node = new JsonNode2();
      }
      return node;
    }

    /// <summary>
    /// Converts each JSON record into a DnsResourceRecord and routes it by the section label. The
    /// label must match the exact strings ForwardData passes; a label that matches none of them
    /// drops the record. Records are logged only when the protocol log is on or fvm is at least 3.
    /// </summary>
    private void AddJsonRecords(JsonNode2 list, String section) {
      bool check = list.ll() > 0;
      if (!check) {
        return;
      }
      this.LogLine("\t" + section + ":");
      for (int index = 0; index < list.ll(); index++) {
        JsonNode2 item = list.bbw(index);
        int ttl = (int)StringHelper.rj(item.bbV("TTL").le());
        int type = (int)StringHelper.rj(item.bbV("type").le());
        DnsResourceRecord record = new DnsResourceRecord(StringHelper.OT(item.bbV("name").le(), new char[] {'.'}), type, ttl, item.bbV("data").le());
        check = !section.Equals("ANSWERS"); // answer
        if (!check) {
          records[0].Add(record);
        } else {
          check = !section.Equals("AUTHORITY RECORDS"); // authority
          if (!check) {
            records[1].Add(record);
          } else {
            check = !section.Equals("ADDITIONAL RECORDS"); // additional
            if (!check) {
              records[2].Add(record);
            }
          }
        }
        check = !protocolLogEnabled && fvm < 3;
        if (!check) {
          LogRecord(record);
        }
      }
    }

    /// <summary>
    /// Receives a server reply. With resolver mode 3 and DoH method 2, the body is parsed as JSON.
    /// Every other combination is parsed as a binary DNS message that starts with the 12-byte
    /// header.
    /// </summary>
    public override void ForwardData(byte[] data, String source, int length) {
      bool check = resolverMode != 3 || !(dohMethod == 2);
      if (!check) {
        IEdiWriter json = new IEdiWriter(this, base.P);
        json.A(StringHelper.rf(data));
        json.U(true);
        json.p(1);
        json.WM();
        json.H("/json/Status");
        // int.Parse throws if the Status value is not integer text. That exception leaves
        // ForwardData before any result is raised.
        this.statusCode = int.Parse(json.E());
        LogLine("Go answer:");
        LogLine("\tHEADER:");
        LogLine("rcode = " + GetRcodeText(this.statusCode));
        string text = "\t\theader flags: response";
        bool flag = GetJsonFlag(json, "/json/AD");
        if (flag) {
          text += ", answer was verified with DNSSEC";
        }
        flag = GetJsonFlag(json, "/json/TC");
        if (flag) {
          text += ", response truncated";
        }
        flag = GetJsonFlag(json, "/json/RD");
        if (flag) {
          text += ", recursion desired";
        }
        flag = GetJsonFlag(json, "/json/RA");
        if (flag) {
          text += ", recursion available";
        }
        LogLine(text + ".");
        JsonNode2 questions = GetJsonArray(json, "/json/Question");
        // When json.r() returns 0, the question node is read directly as a single entry. Otherwise
        // it is walked by index, with a QUESTIONS heading logged before the first entry.
        int questionKind = json.r();
        JsonNode2 answers = GetJsonArray(json, "/json/Answer");
        JsonNode2 additional = GetJsonArray(json, "/json/Additional");
        JsonNode2 authority = GetJsonArray(json, "/json/Authority");
        text = "\t\tquestions = " + questions.ll();
        text = text + ", answers = " + answers.ll();
        text = text + ", authority records = " + authority.ll();
        text = text + ", additional = " + additional.ll();
        string questionName = "";
        flag = !(questionKind == 0);
        if (!flag) {
          questionName = StringHelper.OT(questions.bbV("name").le(), new char[] {'.'});
          text = text + "\t\t" + questionName + ", type = " + questions.bbV("type").le();
          LogLine(text);
          text = "";
        } else {
          for (int index = 0; index < questions.ll(); index++) {
            flag = !(index == 0);
            if (!flag) {
              LogLine(text + "\tQUESTIONS:");
              text = "";
            }
            JsonNode2 question = questions.bbw(index);
            questionName = StringHelper.OT(question.bbV("name").le(), new char[] {'.'});
            text = text + "\t\t" + questionName + ", type = " + question.bbV("type").le();
            LogLine(text);
            text = "";
          }
        }
        // The status text is chosen in this order: a non-zero rcode gives its text; then, if there
        // are no answers and no additional records, status 100 overrides it; finally, a
        // still-empty text becomes "OK". For example, rcode 3 with no records ends as 100, not as
        // "Name error". Authority records are not counted here.
        flag = this.statusCode != 0;
        if (flag) {
          statusText = GetRcodeText(this.statusCode);
        }
        flag = !(answers.ll() + additional.ll() == 0);
        if (!flag) {
          this.statusCode = 100;
          statusText = "No records were found.";
        }
        AddJsonRecords(answers, "ANSWERS");
        // answers
        AddJsonRecords(authority, "AUTHORITY RECORDS");
        // authority
        AddJsonRecords(additional, "ADDITIONAL RECORDS");
        // additional
        flag = json.AV("/json/Comment"); // comment
        if (flag) {
          LogLine("\tComment: " + json.E());
        }
        flag = StringHelper.yC(statusText);
        if (flag) {
          statusText = "OK";
        }
        // The flag is raised around the callback, so a Query entered during it keeps pumping
        // events until the flag clears.
        dispatching = true;
        this.RaiseResult(this.QueryId, questionName, this.statusCode, statusText, false);
        dispatching = false;
      } else {
        // The binary path runs inside try/finally, so the disconnect, the flag reset, the TCP
        // retry and the PulseAll call run even when parsing throws. A reply shorter than 12 bytes
        // raises no result.
        try {
          ByteBuffer questionBuffer = new ByteBuffer();
          int offset = 0;
          check = data.Length >= 12;
          if (check) {
            LogLine("Got answer:");
            LogLine("\tHEADER:");
            // Header fields are 16-bit big-endian. The first two bytes hold the ID and the next
            // two the flags, where bit 0x400 is AA, 0x200 is TC and the low four bits are the
            // rcode.
            int id = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
            int flags = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
            int authoritative = (flags & 0x400) >> 10; // AA - Authoritative?
            this.statusCode = flags & 0xf; // response code
            responseTruncated = (flags & 0x200) == 0x200; // TC - Truncated response?
            // In ConnectionMode 0, each reply sets useTcp from its TC bit. A truncated reply turns
            // TCP on for the retry in the finally block. The following reply over TCP, when its TC
            // bit is clear, turns it off again, which stops further retries.
            check = connectionMode == 0;
            if (check) {
              check = (flags & 0x200) != 0;
              if (!check) {
                useTcp = false;
              } else {
                useTcp = true;
              }
            }
            LogLine("\t\topcode = " + GetOpcodeName((flags & 0x7800) >> 16) + ", id = " + id + ", rcode = " + GetRcodeText(this.statusCode));
            LogLine("\t\theader flags: " + GetHeaderFlags(flags));
            int questionCount = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
            int answerCount = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
            int authorityCount = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
            int additionalCount = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
            LogLine("\t\tquestions = " + questionCount + ", answers = " + answerCount + ", authority records = " + authorityCount + ", additional = " + additionalCount + "\r\n");
            // responseBuffer is loaded with the whole reply so that ReadName can follow
            // compression pointers anywhere in it, while fixed-size fields are read straight from
            // data.
            responseBuffer.AssignPrefix(data, data.Length);
            for (int index = 0; index < questionCount; index++) {
              offset = ReadName(responseBuffer, offset, questionBuffer);
              int questionType = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
              int questionClass = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
              check = index == 0;
              if (check) {
                LogLine("\tQUESTIONS:");
              }
              LogLine(
              "\t\t" + questionBuffer.GetString() + ", type = " + GetTypeName(questionType) + ", class = " + GetClassName(questionClass));
            }
            // The status order matches the JSON path, but here the empty-result test counts answer
            // and authority records, so additional records alone still give 100.
            check = this.statusCode != 0;
            if (check) {
              statusText = GetRcodeText(this.statusCode);
            }
            check = !(answerCount + authorityCount == 0);
            if (!check) {
              this.statusCode = 100;
              statusText = "No records were found.";
            }
            // Records arrive in section order, so the running index picks the list. With counts 2,
            // 1 and 1, indexes 0 and 1 go to answers, 2 to authority and 3 to additional. At most
            // 256 records are read.
            for (int index = 0, section = 0; index < answerCount + authorityCount + additionalCount; index++) {
              check = index >= 256;
              if (check) {
                break;
              }
              ByteBuffer recordName = new ByteBuffer();
              offset = ReadName(responseBuffer, offset, recordName);
              int recordType = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
              long recordClass = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
              // The TTL is built from four big-endian bytes. After the 10 fixed bytes, dataLength
              // bytes of RDATA are passed to DnsResourceRecord at the current offset and then
              // skipped.
              int ttl = ((((data[offset++] & 0xff) * 256) * 256) * 256) + ((data[offset++] & 0xff) * 256 * 256) + ((data[offset++] & 0xff) * 256) + (data[offset++] & 0xff);
              int dataLength = (data[offset++] & 0xff) * 256 + (data[offset++] & 0xff);
              check = index >= answerCount;
              if (!check) {
                section = 0;
              } else {
                check = index >= answerCount + authorityCount;
                if (!check) {
                  section = 1;
                } else {
                  check = index >= answerCount + authorityCount + additionalCount;
                  if (!check) {
                    section = 2;
                  }
                }
              }
              records[section].Add(
              new DnsResourceRecord(data, offset, dataLength, recordName.GetString(), ttl, recordType));
              offset += dataLength;
            }
            // The section listing runs only when the protocol log is on or fvm is at least 3.
            // Empty lists print no heading.
            for (int list = 0; list < 3 && (protocolLogEnabled || !(fvm < 3)); list++) {
              check = records[list].Count > 0;
              if (!check) {
                continue; // for
              }
              check = !(list == 0);
              if (!check) {
                LogLine("\tANSWERS:");
              } else {
                check = !(list == 1);
                if (!check) {
                  LogLine("\tAUTHORITY RECORDS:");
                } else {
                  check = !(list == 2);
                  if (!check) {
                    LogLine("\tADDITIONAL RECORDS:");
                  }
                }
              }
              for (int item = 0; item < records[list].Count; item++) {
                LogRecord((DnsResourceRecord)records[list][item]);
              }
            }
            // An empty text at this point means a zero rcode and at least one answer or authority
            // record.
            check = !StringHelper.yC(statusText);
            if (!check) {
              statusText = "OK";
            }
            // dispatching stays set until the finally block clears it, so it covers the whole
            // RaiseResult callback.
            dispatching = true;
            RaiseResult(id, questionBuffer.GetString(), this.statusCode, statusText, !(authoritative == 0));
          }
        } finally {
          // When ekr is positive and a status has been set, the transports are closed after each
          // reply. An ArchiveException from closing is ignored.
          check = ekr > 0 && statusText.Length > 0;
          if (check) {
            try {
              this.Disconnect();
            } catch (ArchiveException) {}
          }
          // The flag is cleared before the TCP retry so that the nested Query does not wait on
          // this dispatch. Errors from the retry are passed to ct instead of propagating.
          dispatching = false;
          check = connectionMode == 0 && useTcp;
          if (check) {
            try {
              Query(domain);
            } catch (ArchiveException ex) {
              ct(ex);
            }
          }
          SystemUtils.PulseAll(base.P);
        }
      }
    }

    /// <summary>
    /// Empties the output buffer, then appends the decoded name starting at offset. Returns the
    /// offset just past the name as stored in the message.
    /// </summary>
    private int ReadName(ByteBuffer buffer, int offset, ByteBuffer name) {
      name.ResetCapacity();
      int next = ReadNameParts(buffer, offset, name);
      return next;
    }

    /// <summary>
    /// Decodes a possibly compressed name into dotted text. A length byte of zero ends the name. A
    /// byte with either of its top two bits set starts a two-byte pointer whose low 14 bits give a
    /// new offset. The returned offset is the byte after the first pointer if one was followed,
    /// otherwise the byte after the closing zero, and never beyond the buffer end.
    /// </summary>
    private int ReadNameParts(ByteBuffer buffer, int offset, ByteBuffer name) {
      int length = buffer.Length();
      bool check = offset < length;
      if (!check) {
        return length;
      }
      byte[] bytes = buffer.ToArray();
      int next = -1;
      // compression pointers must refer to data before the part being read
      int limit = offset;
      while (offset < length) {
        int size = bytes[offset] & 0xff;
        check = !(size == 0);
        if (!check) {
          offset++;
          break;
        }
        check = (size & 0xc0) == 0;
        if (!check) {
          check = offset + 1 < length;
          if (!check) {
            offset = length;
            break;
          }
          // For example, bytes C0 0C give pointer 12: next is set to the byte after them, and
          // reading resumes at offset 12.
          int pointer = 256 * (size & 0x3f) + (bytes[offset + 1] & 0xff);
          check = next < 0;
          if (check) {
            next = offset + 2;
          }
          // Each pointer must be lower than the previous jump target, so pointers always move
          // backward and a looping chain stops instead of running forever. A pointer that breaks
          // this rule ends the name as read so far.
          check = pointer < limit;
          if (!check) {
            break;
          }
          limit = pointer;
          offset = pointer;
          continue;
        }
        check = name.Length() > 0;
        if (check) {
          name.AppendByte((byte)'.');
        }

        // A label that runs past the end of the buffer is cut at the buffer end instead of being
        // read out of range.
        int end = Math.Min(offset + 1 + size, length);
        name.AppendRange(bytes, offset + 1, end);
        offset = end;
      }
      return next < 0 ? Math.Min(offset, length) : next;
    }

    /// <summary>
    /// This method and the two below forward to the listener. They do nothing when the owner does
    /// not implement IDnsResponseListener.
    /// </summary>
    public void RaiseResult(int id, String name, int code, String text, bool authoritative) {
      bool noListener = listener == null;
      if (!noListener) {
        listener.eX(id, name, code, text, authoritative);
      }
    }

    public override void ReportError(int code, String description) {
      bool noListener = listener == null;
      if (!noListener) {
        listener.tD(code, description);
      }
    }

    public void LogEvent(int level, String message, String type) {
      bool noListener = listener == null;
      if (!noListener) {
        listener.QX(level, message, type);
      }
    }

    /// <summary>
    /// Handles this class's configuration keys. A bare key returns the current value as text; a key
    /// with a value sets it and returns an empty string. ResponseTruncated is read-only here: with
    /// a value it falls through to the base class, as do unmatched keys.
    /// </summary>
    protected internal override String HandleRequest(ConfigEntry entry) {
      bool check;
      check = !entry.KeyIs("DNSProtocolLog");
      if (!check) {
        check = !entry.IsBareKey();
        if (!check) {
          return protocolLog.d();
        }
        protocolLogEnabled = entry.GetBoolean();
      } else {
        check = !entry.KeyIs("ConnectionMode");
        if (!check) {
          check = !entry.IsBareKey();
          if (!check) {
            return "" + connectionMode;
          }
          this.connectionMode = entry.GetInt();
        } else {
          check = !entry.KeyIs("DoHMethod");
          if (!check) {
            check = !entry.IsBareKey();
            if (!check) {
              return "" + dohMethod;
            }
            this.dohMethod = entry.GetInt();
          } else {
            check = !entry.KeyIs("ResponseTruncated") || !entry.IsBareKey();
            if (!check) {
              return "" + this.responseTruncated;
            }
            check = !entry.KeyIs("UseIDNs");
            if (!check) {
              check = !entry.IsBareKey();
              if (!check) {
                return "" + useIdns;
              }
              useIdns = entry.GetBoolean();
            } else {
              check = !entry.KeyIs("UseDNSAPIDLL");
              if (!check) {
                check = !entry.IsBareKey();
                if (!check) {
                  return "" + useDnsApi;
                }
                // Enabling UseDNSAPIDLL throws 702 when ByteConstants.W() is false. Disabling it
                // is always accepted.
                check = ByteConstants.W() || !entry.GetBoolean();
                if (!check) {
                  throw new ArchiveException(702, "UseDNSAPIDLL is not supported on this operating system.");
                }
                useDnsApi = entry.GetBoolean();
              } else {
                return base.HandleRequest(entry);
              }
            }
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Each line goes to the protocol log when logging is enabled. It is also raised as a level-3
    /// Info event, which LogAtLevel passes on only when fvm is at least 3.
    /// </summary>
    private void LogLine(String message) {
      bool logDisabled = !protocolLogEnabled;
      if (!logDisabled) {
        protocolLog.byu($"{message}\r\n");
      }
      LogMessage(message, "Info");
    }

    /// <summary>
    /// Events above the fvm level are discarded. LogError uses level 1 and LogMessage level 3, so
    /// errors still pass at settings too low for informational messages.
    /// </summary>
    public void LogAtLevel(int level, String message, String type) {
      bool enabled = level <= this.fvm;
      if (!enabled) {
        return;
      }
      LogEvent(level, message, type);
    }

    public void LogError(String message, String type) {
      LogAtLevel(1, message, type);
    }

    public void LogMessage(String message, String type) {
      LogAtLevel(3, message, type);
    }

    /// <summary>
    /// Logs the record's name, its type name and each field, one line each, and returns this
    /// instance.
    /// </summary>
    private DnsResolver LogRecord(DnsResourceRecord record) {
      this.LogLine("\t->\t" + record.Name());
      this.LogLine("\t\ttype\t= " + record.TypeName());
      this.LogLine("\t\tttl\t= " + record.RecordClass());
      for (int index = 0; index < record.FieldCount(); index++) {
        record.SelectField(index);
        this.LogLine("\t\t" + record.FieldName() + "\t= " + record.FieldText());
      }
      DnsResolver self = this;
      return self;
    }

    /// <summary>
    /// Maps the opcode to a name. Values other than 0 to 2 give "UNKNOWN".
    /// </summary>
    private static String GetOpcodeName(int opcode) {
      string name;
      switch (opcode) {
      case 0:
        name = "QUERY";
        break;
      case 1:
        name = "IQUERY";
        break;
      case 2:
        name = "STATUS";
        break;
      default:
        name = "UNKNOWN";
        break;
      }
      return name;
    }

    /// <summary>
    /// Gives texts for rcodes 0 to 5; any other code gives "Unknown Error".
    /// </summary>
    private static String GetRcodeText(int code) {
      string text;
      switch (code) {
      case 0:
        text = "No error";
        break;
      case 1:
        text = "Format error";
        break;
      case 2:
        text = "Server failure";
        break;
      case 3:
        text = "Name error";
        break;
      case 4:
        text = "Not implemented";
        break;
      case 5:
        text = "Refused";
        break;
      default:
        text = "Unknown Error";
        break;
      }
      return text;
    }

    /// <summary>
    /// Decodes the header flag word. For example, 0x8180 gives "response, recursion desired,
    /// recursion available."
    /// </summary>
    private static String GetHeaderFlags(int flags) {
      string text = (flags & 0x8000) != 0 ? "response" : "query";
      bool set = (flags & 0x400) != 0;
      if (set) {
        text += ", authoritative answer";
      }
      set = (flags & 0x200) != 0;
      if (set) {
        text += ", response truncated";
      }
      set = (flags & 0x100) != 0;
      if (set) {
        text += ", recursion desired";
      }
      set = (flags & 0x80) != 0;
      if (set) {
        text += ", recursion available";
      }
      return text + ".";
    }

    /// <summary>
    /// Record type names used in the log output. Codes not listed, such as 41, log as "UNKNOWN",
    /// and 255 logs as "*".
    /// </summary>
    private static String GetTypeName(int type) {
      string name;
      switch (type) {
      case 1:
        name = "A";
        break;
      case 2:
        name = "NS";
        break;
      case 3:
        name = "MD";
        break;
      case 4:
        name = "MF";
        break;
      case 5:
        name = "CNAME";
        break;
      case 6:
        name = "SOA";
        break;
      case 7:
        name = "MB";
        break;
      case 8:
        name = "MG";
        break;
      case 9:
        name = "MR";
        break;
      case 10:
        name = "NULL";
        break;
      case 11:
        name = "WKS";
        break;
      case 12:
        name = "PTR";
        break;
      case 13:
        name = "HINFO";
        break;
      case 14:
        name = "MINFO";
        break;
      case 15:
        name = "MX";
        break;
      case 16:
        name = "TXT";
        break;
      case 17:
        name = "RP";
        break;
      case 18:
        name = "AFSDB";
        break;
      case 19:
        name = "X25";
        break;
      case 20:
        name = "ISDN";
        break;
      case 21:
        name = "RT";
        break;
      case 28:
        name = "AAAA";
        break;
      case 33:
        name = "SRV";
        break;
      case 35:
        name = "NAPTR";
        break;
      case 37:
        name = "CERT";
        break;
      case 38:
        name = "A6";
        break;
      case 39:
        name = "DNAME";
        break;
      case 252:
        name = "AXFR";
        break;
      case 253:
        name = "MAILB";
        break;
      case 254:
        name = "MAILA";
        break;
      case 255:
        name = "*";
        break;
      default:
        name = "UNKNOWN";
        break;
      }
      return name;
    }

    /// <summary>
    /// Only question classes go through this table. Classes not listed log as "UNKNOWN".
    /// </summary>
    private static String GetClassName(int recordClass) {
      string name;
      switch (recordClass) {
      case 1:
        name = "IN";
        break;
      case 2:
        name = "CS";
        break;
      case 3:
        name = "CH";
        break;
      case 4:
        name = "HS";
        break;
      case 255:
        name = "*";
        break;
      default:
        name = "UNKNOWN";
        break;
      }
      return name;
    }
  }
}

/*
 * Resolves DNS names: builds standard query messages, sends them over a chosen transport and
 * parses the replies into answer, authority and additional record lists. The transport is
 * base-class datagram calls, a TCP or HTTPS transport object, or a TCP reader that adds a length
 * prefix. BeginQuery holds SyncRoot so only one query runs at a time; it encodes the header and
 * question, sends them and, when a timeout is set, loops until a status exists. HandleResponse
 * decodes either binary wire-format replies (including compressed names) or JSON replies, logs
 * them, reports through the DnsResultSink handler and can re-send a truncated query over TCP.
 * DnsTcpReader reassembles each length-prefixed TCP message and passes it back to HandleResponse,
 * and ProcessQuery reads and writes the class's settings.
 */
using System;
using System.Collections;
using System.Globalization;

namespace ConnectionProperties
{
    /// <summary>
    /// Keeps the state of one query and its results; Reset and the constructor both rebuild that
    /// state through _init.
    /// </summary>
    internal sealed class DnsQueryClient : MxResolver
    {
        private string _name = "";
        /// <summary>
        /// Query type code; the default 1 maps to "A" in _intValAsType, and the value 100 is
        /// handled by BeginQuery as a reverse lookup that is sent as type 12 (PTR).
        /// </summary>
        private int _type_int = 1;
        private bool _recursive = true;
        /// <summary>
        /// Reply code: either the low four bits of the header flags, or 100 when no records were
        /// found or the native API call failed. GetReplyCount returns this value.
        /// </summary>
        private int _response_code = 0;
        private string _response_code_message = "";
        /// <summary>
        /// Holds whether the truncation bit 0x0200 was set in the last binary reply; ProcessQuery
        /// reports it as ResponseTruncated.
        /// </summary>
        private bool _valid = false;
        /// <summary>
        /// Copy of the last binary reply; _readName follows compression pointers inside it.
        /// </summary>
        private ByteBuffer _answerBuffer = new ByteBuffer();
        /// <summary>
        /// Index 0 holds answer records, 1 authority records and 2 additional records, in every
        /// code path that fills them.
        /// </summary>
        private ObjectList[] _sectionEntries = new ObjectList[3];
        /// <summary>
        /// True while a result is being raised; BeginQuery does not start a new query while this is
        /// set.
        /// </summary>
        private bool _done = false;
        private bool _logEnabled = false;
        /// <summary>
        /// Text log that is filled only while DNSProtocolLog is enabled, and returned when that
        /// setting is read.
        /// </summary>
        private TextBuilder _loggerStream = new TextBuilder();
        /// <summary>
        /// Receives results, errors and log events; it stays null unless the constructor's first
        /// argument is a DnsResultSink, and in that case all reporting is dropped.
        /// </summary>
        private DnsResultSink _handler = null;
        /// <summary>
        /// TCP reader sharing SyncRoot; it is used instead of the transport whenever _has_wire_data
        /// is true.
        /// </summary>
        private DnsTcpReader _reserved = null;
        /// <summary>
        /// When true, queries go through _reserved with a two-byte length prefix. HandleResponse
        /// sets it from the truncation bit, but only in ConnectionMode 0.
        /// </summary>
        private bool _has_wire_data = false;
        /// <summary>
        /// Set through the ConnectionMode setting; only the value 0 makes a truncated reply switch
        /// later queries to TCP.
        /// </summary>
        private int _connectionMode = 1;
        /// <summary>
        /// Transport kind chosen by SetTransportKind: 0 uses base-class calls, 3 uses HTTPS, and
        /// any other value uses a TCP transport object.
        /// </summary>
        private int _protocol = 0;
        private DnsTransport _transport = null;
        private string _service = "";
        /// <summary>
        /// Set through DoHMethod; with transport kind 3, the value 2 makes HandleResponse parse the
        /// reply as JSON.
        /// </summary>
        private int _doh_method = 0;
        /// <summary>
        /// Set through UseDNSAPIDLL; when true, BeginQuery uses NativeDnsApi instead of sending its
        /// own packets. _init does not reset it, so it survives Reset.
        /// </summary>
        private bool _use_windows_api = false;
        private bool _request_using_idns = false;

        /// <summary>
        /// The handler is captured only when con implements DnsResultSink; everything else is then
        /// left to _init.
        /// </summary>
        public DnsQueryClient(object con, object p) : base(con, p)
        {
            if (con is DnsResultSink)
            {
                _handler = (DnsResultSink)con;
            }
            _init();
        }

        public override void Reset()
        {
            _init();
        }

        /// <summary>
        /// Returns every query setting to its default, rebuilds the buffers and the TCP reader, and
        /// creates the three empty section lists. _clearResults depends on those lists, so they
        /// must exist before it is called. Exceptions from base.SetDefaults are swallowed.
        /// </summary>
        private void _init()
        {
            _name = "";
            _type_int = 1;
            _recursive = true;
            _response_code = 0;
            _response_code_message = "";
            _answerBuffer = new ByteBuffer();
            _sectionEntries = new ObjectList[3];
            _done = false;
            _logEnabled = false;
            _loggerStream = new TextBuilder();
            _has_wire_data = false;
            _connectionMode = 1;
            SetTransportKind(0);
            _service = "";
            _doh_method = 0;
            _request_using_idns = false;
            _reserved = new DnsTcpReader(SyncRoot, this);

            int i = 0;
            while (i < _sectionEntries.Length)
            {
                _sectionEntries[i] = new ObjectList();
                i++;
            }

            SetRecursionDesired(true);
            _clearResults();

            try
            {
                base.SetDefaults(true);
            }
            catch (PgpException) { }
        }

        /// <summary>
        /// Empties result state before each query so that records and status from the previous
        /// reply never mix with the new one; the protocol log is truncated only while logging is
        /// enabled.
        /// </summary>
        private void _clearResults()
        {
            _response_code = 0;
            _response_code_message = "";
            _valid = false;
            int i = 0;

            //clear the current sections
            while (i < _sectionEntries.Length)
            {
                _sectionEntries[i].Clear();
                i++;
            }

            if (_logEnabled)
            {
                _loggerStream.SetLength(0);
            }
        }

        public override void SetServer(string value)
        {
            if (IsActive())
            {
                SetActive(false);
            }

            if (!(StringUtil.IsNullOrEmpty(value) || !value.ToLower(CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal)))
            {
                _service = value;
            }
            else
            {
                base.SetServer(value);
            }
        }

        public int GetQueryType()
        {
            int ret__debug = _type_int;
            return ret__debug;
        }

        public string GetDomainName()
        {
            string dnsName = _name;
            return dnsName;
        }

        public void SetRecursionDesired(bool bRecursive)
        {
            _recursive = bRecursive;
        }

        public override int GetReplyCount()
        {
            int ret__debug = _response_code;
            return ret__debug;
        }

        public override string GetStatus()
        {
            string ret__debug = _response_code_message;
            return ret__debug;
        }

        /// <summary>
        /// Replaces the transport object on every call, so any state held by the old transport is
        /// discarded; _handler must already be set for the new transport to report results.
        /// </summary>
        public void SetTransportKind(int val__)
        {
            _protocol = val__;
            switch (val__)
            {
                case 0:
                    _transport = null;
                    break;
                case 3:
                    _transport = new HttpsTransport(_handler, SyncRoot, this);
                    break;
                default:
                    _transport = new TcpTransport(_handler, SyncRoot, this);
                    break;
            }
        }

        public int GetTransportKind()
        {
            return _protocol;
        }

        public string GetDohUrl()
        {
            string service = _service;
            return service;
        }

        public int GetDohMethod()
        {
            int dohMethod = _doh_method;
            return dohMethod;
        }

        /// <summary>
        /// Connects the current transport; in TCP mode the reader is also opened, but only if it is
        /// already connected.
        /// </summary>
        public override void Open()
        {
            _connectTransport();
            if (_has_wire_data && _reserved.IsConnected())
            {
                _reserved.Open();
            }
        }

        /// <summary>
        /// Passes the timeout on to the TCP reader so that both send paths use the same value.
        /// </summary>
        internal override void SetTimeout(int value)
        {
            base.SetTimeout(value);
            _reserved.SetTimeout(value);
        }

        /// <summary>
        /// This helper and the four after it send each operation to _transport when a transport
        /// object exists, and otherwise to the matching base-class method; kind 0 therefore always
        /// takes the base-class path.
        /// </summary>
        private bool _isTransportActive()
        {
            if (_transport != null)
            {
                return _transport.IsActive();
            }
            return IsActive();
        }

        private void _setTransportActive(bool active)
        {
            if (_transport != null)
            {
                _transport.SetActive(active);
            }
            else
            {
                SetActive(active);
            }
        }

        private void _sendViaTransport(byte[] data)
        {
            if (_transport != null)
            {
                _transport.Send(data);
            }
            else
            {
                SendDatagram(data);
            }
        }

        private void _waitForTransport()
        {
            if (_transport != null)
            {
                _transport.CloseBase();
            }
            else
            {
                WaitUntilDeadline();
            }
        }

        private void _resetTransportDeadline()
        {
            if (_transport != null)
            {
                _transport.ReleaseBase();
            }
            else
            {
                UpdateDeadline();
            }
        }

        private void _connectTransport()
        {
            if (_transport != null)
            {
                _transport.ConnectBase();
            }
            else
            {
                InterruptInternal();
            }
        }

        /// <summary>
        /// Clears the reader's previous error and then connects one of two paths. In TCP mode it
        /// copies timeout, host and port to the reader before connecting it; otherwise it activates
        /// the transport. An already-connected path is only logged.
        /// </summary>
        private void Connect()
        {
            LogNotice("Connect to DNS Server: " + GetRemoteHost() + ":" + GetRemotePort(), "Info");
            _reserved.SetError(null);
            if (_has_wire_data)
            {
                LogInfo("UseTCP is enabled", "Info");
                if (!_reserved.IsConnected())
                {
                    _reserved.ApplyTimeout(GetTimeout());
                    _reserved.SetRemoteHost(GetRemoteHost());
                    _reserved.SetRemotePort(GetRemotePort());
                    _reserved.SetConnected(true, true);
                }
                else
                {
                    LogInfo("Already connected", "Info");
                }
            }
            else
            {
                if (!_isTransportActive())
                {
                    _setTransportActive(true);
                }
                else
                {
                    LogInfo("Already connected", "Info");
                }
            }
        }

        /// <summary>
        /// Shuts down both paths, because a query may have used either one.
        /// </summary>
        private void Disconnect()
        {
            _setTransportActive(false);
            _reserved.SetConnected(false, true);
        }

        /// <summary>
        /// Sends a single query. With a positive timeout it blocks until HandleResponse sets a
        /// status message; with timeout 0 it returns at once and the result arrives later through
        /// the handler.
        /// </summary>
        private void BeginQuery(string name)
        {
            lock (SyncRoot)
            { //one query at a time.
                while (_done)
                {
                    _waitForTransport();
                }

                // Results are cleared while the lock is held, so a reply to an earlier query
                // cannot be merged into this one.
                _clearResults();
                _name = StringUtil.Normalize(name);

                // The native API path does no packet work: OnDnsEntry fills the sections through
                // its callback. Success is decided only by whether any section received entries,
                // which gives code 0 "OK" or code 100.
                if (_use_windows_api)
                {
                    if (_type_int == 100)
                    {
                        throw new PgpException(223, "Invalid QueryType.");
                    }

                    try
                    {
                        NativeDnsApi.Query(name, _type_int, new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(OnDnsEntry));
                    }
                    catch (Exception ex)
                    {
                        _response_code = 100;
                        _response_code_message = "Internal error: " + ex.Message;
                    }

                    if (_sectionEntries[0].Count > 0 || _sectionEntries[1].Count > 0 || _sectionEntries[2].Count > 0)
                    {
                        _response_code = 0;
                        _response_code_message = "OK";
                    }
                    else
                    {
                        _response_code = 100;
                        _response_code_message = "No records were found.";
                    }
                    return;
                }

                // An empty name sends nothing; it only disconnects.
                if (_name.Length == 0)
                {
                    Disconnect();
                    return;
                }

                if (LastError().Length == 0)
                {
                    string error = "Could not determine DNS Server address. Please supply in DNSServer property.";
                    throw new PgpException(224, error);
                }

                Connect();

                int qtype = _type_int;

                // Reverse lookup: the address is rewritten into its in-addr.arpa or ip6.arpa name
                // and sent as type 12, which _intValAsType names PTR.
                if (qtype == 100)
                {
                    _name = _getPtrSubName(_name);
                    qtype = 12;
                }

                // The HTTPS transport always starts from transaction id 0.
                if (_protocol == 3)
                {
                    transactionId = 0;
                }

                ByteBuffer msg = new ByteBuffer();

                // message header
                msg.AppendByte((byte)((transactionId & 0xff00) >> 8));
                // Twelve-byte header: a big-endian id, then a flags byte whose lowest bit is
                // recursion desired (0x0100 in the 16-bit flags that _ansWerPropertyNumber reads),
                // a zero flags byte, a question count of 1 and three zero record counts.
                msg.AppendByte((byte)(transactionId & 0xff));
                msg.AppendByte((byte)(_recursive ? 1 : 0));
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)0);// Questions
                msg.AppendByte((byte)(1)); // Questions
                msg.AppendByte((byte)0);// Answers
                msg.AppendByte((byte)0);// Answers
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)0);

                LogInfo("Request: id = " + transactionId + ", recursive = " + _recursive + ", domain: " + name, "Info");

                int i = 0;
                byte[] chars = StringUtil.ToBytes(_name);
                // With UseIDNs enabled, a non-ASCII name is sent in Punycode; the log line above
                // still shows the original text.
                if (_request_using_idns && !StringUtil.IsAscii(_name))
                {
                    chars = StringUtil.ToBytes(StringUtil.ToPunycode(_name));
                }
                while (i < chars.Length)
                {
                    int ii = i;
                    while (i < chars.Length && chars[i] != '.')
                    {
                        i++;
                    }

                    msg.AppendByte((byte)(i - ii));
                    msg.AppendRange(chars, ii, i);

                    if (i < chars.Length)
                    {
                        i++;
                    }
                }

                // The zero byte ends the name. It is followed by QTYPE, written as a zero high
                // byte plus the low byte of qtype, and by QCLASS 1, which _intValAsClass names IN.
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)qtype);
                msg.AppendByte((byte)0);
                msg.AppendByte((byte)1);

                // get next transaction Id
                transactionId++;
                // The id is kept within 15 bits, so after 32767 it wraps to 0.
                transactionId &= 0x7fff;

                // Both deadlines are restarted right before sending, so the wait below is measured
                // from this send.
                _resetTransportDeadline();
                _reserved.UpdateDeadline();

                // send packet
                _sendPacket(msg.ToArray());

                if (GetTimeout() > 0)
                {
                    while (_response_code_message.Length == 0 || _done)
                    {
                        _waitForTransport();
                    }
                }
            }
        }

        /// <summary>
        /// Callback from the native API. A section name other than answer or authority, including
        /// an unknown one, puts the record in the additional list (index 2).
        /// </summary>
        public void OnDnsEntry(string name, int ttl, int recordClass, int recordType, string section, string rdata, string comment, ArrayList fields)
        {
            int datasection = 2;
            if (StringUtil.EqualsIgnoreCase("additional", section))
            {
                datasection = 2;
            }
            else if (StringUtil.EqualsIgnoreCase("authority", section))
            {
                datasection = 1;
            }
            else if (StringUtil.EqualsIgnoreCase("answer", section))
            {
                datasection = 0;
            }
            _sectionEntries[datasection].Add(new DnsRecord(fields, recordType, name, recordClass, ttl));
        }

        /// <summary>
        /// In TCP mode the reader adds the two-byte length prefix; otherwise the bytes go to the
        /// transport as they are.
        /// </summary>
        private void _sendPacket(byte[] data)
        {
            if (_has_wire_data)
            {
                _reserved.SendWithLengthPrefix(data);
            }
            else
            {
                _sendViaTransport(data);
            }
        }

        // gets the sub name for reverse queries
        internal string _getPtrSubName(string address)
        {
            HeaderParser ptrAddr = new HeaderParser(address, ".");
            string result = "";
            try
            {
                for (int i = 0; i < 4; ++i)
                {
                    int decPart = StringUtil.ParseInt(ptrAddr.NextToken());
                    result = decPart + "." + result;
                }
                result += "in-addr.arpa";
            }
            catch (Exception)
            {
                result = "";
            }

            if (result.Length == 0)
            {
                // IPv6: each group is padded to four hex digits with leading zeros and then
                // prepended one digit at a time, which reverses the nibbles. For example, "db8"
                // contributes "8.b.d.0.". An empty group between other groups is expanded into 8
                // minus the number of non-empty groups all-zero groups.
                string[] ipv6 = StringUtil.Split(address, ":", true, true);
                try
                {
                    int l = 0;
                    for (int i = 0; i < ipv6.Length; ++i)
                    {
                        if (ipv6[i].Length > 0) ++l;
                    }

                    for (int i = 0; i < ipv6.Length; ++i)
                    {
                        string p = ipv6[i];
                        if (p.Length == 0)
                        {
                            if (i == 0 || i >= ipv6.Length - 1) continue;
                            for (int j = 0; j < (8 - l); ++j)
                            {
                                result = "0.0.0.0." + result;
                            }
                            continue;
                        }

                        int amt_diff = (4 - p.Length);
                        for (int j = 0; j < amt_diff; ++j)
                        {
                            result = "0." + result;
                        }

                        for (int j = 0; j < p.Length; ++j)
                        {
                            result = p[j] + "." + result;
                        }
                    }
                    result += "ip6.arpa";
                }
                catch (Exception)
                {
                    result = "";
                }
            }

            // If both forms fail, the error is raised with code 225 and the original address in
            // the message.
            if (result.Length == 0)
            {
                throw new PgpException(225, "Could not parse address <" + address + ">.");
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the path exists and its text is exactly "true".
        /// </summary>
        private bool _bool(JsonResponseReader resx, string path)
        {
            if (resx.TrySelect(path))
            {
                return resx.GetValue().Equals("true");
            }

            return false;
        }

        /// <summary>
        /// A missing path gives an empty item, so the counts that use it come out as zero instead
        /// of failing.
        /// </summary>
        private JsonItem _objInDC(JsonResponseReader resx, string path)
        {
            if (resx.TrySelect(path))
            {
                return resx.GetItem();
            }

            return new JsonItem();
        }

        /// <summary>
        /// Turns each JSON record into a DnsRecord, trimming trailing dots from its name. The
        /// section label chooses the list; a label other than the three known ones adds nothing.
        /// </summary>
        private void _readResource(JsonItem buffer, string section_name)
        {
            int i;
            JsonItem temp_buffer;

            if (buffer.GetCount() <= 0) return;

            Log("\t" + section_name + ":");

            for (i = 0; i < buffer.GetCount(); i++)
            {
                temp_buffer = buffer.GetChild(i);

                int ttl = (int)StringUtil.ParseLong(temp_buffer.GetProperty("TTL").GetText());
                int qtypeInt = (int)StringUtil.ParseLong(temp_buffer.GetProperty("type").GetText());
                DnsRecord res__1 = new DnsRecord(StringUtil.TrimEnd(temp_buffer.GetProperty("name").GetText(), new char[] { '.' }), qtypeInt, ttl, temp_buffer.GetProperty("data").GetText());
                if (section_name.Equals("ANSWERS"))
                {
                    _sectionEntries[0].Add(res__1);
                }
                else if (section_name.Equals("AUTHORITY RECORDS"))
                {
                    _sectionEntries[1].Add(res__1);
                }
                else if (section_name.Equals("ADDITIONAL RECORDS"))
                {
                    _sectionEntries[2].Add(res__1);
                }

                if (_logEnabled || DebugLevel >= 3)
                {
                    _readResource(res__1);
                }
            }
        }

        /// <summary>
        /// Parses one reply. Transport kind 3 with DoHMethod 2 is read as JSON; every other reply
        /// is read as a binary DNS message, with reads that move cur_index forward through header,
        /// questions and records.
        /// </summary>
        public override void HandleResponse(byte[] data, string host, int port)
        {
            if (_protocol == 3 && _doh_method == 2)
            {
                JsonResponseReader json = new JsonResponseReader(this, SyncRoot);
                json.SetInput(StringUtil.FromBytes(data));
                json.SetBuildDom(true);
                json.SetInputFormat(1);
                json.Parse();
                // The JSON "Status" field becomes the reply code; text that is not a number makes
                // int.Parse throw.
                json.Select("/json/Status");
                _response_code = int.Parse(json.GetValue());
                Log("Go answer:");
                Log("\tHEADER:");
                Log("rcode = " + _responseCode2String(_response_code));

                string lenth = "\t\theader flags: response";
                if (_bool(json, "/json/AD")) lenth += ", answer was verified with DNSSEC";
                if (_bool(json, "/json/TC")) lenth += ", response truncated";
                if (_bool(json, "/json/RD")) lenth += ", recursion desired";
                if (_bool(json, "/json/RA")) lenth += ", recursion available";
                Log(lenth + ".");

                JsonItem questions = _objInDC(json, "/json/Question");
                // The type of the item selected for Question decides how it is read: 0 is treated
                // as one question object, and anything else is walked as a list of children.
                int question_type = json.GetCurrentType();
                JsonItem answers = _objInDC(json, "/json/Answer");
                JsonItem additional = _objInDC(json, "/json/Additional");
                JsonItem authority = _objInDC(json, "/json/Authority");

                lenth = "\t\tquestions = " + questions.GetCount();
                lenth += ", answers = " + answers.GetCount();
                lenth += ", authority records = " + authority.GetCount();
                lenth += ", additional = " + additional.GetCount();

                string question_name = "";
                if (question_type == 0)
                {
                    // single question.
                    question_name = StringUtil.TrimEnd(questions.GetProperty("name").GetText(), new char[] { '.' });

                    lenth = lenth + "\t\t"
                    + question_name
                    + ", type = " + questions.GetProperty("type").GetText();
                    Log(lenth);

                    lenth = "";
                }
                else
                {
                    int i = 0;
                    while (i < questions.GetCount())
                    {
                        if (i == 0) { Log(lenth + "\tQUESTIONS:"); lenth = ""; }
                        JsonItem question = questions.GetChild(i);
                        question_name = StringUtil.TrimEnd(question.GetProperty("name").GetText(), new char[] { '.' });

                        lenth = lenth + "\t\t" + question_name
                        + ", type = " + question.GetProperty("type").GetText();
                        Log(lenth);

                        lenth = "";
                        i++;
                    }
                }

                if (_response_code != 0)
                {
                    _response_code_message = _responseCode2String(_response_code);
                }

                // In the JSON path, "no records" means there are no answers and no additional
                // records; the binary path below checks answers and authority records instead.
                if (answers.GetCount() + additional.GetCount() == 0)
                {
                    // special case: zero answers nor additional records
                    _response_code = 100;
                    _response_code_message = "No records were found.";
                }

                _readResource(answers, "ANSWERS");
                _readResource(authority, "AUTHORITY RECORDS");
                _readResource(additional, "ADDITIONAL RECORDS");
                if (json.TrySelect("/json/Comment"))
                {
                    Log("\tComment: " + json.GetValue());
                }

                if (StringUtil.IsNullOrEmpty(_response_code_message)) _response_code_message = "OK";

                // _done stays true only while the handler runs, which keeps BeginQuery waiting
                // during the callback.
                _done = true;
                RaiseResult(transactionId, question_name, _response_code, _response_code_message, false);
                _done = false;
            }
            else
            {
                try
                {
                    ByteBuffer _tempBuffer = new ByteBuffer();

                    int cur_index = 0;

                    // A reply shorter than the 12-byte header is ignored, but the finally block
                    // still runs, so _done is cleared and waiters are pulsed.
                    if (data.Length < 12)
                    {
                        return; // not even enough bytes to read a header.
                    }

                    Log("Got answer:");
                    Log("\tHEADER:");

                    // Begin Message Header
                    int protocolId = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);

                    int flags_16 = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                    // Bit 0x0400 is what _ansWerPropertyNumber logs as an authoritative answer; it
                    // is passed as RaiseResult's last argument.
                    int recursion_required = (flags_16 & 0x0400) >> 10;
                    _response_code = flags_16 & 0x000F;
                    this._valid = (flags_16 & 0x0200) == 0x0200;

                    // Only in ConnectionMode 0 does the truncation bit switch the client to TCP;
                    // the finally block then re-sends the query.
                    if (_connectionMode == 0)
                    {
                        if ((flags_16 & 0x0200) != 0x0000)
                        {
                            _has_wire_data = true;
                        }
                        else _has_wire_data = false;
                    }

                    Log("\t\topcode = " + _opCode2String((flags_16 & 0x7800) >> 11) + ", id = " + protocolId + ", rcode = " + _responseCode2String(_response_code));
                    Log("\t\theader flags: " + _ansWerPropertyNumber(flags_16));
                    int qd_count = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                    int an_count = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                    int ns_count = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                    int ar_count = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);

                    Log("\t\tquestions = " + qd_count + ", answers = " + an_count + ", authority records = " + ns_count + ", additional = " + ar_count + "\r\n");

                    // End Header

                    _answerBuffer.AssignFirst(data, data.Length);
                    int i;

                    // Each question name is decoded into _tempBuffer; the last decoded name is the
                    // domain reported to RaiseResult.
                    for (i = 0; i < qd_count; ++i)
                    {
                        cur_index = _readQuestion(_answerBuffer, cur_index, _tempBuffer);
                        // Begin Query Section

                        int qtypeInt = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                        int qclassInt = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);

                        if (i == 0)
                        {
                            Log("\tQUESTIONS:"); //log only on first question entry.
                        }

                        Log("\t\t" + _tempBuffer.ToDefaultText()
                            + ", type = " + _intValAsType(qtypeInt)
                            + ", class = " + _intValAsClass(qclassInt));

                        // End Query Section
                    }

                    if (_response_code != 0)
                    {
                        _response_code_message = _responseCode2String(_response_code);
                    }

                    if (an_count + ns_count == 0)
                    {
                        // special case: zero answers nor authority records
                        _response_code = 100;
                        _response_code_message = "No records were found.";
                    }

                    int s = 0;
                    int datasection = 0;
                    // Records are read in wire order and no more than 256 are read. The section
                    // follows from the position: for example, with 2 answers, 1 authority and 3
                    // additional records, positions 0–1 are answers, 2 is authority and 3–5 are
                    // additional.
                    while (s < an_count + ns_count + ar_count)
                    {
                        if (s >= 256)
                        {
                            break;
                        }

                        ByteBuffer rname = new ByteBuffer();
                        // Start Record
                        cur_index = _readQuestion(_answerBuffer, cur_index, rname);
                        int vTypeInt = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                        long vClassInt = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);
                        // Record layout after the name: type (2 bytes), class (2), TTL (4,
                        // big-endian) and data length (2). The record data is passed by offset and
                        // length, and cur_index then skips over it.
                        int vTTLInt = ((data[cur_index++] & 0xFF) * 16777216) + ((data[cur_index++] & 0xFF) * 65536) + ((data[cur_index++] & 0xFF) * 256) + ((data[cur_index++] & 0xFF));
                        int _lengthInt2 = ((data[cur_index++] & 0xFF) * 256) + (data[cur_index++] & 0xFF);

                        if (s < an_count)
                        {
                            datasection = 0;
                        }
                        else if (s < an_count + ns_count)
                        {
                            datasection = 1;
                        }
                        else if (s < an_count + ns_count + ar_count)
                        {
                            datasection = 2;
                        }

                        _sectionEntries[datasection].Add(new DnsRecord(data, cur_index, _lengthInt2, rname.ToDefaultText(), vTTLInt, vTypeInt));
                        cur_index += _lengthInt2;

                        s++;
                    }

                    int s2 = 0;
                    // Records are logged after they are all parsed, and only when the protocol log
                    // or DebugLevel 3 or higher is active.
                    while (s2 < 3 && (_logEnabled || DebugLevel >= 3))
                    {
                        if (_sectionEntries[s2].Count > 0)
                        {
                            if (s2 == 0)
                            {
                                Log("\tANSWERS:");
                            }
                            else if (s2 == 1)
                            {
                                Log("\tAUTHORITY RECORDS:");
                            }
                            else if (s2 == 2)
                            {
                                Log("\tADDITIONAL RECORDS:");
                            }
                            int n = 0;
                            while (n < _sectionEntries[s2].Count)
                            {
                                _readResource((DnsRecord)_sectionEntries[s2][n]);
                                n++;
                            }
                        }
                        s2++;
                    }

                    if (StringUtil.IsNullOrEmpty(_response_code_message))
                    {
                        _response_code_message = "OK";
                    }

                    _done = true;

                    RaiseResult(protocolId, _tempBuffer.ToDefaultText(), _response_code, _response_code_message, recursion_required != 0);
                }
                finally
                {
                    // Disconnects only after a status has been set; the exceptions it raises are
                    // ignored.
                    if (TimeoutMs > 0 && _response_code_message.Length > 0)
                    {
                        try
                        {
                            Disconnect();
                        }
                        catch (PgpException) { }
                    }
                    _done = false;
                    // Re-sends the same name; _done is already false, so BeginQuery does not wait
                    // on it. Errors are stored through SetError instead of being thrown out of the
                    // receive path.
                    if (_connectionMode == 0 && _has_wire_data)
                    {
                        // the answer was truncated, so ask again over TCP
                        try
                        {
                            BeginQuery(_name);
                        }
                        catch (PgpException qe)
                        {
                            SetError(qe);
                        }
                    }
                    // Wakes every thread waiting on SyncRoot's monitor once this reply has been
                    // handled.
                    SystemUtil.PulseAll(SyncRoot);
                }
            }
        }

        /// <summary>
        /// Resets the buffer before decoding, so it holds only this name.
        /// </summary>
        private int _readQuestion(ByteBuffer data, int startIndex, ByteBuffer _tempBuffer)
        {
            _tempBuffer.Reset();
            int ret__debug = _readName(data, startIndex, _tempBuffer);
            return ret__debug;
        }

        /// <summary>
        /// Decodes a possibly compressed name into _tempBuffer, with labels joined by dots, and
        /// returns the index just past the name in the original byte stream. Running past the end
        /// of the data returns the data length rather than throwing.
        /// </summary>
        private int _readName(ByteBuffer data, int startIndex, ByteBuffer _tempBuffer)
        {
            int length = data.GetLength();
            if (startIndex >= length)
            {
                int r__1 = length;
                return r__1;
            }
            byte[] _b = data.ToArray();

            int pos = startIndex;
            int end = -1;
            int limit = -1;

            while (true)
            {
                if (pos >= length)
                {
                    return end < 0 ? length : end;
                }

                if (_b[pos] == 0)
                {
                    // End of an uncompressed name; if a pointer was followed, the saved position
                    // after the first pointer is returned instead.
                    return end < 0 ? pos + 1 : end;
                }

                if ((_b[pos] & 0xC0) != 0)
                {
                    //pointer label field (RFC-1035); each pointer must refer to an earlier position
                    if (pos + 1 >= length)
                    {
                        return end < 0 ? length : end;
                    }
                    // Fourteen-bit offset. For example, bytes C0 0C point to offset 12, which is
                    // where the first question name starts.
                    int offset = (256 * (_b[pos] & 0x3F)) + (_b[pos + 1] & 0xFF);
                    if (end < 0)
                    {
                        // Only the first pointer fixes where the name ends in the stream; later
                        // jumps do not change it.
                        end = pos + 2;
                    }
                    // Each jump must land strictly before the previous jump target, or before this
                    // pointer on the first jump. A pointer that goes forward or forms a loop
                    // therefore ends decoding instead of repeating.
                    int bound = limit < 0 ? pos : limit;
                    if (offset >= bound)
                    {
                        return end;
                    }
                    limit = offset;
                    pos = offset;
                    continue;
                }

                int labelEnd = pos + 1 + (_b[pos] & 0xFF);
                if (labelEnd > length)
                {
                    return end < 0 ? length : end;
                }

                if (_tempBuffer.GetLength() > 0)
                {
                    _tempBuffer.AppendByte((byte)'.');
                }

                _tempBuffer.AppendRange(_b, pos + 1, labelEnd);

                pos = labelEnd;
            }
        }

        public void RaiseResult(int queryId, string domain, int replyCode, string status, bool authoritative)
        {
            if (_handler != null)
            {
                _handler.OnResult(queryId, domain, replyCode, status, authoritative);
            }
        }

        public override void ReportError(int code, string message)
        {
            if (_handler != null)
            {
                _handler.OnError(code, message);
            }
        }

        public void ReportEvent(int level, string message, string logType)
        {
            if (_handler != null)
            {
                _handler.OnLog(level, message, logType);
            }
        }

        /// <summary>
        /// A name-only setting returns the current value as text; a setting with a value stores it
        /// and returns "". Unknown keys are passed to the base class.
        /// </summary>
        protected internal override string ProcessQuery(SettingEntry cs)
        {
            string ret__debug;
            if (cs.MatchesKey("DNSProtocolLog"))
            {
                if (cs.IsNameOnly())
                {
                    ret__debug = _loggerStream.ToText();
                    return ret__debug;
                }
                _logEnabled = cs.GetBool();
            }
            else if (cs.MatchesKey("ConnectionMode"))
            {
                if (cs.IsNameOnly())
                {
                    ret__debug = string.Concat(_connectionMode);
                    return ret__debug;
                }
                _connectionMode = cs.GetInteger();
            }
            else if (cs.MatchesKey("DoHMethod"))
            {
                if (cs.IsNameOnly())
                {
                    ret__debug = string.Concat(_doh_method);
                    return ret__debug;
                }
                _doh_method = cs.GetInteger();
            }
            else if (cs.MatchesKey("ResponseTruncated") && cs.IsNameOnly())
            {
                ret__debug = string.Concat(_valid);
                return ret__debug;
            }
            else if (cs.MatchesKey("UseIDNs"))
            {
                if (cs.IsNameOnly())
                {
                    ret__debug = string.Concat(_request_using_idns);
                    return ret__debug;
                }
                _request_using_idns = cs.GetBool();
            }
            else if (cs.MatchesKey("UseDNSAPIDLL"))
            {
                if (cs.IsNameOnly())
                {
                    ret__debug = string.Concat(_use_windows_api);
                    return ret__debug;
                }

                // Enabling UseDNSAPIDLL off Windows throws code 702; disabling it is always
                // accepted.
                if (!ConfigurableBase.IsWindowsPlatform() && cs.GetBool())
                {
                    throw new PgpException(702, "UseDNSAPIDLL is not supported on this operating system.");
                }
                _use_windows_api = cs.GetBool();
            }
            else
            {
                ret__debug = base.ProcessQuery(cs);
                return ret__debug;
            }
            ret__debug = "";
            return ret__debug;
        }

        /// <summary>
        /// Each message goes to the protocol log only when DNSProtocolLog is enabled, and is also
        /// sent as an Info event at level 3.
        /// </summary>
        private void Log(string m)
        {
            if (_logEnabled)
            {
                _loggerStream.Append(m + "\r\n");
            }
            LogInfo(m, "Info");
        }

        /// <summary>
        /// Events above DebugLevel are dropped before they reach the handler; LogNotice uses level
        /// 1 and LogInfo uses level 3.
        /// </summary>
        public void LogAtLevel(int level, string message, string logType)
        {
            if (level > DebugLevel)
                return;
            ReportEvent(level, message, logType);
        }

        public void LogNotice(string m, string logType)
        {
            LogAtLevel(1, m, logType);
        }

        public void LogInfo(string m, string logType)
        {
            LogAtLevel(3, m, logType);
        }

        private DnsQueryClient _readResource(DnsRecord resource__1)
        {
            Log("\t->\t" + resource__1.GetName());
            Log("\t\ttype\t= " + resource__1.GetTypeName());
            Log("\t\tttl\t= " + resource__1.GetRecordClass());
            int i = 0;
            while (i < resource__1.GetFieldCount())
            {
                resource__1.SetFieldIndex(i);
                Log("\t\t" + resource__1.GetFieldName() + "\t= " + resource__1.GetFieldText());
                i++;
            }
            return this;
        }

        /// <summary>
        /// Names the four-bit opcode taken from flag bits 0x7800.
        /// </summary>
        private static String _opCode2String(int opCodeInt)
        {
            string ret__debug;
            switch (opCodeInt)
            {
                case 0:
                    ret__debug = "QUERY";
                    break;
                case 1:
                    ret__debug = "IQUERY";
                    break;
                case 2:
                    ret__debug = "STATUS";
                    break;
                default:
                    ret__debug = "UNKNOWN";
                    break;
            }

            return ret__debug;
        }

        /// <summary>
        /// Text for reply codes 0–5; any other code, including 100, gives "Unknown Error".
        /// </summary>
        private static String _responseCode2String(int responseCode)
        {
            string ret__debug;
            switch (responseCode)
            {
                case 0:
                    ret__debug = "No error";
                    break;
                case 1:
                    ret__debug = "Format error";
                    break;
                case 2:
                    ret__debug = "Server failure";
                    break;
                case 3:
                    ret__debug = "Name error";
                    break;
                case 4:
                    ret__debug = "Not implemented";
                    break;
                case 5:
                    ret__debug = "Refused";
                    break;
                default:
                    ret__debug = "Unknown Error";
                    break;
            }

            return ret__debug;
        }

        // bits sent in a "header flags" message
        private static String _ansWerPropertyNumber(int flags_16)
        {
            String txtMsg = (0 != (flags_16 & 0x8000)) ? "query" : "response";

            if (0 != (flags_16 & 0x0400)) { txtMsg += ", authoritative answer"; }
            if (0 != (flags_16 & 0x0200)) { txtMsg += ", response truncated"; }
            if (0 != (flags_16 & 0x0100)) { txtMsg += ", recursion desired"; }
            if (0 != (flags_16 & 0x0080)) { txtMsg += ", recursion available"; }

            String ret__debug = txtMsg + ".";

            return ret__debug;
        }

        private static String _intValAsType(int qtypeInt)
        {
            String ret__debug;
            switch (qtypeInt)
            {
                case 1:
                    ret__debug = "A";
                    break;
                case 2:
                    ret__debug = "NS";
                    break;
                case 3:
                    ret__debug = "MD";
                    break;
                case 4:
                    ret__debug = "MF";
                    break;
                case 5:
                    ret__debug = "CNAME";
                    break;
                case 6:
                    ret__debug = "SOA";
                    break;
                case 7:
                    ret__debug = "MB";
                    break;
                case 8:
                    ret__debug = "MG";
                    break;
                case 9:
                    ret__debug = "MR";
                    break;
                case 10:
                    ret__debug = "NULL";
                    break;
                case 11:
                    ret__debug = "WKS";
                    break;
                case 12:
                    ret__debug = "PTR";
                    break;
                case 13:
                    ret__debug = "HINFO";
                    break;
                case 14:
                    ret__debug = "MINFO";
                    break;
                case 15:
                    ret__debug = "MX";
                    break;
                case 16:
                    ret__debug = "TXT";
                    break;
                case 17:
                    ret__debug = "RP";
                    break;
                case 18:
                    ret__debug = "AFSDB";
                    break;
                case 19:
                    ret__debug = "X25";
                    break;
                case 20:
                    ret__debug = "ISDN";
                    break;
                case 21:
                    ret__debug = "RT";
                    break;
                case 28:
                    ret__debug = "AAAA";
                    break;
                case 33:
                    ret__debug = "SRV";
                    break;
                case 35:
                    ret__debug = "NAPTR";
                    break;
                case 37:
                    ret__debug = "CERT";
                    break;
                case 38:
                    ret__debug = "A6";
                    break;
                case 39:
                    ret__debug = "DNAME";
                    break;
                case 252:
                    ret__debug = "AXFR";
                    break;
                case 253:
                    ret__debug = "MAILB";
                    break;
                case 254:
                    ret__debug = "MAILA";
                    break;
                case 255:
                    ret__debug = "*";
                    break;
                default:
                    ret__debug = "UNKNOWN";
                    break;
            }

            return ret__debug;
        }

        private static String _intValAsClass(int qclassInt)
        {
            String ret__debug;
            switch (qclassInt)
            {
                case 1:
                    ret__debug = "IN";
                    break;
                case 2:
                    ret__debug = "CS";
                    break;
                case 3:
                    ret__debug = "CH";
                    break;
                case 4:
                    ret__debug = "HS";
                    break;
                case 255:
                    ret__debug = "*";
                    break;
                default:
                    ret__debug = "UNKNOWN";
                    break;
            }

            return ret__debug;
        }
    }

    /// <summary>
    /// Sends DNS messages over TCP with a two-byte length prefix and reassembles replies that may
    /// arrive split across several chunks.
    /// </summary>
    internal sealed class DnsTcpReader : BaseClient
    {
        private DnsQueryClient _connection;
        /// <summary>
        /// Bytes of the current reply still expected; it is first built from the prefix and then
        /// reduced as data arrives.
        /// </summary>
        private int _length_total;
        /// <summary>
        /// How many of the two prefix bytes have been read so far (0–2).
        /// </summary>
        private int _length_received;
        private ByteBuffer _pending = new ByteBuffer();

        public DnsTcpReader(object syncRoot, DnsQueryClient connection)
            : base((object)null, syncRoot)
        {
            _connection = connection;
            _length_total = 0;
            _length_received = 0;
        }

        /// <summary>
        /// Resets the receive state for the new reply, then writes the length big-endian before the
        /// message; for example, a 29-byte message is preceded by 00 1D.
        /// </summary>
        public void SendWithLengthPrefix(byte[] data)
        {
            _length_total = 0;
            _length_received = 0;
            _pending.Reset();

            ByteBuffer writer = new ByteBuffer();
            writer.AppendByte((byte)((data.Length >> 8) & 0xff));
            writer.AppendByte((byte)(data.Length & 0xff));
            writer.Append(data);

            WriteData(writer.ToArray());
        }

        public override void OnOpcode(int code, string description)
        {
        }

        public override void OnGreeting(string text)
        {
        }

        public override void OnRecord(byte[] data, string subject, string issuer, string status, bool[] accept)
        {
        }

        public override void OnDataReceived(byte[] aData, bool bEOFReached)
        {
            int x = 0;

            // The prefix may be split across chunks. The first byte is shifted left by 8 and the
            // second by 0, so 01 00 gives 256.
            while (_length_received < 2 && x < aData.Length)
            {
                _length_received++;
                _length_total |= (0xff & aData[x]) << (8 * (2 - _length_received));
                x++;
            }

            // Bytes after the prefix are collected. For example, with a 256-byte reply, a 102-byte
            // first chunk leaves 156 bytes outstanding and the method returns; the next 156 bytes
            // bring the count to 0 and the whole reply is delivered.
            if (_length_received == 2 && x < aData.Length)
            {
                if (x > 0)
                {
                    byte[] offset_data = new byte[(aData.Length - x)];
                    SystemUtil.CopyBytes(aData, x, offset_data, 0, offset_data.Length);
                    aData = offset_data;
                }

                _pending.Append(aData);
                _length_total -= aData.Length;
                if (_length_total > 0)
                {
                    return;
                }
                aData = _pending.ToArray();
                _pending.Reset();

                // This call runs on the receive path, so HandleResponse's re-sending and status
                // setting happen here.
                _connection.HandleResponse(aData, GetRemoteHost(), GetRemotePort());

                if (_length_total <= 0)
                {
                    try
                    {
                        // The connection is closed after each complete reply; failures on closing
                        // are ignored.
                        SetConnected(false, false);
                    }
                    catch (PgpException) { }
                }
            }
        }

        public override void OnErrorCode(int code, string description)
        {
        }

        /// <summary>
        /// Socket errors are passed to the owning query client, which forwards them to its handler.
        /// </summary>
        public override void ForwardError(int code, string message)
        {
            _connection.ReportError(code, message);
        }

        public override void OnClosed()
        {
        }
    }
}

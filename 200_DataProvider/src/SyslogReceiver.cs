/*
 * Receives syslog packets, recognises whether each one is in the version-1 structured format or
 * the older BSD form, splits it into facility, severity, timestamp, hostname and message, and
 * raises a data event on the owning LogSink with readable facility and severity names.
 * SyslogReceiver also answers keyed get/set requests, through HandleRequest, for outgoing header
 * fields and structured-data elements and for the fields parsed from the current packet. When
 * useTcp is set, activation, queue limits and unknown settings are routed to a TransportBridge
 * instead of the base transport. The bridge turns stream bytes from each remote address:port into
 * whole messages, using either a length prefix or a line delimiter, and hands each one to
 * ForwardData. StructuredDataElement holds one element's id and parallel name/value lists, and
 * MessageHeader is a small scope/name holder with a list of name/value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;

namespace DataProvider {
    internal sealed class SyslogReceiver :RequestResolver {
        /// <summary>
        /// Compiled once in the static constructor and shared by every instance; used only for
        /// packets not recognised as version 1.
        /// </summary>
        private static PatternMatcher bsdPattern;

        /// <summary>
        /// Indexed by facility code (0 to 23); WriteLog falls back to a placeholder text for any
        /// code outside this range.
        /// </summary>
        private static String[] facilityNames;
        /// <summary>
        /// Indexed by severity code (0 to 7), which is the low three bits of the priority value.
        /// </summary>
        private static String[] severityNames;

        private bool useHostname = true;
        private bool useLocalTime = false;
        /// <summary>
        /// Selects which entry of elements the SDElementId and SDParam* requests act on;
        /// HandleRequest keeps it below elements.Count when it is set.
        /// </summary>
        private int elementIndex;
        private String appName;
        private String procId;
        private String messageId;
        private String structData;

        /// <summary>
        /// Outgoing structured-data elements, sized by SDElementCount requests and edited in place
        /// through SDElementIndex.
        /// </summary>
        private List<StructuredDataElement> elements = new List<StructuredDataElement>();

        private int tcpMessageDelimiter = 0;
        private LogSink sink = null;
        /// <summary>
        /// Overwritten by ForwardData for each packet: 1 when the packet looks like the version-1
        /// format, otherwise 0.
        /// </summary>
        private int version = 0;

        /// <summary>
        /// Filled by ParseReceivedStructData while a version-1 packet is handled and emptied again
        /// by ClearReceived when ForwardData finishes.
        /// </summary>
        private List<StructuredDataElement> receivedElements = new List<StructuredDataElement>();

        private int receivedElementIndex;
        private String receivedAppName;
        private String receivedProcId;
        private String receivedMsgId;
        private String receivedStructData;
        /// <summary>
        /// When true, activation, queue limits, certificate settings and unknown configuration keys
        /// go to bridge rather than the base transport.
        /// </summary>
        private bool useTcp = false;
        private TransportBridge bridge = null;
        /// <summary>
        /// Events are raised only when owner is a LogSink; otherwise sink stays null and WriteLog
        /// discards every parsed packet.
        /// </summary>
        public SyslogReceiver(Object owner, Object context) : base(owner,context) {
            if(owner is LogSink) {
                sink = (LogSink)owner;
            }
            Reset();
        }
        /// <summary>
        /// With TCP enabled the bridge's client and listener are told first; the base class is
        /// notified in both modes.
        /// </summary>
        public override void NotifyActiveChanged(bool active) {
            if(useTcp) {
                bridge.NotifyConnectionState(active);
            }
            base.NotifyActiveChanged(active);
        }
        public override void ResetState() {
            Reset();
        }
        /// <summary>
        /// Clears both the outgoing and received fields and restores the transport defaults: no
        /// timeout, local and remote port 514 and the broadcast remote address.
        /// </summary>
        private void Reset() {
            useHostname = true;
            useLocalTime = false;
            version = 0;
            ClearOutgoing();
            ClearReceived();
            // ArchiveException from these setters is swallowed, so Reset itself never throws it; a
            // setter that throws leaves the ones after it unapplied.
            try {
                SetTimeout(0);
                SetLocalPort(514);
                SetRemotePort(514);
                SetRemoteHost("255.255.255.255");
            }
            catch(ArchiveException) { }
        }
        public override bool IsActive() {
            // In TCP mode the bridge's own flag is reported, because the base transport is not
            // started in that mode.
            bool active = useTcp ? bridge.IsActive() : base.IsActive();
            return active;
        }
        public override void ApplyTransportSetting(bool value) {
            if(useTcp) {
                bridge.SetActive(value);
            } else {
                base.ApplyTransportSetting(value);
            }
        }
        /// <summary>
        /// The base limit is stored in both modes; in TCP mode the bridge's client receives the
        /// same limit as well.
        /// </summary>
        internal override void SetQueueLimit(int limit) {
            if(useTcp) {
                base.SetQueueLimit(limit);
                bridge.SetQueueLimit(limit);
            } else {
                base.SetQueueLimit(limit);
            }
        }
        /// <summary>
        /// Each key is handled the same way: a bare key (no value) returns the current value as
        /// text, and a key with a value stores it and falls through to return an empty string. Keys
        /// not matched here go to the bridge in TCP mode, otherwise to the base class.
        /// </summary>
        protected internal override String HandleRequest(ConfigEntry entry) {
            StructuredDataElement element;
            int paramIndex;
            if(entry.KeyIs("UseHostname")) {
                if(entry.IsBareKey()) {
                    return "" + useHostname;
                }
                useHostname = entry.GetBoolean();
            } else if(entry.KeyIs("UseLocalTime")) {
                if(entry.IsBareKey()) {
                    return "" + useLocalTime;
                }
                useLocalTime = entry.GetBoolean();
            } else if(entry.KeyIs("Version")) {
                if(entry.IsBareKey()) {
                    return "" + version;
                }
                version = entry.GetInt();
            } else if(entry.KeyIs("AppName")) {
                if(entry.IsBareKey()) {
                    return appName;
                }
                appName = entry.GetRawValue();
            } else if(entry.KeyIs("ProcId")) {
                if(entry.IsBareKey()) {
                    return procId;
                }
                procId = entry.GetRawValue();
            } else if(entry.KeyIs("")) {
                if(entry.IsBareKey()) {
                    return messageId;
                }
                messageId = entry.GetRawValue();
            } else if(entry.KeyIs("StructData")) {
                if(entry.IsBareKey()) {
                    return structData;
                }
                structData = entry.GetRawValue();
            } else if(entry.KeyIs("SDElementCount")) {
                if(entry.IsBareKey()) {
                    return "" + elements.Count;
                }
                // Growing appends empty elements and shrinking drops elements from the end;
                // elementIndex is not adjusted, so later element requests re-check it against the
                // new count.
                ResizeElements(elements, entry.GetInt());
            } else if(entry.KeyIs("SDElementIndex")) {
                if(entry.IsBareKey()) {
                    return "" + elementIndex;
                }
                // An out-of-range index is reset to 0 before the error is thrown, so elementIndex
                // never stays at or above elements.Count; for example, with two elements, setting
                // 5 leaves it at 0 and raises error 202.
                elementIndex = entry.GetInt();
                if(elementIndex >= elements.Count) {
                    elementIndex = 0;
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
            } else if(entry.KeyIs("SDElementId")) {
                // Checked again on every element access because SDElementCount can shrink the list
                // after the index was set.
                if(elementIndex >= elements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                if(entry.IsBareKey()) {
                    return elements[elementIndex].GetId();
                }
                elements[elementIndex].SetId(entry.GetRawValue());
            } else if(entry.KeyIs("SDParamCount")) {
                if(elementIndex >= elements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                if(entry.IsBareKey()) {
                    return "" + elements[elementIndex].GetParamCount();
                }
                // A written value becomes the new parameter count: both the name and value lists
                // of the selected element are resized to it.
                elements[elementIndex].RemoveParam(entry.GetInt());
            } else if(entry.KeyIs("SDParamName")) {
                if(elementIndex >= elements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                element = elements[elementIndex];
                // The parameter position comes from the entry itself rather than from a stored
                // index, and must be below the selected element's parameter count.
                paramIndex = entry.ParseIndex();
                if(paramIndex >= element.GetParamCount()) {
                    throw new ArchiveException(202, "Invalid Index (SDParamIndex).");
                }
                if(entry.IsBareKey()) {
                    return element.GetParamName(paramIndex);
                }
                elements[elementIndex].SetParamName(entry.GetRawValue(),paramIndex);
            } else if(entry.KeyIs("SDParamValue")) {
                if(elementIndex >= elements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                element = elements[elementIndex];
                paramIndex = entry.ParseIndex();
                if(paramIndex >= element.GetParamCount()) {
                    throw new ArchiveException(202, "Invalid Index (SDParamIndex).");
                }
                if(entry.IsBareKey()) {
                    return element.GetParamValue(paramIndex);
                }
                elements[elementIndex].SetParamValue(entry.GetRawValue(),paramIndex);
            } else if(entry.KeyIs("ReceivedAppName")) {
                if(entry.IsBareKey()) {
                    return receivedAppName;
                }
                receivedAppName = entry.GetRawValue();
            } else if(entry.KeyIs("ReceivedProcId")) {
                if(entry.IsBareKey()) {
                    return receivedProcId;
                }
                receivedProcId = entry.GetRawValue();
            } else if(entry.KeyIs("ReceivedMsgId")) {
                if(entry.IsBareKey()) {
                    return receivedMsgId;
                }
                receivedMsgId = entry.GetRawValue();
            } else if(entry.KeyIs("ReceivedStructData")) {
                if(entry.IsBareKey()) {
                    return receivedStructData;
                }
                receivedStructData = entry.GetRawValue();
            } else if(entry.KeyIs("ReceivedSDElementCount")) {
                if(entry.IsBareKey()) {
                    return "" + receivedElements.Count;
                }
                // Same resize rule as the outgoing list; the received list is filled from parsed
                // packets and emptied after each one.
                ResizeElements(receivedElements, entry.GetInt());
            } else if(entry.KeyIs("ReceivedSDElementIndex")) {
                if(entry.IsBareKey()) {
                    return "" + receivedElementIndex;
                }
                receivedElementIndex = entry.GetInt();
                if(receivedElementIndex >= receivedElements.Count) {
                    receivedElementIndex = 0;
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
            } else if(entry.KeyIs("ReceivedSDElementId")) {
                if(receivedElementIndex >= receivedElements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                if(entry.IsBareKey()) {
                    return receivedElements[receivedElementIndex].GetId();
                }
                receivedElements[receivedElementIndex].SetId(entry.GetRawValue());
            } else if(entry.KeyIs("ReceivedSDParamCount")) {
                if(receivedElementIndex >= receivedElements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                if(entry.IsBareKey()) {
                    return "" + receivedElements[receivedElementIndex].GetParamCount();
                }
                receivedElements[receivedElementIndex].RemoveParam(entry.GetInt());
            } else if(entry.KeyIs("ReceivedSDParamName")) {
                if(receivedElementIndex >= receivedElements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                element = receivedElements[receivedElementIndex];
                paramIndex = entry.ParseIndex();
                if(paramIndex >= element.GetParamCount()) {
                    throw new ArchiveException(202, "Invalid Index (SDParamIndex).");
                }
                if(entry.IsBareKey()) {
                    return element.GetParamName(paramIndex);
                }
                receivedElements[receivedElementIndex].SetParamName(entry.GetRawValue(),paramIndex);
            } else if(entry.KeyIs("ReceivedSDParamValue")) {
                if(receivedElementIndex >= receivedElements.Count) {
                    throw new ArchiveException(202, "Invalid Index (SDElementIndex).");
                }
                element = receivedElements[receivedElementIndex];
                paramIndex = entry.ParseIndex();
                if(paramIndex >= element.GetParamCount()) {
                    throw new ArchiveException(202, "Invalid Index (SDParamIndex).");
                }
                if(entry.IsBareKey()) {
                    return element.GetParamValue(paramIndex);
                }
                receivedElements[receivedElementIndex].SetParamValue(entry.GetRawValue(),paramIndex);
            } else if(entry.KeyIs("TCPMessageDelimiter")) {
                if(entry.IsBareKey()) {
                    return "" + tcpMessageDelimiter;
                }
                tcpMessageDelimiter = entry.GetInt();
            } else if(entry.KeyIs("UseIPv6")) {
                if(entry.IsBareKey()) {
                    return base.HandleRequest(entry);
                }
                if(useTcp) {
                    bridge.ReadConfigValue(entry);
                }
                return base.HandleRequest(entry);
            } else {
                return useTcp ? bridge.ReadConfigValue(entry) : base.HandleRequest(entry);
            }
            return "";
        }
        /// <summary>
        /// Accepts the nil value "-" or any string matching one of the listed formats; a parse
        /// failure is signalled by ArchiveException and turned into false.
        /// </summary>
        private bool IsValidTimestamp(String timestamp) {
            bool valid;
            if("-".Equals(timestamp)) {
                valid = true;
            } else {
                String[] formats = {
                    "yyyy-MM-ddTHH:mm:ssZ",
                    "yyyy-MM-ddTHH:mm:ss.ffZ",
                    "yyyy-MM-ddTHH:mm:ss.fffZ",
                    "yyyy-MM-ddTHH:mm:ss.ffffffZ",
                    "yyyy-MM-ddTHH:mm:ss.fffffffffZ",
                    "yyyy-MM-ddTHH:mm:ss zzz"
                };
                try {
                    FlexibleDate.ParseWithFormats(timestamp,formats,false);
                    valid = true;
                }
                catch(ArchiveException) {
                    valid = false;
                }
            }
            return valid;
        }
        private void ClearOutgoing() {
            appName = "";
            procId = "";
            messageId = "";
            structData = "";
            elements.Clear();
            elementIndex = 0;
        }
        private void ClearReceived() {
            receivedAppName = "";
            receivedProcId = "";
            receivedMsgId = "";
            receivedStructData = "";
            receivedElements.Clear();
            receivedElementIndex = 0;
        }
        private void ParseReceivedStructData() {
            char[] separators = { ']' };
            // Splitting on ']' yields one piece per element with its leading '['; for example "[a
            // x=\"1\"][b]" gives "[a x=\"1\"", "[b" and a trailing empty piece.
            String[] parts = receivedStructData.Split(separators);
            for(int i = 0; i < parts.Length; i++) {
                // Pieces of length 0 or 1 (the trailing empty piece, or a bare "[") are skipped;
                // the first character is dropped before parsing, which removes the '['.
                if(parts[i].Length > 1) {
                    StructuredDataElement element = new StructuredDataElement();
                    // The element is added to receivedElements whatever TryParseParameters
                    // returns.
                    element.TryParseParameters(StringHelper.SubstringFrom(parts[i],1));
                    receivedElements.Add(element);
                }
            }
        }
        private void ResizeElements(List<StructuredDataElement> list, int count) {
            int current = list.Count;
            if(count >= current) {
                // Capacity is raised to the final size before appending so the loop adds elements
                // without repeated growth.
                list.Capacity = count;
                for(int i = current; i < count; i++) {
                    list.Add(new StructuredDataElement());
                }
            } else {
                // Removes the elements from position count to the end, leaving the first count in
                // place.
                list.RemoveRange(count , current - count);
            }
        }
        public override void ForwardData(byte[] data, String host, int port) {
            String text = StringHelper.DecodeBytes(data, base.Charset.GetName());
            // The version-1 header is "<PRI>1" with a one- to three-digit priority, so a '>' (62)
            // followed by '1' (49) is looked for at byte positions 2-3, 3-4 or 4-5, matching
            // "<1>1", "<13>1" or "<165>1"; packets of six bytes or fewer are treated as BSD.
            bool notVersion1 = data.Length > 5 && ((data[2] == 62 && data[3] == 49) || (data[3] == 62 && data[4] == 49) || (data[4] == 62 && data[5] == 49)) ? false : true;
            if(!notVersion1) {
                version = 1;
            } else {
                version = 0;
            }
            if(version == 1) {
                char[] separators = { ' ' };
                // Splitting into at most seven parts keeps any spaces in the structured data and
                // message inside the last field.
                String[] fields = text.Split(separators , 7);
                if(fields.Length < 7) {
                    // Packets with fewer than seven fields are still reported, with zero codes,
                    // empty texts and the non-conformant flag, together with the raw bytes.
                    WriteLog(0 , 0 , "", "", "", false, data, host, port);
                } else {
                    int priority = 0;
                    bool valid = false;
                    String header = fields[0];
                    // The header is only accepted if it starts with '<' and ends with ">1"; the
                    // text after '<' is passed to ParseNumber, and otherwise the priority stays 0
                    // and the packet is marked non-conformant.
                    if(header[0] == '<' && header.EndsWith(">1", StringComparison.Ordinal)) {
                        priority = ParseNumber(StringHelper.SubstringFrom(header,1));
                        valid = true;
                    }
                    // The priority packs facility times 8 plus severity; for example 165 gives
                    // facility 165>>3 = 20 and severity 165&7 = 5.
                    int facility = (priority>>3)&31;
                    int severity = priority&7;
                    String timestamp = fields[1];
                    // A "-" is the nil value in these fields and is reported as an empty string.
                    String hostname = fields[2].Equals("-") ? "" : fields[2];
                    receivedAppName = fields[3].Equals("-") ? "" : fields[3];
                    receivedProcId = fields[4].Equals("-") ? "" : fields[4];
                    receivedMsgId = fields[5].Equals("-") ? "" : fields[5];
                    String message = "";
                    // "- " means there is no structured data and the message follows; a field of
                    // exactly "- " has no message and is marked non-conformant.
                    if(fields[6].StartsWith("- ", StringComparison.Ordinal)) {
                        receivedStructData = "";
                        if(fields[6].Length >= 3) {
                            message = StringHelper.SubstringFrom(fields[6],2);
                        } else {
                            valid = false;
                        }
                    } else {
                        // The structured data ends at the first "] "; for "[ex a=\"1\"] hello" end
                        // is 9, the structured data is the first 10 characters and the message
                        // starts at position 11.
                        int end = fields[6].IndexOf("] ", StringComparison.Ordinal);
                        if(end > 0) {
                            receivedStructData = StringHelper.SubstringRange(fields[6],0,end+1);
                            ParseReceivedStructData();
                            if(fields[6].Length > 2) {
                                message = StringHelper.SubstringFrom(fields[6],end+2);
                            }
                        } else if(fields[6].EndsWith("]", StringComparison.Ordinal)) {
                            receivedStructData = fields[6];
                            ParseReceivedStructData();
                        } else {
                            receivedStructData = "";
                            valid = false;
                        }
                    }
                    // Both the header check and the timestamp must pass for the packet to be
                    // conformant; a failing packet is reported with zero codes and empty texts
                    // instead of its parsed values.
                    if(valid && IsValidTimestamp(fields[1])) {
                        WriteLog(facility , severity , timestamp , hostname , message , true, data, host, port);
                    } else {
                        WriteLog(0 , 0 , "", "", "", false, data, host, port);
                    }
                }
            } else {
                // Groups are: 1 priority, 2 the whole timestamp, 3 the day, 4 an optional year, 5
                // an optional extra time part, 6 the hostname, 7 the message.
                MatchCursor match = bsdPattern.Matches(text);
                if(match.HasMatch()) {
                    // The pattern allows up to three digits, so the priority can be as high as
                    // 999; that gives facility (999>>3)&31 = 28, which WriteLog reports as
                    // unknown.
                    int priority = int.Parse(match.GetGroupValue(1));
                    int facility = (priority>>3)&31;
                    int severity = priority&7;
                    String timestamp = match.GetGroupValue(2);
                    // A BSD packet counts as conformant only when a timestamp with a day was found
                    // and it carried neither a year nor the extra time part.
                    bool valid = !match.IsGroupEmpty(3) && match.IsGroupEmpty(4) && match.IsGroupEmpty(5);
                    String hostname = match.GetGroupValue(6);
                    String message = match.GetGroupValue(7);
                    // Optional groups that did not match can come back as null; they are reported
                    // as empty strings.
                    if(timestamp == null) {
                        timestamp = "";
                    }
                    if(hostname == null) {
                        hostname = "";
                    }
                    if(message == null) {
                        message = "";
                    }
                    WriteLog(facility , severity , timestamp , hostname , message , valid, data, host, port);
                } else {
                    WriteLog(0 , 0 , "", "", "", false, data, host, port);
                }
            }
            // Runs after WriteLog returns, so the Received* values reflect the current packet only
            // while the sink's event call is running.
            ClearReceived();
        }
        /// <summary>
        /// Codes outside the name tables, including negative ones, are reported with placeholder
        /// texts rather than failing; with no sink the call does nothing.
        /// </summary>
        public void WriteLog(int facility, int severity, String timestamp, String hostname, String message, bool conformant, byte[] packet, String sourceAddress, int sourcePort) {
            if(sink != null) {
                String facilityText = "<unknown facility>";
                if(facility > -1 && facility < facilityNames.Length) {
                    facilityText = facilityNames[facility];
                }
                String severityText = "<unknown severity>";
                if(severity > -1 && severity < severityNames.Length) {
                    severityText = severityNames[severity];
                }
                sink.FireDataIn(facility , facilityText , severity , severityText , timestamp , hostname , message , conformant , packet , sourceAddress , sourcePort);
            }
        }
        public void SetServerCertificate(CertStoreSettings certificate) {
            // The active check comes before the bridge check, so an active control reports error
            // 117 even when no bridge exists.
            if(IsActive()) {
                throw new ArchiveException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
            }
            if(bridge == null) {
                throw new ArchiveException(702, "Please set UseTCP to true before using the feature.");
            }
            bridge.SetServerCertificate(certificate);
        }
        public void SetClientAuthentication(bool value) {
            if(IsActive()) {
                throw new ArchiveException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
            }
            if(bridge == null) {
                throw new ArchiveException(702, "Please set UseTCP to true before using the feature.");
            }
            bridge.SetClientAuthentication(value);
        }
        static SyslogReceiver() { 
            // The pattern is built once for all instances; the group layout it defines is relied
            // on by the BSD branch of ForwardData.
            bsdPattern = new PatternMatcher("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)",5); 

            // Array position equals facility code, so the order of these entries must not change.
            String[] names = new String[24];
            names[0] = "Kernel";
            names[1] = "User-level";
            names[2] = "Mail System";
            names[3] = "System Daemons";
            names[4] = "Security/authorization";
            names[5] = "Internal";
            names[6] = "Line Printer Subsystem";
            names[7] = "Network News Subsystem";
            names[8] = "UUCP Subsystem";
            names[9] = "Clock Daemon";
            names[10] = "Security/Authorization";
            names[11] = "FTP";
            names[12] = "NTP Subsystem";
            names[13] = "Log Audit";
            names[14] = "Log Alert";
            names[15] = "Clock Daemon";
            names[16] = "Local Use 0";
            names[17] = "Local Use 1";
            names[18] = "Local Use 2";
            names[19] = "Local Use 3";
            names[20] = "Local Use 4";
            names[21] = "Local Use 5";
            names[22] = "Local Use 6";
            names[23] = "Local Use 7";
            facilityNames = names; 

            // Array position equals severity code, from 0 (most severe) to 7.
            names = new String[8];
            names[0] = "Emergency: System Is Unusable";
            names[1] = "Alert: Action Must Be Taken Immediately";
            names[2] = "Critical Condition";
            names[3] = "Error Condition";
            names[4] = "Warning Condition";
            names[5] = "Notice: Normal But Significant Condition";
            names[6] = "Informational Message";
            names[7] = "Debug-level Messages";
            severityNames = names; }
    }
    internal sealed partial class TransportBridge {
        private SyslogReceiver owner;
        private bool active;
        /// <summary>
        /// Maps "host:port" to the ByteBuffer holding bytes not yet formed into a whole message for
        /// that remote end; replaced by a new table on every SetActive call.
        /// </summary>
        private Hashtable buffers;
        /// <summary>
        /// When null, every Log* helper below returns without raising an event.
        /// </summary>
        private LogSink sink;
        public void NotifyConnectionState(bool state) {
            client.NotifyActiveChanged(state);
            listener.NotifyActiveChanged(state);
        }
        public void SetClientAuthentication(bool value) {
            listener.SetAuthenticateClients(value);
        }
        public void SetServerCertificate(CertStoreSettings certificate) {
            client.SetAcceptServerCert(certificate);
        }
        public bool IsActive() {
            bool result = active;
            return result;
        }
        /// <summary>
        /// Only activating while already active is refused; deactivating is accepted in every
        /// state.
        /// </summary>
        public void SetActive(bool value) {
            bool allowed = !IsActive() || !value;
            if(!allowed) {
                throw new ArchiveException(104, "Control is already Active.");
            }
            if(value) {
                // The listener takes the owner's local host and port; when the owner asked for
                // port 0 or an empty host, the values the listener actually bound are written back
                // to the owner after listening starts.
                listener.SetLocalHost(owner.GetLocalHost());
                listener.SetLocalPort(owner.GetLocalPort());
                listener.SetListening(true);
                if(owner.GetLocalPort() == 0) {
                    owner.SetLocalPort(listener.GetLocalPort());
                }
                if(StringHelper.IsEmpty(owner.GetLocalHost())) {
                    owner.SetLocalHost(listener.GetLocalHost());
                }
            } else {
                // Deactivation stops the listener and disconnects the client.
                listener.SetListening(false);
                CloseClient(false);
            }
            active = value;
            // A fresh table on every transition drops any partly received messages from the
            // previous session.
            buffers = new Hashtable();
        }
        /// <summary>
        /// A written UseIPv6 value goes to both the listener and the client; reads of UseIPv6 and
        /// all other keys are answered by the client alone.
        /// </summary>
        public String ReadConfigValue(ConfigEntry entry) {
            String result;
            bool other = !entry.KeyIs("UseIPv6");
            if(!other) {
                other = !entry.IsBareKey();
                if(!other) {
                    result = client.HandleRequest(entry);
                } else {
                    listener.HandleRequest(entry);
                    result = client.HandleRequest(entry);
                }
            } else {
                result = client.HandleRequest(entry);
            }
            return result;
        }
        public void SetQueueLimit(int limit) {
            client.SetQueueLimit(limit);
        }
        /// <summary>
        /// The connection change runs under a 60-second timeout, after which the owner's own
        /// timeout is restored on the client.
        /// </summary>
        private void CloseClient(bool value) {
            client.SetTimeout(60);
            client.SetConnected(value);
            client.SetTimeout(owner.GetTimeout());
        }
        /// <summary>
        /// Bytes are collected per remote address:port, and every complete message in the buffer is
        /// passed to owner.ForwardData; whatever remains after the last complete message stays
        /// buffered for the next call. For example, a buffer of "5 hello3 abc" yields "hello" and
        /// then "abc", and all 12 bytes are removed.
        /// </summary>
        private void ProcessIncoming(byte[] data, String host, int port) {
            String key = host + ":" + port;
            ByteBuffer buffer = null;
            if(!buffers.ContainsKey(key)) {
                buffer = new ByteBuffer();
                SystemUtils.SyncSet(buffers,key,buffer);
            } else {
                buffer = (ByteBuffer)SystemUtils.SyncGet(buffers,key);
            }
            buffer.Append(data);
            byte[] bytes = buffer.RawBuffer();
            int length = buffer.Length();
            int start = 0;
            while(start < length) {
                int end;
                // A first byte of '1' to '9' starts a length-prefixed message, "count space
                // message"; a leading '0' is not taken as a length and goes to the delimiter
                // branch.
                if(bytes[start] >= 49 && bytes[start] <= 57) {
                    int count = 0;
                    end = start;
                    while(end < length) {
                        if(bytes[end] >= 48 && bytes[end] <= 57) {
                            int digit = bytes[end] - 48;
                            // Stops before count*10+digit could pass int.MaxValue; such a prefix
                            // is reported as an invalid message and processing of this call stops.
                            if(count > (int.MaxValue - digit) / 10) {
                                LogEvent(-1 , "Received invalid log message '" + StringHelper.BytesToString(bytes,0,length) + "', ignore it.");
                                buffer.ResetCapacity();
                                return;
                            }
                            count = count * 10 + digit;
                            end++;
                        } else if(bytes[end] == 32) {
                            end++;
                            break;
                        } else {
                            LogEvent(-1 , "Received invalid log message '" + StringHelper.BytesToString(bytes,0,length) + "', ignore it.");
                            buffer.ResetCapacity();
                            return;
                        }
                    }
                    // If the prefix has not ended yet, or fewer than count bytes follow it, the
                    // consumed prefix of the buffer is removed and the rest waits for more data.
                    if(end < length && length - end >= count) {
                        owner.ForwardData(StringHelper.SubArray(bytes,end,count),host,port);
                        start = end + count;
                    } else {
                        if(start > 0) {
                            buffer.RemoveRange(0,start);
                        }
                        return;
                    }
                } else {
                    end = start;
                    // Otherwise a message runs up to the next LF (10), CR (13) or NUL (0) byte.
                    while(end < length && bytes[end] != 10 && bytes[end] != 13 && bytes[end] != 0) {
                        end++;
                    }
                    // A delimiter at the current position is skipped on its own, so runs of empty
                    // lines forward nothing.
                    if(end < length && end == start) {
                        start++;
                        continue;
                    }
                    // A message is forwarded only once its delimiter has arrived; a line still
                    // missing its delimiter is kept in the buffer.
                    if(end < length && end - start > 0) {
                        owner.ForwardData(StringHelper.SubArray(bytes,start,end - start),host,port);
                        // A CR followed by LF is consumed as a single delimiter.
                        if(bytes[end] == 13 && end + 1 < length && bytes[end + 1] == 10) {
                            end++;
                        }
                        start = end + 1;
                    } else {
                        if(start > 0) {
                            buffer.RemoveRange(0,start);
                        }
                        return;
                    }
                }
            }
            // Drops every byte already forwarded or skipped, so the buffer starts at the first
            // unprocessed byte.
            if(start > 0) {
                buffer.RemoveRange(0,start);
            }
        }
        public void LogByKey(String connectionId, int code, String description) {
            // Events for connections the listener no longer knows are dropped.
            ChannelInfo info = listener.FindConnection(connectionId);
            if(info != null) {
                LogUser(info.GetHostName() , info.GetPort() , code , description);
            }
        }
        public void LogFlags(String connectionId, int code, bool[] flags) {
        }
        public void LogRaw(String connectionId, byte[] data, bool endOfLine) {
            ChannelInfo info = listener.FindConnection(connectionId);
            // Stream data from a listener connection is framed under that connection's address and
            // port.
            ProcessIncoming(data , info.GetAddress() , info.GetPort());
        }
        public void LogWithFacility(String connectionId, int code, String description) {
            ChannelInfo info = listener.FindConnection(connectionId);
            if(info != null) {
                LogSeverity(info.GetHostName() , info.GetPort() , code , description);
            }
        }
        public void LogConnection(String connectionId, int code, String description) {
            LogEvent(code , "Connection[" + connectionId + "]: " + description);
        }
        public void NoteSessionName(String name) {
        }
        public void LogHostMessage(int code, String description) {
            LogUser(client.GetHostName() , client.GetPort() , code , description);
        }
        public void LogOutput(String connectionId, int code, String description) {
            LogIdentity(connectionId ,code, description);
        }
        public void LogBytes(byte[] data, bool endOfLine) {
            // Stream data from the client connection is framed under the client's address and
            // port.
            ProcessIncoming(data , client.GetAddress() , client.GetPort());
        }
        public void LogSeverityMessage(int code, String description) {
            LogSeverity(client.GetHostName() , client.GetPort() , code , description);
        }
        public void LogMessageText(int code, String description) {
            LogEvent(code , description);
        }
        public void Flush() {
        }
        public void LogTrace(String message) {
            LogText(client.GetHostName() , client.GetPort() , message);
        }
        public void LogStructured(Object connectionId, String name, String value, int[] codes, String[] names, String[] values, String[] extras) {
        }
        public void LogBinary(byte[] certificate, String subject, String issuer, String status, bool[] accept) {
            LogStructure(client.GetAddress() , client.GetPort() , certificate , subject , issuer , status , accept);
        }
        public void LogBytesFor(Object connectionId, byte[] certificate, String subject, String issuer, String status, bool[] accept) {
            ChannelInfo info = listener.FindConnection(connectionId);
            if(info != null) {
                LogDetailed(info.GetHostName() , info.GetPort() , certificate , subject , issuer , status , accept);
            }
        }
        public void LogKeyed(Object connectionId, String message) {
            ChannelInfo info = listener.FindConnection(connectionId);
            if(info != null) {
                LogText(info.GetHostName() , info.GetPort() , message);
            }
        }
        /// <summary>
        /// Raises the sink's connected event with the remote host and port.
        /// </summary>
        public void LogUser(String host, int port, int code, String description) {
            if(sink == null) {
                return;
            }
            sink.FireConnected(host , port , code , description);
        }
        /// <summary>
        /// Raises the sink's disconnected event with the remote host and port.
        /// </summary>
        public void LogSeverity(String host, int port, int code, String description) {
            if(sink == null) {
                return;
            }
            sink.FireDisconnected(host , port , code , description);
        }
        public void LogIdentity(String connectionId, int code, String description) {
            if(sink == null) {
                return;
            }
            sink.FireConnectionStatus(connectionId , code , description);
        }
        public void LogDetailed(String host, int port, byte[] certificate, String subject, String issuer, String status, bool[] accept) {
            if(sink == null) {
                return;
            }
            sink.FireSslClientAuthentication(host , port , certificate , subject , issuer , status , accept);
        }
        public void LogStructure(String host, int port, byte[] certificate, String subject, String issuer, String status, bool[] accept) {
            if(sink == null) {
                return;
            }
            sink.FireSslServerAuthentication(host , port , certificate , subject , issuer , status , accept);
        }
        public void LogText(String host, int port, String message) {
            if(sink == null) {
                return;
            }
            sink.FireSslStatus(host , port , message);
        }
        public void LogEvent(int code, String description) {
            if(sink == null) {
                return;
            }
            sink.FireError(code , description);
        }
    }
    internal sealed class StructuredDataElement {
        private String id = "";
        private ItemList paramNames = new ItemList();
        private ItemList paramValues = new ItemList();
        public StructuredDataElement() {
        }
        /// <summary>
        /// Expects "id name=\"value\" ..." with the leading '[' and trailing ']' already removed;
        /// for "ex a=\"1\" b=\"2\"" the id is ex and the pairs are a=1 and b=2. The nil value "-"
        /// returns true and leaves the element unchanged.
        /// </summary>
        public bool TryParseParameters(String text) {
            if("-".Equals(text)) {
                return true;
            }
            char[] separators = { ' ' };
            String[] parts = text.Split(separators);
            id = parts[0];
            for(int i = 1; i < parts.Length; i++) {
                int equals = parts[i].IndexOf("=",StringComparison.Ordinal);
                // The '=' must be neither the first nor the last character of the part, so a name
                // and a value are both present.
                if(!(equals > 0 && equals < (parts[i].Length - 1))) {
                    return false;
                }
                String name = StringHelper.SubstringRange(parts[i],0,equals);
                String value = StringHelper.SubstringFrom(parts[i],equals + 1);
                int length = value.Length;
                // The value must be quoted with at least one character inside; an empty "" value
                // fails. Parsing stops at the first bad part, keeping the pairs parsed before it.
                if(!(length > 2 && value[0] == '"' && value[length-1] == '\"')) {
                    return false;
                }
                paramNames.Add(name);
                // The quotes are stripped, and names and values are added together so the two
                // lists stay aligned by position.
                paramValues.Add(StringHelper.SubstringRange(value,1,length-1));
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the element in bracketed form with each value quoted.
        /// </summary>
        public override String ToString() {
            String text = "[" + id;
            for(int i = 0; i < paramNames.Count; i++) {
                text += " " + paramNames[i] + "=\"" + paramValues[i] + "\"";
            }
            text += "]";
            return text;
        }
        public String GetParamName(int index) {
            String name = (String)paramNames[index];
            return name;
        }
        public void SetParamName(String name, int index) {
            paramNames.SetAt(name,index);
        }
        public String GetParamValue(int index) {
            String value = (String)paramValues[index];
            return value;
        }
        public void SetParamValue(String value, int index) {
            paramValues.SetAt(value,index);
        }
        public String GetId() {
            String result = id;
            return result;
        }
        public void SetId(String value) {
            id = value;
        }
        public int GetParamCount() {
            int count = paramNames.Count;
            return count;
        }
        /// <summary>
        /// The argument is the new parameter count; both lists are resized to it so each name keeps
        /// its matching value.
        /// </summary>
        public void RemoveParam(int count) {
            paramNames.Resize(count);
            paramValues.Resize(count);
        }
    }
    internal sealed class MessageHeader {
        public String Name;
        public String Scope;
        public String Label;
        public bool Enabled = false;
        public MessageHeader() : this("","","") {
        }
        public ItemList Elements = new ItemList();
        public MessageHeader(String scope, String name, String label) {
            Name = name;
            Label = label;
            Scope = scope;
        }
        /// <summary>
        /// A non-empty scope is joined with a colon; for example Scope "ns" and Name "Id" give
        /// "ns:Id".
        /// </summary>
        public String GetSourceName() {
            String result;
            if(Scope.Length > 0) {
                result = Scope + ":" + Name;
            } else {
                result = Name;
            }
            return result;
        }
        public NameValuePair2 AddElement(String name, String value) {
            // The constructor is given the value first and the name second.
            NameValuePair2 pair = new NameValuePair2(value,name);
            Elements.Add(pair);
            return pair;
        }
        /// <summary>
        /// Searches from the end, so when a name was added more than once the most recently added
        /// pair is returned; null when no pair matches.
        /// </summary>
        public NameValuePair2 FindElement(String name) {
            for(int i = Elements.Count - 1; i >= 0; i--) {
                NameValuePair2 pair = (NameValuePair2)Elements[i];
                if(pair.GetName().Equals(name)) {
                    return pair;
                }
            }
            return null;
        }
    }
}

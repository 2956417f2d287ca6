/*
 * Parses one server reply from a ValueReader into segments and their parts. The constructor
 * consumes the fixed 32-byte header at once. Each ReadPart call then reads one part, opening a new
 * MessageSegment when the current one holds all its parts, and picks the part class from the kind
 * value. State carries between parts: column names from a kind 48 part are handed to later kind 5
 * parts, and kind 6 replies with error code 0 are collected as warnings.
 */
using System;
using System.Net.Sockets;
namespace SapHanaConnector
{
    /// <summary>
    /// Reads incoming packets from the Hana DB server, consisting of a Message Header and Message Parts.
    /// </summary>
    /// <remarks>
    /// Refer to <see href="https://help.sap.com/viewer/ea73bde519564a2e96b578b7c1a09b7d/Cloud/en-US/eaf5ae80b6a84639b54ca73d52502a58.html?q=PacketHeader">Packet Header</see> for more information.
    /// </remarks>
    internal sealed class PartReader
    {
        private MessageSegment currentSegment;
        public readonly ResultList<MessageSegment> segments = new ResultList<MessageSegment>();
        private readonly ValueReader stream;
        private MessagePart lastPart;
        private readonly MessageHeader header;
        private byte[] headerBuffer = new byte[32];
        private AuthMethod authMethod;
        private LookupMap<string, AuthMethod> credentials;
        private ResultList<NkL> warnings;
        /// <summary>
        /// Column metadata given to each TableWriter; set by SetColumns or replaced by the names of
        /// a kind 48 part.
        /// </summary>
        private NameRecord[] columns;

        public void SetAuthInfo(AuthMethod method)
        {
            authMethod = method;
        }

        public void SetCredentials(LookupMap<string, AuthMethod> map)
        {
            credentials = map;
        }

        public void SetColumns(NameRecord[] records)
        {
            columns = records;
        }

        public PartReader(ValueReader input)
        {
            stream = input;
            // The 32 header bytes are read here, before any segment, so the stream is positioned
            // at the first segment header when ReadPart first runs.
            stream.DD(headerBuffer, 0, 32);
            header = MessageHeader.Parse(headerBuffer, 0, headerBuffer.Length);
        }
        /// <summary>
        /// Read the next part from the stream and store it in the current segment.
        /// </summary>
        /// <returns>
        /// Return true if successfully read a part
        /// </returns>
        public bool ReadPart()
        {
            if (!stream.Bu())
            {
                return false;
            }
            // Opens a segment on the first call, or when the current one holds Size parts and
            // fewer segments than header.PartCount have been read. For example, with PartCount 2
            // and a first segment of Size 1, the second call reads the second segment header.
            if (currentSegment == null || (currentSegment.Parts.PA() == currentSegment.Size && segments.PA() < header.PartCount))
            {
                currentSegment = MessageSegment.Read(stream);
                segments.Add(currentSegment);
            }
            // Reached when the last allowed segment is full: no part is read and the method
            // returns false.
            if (currentSegment.Parts.PA() == currentSegment.Size)
            {
                return false;
            }

            int kind = stream.BD();
            MessagePart part = null;
            switch (kind)
            {
                case 5:
                    part = new TableWriter(stream, columns);
                    part.ReadBody();
                    break;

                case 13:
                    part = new BinaryBlock(stream);
                    part.ReadBody();
                    break;

                case 39:
                    part = new EntryList(stream);
                    part.ReadBody();
                    break;

                case 48:
                    part = new NameTableSection(stream);
                    part.ReadBody();
                    // Stored so that a later kind 5 part in the same reply is built with these
                    // names.
                    columns = ((NameTableSection)part).GetNames();
                    break;

                case 47:
                    part = new RecordTableSection(stream);
                    part.ReadBody();
                    break;

                case 6:
                    var operation = new ServerErrorReply(stream);
                    operation.ReadBody();
                    // Error code 0 marks a warning that is kept while reading continues; any other
                    // code aborts ReadPart with the server's error text.
                    if (operation.GetErrorCode() == 0)
                    {
                        // The list is created on the first warning, so GetWarnings returns null
                        // when the reply had none.
                        if(warnings == null)
                        {
                            warnings = new ResultList<NkL>();
                        }
                        warnings.Add(new NkL(operation.GetErrorText()));
                    }
                    else
                    {
                        throw new Exception(operation.GetErrorText());
                    }
                    part = operation;
                    break;

                case 33:
                    // Kind 33 is decoded by context: with an auth method set, a method matched
                    // against "GSS" gets AuthenticationRequest and any other gets ExecuteRequest;
                    // without one, the credentials map is used.
                    if (authMethod != null)
                    {
                        if (SettingMatcher.Af(authMethod.GetName(), "GSS"))
                        {
                            part = new AuthenticationRequest(stream, authMethod);
                        }
                        else
                        {
                            part = new ExecuteRequest(stream, authMethod);
                        }
                    }
                    else
                    {
                        part = new ParameterRequest(stream, credentials);
                    }
                    part.ReadBody();
                    break;

                case 42:
                    part = new ResultSetBatch(stream);
                    part.ReadBody();
                    break;

                case 15:
                    part = new ParameterMetadata(stream);
                    part.ReadBody();
                    break;

                case 10:
                    part = new ByteBlob(stream);
                    part.ReadBody();
                    break;

                case 12:
                    part = new IndexTable(stream);
                    part.ReadBody();
                    break;

                case 18:
                    part = new DataChunk(stream);
                    part.ReadBody();
                    break;

                case 64:
                    part = new ChildListBlock(stream);
                    part.ReadBody();
                    break;

                case 67:
                    part = new ClientInfoRequest(stream);
                    part.ReadBody();
                    break;

                default:
                    // An unrecognised kind throws, reporting the stream position.
                    var position = ((ResponseStream)stream).GetPosition();
                    throw new Exception("Unknown part kind " + kind + " at " + position);
            }
            // Every recognised part, warnings included, counts toward the current segment's Size.
            currentSegment.Parts.Add(part);
            lastPart = part;
            return true;
        }

        /// <summary>
        /// Drains what is left of the reply by calling BD until Bu reports false, then calls kv
        /// when the stream is an IMessageStream.
        /// </summary>
        public void SkipRemaining()
        {
            while (stream.Bu())
            {
                stream.BD();
            }
            if (stream is IMessageStream)
                ((IMessageStream)stream).kv();
        }

        public MessagePart GetLastPart()
        {
            return lastPart;
        }

        public MessageHeader GetKey()
        {
            return header;
        }

        /// <summary>
        /// Reads until ReadPart returns false or a TableWriter (kind 5) part has just been read, so
        /// parts after that part are left for later ReadPart calls.
        /// </summary>
        public void ReadAllParts()
        {
            while (ReadPart() && !(lastPart is TableWriter)) ;
        }

        public ResultList<NkL> GetWarnings()
        {
            return warnings;
        }
    }
}

/*
 * Runs the server side of a packet-based client/server protocol for one connection. It builds the
 * greeting, which holds a random scramble and the capability flags, and checks the client's reply:
 * capabilities, packet size, charset, user, auth plugin and an optional database. After that it
 * turns each command into result objects and encodes them as OK, error, EOF, column and row
 * packets. ProcessCommand is the main entry: ExecuteCommand dispatches on the command code, and
 * every result is written in order into one PacketStream. Charset and maximum packet size live in
 * the connection's variables; ValidateHandshakeResponse writes them and the later encoders read
 * them.
 */
#pragma warning disable 675,618

namespace App.Buffering
  {
    /// <summary>
    /// One instance serves one ServerConnection. Its current database, catalog, prepared statements
    /// and cancel flag last across commands.
    /// </summary>
    internal sealed class ProtocolHandler : ConnectionBase
      {
        private ServerConnection connection;
        /// <summary>
        /// Holds the RowHandler objects that PrepareStatement registered. FindPreparedStatement
        /// searches them by id, and ClosePreparedStatement removes them.
        /// </summary>
        private ObjectList preparedStatements;
        /// <summary>
        /// Filled from the client's handshake response and 0 before that. ValidateHandshakeResponse
        /// rejects the login when bit 512 is clear. It also tests bit 2048, which is the bit the
        /// greeting sets when sslSupported is true.
        /// </summary>
        private int clientCapabilities;
        private string userName;
        /// <summary>
        /// Starts as ConnectionBase.H, the plugin named in the greeting. It is replaced only when
        /// the client's reply names a plugin that IsKnownAuthPlugin accepts.
        /// </summary>
        private string authPlugin;
        /// <summary>
        /// Written only by SelectDatabase, as the name that the connection's database lookup
        /// reports. It is the fallback schema for contexts and for column packets.
        /// </summary>
        private string currentDatabase;
        private string currentCatalog;
        /// <summary>
        /// Set by ProcessCommand to the command being run, before it executes.
        /// </summary>
        internal ParsedCommand CurrentStatement;
        /// <summary>
        /// Set under lock by RequestCancel. WriteRowSet reads it between streamed rows.
        /// </summary>
        private bool cancelRequested;
        private bool sslSupported;

        /// <summary>
        /// A null connection is rejected at once with code 3. Everything else starts empty, and
        /// authPlugin starts at the default name.
        /// </summary>
        public ProtocolHandler (bool sslSupported, ServerConnection connection)
          {
            if (connection == null)
              {
                throw new ProtocolException (3, Messages.Format ("The connection cannot be null.", new object[] {}));
              }
            this.connection = connection;
            preparedStatements = new ObjectList ();
            currentCatalog = null;
            clientCapabilities = 0;
            userName = null;
            authPlugin = ConnectionBase.H;
            currentDatabase = null;
            CurrentStatement = null;
            cancelRequested = false;
            this.sslSupported = sslSupported;
          }

        /// <summary>
        /// Returns the capability flags the client sent in its handshake response, not the flags
        /// this side advertised. It is 0 until ValidateHandshakeResponse has run.
        /// </summary>
        public int GetServerCapabilities ()
          {
            return clientCapabilities;
          }

        /// <summary>
        /// Only streamed row sets check the flag, so a cancel has no effect on a command that
        /// produces no such set.
        /// </summary>
        public void RequestCancel ()
          {
            lock (this)
              {
                cancelRequested = true;
              }
          }

        /// <summary>
        /// Parses the raw command bytes using the charset id currently configured for the
        /// connection.
        /// </summary>
        public ParsedCommand ParseCommand (byte[] data)
          {
            var charset = GetConnectionCharset ();
            return ParsedCommand.N (data, charset);
          }

        /// <summary>
        /// Runs one command and returns the bytes of every reply packet, numbered from the given
        /// sequence. Execution errors, whether returned or thrown, skip encoding and produce one
        /// error packet. If encoding itself fails with a ProtocolException or IOException, the
        /// partly built stream is dropped and an error packet is sent instead.
        /// </summary>
        public byte[] ProcessCommand (byte sequence, ParsedCommand command)
          {
            CurrentStatement = command;
            ErrorResponse error = null;
            var charset = GetConnectionCharset ();
            object result = null;
            try
              {
                // ExecuteCommand catches its own exceptions and returns an error response, so this
                // catch only sees failures that escape it.
                result = ExecuteCommand (CurrentStatement, charset);
                if (result is ErrorResponse)
                  {
                    error = (ErrorResponse)result;
                  }
              }
            catch (System.Exception ex)
              {
                error = ErrorResponse.d.C (ConnectionException.V (ex));
              }
            if (error == null)
              {
                try
                  {
                    object[] results;
                    // A single result is wrapped so that one result and a batch take the same
                    // loop. With a batch, every item except the last is encoded with the
                    // more-results flag set.
                    if (result is object[])
                      {
                        results = (object[])result;
                      }
                    else
                      {
                        results = new object[] { result };
                      }
                    var stream = new PacketStream (connection);
                    // A one-element array, so that WriteRowSet can advance the sequence number by
                    // reference. The other writers get a copied byte.
                    var sequenceHolder = new byte[] { sequence };
                    for (var index = 0; index < results.Length; index++)
                      {
                        var moreResults = index + 1 < results.Length;
                        var item = results[index];
                        // Each item is passed to TrackResult before it is encoded, including items
                        // of types that none of the branches below handle.
                        TrackResult (item);
                        if (item is OkResult)
                          {
                            stream.KJ (EncodeOkResult (sequenceHolder[0], (OkResult)item, moreResults));
                          }
                        else if (item is StatementResult)
                          {
                            var statementResult = (StatementResult)item;
                            // A StatementResult is sent as a lone EOF packet carrying its two
                            // values, for example the (0, 0) that SetOption returns.
                            stream.KJ (CreateEofPacket (sequenceHolder[0], statementResult.M (), statementResult.b (), moreResults));
                          }
                        else if (item is RowSet)
                          {
                            WriteRowSet (stream, sequenceHolder, (RowSet)item, moreResults);
                          }
                        else if (item is FieldSet)
                          {
                            WriteFieldList (stream, sequenceHolder[0], (FieldSet)item, moreResults);
                          }
                        else if (item is ErrorResponse)
                          {
                            stream.KJ (EncodeErrorPacket (sequenceHolder[0], (ErrorResponse)item));
                          }
                        else if (item is ResultSetInfo)
                          {
                            WriteResultSet (stream, sequenceHolder[0], (ResultSetInfo)item, moreResults);
                          }
                        // Advances once per item. For a row set this moves past the final EOF,
                        // because WriteRowSet sends that packet without incrementing.
                        sequenceHolder[0]++;
                      }
                    var output = stream.k ();
                    // Returns null rather than an empty array when no item produced any bytes.
                    return output.Length == 0 ? null : output;
                  }
                catch (ProtocolException ex)
                  {
                    error = ErrorResponse.H.C (ConnectionException.V (ex));
                  }
                catch (System.IO.IOException ex)
                  {
                    error = ErrorResponse.H.C (ConnectionException.V (ex));
                  }
              }
            // Reached only on the error path. A RowSet that was produced but not sent still gets
            // KS called on it before the error packet is built.
            if (result is RowSet)
              {
                ((RowSet)result).KS ();
              }
            if (error == null)
              {
                error = ErrorResponse.d;
              }
            // Uses the original sequence number, so the error reply takes the place of any packets
            // that were planned.
            TrackResult (error);
            return EncodeErrorPacket (sequence, error);
          }

        /// <summary>
        /// Reads the length and the sequence number from the packet start into header[0] and
        /// header[1], so header needs at least two slots. The length must lie between 0 and the
        /// stored maximum packet size. That size comes from the value ValidateHandshakeResponse
        /// writes, and is read with 0 as its fallback.
        /// </summary>
        public void ParsePacketHeader (byte[] data, int[] header)
          {
            var reader = new PacketReader (data);
            var variables = GetVariables ();
            try
              {
                var length = reader.I ();
                long maxLength = variables.M (ColumnMeta.W, 0);
                if (length < 0 || length > maxLength)
                  {
                    throw new ProtocolException (1, Messages.Format ("Invalid packet size.", new object[] {}));
                  }
                var packetSequence = reader.T ();
                header[0] = length;
                header[1] = packetSequence;
              }
            catch (System.Exception ex)
              {
                // Any failure, including the size check above, is rethrown as a ProtocolException
                // with code 1.
                throw new ProtocolException (1, ConnectionException.V (ex));
              }
          }

        /// <summary>
        /// Checks the client's handshake response and authenticates it. It returns false only for a
        /// short packet that ends after the fixed fields while bit 2048 is set. In that case the
        /// caller gets no authentication and no stored user. Other problems throw a
        /// ProtocolException.
        /// </summary>
        public bool ValidateHandshakeResponse (byte[] data)
          {
            var reader = new PacketReader (data);
            var variables = GetVariables ();
            try
              {
                // Skips the packet length and the sequence number, which this method does not use.
                reader.I ();
                reader.T ();
                clientCapabilities = reader.p ();
                long maxPacketSize = reader.Q ();
                // A maximum packet size of zero or less is replaced by the default
                // ConnectionBase.k. The value is then stored as text in the connection's
                // variables.
                if (maxPacketSize <= 0L)
                  {
                    maxPacketSize = ConnectionBase.k;
                  }
                variables.e (ColumnMeta.W, string.Concat ((object)maxPacketSize));
                var charsetId = reader.T ();
                // If the charset id maps to a name, that name is stored in both variables.
                // GetClientCharset and GetConnectionCharset then agree until something changes one
                // of them.
                var charsetName = CharsetInfo.C (charsetId);
                if (charsetName != null)
                  {
                    variables.e (ColumnMeta.S, charsetName);
                    variables.e (ColumnMeta.c, charsetName);
                  }
                // Skips the fixed 23-byte block that follows the charset id.
                reader.C (23);
                if (! reader.k () && (clientCapabilities & 2048) == 2048)
                  {
                    return false;
                  }
                userName = reader.h (charsetId);
                var authLength = (int)reader.C ();
                var authData = reader.C (authLength);
                // The scramble is read back from the connection. CreateHandshakePacket handed it
                // there through connection.L, so the greeting has to be built before this runs.
                var scramble = connection.s ();
                string pluginOrDatabase = null;
                // The next string is either a plugin name or a database name. It counts as a
                // plugin only when IsKnownAuthPlugin recognises it; otherwise it is kept as the
                // database.
                if (reader.k ())
                  {
                    pluginOrDatabase = reader.h (charsetId);
                  }
                if (IsKnownAuthPlugin (pluginOrDatabase))
                  {
                    authPlugin = pluginOrDatabase;
                    pluginOrDatabase = null;
                  }
                string password = null;
                // Only for the plugin ConnectionBase.g are the auth bytes decoded as a string
                // password. For every other plugin the password stays null and only the raw bytes
                // are passed on.
                if (authData != null && authPlugin != null && StringComparer.a (ConnectionBase.g, authPlugin))
                  {
                    password = new PacketReader (authData).h (charsetId);
                  }
                // Authenticates before any database is selected. If it throws, the database step
                // and the version check never run.
                connection.U (authPlugin, userName, password, authData, scramble);
                // The database comes from the leftover string or, if there is none, from a further
                // string in the packet. An empty name skips selection. A name that is denied or
                // unknown fails the whole login with code 4.
                if (pluginOrDatabase != null || reader.k ())
                  {
                    string database;
                    if (pluginOrDatabase != null)
                      {
                        database = pluginOrDatabase;
                      }
                    else
                      {
                        database = reader.h (charsetId);
                      }
                    if (database != null && database.Length > 0)
                      {
                        if (! connection.W (MetadataOperation, database, null))
                          {
                            throw new ProtocolException (4, Messages.Format ("The operation '{0}' is denied by server.", new object[] { MetadataOperation }));
                          }
                        var selectError = SelectDatabase (database);
                        if (selectError != null)
                          {
                            throw new ProtocolException (4, selectError);
                          }
                      }
                  }
                // The version flag is checked last, so a client without bit 512 has already been
                // authenticated and may have changed the current database before it is rejected.
                if ((clientCapabilities & 512) == 0)
                  {
                    throw new ProtocolException (4, Messages.Format ("The protocol version must greater than 4.1.", new object[] {}));
                  }
                return true;
              }
            catch (System.IO.IOException)
              {
                // A read past the end of the packet, or any other IOException, becomes code 3.
                throw new ProtocolException (3, Messages.Format ("Invalid handshake authentication packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Builds the greeting packet. It writes two random scramble parts of 8 and 12 bytes around
        /// the capability words, and passes the joined 20 bytes to connection.L for the later check
        /// in ValidateHandshakeResponse.
        /// </summary>
        public byte[] CreateHandshakePacket (byte sequence, int connectionId)
          {
            var builder = new PayloadBuilder ();
            try
              {
                builder.j (10);
                builder.N (ServerConstants.G, Latin1Charset.T ());
                builder.p (connectionId);
                var scramblePart1 = CreateScramblePart1 ();
                var scramblePart2 = CreateScramblePart2 ();
                var scramble = new PacketBuffer ();
                scramble.JY (scramblePart1);
                scramble.JY (scramblePart2);
                connection.L (scramble.g ());
                builder.KJ (scramblePart1);
                builder.j (0);
                // Base flags. Bit 8192 is added when connection.h() is true, and bit 2048 when
                // sslSupported is true.
                var capabilities = 565760;
                if (connection.h ())
                  {
                    capabilities |= 8192;
                  }
                if (sslSupported)
                  {
                    capabilities |= 2048;
                  }
                // The flags go out as a low and a high 16-bit word, with the charset id and status
                // between them. For example, 565760 splits into 41472 low and 8 high, and with
                // sslSupported the low word becomes 43520.
                builder.o (capabilities & 65535);
                builder.j (Utf8Charset.T ());
                builder.o (2);
                builder.o (capabilities >> 16 & 65535);
                builder.j (21);
                // Ten zero bytes come before the second scramble part.
                builder.KJ (new byte[10]);
                builder.KJ (scramblePart2);
                builder.j (0);
                // Names ConnectionBase.H, the same default the constructor puts in authPlugin.
                builder.N (ConnectionBase.H, Latin1Charset.T ());
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating handshake initialization packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Encodes an OkResult through EncodeOkPacket, using the values the result supplies.
        /// </summary>
        public byte[] EncodeOkResult (byte sequence, OkResult result, bool moreResults)
          {
            return EncodeOkPacket (sequence, result.U (), result.j (), result.N (), result.F (), moreResults);
          }

        /// <summary>
        /// An empty message is kept as "", so no "Records" text is generated.
        /// </summary>
        public byte[] EncodeEmptyOkResult (byte sequence, bool moreResults)
          {
            return EncodeOkPacket (sequence, 0, 0, 0, "", moreResults);
          }

        /// <summary>
        /// Encodes an OK packet as a leading zero, the affected rows and last insert id as
        /// integers, two 16-bit words, and the message in the connection charset.
        /// </summary>
        public byte[] EncodeOkPacket (byte sequence, int affectedRows, int lastInsertId, int warnings, string message, bool moreResults)
          {
            var builder = new PayloadBuilder ();
            var charset = GetConnectionCharset ();
            try
              {
                builder.T (0L);
                builder.T (affectedRows);
                builder.T (lastInsertId);
                // The status word is 2, or 10 when moreResults adds bit 8.
                var status = 2;
                if (moreResults)
                  {
                    status |= 8;
                  }
                builder.o (status);
                builder.o (warnings);
                // Only a null message gets the generated text. For example, 3 affected rows and 1
                // warning give "Records: 3 Warnings: 1".
                if (message == null)
                  {
                    message = string.Format ("Records: {0} Warnings: {1}", (object)affectedRows, (object)warnings);
                  }
                builder.C (message, charset);
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                // If encoding fails, a fixed prebuilt OK frame is returned instead of throwing, so
                // the caller still has bytes to send.
                return DefaultOkPacket;
              }
          }

        /// <summary>
        /// Encodes an error packet: marker byte 255, the code from error.g(), the byte 35, the text
        /// from error.s(), then the message from error.b(), both in the connection charset.
        /// </summary>
        public byte[] EncodeErrorPacket (byte sequence, ErrorResponse error)
          {
            var builder = new PayloadBuilder ();
            var charset = GetConnectionCharset ();
            try
              {
                builder.j (255);
                builder.o (error.g ());
                builder.j (35);
                builder.C (error.s (), charset);
                builder.N (error.b (), charset);
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                // Like the OK encoder, it falls back to a fixed frame on IOException rather than
                // throwing.
                return DefaultErrorPacket;
              }
          }

        /// <summary>
        /// Answers a prepare. The first packet carries the statement id from d() and the counts a()
        /// and W(). Then come W() definitions from h(), followed by a() definitions from I(), each
        /// group closed by an EOF only when it is non-empty. The sequence is a copied byte, so the
        /// caller's counter is not advanced here.
        /// </summary>
        public void WriteResultSet (PacketStream stream, byte sequence, ResultSetInfo info, bool moreResults)
          {
            var builder = new PayloadBuilder ();
            try
              {
                builder.j (0);
                builder.p (info.d ());
                builder.o (info.a ());
                builder.o (info.W ());
                builder.j (0);
                builder.o (0);
                stream.KJ (builder.Kc (sequence++));
              }
            catch (System.IO.IOException ex)
              {
                throw new ProtocolException (3, ConnectionException.V (ex));
              }
            try
              {
                if (info.W () > 0)
                  {
                    for (var index = 0; index < info.W (); index++)
                      {
                        // Passing "" as the database makes the schema field empty, instead of
                        // falling back to currentDatabase.
                        stream.KJ (CreateFieldPacket (sequence++, info.h (index), "", false));
                      }
                    stream.KJ (CreateEofPacket (sequence++, 0, 0, moreResults));
                  }
                if (info.a () > 0)
                  {
                    for (var index = 0; index < info.a (); index++)
                      {
                        stream.KJ (CreateFieldPacket (sequence++, info.I (index), "", false));
                      }
                    stream.KJ (CreateEofPacket (sequence++, 0, 0, moreResults));
                  }
              }
            catch (System.IO.IOException ex)
              {
                throw new ProtocolException (3, ConnectionException.V (ex));
              }
          }

        /// <summary>
        /// Writes a whole result set: a column-count header, one definition per column, an EOF, the
        /// rows, and a closing EOF. It advances the shared sequence holder for every packet except
        /// the last EOF, which the caller's loop steps past.
        /// </summary>
        private void WriteRowSet (PacketStream stream, byte[] sequence, RowSet rows, bool moreResults)
          {
            if (rows == null)
              {
                throw new ProtocolException (3, Messages.Format ("The data packet cannot be null.", new object[] {}));
              }
            try
              {
                stream.KJ (CreateResultSetHeaderPacket (sequence[0]++, rows.KK (), null));
                for (var index = 0; index < rows.KK (); index++)
                  {
                    // Column definitions use the schema that the row set reports through Ku().
                    stream.KJ (CreateFieldPacket (sequence[0]++, rows.Kv (index), rows.Ku (), false));
                  }
                stream.KJ (CreateEofPacket (sequence[0]++, 0, 0, moreResults));
                // When KJ() is true, the rows are pulled one by one through Kc() and read as the
                // current row (index -1). Otherwise rows 0 to Kx()-1 are read by index.
                if (rows.KJ ())
                  {
                    while (rows.Kc ())
                      {
                        // A cancel stops the stream and still sends the closing EOF. The flag is
                        // cleared here, so later streamed sets run in full.
                        if (cancelRequested)
                          {
                            lock (this)
                              {
                                cancelRequested = false;
                              }
                            break;
                          }
                        stream.KJ (CreateRowPacket (sequence[0]++, rows, -1));
                      }
                  }
                else
                  {
                    for (var index = 0; index < rows.Kx (); index++)
                      {
                        stream.KJ (CreateRowPacket (sequence[0]++, rows, index));
                      }
                  }
                // The closing EOF is written even when the stream stopped early for a cancel.
                stream.KJ (CreateEofPacket (sequence[0], 0, 0, moreResults));
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating EOF packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Writes only column definitions and an EOF, with no header or rows. Each definition
        /// carries the default-value suffix, and the schema falls back to currentDatabase because
        /// null is passed.
        /// </summary>
        private void WriteFieldList (PacketStream stream, byte sequence, FieldSet fields, bool moreResults)
          {
            try
              {
                for (var index = 0; index < fields.h (); index++)
                  {
                    stream.KJ (CreateFieldPacket (sequence++, fields.y (index), null, true));
                  }
                stream.KJ (CreateEofPacket (sequence++, 0, 0, moreResults));
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating field packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Writes the column count and, only when extra holds exactly one value, that value as
        /// well. WriteRowSet passes null, so there only the count is written.
        /// </summary>
        private byte[] CreateResultSetHeaderPacket (byte sequence, int columnCount, int[] extra)
          {
            var builder = new PayloadBuilder ();
            try
              {
                builder.T (columnCount);
                // An array of any other length is ignored rather than rejected.
                if (extra != null && extra.Length == 1)
                  {
                    builder.T (extra[0]);
                  }
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating result set header packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Writes one column definition. It starts with the literal "def", then the schema and four
        /// names from the field, a length byte of 12, then charset, length, type, flags, decimals
        /// and a zero filler.
        /// </summary>
        private byte[] CreateFieldPacket (byte sequence, FieldDefinition field, string database, bool withDefault)
          {
            var builder = new PayloadBuilder ();
            var charset = GetConnectionCharset ();
            // A null database falls back to currentDatabase, while "" is written as an empty
            // schema. For example, WriteFieldList passes null and WriteResultSet passes "".
            var schema = database == null ? currentDatabase : database;
            try
              {
                builder.V ("def", charset);
                builder.V (schema, charset);
                builder.V (field.k (), charset);
                builder.V (field.N (), charset);
                builder.V (field.a (), charset);
                builder.V (field.I (), charset);
                builder.j (12);
                builder.o (field.d ());
                builder.p (field.j ());
                var type = field.p ();
                // Type code 16 is written as 3, and every other code is passed through unchanged.
                if (type == 16)
                  {
                    type = 3;
                  }
                builder.j (type);
                builder.o (field.y ());
                builder.j (field.U ());
                builder.o (0);
                // When withDefault is set, the two extra bytes are 1 and then 48.
                if (withDefault)
                  {
                    builder.j (1);
                    builder.j (48);
                  }
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating field packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Writes an EOF packet: byte 254, the warnings, then the status. moreResults adds bit 8,
        /// so status 0 becomes 8.
        /// </summary>
        private byte[] CreateEofPacket (byte sequence, int warnings, int status, bool moreResults)
          {
            var builder = new PayloadBuilder ();
            try
              {
                builder.j (254);
                builder.o (warnings);
                if (moreResults)
                  {
                    status |= 8;
                  }
                builder.o (status);
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating EOF packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Encodes one row. Binary rows begin with a zero byte and a zeroed bitmap, then each value
        /// is encoded by TypeMapper according to the field type. Text rows write each value as a
        /// string, or the builder's null marker when the value is null.
        /// </summary>
        private byte[] CreateRowPacket (byte sequence, RowSet rows, int rowIndex)
          {
            var builder = new PayloadBuilder ();
            var charset = GetConnectionCharset ();
            var binary = rows.Kl ();
            try
              {
                if (binary)
                  {
                    builder.j (0);
                    // The bitmap length is (columns + 9) / 8 bytes, all of them zero. For example,
                    // 3 columns give 1 byte and 8 columns give 2 bytes.
                    var bitmapLength = (rows.KK () + 7 + 2) / 8;
                    builder.KJ (new byte[bitmapLength]);
                  }
                for (var column = 0; column < rows.KK (); column++)
                  {
                    var field = rows.Kv (column);
                    if (binary)
                      {
                        // Binary rows always read the current row (index -1) and ignore rowIndex,
                        // so they only match the streamed path in WriteRowSet.
                        var value = rows.Om (-1, column);
                        TypeMapper.T (field.p (), builder, charset, value);
                      }
                    else
                      {
                        var value = rows.Om (rowIndex, column);
                        if (value == null)
                          {
                            builder.g ();
                          }
                        else
                          {
                            builder.V (value, charset);
                          }
                      }
                  }
                return builder.Kc (sequence);
              }
            catch (System.IO.IOException)
              {
                throw new ProtocolException (3, Messages.Format ("Error creating data packet.", new object[] {}));
              }
          }

        /// <summary>
        /// Both parts come from RandomSource.b, 8 bytes here and 12 in CreateScramblePart2.
        /// </summary>
        private byte[] CreateScramblePart1 ()
          {
            return RandomSource.b (8);
          }

        private byte[] CreateScramblePart2 ()
          {
            return RandomSource.b (12);
          }

        /// <summary>
        /// Looks up the charset named in variable S and falls back to latin1 when the name does not
        /// resolve. It is used to decode values from prepared-statement parameters.
        /// </summary>
        private int GetClientCharset ()
          {
            var variables = GetVariables ();
            var name = variables.M (ColumnMeta.S);
            var charset = CharsetInfo.W (name);
            if (charset == null)
              {
                charset = Latin1Charset;
              }
            return charset.T ();
          }

        /// <summary>
        /// Uses variable c, or variable D when c is null or empty, and falls back to latin1 when
        /// the name does not resolve. Every packet encoder in this class uses this id.
        /// </summary>
        private int GetConnectionCharset ()
          {
            var variables = GetVariables ();
            var name = variables.M (ColumnMeta.c);
            if (name == null || name.Length == 0)
              {
                name = variables.M (ColumnMeta.D);
              }
            var charset = CharsetInfo.W (name);
            if (charset == null)
              {
                charset = Latin1Charset;
              }
            return charset.T ();
          }

        /// <summary>
        /// Each call fetches the connection's variable store anew, so changes made through the
        /// connection show up straight away.
        /// </summary>
        private ColumnMeta GetVariables ()
          {
            return connection.d ();
          }

        /// <summary>
        /// Dispatches on the numeric command code. Codes 0, 11, 14, 15, 16 and 20 simply answer OK,
        /// code 1 calls connection.Yh() first, and unknown codes become "not supported" errors. Any
        /// exception, including the RemotingProtocolException thrown by the prepared-statement
        /// helpers, is turned into an error response through ErrorResponse.V.
        /// </summary>
        private object ExecuteCommand (ParsedCommand command, int charset)
          {
            var commandType = command.r ();
            try
              {
                switch (commandType)
                  {
                    case 1:
                      connection.Yh ();
                      return new OkResult ();
                    case 2:
                      return ChangeDatabase (command.g ());
                    case 3:
                      {
                        // The command text may hold several statements. Each one gets a fresh
                        // handler from connection.Ki() and its own context, and the results are
                        // collected in the same order as the statements.
                        var statements = SqlParser.L (command.g (), connection.M (), currentDatabase);
                        var results = new object[statements.Length];
                        for (var index = 0; index < statements.Length; index++)
                          {
                            var handler = connection.Ki ();
                            var node = statements[index].J;
                            var operation = GetOperationName (node);
                            var table = node.l;
                            var database = currentDatabase;
                            DatabaseInfo schemaDatabase = null;
                            // For a USE statement, a non-empty name overrides the database for
                            // this statement only. currentDatabase changes only if a later step
                            // calls SelectDatabase.
                            if (node is UseStatement)
                              {
                                var useStatement = (UseStatement)node;
                                var name = useStatement.KS ();
                                if (name != null && name.Length > 0)
                                  {
                                    database = name;
                                  }
                                // Returning here drops the results of any earlier statements in
                                // the same batch.
                                if (DatabaseValidator.r (database) && useStatement.KJ ())
                                  {
                                    return ErrorResponse.V.C (Messages.Format ("No database selected.", new object[] {}));
                                  }
                                // For INFORMATION_SCHEMA, a table_schema value found in the
                                // statement picks the database whose info is then applied to the
                                // context.
                                if (name != null && StringComparer.a (name, "INFORMATION_SCHEMA") && statements[index].J != null)
                                  {
                                    var schemaName = SchemaLookup.U (statements[index].J.j, "table_schema", (CommandHandler)null);
                                    if (schemaName != null)
                                      {
                                        schemaDatabase = connection.M (schemaName);
                                      }
                                  }
                              }
                            // A ServerCommandStatement whose g() is 10 triggers connection.Yf()
                            // before the statement runs.
                            if (node is ServerCommandStatement && ((ServerCommandStatement)node).g () == 10)
                              {
                                connection.Yf ();
                              }
                            var context = CreateContext (database);
                            // The looked-up catalog is used only when the context has none yet,
                            // but U(T()) is always applied.
                            if (schemaDatabase != null)
                              {
                                if (context.y () == null)
                                  {
                                    context.N (schemaDatabase.g ());
                                  }
                                context.U (schemaDatabase.T ());
                              }
                            handler.Of (connection, context);
                            // A ResultRecord changes the database and a BinaryRecord goes to OR.
                            // Everything else, or a null from OR, falls through to the permission
                            // check and OB below.
                            if (node is ResultRecord)
                              {
                                results[index] = ChangeDatabase (((ResultRecord)node).Kc ());
                              }
                            else if (node is BinaryRecord)
                              {
                                results[index] = handler.OR (statements[index].h (), (BinaryRecord)node);
                              }
                            if (results[index] == null)
                              {
                                var informationSchema = database != null && StringComparer.a (database, "INFORMATION_SCHEMA");
                                // Statements against INFORMATION_SCHEMA skip the permission check.
                                // Otherwise connection.W must allow the operation on this database
                                // and table.
                                if (informationSchema || connection.W (operation, database, table))
                                  {
                                    results[index] = handler.OB (statements[index], charset);
                                  }
                                else
                                  {
                                    // A denial ends the batch with one error, and the results
                                    // already computed are discarded.
                                    return ErrorResponse.T.C (Messages.Format ("The operation '{0}' is denied by server.", new object[] { operation }));
                                  }
                              }
                          }
                        // A single result is returned bare, which keeps the more-results flag off
                        // in ProcessCommand. Two or more are returned as an array.
                        if (results.Length == 1)
                          {
                            return results[0];
                          }
                        return results;
                      }
                    case 4:
                      {
                        var table = command.g ();
                        // Field listing is checked as a METADATA operation against the current
                        // database and the named table.
                        if (connection.W (MetadataOperation, currentDatabase, table))
                          {
                            var handler = connection.Ki ();
                            handler.Of (connection, CreateContext (currentDatabase));
                            return handler.@if (table, command.I (), charset);
                          }
                        return ErrorResponse.T.C (Messages.Format ("The operation '{0}' is denied by server.", new object[] { MetadataOperation }));
                      }
                    case 14:
                      return new OkResult ();
                    case 22:
                      return PrepareStatement (command.g (), charset);
                    case 23:
                      return ExecutePreparedStatement (command, charset);
                    case 25:
                      return ClosePreparedStatement (command.k (), charset);
                    case 24:
                      return SendLongData (command.k (), (int)command.a (), command.h (), charset);
                    case 26:
                      return ResetPreparedStatement (command.k ());
                    case 0:
                    case 11:
                    case 15:
                    case 16:
                    case 20:
                      return new OkResult ();
                    // SetOption receives the option value but ignores it.
                    case 27:
                      return SetOption (command.N ());
                    default:
                      return ErrorResponse.V.C (Messages.Format ("The command '{0}' is not supported.", new object[] { commandType }));
                  }
              }
            catch (System.Exception ex)
              {
                return ErrorResponse.V.C (ConnectionException.V (ex));
              }
          }

        /// <summary>
        /// Builds the execution context. The catalog comes from the database's info when that
        /// lookup succeeds. For an unknown INFORMATION_SCHEMA it is the current catalog, and
        /// otherwise null.
        /// </summary>
        private ItemRow CreateContext (string database)
          {
            var catalog = currentCatalog;
            var info = connection.M (database);
            if (info != null)
              {
                catalog = info.g ();
              }
            else if (database != null && StringComparer.a (database, "INFORMATION_SCHEMA"))
              {
                catalog = currentCatalog;
              }
            else
              {
                catalog = null;
              }
            // The catalog was chosen from the database as passed, and only afterwards is a null
            // database replaced by currentDatabase.
            if (database == null)
              {
                database = currentDatabase;
              }
            return new ItemRow (connection.Yd (), connection.M (), database, catalog, connection.U (), connection.d (), connection.YY (), connection.y ());
          }

        /// <summary>
        /// Maps a statement node to the operation name used in permission checks. SELECT and SHOW
        /// share one name, and anything else, including null, counts as METADATA.
        /// </summary>
        private string GetOperationName (SqlNode node)
          {
            if (node is SelectNode || node is ShowNode)
              {
                return SelectOperation;
              }
            if (node is DeleteNode)
              {
                return DeleteOperation;
              }
            if (node is InsertNode)
              {
                return InsertOperation;
              }
            if (node is UpdateNode)
              {
                return UpdateOperation;
              }
            return MetadataOperation;
          }

        /// <summary>
        /// Parses one statement and applies the same USE and permission rules as text execution. A
        /// statement is registered in preparedStatements only when its prepare step returns
        /// ResultSetInfo; otherwise the handler is dropped and an error is returned.
        /// </summary>
        private object PrepareStatement (string sql, int charset)
          {
            SqlParser parsed;
            try
              {
                parsed = SqlParser.o (sql, connection.M (), currentDatabase);
              }
            catch (System.Exception)
              {
                // Any parse exception becomes a syntax error that quotes the SQL text.
                return ErrorResponse.l.C (Messages.Format ("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", new object[] { ServerConstants.q, sql }));
              }
            var node = parsed == null ? null : parsed.J;
            var operation = GetOperationName (node);
            var table = node == null ? null : node.l;
            var informationSchema = false;
            // A schema named in the statement takes priority over currentDatabase. If that schema
            // is INFORMATION_SCHEMA, the permission check is skipped.
            var schema = parsed.T ();
            if (schema != null && StringComparer.a (schema, "INFORMATION_SCHEMA"))
              {
                informationSchema = true;
              }
            var database = currentDatabase;
            if (schema != null && schema.Length > 0)
              {
                database = schema;
              }
            if (node is UseStatement)
              {
                if (DatabaseValidator.r (database) && ((UseStatement)node).KJ ())
                  {
                    return ErrorResponse.V.C (Messages.Format ("No database selected.", new object[] {}));
                  }
              }
            // A new handler from connection.KG() is set up with the context before the permission
            // check, so a denied prepare still creates one.
            var statement = connection.KG ();
            var context = CreateContext (database);
            statement.U (connection, context);
            if (informationSchema || connection.W (operation, database, table))
              {
                var result = statement.W (parsed, charset);
                if (result is ResultSetInfo)
                  {
                    preparedStatements.Add (statement);
                    return result;
                  }
                return ErrorResponse.O.C (Messages.Format ("The SQL statement '{0}' is not supported.", new object[] { sql }));
              }
            return ErrorResponse.T.C (Messages.Format ("The operation '{0}' is denied by server.", new object[] { operation }));
          }

        /// <summary>
        /// Decodes the execute packet for a registered statement and runs it. A missing id throws,
        /// and ExecuteCommand turns that into an error response.
        /// </summary>
        private object ExecutePreparedStatement (ParsedCommand command, int charset)
          {
            var statementId = command.k ();
            var statement = FindPreparedStatement (statementId);
            if (statement == null)
              {
                throw new RemotingProtocolException (3, Messages.Format ("No prepared SQL statement.", new object[] {}));
              }
            // The bytes come from command.h(). A one-byte value and an integer are read and
            // skipped before the parameter data.
            var reader = new PacketReader (command.h ());
            var parameterCount = statement.T ();
            var clientCharset = GetClientCharset ();
            try
              {
                reader.T ();
                reader.p ();
                int[] types = null;
                object[] values = null;
                if (parameterCount > 0)
                  {
                    // The null bitmap is (count + 7) / 8 bytes, so 10 parameters read 2 bytes. It
                    // is tested on its lowest bit and shifted right once per parameter, so
                    // parameter i reads bit i.
                    var nullBitmap = reader.e ((parameterCount + 7) / 8);
                    var newParametersBound = reader.T ();
                    types = statement.M ();
                    // If the flag byte is 1, new types are read from this packet. Otherwise the
                    // statement's own types from M() are used.
                    if (newParametersBound == 1)
                      {
                        types = new int[parameterCount];
                        for (var index = 0; index < parameterCount; index++)
                          {
                            // Only the low 15 bits of each type are kept. For example, 32771
                            // becomes 3.
                            types[index] = reader.L () & 32767;
                          }
                      }
                    values = new object[parameterCount];
                    for (var index = 0; index < parameterCount; index++)
                      {
                        var isNull = (nullBitmap & 1) > 0;
                        // Parameters for which statement.b(index) is true are not read from the
                        // packet and stay null here.
                        if (! statement.b (index))
                          {
                            values[index] = isNull ? null : TypeMapper.o (types[index], reader, clientCharset);
                          }
                        nullBitmap >>= 1;
                      }
                  }
                // The values are decoded in the client charset, and the results are encoded in the
                // connection charset.
                return statement.U (types, values, GetClientCharset (), charset);
              }
            catch (System.IO.IOException ex)
              {
                throw new RemotingProtocolException (-1, ConnectionException.V (ex));
              }
          }

        /// <summary>
        /// Removes a registered statement by id and fails if no statement with that id exists.
        /// </summary>
        private object ClosePreparedStatement (long statementId, int charset)
          {
            var statement = FindPreparedStatement (statementId);
            if (statement == null)
              {
                throw new RemotingProtocolException (3, Messages.Format ("No prepared SQL statement.", new object[] {}));
              }
            preparedStatements.Remove (statement);
            return new OkResponse ();
          }

        /// <summary>
        /// Passes the bytes for one parameter to the statement's T method. An unknown statement id
        /// throws.
        /// </summary>
        private object SendLongData (long statementId, int parameterIndex, byte[] data, int charset)
          {
            var statement = FindPreparedStatement (statementId);
            if (statement == null)
              {
                throw new RemotingProtocolException (3, Messages.Format ("No prepared SQL statement.", new object[] {}));
              }
            statement.T (parameterIndex, data);
            return new OkResponse ();
          }

        /// <summary>
        /// Resets an existing statement through y() and answers with an OkResult.
        /// </summary>
        private object ResetPreparedStatement (long statementId)
          {
            var statement = FindPreparedStatement (statementId);
            if (statement == null)
              {
                throw new RemotingProtocolException (3, Messages.Format ("No prepared SQL statement.", new object[] {}));
              }
            statement.y ();
            return new OkResult ();
          }

        /// <summary>
        /// A linear scan that returns the first statement whose L() equals the id, or null when
        /// none matches.
        /// </summary>
        private RowHandler FindPreparedStatement (long statementId)
          {
            for (var index = 0; index < preparedStatements.k (); index++)
              {
                var statement = (RowHandler)preparedStatements.p (index);
                if (statement.L () == statementId)
                  {
                    return statement;
                  }
              }
            return null;
          }

        /// <summary>
        /// The option value is not used; the reply is always an EOF-style result with values (0,
        /// 0).
        /// </summary>
        private object SetOption (short option)
          {
            return new StatementResult (0, 0);
          }

        /// <summary>
        /// Checks METADATA permission on the target database and then selects it. Success returns
        /// an OkResult with the message "Database Changed.". An unknown name is wrapped through
        /// ErrorResponse.k, and a denial through ErrorResponse.T.
        /// </summary>
        private object ChangeDatabase (string database)
          {
            if (connection.W (MetadataOperation, database, null))
              {
                var error = SelectDatabase (database);
                if (error == null)
                  {
                    return new OkResult (0, 0, 0, Messages.Format ("Database Changed.", new object[] {}));
                  }
                return ErrorResponse.k.C (error);
              }
            return ErrorResponse.T.C (Messages.Format ("The operation '{0}' is denied by server.", new object[] { MetadataOperation }));
          }

        /// <summary>
        /// Returns null on success or an error message. On success currentDatabase and
        /// currentCatalog are both replaced, using the names from the lookup.
        /// </summary>
        private string SelectDatabase (string database)
          {
            // connection.YU() is called before the lookup, so it also runs when the database turns
            // out to be unknown.
            connection.YU ();
            var info = connection.M (database);
            if (info != null)
              {
                currentDatabase = info.T ();
                currentCatalog = info.g ();
                return null;
              }
            return Messages.Format ("Unknown database '{0}'.", new object[] { database });
          }

        /// <summary>
        /// ProcessCommand sends every encoded item and every final error through here to
        /// connection.e.
        /// </summary>
        private void TrackResult (object result)
          {
            connection.e (result);
          }

        /// <summary>
        /// Null is never a known plugin, and names are compared through StringComparer.a against
        /// five names defined on ConnectionBase.
        /// </summary>
        private bool IsKnownAuthPlugin (string name)
          {
            if (name == null)
              {
                return false;
              }
            return StringComparer.a (name, ConnectionBase.H)
              || StringComparer.a (name, ConnectionBase.g)
              || StringComparer.a (name, ConnectionBase.l)
              || StringComparer.a (name, ConnectionBase.cqy)
              || StringComparer.a (name, ConnectionBase.d);
          }

        /// <summary>
        /// Fixed frames that the OK and error encoders return when building a packet throws an
        /// IOException.
        /// </summary>
        private static byte[] DefaultOkPacket = new byte[] { 7, 0, 0, 2, 0, 0, 0, 2, 0, 0, 0 };

        private static byte[] DefaultErrorPacket = new byte[] { 10, 0, 0, 1, 255, 23, 4, 35, 48, 56, 83, 48, 49, 0 };

        public static string UnderscoreWildcard = "_";

        public static string PercentWildcard = "%";

        /// <summary>
        /// These operation names are passed to connection.W, which decides whether the operation is
        /// allowed.
        /// </summary>
        private static string SelectOperation = "SELECT";

        private static string InsertOperation = "INSERT";

        private static string UpdateOperation = "UPDATE";

        private static string DeleteOperation = "DELETE";

        private static string MetadataOperation = "METADATA";

        /// <summary>
        /// Resolved once by name. The greeting advertises the utf8 id, and latin1 is the fallback
        /// when a configured charset name does not resolve.
        /// </summary>
        private static CharsetInfo Utf8Charset = CharsetInfo.W ("utf8");

        private static CharsetInfo Latin1Charset = CharsetInfo.W ("latin1");
      }
  }

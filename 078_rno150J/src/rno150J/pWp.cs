/*
 * Serves the server side of a MySQL-style wire protocol session over one XMM connection. A builds
 * the initial handshake packet, N parses the client's handshake reply, authenticates it and may
 * select a database, m checks incoming packet headers, and c runs one decoded command and turns
 * its results into response packets. c hands each command to ExecuteCommand, which dispatches on
 * the command number to query, database-change and prepared-statement handlers and returns result
 * or XSR error objects instead of throwing. Calls share session state: client flags and charset
 * properties set by N, the current database and catalog set by ChangeDatabase, and the
 * prepared-statement list that later execute, close, reset and long-data commands search by id.
 */
using System;

namespace rno150J {
   internal sealed class pWp : XSC {

      /// <summary>
      /// Every packet and command uses this connection for properties, authentication, permission
      /// checks (o) and schema lookup (m); the constructor rejects null.
      /// </summary>
      private XMM connection;
      /// <summary>
      /// Holds each XZq that PrepareStatement registered; FindStatement searches it by id, and
      /// CloseStatement removes from it.
      /// </summary>
      private XAZ preparedStatements;
      /// <summary>
      /// Capability bits the client sent in its handshake reply, stored by N; N tests bit 2048 for
      /// the SSL upgrade case and requires bit 512.
      /// </summary>
      private int clientFlags;

      private string userName;
      private string authPlugin;
      private string currentDatabase;
      private string currentCatalog;

      /// <summary>
      /// The last command passed to c, kept as it was given.
      /// </summary>
      internal XZC clx;

      /// <summary>
      /// Set by X under a lock and read by WriteResultSet's streaming loop, which clears it when it
      /// stops early.
      /// </summary>
      private bool cancelled;
      private bool sslEnabled;


      /// <summary>
      /// Starts with no database, catalog or user; the auth plugin defaults to XSC.R until N reads
      /// a supported name from the client.
      /// </summary>
      public pWp(bool sslEnabled, XMM connection) {
         bool valid = !(connection == null);
         if (!valid) {
            throw new XZS(3, XSY.p("The connection cannot be null."));
         }
         this.connection = connection;
         this.preparedStatements = new XAZ();
         this.currentCatalog = null;
         this.clientFlags = 0;
         this.userName = null;
         this.authPlugin = XSC.R;
         this.currentDatabase = null;
         this.clx = null;
         this.cancelled = false;
         this.sslEnabled = sslEnabled;
      }

      public int c() {
         int flags = this.clientFlags;
         return flags;
      }

      public void X() {
         // Only sets the flag; rows stop at WriteResultSet's next streamed row, and a result set
         // written from a fixed row count ignores it.
         lock (this) {
            this.cancelled = true;
         }
      }

      /// <summary>
      /// Builds a command from raw packet bytes, using the result charset in force at the time of
      /// the call.
      /// </summary>
      public XZC y(byte[] data) {
         int charsetId = this.GetResultCharsetId();
         XZC command = XZC.H(data, charsetId);
         return command;
      }

      /// <summary>
      /// Runs one command and returns the response packets joined into one array. ExecuteCommand
      /// may return one result or an object[] of them; each becomes one or more packets, with the
      /// "more results" flag set on all but the last. A failure while running or writing becomes a
      /// single error packet that uses the caller's sequence number.
      /// </summary>
      public byte[] c(byte sequence, XZC command) {
         this.clx = command;
         XSR error = null;
         int charsetId = this.GetResultCharsetId();
         object result = null;
         bool isError;
         try {
            result = this.ExecuteCommand(this.clx, charsetId);
            // ExecuteCommand reports most failures by returning an XSR, not by throwing, so both
            // paths end up in error.
            isError = result is XSR;
            if (isError) {
               error = (XSR)result;
            }
         }catch (Exception ex) {
            // Exceptions that still escape ExecuteCommand are reported with the XSR.R code;
            // failures while writing packets below use XSR.x instead.
            error = XSR.R.b(XTv.c(ex));
         }
         if (error == null) {
            try {
               object[] results;
               if (result is object[]) {
                  results = (object[])result;
               } else {
                  results = new object[1];
                  results[0] = result;
               }
               pWq output = new pWq(this.connection);
               // A one-element array so WriteResultSet can advance the shared sequence number in
               // place; the other writers get a copy of the byte, and the loop adds one per result
               // item.
               byte[] sequenceHolder = new byte[1];
               sequenceHolder[0] = sequence;
               for (int i = 0; i < results.Length; i++) {
                  bool moreResults = i + 1 < results.Length;
                  object item = results[i];
                  // Every result is reported to the connection before its packets are built,
                  // including results of types that write nothing here.
                  this.Notify(item);
                  if (item is XSl) {
                     output.RM(this.u(sequenceHolder[0], (XSl)item, moreResults));
                  } else if (item is XSN) {
                     XSN eof = (XSN)item;
                     output.RM(this.CreateEofPacket(sequenceHolder[0], eof.S(), eof.G(), moreResults));
                  } else if (item is XST) {
                     this.WriteResultSet(output, sequenceHolder, (XST)item, moreResults);
                  } else if (item is XSb) {
                     this.WriteFields(output, sequenceHolder[0], (XSb)item, moreResults);
                  } else if (item is XSR) {
                     output.RM(this.r(sequenceHolder[0], (XSR)item));
                  } else if (item is XSU) {
                     this.v(output, sequenceHolder[0], (XSU)item, moreResults);
                  }
                  sequenceHolder[0]++;
               }
               byte[] packets = output.p();
               // A result whose type matches none of the branches adds no bytes; if nothing was
               // written at all, null is returned instead of an empty array.
               return packets.Length == 0 ? null : packets;
            }catch (XZS ex) {
               error = XSR.x.b(XTv.c(ex));
            }catch (System.IO.IOException ex) {
               error = XSR.x.b(XTv.c(ex));
            }
         }
         // On the error path, a result set that was already produced is passed to its c() before
         // the error packet is built.
         if (result is XST) {
            ((XST)result).c();
         }
         if (error == null) {
            error = XSR.R;
         }
         this.Notify(error);
         return this.r(sequence, error);
      }

      /// <summary>
      /// Reads the size and sequence number of an incoming packet into header[0] and header[1]. The
      /// size must be from 0 up to the C property read as a long, which defaults to 0, so while C
      /// is unset any positive size is rejected. For example, with C set to 1048576, a size of 2000
      /// passes and 2000000 throws.
      /// </summary>
      public void m(byte[] data, int[] header) {
         pWW reader = new pWW(data);
         pWJ properties = this.GetProperties();
         try {
            int packetSize = reader.D();
            long maxPacketSize = properties.X(pWJ.C, 0L);
            int packetSequence;
            bool valid = packetSize >= 0 && !((long)packetSize > maxPacketSize);
            if (!valid) {
               throw new XZS(1, XSY.p("Invalid packet size."));
            }
            packetSequence = reader.T();
            header[0] = packetSize;
            header[1] = packetSequence;
         }catch (Exception ex) {
            throw new XZS(1, XTv.c(ex));
         }
      }

      /// <summary>
      /// Parses the client's handshake reply and authenticates it. It returns false when the reply
      /// is an SSL request with no more data, so the caller can upgrade the stream and read the
      /// full reply later. It returns true once authentication, the optional database change and
      /// the protocol check have all passed. An IOException while reading is rethrown as XZS code
      /// 3.
      /// </summary>
      public bool N(byte[] data) {
         pWW reader = new pWW(data);
         pWJ properties = this.GetProperties();
         long maxPacketSize;
         int charsetId;
         string charsetName;
         int authLength;
         byte[] authData;
         byte[] seed;
         string nextValue;
         string password;
         string database;
         string message;
         try {
            // The packet header's size and sequence have already been checked by m, so they are
            // read and dropped here.
            reader.D();
            reader.T();
            this.clientFlags = reader.m();
            maxPacketSize = reader.Q();
            // A zero or negative maximum from the client falls back to XSC.t; the value is stored
            // as the C property that m checks against.
            if (!(maxPacketSize > 0L)) {
               maxPacketSize = XSC.t;
            }
            properties.i(pWJ.C, string.Concat((object)maxPacketSize));
            charsetId = reader.T();
            charsetName = XSe.T(charsetId);
            // The client's charset number sets both the F (client) and A (result) charset
            // properties; an unknown number leaves both unchanged.
            if (charsetName != null) {
               properties.i(pWJ.F, charsetName);
               properties.i(pWJ.A, charsetName);
            }
            // Skips the 23 filler bytes that follow the charset in the reply.
            reader.r(23);
            // No data after the filler, together with client flag bit 2048, marks the SSL request;
            // a short reply without that bit goes on to read the user name.
            bool sslRequest = !(reader.j() || (this.clientFlags & 2048) != 2048);
            if (sslRequest) {
               return false;
            }
            this.userName = reader.S(charsetId);
            authLength = (int)reader.S();
            authData = reader.r(authLength);
            // The seed is read back from the connection and passed with the client's auth data to
            // authentication.
            seed = this.connection.v();
            nextValue = null;
            if (reader.j()) {
               nextValue = reader.S(charsetId);
            }
            // The string after the auth data is either a plugin name or a database name. A
            // supported plugin name replaces the default; anything else is kept as the database to
            // select.
            if (this.IsSupportedAuthPlugin(nextValue)) {
               this.authPlugin = nextValue;
               nextValue = null;
            }
            password = null;
            if (!(authData == null || this.authPlugin == null)) {
               // Only the XSC.a plugin has its auth data decoded as a plain-text password; for the
               // others password stays null and only the raw bytes and seed are passed.
               if (XFY.i(XSC.a, this.authPlugin)) {
                  password = new pWW(authData).S(charsetId);
               }
            }
            this.connection.j(this.authPlugin, this.userName, password, authData, seed);
            // The database comes from the string kept above or, when none was kept, from another
            // string if more data remains; an empty name selects nothing.
            if (!(nextValue == null && !reader.j())) {
               if (nextValue != null) {
                  database = nextValue;
                  nextValue = null;
               }else {
                  database = reader.S(charsetId);
               }
               if (!(database == null || !(database.Length > 0))) {
                  // Selecting a database at login needs the METADATA permission on it, checked
                  // before the change.
                  if (!this.connection.o(pWp.MetadataOperation, database, null)) {
                     object[] args = new object[1];
                     args[0] = pWp.MetadataOperation;
                     throw new XZS(4, XSY.p("The operation '{0}' is denied by server.", args));
                  }
                  message = this.ChangeDatabase(database);
                  if (message != null) {
                     throw new XZS(4, message);
                  }
               }
            }
            // The protocol-version bit is checked only after authentication and any database
            // change have run.
            if ((this.clientFlags & 512) == 0) {
               throw new XZS(4, XSY.p("The protocol version must greater than 4.1."));
            }
            return true;
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Invalid handshake authentication packet."));
         }
      }

      /// <summary>
      /// Builds the initial handshake packet. It holds protocol byte 10, the XSA.H version string,
      /// the connection id, an 8-byte seed part, the lower 16 capability bits, the UTF-8 charset
      /// id, status 2, the upper 16 bits and 21, which is 8 + 12 + 1 for both seed parts and a
      /// terminator. Then come ten zero bytes, the 12-byte seed part and the XSC.R plugin name.
      /// </summary>
      public byte[] A(byte sequence, int connectionId) {
         pWG writer = new pWG();
         byte[] seedStart;
         byte[] seedEnd;
         XOX seed;
         int capabilities;
         byte[] packet;
         try {
            writer.p(10);
            writer.f(XSA.H, Latin1Charset.K());
            writer.G((long)connectionId);
            seedStart = this.CreateSeedStart();
            seedEnd = this.CreateSeedEnd();
            seed = new XOX();
            seed.BF(seedStart);
            seed.BF(seedEnd);
            // Both random parts are joined into one 20-byte seed and stored on the connection,
            // while the packet carries them separately.
            this.connection.l(seed.m());
            writer.RM(seedStart);
            writer.p(0);
            // Base capability bits, with 8192 added when connection.T() is true and 2048 added
            // when SSL is enabled for this session.
            capabilities = 565760;
            if (this.connection.T()) {
               capabilities |= 8192;
            }
            if (this.sslEnabled) {
               capabilities |= 2048;
            }
            // The 32-bit capability value is split into two 16-bit halves written at different
            // places: the low half here and the high half (capabilities >> 16) after the status.
            writer.E(capabilities & 65535);
            writer.p(Utf8Charset.K());
            writer.E(2);
            writer.E(capabilities >> 16 & 65535);
            writer.p(21);
            writer.RM(new byte[10]);
            writer.RM(seedEnd);
            writer.p(0);
            writer.f(XSC.R, Latin1Charset.K());
            packet = writer.Rk(sequence);
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating handshake initialization packet."));
         }
         return packet;
      }

      public byte[] u(byte sequence, XSl status, bool moreResults) {
         byte[] packet = this.x(sequence, status.v(), status.N(), status.G(), status.i(), moreResults);
         return packet;
      }

      public byte[] E(byte sequence, bool moreResults) {
         // An OK packet with no rows, insert id or warnings; the empty message stops x from
         // filling in its "Records" text.
         byte[] packet = this.x(sequence, 0, 0, 0, "", moreResults);
         return packet;
      }

      /// <summary>
      /// Writes an OK packet: a zero header, affected rows, insert id, status, warnings and a
      /// message in the result charset. Status is always 2, with bit 8 added when more results
      /// follow. A null message becomes "Records: n Warnings: w", so 3 rows and 1 warning give
      /// "Records: 3 Warnings: 1".
      /// </summary>
      public byte[] x(byte sequence, int affectedRows, int insertId, int warnings, string message, bool moreResults) {
         pWG writer = new pWG();
         int charsetId = this.GetResultCharsetId();
         int status;
         byte[] packet;
         try {
            writer.K(0L);
            writer.K((long)affectedRows);
            writer.K((long)insertId);
            status = 2;
            if (moreResults) {
               status |= 8;
            }
            writer.E(status);
            writer.E(warnings);
            if (message == null) {
               message = string.Format("Records: {0} Warnings: {1}", (object)affectedRows, (object)warnings);
            }
            writer.Q(message, charsetId);
            packet = writer.Rk(sequence);
         }catch (System.IO.IOException) {
            // If writing fails, a fixed prebuilt packet is returned, whatever the sequence number
            // and counts were.
            packet = pWp.DefaultOkPacket;
         }
         return packet;
      }

      /// <summary>
      /// Writes an error packet: marker byte 255, the error's code u(), byte 35, then f() and A()
      /// in the result charset. If writing fails, a fixed prebuilt packet is returned in its place.
      /// </summary>
      public byte[] r(byte sequence, XSR error) {
         pWG writer = new pWG();
         int charsetId = this.GetResultCharsetId();
         try {
            writer.p(255);
            writer.E(error.u());
            writer.p(35);
            writer.Q(error.f(), charsetId);
            writer.f(error.A(), charsetId);
            return writer.Rk(sequence);
         }catch (System.IO.IOException) {
            return pWp.DefaultErrorPacket;
         }
      }

      /// <summary>
      /// Writes the reply to a prepare request: a header packet with the statement id, column count
      /// and parameter count, then the parameter definitions ending in EOF and the column
      /// definitions ending in EOF. A block is written only when its count is above zero. The
      /// sequence number is a local copy, so the caller's counter moves by one only.
      /// </summary>
      public void v(pWq output, byte sequence, XSU statement, bool moreResults) {
         pWG writer = new pWG();
         int charsetId = this.GetResultCharsetId();
         try {
            writer.p(0);
            writer.G(statement.j());
            writer.E(statement.D());
            writer.E(statement.v());
            writer.p(0);
            writer.E(0);
            output.RM(writer.Rk(sequence++));
         }catch (System.IO.IOException ex) {
            throw new XZS(3, XTv.c(ex));
         }
         try {
            if (statement.v() > 0) {
               for (int i = 0; i < statement.v(); i++) {
                  XSi parameter = statement.c(i);
                  output.RM(this.CreateFieldPacket(sequence++, parameter, "", false));
               }
               output.RM(this.CreateEofPacket(sequence++, 0, 0, moreResults));
            }
            if (statement.D() > 0) {
               for (int i = 0; i < statement.D(); i++) {
                  XSi column = statement.j(i);
                  output.RM(this.CreateFieldPacket(sequence++, column, "", false));
               }
               output.RM(this.CreateEofPacket(sequence++, 0, 0, moreResults));
            }
         }catch (System.IO.IOException ex) {
            throw new XZS(3, XTv.c(ex));
         }
      }

      /// <summary>
      /// Writes a whole result set: a header with the column count, one definition packet per
      /// column, EOF, then the rows and a final EOF. It advances sequence[0] for every packet
      /// except the final EOF, and c's loop then counts that one.
      /// </summary>
      private void WriteResultSet(pWq output, byte[] sequence, XST resultSet, bool moreResults) {
         if (resultSet == null) {
            throw new XZS(3, XSY.p("The data packet cannot be null."));
         }
         try {
            output.RM(this.CreateResultSetHeader(sequence[0]++, resultSet.l(), (int[])null));
            for (int i = 0; i < resultSet.l(); i++) {
               XSi column = resultSet.y(i);
               output.RM(this.CreateFieldPacket(sequence[0]++, column, resultSet.w(), false));
            }
            output.RM(this.CreateEofPacket(sequence[0]++, 0, 0, moreResults));
            // When j() is true, rows are streamed by calling G() until it returns false and read
            // as the current row (index -1); otherwise rows 0 to v()-1 are read by index.
            if (resultSet.j()) {
               while (resultSet.G()) {
                  // On cancel the flag is cleared and the rows stop. Packets already queued stay
                  // in the output and the closing EOF is still written.
                  if (this.cancelled) {
                     this.cancelled = false;
                     break;
                  }
                  output.RM(this.CreateRowPacket(sequence[0]++, resultSet, -1));
               }
            }else {
               for (int i = 0; i < resultSet.v(); i++) {
                  output.RM(this.CreateRowPacket(sequence[0]++, resultSet, i));
               }
            }
            output.RM(this.CreateEofPacket(sequence[0], 0, 0, moreResults));
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating EOF packet."));
         }
      }

      /// <summary>
      /// Writes column definitions with their default-value bytes and a closing EOF, taking the
      /// schema from the current database; used for results that carry fields without rows.
      /// </summary>
      private void WriteFields(pWq output, byte sequence, XSb fields, bool moreResults) {
         try {
            for (int i = 0; i < fields.r(); i++) {
               XSi column = fields.H(i);
               output.RM(this.CreateFieldPacket(sequence++, column, (string)null, true));
            }
            output.RM(this.CreateEofPacket(sequence++, 0, 0, moreResults));
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating field packet."));
         }
      }

      private byte[] CreateResultSetHeader(byte sequence, int columnCount, int[] extra) {
         pWG writer = new pWG();
         byte[] packet;
         try {
            writer.K((long)columnCount);
            // The second count is written only when the array holds exactly one element; a null or
            // other-length array writes the column count alone.
            if (!(extra == null || extra.Length != 1)) {
               writer.K((long)extra[0]);
            }
            packet = writer.Rk(sequence);
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating result set header packet."));
         }
         return packet;
      }

      /// <summary>
      /// Writes a column definition packet: the literal "def", the schema, then four names from the
      /// column, a 12, the column's j() as a 16-bit value and X(), the type, gy() and gg(). A null
      /// schema uses the current database, while "" writes an empty schema. Type 16 is written as
      /// 3. withDefault appends two extra bytes.
      /// </summary>
      private byte[] CreateFieldPacket(byte sequence, XSi column, string schema, bool withDefault) {
         pWG writer = new pWG();
         int charsetId = this.GetResultCharsetId();
         string schemaName = schema == null ? this.currentDatabase : schema;
         int type;
         byte[] packet;
         try {
            writer.o("def", charsetId);
            writer.o(schemaName, charsetId);
            writer.o(column.u(), charsetId);
            writer.o(column.S(), charsetId);
            writer.o(column.Q(), charsetId);
            writer.o(column.N(), charsetId);
            writer.p(12);
            writer.E(column.j());
            writer.G(column.X());
            type = column.f();
            if (type == 16) {
               type = 3;
            }
            writer.p(type);
            writer.E(column.gy());
            writer.p(column.gg());
            writer.E(0);
            if (withDefault) {
               writer.p(1);
               writer.p(48);
            }
            packet = writer.Rk(sequence);
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating field packet."));
         }
         return packet;
      }

      /// <summary>
      /// Writes an EOF packet: marker 254, the warning count and the status, with bit 8 added when
      /// more results follow.
      /// </summary>
      private byte[] CreateEofPacket(byte sequence, int warnings, int status, bool moreResults) {
         pWG writer = new pWG();
         byte[] packet;
         try {
            writer.p(254);
            writer.E(warnings);
            if (moreResults) {
               status |= 8;
            }
            writer.E(status);
            packet = writer.Rk(sequence);
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating EOF packet."));
         }
         return packet;
      }

      /// <summary>
      /// Writes one row. For binary result sets it writes a 0 byte, a null bitmap and the non-null
      /// values in their typed forms from XSv.j, always reading the current row (-1). For text ones
      /// each value, read at rowIndex, is written as a string, and a null is written with the
      /// no-argument K().
      /// </summary>
      private byte[] CreateRowPacket(byte sequence, XST resultSet, int rowIndex) {
         pWG writer = new pWG();
         int charsetId = this.GetResultCharsetId();
         bool binary = resultSet.o();
         int nullBitmapLength;
         XSi column;
         string value;
         byte[] packet;
         try {
            if (binary) {
               writer.p(0);
               // The bitmap starts at bit 2, so column i uses bit i + 2. With 7 columns the length
               // is (7 + 7 + 2) / 8 = 2 bytes, and column 6 sets byte 1, bit 0.
               nullBitmapLength = (resultSet.l() + 7 + 2) / 8;
               byte[] nullBitmap = new byte[nullBitmapLength];
               for (int i = 0; i < resultSet.l(); i++) {
                  if (resultSet.f(-1, i) == null) {
                     nullBitmap[(i + 2) / 8] |= (byte)(1 << ((i + 2) % 8));
                  }
               }
               writer.RM(nullBitmap);
            }
            for (int i = 0; i < resultSet.l(); i++) {
               column = resultSet.y(i);
               if (binary) {
                  value = resultSet.f(-1, i);
                  if (value != null) {
                     XSv.j(column.f(), writer, charsetId, value);
                  }
               }else {
                  value = resultSet.f(rowIndex, i);
                  if (value == null) {
                     writer.K();
                  }else {
                     writer.o(value, charsetId);
                  }
               }
            }
            packet = writer.Rk(sequence);
         }catch (System.IO.IOException) {
            throw new XZS(3, XSY.p("Error creating data packet."));
         }
         return packet;
      }

      private byte[] CreateSeedStart() {
         // The two random seed parts are 8 and 12 bytes long; A joins them into the 20-byte seed
         // it stores.
         byte[] seed = pOD.i(8);
         return seed;
      }

      private byte[] CreateSeedEnd() {
         byte[] seed = pOD.i(12);
         return seed;
      }

      /// <summary>
      /// Charset of incoming text, from property F (set by N); a missing or unknown name falls back
      /// to latin1.
      /// </summary>
      private int GetClientCharsetId() {
         pWJ properties = this.GetProperties();
         string charsetName = properties.p(pWJ.F);
         XSe charset = XSe.D(charsetName);
         if (charset == null) {
            charset = pWp.Latin1Charset;
         }
         return charset.K();
      }

      /// <summary>
      /// Charset for outgoing text, from property A, or from S when A is null or empty; an unknown
      /// name falls back to latin1.
      /// </summary>
      private int GetResultCharsetId() {
         pWJ properties = this.GetProperties();
         string charsetName = properties.p(pWJ.A);
         XSe charset;
         bool hasName = charsetName != null && charsetName.Length > 0;
         if (!hasName) {
            charsetName = properties.p(pWJ.S);
         }
         charset = XSe.D(charsetName);
         if (charset == null) {
            charset = pWp.Latin1Charset;
         }
         return charset.K();
      }

      private pWJ GetProperties() {
         pWJ properties = this.connection.K();
         return properties;
      }

      /// <summary>
      /// Runs one command by its number and returns an XSl, XSN, XST, XSb, XSU or XSK result, an
      /// object[] of them, or an XSR error. Any exception thrown inside, including XSF from the
      /// statement handlers, is turned into an XSR.c error and returned. Numbers not listed get a
      /// "not supported" error.
      /// </summary>
      private object ExecuteCommand(XZC command, int charsetId) {
         int commandType = command.j();
         object result;
         try {
            switch (commandType) {
            case 1:
               // Calls connection.D() and then answers with a plain OK.
               this.connection.D();
               result = new XSl();
               break;
            case 2:
               result = this.UseDatabase(command.H());
               break;
            case 3: {
               // Splits the text into one or more statements. Each one is checked and run with its
               // own executor, so one request can yield several results.
               XZA[] statements = XZA.p(command.H(), this.connection.l(), this.currentDatabase);
               object[] results = new object[statements.Length];
               for (int i = 0; i < statements.Length; i++) {
                  XZp executor = this.connection.RB();
                  YY statement = statements[i].N;
                  string operation = this.GetOperationName(statement);
                  string tableName = statement.O;
                  string database = this.currentDatabase;
                  XMv schema = null;
                  if (statement is XZF) {
                     string schemaName = ((XZF)statement).RR();
                     // A schema named in the statement replaces the current database for that
                     // statement only.
                     if (!(schemaName == null || !(schemaName.Length > 0))) {
                        database = schemaName;
                     }
                     // A statement that needs a database (RM()) fails when none is current or
                     // named. The early return skips the results of any statements before it.
                     if (pWe.E(database) && ((XZF)statement).RM()) {
                        return XSR.c.b(XSY.p("No database selected."));
                     }
                     // For INFORMATION_SCHEMA queries, a table_schema value taken from the
                     // statement's o is looked up as a schema, whose catalog and name then fill
                     // the context below.
                     if (!(schemaName == null || !XFY.i(schemaName, "INFORMATION_SCHEMA") || statements[i].N == null)) {
                        string tableSchema = XZY.Q(statements[i].N.o, "table_schema", null);
                        if (tableSchema != null) {
                           schema = this.connection.m(tableSchema);
                        }
                     }
                  }
                  if (statement is XZN && ((XZN)statement).j() == 10) {
                     this.connection.hA();
                  }
                  XZM context = this.CreateContext(database);
                  if (schema != null) {
                     // The schema's catalog is used only when the context has none; its name is
                     // always set.
                     if (context.N() == null) {
                        context.f(schema.i());
                     }
                     context.l(schema.l());
                  }
                  executor.v(this.connection, context);
                  // XZH statements change the database, and XZD statements go through executor.H.
                  // Either result skips the permission check below, which applies only while
                  // results[i] is still null.
                  if (statement is XZH) {
                     results[i] = this.UseDatabase(((XZH)statement).v());
                  }else if (statement is XZD) {
                     results[i] = executor.H(statements[i].Q(), (XZD)statement);
                  }
                  if (results[i] == null) {
                     bool isInformationSchema = false;
                     // INFORMATION_SCHEMA is exempt from the permission check, matched by XFY.i
                     // against the database name.
                     if (!(database == null || !XFY.i(database, "INFORMATION_SCHEMA"))) {
                        isInformationSchema = true;
                     }
                     if (!isInformationSchema && !this.connection.o(operation, database, tableName)) {
                        object[] args = new object[1];
                        args[0] = operation;
                        return XSR.l.b(XSY.p("The operation '{0}' is denied by server.", args));
                     }
                     results[i] = executor.G(statements[i], charsetId);
                  }
               }
               // A single statement returns its bare result rather than a one-element array.
               if (results.Length == 1) {
                  result = results[0];
               }else {
                  result = results;
               }
               break;
            }
            case 4: {
               string tableName = command.H();
               // The field-list request needs the METADATA permission on the named table in the
               // current database.
               if (!this.connection.o(pWp.MetadataOperation, this.currentDatabase, tableName)) {
                  object[] args = new object[1];
                  args[0] = pWp.MetadataOperation;
                  result = XSR.l.b(XSY.p("The operation '{0}' is denied by server.", args));
               }else {
                  XZp executor = this.connection.RB();
                  executor.v(this.connection, this.CreateContext(this.currentDatabase));
                  result = executor.tL(tableName, command.b(), charsetId);
               }
               break;
            }
            case 14:
               result = new XSl();
               break;
            case 22:
               result = this.PrepareStatement(command.H(), charsetId);
               break;
            case 23:
               result = this.ExecuteStatement(command, charsetId);
               break;
            case 25:
               result = this.CloseStatement(command.y(), charsetId);
               break;
            case 24:
               result = this.SendLongData(command.y(), (int)command.K(), command.v(), charsetId);
               break;
            case 26:
               result = this.ResetStatement(command.y());
               break;
            // These command numbers get a plain OK with no other action.
            case 0:
            case 11:
            case 15:
            case 16:
            case 20:
               result = new XSl();
               break;
            case 27:
               // The option value is ignored; the reply is an EOF with no warnings and zero
               // status.
               result = this.SetOption(command.S());
               break;
            default: {
               object[] args = new object[1];
               args[0] = commandType;
               result = XSR.c.b(XSY.p("The command '{0}' is not supported.", args));
               break;
            }
            }
         }catch (Exception ex) {
            result = XSR.c.b(XTv.c(ex));
         }
         return result;
      }

      /// <summary>
      /// Builds an execution context for a database. The catalog is taken from the schema found by
      /// name; INFORMATION_SCHEMA with no schema found uses the current catalog, and anything else
      /// uses null. A null database falls back to the current one only after the catalog has been
      /// chosen, so it gets a null catalog unless connection.m(null) finds a schema.
      /// </summary>
      private XZM CreateContext(string database) {
         string catalog = this.currentCatalog;
         XMv schema = this.connection.m(database);
         if (schema != null) {
            catalog = schema.i();
         }else if (!(database == null || !XFY.i(database, "INFORMATION_SCHEMA"))) {
            catalog = this.currentCatalog;
         }else {
            catalog = null;
         }
         if (database == null) {
            database = this.currentDatabase;
         }
         XZM context = new XZM(this.connection.hK(), this.connection.l(), database, catalog, this.connection.A(), this.connection.K(), this.connection.z(), this.connection.j());
         return context;
      }

      /// <summary>
      /// Maps a statement type to the operation name given to the permission check; types not
      /// listed, including null, count as METADATA.
      /// </summary>
      private string GetOperationName(YY statement) {
         string operation;
         if (statement is MM || statement is XZv) {
            operation = pWp.SelectOperation;
         }else if (statement is MC) {
            operation = pWp.DeleteOperation;
         }else if (statement is MU) {
            operation = pWp.InsertOperation;
         }else if (statement is SX) {
            operation = pWp.UpdateOperation;
         }else {
            operation = pWp.MetadataOperation;
         }
         return operation;
      }

      /// <summary>
      /// Parses one statement and prepares it. A parse failure returns a syntax error naming XSA.b
      /// and the SQL. The same database, INFORMATION_SCHEMA and permission rules as queries apply.
      /// Only a prepare that yields an XSU is kept in preparedStatements; any other result is
      /// replaced by a "not supported" error.
      /// </summary>
      private object PrepareStatement(string sql, int charsetId) {
         XZA parsed = null;
         YY statement;
         string operation;
         string tableName;
         bool isInformationSchema;
         string schemaName;
         string database;
         XZq prepared;
         XZM context;
         object result;
         object[] args;
         try {
            parsed = XZA.l(sql, this.connection.l(), this.currentDatabase);
         }catch (Exception) {
            args = new object[2];
            args[0] = XSA.b;
            args[1] = sql;
            return XSR.D.b(XSY.p("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", args));
         }
         statement = parsed == null ? null : parsed.N;
         operation = this.GetOperationName(statement);
         tableName = statement == null ? null : statement.O;
         isInformationSchema = false;
         schemaName = parsed.r();
         if (!(schemaName == null || !XFY.i(schemaName, "INFORMATION_SCHEMA"))) {
            isInformationSchema = true;
         }
         database = this.currentDatabase;
         if (!(schemaName == null || !(schemaName.Length > 0))) {
            database = schemaName;
         }
         if (statement is XZF) {
            if (pWe.E(database) && ((XZF)statement).RM()) {
               return XSR.c.b(XSY.p("No database selected."));
            }
         }
         prepared = this.connection.RL();
         context = this.CreateContext(database);
         prepared.j(this.connection, context);
         if (!isInformationSchema && !this.connection.o(operation, database, tableName)) {
            args = new object[1];
            args[0] = operation;
            result = XSR.l.b(XSY.p("The operation '{0}' is denied by server.", args));
         }else {
            result = prepared.b(parsed, charsetId);
            if (result is XSU) {
               this.preparedStatements.Add((object)prepared);
            }else {
               args = new object[1];
               args[0] = sql;
               result = XSR.S.b(XSY.p("The SQL statement '{0}' is not supported.", args));
            }
         }
         return result;
      }

      /// <summary>
      /// Runs a prepared statement with parameters read from the packet body: flags, an iteration
      /// count, a null bitmap of (n + 7) / 8 bytes, a new-types flag, optional 16-bit types and
      /// then the values. When the flag is not 1, the types stored on the statement are used. A
      /// missing statement or read error throws XSF, which ExecuteCommand turns into an error
      /// result.
      /// </summary>
      private object ExecuteStatement(XZC command, int charsetId) {
         long statementId = command.y();
         XZq statement = this.FindStatement(statementId);
         pWW reader;
         int parameterCount;
         int clientCharsetId;
         int flags;
         int iterationCount;
         int[] types;
         object[] values;
         int nullBitmap;
         int newParametersBound;
         bool isNull;
         object result;
         if (statement == null) {
            throw new XSF(3, XSY.p("No prepared SQL statement."));
         }
         reader = new pWW(command.v());
         parameterCount = statement.D();
         clientCharsetId = this.GetClientCharsetId();
         try {
            flags = reader.T();
            iterationCount = reader.m();
            types = null;
            values = null;
            if (parameterCount > 0) {
               nullBitmap = reader.j((parameterCount + 7) / 8);
               newParametersBound = reader.T();
               types = statement.m();
               if (newParametersBound == 1) {
                  types = new int[parameterCount];
                  for (int i = 0; i < parameterCount; i++) {
                     // The top bit of each 16-bit type is cleared; 0x8001 gives 1.
                     types[i] = reader.K() & 32767;
                  }
               }
               values = new object[parameterCount];
               for (int i = 0; i < parameterCount; i++) {
                  // Bits are taken lowest first and shifted out one per parameter, so a bitmap of
                  // 0b101 marks parameters 0 and 2 as null.
                  isNull = (nullBitmap & 1) > 0;
                  // For parameters where RM(i) is true nothing is read from the packet and the
                  // value stays null.
                  if (!statement.RM(i)) {
                     values[i] = isNull ? null : XSv.S(types[i], reader, clientCharsetId);
                  }
                  nullBitmap >>= 1;
               }
            }
            result = statement.G(types, values, this.GetClientCharsetId(), charsetId);
         }catch (System.IO.IOException ex) {
            throw new XSF(-1, XTv.c(ex));
         }
         return result;
      }

      private object CloseStatement(long statementId, int charsetId) {
         XZq statement = this.FindStatement(statementId);
         if (statement == null) {
            throw new XSF(3, XSY.p("No prepared SQL statement."));
         }
         // Removing the statement means later execute, reset or long-data commands with this id
         // fail with "No prepared SQL statement."
         this.preparedStatements.Remove((object)statement);
         object result = new XSK();
         return result;
      }

      private object SendLongData(long statementId, int parameterIndex, byte[] data, int charsetId) {
         XZq statement = this.FindStatement(statementId);
         if (statement == null) {
            throw new XSF(3, XSY.p("No prepared SQL statement."));
         }
         // Passes the chunk to the statement by parameter index and answers with XSK.
         statement.Q(parameterIndex, data);
         object result = new XSK();
         return result;
      }

      private object ResetStatement(long statementId) {
         XZq statement = this.FindStatement(statementId);
         if (statement == null) {
            throw new XSF(3, XSY.p("No prepared SQL statement."));
         }
         statement.y();
         object result = new XSl();
         return result;
      }

      /// <summary>
      /// Linear search by statement id; the first match wins and null means not found.
      /// </summary>
      private XZq FindStatement(long statementId) {
         for (int i = 0; i < this.preparedStatements.c(); i++) {
            XZq statement = (XZq)this.preparedStatements.K(i);
            if (statement.l() == statementId) {
               return statement;
            }
         }
         return null;
      }

      private object SetOption(short option) {
         object result = new XSN(0, 0);
         return result;
      }

      /// <summary>
      /// Changes the current database after a METADATA permission check. It answers with an OK
      /// carrying "Database Changed." or an error holding ChangeDatabase's message.
      /// </summary>
      private object UseDatabase(string database) {
         string message;
         object result;
         if (this.connection.o(pWp.MetadataOperation, database, null)) {
            message = this.ChangeDatabase(database);
            if (message == null) {
               result = new XSl(0, 0, 0, XSY.p("Database Changed."));
            }else {
               result = XSR.J.b(message);
            }
         }else {
            object[] args = new object[1];
            args[0] = pWp.MetadataOperation;
            result = XSR.l.b(XSY.p("The operation '{0}' is denied by server.", args));
         }
         return result;
      }

      /// <summary>
      /// Returns null on success or an "Unknown database" message. The current database is set to
      /// the schema's own name l(), not the argument, along with its catalog. connection.hT() runs
      /// first even when the name turns out to be unknown.
      /// </summary>
      private string ChangeDatabase(string database) {
         this.connection.hT();
         XMv schema = this.connection.m(database);
         string message;
         if (schema != null) {
            this.currentDatabase = schema.l();
            this.currentCatalog = schema.i();
            message = null;
         }else {
            object[] args = new object[1];
            args[0] = database;
            message = XSY.p("Unknown database '{0}'.", args);
         }
         return message;
      }

      private void Notify(object result) {
         this.connection.N(result);
      }

      /// <summary>
      /// Accepts only the five XSC plugin names, compared with XFY.i; null is never supported.
      /// </summary>
      private bool IsSupportedAuthPlugin(string name) {
         bool supported;
         if (name != null) {
            supported = XFY.i(name, XSC.R) || XFY.i(name, XSC.a) || XFY.i(name, XSC.o) || XFY.i(name, XSC.K) || XFY.i(name, XSC.B);
         }else {
            supported = false;
         }
         return supported;
      }

      private static byte[] DefaultOkPacket = new byte[] {
         7, 0, 0, 2, 0, 0, 0, 2, 0, 0,
         0
      };

      private static byte[] DefaultErrorPacket = new byte[] {
         10, 0, 0, 1, 0xFF, 0x17, 4, 35, 48, 56, 
         0x53, 48, 49, 0
      };

      /// <summary>
      /// Public wildcard strings; no method in this class reads them.
      /// </summary>
      public static string s = "_";

      public static string cln = "%";

      /// <summary>
      /// Operation names passed to connection.o for permission checks and shown in "denied"
      /// messages.
      /// </summary>
      private static string SelectOperation = "SELECT";

      private static string InsertOperation = "INSERT";

      private static string UpdateOperation = "UPDATE";

      private static string DeleteOperation = "DELETE";

      private static string MetadataOperation = "METADATA";

      /// <summary>
      /// Charsets resolved once by name: UTF-8 is announced in the handshake, and latin1 encodes
      /// handshake strings and is the fallback when a charset name is unknown.
      /// </summary>
      private static XSe Utf8Charset = XSe.D("utf8");

      private static XSe Latin1Charset = XSe.D("latin1");
   }

}

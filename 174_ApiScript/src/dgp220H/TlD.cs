/*
 * Represents one DNS resource record, built from raw packet bytes at an offset, from a
 * space-separated text line, or from a list of already decoded values. A static table indexed by
 * record type number supplies the type name and the ordered field names, and Q, D() and f read
 * from it. A caller selects a field with L and then reads it with h or G. v decodes that field
 * into the shared buffer only while the buffer is empty, so the result stays cached until L
 * selects a different field and clears it.
 */
using System;
using System.Collections;

namespace dgp220H {  internal sealed class TlD : TXZ {

  // Reference to all defined DNS records.
  private static Tls[] RecordTypes;

  // Fill the table of known DNS record types.
  static TlD() {
    // Slot i describes type number i; numbers without an entry, such as 22 to 27, stay null and
    // are treated as unknown types.
    RecordTypes = new Tls[256];
    int i;
    for (i = 0; i < 256; i++) {
      RecordTypes[i] = null;
    }
    RecordTypes[1] = new Tls("A", new string[] {"ADDRESS"});
    RecordTypes[2] = new Tls("NS", new string[] {"DNAME"});
    RecordTypes[3] = new Tls("MD", new string[] {"MADNAME"});
    RecordTypes[4] = new Tls("MF", new string[] {"MADNAME"});
    RecordTypes[5] = new Tls("CNAME", new string[] {"CNAME"});
    RecordTypes[6] = new Tls("SOA", new string[] {"MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM"});
    RecordTypes[7] = new Tls("MB", new string[] {"MADNAME"});
    RecordTypes[8] = new Tls("MG", new string[] {"MGMNAME"});
    RecordTypes[9] = new Tls("MR", new string[] {"NEWNAME"});
    RecordTypes[10] = new Tls("NULL", new string[] {});
    RecordTypes[11] = new Tls("WKS", new string[] {"ADDRESS", "PROTOCOL", "SERVICEMAP"});
    RecordTypes[12] = new Tls("PTR", new string[] {"PTRDNAME"});
    RecordTypes[13] = new Tls("HINFO", new string[] {"CPU", "OS"});
    RecordTypes[14] = new Tls("MINFO", new string[] {"RMAILBX", "EMAILBX"});
    RecordTypes[15] = new Tls("MX", new string[] {"PREFERENCE", "EXCHANGE"});
    RecordTypes[16] = new Tls("TXT", new string[] {"TXT"});
    RecordTypes[17] = new Tls("RP", new string[] {"MBOXDNAME", "TXTDNAME"});
    RecordTypes[18] = new Tls("AFSDB", new string[] {"SUBTYPE", "HOSTNAME"});
    RecordTypes[19] = new Tls("X25", new string[] {"PSDNADDRESS"});
    RecordTypes[20] = new Tls("ISDN", new string[] {"ISDNADDRESS"});
    RecordTypes[21] = new Tls("RT", new string[] {"PREFERENCE", "INTERMEDIATE"});
    RecordTypes[28] = new Tls("AAAA", new string[] {"ADDRESS"});
    RecordTypes[33] = new Tls("SRV", new string[] {"PRIORITY", "WEIGHT", "PORT", "TARGET"});
    RecordTypes[35] = new Tls("NAPTR", new string[] {"ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"});
    RecordTypes[37] = new Tls("CERT", new string[] {"TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"});
    RecordTypes[38] = new Tls("A6", new string[] {"PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME"});
    RecordTypes[39] = new Tls("DNAME", new string[] {"DNAME"});
  }

  // Default constructor and constructors for records taken from a raw packet,
  // from text or from a list of values.
  public TlD() {
  }

  /// <summary>
  /// Packet form: offset is where the record data starts, and length is the data length, which the
  /// CERT case uses to size the certificate.
  /// </summary>
  public TlD(byte[] data, int offset, int length, string host, int ttl, int type) {
    packet = data;
    recordOffset = offset;
    this.host = host;
    this.ttl = ttl;
    recordType = type;
    dataLength = length;
  }

  /// <summary>
  /// Text form: a non-null packet is what separates packet records from the others, so X, n and R
  /// return the text values while packet stays null.
  /// </summary>
  public TlD(string host, int type, int ttl, string text) {
    textHost = host;
    textType = type;
    textTtl = ttl;
    this.text = text;
  }

  public TlD(ArrayList list, int length, string host, int ttl, int type) {
    values = list;
    this.host = host;
    this.ttl = ttl;
    recordType = type;
    dataLength = length;
  }

  // Return the address or host name.
  public string X() {
    string str = packet == null ? textHost : host;
    return str;
  }

  // Whether the record type is a known one.
  private Boolean IsKnownType() {
    // Type 0 and anything outside 1..255 count as unknown, which keeps the table lookups below in
    // range.
    Boolean b = R() > 0 && R() < 256 && RecordTypes[R()] != null;
    return b;
  }

  // Return the number of fields in a resource record.
  public int Q() {
    // An unknown type reports zero fields, so L rejects every index for it.
    int i = IsKnownType() ? RecordTypes[R()].A : 0;
    return i;
  }

  // Select a certain field for retrieval.
  public void L(int n) {
    // Error 221 is raised for an out-of-range index. Choosing the index that is already selected
    // keeps the cached buffer, while a new index clears it so the next read decodes again.
    if (n < 0 || n >= Q()) {
      throw new TNK(221, "Field index out of range.");
    }
    if (selectedField != n) {
      selectedField = n;
      buffer.R();
    }
  }

  // Name of selected field (according to DNS record type). This function
  // is useful in knowing in what order you receive certain fields.
  public string D() {
    string str = IsKnownType() ? RecordTypes[R()].Y[selectedField] : "";
    return str;
  }

  // Resource record time to live.
  public int n() {
    int i = packet == null ? textTtl : ttl;
    return i;
  }

  // Resource record type.
  public int R() {
    int i = packet == null ? textType : recordType;
    return i;
  }

  // Name of the resource record type.
  public string f() {
    string str = IsKnownType() ? RecordTypes[R()].B : "";
    return str;
  }

  // Get selected field by its specifications.
  public byte[] h() {
    byte[] b = v(selectedField);
    return b;
  }

  /// <summary>
  /// Decodes from the values list. For WKS and SRV, index 0 is a string and later entries are a
  /// byte (WKS) or an int (SRV). These two return fresh bytes and never fill the buffer; every
  /// other type caches the value's ToString in the buffer.
  /// </summary>
  public byte[] D(int index) {
    if (buffer.U() == 0) {
      TDc ba = new TDc();
      switch (recordType) {
        case 11: {
          if (index == 0) {
            ba.f((string) values[index]);
          }
          else {
            ba.Y((byte) values[index]);
          }
          return ba.Y();
        }
        case 33: {
          if (index == 0) {
            ba.f((string) values[index]);
          }
          else {
            ba.S((int) values[index]);
          }
          return ba.Y();
        }
        default: {
          buffer.f(values[index].ToString());
          break;
        }
      }
    }
    return buffer.Y();
  }

  /// <summary>
  /// Writes two bytes as one lowercase hex group without leading zeros, but always writes the last
  /// nibble. For example, 0x0d,0xb8 gives "db8", 0x00,0x01 gives "1" and 0x00,0x00 gives "0".
  /// </summary>
  private void AppendHexGroup(TDc to, byte[] e, int s) {
    byte[] hexDigits = new byte[] {(byte) '0', (byte) '1', (byte) '2', (byte) '3', (byte) '4',
              (byte) '5', (byte) '6', (byte) '7', (byte) '8', (byte) '9', (byte) 'a',
              (byte) 'b', (byte) 'c', (byte) 'd', (byte) 'e', (byte) 'f'};
    if ((e[s] & 0xF0) != 0) {
      to.S(hexDigits[(e[s] >> 4) & 0x0F]);
    }
    if (((e[s] & 0xF0) != 0) || ((e[s] & 0x0F) != 0)) {
      to.S(hexDigits[e[s] & 0x0F]);
    }
    if (((e[s] & 0xFF) != 0) || ((e[s + 1] & 0xF0) != 0)) {
      to.S(hexDigits[(e[s + 1] >> 4) & 0x0F]);
    }
    to.S(hexDigits[e[s + 1] & 0x0F]);
  }

  // Get a packet field (formatted as a string) by its index and the record type.
  public byte[] v(int index) {
    // A non-empty values list takes priority over both the text and the packet sources.
    if (values.Count > 0) {
      return D(index);
    }
    if (packet == null) {
      if (buffer.U() == 0) {
        string[] b = TDD.Pd(text, " ");
        // A negative index, such as the initial selectedField of -1, takes the last
        // space-separated token.
        string mp = (index >= 0) ? b[index] : b[b.Length - 1];
        buffer.h(TDD.PQ(mp, new char[] {'.'}));
      }
      return buffer.Y();
    }
    if (buffer.U() == 0) {
      // Offset from the resource record header.
      int pos = recordOffset;
      // Multi-field types decode fields in order from the start of the data so that pos reaches
      // the requested field. Each later field clears the buffer first, or ReadName clears it, so
      // only the requested field remains. With index -1, none of the early breaks match and the
      // last field is left.
      switch (recordType) {
        case 1: { // A
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255)))).Y((byte) '.');
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255)))).Y((byte) '.');
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255)))).Y((byte) '.');
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255))));
          break;
        }
        case 2:  // NS
        case 3:  // MD
        case 4:  // MF
        case 5: // CNAME
        case 7: // MB
        case 8: // MG
        case 9: { // MR
          pos = ReadName(packet, pos, buffer) /* DNAME */;
          break;
        }
        case 12: { // PTR
          pos = ReadName(packet, pos, buffer) /* PTR DNAME */;
          break;
        }
        case 19: { // X25
          pos = ReadName(packet, pos, buffer) /* PSDN Address */;
          break;
        }
        case 20: { // ISDN
          pos = ReadName(packet, pos, buffer) /* ISDN Address */;
          break;
        }
        case 39: { // DNAME
          pos = ReadName(packet, pos, buffer) /* DNAME */;
          break;
        }
        case 28: { // AAAA
          byte[] COLON = TDD.nR(":");
          byte[] DOUBLE_COLON = TDD.nR("::");
          // Find the longest sequence of zeros (with length >= 2)
          int l = pos;
          int s_start = -1;
          int s_len = 0;
          int curr_start = -1;
          int curr_len = 0;
          // Scans the eight 16-bit groups for zero runs. The comparison is strictly greater, so on
          // a tie the earliest run wins.
          for (int i = 0; i < 8; i++) {
            if ((packet[l + i * 2] == 0) && (packet[l + i * 2 + 1] == 0)) {
              if (curr_start == -1) {
                curr_start = i;
                curr_len = 1;
              }
              else {
                curr_len++;
              }
            }
            else {
              if (curr_start != -1) {
                if ((s_start == -1) || (curr_len > s_len)) {
                  s_start = curr_start;
                  s_len = curr_len;
                }
                curr_start = -1;
              }
            }
          }
          if (curr_start != -1) {
            if ((s_start == -1) || (curr_len > s_len)) {
              s_start = curr_start;
              s_len = curr_len;
            }
          }
          // According to rfc5952 zeros strings should have length >= 2
          if (s_start != -1 && s_len < 2) {
            s_start = -1;
          }
          // According to rfc5952 it is necessary to present ::ffff:a.b.c.d format
          if ((s_start == 0 && (s_len == 6 || (s_len == 5 && packet[l + 10] == (byte)0xff && packet[l + 10 + 1] == (byte)0xff)))) {
            buffer.R(DOUBLE_COLON);
            if (s_len == 5) {
              buffer.R(TDD.nR("0"));
            }
            buffer.D(TDD.nR(string.Concat((int) (packet[l + 12] & 255))));
            buffer.Y((byte) '.');
            buffer.D(TDD.nR(string.Concat((int) (packet[l + 12 + 1] & 255))));
            buffer.Y((byte) '.');
            buffer.D(TDD.nR(string.Concat((int) (packet[l + 12 + 2] & 255))));
            buffer.Y((byte) '.');
            buffer.D(TDD.nR(string.Concat((int) (packet[l + 12 + 3] & 255))));
          }
          else {
            // Reaching the run writes one colon and skips it, and the colon before the next group
            // completes the "::". For example, 2001:db8:0:0:0:0:0:1 gives "2001:db8::1". A run
            // that ends at group 8 gets its second colon here, so fe80 followed by seven zero
            // groups gives "fe80::".
            for (int i = 0; i < 8; i++) {
              if (i == s_start) {
                buffer.D(COLON);
                i += s_len;
                if (i == 8) {
                  buffer.D(COLON);
                  break;
                }
              }
              if (i != 0) {
                buffer.D(COLON);
              }
              AppendHexGroup(buffer, packet, l + i * 2);
            }
          }
          break;
        }
        case 6: { // SOA
          pos = ReadName(packet, pos, buffer) /* MNAME */;
          if (index == 0) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* RNAME */;
          if (index == 1) {
            break;
          }
          buffer.R();
          // The four bytes at pos are turned into a number by TDD.Q, and pos moves past them to
          // the next counter.
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 4)))) /* SERIAL */;
          pos += 4;
          if (index == 2) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 4)))) /* REFRESH */;
          pos += 4;
          if (index == 3) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 4)))) /* RETRY */;
          pos += 4;
          if (index == 4) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 4)))) /* EXPIRE */;
          pos += 4;
          if (index == 5) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 4)))) /* MINIMUM */;
          pos += 4;
          break;
        }
        case 16: { // TXT
          buffer.R();
          /*                                      skipping TXT length byte  */
          buffer.D(TDD.o(packet, pos + 1, packet[pos] & 255));
          pos += (packet[pos] & 255) + 1;
          break;
        }
        case 13: { // HINFO
          buffer.R();
          // HINFO holds two length-prefixed strings, CPU and then OS; the first is always decoded
          // so that pos reaches the second.
          buffer.D(TDD.o(packet, pos + 1, packet[pos] & 255));
          pos += ((packet[pos] & 255) + 1);

          if (index == 0) {
            break;
          }

          buffer.R();
          buffer.D(TDD.o(packet, pos + 1, packet[pos] & 255));
          pos += ((packet[pos] & 255) + 1);
          break;
        }
        case 14: // MINFO
        case 17: { // RP
          pos = ReadName(packet, pos, buffer) /* RMAILBX */;
          if (index == 0) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* EMAILBX */;
          break;
        }
        case 15:  // MX
        case 18: { // AFSDB
          // The 16-bit preference or subtype comes first, and the host name follows it.
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 0) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* EXCHANGE */;
          break;
        }
        case 21: { // RT
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 0) {
            break;
          }
          pos = ReadName(packet, pos, buffer);
          break;
        }
        case 11: { // WKS
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255)))).Y((byte) '.');
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255)))).Y((byte) '.');
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255)))).Y((byte) '.');
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255))));

          if (index == 0) {
            break;
          }

          buffer.R();
          buffer.D(TDD.nR(string.Concat((int) (packet[pos++] & 255))));

          if (index == 1) {
            break;
          }

          buffer.R();
          byte base_127_BITMASK_rv = 0x80;
          // The bitmap is read most significant bit first, where bit j of bitmap byte k means
          // service number 8k+j. For example, 0x40 in the first byte gives 1 and 0x80 in the
          // second gives 8. Numbers are space-separated because the buffer was cleared just
          // before.
          for (int i = 0; pos < packet.Length; pos++, i += 8) {
            for (int j = 0; j < 8; j++) {
              if ((packet[pos] & (base_127_BITMASK_rv >> j)) != 0) {
                if (buffer.U() > 0) {
                  buffer.Y((byte) ' ');
                }
                buffer.D(TDD.nR(string.Concat((int) (i + j))));
              }
            }
          }
          break;
        }
        case 33: { // SRV
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 0) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 1) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 2) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* TARGET */;
          break;
        }
        case 35: { // NAPTR
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 0) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 1) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* FLAGS */;
          if (index == 2) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* SERVICES */;
          if (index == 3) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* REGEXP */;
          if (index == 4) {
            break;
          }
          pos = ReadName(packet, pos, buffer) /* REPLACEMENT */;
          break;
        }
        case 37: { // CERT

          // rfc 4398.
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          // CERT data is type (2 bytes), key tag (2) and algorithm (1), so the certificate takes
          // the remaining dataLength - 5 bytes.
          pos += 2;
          if (index == 0) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos, 2))));
          pos += 2;
          if (index == 1) {
            break;
          }
          buffer.R();
          buffer.D(TDD.nR(string.Concat(TDD.Q(packet, pos++, 1))));
          if (index == 2) {
            break;
          }
          buffer.R();
          // L takes a start and an end position, as in AppendName, so this copies the certificate
          // bytes up to the end of the record data.
          buffer.L(packet, pos, pos + dataLength - 5);
          break;
        }

        case 38: { // A6
          // The first byte is the prefix length, ax. The address suffix that follows takes 16 - ax
          // bytes, decoded by TDD.z, and an empty string is used when that returns null.
          int ax = TDD.Q(packet, pos, 1);
          buffer.R();
          buffer.D(TDD.nR(string.Concat(ax)));
          if (index == 0) {
            break;
          }
          pos++;
          buffer.R();
          buffer.D(TDD.nR(TDD.z(packet, pos, 16 - ax) ?? ""));
          if (index == 1) {
            break;
          }
          ReadName(packet, 16, buffer);
          break;
        }
        default: {
          string error_rv = "Unknown record type (can't parse fields).";
          // Error 223 is raised when a packet record has a type this switch cannot parse.
          throw new TNK(223, error_rv);
        }
      } // switch
    }

    return buffer.Y();
  }

  public string G() {
    byte[] data = v(selectedField);
    string str;
    // Only the CERT certificate field goes through TDD.o(8, ...) before being converted to a
    // string; every other field is converted directly.
    if (recordType != 37 || selectedField != 3) {
      str = TDD.nl(data);
    }
    else {
      str = TDD.nl(TDD.o(8, data));
    }
    return str;
  }

  // Process and skip name labels and offsets.
  private static int ReadName(byte[] b, int p, TDc to) {
    // Clears the buffer so it holds only this name, then reads the name and follows any
    // compression pointers.
    to.R();
    int pos = AppendName(b, p, to, true);
    return pos;
  }

  // Handles DNS name compression and padding to calculate the starting position
  // of the next DNS block encountered in the packet being parsed.
  private static int AppendName(byte[] e, int p, TDc to, bool n) {
    return AppendName(e, p, to, n, p);
  }

  // Compression pointers may only refer to data before the start of the name
  // being read, so each followed pointer moves strictly backwards.
  private static int AppendName(byte[] e, int p, TDc to, bool n, int limit) {
    int newPos;
    // A position outside the array stops the name and reports the end of the array as the next
    // position.
    if (p >= e.Length || p < 0) {
      newPos = e.Length;
    }
    else if (e[p] == 0) {
      // A zero byte ends the name, and the position after it is returned.
      newPos = p + 1;
    }
    else if ((e[p] & 192) != 0) { /* Enable label compression. */
      // If either of the top two bits is set, the byte is read as a pointer whose 14-bit offset is
      // 256 times its low six bits plus the next byte. The pointer is followed only if it lies
      // below the limit, and the target becomes the new limit, so jumps move strictly backwards
      // and cannot loop. The name continues past the two pointer bytes whether or not the pointer
      // was followed.
      int offset = 256 * (e[p] & 63) + e[p + 1];
      if (offset < limit) {
        AppendName(e, offset, to, n, offset);
      }
      newPos = p + 2;
    }
    else {
      // Append a '.' before the next label.
      if (to.U() > 0) {
        // A dot goes before every label except the first, so the bytes 3 'w' 'w' 'w' 0 give "www"
        // and return p+5.
        to.Y((byte) '.');
      }
      to.L(e, p + 1, p + 1 + e[p]);
      if (n) { // Recursion flag.
        // With the flag set, the following labels are read as well; without it, only one label is
        // read and the position after it is returned.
        newPos = AppendName(e, p + 1 + e[p], to, n, limit);
      }
      else {
        newPos = p + 1 + e[p];
      }
    }
    return newPos;
  }

  public override Object Clone() {
    // MemberwiseClone is a shallow copy, so the clone shares the buffer, the values list and the
    // packet array with the original, and its field reads affect the same cache.
    Object c_rA = MemberwiseClone();
    return (TlD) c_rA;
  }

  /// <summary>
  /// The value -1 means no field has been chosen yet. Reading in that state takes the last text
  /// token, or the last field of a multi-field packet record.
  /// </summary>
  private int selectedField = -1;
  private byte[] packet = null;
  private int recordOffset = 0;
  private string host = "";
  private int ttl = 0;
  private int recordType = 0;
  private int dataLength = 0;
  private ArrayList values = new ArrayList();
  private string textHost = null;
  private int textType = 0;
  private int textTtl = 0;
  private string text = null;
  /// <summary>
  /// Shared output for every decode. An empty buffer means the selected field has not been decoded
  /// yet.
  /// </summary>
  private TDc buffer = new TDc();
}}

using System;
using System.Net.NetworkInformation;
using System.Net;
using dgp230B;
using System.Globalization;

namespace dgp230B {
  /// <summary>
  /// This class offers helper methods to handle their corresponding types.
  /// </summary>
  internal sealed class vNW {
    /// <summary>
    /// The reference time for a tick.
    /// </summary>
    public static readonly long dur = -(new DateTime(1970, 1, 1,
        0, 0, 0, DateTimeKind.Utc)).Ticks / TimeSpan.TicksPerMillisecond;
    /// <summary>
    /// The lock.
    /// </summary>
    private static object counterLock = new object();
    /// <summary>
    /// Next value for the counter.
    /// </summary>
    private static int counter = (new Random()).Next();
    /// <summary>
    /// The list of strings represent aggregation operators.
    /// </summary>
    public static readonly string[] M = new string[] { "AVG",
    "SUM", "MIN", "MAX", "COUNT", "COUNT_DISTINCT" };
    /// <summary>
    /// The list of strings represent index types.
    /// </summary>
    public static readonly string[] s = new string[] { "DOCUMENT",
    "TEXT" };

    /// <summary>
    /// The value for zero expression in DECIMAL.
    /// </summary>
    private static readonly decimal zero = new decimal(0);
    /// <summary>
    /// The culture info.
    /// </summary>
    public static CultureInfo m = CultureInfo.InvariantCulture;

    /// <summary>
    /// A private constructor is to avoid any one from creating an instance
    /// of this class.
    /// </summary>
    private vNW() {
    }

    /// <summary>
    /// Checks whether or not the table is a temp table by the index.
    /// </summary>
    /// <param name="table">the table</param>
    /// <returns>a flag indicating whether or not it's a temp table</returns>
    public static bool S(PcH table) {
      // Starts as true and becomes false once any index name begins with another index's name.
      Boolean result = true;
      for (int x = 0; x < table.Al().m(); x++) {
        PTG current = table.Al().f(x);

        bool match = false;
        for (int p = 0; p < table.Al().m(); p++) {
          // skip the index to check itself.
          if (p == x) {
            continue;
          }
          PTG other = table.Al().f(p);
          string name = current.U();
          // This is a prefix test with StartsWith, not equality. For example, "ab_1" matches an
          // existing "ab", which marks the table as not temporary.
          if (name.StartsWith(other.U())) {
            match = true;
            break;
          }
        }
        if (match) {
          result = false;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Checks whether or not the column is the target column in the temp index name.
    /// </summary>
    /// <param name="table">the table</param>
    /// <param name="names">the array of index names</param>
    /// <returns>a flag indicating whether or not it's in name list</returns>
    public static bool k(PcH table, string[] names) {
      // Only PLb columns count. Returns true on the first one whose name matches any entry in
      // names under Ga.uQ.
      PTb<PTG> cols = table.Al().o();
      try {
        while (cols.MoveNext()) {
          PTG col = cols.get_Current();
          if (!(col is PLb)) {
            // not primary key.
            continue;
          }

          // for every name
          bool match = false;
          for (int x = 0; x < names.Length; x++) {
            if (Ga.uQ(names[x], col.U())) {
              match = true;
              break;
            }
          }
          if (match) {
            return true;
          }
        }
      } finally {
        if (cols != null) {
          ((IDisposable)cols).Dispose();
        }
      }
      return false;
    }
    /// <summary>
    /// This method returns a unique identifier with the format [timestamp][machine id][process id][automatically
    /// increment counter].
    /// </summary>
    /// <returns>the string</returns>
    public static string q() {
      // Gets the timestamp.
      long epoch = (new DateTime(1970, 1, 1, 0, 0, 0,
          DateTimeKind.Utc)).Ticks;
      // The 12-byte layout is 4 timestamp bytes, 3 machine bytes, 2 process bytes and 3 counter
      // bytes.
      byte[] id = new byte[12];
      // get the time stamp
      ya now = ya.S();
      // Only the low 32 bits of the tick difference are kept, stored least significant byte first.
      // For example, 0x12345678 is stored as 78 56 34 12.
      int stamp = (int)(0xffffffff & (now.D() - epoch));
      id[0] = (byte) (stamp & 0xff);
      id[1] = (byte) ((stamp >> 8) & 0xff);
      id[2] = (byte) ((stamp >> 16) & 0xff);
      id[3] = (byte) ((stamp >> 24) & 0xff);

      // machine id.
      byte[] machineId = GetMachineId(GetMachineName());
      // Only the first three bytes of the machine-name digest are used.
      id[4] = machineId[0];
      id[5] = machineId[1];
      id[6] = machineId[2];

      // process id
      int processId = GetProcessId();
      // Only the low 16 bits of the process id are kept, so ids that differ by a multiple of 65536
      // give the same bytes.
      id[7] = (byte) (processId & 0xff);
      id[8] = (byte) ((processId >> 8) & 0xff);

      // counter
      int next = NextCounter();
      // Only the low 24 bits of the counter are used, so the value wraps every 16777216 ids.
      id[9] = (byte) (next & 0xff);
      id[10] = (byte) ((next >> 8) & 0xff);
      id[11] = (byte) ((next >> 16) & 0xff);

      // encode the id as a string.
      byte[] bits = Ga.wQ(id, false);
      return System.Text.Encoding.ASCII.GetString(bits);
    }

    /// <summary>
    /// Returns the schema name of the specified table.
    /// </summary>
    /// <param name="table">the table</param>
    /// <param name="info">dbinfo</param>
    /// <returns>the name</returns>
    public static string c(PcF table, vTL info) {
      // A table with no schema of its own falls back to the connection default in info.dsr.
      string f = table.c() != null ? table.c() : info.dsr;
      return f;
    }

    /// <summary>
    /// This will return the object type from the specified type key word.
    /// </summary>
    /// <param name="connection">the cnn</param>
    /// <param name="schema">the schema name, if it's null, use default catalog</param>
    /// <param name="indType">the collection type</param>
    /// <returns>the object type</returns>
    public static vNb q(MH connection, string schema, string indType) {
      // Views are looked up first, and tables only if that lookup finds nothing or throws.
      PsG views = new PsG(connection.uN(connection.NI(), schema,
          indType));
      jPX info = null;
      try {
        info = views.c(indType);
      } catch (Exception) {
      }
      if (info == null) {
        // try findall.
        PsG tables = new PsG(connection.uH(connection.NI(), schema,
            indType));
        try {
          // A failure in the table lookup means the type cannot be determined, and AH is returned
          // instead of an exception.
          info = tables.c(indType);
        } catch (Exception) {
          // unable to determine.
          return vNb.AH;
        }
        if (info == null) {
          return vNb.AH;
        }
      }
      // Maps NativeTableType to a table kind; any text not listed falls through to WH.
      string type = info.TQ("NativeTableType");
      if (Ga.uQ("View", type)) {
        return vNb.AU;
      } else if (Ga.uQ("ArrayObject", type)) {
        return vNb.LAW;
      } else if (Ga.uQ("Collection", type)) {
        return vNb.TH;
      } else {
        return vNb.WH;
      }
    }

    /// <summary>
    /// Returns the table type.
    /// </summary>
    /// <param name="type">the type.</param>
    /// <returns>the table type</returns>
    public static vNb G(string type) {
      if (Ga.uQ("View", type)) {
        return vNb.AU;
      } else if (Ga.uQ("ArrayObject", type)) {
        return vNb.LAW;
      } else if (Ga.uQ("Collection", type)) {
        return vNb.TH;
      } else if (Ga.uQ("TABLE", type)) {
        return vNb.TH;
      } else {
        return vNb.WH;
      }
    }

    /// <summary>
    /// Determines whether or not a table or a view with the specified name exists in the current database.
    /// </summary>
    /// <param name="connection">the cnn</param>
    /// <param name="isTable">a flag indicating whether or not it's a table. false means it's
    /// a view</param>
    /// <param name="schema">the schema name, if it's null, use default catalog</param>
    /// <param name="name">the table name</param>
    /// <returns>a flag indicating whether or not it exists</returns>
    public static bool q(MH connection, bool isTable, string schema, string name) {
      // list the tables or views of the schema and look for the name.
      bool exists = false;
      // Starts empty so that a schema with no entries reports false.
      jPX[] infos = new jPX[0];
      if (isTable) {
        infos = connection.uH(null, schema, null);
      } else {
        infos = connection.uN(null, schema, null);
      }
      foreach (jPX info in infos) {
        if (Ga.uQ(info.E(), name)) {
          exists = true;
          break;
        }
      }
      return exists;
    }

    /// <summary>
    /// Returns the next value of the counter. </summary>
    /// <returns> the int </returns>
    private static int NextCounter() {
      // The lock keeps concurrent callers from getting the same counter value. The counter starts
      // at a random value and wraps silently on overflow.
      lock (counterLock) {
        return ++counter;
      }
    }

    /// <summary>
    /// Returns the machine name.
    /// </summary>
    /// <returns>the machine name</returns>
    private static string GetMachineName() {
      String myDns = System.Net.Dns.GetHostName();
      return myDns;
    }

    /// <summary>
    /// Returns current process id.
    /// </summary>
    /// <returns>the process id</returns>
    private static int GetProcessId() {
      int processId = 0;
      processId = System.Diagnostics.Process.GetCurrentProcess().Id;
      return processId;
    }

    /// <summary>
    /// Returns the machine id as the md5 of the machine name, or an empty array if any exception.
    /// </summary>
    /// <param name="machineName">the machine name</param>
    /// <returns>the machine id</returns>
    private static byte[] GetMachineId(string machineName) {
      byte[] d = new byte[0];
      try {
        return f(Ga.Lk(machineName));
      } catch (Exception) {
      }
      return d;
    }

    /// <summary>
    /// Gets MD5, it returns an empty byte array if any exception.
    /// </summary>
    /// <param name="bos">the buffer</param>
    /// <returns>the md5</returns>
    public static byte[] f(byte[] bos) {
      byte[] md5 = new byte[0];
      try {
        md5 = Ga.NK("MD5", bos);
      } catch (Exception) {
      }
      return md5;
    }

    /// <summary>
    /// Creates a clone of the specified object of jWj.
    /// </summary>
    /// <param name="index">the index</param>
    /// <param name="column">the object</param>
    /// <param name="schemaName">the schema name</param>
    /// <returns>the cloned object</returns>
    public static jWc R(int index, jWj column, string schemaName) {
      jWc clone = new jWc(index, column.m(), column.p(), column.L(), column.sP(), column.a(),
          schemaName, column.R(), column.o(), column.D(), column.t(), column.h(), column.wE(),
          column.wm(), column.wp(), column.wL(), column.wa(), column.wR(), column.wo(), column.wD(), column.wt(),
          jWM.i(column));
      return clone;
    }

    /// <summary>
    /// Serializes data between two formats.
    /// </summary>
    /// <param name="data">the array</param>
    /// <param name="type">the data type</param>
    /// <returns>the array</returns>
    public static byte[] D(byte[] data, vTa type) {
      // UL and III bytes are returned unchanged; any type not listed is also returned as given.
      if (type == vTa.UL || type == vTa.III) {
        return data;
      } else if (type == vTa.VOA) {
        // Reverses the first 4-byte group and the next two 2-byte groups in place; bytes 8 to 15
        // keep their order. For example, 00 01 02 03 becomes 03 02 01 00.
        Swap(data, 0, 4);
        Swap(data, 4, 2);
        Swap(data, 6, 2);
      } else if (type == vTa.RF) {
        // Reverses each 8-byte half separately. The input array itself is changed and returned.
        Swap(data, 0, 8);
        Swap(data, 8, 8);
      }
      return data;
    }

    /// <summary>
    /// Ensures the value of the argument x is not null.
    /// </summary>
    /// <param name="x">the value to check</param>
    /// <param name="argName">the argument name</param>
    /// <returns>the value</returns>
    /// <exception cref="ArgumentException">if the value is null.</exception>
    public static t o<t>(t x, string argName) {
      // Returns the value so the check can be written inline; the argument name appears in the
      // exception text.
      if (x != null) {
        return x;
      }
      throw new ArgumentException("The value of '" + argName + "' can not be NULL.");
    }

    /// <summary>
    /// Ensures the value of the argument x must be equal to the given value y.
    /// </summary>
    /// <param name="x">the value to check</param>
    /// <param name="y">the value as reference</param>
    /// <param name="argName">the argument name</param>
    /// <returns>the value</returns>
    /// <exception cref="ArgumentException">if the two values are not equal.</exception>
    public static O S<O>(O x, Object y, string argName) {
      // Uses x.Equals, so x itself must not be null.
      if (x.Equals(y)) {
        return x;
      }
      throw new ArgumentException("The value of '" + argName +
          "' should be equal to " + y.ToString() + ".");
    }

    /// <summary>
    /// Ensures the value of the argument x must be one of the given values.
    /// </summary>
    /// <param name="x">the value to check</param>
    /// <param name="argName">the argument name</param>
    /// <param name="y">the values as reference</param>
    /// <returns>the value</returns>
    /// <exception cref="ArgumentException">if none of the values is equal.</exception>
    public static F i<F>(F x, string argName, params object[] y) {
      foreach (object obj in y) {
        // Null entries in y are skipped, so a null x never matches anything.
        if (obj != null && obj.Equals(x)) {
          return x;
        }
      }
      throw new ArgumentException("The value " + x.ToString() + "of '" + argName +
          "' is not expected.");
    }

    /// <summary>
    /// Ensures the server version used by the cnn is no less than a mandatory version.
    /// </summary>
    /// <param name="minimumVersion">the minimum version</param>
    /// <param name="info">the cnn</param>
    public static void h(vTZ minimumVersion, vTL info) {
      // A connection whose version compares lower than the minimum is rejected before any command
      // is sent.
      if (info.k.m(minimumVersion) < 0) {
        throw new yR(null, "The MongoDB server version should be higher or equal to "
            + minimumVersion.ToString() + ".");
      }
    }

    /// <summary>
    /// Reverses the bytes of a range in the array.
    /// </summary>
    /// <param name="data">the array</param>
    /// <param name="offset">the offset</param>
    /// <param name="length">the length</param>
    private static void Swap(byte[] data, int offset, int length) {
      // Swaps from both ends toward the middle; a length of 0 or 1 leaves the data unchanged.
      for (int x = offset, y = offset + length - 1; x < y; x++, y--) {
        byte r = data[x];
        data[x] = data[y];
        data[y] = r;
      }
    }
  }
}

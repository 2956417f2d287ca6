/*
 * Wraps a jL connection so that, when the RK passed in is a YN, a call that throws gets one
 * failover attempt. Nearly every method follows the same pattern. It calls the wrapped connection,
 * and on an exception it asks cluster.Wc whether another server was reached. If Wc says yes, it
 * runs JV and then JY on the connection and repeats the call once; otherwise it rethrows. A
 * failure during the retry propagates unchanged, and without a cluster the calls pass straight
 * through. qc and MU also rebuild their RA through this class's JZ before retrying.
 */
using System;

namespace fi240Q {
	internal class YL: jL, sU, YY {
    /// <summary>
    /// Every call is forwarded to this object, and it is also the jL handed to YN.Wc, so the
    /// cluster probes and reconnects this same instance.
    /// </summary>
    private jL connection;
#region Cluster
    /// <summary>
    /// Failover decider: when Wc returns true it has already moved to another server and probed it
    /// successfully.
    /// </summary>
    private YN cluster;
#endregion
    /// <summary>
    /// Read only by ll; while it is null, ll does nothing.
    /// </summary>
    private sA dataConnection;
    /// <summary>
    /// op is used only for the type test; an op that is not a YN is not kept.
    /// </summary>
    public YL(RK op, jL connection) {
      this.connection = connection;
#region Cluster
      if (op is YN) {
        // Any other RK leaves cluster null, and the methods take their plain paths. ll does
        // not check for null, so it assumes a cluster is present.
        this.cluster = (YN) op;
      }
#endregion
    }
    /// <summary>
    /// Reports a disconnect to the cluster as an Odj, the exception type Wc looks for. The data
    /// connection is shut down with EK only when no server switch happened.
    /// </summary>
    public void ll() {
      if (dataConnection != null) {
#region Cluster
        // Because this is an Odj, Wc stops its exception-chain walk at once and goes straight to
        // WM, provided cluster mode is on.
        Odj exception = new Odj("ClusterConnection", "Connection disconnected, reason: fireUnavailable");
        bool handled = this.cluster.Wc(exception, this.connection);
        if (!handled) {
          try {
            dataConnection.EK();
          }
          catch (Exception e) {
            // An EK failure is logged when dW() returns a logger and is otherwise swallowed, so
            // the shutdown step itself does not throw out of ll.
            if (cluster.dW() != null) {
              cluster.dW().f(2, dW.WM, "Failed to disconnect the DataConnection, error: " + jF.na(e), new object[0]);
            }
          }
        }
#endregion
      }
    }
    /// <summary>
    /// Returns the wrapped connection, not this wrapper, so calls made on the result bypass
    /// failover.
    /// </summary>
    public jL JU() {
      jL ret = connection;
      return ret;
    }
    /// <summary>
    /// Example: the call fails on server a with an Odj, Wc switches to server b and returns true,
    /// then JV and JY run and Jf is called again, and that second result is returned. If Wc returns
    /// false, the original exception is rethrown.
    /// </summary>
    public int Jf() {
#region Cluster
      int ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.Jf();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            // The order JV, JY, retry is repeated by the metadata and settings methods below; the
            // retry happens once only.
            this.connection.JY();
            ret = this.connection.Jf();
          } else {
            // A bare throw keeps the original exception and its stack trace for the caller.
            throw;
          }
        }
      } else {
        ret = this.connection.Jf();
      }
      return ret;
#endregion
    }
    /// <summary>
    /// Same single-retry failover as Jf.
    /// </summary>
    public bool JX() {
#region Cluster
      bool ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.JX();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.JX();
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.JX();
      }
      return ret;
#endregion
    }
    /// <summary>
    /// Same pattern; the array from the retry replaces nothing from the failed attempt, since that
    /// attempt produced no value.
    /// </summary>
    public FFK[] Jb() {
#region Cluster
      FFK[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.Jb();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.Jb();
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.Jb();
      }
      return ret;
#endregion
    }
    /// <summary>
    /// schema is passed unchanged to both attempts.
    /// </summary>
    public FhR[] JN(string schema) {
#region Cluster
      FhR[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.JN(schema);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.JN(schema);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.JN(schema);
      }
      return ret;
#endregion
    }
    /// <summary>
    /// All four filter arguments are reused as-is for the retry.
    /// </summary>
    public FhY[] X(string catalog, string schemaPattern, string tablePattern, string[] types) {
#region Cluster
      FhY[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.X(catalog, schemaPattern, tablePattern, types);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.X(catalog, schemaPattern, tablePattern, types);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.X(catalog, schemaPattern, tablePattern, types);
      }
      return ret;
#endregion
    }
    public FFt[] b(string catalog, string schemaPattern, string typeNamePattern, string attributeNamePattern) {
#region Cluster
      FFt[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.b(catalog, schemaPattern, typeNamePattern, attributeNamePattern);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.b(catalog, schemaPattern, typeNamePattern, attributeNamePattern);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.b(catalog, schemaPattern, typeNamePattern, attributeNamePattern);
      }
      return ret;
#endregion
    }
    /// <summary>
    /// Same failover logic, applied to catalog, schema and table.
    /// </summary>
    public FhF[] MW(string catalog, string schema, string table) {
      FhF[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.MW(catalog, schema, table);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.MW(catalog, schema, table);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.MW(catalog, schema, table);
      }
      return ret;
    }
    /// <summary>
    /// Same failover; the three arguments are reused on the retry.
    /// </summary>
    public FhA[] Md(string catalog, string schema, string table) {
      FhA[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.Md(catalog, schema, table);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.Md(catalog, schema, table);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.Md(catalog, schema, table);
      }
      return ret;
    }
    /// <summary>
    /// Same failover as MW.
    /// </summary>
    public Fhe[] ME(string catalog, string schema, string table) {
      Fhe[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.ME(catalog, schema, table);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.ME(catalog, schema, table);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.ME(catalog, schema, table);
      }
      return ret;
    }
    /// <summary>
    /// Same failover as Md.
    /// </summary>
    public FhA[] Ml(string catalog, string schema, string table) {
      FhA[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.Ml(catalog, schema, table);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.Ml(catalog, schema, table);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.Ml(catalog, schema, table);
      }
      return ret;
    }
    /// <summary>
    /// Same failover as ME.
    /// </summary>
    public Fhe[] MP(string catalog, string schema, string table) {
      Fhe[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.MP(catalog, schema, table);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.MP(catalog, schema, table);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.MP(catalog, schema, table);
      }
      return ret;
    }
    /// <summary>
    /// Unlike the other methods, this one guards on connection rather than cluster. A null
    /// connection yields null. The try runs even without a cluster, so the catch must check cluster
    /// itself before asking Wc.
    /// </summary>
    public RA JZ(Fhs request) {
      RA ret;
      if (this.connection != null) {
        try {
          ret = this.connection.JZ(request);
        }
        catch (Exception exception) {
          // Without a cluster every exception is rethrown here.
          if (this.cluster != null && this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.JZ(request);
          } else {
            throw;
          }
        }
      } else {
        ret = null;
      }
      return ret;
    }
    /// <summary>
    /// After failover, the old RA is closed with EU and rebuilt through this class's JZ from
    /// query.El(), then run. Because the rebuild goes through the wrapper's JZ, a failure while
    /// rebuilding gets its own failover attempt.
    /// </summary>
    public FhV qc(RA query) {
      FhV ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.qc(query);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            // EU runs before El is read. The rebuilt query replaces only the local parameter; the
            // caller's RA reference still points to the closed one.
            query.EU();
            query = JZ(query.El());
            ret = this.connection.qc(query);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.qc(query);
      }
      return ret;
    }
    /// <summary>
    /// Same rebuild as qc. result and batchSize are reused, and the PY comes from running the
    /// rebuilt query.
    /// </summary>
    public PY MU(RA query, FhU result, int batchSize) {
      PY ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.MU(query, result, batchSize);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            query.EU();
            query = JZ(query.El());
            ret = this.connection.MU(query, result, batchSize);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.MU(query, result, batchSize);
      }
      return ret;
    }
    /// <summary>
    /// The retry is JV followed by Jt itself, with no JY step, unlike the metadata methods.
    /// </summary>
    public void Jt() {
      if (this.cluster != null) {
        try {
          this.connection.Jt();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.Jt();
          } else {
            throw;
          }
        }
      } else {
        this.connection.Jt();
      }
    }
    /// <summary>
    /// Here the retry is JV then JY, so JY runs once more rather than twice.
    /// </summary>
    public void JY() {
      if (this.cluster != null) {
        try {
          this.connection.JY();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
          } else {
            throw;
          }
        }
      } else {
        this.connection.JY();
      }
    }
    /// <summary>
    /// Guards on a null connection without consulting the cluster; exceptions from JV are never
    /// retried.
    /// </summary>
    public void JV() {
      if (this.connection != null) {
        this.connection.JV();
      }
    }
    /// <summary>
    /// The retry repeats JS after JV, like Jt, with no JY step.
    /// </summary>
    public void JS() {
      if (this.cluster != null) {
        try {
          if (this.connection != null) {
            this.connection.JS();
          }
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JS();
          } else {
            throw;
          }
        }
      }
    }
    /// <summary>
    /// The retry applies autoCommit again to the reconnected connection.
    /// </summary>
    public void qM(bool autoCommit) {
      if (this.cluster != null) {
        try {
          this.connection.qM(autoCommit);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            this.connection.qM(autoCommit);
          } else {
            throw;
          }
        }
      } else {
        this.connection.qM(autoCommit);
      }
    }
    /// <summary>
    /// Same pattern: JV, JY, then JR once more.
    /// </summary>
    public void JR() {
      if (this.cluster != null) {
        try {
          this.connection.JR();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            this.connection.JR();
          } else {
            throw;
          }
        }
      } else {
        this.connection.JR();
      }
    }
    /// <summary>
    /// Same pattern: JV, JY, then JO once more.
    /// </summary>
    public void JO() {
      if (this.cluster != null) {
        try {
          this.connection.JO();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            this.connection.JO();
          } else {
            throw;
          }
        }
      } else {
        this.connection.JO();
      }
    }
    /// <summary>
    /// Same pattern: JV, JY, then JG once more.
    /// </summary>
    public void JG() {
      if (this.cluster != null) {
        try {
          this.connection.JG();
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            this.connection.JG();
          } else {
            throw;
          }
        }
      } else {
        this.connection.JG();
      }
    }
    /// <summary>
    /// fetchSize is set again on the reconnected connection by the retry.
    /// </summary>
    public void qJ(int fetchSize) {
      if (this.cluster != null) {
        try {
          this.connection.qJ(fetchSize);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            this.connection.qJ(fetchSize);
          } else {
            throw;
          }
        }
      } else {
        this.connection.qJ(fetchSize);
      }
    }
    /// <summary>
    /// Unlike qc, the RA is not rebuilt before the retry, so the same query object is passed again.
    /// </summary>
    public void qq(RA query) {
      if (this.cluster != null) {
        try {
          this.connection.qq(query);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            this.connection.qq(query);
          } else {
            throw;
          }
        }
      } else {
        this.connection.qq(query);
      }
    }
    /// <summary>
    /// Runs the statement only when the connection also implements sU. An exception can only come
    /// from that sU call, so the retry path sees an sU as well.
    /// </summary>
    public PY Ed(string statement) {
      if (this.cluster != null) {
        try {
          if (this.connection is sU) {
            return ((sU) connection).Ed(statement);
          }
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            if (this.connection is sU) {
              return ((sU) connection).Ed(statement);
            }
          } else {
            throw;
          }
        }
      } else if (this.connection is sU) {
        return ((sU) connection).Ed(statement);
      }

      // Reached only when the connection is not an sU, with or without a cluster.
      return null;
    }
    /// <summary>
    /// Mirrors Ed for EE, including the null result when the connection is not an sU.
    /// </summary>
    public PY EE(string statement) {
      if (this.cluster != null) {
        try {
          if (this.connection is sU) {
            return ((sU) connection).EE(statement);
          }
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            if (this.connection is sU) {
              return ((sU) connection).EE(statement);
            }
          } else {
            throw;
          }
        }
      } else if (this.connection is sU) {
        return ((sU) connection).EE(statement);
      }

      return null;
    }
    /// <summary>
    /// No failover here: an exception from El always propagates, and a connection that is not an sU
    /// makes this a no-op.
    /// </summary>
    public void El(string p_statements) {
      if (this.connection is sU) {
        ((sU) connection).El(p_statements);
      }

    }
    /// <summary>
    /// Same failover pattern as the other metadata methods.
    /// </summary>
    public FhP[] Mq(string catalog, string schema, string table) {
      FhP[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.Mq(catalog, schema, table);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.Mq(catalog, schema, table);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.Mq(catalog, schema, table);
      }
      return ret;

    }
    /// <summary>
    /// scope and the three names are reused on the retry.
    /// </summary>
    public FFx[] t(string catalog, string schema, string table, int scope) {
      FFx[] ret;
      if (this.cluster != null) {
        try {
          ret = this.connection.t(catalog, schema, table, scope);
        }
        catch (Exception exception) {
          if (this.cluster.Wc(exception, this.connection)) {
            this.connection.JV();
            this.connection.JY();
            ret = this.connection.t(catalog, schema, table, scope);
          } else {
            throw;
          }
        }
      } else {
        ret = this.connection.t(catalog, schema, table, scope);
      }
      return ret;
    }
  }
}

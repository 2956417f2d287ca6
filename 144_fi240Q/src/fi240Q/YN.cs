/*
 * Decorates an RK by forwarding nearly all calls to it while adding multi-server failover. Server
 * and port lists come from comma-separated option values, read in the constructor and replaceable
 * through JZ. Cluster mode turns on once lists with more than one entry are set. serverIndex
 * selects the current entry, and dJ answers Server and Port lookups from it, so readers of those
 * options follow a switch. Wc, called by YL after a failed operation, decides whether the failure
 * counts as a disconnect and, if so, WM walks the other servers until a Jt probe succeeds.
 */
using System;

namespace fi240Q {
	internal class YN: RK, RI, FY {
    /// <summary>
    /// Receives every call that is not cluster-related. The constructor also casts it to RI, which
    /// throws InvalidCastException if it is not one.
    /// </summary>
    private RK inner;
#region Cluster
    private OGI<string> ports;
    private OGI<string> servers;
    /// <summary>
    /// Set by Ml and cleared only by a successful WM, so a disconnect notice received earlier lets
    /// Wc fail over even when the thrown exception is unrelated.
    /// </summary>
    private Exception pendingException;
    /// <summary>
    /// Held here, not in inner: dG and dX read and write only this field.
    /// </summary>
    private string queryIdName = "Q-Id";
    /// <summary>
    /// Index into servers, and into ports when that list is long enough; after construction only WM
    /// moves it.
    /// </summary>
    private int serverIndex = 0;
    /// <summary>
    /// Gates both Wc and the Server/Port overrides in dJ; no code sets it back to false.
    /// </summary>
    private bool clusterEnabled = false;
#endregion
    public YN(RK connection) {
      inner = connection;
#region Cluster
      this.e((RI) connection);
#endregion
    }
    public RK e() {
      RK ret = inner;
      return ret;
    }
#region Cluster
    /// <summary>
    /// Returns false at once when cluster mode is off. Otherwise it walks the InnerException chain.
    /// An Odj anywhere, or a KQB whose lowercased message contains "actively refused", sends the
    /// original exception to WM. If neither is found, a pending Odj from Ml still triggers WM with
    /// that pending exception.
    /// </summary>
    public bool Wc(Exception exception, jL operation) {
      if (!clusterEnabled) return false;
      Exception activeException = exception;
      while (activeException != null && !(activeException is Odj)) {
        if (activeException is KQB) {
          // This reads the message of the KQB currently being inspected.
          string message = activeException.Message.ToLower();
          // break leaves activeException non-null, which routes this case to WM below.
          if (message.Contains("actively refused")) break;
        }
        activeException = activeException.InnerException;
      }

      if (activeException != null) return this.WM(exception, operation);
      else if (pendingException != null && pendingException is Odj) return this.WM(pendingException, operation);

      return false;
    }
#endregion
    public string dc() {
      string ret = inner.dc();
      return ret;
    }
    public string dM() {
      string ret = inner.dM();
      return ret;
    }
    /// <summary>
    /// Null unless inner is an se.
    /// </summary>
    public string j() {
      if (inner is se) {
        return ((se) inner).RQ();
      }
      return null;
    }
    public OGI<string> dJ() {
      OGI<string> ret = ((RI) inner).dJ();
      return ret;
    }
    public jL dd() {
      jL ret = inner.dd();
      return ret;
    }
    public jL dE() {
      jL ret = inner.dE();
      return ret;
    }
    public NA dl() {
      NA ret = inner.dl();
      return ret;
    }
    public jZ dl(bool createOnDemand) {
      jZ ret = inner.dl(createOnDemand);
      return ret;
    }
    public Oht dP() {
      Oht ret = inner.dP();
      return ret;
    }
    /// <summary>
    /// Example: servers [a,b], ports [1,2] and serverIndex 1 give b for Server and 2 for Port. With
    /// ports [1] only, Port falls through to inner, because 1 is not below ports.fU().
    /// </summary>
    public string dJ(string name) {
#region Cluster
      if (clusterEnabled && servers != null && jF.on(name, "Server"))
        return servers.US(serverIndex);
      else if (clusterEnabled && ports != null && serverIndex < ports.fU() && jF.on(name, "Port"))
        return ports.US(serverIndex);
      else
#endregion
      return inner.dJ(name);
    }
    public object dP(FFe property) {
      object ret = inner.dP(property);
      return ret;
    }
    public bool qc(string propName, bool defaultValue) {
      bool ret = inner.qc(propName, defaultValue);
      return ret;
    }
    public int qM(string propName, int defaultValue) {
      int ret = inner.qM(propName, defaultValue);
      return ret;
    }
    public string qJ(FFe property, string defaultValue) {
      string ret = inner.qJ(property, defaultValue);
      return ret;
    }
    public bool qW(FFe property, bool defaultValue) {
      bool ret = inner.qW(property, defaultValue);
      return ret;
    }
    public int qd(FFe property, int defaultValue) {
      int ret = inner.qd(property, defaultValue);
      return ret;
    }
    /// <summary>
    /// Default "Q-Id" until dX replaces it.
    /// </summary>
    public string dG() {
      string ret = queryIdName;
      return ret;
    }
    public void dX(string property) {
      queryIdName = property;
    }
    public bool dU(string key) {
      bool ret = inner.dU(key);
      return ret;
    }
    public string dU() {
      string ret = inner.dU();
      return ret;
    }
    public string[] qq(FFe property, string[] defaultValue) {
      string[] ret = inner.qq(property, defaultValue);
      return ret;
    }
    public FhM df() {
      FhM ret = inner.df();
      return ret;
    }
    public xV dX() {
      xV ret = inner.dX();
      return ret;
    }
    public xV db() {
      xV ret = inner.db();
      return ret;
    }
    public xV dt() {
      xV ret = inner.dt();
      return ret;
    }

    /// <summary>
    /// A Server or Port value that splits into more than one entry replaces that whole list and
    /// turns cluster mode on without reaching inner. A single value goes to inner unchanged. Unlike
    /// the constructor, one list alone enables cluster mode here.
    /// </summary>
    public void JZ(string name, string trimmedValue) {
#region Cluster
      if (jF.on(name, "Server")) {
        string[] arr = jF.bF(trimmedValue, true, ",");
        // The new list is built without checking the other list's length. If the ports list is
        // shorter, a Port lookup past its end falls back to inner.
        if (arr.Length > 1) {
          servers = new OGI<string>();
          for (int i = 0; i < arr.Length; i++) {
            servers.Add(arr[i]);
          }

          if (!clusterEnabled && servers.fU() > 0) {
            clusterEnabled = true;
          }
          return;
        }
      } else if (jF.on(name, "Port")) {
        string[] arr = jF.bF(trimmedValue, true, ",");
        if (arr.Length > 1) {
          ports = new OGI<string>();
          for (int i = 0; i < arr.Length; i++) {
            ports.Add(arr[i]);
          }

          if (!clusterEnabled && ports.fU() > 0) {
            clusterEnabled = true;
          }
          return;
        }
      }
#endregion
      inner.JZ(name, trimmedValue);
    }
    public FFK[] dq() {
      return ((RI) inner).dq();
    }
    public FhR[] dq(string schemaName) {
      return ((RI) inner).dq(schemaName);
    }
    public FhY[] JE(string catalog, string schemaPattern, string tablePattern) {
      return inner.JE(catalog, schemaPattern, tablePattern);
    }
    public FhY[] Jl(string catalog, string schemaPattern, string tablePattern) {
      return inner.Jl(catalog, schemaPattern, tablePattern);
    }
    public FFt[] JP(string catalog, string schemaPattern, string tablePattern) {
      return inner.JP(catalog, schemaPattern, tablePattern);
    }
    public FhA[] JU(string catalog, string schemaPattern, string tablePattern) {
      return inner.JU(catalog, schemaPattern, tablePattern);
    }
    public Fhe[] Jf(string catalog, string schemaPattern, string tablePattern) {
      return inner.Jf(catalog, schemaPattern, tablePattern);
    }
    public object dW(FFe property) {
      object ret = ((RI) inner).dW(property);
      return ret;
    }
    public xh dS() {
      xh ret = inner.dS();
      return ret;
    }
    public OYd dR() {
      OYd ret = inner.dR();
      return ret;
    }
    public ed dO() {
      ed ret = inner.dO();
      return ret;
    }
    public void dd(OjN node) {
      ((RI) inner).dd(node);
    }
    public OVU dE(OYN configuration) {
      OVU ret = inner.dE(configuration);
      return ret;
    }
    public OFh dY() {
      OFh ret = inner.dY();
      return ret;
    }
    public OhY dV() {
      OhY ret = inner.dV();
      return ret;
    }
    public object df(Type type) {
      object ret = inner.df(type);
      return ret;
    }
    public void Md(int type, dP source, string message, params object[] parameters) {
      inner.Md(type, source, message, parameters);
    }
    /// <summary>
    /// These notification hooks do nothing; among them only Ml, below, records anything.
    /// </summary>
    public void dH() { }
    public void JX(string message, string catalog, string schema) { }
    public FMP<string, LK> db(OYN query) {
      FMP<string, LK> ret = inner.db(query);
      return ret;
    }
    public LM dK() {
      LM ret = inner.dK();
      return ret;
    }
    /// <summary>
    /// Returns 0 without consulting inner.
    /// </summary>
    public uint da() {
      uint ret = 0u;
      return ret;
    }
    public sV di() {
      sV ret = inner.di();
      return ret;
    }
    public void dN() { }
    /// <summary>
    /// Returns null without consulting inner.
    /// </summary>
    public NM dZ() {
      NM ret = null;
      return ret;
    }

    public OGI<string> dt(string name) {
      OGI<string> ret = inner.dt(name);
      return ret;
    }
    public tj dW() {
      tj ret = ((RI) inner).dW();
      return ret;
    }
    public void Md(int type, string message) { }
    public void O(string message, int type, string detail) { }
    public void ME(byte[] messageId, bool isErrorResponse) { }
#region Cluster
    /// <summary>
    /// Ignores type and message and records a generic disconnect Odj for Wc to use when the failing
    /// exception alone would not trigger failover.
    /// </summary>
    public void Ml(int type, string message) {
      pendingException = new Odj("ClusterConnection", "Connection disconnected.");
    }
#endregion
    public void MP(int type, string message) { }
    public void G() { }
    public void d(byte[] messageId, string type, string transactionName, string expected, bool[] flags) { }
    public void MM(string parameters) { }
#region Cluster
    /// <summary>
    /// Tries each other server once in round-robin order starting after the current one, moving
    /// serverIndex before each Jt probe; the current server itself is not tried again. Example:
    /// with three servers and serverIndex 1, it tries 2 and then 0, and stops when loopCount
    /// reaches 4, since 4 % 3 equals 1. If all probes fail, serverIndex stays on the last server
    /// tried and the result is false.
    /// </summary>
    private bool WM(Exception exception, jL operation) {
      bool ret = false;
      int start = serverIndex;
      int loopCount = start + 1;
      // With servers null the loop never runs and WM returns false.
      while (servers != null && loopCount % servers.fU() != start % servers.fU()) {
        serverIndex = loopCount % servers.fU();
        loopCount++;

        try {
          operation.Jt();
        }
        catch (Exception) { continue; }

        ret = true;
        string server = servers.US(serverIndex);
        // dJ already sees the new serverIndex, so the logged port matches the chosen server when
        // ports is long enough.
        string port = dJ("Port");
        tj log = ((RI) inner).dW();
        if (log != null) log.f(2, fi240Q.dW.t.JO("Cluster"), "Switch to Server [{0}:{1}], caused by [{2}]", new object[] { server, port, jF.na(exception) });
        break;
      }

      if (ret) {
        // Cleared only on success, so a failed round keeps the pending disconnect for the next Wc
        // call.
        pendingException = null;
      }

      return ret;
    }
#endregion
#region Cluster
    /// <summary>
    /// Reads the server and port options from the connection and builds lists only from values with
    /// more than one comma-separated entry. Cluster mode turns on here only when both lists exist
    /// and are non-empty; a lone server list leaves it off until JZ.
    /// </summary>
    private void e(RI conn) {
      // Skips parsing when both lists already exist.
      if (servers != null && ports != null) {
        return;
      }
      string serverOption = conn.dJ("server");
      string portOption = conn.dJ("port");
      if (!jF.oI(serverOption)) {
        string[] arr = jF.bF(serverOption, true, ",");
        if (arr.Length > 1) {
          if (servers == null) {
            servers = new OGI<string>();
          }
          for (int i = 0; i < arr.Length; i++) {
            servers.Add(arr[i]);
          }
        }
      }

      if (!jF.oI(portOption)) {
        string[] arr = jF.bF(portOption, true, ",");
        if (arr.Length > 1) {
          if (ports == null) {
            ports = new OGI<string>();
          }
          for (int i = 0; i < arr.Length; i++) {
            ports.Add(arr[i]);
          }
        }
      }

      if (ports != null && ports.fU() > 0 && servers != null && servers.fU() > 0) {
        serverIndex = 0;
        clusterEnabled = true;
      }
    }
#endregion
  }
}

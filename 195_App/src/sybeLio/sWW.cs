/*
 * Creates a bucket and waits until it lists at least one node with a status. Each of the four
 * required settings is passed to S and sent. Next comes saslPassword when authType is sasl, or
 * otherwise proxyPort taken from bucketProxyPort. Each optional setting is added only when YK.ng
 * returns false for its value, and everything goes in one POST. Ep then polls the bucket's URL
 * every 500 ms, and an sX reader calls back v for each row under /nodes. Once the Timeout setting
 * in seconds runs out, Ep throws if readyNodes is still zero.
 */
using System;


namespace sybeLio {
internal class sWW : sWs, JK, sq {
  private static string[] RequiredParams = {"name", "authType", "bucketType", "ramQuotaMB"};
  private static string[] OptionalParams = {"evictionPolicy", "flushEnabled", "parallelDBAndViewCompaction", "replicaIndex", "replicaNumber", "threadsNumber", "compressionMode", "conflictResolutionType"};

  /// <summary>
  /// Counts the /nodes rows in the latest response whose status YK.ng returns false for.
  /// </summary>
  private int readyNodes = 0;

  public string jk() {
    return "";
  }

  public void Ep(lbI context) {
    this.Y(context);

    sWG handler = new sWG(context);

    hWa<string> names = new hWa<string>();
    hWa<string> values = new hWa<string>();

    foreach (string name in RequiredParams) {
      S("CreateBucket", name);

      names.Add(name);
      values.Add(context.cb(name));
    }

    string authType = context.cb("authType");
    // Only one of the two extra settings is sent, chosen by authType.
    if (authType.Equals("sasl")) {
      string password = context.cb("saslPassword");
      if (!YK.ng(password)) {
        names.Add("saslPassword");
        values.Add(password);
      }
    }
    else {
      // The value read as bucketProxyPort is sent under the name proxyPort.
      string proxyPort = context.cb("bucketProxyPort");
      if (!YK.ng(proxyPort)) {
        names.Add("proxyPort");
        values.Add(proxyPort);
      }
    }

    foreach (string name in OptionalParams) {
      string value = context.cb(name);
      if (!YK.ng(value)) {
        names.Add(name);
        values.Add(value);
      }
    }

    N("POST", "/pools/default/buckets", names, values, handler);

    object waitLock = new object();
    string bucketPath = "/pools/default/buckets/" + YK.nZ(context.cb("name"));

    // Timeout is in seconds, so 60 becomes 60000 ms. Zero or less keeps polling until a node is
    // ready.
    int timeout = YK.PU(context.cb("Timeout"), 60) * 1000;
    long deadline = lOG.B() + timeout;
    while (timeout <= 0 || lOG.B() <= deadline) {
      sWG poll = new sWG(context);
      poll.N(true);
      N("GET", bucketPath, null, null, poll);

      // Cleared before each pass so nodes are counted only from the newest response.
      readyNodes = 0;

      sX reader = new sX(context);
      reader.M(true);
      reader.t(this);
      reader.O(false);
      reader.f("/nodes");
      reader.V(poll.P());
      reader.k();

      if (readyNodes > 0) {
        break;
      }

      try {
        YK.U(waitLock, 500);
      }
      catch (Exception) {
        continue;
      }
    }

    if (readyNodes == 0) {
      throw new Na("Couchbase", "Timed out while waiting for bucket to be initialized.");
    }

    context.nH().ck("*");
    context.bj("success", "true");
    context.nb();
  }

  public void v(lbI context) {
    lXq row = context.nH();
    string status = row.cs("status");

    if (!YK.ng(status)) {
      readyNodes++;
    }
  }
}
}

/*
 * Creates a scope in a bucket, then polls the bucket's scopes listing until a row under /scopes
 * has a name column equal to the new scope. Ep posts the name, saves it in scopeName, and loops:
 * fetch, clear found, run an sX reader that calls back v, then wait 500 ms. Timeout in seconds
 * bounds the loop, and zero or less never ends it early. Without a match Ep throws Na; otherwise
 * it reports success.
 */
using System;


namespace sybeLio {
internal class sWE : sWs, JK, sq {
  private bool found = false;
  private string scopeName;

  public string jk() {
    return "";
  }

  public void Ep(lbI context) {
    this.Y(context);

    S("CreateScope", "bucket");
    S("CreateScope", "name");

    sWG handler = new sWG(context);

    string bucket = context.cb("bucket");
    string name = context.cb("name");
    string url = "/pools/default/buckets/" + YK.nZ(bucket) + "/scopes";

    hWa<string> names = new hWa<string>();
    names.Add("name");

    hWa<string> values = new hWa<string>();
    values.Add(name);

    N("POST", url, names, values, handler);

    object waitLock = new object();
    string scopesPath = "/pools/default/buckets/" + YK.nZ(context.cb("bucket")) + "/scopes";

    // Must be set before polling, since v compares each row's name with it.
    this.scopeName = name;

    int timeout = YK.PU(context.cb("Timeout"), 60) * 1000;
    long deadline = lOG.B() + timeout;
    while (timeout <= 0 || lOG.B() <= deadline) {
      sWG poll = new sWG(context);
      poll.N(true);
      N("GET", scopesPath, null, null, poll);

      // Reset on every pass so only the latest response decides.
      found = false;

      sX reader = new sX(context);
      reader.M(true);
      reader.t(this);
      reader.O(false);
      reader.f("/scopes");
      reader.V(poll.P());
      reader.k();

      if (found) {
        break;
      }

      try {
        YK.U(waitLock, 500);
      }
      catch (Exception) {
        continue;
      }
    }

    if (!found) {
      throw new Na("Couchbase", "Timed out while waiting for scope to be initialized.");
    }

    context.nH().ck("*");
    context.bj("success", "true");
    context.nb();
  }

  public void v(lbI context) {
    lXq row = context.nH();

    if (this.scopeName.Equals(row.cs("name"))) {
      this.found = true;
    }
  }
}
}

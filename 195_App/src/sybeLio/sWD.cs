/*
 * Creates a collection inside a bucket's scope, then polls until the scopes listing shows it. Ep
 * sends POST with the collection name to the collections URL. It then keeps requesting the
 * bucket's scopes, handing each captured response to an sX reader that calls back v for rows under
 * /scopes and /scopes/collections. v sets found only when a row's scope and collection columns
 * both equal the names saved in the fields. Polls are 500 ms apart and bounded by the Timeout
 * setting in seconds. If no match appears, Ep throws Na; otherwise it reports success.
 */
using System;


namespace sybeLio {
internal class sWD : sWs, JK, sq {
  private string scopeName;
  private string collectionName;

  /// <summary>
  /// v sets this during a reader pass. Ep clears it before every pass, so a match from an earlier
  /// response cannot end the loop.
  /// </summary>
  private bool found = false;

  public string jk() {
    return "";
  }

  public void Ep(lbI context) {
    this.Y(context);

    S("CreateCollection", "bucket");
    S("CreateCollection", "scope");
    S("CreateCollection", "name");

    sWG handler = new sWG(context);

    string bucket = context.cb("bucket");
    string scope = context.cb("scope");
    string name = context.cb("name");

    string url = "/pools/default/buckets/" + YK.nZ(bucket) + "/scopes/" + YK.nZ(scope) + "/collections";

    hWa<string> names = new hWa<string>();
    names.Add("name");

    hWa<string> values = new hWa<string>();
    values.Add(name);

    N("POST", url, names, values, handler);

    object waitLock = new object();
    string scopesPath = "/pools/default/buckets/" + YK.nZ(context.cb("bucket")) + "/scopes";

    // These fields must be set before polling starts, because v compares every row against them.
    this.scopeName = scope;
    this.collectionName = name;

    lOr columns = new lOr();
    // The column names given here are the ones v reads back with cs.
    columns.h("/scopes/collections/name", "collection");
    columns.h("/scopes/name", "scope");

    hWa<string> rowPaths = new hWa<string>();
    rowPaths.Add("/scopes");
    rowPaths.Add("/scopes/collections");

    // Timeout is read in seconds and turned into milliseconds: 60 gives 60000 ms, which is roughly
    // 120 waits of 500 ms. A value of zero or less leaves the loop unbounded.
    int timeout = YK.PU(context.cb("Timeout"), 60) * 1000;
    long deadline = lOG.B() + timeout;
    while (timeout <= 0 || lOG.B() <= deadline) {
      sWG poll = new sWG(context);
      // Capture the body so P() can hand it to the reader below. Without N(true), P returns null.
      poll.N(true);
      N("GET", scopesPath, null, null, poll);

      found = false;

      sX reader = new sX(context);
      reader.FF(columns);
      reader.t(this);
      reader.O(false);
      reader.N(rowPaths);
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
      throw new Na("Couchbase", "Timed out while waiting for collection to be initialized.");
    }

    context.nH().ck("*");
    context.bj("success", "true");
    context.nb();
  }

  public void v(lbI context) {
    lXq row = context.nH();
    // Both names must match on the same row, so a collection with the same name in another scope
    // does not count.
    if (this.scopeName.Equals(row.cs("scope")) && this.collectionName.Equals(row.cs("collection"))) {
      this.found = true;
    }
  }
}
}

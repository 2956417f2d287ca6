using EvdeFen.Dataflow;

namespace brarenex {
  /// <summary>
  /// Tests the connection by finding at most one item in the inbox; it returns no rows or info.
  /// </summary>
  internal class Pjd : Pjf, Ob, CY {
    private PUQ connection;
    private PVI cursor;

    /* ABOUT: Executes the query using the cursor information passed in. */
    public void oP(PVI request) {
      cursor = request;
      d(request);

      PLr language = (PLr) request.vX("language.service");
      connection = language.vf("_connection");

      string folder = "inbox";
      int limit = 1;
      string select = "*";

      // A single-item inbox find is the smallest request that still shows whether the server and
      // credentials work.
      o.of("url", request.vt("server"));
      o.of("limit", "" + limit);
      o.of("foldername", folder);
      o.of("select", select);

      U.Clear();
      request.fI(new Pjb(), o, this);
    }

    /* ABOUT: Returns the rsbinfo for this resource (as a string). */
    public string JP() {
      string info = "";
      return info;
    }

    /* ABOUT: Write all of the parameters we processed to our outbound results. */
    public void oz(PUQ result) {
    }
  }
}

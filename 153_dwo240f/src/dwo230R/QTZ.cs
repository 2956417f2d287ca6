using System;

using MelmeTro;

namespace dwo230R {
  internal sealed class QTZ : QTv {
    private RSBContext context = null;
    private string[] pathParts = null;
    private string[] currentNames = null;
    private int[] counts = null;     // Count of seen path components
    private int[] repeatCounts = null;     // Count of seen path components that are actually repeated sometimes
    private jNx buffer = new jNx();
    private bool recurse = false;
    private int depth = 0;           // Current element depth

    /** For linear processing
     */
    public QTZ(string Pm, bool p, string[] XPath) : base(Pm, p) {
      this.pathParts = XPath;
    }

    public void k(RSBContext C, object DB, bool E, bool B) {
      context = C;
      this.recurse = E;
      currentNames = new string[pathParts.Length];
      counts = new int[pathParts.Length + 1];
      repeatCounts = new int[pathParts.Length];
      counts[0] = repeatCounts[0] = 0;
      depth = 0;
      try {
        C.SetObject("_xml", this);
        if (B)
          rb(P);
        else
          z(P);
        I();        // Continue the linear processing and push the results.
      } finally {
        C.SetObject("_xml", DB);    // Put the user's XMLDOM object back in the context
      }
    }

    // We ignore name space and type information.
    public override void yZ(string b, string d, string L, bool K) {
      if (depth < pathParts.Length) {
        currentNames[depth] = L;
        counts[depth]++;
        counts[depth + 1] = 0;
        if (!recurse && L.Equals(pathParts[depth]))
          repeatCounts[depth]++;
      }
      depth++;
    }

    public override void yd(string b, string d, string L, bool K) {
      if (IsTargetPath()) {
        // Calculate the XPath, with repeated path components marked.
        buffer.C(0);
        buffer.Kw('/');
        for (int i = 0; i < this.pathParts.Length; i++)
          buffer.Kw('[').Kw(counts[i]).Kw("]/");
        string SDirected = buffer.ToString();
        s(SDirected);
        try {
          context.SetOutput("xpath", SDirected);
          context.SetOutput("xname", L);
          context.PushItem();
        } catch (Exception e) {
          throw new Exception(KK.BG(e));
        } finally {
          s(SDirected);
        }
        rH(false); // Stop the linear processing
      }
      this.depth--;
    }

    private bool IsTargetPath() {
      if (depth != pathParts.Length) return false;
      // We cannot just take the path name as done by the use request; instead we calculate repeats
      for (int j = 0; j < pathParts.Length; j++) {
        if (!pathParts[j].Equals(currentNames[j])
            || !(recurse || j >= pathParts.Length - 1 || repeatCounts[j] <= 1)
            ) {
          return false;
        }
      }
      return true;
    }
  }
}

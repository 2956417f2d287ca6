/*
 * Copies the raw bytes of another file into the current output when executed. The constructor
 * accepts only attributes whose lowercased names begin with 'file' or 'document'. DC resolves the
 * evaluated path through '~' or the document base, reads it in 10240-byte chunks and writes each
 * chunk to the output.
 */
using System;

namespace rpo150X {
  internal sealed class CaC : Cql {

    private CyH node;
    private CSS fileExpr = null;

    public CaC (CyH r) {
      node = r;

      CHi attrs = node.clg.g ();
      while (attrs.Do ()) {
        Cyv attr = (Cyv)attrs.DL ();
        string n = attr.B ();
        string v = attr.g ();

        // Prefix matching also accepts names like 'filename'; a later match replaces an earlier
        // one.
        if (n.ToLower ().StartsWith ("file") || n.ToLower ().StartsWith ("document")) {
          fileExpr = new CSS (v, node);
        } else {
          throw new Coy ("rsb:includec", "Unknown attribute " + n + ".", node);
        }
      }
    }

    public void DC (Caa c) {
      c.u ();
      c.OX (node.clj);

      Cqg rpOutput = c.M ();
      // With no output present, DC returns before even the missing-file check.
      if (rpOutput == null) {
        return;
      }

      if (fileExpr == null) {
        throw new Coy ("rsb:includec", "Missing file attribute.", node);
      }

      string filename = fileExpr.Q (c);

      try {
        // A null or empty evaluated filename is silently skipped.
        if (filename != null && !filename.Equals ("")) {

          // Get document base setting.
          string docBase = node.E.cmi;

          // A '~' anywhere in the name takes precedence over the document base.
          if (filename.IndexOf ('~') != -1) { // replace ~ modifier with base
            filename = Ceq.Lg (c, filename);
          } else if (docBase != null) { // use document base
            filename = Ceq.Q (c, docBase, filename);
          }

          Cqg input = null;
          try {
            CeW reader = new Ceu (c);
            input = (Cqg)reader.wb (filename, "r", false);
            byte[] buffer = new byte [10240];
            int length = 0;
            while ((length = input.wG (buffer, 0, 10240)) > 0) {
              rpOutput.Gv (CTf.u (buffer, 0, length));
            }
          } finally {
            // Close errors are swallowed, so a failure inside the read loop is the one that
            // propagates.
            try {
              if (input != null) {
                input.Dm ();
              }
            } catch (Exception) {
            }
          }
        }
      } catch (Exception e) {
        // Read failures are rewrapped with the filename, which by then may be the resolved path.
        throw new Coy ("rsb:includec", "Could not include file " + filename + ". " + Cyk.u (e), node);
      }
    }
  }
}

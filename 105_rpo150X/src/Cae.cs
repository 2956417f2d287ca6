/*
 * Runs another script document inside the current one. The constructor parses the file,
 * resolvelocal and language attributes, and with resolvelocal set and no language it loads the
 * include immediately. At run time DC evaluates the file expression and gets the parsed document
 * from LoadInclude. It then calls k.bte.d.X, runs the document and calls k.bte.d.B even on
 * failure, but refuses once k.bte.d.u() exceeds 200. One per-instance cache holds both loaded
 * documents from LoadInclude and raw text from O.
 */
using System;

namespace rpo150X {
  internal sealed class Cae : Cql {

    // rsb:include node
    private CyH node;

    private CSS file = null;

    // cached file system paths to cached content
    private CHW cache = new CHW ();

    // store whether to resolve locally
    private bool resolveLocal = false;

    // cache the language used in this file
    private string language = null;

    public Cae (CyH e) {
      node = e;

      CHi attrs = node.clg.g ();
      while (attrs.Do ()) {
        Cyv attr = (Cyv)attrs.DL ();
        string n = attr.B ();
        string value = attr.g ();

        // 'file' and 'document' prefixes are matched after lowercasing, but 'resolvelocal' and
        // 'language' are compared as written.
        if (n.ToLower ().StartsWith ("file") || n.ToLower ().StartsWith ("document")) {
          file = new CSS (value, node);
        } else if (n.StartsWith ("resolvelocal")) {
          // Any value other than 'true', in any letter case, leaves resolveLocal false.
          if (value.ToLower ().Equals ("true")) {
            resolveLocal = true;
          }
        } else if (n.StartsWith ("language")) {
          language = value;
        } else {
          throw new Coy ("rsb:include", "Unknown attribute " + n + ".", node);
        }
      }

      if (language != null && (file == null || file.ToString ().Equals (""))) {
        throw new Coy ("rsb:include", "The file to be included must be specified when language is set.", node);
      }

      // The eager load passes a null context and uses the expression's ToString text rather than
      // evaluating it.
      if (resolveLocal && language == null && file != null) {
        // load the included document now and attach it to the includer
        Coq doc = LoadInclude (null, file.ToString ());
        node.a ().b = doc;
      }
    }

    // Execute the rsb:include.
    public void DC (Caa k) {
      if (language != null) {
        return; // rsb:include with language set does nothing when executed.
      }

      k.u ();
      k.OX (node.clj);

      Coq include;

      if (file == null) {
        throw new Coy ("rsb:include", "The file to be included must be specified.", node);
      }
      // The file expression is re-evaluated on every run; a repeated name is served from the
      // cache.
      include = LoadInclude (k, file.Q (k));

      if (include != null) {
        // A value above 200 is taken as runaway nesting, such as two files including each other.
        if (k.bte.d.u () > 200) {
          throw new Coy ("rsb:include", "Unable to include file because scripts circular references.", node);
        }
        k.bte.d.X (include);
        try {
          include.DC (k);
        } finally {
          k.bte.d.B ();
        }
      }
    }

    /// <summary>
    /// Returns the raw language attribute, or null when none was set.
    /// </summary>
    public string e () { // has 'language=' been specified?
      string lang = language;

      return lang;
    }

    /// <summary>
    /// Reads the include's text relative to the document base and memoizes it by the resolved path.
    /// Read errors surface as Coy.
    /// </summary>
    public string O () {
      string filename = Ceq.Q ((Caa)null, node.E.cmi, file.ToString ());
      if (cache.ContainsKey (filename)) {
        return (string)cache.a (filename);
      }
      string data = null;
      try {
        data = Ceq.V (null, filename);
      } catch (CoT readError) {
        throw new Coy ("rsb:include", "Unable to read the file specified in include." + Cyk.u (readError), node);
      }
      cache.a (filename, data);

      return data;
    }

    private Coq LoadInclude (Caa c, string filename) {
      try {
        // The key is the name before '~' or base resolution, so one raw name maps to one cache
        // entry.
        string key = filename;

        // check if content has been cached already
        if (cache.ContainsKey (key)) {
          return ((CSX)cache.a (key)).k;
        }

        // Null or empty names fall through and return null, which DC treats as nothing to run.
        if (filename != null && !filename.Equals ("")) {

          // Get document base setting.
          string docBase = node.E.cmi;

          // Where the included file is.
          CSX doc = null;

          if (filename.IndexOf ('~') != -1) { // replace ~ modifier with document base
            filename = Ceq.Lg (c, filename);
          } else if (docBase != null) { // use document base
            filename = Ceq.Q (c, docBase, filename);
          }

          string path = filename;

          string baseNow = Ceq.Ua (filename);
          // With resolvelocal, the included document uses the includer's base instead of the one
          // Ceq.Ua derives from its path.
          if (resolveLocal) {
            baseNow = docBase;
          }

          doc = new CSX (path, baseNow);
          doc.a ();
          node.I (doc.P);
          doc.P.W (node);

          cache.a (key, doc);
          return doc.k;
        }
      } catch (Exception e) {
        // Every failure here is rewrapped with the filename, which may already be the resolved
        // one.
        throw new Coy ("rsb:include", "Could not include file " + filename + ". " + Cyk.u (e), node);
      }

      return null;
    }
  }
}

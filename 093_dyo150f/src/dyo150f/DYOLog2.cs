/*
 * Builds runtime nodes for script tags from the attributes of a parsed element, and each node's qI
 * method runs that tag against a context. Each constructor walks the element's attribute list and
 * fills fields by attribute name. Any name it does not expect throws SrY, as does a missing
 * required attribute. The condition classes only fill the fields they share through SiH and set t
 * to a condition keyword, so the check itself happens in SiH. The import and include classes
 * resolve a path or library at run time; SiL also caches loaded scripts and file text.
 */
namespace dyo150f
{
  using System;

  /// <summary>
  /// Condition node with two modes: 'attr' hands evaluation to SiH, while 'value' evaluates an
  /// expression and picks a branch itself.
  /// </summary>
  internal sealed class Sib : SiH {
    public Sib(SFv element) {
      bnf = element;
      U = null;
      int count = 0;
      Sue attrs = bnf.X.B();
      while (attrs.qf()) {
        // Each attribute name is matched against the known names in turn; the first match wins and
        // anything else throws.
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (! Sun.R(name, "attr")) {
          w = new SPw(text, bnf);
        } else if (! Sun.R(name, "item")) {
          bne = new SPw(text, bnf);
        } else if (! Sun.R(name, "action")) {
          bnd = text;
        } else if (! Sun.R(name, "value")) {
          valueExpr = new SPw(text, bnf);
        } else {
          throw new SrY("rsb:check", "Unknown attribute " + name + ".", bnf);
        }
        count++;
      }
      t = "hasvalue";
      // At least one of 'attr' or 'value' is required, and 'value' cannot be combined with 'attr'.
      if (w == null && valueExpr == null) {
        throw new SrY("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", bnf);
      }
      if (valueExpr != null && (w != null || o != null)) {
        throw new SrY("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", bnf);
      }
    }

    /// <summary>
    /// Set only from the 'value' attribute; while it stays null, qI falls back to the base class
    /// behaviour.
    /// </summary>
    private SPw valueExpr = null;  

    public override void qI(SiM context) {
      if (valueExpr == null) {
        base.qI(context);
      } else {
        string value = valueExpr.H(context);
        // Only an empty string or a value matching "false" takes the else branch, so a value such
        // as "0" still runs the children.
        if (! value.Equals("") && ! Sun.R(value, "false")) {
          SbO children = bnf.v();
          Sue items = children.B();
          // Children run in document order, and a child whose chr is null is skipped rather than
          // treated as an error.
          while (items.qf()) {
            SFv child = (SFv) items.qV();
            Srr handler = (Srr) child.chr;
            if (handler != null) {
              handler.qI(context);
            }
          }
        } else {
          // U is cleared in the constructor, so this branch does nothing unless U has been set
          // after construction.
          if (U != null) {
            U.qI(context);
          }
        }
      }
    }
  }

  /// <summary>
  /// Equality condition node that needs both 'attr' and 'value'; an optional 'case' attribute picks
  /// the comparison keyword.
  /// </summary>
  internal sealed class Siu : SiH {
    public Siu(SFv element) {
      bnf = element;
      U = null;
      int count = 0;
      Sue attrs = bnf.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (! Sun.R(name, "attr")) {
          w = new SPw(text, bnf);
        } else if (! Sun.R(name, "action")) {
          bnd = text;
        } else if (! Sun.R(name, "item")) {
          bne = new SPw(text, bnf);
        } else if (! Sun.R(name, "value")) {
          bng = new SPw(text, bnf);
        } else if (! Sun.R(name, "case")) {
          caseMode = text;
        } else {
          throw new SrY("rsb:equals", "Unknown attribute " + name + ".", bnf);
        }
        count++;
      }
      t = "equals";
      // The 'case' text is lowercased before the comparison, so "Ignore" or "INSENSITIVE" also
      // switch t to "equalsignorecase".
      if (caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive"))) {
        t = "equalsignorecase";
      }
      if (w == null || bng == null) {
        throw new SrY("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", bnf);
      }
    }
    private string caseMode = null;  
  }

  // End of node equals.

  internal sealed class Siq : SiH {
    public Siq(SFv element) {
      bnf = element;
      U = null;
      int count = 0;
      Sue attrs = bnf.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (! Sun.R(name, "attr")) {
          w = new SPw(text, bnf);
        } else if (! Sun.R(name, "action")) {
          bnd = text;
        } else if (! Sun.R(name, "item")) {
          bne = new SPw(text, bnf);
        } else {
          throw new SrY("rsb:notnull", "Unknown attribute " + name + ".", bnf);
        }
        count++;
      }
      t = "notnull";
      // Either 'attr' or 'item' is enough here, even though the message names only 'attr'.
      if (w == null && bne == null) {
        throw new SrY("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", bnf);
      }
    }
  }

  // End of node notnull.

  internal sealed class SiF : SiH {
    public SiF(SFv element) {
      bnf = element;
      U = null;
      int count = 0;
      Sue attrs = bnf.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (! Sun.R(name, "attr")) {
          w = new SPw(text, bnf);
        } else if (! Sun.R(name, "value")) {
          bng = new SPw(text, bnf);
        } else if (! Sun.R(name, "item")) {
          bne = new SPw(text, bnf);
        } else if (! Sun.R(name, "action")) {
          bnd = text;
        } else {
          throw new SrY("rsb:notequals", "Unknown attribute " + name + ".", bnf);
        }
        count++;
      }
      t = "notequals";
      // Both 'attr' and 'value' must be present; either one alone throws.
      if (w == null || bng == null) {
        throw new SrY("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", bnf);
      }
    }
  }

  // End of node notequal.

  internal sealed class Sic : SiH {
    public Sic(SFv element) {
      bnf = element;
      U = null;
      int count = 0;
      Sue attrs = bnf.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (! Sun.R(name, "attr")) {
          w = new SPw(text, bnf);
        } else if (! Sun.R(name, "action")) {
          bnd = text;
        } else if (! Sun.R(name, "item")) {
          bne = new SPw(text, bnf);
        } else {
          throw new SrY("rsb:notexist", "Unknown attribute " + name + ".", bnf);
        }
        count++;
      }
      t = "null";
      // As with notnull, 'item' alone satisfies this check.
      if (w == null && bne == null) {
        throw new SrY("rsb:null", "Attribute 'attr' must be specified for rsb:null.", bnf);
      }
    }
  }

  // End of node null.

  internal sealed class SiD : Srr {
    /// <summary>
    /// Reads 'lib', 'prefix' and 'ns' into expressions, which are evaluated later in qI rather than
    /// here.
    /// </summary>
    public SiD(SFv element) {
      U= element;
      SHS.S(element.D());
      int count = 0;
      Sue attrs = U.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (! Sun.R(name, "lib")) {
          library = new SPw(text, U);
        } else if (! Sun.R(name, "prefix")) {
          prefix = new SPw(text, U);
        } else if (! Sun.R(name, "ns")) {
          nameSpace = new SPw(text, U);
        } else {
          throw new SrY("rsb:import", "Unknown attribute " + name + ".", U);
        }
        count++;
      }
      if (library == null) {
        throw new SrY("rsb:import", "Attribute 'lib' must be specified for rsb:import.", U);
      }
      // A prefix needs a namespace, but 'ns' without 'prefix' is accepted.
      if (prefix != null && nameSpace == null) {  
        throw new SrY("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", U);
      }
    }

    private SPw library;  

    protected internal SFv U;  

    private SPw nameSpace;  
    
    private SPw prefix;  

    public void qI(SiM context) {
      SHF host = context.D();
	    // Optional 'ns' and 'prefix' reach pW as null when absent; 'lib' is always evaluated
	    // because the constructor requires it.
	    host.pW(library.H(context), nameSpace != null ? nameSpace.H(context):null, prefix != null ? prefix.H(context):null); 
    }
  }

  // End of node import.

  internal sealed class SiX : Srr {
    /// <summary>
    /// Any attribute whose lowercased name starts with "file" or "document" sets the path
    /// expression, so "filename" works too; if several match, the last one wins.
    /// </summary>
    public SiX(SFv element) {
      node = element;
      Sue attrs = node.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document")) {
          fileExpr = new SPw(text, node);
        } else {
          throw new SrY("rsb:includec", "Unknown attribute " + name + ".", node);
        }
      }
    }

    private SFv node;  

    private SPw fileExpr;  

    /// <summary>
    /// Copies the raw bytes of a file into the context's output without running them as script.
    /// </summary>
    public void qI(SiM context) {
      context.R();
      context.id(node.cho);
      Srb output = context.C();
      // With no output there is nowhere to write, so the method returns before it checks the file
      // attribute at all.
      if (output == null) {
        return;
      }
      if (fileExpr == null) {
        throw new SrY("rsb:includec", "Missing file attribute.", node);
      }
      string path = fileExpr.H(context);
      try {
        // A null or empty path writes nothing.
        if (path != null && ! path.Equals("")) {
          string baseDir = node.m.cis;
          // A path containing '~' is resolved through Stg.NN, while any other path is resolved
          // against the element's base directory when one is known.
          if (path.IndexOf('~') != -1) {
            path = Stg.NN(context, path);
          } else if (baseDir != null) {
            path = Stg.P(context, baseDir, path);
          }
          Srb input = null;
          try {
            SKK fileSystem = new SKP(context);
            input = (Srb) fileSystem.pL(path, "r", false);
            byte[] buffer = new byte[10240];
            int read = 0;
            // Reads in 10240-byte chunks and passes each chunk to SFF.o for only the bytes read,
            // so a short last read adds no stale bytes from the buffer.
            while ((read = input.ps(buffer, 0, 10240)) > 0) {
              output.qW(SFF.o(buffer, 0, read));
            }
          } finally {
            // Errors while closing are swallowed so they cannot hide an earlier read failure; any
            // other failure is wrapped as SrY with the path.
            try {
              if (input != null) {
                input.qJ();
              }
            } catch (Exception) {
            }
          }
        }
      } catch (Exception ex) {
        throw new SrY("rsb:includec", "Could not include file " + path + ". " + SFD.o(ex), node);
      }
    }
  }

  /// <summary>
  /// Include node that loads another script and runs it in the current context, or keeps a file's
  /// text when 'language' is set.
  /// </summary>
  internal sealed class SiL : Srr {
    private SFv node;  

    private SPw fileExpr;  

    /// <summary>
    /// Holds two kinds of entry: SPZ sources stored by LoadScript under the unresolved file text,
    /// and file text stored by M under the resolved path.
    /// </summary>
    private SuK cache = new SuK();  

    private bool resolveLocal = false;  

    private string language = null;  

    public SiL(SFv element) {
      node = element;
      Sue attrs = node.X.B();
      while (attrs.qf()) {
        SFA attr = (SFA) attrs.qV();
        string name = attr.K();
        string text = attr.E();
        if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document")) {
          fileExpr = new SPw(text, node);
        } else if (name.StartsWith("resolvelocal")) {
          if (text.ToLower().Equals("true")) {
            resolveLocal = true;
          }
        } else if (name.StartsWith("language")) {
          language = text;
        } else {
          throw new SrY("rsb:include", "Unknown attribute " + name + ".", node);
        }
      }
      if (language != null && (fileExpr == null || fileExpr.ToString().Equals(""))) {
        throw new SrY("rsb:include", "The file to be included must be specified when language is set.", node);
      }
      // With 'resolvelocal' set and no language, the script is loaded once at construction from
      // the raw attribute text, with a null context, and stored on the element's chr.
      if (resolveLocal && language == null && fileExpr != null) {
        Srg script = LoadScript(null, fileExpr.ToString());
        node.D().chr = script;
      }
    }

    public void qI(SiM context) {
      // When a language is set, the file is only read through M, so qI does no work.
      if (language != null) {
        return;
      }
      context.R();
      context.id(node.cho);
      if (fileExpr == null) {
        throw new SrY("rsb:include", "The file to be included must be specified.", node);
      }
      Srg script = LoadScript(context, fileExpr.H(context));
      if (script != null) {
        // The include nesting is capped: once the value from context.B.U.x() goes above 200, the
        // include is reported as a circular reference.
        if (context.B.U.x() > 200) {
          throw new SrY("rsb:include", "Unable to include file because scripts circular references.", node);
        }
        // j is called before the script runs and E in finally, so the pair stays matched even if
        // the included script throws.
        context.B.U.j(script);
        try {
          script.qI(context);
        } finally {
          context.B.U.E();
        }
      }
    }

    /// <summary>
    /// Returns the 'language' attribute text, or null if the attribute was absent.
    /// </summary>
    public string K()
    {
      string result = language;
      return result;
    }

    public string M()
    {
      // Resolves the raw attribute text against the element's base directory and returns the file
      // text, which is read only once per resolved path.
      string path = Stg.P(null, node.m.cis, fileExpr.ToString());
      if (cache.ContainsKey(path)) {
          return (string) cache.o(path);
      } else {
        string content = null;
        try {
	        content = Stg.u(null, path);
        } catch (Srj ex) {
	        throw new SrY("rsb:include", "Unable to read the file specified in include." + SFD.o(ex), node);
        }
        cache.u(path, content);
        return content;
      }
    }

    /// <summary>
    /// Returns the compiled script for a file, building and caching its SPZ on first use; a null or
    /// empty file returns null.
    /// </summary>
    private Srg LoadScript(SiM context, string file) {
      try {
        string key = file;
        // The key is the file text before resolution, so the same relative text seen again returns
        // the cached script without resolving the path again.
        if (cache.ContainsKey(key)) {
          return ((SPZ) cache.o(key)).E;
        } else {
          if (file != null && ! file.Equals("")) {
            string baseDir = node.m.cis;
            SPZ source = null;
            if (file.IndexOf('~') != -1) {
              file = Stg.NN(context, file);
            } else if (baseDir != null) {
              file = Stg.P(context, baseDir, file);
            }
            string path = file;
            string dir = Stg.Y(file);
            // With resolvelocal, the base directory passed to SPZ is the including element's
            // directory instead of the included file's directory.
            if (resolveLocal) {
	            dir = baseDir;
            }
            source = new SPZ(path, dir);
            source.n();
            // The parsed tree and the including element are linked in both directions before the
            // source is cached.
            node.l(source.x);
            source.x.o(node);
            if (source != null) {
              cache.u(key, source);
              return source.E;
            }
          }
          return null;
        }
      } catch (Exception ex) {
        // Any failure, including one thrown while resolving or parsing, becomes an SrY that names
        // the file.
        throw new SrY("rsb:include", "Could not include file " + file + ". " + SFD.o(ex), node);
      }
    }
  }
}

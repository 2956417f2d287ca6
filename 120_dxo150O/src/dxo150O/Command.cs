/*
 * Turns script elements whose names start with rsb: into command objects and runs them: dispatch
 * on the keyword, included and compiled scripts, attribute mapping, pattern matching, and writing
 * rows out as a wrapped JSON payload. LOq.R builds one command per node and stores it on the node;
 * a parent whose command implements LVV, such as LOZ, is told about each built child, which is how
 * rsb:else attaches to rsb:match. LOA and LOs/LOh run a script with merged parameters, and LOs/LOh
 * forward each produced item to the caller's output while collecting copies for the script's
 * cache. LOU writes a header, then one array per item, then a footer of column names and types, so
 * its HG, Kz and Ha must be called in that order. LOT formats exception details into entries that
 * it passes to LGD.
 */
namespace dxo150O {
/// <summary>
/// Each item becomes a JSON array of quoted values, one per column, inside a data array; HG opens
/// the payload, Kz writes rows, Ha closes it with columnnames and columntypes in the same column
/// order.
/// </summary>
internal sealed class LOU : LOi, LxW, LxN {
  public override void Kz(LOW context, LVs item) {
    LGY names;
    int i;
    
    // The comma separates rows, so it is skipped for the first row only; firstRow is cleared after
    // the row is written.
    if (!firstRow) {
      A.nD(",");
    }
    A.nD("[");
    
    // When a "*" definition was seen, names new to this item are appended in first-seen order and
    // never removed, so later rows can hold more entries than earlier ones.
    if (allColumns) {
      names = item.ve(null, false);
      for (i = 0; i < names.R(); i++) {
        if (! columns.Contains(names.i(i))) {
          columns.Add(names.i(i));
        }
      }
    }
    
    // Values are read in the same order as columns, which is also the order Ha writes for
    // columnnames.
    for (i = 0; i < columns.R(); i++) {
      if (i > 0) {
        A.nD(",");
      }
      A.nD("\"");
      A.nD(b(item.g((string)columns.i(i))));
      A.nD("\"");
    }
    
    A.nD("]");
    firstRow = false;
    
    Q(context);
  }
  
  public override void HG(LOW context) {
    
    LVC script;
    string opName;
    
    // u is public and may be set from outside; only when it is still null is it taken from the
    // context.
    if (u == null) {
      u = context.R();
    }
    
    // A script on top of bex supplies the operation; without one, the operation is looked up by
    // the _opname value of u, and an absent _opname leaves operation null.
    if (context.I.bex.b() > 0) {
      script = (LVC)context.I.bex.c();
      if (script != null) {
        operation = script.R();
      }
    } else {
      opName = u.vX("_opname", false);
      if (opName != null) {
        operation = (LOC)context.I.O.x(opName);
      }
    }
    
    // LoadColumns needs operation and u set first; with a null operation it returns at once and
    // leaves the column list empty.
    LoadColumns();
    
    // The payload opens with the name held in context.I.X followed by an open parenthesis; Ha
    // writes the matching "]})".
    A.nD(context.I.X);
    A.nD("({\"data\":[");
  }
  
  public override void Ha(LOW context) {
    
    int n;
    
    A.nD("],");
    A.nD("\"columnnames\":[");
    for (n = 0; n < columns.R(); n++) {
      if (n > 0) {
        A.nD(",");
      }
      A.nD("\"");
      A.nD(b(columns.i(n).ToString()));
      A.nD("\"");
    }
    
    A.nD("],\"columntypes\":[");
    for (n = 0; n < columns.R(); n++) {
      if (n > 0) {
        A.nD(",");
      }
      
      // A column with no recorded type is reported as "string".
      string dataType = "string";
      string dataColumn= (string)columns.i(n);
      
      if (columnTypes.ContainsKey(dataColumn)) {
        dataType = (string)columnTypes.x(dataColumn);
      }
      
      A.nD("\"");
      A.nD(b(dataType));
      A.nD("\"");
    }
    
    A.nD("]})");  
    
    Q(context);  
  }
  
  /// <summary>
  /// Error output is wrapped in the same name and parentheses as normal output.
  /// </summary>
  public override void vu(LOW context, CodedException description) {
    A.nD(context.I.X);
    A.nD("(");
    base.vu(context, description);
    A.nD(")");
    
    Q(context);
  }
  
  /// <summary>
  /// Columns come from the operation's definitions, with bjl preferred when it is non-empty and bjk
  /// used otherwise; names are lowercased, and "*" sets allColumns instead of adding a column.
  /// </summary>
  private void LoadColumns() {
    
    LGY defns;
    int i;
    LDV defn;
    string name;
    LVs first;
    LGY attr;
    string column;
    
    if (operation == null) {
      return;
    }
    
    defns = new LGY();
    if (operation.bjl != null && operation.bjl.R() > 0) {
      defns = operation.bjl;
    } else if (operation.bjk != null) {
      defns = operation.bjk;
    }
    
    for (i = 0; i < defns.R(); i++) {
      defn = (LDV)defns.i(i);
      name = defn.I.ToLower();
      if (name.Equals("*")) {
        allColumns = true;
      } else {
        columns.Add(name);
        if (defn.K != null && defn.K.Length > 0) {
          columnTypes.g(name, defn.K);      
        }
      }
    }
    
    // The first item of u can replace the definition-based list: each of its attributes matching
    // prov:*@type yields one column.
    if (u.HG().R() > 0) {
      first = (LVs)u.HG().c(0);
      attr = first.A("prov:*@type");

      if (attr.R() > 0) {
        // Only the column list is cleared; types already recorded from definitions stay and take
        // precedence at 156.
        columns.Clear();
        for (i = 0; i < attr.R(); i++) {
          name = (string)attr.c(i);
          // The offset 5 and length-based bound passed to LNG.M match the five characters of both
          // "prov:" and "@type".
          column = LNG.M(name, 5, name.Length - 5);
          columns.Add(column);
          
          if (!columnTypes.ContainsKey(column)) {
            columnTypes.g(column, first.g(name));
          }
        }
      }
    }
  }

  /// <summary>
  /// Item source used by LoadColumns and, through Kz callers, by the row loop.
  /// </summary>
  public LVs u = null;
  private LOC operation = null;
  private bool allColumns = false;
  private LGY columns = new LGY();
  private LGA columnTypes = new LGA();
  private bool firstRow = true;
}
}
namespace dxo150O {
/// <summary>
/// Maps a parsed rsb: node to its command; several keywords share one class, such as select and
/// switch, or exist, exists and notnull.
/// </summary>
internal sealed class LOq {
  public static Lxs R(Lkm node) {
    Lxs b = null;
    string keyword = node.J();
    
    // A node that already holds a command returns null instead of building a second one, so each
    // node gets exactly one command.
    if (node.u != null) {
      return null;
    }
    
    if (node.b().StartsWith("rsb:")) {
      if (LNG.b(keyword, "info")) {
        b = new LON(node);
      } else if (LNG.b(keyword, "set")) {
        b = new LCB(node);
      } else if (LNG.b(keyword, "setc")) {
        b = new LCA(node);
      } else if (LNG.b(keyword, "setm")) {
        b = new LCs(node);
      } else if (LNG.b(keyword, "call")) {
        b = new LVf(node);
      } else if (LNG.b(keyword, "check")) {
        b = new LfZ(node);
      } else if (LNG.b(keyword, "enum")) {
        b = new Lfk(node);
      } else if (LNG.b(keyword, "first")) {
        b = new Lfq(node);
      } else if (LNG.b(keyword, "last")) {
        b = new LOB(node);
      } else if (LNG.b(keyword, "unset")) {
        b = new LCP(node);
      } else if (LNG.b(keyword, "restrict")) {
        b = new LCJ(node);
      } else if (LNG.b(keyword, "include")) {
        b = new LOO(node);
      } else if (LNG.b(keyword, "includec")) {
        b = new LOf(node);
      } else if (LNG.b(keyword, "map")) {
        b = new LOP(node);
      } else if (LNG.b(keyword, "cache")) {
        b = new LVD(node);
      } else if (LNG.b(keyword, "select") || LNG.b(keyword, "switch")) {
        b = new LCq(node);
      } else if (LNG.b(keyword, "case")) {
        b = new LCi(node);
      } else if (LNG.b(keyword, "render")) {
        b = new LCm(node);
      } else if (LNG.b(keyword, "else")) {
        b = new LfC(node);
      } else if (LNG.b(keyword, "equal") || LNG.b(keyword, "equals")) {
        b = new LOr(node);
      } else if (LNG.b(keyword, "exist") || LNG.b(keyword, "exists") || LNG.b(keyword, "notnull")) {
        b = new LOL(node);
      } else if (LNG.b(keyword, "notexist") || LNG.b(keyword, "notexists") || LNG.b(keyword, "null")) {
        b = new LOx(node);
      } else if (LNG.b(keyword, "notequal") || LNG.b(keyword, "notequals")) {
        b = new LOD(node);
      } else if (LNG.b(keyword, "if")) {
        b = new LfP(node);
      } else if (LNG.b(keyword, "throw")) {
        b = new LCh(node);
      } else if (LNG.b(keyword, "finally")) {
        b = new LfU(node);
      } else if (LNG.b(keyword, "pipe")) {
        b = new LCC(node);
      } else if (LNG.b(keyword, "try")) {
        b = new LCT(node);
      } else if (LNG.b(keyword, "print")) {
        b = new LCN(node);
      } else if (LNG.b(keyword, "catch")) {
        b = new LVO(node);
      } else if (LNG.b(keyword, "break")) {
        b = new Lxh(node);
      } else if (LNG.b(keyword, "push")) {
        
        // rsb:push with any attribute whose lowercase name starts with "op" becomes a call command
        // flagged through N(true); otherwise it is a plain push.
        bool isCall = false;
        LGU iter = node.cbb.b();
        while (iter.He()) {
          Lkk attr = (Lkk)iter.HX();
          string name  = attr.O();
          if (name.ToLower().StartsWith("op")) {
            isCall = true;
            break;
          }
        }
        if (isCall) {
          LVf command = new LVf(node);
          command.N(true);
          b = command;
        } else {
          b = new LCk(node);
        }
      } else if (LNG.b(keyword, "match")) {
        b = new LOZ(node);
      } else if (LNG.b(keyword, "continue")) {
        b = new LVm(node);
      } else if (LNG.b(keyword, "default")) {
        b = new LCU(node);
      } else if (LNG.b(keyword, "script")) {
        b = new LVC(node);
      } else if (LNG.b(keyword, "connector")) {
        b = new LVG(node);
      } else if (LNG.b(keyword, "import")) {
        b = new LOV(node);
      } else if (LNG.b(keyword, "validate") || LNG.b(keyword, "assert")) {
        b = new LCZ(node);
      } else {
        throw new LVE("rsb:parse", "Could not recognize the keyword '" + keyword + "'. Please verify the keyword name.", node);
      }
      
      // The command is stored before the parent is notified, so the parent's He can read child.u;
      // this is how LOZ picks up its else branch.
      node.u = b;
      if (node.w() != null && node.w().u is LVV) {
        ((LVV)node.w().u).He(node);
      }
    } else {
      // Any element whose name does not start with rsb: is rejected.
      throw new LVE("rsb:parse", "Could not recognize the keyword '" + node.b() + "'. Please verify the keyword name.", node);
    }
    
    return b;
  }
}

    /// <summary>
    /// rsb:last runs its children only where the constructor has checked that the parent is
    /// rsb:call or rsb:enum and that no attributes are given.
    /// </summary>
    internal sealed class LOB : Lxs {
      
      private Lkm node;
      
      public LOB(Lkm element) {
        node = element;

        // The parent is built first so its command type can be checked; when it already exists R
        // returns null but node.w().u is still set.
        LOq.R(node.w());
        if (! (node.w().u is LVf) && ! (node.w().u is Lfk)) {
          throw new LVE("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", node);
        }
        if (element.cbb != null && element.cbb.R() != 0) {
          throw new LVE("rsb:last", "rsb:last should not have any attributes.", node);
        }
      }
      
      public void Hl(LOW context) {
        context.i();
        context.Va(node.cbd);
        
        LGY children = node.Y();
        LGU iter = children.b();
        
        Lkm child;
        Lxs command;
        
        // Children run in document order; a child node without a command is skipped.
        while (iter.He()) {
          child = (Lkm)iter.HX();
          command = (Lxs)child.u;
          if (command != null) {
            command.Hl(context);
          }  
        }
      }
    }
}
namespace dxo150O {
/// <summary>
/// Runs a script as a named operation, merging request parameters with the operation's defaults and
/// wrapping failures in coded exceptions.
/// </summary>
internal sealed class LOA : LxT {

  private string operationName;
  private string scriptPath;
  private UZ script;
  private string source = "";
  private string queryString = "";
  private LVs parameters = new LVs();
  private LOC operation = null;

  public LOA(string path) {
    source = path;
    string[] parts = new string[1];

    // The path is split into a script path in parts[0] and parameters; the operation is named
    // after that script path.
    LDC.F(path, parameters, parts);    
    scriptPath = parts[0];
    operationName = scriptPath;
  }

  public LOA(UZ compiled) {
    script = compiled;
    scriptPath = LDC.x(compiled);
    // A script given already compiled has no source path, so vm skips reparsing parameters.
    operationName = "RSBOperation";
  }


  /// <summary>
  /// Loads the script and creates the operation lazily, giving it the script's description when
  /// there is one.
  /// </summary>
  public LOC HC(LOW context) {
    if (script == null) {
      script = context.Y(scriptPath);
    }

    if (operation == null) {
      operation = new LOC(operationName);

      string description = script.Ip();
      if (description != null) {
        operation.t(description);
      }
    }
    
    return operation;
  }

  public void Hq(string query) {
    queryString = query;
  }

  public void vm(LOW context, bool shareState) {
    
    // Parameters are rebuilt from the source plus the latest query string, so the ones parsed in
    // the constructor are replaced.
    parameters = new LVs();

    if (script == null) {
      script = context.Y(scriptPath);    
    }
    if (source.Length > 0) {
      LDC.F(source + queryString, parameters, null);
    }
    
    R(script, context);
  }
  
  /// <summary>
  /// When LOk.x returns -1 the compiled script handles the request; otherwise the replacements
  /// stored at that index are copied, one per HI/Hn pair, into the request.
  /// </summary>
  private void Dispatch(UZ compiled, LVk request) {
    int index = LOk.x(compiled);
    if (index != -1) {
      LOE replace = new LOE(((LOE)request.Hv()).E().vo("*", true));
      LOk.c(replace, index);
      
      LOJ[] replacements = LOk.P(index);
      for (int i = 0; i < replacements.Length; i++) {
        LOJ cur = request.HI();
        cur.CopyFrom(replacements[i]);
        request.Hn();
      }
    } else {
      compiled.mK(request);
    }
  }

  public void R(UZ compiled, LOW context) {
    if (operation == null) {
      operation = new LOC(operationName);
      
      string description = compiled.Ip();
      if (description != null) {
        operation.t(description);
      }
    }
    
    // An "info" request only has the operation describe itself through P and does not run the
    // script.
    if (context.I.i != null && context.I.i.Equals("info")) {
      operation.P(context);
      return;
    }

    parameters.Hz(context.g());

    // operation.x derives the inputs from the merged parameters; unless bjt is set, the parameters
    // are merged in again afterwards.
    LVs inputs = operation.x(parameters, context);
    
    if (!operation.bjt) {
      // Request parameters need to override defaults
      inputs.Hz(parameters);
    }
    
    LOE request = new LOE(inputs);
    LOE output = new LOE(context.Z());

    LOE error = new LOE(context.V());
    LVs doccons = context.V();

    string uri = operation.Q();
    // The output URI is set only when LDC.P reports false for the operation's URI.
    if (!LDC.P(uri)) {
      output.c(uri);
    }
    
    try {
      // _path is set for the duration of the dispatch and reset to null in finally, even when the
      // script throws.
      doccons.vT("_path", (string)context.K.c());
      LVk src = new LVk(context, request, output, error, context.Q());

      Dispatch(compiled, src);
    } catch (System.Exception ex) {
      if (ex is LVE) {
        throw (LVE)ex;
      } else if (ex is ItemReadOnlyException) {
        throw (ItemReadOnlyException)ex;
      } else if (ex is CodedException) {
        if (((CodedException)ex).i() == null || ((CodedException)ex).i().Length == 0) {
          throw new CodedException(LDC.c(scriptPath), ((CodedException)ex).N(), ((CodedException)ex).R());
        } else {
          throw (CodedException)ex;
        }
      }
      throw new CodedException(LDC.c(scriptPath), ex.Message, ex.StackTrace);
    } finally {
      doccons.vT("_path", (LGY)null);
    }
  }
}


}
namespace dxo150O {
/// <summary>
/// Runs another script in a child context and forwards each item it produces to the caller's
/// output, keeping copies for the script's cache.
/// </summary>
internal class LOs : LxT, LxN {

  protected internal Lfi d;
  private string[] pathParts = new string[2];
  private LxN output = null;

  private LOW parentContext = null;
  private LVs inputs = null;
  private LVs meta = null;
  private LVs outputItem = null;
  
  private bool restoreContext = false;
  private string scriptPath = "";

  protected internal LGY F = new LGY();
  protected internal LVs t = new LVs();

  public LOs(string path) {
    bool isResource = false;
 
    if (path.StartsWith("resource://")) {
      scriptPath = LNG.F(path, "resource://".Length);
      isResource = true;
    } else if (path.StartsWith("jar://")) {
      scriptPath = LNG.F(path, "jar://".Length);
      isResource = true;
    } else {
      scriptPath = path;
    }

    // pathParts[0] receives the script path and pathParts[1], used in vm, an optional value for
    // the child's I.p; parameters go to t.
    LDC.F(scriptPath, t, this.pathParts);

    if (!isResource) {
      d = new Lfi(this.pathParts[0]);
      d.h();
    } else {
      d= new Lfi(null);
      d.R(null, this.pathParts[0], LDC.A(this.pathParts[0]), null, null);
    }
  }

  public void Hq(string query) {
    t = new LVs();
    LDC.F(scriptPath + query, t, null);
  }

  public virtual void vm(LOW context, bool shareState) {
    LxZ sharedState = null, sharedStack = null;
    outputItem = context.Z();
    inputs = context.g();
    output = context.Q();
    meta = context.V();
    parentContext = context;
    
    // The script is pushed on bex and popped in finally, so the stack stays balanced when the
    // child throws.
    parentContext.I.bex.R(d.S);
    
    // Only when shareState is set does the child get the parent's state and stack, and they are
    // copied back afterwards.
    if (shareState) {
      sharedState = context.bkg;
      sharedStack = context.lW();
    }
    
    LOW childContext = parentContext.F(this, sharedState, sharedStack);
    childContext.I = parentContext.I;
    childContext.bkb.g("_meta", meta);
    
    int i;
    string name;
    
    // Values named in I.M are copied from the parent only when the parent has them.
    for (i = 0; i < childContext.I.M.R(); i++) {
      name = (string)parentContext.I.M.i(i);
      if (parentContext.bkb.x(name) != null) {
        childContext.bkb.g(name, parentContext.bkb.x(name));
      }
    }
    
    childContext.lM();
    childContext.Vc(meta);
    if (pathParts[1] != null) {
      childContext.I.p = pathParts[1];
    }
     
    // Path parameters in t are merged into _input before the caller's inputs.
    LVs childInputs = childContext.J("_input");      
    childInputs.Hz(t);
    childInputs.Hz(inputs);
    
    childContext.li();
    childContext.bkd = context.bkd;

    // F is reset per run; after the child finishes, any collected items go to the script's cache.
    F = new LGY();
    try {
      d.c(childContext);

      if (F != null && F.R() > 0) {
        d.S.U().F(context, F);
      }
    } finally {
      // The parent context is restored with lM only if Kz ran at least once and set
      // restoreContext.
      if (restoreContext) {
        parentContext.lM();
      }

      parentContext.I.bex.V();
      
      if (shareState) {
        context.bkg = childContext.bkg;
        context.VN(childContext.lW());
      }
    }
  }

  /// <summary>
  /// outputItem is cleared before and after each forward, so values from one item do not carry into
  /// the next.
  /// </summary>
  public virtual void Kz(LOW context, LVs item) {
    outputItem.nu(null);
    outputItem.vq(item, false);
    
    LVs vals = context.R();
    LVs mvals = context.V();
    
    // Values of the current context are combined with its V() values, when they differ, and
    // installed on the parent before the item is forwarded.
    if (vals != mvals) {
      vals.Hz(mvals);
    }
    
    parentContext.Vc(vals);
    
    restoreContext = true;
    output.Kz(parentContext, outputItem);
    outputItem.nu(null);
    
    LVD cache;

    if (d.S != null && d.S.U() != null) {
      cache = d.S.U();
      // Items are collected when cache.O() is true or M is false; the first entry is a copy of the
      // meta values and each item follows as a copy.
      if (cache.O() || !cache.M) {
        if (F.R() == 0) {
          F.Add(LVs.A(meta, false));
        }

        F.Add(LVs.A(item, false));
      }
    }
  }
  
  /// <summary>
  /// The operation comes from the loaded script's S.
  /// </summary>
  public LOC HC(LOW context) {
    LOC operation = d.S.R();
    return operation;
  }
  
}

}
namespace dxo150O {
/// <summary>
/// Runs the included script in the caller's own context instead of a child one, installing itself
/// as the output so items pass through Kz.
/// </summary>
internal sealed class LOh : LOs {

  internal static byte[] v;
  private int itemCount = 0;
  private LxN output = null;
  
  public LOh(string path) : base(path) {
  }
  
  public override void vm(LOW context, bool shareState) {
    context.I.bex.R(d.S);

    // Path parameters in t are merged into the current _input.
    LVs vals = context.J("_input");
    vals.Hz(t);
    F = new LGY();
    
    try {
      output = context.Q();
      // The previous output is saved first and used by Kz; lj in finally is paired with Z(this),
      // and V with the push on bex.
      context.Z(this);

      d.c(context);

      if (F != null && F.R() > 0) {
        d.S.U().F(context, F);
      }
    } finally {
      context.lj();
      context.I.bex.V();
    }
  }

  public override void Kz(LOW context, LVs item) {
    itemCount++;

    if (output != null) {
      output.Kz(context, item);
    }

    LVD cache;

    if (d.S != null && d.S.U() != null) {
      cache = d.S.U();
      // Cached entries start with a copy of context.V() and then hold one copy per item, as in
      // LOs.Kz.
      if (cache.O() || !cache.M) {
        if (F.R() == 0) {
          F.Add(LVs.A(context.V(), false));
        }

        F.Add(LVs.A(item, false));
      }
    }
  }
}



}
namespace dxo150O {
/// <summary>
/// Builds log entries with script, type, message and timestamp and passes each to the LGD target
/// under "log".
/// </summary>
internal sealed class LOT {
    
    private LGD logger = null;

    internal LOT(LGD target) {
      logger = target;
    }

    public void M(string message, System.Exception error) {
      c("", message, error);
    }

    /// <summary>
    /// The message is the text plus a newline, then the error's code and message, with R() also
    /// added for LVE, or LkV.U for any other error.
    /// </summary>
    public void c(string script, string text, System.Exception error) {
      
      string message = "";
      
      if (text != null) {
        message += text + " \n";
      }

      // Errors of type ScriptExecutionException are never logged.
      if (!(error is ScriptExecutionException)) {
        if (error is LVE) {
          LVE reErr = (LVE)error;

          message += reErr.i() + ": " + reErr.N() + " \n" + reErr.R();
        } else if (error is CodedException) {
          CodedException reE = (CodedException)error;

          message += reE.i() + ": " + reE.N();
        } else {
          message += LkV.U(error);
        }
        
        k(script, "error", message);
      }
    }

    /// <summary>
    /// Empty or null messages are dropped; when LGm(script).h() is true the path is normalised, so
    /// \dir\f.rsb becomes /dir/f.rsb and then ~/dir/f.rsb, and dir\f.rsb becomes ~/dir/f.rsb.
    /// </summary>
    public void k(string script, string type, string message) {
      LVs data;
      
      if (message != null && message.Length > 0) {
        if (new LGm(script).h()) {
          script = LDC.FQ(script);
          script = script.Replace("\\", "/");
          if (script.StartsWith("/")) {
            script = "~" + script;
          }
          if (!script.StartsWith("~")) {
            script = "~/" + script;
          }
        }
        
        data = new LVs();
        data.vT("script", script);
        data.vT("type", type);
        data.vT("message", message);
        data.vT("timestamp", N());
        
        if (logger != null) {
          logger.R("log", data, null);
        }
      }
    }
    
    /// <summary>
    /// Timestamp with milliseconds and the time-zone offset.
    /// </summary>
    public static string N() {
      LmG m = new LmG();
      string ts = m.pw("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");
      return ts;
    }
    
    public static string X = LBm.F;
}
}
namespace dxo150O {
/// <summary>
/// rsb:map copies attribute values from one item into another according to a parsed map string.
/// </summary>
internal sealed class LOP : Lxs {
  private LfN inputExpr;
  private LfN mapExpr;
  private Lkm node;
  internal LVs m = null;
  internal LGA w = null;
  private LfN outputExpr;
  internal string bku = null;
  internal LVs F = null;
  
  public LOP(Lkm element) {
    node = element;
    
    LGU iter = node.cbb.b();
    while (iter.He()) {
      Lkk attr = (Lkk)iter.HX();
      string name = attr.O();
      string value = attr.g();
      // from or any name starting with "in" sets the input, to or any name starting with "out" the
      // output; all three attributes are required.
      if (name.Equals("from") || name.StartsWith("in")) {
        inputExpr = new LfN(value, node);
      } else if (name.Equals("to") || name.StartsWith("out")) {
        outputExpr = new LfN(value, node);
      } else if (name.Equals("map")) {
        mapExpr = new LfN(value, node);
      } else {
        throw new LVE("rsb:map", "Unknown attribute \"" + name + "\".", node);
      }
    }
    
    if (inputExpr == null || outputExpr == null || mapExpr == null) {
      throw new LVE("rsb:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", node);
    }
  }
  
  /// <summary>
  /// Each value of the source attribute is written as a numbered attribute: values a and b of x
  /// become target#1 = a and target#2 = b. Writes go to F, which Hl sets first.
  /// </summary>
  private void CopyValues(string source, string target, LVs input, LVs output) {
    LGY vals = input.vy(source, true);
    if (vals == null) {
      return;
    }

    for (int i = 0; i < vals.R(); i++) {
      F.vS(target + "#" + (i + 1), (string)vals.c(i));
    }
  }
  
  public void Hl(LOW context) {
    context.i();
    context.Va(node.cbd);

    m = context.N(inputExpr.d(context));
    if (m == null) {
      throw new LVE("rsb:map", "The input item " + inputExpr.d(context) + " could not be found.", node);
    }
    
    F = context.M(outputExpr.d(context));
    
    // The map string is parsed on first use and reparsed whenever mapExpr.M() is true.
    if (bku == null || mapExpr.M()) {
      bku = mapExpr.d(context);
      
      this.w = new LGA();

      string fa = null;
      string fb = "";
      
      // Tokens are runs of letters, digits and : @ # _ *; any other character ends a token, and
      // tokens alternate between the first and second of a pair, so "a:x -> b:y" gives w["a:x"] =
      // "b:y".
      int expectSource = 1, expectTarget = 2, state = 1;

      int pos = 0;
      while (pos < bku.Length) {
        char ch = bku[pos];
        if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || 
            (ch >= '0' && ch <= '9') || ch == ':' || ch == '@' || ch == '#' || 
            ch == '_' || ch == '*') {

          fb += ch;
        } else if (!fb.Equals("")) { 
          if (state == expectSource) {
            state = expectTarget;
            fa = (fb.ToString());
            fb = "";
          } else {
            state = expectSource;
            w.g(fa, fb);
            fb = "";
          }
        }
        pos++;
      }      
      
      // An odd number of tokens leaves a pair unfinished and is rejected.
      if (!fb.Equals("")) {
        if (state != expectTarget) {
          throw new LVE("rsb:map", "Invalid map string.", node);
        }
        w.g(fa, fb);
      } else {
        if (state == expectTarget) {
          throw new LVE("rsb:map", "Invalid map string.", node);
        }
      }
    }
    
    bool isAggLocated = false;
    
    LGU iterator = w.k();
    while (iterator.He()) {
      // The check runs at the start of the next pair, so it fires only when another pair is
      // visited after an aggregate one.
      if (isAggLocated) {
        throw new LVE("rsb:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", node);
      }
      
      string source = (string)iterator.HX();
      string target = (string)w.x(source);
      
      int lsrc = source.IndexOf('*');
      int ldst = target.IndexOf('*');

      // With a second token containing *, every input attribute matching it is copied; for "out:*
      // -> in:*", in:name is written as out:name#1 and so on.
      if (ldst != -1) {
        isAggLocated = true;

        if (lsrc == -1) {
          throw new LVE("rsb;map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", node);
        }
      
        LGY names = m.A(target);
        for (int i = 0; i < names.R(); i++) {
        	string rtarget = "";
        
        	rtarget += LNG.M(source, 0, lsrc);
        	string ds = (string)names.c(i);
        	rtarget += LNG.F(ds, ldst);
        
        	CopyValues(ds, rtarget, m, F);
        }
      } else {
        // For a plain pair the second token names the input attribute read and the first names the
        // attribute written.
        CopyValues(target, source, m, F);
      }
    }
  }
  
  }
}
namespace dxo150O {
/// <summary>
/// rsb:match runs its children when value matches pattern, exactly, as a glob or as a regular
/// expression, and otherwise runs an attached rsb:else.
/// </summary>
internal sealed class LOZ : Lxs, LVV {
  private Lxs elseCommand;
  private Lkm node;
  private LfN patternExpr;
  private System.Text.RegularExpressions.Regex regex;
  private LfN valueExpr;
  private int matchType = 0;
  private string typeName = "exact";

  public LOZ(Lkm element) {
    node = element;
    elseCommand = null;    
    
    LGU iter = node.cbb.b();
    while (iter.He()) {
      Lkk attr = (Lkk)iter.HX();
      string name = attr.O();
      string value = attr.g();
      if (LNG.b(name, "pattern")) {
        patternExpr = new LfN(value, node);
      } else if (LNG.b(name, "type")) {
        typeName = value;
      } else if (LNG.b(name, "value")) {
        valueExpr = new LfN(value, node);
      } else {
        throw new LVE("rsb:match", "Unknown attribute " + name + ".", node);
      }
    }
    
    if (valueExpr == null || patternExpr == null) {
      throw new LVE("rsb:match", "The attribute 'value' & 'pattern' must be specified for a rsb:match.", node);
    }
    
    // type defaults to exact; any other value than exact, glob or regex is rejected.
    if (typeName.Equals("exact")) {
      matchType = 0;
    } else if (typeName.Equals("glob")) {
      matchType = 1;
    } else if (typeName.Equals("regex")) {
      matchType = 2;
    } else {
      throw new LVE("rsb:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
    }
  }
  
  public void Hl(LOW context) {
    context.i();
    context.Va(node.cbd);

    bool matched = false;
    string val = valueExpr.d(context);
    string pat = patternExpr.d(context);
    switch (matchType) { // match type

    case 0: // exact          
      if (pat.Equals(val)) {
        matched = true;
      }
      break;

    case 1: // glob     
      if (Lmm.V(val, pat)) {
        matched = true;
      }
      break;

    case 2: // regex
      // The Regex is built once and rebuilt only when patternExpr.M() is true; Match succeeds on a
      // match anywhere in the value, not just the whole string.
      if (regex == null || patternExpr.M()) {
        regex = new System.Text.RegularExpressions.Regex(pat);
      }
      
      System.Text.RegularExpressions.Match match = regex.Match(val);
      if (match.Success) {
        matched = true;
      }
      break;
    }

    if (matched) {
      LGY children = node.Y();

      LGU iter = children.b();
      while (iter.He()) {
        Lkm child = (Lkm)iter.HX();
        
        Lxs command = (Lxs)child.u;
        if (command != null) {
          command.Hl(context);
        }
      }
    } else if (elseCommand != null) {
      elseCommand.Hl(context);
    }
  }
  
  /// <summary>
  /// LOq.R calls this for each child built under this node; only an else command is kept, and a
  /// later one replaces an earlier one.
  /// </summary>
  public void He(Lkm child) {
    if (child.u is LfC) {
      node.V(child);
      elseCommand = (LfC)child.u;
    }
  }  

}
}

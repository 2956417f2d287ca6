/*
 * Builds an RSBScript node tree by acting as the callback handler for an LkJ parser. Text and
 * markup callbacks become rsb:print nodes under the parser's current node. Errors from the
 * callbacks pile up in errors and are thrown only after all content has been fed. R wraps the
 * content in an rsb:script root when N is true, and Finish stores the root module in S. c runs S
 * with scriptId passed to context.K.R, and context.K.V is always called afterwards.
 */
namespace dxo150O {
 using System;
 using dxo186O;
 using dxo150O;
 using dxo164O;
 using dxo183O;

 internal sealed class Lfi : hV
 {
  public Lkm L = null;
  public LVC S = null;

  private LCN printer;
  private string errors;
  private Lkm printParent;
  private string scriptFile;
  private LkJ parser;
  private string scriptId = null;
  public bool N = true;

  private LNm text = new LNm();
  private bool hasText = false;

  private string content = "";

  public Lfi(String filename)
  {
   if (filename != null)
   {
    // The given name goes through LDC.U, and the id is taken from that result by LDC.E.
    scriptFile = LDC.U((LOW) null, filename);
    scriptId = LDC.E(scriptFile);
   }
   printParent = null;
   printer = null;
  }

  public Lfi(String filename, String id)
  {
   scriptFile = filename;
   scriptId = id;
   printParent = null;
   printer = null;
  }

  public void c(LOW context)
  {
   try
   {
    if (scriptId != null)
     context.K.R(scriptId);
    if (S != null)
     S.Hl(context);
   }
   finally
   {
    if (scriptId != null)
     context.K.V();
   }
  }

  private void ParseFile(String fileName)
  {
   String tag = LDC.M((LVW) null, fileName, LBm.X);
   R(scriptId, fileName, tag, null, null);
  }

  /// <summary>
  /// Prints the text up to the first newline and drops a trailing '\r'. Example: "ab\r\ncd" prints
  /// "ab". Text with no newline is printed whole.
  /// </summary>
  private void FlushLine()
  {
   int i = text.h("\n");
   String str = null;
   if (i != -1)
   {
    if (i > 0 && text.N(i - 1) == (char)('\r')) i--;
    str = LNG.A(text, 0, i);
   }
   else
   {
    str = text.ToString();
   }
   AppendPrint(str);
  }

  private void AppendPrint(String value)
  {
   try
   {
    Lkm parent = parser.q;
    if (parent == null) return;

    // Text under the same parent as the last print node goes to that node's printer instead of
    // creating another node.
    if (printParent == parent && printer != null)
    {
     printer.N(value);
     return;
    }

    Lkm printNode = new Lkm(parent,
     "http://www.melmetro.com/ns?RsbOps/v2/", "rsb:print", "rsb", "print",
     new LGY(), new LGY(), -1, -1, parser, parser.cce);
    printNode.W.nD(value);
    LOq.R(printNode);
    parent.R(printNode);
    printParent = parent;
    printer = (LCN) printNode.u;
   }
   catch (CodedException e)
   {
    errors = errors + "Code: " + e.i() + "\nMessage: " + LkV.U(e) + "\n";
   }
  }

  /// <summary>
  /// Sends the buffered text, including anything mq added, to AppendPrint and marks hasText so the
  /// next D or y call flushes.
  /// </summary>
  public void mf(String data)
  {
   if (data == null || data.Length <= 0) return;
   text.nD(data);
   AppendPrint(text.ToString());
   hasText = true;
   text.c(0);
  }

  public void mo(String data)
  {
  }

  public void D(String uri, String localName, String qualifiedName, bool flag)
  {
   if (hasText)
   {
    FlushLine();
   }
   text.c(0);
   hasText = false;

   Lkm current = parser.q;
   try
   {
    LOq.R(current);
    // Dropping the printer makes the next text start a new print node instead of joining the
    // earlier one.
    if (printer != null)
    {
     printer = null;
    }
   }
   catch (CodedException e)
   {
    errors = errors + e.i() + " -- " + e.R() + " -- " + LkV.U(e) + "\n";
   }
  }

  public void ml(String data)
  {
  }

  public void Km(int code, String value)
  {
  }

  public void KH(String name, String[] values)
  {
  }

  public void mq(String data)
  {
   text.nD(data);
  }

  /// <summary>
  /// Comment-style and processing-instruction data (mD) are wrapped in "&lt;!…&gt;" or
  /// "&lt;?…?&gt;" and always get their own print node. They never join the current printer.
  /// </summary>
  public void mC(String data)
  {
   if (data == null || data.Length == 0) return;

   Lkm parent = parser.q;
   if (parent == null) return;

   try
   {
    Lkm printNode = new Lkm(parent,
     "http://www.melmetro.com/ns?RsbOps/v2/", "rsb:print", "rsb", "print",
     new LGY(), new LGY(), -1, -1, parser, parser.cce);
    printNode.W.nD("<!"+data+">");
    LOq.R(printNode);
    parent.R(printNode);
   }
   catch (CodedException e)
   {
    errors = errors + "Code: " + e.i() + "\nMessage: " + LkV.U(e) + "\n";
   }
   hasText = true;
  }

  public void mD(String data)
  {
   if (data == null || data.Length == 0) return;

   Lkm parent = parser.q;
   if (parent == null) return;

   try
   {
    Lkm printNode = new Lkm(parent,
     "http://www.melmetro.com/ns?RsbOps/v2/", "rsb:print", "rsb", "print",
     new LGY(), new LGY(), -1, -1, parser, parser.cce);
    printNode.W.nD("<?"+data+"?>");
    LOq.R(printNode);
    parent.R(printNode);
   }
   catch (CodedException e)
   {
    errors = errors + "Code: " + e.i() + "\nMessage: " + LkV.U(e) + "\n";
   }
   hasText = true;
  }

  public void Kn(String name, String value)
  {
  }

  public void y(String uri, String localName, String qualifiedName, bool flag)
  {
   if (hasText)
   {
    FlushLine();
   }
   text.c(0);
   hasText = false;
  }

  public void Ka(string name, string value)
  {
  }

  /// <summary>
  /// Requires a non-empty scriptFile. A failed existence check through LDh.Kj is reported as a
  /// missing file before parsing starts.
  /// </summary>
  public void h()
  {
   if (scriptFile == null || scriptFile.Equals(""))
    throw new CodedException("rsb:parse", "The script filename should be specified.");

   string fileName = scriptFile;
   LDs fileSystem = new LDh(null);
   try
   {
    if (!fileSystem.Kj(fileName, ""))
     throw new System.IO.IOException();
   }
   catch (System.IO.IOException)
   {
    throw new CodedException("rsb:parse", "The file '" + scriptFile + "' does not exist.");
   }
   ParseFile(scriptFile);
  }

  public void R(String scriptName, String basePath, String origContent, String prefix, String suffix)
  {
   try
   {
    scriptId = scriptName;

    parser = new LkJ(this, this);
    parser.k(true);

    if (basePath == null)
     basePath = "";
    parser.ccg = basePath;
    parser.cch = scriptName;

    parser.MM("rsb:");

    errors = "";

    content = origContent;

    // The wrapper root declares both the rsb and RSB prefixes for the same namespace.
    if (N)
     parser.Y("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" xmlns:RSB=\"http://www.melmetro.com/ns?RsbOps/v2/\">");

    if (prefix != null)
     parser.Y(prefix);

    // Set after the wrapper and prefix are fed and just before origContent, so they are taken at
    // the content's start.
    parser.ccf = parser.cce - 1;
    parser.B = parser.ccb;
    parser.Y(origContent);

    if (suffix != null)
     parser.Y(suffix);

    if (N)
     parser.Y("</rsb:script>");

    // Callback errors are raised only here, after every piece of text has been fed.
    if (!errors.Equals(""))
     throw new CodedException("rsb:parse", "\n" + errors);

    Finish();

    if (S == null)
     throw new CodedException("rsb:parse", "The RSBScript being parsed is not a well structured XML document.");
   }
   catch (System.Exception e)
   {
    throw new CodedException("rsb:parse", "\n" + errors + "\n " + LkV.U(e));
   }
  }

  private void Finish()
  {
   // After parser.U("/"), the parser's current node is taken as the root, and its module must be
   // an LVC.
   parser.U("/");
   L = parser.q;
   S = (LVC) L.u;
  }
 }
}

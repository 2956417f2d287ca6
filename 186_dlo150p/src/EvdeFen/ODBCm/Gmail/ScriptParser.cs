/*
 * Builds a tree of script nodes by acting as the handler of a MarkupParser: Parse writes the
 * source, wrapped in an rsb:script element unless WrapInScript is off, into the parser, and the
 * callbacks turn text, declarations and processing instructions into rsb:print nodes while
 * EndElement compiles each finished element. Errors raised in the callbacks are collected in a
 * string and reported together as one ScriptException after the whole source is written. Complete
 * then takes the parser's current node as the root, and Execute runs the root operation with the
 * base path pushed on the context's path stack for the duration.
 */
using System;
using System.IO;

namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// Parses a script into a tree of executable nodes.
  /// </summary>
  internal sealed class ScriptParser : IMarkupHandler
  {
    #region Constant Fields
    /// <summary>Namespace of the script elements.</summary>
    private const string RSB_NAMESPACE = "http://www.melmetro.com/ns?RsbOps/v2/";
    #endregion

    #region Fields
    /// <summary>Print operation that receives the following text.</summary>
    private PrintOperation printOperation;

    /// <summary>Errors collected while parsing.</summary>
    private string errors;

    /// <summary>Node that holds the current print operation.</summary>
    private ScriptNode printParent;

    /// <summary>File name of the script.</summary>
    private string fileName;

    /// <summary>Underlying markup parser.</summary>
    private MarkupParser parser;

    /// <summary>Root node of the parsed script.</summary>
    public ScriptNode RootNode = null;

    /// <summary>Root operation of the parsed script.</summary>
    public ScriptOperation Root = null;

    /// <summary>Directory against which paths are resolved.</summary>
    private string basePath = null;

    /// <summary>Whether the source is wrapped in a script element.</summary>
    public bool WrapInScript = true;

    /// <summary>Text collected between elements.</summary>
    private TextBuffer text = new TextBuffer();

    /// <summary>Whether text has been printed since the last element.</summary>
    private bool textPending = false;

    /// <summary>Source of the script.</summary>
    private string source = "";
    #endregion

    #region Constructors
    /// <summary>
    /// A relative name is resolved without a context, and the base path becomes the directory of
    /// the resolved file.
    /// </summary>
    public ScriptParser(string fileName)
    {
      if (fileName != null)
      {
        this.fileName = ScriptUtil.ResolvePath((ScriptContext)null, fileName);
        basePath = ScriptUtil.GetDirectory(this.fileName);
      }

      printParent = null;
      printOperation = null;
    }

    /// <summary>
    /// Both values are used as given, with no resolving.
    /// </summary>
    public ScriptParser(string fileName, string basePath)
    {
      this.fileName = fileName;
      this.basePath = basePath;
      printParent = null;
      printOperation = null;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Runs the parsed script.
    /// </summary>
    public void Execute(ScriptContext context)
    {
      // The pop in finally happens only when a push happened, so the path stack stays balanced
      // even when the script throws.
      try
      {
        if (basePath != null)
          context.PathStack.Push(basePath);

        if (Root != null)
          Root.Execute(context);
      }
      finally
      {
        if (basePath != null)
          context.PathStack.Pop();
      }
    }

    private void ParseFile(string fileName)
    {
      var content = ScriptUtil.ReadText((IResourceResolver)null, fileName, TextEncoding.Default);
      Parse(basePath, fileName, content, null, null);
    }

    /// <summary>
    /// Prints the collected text up to its first line break.
    /// </summary>
    private void FlushText()
    {
      // Only the text before the first line break is printed, without a trailing carriage return:
      // "abc\r\ndef" prints "abc".
      var index = text.IndexOf("\n");
      string value;

      if (index != -1)
      {
        if (index > 0 && text.CharAt(index - 1) == '\r')
          index--;

        value = StringUtil.Substring(text, 0, index);
      }
      else
      {
        value = text.ToString();
      }

      Print(value);
    }

    /// <summary>
    /// Adds text to the current node as a print operation.
    /// </summary>
    private void Print(string value)
    {
      // Text that follows text under the same parent is appended to the existing print operation
      // instead of creating a new node; with no current node the text is dropped.
      try
      {
        var parent = parser.CurrentNode;

        if (parent == null)
          return;

        if (ReferenceEquals(printParent, parent) && printOperation != null)
        {
          printOperation.Append(value);
          return;
        }

        var node = CreatePrintNode(parent, value);
        printParent = parent;
        printOperation = (PrintOperation)node.Operation;
      }
      catch (ScriptException ex)
      {
        AppendError(ex);
      }
    }

    private ScriptNode CreatePrintNode(ScriptNode parent, string value)
    {
      // The print node takes the parser's current line and is compiled before being attached to
      // its parent.
      var node = new ScriptNode(parent, RSB_NAMESPACE, "rsb:print", "rsb", "print", new ItemList(), new ItemList(), -1, -1, parser, parser.LineNumber);
      node.Text.Append(value);
      OperationFactory.Compile(node);
      parent.AddChild(node);
      return node;
    }

    private void AppendError(ScriptException ex)
    {
      // Errors are concatenated, one code and message pair per entry, for the single report at the
      // end of Parse.
      errors = errors + "Code: " + ex.GetCode() + "\nMessage: " + ErrorUtil.GetMessage(ex) + "\n";
    }

    /// <summary>
    /// Character data is printed at once, and the buffer is cleared after; the pending flag makes
    /// the next element boundary print any later buffered text.
    /// </summary>
    public void CharacterData(string value)
    {
      if (value == null || value.Length == 0)
        return;

      text.Append(value);
      Print(text.ToString());
      textPending = true;
      text.SetLength(0);
    }

    public void IgnorableWhitespace(string value)
    {
    }

    public void EndElement(string namespaceUri, string localName, string qualifiedName, bool empty)
    {
      // Pending text is printed before the finished element is compiled, so it becomes a child of
      // that element.
      if (textPending)
        FlushText();

      text.SetLength(0);
      textPending = false;
      var node = parser.CurrentNode;

      try
      {
        OperationFactory.Compile(node);
        // Resetting the print operation makes text after this element start a new print node
        // instead of extending one placed before it.
        printOperation = null;
      }
      catch (ScriptException ex)
      {
        // Compile errors are recorded with their location instead of thrown, so parsing continues
        // and every error is reported together.
        errors = errors + ex.GetCode() + " -- " + ex.GetLocation() + " -- " + ErrorUtil.GetMessage(ex) + "\n";
      }
    }

    public void EndPrefixMapping(string prefix)
    {
    }

    public void Warning(int code, string message)
    {
    }

    public void Doctype(string name, string[] values)
    {
    }

    /// <summary>
    /// Plain characters are only buffered; they are printed by FlushText at the next element
    /// boundary, and only when text is pending.
    /// </summary>
    public void Characters(string value)
    {
      text.Append(value);
    }

    public void Declaration(string value)
    {
      if (value == null || value.Length == 0)
        return;

      var parent = parser.CurrentNode;

      if (parent == null)
        return;

      try
      {
        // The declaration is printed back with its "<!" and ">" delimiters so it reaches the
        // output unchanged.
        CreatePrintNode(parent, "<!" + value + ">");
      }
      catch (ScriptException ex)
      {
        AppendError(ex);
      }

      textPending = true;
    }

    public void ProcessingInstruction(string value)
    {
      if (value == null || value.Length == 0)
        return;

      var parent = parser.CurrentNode;

      if (parent == null)
        return;

      try
      {
        CreatePrintNode(parent, "<?" + value + "?>");
      }
      catch (ScriptException ex)
      {
        AppendError(ex);
      }

      textPending = true;
    }

    public void StartPrefixMapping(string prefix, string namespaceUri)
    {
    }

    /// <summary>
    /// Starting an element ends the current run of text in the same way as ending one.
    /// </summary>
    public void StartElement(string namespaceUri, string localName, string qualifiedName, bool empty)
    {
      if (textPending)
        FlushText();

      text.SetLength(0);
      textPending = false;
    }

    public void ExternalEntity(string name, string systemId)
    {
    }

    /// <summary>
    /// Parses the script file.
    /// </summary>
    public void Parse()
    {
      // The file has to exist; a failing existence check is reported the same as a missing file.
      if (fileName == null || fileName.Equals(""))
        throw new ScriptException("rsb:parse", "The script filename should be specified.");

      IFileSystem fileSystem = new LocalFileSystem(null);

      try
      {
        if (!fileSystem.Exists(fileName, ""))
          throw new IOException();
      }
      catch (IOException)
      {
        throw new ScriptException("rsb:parse", "The file '" + fileName + "' does not exist.");
      }

      ParseFile(fileName);
    }

    /// <summary>
    /// Parses a script source.
    /// </summary>
    public void Parse(string basePath, string fileName, string source, string prefix, string suffix)
    {
      try
      {
        this.basePath = basePath;
        parser = new MarkupParser(this, this);
        // Strict mode and the "rsb:" prefix are set before any input is written.
        parser.SetStrict(true);

        if (fileName == null)
          fileName = "";

        parser.FileName = fileName;
        parser.BasePath = basePath;
        parser.SetPrefix("rsb:");
        errors = "";
        this.source = source;

        // The wrapper declares the namespace under both rsb and RSB prefixes, so a source with no
        // root element still parses as one document.
        if (WrapInScript)
          parser.Write("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" xmlns:RSB=\"http://www.melmetro.com/ns?RsbOps/v2/\">");

        if (prefix != null)
          parser.Write(prefix);

        // Records where the caller's source starts, after the wrapper and prefix, so positions can
        // be given relative to the script itself.
        parser.ScriptStartLine = parser.LineNumber - 1;
        parser.ScriptStartColumn = parser.ColumnNumber;
        parser.Write(source);

        if (suffix != null)
          parser.Write(suffix);

        if (WrapInScript)
          parser.Write("</rsb:script>");

        // Callback errors are checked only after the whole input is written, so one exception
        // carries all of them.
        if (!errors.Equals(""))
          throw new ScriptException("rsb:parse", "\n" + errors);

        Complete();

        if (Root == null)
          throw new ScriptException("rsb:parse", "The RSBScript being parsed is not a well structured XML document.");
      }
      catch (Exception ex)
      {
        // Every exception, including the two thrown above, is wrapped again with the collected
        // errors in front.
        throw new ScriptException("rsb:parse", "\n" + errors + "\n " + ErrorUtil.GetMessage(ex));
      }
    }

    /// <summary>
    /// Ends the input, then takes the parser's current node as the root; its operation has to be a
    /// ScriptOperation or the cast throws.
    /// </summary>
    private void Complete()
    {
      parser.End("/");
      RootNode = parser.CurrentNode;
      Root = (ScriptOperation)RootNode.Operation;
    }
    #endregion
  }
}

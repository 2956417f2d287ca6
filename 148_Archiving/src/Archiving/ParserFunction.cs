namespace Archiving
{
  /// <summary>
  /// Implements an execution context for the functions that work over a parsed document.
  /// </summary>
  internal sealed class ParserFunction : FunctionExpression
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="name">The name of the function.</param>
    /// <param name="parameters">The parameters.</param>
    public ParserFunction(FunctionCall provInfo, string name, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, name, parameters)
    { }

    /// <summary>
    /// Evaluates the execution context over a row. The parser of the document is cached
    /// in the execution context under the name of the first parameter.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <param name="row">The current row.</param>
    /// <returns>Returns the result value after evaluation.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult row)
    {
      // A call with no parameters yields null without running the function.
      if (this.H() <= 0)
        return null;

      ColumnAccessor source = this.V(0);

      // The document cache is keyed by identifier name, so a first argument that is not an
      // identifier is evaluated without caching.
      if (!(source is IdentifierExpression))
        return base.Evaluate(eContext, row);

      string key = ((IdentifierExpression)source).V();
      // One parser is shared by all calls that name the same identifier in this context;
      // a later row with different text reloads the cached parser.
      ParserSession session = (ParserSession)eContext.BC(key);
      string text = (string)source.Evaluate(eContext, row);

      // A null, empty or blank document yields null, and nothing is cached, so the next row
      // tries again.
      if (StringUtil2.IsBlank(text))
        return null;

      if (session == null) {
        session = new ParserSession();
        session.Feed(text);
        eContext.X(key, session);
      } else if (session.text != text) {
        session.Feed(text);
      }

      ColumnMatch function = this.BW(eContext);
      // The first argument slot is replaced by the parser itself; the rest are evaluated for this
      // row.
      this.x[0] = session.parser;

      for (int i = 1; i < this.x.Length; i++) {
        this.x[i] = this.V(i).Evaluate(eContext, row);
      }

      return function.Invoke(this.n(eContext), this.x);
    }

    /// <summary>
    /// Holds a parser loaded with a document.
    /// </summary>
    internal sealed class ParserSession : CachedStatement
    {
      /// <summary>
      /// The parser of the document.
      /// </summary>
      public readonly JsonTextParser parser;

      /// <summary>
      /// The document text last loaded into the parser.
      /// </summary>
      public string text;

      /// <summary>
      /// Constructor.
      /// </summary>
      public ParserSession()
      {
        // The parser is set up once per session with these options before any document is fed.
        parser = new JsonTextParser((ParserContext)null);
        parser.SetEnabled(true);
        parser.ResolveReference("CacheContent=False");
        parser.ResolveReference("FireEventsOnBrackets=True");
        parser.ResolveReference("StringProcessingOptions=1");
      }

      /// <summary>
      /// Loads the document into the parser.
      /// </summary>
      /// <param name="text">The document text.</param>
      public void Feed(string text)
      {
        parser.ReadAndReset(text);
        this.text = text;
      }

      /// <summary>
      /// Releases the parser.
      /// </summary>
      public void Release()
      {
        parser.Dispose();
      }
    }
  }
}

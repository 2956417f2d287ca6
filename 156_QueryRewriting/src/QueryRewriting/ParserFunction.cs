/*
 * Runs a named function whose first argument is a column, keeping one ParserState per column in
 * the context's variables. Later calls in the same context reuse the already fed parser instead of
 * reading the column again.
 */
namespace QueryRewriting
{
internal sealed class ParserFunction : QGb
{

  public ParserFunction (AliasedColumn column, string name, ResultList<IQueryExecutor> arguments) : base(column, name, arguments) {}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    if (c() <= 0)
      return null;

    IQueryExecutor source = F(0);
    // Anything other than a column reference falls back to plain base evaluation with no cached
    // state.
    if (!(source is ColumnExpression))
      return base.Evaluate(context, items);

    string key = ((ColumnExpression) source).NormalizedName();
    ParserState state = (ParserState) context.GetVariable(key);
    if (state == null)
    {
      string text = (string) source.Execute(context, items);
      // When StringUtil2.CZ(text) is true nothing is stored, so the next call reads the column
      // again.
      if (StringUtil2.CZ(text))
        return null;
      state = new ParserState();
      state.Feed(text);
      context.SetVariable(key, state);
    }

    IExpression expression = GetExpression(context);
    // Slot 0 of i receives the cached parser in place of the column value; slots from 1 onward
    // receive the other arguments, evaluated for the current items.
    i[0] = state.parser;
    for (int index = 1; index < i.Length; index++)
      i[index] = F(index).Execute(context, items);
    return expression.Invoke(t(context), i);
  }

  /// <summary>
  /// Wraps a JsonNavigator configured through the three option strings below. As an IRefresher, its
  /// Refresh disposes that navigator.
  /// </summary>
  internal sealed class ParserState : IRefresher
  {
    public readonly JsonNavigator parser;

    public ParserState ()
    {
      this.parser = new JsonNavigator((wt) null);
      this.parser.b(true);
      this.parser.bT("CacheContent=False");
      this.parser.bT("FireEventsOnBrackets=True");
      this.parser.bT("StringProcessingOptions=1");
    }

    public void Feed (string text) {this.parser.c(text);}

    public void Refresh () {this.parser.Dispose();}
  }
}
}

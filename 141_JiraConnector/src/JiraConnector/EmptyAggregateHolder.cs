namespace JiraConnector
{
  /// <summary>
  /// Holds the shared empty instance.
  /// </summary>
  internal partial class EmptyAggregateHolder
  {
    private rE kind;

    private EmptyAggregateHolder(rE kind)
    {
      this.kind = kind;
    }

    /// <summary>
    /// One shared instance built with the default kind.
    /// </summary>
    public static EmptyAggregateHolder Empty = new EmptyAggregateHolder(default(rE));
  }
}

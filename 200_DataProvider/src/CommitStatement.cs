/*
 * Parses and represents COMMIT followed by at most one word, which is kept as the modifier.
 */
namespace DataProvider {
public class CommitStatement : ColumnSchemaRow
{
  private string modifier;
  public CommitStatement(SqlDialect dialect) : base(dialect)
  {
  }
  public override void Accept(IVisitor visitor)
  {
  }
  public CommitStatement(TokenStream tokens, SqlDialect dialect) : base(dialect)
  {
    tokens.Expect("COMMIT");
    var token = tokens.NextToken();
    // Example: COMMIT WORK stores WORK, while a second word, as in COMMIT WORK NOW, raises an
    // error.
    if (!token.IsEmpty())
    {
      this.modifier = token.Text;
      token = tokens.NextToken();
      if (!token.IsEmpty())
      {
        throw ErrorFormatter.I(
          "QueryException",
          "Unexpected token encountered: [{0}].", new object[] { token.Text }
        );
      }
    }
  }

  public string GetModifier(
  )
  {
    string result = this.modifier;
    return result;
  }
  public override object Clone(
  )
  {
    // Built with a null dialect; CopyFrom then restores the base state and the modifier.
    var copy = new CommitStatement(null);
    copy.CopyFrom(this);
    var result = copy;
    return result;
  }
  protected override void CopyFrom(ColumnSchemaRow source)
  {
    base.CopyFrom(source);
    var other = (CommitStatement) source;
    this.modifier = other.GetModifier();
  }

}
}

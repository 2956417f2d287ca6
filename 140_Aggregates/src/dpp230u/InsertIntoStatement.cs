/*
 * Insert statement subclass that sets keyword to INSERT after base construction and overrides oN
 * so a clone stays this type, with base Df copying every field including keyword.
 */
namespace dpp230u
{
  public class InsertIntoStatement : InsertStatement
  {
    public InsertIntoStatement(Em u) : base(u)
    {
      this.keyword = "INSERT";
    }

    public InsertIntoStatement(GXl u, Em s) : base(u, s)
    {
      this.keyword = "INSERT";
    }

    public override object oN()
    {
      InsertIntoStatement copy = new InsertIntoStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }
  }
}

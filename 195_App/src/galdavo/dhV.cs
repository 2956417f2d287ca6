/*
 * A dhS subclass whose public methods take SQL text, pass it to c, then call one inherited step,
 * sometimes after first parsing the text into a dgE through w. The driver passed to the
 * constructor is stored, and is otherwise used nowhere here.
 */
namespace galdavo
  {
  internal sealed class dhV:dhS
  {
    private dgJ driver;
    public dhV(object owner, object state, dgJ driver): base(owner, state)
    {
      this.driver = driver;
    }
    public void T(string sql)
    {
      this.c(sql);
      this.B();
    }
    public void H(string sql)
    {
      dgE statement;
      try
      {
        statement = new dgE();
        this.w("", sql, "", statement);
        // Clearing before adding means the list from M holds just this newly parsed statement.
        this.M().Clear();
        this.M().Add(statement);
      }
      finally
      {
      }
      this.c(sql);
      this.z();
    }
    public bool S(string sql)
    {
      // Returns true only when w finishes without throwing mzW, so this serves as a check; the
      // parsed statement is discarded.
      dgE statement = new dgE();
      try
      {
        this.w("", sql, "", statement);
        return true;
      }
      catch (mzW)
      {
      }
      return false;
    }
    public void Y(string sql)
    {
      this.c(sql);
      // pY always runs at least once, and repeats while w(w()) stays positive.
      while (true)
      {
        this.pY();
        if (this.w(this.w()) <= 0)
        {
          break;
        }
      }
    }
    public void H(string sql, string option)
    {
      this.c(sql);
      this.YJ(option);
    }
    public void d(string sql)
    {
      this.T(sql);
    }
    public void L(string sql, string value)
    {
      dgE statement = new dgE();
      this.w("", sql, "", statement);
      statement.Hx(value);
      this.M().Clear();
      this.M().Add(statement);
      this.c(sql);
      this.pI();
    }
    public void X(string sql, string value)
    {
      this.c(sql);
      this.f(true);
      this.YQ(value);
    }
    public void f(string sql, string value)
    {
      dgE statement = new dgE();
      dgE secondStatement = new dgE();
      mWl head = new mWl();
      mWl tail = new mWl();
      // head's text is parsed below as a second statement, and tail's text goes to V alongside it.
      drV.w(value, head, tail, true);
      this.w("", sql, "", statement);
      this.w("", head.T(), "", secondStatement);
      // c runs only after both parses, so a parse exception leaves c uncalled.
      this.c(sql);
      this.g(statement.I());
      this.V(secondStatement.I(), tail.T());
    }
  }
}

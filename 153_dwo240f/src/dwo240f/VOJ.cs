/*
 * Finds a list's default view and outputs its columns as ViewColumns in one pushed item. Exec
 * gives a VEs helper the list and runs d(). The gA callback records Name whenever its flag
 * argument is true. If Name is set by then, p, S and o fetch the columns. If no columns were
 * obtained, an RSBException is thrown instead.
 */
namespace dwo240f
{
  using System;
  using MelmeTro;

  class VOJ : RSBOperation, VOD
  {
    private RSBContext context;
    private VEs operationImpl;
    private String Name = null;
    private String ViewColumns = null;

    public void Exec(RSBContext context)
    {
      this.context = context;

      // Get a new operation implementation
      operationImpl = new VEs(this);

      VqM.y(context, operationImpl);
      VqM.S("list", context);
      // Issue Remote Command
      try {
        operationImpl.Q(context.GetInput("list"));
        operationImpl.d();
        if (this.Name != null)
        {
          operationImpl.p(this.Name);
          operationImpl.S();
          this.ViewColumns = operationImpl.o();
        }
      }
      catch (VqD e) {
        // A VqD is reported but not rethrown, so control reaches the ViewColumns check, which
        // throws if nothing was read.
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }
      if (this.ViewColumns == null)
      {
        throw new RSBException("SPDescriveDefaultView", "Could not get the default view of the list " + context.GetInput("list"));
      }
      context.SetOutput("ViewColumns", this.ViewColumns);

      context.PushItem();
    }

    public String Info()
    {
      String info = "";
      return info;
    }

    public void LN(int p0, String p1)
    {
    }

    /// <summary>
    /// Each call with a true flag overwrites Name, so the last flagged view wins.
    /// </summary>
    public void gA(String p0, String p1, String p2, String p3, bool p4)
    {
      if (p4)
      {
        this.Name = p0;
      }
    }
  }

}

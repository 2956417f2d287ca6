/*
 * Passes the loginname input, checked by VqM.S, to VqN.U. It then sets @affectedrows to 1, echoes
 * loginname and pushes the item before calling VqM.w. A VqD is reported and swallowed, so the same
 * outputs are still written with @affectedrows 1. An RSBException is rethrown with no output.
 */
namespace dwo240f
{
using System;

using MelmeTro;

  class VWZ : RSBOperation, VWh
  {
    public void Exec(RSBContext context)
    {
      this.context = context;

      // Get a new operation implementation
      operationImpl = new VqN(this);

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      VqM.S("loginname", context);

      // Issue Remote Command
      try {
        // Create the inputs (Body)
        operationImpl.U(context.GetInput("loginname"));
      }
      catch (VqD e) {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }

      context.SetOutput("@affectedrows", "1");
      context.SetOutput("loginname", context.GetInput("loginname"));
      context.PushItem();
      VqM.w(context, operationImpl);
    }

    public String Info()
    {
      String info= "";
      return info;
    }

    /// <summary>
    /// These VWh members have empty bodies, so calls into them through the VqN built with this have
    /// no effect.
    /// </summary>
    public void LB(int p0, String p1)
    {
    }

    public void gO(String p0, String p1, String p2, String p3, String p4)
    {
    }

    public void k(String p0, bool p1, String p2, String p3, long p4, String p5)
    {
    }

    public void g(String p0, String p1, bool p2, bool p3, String p4, String p5, String p6, String p7)
    {
    }
    /// <summary>
    /// Both fields are declared here but assigned at the start of Exec.
    /// </summary>
    private VqN operationImpl;
    private RSBContext context;
  }

}

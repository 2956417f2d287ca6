/*
 * Passes the group and loginname inputs to VqN.l. It exports Success=true when l returns, and
 * Success=false after a VqD is reported; each of these pushes one item. An RSBException is
 * reported and rethrown with no Success row. VqM.w runs at the end only when no exception escaped.
 */
namespace dwo240f
{
  using System;

  using MelmeTro;

  class VOs : RSBOperation
  {
    private VqN operationImpl;

    public void Exec(RSBContext context)
    {
      // Get a new operation implementation
      operationImpl = new VqN(this);

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      // Issue Remote Command
      try {
        // Create the inputs (Body)
        operationImpl.l(context.GetInput("group"), context.GetInput("loginname"));
        exportValues(context, true);
      }
      catch (VqD e) {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
        exportValues(context, false);
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }

      VqM.w(context, operationImpl);
    }

    private void exportValues(RSBContext context, Boolean success)
    {
      context.SetOutput("Success", success ? "true" : "false");

      // Push the default item
      context.PushItem();
    }

    public String Info()
    {
      String info = "";
      return info;
    }
  }

}

/*
 * Passes the name input, checked by VqM.S, to VqN.l. @affectedrows is 1 when l returns and 0 when
 * a VqD is reported and swallowed. An RSBException is rethrown with no item pushed. Otherwise
 * VqM.w runs and one item is pushed after it.
 */
namespace dwo240f
{
  using System;

  using MelmeTro;

  class VWX : RSBOperation
  {
    private VqN operationImpl;

    public void Exec(RSBContext context)
    {
      // Get a new operation implementation
      operationImpl = new VqN();

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      
      VqM.S("name", context);

      // Issue Remote Command
      try {
        // Create the inputs (Body)
        operationImpl.l(context.GetInput("name"));

        context.SetOutput("@affectedrows", "1");
      }
      catch (VqD e) {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
        context.SetOutput("@affectedrows", "0");
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }

      VqM.w(context, operationImpl);

      // Push the default item
      context.PushItem();

    }

    public string Info()
    {
      String info = "";
      return info;
    }

  }

}

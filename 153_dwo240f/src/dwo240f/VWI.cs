/*
 * Calls H(list) on a VqY helper and exports Success true or false, depending on whether it
 * returned or a VqD was reported and swallowed. An RSBException is rethrown after reporting. VqM.w
 * runs last only when no exception escaped.
 */
namespace dwo240f
{
  using System;

  using MelmeTro;

  class VWI : RSBOperation
  {
    public void Exec(RSBContext context)
    {
      VqY operationImpl = new VqY(this);
      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      try
      {
        operationImpl.H(context.GetInput("list"));
        exportValues(context, true);
      }
      catch (VqD e)
      {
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
      // When internalProcedureCall is true, Success is set but no item is pushed; any other value,
      // or no input, pushes the item.
      Boolean internalProcedureCall = LA.LS(context.GetInput("internalProcedureCall"), false);
      if (!internalProcedureCall)
      {
        context.PushItem();
      }
    }

    public string Info()
    {
      String info = "";
      return info;
    }
  }
}

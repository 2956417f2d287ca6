/*
 * Sets list and viewid on a VEs helper and runs G(). @affectedrows is 1 when G and VqM.w return,
 * and 0 when any exception is caught and reported through VqM. One item is pushed in both cases.
 */
namespace dwo240f
{
using System;

using MelmeTro;

  class VOg : RSBOperation
  {
    public void Exec(RSBContext context)
    {
      // Get a new operation implementation
      VEs operationImpl = new VEs(this);

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      // Only viewid is checked by VqM.S. Q and p run outside the try, so an exception from them
      // escapes with no @affectedrows output and no pushed item.
      VqM.S("viewid", context);
      // Issue Remote Command
      operationImpl.Q(context.GetInput("list"));
      operationImpl.p(context.GetInput("viewid"));
      // Create the inputs (Body)
      try
      {
        operationImpl.G();
        VqM.w(context, operationImpl);
        context.SetOutput("@affectedrows", "1");
      }
      catch (Exception e)
      {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
        context.SetOutput("@affectedrows", "0");
      }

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

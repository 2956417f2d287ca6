/*
 * Runs one request on a remote file through a VJZ helper. VqM.w builds a VqO from the siteURL,
 * library and remotefile inputs, and its M, B and W parts are passed to l, BR and BQ in that
 * order. Success is true when those calls return. When an exception is caught and passed to VqM.m,
 * Success is false. One item is pushed either way.
 */
namespace dwo240f
{
using System;

using MelmeTro;

  class VOO : RSBOperation, VDZ
  {
    private RSBContext context;

    public void Exec(RSBContext context)
    {
      this.context = context;

      VJZ operationImpl = new VJZ(this);

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      VqO instance = VqM.w(context.GetInput("siteURL"), context.GetInput("library"), context.GetInput("remotefile"));

      // Issue Remote Command
      try {
        operationImpl.l(instance.M);
        operationImpl.BR(instance.B);
        operationImpl.BQ(instance.W);
        success(context, true);
      }
      catch (Exception e) {
        VqM.m(context, e);
        success(context, false);
      }
    }

    private void success(RSBContext context, Boolean success)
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

    public void s(String p0, String p1, String p2, String p3, String p4, String p5, String p6, bool p7)
    {
    }

    public void B(String p0, String p1, String p2, long p3, String p4, String p5)
    {
    }

    public void k(int p0, String p1, String p2)
    {
    }

    /// <summary>
    /// Passes p0 and the current p4[0] to VB.n and stores the result in p4[0]. An exception leaves
    /// p4[0] as it was. context must already be set, which Exec does first.
    /// </summary>
    public void V(byte[] p0, String p1, String p2, String p3, bool[] p4)
    {
      try
      {
        p4[0] = VB.n(context, p0, p4[0]);
      }
      catch (System.Exception) 
      {
      }
    }
  }

}

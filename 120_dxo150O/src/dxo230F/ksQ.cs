/*
 * Clears the connection's "_cached_tenantid", ignoring any failure, then runs ksj.K on fresh
 * settings and reports success.
 */
using System;

namespace dxo230F {
internal class ksQ : us
{
  public string UJ()
  {
    string text = "";
    return text;
  }

  public void ki(CGt context)
  {
    try
    {
      dx connection = (dx)context.YJ("connection");
      connection.Qi("_cached_tenantid", "");
    }
    catch (Exception)
    {
    }

    ktM settings = context.pd();
    ksj.K(context, settings, true);
    context.@do("success", "true");
    context.pf();
  }
}
}

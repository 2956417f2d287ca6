/*
 * Closes the workbook described by the context's settings through SZn.n. If a connection object is
 * present, its _userconnection value is passed to the shared dou instance, and any failure there
 * is rethrown as an Af error for Close. Success is then reported before FL is called.
 */
using evdefen.util;
using evdefen.core;
using System;

namespace rxo220u{
/// <summary>
/// Supports the funcitonality for the method Close in Excel.
/// </summary>
internal class SkW : SkS, fV {
  public string yg() {
    string result = "";
    return result;
  }

  public void HQ(cef context) {
    Skn settings = SkS.b(context);

    SZn.n(settings);

    try {
      if (context.kX("connection") != null) {
        Xl connection = (Xl) context.kX("connection");
        SkS.dou.V(connection.DJ("_userconnection"));
      }
    } catch (Exception ex) {
      throw new Af("Close", pO.Fh(ex));
    }
    context.aa("success", "true");
    context.FL();
  }
}
}

/*
 * Runs the shared setup M with the context, then p, and discards any exception from either; Info
 * returns an empty string.
 */
using System;


using MelmeTro;
using System.Xml.XPath;

using MelmeTro.dto;

namespace dwo230R {
 class QGU: QGa, RSBOperation {
  public void Exec(RSBContext context) {
   try {
    M(context);
    this.p();
   } catch (Exception) {
   }
  }

  public string Info() {
   string result = "";
   return result;
  }
 }
}

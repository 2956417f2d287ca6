/*
 * Runs the inherited Q and then K on the context, and ignores any exception from either.
 */
using System;
using MelmeTro;

namespace dwo240f {
  internal class VLL : VLq, MelmeTro.RSBOperation {
    public void Exec(MelmeTro.RSBContext context) {
      try {
        Q(context);
        K();
      }
      catch (Exception) {}
    }
    public string Info() {
      string result = "";
      return result;
    }
  }
}

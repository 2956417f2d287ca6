/*
 * Reads the Timeout input through LA.LQ, rejects a result of zero or below, and passes it
 * multiplied by 1000 to LA.Q, so 3 becomes 3000.
 */
using System;

using MelmeTro;

namespace dwo240f
{
  class VET : MelmeTro.RSBOperation
  {
    public string Info()
    {
      String info = "";
      return info;
    }


    public void Exec(MelmeTro.RSBContext stmt)
    {
      int timeout = LA.LQ(stmt.GetInput("Timeout"), -1);
      if (timeout <= 0)
      {
        throw new EM("Sleep requires an integer timeout above zero");
      }

      LA.Q(this, (timeout * 1000));
    }



  }
}

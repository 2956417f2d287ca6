/*
 * Runs one of three operations picked by the context's operationname value. aY passes this object
 * to wS, and r then copies each item CI collected into a row from S.ov(), calling S.oC after each.
 */
using System;

namespace rys250J
{
  internal class iUX : iSU, AY, QiX
  {
    private iVB results = new iVB();

    override public string xn()
    {
      string result = "";

      return result;
    }

    override public void aY(iej context)
    {

      i(context);

      AY operation = null;

      string operationName = context.RC("operationname");

      if (operationName.Equals("sapFunctionSearch"))
      {
        operation = new iSh();
      }
      else if (operationName.Equals("sapListQueries"))
      {
        operation = new iSj();
      }
      else if (operationName.Equals("sapTestSapConnection"))
      {
        operation = new iSA();
      }

      // results is cleared first so items from an earlier call are not copied again.
      results.Clear();
      ((ieg)context).wS(operation, ebm, this);

      r();

    }

    public void r() 
    {
      for (int i = 0; i < results.T(); i++)
      {
        ihV source = (ihV)results.d(i);
        ihV target = ((iXc)S.ov()).T();
        target.pQ(source.s());
        S.oC();
      }
    }

    public void CI(iXU row)
    {
      ihV item = ((iXc)row).T();
      results.Add(item);
    }
  }
}

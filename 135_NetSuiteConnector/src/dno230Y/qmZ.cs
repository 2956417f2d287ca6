using System.Data.SqlTypes;

namespace dno230Y
{
    /// <summary>
    /// Handler class for custom transaction types.
    /// </summary>
    internal class qmZ : qmf , Vc, Aey
    {
    public string GD()
    {
        string result = "";
        return result;
    }

    /// <summary>
    /// Default handler for this logical operation.
    /// </summary>
    /// <Param name="p">The operation context.</Param>
    public void FE(hKf p)
    {
      J(p);
      dhh.PP("customizationtype", "customTransactionType");
      dhh.PP("includeinactives", "false");
      C.Clear();
      d(new qye(), p, dhh, this);
      dhh.jK("basereftype");  
      dhh.jK("type");  
      dhh.jK("internalid");
      dhh.jK("scriptid");
      for(int i=0;i < C.C();i++) 
      {
        qeR item = C.f(i);
        p.NB("internalid", item.jQ("customizationref_internalid"));
        p.NB("scriptid", item.jQ("customizationref_scriptid"));
        p.NB("name", item.jQ("name"));
        p.yK();
      }//for
    }

    ///<summary>
    /// Adds a row received from the service to the buffered rows.
    ///</summary>
    ///<Param name="rowInfo">The received row.</param>
    public void GT(qeR rowInfo)
    {
      C.Add(rowInfo);
    }
  }//Handler class
}

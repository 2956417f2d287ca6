/*
 * Runs B's setup, then hands a new SSc and the built settings to request.FT.
 */
using EvdeFen.ODBCm.Driver;

namespace dxo200P
{
internal class SMS : SMO, DD
{
  #region Methods
  public string vH()
  {
    string s;

    s = "";
    return s;
  }

  public void vM(RGR request)
  {
    B(request);
    request.FT((DD)new SSc(), csc);
  }
  #endregion
}
}

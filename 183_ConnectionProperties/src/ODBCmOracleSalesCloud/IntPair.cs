/*
 * Groups two integers into one mutable object; both fields start at zero and are read and written
 * directly.
 */
using System.Data.Odbc;
using System.Resources;
using System.Windows.Forms;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace ODBCmOracleSalesCloud
{
  internal sealed class IntPair
  {

    #region Public Fields
    public int first;
    
    public int second;
    #endregion
  }
}

/*
 * Plain holder for a byte array, a string and a QI, each initially null.
 */
using System.Data.SqlTypes;
using System.Transactions;
using System.Web;
using System.Windows.Forms;
namespace belmelia
{
  internal sealed class QGY
  {
    internal byte[] w = null;
    internal string T = null;
    internal QI dyr = null;
  }
}

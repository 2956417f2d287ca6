/*
 * Converting an item to a string builds a new ItemFormatter from the item and its current
 * IndentLevel, and returns that formatter's string.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Timers;
using System.Transactions;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Hcm {
  internal class FormattedItem: ItemBase {
    /// <summary>
    /// Starts at 1, and other code in the assembly may change it before ToString is called.
    /// </summary>
    internal int IndentLevel = 1;
    internal FormattedItem() {
    }

    public override string ToString() {
      ItemFormatter c = new ItemFormatter(this, IndentLevel);
      string g = c.ToString();
      return g;
    }
  }
} // App.Hcm

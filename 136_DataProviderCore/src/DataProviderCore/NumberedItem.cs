/*
 * An element with an ordinal number, turned into text by an ElementFormatter given both.
 */
using System;
using System.Windows.Forms;

namespace DataProviderCore {
  internal class NumberedItem : Element {
    /// <summary>
    /// Defaults to 1 until set; read at each ToString call.
    /// </summary>
    internal int Ordinal = 1;

    internal NumberedItem() {

    }

    public override string ToString()
    {
      ElementFormatter formatter = new ElementFormatter(this, Ordinal);
      String R = formatter.ToString();
      return R;
    }
  }
}

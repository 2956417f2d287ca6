/*
 * Supplies fixed bounds for YESTERDAY. pQ applies G(-1) and pe applies no shift; both are rebuilt
 * from L(), t() and y() with zeros and returned as POT.Date POi values that PiP.K uses as start
 * and exclusive end.
 */
using System.Web;
using System.Resources;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Data.Common;
using EvdeFen.Raldebex.AzureTables;
using cao220w;
namespace cao220w {
  internal sealed class PiU:Pil {
    public PiU(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="YESTERDAY";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // count is never read, even if Pig.L accepted an argument.
      date.G(-1);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

/*
 * Supplies fixed bounds for NEXT_90_DAYS. pQ rebuilds a fresh YDT from L(), t() and y() with
 * zeros, and pe does the same after G(90), ignoring count; PiP.K uses them as inclusive start and
 * exclusive end.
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
  internal sealed class PiJ:Pil {
    public PiJ(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_90_DAYS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      // This is the only place that casts connection to YOK before calling wD(), so pQ throws
      // InvalidCastException unless the connection is a YOK.
      POi literal=new POi(POT.Date,((YOK)this.connection).wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.G(90);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

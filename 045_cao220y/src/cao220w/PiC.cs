/*
 * Supplies the bounds for NEXT_N_DAYS. pQ rebuilds a fresh YDT from L(), t() and y() with zeros
 * and no shift, while pe first applies G(count); both are returned as POT.Date POi values for
 * PiP.K.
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
  internal sealed class PiC:Pil {
    public PiC(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_N_DAYS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      // pe is the exclusive end, so with count 7 the range runs from pQ up to, but not including,
      // the G(7) value.
      date.G(this.count);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

/*
 * Supplies the bounds for the NEXT_N_MONTHS literal that PiP.K expands. pQ becomes the inclusive
 * start and pe the exclusive end; each is rebuilt from L() and t() with 1,0,0,0 and returned as a
 * POT.Date POi through connection.wD().Oy.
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
  internal sealed class PTK:Pil {
    public PTK(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_N_MONTHS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      date.aY(1);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      // pe's offset is count more than pQ's: with count 3, pQ uses aY(1) and pe uses aY(4).
      date.aY(1+this.count);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

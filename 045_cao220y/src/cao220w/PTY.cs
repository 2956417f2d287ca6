/*
 * Supplies the bounds for LAST_N_MONTHS as PiP.K uses them. pQ, the inclusive start, shifts by
 * aY(-count) before being rebuilt from L() and t() with 1,0,0,0; pe, the exclusive end, is rebuilt
 * without any shift.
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
  internal sealed class PTY:Pil {
    public PTY(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="LAST_N_MONTHS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // With count 6, aY receives -6.
      date.aY(-1*this.count);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

/*
 * Supplies the bounds for the LAST_N_YEARS literal expanded by PiP.K, with pQ as the inclusive
 * start and pe as the exclusive end. Both are rebuilt from L() alone with 1,1,0,0,0 and wrapped as
 * POT.Date POi values through connection.wD().Oy.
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
  internal sealed class PTM:Pil {
    public PTM(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="LAST_N_YEARS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // count is the argument Pig.L accepted: with count 2, ab receives -2, while pe applies no
      // shift at all.
      date.ab(-1*this.count);
      date=new YDT(date.L(),1,1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date=new YDT(date.L(),1,1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

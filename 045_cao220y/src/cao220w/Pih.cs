/*
 * Supplies fixed bounds for NEXT_MONTH. pQ applies aY(1) and pe applies aY(2); both are rebuilt
 * from L() and t() with 1,0,0,0 and returned as POT.Date POi values that PiP.K uses as start and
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
  internal sealed class Pih:Pil {
    public Pih(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_MONTH";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // count is ignored; PTK with count 1 builds the same pair.
      date.aY(1);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.aY(2);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

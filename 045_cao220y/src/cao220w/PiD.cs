/*
 * Supplies fixed bounds for TOMORROW. pQ applies G(1) and pe applies G(2) to a fresh YDT; each is
 * rebuilt from L(), t() and y() with zero trailing arguments and returned as a POT.Date POi for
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
  internal sealed class PiD:Pil {
    public PiD(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="TOMORROW";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // Pig.L still accepts one argument for this name, but count is never read here.
      date.G(1);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.G(2);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

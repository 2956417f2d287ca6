/*
 * Supplies fixed bounds for NEXT_WEEK. Both ends shift a fresh YDT forward with G by amounts
 * derived from z(), are rebuilt from L(), t() and y() with zeros, and are returned as POT.Date POi
 * values for PiP.K.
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
  internal sealed class Pis:Pil {
    public Pis(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_WEEK";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      date.G(7-date.z());
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      // A z() of 2 gives 5 in pQ and 12 here, seven G steps apart.
      date.G(7-date.z()+7);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

/*
 * Supplies fixed bounds for LAST_WEEK. Both ends shift a fresh YDT back with G by amounts from
 * z(), rebuild it from L(), t() and y() with zeros, and return POT.Date POi values for PiP.K.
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
  internal sealed class Pii:Pil {
    public Pii(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="LAST_WEEK";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // With a z() of 2 the shift is -9 here and -2 in pe; pe is built exactly as PiT's pQ is.
      date.G(-1*(date.z()+7));
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.G(-1*date.z());
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

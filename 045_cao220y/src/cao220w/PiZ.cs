/*
 * Supplies the bounds for LAST_N_WEEKS. Both ends shift a fresh YDT back with G by amounts from
 * z() and count, rebuild it from L(), t() and y() with zeros, and return POT.Date POi values that
 * PiP.K uses as start and exclusive end.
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
  internal sealed class PiZ:Pil {
    public PiZ(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="LAST_N_WEEKS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // With a z() of 2 and count 3, the start shifts by -(2+21) = -23 and pe by -2.
      date.G(-1*(date.z()+7*this.count));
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

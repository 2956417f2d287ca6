/*
 * Supplies the bounds for NEXT_N_WEEKS. Both ends move a fresh YDT with G by amounts built from
 * z(), rebuild it from L(), t() and y() with zero trailing arguments, and return POT.Date POi
 * values that PiP.K uses as start and exclusive end.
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
  internal sealed class PiB:Pil {
    public PiB(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_N_WEEKS";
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
      // With a z() of 2 and count 3, pQ shifts by 5 and pe by 5+21=26.
      date.G(7-date.z()+7*this.count);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

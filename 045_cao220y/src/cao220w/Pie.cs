/*
 * Supplies fixed bounds for THIS_YEAR. pQ rebuilds a fresh YDT from L() with 1,1,0,0,0, and pe
 * does the same after ab(1); both are POT.Date POi values for PiP.K.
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
  internal sealed class Pie:Pil {
    public Pie(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="THIS_YEAR";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // No shift, so this start is built exactly as PiW's end is.
      date=new YDT(date.L(),1,1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.ab(1);
      date=new YDT(date.L(),1,1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

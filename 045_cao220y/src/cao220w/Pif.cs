/*
 * Supplies fixed bounds for THIS_MONTH. pQ rebuilds a fresh YDT from L() and t() with 1,0,0,0, and
 * pe does the same after aY(1); both are returned as POT.Date POi values for PiP.K.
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
  internal sealed class Pif:Pil {
    public Pif(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="THIS_MONTH";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // Built exactly as PiR's and PTY's end, so those ranges stop where this one starts.
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.aY(1);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

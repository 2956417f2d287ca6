/*
 * Supplies fixed bounds for LAST_90_DAYS. pQ applies G(-90) and pe applies no shift, ignoring
 * count; both are rebuilt from L(), t() and y() with zeros and returned as POT.Date POi values for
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
  internal sealed class Pix:Pil {
    public Pix(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="LAST_90_DAYS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // The fixed -90 mirrors PiJ's +90; count plays no part.
      date.G(-90);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

/*
 * Supplies the bounds for LAST_N_DAYS. pQ applies G(-count) to a fresh YDT and pe applies no
 * shift; both are rebuilt from L(), t() and y() with zeros and returned as POT.Date POi values for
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
  internal sealed class PiQ:Pil {
    public PiQ(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="LAST_N_DAYS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // With count 30 the start uses G(-30), while pe stays unshifted.
      date.G(-1*this.count);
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

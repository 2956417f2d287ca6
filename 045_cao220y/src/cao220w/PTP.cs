/*
 * Supplies the bounds for NEXT_N_QUARTERS. Both methods shift a fresh YDT with aY by an offset
 * derived from t(), rebuild it from L() and t() with 1,0,0,0, and return it as a POT.Date POi for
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
  internal sealed class PTP:Pil {
    public PTP(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_N_QUARTERS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // 3-(t()-1)%3 gives 3, 2 and 1 for t() values of 1, 5 and 3.
      date.aY(3-(date.t()-1)%3);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      // The end adds three per count: a t() of 5 with count 2 gives an offset of 2+6=8.
      date.aY(3-(date.t()-1)%3+3*this.count);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

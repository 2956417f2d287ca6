/*
 * Supplies fixed bounds for NEXT_QUARTER. Both ends shift a fresh YDT forward with aY by an amount
 * taken from t(), are rebuilt from L() and t() with 1,0,0,0, and are returned as POT.Date POi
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
  internal sealed class Pin:Pil {
    public Pin(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_QUARTER";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // A t() of 5 gives 2 here and 5 in pe, three aY steps apart; this start matches PiO's end.
      date.aY(3-(date.t()-1)%3);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.aY(6-(date.t()-1)%3);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

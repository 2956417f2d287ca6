/*
 * Supplies the bounds for THIS_QUARTER. pQ shifts a fresh YDT back with aY and pe shifts it
 * forward, each by an amount taken from t(); both are rebuilt from L() and t() with 1,0,0,0 and
 * returned as POT.Date POi values for PiP.K.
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
  internal sealed class PiO:Pil {
    public PiO(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="THIS_QUARTER";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // With a t() of 5 the shift is -1 here; pe's shift is 2, three aY steps later.
      date.aY(-1*((date.t()-1)%3));
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.aY(3-(date.t()-1)%3);
      date=new YDT(date.L(),date.t(),1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

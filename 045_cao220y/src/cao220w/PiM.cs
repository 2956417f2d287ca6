/*
 * Supplies fixed bounds for TODAY. pQ rebuilds a fresh YDT from L(), t() and y() with zeros, and
 * pe does the same after G(1), giving PiP.K an inclusive start and an exclusive end as POT.Date
 * POi values.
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
  internal sealed class PiM:Pil {
    public PiM(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="TODAY";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      // With no shift applied, this start is built exactly as PiU's end and PiC's start are.
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      date.G(1);
      date=new YDT(date.L(),date.t(),date.y(),0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

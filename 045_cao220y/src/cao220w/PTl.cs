/*
 * Supplies the bounds for NEXT_N_YEARS. pQ applies ab(1) and pe applies ab(1+count); each is
 * rebuilt from L() with 1,1,0,0,0 and returned as a POT.Date POi that PiP.K treats as inclusive
 * start or exclusive end.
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
  internal sealed class PTl:Pil {
    public PTl(YWP connection):base(connection) {
    }

    public override string pX() {
      string name="NEXT_N_YEARS";
      return name;
    }

    public override POi pQ() {
      YDT date=new YDT();
      date.ab(1);
      date=new YDT(date.L(),1,1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

    public override POi pe() {
      YDT date=new YDT();
      // With count 5, the end uses ab(6), five steps past pQ's ab(1).
      date.ab(1+this.count);
      date=new YDT(date.L(),1,1,0,0,0);
      POi literal=new POi(POT.Date,this.connection.wD().Oy(date));
      return literal;
    }

  }
}

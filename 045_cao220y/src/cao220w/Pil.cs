/*
 * Abstract base for the date-literal handlers. Each handler exposes a name through pX and two POi
 * bounds: PiP.K uses pQ as the inclusive start and pe as the exclusive end.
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
  internal abstract class Pil {
    protected internal YWP connection;
    /// <summary>
    /// Stays 0 unless SetCount is called; Pig.L calls it only on a fresh copy. Handlers with a
    /// fixed span never read it.
    /// </summary>
    protected internal int count;
    public abstract string pX();

    public abstract POi pQ();

    public abstract POi pe();

    protected internal Pil(YWP connection) {
      this.connection=connection;
    }

    protected internal void SetCount(int value) {
      this.count=value;
    }

  }
}

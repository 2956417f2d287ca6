/*
 * Keeps one lazily built, process-wide list of L_ date-literal handlers and resolves a PVP call to
 * one of them for PiP.K. The list is built only when the lWi.E value read with
 * PQh.OauthJwtCertStore, defaulting to "All", satisfies YTT.aR against "All". Otherwise H stays
 * null and L returns null for every call.
 */
using System;
using System.Web;
using System.Resources;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Data.Common;
using System.Threading;
using EvdeFen.Raldebex.AzureTables;
using cao220w;
namespace cao220w {
  internal sealed class Pig {
    /// <summary>
    /// Shared handler list. x writes it once, under syncRoot, and publishes it with Volatile.Write
    /// only after all 27 handlers are added, so readers see either null or the full list.
    /// </summary>
    protected internal static PfU<Pil> H;
    private static object syncRoot=new object();
    /// <summary>
    /// Uses double-checked initialisation: the outer null test skips the lock once the list exists,
    /// and the inner test stops a thread that waited on the lock from building it again. The cached
    /// handlers keep the connection of whichever call built them.
    /// </summary>
    protected internal static void x(YWP connection) {
      bool lockTaken;
      string setting;
      if(Pig.H==null) {
        setting=lWi.E.t(PQh.OauthJwtCertStore,"All");
        // Nothing is built here, and H stays null, so later calls read the setting again.
        if(YTT.pj(setting))
          return;
        lockTaken=false;
        try {
          System.Threading.Monitor.Enter(Pig.syncRoot,ref lockTaken);
          if(Pig.H==null) {
            if(YTT.aR("All",setting)) {
              PfU<Pil> handlers=new PfU<Pil>();
              handlers.Add(new PiU(connection));
              handlers.Add(new PiM(connection));
              handlers.Add(new PiD(connection));
              handlers.Add(new Pii(connection));
              handlers.Add(new PiT(connection));
              handlers.Add(new Pis(connection));
              handlers.Add(new PiR(connection));
              handlers.Add(new Pif(connection));
              handlers.Add(new Pih(connection));
              handlers.Add(new PiA(connection));
              handlers.Add(new PiO(connection));
              handlers.Add(new Pin(connection));
              handlers.Add(new PiW(connection));
              handlers.Add(new Pie(connection));
              handlers.Add(new PiV(connection));
              handlers.Add(new Pix(connection));
              handlers.Add(new PiJ(connection));
              handlers.Add(new PiQ(connection));
              handlers.Add(new PiC(connection));
              handlers.Add(new PiZ(connection));
              handlers.Add(new PiB(connection));
              handlers.Add(new PTY(connection));
              handlers.Add(new PTK(connection));
              handlers.Add(new PTg(connection));
              handlers.Add(new PTP(connection));
              handlers.Add(new PTM(connection));
              handlers.Add(new PTl(connection));
              System.Threading.Volatile.Write(ref Pig.H,handlers);
            }
          }
        }
        finally {
          if(lockTaken)
            System.Threading.Monitor.Exit(Pig.syncRoot);
        }
      }
    }

    /// <summary>
    /// Returns null unless the call's name passes YTT.ao with "L_". The rest of the name, taken
    /// from index 2, is compared with each handler's pX in list order, and the first match wins.
    /// With no arguments the cached handler itself is returned, and its count is not set by this
    /// method. Exactly one argument whose Jv() passes the q() and n(0) checks yields a new instance
    /// of that type with count n(1), built with the cached handler's connection rather than the one
    /// passed in. Any other argument list throws.
    /// </summary>
    protected internal static Pil L(PVP function,YWP connection) {
      string name;
      int i;
      Pil literal;
      Peg<PeD> arguments;
      POD value;
      if(function!=null&&function.r()!=null) {
        name=function.r();
        if(YTT.ao(name,"L_"))
          name=gZJ.j(name,2,name.Length);
          else {
          return null;
        }
        Pig.x(connection);
        if(Pig.H!=null) {
          for(i=0;i<Pig.H.pS();i++) {
            literal=Pig.H.DM(i);
            if(YTT.aR(name,literal.pX())) {
              arguments=function.n();
              if(arguments.V()>0) {
                value=arguments.j(0).Jv();
                if(arguments.V()==1&&value.q()==11&&value.n(0)>0) {
                  literal=(Pil)Activator.CreateInstance(literal.GetType(),literal.connection);
                  literal.SetCount(value.n(1));
                }
                  else
                  throw new Exception(string.Format(PJB.x("Invalid parameter in literal '{0}'",new object[] { }),function.r()));
              }
              return literal;
            }
          }
        }
      }
      return null;
    }

  }
}

/*
 * Holds the NetSuite version, metadata folder and write-metadata flag, and derives names from
 * them: a file-name form of a schema location, a metadata path prefix and a WSDL URL. E must run
 * first, because it sets Y, j, R and dlr, which the getters and vg read; until then the fields
 * keep their defaults. When R stays true, E creates an fv named NetsuiteMetadata around the BNi
 * load, which runs only when K finds nothing for the version.
 */
using EvdeFen.EvdeFenException.dc;
using EvdeFen.EvdeFenException.dc.A;
using dno468c;
using System;
using dno212c;
using dno220A;
using EvdeFen.EvdeFenF.dc;
using EvdeFen.EvdeFenSystem;


namespace dno220A {
 internal class BiK : dno212c.BRN, BiB {

  public void E(UJv settings)
  {
   Y = settings;
   this.j = settings.Jt("nsversion");
   // Dots and commas become underscores, so "2021.2" becomes "2021_2", the form used in Rv's
   // prefix and RR's URL.
   this.j = this.j.Replace('.', '_').Replace(',', '_');
   this.R = dno6C.ap.Ic(settings.Jt("WriteMetadataFiles"), this.R);
   this.dlr = settings.Jt("netsuitemetadatafolder");
   // With no metadata folder, R is forced to false whatever WriteMetadataFiles held; otherwise the
   // folder gets a trailing UGX.W() so Rv can append a name directly.
   if (dno6C.ap.uW(this.dlr))
   {
    this.R = false;
   }
   else
   {
    if (!this.dlr.EndsWith(UGX.W()))
    {
     this.dlr += UGX.W();
    }
   }
   EvdeFen.EvdeFenSystem.fv metadataLock = (EvdeFen.EvdeFenSystem.fv)null;
   if (this.R)
   {
    metadataLock = new EvdeFen.EvdeFenSystem.fv(1, "NetsuiteMetadata");
    metadataLock.P(60000);
   }
   try
   {
    // The finally block calls C on metadataLock whenever one was created, even if the BNi load
    // throws.
    if (BiK.K(this.j) == null)
    {
     BNi loader = new BNi();
     loader.E(settings, this, false);
    }
   }
    finally
   {
    if (metadataLock != null)
    {
     metadataLock.C();
    }
   }
  }

  public BS Ru()
  {
     BS schema = new BS(this.Y.ca());
     schema.Xg("NONE");
     return schema;
  }

  public string vY(string location)
  {
    string result;
    if (location.StartsWith("http://") || location.StartsWith("https://"))
    {
      location = UvU.K(location, "http://webservices.netsuite.com".Length + 6);
      location = location.Replace("/", "_");
    }
    else
    {
      if (location.StartsWith("../"))
      {
        location = location.Replace("../", "").Replace("/", "_");
        location = UvU.K(location, 4);
      }
      else
      {
        if (location.IndexOf(UGX.W()) > -1)
        {
          location = UvU.K(location, location.LastIndexOf(UGX.W()) + 1);
        }
      }
    }
    result = location;
    return result;
  }

  public string Rv()
  {
     // A folder F with j "2021_2" gives F + "production_2021_2"; an empty folder gives an empty
     // result.
     string result = dno6C.ap.uW(this.dlr) ? "" : this.dlr + "production_" + this.j;
     return result;
  }

  public string RR()
  {
    string result = string.Format("https://webservices.netsuite.com/wsdl/v{0}_0/netsuite.wsdl", this.j);
    return result;
  }


  public string RF()
  {
     string result = this.j;
     return result;
  }

  public bool RD()
  {
     bool result = this.R;
     return result;
  }

  public static UEM<string, BND> K(string version)
  {
     UEM<string, BND> result = BNl.s(version);
     return result;
  }

  public void vg(System.Exception error)
  {
    // Any exception raised while tracing is swallowed, so reporting one error never raises
    // another.
    try
    {
      string traceFile = Y.Jt("logfile");
      int verbosity = dno6C.ap.Iu(Y.Jt("verbosity"), 1);
      // Nothing is written unless a logfile is given and the verbosity is at least 5.
      bool skip = (dno6C.ap.uW(traceFile)) || (verbosity < 5);
      if (!skip)
      {
         TD trace = TD.h(traceFile);
         trace.U(verbosity, dno6C.ap.bj(error));
      }
    }
    catch (System.Exception)
    {
    }
  }

  public int Rc()
  {
     int result = 46;
     return result;
  }

  internal bool R = true;
  internal string dlr = "";
  internal string j = "2021_2";
 }
}

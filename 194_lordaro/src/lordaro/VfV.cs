/*
 * Finds the drive type. It uses the value cached under "DriveType" in the connection's store when
 * there is one, and otherwise sends a GET to Microsoft Graph for /me/drive with only driveType
 * selected. The reply arrives in Gn, which keeps it and caches it as a VfW for later instances. M
 * reports whether the type is "personal".
 */
using System.IO;
using lordaro;
 
namespace lordaro
{
  internal class VfV : zJ
  {
    private JS D;
    private VAz a;
    private VId b;
    private string dzl;

    public VfV(VAz context, VId settings)
    {
      this.a = context;
      this.D = (JS) this.a.cV("connection");
      this.b = settings;
      this.Y();
    }

    private void Y()
    {
      string str = this.D.sT().GT((object) "DriveType") != null ? ((VfW) this.D.sT().GT((object) "DriveType")).O() : "";
      // dzl is still unset when the constructor calls Y, so this branch runs only when a cached
      // type exists.
      if (!dN.mo(this.dzl) || !dN.mo(str))
      {
        this.dzl = dN.mo(this.dzl) ? str : this.dzl;
      }
      else
      {
        VId request = this.a.VX();
        dN.nZ(this.b, request, false);
        request.JT("requesttype", "GET");
        request.JT("url", "https://graph.microsoft.com/v1.0/me/drive?$select=driveType");
        request.JT("repeatelementxpath", "/json/");
        request.JT("usevectoritem", "true");
        request.BR("elementpath", "/json/driveType", 0);
        request.BR("elementname", "DriveType", 0);
        this.a.mD((mH) new Vpe(), request, (zJ) this);
      }
    }

    public bool M()
    {
      return dN.Md(this.dzl, "personal");
    }

    public void Gn(VId response)
    {
      string str = dN.Mc(response.of("DriveType"), "");
      // An empty reply leaves both the field and the cache unchanged.
      if (dN.mo(str))
        return;
      this.dzl = str;
      this.D.sT().mq((object) "DriveType", new VfW(this.dzl));
    }
  }
}

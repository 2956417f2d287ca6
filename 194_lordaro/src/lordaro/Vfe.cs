/*
 * Removes any cached "PersonalDriveId" before each statement reaches the base LE. It lists parent
 * links: Drives to SharePointSites by SiteId when IncludeSharepointSites is true, and Workbooks to
 * Drives by DriveId when neither Drive nor User is set.
 */
using lordaro;

namespace lordaro
{
  internal class Vfe : VJT
  {
    public Vfe(RA source, dB settings)
      : base(source, settings)
    {
    }

    public override TQ LE(Rl statement, AVW options, int mode)
    {
      UVA cache = this.M.sT();
      if (cache.GT((object) "PersonalDriveId") != null)
        cache.GD((object) "PersonalDriveId");
      return base.LE(statement, options, mode);
    }

    public override USz<VJT.Dn> VZ(string tableName)
    {
      USz<VJT.Dn> vsz = new USz<VJT.Dn>();
      if (dN.Me(this.M.BB((object) "IncludeSharepointSites"), false) && dN.Md(tableName, "Drives"))
        vsz.Add(new VJT.Dn("SiteId", "SharePointSites", "Id"));
      if (dN.Md(tableName, "Workbooks") && dN.mo(this.M.BB((object) "Drive")) && dN.mo(this.M.BB((object) "User")))
        vsz.Add(new VJT.Dn("DriveId", "Drives", "Id"));
      return vsz;
    }
  }
}

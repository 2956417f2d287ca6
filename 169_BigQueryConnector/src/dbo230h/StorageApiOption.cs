/*
 * Calls m() on this Saa option when the Storage API is enabled and usable for the connection, or
 * when unnest mode is on, then returns the base fo count.
 */
using dbo230h;

namespace dbo230h {
  internal sealed class StorageApiOption : Saa {

    public StorageApiOption() : base(Saa.w) {
    }

    public override int fo(YS e, hqY g) {
      bool storageAPI = Saa.I(e.fD("UseStorageAPI"), false) && 
        (jD.Y((OC)e, g) || g.P().E() == Sja.Google || g.P().E() == Sja.Server);

      bool unnest = aa.PV(e.fD("UnnestArrays"), "data");

      if (storageAPI || unnest) {
        this.m();
      }

      int count = base.fo(e, g);
      
      return count;

    }

  }

}

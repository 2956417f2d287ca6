/*
 * Wraps an OF chain when the static flag G is set. Its overrides ignore their arguments and return
 * whatever arrays are stored in the static fields s, eaq and ear, which every instance shares.
 */
namespace ixberia {
  using System.Web;

  internal class IKZ : jc {
    public static WIO[] s = null;
    public static WIP[] eaq = null;
    public static WWG[] ear = null;
    public static bool G = false;

    public IKZ(Pd provider, OF inner) : base(provider, inner) { }
    
    public override WIP[] X(string catalog, string schema, string table, string[] names) {
      WIP[] result = eaq; return result;
    }

    public override WIO[] hR(string name) {
      WIO[] result = s;
      return result;
    }

    public override WWG[] J(string catalog, string schema, string table, string name) {
      WWG[] result = ear;
      return result;
    }
  }
}

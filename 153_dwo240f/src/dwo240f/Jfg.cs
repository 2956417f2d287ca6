/*
 * Operation whose Exec does nothing and whose Info returns an empty string.
 */
using MelmeTro;
using dwo240f;
using EvdeFenMono;
namespace dwo240f {
  internal class  Jfg : MelmeTro.RSBOperation {
    public virtual void Exec(MelmeTro.RSBContext context) {
    }
    public string Info() {
      string info = "";
      return info;
    }
  }

}

/*
 * Concrete CsC: its constructor passes settings.qk() to jk, or CGx.bzv.i() when settings or qk()
 * is null. nJ returns a new CsO with the same settings.
 */
namespace dds220b {
    internal sealed class CsO : CsC {
        public CsO(sv settings) : base(settings) {
            bool useDefault = settings == null || settings.qk() == null;
            if (!useDefault) {
                jk(settings.qk());
            } else {
                jk(CGx.bzv.i());
            }
        }
        public override CsC nJ() {
            CsC result = new CsO(U());
            return result;
        }
    }
}

/*
 * Forwards GetEntries and TranslateName unchanged to a private aws instance that lives as long as
 * this object.
 */
namespace CrmConnector {
    internal class DelegatingSource : Response {
        public override aYO<string> GetEntries() {
            aYO<string> entries = this.inner.IW();
            return entries;
        }
        public override string TranslateName(string name, Ep kind) {
            string translated = this.inner.Tq(name, kind);
            return translated;
        }
        private aws inner = new aws();
        public DelegatingSource() {
        }
    }
}

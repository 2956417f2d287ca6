/*
 * Holds the version, encoding and standalone values for XmlDocumentWriter's declaration. IsEnabled
 * restores the defaults. An empty version makes HasEmptyVersion true, which stops the writer from
 * emitting a declaration.
 */
namespace DataProvider {
    internal sealed class XmlDeclaration : BaseComponent {
        private string version = "1.0";

        private string encoding = "utf-8";

        private bool standalone = true;

        public XmlDeclaration() {
        }

        public void IsEnabled() {
            version = "1.0";
            this.encoding = "utf-8";
            standalone = true;
        }

        public string GetText() {
            return version;
        }

        public string GetPath() {
            return this.encoding;
        }

        public bool GetIsDirectory() {
            return standalone;
        }

        public bool HasEmptyVersion() {
            return version.Length <= 0;
        }

        public override object Clone() {
            return MemberwiseClone();
        }
    }
}

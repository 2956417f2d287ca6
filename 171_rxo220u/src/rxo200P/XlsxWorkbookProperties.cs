/*
 * Workbook properties element with two iTg collections, a WAB settings object, an enabled flag and
 * a namespace taken from iPy.D. Clone is shallow, so a copy shares these objects with the
 * original.
 */
namespace rxo200P
{
    internal class XlsxWorkbookProperties : XlsxWorkbookElement
    {
        public XlsxWorkbookProperties()
        {
            this.entries = new iTg();
            this.Items = new iTg();
            this.settings = new WAB();
            this.enabled = true;
            this.Namespace = iPy.D;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        private iTg entries;

        public iTg Items;

        public string Namespace;

        private bool enabled;

        private WAB settings;
    }
}

/*
 * Carries XML declaration settings, defaulting to version 1.0, utf-8 encoding and standalone, with
 * Clone giving a shallow copy.
 */
namespace rxo200P
{
    internal class XlsxDeclaration : XlsxWorkbookElement
    {
        private string version = "1.0";

        private string encoding = "utf-8";

        private bool standalone = true;

        public XlsxDeclaration()
        {
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

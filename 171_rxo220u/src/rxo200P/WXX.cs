/*
 * Builds sheet readers over one stream-backed WXB that every reader shares. Each EC call first
 * sets that workbook's options and range, so these reflect the latest call.
 */
namespace rxo200P
{
    internal sealed class WXX : WXq
    {
        private readonly iyZ source;
        private readonly WXB workbook;

        public WXX(iyZ input)
        {
            this.source = input;
            this.workbook = new WXB(this.source);
        }

        public override WXN EC(string sheetName, WXd details)
        {
            this.workbook.F(details.djg);
            this.workbook.h(details.j);
            WXN reader = new WAk(sheetName, details, this.workbook);
            WXN result = reader;
            return result;
        }

        /// <summary>
        /// Looks the name up through the workbook part's F.
        /// </summary>
        public override string vN(string sheetName)
        {
            WXP parts = this.workbook.F();
            string result = parts.d.F(sheetName);
            return result;
        }
    }
}

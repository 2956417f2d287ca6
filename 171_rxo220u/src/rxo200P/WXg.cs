/*
 * Builds sheet readers over a file path, creating a new WXB for each reader. The parts from the
 * first workbook are kept in sharedParts so later workbooks reuse them instead of loading them
 * again. EC picks the reader type through JM.t.
 */
namespace rxo200P
{
    internal sealed class WXg : WXq
    {
        private readonly string fileName;
        private WXP sharedParts;

        public WXg(string path)
        {
            this.fileName = path;
            this.sharedParts = null;
        }

        public override WXN EC(string sheetName, WXd details)
        {
            WXB workbook;
            WXN result;
            // The first call loads every part. Later calls pass the stored parts to the
            // constructor, where Initialize keeps them.
            bool cached = this.sharedParts != null;
            if (!cached)
            {
                workbook = new WXB(this.fileName);
            }
            else
            {
                workbook = new WXB(this.fileName, this.sharedParts);
            }

            this.sharedParts = workbook.F();
            workbook.F(details.djg);
            workbook.h(details.j);
            result = WXq.JM.t(workbook, sheetName, details);
            return result;
        }

        /// <summary>
        /// When no parts are stored, opens a temporary workbook only to capture its parts. Once
        /// that workbook has been built, finally calls k on it.
        /// </summary>
        public override string vN(string sheetName)
        {
            Wgc workbookPart;
            WXB workbook;
            string result;
            if (this.sharedParts == null)
            {
                workbook = null;
                try
                {
                    workbook = new WXB(this.fileName);
                    this.sharedParts = workbook.F();
                    workbookPart = this.sharedParts.d;
                }
                finally
                {
                    if (workbook != null)
                    {
                        workbook.k();
                    }
                }
            }
            else
            {
                workbookPart = this.sharedParts.d;
            }

            result = workbookPart.F(sheetName);
            return result;
        }
    }
}

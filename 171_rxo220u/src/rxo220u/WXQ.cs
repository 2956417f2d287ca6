/*
 * Runs SkW with the options T builds, after R closes any stream supplied as ExcelFile.
 */
namespace rxo220u
{
    internal class WXQ : WXl, fV
    {
        public void HQ(cef context)
        {
            try
            {
                J = context;
                var options = JlO.l();
                T(options);
                R();
                context.ae(new SkW(), options);
            }
            finally
            {
                // This block runs even when T or SkW throws, so a copy recorded by
                // WXl.DownloadFile still reaches pO.WO.
                var tempFile = (string)SVd.w(J, "TemporaryExcelFile");
                if (!pO.YF(tempFile))
                {
                    pO.WO(tempFile);
                }
            }
        }

        public string yg()
        {
            var result = "";
            return result;
        }
    }
}

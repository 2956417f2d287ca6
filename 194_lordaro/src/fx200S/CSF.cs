/*
 * Sends one GET that searches the drive root for .xlsx items, selecting only id with top=1,
 * through connection.uZ. Ql always returns an empty string.
 */
namespace fx200S
{
    /// <summary>
    /// Executes a search for a single workbook.
    /// </summary>
    internal class CSF : CSd, EF
    {
        public void QQ(dmn connection)
        {
            c(connection);
            string path = CSX.O + "drive/root/search(q='.xlsx')?select=id&top=1";
            e.dy("repeatElementXpath", "/");
            e.dy("url", path);
            e.dy("requesttype", "GET");
            connection.uZ(new CSZ(), e);
        }

        public string Ql()
        {
            string link = "";
            return link;
        }
    }
}

using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;

namespace MelmeTro
{
    public class Program
    {
        [DllImport("ODBCCP32.dll", EntryPoint = "SQLConfigDataSource")]
        private static extern bool SQLConfigDataSource(IntPtr parent, int request, string driver, string attributes);

        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                IntPtr ptr = IntPtr.Zero;
                // Attributes are separated by NUL characters; a trailing NUL plus the marshaled
                // string's own terminating NUL ends the list. Request 2 is ODBC_CONFIG_DSN in the ODBC
                // installer API.
                SQLConfigDataSource(ptr, 2, "CData ODBC Driver For PreEmptive Analytics 2016", String.Format("DSN={0}\0PLAT=AUTO\0", "CData EvbeNia"));
            }
            catch (Exception e)
            {
                // Exceptions such as a missing ODBCCP32.dll are shown to the user.
                MessageBox.Show(e.Message);
            }
        }
    }
}

/*
 * Handles ODBC driver-setup requests to add, configure or remove a data source. ConfigDSNW and
 * ConfigDSNA both funnel into __ConfigDSN and differ only in the code page they pass for reading
 * the native strings. __ConfigDSN reads the driver name and the null-separated attribute list from
 * the caller's pointers, then branches on the request code. An add request that already names a
 * DSN is written straight through WriteToRegistry. Otherwise, and for configure requests, a
 * DSNConfigDlg is shown and its OK result becomes the return value.
 */
using System;
using System.Text;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Data;

namespace TorreDex
{
    unsafe public class MelmeTroOdbcInsImp
    {


        // -----------------------------------------------------------------------
        #region constants
        // -----------------------------------------------------------------------
        private const int ODBC_ADD_DSN = 1;
        private const int ODBC_CONFIG_DSN = 2;
        private const int ODBC_REMOVE_DSN = 3;

        #endregion constants


        // -----------------------------------------------------------------------
        #region public methods
        // -----------------------------------------------------------------------
        public bool ConfigDSNW(IntPtr hWnd, ushort fRequest, IntPtr lpszDriver, IntPtr lpszAttributes)
        {
            // Code page -1 makes __ConfigDSN decode the attribute list itself as two-byte UTF-16
            // characters instead of using the string overload of ReadMemory.
            bool ret = __ConfigDSN(hWnd, fRequest, lpszDriver, lpszAttributes, -1);
            return ret;
        }

        public bool ConfigDSNA(IntPtr hWnd, ushort fRequest, IntPtr lpszDriver, IntPtr lpszAttributes)
        {
            // Code page 0 sends the attribute list through the string overload of ReadMemory in
            // the else branch of __ConfigDSN.
            bool ret = __ConfigDSN(hWnd, fRequest, lpszDriver, lpszAttributes, 0);
            return ret;
        }
        #endregion public methods


        // -----------------------------------------------------------------------
        #region private methods
        // -----------------------------------------------------------------------
        private bool __ConfigDSN(IntPtr hWnd, ushort fRequest, IntPtr lpszDriver, IntPtr lpszAttributes, int codepage)
        {
            // A null pointer leaves these empty rather than null, so ReadAttr and the branches
            // below need no null checks.
            string driverName = string.Empty;
            string attributes = string.Empty;

            if (lpszDriver != IntPtr.Zero)
            {
               OdbcMarshal.ReadMemory(lpszDriver, -3, out driverName, codepage);
            }

            // The list is read one two-byte character at a time because it holds embedded nulls
            // between pairs, and only two nulls in a row end it.
            if (codepage == -1 && lpszAttributes != IntPtr.Zero)
            {
                StringBuilder sbAttrs = new StringBuilder();

                int index = 0;
                int databreak = 0;
                while (true)
                {
                    byte[] buffer = new byte[2];
                    OdbcError err = OdbcMarshal.ReadMemory(lpszAttributes, index, 1, out buffer, -1);
                    index += 2;

                    // A failed read is shown in a message box and aborts the whole request with
                    // false, whatever fRequest was.
                    if (err != null)
                    {
                        MessageBox.Show(err.Message, err.State, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    string val = System.Text.Encoding.Unicode.GetString(buffer);


                    // databreak counts consecutive nulls, so the first null is still appended as a
                    // pair separator. For DSN=x\0A=b\0\0 the loop builds DSN=x\0A=b\0.
                    if (val == "\0")
                    {
                        databreak++;
                    }
                    else
                    {
                        databreak = 0;
                    }

                    if (databreak >= 2)
                        break;

                    sbAttrs.Append(val);
                }
                attributes = sbAttrs.ToString();

            }
            else
            {
                if (lpszAttributes != IntPtr.Zero)
                {
                    OdbcMarshal.ReadMemory(lpszAttributes, -1003, out attributes, codepage);
                }
            }

            if (fRequest == ODBC_ADD_DSN)
            {
                // An add whose attributes carry a non-empty DSN finishes without any dialog.
                if (!string.IsNullOrEmpty(attributes))
                {

                    string dsn = ReadAttr(attributes, "DSN");

                    if (!string.IsNullOrEmpty(dsn))
                    {
                        string error = null;
                        // On failure, error holds the message from the DSN write or from the
                        // exception caught in WriteToRegistry.
                        if (!WriteToRegistry(dsn, attributes, out error))
                        {
                            System.Windows.Forms.MessageBox.Show(error, "Add DSN", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        // Once a DSN is named and written, the add request reports success.
                        return true;
                    }
                }


                // Without a DSN name the dialog is prefilled with the attributes in semicolon
                // form. For example, DSN=\0A=b\0 becomes DSN=;A=b;.
                DSNConfigDlg dlg = new DSNConfigDlg();
                dlg.InitializeWithDSNWithCONNSTR(OdbcConfig.SQL_DRIVER_NAME, ReadAttrs(attributes));
                if (dlg.ShowDialog() == DialogResult.OK)
                    return true;
            }
            else if (fRequest == ODBC_CONFIG_DSN)
            {
                DSNConfigDlg dlg = new DSNConfigDlg();
                // Platform comes from the PLAT attribute, which is an empty string when that key
                // is absent.
                dlg.Platform = this.ReadAttr(attributes, "PLAT");
                dlg.InitializeWithDSN(OdbcConfig.SQL_DRIVER_NAME, driverName, ReadAttr(attributes, "DSN"));
                if (dlg.ShowDialog() == DialogResult.OK)
                    return true;

            }
            else if (fRequest == ODBC_REMOVE_DSN)
            {
                // Removal happens only when the driver name equals SQL_DRIVER_NAME, ignoring case.
                // Any other driver returns false and nothing is removed.
                if (OdbcConfig.SQL_DRIVER_NAME.Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
                {
                    OdbcInstaller.SQLRemoveDSNFromIni(ReadAttr(attributes, "DSN"));
                    return true;
                }
            }

            // A cancelled dialog or an unknown request code ends here with false.
            return false;
        }

        /// <summary>
        /// Returns the value of the first pair whose key matches attrName, ignoring case, or an
        /// empty string. A pair containing a second '=' splits into three parts and is skipped. For
        /// example, PWD=a=b never matches.
        /// </summary>
        private string ReadAttr(string attributes, string attrName)
        {


            string[] attrs = attributes.Split(new char[] { '\0' });


            foreach (string attr in attrs)
            {
                string[] kvs = attr.Split(new char[] { '=' });
                if (kvs.Length == 2)
                {
                    if (kvs[0].Equals(attrName, StringComparison.InvariantCultureIgnoreCase) == true)
                        return kvs[1];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns the null-separated pairs into one string with a ';' after each non-empty entry.
        /// Empty entries left by trailing nulls are dropped.
        /// </summary>
        private string ReadAttrs(string attributes)
        {
            StringBuilder attrBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(attributes))
            {
                string[] attrs = attributes.Split(new char[] { '\0' });
                foreach (string attr in attrs)
                {
                    if (!string.IsNullOrEmpty(attr))
                    {
                        attrBuilder.Append(attr).Append(";");
                    }
                }
            }

            return attrBuilder.ToString();
        }

        /// <summary>
        /// Creates the DSN entry first and returns false at once if that fails. Each remaining pair
        /// is then written as a key under the DSN section.
        /// </summary>
        private bool WriteToRegistry(string dsn, string attributes, out string error)
        {
            if (!OdbcInstaller.SQLWriteDSNToIni(dsn, OdbcConfig.SQL_DRIVER_NAME, out error))
                return false;

            StringBuilder errorMsg = new StringBuilder();
            try
            {
                if (!string.IsNullOrEmpty(attributes))
                {
                    string[] attrs = attributes.Split(new char[] { '\0' });
                    foreach (string attr in attrs)
                    {
                        // Because of the split limit of 2, any further '=' stays inside the value,
                        // unlike in ReadAttr.
                        string[] oneAttr = attr.Split(new char[] { '=' }, 2);
                        if (null != oneAttr && oneAttr.Length == 2)
                        {
                            string key = oneAttr[0];
                            string value = oneAttr[1];

                            // DSN is skipped here because it is already the section name passed to
                            // every write.
                            if ("DSN".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                                continue;

                            if (ODBCSecurity.IsSecurityKey(key))
                            {
                                string newvalue;
                                // If Encrypt reports failure, the plain value is written instead.
                                if (ODBCSecurity.Encrypt(value, out newvalue))
                                {
                                    value = newvalue;
                                }
                            }

                            OdbcInstaller.SQLWritePrivateProfileString(dsn, key, value, OdbcInstaller.REGISTRY_DNS_FILE);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorMsg.Append(ex.Message);
                return false;
            }
            finally
            {
                // This runs on every exit from the try. error ends as an empty string on success
                // and as the exception message when a write throws.
                error = errorMsg.ToString();
            }
            return true;
        }

        #endregion private methods

    }
}

/*
 * Handles ODBC data source setup requests that arrive as raw pointers. The W and A entry points
 * differ only in the codepage they pass to __ConfigDSN, which decodes the driver name and the
 * NUL-separated attribute list, then acts on the request code. An add request that names a DSN
 * writes it and its other attributes to DataSourceRegistry with no UI. An add without a DSN, and
 * every configure request, opens a DsnConfigDialog instead, and a remove deletes the named source.
 * Errors are shown in message boxes and become a false return, so no exception reaches a caller of
 * either entry point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DataProvider;

namespace ZenraRa
{
    public class MelmeTroOdbcInsImp
    {   
        /// <summary>
        /// These are the request codes compared against fRequest; any other value falls through to
        /// the final false return.
        /// </summary>
        private const int ODBC_ADD_DSN = 1;
        private const int ODBC_CONFIG_DSN = 2;
        private const int ODBC_REMOVE_DSN = 3;

        /// <summary>
        /// Any exception thrown below is shown to the user and turned into false.
        /// </summary>
        public bool ConfigDSNW(IntPtr hWnd, ushort fRequest, IntPtr lpszDriver, IntPtr lpszAttributes)
        {
            try
            {
                return __ConfigDSN(hWnd, fRequest, lpszDriver, lpszAttributes, -1); // Unicode
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Works like ConfigDSNW, but reads both strings at one byte per character.
        /// </summary>
        public bool ConfigDSNA(IntPtr hWnd, ushort fRequest, IntPtr lpszDriver, IntPtr lpszAttributes)
        {
            try
            {
                return __ConfigDSN(hWnd, fRequest, lpszDriver, lpszAttributes, 0); // ASCII
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        internal bool __ConfigDSN(IntPtr hWnd, ushort fRequest, IntPtr lpszDriver, IntPtr lpszAttributes, int codepage)
        {
            // Both strings stay empty when their pointer is zero, so later lookups return empty
            // results instead of failing.
            string driver = string.Empty;
            string attributes = string.Empty;

            if (lpszDriver != IntPtr.Zero)
            {
                HandleOps.ReadString(lpszDriver, -3, out driver, codepage);
            }

            if (lpszAttributes != IntPtr.Zero)
            {
                attributes = ReadAttributes(lpszAttributes, codepage);
            }

            if (fRequest == ODBC_ADD_DSN)
            {
                if (!String.IsNullOrEmpty(attributes))
                {
                    // Only an add that already carries a DSN finishes without a dialog; otherwise
                    // control drops to the dialog code below.
                    string dsn = ReadAttr(attributes, "DSN");
                    if (!String.IsNullOrEmpty(dsn))
                    {
                        try
                        {
                            // The source entry is written first; the attribute loop below then
                            // addresses it by the same scope and dsn.
                            DataSourceRegistry.WriteDataSource(DataSourceRegistry.GetCurrentScope(), dsn, driver);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                        // Keys come back trimmed from ReadAttrKeys; DSN and Driver are left out in
                        // any letter case because the call above has already used them.
                        string[] attrKeys = ReadAttrKeys(attributes);
                        List<string> names = new List<string>();
                        foreach (string attrKey in attrKeys)
                        {
                            if (attrKey.Equals("DSN", StringComparison.InvariantCultureIgnoreCase) ||
                                attrKey.Equals("Driver", StringComparison.InvariantCultureIgnoreCase))
                                continue;
                            names.Add(attrKey);
                        }

                        try
                        {
                            // Pairs are read from the NUL-separated list and split at the first
                            // '=', so a value may itself hold '=' or ';'.
                            foreach (string nameValue in attributes.Split('\0'))
                            {
                                string[] kvp = nameValue.Split(new char[] { '=' }, 2);
                                // Entries with no '=', a blank key, or a key filtered out above
                                // are skipped; for " UID = sa " the trimmed key UID and value sa
                                // are stored.
                                if (kvp.Length != 2 || StringUtil.IsBlank(kvp[0]) || !names.Contains(kvp[0].Trim()))
                                    continue;
                                DataSourceRegistry.SetDataSourceValue(DataSourceRegistry.GetCurrentScope(), dsn, kvp[0].Trim(), kvp[1].Trim());
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        // True is returned even when no attribute besides DSN and Driver was
                        // present.
                        return true;
                    }
                }

                // OLE is initialised on the calling thread before the Windows Forms dialog is
                // created.
                Application.OleRequired();
                DsnConfigDialog dataSource = new DsnConfigDialog();
                List<string> attrNames = new List<string>();
                // Every key is passed, so ReadAttrs gives the dialog all entries joined as
                // "key=value;".
                foreach (string attrKey in ReadAttrKeys(attributes))
                {
                    attrNames.Add(attrKey);
                }
                dataSource.InitializeForEdit(driver, ReadAttrs(attributes, attrNames));
                bool dialogResult = dataSource.ShowDialog() == DialogResult.OK;

                if (dialogResult)
                {
                    return true;
                }
            }
            else if (fRequest == ODBC_CONFIG_DSN)
            {
                Application.OleRequired();
                DsnConfigDialog dataSource = new DsnConfigDialog();
                // PLAT and DSN are looked up with ReadAttr, so either may be an empty string when
                // it is absent.
                dataSource.SetAuthMode(ReadAttr(attributes, "PLAT"));
                dataSource.InitializeForDsn(driver, ReadAttr(attributes, "DSN"));
                bool dialogResult = dataSource.ShowDialog() == DialogResult.OK;

                if (dialogResult)
                {
                    return true;
                }
            }
            else if (fRequest == ODBC_REMOVE_DSN)
            {
                // True is returned without checking whether the source existed; a missing DSN
                // attribute passes an empty name.
                DataSourceRegistry.RemoveDataSource(DataSourceRegistry.GetCurrentScope(), ReadAttr(attributes, "DSN"));
                return true;
            }

            // A cancelled dialog returns false.
            return false;
        }

        /// <summary>
        /// Reads the double-NUL-terminated list one character at a time (two bytes each for
        /// Unicode, one otherwise) and keeps single NULs as separators. For "DSN=a\0UID=b\0\0" the
        /// result is "DSN=a\0UID=b\0": the first NUL of the closing pair is appended, and the
        /// second ends the loop.
        /// </summary>
        private string ReadAttributes(IntPtr lpszAttributes, int codepage)
        {
            StringBuilder sb = new StringBuilder();
            int charLength = OdbcEncoding.IsUnicode(codepage) ? 2 : 1;
            int index = 0;
            int nullCount = 0;
            while (true)
            {
                byte[] bytes = new byte[charLength];
                OdbcErrorInfo error = HandleOps.ReadBytes(lpszAttributes, index, charLength, true, out bytes, codepage);
                // A read error stops the loop, so the characters read up to that point are still
                // returned.
                if (error != null)
                {
                    MessageBox.Show(error.GetMessage(), error.GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                string s;
                if (OdbcEncoding.IsUnicode(codepage))
                {
                    s = Encoding.Unicode.GetString(bytes);
                }
                else
                {
                    s = Encoding.ASCII.GetString(bytes);
                }
                index += charLength;

                if (s == "\0")
                {
                    nullCount++;
                }
                else
                {
                    // Any other character resets the count, so only two adjacent NULs end the
                    // list.
                    nullCount = 0;
                }

                if (nullCount >= 2)
                {
                    break;
                }

                sb.Append(s);
            }
            string attributes = sb.ToString();

            return attributes;
        }

        /// <summary>
        /// The split is on every '=', so a pair whose value holds '=' gives more than two parts and
        /// is skipped. Returns the raw, untrimmed value of the first pair whose key
        /// StringUtil.StartsWith accepts, or an empty string if none does.
        /// </summary>
        private string ReadAttr(string attributes, string attrName)
        {
            foreach (string nameValue in attributes.Split('\0'))
            {
                string[] kvp = nameValue.Split('=');
                if (kvp.Length == 2 && StringUtil.StartsWith(kvp[0], attrName))
                {
                    return kvp[1];
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Empty entries, such as the one after the trailing NUL, are skipped; an entry without '='
        /// adds its whole trimmed text as a key.
        /// </summary>
        private string[] ReadAttrKeys(string attributes)
        {
            List<string> attrKeys = new List<string>();
            if (!String.IsNullOrEmpty(attributes))
            {
                foreach (string nameValue in attributes.Split('\0'))
                {
                    if (!String.IsNullOrEmpty(nameValue))
                    {
                        string attrKey = nameValue.Split('=')[0].Trim();
                        attrKeys.Add(attrKey);
                    }
                }
            }
            return attrKeys.ToArray();
        }

        /// <summary>
        /// Joins each entry whose trimmed key is in attrKeys, or every entry when attrKeys is null,
        /// as trimmed text followed by ';'. For example, "DSN=a\0UID=b\0" with both keys gives
        /// "DSN=a;UID=b;".
        /// </summary>
        private string ReadAttrs(string attributes, List<string> attrKeys)
        {
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(attributes))
            {
                foreach (string nameValue in attributes.Split('\0'))
                {
                    if (!String.IsNullOrEmpty(nameValue))
                    {
                        string attrKey = nameValue.Split('=')[0].Trim();
                        if (attrKeys == null || attrKeys.Contains(attrKey))
                        {
                            sb.Append(nameValue.Trim()).Append(";");
                        }
                    }
                }
            }
            return sb.ToString();
        }
    }
}

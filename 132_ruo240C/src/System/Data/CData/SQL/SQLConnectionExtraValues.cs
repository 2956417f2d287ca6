/*
 * A license provider for SQLConnection. At run time it reuses a key saved in the license context:
 * it builds a license from the key's bytes and copies the key into the connection's
 * RuntimeLicense. Otherwise, including at design time, it asks t.v for a key, saves any key it
 * gets into the context, and returns a license built from null.
 */
using System; using System.IO;
using System.ComponentModel; using System.ComponentModel.Design; using System.Drawing.Design;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Data; using System.Data.Common; using System.Data.CData.SQL;
using System.Collections; using System.Collections.Generic; using System.Reflection;
using System.Security; using System.Net; using System.Net.Security; using System.Runtime.InteropServices;
using System.Transactions;
using ruo240C;

using ZenraRa;
namespace System.Data.CData.SQL
{
    internal sealed class SQLConnectionExtraValues : System.ComponentModel.LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int daysLeft = 0;
            License license = null;

            // Without a context, nothing is saved and null is returned.
            if (null == context) return null;

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string key = null;
                try 
                {
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch(System.Exception) { }
                if(key != null) 
                {
                    // A zero byte is appended after the key's bytes, so "ab" becomes three bytes.
                    license = new ruo240C.O(System.Text.Encoding.Default.GetBytes(key + "\0"));
                    // The cast expects the instance to be a SQLConnection, which is the class this
                    // provider is attached to.
                    SQLConnection conn = (SQLConnection)instance;
                    conn.RuntimeLicense = key;
                }
                if (license != null) return license;
            }

            if (license == null) 
            {
                string key = null;
                try 
                {
                    key = ruo240C.t.v(1, type, ref daysLeft);
                }
                catch(System.Exception) { }
                if(key != null) 
                {
                    context.SetSavedLicenseKey(type, key);
                }
            }

            return new ruo240C.O(null);
        }
    }
}

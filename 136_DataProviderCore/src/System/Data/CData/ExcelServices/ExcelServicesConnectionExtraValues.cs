/*
 * Supplies a license for the connection type. With no context it returns null. At run time a key
 * saved in the context is wrapped in an EmbeddedLicense and copied into the connection's
 * RuntimeLicense. Otherwise a key from LicenseManager is saved into the context, and an
 * EmbeddedLicense with no data is returned.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

using System.Data.CData.ExcelServices;
using DataProviderCore;
using ZenraRa;

namespace System.Data.CData.ExcelServices
{
  #region ExcelServicesConnectionExtraValues
  internal sealed class ExcelServicesConnectionExtraValues : LicenseProvider
	{
    #region GetLicense
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int daysLeft = 0;
      License license = null;
      if (null == context) {
             license = null;
      } else {
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string key = null;
          try { key = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
          if (key != null) {
            // The key plus a terminating '\0' is encoded with the system default encoding.
            license = new EmbeddedLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
            // The instance must be an ExcelServicesConnection, or the cast throws.
            ExcelServicesConnection dtnsl = (ExcelServicesConnection) instance;
            dtnsl.RuntimeLicense = key;
          }
          if (license != null)
            return license;
        }
        if (license == null) {
          string key = null;
          try { key = DataProviderCore.LicenseManager.GetLicenseMessage(1, type, ref daysLeft); } catch (Exception) {}
          if (key != null)
            context.SetSavedLicenseKey(type, key);
        }
        license = new EmbeddedLicense(null);
      }
      return license;
    }
    #endregion
  }
  #endregion
}

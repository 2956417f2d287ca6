/*
 * Supplies licenses for RESTConnection through the component-model LicenseProvider mechanism. At
 * runtime it turns a key saved in the license context into a license object and copies that key
 * into the connection's RuntimeLicense. In other cases, it looks up a key through T.s, saves it
 * into the context, and returns a license built from null. The allowExceptions argument is not
 * consulted.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace System.Data.CData.REST {

    sealed class RESTConnectionExtraValues : System.ComponentModel.LicenseProvider {
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type,
            object instance,
            bool allowExceptions)
        {
            int day0 = 0;
            dwo240f.h d_Licensed = null;
            if (null == context)
            {
                // With no context, no license is returned.
                return null;
            }

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string licenseKey = null;
                try
                {
                    // Lookup failures are ignored and treated as no saved key.
                    licenseKey = context.GetSavedLicenseKey(type, null);
                }
                catch (Exception)
                {
                }
                if (licenseKey != null)
                {
                    // The key is encoded with the default ANSI code page plus a trailing NUL byte.
                    // instance must be a RESTConnection; a null instance would throw on the
                    // property set.
                    d_Licensed = new dwo240f.h(Encoding.Default.GetBytes(licenseKey + "\0"));
                    RESTConnection connection = (RESTConnection)instance;
                    connection.RuntimeLicense = licenseKey;
                }
                if (d_Licensed != null)
                {
                    return d_Licensed;
                }
            }
            if (d_Licensed == null)
            {
                string licenseKey = null;
                try
                {
                    // Reached at design time, or at runtime when no key was saved. A null result
                    // leaves the context unchanged.
                    licenseKey = dwo240f.T.s(1, type, ref day0);
                }
                catch (Exception)
                {
                }
                if (licenseKey != null)
                {
                    context.SetSavedLicenseKey(type, licenseKey);
                }
            }

            return new dwo240f.h(null);
        }
    }

}

/*
 * Copies CRM connection settings from settings into target, passing each value on only when BYn.kj
 * reports false for it, and renaming several keys along the way. Some keys follow a precedence
 * order. A caller id on the request beats the one in settings. The STS URL comes from settings
 * first, then from a value cached in settings, and otherwise from a BSk lookup for online and IFD
 * versions. That lookup stores its result back into settings, so later calls with the same
 * settings object reuse it instead of repeating the lookup.
 */
using ws082LnUB2H5BufBBtB;
using System;
using EvdeFen.ODBC.DynamicsCRM.Remoting;
namespace ralriRen
{
    internal class BnP
    {
        public static string q = "UseNameForPickListValue";
        /// <summary>
        /// The target keys are mostly lowercase forms of the settings keys, but some differ:
        /// defaultprecision becomes pricingdecimalprecision, CRM4.0Services becomes usev4services,
        /// _userconnection becomes connectionid, and crmVersion comes from the parameter, not from
        /// settings.
        /// </summary>
        public static void c(BuM request, BTA settings, BTA target, string crmVersion)
        {
            if (!BYn.kj(settings.tY("user")))
            {
                target.NV("user", settings.tY("user"));
            }
            if (!BYn.kj(settings.tY("password")))
            {
                target.NV("password", settings.tY("password"));
            }
            if (!BYn.kj(settings.tY("url")))
            {
                target.NV("url", settings.tY("url"));
            }
            if (!BYn.kj(settings.tY("AuthScheme")))
            {
                // The value is uppercased and then compared. For example, kerberosdelegation
                // becomes PROPRIETARY, while basic is passed through as BASIC.
                string authScheme = settings.tY("").ToUpper();
                if (authScheme.Equals("KERBEROSDELEGATION"))
                {
                    authScheme = "PROPRIETARY";
                }
                target.NV("authscheme", authScheme);
            }
            if (!BYn.kj(settings.tY("organizationname")))
            {
                target.NV("organizationname", settings.tY("organizationname"));
            }
            if (!BYn.kj(settings.tY("urnaddress")))
            {
                target.NV("urnaddress", settings.tY("urnaddress"));
            }
            if (!BYn.kj(settings.tY("RecordToFile")))
            {
                target.NV("recordtofile", settings.tY("RecordToFile"));
            }
            if (!BYn.kj(settings.tY("CaseSensitiveTableNames")))
            {
                target.NV("CaseSensitiveTableNames", settings.tY("CaseSensitiveTableNames"));
            }
            if (!BYn.kj(settings.tY("devicename")))
            {
                target.NV("devicename", settings.tY("devicename"));
            }
            if (!BYn.kj(settings.tY("devicepassword")))
            {
                target.NV("devicepassword", settings.tY("devicepassword"));
            }
            // The request's callerId wins. If both are set, target gets the request's value; the
            // settings value is used only when kj rejects the request's.
            string settingsCallerId = settings.tY("callerid");
            string requestCallerId = request.bQ("callerId");
            if (!BYn.kj(requestCallerId))
            {
                target.NV("callerid", requestCallerId);
            }
            else
            {
                if (!BYn.kj(settingsCallerId))
                {
                    target.NV("callerid", settingsCallerId);
                }
            }
            if (!BYn.kj(settings.tY("GetLookUpFields")))
            {
                target.NV("getlookupfields", settings.tY("getlookupfields"));
            }
            if (!BYn.kj(settings.tY("defaultprecision")))
            {
                target.NV("pricingdecimalprecision", settings.tY("defaultprecision"));
            }
            if (!BYn.kj(settings.tY("devicecredentiallocation")))
            {
                target.NV("devicecredentiallocation", settings.tY("devicecredentiallocation"));
            }
            if (!BYn.kj(settings.tY("devicecredentialpassword")))
            {
                target.NV("devicecredentialpassword", settings.tY("devicecredentialpassword"));
            }
            if (!BYn.kj(settings.tY("pagesize")))
            {
                target.NV("pagesize", settings.tY("pagesize"));
            }
            if (!BYn.kj(crmVersion))
            {
                target.NV("crmversion", crmVersion);
            }
            // Charset is skipped when kj flags it and also when it equals default in any letter
            // case, such as DEFAULT.
            if (!(BYn.kj(settings.tY("Charset")) || settings.tY("Charset").ToLower().Equals("default")))
            {
                target.NV("charset", settings.tY("charset"));
            }
            if (!BYn.kj(settings.tY("CRM4.0Services")))
            {
                target.NV("usev4services", settings.tY("CRM4.0Services"));
            }
            BYn.SM(target, settings);
            // STS URL precedence: an explicit stsurl, then the cached _persist_stsurl, then a
            // lookup; at most one of these reaches target.
            if (!BYn.kj(settings.tY("stsurl")))
            {
                target.NV("stsurl", settings.tY("stsurl"));
            }
            else
            {
                if (!BYn.kj(settings.tY("_persist_stsurl")))
                {
                    target.NV("stsurl", settings.tY("_persist_stsurl"));
                }
                else
                {
                    if (!BYn.kj(crmVersion))
                    {
                        // Only these five version names start a lookup. Any other version, such as
                        // CRM2011, leaves stsurl unset.
                        if (crmVersion.Equals("CRMOnline") || crmVersion.Equals("CRMOnlineWLID") || crmVersion.Equals("CRMOnlineOffice365") || crmVersion.Equals("CRM2011IFD") || crmVersion.Equals("CRM2013IFD"))
                        {
                            BSk stsLookup = new BSk();
                            // BSk.d runs after the keys above have been passed to target. Its w is
                            // cached in settings under _persist_stsurl, so the next call with the
                            // same settings takes the branch above and skips the lookup.
                            stsLookup.d(request, target);
                            settings.NV("_persist_stsurl", stsLookup.w);
                            target.NV("stsurl", stsLookup.w);
                        }
                    }
                }
            }
            // Ax.baf is used as both the settings key and the target key, so the value keeps its
            // name.
            string value = settings.tY(Ax.baf);
            if (!BYn.kj(value))
            {
                target.NV(Ax.baf, value);
            }
            if (!BYn.kj(settings.tY("_userconnection")))
            {
                target.NV("connectionid", settings.tY("_userconnection"));
            }
            if (!BYn.kj(settings.tY("")))
            {
                target.NV("__httptestfile", settings.tY(""));
            }
        }
    }
}

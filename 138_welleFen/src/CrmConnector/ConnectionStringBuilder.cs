/*
 * Copies connection options from source settings into target settings. Each option is written only
 * when StringUtil.Na does not flag its source value, so unset options never reach target. Several
 * options are renamed on the way. A request-level caller id overrides the configured one. The STS
 * URL comes from an explicit value first, then a cached one, then, for some crmVersion values, a
 * StsUrlCollector lookup. That lookup result is written back into source, so Populate changes
 * source as well as target.
 */
using System;

namespace CrmConnector {
    internal class ConnectionStringBuilder {
        public static void Populate(ConnectorContext ctx, ClientSettings source, ClientSettings target, string crmVersion) {
            string authScheme, configuredCaller, requestCaller;
            StsUrlCollector collector;
            string extraValue;
            // The same guard pattern repeats for each option: read, test with StringUtil.Na, copy
            // only when set.
            bool skip = StringUtil.Na(source.ns("user"));
            if (!skip) {
                target.Io("user", source.ns("user"));
            }
            skip = StringUtil.Na(source.ns("password"));
            if (!skip) {
                target.Io("password", source.ns("password"));
            }
            skip = StringUtil.Na(source.ns("url"));
            if (!skip) {
                target.Io("url", source.ns("url"));
            }
            skip = StringUtil.Na(source.ns("AuthScheme"));
            if (!skip) {
                // The scheme value is upper-cased, and KERBEROSDELEGATION is replaced by
                // PROPRIETARY; any other value passes on upper-cased.
                authScheme = source.ns("").ToUpper();
                skip = !authScheme.Equals("KERBEROSDELEGATION");
                if (!skip) {
                    authScheme = "PROPRIETARY";
                }
                target.Io("authscheme", authScheme);
            }
            skip = StringUtil.Na(source.ns("organizationname"));
            if (!skip) {
                target.Io("organizationname", source.ns("organizationname"));
            }
            skip = StringUtil.Na(source.ns("urnaddress"));
            if (!skip) {
                target.Io("urnaddress", source.ns("urnaddress"));
            }
            skip = StringUtil.Na(source.ns("RecordToFile"));
            if (!skip) {
                target.Io("recordtofile", source.ns("RecordToFile"));
            }
            skip = StringUtil.Na(source.ns("CaseSensitiveTableNames"));
            if (!skip) {
                target.Io("CaseSensitiveTableNames", source.ns("CaseSensitiveTableNames"));
            }
            skip = StringUtil.Na(source.ns("devicename"));
            if (!skip) {
                target.Io("devicename", source.ns("devicename"));
            }
            skip = StringUtil.Na(source.ns("devicepassword"));
            if (!skip) {
                target.Io("devicepassword", source.ns("devicepassword"));
            }
            // Precedence: callerId from ctx wins, the configured callerid is the fallback, and if
            // both are flagged empty no callerid is written.
            configuredCaller = source.ns("callerid");
            requestCaller = ctx.no("callerId");
            skip = StringUtil.Na(requestCaller);
            if (!skip) {
                target.Io("callerid", requestCaller);
            }
            else {
                skip = StringUtil.Na(configuredCaller);
                if (!skip) {
                    target.Io("callerid", configuredCaller);
                }
            }
            skip = StringUtil.Na(source.ns("GetLookUpFields"));
            if (!skip) {
                target.Io("getlookupfields", source.ns("getlookupfields"));
            }
            skip = StringUtil.Na(source.ns("defaultprecision"));
            if (!skip) {
                // Renamed on copy: defaultprecision becomes pricingdecimalprecision, and below
                // CRM4.0Services becomes usev4services and _userconnection becomes connectionid.
                target.Io("pricingdecimalprecision", source.ns("defaultprecision"));
            }
            skip = StringUtil.Na(source.ns("devicecredentiallocation"));
            if (!skip) {
                target.Io("devicecredentiallocation", source.ns("devicecredentiallocation"));
            }
            skip = StringUtil.Na(source.ns("devicecredentialpassword"));
            if (!skip) {
                target.Io("devicecredentialpassword", source.ns("devicecredentialpassword"));
            }
            skip = StringUtil.Na(source.ns("pagesize"));
            if (!skip) {
                target.Io("pagesize", source.ns("pagesize"));
            }
            // crmVersion comes from the caller rather than from source, and it also steers the STS
            // lookup below.
            skip = StringUtil.Na(crmVersion);
            if (!skip) {
                target.Io("crmversion", crmVersion);
            }
            // Skipped when unset or when it equals "default" in any letter case, so "Default" is
            // not copied either.
            skip = StringUtil.Na(source.ns("Charset")) || source.ns("Charset").ToLower().Equals("default");
            if (!skip) {
                target.Io("charset", source.ns("charset"));
            }
            skip = StringUtil.Na(source.ns("CRM4.0Services"));
            if (!skip) {
                target.Io("usev4services", source.ns("CRM4.0Services"));
            }
            StringUtil.UR(target, source);
            // Explicit stsurl wins, then a previously cached _persist_stsurl. Only when both are
            // empty, and crmVersion is one of the five online or IFD values, does StsUrlCollector
            // run; other versions get no stsurl.
            skip = StringUtil.Na(source.ns("stsurl"));
            if (!skip) {
                target.Io("stsurl", source.ns("stsurl"));
            }
            else {
                skip = StringUtil.Na(source.ns("_persist_stsurl"));
                if (!skip) {
                    target.Io("stsurl", source.ns("_persist_stsurl"));
                }
                else {
                    skip = StringUtil.Na(crmVersion);
                    if (!skip) {
                        skip = !crmVersion.Equals("CRMOnline") && !crmVersion.Equals("CRMOnlineWLID") && !crmVersion.Equals("CRMOnlineOffice365") && !crmVersion.Equals("CRM2011IFD") && !crmVersion.Equals("CRM2013IFD");
                        if (!skip) {
                            collector = new StsUrlCollector();
                            // LoadStsUrl receives target after all earlier copies, so anything it
                            // reads from target already includes them.
                            collector.LoadStsUrl(ctx, target);
                            // Caching the collected URL in source lets a later Populate with the
                            // same source take the _persist_stsurl branch instead of collecting
                            // again.
                            source.Io("_persist_stsurl", collector.StsUrl);
                            target.Io("stsurl", collector.StsUrl);
                        }
                    }
                }
            }
            extraValue = source.ns(Constants.bfx);
            skip = StringUtil.Na(extraValue);
            if (!skip) {
                target.Io(Constants.bfx, extraValue);
            }
            skip = StringUtil.Na(source.ns("_userconnection"));
            if (!skip) {
                target.Io("connectionid", source.ns("_userconnection"));
            }
            skip = StringUtil.Na(source.ns(""));
            if (!skip) {
                target.Io("__httptestfile", source.ns(""));
            }
        }
        public ConnectionStringBuilder() {
        }
        public static string UseNameForPickListValue = "UseNameForPickListValue";
    }
}

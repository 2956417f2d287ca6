/*
 * Fills an outgoing settings bag from the "connection" object held by the context, with a few
 * values that the context itself can override. The Office365Environment value is first resolved to
 * an EWS endpoint. That endpoint then feeds both the server entry and the default Url. The
 * remaining steps copy optional connection properties such as platform, auth scheme,
 * impersonation, credentials, custom headers and the in-place archive flag, each guarded by rH.Le.
 * Platform is stored before the auth scheme check reads it back, so that order must hold, and OW
 * can be thrown while the auth scheme and credentials are checked.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace belmelia {
    internal class ExchangeConnectionSettings {
        public static void Apply(QQU context, QdM settings) {
            SA connection = (SA)context.Ox("connection");
            ez.j(settings, connection);
            // Known environment names are swapped for their EWS endpoint; any other value, such as
            // a custom host, is kept as read and used directly below.
            string text = connection.aI("Office365Environment");
            bool flag = rH.Dm(text, "GLOBAL");
            checked {
                if (flag) {
                    text = "https://outlook.office365.com/EWS/Exchange.asmx";
                } else {
                    flag = rH.Dm(text, "USGOVTGCC");

                    if (flag) {
                        text = "https://outlook.office365.us/EWS/Exchange.asmx";
                    } else {
                        flag = rH.Dm(text, "USGOVTDOD");

                        if (flag) {
                            text = "https://outlook-dod.office365.us/EWS/Exchange.asmx";
                        } else {
                            flag = rH.Dm(text, "CHINA");
                            if (flag) {
                                text = "https://partner.outlook.cn/EWS/Exchange.asmx";
                            }
                        }
                    }
                }

                // apiBaseUrl comes from the resolved endpoint, not the raw setting, and is used
                // only as the fallback Url at the end; for example CHINA becomes the
                // partner.outlook.cn endpoint before Qzz.j sees it.
                string apiBaseUrl = Qzz.j(text);
                string server = rH.Do(connection.aI("Server"), text);
                settings.gx("server", server);
                flag = !rH.Le(connection.aI("Platform"));
                if (flag) {
                    settings.gx("platform", connection.aI("Platform"));
                }

                flag = !rH.Le(connection.aI("AuthScheme"));

                if (flag) {
                    // The scheme is upper-cased before comparison, so kerberosdelegation in any
                    // casing is stored as PROPRIETARY.
                    string authScheme = connection.aI("AuthScheme").ToUpper();
                    flag = authScheme.Equals("KERBEROSDELEGATION");

                    if (flag) {
                        authScheme = "PROPRIETARY";
                    }

                    // Relies on the platform entry written just above, and runs after the
                    // KERBEROSDELEGATION mapping, so only the scheme about to be stored is tested.
                    flag = (rH.Dm(authScheme, "OAuth") && !rH.Dm(settings.BI("platform"), "Exchange_Online"));

                    if (flag) {
                        throw new OW("Wrong AuthScheme", "OAuth is only supported for ExchangeOnline");
                    }

                    settings.gx("authscheme", authScheme);
                }

                // UseEvdeFenCallback is set to "true" only when rH.DF returns true for the
                // settings' IsEvdeFenApp entry, called with false as its second argument.
                flag = !rH.DF(settings.BI("IsEvdeFenApp"), false);
                if (!flag) {
                    settings.gx("UseEvdeFenCallback", "true");
                }

                // QcO.j receives the connection, the settings, two fixed strings and QcO.T; the
                // strings are passed exactly as written.
                QcO.j(connection, settings, "ZeJ7cmyqFy8LwP+qMekxP/UUIUn34dCHVClkUg7vTMrhzRpC0ZQWzrYG1woc7ls6", "Xr8LjKcLCm4aNbGF8uYkgMhoKXsypCEj/WSuDFVLZrNMrFbToh4LtVNQ+8tEF/bD", QcO.T);
                // Impersonation values from the context take precedence; the connection's value is
                // consulted only when rH.Le rejects the context one. The connection's type key is
                // spelled Impersonationtype.
                flag = !rH.Le(context.OO("ImpersonationUser"));

                if (flag) {
                    settings.gx("impersonationuser", context.OO("ImpersonationUser"));
                } else {
                    flag = !rH.Le(connection.aI("ImpersonationUser"));
                    if (flag) {
                        settings.gx("impersonationuser", connection.aI("ImpersonationUser"));
                    }
                }

                flag = !rH.Le(context.OO("ImpersonationType"));
                if (flag) {
                    settings.gx("impersonationtype", context.OO("ImpersonationType"));
                } else {
                    flag = !rH.Le(connection.aI("Impersonationtype"));
                    if (flag) {
                        settings.gx("impersonationtype", connection.aI("Impersonationtype"));
                    }
                }

                // Credentials are copied only as a pair: if either User or Password fails the
                // rH.Le check, neither is written.
                flag = !(rH.Le(connection.aI("User")) || rH.Le(connection.aI("Password")));
                if (flag) {
                    settings.gx("user", connection.aI("User"));
                    settings.gx("password", connection.aI("Password"));
                } else {
                    flag = rH.Dm(settings.BI(""), "Basic");

                    if (flag) {
                        throw new OW("Missing input", "User and Password are required to authenticate for Basic authentication schema!");
                    }
                }

                flag = !rH.Le(connection.aI("CustomHeaders"));
                if (flag) {
                    settings.gx("customheaders", connection.aI("CustomHeaders"));
                }

                // An explicit Url wins; otherwise the Url is apiBaseUrl with "v1.0/" appended, for
                // example the Qzz.j result for the GLOBAL endpoint followed by v1.0/.
                flag = !rH.Le(connection.aI("Url"));

                if (flag) {
                    settings.gx("Url", connection.aI("Url"));
                } else {
                    settings.gx("Url", apiBaseUrl + "v1.0/");
                }

                flag = !rH.Le(connection.aI("UseInplaceArchive"));
                if (flag) {
                    settings.gx("useinplacearchive", connection.aI("UseInplaceArchive"));
                }
            }
        }
    }
}

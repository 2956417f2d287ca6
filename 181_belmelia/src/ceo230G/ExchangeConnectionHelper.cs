/*
 * Copies connection settings from the statement context into a request dictionary before an
 * Exchange call. X takes the connection object out of the context and passes it, with the request,
 * to OY.j and lfd.n. It then writes server, platform, auth scheme, impersonation, credentials and
 * custom headers into the request under its own keys. It throws kU when Server is missing, when
 * OAuth is combined with a platform other than Exchange_Online, or when the Basic scheme lacks
 * User or Password.
 */
using ceo230G;

using System;
using System.Management;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Transactions;

namespace ceo230G
{
        internal class ExchangeConnectionHelper
        {
                public static void X(dSv a, lJY b)
                {
                        fO fO_Connection = (fO)a.ox("connection");
                        OY.j(b, fO_Connection);
                        // Server is the one property whose check ends in an exception; the same
                        // check on every other property just skips it.
                        bool j = qd.Ft(fO_Connection.rE("Server"));
                        if (!j)
                        {
                                b.gg("server", fO_Connection.rE("Server"));
                        }
                        else
                        {
                                throw new kU("ExchangeError", "You must specify the Server property");
                        }
                        // Platform is written before the auth scheme is handled because the OAuth
                        // check below reads it back from b as "platform".
                        j = qd.Ft(fO_Connection.rE("Platform"));
                        if (!j)
                        {
                                b.gg("platform", fO_Connection.rE("Platform"));
                        }
                        j = qd.Ft(fO_Connection.rE("AuthScheme"));
                        if (!j)
                        {
                                // The scheme is upper-cased before it is stored, and
                                // KERBEROSDELEGATION is stored as PROPRIETARY instead, so
                                // "KerberosDelegation" becomes "PROPRIETARY" and "ntlm" becomes
                                // "NTLM".
                                string authSchemeCheck = fO_Connection.rE("AuthScheme").ToUpper();
                                j = !authSchemeCheck.Equals("KERBEROSDELEGATION");
                                if (!j)
                                {
                                        authSchemeCheck = "PROPRIETARY";
                                }
                                //Check whether OAuth AuthScheme is used with ExcahgneOnline or not
                                j = !(qd.yx(authSchemeCheck, "OAuth")) || qd.yx(b.Fb("platform"), "Exchange_Online");
                                if (!j)
                                {
                                        throw new kU("Wrong AuthScheme", "OAuth is only supported for ExchangeOnline");
                                }
                                // The normalized scheme goes under the same key that the
                                // User/Password branch below reads to decide whether Basic
                                // credentials are required.
                                b.gg("", authSchemeCheck);
                        }
                        // IsEvdeFenApp is read from b, not from the connection, so only a value
                        // already placed in the request by earlier steps can turn on
                        // UseEvdeFenCallback.
                        j = !qd.yv(b.Fb("IsEvdeFenApp"), false);
                        if (!j)
                        {
                                b.gg("UseEvdeFenCallback", "true");
                        }
                        lfd.n(fO_Connection, b, "ZeJ7cmyqFy8LwP+qMekxP/UUIUn34dCHVClkUg7vTMrhzRpC0ZQWzrYG1woc7ls6", "Xr8LjKcLCm4aNbGF8uYkgMhoKXsypCEj/WSuDFVLZrNMrFbToh4LtVNQ+8tEF/bD", lfd.W);
                        // A context-level ImpersonationUser wins; the connection property is
                        // consulted only when the qd.Ft check on the context value is true.
                        j = qd.Ft(a.oJ("ImpersonationUser"));
                        if (!j)
                        {
                                b.gg("impersonationuser", a.oJ("ImpersonationUser"));
                        }
                        else
                        {
                                j = qd.Ft(fO_Connection.rE("ImpersonationUser"));
                                if (!j)
                                {
                                        b.gg("impersonationuser", fO_Connection.rE("ImpersonationUser"));
                                }
                        }
                        // Same precedence as ImpersonationUser, with the connection property
                        // looked up as "Impersonationtype".
                        j = qd.Ft(a.oJ("ImpersonationType"));
                        if (!j)
                        {
                                b.gg("impersonationtype", a.oJ("ImpersonationType"));
                        }
                        else
                        {
                                j = qd.Ft(fO_Connection.rE("Impersonationtype"));
                                if (!j)
                                {
                                        b.gg("impersonationtype", fO_Connection.rE("Impersonationtype"));
                                }
                        }
                        // User and Password are copied only as a pair; if the check on either is
                        // true, neither is written and a Basic scheme is refused with kU.
                        j = qd.Ft(fO_Connection.rE("User")) || qd.Ft(fO_Connection.rE("Password"));
                        if (!j)
                        {
                                b.gg("user", fO_Connection.rE("User"));
                                b.gg("password", fO_Connection.rE("Password"));
                        }
                        else
                        {
                                j = !qd.yx(b.Fb(""), "Basic");
                                if (!j)
                                {
                                        throw new kU("Missing input", "User and Password are required to authenticate for Basic authentication schema!");
                                }
                        }
                        j = qd.Ft(fO_Connection.rE("CustomHeaders"));
                        if (!j)
                        {
                                b.gg("customheaders", fO_Connection.rE("CustomHeaders"));
                        }
                }
        }
}

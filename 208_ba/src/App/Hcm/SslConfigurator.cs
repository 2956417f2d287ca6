/*
 * Routes SSL configuration calls to whichever of many component types an object turns out to be,
 * since those types expose no shared method for these calls. GetSslSetting passes one string to a
 * per-type method and returns that method's string result. ApplySslSetting passes one string, and
 * SetSslOption passes an index with three strings, to per-type methods that return nothing.
 * ConfigureServerCertificate combines them. Unless ProductMatcher.il or ProductMatcher.rh with "*"
 * stop it, it tries ApplySslSetting when ProductMatcher.p accepts the value and falls back to
 * SetSslOption with index 9. Past the early return, it then sends an "SSLServerCACerts=" string
 * through GetSslSetting, logging each failure to an optional LogSink instead of throwing.
 * GetDefaultProfile returns SslDefaults.P and ignores its argument.
 */
using System;
namespace App.Hcm {
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state here and can be made in any
    /// order; each call depends only on its arguments and on the component object it is handed.
    /// </summary>
    internal class SslConfigurator {
        // Setting a configuration item
        public static String GetSslSetting(object obj, String value) {
            // The first matching type test wins. If any of these types derived from one listed
            // earlier, the earlier branch would take it, so reordering branches can change which
            // method runs. The chain accepts the 103 types SslComponent01 through SslComponent103.
            if (obj is SslComponent01) {
                // Each type names its method differently, so supporting a new component means
                // adding a branch to every dispatcher that should accept it. The string returned
                // by the component method is handed back to the caller unchanged.
                return ((SslComponent01)obj).yW(value);
            } else if (obj is SslComponent02) {
                return ((SslComponent02)obj).R(value);
            } else if (obj is SslComponent03) {
                return ((SslComponent03)obj).R(value);
            } else if (obj is SslComponent04) {
                return ((SslComponent04)obj).R(value);
            } else if (obj is SslComponent05) {
                return ((SslComponent05)obj).C(value);
            } else if (obj is SslComponent06) {
                return ((SslComponent06)obj).y(value);
            } else if (obj is SslComponent07) {
                return ((SslComponent07)obj).G(value);
            } else if (obj is SslComponent08) {
                return ((SslComponent08)obj).H(value);
            } else if (obj is SslComponent09) {
                return ((SslComponent09)obj).I(value);
            } else if (obj is SslComponent10) {
                return ((SslComponent10)obj).R(value);
            } else if (obj is SslComponent11) {
                return ((SslComponent11)obj).p(value);
            } else if (obj is SslComponent12) {
                return ((SslComponent12)obj).b(value);
            } else if (obj is SslComponent13) {
                return ((SslComponent13)obj).R(value);
            } else if (obj is SslComponent14) {
                return ((SslComponent14)obj).H(value);
            } else if (obj is SslComponent15) {
                return ((SslComponent15)obj).t(value);
            } else if (obj is SslComponent16) {
                return ((SslComponent16)obj).U(value);
            } else if (obj is SslComponent17) {
                return ((SslComponent17)obj).QKZ(value);
            } else if (obj is SslComponent18) {
                return ((SslComponent18)obj).G(value);
            } else if (obj is SslComponent19) {
                return ((SslComponent19)obj).H(value);
            } else if (obj is SslComponent20) {
                return ((SslComponent20)obj).H(value);
            } else if (obj is SslComponent21) {
                return ((SslComponent21)obj).R(value);
            } else if (obj is SslComponent22) {
                return ((SslComponent22)obj).N(value);
            } else if (obj is SslComponent23) {
                return ((SslComponent23)obj).k(value);
            } else if (obj is SslComponent24) {
                return ((SslComponent24)obj).y(value);
            } else if (obj is SslComponent25) {
                return ((SslComponent25)obj).R(value);
            } else if (obj is SslComponent26) {
                return ((SslComponent26)obj).U(value);
            } else if (obj is SslComponent27) {
                return ((SslComponent27)obj).U(value);
            } else if (obj is SslComponent28) {
                return ((SslComponent28)obj).C(value);
            } else if (obj is SslComponent29) {
                return ((SslComponent29)obj).V(value);
            } else if (obj is SslComponent30) {
                return ((SslComponent30)obj).M(value);
            } else if (obj is SslComponent31) {
                return ((SslComponent31)obj).C(value);
            } else if (obj is SslComponent32) {
                return ((SslComponent32)obj).t(value);
            } else if (obj is SslComponent33) {
                return ((SslComponent33)obj).k(value);
            } else if (obj is SslComponent34) {
                return ((SslComponent34)obj).I(value);
            } else if (obj is SslComponent35) {
                return ((SslComponent35)obj).I(value);
            } else if (obj is SslComponent36) {
                return ((SslComponent36)obj).C(value);
            } else if (obj is SslComponent37) {
                return ((SslComponent37)obj).M(value);
            } else if (obj is SslComponent38) {
                return ((SslComponent38)obj).V(value);
            } else if (obj is SslComponent39) {
                return ((SslComponent39)obj).j(value);
            } else if (obj is SslComponent40) {
                return ((SslComponent40)obj).y(value);
            } else if (obj is SslComponent41) {
                return ((SslComponent41)obj).M(value);
            } else if (obj is SslComponent42) {
                return ((SslComponent42)obj).c(value);
            } else if (obj is SslComponent43) {
                return ((SslComponent43)obj).l(value);
            } else if (obj is SslComponent44) {
                return ((SslComponent44)obj).a(value);
            } else if (obj is SslComponent45) {
                return ((SslComponent45)obj).X(value);
            } else if (obj is SslComponent46) {
                return ((SslComponent46)obj).V(value);
            } else if (obj is SslComponent47) {
                return ((SslComponent47)obj).R(value);
            } else if (obj is SslComponent48) {
                return ((SslComponent48)obj).U(value);
            } else if (obj is SslComponent49) {
                return ((SslComponent49)obj).U(value);
            } else if (obj is SslComponent50) {
                return ((SslComponent50)obj).U(value);
            } else if (obj is SslComponent51) {
                return ((SslComponent51)obj).R(value);
            } else if (obj is SslComponent52) {
                return ((SslComponent52)obj).M(value);
            } else if (obj is SslComponent53) {
                return ((SslComponent53)obj).U(value);
            } else if (obj is SslComponent54) {
                return ((SslComponent54)obj).G(value);
            } else if (obj is SslComponent55) {
                return ((SslComponent55)obj).QKs(value);
            } else if (obj is SslComponent56) {
                return ((SslComponent56)obj).U(value);
            } else if (obj is SslComponent57) {
                return ((SslComponent57)obj).QKs(value);
            } else if (obj is SslComponent58) {
                return ((SslComponent58)obj).M(value);
            } else if (obj is SslComponent59) {
                return ((SslComponent59)obj).a(value);
            } else if (obj is SslComponent60) {
                return ((SslComponent60)obj).R(value);
            } else if (obj is SslComponent61) {
                return ((SslComponent61)obj).b(value);
            } else if (obj is SslComponent62) {
                return ((SslComponent62)obj).V(value);
            } else if (obj is SslComponent63) {
                return ((SslComponent63)obj).uO(value);
            } else if (obj is SslComponent64) {
                return ((SslComponent64)obj).R(value);
            } else if (obj is SslComponent65) {
                return ((SslComponent65)obj).j(value);
            } else if (obj is SslComponent66) {
                return ((SslComponent66)obj).p(value);
            } else if (obj is SslComponent67) {
                return ((SslComponent67)obj).j(value);
            } else if (obj is SslComponent68) {
                return ((SslComponent68)obj).M(value);
            } else if (obj is SslComponent69) {
                return ((SslComponent69)obj).p(value);
            } else if (obj is SslComponent70) {
                return ((SslComponent70)obj).s(value);
            } else if (obj is SslComponent71) {
                return ((SslComponent71)obj).R(value);
            } else if (obj is SslComponent72) {
                return ((SslComponent72)obj).C(value);
            } else if (obj is SslComponent73) {
                return ((SslComponent73)obj).R(value);
            } else if (obj is SslComponent74) {
                return ((SslComponent74)obj).I(value);
            } else if (obj is SslComponent75) {
                return ((SslComponent75)obj).O(value);
            } else if (obj is SslComponent76) {
                return ((SslComponent76)obj).f(value);
            } else if (obj is SslComponent77) {
                return ((SslComponent77)obj).k(value);
            } else if (obj is SslComponent78) {
                return ((SslComponent78)obj).p(value);
            } else if (obj is SslComponent79) {
                return ((SslComponent79)obj).M(value);
            } else if (obj is SslComponent80) {
                return ((SslComponent80)obj).I(value);
            } else if (obj is SslComponent81) {
                return ((SslComponent81)obj).N(value);
            } else if (obj is SslComponent82) {
                return ((SslComponent82)obj).R(value);
            } else if (obj is SslComponent83) {
                return ((SslComponent83)obj).R(value);
            } else if (obj is SslComponent84) {
                return ((SslComponent84)obj).H(value);
            } else if (obj is SslComponent85) {
                return ((SslComponent85)obj).U(value);
            } else if (obj is SslComponent86) {
                return ((SslComponent86)obj).QKs(value);
            } else if (obj is SslComponent87) {
                return ((SslComponent87)obj).G(value);
            } else if (obj is SslComponent88) {
                return ((SslComponent88)obj).M(value);
            } else if (obj is SslComponent89) {
                return ((SslComponent89)obj).X(value);
            } else if (obj is SslComponent90) {
                return ((SslComponent90)obj).O(value);
            } else if (obj is SslComponent91) {
                return ((SslComponent91)obj).p(value);
            } else if (obj is SslComponent92) {
                return ((SslComponent92)obj).G(value);
            } else if (obj is SslComponent93) {
                return ((SslComponent93)obj).C(value);
            } else if (obj is SslComponent94) {
                return ((SslComponent94)obj).G(value);
            } else if (obj is SslComponent95) {
                return ((SslComponent95)obj).p(value);
            } else if (obj is SslComponent96) {
                return ((SslComponent96)obj).O(value);
            } else if (obj is SslComponent97) {
                return ((SslComponent97)obj).cW(value);
            } else if (obj is SslComponent98) {
                return ((SslComponent98)obj).k(value);
            } else if (obj is SslComponent99) {
                return ((SslComponent99)obj).j(value);
            } else if (obj is SslComponent100) {
                return ((SslComponent100)obj).X(value);
            } else if (obj is SslComponent101) {
                return ((SslComponent101)obj).p(value);
            } else if (obj is SslComponent102) {
                return ((SslComponent102)obj).U(value);
            } else if (obj is SslComponent103) {
                return ((SslComponent103)obj).p(value);
            } else {
                // Reached for any object outside the chain. A null obj fails every type test and
                // lands here too. Concatenating null gives an empty string, so the message reads
                // "Object  is not a configurable component" with two spaces. The base Exception
                // type is thrown, so callers must catch Exception itself, as
                // ConfigureServerCertificate does.
                throw new Exception("Object " + obj + " is not a configurable component");
            }
        }

        // Applying an SSL certificate
        public static void ApplySslSetting(object obj, String value) {
            // Accepts only 36 types: 01 to 08, 10 to 15, 17, 18, 21, 25, 35, 36, 49, 51, 54, 60,
            // 62 to 64, 70, 71, 73, 75, 77, 82, 83, 92 and 100. Any other component, such as
            // SslComponent09 or SslComponent16, falls through to the throw even though
            // GetSslSetting accepts it. The value is forwarded unchanged and nothing is returned.
            if (obj is SslComponent01) {
                ((SslComponent01)obj).yd(value);
            } else if (obj is SslComponent02) {
                ((SslComponent02)obj).U(value);
            } else if (obj is SslComponent03) {
                ((SslComponent03)obj).U(value);
            } else if (obj is SslComponent04) {
                ((SslComponent04)obj).U(value);
            } else if (obj is SslComponent05) {
                ((SslComponent05)obj).H(value);
            } else if (obj is SslComponent06) {
                ((SslComponent06)obj).V(value);
            } else if (obj is SslComponent07) {
                ((SslComponent07)obj).k(value);
            } else if (obj is SslComponent08) {
                ((SslComponent08)obj).C(value);
            } else if (obj is SslComponent10) {
                ((SslComponent10)obj).U(value);
            } else if (obj is SslComponent11) {
                ((SslComponent11)obj).O(value);
            } else if (obj is SslComponent12) {
                ((SslComponent12)obj).k(value);
            } else if (obj is SslComponent13) {
                ((SslComponent13)obj).U(value);
            } else if (obj is SslComponent14) {
                ((SslComponent14)obj).C(value);
            } else if (obj is SslComponent15) {
                ((SslComponent15)obj).p(value);
            } else if (obj is SslComponent17) {
                ((SslComponent17)obj).QKs(value);
            } else if (obj is SslComponent18) {
                ((SslComponent18)obj).H(value);
            } else if (obj is SslComponent21) {
                ((SslComponent21)obj).M(value);
            } else if (obj is SslComponent25) {
                ((SslComponent25)obj).U(value);
            } else if (obj is SslComponent35) {
                ((SslComponent35)obj).X(value);
            } else if (obj is SslComponent36) {
                ((SslComponent36)obj).y(value);
            } else if (obj is SslComponent49) {
                ((SslComponent49)obj).M(value);
            } else if (obj is SslComponent51) {
                ((SslComponent51)obj).U(value);
            } else if (obj is SslComponent54) {
                ((SslComponent54)obj).j(value);
            } else if (obj is SslComponent60) {
                ((SslComponent60)obj).M(value);
            } else if (obj is SslComponent62) {
                ((SslComponent62)obj).U(value);
            } else if (obj is SslComponent63) {
                ((SslComponent63)obj).ua(value);
            } else if (obj is SslComponent64) {
                ((SslComponent64)obj).U(value);
            } else if (obj is SslComponent70) {
                ((SslComponent70)obj).H(value);
            } else if (obj is SslComponent71) {
                ((SslComponent71)obj).U(value);
            } else if (obj is SslComponent73) {
                ((SslComponent73)obj).U(value);
            } else if (obj is SslComponent75) {
                ((SslComponent75)obj).f(value);
            } else if (obj is SslComponent77) {
                ((SslComponent77)obj).L(value);
            } else if (obj is SslComponent82) {
                ((SslComponent82)obj).M(value);
            } else if (obj is SslComponent83) {
                ((SslComponent83)obj).U(value);
            } else if (obj is SslComponent92) {
                ((SslComponent92)obj).q(value);
            } else if (obj is SslComponent100) {
                ((SslComponent100)obj).a(value);
            } else {
                // The message wording differs from GetSslSetting's, so a logged message shows
                // whether this dispatcher or GetSslSetting rejected the object. A null obj also
                // ends here.
                throw new Exception("Object " + obj + " is not an SSL-enabled component");
            }
        }

        // Setting additional SSL properties
        public static void SetSslOption(object obj, int idx, String value1, String value2, String value3) {
            // Checks the same 36 types, in the same order, as ApplySslSetting, so an object
            // accepted by one is accepted by the other. The index and all three strings are
            // forwarded unchanged. ConfigureServerCertificate is the caller shown here, and it
            // always passes 9, an encoded certificate, "" and "*".
            if (obj is SslComponent01) {
                ((SslComponent01)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent02) {
                ((SslComponent02)obj).P(idx, value1, value2, value3);
            } else if (obj is SslComponent03) {
                ((SslComponent03)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent04) {
                ((SslComponent04)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent05) {
                ((SslComponent05)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent06) {
                ((SslComponent06)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent07) {
                ((SslComponent07)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent08) {
                ((SslComponent08)obj).p(idx, value1, value2, value3);
            } else if (obj is SslComponent10) {
                ((SslComponent10)obj).q(idx, value1, value2, value3);
            } else if (obj is SslComponent11) {
                ((SslComponent11)obj).j(idx, value1, value2, value3);
            } else if (obj is SslComponent12) {
                ((SslComponent12)obj).H(idx, value1, value2, value3);
            } else if (obj is SslComponent13) {
                ((SslComponent13)obj).b(idx, value1, value2, value3);
            } else if (obj is SslComponent14) {
                ((SslComponent14)obj).y(idx, value1, value2, value3);
            } else if (obj is SslComponent15) {
                ((SslComponent15)obj).y(idx, value1, value2, value3);
            } else if (obj is SslComponent17) {
                ((SslComponent17)obj).a(idx, value1, value2, value3);
            } else if (obj is SslComponent18) {
                ((SslComponent18)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent21) {
                ((SslComponent21)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent25) {
                ((SslComponent25)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent35) {
                ((SslComponent35)obj).f(idx, value1, value2, value3);
            } else if (obj is SslComponent36) {
                ((SslComponent36)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent49) {
                ((SslComponent49)obj).M(idx, value1, value2, value3);
            } else if (obj is SslComponent51) {
                ((SslComponent51)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent54) {
                ((SslComponent54)obj).p(idx, value1, value2, value3);
            } else if (obj is SslComponent60) {
                ((SslComponent60)obj).V(idx, value1, value2, value3);
            } else if (obj is SslComponent62) {
                ((SslComponent62)obj).X(idx, value1, value2, value3);
            } else if (obj is SslComponent63) {
                ((SslComponent63)obj).M(idx, value1, value2, value3);
            } else if (obj is SslComponent64) {
                ((SslComponent64)obj).f(idx, value1, value2, value3);
            } else if (obj is SslComponent70) {
                ((SslComponent70)obj).s(idx, value1, value2, value3);
            } else if (obj is SslComponent71) {
                ((SslComponent71)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent73) {
                ((SslComponent73)obj).b(idx, value1, value2, value3);
            } else if (obj is SslComponent75) {
                ((SslComponent75)obj).a(idx, value1, value2, value3);
            } else if (obj is SslComponent77) {
                ((SslComponent77)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent82) {
                ((SslComponent82)obj).U(idx, value1, value2, value3);
            } else if (obj is SslComponent83) {
                ((SslComponent83)obj).q(idx, value1, value2, value3);
            } else if (obj is SslComponent92) {
                ((SslComponent92)obj).G(idx, value1, value2, value3);
            } else if (obj is SslComponent100) {
                ((SslComponent100)obj).n(idx, value1, value2, value3);
            } else {
                // Same message as ApplySslSetting's throw, so a log line alone cannot tell which
                // of these two dispatchers rejected the object.
                throw new Exception("Object " + obj + " is not an SSL-enabled component");
            }
        }

        // Set server certificate
        public static void ConfigureServerCertificate(object obj, String cert, LogSink log) {
            // Server certificate may be null
            if (ProductMatcher.il(cert)) {
                // Returning here skips the CA-certificate step as well, so nothing is applied and
                // nothing is logged for such a value.
                return;
            }

            // Computed once. When true, both certificate attempts below are skipped, but the
            // CA-certificate step after the block still runs with the same value.
            bool wildcard = ProductMatcher.rh("*", cert);
            // Lets the encoded attempt run only when the file attempt was not made or threw.
            bool success = false;

            if (!wildcard) {
                // Only a value that ProductMatcher.p accepts is passed as-is to ApplySslSetting.
                // Any other value goes straight to the encoded attempt.
                if (ProductMatcher.p(cert)) {
                    // Server Cert is a file path
                    try {
                        // For any of the 67 types that GetSslSetting accepts but ApplySslSetting
                        // does not, this throws and the error is logged. The encoded attempt below
                        // then throws for the same type as well, because SetSslOption checks the
                        // same 36 types.
                        ApplySslSetting(obj, cert);
                        // Set only after ApplySslSetting returns without throwing, so an exception
                        // leaves success false and triggers the encoded attempt.
                        success = true;
                    } catch (Exception ex) {
                        if (log != null) {
                            // The sink is optional. With a null log the exception is swallowed
                            // silently and the method carries on. The exception is rendered by
                            // ProductMatcher.jr into the {0} slot.
                            log.d(4, LogLevel.c, "SSLServerCert File: {0}", ProductMatcher.jr(ex));
                        }
                    }
                }

                // True either because ProductMatcher.p rejected the value or because
                // ApplySslSetting threw. If both attempts fail, the method still continues to the
                // CA step rather than throwing.
                if (!success) {
                    // Server Cert is an encoded string
                    try {
                        // The certificate is first transformed by ProductMatcher.Bd with false and
                        // passed as the first string. The CA step below applies the same
                        // transformation, so both steps hand the component identically converted
                        // text.
                        SetSslOption(obj, 9, ProductMatcher.Bd(cert, false), "", "*");
                        // Like the file attempt, this is marked only after SetSslOption returns
                        // normally. Nothing in this method reads success after this point.
                        success = true;
                    } catch (Exception ex) {
                        if (log != null) {
                            // The labels "File", "Encoded" and "SSLServerCACert" make it possible
                            // to tell from the log which of the three steps failed.
                            log.d(4, LogLevel.c, "SSLServerCert Encoded: {0}", ProductMatcher.jr(ex));
                        }
                    }
                }
            }

            // Set server CA certificate to handle implicit SSL
            // This string is ignored if explicit SSL or no SSL are in use
            try {
                // Sits outside the non-wildcard block, so it runs for wildcard values and after a
                // successful or failed certificate attempt alike. For cert "abc", it sends
                // "SSLServerCACerts=" followed by ProductMatcher.Bd("abc", false). The string
                // returned by GetSslSetting is discarded. Because GetSslSetting accepts all 103
                // types, this can succeed for components the two earlier steps reject.
                GetSslSetting(obj, "SSLServerCACerts=" + ProductMatcher.Bd(cert, false));
            } catch (Exception ex) {
                if (log != null) {
                    // Logged through the same optional sink as the earlier failures. A failure
                    // here ends the method normally, so callers get no sign that any step failed
                    // other than the log.
                    log.d(4, LogLevel.c, "SSLServerCACert: {0}", ProductMatcher.jr(ex));
                }
            }
        }

        // Default SSL profile
        public static SslProfile GetDefaultProfile(SslOptions c) {
            // The parameter c is never read, so every call, including one with null, gets
            // SslDefaults.P back.
            SslProfile ret = SslDefaults.P;

            return ret;
        }
    }
}

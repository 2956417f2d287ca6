using C0H0Q02.Common;

namespace ruo240C {
    /// <summary>
    /// Converts java.sql.Types into SQL Server data types.
    /// </summary>
    internal class Kqd {
        public static bool S = false;
        public static bool N = true;
        public static int o = 2147483646;
        public static bool c = false;
        /// <summary>
        /// Highest declPrecision that case 16 keeps as an explicit length: 4000 yields RHU.x(4000,
        /// null), while 4001 goes on to the N and o checks.
        /// </summary>
        public static int P = 4000;
        /// <summary>
        /// Length cap for case 1: 8000 yields RHU.I(8000), and 8001 yields the unsized RHU.I().
        /// </summary>
        public static int dml = 8000;
        public static bool d = false;
        public static bool B = true;

        public static RHU I (int jdbcType, long precision, int declPrecision, byte scale, byte scriptScale, bool sendStringParametersAsUnicode) {
            return r(jdbcType, precision, declPrecision, scale, scriptScale, sendStringParametersAsUnicode, null, false);
        }

        public static RHU r (int jdbcType, long precision, int declPrecision, byte scale, byte scriptScale, bool sendStringParametersAsUnicode, string baseTypeName, bool tdsMainConnections) {
            switch(jdbcType) {
                case 16: {
                    if (declPrecision <= P) {
                        return RHU.x((short)declPrecision, (KzR)null);
                    } else {
                        // N is true by default, so any precision above P returns RHU.p unless N is
                        // cleared, the precision stays below o and tdsMainConnections is false.
                        if (!N && declPrecision < o && !tdsMainConnections) {
                            return RHU.x((KzR)null);
                        } else {
                            return RHU.p((KzR)null);
                        }
                    }
                }
                case 1: {
                    // With c false by default, only the precision cap decides; once c is set, the
                    // sized form remains only when tdsMainConnections is true.
                    if (declPrecision <= dml && (tdsMainConnections || !c)) {
                        return RHU.I((short)declPrecision);
                    } else {
                        return RHU.I();
                    }
                }
                // This case and the six after it share one rule: sendStringParametersAsUnicode
                // picks a sized RHU factory, and otherwise a fixed static RHU is returned.
                case 11: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.S((short)4);
                    } else {
                        return RHU.f;
                    }
                }
                case 10: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.S((short)2);
                    } else {
                        return RHU.M;
                    }
                }
                case 14: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.S((short)1);
                    } else {
                        return RHU.D;
                    }
                }
                case 12: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.S((short)8);
                    } else {
                        return RHU.dmx;
                    }
                }
                case 3: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.G(false);
                    } else {
                        return RHU.C;
                    }
                }
                case 15: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.b(24);
                    } else {
                        return RHU.T;
                    }
                }
                case 8: {
                    if (sendStringParametersAsUnicode) {
                        return RHU.b(38);
                    } else {
                        return RHU.K;
                    }
                }
                case 7: {
                    // Only this case passes both scale and scriptScale on.
                    return RHU.p (scale, scriptScale);
                }
                // On main connections the result depends on whether UK.Xd matches baseTypeName
                // against SMALLDATETIME; otherwise precision above KqF.dlx gives RHU.k(7), and
                // anything else gives RHU.x(27, null).
                case 6: {
                    if (tdsMainConnections) {
                        if (UK.Xd(baseTypeName, "SMALLDATETIME")) {
                            return RHU.r(7);
                        } else {
                            return RHU.k(7);
                        } 
                    } else {
                        if (precision > KqF.dlx) {
                            return RHU.k(7);
                        } else {
                            return RHU.x((short)27, (KzR)null);
                        }
                    }
                }
                case 5: {
                    if (tdsMainConnections) {
                        return RHU.J;
                    } else {
                        // Exact equality with KqF.dlx is checked before B; with B true by default,
                        // every other precision yields RHU.k(7).
                        if (precision == KqF.dlx) {
                            return RHU.x((short)10, (KzR)null);
                        } else if (B) {
                            return RHU.k(7);
                        } else {
                            return RHU.J;
                        }
                    }
                }
                case 17: {
                    if (tdsMainConnections) {
                        return RHU.A(8);
                    } else {
                        // d is false by default, so precision compared with KqF.dlz decides
                        // between RHU.E(7) and RHU.A(8).
                        if (d) {
                            return RHU.x((short)40, (KzR)null);
                        } else if (precision >= KqF.dlz) {
                            return RHU.E(7);
                        } else {
                            return RHU.A(8);
                        }
                    }
                }
                case 13: {
                    return RHU.p();
                }
                default: {
                    // Integer division rounds down, so a declPrecision of 9 gives 4 and 8000 gives
                    // 4000.
                    return RHU.x((short)(declPrecision / 2), (KzR)null);
                }
            }
        }
    }
}

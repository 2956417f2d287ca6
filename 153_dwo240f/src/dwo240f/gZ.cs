/*
 * Resets a settings object derived from gh to fixed defaults by overriding u, which writes a
 * constant into each inherited member it names. Most text members become empty strings, flags
 * become true or false, and a few get named modes, sizes, counts or paths. No value is read from
 * existing state, so the outcome does not depend on what the object held before.
 */
namespace dwo240f
{
    internal sealed partial class gZ : gh
    {
        /// <summary>
        /// Only members named here are reset; any other inherited member keeps its current value.
        /// </summary>
        public override void u()
        {
            // Text members start as empty strings rather than being left null.
            U = "";
            ra = "";
            i = "";
            v = "";
            j = "";
            H = "";
            rb = false;
            X = "";
            d = "";

            R = "default";

            a = "";
            S = "";

            t = "NORTHERNVIRGINIA";

            P = "";
            y = "";
            w = "";
            K = "";
            Q = "";

            l = "GLOBAL";

            f = "";
            G = "";
            o = "";
            c = false;
            re = 0;
            N = "";
            M = "";
            rj = "";
            // The %APPDATA% token is stored as literal text, and nothing in this method expands
            // it.
            this.E = "%APPDATA%\\EvdeFen\\REST Data Provider";
            rn = false;
            Z = "";
            rt = 600;
            BU = "";

            this.BB = "UTF-8";

            Bi = "";
            // Bv and id sit under the same directory as E, but each holds the full string
            // separately, so changing E's default does not move them.
            Bv = "%APPDATA%\\EvdeFen\\REST Data Provider\\CredentialsFile.txt";
            Bj = "";
            BH = "";
            this.BX = "";

            Bd = "Document";

            BR = "";
            Ba = "";
            // BS and iS hold "-1" as text, while xb and e below hold -1 as integers.
            BS = "-1";
            rx = false;
            Bt = "";
            this.BP = "";
            rz = 0;
            By = "";

            Bw = "NONE";

            BK = "";
            BQ = "";
            th = true;

            Bl = "CsvDelimited";

            this.Bf = "";

            BG = "JSON";

            Bo = "Never";

            this.BN = "User";

            F = true;
            x = false;
            ti = false;
            this.BM = "";
            tj = false;

            Bc = "GETANDREFRESH";

            this.BE = "JSON";

            this.BZ = "";
            iU = "";
            iB = "";
            ii = "";
            iv = "";
            ij = "";
            iH = "";
            iX = "";
            Y = 255;
            // id repeats the base folder of E with a subfolder added.
            id = "%APPDATA%\\EvdeFen\\REST Data Provider\\Schema";
            iR = "";
            ia = "";
            n = false;
            ve = false;
            iS = "-1";
            ws = true;
            xa = 16000;
            xb = -1;
            // The size keeps its unit in the string, so it is stored as text rather than a number.
            it = "100MB";
            e = -1;
            iP = "";
            iy = "";
            iw = "";
            iK = "";
            iQ = "";
            il = "";
            @if = "";
            iG = "";
            io = "";
            iN = "";
            iM = "CODE";
            xd = true;
            ic = "";
            iE = "";
            iZ = "";
            vU = "*";
            vB = "USER";
            vi = "RS256";
            vv = "";
            vj = "";
            vH = "";
            vX = "";
            vd = "";
            vR = "enterprise";
            xe = 3600;
            va = "";
            vS = "Post";
            vt = "";
            vP = "";
            vy = "";
            // The %DSN% token is kept literally inside this value.
            vw = "registry://%DSN%";
            vK = "";
            vQ = "";
            vl = "2.0";
            xn = false;
            vf = "";
            vG = "";
            xo = 1000;
            vo = "";
            vN = "";
            vM = "";
            vc = "BASIC";
            xv = true;
            vE = "";
            vZ = "";
            xz = 80;
            jU = "";
            // Uppercase mode strings such as AUTO and OFF are written exactly as they appear, so
            // case is part of the default.
            jB = "AUTO";
            ji = "";
            jv = "";
            jj = "none";
            ya = false;
            jH = "";
            jX = "100";
            jd = "";
            jR = "";
            ja = "";
            jS = "OFF";
            jt = "SharePointOnline";
            jP = "";
            jy = "";
            ye = false;
            jw = "";
            jK = "Password";
            jQ = "";
            jl = "";
            jf = "*";
            jG = "PEMKEY_FILE";
            jo = "";
            jN = "";
            jM = "";
            jc = "";
            jE = "*";
            jZ = "USER";
            HU = "AUTOMATIC";
            HB = "";
            Hi = "";
            Hv = "";
            Hj = "";
            HH = "";
            HX = "";
            Hd = "enterprise";
            HR = "";
            // Ha holds 3600 as text, while xe above holds the same digits as an integer.
            Ha = "3600";
            A = 60;
            HS = "RowScan";
            L = false;
            Ht = "";
            // HP defaults to a single comma character.
            HP = ",";
            k = false;
            Hy = "";
            Hw = "";
            yk = true;
            HK = "1";
            HQ = "";
            Hl = "XML";
            // Hf is the last member reset, also to an empty string.
            Hf = "";
        }
    }
}

/*
 * Checks credentials by binding with the given password, using ECO's bind and result handling.
 * With only AuthUID, j() first binds with an empty DN and password and searches UserBaseDN for
 * uid=<escaped value>. The entry handler stores the found DN in v, so the next a() binds as that
 * DN. After the bind, the DN, result code, result text and an upper-case success flag are pushed,
 * and the connection is unbound before the message is reported.
 */
using garroDex;
using cdo23C;
using cdo23K;
using System;
using System.Text;

namespace garroDex {
    internal class ECf : ECO, fj {
        public string sG() {
            string str = "";
            return str;
        }

        /// <summary>
        /// Checks credentials by binding. An AuthUID is first resolved to a DN under UserBaseDN by
        /// an anonymous search; a password and exactly one of AuthUID or AuthDN must be given.
        /// </summary>
        public void EF(DuC input) {
            ((nR)this).o = input;
            this.M = new vgO((ECS)this);
            this.J = "authenticate";
            string authDn = lA.Sh(input.ki("authdn"), "");
            string authUid = lA.Sh(input.ki("authuid"), "");
            if (lA.jw(input.ki("password")))
                throw EYg.L("Authenticate Exception", "You must provide Password.", new object[0]);
            // These checks require exactly one of AuthUID and AuthDN, plus UserBaseDN when AuthUID
            // is used. The lookup runs only for AuthUID.
            if (!lA.jw(authUid) || !lA.jw(authDn) || !lA.jw(input.ki("password"))) {
                if (lA.jw(authUid) && lA.jw(authDn))
                    throw EYg.L("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
                if (!lA.jw(authUid) && !lA.jw(authDn))
                    throw EYg.L("Authenticate Exception", "Either AuthUID or AuthDN must be specified.", new object[0]);
                if (!lA.jw(authUid) && lA.jw(input.ki("userbasedn")))
                    throw EYg.L("Authenticate Exception", "You must provide UserBaseDN when providing AuthUID.", new object[0]);
                if (!lA.jw(authUid) && lA.jw(authDn))
                    this.j(input, authUid);
            }
            // a() runs again after any lookup so the bind picks up v when it was found.
            this.a(this.J);
            this.T();
            input.Dx("dn", (object)this.M.Q());
            input.Dx("resultcode", (object)("" + (object)this.M.j()));
            input.Dx("result", (object)this.M.f());
            // Upper-casing the bool text gives "TRUE" or "FALSE".
            input.Dx("success", ("" + (object)this.w).ToUpper() ?? "");
            this.B();
            DuC duC = input;
            string[] strArray = new string[5];
            strArray[0] = "The authentication for ";
            strArray[1] = authDn;
            strArray[2] = " was ";
            strArray[3] = this.w ? "successful" : "unsuccessful";
            strArray[4] = ".";
            string message = string.Concat(strArray);
            gYD<DCz<string, object>> gyd = (gYD<DCz<string, object>>)null;
            duC.DA(message, gyd);
        }

        /// <summary>
        /// a() runs before v is known, and the DN and password are then blanked, so T() binds with
        /// empty values. HandleSearchResult fills v from the search, and when no entry arrives,
        /// "Could not find user" is thrown.
        /// </summary>
        public void j(DuC input, string uid) {
            this.a(this.J);
            this.M.I("");
            this.M.K("");
            this.T();
            this.M.I(input.ki("userbasedn"));
            this.M.p(2);
            this.M.qf("uid=" + EscapeFilterValue(uid));
            if (lA.jw(this.v))
                throw EYg.L("Authenticate Exception", "Could not find user {0}.", new object[1]
                {
          (object) uid
                });
            this.M.Dh();
        }

        /// <summary>
        /// Replaces backslash, '*', '(', ')' and NUL with a backslash and two hex digits so the uid
        /// cannot change the filter's structure; null comes back as null. Each character is handled
        /// once, so output is never escaped twice. Example: "a*(b)" becomes "a\2a\28b\29".
        /// </summary>
        private static string EscapeFilterValue(string value) {
            if (value == null)
                return value;
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value) {
                switch (c) {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }
    }
}

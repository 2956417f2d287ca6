using System;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Runtime;
using System.Security;
using System.Security.Permissions;
using System.Web.UI;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace owo240q
{
    sealed partial class eT : eD
    {
        /// <summary>
        /// Returns true when name matched one of the keys and the value was stored, and false when
        /// no key matched. Each call sets at most one field. Calling again with the same name
        /// overwrites that field, so the last value wins. The keys are tested in alphabetical
        /// order, one comparison at a time, so a name such as "warehouse" at the end of the chain
        /// is compared against every earlier key before it matches.
        /// </summary>
        public override bool I(String name, object value)
        {
            // Set in every branch and returned once at the end, so each path leaves through the
            // same return statement.
            bool result;
            // Only a zero result from wu.Compare counts as a match. Every literal key here is
            // lowercase and has no spaces or separators, so whether a differently written name
            // such as "Account" matches depends entirely on wu.Compare.
            if (wu.Compare(name, "account") == 0)
            {
                // Convert.ToString turns a null value into an empty string rather than null, so a
                // string field set through this method is not left null by a null argument.
                w = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "allowpreparedstatement") == 0)
            {
                // Convert.ToBoolean accepts a bool, a number (any non-zero value is true) or the
                // text "true"/"false" in any letter case. The text "yes" or "1" throws
                // FormatException, and then the field is not assigned and true is never returned.
                v = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "allowuservariables") == 0)
            {
                n = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "applicationname") == 0)
            {
                y = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "asyncquerytimeout") == 0)
            {
                // Convert.ToInt32 parses text such as "30" to 30, rounds a double to the nearest
                // integer with ties going to the even one (2.5 gives 2, 3.5 gives 4), and throws
                // OverflowException for values beyond the Int32 range, for example 3000000000. A
                // null value gives 0.
                a = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "authscheme") == 0)
            {
                C = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "autocache") == 0)
            {
                R = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "azureresource") == 0)
            {
                t = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "azuretenant") == 0)
            {
                o = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "batchmode") == 0)
            {
                // Unlike batchsize just below, this setting is kept as text, so any string is
                // accepted here and no check of its content happens in this method.
                qt = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "batchsize") == 0)
            {
                // Example: I("batchsize", "500") stores 500 and returns true. I("batchsize", "five
                // hundred") throws FormatException before the assignment, so the previous value
                // stays.
                J = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "bindingtype") == 0)
            {
                Q = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "browsableschemas") == 0)
            {
                p = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "cacheconnection") == 0)
            {
                U = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "cachedriver") == 0)
            {
                qu = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "cachelocation") == 0)
            {
                qv = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "cachemetadata") == 0)
            {
                D = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "cacheprovider") == 0)
            {
                B = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "cachetolerance") == 0)
            {
                // An integer setting. Zero or negative numbers pass through unchanged, because
                // this method applies no range check to any integer it converts.
                T = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "callbackurl") == 0)
            {
                qw = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "credentialslocation") == 0)
            {
                x = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "customstage") == 0)
            {
                i = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "database") == 0)
            {
                s = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "defaultdomain") == 0)
            {
                qx = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "enableforeignkeydetection") == 0)
            {
                X = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "externalstageawsaccesskey") == 0)
            {
                // The key text is stored exactly as converted, and its format is not examined
                // here.
                qy = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "externalstageawssecretkey") == 0)
            {
                // Stored as the plain converted string. This method does not mask or transform it.
                qz = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "externalstageazuresastoken") == 0)
            {
                M = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "externaltoken") == 0)
            {
                ri = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "firewallpassword") == 0)
            {
                h = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "firewallport") == 0)
            {
                // A port given as "8080" becomes 8080. Values outside 0–65535 still convert, as
                // long as they fit in an Int32, and are stored as they are.
                rm = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "firewallserver") == 0)
            {
                E = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "firewalltype") == 0)
            {
                N = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "firewalluser") == 0)
            {
                ro = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "ignorecase") == 0)
            {
                // Like every boolean branch, a null value yields false through Convert.ToBoolean
                // and the method still returns true, so passing null turns this option off instead
                // of being rejected.
                rz = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "includedualtable") == 0)
            {
                ud = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "includetabletypes") == 0)
            {
                O = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "initiateoauth") == 0)
            {
                z = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "limitkeysize") == 0)
            {
                H = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "location") == 0)
            {
                yw = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "logfile") == 0)
            {
                yy = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "logmodules") == 0)
            {
                yC = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "mapbiginttovarchar") == 0)
            {
                e = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "maptoint") == 0)
            {
                S = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "maptolongvarchar") == 0)
            {
                // This key sits among boolean mapping options but is converted to a string, so a
                // bool argument is stored as its text "True" or "False".
                yt = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "maptowvarchar") == 0)
            {
                c = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "maximumcolumnsize") == 0)
            {
                // Example: 4000.0 as a double converts to 4000. A value such as "4000.5" given as
                // text is not parsed by Convert.ToInt32 and throws FormatException.
                G = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "maxlogfilecount") == 0)
            {
                ug = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "maxlogfilesize") == 0)
            {
                // A size setting kept as text, unlike maxlogfilecount above, which is converted to
                // an integer. A value such as "10MB" is therefore accepted here unchanged.
                yo = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "maxrows") == 0)
            {
                ul = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "maxthreads") == 0)
            {
                // Also kept as text, so a numeric argument such as 20 is stored as the string
                // "20".
                yg = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "mergedelete") == 0)
            {
                ur = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "mergeinsert") == 0)
            {
                j = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "mergeupdate") == 0)
            {
                P = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "mfapasscode") == 0)
            {
                yQ = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthaccesstoken") == 0)
            {
                yp = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthaccesstokenurl") == 0)
            {
                yU = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthauthenticator") == 0)
            {
                yJ = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthauthorizationurl") == 0)
            {
                yR = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthclientid") == 0)
            {
                yB = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthclientsecret") == 0)
            {
                yk = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthexpiresin") == 0)
            {
                // Stored as text, so nothing here checks that it holds a number.
                yx = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthrefreshtoken") == 0)
            {
                yi = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthsettingslocation") == 0)
            {
                ys = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthtokentimestamp") == 0)
            {
                // Kept as text like the other OAuth values. No date or time parsing happens in
                // this method.
                yv = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "oauthverifier") == 0)
            {
                yl = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "offline") == 0)
            {
                // Example: I("offline", "TRUE") stores true because Convert.ToBoolean ignores
                // letter case, while I("offline", 1) also stores true because any non-zero number
                // converts to true.
                uw = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "other") == 0)
            {
                yd = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "pagesize") == 0)
            {
                // Example: I("pagesize", 250L) converts the long to 250. I("pagesize",
                // long.MaxValue) throws OverflowException and leaves the field unchanged.
                vn = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "password") == 0)
            {
                // Stored through the same string path as every other text key, with null becoming
                // an empty string.
                yM = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "pkceverifier") == 0)
            {
                yA = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "privatekey") == 0)
            {
                yh = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "privatekeypassword") == 0)
            {
                yE = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "privatekeysubject") == 0)
            {
                yN = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "privatekeytype") == 0)
            {
                yf = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proofkey") == 0)
            {
                yz = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyauthscheme") == 0)
            {
                Cw = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyautodetect") == 0)
            {
                wb = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyexceptions") == 0)
            {
                Cy = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proxypassword") == 0)
            {
                CC = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyport") == 0)
            {
                // Converted like firewallport: numeric text becomes an Int32, and no port range is
                // enforced at this point.
                wd = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyserver") == 0)
            {
                Ct = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyssltype") == 0)
            {
                Co = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "proxyuser") == 0)
            {
                Cg = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "querypassthrough") == 0)
            {
                wg = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "readonly") == 0)
            {
                b = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "replaceinvalidutf8chars") == 0)
            {
                wj = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "retryons3timeout") == 0)
            {
                wn = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "rolename") == 0)
            {
                CQ = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "rtk") == 0)
            {
                // Treated as plain text like the neighbouring keys. Its content is not interpreted
                // here.
                Cp = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "s3domain") == 0)
            {
                CU = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "schema") == 0)
            {
                CJ = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "scope") == 0)
            {
                CR = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "sessionidletimeout") == 0)
            {
                // An integer timeout. "0" converts to 0 and "-5" to -5, and neither is rejected by
                // this method.
                wo = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "sessionparameters") == 0)
            {
                CB = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "sslservercert") == 0)
            {
                Ck = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "ssoproperties") == 0)
            {
                Cx = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "state") == 0)
            {
                Ci = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "tables") == 0)
            {
                Cs = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "timeout") == 0)
            {
                // Separate from sessionidletimeout and asyncquerytimeout, so each of the three
                // timeouts is set only through its own key.
                wr = Convert.ToInt32(value);
                result = true;
            }
            else if (wu.Compare(name, "uppercaseidentifiers") == 0)
            {
                ws = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "url") == 0)
            {
                Cv = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "user") == 0)
            {
                Cl = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "usevirtualhosting") == 0)
            {
                // The last boolean key in the chain. It follows the same conversion rules as the
                // others, so null means false.
                K = Convert.ToBoolean(value);
                result = true;
            }
            else if (wu.Compare(name, "verbosity") == 0)
            {
                Cd = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "views") == 0)
            {
                CM = Convert.ToString(value);
                result = true;
            }
            else if (wu.Compare(name, "warehouse") == 0)
            {
                // The final key checked. Any name that fails this comparison falls through to the
                // else branch.
                CA = Convert.ToString(value);
                result = true;
            }
            else
            {
                // Reached only after every key comparison has failed. No field is touched, so the
                // caller can treat false as an unrecognized name and decide what to do with it.
                result = false;
            }
            // The single exit point. An exception thrown by a Convert call skips this return, so
            // the caller sees either true, false or an exception, never a partly stored value.
            return result;
        }
    }
}

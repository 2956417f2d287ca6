/*
 * Looks up a connection property by its lowercase name and hands back the value currently held in
 * one of Jq's fields. G, an override from Ji, walks a chain of 108 name tests in alphabetical
 * order. At the first name for which aao.Compare returns 0, it copies that branch's field into the
 * out parameter and returns true. A name that matches no branch falls through to return false with
 * value left null. The fields are only read here, so whatever code sets them decides what G
 * reports, and G reports it as of the moment of the call.
 */
using frp240j;

namespace frp240r {
    internal sealed partial class Jq : Ji {
        /// <summary>
        /// Returns true for a known name and false otherwise; the result is typed as object, so a
        /// caller must cast it to the field's own type before use. True means only that the name is
        /// known: if the matched field holds null, value is null and G still returns true, so a
        /// caller should test the return value, not value, to tell a known name from an unknown
        /// one.
        /// </summary>
        public override bool G(string propertyName, out object value) {
            // The out parameter must be assigned on every path. Setting it first means each branch
            // only overwrites it, and the fall-through path at the end returns false with value
            // null without a separate assignment.
            value = null;
            // Only a result of exactly 0 counts as a match; any other result moves on to the next
            // test. Nothing here lowercases or trims propertyName, so whether a mixed-case name
            // such as AllowPreparedStatement matches rests on aao.Compare alone. No key is
            // repeated, so an exact name reaches only its own branch, and the order of branches
            // changes only how many tests run before it.
            if (aao.Compare(propertyName, "allowpreparedstatement") == 0) {
                value = v;
                return true;
            } else if (aao.Compare(propertyName, "authscheme") == 0) {
                value = t;
                return true;
            } else if (aao.Compare(propertyName, "autocache") == 0) {
                value = xp;
                return true;
            } else if (aao.Compare(propertyName, "autocreate") == 0) {
                value = f;
                return true;
            } else if (aao.Compare(propertyName, "awsaccesskey") == 0) {
                value = q;
                return true;
            } else if (aao.Compare(propertyName, "awsprincipalarn") == 0) {
                value = x;
                return true;
            } else if (aao.Compare(propertyName, "awsregion") == 0) {
                value = e;
                return true;
            } else if (aao.Compare(propertyName, "awsrolearn") == 0) {
                value = g;
                return true;
            } else if (aao.Compare(propertyName, "awssecretkey") == 0) {
                value = o;
                return true;
            } else if (aao.Compare(propertyName, "awssessiontoken") == 0) {
                value = I;
                return true;
            } else if (aao.Compare(propertyName, "azuretenant") == 0) {
                value = xr;
                return true;
            } else if (aao.Compare(propertyName, "batchsize") == 0) {
                value = s;
                return true;
            } else if (aao.Compare(propertyName, "browsableschemas") == 0) {
                value = S;
                return true;
            } else if (aao.Compare(propertyName, "cacheconnection") == 0) {
                value = Y;
                return true;
            } else if (aao.Compare(propertyName, "cachedriver") == 0) {
                value = h;
                return true;
            } else if (aao.Compare(propertyName, "cachelocation") == 0) {
                value = xy;
                return true;
            } else if (aao.Compare(propertyName, "cachemetadata") == 0) {
                value = D;
                return true;
            } else if (aao.Compare(propertyName, "cacheprovider") == 0) {
                value = xz;
                return true;
            } else if (aao.Compare(propertyName, "cachetolerance") == 0) {
                value = y;
                return true;
            } else if (aao.Compare(propertyName, "callbackurl") == 0) {
                value = za;
                return true;
            } else if (aao.Compare(propertyName, "copyconversionparameters") == 0) {
                value = K;
                return true;
            } else if (aao.Compare(propertyName, "database") == 0) {
                value = P;
                return true;
            } else if (aao.Compare(propertyName, "dbgroups") == 0) {
                value = A;
                return true;
            } else if (aao.Compare(propertyName, "defaultdomain") == 0) {
                value = n;
                return true;
            } else if (aao.Compare(propertyName, "enableforeignkeydetection") == 0) {
                value = p;
                return true;
            } else if (aao.Compare(propertyName, "fetchresultsetmetadata") == 0) {
                value = L;
                return true;
            } else if (aao.Compare(propertyName, "firewallpassword") == 0) {
                value = c;
                return true;
            } else if (aao.Compare(propertyName, "firewallport") == 0) {
                value = i;
                return true;
            } else if (aao.Compare(propertyName, "firewallserver") == 0) {
                value = R;
                return true;
            } else if (aao.Compare(propertyName, "firewalltype") == 0) {
                value = B;
                return true;
            } else if (aao.Compare(propertyName, "firewalluser") == 0) {
                value = zg;
                return true;
            } else if (aao.Compare(propertyName, "ignoredschemas") == 0) {
                value = d;
                return true;
            } else if (aao.Compare(propertyName, "includedualtable") == 0) {
                value = zn;
                return true;
            } else if (aao.Compare(propertyName, "includetabletypes") == 0) {
                value = zs;
                return true;
            } else if (aao.Compare(propertyName, "initiateoauth") == 0) {
                value = zw;
                return true;
            } else if (aao.Compare(propertyName, "insertmode") == 0) {
                value = u;
                return true;
            } else if (aao.Compare(propertyName, "isserverless") == 0) {
                value = k;
                return true;
            } else if (aao.Compare(propertyName, "limitkeysize") == 0) {
                value = zx;
                return true;
            } else if (aao.Compare(propertyName, "location") == 0) {
                value = Z;
                return true;
            } else if (aao.Compare(propertyName, "logfile") == 0) {
                value = qt;
                return true;
            } else if (aao.Compare(propertyName, "logmodules") == 0) {
                value = qq;
                return true;
            } else if (aao.Compare(propertyName, "lz4compression") == 0) {
                value = N;
                return true;
            } else if (aao.Compare(propertyName, "mapbiginttovarchar") == 0) {
                value = aaa;
                return true;
            } else if (aao.Compare(propertyName, "maptoint") == 0) {
                value = aab;
                return true;
            } else if (aao.Compare(propertyName, "maptolongvarchar") == 0) {
                value = qx;
                return true;
            } else if (aao.Compare(propertyName, "maptowvarchar") == 0) {
                value = aac;
                return true;
            } else if (aao.Compare(propertyName, "maximumcolumnsize") == 0) {
                value = aad;
                return true;
            } else if (aao.Compare(propertyName, "maxlogfilecount") == 0) {
                value = aae;
                return true;
            } else if (aao.Compare(propertyName, "maxlogfilesize") == 0) {
                // maxlogfilecount and maxlogfilesize differ only after the shared stem and read
                // aae and qe respectively; because the chain is alphabetical, the count key is
                // tested first.
                value = qe;
                return true;
            } else if (aao.Compare(propertyName, "maxrows") == 0) {
                value = aaf;
                return true;
            } else if (aao.Compare(propertyName, "oauthaccesstoken") == 0) {
                value = qg;
                return true;
            } else if (aao.Compare(propertyName, "oauthclientid") == 0) {
                value = qo;
                return true;
            } else if (aao.Compare(propertyName, "oauthclientsecret") == 0) {
                value = qI;
                return true;
            } else if (aao.Compare(propertyName, "oauthexpiresin") == 0) {
                value = qv;
                return true;
            } else if (aao.Compare(propertyName, "oauthsettingslocation") == 0) {
                value = qS;
                return true;
            } else if (aao.Compare(propertyName, "oauthtokentimestamp") == 0) {
                value = qY;
                return true;
            } else if (aao.Compare(propertyName, "oauthverifier") == 0) {
                value = qh;
                return true;
            } else if (aao.Compare(propertyName, "offline") == 0) {
                value = X;
                return true;
            } else if (aao.Compare(propertyName, "other") == 0) {
                // The other key returns the ql field like every other entry: G does no parsing or
                // conversion on any value and passes the stored object through as it is.
                value = ql;
                return true;
            } else if (aao.Compare(propertyName, "password") == 0) {
                value = qm;
                return true;
            } else if (aao.Compare(propertyName, "pkceverifier") == 0) {
                value = qw;
                return true;
            } else if (aao.Compare(propertyName, "port") == 0) {
                value = qK;
                return true;
            } else if (aao.Compare(propertyName, "proxyauthscheme") == 0) {
                value = qP;
                return true;
            } else if (aao.Compare(propertyName, "proxyautodetect") == 0) {
                value = aag;
                return true;
            } else if (aao.Compare(propertyName, "proxyexceptions") == 0) {
                value = qA;
                return true;
            } else if (aao.Compare(propertyName, "proxypassword") == 0) {
                value = qn;
                return true;
            } else if (aao.Compare(propertyName, "proxyport") == 0) {
                value = aah;
                return true;
            } else if (aao.Compare(propertyName, "proxyserver") == 0) {
                value = qc;
                return true;
            } else if (aao.Compare(propertyName, "proxyssltype") == 0) {
                value = qR;
                return true;
            } else if (aao.Compare(propertyName, "proxyuser") == 0) {
                value = qB;
                return true;
            } else if (aao.Compare(propertyName, "querypassthrough") == 0) {
                value = W;
                return true;
            } else if (aao.Compare(propertyName, "readonly") == 0) {
                value = aai;
                return true;
            } else if (aao.Compare(propertyName, "redshifttos3rolearn") == 0) {
                value = qF;
                return true;
            } else if (aao.Compare(propertyName, "rtk") == 0) {
                value = qd;
                return true;
            } else if (aao.Compare(propertyName, "s3bucket") == 0) {
                // s3bucket and s3bucketfolder share a prefix but read different fields, qJ and qu;
                // the shorter key comes first in the chain, which affects only how many tests run.
                value = qJ;
                return true;
            } else if (aao.Compare(propertyName, "s3bucketfolder") == 0) {
                value = qu;
                return true;
            } else if (aao.Compare(propertyName, "scope") == 0) {
                value = qZ;
                return true;
            } else if (aao.Compare(propertyName, "server") == 0) {
                value = xt;
                return true;
            } else if (aao.Compare(propertyName, "sshauthmode") == 0) {
                value = xq;
                return true;
            } else if (aao.Compare(propertyName, "sshclientcert") == 0) {
                value = xx;
                return true;
            } else if (aao.Compare(propertyName, "sshclientcertpassword") == 0) {
                value = xe;
                return true;
            } else if (aao.Compare(propertyName, "sshclientcertsubject") == 0) {
                value = xg;
                return true;
            } else if (aao.Compare(propertyName, "sshclientcerttype") == 0) {
                value = xo;
                return true;
            } else if (aao.Compare(propertyName, "sshpassword") == 0) {
                value = xI;
                return true;
            } else if (aao.Compare(propertyName, "sshport") == 0) {
                value = xv;
                return true;
            } else if (aao.Compare(propertyName, "sshserver") == 0) {
                // sshserver and sshserverfingerprint are distinct keys reading xS and xY, so a
                // match on the host key never yields the fingerprint value or the reverse.
                value = xS;
                return true;
            } else if (aao.Compare(propertyName, "sshserverfingerprint") == 0) {
                value = xY;
                return true;
            } else if (aao.Compare(propertyName, "sshuser") == 0) {
                value = xh;
                return true;
            } else if (aao.Compare(propertyName, "sslclientcert") == 0) {
                // The ssl client certificate keys parallel the ssh ones above but read their own
                // fields; for example, sslclientcert reads xl while sshclientcert reads xx.
                value = xl;
                return true;
            } else if (aao.Compare(propertyName, "sslclientcertpassword") == 0) {
                value = xm;
                return true;
            } else if (aao.Compare(propertyName, "sslclientcertsubject") == 0) {
                value = xw;
                return true;
            } else if (aao.Compare(propertyName, "sslclientcerttype") == 0) {
                value = xK;
                return true;
            } else if (aao.Compare(propertyName, "sslservercert") == 0) {
                value = xP;
                return true;
            } else if (aao.Compare(propertyName, "ssoexchangeurl") == 0) {
                value = xA;
                return true;
            } else if (aao.Compare(propertyName, "ssologinurl") == 0) {
                value = xn;
                return true;
            } else if (aao.Compare(propertyName, "ssoproperties") == 0) {
                value = xc;
                return true;
            } else if (aao.Compare(propertyName, "stripoutnulls") == 0) {
                value = aaj;
                return true;
            } else if (aao.Compare(propertyName, "tables") == 0) {
                value = xR;
                return true;
            } else if (aao.Compare(propertyName, "timeout") == 0) {
                value = a;
                return true;
            } else if (aao.Compare(propertyName, "timezone") == 0) {
                value = xB;
                return true;
            } else if (aao.Compare(propertyName, "uppercaseidentifiers") == 0) {
                value = aak;
                return true;
            } else if (aao.Compare(propertyName, "user") == 0) {
                value = xF;
                return true;
            } else if (aao.Compare(propertyName, "usessh") == 0) {
                value = aal;
                return true;
            } else if (aao.Compare(propertyName, "usessl") == 0) {
                // usessh, usessl and useuidforstaging read aal, aam and aan. Like every branch,
                // they return true as soon as the name matches, with no check on what the field
                // holds.
                value = aam;
                return true;
            } else if (aao.Compare(propertyName, "useuidforstaging") == 0) {
                value = aan;
                return true;
            } else if (aao.Compare(propertyName, "verbosity") == 0) {
                value = xd;
                return true;
            } else if (aao.Compare(propertyName, "views") == 0) {
                value = xJ;
                return true;
            } else if (aao.Compare(propertyName, "visibility") == 0) {
                // To add a property, insert a new else-if with a lowercase key at its alphabetical
                // place and return the field that holds it. A key left out of this chain makes G
                // return false even if Jq stores the value.
                value = xu;
                return true;
            }
            // Reached only when none of the 108 keys matched; value still holds the null set at
            // entry, so callers get false together with a null value.
            return false;
        }
    }
}

/*
 * Looks up one connection property by name and reads its value from fields kept in other parts of
 * this partial class. TryGetProperty overrides the base-class member, so a caller holding a
 * ConnectionPropertiesBase reaches this mapping without knowing the concrete type. The name is
 * tested against a fixed list of lowercase keys with OrdinalStrings.Compare, one branch per key.
 * The matching field's current value is handed back through the out parameter. No field is
 * written, so the lookup only reports state that was set elsewhere.
 */
using System;

namespace DataProviders {
  internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase {
    /// <summary>
    /// Follows the Try pattern: the bool says whether f named a known property, and l carries that
    /// property's value as an object. A known property whose field holds null also leaves l null,
    /// so a caller must test the returned bool, not l, to tell an unknown name from an unset value.
    /// </summary>
    public override bool TryGetProperty(String f, out object l) {
      // An out parameter must be assigned on every path. Setting it here means the final else
      // branch, which assigns only m, leaves l as null for an unknown name.
      l = null;
      // m takes the answer from whichever branch runs and is returned once at the end, so the
      // branches do not return on their own.
      bool m;
      // A branch matches only when OrdinalStrings.Compare returns zero. Every key is a lowercase
      // literal, so whether a mixed-case name from a caller matches is decided by that comparer,
      // not by this method.
      if (OrdinalStrings.Compare(f, "allowpreparedstatement") == 0) {
        l = a;
        m = true;
      } else if (OrdinalStrings.Compare(f, "applicationname") == 0) {
        l = sf;
        m = true;
      } else if (OrdinalStrings.Compare(f, "asyncquerytimeout") == 0) {
        l = x;
        m = true;
      } else if (OrdinalStrings.Compare(f, "authscheme") == 0) {
        l = sm;
        m = true;
      } else if (OrdinalStrings.Compare(f, "autocache") == 0) {
        l = Y;
        m = true;
      } else if (OrdinalStrings.Compare(f, "awsaccesskey") == 0) {
        l = r;
        m = true;
      } else if (OrdinalStrings.Compare(f, "awsregion") == 0) {
        l = P;
        m = true;
      } else if (OrdinalStrings.Compare(f, "awss3bucket") == 0) {
        l = sn;
        m = true;
      } else if (OrdinalStrings.Compare(f, "awssecretkey") == 0) {
        l = v;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azureaccesskey") == 0) {
        l = B;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azureblobcontainer") == 0) {
        l = sr;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azureclientid") == 0) {
        l = C;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azureclientsecret") == 0) {
        l = k;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azurestorageaccount") == 0) {
        l = S;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azuretenant") == 0) {
        l = h;
        m = true;
      } else if (OrdinalStrings.Compare(f, "azuretenantid") == 0) {
        l = t;
        m = true;
      } else if (OrdinalStrings.Compare(f, "batchsize") == 0) {
        l = sy;
        m = true;
      } else if (OrdinalStrings.Compare(f, "browsableschemas") == 0) {
        l = G;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cacheconnection") == 0) {
        l = E;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cachedriver") == 0) {
        l = sz;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cachelocation") == 0) {
        l = tl;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cachemetadata") == 0) {
        l = g;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cacheprovider") == 0) {
        l = U;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cachetolerance") == 0) {
        l = c;
        m = true;
      } else if (OrdinalStrings.Compare(f, "callbackurl") == 0) {
        l = tm;
        m = true;
      } else if (OrdinalStrings.Compare(f, "catalog") == 0) {
        l = w;
        m = true;
      } else if (OrdinalStrings.Compare(f, "checksqlwarehouseavailability") == 0) {
        l = K;
        m = true;
      } else if (OrdinalStrings.Compare(f, "cloudstoragetype") == 0) {
        l = tr;
        m = true;
      } else if (OrdinalStrings.Compare(f, "connectretrywaittime") == 0) {
        l = Q;
        m = true;
      } else if (OrdinalStrings.Compare(f, "database") == 0) {
        l = F;
        m = true;
      } else if (OrdinalStrings.Compare(f, "databricksaccountid") == 0) {
        l = vj;
        m = true;
      } else if (OrdinalStrings.Compare(f, "defaultcolumnsize") == 0) {
        l = j;
        m = true;
      } else if (OrdinalStrings.Compare(f, "defaultdomain") == 0) {
        l = Z;
        m = true;
      } else if (OrdinalStrings.Compare(f, "describecommand") == 0) {
        l = oM;
        m = true;
      } else if (OrdinalStrings.Compare(f, "detectview") == 0) {
        l = O;
        m = true;
      } else if (OrdinalStrings.Compare(f, "enableforeignkeydetection") == 0) {
        l = X;
        m = true;
      } else if (OrdinalStrings.Compare(f, "firewallpassword") == 0) {
        l = oo;
        m = true;
      } else if (OrdinalStrings.Compare(f, "firewallport") == 0) {
        l = s;
        m = true;
      } else if (OrdinalStrings.Compare(f, "firewallserver") == 0) {
        l = @or;
        m = true;
      } else if (OrdinalStrings.Compare(f, "firewalltype") == 0) {
        l = oP;
        m = true;
      } else if (OrdinalStrings.Compare(f, "firewalluser") == 0) {
        l = oL;
        m = true;
      } else if (OrdinalStrings.Compare(f, "httppath") == 0) {
        l = ov;
        m = true;
      } else if (OrdinalStrings.Compare(f, "includedualtable") == 0) {
        l = vk;
        m = true;
      } else if (OrdinalStrings.Compare(f, "initiateoauth") == 0) {
        l = oB;
        m = true;
      } else if (OrdinalStrings.Compare(f, "limitkeysize") == 0) {
        l = wv;
        m = true;
      } else if (OrdinalStrings.Compare(f, "location") == 0) {
        l = on;
        m = true;
      } else if (OrdinalStrings.Compare(f, "logfile") == 0) {
        l = oC;
        m = true;
      } else if (OrdinalStrings.Compare(f, "logmodules") == 0) {
        l = ok;
        m = true;
      } else if (OrdinalStrings.Compare(f, "mapbiginttovarchar") == 0) {
        l = xm;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maptoint") == 0) {
        l = xv;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maptolongvarchar") == 0) {
        l = oS;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maptowvarchar") == 0) {
        l = yh;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maximumcolumnsize") == 0) {
        l = ym;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maxlogfilecount") == 0) {
        l = D;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maxlogfilesize") == 0) {
        l = oh;
        m = true;
      } else if (OrdinalStrings.Compare(f, "maxrows") == 0) {
        // For f equal to "maxrows", every earlier comparison returns nonzero and control reaches
        // this branch. It sets l to yr and m to true, and the method returns true. The cost of a
        // lookup grows with the key's position in the list.
        l = yr;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthaccesstoken") == 0) {
        // The oauth keys share a prefix but are matched only as whole names, so each one returns
        // its own field.
        l = ot;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthclientid") == 0) {
        l = oG;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthclientsecret") == 0) {
        l = oE;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthexpiresin") == 0) {
        l = od;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthlevel") == 0) {
        l = oa;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthrefreshtoken") == 0) {
        l = oU;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthsettingslocation") == 0) {
        l = oy;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthtokentimestamp") == 0) {
        l = ow;
        m = true;
      } else if (OrdinalStrings.Compare(f, "oauthverifier") == 0) {
        l = oi;
        m = true;
      } else if (OrdinalStrings.Compare(f, "offline") == 0) {
        l = b;
        m = true;
      } else if (OrdinalStrings.Compare(f, "other") == 0) {
        // "other" is an ordinary key like the rest. It is not a catch-all for unlisted names; that
        // role belongs to the final else.
        l = oQ;
        m = true;
      } else if (OrdinalStrings.Compare(f, "primarykeyidentifiers") == 0) {
        l = oF;
        m = true;
      } else if (OrdinalStrings.Compare(f, "protocolversion") == 0) {
        l = ox;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyauthscheme") == 0) {
        l = oj;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyautodetect") == 0) {
        l = N;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyexceptions") == 0) {
        l = oZ;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxypassword") == 0) {
        l = rM;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyport") == 0) {
        l = ze;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyserver") == 0) {
        l = ro;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyssltype") == 0) {
        l = rr;
        m = true;
      } else if (OrdinalStrings.Compare(f, "proxyuser") == 0) {
        l = rP;
        m = true;
      } else if (OrdinalStrings.Compare(f, "pseudocolumns") == 0) {
        l = rL;
        m = true;
      } else if (OrdinalStrings.Compare(f, "queryallmetadata") == 0) {
        l = zl;
        m = true;
      } else if (OrdinalStrings.Compare(f, "querypassthrough") == 0) {
        l = e;
        m = true;
      } else if (OrdinalStrings.Compare(f, "querytabledetails") == 0) {
        l = H;
        m = true;
      } else if (OrdinalStrings.Compare(f, "readonly") == 0) {
        l = zr;
        m = true;
      } else if (OrdinalStrings.Compare(f, "rtk") == 0) {
        l = rv;
        m = true;
      } else if (OrdinalStrings.Compare(f, "server") == 0) {
        // "server" comes before "serverconfigurations" and "servertimezone", which start with it.
        // Only a zero comparison matches, so the longer names skip this branch and fall through to
        // their own.
        l = rB;
        m = true;
      } else if (OrdinalStrings.Compare(f, "serverconfigurations") == 0) {
        l = rn;
        m = true;
      } else if (OrdinalStrings.Compare(f, "servertimezone") == 0) {
        l = rC;
        m = true;
      } else if (OrdinalStrings.Compare(f, "sslclientcert") == 0) {
        // The sslclientcert keys extend one another, like "sslclientcert" and
        // "sslclientcertpassword". Because of the exact match, the shortest one listed first does
        // not take the longer names.
        l = rk;
        m = true;
      } else if (OrdinalStrings.Compare(f, "sslclientcertpassword") == 0) {
        l = rS;
        m = true;
      } else if (OrdinalStrings.Compare(f, "sslclientcertsubject") == 0) {
        l = rh;
        m = true;
      } else if (OrdinalStrings.Compare(f, "sslclientcerttype") == 0) {
        l = rt;
        m = true;
      } else if (OrdinalStrings.Compare(f, "sslservercert") == 0) {
        l = rG;
        m = true;
      } else if (OrdinalStrings.Compare(f, "storetableincloud") == 0) {
        l = zs;
        m = true;
      } else if (OrdinalStrings.Compare(f, "tables") == 0) {
        l = rE;
        m = true;
      } else if (OrdinalStrings.Compare(f, "timeout") == 0) {
        // "timeout" is a different key from the earlier "asyncquerytimeout", which ends with it.
        // The whole-name comparison keeps the two fields apart.
        l = zv;
        m = true;
      } else if (OrdinalStrings.Compare(f, "token") == 0) {
        l = rd;
        m = true;
      } else if (OrdinalStrings.Compare(f, "uppercaseidentifiers") == 0) {
        l = aaa;
        m = true;
      } else if (OrdinalStrings.Compare(f, "usecloudfetch") == 0) {
        l = aab;
        m = true;
      } else if (OrdinalStrings.Compare(f, "usedesctablequery") == 0) {
        l = aac;
        m = true;
      } else if (OrdinalStrings.Compare(f, "useinsertselectsyntax") == 0) {
        l = p;
        m = true;
      } else if (OrdinalStrings.Compare(f, "uselegacydatamodel") == 0) {
        l = aad;
        m = true;
      } else if (OrdinalStrings.Compare(f, "user") == 0) {
        // "user" sorts between "uselegacydatamodel" and "userdefinedviews" because 'l' comes
        // before 'r', which comes before 'u'. This keeps the alphabetical order that the rest of
        // the chain follows.
        l = ra;
        m = true;
      } else if (OrdinalStrings.Compare(f, "userdefinedviews") == 0) {
        l = rU;
        m = true;
      } else if (OrdinalStrings.Compare(f, "useuploadapi") == 0) {
        l = aae;
        m = true;
      } else if (OrdinalStrings.Compare(f, "verbosity") == 0) {
        l = ry;
        m = true;
      } else if (OrdinalStrings.Compare(f, "views") == 0) {
        l = rw;
        m = true;
      } else {
        // Any name that matches none of the keys above ends here. m becomes false, and l keeps the
        // null it was given at the start.
        m = false;
      }
      // This is the single exit for all branches. It is true for any key in the chain and false
      // otherwise.
      return m;
    }
  }
}

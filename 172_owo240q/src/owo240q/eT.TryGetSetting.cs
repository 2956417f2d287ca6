/*
 * Reads one setting by name from this object's fields, so code that holds the base type eD can
 * fetch a value through the override A. The name is tested against a fixed series of lowercase
 * literals, one after another in alphabetical order, using wu.Compare, and a result of zero counts
 * as a match. The first match copies its field into the out parameter and returns true at once, so
 * no later tests run. A name that matches no literal falls through to the end, returns false and
 * leaves value null.
 */
using owo240q;

namespace owo240q {
	/// <summary>
	/// Looks up the current value of a connection property by its lowercase name.
	/// </summary>
internal sealed partial class eT : eD{
	/// <summary>
	/// Returns true with value set to the field paired with name, or false with value null. For
	/// example, "batchsize" fails every test above its own, stops at its own test, and yields J and
	/// true. If the paired field is a value type, it is boxed into the object out parameter, so
	/// changing the returned object does not change the field.
	/// </summary>
	public override bool A(string name, out object value){
	// The out parameter must be assigned on every path before the method returns. Setting it to
	// null first makes each false result report null, and each true branch only overwrites it.
	value = null;
	// Each test treats a Compare result of zero as equality. Every literal here is lowercase, so a
	// name matches only when wu.Compare judges it equal to that lowercase spelling. How mixed-case
	// input fares therefore depends on wu.Compare.
	if (wu.Compare(name, "account") == 0){
value = w;
return true;
}
if (wu.Compare(name, "allowpreparedstatement") == 0){
value = v;
return true;
}
if (wu.Compare(name, "allowuservariables") == 0){
value = n;
return true;
}
if (wu.Compare(name, "applicationname") == 0){
value = y;
return true;
}
if (wu.Compare(name, "asyncquerytimeout") == 0){
value = a;
return true;
}
if (wu.Compare(name, "authscheme") == 0){
value = C;
return true;
}
if (wu.Compare(name, "autocache") == 0){
value = R;
return true;
}
if (wu.Compare(name, "azureresource") == 0){
value = t;
return true;
}
if (wu.Compare(name, "azuretenant") == 0){
value = o;
return true;
}
if (wu.Compare(name, "batchmode") == 0){
value = qt;
return true;
}
if (wu.Compare(name, "batchsize") == 0){
value = J;
return true;
}
if (wu.Compare(name, "bindingtype") == 0){
value = Q;
return true;
}
if (wu.Compare(name, "browsableschemas") == 0){
value = p;
return true;
}
if (wu.Compare(name, "cacheconnection") == 0){
value = U;
return true;
}
if (wu.Compare(name, "cachedriver") == 0){
value = qu;
return true;
}
if (wu.Compare(name, "cachelocation") == 0){
value = qv;
return true;
}
if (wu.Compare(name, "cachemetadata") == 0){
value = D;
return true;
}
if (wu.Compare(name, "cacheprovider") == 0){
value = B;
return true;
}
if (wu.Compare(name, "cachetolerance") == 0){
value = T;
return true;
}
if (wu.Compare(name, "callbackurl") == 0){
value = qw;
return true;
}
if (wu.Compare(name, "credentialslocation") == 0){
value = x;
return true;
}
if (wu.Compare(name, "customstage") == 0){
value = i;
return true;
}
if (wu.Compare(name, "database") == 0){
value = s;
return true;
}
if (wu.Compare(name, "defaultdomain") == 0){
value = qx;
return true;
}
if (wu.Compare(name, "enableforeignkeydetection") == 0){
value = X;
return true;
}
if (wu.Compare(name, "externalstageawsaccesskey") == 0){
value = qy;
return true;
}
if (wu.Compare(name, "externalstageawssecretkey") == 0){
value = qz;
return true;
}
if (wu.Compare(name, "externalstageazuresastoken") == 0){
value = M;
return true;
}
if (wu.Compare(name, "externaltoken") == 0){
value = ri;
return true;
}
if (wu.Compare(name, "firewallpassword") == 0){
value = h;
return true;
}
if (wu.Compare(name, "firewallport") == 0){
value = rm;
return true;
}
if (wu.Compare(name, "firewallserver") == 0){
value = E;
return true;
}
if (wu.Compare(name, "firewalltype") == 0){
value = N;
return true;
}
if (wu.Compare(name, "firewalluser") == 0){
value = ro;
return true;
}
if (wu.Compare(name, "ignorecase") == 0){
value = rz;
return true;
}
if (wu.Compare(name, "includedualtable") == 0){
value = ud;
return true;
}
if (wu.Compare(name, "includetabletypes") == 0){
value = O;
return true;
}
if (wu.Compare(name, "initiateoauth") == 0){
value = z;
return true;
}
if (wu.Compare(name, "limitkeysize") == 0){
value = H;
return true;
}
if (wu.Compare(name, "location") == 0){
value = yw;
return true;
}
if (wu.Compare(name, "logfile") == 0){
value = yy;
return true;
}
if (wu.Compare(name, "logmodules") == 0){
value = yC;
return true;
}
if (wu.Compare(name, "mapbiginttovarchar") == 0){
value = e;
return true;
}
if (wu.Compare(name, "maptoint") == 0){
value = S;
return true;
}
if (wu.Compare(name, "maptolongvarchar") == 0){
value = yt;
return true;
}
if (wu.Compare(name, "maptowvarchar") == 0){
value = c;
return true;
}
if (wu.Compare(name, "maximumcolumnsize") == 0){
value = G;
return true;
}
if (wu.Compare(name, "maxlogfilecount") == 0){
value = ug;
return true;
}
if (wu.Compare(name, "maxlogfilesize") == 0){
value = yo;
return true;
}
if (wu.Compare(name, "maxrows") == 0){
value = ul;
return true;
}
if (wu.Compare(name, "maxthreads") == 0){
value = yg;
return true;
}
if (wu.Compare(name, "mergedelete") == 0){
value = ur;
return true;
}
if (wu.Compare(name, "mergeinsert") == 0){
value = j;
return true;
}
if (wu.Compare(name, "mergeupdate") == 0){
value = P;
return true;
}
if (wu.Compare(name, "mfapasscode") == 0){
value = yQ;
return true;
}
// The oauth settings sit together because the tests follow alphabetical order. If two literals
// ever compared equal for one name, the earlier test would win and the later field could never be
// returned, so a new name needs a literal distinct from all the others.
if (wu.Compare(name, "oauthaccesstoken") == 0){
value = yp;
return true;
}
if (wu.Compare(name, "oauthaccesstokenurl") == 0){
value = yU;
return true;
}
if (wu.Compare(name, "oauthauthenticator") == 0){
value = yJ;
return true;
}
if (wu.Compare(name, "oauthauthorizationurl") == 0){
value = yR;
return true;
}
if (wu.Compare(name, "oauthclientid") == 0){
value = yB;
return true;
}
if (wu.Compare(name, "oauthclientsecret") == 0){
value = yk;
return true;
}
if (wu.Compare(name, "oauthexpiresin") == 0){
value = yx;
return true;
}
if (wu.Compare(name, "oauthrefreshtoken") == 0){
value = yi;
return true;
}
if (wu.Compare(name, "oauthsettingslocation") == 0){
value = ys;
return true;
}
if (wu.Compare(name, "oauthtokentimestamp") == 0){
value = yv;
return true;
}
if (wu.Compare(name, "oauthverifier") == 0){
value = yl;
return true;
}
if (wu.Compare(name, "offline") == 0){
value = uw;
return true;
}
if (wu.Compare(name, "other") == 0){
value = yd;
return true;
}
if (wu.Compare(name, "pagesize") == 0){
value = vn;
return true;
}
// Values such as this one are handed back exactly as stored, with no masking or transformation in
// this method.
if (wu.Compare(name, "password") == 0){
value = yM;
return true;
}
if (wu.Compare(name, "pkceverifier") == 0){
value = yA;
return true;
}
if (wu.Compare(name, "privatekey") == 0){
value = yh;
return true;
}
if (wu.Compare(name, "privatekeypassword") == 0){
value = yE;
return true;
}
if (wu.Compare(name, "privatekeysubject") == 0){
value = yN;
return true;
}
if (wu.Compare(name, "privatekeytype") == 0){
value = yf;
return true;
}
if (wu.Compare(name, "proofkey") == 0){
value = yz;
return true;
}
if (wu.Compare(name, "proxyauthscheme") == 0){
value = Cw;
return true;
}
if (wu.Compare(name, "proxyautodetect") == 0){
value = wb;
return true;
}
if (wu.Compare(name, "proxyexceptions") == 0){
value = Cy;
return true;
}
if (wu.Compare(name, "proxypassword") == 0){
value = CC;
return true;
}
if (wu.Compare(name, "proxyport") == 0){
value = wd;
return true;
}
if (wu.Compare(name, "proxyserver") == 0){
value = Ct;
return true;
}
if (wu.Compare(name, "proxyssltype") == 0){
value = Co;
return true;
}
if (wu.Compare(name, "proxyuser") == 0){
value = Cg;
return true;
}
if (wu.Compare(name, "querypassthrough") == 0){
value = wg;
return true;
}
if (wu.Compare(name, "readonly") == 0){
value = b;
return true;
}
if (wu.Compare(name, "replaceinvalidutf8chars") == 0){
value = wj;
return true;
}
if (wu.Compare(name, "retryons3timeout") == 0){
value = wn;
return true;
}
if (wu.Compare(name, "rolename") == 0){
value = CQ;
return true;
}
// Names are matched only against these exact literals, so a short name like this one needs no
// special handling; it is just another equality test in the chain.
if (wu.Compare(name, "rtk") == 0){
value = Cp;
return true;
}
if (wu.Compare(name, "s3domain") == 0){
value = CU;
return true;
}
if (wu.Compare(name, "schema") == 0){
value = CJ;
return true;
}
if (wu.Compare(name, "scope") == 0){
value = CR;
return true;
}
if (wu.Compare(name, "sessionidletimeout") == 0){
value = wo;
return true;
}
if (wu.Compare(name, "sessionparameters") == 0){
value = CB;
return true;
}
if (wu.Compare(name, "sslservercert") == 0){
value = Ck;
return true;
}
if (wu.Compare(name, "ssoproperties") == 0){
value = Cx;
return true;
}
if (wu.Compare(name, "state") == 0){
value = Ci;
return true;
}
if (wu.Compare(name, "tables") == 0){
value = Cs;
return true;
}
if (wu.Compare(name, "timeout") == 0){
value = wr;
return true;
}
if (wu.Compare(name, "uppercaseidentifiers") == 0){
value = ws;
return true;
}
if (wu.Compare(name, "url") == 0){
value = Cv;
return true;
}
if (wu.Compare(name, "user") == 0){
value = Cl;
return true;
}
if (wu.Compare(name, "usevirtualhosting") == 0){
value = K;
return true;
}
if (wu.Compare(name, "verbosity") == 0){
value = Cd;
return true;
}
if (wu.Compare(name, "views") == 0){
value = CM;
return true;
}
// This is the last recognized name. It is reached only after every earlier test has failed, so the
// number of comparisons for a lookup grows with the name's position in this list.
if (wu.Compare(name, "warehouse") == 0){
value = CA;
return true;
}
// Reached when no literal matched, including names for which wu.Compare never returns zero.
// Callers should check the returned bool rather than value, because a true result can also carry
// null if the matched field holds null.
return false;
}
}
}

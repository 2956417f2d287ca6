/*
 * Looks up a connection option by its textual name and returns whatever one of the class's fields
 * currently holds, as the OptionStore override of TryGetProperty for ConnectionOptions. The name
 * is tested in sequence against a fixed series of lowercase literals through
 * StringMatcher.Compare, and a zero result counts as a match. The matching branch assigns the
 * corresponding field to the out parameter and reports success. A name that matches no literal
 * ends in the final else, leaving the out parameter null and returning false. No field of the
 * object is written here, so the lookup leaves the option state as it was.
 */
namespace SharePointConnector
{
	internal sealed partial class ConnectionOptions : OptionStore
	{
		/// <summary>
		/// The returned bool is the only reliable signal that the name was recognised. When a
		/// branch matches, value receives the field exactly as it stands, so a recognised option
		/// whose field is currently null produces true together with a null value. The out
		/// parameter therefore cannot tell an unknown name from an unset option; callers have to
		/// test the result instead. For example, a recognised name whose field is null gives true
		/// and null, while an unrecognised name gives false and null. Code that treats a null value
		/// as "not found" would wrongly report such a recognised option as missing.
		/// </summary>
		public override bool TryGetProperty(string name, out object value) {
			// C# requires every out parameter to be assigned before any return, and the final else
			// returns false without touching value. This assignment at the top therefore satisfies
			// the compiler for that path and fixes what a caller sees on a miss, namely null.
			// Every matching branch overwrites it before returning true, so the null survives only
			// when no literal matched. If this line were removed, the method would not compile. If
			// the default were changed, callers that read value after a false result would see
			// that new default instead of null.
			value = null;
			// The literals are tried from top to bottom, and the first one for which
			// StringMatcher.Compare returns zero decides the result, because each branch returns
			// immediately and no later comparison runs. Tracing "batchsize": the comparisons with
			// "authscheme", "autocache", "azureenvironment" and "azuretenant" return nonzero, then
			// "batchsize" returns zero, so value becomes aap and the method returns true. Tracing
			// "foo": every comparison is nonzero, control reaches the final else and false comes
			// back with value still null. An unknown name is therefore compared against every
			// literal before failing. A new option needs its own else-if branch placed anywhere
			// before the final else.
			if (StringMatcher.Compare(name, "authscheme") == 0)
				{ value = y; return true; }
			else if (StringMatcher.Compare(name, "autocache") == 0)
				{ value = v; return true; }
			else if (StringMatcher.Compare(name, "azureenvironment") == 0)
				{ value = x; return true; }
			else if (StringMatcher.Compare(name, "azuretenant") == 0)
				{ value = n; return true; }
			else if (StringMatcher.Compare(name, "batchsize") == 0)
				{ value = aap; return true; }
			else if (StringMatcher.Compare(name, "browsableschemas") == 0)
				{ value = B; return true; }
			else if (StringMatcher.Compare(name, "cacheconnection") == 0)
				{ value = q; return true; }
			else if (StringMatcher.Compare(name, "cachedriver") == 0)
				{ value = e; return true; }
			else if (StringMatcher.Compare(name, "cachelocation") == 0)
				{ value = H; return true; }
			else if (StringMatcher.Compare(name, "cachemetadata") == 0)
				{ value = Y; return true; }
			else if (StringMatcher.Compare(name, "cacheprovider") == 0)
				{ value = d; return true; }
			else if (StringMatcher.Compare(name, "cachetolerance") == 0)
				{ value = j; return true; }
			else if (StringMatcher.Compare(name, "calculateddatatype") == 0)
				{ value = W; return true; }
			else if (StringMatcher.Compare(name, "callbackurl") == 0)
				{ value = aaq; return true; }
			else if (StringMatcher.Compare(name, "continueonerror") == 0)
				{ value = A; return true; }
			else if (StringMatcher.Compare(name, "createidcolumns") == 0)
				{ value = aar; return true; }
			else if (StringMatcher.Compare(name, "defaultdomain") == 0)
				{ value = m; return true; }
			else if (StringMatcher.Compare(name, "disablefilterlimit") == 0)
				{ value = C; return true; }
			else if (StringMatcher.Compare(name, "enableforeignkeydetection") == 0)
				{ value = g; return true; }
			else if (StringMatcher.Compare(name, "firewallpassword") == 0)
				{ value = a; return true; }
			else if (StringMatcher.Compare(name, "firewallport") == 0)
				{ value = aas; return true; }
			else if (StringMatcher.Compare(name, "firewallserver") == 0)
				{ value = aat; return true; }
			else if (StringMatcher.Compare(name, "firewalltype") == 0)
				{ value = r; return true; }
			else if (StringMatcher.Compare(name, "firewalluser") == 0)
				{ value = l; return true; }
			else if (StringMatcher.Compare(name, "folderoption") == 0)
				{ value = p; return true; }
			else if (StringMatcher.Compare(name, "getcolumnsmetadata") == 0)
				{ value = F; return true; }
			else if (StringMatcher.Compare(name, "includedualtable") == 0)
				{ value = i; return true; }
			else if (StringMatcher.Compare(name, "includelookupcolumns") == 0)
				{ value = Q; return true; }
			else if (StringMatcher.Compare(name, "includelookupdisplayvaluecolumns") == 0)
				{ value = L; return true; }
			else if (StringMatcher.Compare(name, "initiateoauth") == 0)
				{ value = u; return true; }
			else if (StringMatcher.Compare(name, "kerberoskdc") == 0)
				{ value = S; return true; }
			else if (StringMatcher.Compare(name, "kerberoskeytabfile") == 0)
				{ value = aau; return true; }
			else if (StringMatcher.Compare(name, "kerberosrealm") == 0)
				{ value = o; return true; }
			else if (StringMatcher.Compare(name, "kerberosservicekdc") == 0)
				{ value = I; return true; }
			else if (StringMatcher.Compare(name, "kerberosservicerealm") == 0)
				{ value = aav; return true; }
			else if (StringMatcher.Compare(name, "kerberosspn") == 0)
				{ value = c; return true; }
			else if (StringMatcher.Compare(name, "kerberosticketcache") == 0)
				{ value = aaw; return true; }
			else if (StringMatcher.Compare(name, "kerberosuser") == 0)
				{ value = z; return true; }
			else if (StringMatcher.Compare(name, "limitkeysize") == 0)
				{ value = aax; return true; }
			else if (StringMatcher.Compare(name, "location") == 0)
				{ value = xy; return true; }
			else if (StringMatcher.Compare(name, "logfile") == 0)
				{ value = xx; return true; }
			else if (StringMatcher.Compare(name, "logmodules") == 0)
				{ value = xn; return true; }
			else if (StringMatcher.Compare(name, "mapbiginttovarchar") == 0)
				{ value = aay; return true; }
			else if (StringMatcher.Compare(name, "maptoint") == 0)
				{ value = aaz; return true; }
			else if (StringMatcher.Compare(name, "maptolongvarchar") == 0)
				{ value = xB; return true; }
			else if (StringMatcher.Compare(name, "maptowvarchar") == 0)
				{ value = aba; return true; }
			else if (StringMatcher.Compare(name, "maximumcolumnsize") == 0)
				{ value = s; return true; }
			else if (StringMatcher.Compare(name, "maxlogfilecount") == 0)
				{ value = h; return true; }
			else if (StringMatcher.Compare(name, "maxlogfilesize") == 0)
				{ value = xq; return true; }
			else if (StringMatcher.Compare(name, "maxrows") == 0)
				{ value = t; return true; }
			else if (StringMatcher.Compare(name, "oauthaccesstoken") == 0)
				{ value = xe; return true; }
			else if (StringMatcher.Compare(name, "oauthclientid") == 0)
				{ value = xH; return true; }
			else if (StringMatcher.Compare(name, "oauthclientsecret") == 0)
				{ value = xd; return true; }
			else if (StringMatcher.Compare(name, "oauthexpiresin") == 0)
				{ value = xW; return true; }
			else if (StringMatcher.Compare(name, "oauthgranttype") == 0)
				{ value = xj; return true; }
			else if (StringMatcher.Compare(name, "oauthjwtcert") == 0)
				{ value = xm; return true; }
			else if (StringMatcher.Compare(name, "oauthjwtcertpassword") == 0)
				{ value = xa; return true; }
			else if (StringMatcher.Compare(name, "oauthjwtcerttype") == 0)
				{ value = xK; return true; }
			else if (StringMatcher.Compare(name, "oauthjwtissuer") == 0)
				{ value = xr; return true; }
			else if (StringMatcher.Compare(name, "oauthrefreshtoken") == 0)
				{ value = xl; return true; }
			else if (StringMatcher.Compare(name, "oauthsettingslocation") == 0)
				{ value = xp; return true; }
			else if (StringMatcher.Compare(name, "oauthtokentimestamp") == 0)
				{ value = xF; return true; }
			else if (StringMatcher.Compare(name, "oauthverifier") == 0)
				{ value = xu; return true; }
			else if (StringMatcher.Compare(name, "offline") == 0)
				{ value = f; return true; }
			else if (StringMatcher.Compare(name, "other") == 0)
				{ value = xS; return true; }
			else if (StringMatcher.Compare(name, "pagesize") == 0)
				{ value = G; return true; }
			else if (StringMatcher.Compare(name, "password") == 0)
				{ value = xT; return true; }
			else if (StringMatcher.Compare(name, "proxyauthscheme") == 0)
				{ value = xo; return true; }
			else if (StringMatcher.Compare(name, "proxyautodetect") == 0)
				{ value = abb; return true; }
			else if (StringMatcher.Compare(name, "proxyexceptions") == 0)
				{ value = xI; return true; }
			else if (StringMatcher.Compare(name, "proxypassword") == 0)
				{ value = xv; return true; }
			else if (StringMatcher.Compare(name, "proxyport") == 0)
				{ value = abc; return true; }
			else if (StringMatcher.Compare(name, "proxyserver") == 0)
				{ value = xc; return true; }
			else if (StringMatcher.Compare(name, "proxyssltype") == 0)
				{ value = xg; return true; }
			else if (StringMatcher.Compare(name, "proxyuser") == 0)
				{ value = xz; return true; }
			else if (StringMatcher.Compare(name, "pseudocolumns") == 0)
				{ value = ny; return true; }
			else if (StringMatcher.Compare(name, "readonly") == 0)
				{ value = abd; return true; }
			else if (StringMatcher.Compare(name, "rtk") == 0)
				{ value = nx; return true; }
			else if (StringMatcher.Compare(name, "schema") == 0)
				{ value = nn; return true; }
			else if (StringMatcher.Compare(name, "scope") == 0)
				{ value = nB; return true; }
			else if (StringMatcher.Compare(name, "sharepointedition") == 0)
				{ value = nq; return true; }
			else if (StringMatcher.Compare(name, "showhiddencolumns") == 0)
				{ value = J; return true; }
			else if (StringMatcher.Compare(name, "showpredefinedcolumns") == 0)
				{ value = b; return true; }
			else if (StringMatcher.Compare(name, "showversionviews") == 0)
				{ value = abe; return true; }
			else if (StringMatcher.Compare(name, "sslclientcert") == 0)
				{ value = ne; return true; }
			else if (StringMatcher.Compare(name, "sslclientcertpassword") == 0)
				{ value = nH; return true; }
			else if (StringMatcher.Compare(name, "sslclientcertsubject") == 0)
				{ value = nd; return true; }
			else if (StringMatcher.Compare(name, "sslclientcerttype") == 0)
				{ value = nW; return true; }
			else if (StringMatcher.Compare(name, "sslservercert") == 0)
				{ value = nj; return true; }
			else if (StringMatcher.Compare(name, "ssodomain") == 0)
				{ value = nm; return true; }
			else if (StringMatcher.Compare(name, "ssologinurl") == 0)
				{ value = na; return true; }
			else if (StringMatcher.Compare(name, "ssoproperties") == 0)
				{ value = nK; return true; }
			else if (StringMatcher.Compare(name, "state") == 0)
				{ value = nr; return true; }
			else if (StringMatcher.Compare(name, "stsurl") == 0)
				{ value = nl; return true; }
			else if (StringMatcher.Compare(name, "tables") == 0)
				{ value = np; return true; }
			else if (StringMatcher.Compare(name, "timeout") == 0)
				{ value = abf; return true; }
			else if (StringMatcher.Compare(name, "uppercaseidentifiers") == 0)
				{ value = abg; return true; }
			else if (StringMatcher.Compare(name, "url") == 0)
				{ value = nF; return true; }
			else if (StringMatcher.Compare(name, "usedisplaynames") == 0)
				{ value = abh; return true; }
			else if (StringMatcher.Compare(name, "useentitytypename") == 0)
				{ value = abi; return true; }
			else if (StringMatcher.Compare(name, "usentlmv1") == 0)
				{ value = abj; return true; }
			else if (StringMatcher.Compare(name, "user") == 0)
				{ value = nu; return true; }
			else if (StringMatcher.Compare(name, "userdefinedviews") == 0)
				{ value = nS; return true; }
			else if (StringMatcher.Compare(name, "usesimplenames") == 0)
				{ value = D; return true; }
			else if (StringMatcher.Compare(name, "verbosity") == 0)
				{ value = nT; return true; }
			else if (StringMatcher.Compare(name, "views") == 0)
				{ value = no; return true; }
			else
				return false;
		}
	}
}

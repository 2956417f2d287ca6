/*
 * Maps a connection option name to the value of the matching field of this ConnectionDefaults
 * instance, as the override of ProviderOptionsBase.TryGetOption. The name is tested against a
 * fixed list of 107 lowercase option names in alphabetical order, each tied to one field. The
 * first test where StringUtil.Compare returns zero stores that field in the out parameter and
 * returns true at once. A name that matches none of them yields null and false. The method only
 * reads fields and changes no state, so it can be called in any order relative to other members.
 */
namespace SalesforceConnector {
	internal sealed partial class ConnectionDefaults : ProviderOptionsBase {
		/// <summary>
		/// Callers use the boolean result, not the out value, to tell an unknown name apart from a
		/// known option whose field holds null. Both cases can leave value null, but only a known
		/// name returns true. Lookup is a linear scan. A name near the end of the list, or one that
		/// matches nothing, goes through up to all 107 comparisons.
		/// </summary>
		public override bool TryGetOption(string name, out object value) {
			// The out parameter must be assigned on every path, and the final return false leaves
			// it untouched. Clearing it first means a caller that ignores the result still sees
			// null for an unrecognised name, rather than a value left over from an earlier match.
			value = null;
			// Each line compares the incoming name with one lowercase literal and returns on the
			// first hit, so at most one field is ever read per call. Whether a mixed-case or null
			// name can match is decided by StringUtil.Compare, not here. For example, "allornone"
			// matches on this first comparison, which sets value to F and returns true.
			if (StringUtil.Compare(name, "allornone") == 0) { value = F; return true; }
			if (StringUtil.Compare(name, "apiversion") == 0) { value = S; return true; }
			if (StringUtil.Compare(name, "archivemode") == 0) { value = G; return true; }
			if (StringUtil.Compare(name, "authscheme") == 0) { value = X; return true; }
			if (StringUtil.Compare(name, "autocache") == 0) { value = U; return true; }
			if (StringUtil.Compare(name, "browsableschemas") == 0) { value = Y; return true; }
			// The literals are kept in alphabetical order, so a new option belongs at its sorted
			// place. Because every branch returns immediately, a second line with a literal
			// already used above it could never be reached. Only the earlier line would take
			// effect.
			if (StringUtil.Compare(name, "bulkapiconcurrencymode") == 0) { value = ns; return true; }
			if (StringUtil.Compare(name, "bulkapiversion") == 0) { value = L; return true; }
			if (StringUtil.Compare(name, "bulkpollinginterval") == 0) { value = H; return true; }
			if (StringUtil.Compare(name, "bulkquerytimeout") == 0) { value = I; return true; }
			if (StringUtil.Compare(name, "bulkuploadlimit") == 0) { value = nu; return true; }
			if (StringUtil.Compare(name, "cacheconnection") == 0) { value = A; return true; }
			if (StringUtil.Compare(name, "cachedriver") == 0) { value = c; return true; }
			if (StringUtil.Compare(name, "cachelocation") == 0) { value = nv; return true; }
			if (StringUtil.Compare(name, "cachemetadata") == 0) { value = nx; return true; }
			if (StringUtil.Compare(name, "cacheprovider") == 0) { value = t; return true; }
			if (StringUtil.Compare(name, "cachetolerance") == 0) { value = p; return true; }
			if (StringUtil.Compare(name, "callbackurl") == 0) { value = ny; return true; }
			if (StringUtil.Compare(name, "continueonalterexception") == 0) { value = nz; return true; }
			if (StringUtil.Compare(name, "credentialslocation") == 0) { value = oe; return true; }
			if (StringUtil.Compare(name, "defaultdomain") == 0) { value = v; return true; }
			if (StringUtil.Compare(name, "enableforeignkeydetection") == 0) { value = e; return true; }
			if (StringUtil.Compare(name, "exposeconceptualentities") == 0) { value = of; return true; }
			if (StringUtil.Compare(name, "filterscope") == 0) { value = r; return true; }
			if (StringUtil.Compare(name, "firewallpassword") == 0) { value = d; return true; }
			if (StringUtil.Compare(name, "firewallport") == 0) { value = oi; return true; }
			if (StringUtil.Compare(name, "firewallserver") == 0) { value = J; return true; }
			if (StringUtil.Compare(name, "firewalltype") == 0) { value = u; return true; }
			if (StringUtil.Compare(name, "firewalluser") == 0) { value = ok; return true; }
			if (StringUtil.Compare(name, "includedualtable") == 0) { value = b; return true; }
			if (StringUtil.Compare(name, "includemetadatadescription") == 0) { value = Q; return true; }
			if (StringUtil.Compare(name, "includereports") == 0) { value = os; return true; }
			if (StringUtil.Compare(name, "initiateoauth") == 0) { value = pe; return true; }
			if (StringUtil.Compare(name, "limitkeysize") == 0) { value = pi; return true; }
			// Names that share a tail, such as "location" here and "cachelocation" above, are
			// separate entries. Each one is tested as a whole literal through its own comparison.
			if (StringUtil.Compare(name, "location") == 0) { value = pj; return true; }
			if (StringUtil.Compare(name, "logfile") == 0) { value = B; return true; }
			if (StringUtil.Compare(name, "loginurl") == 0) { value = o; return true; }
			if (StringUtil.Compare(name, "logmodules") == 0) { value = N; return true; }
			if (StringUtil.Compare(name, "mapbiginttovarchar") == 0) { value = pl; return true; }
			if (StringUtil.Compare(name, "maptoint") == 0) { value = pn; return true; }
			if (StringUtil.Compare(name, "maptolongvarchar") == 0) { value = z; return true; }
			if (StringUtil.Compare(name, "maptowvarchar") == 0) { value = m; return true; }
			if (StringUtil.Compare(name, "maximumcolumnsize") == 0) { value = pq; return true; }
			if (StringUtil.Compare(name, "maxlogfilecount") == 0) { value = W; return true; }
			if (StringUtil.Compare(name, "maxlogfilesize") == 0) { value = XS; return true; }
			if (StringUtil.Compare(name, "maxrows") == 0) { value = O; return true; }
			// The oauth-prefixed names from here through "oauthverifier" each map to a different
			// field. Inserting a line in this run does not change which field any existing name
			// returns.
			if (StringUtil.Compare(name, "oauthaccesstoken") == 0) { value = XX; return true; }
			if (StringUtil.Compare(name, "oauthaccesstokenurl") == 0) { value = XY; return true; }
			if (StringUtil.Compare(name, "oauthauthorizationurl") == 0) { value = XF; return true; }
			if (StringUtil.Compare(name, "oauthclientid") == 0) { value = XL; return true; }
			if (StringUtil.Compare(name, "oauthclientsecret") == 0) { value = XH; return true; }
			if (StringUtil.Compare(name, "oauthexpiresin") == 0) { value = XI; return true; }
			if (StringUtil.Compare(name, "oauthgranttype") == 0) { value = XA; return true; }
			if (StringUtil.Compare(name, "oauthjwtcert") == 0) { value = Xc; return true; }
			if (StringUtil.Compare(name, "oauthjwtcertpassword") == 0) { value = Xw; return true; }
			if (StringUtil.Compare(name, "oauthjwtcertsubject") == 0) { value = Xt; return true; }
			if (StringUtil.Compare(name, "oauthjwtcerttype") == 0) { value = XK; return true; }
			if (StringUtil.Compare(name, "oauthjwtissuer") == 0) { value = XM; return true; }
			if (StringUtil.Compare(name, "oauthjwtsubject") == 0) { value = Xv; return true; }
			if (StringUtil.Compare(name, "oauthrefreshtoken") == 0) { value = Xr; return true; }
			if (StringUtil.Compare(name, "oauthserverurl") == 0) { value = Xd; return true; }
			if (StringUtil.Compare(name, "oauthsettingslocation") == 0) { value = XJ; return true; }
			if (StringUtil.Compare(name, "oauthtokentimestamp") == 0) { value = Xu; return true; }
			if (StringUtil.Compare(name, "oauthverifier") == 0) { value = XP; return true; }
			if (StringUtil.Compare(name, "offline") == 0) { value = ps; return true; }
			if (StringUtil.Compare(name, "other") == 0) { value = XQ; return true; }
			if (StringUtil.Compare(name, "password") == 0) { value = XE; return true; }
			if (StringUtil.Compare(name, "pkceverifier") == 0) { value = XG; return true; }
			if (StringUtil.Compare(name, "proxyauthscheme") == 0) { value = XB; return true; }
			if (StringUtil.Compare(name, "proxyautodetect") == 0) { value = px; return true; }
			if (StringUtil.Compare(name, "proxyexceptions") == 0) { value = Xo; return true; }
			if (StringUtil.Compare(name, "proxypassword") == 0) { value = XN; return true; }
			if (StringUtil.Compare(name, "proxyport") == 0) { value = V; return true; }
			if (StringUtil.Compare(name, "proxyserver") == 0) { value = Xz; return true; }
			if (StringUtil.Compare(name, "proxyssltype") == 0) { value = YS; return true; }
			if (StringUtil.Compare(name, "proxyuser") == 0) { value = YX; return true; }
			if (StringUtil.Compare(name, "pseudocolumns") == 0) { value = YY; return true; }
			if (StringUtil.Compare(name, "querypassthrough") == 0) { value = T; return true; }
			if (StringUtil.Compare(name, "readonly") == 0) { value = py; return true; }
			if (StringUtil.Compare(name, "removebomcharacter") == 0) { value = R; return true; }
			if (StringUtil.Compare(name, "removeprivatechar") == 0) { value = y; return true; }
			if (StringUtil.Compare(name, "replaceinvalidutf8chars") == 0) { value = pz; return true; }
			if (StringUtil.Compare(name, "reportexactpicklistlength") == 0) { value = qb; return true; }
			// The field name is used here exactly as it stands. Renaming a literal changes which
			// external name reaches that field, while the field itself stays the same.
			if (StringUtil.Compare(name, "rtk") == 0) { value = YF; return true; }
			if (StringUtil.Compare(name, "securitytoken") == 0) { value = YL; return true; }
			if (StringUtil.Compare(name, "serversideaggregation") == 0) { value = qg; return true; }
			if (StringUtil.Compare(name, "sessiontimeout") == 0) { value = YH; return true; }
			if (StringUtil.Compare(name, "skipformulafields") == 0) { value = qh; return true; }
			if (StringUtil.Compare(name, "skippicklisttranslation") == 0) { value = YI; return true; }
			if (StringUtil.Compare(name, "sortcolumns") == 0) { value = n; return true; }
			if (StringUtil.Compare(name, "sslservercert") == 0) { value = YA; return true; }
			if (StringUtil.Compare(name, "ssoexchangeurl") == 0) { value = Yc; return true; }
			if (StringUtil.Compare(name, "ssologinurl") == 0) { value = Yw; return true; }
			if (StringUtil.Compare(name, "ssoproperties") == 0) { value = Yt; return true; }
			if (StringUtil.Compare(name, "tables") == 0) { value = YK; return true; }
			// Worked example: for "timeout", the 95 comparisons above all fail, and this one
			// returns zero. The method then stores f in value and returns true without testing the
			// 11 names below it.
			if (StringUtil.Compare(name, "timeout") == 0) { value = f; return true; }
			if (StringUtil.Compare(name, "translatepicklistfields") == 0) { value = qo; return true; }
			if (StringUtil.Compare(name, "uppercaseidentifiers") == 0) { value = qz; return true; }
			if (StringUtil.Compare(name, "usebulkapi") == 0) { value = ra; return true; }
			if (StringUtil.Compare(name, "usedisplaynames") == 0) { value = GF; return true; }
			if (StringUtil.Compare(name, "user") == 0) { value = YM; return true; }
			if (StringUtil.Compare(name, "userdefinedviews") == 0) { value = Yv; return true; }
			if (StringUtil.Compare(name, "usesandbox") == 0) { value = GG; return true; }
			if (StringUtil.Compare(name, "usetoolingapi") == 0) { value = GU; return true; }
			if (StringUtil.Compare(name, "verbosity") == 0) { value = Yr; return true; }
			if (StringUtil.Compare(name, "views") == 0) { value = Yd; return true; }
			// This is the last of the 107 comparisons. A new option added after
			// "waitforbulkresults" in sorted order would go between this line and the return
			// below.
			if (StringUtil.Compare(name, "waitforbulkresults") == 0) { value = GX; return true; }
			// This is reached only when no literal matched. The value remains the null set at the
			// start, so callers must check the false result rather than rely on a default value.
			return false;
		}
	}
}

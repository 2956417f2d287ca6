/*
 * Fills in default connection options. For each option name it checks whether the collection
 * already holds that key and, only if it does not, calls B with the name and the string form of a
 * field of this object. Entries already present are never changed, so values the caller supplied
 * win over the defaults. Every check is independent and runs in a fixed order, and no block reads
 * the outcome of another.
 */
using SalesforceConnector;

namespace SalesforceConnector
{
	internal sealed partial class ConnectionDefaults : OptionNameTranslator
	{
		/// <summary>
		/// The collection is not null-checked; a null argument makes the first ContainsKey call
		/// throw NullReferenceException before anything is added.
		/// </summary>
		public override void AddMissingProperties(PropertyCollection properties)
		{
			// The name given to ContainsKey goes through DataUtils.ss, while the name given to B
			// goes through DataUtils.sv. Both start from the same literal, so keeping the two
			// literals in each block identical is what ties the presence test to the insertion.
			bool flag = properties.ContainsKey(DataUtils.ss("AllOrNone"));
			if (!flag)
			{
				// ToString is called on the field only when the key is missing. If that field is a
				// null reference at that moment, the call throws and every later key stays
				// unfilled.
				properties.B(DataUtils.sv("AllOrNone"), this.F.ToString());
			}
			// The same flag variable is reassigned for every block, so each decision rests only on
			// its own key.
			flag = properties.ContainsKey(DataUtils.ss("APIVersion"));
			if (!flag)
			{
				properties.B(DataUtils.sv("APIVersion"), this.S.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ArchiveMode"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ArchiveMode"), this.G.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("AuthScheme"));
			if (!flag)
			{
				properties.B(DataUtils.sv("AuthScheme"), this.X.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("AutoCache"));
			if (!flag)
			{
				properties.B(DataUtils.sv("AutoCache"), this.U.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("BrowsableSchemas"));
			if (!flag)
			{
				properties.B(DataUtils.sv("BrowsableSchemas"), this.Y.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("BulkAPIConcurrencyMode"));
			if (!flag)
			{
				properties.B(DataUtils.sv("BulkAPIConcurrencyMode"), this.ns.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("BulkAPIVersion"));
			if (!flag)
			{
				properties.B(DataUtils.sv("BulkAPIVersion"), this.L.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("BulkPollingInterval"));
			if (!flag)
			{
				properties.B(DataUtils.sv("BulkPollingInterval"), this.H.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("BulkQueryTimeout"));
			if (!flag)
			{
				properties.B(DataUtils.sv("BulkQueryTimeout"), this.I.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("BulkUploadLimit"));
			if (!flag)
			{
				properties.B(DataUtils.sv("BulkUploadLimit"), this.nu.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CacheConnection"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CacheConnection"), this.A.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CacheDriver"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CacheDriver"), this.c.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CacheLocation"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CacheLocation"), this.nv.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CacheMetadata"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CacheMetadata"), this.nx.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CacheProvider"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CacheProvider"), this.t.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CacheTolerance"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CacheTolerance"), this.p.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CallbackURL"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CallbackURL"), this.ny.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ContinueOnAlterException"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ContinueOnAlterException"), this.nz.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("CredentialsLocation"));
			if (!flag)
			{
				properties.B(DataUtils.sv("CredentialsLocation"), this.oe.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("DefaultDomain"));
			if (!flag)
			{
				properties.B(DataUtils.sv("DefaultDomain"), this.v.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("EnableForeignKeyDetection"));
			if (!flag)
			{
				properties.B(DataUtils.sv("EnableForeignKeyDetection"), this.e.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ExposeConceptualEntities"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ExposeConceptualEntities"), this.of.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("FilterScope"));
			if (!flag)
			{
				properties.B(DataUtils.sv("FilterScope"), this.r.ToString());
			}
			// Each firewall key is tested on its own, so a caller who sets only some of them still
			// gets defaults for the rest.
			flag = properties.ContainsKey(DataUtils.ss("FirewallPassword"));
			if (!flag)
			{
				properties.B(DataUtils.sv("FirewallPassword"), this.d.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("FirewallPort"));
			if (!flag)
			{
				properties.B(DataUtils.sv("FirewallPort"), this.oi.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("FirewallServer"));
			if (!flag)
			{
				properties.B(DataUtils.sv("FirewallServer"), this.J.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("FirewallType"));
			if (!flag)
			{
				properties.B(DataUtils.sv("FirewallType"), this.u.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("FirewallUser"));
			if (!flag)
			{
				properties.B(DataUtils.sv("FirewallUser"), this.ok.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("IncludeDualTable"));
			if (!flag)
			{
				properties.B(DataUtils.sv("IncludeDualTable"), this.b.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("IncludeMetadataDescription"));
			if (!flag)
			{
				properties.B(DataUtils.sv("IncludeMetadataDescription"), this.Q.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("IncludeReports"));
			if (!flag)
			{
				properties.B(DataUtils.sv("IncludeReports"), this.os.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("InitiateOAuth"));
			if (!flag)
			{
				properties.B(DataUtils.sv("InitiateOAuth"), this.pe.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("LimitKeySize"));
			if (!flag)
			{
				properties.B(DataUtils.sv("LimitKeySize"), this.pi.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Location"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Location"), this.pj.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Logfile"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Logfile"), this.B.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("LoginURL"));
			if (!flag)
			{
				properties.B(DataUtils.sv("LoginURL"), this.o.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("LogModules"));
			if (!flag)
			{
				properties.B(DataUtils.sv("LogModules"), this.N.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MapBigintToVarchar"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MapBigintToVarchar"), this.pl.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MapToInt"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MapToInt"), this.pn.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MapToLongVarchar"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MapToLongVarchar"), this.z.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MapToWVarchar"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MapToWVarchar"), this.m.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MaximumColumnSize"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MaximumColumnSize"), this.pq.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MaxLogFileCount"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MaxLogFileCount"), this.W.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MaxLogFileSize"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MaxLogFileSize"), this.XS.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("MaxRows"));
			if (!flag)
			{
				properties.B(DataUtils.sv("MaxRows"), this.O.ToString());
			}
			// The OAuth keys are also checked one by one. Supplying, for example, only an access
			// token still lets the client, JWT and URL keys receive their defaults.
			flag = properties.ContainsKey(DataUtils.ss("OAuthAccessToken"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthAccessToken"), this.XX.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthAccessTokenURL"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthAccessTokenURL"), this.XY.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthAuthorizationURL"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthAuthorizationURL"), this.XF.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthClientId"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthClientId"), this.XL.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthClientSecret"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthClientSecret"), this.XH.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthExpiresIn"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthExpiresIn"), this.XI.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthGrantType"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthGrantType"), this.XA.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthJWTCert"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthJWTCert"), this.Xc.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthJWTCertPassword"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthJWTCertPassword"), this.Xw.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthJWTCertSubject"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthJWTCertSubject"), this.Xt.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthJWTCertType"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthJWTCertType"), this.XK.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthJWTIssuer"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthJWTIssuer"), this.XM.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthJWTSubject"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthJWTSubject"), this.Xv.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthRefreshToken"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthRefreshToken"), this.Xr.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthServerURL"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthServerURL"), this.Xd.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthSettingsLocation"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthSettingsLocation"), this.XJ.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthTokenTimestamp"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthTokenTimestamp"), this.Xu.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("OAuthVerifier"));
			if (!flag)
			{
				properties.B(DataUtils.sv("OAuthVerifier"), this.XP.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Offline"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Offline"), this.ps.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Other"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Other"), this.XQ.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Password"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Password"), this.XE.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("PKCEVerifier"));
			if (!flag)
			{
				properties.B(DataUtils.sv("PKCEVerifier"), this.XG.ToString());
			}
			// The proxy keys follow the same rule: any subset supplied by the caller is kept and
			// only the absent ones are filled.
			flag = properties.ContainsKey(DataUtils.ss("ProxyAuthScheme"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyAuthScheme"), this.XB.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxyAutoDetect"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyAutoDetect"), this.px.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxyExceptions"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyExceptions"), this.Xo.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxyPassword"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyPassword"), this.XN.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxyPort"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyPort"), this.V.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxyServer"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyServer"), this.Xz.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxySSLType"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxySSLType"), this.YS.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ProxyUser"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ProxyUser"), this.YX.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("PseudoColumns"));
			if (!flag)
			{
				properties.B(DataUtils.sv("PseudoColumns"), this.YY.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss(""));
			if (!flag)
			{
				properties.B(DataUtils.sv(""), this.T.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Readonly"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Readonly"), this.py.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("RemoveBOMCharacter"));
			if (!flag)
			{
				properties.B(DataUtils.sv("RemoveBOMCharacter"), this.R.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("RemovePrivateChar"));
			if (!flag)
			{
				properties.B(DataUtils.sv("RemovePrivateChar"), this.y.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ReplaceInvalidUTF8Chars"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ReplaceInvalidUTF8Chars"), this.pz.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ReportExactPicklistLength"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ReportExactPicklistLength"), this.qb.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("RTK"));
			if (!flag)
			{
				properties.B(DataUtils.sv("RTK"), this.YF.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SecurityToken"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SecurityToken"), this.YL.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("ServerSideAggregation"));
			if (!flag)
			{
				properties.B(DataUtils.sv("ServerSideAggregation"), this.qg.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SessionTimeout"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SessionTimeout"), this.YH.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SkipFormulaFields"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SkipFormulaFields"), this.qh.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SkipPickListTranslation"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SkipPickListTranslation"), this.YI.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SortColumns"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SortColumns"), this.n.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SSLServerCert"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SSLServerCert"), this.YA.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SSOExchangeUrl"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SSOExchangeUrl"), this.Yc.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SSOLoginURL"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SSOLoginURL"), this.Yw.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("SSOProperties"));
			if (!flag)
			{
				properties.B(DataUtils.sv("SSOProperties"), this.Yt.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Tables"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Tables"), this.YK.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Timeout"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Timeout"), this.f.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("TranslatePickListFields"));
			if (!flag)
			{
				properties.B(DataUtils.sv("TranslatePickListFields"), this.qo.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("UpperCaseIdentifiers"));
			if (!flag)
			{
				properties.B(DataUtils.sv("UpperCaseIdentifiers"), this.qz.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("UseBulkAPI"));
			if (!flag)
			{
				properties.B(DataUtils.sv("UseBulkAPI"), this.ra.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("UseDisplayNames"));
			if (!flag)
			{
				properties.B(DataUtils.sv("UseDisplayNames"), this.GF.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("User"));
			if (!flag)
			{
				properties.B(DataUtils.sv("User"), this.YM.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("UserDefinedViews"));
			if (!flag)
			{
				properties.B(DataUtils.sv("UserDefinedViews"), this.Yv.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("UseSandbox"));
			if (!flag)
			{
				properties.B(DataUtils.sv("UseSandbox"), this.GG.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("UseToolingAPI"));
			if (!flag)
			{
				properties.B(DataUtils.sv("UseToolingAPI"), this.GU.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Verbosity"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Verbosity"), this.Yr.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("Views"));
			if (!flag)
			{
				properties.B(DataUtils.sv("Views"), this.Yd.ToString());
			}
			flag = properties.ContainsKey(DataUtils.ss("WaitForBulkResults"));
			if (!flag)
			{
				// An option without its own check-and-insert block in this method never gets a
				// default from it, so a new option needs a new block.
				properties.B(DataUtils.sv("WaitForBulkResults"), this.GX.ToString());
			}
		}
	}
}

/*
 * Fills in defaults for connection settings the caller left out. For each property name, the
 * method checks the settings collection and writes the ToString of a matching member only when the
 * check finds nothing. A key the check finds keeps the caller's value, because no write happens
 * for it. The tests run one after another in a fixed order with no early exit, and one flag
 * variable is reused for every test.
 */
namespace ruo240C
{
	internal sealed partial class vY : vi
	{
		/// <summary>
		/// The presence test passes each name through UK.Ea, while the write passes it through
		/// UK.EL. A new setting therefore needs both calls with the same name and a member to
		/// supply its value. Every supplying member must be non-null here: ToString on a null
		/// reference throws NullReferenceException, which ends the method and leaves all later
		/// names without defaults.
		/// </summary>
		public override void l(KtB settings)
		{
			bool found = settings.ContainsKey(UK.Ea("ApplicationIntent"));
			if (!found)
			{
				// Worked case: if settings already holds ApplicationIntent, this block is skipped
				// and the caller's entry stays as it is; if not, the string from zp.ToString() is
				// stored under that name.
				settings.O(UK.EL("ApplicationIntent"), zp.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ApplicationName"));
			if (!found)
			{
				settings.O(UK.EL("ApplicationName"), v.ToString());
			}

			found = settings.ContainsKey(UK.Ea("AuthScheme"));
			if (!found)
			{
				settings.O(UK.EL("AuthScheme"), G.ToString());
			}

			found = settings.ContainsKey(UK.Ea("AutoCache"));
			if (!found)
			{
				// Values are stored as text whatever the member's type: a bool member writes True
				// or False with a leading capital, and an int member holding 5000 writes the
				// string 5000.
				settings.O(UK.EL("AutoCache"), E.ToString());
			}

			found = settings.ContainsKey(UK.Ea("AzureEnvironment"));
			if (!found)
			{
				settings.O(UK.EL("AzureEnvironment"), zr.ToString());
			}

			found = settings.ContainsKey(UK.Ea("AzureTenant"));
			if (!found)
			{
				settings.O(UK.EL("AzureTenant"), R.ToString());
			}

			// Each block stands alone. A caller who sets BatchMode but not BatchSize keeps their
			// BatchMode and gets BatchSize filled from B, so related settings can mix caller and
			// default values.
			found = settings.ContainsKey(UK.Ea("BatchMode"));
			if (!found)
			{
				settings.O(UK.EL("BatchMode"), zu.ToString());
			}

			found = settings.ContainsKey(UK.Ea("BatchSize"));
			if (!found)
			{
				settings.O(UK.EL("BatchSize"), B.ToString());
			}

			found = settings.ContainsKey(UK.Ea("BrowsableSchemas"));
			if (!found)
			{
				settings.O(UK.EL("BrowsableSchemas"), zw.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CacheConnection"));
			if (!found)
			{
				settings.O(UK.EL("CacheConnection"), t.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CacheDriver"));
			if (!found)
			{
				settings.O(UK.EL("CacheDriver"), O.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CacheLocation"));
			if (!found)
			{
				settings.O(UK.EL("CacheLocation"), a.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CacheMetadata"));
			if (!found)
			{
				settings.O(UK.EL("CacheMetadata"), d.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CacheProvider"));
			if (!found)
			{
				settings.O(UK.EL("CacheProvider"), U.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CacheTolerance"));
			if (!found)
			{
				settings.O(UK.EL("CacheTolerance"), zy.ToString());
			}

			found = settings.ContainsKey(UK.Ea("CallbackURL"));
			if (!found)
			{
				settings.O(UK.EL("CallbackURL"), m.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Database"));
			if (!found)
			{
				// Example: a collection holding only Server reaches this block without Database,
				// so Database is written from J, while the Server block further down finds its key
				// and leaves it unchanged.
				settings.O(UK.EL("Database"), J.ToString());
			}

			found = settings.ContainsKey(UK.Ea("DefaultDomain"));
			if (!found)
			{
				settings.O(UK.EL("DefaultDomain"), aaa.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Domain"));
			if (!found)
			{
				settings.O(UK.EL("Domain"), aab.ToString());
			}

			found = settings.ContainsKey(UK.Ea("EnableForeignKeyDetection"));
			if (!found)
			{
				settings.O(UK.EL("EnableForeignKeyDetection"), aac.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Encrypt"));
			if (!found)
			{
				settings.O(UK.EL("Encrypt"), aad.ToString());
			}

			found = settings.ContainsKey(UK.Ea("FirewallPassword"));
			if (!found)
			{
				// Passwords and other secrets are defaulted the same way as plain options,
				// straight from the member's ToString, with no separate handling in this method.
				settings.O(UK.EL("FirewallPassword"), i.ToString());
			}

			found = settings.ContainsKey(UK.Ea("FirewallPort"));
			if (!found)
			{
				settings.O(UK.EL("FirewallPort"), aae.ToString());
			}

			found = settings.ContainsKey(UK.Ea("FirewallServer"));
			if (!found)
			{
				settings.O(UK.EL("FirewallServer"), Y.ToString());
			}

			found = settings.ContainsKey(UK.Ea("FirewallType"));
			if (!found)
			{
				settings.O(UK.EL("FirewallType"), W.ToString());
			}

			found = settings.ContainsKey(UK.Ea("FirewallUser"));
			if (!found)
			{
				settings.O(UK.EL("FirewallUser"), x.ToString());
			}

			found = settings.ContainsKey(UK.Ea("IncludeDualTable"));
			if (!found)
			{
				settings.O(UK.EL("IncludeDualTable"), aaf.ToString());
			}

			found = settings.ContainsKey(UK.Ea("IncludeSystemSchemas"));
			if (!found)
			{
				settings.O(UK.EL("IncludeSystemSchemas"), aag.ToString());
			}

			found = settings.ContainsKey(UK.Ea("IncludeTableTypes"));
			if (!found)
			{
				settings.O(UK.EL("IncludeTableTypes"), q.ToString());
			}

			found = settings.ContainsKey(UK.Ea("InitiateOAuth"));
			if (!found)
			{
				settings.O(UK.EL("InitiateOAuth"), C.ToString());
			}

			found = settings.ContainsKey(UK.Ea("IntegratedSecurity"));
			if (!found)
			{
				settings.O(UK.EL("IntegratedSecurity"), j.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosKDC"));
			if (!found)
			{
				settings.O(UK.EL("KerberosKDC"), aah.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosKeytabFile"));
			if (!found)
			{
				settings.O(UK.EL("KerberosKeytabFile"), aai.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosRealm"));
			if (!found)
			{
				settings.O(UK.EL("KerberosRealm"), s.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosServiceKDC"));
			if (!found)
			{
				settings.O(UK.EL("KerberosServiceKDC"), aaj.ToString());
			}

			// The Kerberos names are checked independently, so supplying KerberosRealm without
			// KerberosServiceRealm still fills the second from z.
			found = settings.ContainsKey(UK.Ea("KerberosServiceRealm"));
			if (!found)
			{
				settings.O(UK.EL("KerberosServiceRealm"), z.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosSPN"));
			if (!found)
			{
				settings.O(UK.EL("KerberosSPN"), vH.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosTicketCache"));
			if (!found)
			{
				settings.O(UK.EL("KerberosTicketCache"), vv.ToString());
			}

			found = settings.ContainsKey(UK.Ea("KerberosUser"));
			if (!found)
			{
				settings.O(UK.EL("KerberosUser"), vG.ToString());
			}

			found = settings.ContainsKey(UK.Ea("LimitKeySize"));
			if (!found)
			{
				settings.O(UK.EL("LimitKeySize"), A.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Location"));
			if (!found)
			{
				settings.O(UK.EL("Location"), vK.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Logfile"));
			if (!found)
			{
				settings.O(UK.EL("Logfile"), vR.ToString());
			}

			found = settings.ContainsKey(UK.Ea("LogModules"));
			if (!found)
			{
				settings.O(UK.EL("LogModules"), vl.ToString());
			}

			// The four mapping flags are defaulted independently, so setting only MapToInt still
			// leaves MapBigintToVarchar, MapToLongVarchar and MapToWVarchar to be filled from V,
			// vN and h.
			found = settings.ContainsKey(UK.Ea("MapBigintToVarchar"));
			if (!found)
			{
				settings.O(UK.EL("MapBigintToVarchar"), V.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MapToInt"));
			if (!found)
			{
				settings.O(UK.EL("MapToInt"), T.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MapToLongVarchar"));
			if (!found)
			{
				settings.O(UK.EL("MapToLongVarchar"), vN.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MapToWVarchar"));
			if (!found)
			{
				settings.O(UK.EL("MapToWVarchar"), h.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MaximumColumnSize"));
			if (!found)
			{
				// Limits such as MaximumColumnSize, MaxLogFileCount and MaxRows are written as
				// strings of the member's value; a member holding 0 still produces an entry, the
				// string 0.
				settings.O(UK.EL("MaximumColumnSize"), aak.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MaxLogFileCount"));
			if (!found)
			{
				settings.O(UK.EL("MaxLogFileCount"), aal.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MaxLogFileSize"));
			if (!found)
			{
				settings.O(UK.EL("MaxLogFileSize"), vt.ToString());
			}

			found = settings.ContainsKey(UK.Ea("MaxRows"));
			if (!found)
			{
				settings.O(UK.EL("MaxRows"), aam.ToString());
			}

			found = settings.ContainsKey(UK.Ea("NTLMVersion"));
			if (!found)
			{
				settings.O(UK.EL("NTLMVersion"), vO.ToString());
			}

			// An explicit OAuthAccessToken doesn't exempt the rest of the OAuth group:
			// OAuthRefreshToken, OAuthClientId and the others are still written from their members
			// when missing.
			found = settings.ContainsKey(UK.Ea("OAuthAccessToken"));
			if (!found)
			{
				settings.O(UK.EL("OAuthAccessToken"), va.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthClientId"));
			if (!found)
			{
				settings.O(UK.EL("OAuthClientId"), vU.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthClientSecret"));
			if (!found)
			{
				settings.O(UK.EL("OAuthClientSecret"), vm.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthExpiresIn"));
			if (!found)
			{
				settings.O(UK.EL("OAuthExpiresIn"), vJ.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthGrantType"));
			if (!found)
			{
				settings.O(UK.EL("OAuthGrantType"), vF.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthJWTCert"));
			if (!found)
			{
				settings.O(UK.EL("OAuthJWTCert"), vE.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthJWTCertPassword"));
			if (!found)
			{
				settings.O(UK.EL("OAuthJWTCertPassword"), vP.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthJWTCertSubject"));
			if (!found)
			{
				settings.O(UK.EL("OAuthJWTCertSubject"), aan.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthJWTCertType"));
			if (!found)
			{
				// The this. qualifier on vY, vW, vx, vC, vB and vd keeps each name bound to the
				// instance member, because the same names also denote types here: the class itself
				// is vY, vW and vd are declared in this document, and vd implements vx, vC and vB.
				settings.O(UK.EL("OAuthJWTCertType"), this.vY.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthRefreshToken"));
			if (!found)
			{
				settings.O(UK.EL("OAuthRefreshToken"), this.vW.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthSettingsLocation"));
			if (!found)
			{
				settings.O(UK.EL("OAuthSettingsLocation"), this.vx.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthTokenTimestamp"));
			if (!found)
			{
				settings.O(UK.EL("OAuthTokenTimestamp"), this.vC.ToString());
			}

			found = settings.ContainsKey(UK.Ea("OAuthVerifier"));
			if (!found)
			{
				settings.O(UK.EL("OAuthVerifier"), this.vB.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Offline"));
			if (!found)
			{
				settings.O(UK.EL("Offline"), aao.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Other"));
			if (!found)
			{
				settings.O(UK.EL("Other"), this.vd.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Password"));
			if (!found)
			{
				settings.O(UK.EL("Password"), vs.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Port"));
			if (!found)
			{
				// Worked case: with no Port in settings and vq holding, say, 4000, Port is written
				// as the string 4000. Presence alone decides, so a caller's Port is kept whatever
				// its value.
				settings.O(UK.EL("Port"), vq.ToString());
			}

			// Like the firewall names above, the proxy names are filled one by one. A caller
			// giving ProxyServer alone still gets ProxyPort, ProxyUser and ProxyPassword written
			// from o, GR and Gv.
			found = settings.ContainsKey(UK.Ea("ProxyAuthScheme"));
			if (!found)
			{
				settings.O(UK.EL("ProxyAuthScheme"), vz.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxyAutoDetect"));
			if (!found)
			{
				settings.O(UK.EL("ProxyAutoDetect"), aap.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxyExceptions"));
			if (!found)
			{
				settings.O(UK.EL("ProxyExceptions"), GH.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxyPassword"));
			if (!found)
			{
				settings.O(UK.EL("ProxyPassword"), Gv.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxyPort"));
			if (!found)
			{
				settings.O(UK.EL("ProxyPort"), o.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxyServer"));
			if (!found)
			{
				settings.O(UK.EL("ProxyServer"), GG.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxySSLType"));
			if (!found)
			{
				settings.O(UK.EL("ProxySSLType"), GK.ToString());
			}

			found = settings.ContainsKey(UK.Ea("ProxyUser"));
			if (!found)
			{
				settings.O(UK.EL("ProxyUser"), GR.ToString());
			}

			found = settings.ContainsKey(UK.Ea(""));
			if (!found)
			{
				settings.O(UK.EL(""), u.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Readonly"));
			if (!found)
			{
				settings.O(UK.EL("Readonly"), aaq.ToString());
			}

			found = settings.ContainsKey(UK.Ea("RTK"));
			if (!found)
			{
				settings.O(UK.EL("RTK"), Gl.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Server"));
			if (!found)
			{
				settings.O(UK.EL("Server"), GN.ToString());
			}

			// The SSH group is defaulted even when UseSSH, checked later, is absent; nothing in
			// this method links one setting to another.
			found = settings.ContainsKey(UK.Ea("SSHAuthMode"));
			if (!found)
			{
				settings.O(UK.EL("SSHAuthMode"), Gt.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHClientCert"));
			if (!found)
			{
				settings.O(UK.EL("SSHClientCert"), GO.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHClientCertPassword"));
			if (!found)
			{
				settings.O(UK.EL("SSHClientCertPassword"), Ga.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHClientCertSubject"));
			if (!found)
			{
				settings.O(UK.EL("SSHClientCertSubject"), GU.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHClientCertType"));
			if (!found)
			{
				settings.O(UK.EL("SSHClientCertType"), Gm.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHPassword"));
			if (!found)
			{
				settings.O(UK.EL("SSHPassword"), GJ.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHPort"));
			if (!found)
			{
				settings.O(UK.EL("SSHPort"), GF.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHServer"));
			if (!found)
			{
				settings.O(UK.EL("SSHServer"), GE.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHServerFingerprint"));
			if (!found)
			{
				settings.O(UK.EL("SSHServerFingerprint"), GP.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSHUser"));
			if (!found)
			{
				settings.O(UK.EL("SSHUser"), Gi.ToString());
			}

			// SSL certificate names get defaults whether or not Encrypt was supplied; no block
			// here reads one setting to decide another.
			found = settings.ContainsKey(UK.Ea("SSLClientCert"));
			if (!found)
			{
				settings.O(UK.EL("SSLClientCert"), GY.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSLClientCertPassword"));
			if (!found)
			{
				settings.O(UK.EL("SSLClientCertPassword"), GW.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSLClientCertSubject"));
			if (!found)
			{
				settings.O(UK.EL("SSLClientCertSubject"), Gx.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSLClientCertType"));
			if (!found)
			{
				settings.O(UK.EL("SSLClientCertType"), GC.ToString());
			}

			found = settings.ContainsKey(UK.Ea("SSLServerCert"));
			if (!found)
			{
				settings.O(UK.EL("SSLServerCert"), GB.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Tables"));
			if (!found)
			{
				settings.O(UK.EL("Tables"), Gd.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Timeout"));
			if (!found)
			{
				settings.O(UK.EL("Timeout"), S.ToString());
			}

			found = settings.ContainsKey(UK.Ea("UpperCaseIdentifiers"));
			if (!found)
			{
				settings.O(UK.EL("UpperCaseIdentifiers"), L.ToString());
			}

			found = settings.ContainsKey(UK.Ea("User"));
			if (!found)
			{
				settings.O(UK.EL("User"), Gs.ToString());
			}

			found = settings.ContainsKey(UK.Ea("UseSSH"));
			if (!found)
			{
				settings.O(UK.EL("UseSSH"), I.ToString());
			}

			found = settings.ContainsKey(UK.Ea("Verbosity"));
			if (!found)
			{
				settings.O(UK.EL("Verbosity"), Gq.ToString());
			}

			// After this last block the method returns, and each name above that the check did not
			// find has had a value written through O.
			found = settings.ContainsKey(UK.Ea("Views"));
			if (!found)
			{
				settings.O(UK.EL("Views"), Gz.ToString());
			}
		}
	}
}

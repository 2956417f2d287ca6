/*
 * Fills in fallback values for connection settings. O walks a fixed list of setting names, sorted
 * case-insensitively. For each name the JAC collection b does not already hold, it stores the
 * string form of one matching field of this gZ instance. Entries the caller has already placed in
 * b are left as they are. A name counts as present only in the form LA.jo gives it, while new
 * entries are written under the form LA.jB gives. The method reads the instance fields and never
 * assigns to them.
 */
using System.Data.Common;

namespace dwo240f
{
	internal sealed partial class gZ : gh
	{
		/// <summary>
		/// Overrides gh.O. It runs the same test-then-insert step once per setting name, so a
		/// caller who loads its own values into b before calling keeps them and receives defaults
		/// only for the remaining names.
		/// </summary>
		public override void O(JAC b)
		{
			// The flag is recomputed before every step, so each ContainsKey result governs only
			// the insertion right after it. The lookup key is LA.jo applied to the name, not the
			// bare literal.
			bool flag = !b.ContainsKey(LA.jo("AccessKey"));
			if (flag)
			{
				// This is reached only when the lookup failed. The key written comes from LA.jB, a
				// different helper than the one used for the lookup, and U is turned into text by
				// its own ToString.
				b.j(LA.jB("AccessKey"), this.U.ToString());
			}
			// The same three-step pattern repeats for every name below. A new setting belongs at
			// its case-insensitive sorted position, with its own lookup, insert and field.
			flag = !b.ContainsKey(LA.jo("ApiKey"));
			if (flag)
			{
				b.j(LA.jB("ApiKey"), this.ra.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AuthKey"));
			if (flag)
			{
				// Fields are converted at the moment of insertion, so the text reflects whatever i
				// holds when O runs.
				b.j(LA.jB("AuthKey"), this.i.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AuthorizationHeaderPrefix"));
			if (flag)
			{
				b.j(LA.jB("AuthorizationHeaderPrefix"), this.v.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AuthScheme"));
			if (flag)
			{
				// If j is a null reference, ToString throws a NullReferenceException here. Every
				// later name then stays unfilled, while entries already added earlier in this call
				// remain in b.
				b.j(LA.jB("AuthScheme"), this.j.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AuthToken"));
			if (flag)
			{
				b.j(LA.jB("AuthToken"), this.H.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AutoCache"));
			if (flag)
			{
				// If rb is a bool, ToString yields "True" or "False" with a capital first letter,
				// and that is the text b then holds for this name.
				b.j(LA.jB("AutoCache"), this.rb.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSAccessKey"));
			if (flag)
			{
				// Each AWS-prefixed name is tested on its own. For example, a b that already holds
				// AWSRegion but lacks AWSRoleARN receives P's text and keeps its own region entry.
				b.j(LA.jB("AWSAccessKey"), this.X.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSCredentialsFile"));
			if (flag)
			{
				b.j(LA.jB("AWSCredentialsFile"), this.d.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSCredentialsFileProfile"));
			if (flag)
			{
				b.j(LA.jB("AWSCredentialsFileProfile"), this.R.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSExternalId"));
			if (flag)
			{
				b.j(LA.jB("AWSExternalId"), this.a.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSPrincipalARN"));
			if (flag)
			{
				b.j(LA.jB("AWSPrincipalARN"), this.S.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSRegion"));
			if (flag)
			{
				b.j(LA.jB("AWSRegion"), this.t.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSRoleARN"));
			if (flag)
			{
				b.j(LA.jB("AWSRoleARN"), this.P.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSSecretKey"));
			if (flag)
			{
				// No step here keeps related names consistent. AWSSecretKey can be filled from y
				// while an AWSAccessKey the caller supplied is left exactly as given.
				b.j(LA.jB("AWSSecretKey"), this.y.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSSessionToken"));
			if (flag)
			{
				b.j(LA.jB("AWSSessionToken"), this.w.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AWSWebIdentityToken"));
			if (flag)
			{
				b.j(LA.jB("AWSWebIdentityToken"), this.K.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AzureAccessKey"));
			if (flag)
			{
				// The Azure-prefixed run follows the same rule. Each of its names is checked
				// independently and paired with one field, starting with Q here.
				b.j(LA.jB("AzureAccessKey"), this.Q.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AzureEnvironment"));
			if (flag)
			{
				b.j(LA.jB("AzureEnvironment"), this.l.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AzureSharedAccessSignature"));
			if (flag)
			{
				b.j(LA.jB("AzureSharedAccessSignature"), this.f.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AzureStorageAccount"));
			if (flag)
			{
				b.j(LA.jB("AzureStorageAccount"), this.G.ToString());
			}
			flag = !b.ContainsKey(LA.jo("AzureTenant"));
			if (flag)
			{
				b.j(LA.jB("AzureTenant"), this.o.ToString());
			}
			flag = !b.ContainsKey(LA.jo("BackwardsCompatibilityMode"));
			if (flag)
			{
				// BackwardsCompatibilityMode takes c's text. If c is an enum, ToString gives the
				// member name rather than its number, unless the value matches no named member.
				b.j(LA.jB("BackwardsCompatibilityMode"), this.c.ToString());
			}
			flag = !b.ContainsKey(LA.jo("BatchSize"));
			if (flag)
			{
				// If re is an int, ToString uses the general format with the current culture's
				// sign, so 5000 becomes "5000" with no group separators and a negative value takes
				// that culture's negative sign.
				b.j(LA.jB("BatchSize"), this.re.ToString());
			}
			flag = !b.ContainsKey(LA.jo("BrowsableSchemas"));
			if (flag)
			{
				b.j(LA.jB("BrowsableSchemas"), this.N.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CacheConnection"));
			if (flag)
			{
				// The Cache-prefixed names are independent. Supplying CacheLocation in b does not
				// stop CacheConnection, CacheDriver, CacheProvider or the others from receiving
				// their own fields.
				b.j(LA.jB("CacheConnection"), this.M.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CacheDriver"));
			if (flag)
			{
				b.j(LA.jB("CacheDriver"), this.rj.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CacheLocation"));
			if (flag)
			{
				b.j(LA.jB("CacheLocation"), this.E.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CacheMetadata"));
			if (flag)
			{
				b.j(LA.jB("CacheMetadata"), this.rn.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CacheProvider"));
			if (flag)
			{
				b.j(LA.jB("CacheProvider"), this.Z.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CacheTolerance"));
			if (flag)
			{
				// CacheTolerance comes from rt. Whatever units rt is kept in, only its printed
				// form reaches b, with no conversion in this method.
				b.j(LA.jB("CacheTolerance"), this.rt.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CallbackURL"));
			if (flag)
			{
				// CallbackURL is filled from BU as plain text. No parsing or validation of the
				// address happens at this step.
				b.j(LA.jB("CallbackURL"), this.BU.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Charset"));
			if (flag)
			{
				b.j(LA.jB("Charset"), this.BB.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ClientCulture"));
			if (flag)
			{
				b.j(LA.jB("ClientCulture"), this.Bi.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CredentialsLocation"));
			if (flag)
			{
				b.j(LA.jB("CredentialsLocation"), this.Bv.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Culture"));
			if (flag)
			{
				// Culture and ClientCulture are separate keys backed by separate fields, Bj and
				// Bi, so one can be defaulted while the other comes from the caller.
				b.j(LA.jB("Culture"), this.Bj.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CustomHeaders"));
			if (flag)
			{
				b.j(LA.jB("CustomHeaders"), this.BH.ToString());
			}
			flag = !b.ContainsKey(LA.jo("CustomUrlParams"));
			if (flag)
			{
				b.j(LA.jB("CustomUrlParams"), this.BX.ToString());
			}
			flag = !b.ContainsKey(LA.jo("DataModel"));
			if (flag)
			{
				b.j(LA.jB("DataModel"), this.Bd.ToString());
			}
			flag = !b.ContainsKey(LA.jo("DataSource"));
			if (flag)
			{
				// DataSource gets BR's text only when the caller gave none. A caller-supplied
				// empty entry still counts as present, because only key presence is tested.
				b.j(LA.jB("DataSource"), this.BR.ToString());
			}
			flag = !b.ContainsKey(LA.jo("DefaultDomain"));
			if (flag)
			{
				b.j(LA.jB("DefaultDomain"), this.Ba.ToString());
			}
			flag = !b.ContainsKey(LA.jo("DirectoryRetrievalDepth"));
			if (flag)
			{
				b.j(LA.jB("DirectoryRetrievalDepth"), this.BS.ToString());
			}
			flag = !b.ContainsKey(LA.jo("EnableForeignKeyDetection"));
			if (flag)
			{
				// Fields are tied to names only by these explicit pairs. EnableForeignKeyDetection
				// reads rx, so renaming or retyping a field means updating its pair here.
				b.j(LA.jB("EnableForeignKeyDetection"), this.rx.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ExcludeFiles"));
			if (flag)
			{
				b.j(LA.jB("ExcludeFiles"), this.Bt.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FirewallPassword"));
			if (flag)
			{
				b.j(LA.jB("FirewallPassword"), this.BP.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FirewallPort"));
			if (flag)
			{
				// FirewallPort reads rz. If rz is an int such as 8080, b receives "8080", whereas
				// its Firewall neighbours read B-prefixed fields.
				b.j(LA.jB("FirewallPort"), this.rz.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FirewallServer"));
			if (flag)
			{
				b.j(LA.jB("FirewallServer"), this.By.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FirewallType"));
			if (flag)
			{
				b.j(LA.jB("FirewallType"), this.Bw.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FirewallUser"));
			if (flag)
			{
				b.j(LA.jB("FirewallUser"), this.BK.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FlattenArrays"));
			if (flag)
			{
				// FlattenArrays and FlattenObjects default separately from BQ and th, so
				// overriding one in b leaves the other to be filled here.
				b.j(LA.jB("FlattenArrays"), this.BQ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FlattenObjects"));
			if (flag)
			{
				b.j(LA.jB("FlattenObjects"), this.th.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FMT"));
			if (flag)
			{
				// FMT sorts between FlattenObjects and FolderId because the order ignores case.
				// The same rule applies when a new upper-case name is placed in the list.
				b.j(LA.jB("FMT"), this.Bl.ToString());
			}
			flag = !b.ContainsKey(LA.jo("FolderId"));
			if (flag)
			{
				b.j(LA.jB("FolderId"), this.Bf.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Format"));
			if (flag)
			{
				b.j(LA.jB("Format"), this.BG.ToString());
			}
			flag = !b.ContainsKey(LA.jo("GenerateSchemaFiles"));
			if (flag)
			{
				// GenerateSchemaFiles reads Bo. If Bo is a bool, the stored text is "True" or
				// "False".
				b.j(LA.jB("GenerateSchemaFiles"), this.Bo.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ImpersonateUserMode"));
			if (flag)
			{
				b.j(LA.jB("ImpersonateUserMode"), this.BN.ToString());
			}
			flag = !b.ContainsKey(LA.jo("IncludeColumnHeaders"));
			if (flag)
			{
				b.j(LA.jB("IncludeColumnHeaders"), this.F.ToString());
			}
			flag = !b.ContainsKey(LA.jo("IncludeDropboxTeamResources"));
			if (flag)
			{
				// IncludeDropboxTeamResources reads x. The Include names each test presence alone,
				// so any subset may come from the caller.
				b.j(LA.jB("IncludeDropboxTeamResources"), this.x.ToString());
			}
			flag = !b.ContainsKey(LA.jo("IncludeDualTable"));
			if (flag)
			{
				b.j(LA.jB("IncludeDualTable"), this.ti.ToString());
			}
			flag = !b.ContainsKey(LA.jo("IncludeFiles"));
			if (flag)
			{
				b.j(LA.jB("IncludeFiles"), this.BM.ToString());
			}
			flag = !b.ContainsKey(LA.jo("IncludeItemsFromAllDrives"));
			if (flag)
			{
				b.j(LA.jB("IncludeItemsFromAllDrives"), this.tj.ToString());
			}
			flag = !b.ContainsKey(LA.jo("InitiateOAuth"));
			if (flag)
			{
				// InitiateOAuth is defaulted from Bc independently of the OAuth-prefixed names
				// that follow later in the list.
				b.j(LA.jB("InitiateOAuth"), this.Bc.ToString());
			}
			flag = !b.ContainsKey(LA.jo("JSONFormat"));
			if (flag)
			{
				b.j(LA.jB("JSONFormat"), this.BE.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosKDC"));
			if (flag)
			{
				b.j(LA.jB("KerberosKDC"), this.BZ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosKeytabFile"));
			if (flag)
			{
				// The Kerberos-prefixed run, from KerberosKDC to KerberosUser, pairs each name
				// with its own i- prefixed field, here iU for the keytab file name.
				b.j(LA.jB("KerberosKeytabFile"), this.iU.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosRealm"));
			if (flag)
			{
				b.j(LA.jB("KerberosRealm"), this.iB.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosServiceKDC"));
			if (flag)
			{
				b.j(LA.jB("KerberosServiceKDC"), this.ii.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosServiceRealm"));
			if (flag)
			{
				b.j(LA.jB("KerberosServiceRealm"), this.iv.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosSPN"));
			if (flag)
			{
				b.j(LA.jB("KerberosSPN"), this.ij.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosTicketCache"));
			if (flag)
			{
				b.j(LA.jB("KerberosTicketCache"), this.iH.ToString());
			}
			flag = !b.ContainsKey(LA.jo("KerberosUser"));
			if (flag)
			{
				b.j(LA.jB("KerberosUser"), this.iX.ToString());
			}
			flag = !b.ContainsKey(LA.jo("LimitKeySize"));
			if (flag)
			{
				// LimitKeySize reads Y. If Y is numeric, its plain digits go into b, with no range
				// check at this step.
				b.j(LA.jB("LimitKeySize"), this.Y.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Location"));
			if (flag)
			{
				b.j(LA.jB("Location"), this.id.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Logfile"));
			if (flag)
			{
				b.j(LA.jB("Logfile"), this.iR.ToString());
			}
			flag = !b.ContainsKey(LA.jo("LogModules"));
			if (flag)
			{
				b.j(LA.jB("LogModules"), this.ia.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MapBigintToVarchar"));
			if (flag)
			{
				// The MapTo names and MapBigintToVarchar default independently, from n, ve, iS and
				// ws.
				b.j(LA.jB("MapBigintToVarchar"), this.n.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MapToInt"));
			if (flag)
			{
				b.j(LA.jB("MapToInt"), this.ve.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MapToLongVarchar"));
			if (flag)
			{
				b.j(LA.jB("MapToLongVarchar"), this.iS.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MapToWVarchar"));
			if (flag)
			{
				b.j(LA.jB("MapToWVarchar"), this.ws.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MaximumColumnSize"));
			if (flag)
			{
				b.j(LA.jB("MaximumColumnSize"), this.xa.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MaxLogFileCount"));
			if (flag)
			{
				// MaxLogFileCount reads xb. If it is an int such as 3, b receives "3".
				b.j(LA.jB("MaxLogFileCount"), this.xb.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MaxLogFileSize"));
			if (flag)
			{
				b.j(LA.jB("MaxLogFileSize"), this.it.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MaxRows"));
			if (flag)
			{
				// MaxRows comes from e. If e were -1 as an int, b would receive "-1" under a
				// culture with the usual minus sign, and the value is not range-checked here.
				b.j(LA.jB("MaxRows"), this.e.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MetadataDiscoveryURI"));
			if (flag)
			{
				b.j(LA.jB("MetadataDiscoveryURI"), this.iP.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MFASerialNumber"));
			if (flag)
			{
				b.j(LA.jB("MFASerialNumber"), this.iy.ToString());
			}
			flag = !b.ContainsKey(LA.jo("MFAToken"));
			if (flag)
			{
				b.j(LA.jB("MFAToken"), this.iw.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthAccessToken"));
			if (flag)
			{
				// The OAuth-prefixed run starts here. Each token, URL and key name is filled
				// separately, so a caller may provide OAuthAccessToken and still get defaults for
				// the secret and the URLs.
				b.j(LA.jB("OAuthAccessToken"), this.iK.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthAccessTokenSecret"));
			if (flag)
			{
				b.j(LA.jB("OAuthAccessTokenSecret"), this.iQ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthAccessTokenURL"));
			if (flag)
			{
				b.j(LA.jB("OAuthAccessTokenURL"), this.il.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthAuthorizationURL"));
			if (flag)
			{
				b.j(LA.jB("OAuthAuthorizationURL"), this.@if.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthClientId"));
			if (flag)
			{
				b.j(LA.jB("OAuthClientId"), this.iG.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthClientSecret"));
			if (flag)
			{
				b.j(LA.jB("OAuthClientSecret"), this.io.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthExpiresIn"));
			if (flag)
			{
				// OAuthExpiresIn reads iN. Its text is stored as ToString produces it, without
				// conversion to another unit.
				b.j(LA.jB("OAuthExpiresIn"), this.iN.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthGrantType"));
			if (flag)
			{
				b.j(LA.jB("OAuthGrantType"), this.iM.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthIncludeCallbackURL"));
			if (flag)
			{
				b.j(LA.jB("OAuthIncludeCallbackURL"), this.xd.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTAudience"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTAudience"), this.ic.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTCert"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTCert"), this.iE.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTCertPassword"));
			if (flag)
			{
				// OAuthJWTCertPassword defaults from iZ only when the caller gave none, like every
				// other name. The step does not depend on OAuthJWTCert being present.
				b.j(LA.jB("OAuthJWTCertPassword"), this.iZ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTCertSubject"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTCertSubject"), this.vU.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTCertType"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTCertType"), this.vB.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTEncryption"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTEncryption"), this.vi.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTEncryptionKey"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTEncryptionKey"), this.vv.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTHeaders"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTHeaders"), this.vj.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTIssuer"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTIssuer"), this.vH.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTPublicKeyId"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTPublicKeyId"), this.vX.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTSubject"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTSubject"), this.vd.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTSubjectType"));
			if (flag)
			{
				b.j(LA.jB("OAuthJWTSubjectType"), this.vR.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthJWTValidityTime"));
			if (flag)
			{
				// OAuthJWTValidityTime reads xe, one of the x-prefixed fields among the v-prefixed
				// JWT fields. Only the pair here links it to the name.
				b.j(LA.jB("OAuthJWTValidityTime"), this.xe.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthParams"));
			if (flag)
			{
				b.j(LA.jB("OAuthParams"), this.va.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthPasswordGrantMode"));
			if (flag)
			{
				b.j(LA.jB("OAuthPasswordGrantMode"), this.vS.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthRefreshToken"));
			if (flag)
			{
				b.j(LA.jB("OAuthRefreshToken"), this.vt.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthRefreshTokenURL"));
			if (flag)
			{
				b.j(LA.jB("OAuthRefreshTokenURL"), this.vP.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthRequestTokenURL"));
			if (flag)
			{
				b.j(LA.jB("OAuthRequestTokenURL"), this.vy.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthSettingsLocation"));
			if (flag)
			{
				b.j(LA.jB("OAuthSettingsLocation"), this.vw.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthTokenTimestamp"));
			if (flag)
			{
				// OAuthTokenTimestamp takes vK's ToString. If vK is a DateTime, that text follows
				// the current culture's short date and long time patterns.
				b.j(LA.jB("OAuthTokenTimestamp"), this.vK.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthVerifier"));
			if (flag)
			{
				b.j(LA.jB("OAuthVerifier"), this.vQ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OAuthVersion"));
			if (flag)
			{
				b.j(LA.jB("OAuthVersion"), this.vl.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Offline"));
			if (flag)
			{
				// Offline reads xn. If xn is a bool, b gets "True" or "False".
				b.j(LA.jB("Offline"), this.xn.ToString());
			}
			flag = !b.ContainsKey(LA.jo("OracleNamespace"));
			if (flag)
			{
				b.j(LA.jB("OracleNamespace"), this.vf.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Other"));
			if (flag)
			{
				b.j(LA.jB("Other"), this.vG.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Pagesize"));
			if (flag)
			{
				// Pagesize reads xo. If xo is an int such as 1000, the stored text is "1000".
				b.j(LA.jB("Pagesize"), this.xo.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Password"));
			if (flag)
			{
				// Password is handled like every other name: when absent it is filled with vo's
				// text, and when present it is left alone.
				b.j(LA.jB("Password"), this.vo.ToString());
			}
			flag = !b.ContainsKey(LA.jo("PKCEVerifier"));
			if (flag)
			{
				b.j(LA.jB("PKCEVerifier"), this.vN.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProjectId"));
			if (flag)
			{
				b.j(LA.jB("ProjectId"), this.vM.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyAuthScheme"));
			if (flag)
			{
				b.j(LA.jB("ProxyAuthScheme"), this.vc.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyAutoDetect"));
			if (flag)
			{
				b.j(LA.jB("ProxyAutoDetect"), this.xv.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyExceptions"));
			if (flag)
			{
				b.j(LA.jB("ProxyExceptions"), this.vE.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyPassword"));
			if (flag)
			{
				b.j(LA.jB("ProxyPassword"), this.vZ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyPort"));
			if (flag)
			{
				// ProxyPort reads xz, while the other Proxy names read v- and j-prefixed fields. A
				// numeric port prints as plain digits.
				b.j(LA.jB("ProxyPort"), this.xz.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyServer"));
			if (flag)
			{
				b.j(LA.jB("ProxyServer"), this.jU.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxySSLType"));
			if (flag)
			{
				b.j(LA.jB("ProxySSLType"), this.jB.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ProxyUser"));
			if (flag)
			{
				b.j(LA.jB("ProxyUser"), this.ji.ToString());
			}
			flag = !b.ContainsKey(LA.jo("PseudoColumns"));
			if (flag)
			{
				b.j(LA.jB("PseudoColumns"), this.jv.ToString());
			}
			flag = !b.ContainsKey(LA.jo("QualifyColumns"));
			if (flag)
			{
				b.j(LA.jB("QualifyColumns"), this.jj.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Readonly"));
			if (flag)
			{
				// Readonly reads ya. A caller entry for it always takes precedence over the field,
				// as for every name here.
				b.j(LA.jB("Readonly"), this.ya.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Region"));
			if (flag)
			{
				b.j(LA.jB("Region"), this.jH.ToString());
			}
			flag = !b.ContainsKey(LA.jo("RowScanDepth"));
			if (flag)
			{
				// RowScanDepth reads jX. If it is an int such as 100, b receives "100".
				b.j(LA.jB("RowScanDepth"), this.jX.ToString());
			}
			flag = !b.ContainsKey(LA.jo("RTK"));
			if (flag)
			{
				b.j(LA.jB("RTK"), this.jd.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Scope"));
			if (flag)
			{
				b.j(LA.jB("Scope"), this.jR.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SecretKey"));
			if (flag)
			{
				b.j(LA.jB("SecretKey"), this.ja.ToString());
			}
			flag = !b.ContainsKey(LA.jo("ServerSideEncryption"));
			if (flag)
			{
				b.j(LA.jB("ServerSideEncryption"), this.jS.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SharePointEdition"));
			if (flag)
			{
				b.j(LA.jB("SharePointEdition"), this.jt.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SimpleUploadLimit"));
			if (flag)
			{
				// SimpleUploadLimit reads jP, and its text goes in unchanged. Any size unit it is
				// kept in is not converted here.
				b.j(LA.jB("SimpleUploadLimit"), this.jP.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSEContext"));
			if (flag)
			{
				b.j(LA.jB("SSEContext"), this.jy.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSEEnableS3BucketKeys"));
			if (flag)
			{
				// SSEEnableS3BucketKeys reads ye, set apart from the j-prefixed SSE fields around
				// it. It is still matched only by this pair.
				b.j(LA.jB("SSEEnableS3BucketKeys"), this.ye.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSEKey"));
			if (flag)
			{
				b.j(LA.jB("SSEKey"), this.jw.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHAuthMode"));
			if (flag)
			{
				// The SSH- and then SSL-prefixed runs follow. Each certificate, password, subject
				// and type name gets its own field.
				b.j(LA.jB("SSHAuthMode"), this.jK.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHClientCert"));
			if (flag)
			{
				b.j(LA.jB("SSHClientCert"), this.jQ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHClientCertPassword"));
			if (flag)
			{
				b.j(LA.jB("SSHClientCertPassword"), this.jl.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHClientCertSubject"));
			if (flag)
			{
				b.j(LA.jB("SSHClientCertSubject"), this.jf.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHClientCertType"));
			if (flag)
			{
				b.j(LA.jB("SSHClientCertType"), this.jG.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHPassword"));
			if (flag)
			{
				b.j(LA.jB("SSHPassword"), this.jo.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSHUser"));
			if (flag)
			{
				b.j(LA.jB("SSHUser"), this.jN.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSLClientCert"));
			if (flag)
			{
				b.j(LA.jB("SSLClientCert"), this.jM.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSLClientCertPassword"));
			if (flag)
			{
				b.j(LA.jB("SSLClientCertPassword"), this.jc.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSLClientCertSubject"));
			if (flag)
			{
				b.j(LA.jB("SSLClientCertSubject"), this.jE.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSLClientCertType"));
			if (flag)
			{
				b.j(LA.jB("SSLClientCertType"), this.jZ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSLMode"));
			if (flag)
			{
				// SSLMode reads HU, the first of the H-prefixed fields. From here to the end of
				// the list, fields mostly carry that prefix.
				b.j(LA.jB("SSLMode"), this.HU.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSLServerCert"));
			if (flag)
			{
				b.j(LA.jB("SSLServerCert"), this.HB.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSOExchangeUrl"));
			if (flag)
			{
				b.j(LA.jB("SSOExchangeUrl"), this.Hi.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSOLoginURL"));
			if (flag)
			{
				b.j(LA.jB("SSOLoginURL"), this.Hv.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SSOProperties"));
			if (flag)
			{
				b.j(LA.jB("SSOProperties"), this.Hj.ToString());
			}
			flag = !b.ContainsKey(LA.jo("StorageBaseURL"));
			if (flag)
			{
				b.j(LA.jB("StorageBaseURL"), this.HH.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SubjectId"));
			if (flag)
			{
				// SubjectId and SubjectType default from HX and Hd independently of each other.
				b.j(LA.jB("SubjectId"), this.HX.ToString());
			}
			flag = !b.ContainsKey(LA.jo("SubjectType"));
			if (flag)
			{
				b.j(LA.jB("SubjectType"), this.Hd.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Tables"));
			if (flag)
			{
				b.j(LA.jB("Tables"), this.HR.ToString());
			}
			flag = !b.ContainsKey(LA.jo("TemporaryTokenDuration"));
			if (flag)
			{
				b.j(LA.jB("TemporaryTokenDuration"), this.Ha.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Timeout"));
			if (flag)
			{
				// Timeout reads A. If A is an int such as 60, b receives "60".
				b.j(LA.jB("Timeout"), this.A.ToString());
			}
			flag = !b.ContainsKey(LA.jo("TypeDetectionScheme"));
			if (flag)
			{
				b.j(LA.jB("TypeDetectionScheme"), this.HS.ToString());
			}
			flag = !b.ContainsKey(LA.jo("UpperCaseIdentifiers"));
			if (flag)
			{
				b.j(LA.jB("UpperCaseIdentifiers"), this.L.ToString());
			}
			flag = !b.ContainsKey(LA.jo("URI"));
			if (flag)
			{
				// URI and URISeparator are distinct keys. A caller who sets only URI still
				// receives HP's text for the separator.
				b.j(LA.jB("URI"), this.Ht.ToString());
			}
			flag = !b.ContainsKey(LA.jo("URISeparator"));
			if (flag)
			{
				b.j(LA.jB("URISeparator"), this.HP.ToString());
			}
			flag = !b.ContainsKey(LA.jo("UseLakeFormation"));
			if (flag)
			{
				b.j(LA.jB("UseLakeFormation"), this.k.ToString());
			}
			flag = !b.ContainsKey(LA.jo("User"));
			if (flag)
			{
				// User sorts after UseLakeFormation and before UserDefinedViews under the
				// case-insensitive order. It takes Hy's text when absent.
				b.j(LA.jB("User"), this.Hy.ToString());
			}
			flag = !b.ContainsKey(LA.jo("UserDefinedViews"));
			if (flag)
			{
				b.j(LA.jB("UserDefinedViews"), this.Hw.ToString());
			}
			flag = !b.ContainsKey(LA.jo("UseVirtualHosting"));
			if (flag)
			{
				b.j(LA.jB("UseVirtualHosting"), this.yk.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Verbosity"));
			if (flag)
			{
				// Verbosity reads HK. If HK is numeric, only its digits are stored, with no range
				// check.
				b.j(LA.jB("Verbosity"), this.HK.ToString());
			}
			flag = !b.ContainsKey(LA.jo("Views"));
			if (flag)
			{
				b.j(LA.jB("Views"), this.HQ.ToString());
			}
			flag = !b.ContainsKey(LA.jo("XMLFormat"));
			if (flag)
			{
				b.j(LA.jB("XMLFormat"), this.Hl.ToString());
			}
			flag = !b.ContainsKey(LA.jo("XPath"));
			if (flag)
			{
				// This is the last step. Once it finishes, each listed name has been looked up
				// exactly once, and the method returns with nothing else done.
				b.j(LA.jB("XPath"), this.Hf.ToString());
			}
		}
	}
}

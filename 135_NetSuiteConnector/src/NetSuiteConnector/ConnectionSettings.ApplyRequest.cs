/*
 * Fills in connection-string defaults. For each of 107 setting names, if the dictionary passed in
 * has no entry under that name, an entry is added that holds the ToString text of the matching
 * ConnectionSettings field. Entries the caller already supplied are never replaced, so explicit
 * values win over these defaults. The names run in case-insensitive alphabetical order. The
 * backing fields come from three numbered series, SettingText01–75, SettingFlag01–22 and
 * SettingNumber01–10, and each series counts up in that same order. Every step stands alone;
 * nothing read from the dictionary feeds a later step.
 */
using System;
namespace NetSuiteConnector {
    internal sealed partial class ConnectionSettings : ConnectionSettingsBase {
        /// <summary>
        /// The argument is changed in place and nothing is returned, so a caller that needs the
        /// untouched original must copy it first. If a step throws partway through, keys added by
        /// earlier steps stay in the dictionary.
        /// </summary>
        public override void ApplyRequest(ConnectionStringDictionary properties) {
            // The presence check passes the name through StringUtil.hp, while the insertion passes
            // it through StringUtil.OU. Every block pairs the two helpers the same way, so a new
            // block should copy this pattern exactly.
            bool found = properties.ContainsKey(StringUtil.hp("AccountId"));
            // Example: if the caller set AccountId, this block adds nothing and the next check
            // runs. If AccountId is absent, SettingText01's text is added under that name.
            if (!found) {
                // ToString runs on the field value, so a null in a reference-typed field would
                // throw NullReferenceException here and stop the method before later keys are
                // filled.
                properties.J(StringUtil.OU("AccountId"), SettingText01.ToString());
            }
            // The found variable is reused by every block, and each check overwrites it, so no
            // block depends on an earlier result.
            found = properties.ContainsKey(StringUtil.hp("AccountSupportsSuiteAnalyticsConnect"));
            if (!found) {
                // The flag fields count separately from the text fields.
                // AccountSupportsSuiteAnalyticsConnect is the second key but takes SettingFlag01,
                // because it is the first flag-backed name.
                properties.J(StringUtil.OU("AccountSupportsSuiteAnalyticsConnect"), SettingFlag01.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("AggregateColumnMode"));
            if (!found) {
                properties.J(StringUtil.OU("AggregateColumnMode"), SettingText02.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ApplicationId"));
            if (!found) {
                properties.J(StringUtil.OU("ApplicationId"), SettingText03.ToString());
            }
            // AuthKey, AuthScheme and AuthToken take SettingText04, 05 and 06 as three text-backed
            // names in a row.
            found = properties.ContainsKey(StringUtil.hp("AuthKey"));
            if (!found) {
                properties.J(StringUtil.OU("AuthKey"), SettingText04.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("AuthScheme"));
            if (!found) {
                properties.J(StringUtil.OU("AuthScheme"), SettingText05.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("AuthToken"));
            if (!found) {
                properties.J(StringUtil.OU("AuthToken"), SettingText06.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("AutoCache"));
            if (!found) {
                // AutoCache takes SettingFlag02 because only one flag-backed name comes before it.
                properties.J(StringUtil.OU("AutoCache"), SettingFlag02.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("BrowsableSchemas"));
            if (!found) {
                properties.J(StringUtil.OU("BrowsableSchemas"), SettingText07.ToString());
            }
            // CacheConnection, CacheDriver, CacheLocation and CacheProvider use SettingText08 to
            // 11. CacheMetadata (SettingFlag03) and CacheTolerance (SettingNumber01) sit among
            // them, so neighbouring keys need not share a series.
            found = properties.ContainsKey(StringUtil.hp("CacheConnection"));
            if (!found) {
                properties.J(StringUtil.OU("CacheConnection"), SettingText08.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CacheDriver"));
            if (!found) {
                properties.J(StringUtil.OU("CacheDriver"), SettingText09.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CacheLocation"));
            if (!found) {
                properties.J(StringUtil.OU("CacheLocation"), SettingText10.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CacheMetadata"));
            if (!found) {
                properties.J(StringUtil.OU("CacheMetadata"), SettingFlag03.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CacheProvider"));
            if (!found) {
                properties.J(StringUtil.OU("CacheProvider"), SettingText11.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CacheTolerance"));
            if (!found) {
                // CacheTolerance is the first number-backed name, hence SettingNumber01. The
                // number series has ten members and ends at Timeout.
                properties.J(StringUtil.OU("CacheTolerance"), SettingNumber01.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CallbackURL"));
            if (!found) {
                properties.J(StringUtil.OU("CallbackURL"), SettingText12.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("CustomFieldPermissions"));
            if (!found) {
                properties.J(StringUtil.OU("CustomFieldPermissions"), SettingText13.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("DefaultDomain"));
            if (!found) {
                properties.J(StringUtil.OU("DefaultDomain"), SettingText14.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("EnableForeignKeyDetection"));
            if (!found) {
                // EnableForeignKeyDetection is the fourth flag-backed name and reads
                // SettingFlag04.
                properties.J(StringUtil.OU("EnableForeignKeyDetection"), SettingFlag04.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("FirewallPassword"));
            if (!found) {
                // SettingText15 pairs with FirewallPassword because fourteen text-backed names
                // come before it, from AccountId to DefaultDomain. Counting text-backed names this
                // way gives the field for any text key.
                properties.J(StringUtil.OU("FirewallPassword"), SettingText15.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("FirewallPort"));
            if (!found) {
                // FirewallPort breaks the text run with SettingNumber02, and FirewallServer picks
                // up again at SettingText16. The firewall group spans SettingText15 to 18 plus
                // this one number field.
                properties.J(StringUtil.OU("FirewallPort"), SettingNumber02.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("FirewallServer"));
            if (!found) {
                properties.J(StringUtil.OU("FirewallServer"), SettingText16.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("FirewallType"));
            if (!found) {
                properties.J(StringUtil.OU("FirewallType"), SettingText17.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("FirewallUser"));
            if (!found) {
                properties.J(StringUtil.OU("FirewallUser"), SettingText18.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeChildTables"));
            if (!found) {
                // The six Include names from IncludeChildTables to IncludeLongTextColumns take
                // SettingFlag05 to SettingFlag10 in order.
                properties.J(StringUtil.OU("IncludeChildTables"), SettingFlag05.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeCustomFieldColumns"));
            if (!found) {
                properties.J(StringUtil.OU("IncludeCustomFieldColumns"), SettingFlag06.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeCustomListTables"));
            if (!found) {
                properties.J(StringUtil.OU("IncludeCustomListTables"), SettingFlag07.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeCustomRecordTables"));
            if (!found) {
                properties.J(StringUtil.OU("IncludeCustomRecordTables"), SettingFlag08.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeDualTable"));
            if (!found) {
                properties.J(StringUtil.OU("IncludeDualTable"), SettingFlag09.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeLongTextColumns"));
            if (!found) {
                properties.J(StringUtil.OU("IncludeLongTextColumns"), SettingFlag10.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("IncludeReferenceColumns"));
            if (!found) {
                // IncludeReferenceColumns sits among the flag-backed Include names but reads a
                // text field, SettingText19, so its default is written as that field's ToString
                // output.
                properties.J(StringUtil.OU("IncludeReferenceColumns"), SettingText19.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("InitiateOAuth"));
            if (!found) {
                properties.J(StringUtil.OU("InitiateOAuth"), SettingText20.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("JWTScope"));
            if (!found) {
                properties.J(StringUtil.OU("JWTScope"), SettingText21.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("LimitKeySize"));
            if (!found) {
                // LimitKeySize is the third number-backed name, after CacheTolerance and
                // FirewallPort, and reads SettingNumber03.
                properties.J(StringUtil.OU("LimitKeySize"), SettingNumber03.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Location"));
            if (!found) {
                properties.J(StringUtil.OU("Location"), SettingText22.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Logfile"));
            if (!found) {
                // Logfile and LogModules use SettingText23 and 24. The related MaxLogFileCount is
                // number-backed (SettingNumber06), while MaxLogFileSize reads SettingText26.
                properties.J(StringUtil.OU("Logfile"), SettingText23.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("LogModules"));
            if (!found) {
                properties.J(StringUtil.OU("LogModules"), SettingText24.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MapBigintToVarchar"));
            if (!found) {
                properties.J(StringUtil.OU("MapBigintToVarchar"), SettingFlag11.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MapToInt"));
            if (!found) {
                properties.J(StringUtil.OU("MapToInt"), SettingFlag12.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MapToLongVarchar"));
            if (!found) {
                // MapToLongVarchar takes SettingText25, although the neighbouring Map names read
                // the flag fields SettingFlag11, 12 and 13.
                properties.J(StringUtil.OU("MapToLongVarchar"), SettingText25.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MapToWVarchar"));
            if (!found) {
                properties.J(StringUtil.OU("MapToWVarchar"), SettingFlag13.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MaximumColumnSize"));
            if (!found) {
                // MaximumColumnSize and MaximumConcurrentSessions take SettingNumber04 and 05,
                // following LimitKeySize's SettingNumber03.
                properties.J(StringUtil.OU("MaximumColumnSize"), SettingNumber04.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MaximumConcurrentSessions"));
            if (!found) {
                properties.J(StringUtil.OU("MaximumConcurrentSessions"), SettingNumber05.ToString());
            }
            // MaxLogFileCount comes after MaximumConcurrentSessions because the ordering ignores
            // case: comparing "Maxi" with "MaxL" puts i before l, whereas a plain ordinal sort
            // would reverse them.
            found = properties.ContainsKey(StringUtil.hp("MaxLogFileCount"));
            if (!found) {
                properties.J(StringUtil.OU("MaxLogFileCount"), SettingNumber06.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MaxLogFileSize"));
            if (!found) {
                properties.J(StringUtil.OU("MaxLogFileSize"), SettingText26.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("MaxRows"));
            if (!found) {
                // MaxRows reads SettingNumber07, the last number field before the OAuth block.
                properties.J(StringUtil.OU("MaxRows"), SettingNumber07.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("NetsuiteDateFormat"));
            if (!found) {
                // The three Netsuite names, two date formats and a metadata folder, take
                // SettingText27 to 29.
                properties.J(StringUtil.OU("NetsuiteDateFormat"), SettingText27.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("NetsuiteLongDateFormat"));
            if (!found) {
                properties.J(StringUtil.OU("NetsuiteLongDateFormat"), SettingText28.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("NetsuiteMetadataFolder"));
            if (!found) {
                properties.J(StringUtil.OU("NetsuiteMetadataFolder"), SettingText29.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthAccessToken"));
            if (!found) {
                // The OAuth block from OAuthAccessToken to OAuthVersion has nineteen names.
                // Eighteen of them take SettingText30 to 47, and OAuthJWTValidityTime reads
                // SettingNumber08.
                properties.J(StringUtil.OU("OAuthAccessToken"), SettingText30.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthAccessTokenSecret"));
            if (!found) {
                // Secret-bearing names such as OAuthAccessTokenSecret get the same treatment as
                // the rest: when the caller gave none, whatever default SettingText31 holds is
                // written into the dictionary as text.
                properties.J(StringUtil.OU("OAuthAccessTokenSecret"), SettingText31.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthClientId"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthClientId"), SettingText32.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthClientSecret"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthClientSecret"), SettingText33.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthExpiresIn"));
            if (!found) {
                // OAuthExpiresIn reads a text field, SettingText34, not one from the number
                // series.
                properties.J(StringUtil.OU("OAuthExpiresIn"), SettingText34.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTCert"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTCert"), SettingText35.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTCertPassword"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTCertPassword"), SettingText36.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTCertSubject"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTCertSubject"), SettingText37.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTCertType"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTCertType"), SettingText38.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTEncryption"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTEncryption"), SettingText39.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTEncryptionKey"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTEncryptionKey"), SettingText40.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTHeaders"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTHeaders"), SettingText41.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTIssuer"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthJWTIssuer"), SettingText42.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthJWTValidityTime"));
            if (!found) {
                // This is the only number-backed OAuth name; SettingNumber08 follows the
                // SettingNumber07 used by MaxRows.
                properties.J(StringUtil.OU("OAuthJWTValidityTime"), SettingNumber08.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthRefreshToken"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthRefreshToken"), SettingText43.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthSettingsLocation"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthSettingsLocation"), SettingText44.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthTokenTimestamp"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthTokenTimestamp"), SettingText45.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthVerifier"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthVerifier"), SettingText46.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("OAuthVersion"));
            if (!found) {
                properties.J(StringUtil.OU("OAuthVersion"), SettingText47.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Offline"));
            if (!found) {
                // Offline (SettingFlag14) carries on the flag series after MapToWVarchar
                // (SettingFlag13), since every name in between is text- or number-backed.
                properties.J(StringUtil.OU("Offline"), SettingFlag14.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Other"));
            if (!found) {
                properties.J(StringUtil.OU("Other"), SettingText48.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Pagesize"));
            if (!found) {
                // Pagesize reads SettingText49, a text field, so its default goes through that
                // field's ToString rather than a numeric field's.
                properties.J(StringUtil.OU("Pagesize"), SettingText49.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Password"));
            if (!found) {
                // Password follows the same rule: a Password entry from the caller is left
                // untouched; otherwise SettingText50's text is added.
                properties.J(StringUtil.OU("Password"), SettingText50.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyAuthScheme"));
            if (!found) {
                // The proxy group, ProxyAuthScheme to ProxyUser, mixes SettingText51 to 56 with
                // SettingFlag15 for ProxyAutoDetect and SettingNumber09 for ProxyPort.
                properties.J(StringUtil.OU("ProxyAuthScheme"), SettingText51.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyAutoDetect"));
            if (!found) {
                properties.J(StringUtil.OU("ProxyAutoDetect"), SettingFlag15.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyExceptions"));
            if (!found) {
                properties.J(StringUtil.OU("ProxyExceptions"), SettingText52.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyPassword"));
            if (!found) {
                properties.J(StringUtil.OU("ProxyPassword"), SettingText53.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyPort"));
            if (!found) {
                properties.J(StringUtil.OU("ProxyPort"), SettingNumber09.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyServer"));
            if (!found) {
                properties.J(StringUtil.OU("ProxyServer"), SettingText54.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxySSLType"));
            if (!found) {
                properties.J(StringUtil.OU("ProxySSLType"), SettingText55.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ProxyUser"));
            if (!found) {
                properties.J(StringUtil.OU("ProxyUser"), SettingText56.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("PseudoColumns"));
            if (!found) {
                properties.J(StringUtil.OU("PseudoColumns"), SettingText57.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Readonly"));
            if (!found) {
                // Readonly, ReportDoublesAsDecimal and RequestMemorizedTransactions take
                // SettingFlag16, 17 and 18.
                properties.J(StringUtil.OU("Readonly"), SettingFlag16.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("ReportDoublesAsDecimal"));
            if (!found) {
                properties.J(StringUtil.OU("ReportDoublesAsDecimal"), SettingFlag17.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("RequestMemorizedTransactions"));
            if (!found) {
                properties.J(StringUtil.OU("RequestMemorizedTransactions"), SettingFlag18.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("RoleId"));
            if (!found) {
                properties.J(StringUtil.OU("RoleId"), SettingText58.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("RowScanDepth"));
            if (!found) {
                properties.J(StringUtil.OU("RowScanDepth"), SettingText59.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("RTK"));
            if (!found) {
                // RTK comes after RowScanDepth because the ordering ignores case and compares o
                // with t; an ordinal sort would put it first.
                properties.J(StringUtil.OU("RTK"), SettingText60.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Schema"));
            if (!found) {
                properties.J(StringUtil.OU("Schema"), SettingText61.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Scope"));
            if (!found) {
                properties.J(StringUtil.OU("Scope"), SettingText62.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("SSLServerCert"));
            if (!found) {
                // SSLServerCert comes after Scope for the same case-insensitive reason, c before
                // s.
                properties.J(StringUtil.OU("SSLServerCert"), SettingText63.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("SuiteQLDateFormat"));
            if (!found) {
                // SuiteQLDateFormat, SuiteQLDatetimeFormat and SuiteQLDatetimeFormula take
                // SettingText64 to 66.
                properties.J(StringUtil.OU("SuiteQLDateFormat"), SettingText64.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("SuiteQLDatetimeFormat"));
            if (!found) {
                properties.J(StringUtil.OU("SuiteQLDatetimeFormat"), SettingText65.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("SuiteQLDatetimeFormula"));
            if (!found) {
                properties.J(StringUtil.OU("SuiteQLDatetimeFormula"), SettingText66.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Tables"));
            if (!found) {
                properties.J(StringUtil.OU("Tables"), SettingText67.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Timeout"));
            if (!found) {
                // Timeout is the tenth and last number-backed name, SettingNumber10.
                properties.J(StringUtil.OU("Timeout"), SettingNumber10.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UpperCaseIdentifiers"));
            if (!found) {
                properties.J(StringUtil.OU("UpperCaseIdentifiers"), SettingFlag19.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UseAsyncServices"));
            if (!found) {
                properties.J(StringUtil.OU("UseAsyncServices"), SettingFlag20.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UseInternalNamesForCustomizations"));
            if (!found) {
                // UseInternalNamesForCustomizations reads SettingText68, even though the Use names
                // around it are flag-backed.
                properties.J(StringUtil.OU("UseInternalNamesForCustomizations"), SettingText68.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("User"));
            if (!found) {
                properties.J(StringUtil.OU("User"), SettingText69.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UserDefinedViews"));
            if (!found) {
                properties.J(StringUtil.OU("UserDefinedViews"), SettingText70.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UserTimezoneOffset"));
            if (!found) {
                // UserTimezoneOffset comes before UseSimpleNames because "User" sorts before
                // "UseS" when case is ignored (r before s). It reads SettingText71.
                properties.J(StringUtil.OU("UserTimezoneOffset"), SettingText71.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UseSimpleNames"));
            if (!found) {
                properties.J(StringUtil.OU("UseSimpleNames"), SettingFlag21.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("UseUpserts"));
            if (!found) {
                // UseUpserts is the last flag-backed name, SettingFlag22.
                properties.J(StringUtil.OU("UseUpserts"), SettingFlag22.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Verbosity"));
            if (!found) {
                properties.J(StringUtil.OU("Verbosity"), SettingText72.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Version"));
            if (!found) {
                properties.J(StringUtil.OU("Version"), SettingText73.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("Views"));
            if (!found) {
                properties.J(StringUtil.OU("Views"), SettingText74.ToString());
            }
            found = properties.ContainsKey(StringUtil.hp("WebServiceHost"));
            if (!found) {
                // WebServiceHost is the final entry and takes the last text field, SettingText75,
                // giving 75 text, 22 flag and 10 number entries.
                properties.J(StringUtil.OU("WebServiceHost"), SettingText75.ToString());
            }
        }
    }
}

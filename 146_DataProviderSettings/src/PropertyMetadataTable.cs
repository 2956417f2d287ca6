/*
 * Builds a flat table of connection-property descriptions for a data provider and returns it as
 * one string array. GetPropertyMetadata, the only method, allocates 2115 slots, writes 141 records
 * of 15 strings each into consecutive index ranges, and returns the filled array. There is no
 * field or shared state, so calls can come in any order and each caller gets a separate array. A
 * record's values sit at 15 × recordNumber + fieldOffset, with offset 0 the property key, 1 its
 * display label and 2 its type name. The first 47 records carry descriptions and condition strings
 * that name other keys; the remaining 94 mostly carry only key, label, type and sometimes a
 * default.
 */
using DataProviderSettings;
using System;
using System.Linq;
using System.Data.Common;
using System.Data.Odbc;

namespace DataProviderSettings {
    /// <summary>
    /// Sealed and internal, with no fields or constructor of its own, so an instance holds no state
    /// and every answer comes from the literals inside GetPropertyMetadata. Nothing in the class
    /// reads configuration, files or the environment. The %APPDATA% tokens in the two folder
    /// defaults are stored verbatim as text and are not expanded here.
    /// </summary>
    internal sealed class PropertyMetadataTable : INameList {

        /// <summary>
        /// Fills and returns the whole table on every call, and nothing is cached between calls.
        /// Each caller pays for 2115 element writes but may sort, trim or overwrite its array
        /// without touching what later callers receive. The string literals themselves are interned
        /// by the runtime, so only the array is new per call, not the text. There is no input, so
        /// there is no null or empty case. The result is never null and its length is always 2115.
        /// </summary>
        public string[] GetPropertyMetadata() {

            // Holds the finished array only so it can be returned at the end. It is assigned once,
            // after every slot has been written, and it refers to the same array as metadata
            // rather than a copy.
            string[] result;

            // 2115 is 141 records times 15 fields, and the size must stay an exact multiple of 15
            // or stepping through records in strides of 15 would end on a short record. Any slot
            // left unassigned keeps the C# default of null rather than an empty string. Adding a
            // record therefore means raising this number by 15 and filling all 15 new indices,
            // including the blank ones.
            string[] metadata = new string[2115];

            // Record 0 covers indices 0 to 14, and reading it field by field gives the layout
            // every record follows. Offset 0 is the key "AuthScheme", 1 the label "Auth Scheme", 2
            // the type "string" and 3 the default "Basic". Offset 4 holds the comma-separated
            // allowed values and 5 the description. Offset 6 is the required flag "true", 7 the
            // category "Authentication" and 8 a "true"/"false" flag. Offset 9 is an input-kind
            // word, 10 and 11 are short digit strings, 12 is a condition, 13 is empty in every
            // record and 14 is an editor hint.
            metadata[0] = "AuthScheme";metadata[1] = "Auth Scheme";metadata[2] = "string";metadata[3] = "Basic";metadata[4] = "Basic,Digest,None";metadata[5] = "The scheme used for authentication. Accepted entries are Basic, Digest, or None.";metadata[6] = "true";metadata[7] = "Authentication";metadata[8] = "true";metadata[9] = "";metadata[10] = "4";metadata[11] = "1";metadata[12] = "";metadata[13] = "";metadata[14] = "";
            // Record 1 starts at index 15. Boolean properties store their type as the word "bool"
            // and their default as text, here "false", and nothing converts them, so a reader must
            // parse the string itself. The description names CacheLocation, CacheConnection and
            // CacheProvider, whose records start at 45, 30 and 75. That link lives only in prose,
            // because offset 12, the slot holding machine-readable conditions, is empty here.
            metadata[15] = "AutoCache";metadata[16] = "Auto Cache";metadata[17] = "bool";metadata[18] = "false";metadata[19] = "";metadata[20] = "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .";metadata[21] = "false";metadata[22] = "Caching";metadata[23] = "true";metadata[24] = "";metadata[25] = "";metadata[26] = "";metadata[27] = "";metadata[28] = "";metadata[29] = "";
            // Record 2 covers indices 30 to 44. Properties with no default store an empty string
            // at offset 3, not null, so "no default" and "default is empty text" cannot be told
            // apart in this table. The description ties this key to CacheProvider and says the
            // pair overrides CacheLocation, but none of that is encoded at offset 12.
            metadata[30] = "CacheConnection";metadata[31] = "Cache Connection";metadata[32] = "string";metadata[33] = "";metadata[34] = "";metadata[35] = "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.";metadata[36] = "false";metadata[37] = "Caching";metadata[38] = "true";metadata[39] = "";metadata[40] = "";metadata[41] = "";metadata[42] = "";metadata[43] = "";metadata[44] = "";
            // Record 3. The C# literal doubles each backslash, so the stored default contains
            // single backslashes and the %APPDATA% token exactly as written; expanding the
            // variable is left to whatever reads it. Offset 14 holds FOLDERSELECTOR, one of the
            // four editor-hint strings the table uses: FOLDERSELECTOR, DEFAULT FOLDERSELECTOR,
            // FILESELECTOR and MULTILINE.
            metadata[45] = "CacheLocation";metadata[46] = "Cache Location";metadata[47] = "string";metadata[48] = "%APPDATA%\\EvdeFen\\GaltaLor Data Provider";metadata[49] = "";metadata[50] = "Specifies the path to the cache when caching to a file.";metadata[51] = "false";metadata[52] = "Caching";metadata[53] = "true";metadata[54] = "";metadata[55] = "";metadata[56] = "";metadata[57] = "";metadata[58] = "";metadata[59] = "FOLDERSELECTOR";
            // Record 4 covers indices 60 to 74. Every record in this first block, from index 0
            // through 704, has "true" at offset 8 (here index 68). The block after index 704 has
            // "false" there in all of its records, so that slot alone separates the two groups.
            metadata[60] = "CacheMetadata";metadata[61] = "Cache Metadata";metadata[62] = "bool";metadata[63] = "false";metadata[64] = "";metadata[65] = "This property determines whether or not to cache the table metadata to a file store.";metadata[66] = "false";metadata[67] = "Caching";metadata[68] = "true";metadata[69] = "";metadata[70] = "";metadata[71] = "";metadata[72] = "";metadata[73] = "";metadata[74] = "";
            // Record 5. Within each block, keys run in alphabetical order ignoring case, which
            // puts CacheProvider between CacheMetadata and CacheTolerance. Inserting a new record
            // in order means shifting every later index by 15, while appending at the end only
            // needs the array size raised.
            metadata[75] = "CacheProvider";metadata[76] = "Cache Provider";metadata[77] = "string";metadata[78] = "";metadata[79] = "";metadata[80] = "The name of the provider to be used to cache data.";metadata[81] = "false";metadata[82] = "Caching";metadata[83] = "true";metadata[84] = "";metadata[85] = "";metadata[86] = "";metadata[87] = "";metadata[88] = "";metadata[89] = "";
            // Record 6. The type is "int" but the default is still the text "600", and the
            // description gives the unit as seconds, so this default is ten minutes.
            // CacheCommandTimeout and SchemaCacheDuration further down carry numeric defaults
            // ("300", "3600") yet declare their type as "string".
            metadata[90] = "CacheTolerance";metadata[91] = "Cache Tolerance";metadata[92] = "int";metadata[93] = "600";metadata[94] = "";metadata[95] = "The tolerance for stale data in the cache specified in seconds when using AutoCache .";metadata[96] = "false";metadata[97] = "Caching";metadata[98] = "true";metadata[99] = "";metadata[100] = "";metadata[101] = "";metadata[102] = "";metadata[103] = "";metadata[104] = "";
            // Record 7 is the first with a condition at offset 12. Conditions take three forms in
            // this table: Key=NotEmpty, Key=true or Key=false, and Key=v1,v2,... listing several
            // values. This one asks for UseConnectionPooling=true, while that record's default at
            // index 648 is "False". The two spellings differ in letter case, so an exact-case
            // comparison would not treat them as equal. Four Pool records share the same condition
            // text.
            metadata[105] = "ConnectionLifeTime";metadata[106] = "Connection Life Time";metadata[107] = "int";metadata[108] = "0";metadata[109] = "";metadata[110] = "The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.";metadata[111] = "false";metadata[112] = "Misc";metadata[113] = "true";metadata[114] = "";metadata[115] = "";metadata[116] = "";metadata[117] = "UseConnectionPooling=true";metadata[118] = "";metadata[119] = "";
            // Record 8. Offset 9 holds "PASSWORD" here; across the table that slot is either empty
            // or holds PASSWORD or SENSITIVE. Offset 10 is "4". The condition names
            // FirewallServer, whose default is empty, so with defaults alone the key it tests is
            // empty.
            metadata[120] = "FirewallPassword";metadata[121] = "Firewall Password";metadata[122] = "string";metadata[123] = "";metadata[124] = "";metadata[125] = "A password used to authenticate to a proxy-based firewall.";metadata[126] = "false";metadata[127] = "Firewall";metadata[128] = "true";metadata[129] = "PASSWORD";metadata[130] = "4";metadata[131] = "";metadata[132] = "FirewallServer=NotEmpty";metadata[133] = "";metadata[134] = "";
            // Record 9 covers indices 135 to 149, and its type sits at 135 + 2 = 137. Within the
            // Firewall category the offset-10 digits are 1 for FirewallType, 2 for FirewallServer,
            // 3 for FirewallUser, 4 for FirewallPassword and 5 here. Each digit is distinct and
            // there is no gap.
            metadata[135] = "FirewallPort";metadata[136] = "Firewall Port";metadata[137] = "int";metadata[138] = "0";metadata[139] = "";metadata[140] = "The TCP port for a proxy-based firewall.";metadata[141] = "false";metadata[142] = "Firewall";metadata[143] = "true";metadata[144] = "";metadata[145] = "5";metadata[146] = "";metadata[147] = "FirewallServer=NotEmpty";metadata[148] = "";metadata[149] = "";
            // Record 10. The Firewall conditions chain: FirewallUser, FirewallPassword and
            // FirewallPort all test this key for NotEmpty, while this key's condition lists
            // FirewallType values. Its list TUNNEL,SOCKS4,SOCKS5 is FirewallType's allowed list
            // without NONE, which is FirewallType's default.
            metadata[150] = "FirewallServer";metadata[151] = "Firewall Server";metadata[152] = "string";metadata[153] = "";metadata[154] = "";metadata[155] = "The name or IP address of a proxy-based firewall.";metadata[156] = "false";metadata[157] = "Firewall";metadata[158] = "true";metadata[159] = "";metadata[160] = "2";metadata[161] = "";metadata[162] = "FirewallType=TUNNEL,SOCKS4,SOCKS5";metadata[163] = "";metadata[164] = "";
            // Record 11. Allowed values are stored as one comma-separated string with no spaces.
            // Splitting "NONE,TUNNEL,SOCKS4,SOCKS5" on commas yields four entries, and the default
            // "NONE" is the first of them. Values here are upper case while AuthScheme's are mixed
            // case, so no single case convention holds across records.
            metadata[165] = "FirewallType";metadata[166] = "Firewall Type";metadata[167] = "string";metadata[168] = "NONE";metadata[169] = "NONE,TUNNEL,SOCKS4,SOCKS5";metadata[170] = "The protocol used by a proxy-based firewall.";metadata[171] = "false";metadata[172] = "Firewall";metadata[173] = "true";metadata[174] = "";metadata[175] = "1";metadata[176] = "";metadata[177] = "";metadata[178] = "";metadata[179] = "";
            // Record 12 is the last of the five Firewall records, which span indices 120 to 194.
            // Its condition is word for word the same as FirewallPassword's and FirewallPort's.
            // Renaming FirewallServer therefore means editing three condition strings as well as
            // the key at index 150.
            metadata[180] = "FirewallUser";metadata[181] = "Firewall User";metadata[182] = "string";metadata[183] = "";metadata[184] = "";metadata[185] = "The user name to use to authenticate with a proxy-based firewall.";metadata[186] = "false";metadata[187] = "Firewall";metadata[188] = "true";metadata[189] = "";metadata[190] = "3";metadata[191] = "";metadata[192] = "FirewallServer=NotEmpty";metadata[193] = "";metadata[194] = "";
            // Record 13. Offset 14 holds two space-separated words, DEFAULT FOLDERSELECTOR, the
            // only combined hint in the table, so matching hints as single whole words would miss
            // it. The default path is CacheLocation's default with a further Schema folder
            // appended.
            metadata[195] = "Location";metadata[196] = "Location";metadata[197] = "string";metadata[198] = "%APPDATA%\\EvdeFen\\GaltaLor Data Provider\\Schema";metadata[199] = "";metadata[200] = "A path to the directory that contains the schema files defining tables, views, and stored procedures.";metadata[201] = "false";metadata[202] = "Schema";metadata[203] = "true";metadata[204] = "";metadata[205] = "";metadata[206] = "";metadata[207] = "";metadata[208] = "";metadata[209] = "DEFAULT FOLDERSELECTOR";
            // Record 14. FILESELECTOR appears here and on PreloadDataLocation near the end of the
            // table. MaxLogFileCount and MaxLogFileSize name this key in their Logfile=NotEmpty
            // conditions, and its own default is empty.
            metadata[210] = "Logfile";metadata[211] = "Logfile";metadata[212] = "string";metadata[213] = "";metadata[214] = "";metadata[215] = "A filepath which designates the name and location of the log file.";metadata[216] = "false";metadata[217] = "Logging";metadata[218] = "true";metadata[219] = "";metadata[220] = "";metadata[221] = "";metadata[222] = "";metadata[223] = "";metadata[224] = "FILESELECTOR";
            // Record 15. The ordering ignores case: "Logfile" comes before "LogModules" because f
            // precedes m. An ordinal comparison would put the capital M first.
            metadata[225] = "LogModules";metadata[226] = "Log Modules";metadata[227] = "string";metadata[228] = "";metadata[229] = "";metadata[230] = "Core modules to be included in the log file.";metadata[231] = "false";metadata[232] = "Logging";metadata[233] = "true";metadata[234] = "";metadata[235] = "";metadata[236] = "";metadata[237] = "";metadata[238] = "";metadata[239] = "";
            // Record 16. The default "-1" is stored under type int. The description talks of
            // hitting a limit and deleting old files, but the table holds only the number as text
            // and nothing here acts on it.
            metadata[240] = "MaxLogFileCount";metadata[241] = "Max Log File Count";metadata[242] = "int";metadata[243] = "-1";metadata[244] = "";metadata[245] = "A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.";metadata[246] = "false";metadata[247] = "Logging";metadata[248] = "true";metadata[249] = "";metadata[250] = "";metadata[251] = "";metadata[252] = "Logfile=NotEmpty";metadata[253] = "";metadata[254] = "";
            // Record 17. The type is "string" rather than int, which fits a default with a unit
            // suffix, "100MB". The description's example writes "10 MB" with a space, so both
            // spellings occur in the text. Its condition is the same as MaxLogFileCount's.
            metadata[255] = "MaxLogFileSize";metadata[256] = "Max Log File Size";metadata[257] = "string";metadata[258] = "100MB";metadata[259] = "";metadata[260] = "A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.";metadata[261] = "false";metadata[262] = "Logging";metadata[263] = "true";metadata[264] = "";metadata[265] = "";metadata[266] = "";metadata[267] = "Logfile=NotEmpty";metadata[268] = "";metadata[269] = "";
            // Record 18 starts at index 270. Like MaxLogFileCount it defaults to "-1" and is typed
            // int. Its category is Misc, which most settings outside the named groups in this
            // block share.
            metadata[270] = "MaxRows";metadata[271] = "Max Rows";metadata[272] = "int";metadata[273] = "-1";metadata[274] = "";metadata[275] = "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.";metadata[276] = "false";metadata[277] = "Misc";metadata[278] = "true";metadata[279] = "";metadata[280] = "";metadata[281] = "";metadata[282] = "";metadata[283] = "";metadata[284] = "";
            // Record 19. Seven records in this block carry category "Caching": AutoCache,
            // CacheConnection, CacheLocation, CacheMetadata, CacheProvider, CacheTolerance and
            // this one.
            metadata[285] = "Offline";metadata[286] = "Offline";metadata[287] = "bool";metadata[288] = "false";metadata[289] = "";metadata[290] = "Use offline mode to get the data from the cache instead of the live source.";metadata[291] = "false";metadata[292] = "Caching";metadata[293] = "true";metadata[294] = "";metadata[295] = "";metadata[296] = "";metadata[297] = "";metadata[298] = "";metadata[299] = "";
            // Record 20 is a plain string with no default, allowed list or condition: offsets 3, 4
            // and 9 to 14 are all empty. Most records in the later block take this same minimal
            // shape.
            metadata[300] = "Other";metadata[301] = "Other";metadata[302] = "string";metadata[303] = "";metadata[304] = "";metadata[305] = "These hidden properties are used only in specific use cases.";metadata[306] = "false";metadata[307] = "Misc";metadata[308] = "true";metadata[309] = "";metadata[310] = "";metadata[311] = "";metadata[312] = "";metadata[313] = "";metadata[314] = "";
            // Record 21 is the only record in the first block with an empty category at offset 7
            // (index 322). Grouping by category puts it in an unnamed group alongside the many
            // later records that also leave the category blank. Its default "1000" is typed int.
            metadata[315] = "Pagesize";metadata[316] = "Pagesize";metadata[317] = "int";metadata[318] = "1000";metadata[319] = "";metadata[320] = "The maximum number of results to return per page from Sage 50 UK.";metadata[321] = "false";metadata[322] = "";metadata[323] = "true";metadata[324] = "";metadata[325] = "";metadata[326] = "";metadata[327] = "";metadata[328] = "";metadata[329] = "";
            // Record 22. Required is "true" and offset 11 holds "1". In this table offset 11 is
            // non-empty only for the four required records, AuthScheme, Password, URL and User,
            // all in category Authentication. The same eight-value condition on AuthScheme appears
            // on User at index 672.
            metadata[330] = "Password";metadata[331] = "Password";metadata[332] = "string";metadata[333] = "";metadata[334] = "";metadata[335] = "The password used to authenticate the user.";metadata[336] = "true";metadata[337] = "Authentication";metadata[338] = "true";metadata[339] = "PASSWORD";metadata[340] = "3";metadata[341] = "1";metadata[342] = "AuthScheme=Auto,Password,Basic,NTLM,Digest,Negotiate,SharePointOnline,AzureHDInsight";metadata[343] = "";metadata[344] = "";
            // Record 23. The pool settings are four consecutive records (indices 345 to 404) with
            // defaults 60, 100, 1 and 60. All are typed int and all carry the condition
            // UseConnectionPooling=true. ConnectionLifeTime at index 105 has that same condition
            // but sorts elsewhere.
            metadata[345] = "PoolIdleTimeout";metadata[346] = "Pool Idle Timeout";metadata[347] = "int";metadata[348] = "60";metadata[349] = "";metadata[350] = "The allowed idle time for a connection before it is closed.";metadata[351] = "false";metadata[352] = "Misc";metadata[353] = "true";metadata[354] = "";metadata[355] = "";metadata[356] = "";metadata[357] = "UseConnectionPooling=true";metadata[358] = "";metadata[359] = "";
            // Record 24. The stored maximum "100" is larger than PoolMinSize's "1". The table does
            // not check that relation, so an edit to either default is not compared with the
            // other.
            metadata[360] = "PoolMaxSize";metadata[361] = "Pool Max Size";metadata[362] = "int";metadata[363] = "100";metadata[364] = "";metadata[365] = "The maximum connections in the pool.";metadata[366] = "false";metadata[367] = "Misc";metadata[368] = "true";metadata[369] = "";metadata[370] = "";metadata[371] = "";metadata[372] = "UseConnectionPooling=true";metadata[373] = "";metadata[374] = "";
            // Record 25 covers indices 375 to 389. Compared with the other Pool records, only
            // offsets 0, 1, 3 and 5 change; the type, category, flags and condition are the same.
            metadata[375] = "PoolMinSize";metadata[376] = "Pool Min Size";metadata[377] = "int";metadata[378] = "1";metadata[379] = "";metadata[380] = "The minimum number of connections in the pool.";metadata[381] = "false";metadata[382] = "Misc";metadata[383] = "true";metadata[384] = "";metadata[385] = "";metadata[386] = "";metadata[387] = "UseConnectionPooling=true";metadata[388] = "";metadata[389] = "";
            // Record 26. The default "60" is the same text as PoolIdleTimeout's, and the
            // description here gives the unit as seconds.
            metadata[390] = "PoolWaitTime";metadata[391] = "Pool Wait Time";metadata[392] = "int";metadata[393] = "60";metadata[394] = "";metadata[395] = "The max seconds to wait for an available connection.";metadata[396] = "false";metadata[397] = "Misc";metadata[398] = "true";metadata[399] = "";metadata[400] = "";metadata[401] = "";metadata[402] = "UseConnectionPooling=true";metadata[403] = "";metadata[404] = "";
            // Record 27. The allowed list has six schemes, and the default BASIC is one of them.
            // The condition ProxyAutoDetect=false uses lower-case false, while ProxyAutoDetect's
            // default at index 423 is "True", so an exact-case comparison would see different
            // spellings.
            metadata[405] = "ProxyAuthScheme";metadata[406] = "Proxy Auth Scheme";metadata[407] = "string";metadata[408] = "BASIC";metadata[409] = "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY";metadata[410] = "The authentication type to use to authenticate to the ProxyServer proxy.";metadata[411] = "false";metadata[412] = "Proxy";metadata[413] = "true";metadata[414] = "";metadata[415] = "3";metadata[416] = "";metadata[417] = "ProxyAutoDetect=false";metadata[418] = "";metadata[419] = "";
            // Record 28, with offset 10 set to "1". Within Proxy the offset-10 digits run 1 to 7
            // across ProxyAutoDetect, ProxyServer, ProxyAuthScheme, ProxyUser, ProxyPassword,
            // ProxyPort and ProxySSLType, and ProxyExceptions leaves that slot empty. Two records
            // name this key in their conditions: ProxyAuthScheme and ProxyServer.
            metadata[420] = "ProxyAutoDetect";metadata[421] = "Proxy Auto Detect";metadata[422] = "bool";metadata[423] = "True";metadata[424] = "";metadata[425] = "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.";metadata[426] = "false";metadata[427] = "Proxy";metadata[428] = "true";metadata[429] = "";metadata[430] = "1";metadata[431] = "";metadata[432] = "";metadata[433] = "";metadata[434] = "";
            // Record 29. The description speaks of a semicolon-separated list, unlike the
            // comma-separated allowed lists at offset 4. The value is typed string and is stored
            // without being parsed.
            metadata[435] = "ProxyExceptions";metadata[436] = "Proxy Exceptions";metadata[437] = "string";metadata[438] = "";metadata[439] = "";metadata[440] = "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .";metadata[441] = "false";metadata[442] = "Proxy";metadata[443] = "true";metadata[444] = "";metadata[445] = "";metadata[446] = "";metadata[447] = "ProxyServer=NotEmpty";metadata[448] = "";metadata[449] = "";
            // Record 30. The condition lists ProxyAuthScheme's allowed values without NONE, five
            // of the six. ProxyUser at index 522 repeats the identical string, so both must be
            // edited together if the scheme list changes.
            metadata[450] = "ProxyPassword";metadata[451] = "Proxy Password";metadata[452] = "string";metadata[453] = "";metadata[454] = "";metadata[455] = "A password to be used to authenticate to the ProxyServer proxy.";metadata[456] = "false";metadata[457] = "Proxy";metadata[458] = "true";metadata[459] = "PASSWORD";metadata[460] = "5";metadata[461] = "";metadata[462] = "ProxyAuthScheme=BASIC,DIGEST,NEGOTIATE,NTLM,PROPRIETARY";metadata[463] = "";metadata[464] = "";
            // Record 31. The default "80" is stored as text under type int, like every numeric
            // default in the table. Nothing here checks the range, and FirewallPort's default is
            // "0".
            metadata[465] = "ProxyPort";metadata[466] = "Proxy Port";metadata[467] = "int";metadata[468] = "80";metadata[469] = "";metadata[470] = "The TCP port the ProxyServer proxy is running on.";metadata[471] = "false";metadata[472] = "Proxy";metadata[473] = "true";metadata[474] = "";metadata[475] = "6";metadata[476] = "";metadata[477] = "ProxyServer=NotEmpty";metadata[478] = "";metadata[479] = "";
            // Record 32. The Proxy conditions form two levels. This key and ProxyAuthScheme depend
            // on ProxyAutoDetect=false, and ProxyExceptions, ProxyPort and ProxySSLType depend on
            // this key being NotEmpty.
            metadata[480] = "ProxyServer";metadata[481] = "Proxy Server";metadata[482] = "string";metadata[483] = "";metadata[484] = "";metadata[485] = "The hostname or IP address of a proxy to route HTTP traffic through.";metadata[486] = "false";metadata[487] = "Proxy";metadata[488] = "true";metadata[489] = "";metadata[490] = "2";metadata[491] = "";metadata[492] = "ProxyAutoDetect=false";metadata[493] = "";metadata[494] = "";
            // Record 33. ProxyServer sorts before ProxySSLType because the comparison ignores case
            // ("se" before "ss"). The default AUTO is the first of four allowed values.
            metadata[495] = "ProxySSLType";metadata[496] = "Proxy SSL Type";metadata[497] = "string";metadata[498] = "AUTO";metadata[499] = "AUTO,ALWAYS,NEVER,TUNNEL";metadata[500] = "The SSL type to use when connecting to the ProxyServer proxy.";metadata[501] = "false";metadata[502] = "Proxy";metadata[503] = "true";metadata[504] = "";metadata[505] = "7";metadata[506] = "";metadata[507] = "ProxyServer=NotEmpty";metadata[508] = "";metadata[509] = "";
            // Record 34 is the last Proxy record and ends at index 524. Its condition string is
            // identical to ProxyPassword's.
            metadata[510] = "ProxyUser";metadata[511] = "Proxy User";metadata[512] = "string";metadata[513] = "";metadata[514] = "";metadata[515] = "A user name to be used to authenticate to the ProxyServer proxy.";metadata[516] = "false";metadata[517] = "Proxy";metadata[518] = "true";metadata[519] = "";metadata[520] = "4";metadata[521] = "";metadata[522] = "ProxyAuthScheme=BASIC,DIGEST,NEGOTIATE,NTLM,PROPRIETARY";metadata[523] = "";metadata[524] = "";
            // Record 35 is in category Misc and typed string, with no default, allowed list or
            // condition.
            metadata[525] = "PseudoColumns";metadata[526] = "Pseudo Columns";metadata[527] = "string";metadata[528] = "";metadata[529] = "";metadata[530] = "This property indicates whether or not to include pseudo columns as columns to the table.";metadata[531] = "false";metadata[532] = "Misc";metadata[533] = "true";metadata[534] = "";metadata[535] = "";metadata[536] = "";metadata[537] = "";metadata[538] = "";metadata[539] = "";
            // Record 36. Under case-insensitive order "Readonly" precedes "RTK" because e comes
            // before t, and the same rule decides where any new key goes.
            metadata[540] = "Readonly";metadata[541] = "Readonly";metadata[542] = "bool";metadata[543] = "false";metadata[544] = "";metadata[545] = "You can use this property to enforce read-only access to Sage 50 UK from the provider.";metadata[546] = "false";metadata[547] = "Misc";metadata[548] = "true";metadata[549] = "";metadata[550] = "";metadata[551] = "";metadata[552] = "";metadata[553] = "";metadata[554] = "";
            // Record 37 covers indices 555 to 569. Every slot after the category and offset 8 is
            // left empty.
            metadata[555] = "RTK";metadata[556] = "RTK";metadata[557] = "string";metadata[558] = "";metadata[559] = "";metadata[560] = "The runtime key used for licensing.";metadata[561] = "false";metadata[562] = "Misc";metadata[563] = "true";metadata[564] = "";metadata[565] = "";metadata[566] = "";metadata[567] = "";metadata[568] = "";metadata[569] = "";
            // Record 38 is the only record with category SSL. MULTILINE at offset 14 is the hint
            // also given to OAuthTokenLeaseTime and SSLCert in the later block.
            metadata[570] = "SSLServerCert";metadata[571] = "SSL Server Cert";metadata[572] = "string";metadata[573] = "";metadata[574] = "";metadata[575] = "The certificate to be accepted from the server when connecting using TLS/SSL.";metadata[576] = "false";metadata[577] = "SSL";metadata[578] = "true";metadata[579] = "";metadata[580] = "";metadata[581] = "";metadata[582] = "";metadata[583] = "";metadata[584] = "MULTILINE";
            // Record 39. Its default is "true" in lower case. Boolean defaults across the table
            // use both "true"/"false" and "True"/"False", and a case-insensitive parse such as
            // bool.Parse reads both spellings the same way.
            metadata[585] = "SupportEnhancedSQL";metadata[586] = "Support Enhanced SQL";metadata[587] = "bool";metadata[588] = "true";metadata[589] = "";metadata[590] = "This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.";metadata[591] = "false";metadata[592] = "Misc";metadata[593] = "true";metadata[594] = "";metadata[595] = "";metadata[596] = "";metadata[597] = "";metadata[598] = "";metadata[599] = "";
            // Record 40 is in category Schema, which it shares with Location and Views. The
            // description's example value is comma-separated, yet the type is plain string and no
            // allowed list is given.
            metadata[600] = "Tables";metadata[601] = "Tables";metadata[602] = "string";metadata[603] = "";metadata[604] = "";metadata[605] = "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.";metadata[606] = "false";metadata[607] = "Schema";metadata[608] = "true";metadata[609] = "";metadata[610] = "";metadata[611] = "";metadata[612] = "";metadata[613] = "";metadata[614] = "";
            // Record 41. The default "60" is under type int, and the description gives the unit as
            // seconds. ConnectTimeout in the later block is a separate key typed string with no
            // default.
            metadata[615] = "Timeout";metadata[616] = "Timeout";metadata[617] = "int";metadata[618] = "60";metadata[619] = "";metadata[620] = "The value in seconds until the timeout error is thrown, canceling the operation.";metadata[621] = "false";metadata[622] = "Misc";metadata[623] = "true";metadata[624] = "";metadata[625] = "";metadata[626] = "";metadata[627] = "";metadata[628] = "";metadata[629] = "";
            // Record 42. Required is "true", and offsets 10 and 11 both hold "1". In
            // Authentication the offset-10 digits are 1 for URL, 2 for User, 3 for Password and 4
            // for AuthScheme, each distinct.
            metadata[630] = "URL";metadata[631] = "URL";metadata[632] = "string";metadata[633] = "";metadata[634] = "";metadata[635] = "URL to the Sage 50 UK SData service. For example, http://MySite:5493/sdata/accounts50/GCRM/MyDatasetId/.";metadata[636] = "true";metadata[637] = "Authentication";metadata[638] = "true";metadata[639] = "";metadata[640] = "1";metadata[641] = "1";metadata[642] = "";metadata[643] = "";metadata[644] = "";
            // Record 43. The default "False" is capitalised, while the five Pool and
            // ConnectionLifeTime conditions that name this key ask for "true" in lower case.
            metadata[645] = "UseConnectionPooling";metadata[646] = "Use Connection Pooling";metadata[647] = "bool";metadata[648] = "False";metadata[649] = "";metadata[650] = "This property enables connection pooling.";metadata[651] = "false";metadata[652] = "Misc";metadata[653] = "true";metadata[654] = "";metadata[655] = "";metadata[656] = "";metadata[657] = "";metadata[658] = "";metadata[659] = "";
            // Record 44 starts at index 660. It is required, in category Authentication, with
            // offset 11 set to "1", and it carries the same eight-value AuthScheme condition as
            // Password.
            metadata[660] = "User";metadata[661] = "User";metadata[662] = "string";metadata[663] = "";metadata[664] = "";metadata[665] = "The Sage 50 UK user account used to authenticate.";metadata[666] = "true";metadata[667] = "Authentication";metadata[668] = "true";metadata[669] = "";metadata[670] = "2";metadata[671] = "1";metadata[672] = "AuthScheme=Auto,Password,Basic,NTLM,Digest,Negotiate,SharePointOnline,AzureHDInsight";metadata[673] = "";metadata[674] = "";
            // Record 45 is typed string even though its default "1" is numeric, unlike Timeout and
            // the Pool settings, which use int.
            metadata[675] = "Verbosity";metadata[676] = "Verbosity";metadata[677] = "string";metadata[678] = "1";metadata[679] = "";metadata[680] = "The verbosity level that determines the amount of detail included in the log file.";metadata[681] = "false";metadata[682] = "Logging";metadata[683] = "true";metadata[684] = "";metadata[685] = "";metadata[686] = "";metadata[687] = "";metadata[688] = "";metadata[689] = "";
            // Record 46 is the last of the first block and ends at index 704, which is 47 × 15 −
            // 1. The next record begins at 705, so the two blocks meet with no gap and no overlap.
            metadata[690] = "Views";metadata[691] = "Views";metadata[692] = "string";metadata[693] = "";metadata[694] = "";metadata[695] = "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.";metadata[696] = "false";metadata[697] = "Schema";metadata[698] = "true";metadata[699] = "";metadata[700] = "";metadata[701] = "";metadata[702] = "";metadata[703] = "";metadata[704] = "";
      

            // Additional Metadata
            metadata[705] = "AllowLoadLocalInfile";
            // Record 47, whose key is at index 705, opens the later block. Its 94 records are
            // written one slot per line, but the index arithmetic is unchanged: record n starts at
            // 15 × n, here 15 × 47 = 705. In every one of these records offsets 6 and 8 are
            // "false", offsets 4 and 5 are empty, and offsets 10, 11 and 13 are empty.
            metadata[706] = "Allow Load Local Infile";
            metadata[707] = "string";
            metadata[708] = "";//default value
            metadata[709] = "";//supported value
            metadata[710] = "";//description
            metadata[711] = "false";//is required
            metadata[712] = ""; //Category
            // Offset 8 of record 47 is at index 713. The unlabelled lines in each later record are
            // offsets 8 to 14. Each value lands wherever its bracketed index says, whatever its
            // position among the lines, so moving a value to another field means changing that
            // index.
            metadata[713] = "false";
            metadata[714] = "";
            metadata[715] = "";
            metadata[716] = "";
            metadata[717] = "";
            metadata[718] = "";
            metadata[719] = "";
            // Record 48 starts at 720 = 15 × 48. It has the same shape as the record above: typed
            // string, with every slot empty apart from the two "false" flags.
            metadata[720] = "AllowLocalInfile";
            metadata[721] = "Allow Local Infile";
            metadata[722] = "string";
            metadata[723] = "";//default value
            metadata[724] = "";//supported value
            metadata[725] = "";//description
            metadata[726] = "false";//is required
            metadata[727] = ""; //Category
            metadata[728] = "false";
            metadata[729] = "";
            metadata[730] = "";
            metadata[731] = "";
            metadata[732] = "";
            metadata[733] = "";
            metadata[734] = "";
            metadata[735] = "AllowReadOnlyColumnsInUpdate";
            metadata[736] = "Allow Read Only Columns In Update";
            metadata[737] = "bool";
            // Record 49's "false" at index 738 is the first filled default in this block. Most
            // later records leave offset 3 empty.
            metadata[738] = "false";//default value
            metadata[739] = "";//supported value
            metadata[740] = "";//description
            metadata[741] = "false";//is required
            metadata[742] = ""; //Category
            metadata[743] = "false";
            metadata[744] = "";
            metadata[745] = "";
            metadata[746] = "";
            metadata[747] = "";
            metadata[748] = "";
            metadata[749] = "";
            metadata[750] = "BooleanAsBit";
            metadata[751] = "Boolean As Bit";
            metadata[752] = "bool";
            // Record 50 defaults to "True" with a capital T, the same spelling CheckPromptMode and
            // SupportAccessLinkedMode use further down.
            metadata[753] = "True";//default value
            metadata[754] = "";//supported value
            metadata[755] = "";//description
            metadata[756] = "false";//is required
            metadata[757] = ""; //Category
            metadata[758] = "false";
            metadata[759] = "";
            metadata[760] = "";
            metadata[761] = "";
            metadata[762] = "";
            metadata[763] = "";
            metadata[764] = "";
            metadata[765] = "BooleanColumnSize";
            metadata[766] = "Boolean Column Size";
            metadata[767] = "string";
            metadata[768] = "";//default value
            metadata[769] = "";//supported value
            metadata[770] = "";//description
            metadata[771] = "false";//is required
            metadata[772] = ""; //Category
            metadata[773] = "false";
            metadata[774] = "";
            metadata[775] = "";
            metadata[776] = "";
            metadata[777] = "";
            metadata[778] = "";
            metadata[779] = "";
            metadata[780] = "CacheCommandTimeout";
            metadata[781] = "Cache Command Timeout";
            metadata[782] = "string";
            // Record 52 has a number-like default "300" typed "string", not "int", so going by
            // offset 2 alone it is text. It is the first later record with a category.
            metadata[783] = "300";//default value
            metadata[784] = "";//supported value
            metadata[785] = "";//description
            metadata[786] = "false";//is required
            metadata[787] = "Caching"; //Category
            metadata[788] = "false";
            metadata[789] = "";
            metadata[790] = "";
            metadata[791] = "";
            metadata[792] = "";
            metadata[793] = "";
            metadata[794] = "";
            metadata[795] = "CacheOptions";
            metadata[796] = "Cache Options";
            metadata[797] = "string";
            metadata[798] = "";//default value
            metadata[799] = "";//supported value
            metadata[800] = "";//description
            metadata[801] = "false";//is required
            // Records 53 to 57, CacheOptions through CacheTransactionSize, all carry category
            // Caching. Together with CacheCommandTimeout just above, six consecutive later records
            // extend the Caching group.
            metadata[802] = "Caching"; //Category
            metadata[803] = "false";
            metadata[804] = "";
            metadata[805] = "";
            metadata[806] = "";
            metadata[807] = "";
            metadata[808] = "";
            metadata[809] = "";
            metadata[810] = "CacheSchema";
            metadata[811] = "Cache Schema";
            metadata[812] = "string";
            metadata[813] = "";//default value
            metadata[814] = "";//supported value
            metadata[815] = "";//description
            metadata[816] = "false";//is required
            metadata[817] = "Caching"; //Category
            metadata[818] = "false";
            metadata[819] = "";
            metadata[820] = "";
            metadata[821] = "";
            metadata[822] = "";
            metadata[823] = "";
            metadata[824] = "";
            metadata[825] = "CacheStatusConnection";
            metadata[826] = "Cache Status Connection";
            metadata[827] = "string";
            metadata[828] = "";//default value
            metadata[829] = "";//supported value
            metadata[830] = "";//description
            metadata[831] = "false";//is required
            metadata[832] = "Caching"; //Category
            metadata[833] = "false";
            metadata[834] = "";
            metadata[835] = "";
            metadata[836] = "";
            metadata[837] = "";
            metadata[838] = "";
            metadata[839] = "";
            metadata[840] = "CacheStatusProvider";
            metadata[841] = "Cache Status Provider";
            metadata[842] = "string";
            metadata[843] = "";//default value
            metadata[844] = "";//supported value
            metadata[845] = "";//description
            metadata[846] = "false";//is required
            metadata[847] = "Caching"; //Category
            metadata[848] = "false";
            metadata[849] = "";
            metadata[850] = "";
            metadata[851] = "";
            metadata[852] = "";
            metadata[853] = "";
            metadata[854] = "";
            metadata[855] = "CacheTransactionSize";
            metadata[856] = "Cache Transaction Size";
            metadata[857] = "string";
            metadata[858] = "";//default value
            metadata[859] = "";//supported value
            metadata[860] = "";//description
            metadata[861] = "false";//is required
            metadata[862] = "Caching"; //Category
            metadata[863] = "false";
            metadata[864] = "";
            metadata[865] = "";
            metadata[866] = "";
            metadata[867] = "";
            metadata[868] = "";
            metadata[869] = "";
            metadata[870] = "CallbackURL";
            metadata[871] = "Callback URL";
            metadata[872] = "string";
            metadata[873] = "";//default value
            metadata[874] = "";//supported value
            metadata[875] = "";//description
            metadata[876] = "false";//is required
            // Record 58 is in category OAuth, a category no first-block record uses.
            // OAuthEncryptKey is the only other record that carries it.
            metadata[877] = "OAuth"; //Category
            metadata[878] = "false";
            metadata[879] = "";
            metadata[880] = "";
            metadata[881] = "";
            metadata[882] = "";
            metadata[883] = "";
            metadata[884] = "";
            metadata[885] = "Charset";
            metadata[886] = "Charset";
            metadata[887] = "string";
            metadata[888] = "";//default value
            metadata[889] = "";//supported value
            metadata[890] = "";//description
            metadata[891] = "false";//is required
            metadata[892] = ""; //Category
            metadata[893] = "false";
            metadata[894] = "";
            metadata[895] = "";
            metadata[896] = "";
            metadata[897] = "";
            metadata[898] = "";
            metadata[899] = "";
            metadata[900] = "CheckPromptMode";
            metadata[901] = "Check Prompt Mode";
            metadata[902] = "bool";
            // Record 60 is a bool defaulting to "True".
            metadata[903] = "True";//default value
            metadata[904] = "";//supported value
            metadata[905] = "";//description
            metadata[906] = "false";//is required
            metadata[907] = ""; //Category
            metadata[908] = "false";
            metadata[909] = "";
            metadata[910] = "";
            metadata[911] = "";
            metadata[912] = "";
            metadata[913] = "";
            metadata[914] = "";
            metadata[915] = "Class";
            metadata[916] = "Class";
            metadata[917] = "string";
            metadata[918] = "";//default value
            metadata[919] = "";//supported value
            metadata[920] = "";//description
            metadata[921] = "false";//is required
            metadata[922] = ""; //Category
            metadata[923] = "false";
            metadata[924] = "";
            metadata[925] = "";
            metadata[926] = "";
            metadata[927] = "";
            metadata[928] = "";
            metadata[929] = "";
            metadata[930] = "ClientCulture";
            metadata[931] = "Client Culture";
            metadata[932] = "string";
            metadata[933] = "";//default value
            metadata[934] = "";//supported value
            metadata[935] = "";//description
            metadata[936] = "false";//is required
            metadata[937] = ""; //Category
            metadata[938] = "false";
            metadata[939] = "";
            metadata[940] = "";
            metadata[941] = "";
            metadata[942] = "";
            metadata[943] = "";
            metadata[944] = "";
            // Record 63 is a separate key from Timeout at index 615. It is typed string with no
            // default, while Timeout is typed int and defaults to "60".
            metadata[945] = "ConnectTimeout";
            metadata[946] = "Connect Timeout";
            metadata[947] = "string";
            metadata[948] = "";//default value
            metadata[949] = "";//supported value
            metadata[950] = "";//description
            metadata[951] = "false";//is required
            metadata[952] = ""; //Category
            metadata[953] = "false";
            metadata[954] = "";
            metadata[955] = "";
            metadata[956] = "";
            metadata[957] = "";
            metadata[958] = "";
            metadata[959] = "";
            metadata[960] = "ContentBidiFormatStr";
            metadata[961] = "Content Bidi Format Str";
            metadata[962] = "string";
            metadata[963] = "";//default value
            metadata[964] = "";//supported value
            metadata[965] = "";//description
            metadata[966] = "false";//is required
            metadata[967] = ""; //Category
            metadata[968] = "false";
            metadata[969] = "";
            metadata[970] = "";
            metadata[971] = "";
            metadata[972] = "";
            metadata[973] = "";
            metadata[974] = "";
            metadata[975] = "ConvertDatetimeToGMT";
            metadata[976] = "Convert Datetime To GMT";
            metadata[977] = "bool";
            // Record 65 is typed bool yet has an empty default. It is the first of seven such bool
            // records in this block, so code turning defaults into values meets an empty string
            // under type bool, which bool.Parse rejects with a FormatException.
            metadata[978] = "";//default value
            metadata[979] = "";//supported value
            metadata[980] = "";//description
            metadata[981] = "false";//is required
            metadata[982] = ""; //Category
            metadata[983] = "false";
            metadata[984] = "";
            metadata[985] = "";
            metadata[986] = "";
            metadata[987] = "";
            metadata[988] = "";
            metadata[989] = "";
            metadata[990] = "Culture";
            metadata[991] = "Culture";
            metadata[992] = "string";
            metadata[993] = "";//default value
            metadata[994] = "";//supported value
            metadata[995] = "";//description
            metadata[996] = "false";//is required
            metadata[997] = ""; //Category
            metadata[998] = "false";
            metadata[999] = "";
            metadata[1000] = "";
            metadata[1001] = "";
            metadata[1002] = "";
            metadata[1003] = "";
            metadata[1004] = "";
            metadata[1005] = "Database";
            metadata[1006] = "Database";
            metadata[1007] = "string";
            metadata[1008] = "";//default value
            metadata[1009] = "";//supported value
            metadata[1010] = "";//description
            metadata[1011] = "false";//is required
            metadata[1012] = ""; //Category
            metadata[1013] = "false";
            metadata[1014] = "";
            metadata[1015] = "";
            metadata[1016] = "";
            metadata[1017] = "";
            metadata[1018] = "";
            metadata[1019] = "";
            metadata[1020] = "DateStringFormat";
            metadata[1021] = "Date String Format";
            metadata[1022] = "string";
            metadata[1023] = "";//default value
            metadata[1024] = "";//supported value
            metadata[1025] = "";//description
            metadata[1026] = "false";//is required
            metadata[1027] = ""; //Category
            metadata[1028] = "false";
            metadata[1029] = "";
            metadata[1030] = "";
            metadata[1031] = "";
            metadata[1032] = "";
            metadata[1033] = "";
            metadata[1034] = "";
            metadata[1035] = "DateTimeStringFormat";
            metadata[1036] = "Date Time String Format";
            metadata[1037] = "string";
            metadata[1038] = "";//default value
            metadata[1039] = "";//supported value
            metadata[1040] = "";//description
            metadata[1041] = "false";//is required
            metadata[1042] = ""; //Category
            metadata[1043] = "false";
            metadata[1044] = "";
            metadata[1045] = "";
            metadata[1046] = "";
            metadata[1047] = "";
            metadata[1048] = "";
            metadata[1049] = "";
            metadata[1050] = "DefaultColumnSize";
            metadata[1051] = "Default Column Size";
            metadata[1052] = "string";
            metadata[1053] = "";//default value
            metadata[1054] = "";//supported value
            metadata[1055] = "";//description
            metadata[1056] = "false";//is required
            metadata[1057] = ""; //Category
            metadata[1058] = "false";
            metadata[1059] = "";
            metadata[1060] = "";
            metadata[1061] = "";
            metadata[1062] = "";
            metadata[1063] = "";
            metadata[1064] = "";
            metadata[1065] = "DefaultDecimalPrecision";
            metadata[1066] = "Default Decimal Precision";
            metadata[1067] = "string";
            metadata[1068] = "";//default value
            metadata[1069] = "";//supported value
            metadata[1070] = "";//description
            metadata[1071] = "false";//is required
            metadata[1072] = ""; //Category
            metadata[1073] = "false";
            metadata[1074] = "";
            metadata[1075] = "";
            metadata[1076] = "";
            metadata[1077] = "";
            metadata[1078] = "";
            metadata[1079] = "";
            metadata[1080] = "DefaultDecimalScale";
            metadata[1081] = "Default Decimal Scale";
            metadata[1082] = "string";
            metadata[1083] = "";//default value
            metadata[1084] = "";//supported value
            metadata[1085] = "";//description
            metadata[1086] = "false";//is required
            metadata[1087] = ""; //Category
            metadata[1088] = "false";
            metadata[1089] = "";
            metadata[1090] = "";
            metadata[1091] = "";
            metadata[1092] = "";
            metadata[1093] = "";
            metadata[1094] = "";
            metadata[1095] = "DefaultTimestampScale";
            metadata[1096] = "Default Timestamp Scale";
            metadata[1097] = "string";
            metadata[1098] = "";//default value
            metadata[1099] = "";//supported value
            metadata[1100] = "";//description
            metadata[1101] = "false";//is required
            metadata[1102] = ""; //Category
            metadata[1103] = "false";
            metadata[1104] = "";
            metadata[1105] = "";
            metadata[1106] = "";
            metadata[1107] = "";
            metadata[1108] = "";
            metadata[1109] = "";
            metadata[1110] = "DisableTelemetry";
            metadata[1111] = "Disable Telemetry";
            metadata[1112] = "string";
            metadata[1113] = "";//default value
            metadata[1114] = "";//supported value
            metadata[1115] = "";//description
            metadata[1116] = "false";//is required
            metadata[1117] = ""; //Category
            metadata[1118] = "false";
            metadata[1119] = "";
            metadata[1120] = "";
            metadata[1121] = "";
            metadata[1122] = "";
            metadata[1123] = "";
            metadata[1124] = "";
            metadata[1125] = "Driver";
            metadata[1126] = "Driver";
            metadata[1127] = "string";
            metadata[1128] = "";//default value
            metadata[1129] = "";//supported value
            metadata[1130] = "";//description
            metadata[1131] = "false";//is required
            metadata[1132] = ""; //Category
            metadata[1133] = "false";
            metadata[1134] = "";
            metadata[1135] = "";
            metadata[1136] = "";
            metadata[1137] = "";
            metadata[1138] = "";
            metadata[1139] = "";
            metadata[1140] = "EmptyDateValue";
            metadata[1141] = "Empty Date Value";
            metadata[1142] = "string";
            metadata[1143] = "";//default value
            metadata[1144] = "";//supported value
            metadata[1145] = "";//description
            metadata[1146] = "false";//is required
            metadata[1147] = ""; //Category
            metadata[1148] = "false";
            metadata[1149] = "";
            metadata[1150] = "";
            metadata[1151] = "";
            metadata[1152] = "";
            metadata[1153] = "";
            metadata[1154] = "";
            metadata[1155] = "EnableLooseCriteriaEvaluation";
            metadata[1156] = "Enable Loose Criteria Evaluation";
            metadata[1157] = "bool";
            // Records 77 to 79 at indices 1155 to 1199 are three consecutive bools, each
            // defaulting to lower-case "false".
            metadata[1158] = "false";//default value
            metadata[1159] = "";//supported value
            metadata[1160] = "";//description
            metadata[1161] = "false";//is required
            metadata[1162] = ""; //Category
            metadata[1163] = "false";
            metadata[1164] = "";
            metadata[1165] = "";
            metadata[1166] = "";
            metadata[1167] = "";
            metadata[1168] = "";
            metadata[1169] = "";
            metadata[1170] = "EnableMultipeSyncs";
            metadata[1171] = "Enable Multipe Syncs";
            metadata[1172] = "bool";
            metadata[1173] = "false";//default value
            metadata[1174] = "";//supported value
            metadata[1175] = "";//description
            metadata[1176] = "false";//is required
            metadata[1177] = ""; //Category
            metadata[1178] = "false";
            metadata[1179] = "";
            metadata[1180] = "";
            metadata[1181] = "";
            metadata[1182] = "";
            metadata[1183] = "";
            metadata[1184] = "";
            metadata[1185] = "EnablePowerBICriteriaModifier";
            metadata[1186] = "Enable Power BI Criteria Modifier";
            metadata[1187] = "bool";
            metadata[1188] = "false";//default value
            metadata[1189] = "";//supported value
            metadata[1190] = "";//description
            metadata[1191] = "false";//is required
            metadata[1192] = ""; //Category
            metadata[1193] = "false";
            metadata[1194] = "";
            metadata[1195] = "";
            metadata[1196] = "";
            metadata[1197] = "";
            metadata[1198] = "";
            metadata[1199] = "";
            metadata[1200] = "EncAlgo";
            metadata[1201] = "Enc Algo";
            metadata[1202] = "string";
            // EncAlgo follows the three Enable records because, ignoring case, "enab" sorts before
            // "enca".
            metadata[1203] = "";//default value
            metadata[1204] = "";//supported value
            metadata[1205] = "";//description
            metadata[1206] = "false";//is required
            metadata[1207] = ""; //Category
            metadata[1208] = "false";
            metadata[1209] = "";
            metadata[1210] = "";
            metadata[1211] = "";
            metadata[1212] = "";
            metadata[1213] = "";
            metadata[1214] = "";
            metadata[1215] = "EncIV";
            metadata[1216] = "Enc IV";
            metadata[1217] = "string";
            metadata[1218] = "";//default value
            metadata[1219] = "";//supported value
            metadata[1220] = "";//description
            metadata[1221] = "false";//is required
            metadata[1222] = ""; //Category
            metadata[1223] = "false";
            metadata[1224] = "";
            metadata[1225] = "";
            metadata[1226] = "";
            metadata[1227] = "";
            metadata[1228] = "";
            metadata[1229] = "";
            metadata[1230] = "EncKey";
            metadata[1231] = "Enc Key";
            metadata[1232] = "string";
            metadata[1233] = "";//default value
            metadata[1234] = "";//supported value
            metadata[1235] = "";//description
            metadata[1236] = "false";//is required
            metadata[1237] = ""; //Category
            metadata[1238] = "false";
            metadata[1239] = "";
            metadata[1240] = "";
            metadata[1241] = "";
            metadata[1242] = "";
            metadata[1243] = "";
            metadata[1244] = "";
            metadata[1245] = "EncKeyLen";
            metadata[1246] = "Enc Key Len";
            metadata[1247] = "string";
            metadata[1248] = "";//default value
            metadata[1249] = "";//supported value
            metadata[1250] = "";//description
            metadata[1251] = "false";//is required
            metadata[1252] = ""; //Category
            metadata[1253] = "false";
            metadata[1254] = "";
            metadata[1255] = "";
            metadata[1256] = "";
            metadata[1257] = "";
            metadata[1258] = "";
            metadata[1259] = "";
            metadata[1260] = "ExcludeEmbeddedSchemas";
            metadata[1261] = "Exclude Embedded Schemas";
            metadata[1262] = "string";
            // The default is "False" but the type is "string", not bool.
            // ExecuteStoredProcForSchema and ValidateStoredProcedureParameters do the same with
            // "True" and "False", so offset 2 alone does not show which values are boolean text.
            metadata[1263] = "False";//default value
            metadata[1264] = "";//supported value
            metadata[1265] = "";//description
            metadata[1266] = "false";//is required
            metadata[1267] = ""; //Category
            metadata[1268] = "false";
            metadata[1269] = "";
            metadata[1270] = "";
            metadata[1271] = "";
            metadata[1272] = "";
            metadata[1273] = "";
            metadata[1274] = "";
            metadata[1275] = "ExecuteStoredProcForSchema";
            metadata[1276] = "Execute Stored Proc For Schema";
            metadata[1277] = "string";
            metadata[1278] = "True";//default value
            metadata[1279] = "";//supported value
            metadata[1280] = "";//description
            metadata[1281] = "false";//is required
            metadata[1282] = ""; //Category
            metadata[1283] = "false";
            metadata[1284] = "";
            metadata[1285] = "";
            metadata[1286] = "";
            metadata[1287] = "";
            metadata[1288] = "";
            metadata[1289] = "";
            metadata[1290] = "HideConnectionStringInLog";
            metadata[1291] = "Hide Connection String In Log";
            metadata[1292] = "bool";
            // Record 86 is a bool defaulting to lower-case "false", with no category.
            metadata[1293] = "false";//default value
            metadata[1294] = "";//supported value
            metadata[1295] = "";//description
            metadata[1296] = "false";//is required
            metadata[1297] = ""; //Category
            metadata[1298] = "false";
            metadata[1299] = "";
            metadata[1300] = "";
            metadata[1301] = "";
            metadata[1302] = "";
            metadata[1303] = "";
            metadata[1304] = "";
            metadata[1305] = "HideProperties";
            metadata[1306] = "Hide Properties";
            metadata[1307] = "string";
            metadata[1308] = "";//default value
            metadata[1309] = "";//supported value
            metadata[1310] = "";//description
            metadata[1311] = "false";//is required
            // HideProperties is the only later record in category Misc. Every other later record
            // is in Caching, OAuth, Logging or no category.
            metadata[1312] = "Misc"; //Category
            metadata[1313] = "false";
            metadata[1314] = "";
            metadata[1315] = "";
            metadata[1316] = "";
            metadata[1317] = "";
            metadata[1318] = "";
            metadata[1319] = "";
            metadata[1320] = "IgnoreTypeErrors";
            metadata[1321] = "Ignore Type Errors";
            metadata[1322] = "string";
            metadata[1323] = "";//default value
            metadata[1324] = "";//supported value
            metadata[1325] = "";//description
            metadata[1326] = "false";//is required
            metadata[1327] = ""; //Category
            metadata[1328] = "false";
            metadata[1329] = "";
            metadata[1330] = "";
            metadata[1331] = "";
            metadata[1332] = "";
            metadata[1333] = "";
            metadata[1334] = "";
            metadata[1335] = "IgnoreTypes";
            metadata[1336] = "Ignore Types";
            metadata[1337] = "string";
            metadata[1338] = "";//default value
            metadata[1339] = "";//supported value
            metadata[1340] = "";//description
            metadata[1341] = "false";//is required
            metadata[1342] = ""; //Category
            metadata[1343] = "false";
            metadata[1344] = "";
            metadata[1345] = "";
            metadata[1346] = "";
            metadata[1347] = "";
            metadata[1348] = "";
            metadata[1349] = "";
            metadata[1350] = "IncludeSynonyms";
            metadata[1351] = "Include Synonyms";
            metadata[1352] = "string";
            metadata[1353] = "";//default value
            metadata[1354] = "";//supported value
            metadata[1355] = "";//description
            metadata[1356] = "false";//is required
            metadata[1357] = ""; //Category
            metadata[1358] = "false";
            metadata[1359] = "";
            metadata[1360] = "";
            metadata[1361] = "";
            metadata[1362] = "";
            metadata[1363] = "";
            metadata[1364] = "";
            metadata[1365] = "Jar";
            metadata[1366] = "Jar";
            metadata[1367] = "string";
            metadata[1368] = "";//default value
            metadata[1369] = "";//supported value
            metadata[1370] = "";//description
            metadata[1371] = "false";//is required
            metadata[1372] = ""; //Category
            metadata[1373] = "false";
            metadata[1374] = "";
            metadata[1375] = "";
            metadata[1376] = "";
            metadata[1377] = "";
            metadata[1378] = "";
            metadata[1379] = "";
            metadata[1380] = "JdbcDriverClassName";
            metadata[1381] = "Jdbc Driver Class Name";
            metadata[1382] = "string";
            metadata[1383] = "";//default value
            metadata[1384] = "";//supported value
            metadata[1385] = "";//description
            metadata[1386] = "false";//is required
            metadata[1387] = ""; //Category
            metadata[1388] = "false";
            metadata[1389] = "";
            metadata[1390] = "";
            metadata[1391] = "";
            metadata[1392] = "";
            metadata[1393] = "";
            metadata[1394] = "";
            metadata[1395] = "JdbcURL";
            metadata[1396] = "Jdbc URL";
            metadata[1397] = "string";
            metadata[1398] = "";//default value
            metadata[1399] = "";//supported value
            metadata[1400] = "";//description
            metadata[1401] = "false";//is required
            metadata[1402] = ""; //Category
            metadata[1403] = "false";
            metadata[1404] = "";
            metadata[1405] = "";
            metadata[1406] = "";
            metadata[1407] = "";
            metadata[1408] = "";
            metadata[1409] = "";
            metadata[1410] = "LogPrefix";
            metadata[1411] = "Log Prefix";
            metadata[1412] = "string";
            metadata[1413] = "";//default value
            metadata[1414] = "";//supported value
            metadata[1415] = "";//description
            metadata[1416] = "false";//is required
            // LogPrefix is the only later record in category Logging. It joins Logfile,
            // LogModules, MaxLogFileCount, MaxLogFileSize and Verbosity from the first block.
            metadata[1417] = "Logging"; //Category
            metadata[1418] = "false";
            metadata[1419] = "";
            metadata[1420] = "";
            metadata[1421] = "";
            metadata[1422] = "";
            metadata[1423] = "";
            metadata[1424] = "";
            metadata[1425] = "MaxKeyColumnSize";
            metadata[1426] = "Max Key Column Size";
            metadata[1427] = "string";
            metadata[1428] = "";//default value
            metadata[1429] = "";//supported value
            metadata[1430] = "";//description
            metadata[1431] = "false";//is required
            metadata[1432] = ""; //Category
            metadata[1433] = "false";
            metadata[1434] = "";
            metadata[1435] = "";
            metadata[1436] = "";
            metadata[1437] = "";
            metadata[1438] = "";
            metadata[1439] = "";
            metadata[1440] = "MaxPrecision";
            metadata[1441] = "Max Precision";
            metadata[1442] = "string";
            metadata[1443] = "";//default value
            metadata[1444] = "";//supported value
            metadata[1445] = "";//description
            metadata[1446] = "false";//is required
            metadata[1447] = ""; //Category
            metadata[1448] = "false";
            metadata[1449] = "";
            metadata[1450] = "";
            metadata[1451] = "";
            metadata[1452] = "";
            metadata[1453] = "";
            metadata[1454] = "";
            metadata[1455] = "MaxThreads";
            metadata[1456] = "Max Threads";
            metadata[1457] = "string";
            // The default "5" is typed string, like the other numeric defaults in this block apart
            // from OAuthTokenLeaseTime.
            metadata[1458] = "5";//default value
            metadata[1459] = "";//supported value
            metadata[1460] = "";//description
            metadata[1461] = "false";//is required
            metadata[1462] = ""; //Category
            metadata[1463] = "false";
            metadata[1464] = "";
            metadata[1465] = "";
            metadata[1466] = "";
            metadata[1467] = "";
            metadata[1468] = "";
            metadata[1469] = "";
            metadata[1470] = "MetadataBidiFormatStr";
            metadata[1471] = "Metadata Bidi Format Str";
            metadata[1472] = "string";
            metadata[1473] = "";//default value
            metadata[1474] = "";//supported value
            metadata[1475] = "";//description
            metadata[1476] = "false";//is required
            metadata[1477] = ""; //Category
            metadata[1478] = "false";
            metadata[1479] = "";
            metadata[1480] = "";
            metadata[1481] = "";
            metadata[1482] = "";
            metadata[1483] = "";
            metadata[1484] = "";
            metadata[1485] = "MinimumDateTime";
            metadata[1486] = "Minimum Date Time";
            metadata[1487] = "bool";
            // Record 99 is another bool with an empty default.
            metadata[1488] = "";//default value
            metadata[1489] = "";//supported value
            metadata[1490] = "";//description
            metadata[1491] = "false";//is required
            metadata[1492] = ""; //Category
            metadata[1493] = "false";
            metadata[1494] = "";
            metadata[1495] = "";
            metadata[1496] = "";
            metadata[1497] = "";
            metadata[1498] = "";
            metadata[1499] = "";
            metadata[1500] = "OAuthEncryptKey";
            metadata[1501] = "OAuth Encrypt Key";
            metadata[1502] = "string";
            metadata[1503] = "";//default value
            metadata[1504] = "";//supported value
            metadata[1505] = "";//description
            metadata[1506] = "false";//is required
            metadata[1507] = "OAuth"; //Category
            metadata[1508] = "false";
            // OAuthEncryptKey is record 100 (1500 / 15). Offset 9 holds SENSITIVE, and index 1512
            // below holds the only condition in the later block.
            metadata[1509] = "SENSITIVE";
            metadata[1510] = "";
            metadata[1511] = "";
            // A list-form condition naming AuthScheme with five values. Like the AuthScheme
            // conditions at indices 342 and 672, it is written out as its own literal.
            metadata[1512] = "AuthScheme=Auto,OAuth,OAuth2,OAuthJWT,AzureAD";
            metadata[1513] = "";
            metadata[1514] = "";
            metadata[1515] = "OAuthTokenLeaseTime";
            metadata[1516] = "OAuth Token Lease Time";
            metadata[1517] = "int";
            // OAuthTokenLeaseTime is typed int with default "0". Among the later records it is the
            // only int.
            metadata[1518] = "0";//default value
            metadata[1519] = "";//supported value
            metadata[1520] = "";//description
            metadata[1521] = "false";//is required
            metadata[1522] = ""; //Category
            metadata[1523] = "false";
            metadata[1524] = "";
            metadata[1525] = "";
            metadata[1526] = "";
            metadata[1527] = "";
            metadata[1528] = "";
            // The MULTILINE hint at index 1529 belongs to record 101.
            metadata[1529] = "MULTILINE";
            metadata[1530] = "OdaDriverClass";
            metadata[1531] = "Oda Driver Class";
            metadata[1532] = "string";
            metadata[1533] = "";//default value
            metadata[1534] = "";//supported value
            metadata[1535] = "";//description
            metadata[1536] = "false";//is required
            metadata[1537] = ""; //Category
            metadata[1538] = "false";
            metadata[1539] = "";
            metadata[1540] = "";
            metadata[1541] = "";
            metadata[1542] = "";
            metadata[1543] = "";
            metadata[1544] = "";
            metadata[1545] = "OdaJndiName";
            metadata[1546] = "Oda Jndi Name";
            metadata[1547] = "string";
            metadata[1548] = "";//default value
            metadata[1549] = "";//supported value
            metadata[1550] = "";//description
            metadata[1551] = "false";//is required
            metadata[1552] = ""; //Category
            metadata[1553] = "false";
            metadata[1554] = "";
            metadata[1555] = "";
            metadata[1556] = "";
            metadata[1557] = "";
            metadata[1558] = "";
            metadata[1559] = "";
            metadata[1560] = "OdaPassword";
            metadata[1561] = "Oda Password";
            metadata[1562] = "string";
            metadata[1563] = "";//default value
            metadata[1564] = "";//supported value
            metadata[1565] = "";//description
            metadata[1566] = "false";//is required
            metadata[1567] = ""; //Category
            metadata[1568] = "false";
            // OdaPassword is record 104 and carries PASSWORD at offset 9. PWD at index 1704 is the
            // other later record marked that way.
            metadata[1569] = "PASSWORD";
            metadata[1570] = "";
            metadata[1571] = "";
            metadata[1572] = "";
            metadata[1573] = "";
            metadata[1574] = "";
            metadata[1575] = "OdaPropertyConfigId";
            metadata[1576] = "Oda Property Config Id";
            metadata[1577] = "string";
            metadata[1578] = "";//default value
            metadata[1579] = "";//supported value
            metadata[1580] = "";//description
            metadata[1581] = "false";//is required
            metadata[1582] = ""; //Category
            metadata[1583] = "false";
            metadata[1584] = "";
            metadata[1585] = "";
            metadata[1586] = "";
            metadata[1587] = "";
            metadata[1588] = "";
            metadata[1589] = "";
            metadata[1590] = "OdaURL";
            metadata[1591] = "Oda URL";
            metadata[1592] = "string";
            metadata[1593] = "";//default value
            metadata[1594] = "";//supported value
            metadata[1595] = "";//description
            metadata[1596] = "false";//is required
            metadata[1597] = ""; //Category
            metadata[1598] = "false";
            metadata[1599] = "";
            metadata[1600] = "";
            metadata[1601] = "";
            metadata[1602] = "";
            metadata[1603] = "";
            metadata[1604] = "";
            metadata[1605] = "OdaUser";
            metadata[1606] = "Oda User";
            metadata[1607] = "string";
            metadata[1608] = "";//default value
            metadata[1609] = "";//supported value
            metadata[1610] = "";//description
            metadata[1611] = "false";//is required
            metadata[1612] = ""; //Category
            metadata[1613] = "false";
            metadata[1614] = "";
            metadata[1615] = "";
            metadata[1616] = "";
            metadata[1617] = "";
            metadata[1618] = "";
            metadata[1619] = "";
            metadata[1620] = "OEMKey";
            metadata[1621] = "OEM Key";
            metadata[1622] = "string";
            metadata[1623] = "";//default value
            metadata[1624] = "";//supported value
            metadata[1625] = "";//description
            metadata[1626] = "false";//is required
            metadata[1627] = ""; //Category
            metadata[1628] = "false";
            // OEMKey is record 108 and carries SENSITIVE at offset 9, a value shared only with
            // OAuthEncryptKey. It sorts after the Oda records because d precedes e.
            metadata[1629] = "SENSITIVE";
            metadata[1630] = "";
            metadata[1631] = "";
            metadata[1632] = "";
            metadata[1633] = "";
            metadata[1634] = "";
            metadata[1635] = "PreferredDateFormats";
            metadata[1636] = "Preferred Date Formats";
            metadata[1637] = "string";
            metadata[1638] = "";//default value
            metadata[1639] = "";//supported value
            metadata[1640] = "";//description
            metadata[1641] = "false";//is required
            metadata[1642] = ""; //Category
            metadata[1643] = "false";
            metadata[1644] = "";
            metadata[1645] = "";
            metadata[1646] = "";
            metadata[1647] = "";
            metadata[1648] = "";
            metadata[1649] = "";
            metadata[1650] = "PreloadDataLocation";
            metadata[1651] = "Preload Data Location";
            metadata[1652] = "string";
            metadata[1653] = "";//default value
            metadata[1654] = "";//supported value
            metadata[1655] = "";//description
            metadata[1656] = "false";//is required
            metadata[1657] = ""; //Category
            metadata[1658] = "false";
            metadata[1659] = "";
            metadata[1660] = "";
            metadata[1661] = "";
            metadata[1662] = "";
            metadata[1663] = "";
            // FILESELECTOR at index 1664 belongs to PreloadDataLocation, record 110. Logfile at
            // index 224 is the only other record with this hint.
            metadata[1664] = "FILESELECTOR";
            metadata[1665] = "Prompt";
            metadata[1666] = "Prompt";
            metadata[1667] = "string";
            metadata[1668] = "";//default value
            metadata[1669] = "";//supported value
            metadata[1670] = "";//description
            metadata[1671] = "false";//is required
            metadata[1672] = ""; //Category
            metadata[1673] = "false";
            metadata[1674] = "";
            metadata[1675] = "";
            metadata[1676] = "";
            metadata[1677] = "";
            metadata[1678] = "";
            metadata[1679] = "";
            metadata[1680] = "ProviderPermissions";
            metadata[1681] = "Provider Permissions";
            metadata[1682] = "string";
            // The default "All" is a word rather than a number or boolean, and there is no allowed
            // list at index 1684 to check it against.
            metadata[1683] = "All";//default value
            metadata[1684] = "";//supported value
            metadata[1685] = "";//description
            metadata[1686] = "false";//is required
            metadata[1687] = ""; //Category
            metadata[1688] = "false";
            metadata[1689] = "";
            metadata[1690] = "";
            metadata[1691] = "";
            metadata[1692] = "";
            metadata[1693] = "";
            metadata[1694] = "";
            metadata[1695] = "PWD";
            metadata[1696] = "PWD";
            metadata[1697] = "string";
            metadata[1698] = "";//default value
            metadata[1699] = "";//supported value
            metadata[1700] = "";//description
            metadata[1701] = "false";//is required
            metadata[1702] = ""; //Category
            metadata[1703] = "false";
            // PASSWORD at offset 9 marks PWD, record 113 (1695 / 15).
            metadata[1704] = "PASSWORD";
            metadata[1705] = "";
            metadata[1706] = "";
            metadata[1707] = "";
            metadata[1708] = "";
            metadata[1709] = "";
            metadata[1710] = "QueryCache";
            metadata[1711] = "Query Cache";
            metadata[1712] = "string";
            metadata[1713] = "";//default value
            metadata[1714] = "";//supported value
            metadata[1715] = "";//description
            metadata[1716] = "false";//is required
            // QueryCache is record 114 and is in Caching, as are the three Replicate records at
            // indices 1770 to 1814.
            metadata[1717] = "Caching"; //Category
            metadata[1718] = "false";
            metadata[1719] = "";
            metadata[1720] = "";
            metadata[1721] = "";
            metadata[1722] = "";
            metadata[1723] = "";
            metadata[1724] = "";
            metadata[1725] = "RemarksReporting";
            metadata[1726] = "Remarks Reporting";
            metadata[1727] = "string";
            metadata[1728] = "";//default value
            metadata[1729] = "";//supported value
            metadata[1730] = "";//description
            metadata[1731] = "false";//is required
            metadata[1732] = ""; //Category
            metadata[1733] = "false";
            metadata[1734] = "";
            metadata[1735] = "";
            metadata[1736] = "";
            metadata[1737] = "";
            metadata[1738] = "";
            metadata[1739] = "";
            metadata[1740] = "ReplaceInvalidDatesWithNull";
            metadata[1741] = "Replace Invalid Dates With Null";
            metadata[1742] = "bool";
            // Records 116 and 117 are bools defaulting to "false", with no category.
            metadata[1743] = "false";//default value
            metadata[1744] = "";//supported value
            metadata[1745] = "";//description
            metadata[1746] = "false";//is required
            metadata[1747] = ""; //Category
            metadata[1748] = "false";
            metadata[1749] = "";
            metadata[1750] = "";
            metadata[1751] = "";
            metadata[1752] = "";
            metadata[1753] = "";
            metadata[1754] = "";
            metadata[1755] = "ReplaceInvalidTypesWithNull";
            metadata[1756] = "Replace Invalid Types With Null";
            metadata[1757] = "bool";
            metadata[1758] = "false";//default value
            metadata[1759] = "";//supported value
            metadata[1760] = "";//description
            metadata[1761] = "false";//is required
            metadata[1762] = ""; //Category
            metadata[1763] = "false";
            metadata[1764] = "";
            metadata[1765] = "";
            metadata[1766] = "";
            metadata[1767] = "";
            metadata[1768] = "";
            metadata[1769] = "";
            metadata[1770] = "ReplicateIgnoreDeletedErrors";
            metadata[1771] = "Replicate Ignore Deleted Errors";
            metadata[1772] = "bool";
            metadata[1773] = "false";//default value
            metadata[1774] = "";//supported value
            metadata[1775] = "";//description
            metadata[1776] = "false";//is required
            metadata[1777] = "Caching"; //Category
            metadata[1778] = "false";
            metadata[1779] = "";
            metadata[1780] = "";
            metadata[1781] = "";
            metadata[1782] = "";
            metadata[1783] = "";
            metadata[1784] = "";
            metadata[1785] = "ReplicateInterval";
            metadata[1786] = "Replicate Interval";
            metadata[1787] = "string";
            metadata[1788] = "";//default value
            metadata[1789] = "";//supported value
            metadata[1790] = "";//description
            metadata[1791] = "false";//is required
            metadata[1792] = "Caching"; //Category
            metadata[1793] = "false";
            metadata[1794] = "";
            metadata[1795] = "";
            metadata[1796] = "";
            metadata[1797] = "";
            metadata[1798] = "";
            metadata[1799] = "";
            metadata[1800] = "ReplicateStartDate";
            metadata[1801] = "Replicate Start Date";
            metadata[1802] = "string";
            metadata[1803] = "";//default value
            metadata[1804] = "";//supported value
            metadata[1805] = "";//description
            metadata[1806] = "false";//is required
            metadata[1807] = "Caching"; //Category
            metadata[1808] = "false";
            metadata[1809] = "";
            metadata[1810] = "";
            metadata[1811] = "";
            metadata[1812] = "";
            metadata[1813] = "";
            metadata[1814] = "";
            metadata[1815] = "ReturnCatalog";
            metadata[1816] = "Return Catalog";
            metadata[1817] = "bool";
            // Record 121 is another bool with an empty default; ReturnSchema just below is the
            // same.
            metadata[1818] = "";//default value
            metadata[1819] = "";//supported value
            metadata[1820] = "";//description
            metadata[1821] = "false";//is required
            metadata[1822] = ""; //Category
            metadata[1823] = "false";
            metadata[1824] = "";
            metadata[1825] = "";
            metadata[1826] = "";
            metadata[1827] = "";
            metadata[1828] = "";
            metadata[1829] = "";
            metadata[1830] = "ReturnSchema";
            metadata[1831] = "Return Schema";
            metadata[1832] = "bool";
            metadata[1833] = "";//default value
            metadata[1834] = "";//supported value
            metadata[1835] = "";//description
            metadata[1836] = "false";//is required
            metadata[1837] = ""; //Category
            metadata[1838] = "false";
            metadata[1839] = "";
            metadata[1840] = "";
            metadata[1841] = "";
            metadata[1842] = "";
            metadata[1843] = "";
            metadata[1844] = "";
            metadata[1845] = "ReturnViewsAsTables";
            metadata[1846] = "Return Views As Tables";
            metadata[1847] = "string";
            metadata[1848] = "";//default value
            metadata[1849] = "";//supported value
            metadata[1850] = "";//description
            metadata[1851] = "false";//is required
            metadata[1852] = ""; //Category
            metadata[1853] = "false";
            metadata[1854] = "";
            metadata[1855] = "";
            metadata[1856] = "";
            metadata[1857] = "";
            metadata[1858] = "";
            metadata[1859] = "";
            metadata[1860] = "SchemaCacheDuration";
            metadata[1861] = "Schema Cache Duration";
            metadata[1862] = "string";
            // The default "3600" is typed string and is six times CacheTolerance's "600" at index
            // 93.
            metadata[1863] = "3600";//default value
            metadata[1864] = "";//supported value
            metadata[1865] = "";//description
            metadata[1866] = "false";//is required
            metadata[1867] = ""; //Category
            metadata[1868] = "false";
            metadata[1869] = "";
            metadata[1870] = "";
            metadata[1871] = "";
            metadata[1872] = "";
            metadata[1873] = "";
            metadata[1874] = "";
            metadata[1875] = "SelectMethod";
            metadata[1876] = "Select Method";
            metadata[1877] = "string";
            metadata[1878] = "";//default value
            metadata[1879] = "";//supported value
            metadata[1880] = "";//description
            metadata[1881] = "false";//is required
            metadata[1882] = ""; //Category
            metadata[1883] = "false";
            metadata[1884] = "";
            metadata[1885] = "";
            metadata[1886] = "";
            metadata[1887] = "";
            metadata[1888] = "";
            metadata[1889] = "";
            metadata[1890] = "SetBigStringTryClob";
            metadata[1891] = "Set Big String Try Clob";
            metadata[1892] = "bool";
            metadata[1893] = "";//default value
            metadata[1894] = "";//supported value
            metadata[1895] = "";//description
            metadata[1896] = "false";//is required
            metadata[1897] = ""; //Category
            metadata[1898] = "false";
            metadata[1899] = "";
            metadata[1900] = "";
            metadata[1901] = "";
            metadata[1902] = "";
            metadata[1903] = "";
            metadata[1904] = "";
            metadata[1905] = "SSLCert";
            metadata[1906] = "SSL Cert";
            metadata[1907] = "string";
            metadata[1908] = "";//default value
            metadata[1909] = "";//supported value
            metadata[1910] = "";//description
            metadata[1911] = "false";//is required
            metadata[1912] = ""; //Category
            metadata[1913] = "false";
            metadata[1914] = "";
            metadata[1915] = "";
            metadata[1916] = "";
            metadata[1917] = "";
            metadata[1918] = "";
            // The MULTILINE hint at index 1919 belongs to SSLCert, record 127.
            metadata[1919] = "MULTILINE";
            metadata[1920] = "SupportAccessLinkedMode";
            metadata[1921] = "Support Access Linked Mode";
            metadata[1922] = "bool";
            metadata[1923] = "True";//default value
            metadata[1924] = "";//supported value
            metadata[1925] = "";//description
            metadata[1926] = "false";//is required
            metadata[1927] = ""; //Category
            metadata[1928] = "false";
            metadata[1929] = "";
            metadata[1930] = "";
            metadata[1931] = "";
            metadata[1932] = "";
            metadata[1933] = "";
            metadata[1934] = "";
            metadata[1935] = "SupportsCatalogsInTableDefinitions";
            metadata[1936] = "Supports Catalogs In Table Definitions";
            metadata[1937] = "bool";
            // This record and SupportsSchemasInTableDefinitions both default to "False", while
            // SupportAccessLinkedMode just above defaults to "True".
            metadata[1938] = "False";//default value
            metadata[1939] = "";//supported value
            metadata[1940] = "";//description
            metadata[1941] = "false";//is required
            metadata[1942] = ""; //Category
            metadata[1943] = "false";
            metadata[1944] = "";
            metadata[1945] = "";
            metadata[1946] = "";
            metadata[1947] = "";
            metadata[1948] = "";
            metadata[1949] = "";
            metadata[1950] = "SupportsSchemasInTableDefinitions";
            metadata[1951] = "Supports Schemas In Table Definitions";
            metadata[1952] = "bool";
            metadata[1953] = "False";//default value
            metadata[1954] = "";//supported value
            metadata[1955] = "";//description
            metadata[1956] = "false";//is required
            metadata[1957] = ""; //Category
            metadata[1958] = "false";
            metadata[1959] = "";
            metadata[1960] = "";
            metadata[1961] = "";
            metadata[1962] = "";
            metadata[1963] = "";
            metadata[1964] = "";
            metadata[1965] = "ThrowsKeyNotFound";
            metadata[1966] = "Throws Key Not Found";
            metadata[1967] = "bool";
            metadata[1968] = "";//default value
            metadata[1969] = "";//supported value
            metadata[1970] = "";//description
            metadata[1971] = "false";//is required
            metadata[1972] = ""; //Category
            metadata[1973] = "false";
            metadata[1974] = "";
            metadata[1975] = "";
            metadata[1976] = "";
            metadata[1977] = "";
            metadata[1978] = "";
            metadata[1979] = "";
            metadata[1980] = "TimeStringFormat";
            metadata[1981] = "Time String Format";
            metadata[1982] = "string";
            metadata[1983] = "";//default value
            metadata[1984] = "";//supported value
            metadata[1985] = "";//description
            metadata[1986] = "false";//is required
            metadata[1987] = ""; //Category
            metadata[1988] = "false";
            metadata[1989] = "";
            metadata[1990] = "";
            metadata[1991] = "";
            metadata[1992] = "";
            metadata[1993] = "";
            metadata[1994] = "";
            metadata[1995] = "TransactionAsBatch";
            metadata[1996] = "Transaction As Batch";
            metadata[1997] = "bool";
            // TransactionAsBatch is record 133 and defaults to lower-case "false".
            metadata[1998] = "false";//default value
            metadata[1999] = "";//supported value
            metadata[2000] = "";//description
            metadata[2001] = "false";//is required
            metadata[2002] = ""; //Category
            metadata[2003] = "false";
            metadata[2004] = "";
            metadata[2005] = "";
            metadata[2006] = "";
            metadata[2007] = "";
            metadata[2008] = "";
            metadata[2009] = "";
            metadata[2010] = "UID";
            metadata[2011] = "UID";
            // UID is record 134. It and Username at index 2070 are separate keys from User at
            // index 660, and the table holds no link between them.
            metadata[2012] = "string";
            metadata[2013] = "";//default value
            metadata[2014] = "";//supported value
            metadata[2015] = "";//description
            metadata[2016] = "false";//is required
            metadata[2017] = ""; //Category
            metadata[2018] = "false";
            metadata[2019] = "";
            metadata[2020] = "";
            metadata[2021] = "";
            metadata[2022] = "";
            metadata[2023] = "";
            metadata[2024] = "";
            metadata[2025] = "UseCacheInAccessLinkedMode";
            metadata[2026] = "Use Cache In Access Linked Mode";
            metadata[2027] = "string";
            metadata[2028] = "";//default value
            metadata[2029] = "";//supported value
            metadata[2030] = "";//description
            metadata[2031] = "false";//is required
            metadata[2032] = ""; //Category
            metadata[2033] = "false";
            metadata[2034] = "";
            metadata[2035] = "";
            metadata[2036] = "";
            metadata[2037] = "";
            metadata[2038] = "";
            metadata[2039] = "";
            metadata[2040] = "UseInternalSecurityAPI";
            metadata[2041] = "Use Internal Security API";
            metadata[2042] = "bool";
            // UseInternalSecurityAPI is the last of the seven bool records with an empty default.
            metadata[2043] = "";//default value
            metadata[2044] = "";//supported value
            metadata[2045] = "";//description
            metadata[2046] = "false";//is required
            metadata[2047] = ""; //Category
            metadata[2048] = "false";
            metadata[2049] = "";
            metadata[2050] = "";
            metadata[2051] = "";
            metadata[2052] = "";
            metadata[2053] = "";
            metadata[2054] = "";
            metadata[2055] = "UserDefinedViews";
            metadata[2056] = "User Defined Views";
            metadata[2057] = "string";
            metadata[2058] = "";//default value
            metadata[2059] = "";//supported value
            metadata[2060] = "";//description
            metadata[2061] = "false";//is required
            metadata[2062] = ""; //Category
            metadata[2063] = "false";
            metadata[2064] = "";
            metadata[2065] = "";
            metadata[2066] = "";
            metadata[2067] = "";
            metadata[2068] = "";
            metadata[2069] = "";
            metadata[2070] = "Username";
            metadata[2071] = "Username";
            metadata[2072] = "string";
            metadata[2073] = "";//default value
            metadata[2074] = "";//supported value
            metadata[2075] = "";//description
            metadata[2076] = "false";//is required
            metadata[2077] = ""; //Category
            metadata[2078] = "false";
            metadata[2079] = "";
            metadata[2080] = "";
            metadata[2081] = "";
            metadata[2082] = "";
            metadata[2083] = "";
            metadata[2084] = "";
            metadata[2085] = "UserViewsSchemaName";
            metadata[2086] = "User Views Schema Name";
            metadata[2087] = "string";
            metadata[2088] = "";//default value
            metadata[2089] = "";//supported value
            metadata[2090] = "";//description
            metadata[2091] = "false";//is required
            metadata[2092] = ""; //Category
            metadata[2093] = "false";
            metadata[2094] = "";
            metadata[2095] = "";
            metadata[2096] = "";
            metadata[2097] = "";
            metadata[2098] = "";
            metadata[2099] = "";
            metadata[2100] = "ValidateStoredProcedureParameters";
            metadata[2101] = "Validate Stored Procedure Parameters";
            metadata[2102] = "string";
            // ValidateStoredProcedureParameters is record 140, starting at 2100 = 15 × 140. As the
            // last record, its offsets 0 to 14 fill indices 2100 to 2114.
            metadata[2103] = "False";//default value
            metadata[2104] = "";//supported value
            metadata[2105] = "";//description
            metadata[2106] = "false";//is required
            metadata[2107] = ""; //Category
            metadata[2108] = "false";
            metadata[2109] = "";
            metadata[2110] = "";
            metadata[2111] = "";
            metadata[2112] = "";
            metadata[2113] = "";
            // Index 2114 is the final slot, 2115 − 1. Any further record needs the allocation at
            // the top raised to 2130.
            metadata[2114] = "";
            // Assigns the same reference, so result and metadata name one array, and the caller
            // receives that array fully populated.
            result = metadata;
            // Returns the table. Callers read field f of record n at 15 × n + f, and Length / 15
            // gives the record count, 141.
            return result;
        }
    }
}

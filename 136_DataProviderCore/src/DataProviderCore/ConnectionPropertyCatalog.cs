/*
 * Builds, once per instance, a flat string table that describes connection properties, and hands
 * the same array back on every later call. GetPropertyEntries checks the cached field. Only while
 * that field is null does it fill a 4085-slot array with literal values, store it in the field and
 * return it. Each property takes 19 consecutive slots, so the table holds 215 records, and record
 * k begins at index 19 * k. The static Default instance gives callers one shared cache. The
 * constructor does no work, so the table is first built by the first GetPropertyEntries call on an
 * instance.
 */
using System;
using System.Runtime.InteropServices;

namespace DataProviderCore
{
  /// <summary>
  /// Holds the table as plain strings, with no parsing or checking. Any meaning given to a slot,
  /// whether a number, a true/false flag, a comma list or a name=value condition, is left to
  /// whoever reads the array. The members shown are the cache field, the lazy accessor, an empty
  /// constructor and the shared Default instance. Because the class is internal and sealed, only
  /// code in the same assembly can use it and nothing can derive from it.
  /// </summary>
  internal sealed class ConnectionPropertyCatalog : CatalogBase
  {
    /// <summary>
    /// Stays null until the first GetPropertyEntries call on this instance, then points at the
    /// filled array. Nothing shown sets it back to null, so it keeps referring to that one array
    /// for the rest of the instance's life. Its null state is the only thing the accessor checks to
    /// decide whether to build, so clearing it would make the next call allocate and fill a fresh
    /// 4085-slot array.
    /// </summary>
    private string[] propertyEntries;
    /// <summary>
    /// Slot layout by offset from 19 * k, as the records bear out: 0 name, 1 spaced display text, 2
    /// a type word such as string, bool or int, 3 default, 4 comma-separated choices, 5
    /// description, 6 and 8 "true" or "false" strings, 7 category, 9 a marker such as PASSWORD or
    /// SENSITIVE, 10 a number within the category, 11 a category number, 12 a condition such as
    /// "AuthScheme=Kerberos", 14 a hint word such as FOLDERSELECTOR, 15 the name again, 16 a word
    /// such as RequiredBasic, 17 an example text. Slots 13 and 18 are empty in the records traced
    /// here.
    /// </summary>
    public string[] GetPropertyEntries(){
// Receives the field's value after any build. The caller gets the cached array itself, not a copy.
// A caller that writes into it therefore changes what every later caller of this instance sees,
// and through Default that change reaches all users of the shared instance.
string[] result;
// True once an earlier call has stored the array, and then the build below is skipped. No lock is
// taken. Two threads that both see null will each build an array and each store it, and the later
// store wins. Both arrays hold the same literals, so readers get equal content whichever reference
// they end up with.
bool isLoaded=!(propertyEntries==null);
// The size 4085 equals 19 * 215. The last record, WebServerTimeout, starts at 19 * 214 = 4066 and
// ends at 4084, the final valid index. A new record needs the size raised by 19 and 19 more
// writes. A write past the end throws IndexOutOfRangeException before the field is set, and slots
// never written stay null. catalog is simply this, so the store at the end fills this instance's
// own field. Record 0, AuthScheme, starts here.
if(!isLoaded){ConnectionPropertyCatalog catalog=this;string[]data=new string[4085];data[0]="AuthScheme";data[1]="Auth Scheme";data[2]="string";
// AuthScheme's default in slot 3 is NTLM, which is also the first item of slot 4's seven-name
// choice list. Later records name AuthScheme on the left of their slot-12 conditions. For example,
// KerberosKDC's slot 411 holds "AuthScheme=Kerberos", and Password's slot 734 lists six scheme
// names. So this record is the one those conditions point at by its slot-0 name.
data[3]="NTLM";data[4]="NTLM,Basic,Digest,Forms,None,Negotiate,ADFS";data[5]="The scheme used for authentication. Accepted entries are NTLM,Basic,Digest,Forms,None,Negotiate,ADFS.";
// For AuthScheme, slot 6 is "false", slot 7 is "Authentication" and slot 8 is "true". Across the
// Authentication records, slot 10 holds AuthScheme 1, URL 4, User 5, Password 6, SharePointVersion
// 10, STSURL 11 and UseNTLMV1 12. These are strings, so an ordinal sort would put "10" before "4".
// Ranking them needs numeric parsing first.
data[6]="false";data[7]="Authentication";data[8]="true";data[9]="";data[10]="1";
// Slot 11 of AuthScheme holds "1". Every Authentication record traced (AuthScheme, Password,
// SharePointVersion, STSURL, URL, UseNTLMV1, User) carries that same "1". Slot 11 therefore
// follows the slot-7 category name in these records, and grouping by either field gives the same
// group for Authentication.
data[11]="1";data[12]="";data[13]="";data[14]="";
// AuthScheme ends at index 18, and record 1, AutoCache, begins at 19 = 19 * 1. AutoCache has type
// "bool", default "false", category Caching, slot 10 "1" and slot 11 "40". Every record traced in
// the Caching category carries "40" in slot 11, from both halves of the table.
data[15]="AuthScheme";data[16]="RequiredBasic";data[17]="";data[18]="";data[19]="AutoCache";
data[20]="Auto Cache";data[21]="bool";data[22]="false";data[23]="";data[24]="Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.";
// Slot 30 is AutoCache's category number. In the Caching category, slot 10 runs AutoCache 1,
// CacheProvider 2, CacheConnection 5, CacheLocation 10, CacheTolerance 15, Offline 16 and
// CacheMetadata 20. The later half of the table continues with CacheSchema 25, CacheCommandTimeout
// 50, CacheOptions 53 and up through ReplicateStartDate 60.
data[25]="false";data[26]="Caching";data[27]="true";data[28]="";data[29]="1";
data[30]="40";data[31]="";data[32]="";data[33]="";data[34]="AutoCache";
// Record 2, BatchSize, starts at 38 = 19 * 2. Its type is "int" and its default is "0". Its
// category in slot 45 is empty, while its category number in slot 49 is "99". Many records with no
// category carry "99" there, including ConnectionLifeTime, the Pool records, Other, PseudoColumns,
// RTK and Timeout. Grouping on slot 11 gathers them together.
data[35]="";data[36]="";data[37]="";data[38]="BatchSize";
data[39]="Batch Size";data[40]="int";data[41]="0";data[42]="";data[43]="Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.";
data[44]="false";data[45]="";data[46]="true";data[47]="";data[48]="";
data[49]="99";data[50]="";data[51]="";data[52]="";data[53]="BatchSize";
// Record 3, BrowsableSchemas, starts at 57. Its default and choices are both empty, its category
// is Schema and its slot 11 is "35". In Schema, slot 10 runs Location 1, BrowsableSchemas 2,
// Tables 3 and Views 4. Its description gives a comma-separated example, but the table itself does
// not split or check that text.
data[54]="";data[55]="";data[56]="";data[57]="BrowsableSchemas";
data[58]="Browsable Schemas";data[59]="string";data[60]="";data[61]="";data[62]="Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .";
data[63]="false";data[64]="Schema";data[65]="true";data[66]="";data[67]="2";
data[68]="35";data[69]="";data[70]="";data[71]="";data[72]="BrowsableSchemas";
// Record 4, CacheConnection, starts at 76 = 19 * 4. It is a string with an empty default, in
// Caching with order "5". Its slot 14 hint at 90 is empty, unlike CacheLocation's next. The layout
// stays aligned only while each record writes exactly 19 slots. A record one slot short would
// shift every following name off its 19 * k start.
data[73]="";data[74]="";data[75]="";data[76]="CacheConnection";
data[77]="Cache Connection";data[78]="string";data[79]="";data[80]="";data[81]="The connection string for the specified cache database.";
data[82]="false";data[83]="Caching";data[84]="true";data[85]="";data[86]="5";
data[87]="40";data[88]="";data[89]="";data[90]="";data[91]="CacheConnection";
// Record 5, CacheLocation, starts at 95. Its default in slot 98 begins with %APPDATA%. The doubled
// backslash in the C# literal stores one backslash, and the variable is kept unexpanded, so any
// expansion is left to the reader of the table. Its slot 14 at 109 holds "FOLDERSELECTOR".
data[92]="";data[93]="";data[94]="";data[95]="CacheLocation";
data[96]="Cache Location";data[97]="string";data[98]="%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider";data[99]="";data[100]="Specifies the path to the cache when caching to a file.";
data[101]="false";data[102]="Caching";data[103]="true";data[104]="";data[105]="10";
data[106]="40";data[107]="";data[108]="";data[109]="FOLDERSELECTOR";
// Record 6, CacheMetadata, starts at 114 = 19 * 6. It has type "bool" and default "false". In
// Caching its slot 10 is "20", the highest value among the first-half Caching records, so it ranks
// last among them once the values are parsed as numbers.
data[110]="CacheLocation";data[111]="";data[112]="";data[113]="";data[114]="CacheMetadata";
data[115]="Cache Metadata";data[116]="bool";data[117]="false";data[118]="";data[119]="Determines whether the provider caches table metadata to a file-based cache database.";
data[120]="false";data[121]="Caching";data[122]="true";data[123]="";data[124]="20";
data[125]="40";data[126]="";data[127]="";data[128]="";data[129]="CacheMetadata";
// Record 7, CacheProvider, starts at 133. It has a string type, an empty default and Caching order
// "2". Slot 16 at 150 is empty, as it is for most Caching records. Only some records carry
// RequiredBasic or UnRequiredBasic there, so a reader must treat an empty slot 16 as its own case.
data[130]="";data[131]="";data[132]="";data[133]="CacheProvider";
data[134]="Cache Provider";data[135]="string";data[136]="";data[137]="";data[138]="The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.";
data[139]="false";data[140]="Caching";data[141]="true";data[142]="";data[143]="2";
data[144]="40";data[145]="";data[146]="";data[147]="";data[148]="CacheProvider";
// Record 8, CacheTolerance, starts at 152 = 19 * 8. It has type "int" and default "600", stored as
// text. Turning it into a number is the reader's job. int.Parse("600") gives 600, while an empty
// default such as the one in slot 136 would throw if parsed the same way.
data[149]="";data[150]="";data[151]="";data[152]="CacheTolerance";
data[153]="Cache Tolerance";data[154]="int";data[155]="600";data[156]="";data[157]="The tolerance, in seconds, for stale data in the specified cache database.";
data[158]="false";data[159]="Caching";data[160]="true";data[161]="";data[162]="15";
data[163]="40";data[164]="";data[165]="";data[166]="";data[167]="CacheTolerance";
// Record 9, ConnectionLifeTime, starts at 171. It has type "int" and default "0". Like BatchSize,
// it has an empty category and "99" in slot 11 at 182. Its slot 10 at 181 is empty, so an order
// within the category cannot be read for it.
data[168]="";data[169]="";data[170]="";data[171]="ConnectionLifeTime";
data[172]="Connection Life Time";data[173]="int";data[174]="0";data[175]="";data[176]="Specifies the maximum lifetime of a connection in seconds. When the specified time elapses, the provider closes the connection. Set to 0 or leave empty for no time limit.";
data[177]="false";data[178]="";data[179]="true";data[180]="";data[181]="";
data[182]="99";data[183]="";data[184]="";data[185]="";data[186]="ConnectionLifeTime";
// Record 10, DefineTables, starts at 190 = 19 * 10. It is in Connection, slot 11 "2", order "1".
// Connection order runs DefineTables 1, File 3, Folder 4, Header 5, Library 6, IgnoreCalcError 7,
// MaxRows 8, TypeDetectionScheme 9 and UseRESTAPI 10. No Connection record traced carries "2" in
// slot 10.
data[187]="";data[188]="";data[189]="";data[190]="DefineTables";
data[191]="Define Tables";data[192]="string";data[193]="";data[194]="";data[195]="Define the tables within a spreadsheet.";
data[196]="false";data[197]="Connection";data[198]="true";data[199]="";data[200]="1";
data[201]="2";data[202]="";data[203]="";data[204]="";data[205]="DefineTables";
// Record 11, File, starts at 209 = 19 * 11, one slot further along than the previous lines
// suggest. Slot 6 at 215 is "true". Most records carry "false" there. File, Password,
// SharePointVersion, URL and User are among those with "true".
data[206]="";data[207]="";data[208]="";data[209]="File";data[210]="File";
data[211]="string";data[212]="";data[213]="";data[214]="The name of the Excel file to which to connect.";
data[215]="true";data[216]="Connection";data[217]="true";data[218]="";data[219]="3";
data[220]="2";data[221]="";data[222]="";data[223]="";data[224]="File";
// Record 12, FirewallPassword, starts at 228. Slot 9 at 237 holds "PASSWORD", the same marker
// Password and ProxyPassword carry. Firewall records all carry "25" in slot 11. Slot 10 runs
// FirewallType 1, FirewallServer 2, FirewallPort 3, FirewallUser 4 and FirewallPassword 5.
data[225]="RequiredBasic";data[226]="";data[227]="";data[228]="FirewallPassword";
data[229]="Firewall Password";data[230]="string";data[231]="";data[232]="";data[233]="Specifies the password of the user account authenticating to a proxy-based firewall.";
data[234]="false";data[235]="Firewall";data[236]="true";data[237]="PASSWORD";data[238]="5";
data[239]="25";data[240]="";data[241]="";data[242]="";data[243]="FirewallPassword";
// Record 13, FirewallPort, starts at 247 = 19 * 13. It has type "int" and default "0". Its slot 4
// choices are empty, so no list of allowed values goes with it. Only records such as FirewallType
// and AuthScheme fill that slot.
data[244]="";data[245]="";data[246]="";data[247]="FirewallPort";
data[248]="Firewall Port";data[249]="int";data[250]="0";data[251]="";data[252]="Specifies the TCP port to be used for a proxy-based firewall.";
data[253]="false";data[254]="Firewall";data[255]="true";data[256]="";data[257]="3";
data[258]="25";data[259]="";data[260]="";data[261]="";data[262]="FirewallPort";
data[263]="";data[264]="";data[265]="";data[266]="FirewallServer";
data[267]="Firewall Server";data[268]="string";data[269]="";data[270]="";data[271]="Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.";
data[272]="false";data[273]="Firewall";data[274]="true";data[275]="";data[276]="2";
data[277]="25";data[278]="";data[279]="";data[280]="";data[281]="FirewallServer";
// Record 15, FirewallType, starts at 285. Its default "NONE" is also the first of the four
// comma-separated choices in slot 289. Splitting "NONE,TUNNEL,SOCKS4,SOCKS5" on commas gives four
// entries, and the default matches the first by exact text.
data[282]="";data[283]="";data[284]="";data[285]="FirewallType";
data[286]="Firewall Type";data[287]="string";data[288]="NONE";data[289]="NONE,TUNNEL,SOCKS4,SOCKS5";data[290]="Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.";
data[291]="false";data[292]="Firewall";data[293]="true";data[294]="";data[295]="1";
data[296]="25";data[297]="";data[298]="";data[299]="";data[300]="FirewallType";
// Record 16, FirewallUser, starts at 304 = 19 * 16, with Firewall order "4". Record 17, Folder,
// follows at 323, and its name and display text are both "Folder", because slots 0 and 1 hold the
// same word when the name has no inner capitals to space out.
data[301]="";data[302]="";data[303]="";data[304]="FirewallUser";
data[305]="Firewall User";data[306]="string";data[307]="";data[308]="";data[309]="Identifies the user ID of the account authenticating to a proxy-based firewall.";
data[310]="false";data[311]="Firewall";data[312]="true";data[313]="";data[314]="4";
data[315]="25";data[316]="";data[317]="";data[318]="";data[319]="FirewallUser";
// Folder's slot 16 at 339 reads "UnRequiredBasic", while File's at 225 reads "RequiredBasic". Both
// are in Connection, with orders 4 and 3. Slot 16 values are matched as stored strings, including
// their capitalization.
data[320]="";data[321]="";data[322]="";data[323]="Folder";data[324]="Folder";
data[325]="string";data[326]="";data[327]="";data[328]="The folder containing the workbook specified by the File property.";
data[329]="false";data[330]="Connection";data[331]="true";data[332]="";data[333]="4";
data[334]="2";data[335]="";data[336]="";data[337]="";data[338]="Folder";
// Record 18, Header, starts at 342 = 19 * 18. It has type "bool" and a lowercase default "true".
// Other bool defaults are capitalized, as ProxyAutoDetect's "True" is, so a reader comparing them
// should ignore case. bool.Parse accepts both spellings.
data[339]="UnRequiredBasic";data[340]="";data[341]="";data[342]="Header";data[343]="Header";
data[344]="bool";data[345]="true";data[346]="";data[347]="Indicates whether the first row should be used as a column header when using the REST API.";
data[348]="false";data[349]="Connection";data[350]="true";data[351]="";data[352]="5";
data[353]="2";data[354]="";data[355]="";data[356]="";data[357]="Header";
// Record 19, IgnoreCalcError, starts at 361. It has type "bool", default "true", and order "7" in
// Connection. Its slot 12 condition and slot 14 hint are both empty, like most Connection records.
data[358]="";data[359]="";data[360]="";data[361]="IgnoreCalcError";
data[362]="Ignore Calc Error";data[363]="bool";data[364]="true";data[365]="";data[366]="Indicates whether to ignore errors that occurred during the calculation.";
data[367]="false";data[368]="Connection";data[369]="true";data[370]="";data[371]="7";
data[372]="2";data[373]="";data[374]="";data[375]="";data[376]="IgnoreCalcError";
// Record 20, IncludeNavigationParentColumns, starts at 380 = 19 * 20. It has no category and "99"
// in slot 11. Its name in slot 0 and its repeat in slot 15 at 395 match, as they do in each record
// traced. So looking a record up by slot 0 or by slot 15 finds the same entry.
data[377]="";data[378]="";data[379]="";data[380]="IncludeNavigationParentColumns";
data[381]="Include Navigation Parent Columns";data[382]="bool";data[383]="true";data[384]="";data[385]="Indicates if navigation parent columns should be included on navigation views.";
data[386]="false";data[387]="";data[388]="true";data[389]="";data[390]="";
data[391]="99";data[392]="";data[393]="";data[394]="";data[395]="IncludeNavigationParentColumns";
// Record 21, KerberosKDC, starts at 399. Its category is Kerberos with slot 11 "15", and slot 12
// at 411 holds "AuthScheme=Kerberos". Splitting on the first '=' gives the property name
// AuthScheme and the value Kerberos. A reader then compares that value with AuthScheme's setting.
data[396]="";data[397]="";data[398]="";data[399]="KerberosKDC";
data[400]="Kerberos KDC";data[401]="string";data[402]="";data[403]="";data[404]="The Kerberos Key Distribution Center (KDC) service used to authenticate the user.";
data[405]="false";data[406]="Kerberos";data[407]="true";data[408]="";data[409]="5";
data[410]="15";data[411]="AuthScheme=Kerberos";data[412]="";data[413]="";data[414]="KerberosKDC";
// Record 22, KerberosKeytabFile, starts at 418 = 19 * 22. Kerberos order runs KDC 5, Realm 10, SPN
// 15, User 15, KeytabFile 20, ServiceRealm 25, ServiceKDC 30 and TicketCache 35. SPN and User
// share 15, so ordering on slot 10 alone leaves those two to the sort's handling of ties.
data[415]="RequiredBasic";data[416]="";data[417]="";data[418]="KerberosKeytabFile";
data[419]="Kerberos Keytab File";data[420]="string";data[421]="";data[422]="";data[423]="The Keytab file containing your pairs of Kerberos principals and encrypted keys.";
data[424]="false";data[425]="Kerberos";data[426]="true";data[427]="";data[428]="20";
data[429]="15";data[430]="AuthScheme=Kerberos";data[431]="";data[432]="";data[433]="KerberosKeytabFile";
data[434]="UnrequiredBasic";data[435]="";data[436]="";data[437]="KerberosRealm";
data[438]="Kerberos Realm";data[439]="string";data[440]="";data[441]="";data[442]="The Kerberos Realm used to authenticate the user.";
data[443]="false";data[444]="Kerberos";data[445]="true";data[446]="";data[447]="10";
data[448]="15";data[449]="AuthScheme=Kerberos";data[450]="";data[451]="";data[452]="KerberosRealm";
// Record 24, KerberosServiceKDC, starts at 456. It carries the same "AuthScheme=Kerberos"
// condition as the other Kerberos records. Its slot 16 at 472 is empty, while KerberosKDC,
// KerberosRealm, KerberosSPN and KerberosUser carry "RequiredBasic".
data[453]="RequiredBasic";data[454]="";data[455]="";data[456]="KerberosServiceKDC";
data[457]="Kerberos Service KDC";data[458]="string";data[459]="";data[460]="";data[461]="The Kerberos KDC of the service.";
data[462]="false";data[463]="Kerberos";data[464]="true";data[465]="";data[466]="30";
data[467]="15";data[468]="AuthScheme=Kerberos";data[469]="";data[470]="";data[471]="KerberosServiceKDC";
data[472]="";data[473]="";data[474]="";data[475]="KerberosServiceRealm";
data[476]="Kerberos Service Realm";data[477]="string";data[478]="";data[479]="";data[480]="The Kerberos realm of the service.";
data[481]="false";data[482]="Kerberos";data[483]="true";data[484]="";data[485]="25";
data[486]="15";data[487]="AuthScheme=Kerberos";data[488]="";data[489]="";data[490]="KerberosServiceRealm";
data[491]="";data[492]="";data[493]="";data[494]="KerberosSPN";
data[495]="Kerberos SPN";data[496]="string";data[497]="";data[498]="";data[499]="The service principal name (SPN) for the Kerberos Domain Controller.";
data[500]="false";data[501]="Kerberos";data[502]="true";data[503]="";data[504]="15";
data[505]="15";data[506]="AuthScheme=Kerberos";data[507]="";data[508]="";data[509]="KerberosSPN";
// Record 27, KerberosTicketCache, starts at 513 = 19 * 27, with Kerberos order "35", the highest
// of the eight Kerberos records. Its slot 16 at 529 holds "UnrequiredBasic" with a lowercase r,
// spelled that way here.
data[510]="RequiredBasic";data[511]="";data[512]="";data[513]="KerberosTicketCache";
data[514]="Kerberos Ticket Cache";data[515]="string";data[516]="";data[517]="";data[518]="The full file path to an MIT Kerberos credential cache file.";
data[519]="false";data[520]="Kerberos";data[521]="true";data[522]="";data[523]="35";
data[524]="15";data[525]="AuthScheme=Kerberos";data[526]="";data[527]="";data[528]="KerberosTicketCache";
data[529]="UnrequiredBasic";data[530]="";data[531]="";data[532]="KerberosUser";
data[533]="Kerberos User";data[534]="string";data[535]="";data[536]="";data[537]="The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.";
data[538]="false";data[539]="Kerberos";data[540]="true";data[541]="";data[542]="15";
data[543]="15";data[544]="AuthScheme=Kerberos";data[545]="";data[546]="";data[547]="KerberosUser";
// Record 29, Library, starts at 551. It is in Connection with order "6". Like Folder, it carries
// "UnRequiredBasic" in slot 16 at 567.
data[548]="RequiredBasic";data[549]="";data[550]="";data[551]="Library";data[552]="Library";
data[553]="string";data[554]="";data[555]="";data[556]="The Document Library to which to connect.";
data[557]="false";data[558]="Connection";data[559]="true";data[560]="";data[561]="6";
data[562]="2";data[563]="";data[564]="";data[565]="";data[566]="Library";
// Record 30, Location, starts at 570 = 19 * 30. Its default is a %APPDATA% path, and it is Schema
// order "1". Its slot 14 at 584 holds two space-separated words, "DEFAULT FOLDERSELECTOR", where
// CacheLocation holds the single word FOLDERSELECTOR.
data[567]="UnRequiredBasic";data[568]="";data[569]="";data[570]="Location";
data[571]="Location";data[572]="string";data[573]="%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider\\Schema";
data[574]="";data[575]="Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.";
data[576]="false";data[577]="Schema";data[578]="true";data[579]="";data[580]="1";
data[581]="35";data[582]="";data[583]="";data[584]="DEFAULT FOLDERSELECTOR";
// Record 31, Logfile, starts at 589. Its slot 14 at 603 is "FILESELECTOR". Logging records carry
// "30" in slot 11. Slot 10 runs Logfile 1, Verbosity 5, LogModules 6, MaxLogFileSize 10,
// MaxLogFileCount 11, and LogPrefix 20 from the later half.
data[585]="Location";data[586]="";data[587]="";data[588]="";data[589]="Logfile";
data[590]="Logfile";data[591]="string";data[592]="";data[593]="";data[594]="Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.";
data[595]="false";data[596]="Logging";data[597]="true";data[598]="";data[599]="1";
data[600]="30";data[601]="";data[602]="";data[603]="FILESELECTOR";data[604]="Logfile";
data[605]="";data[606]="";data[607]="";data[608]="LogModules";data[609]="Log Modules";
data[610]="string";data[611]="";data[612]="";data[613]="Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.";
data[614]="false";data[615]="Logging";data[616]="true";data[617]="";data[618]="6";
data[619]="30";data[620]="";data[621]="";data[622]="";data[623]="LogModules";
data[624]="";data[625]="";data[626]="";data[627]="MaxLogFileCount";
// Record 33, MaxLogFileCount, starts at 627 = 19 * 33. It has type "int" and default "-1". The
// negative value means a reader must parse signed integers here. int.Parse("-1") gives -1.
data[628]="Max Log File Count";data[629]="int";data[630]="-1";data[631]="";data[632]="Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.";
data[633]="false";data[634]="Logging";data[635]="true";data[636]="";data[637]="11";
data[638]="30";data[639]="";data[640]="";data[641]="";data[642]="MaxLogFileCount";
data[643]="";data[644]="";data[645]="";data[646]="MaxLogFileSize";
// Record 34, MaxLogFileSize, starts at 646. Its type is "string", not "int", and its default
// "100MB" carries a unit suffix, so plain int.Parse would throw on it. The description's example
// writes the unit with a space, "10 MB", so any reader parsing it has two spellings to handle.
data[647]="Max Log File Size";data[648]="string";data[649]="100MB";data[650]="";data[651]="Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.";
data[652]="false";data[653]="Logging";data[654]="true";data[655]="";data[656]="10";
data[657]="30";data[658]="";data[659]="";data[660]="";data[661]="MaxLogFileSize";
// Record 35, MaxRows, starts at 665 = 19 * 35. Its default "-1" is a number stored under type
// "string", like Verbosity's "1". Slot 2 therefore does not by itself tell a reader which values
// hold numbers.
data[662]="";data[663]="";data[664]="";data[665]="MaxRows";data[666]="Max Rows";data[667]="string";
data[668]="-1";data[669]="";data[670]="Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.";
data[671]="false";data[672]="Connection";data[673]="true";data[674]="";data[675]="8";
data[676]="2";data[677]="";data[678]="";data[679]="";data[680]="MaxRows";
data[681]="";data[682]="";data[683]="";data[684]="Offline";data[685]="Offline";
// Record 36, Offline, starts at 684. It has type "bool", default "false", and Caching order "16",
// one above CacheTolerance's 15. Record 37, Other, follows at 703 with no category and "99" in
// slot 11.
data[686]="bool";data[687]="false";data[688]="";data[689]="Get the data from the specified cache database instead of live Excel Services data.";
data[690]="false";data[691]="Caching";data[692]="true";data[693]="";data[694]="16";
data[695]="40";data[696]="";data[697]="";data[698]="";data[699]="Offline";
data[700]="";data[701]="";data[702]="";data[703]="Other";data[704]="Other";
data[705]="string";data[706]="";data[707]="";data[708]="Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.";
data[709]="false";data[710]="";data[711]="true";data[712]="";data[713]="";
data[714]="99";data[715]="";data[716]="";data[717]="";data[718]="Other";
// Record 38, Password, starts at 722 = 19 * 38. Slot 6 is "true", slot 9 is "PASSWORD", and it has
// Authentication order 6 with slot 11 "1".
data[719]="";data[720]="";data[721]="";data[722]="Password";data[723]="Password";
data[724]="string";data[725]="";data[726]="";data[727]="The password of the account used to authenticate to the server.";
data[728]="true";data[729]="Authentication";data[730]="true";data[731]="PASSWORD";
// Password's condition at 734 lists six comma-separated scheme names after "AuthScheme=". These
// are AuthScheme's seven slot-4 choices minus None. A reader splits once on '=' and then on ','
// before testing membership.
data[732]="6";data[733]="1";data[734]="AuthScheme=NTLM,Basic,Digest,Forms,Negotiate,ADFS";
data[735]="";data[736]="";data[737]="Password";data[738]="RequiredBasic";
// Record 39, PoolIdleTimeout, starts at 741, with type "int" and default "60". The four Pool
// records, from 741 to 798, all have an empty category and "99" in slot 11. Their defaults are 60,
// 100, 1 and 60 for PoolIdleTimeout, PoolMaxSize, PoolMinSize and PoolWaitTime.
data[739]="";data[740]="";data[741]="PoolIdleTimeout";data[742]="Pool Idle Timeout";
data[743]="int";data[744]="60";data[745]="";data[746]="Specifies the maximum idle time, in seconds, that a connection can remain in the pool before being closed.";
data[747]="false";data[748]="";data[749]="true";data[750]="";data[751]="";
data[752]="99";data[753]="";data[754]="";data[755]="";data[756]="PoolIdleTimeout";
data[757]="";data[758]="";data[759]="";data[760]="PoolMaxSize";
data[761]="Pool Max Size";data[762]="int";data[763]="100";data[764]="";data[765]="Specifies the maximum number of connections allowed in the connection pool. The default value is 100. Set to 0 or a negative value to disable pooling.";
data[766]="false";data[767]="";data[768]="true";data[769]="";data[770]="";
data[771]="99";data[772]="";data[773]="";data[774]="";data[775]="PoolMaxSize";
data[776]="";data[777]="";data[778]="";data[779]="PoolMinSize";
data[780]="Pool Min Size";data[781]="int";data[782]="1";data[783]="";data[784]="Specifies the minimum number of connections maintained in the connection pool. The default value is 1.";
data[785]="false";data[786]="";data[787]="true";data[788]="";data[789]="";
data[790]="99";data[791]="";data[792]="";data[793]="";data[794]="PoolMinSize";
data[795]="";data[796]="";data[797]="";data[798]="PoolWaitTime";
data[799]="Pool Wait Time";data[800]="int";data[801]="60";data[802]="";data[803]="Specifies the maximum number of seconds a connection request waits for an available connection in the pool. If the wait exceeds this time, an error is returned. The default is 60 seconds.";
data[804]="false";data[805]="";data[806]="true";data[807]="";data[808]="";
data[809]="99";data[810]="";data[811]="";data[812]="";data[813]="PoolWaitTime";
// Record 43, ProxyAuthScheme, starts at 817 = 19 * 43. Its default "BASIC" is the first of six
// upper-case choices in slot 821. Proxy records carry "26" in slot 11. Slot 10 runs
// ProxyAutoDetect 1, ProxyServer 2, ProxyPort 3, ProxyAuthScheme 4, ProxyUser 5, ProxyPassword 6,
// ProxySSLType 7 and ProxyExceptions 10.
data[814]="";data[815]="";data[816]="";data[817]="ProxyAuthScheme";
data[818]="Proxy Auth Scheme";data[819]="string";data[820]="BASIC";data[821]="BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY";
data[822]="Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.";
data[823]="false";data[824]="Proxy";data[825]="true";data[826]="";data[827]="4";
data[828]="26";data[829]="";data[830]="";data[831]="";data[832]="ProxyAuthScheme";
data[833]="";data[834]="";data[835]="";data[836]="ProxyAutoDetect";
// Record 44, ProxyAutoDetect, starts at 836, with type "bool" and default "True" capitalized.
// Header's default at 345 is "true" in lower case, so exact ordinal comparison of defaults against
// "true" would miss this one.
data[837]="Proxy Auto Detect";data[838]="bool";data[839]="True";data[840]="";data[841]="Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.";
data[842]="false";data[843]="Proxy";data[844]="true";data[845]="";data[846]="1";
data[847]="26";data[848]="";data[849]="";data[850]="";data[851]="ProxyAutoDetect";
data[852]="";data[853]="";data[854]="";data[855]="ProxyExceptions";
data[856]="Proxy Exceptions";data[857]="string";data[858]="";data[859]="";data[860]="A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.";
data[861]="false";data[862]="Proxy";data[863]="true";data[864]="";data[865]="10";
data[866]="26";data[867]="";data[868]="";data[869]="";data[870]="ProxyExceptions";
data[871]="";data[872]="";data[873]="";data[874]="ProxyPassword";
data[875]="Proxy Password";data[876]="string";data[877]="";data[878]="";data[879]="The password associated with the user specified in the ProxyUser connection property.";
data[880]="false";data[881]="Proxy";data[882]="true";data[883]="PASSWORD";data[884]="6";
data[885]="26";data[886]="";data[887]="";data[888]="";data[889]="ProxyPassword";
data[890]="";data[891]="";data[892]="";data[893]="ProxyPort";data[894]="Proxy Port";
// Record 47, ProxyPort, starts at 893 = 19 * 47, with type "int" and default "80". ProxyPassword,
// just before it at 874, carries the PASSWORD marker in slot 883, at the same offset 9 used by
// FirewallPassword and Password.
data[895]="int";data[896]="80";data[897]="";data[898]="The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.";
data[899]="false";data[900]="Proxy";data[901]="true";data[902]="";data[903]="3";
data[904]="26";data[905]="";data[906]="";data[907]="";data[908]="ProxyPort";
data[909]="";data[910]="";data[911]="";data[912]="ProxyServer";data[913]="Proxy Server";
data[914]="string";data[915]="";data[916]="";data[917]="The hostname or IP address of the proxy server that you want to route HTTP traffic through.";
data[918]="false";data[919]="Proxy";data[920]="true";data[921]="";data[922]="2";
data[923]="26";data[924]="";data[925]="";data[926]="";data[927]="ProxyServer";
// Record 49, ProxySSLType, starts at 931. Its default "AUTO" is the first of four choices in slot
// 935. Its description in slot 936 sits on the next source line, but source layout does not
// matter, because only the index decides where a value lands.
data[928]="";data[929]="";data[930]="";data[931]="ProxySSLType";
data[932]="Proxy SSL Type";data[933]="string";data[934]="AUTO";data[935]="AUTO,ALWAYS,NEVER,TUNNEL";
data[936]="The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.";
data[937]="false";data[938]="Proxy";data[939]="true";data[940]="";data[941]="7";
data[942]="26";data[943]="";data[944]="";data[945]="";data[946]="ProxySSLType";
data[947]="";data[948]="";data[949]="";data[950]="ProxyUser";data[951]="Proxy User";
data[952]="string";data[953]="";data[954]="";data[955]="The username of a user account registered with the proxy server specified in the ProxyServer connection property.";
data[956]="false";data[957]="Proxy";data[958]="true";data[959]="";data[960]="5";
data[961]="26";data[962]="";data[963]="";data[964]="";data[965]="ProxyUser";
data[966]="";data[967]="";data[968]="";data[969]="PseudoColumns";
data[970]="Pseudo Columns";data[971]="string";data[972]="";data[973]="";data[974]="Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.";
data[975]="false";data[976]="";data[977]="true";data[978]="";data[979]="";
data[980]="99";data[981]="";data[982]="";data[983]="";data[984]="PseudoColumns";
// Record 52, RowScanDepth, starts at 988 = 19 * 52. Its category is empty, but slot 11 at 999 is
// also empty rather than "99" as in BatchSize. A reader handling uncategorized records must accept
// both forms, and int.Parse would throw on the empty one.
data[985]="";data[986]="";data[987]="";data[988]="RowScanDepth";
data[989]="Row Scan Depth";data[990]="int";data[991]="50";data[992]="";data[993]="The maximum number of rows to scan to look for the columns available in a table.";
data[994]="false";data[995]="";data[996]="true";data[997]="";data[998]="";
data[999]="";data[1000]="";data[1001]="";data[1002]="";data[1003]="RowScanDepth";
// Record 53, RTK, starts at 1007. It has no category and "99" in slot 11. Record 54 follows at
// 1026. Its default is the first of two comma-separated choices in slot 1030, its slot 6 is "true"
// and its Authentication order is "10".
data[1004]="";data[1005]="";data[1006]="";data[1007]="RTK";data[1008]="RTK";
data[1009]="string";data[1010]="";data[1011]="";data[1012]="Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.";
data[1013]="false";data[1014]="";data[1015]="true";data[1016]="";data[1017]="";
data[1018]="99";data[1019]="";data[1020]="";data[1021]="";data[1022]="RTK";
data[1023]="";data[1024]="";data[1025]="";data[1026]="SharePointVersion";
data[1027]="Share Point Version";data[1028]="string";data[1029]="SharePoint 2013";data[1030]="SharePoint 2013,SharePoint 2010";data[1031]="The version of the SharePoint server to which you are connecting.";
data[1032]="true";data[1033]="Authentication";data[1034]="true";data[1035]="";data[1036]="10";
data[1037]="1";data[1038]="";data[1039]="";data[1040]="";data[1041]="SharePointVersion";
data[1042]="RequiredBasic";data[1043]="";data[1044]="";data[1045]="ShowEmptyRows";
data[1046]="Show Empty Rows";data[1047]="bool";data[1048]="true";data[1049]="";data[1050]="Indicates whether or not the empty rows should be pushed when UseRESTAPI = true.";
data[1051]="false";data[1052]="";data[1053]="true";data[1054]="";data[1055]="";
data[1056]="99";data[1057]="";data[1058]="";data[1059]="";data[1060]="ShowEmptyRows";
// Record 56, SSLServerCert, starts at 1064 = 19 * 56. Slot 9 holds "SENSITIVE" rather than
// PASSWORD, and slot 14 at 1078 holds "MULTILINE". Its category is SSL with slot 11 "20" and order
// "11".
data[1061]="";data[1062]="";data[1063]="";data[1064]="SSLServerCert";
data[1065]="SSL Server Cert";data[1066]="string";data[1067]="";data[1068]="";data[1069]="Specifies the certificate to be accepted from the server when connecting using TLS/SSL.";
data[1070]="false";data[1071]="SSL";data[1072]="true";data[1073]="SENSITIVE";data[1074]="11";
data[1075]="20";data[1076]="";data[1077]="";data[1078]="MULTILINE";data[1079]="SSLServerCert";
// Record 57, SSODomain, starts at 1083. SSO records carry "5" in slot 11. Its condition at 1095
// names a single value with no comma, so splitting on ',' yields one entry. SSOLoginURL's
// condition at 1114 lists five.
data[1080]="";data[1081]="";data[1082]="";data[1083]="SSODomain";
data[1084]="SSO Domain";data[1085]="string";data[1086]="";data[1087]="";data[1088]="The domain of the user when using single sign-on (SSO).";
data[1089]="false";data[1090]="SSO";data[1091]="true";data[1092]="";data[1093]="9";
data[1094]="5";data[1095]="AuthScheme=ADFS";data[1096]="";data[1097]="";data[1098]="SSODomain";
data[1099]="RequiredBasic";data[1100]="";data[1101]="";data[1102]="SSOLoginURL";
data[1103]="SSO Login URL";data[1104]="string";data[1105]="";data[1106]="";data[1107]="The identity provider's login URL.";
data[1108]="false";data[1109]="SSO";data[1110]="true";data[1111]="";data[1112]="8";
data[1113]="5";data[1114]="AuthScheme=ADFS,OKTA,PingFederate,Crowd,CyberArk";data[1115]="";data[1116]="";data[1117]="SSOLoginURL";
// Record 59, SSOProperties, starts at 1121 = 19 * 59. Its slot 17 at 1138 holds an example text
// beginning "e.g.", the only filled slot 17 among the records traced here. Its condition at 1133
// lists six values after "AuthScheme=".
data[1118]="RequiredBasic";data[1119]="";data[1120]="";data[1121]="SSOProperties";
data[1122]="SSO Properties";data[1123]="string";data[1124]="";data[1125]="";data[1126]="Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.";
data[1127]="false";data[1128]="SSO";data[1129]="true";data[1130]="";data[1131]="10";
data[1132]="5";data[1133]="AuthScheme=ADFS,OKTA,OneLogin,PingFederate,AzureAD,CyberArk";
data[1134]="";data[1135]="";data[1136]="SSOProperties";data[1137]="RequiredBasic";
// Record 60, STSURL, starts at 1140. It is in Authentication with order "11" and a single-value
// condition at 1152, but slot 6 at 1146 is "false". So belonging to a category with slot-6 "true"
// records does not make this slot "true".
data[1138]="e.g. SSOProperty1=value1;SSOProperty2=value2;";data[1139]="";data[1140]="STSURL";data[1141]="STSURL";data[1142]="string";data[1143]="";
data[1144]="";data[1145]="The URL of the security token service (STS) when using Single Sign On (SSO).";
data[1146]="false";data[1147]="Authentication";data[1148]="true";data[1149]="";
data[1150]="11";data[1151]="1";data[1152]="AuthScheme=ADFS";data[1153]="";data[1154]="";
// Record 61, Tables, starts at 1159 = 19 * 61. It is Schema order "3", between BrowsableSchemas 2
// and Views 4. Its default and choices are empty.
data[1155]="STSURL";data[1156]="RequiredBasic";data[1157]="";data[1158]="";data[1159]="Tables";
data[1160]="Tables";data[1161]="string";data[1162]="";data[1163]="";data[1164]="Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .";
data[1165]="false";data[1166]="Schema";data[1167]="true";data[1168]="";data[1169]="3";
data[1170]="35";data[1171]="";data[1172]="";data[1173]="";data[1174]="Tables";
// Record 62, Timeout, starts at 1178. It has type "int" and default "60", and no category with
// "99" in slot 11. Its slot 14 at 1192 holds "ASTERIABASIC", the same word UseConnectionPooling
// carries at 1249.
data[1175]="";data[1176]="";data[1177]="";data[1178]="Timeout";data[1179]="Timeout";
data[1180]="int";data[1181]="60";data[1182]="";data[1183]="Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.";
data[1184]="false";data[1185]="";data[1186]="true";data[1187]="";data[1188]="";
data[1189]="99";data[1190]="";data[1191]="";data[1192]="ASTERIABASIC";data[1193]="Timeout";
// Record 63, TypeDetectionScheme, starts at 1197 = 19 * 63. Its default "RowScan" is the second of
// the two choices "None,RowScan" in slot 1201. A default is therefore not always the first listed
// choice, so a reader picking a fallback should use slot 3, not slot 4's first item.
data[1194]="";data[1195]="";data[1196]="";data[1197]="TypeDetectionScheme";
data[1198]="Type Detection Scheme";data[1199]="string";data[1200]="RowScan";data[1201]="None,RowScan";data[1202]="Determines how to determine the data type of columns.";
data[1203]="false";data[1204]="Connection";data[1205]="true";data[1206]="";data[1207]="9";
data[1208]="2";data[1209]="";data[1210]="";data[1211]="";data[1212]="TypeDetectionScheme";
// Record 64, URL, starts at 1216. Slot 6 is "true", and it is Authentication order "4". Its slot
// 14 at 1230 holds "KERBEROSSPN", the hint word seen on this record alone among those traced.
data[1213]="";data[1214]="";data[1215]="";data[1216]="URL";data[1217]="URL";
data[1218]="string";data[1219]="";data[1220]="";data[1221]="The base URL for a site or site collection.";
data[1222]="true";data[1223]="Authentication";data[1224]="true";data[1225]="";data[1226]="4";
data[1227]="1";data[1228]="";data[1229]="";data[1230]="KERBEROSSPN";data[1231]="URL";
// Record 65, UseConnectionPooling, starts at 1235 = 19 * 65, with type "bool" and default "False"
// capitalized. Record 66, UseNTLMV1, at 1254 is also "False", and it is Authentication order "12",
// the highest in that group.
data[1232]="RequiredBasic";data[1233]="";data[1234]="";data[1235]="UseConnectionPooling";
data[1236]="Use Connection Pooling";data[1237]="bool";data[1238]="False";data[1239]="";data[1240]="Enables the connection pooling feature, which allows the provider to reuse existing connections instead of creating new ones for each request.";
data[1241]="false";data[1242]="";data[1243]="true";data[1244]="";data[1245]="";
data[1246]="99";data[1247]="";data[1248]="";data[1249]="ASTERIABASIC";data[1250]="UseConnectionPooling";
data[1251]="";data[1252]="";data[1253]="";data[1254]="UseNTLMV1";
data[1255]="Use NTLMV1";data[1256]="bool";data[1257]="False";data[1258]="";data[1259]="Determines whether the driver will attempt to connect with NTLMv1 or NTLMv2 (default).";
data[1260]="false";data[1261]="Authentication";data[1262]="true";data[1263]="";data[1264]="12";
data[1265]="1";data[1266]="";data[1267]="";data[1268]="";data[1269]="UseNTLMV1";
// Record 67, User, starts at 1273. Slot 6 is "true", it is Authentication order "5", and its
// condition at 1285 has the same six names as Password's. Record 68, UserDefinedViews, follows at
// 1292, with both category slots 1299 and 1303 empty, like RowScanDepth.
data[1270]="";data[1271]="";data[1272]="";data[1273]="User";data[1274]="User";
data[1275]="string";data[1276]="";data[1277]="";data[1278]="The username of the account used to authenticate to the server.";
data[1279]="true";data[1280]="Authentication";data[1281]="true";data[1282]="";data[1283]="5";
data[1284]="1";data[1285]="AuthScheme=NTLM,Basic,Digest,Forms,Negotiate,ADFS";data[1286]="";data[1287]="";data[1288]="User";
data[1289]="RequiredBasic";data[1290]="";data[1291]="";data[1292]="UserDefinedViews";
data[1293]="User Defined Views";data[1294]="string";data[1295]="";data[1296]="";data[1297]="Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.";
data[1298]="false";data[1299]="";data[1300]="true";data[1301]="";data[1302]="";
data[1303]="";data[1304]="";data[1305]="";data[1306]="";data[1307]="UserDefinedViews";
// Record 69, UseRESTAPI, starts at 1311 = 19 * 69, with default "True" and Connection order "10".
// Record 70, Verbosity, at 1330 has type "string", default "1", and Logging order "5".
data[1308]="";data[1309]="";data[1310]="";data[1311]="UseRESTAPI";
data[1312]="Use RESTAPI";data[1313]="bool";data[1314]="True";data[1315]="";data[1316]="Whether or not the REST API is used for retrieving data.";
data[1317]="false";data[1318]="Connection";data[1319]="true";data[1320]="";data[1321]="10";
data[1322]="2";data[1323]="";data[1324]="";data[1325]="";data[1326]="UseRESTAPI";
data[1327]="UnRequiredBasic";data[1328]="";data[1329]="";data[1330]="Verbosity";
data[1331]="Verbosity";data[1332]="string";data[1333]="1";data[1334]="";data[1335]="Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.";
data[1336]="false";data[1337]="Logging";data[1338]="true";data[1339]="";data[1340]="5";
data[1341]="30";data[1342]="";data[1343]="";data[1344]="";data[1345]="Verbosity";
// Record 71, Views, starts at 1349. It is the last record whose slot 8 is "true" among those
// traced. Its last slot is 1367 = 19 * 72 - 1, so the next record starts exactly at 1368.
data[1346]="";data[1347]="";data[1348]="";data[1349]="Views";data[1350]="Views";
data[1351]="string";data[1352]="";data[1353]="";data[1354]="Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .";
data[1355]="false";data[1356]="Schema";data[1357]="true";data[1358]="";data[1359]="4";
data[1360]="35";data[1361]="";data[1362]="";data[1363]="";data[1364]="Views";
// Record 72, AllowNormalizeBitAsBool, starts at 1368 = 19 * 72. From here the names restart near
// the start of the alphabet. These records leave the description in slot 5 empty and carry "false"
// in slot 8, as at 1376. A reader filtering on slot 8 being "true" would keep only records 0
// through 71.
data[1365]="";data[1366]="";data[1367]="";data[1368]="AllowNormalizeBitAsBool";
data[1369]="Allow Normalize Bit As Bool";data[1370]="bool";data[1371]="false";data[1372]="";data[1373]="";
data[1374]="false";data[1375]="";data[1376]="false";data[1377]="";data[1378]="";
data[1379]="";data[1380]="";data[1381]="";data[1382]="";data[1383]="AllowNormalizeBitAsBool";
data[1384]="";data[1385]="";data[1386]="";data[1387]="AllowReadOnlyColumnsInUpdate";
data[1388]="Allow Read Only Columns In Update";data[1389]="bool";data[1390]="false";data[1391]="";data[1392]="";
data[1393]="false";data[1394]="";data[1395]="false";data[1396]="";data[1397]="";
data[1398]="";data[1399]="";data[1400]="";data[1401]="";data[1402]="AllowReadOnlyColumnsInUpdate";
data[1403]="";data[1404]="";data[1405]="";data[1406]="AppendZeroSuffixToDecimal";
data[1407]="Append Zero Suffix To Decimal";data[1408]="bool";data[1409]="True";data[1410]="";data[1411]="";
data[1412]="false";data[1413]="";data[1414]="false";data[1415]="";data[1416]="";
data[1417]="";data[1418]="";data[1419]="";data[1420]="";data[1421]="AppendZeroSuffixToDecimal";
data[1422]="";data[1423]="";data[1424]="";data[1425]="BindOnNavigations";
data[1426]="Bind On Navigations";data[1427]="bool";data[1428]="false";data[1429]="";data[1430]="";
data[1431]="false";data[1432]="";data[1433]="false";data[1434]="";data[1435]="";
data[1436]="99";data[1437]="";data[1438]="";data[1439]="";data[1440]="BindOnNavigations";
data[1441]="";data[1442]="";data[1443]="";data[1444]="BooleanAsBit";
data[1445]="Boolean As Bit";data[1446]="bool";data[1447]="True";data[1448]="";data[1449]="";
data[1450]="false";data[1451]="";data[1452]="false";data[1453]="";data[1454]="";
data[1455]="";data[1456]="";data[1457]="";data[1458]="";data[1459]="BooleanAsBit";
data[1460]="";data[1461]="";data[1462]="";data[1463]="BooleanColumnSize";
data[1464]="Boolean Column Size";data[1465]="string";data[1466]="";data[1467]="";data[1468]="";
data[1469]="false";data[1470]="";data[1471]="false";data[1472]="";data[1473]="";
data[1474]="";data[1475]="";data[1476]="";data[1477]="";data[1478]="BooleanColumnSize";
// Record 78, CacheCommandTimeout, starts at 1482 = 19 * 78. It is in Caching with slot 11 "40" and
// order "50". So the Caching group spans both halves of the table, and gathering it means scanning
// all 215 records, not only the first 72.
data[1479]="";data[1480]="";data[1481]="";data[1482]="CacheCommandTimeout";
data[1483]="Cache Command Timeout";data[1484]="string";data[1485]="300";data[1486]="";data[1487]="";
data[1488]="false";data[1489]="Caching";data[1490]="false";data[1491]="";data[1492]="50";
data[1493]="40";data[1494]="";data[1495]="";data[1496]="";data[1497]="CacheCommandTimeout";
data[1498]="";data[1499]="";data[1500]="";data[1501]="CacheDbHasPoolingEnabled";
data[1502]="Cache Db Has Pooling Enabled";data[1503]="bool";data[1504]="false";data[1505]="";data[1506]="";
data[1507]="false";data[1508]="";data[1509]="false";data[1510]="";data[1511]="";
data[1512]="";data[1513]="";data[1514]="";data[1515]="";data[1516]="CacheDbHasPoolingEnabled";
data[1517]="";data[1518]="";data[1519]="";data[1520]="CacheOptions";
data[1521]="Cache Options";data[1522]="string";data[1523]="";data[1524]="";data[1525]="";
data[1526]="false";data[1527]="Caching";data[1528]="false";data[1529]="";data[1530]="53";
data[1531]="40";data[1532]="";data[1533]="";data[1534]="";data[1535]="CacheOptions";
data[1536]="";data[1537]="";data[1538]="";data[1539]="CacheSchema";
data[1540]="Cache Schema";data[1541]="string";data[1542]="";data[1543]="";data[1544]="";
data[1545]="false";data[1546]="Caching";data[1547]="false";data[1548]="";data[1549]="25";
data[1550]="40";data[1551]="";data[1552]="";data[1553]="";data[1554]="CacheSchema";
data[1555]="";data[1556]="";data[1557]="";data[1558]="CacheStatusConnection";
data[1559]="Cache Status Connection";data[1560]="string";data[1561]="";data[1562]="";data[1563]="";
data[1564]="false";data[1565]="Caching";data[1566]="false";data[1567]="";data[1568]="54";
data[1569]="40";data[1570]="";data[1571]="";data[1572]="";data[1573]="CacheStatusConnection";
data[1574]="";data[1575]="";data[1576]="";data[1577]="CacheStatusProvider";
data[1578]="Cache Status Provider";data[1579]="string";data[1580]="";data[1581]="";data[1582]="";
data[1583]="false";data[1584]="Caching";data[1585]="false";data[1586]="";data[1587]="55";
data[1588]="40";data[1589]="";data[1590]="";data[1591]="";data[1592]="CacheStatusProvider";
data[1593]="";data[1594]="";data[1595]="";data[1596]="CacheTransactionSize";
data[1597]="Cache Transaction Size";data[1598]="string";data[1599]="";data[1600]="";data[1601]="";
data[1602]="false";data[1603]="Caching";data[1604]="false";data[1605]="";data[1606]="56";
data[1607]="40";data[1608]="";data[1609]="";data[1610]="";data[1611]="CacheTransactionSize";
data[1612]="";data[1613]="";data[1614]="";data[1615]="Charset";data[1616]="Charset";
data[1617]="string";data[1618]="";data[1619]="";data[1620]="";data[1621]="false";
data[1622]="";data[1623]="false";data[1624]="";data[1625]="";data[1626]="";
data[1627]="";data[1628]="";data[1629]="";data[1630]="Charset";data[1631]="";
data[1632]="";data[1633]="";data[1634]="CheckPromptMode";
data[1635]="Check Prompt Mode";data[1636]="bool";data[1637]="True";data[1638]="";data[1639]="";
data[1640]="false";data[1641]="";data[1642]="false";data[1643]="";data[1644]="";
data[1645]="";data[1646]="";data[1647]="";data[1648]="";data[1649]="CheckPromptMode";
// Record 87, Class, starts at 1653, and its name and display text are both "Class". Its default,
// choices, description and category are all empty. In the later half, many records set little more
// than slots 0, 1, 2, 6, 8 and 15.
data[1650]="";data[1651]="";data[1652]="";data[1653]="Class";data[1654]="Class";
data[1655]="string";data[1656]="";data[1657]="";data[1658]="";data[1659]="false";
data[1660]="";data[1661]="false";data[1662]="";data[1663]="";data[1664]="";
data[1665]="";data[1666]="";data[1667]="";data[1668]="Class";data[1669]="";
data[1670]="";data[1671]="";data[1672]="ClientCulture";data[1673]="Client Culture";
data[1674]="string";data[1675]="";data[1676]="";data[1677]="";data[1678]="false";
data[1679]="";data[1680]="false";data[1681]="";data[1682]="";data[1683]="";
data[1684]="";data[1685]="";data[1686]="";data[1687]="ClientCulture";data[1688]="";
data[1689]="";data[1690]="";data[1691]="ColumnSize";data[1692]="Column Size";
data[1693]="string";data[1694]="";data[1695]="";data[1696]="";data[1697]="false";
data[1698]="";data[1699]="false";data[1700]="";data[1701]="";data[1702]="99";
data[1703]="";data[1704]="";data[1705]="";data[1706]="ColumnSize";data[1707]="";
data[1708]="";data[1709]="";data[1710]="ConnectTimeout";data[1711]="Connect Timeout";
data[1712]="string";data[1713]="";data[1714]="";data[1715]="";data[1716]="false";
data[1717]="";data[1718]="false";data[1719]="";data[1720]="";data[1721]="";
data[1722]="";data[1723]="";data[1724]="";data[1725]="ConnectTimeout";data[1726]="";
data[1727]="";data[1728]="";data[1729]="ContentBidiFormatStr";
data[1730]="Content Bidi Format Str";data[1731]="string";data[1732]="";data[1733]="";data[1734]="";
data[1735]="false";data[1736]="";data[1737]="false";data[1738]="";data[1739]="";
data[1740]="";data[1741]="";data[1742]="";data[1743]="";data[1744]="ContentBidiFormatStr";
data[1745]="";data[1746]="";data[1747]="";data[1748]="ConvertDatetimeToGMT";
data[1749]="Convert Datetime To GMT";data[1750]="bool";data[1751]="";data[1752]="";data[1753]="";
data[1754]="false";data[1755]="";data[1756]="false";data[1757]="";data[1758]="";
data[1759]="";data[1760]="";data[1761]="";data[1762]="";data[1763]="ConvertDatetimeToGMT";
data[1764]="";data[1765]="";data[1766]="";data[1767]="Culture";data[1768]="Culture";
data[1769]="string";data[1770]="";data[1771]="";data[1772]="";data[1773]="false";
data[1774]="";data[1775]="false";data[1776]="";data[1777]="";data[1778]="";
data[1779]="";data[1780]="";data[1781]="";data[1782]="Culture";data[1783]="";
data[1784]="";data[1785]="";data[1786]="CustomizedDefaultCatalogName";
data[1787]="Customized Default Catalog Name";data[1788]="string";data[1789]="";data[1790]="";data[1791]="";
data[1792]="false";data[1793]="";data[1794]="false";data[1795]="";data[1796]="";
data[1797]="";data[1798]="";data[1799]="";data[1800]="";data[1801]="CustomizedDefaultCatalogName";
data[1802]="";data[1803]="";data[1804]="";data[1805]="CustomizedDefaultSchemaName";
data[1806]="Customized Default Schema Name";data[1807]="string";data[1808]="";data[1809]="";data[1810]="";
data[1811]="false";data[1812]="";data[1813]="false";data[1814]="";data[1815]="";
data[1816]="";data[1817]="";data[1818]="";data[1819]="";data[1820]="CustomizedDefaultSchemaName";
data[1821]="";data[1822]="";data[1823]="";data[1824]="CustomizedLog";data[1825]="Customized Log";
data[1826]="string";data[1827]="";data[1828]="";data[1829]="";data[1830]="false";
data[1831]="";data[1832]="false";data[1833]="";data[1834]="";data[1835]="";
data[1836]="";data[1837]="";data[1838]="";data[1839]="CustomizedLog";data[1840]="";
data[1841]="";data[1842]="";data[1843]="Database";data[1844]="Database";
data[1845]="string";data[1846]="";data[1847]="";data[1848]="";data[1849]="false";
data[1850]="";data[1851]="false";data[1852]="";data[1853]="";data[1854]="";
data[1855]="";data[1856]="";data[1857]="";data[1858]="Database";data[1859]="";
data[1860]="";data[1861]="";data[1862]="DataFormat";data[1863]="Data Format";
// Record 98, DataFormat, starts at 1862 = 19 * 98. Its default "AUTO" is the first of three
// choices in slot 1866. Its description is empty and slot 11 at 1873 is "99".
data[1864]="string";data[1865]="AUTO";data[1866]="AUTO,ATOM,JSON";data[1867]="";data[1868]="false";
data[1869]="";data[1870]="false";data[1871]="";data[1872]="";data[1873]="99";
data[1874]="";data[1875]="";data[1876]="";data[1877]="DataFormat";data[1878]="";
data[1879]="";data[1880]="";data[1881]="DateStringFormat";data[1882]="Date String Format";
data[1883]="string";data[1884]="";data[1885]="";data[1886]="";data[1887]="false";
data[1888]="";data[1889]="false";data[1890]="";data[1891]="";data[1892]="";
data[1893]="";data[1894]="";data[1895]="";data[1896]="DateStringFormat";data[1897]="";
data[1898]="";data[1899]="";data[1900]="DateTimeStringFormat";
data[1901]="Date Time String Format";data[1902]="string";data[1903]="";data[1904]="";data[1905]="";
data[1906]="false";data[1907]="";data[1908]="false";data[1909]="";data[1910]="";
data[1911]="";data[1912]="";data[1913]="";data[1914]="";data[1915]="DateTimeStringFormat";
data[1916]="";data[1917]="";data[1918]="";data[1919]="DbTable";data[1920]="Db Table";
data[1921]="string";data[1922]="";data[1923]="";data[1924]="";data[1925]="false";
// Record 101, DbTable, starts at 1919 = 19 * 101. Its category string at 1926 goes with slot 11
// "51" and order "1". Query at 3192 (order 2), FetchSize at 2337 (order 3) and
// Serialization.Format at 3496 (order 4) share it.
data[1926]="Spark";data[1927]="false";data[1928]="";data[1929]="1";data[1930]="51";
data[1931]="";data[1932]="";data[1933]="";data[1934]="DbTable";data[1935]="";
data[1936]="";data[1937]="";data[1938]="DefaultBinarySize";data[1939]="Default Binary Size";
data[1940]="string";data[1941]="";data[1942]="";data[1943]="";data[1944]="false";
data[1945]="";data[1946]="false";data[1947]="";data[1948]="";data[1949]="";
data[1950]="";data[1951]="";data[1952]="";data[1953]="DefaultBinarySize";data[1954]="";
data[1955]="";data[1956]="";data[1957]="DefaultColumnSize";
data[1958]="Default Column Size";data[1959]="string";data[1960]="";data[1961]="";data[1962]="";
data[1963]="false";data[1964]="";data[1965]="false";data[1966]="";data[1967]="";
data[1968]="";data[1969]="";data[1970]="";data[1971]="";data[1972]="DefaultColumnSize";
data[1973]="";data[1974]="";data[1975]="";data[1976]="DefaultDecimalPrecision";
data[1977]="Default Decimal Precision";data[1978]="string";data[1979]="";data[1980]="";data[1981]="";
data[1982]="false";data[1983]="";data[1984]="false";data[1985]="";data[1986]="";
data[1987]="";data[1988]="";data[1989]="";data[1990]="";data[1991]="DefaultDecimalPrecision";
data[1992]="";data[1993]="";data[1994]="";data[1995]="DefaultDecimalScale";
data[1996]="Default Decimal Scale";data[1997]="string";data[1998]="";data[1999]="";data[2000]="";
data[2001]="false";data[2002]="";data[2003]="false";data[2004]="";data[2005]="";
data[2006]="";data[2007]="";data[2008]="";data[2009]="";data[2010]="DefaultDecimalScale";
data[2011]="";data[2012]="";data[2013]="";data[2014]="DefaultLongVarcharColumnSize";
data[2015]="Default Long Varchar Column Size";data[2016]="string";data[2017]="";data[2018]="";data[2019]="";
data[2020]="false";data[2021]="";data[2022]="false";data[2023]="";data[2024]="";
data[2025]="";data[2026]="";data[2027]="";data[2028]="";data[2029]="DefaultLongVarcharColumnSize";
data[2030]="";data[2031]="";data[2032]="";data[2033]="DefaultTimestampScale";
data[2034]="Default Timestamp Scale";data[2035]="string";data[2036]="";data[2037]="";data[2038]="";
data[2039]="false";data[2040]="";data[2041]="false";data[2042]="";data[2043]="";
data[2044]="";data[2045]="";data[2046]="";data[2047]="";data[2048]="DefaultTimestampScale";
data[2049]="";data[2050]="";data[2051]="";data[2052]="DisableTelemetry";
data[2053]="Disable Telemetry";data[2054]="string";data[2055]="";data[2056]="";data[2057]="";
data[2058]="false";data[2059]="";data[2060]="false";data[2061]="";data[2062]="";
data[2063]="";data[2064]="";data[2065]="";data[2066]="";data[2067]="DisableTelemetry";
data[2068]="";data[2069]="";data[2070]="";data[2071]="Driver";data[2072]="Driver";
data[2073]="string";data[2074]="";data[2075]="";data[2076]="";data[2077]="false";
data[2078]="";data[2079]="false";data[2080]="";data[2081]="";data[2082]="";
data[2083]="";data[2084]="";data[2085]="";data[2086]="Driver";data[2087]="";
data[2088]="";data[2089]="";data[2090]="DriverConfigOnly";data[2091]="Driver Config Only";
data[2092]="string";data[2093]="";data[2094]="";data[2095]="";data[2096]="false";
data[2097]="";data[2098]="false";data[2099]="";data[2100]="";data[2101]="";
data[2102]="";data[2103]="";data[2104]="";data[2105]="DriverConfigOnly";data[2106]="";
data[2107]="";data[2108]="";data[2109]="EmptyDateValue";data[2110]="Empty Date Value";
data[2111]="string";data[2112]="";data[2113]="";data[2114]="";data[2115]="false";
data[2116]="";data[2117]="false";data[2118]="";data[2119]="";data[2120]="";
data[2121]="";data[2122]="";data[2123]="";data[2124]="EmptyDateValue";data[2125]="";
data[2126]="";data[2127]="";data[2128]="EnabledScriptTypes";data[2129]="Enabled Script Types";
data[2130]="string";data[2131]="";data[2132]="";data[2133]="";data[2134]="false";
data[2135]="";data[2136]="false";data[2137]="";data[2138]="";data[2139]="99";
data[2140]="";data[2141]="";data[2142]="";data[2143]="EnabledScriptTypes";data[2144]="";
data[2145]="";data[2146]="";data[2147]="EnableExecSpSchemaOnlyQuery";
data[2148]="Enable Exec Sp Schema Only Query";data[2149]="bool";data[2150]="false";data[2151]="";data[2152]="";
data[2153]="false";data[2154]="";data[2155]="false";data[2156]="";data[2157]="";
data[2158]="";data[2159]="";data[2160]="";data[2161]="";data[2162]="EnableExecSpSchemaOnlyQuery";
data[2163]="";data[2164]="";data[2165]="";data[2166]="EnableLooseCriteriaEvaluation";
data[2167]="Enable Loose Criteria Evaluation";data[2168]="bool";data[2169]="false";data[2170]="";data[2171]="";
data[2172]="false";data[2173]="";data[2174]="false";data[2175]="";data[2176]="";
data[2177]="";data[2178]="";data[2179]="";data[2180]="";data[2181]="EnableLooseCriteriaEvaluation";
data[2182]="";data[2183]="";data[2184]="";data[2185]="EnableMultipeSyncs";
data[2186]="Enable Multipe Syncs";data[2187]="bool";data[2188]="false";data[2189]="";data[2190]="";
data[2191]="false";data[2192]="";data[2193]="false";data[2194]="";data[2195]="";
data[2196]="";data[2197]="";data[2198]="";data[2199]="";data[2200]="EnableMultipeSyncs";
data[2201]="";data[2202]="";data[2203]="";data[2204]="EnablePowerBICriteriaModifier";
data[2205]="Enable Power BI Criteria Modifier";data[2206]="bool";data[2207]="false";data[2208]="";data[2209]="";
data[2210]="false";data[2211]="";data[2212]="false";data[2213]="";data[2214]="";
data[2215]="";data[2216]="";data[2217]="";data[2218]="";data[2219]="EnablePowerBICriteriaModifier";
data[2220]="";data[2221]="";data[2222]="";data[2223]="EncAlgo";data[2224]="Enc Algo";
data[2225]="string";data[2226]="";data[2227]="";data[2228]="";data[2229]="false";
data[2230]="";data[2231]="false";data[2232]="";data[2233]="";data[2234]="";
data[2235]="";data[2236]="";data[2237]="";data[2238]="EncAlgo";data[2239]="";
data[2240]="";data[2241]="";data[2242]="EncIV";data[2243]="Enc IV";data[2244]="string";
data[2245]="";data[2246]="";data[2247]="";data[2248]="false";data[2249]="";
data[2250]="false";data[2251]="";data[2252]="";data[2253]="";data[2254]="";
data[2255]="";data[2256]="";data[2257]="EncIV";data[2258]="";data[2259]="";
data[2260]="";data[2261]="EncKey";data[2262]="Enc Key";data[2263]="string";data[2264]="";
data[2265]="";data[2266]="";data[2267]="false";data[2268]="";data[2269]="false";
data[2270]="";data[2271]="";data[2272]="";data[2273]="";data[2274]="";data[2275]="";
data[2276]="EncKey";data[2277]="";data[2278]="";data[2279]="";data[2280]="EncKeyLen";
data[2281]="Enc Key Len";data[2282]="string";data[2283]="";data[2284]="";data[2285]="";
data[2286]="false";data[2287]="";data[2288]="false";data[2289]="";data[2290]="";
data[2291]="";data[2292]="";data[2293]="";data[2294]="";data[2295]="EncKeyLen";
data[2296]="";data[2297]="";data[2298]="";data[2299]="ExcludeEmbeddedSchemas";
data[2300]="Exclude Embedded Schemas";data[2301]="bool";data[2302]="False";data[2303]="";data[2304]="";
data[2305]="false";data[2306]="";data[2307]="false";data[2308]="";data[2309]="";
data[2310]="";data[2311]="";data[2312]="";data[2313]="";data[2314]="ExcludeEmbeddedSchemas";
data[2315]="";data[2316]="";data[2317]="";data[2318]="ExecuteStoredProcForSchema";
data[2319]="Execute Stored Proc For Schema";data[2320]="bool";data[2321]="True";data[2322]="";data[2323]="";
data[2324]="false";data[2325]="";data[2326]="false";data[2327]="";data[2328]="";
data[2329]="";data[2330]="";data[2331]="";data[2332]="";data[2333]="ExecuteStoredProcForSchema";
data[2334]="";data[2335]="";data[2336]="";data[2337]="FetchSize";
data[2338]="Fetch Size";data[2339]="int";data[2340]="";data[2341]="";data[2342]="";
// Record 123, FetchSize, starts at 2337 = 19 * 123. Its type is "int" but its default at 2340 is
// empty, so a reader converting defaults by type must not call int.Parse on an empty string.
data[2343]="false";data[2344]="Spark";data[2345]="false";data[2346]="";data[2347]="3";
data[2348]="51";data[2349]="";data[2350]="";data[2351]="";data[2352]="FetchSize";
data[2353]="";data[2354]="";data[2355]="";data[2356]="HideConnectionStringInLog";
data[2357]="Hide Connection String In Log";data[2358]="bool";data[2359]="false";data[2360]="";data[2361]="";
data[2362]="false";data[2363]="";data[2364]="false";data[2365]="";data[2366]="";
data[2367]="";data[2368]="";data[2369]="";data[2370]="";data[2371]="HideConnectionStringInLog";
data[2372]="";data[2373]="";data[2374]="";data[2375]="HideCustomerDataInExceptions";
data[2376]="Hide Customer Data In Exceptions";data[2377]="bool";data[2378]="false";data[2379]="";data[2380]="";
data[2381]="false";data[2382]="";data[2383]="false";data[2384]="";data[2385]="";
data[2386]="";data[2387]="";data[2388]="";data[2389]="";data[2390]="HideCustomerDataInExceptions";
data[2391]="";data[2392]="";data[2393]="";data[2394]="HideProperties";
data[2395]="Hide Properties";data[2396]="string";data[2397]="";data[2398]="";data[2399]="";
data[2400]="false";data[2401]="";data[2402]="false";data[2403]="";data[2404]="";
data[2405]="99";data[2406]="";data[2407]="";data[2408]="";data[2409]="HideProperties";
data[2410]="";data[2411]="";data[2412]="";data[2413]="IdentifierQuoteString";
data[2414]="Identifier Quote String";data[2415]="string";data[2416]="";data[2417]="";data[2418]="";
data[2419]="false";data[2420]="";data[2421]="false";data[2422]="";data[2423]="";
data[2424]="";data[2425]="";data[2426]="";data[2427]="";data[2428]="IdentifierQuoteString";
data[2429]="";data[2430]="";data[2431]="";data[2432]="IgnoreTypeErrors";
data[2433]="Ignore Type Errors";data[2434]="string";data[2435]="";data[2436]="";data[2437]="";
data[2438]="false";data[2439]="";data[2440]="false";data[2441]="";data[2442]="";
data[2443]="";data[2444]="";data[2445]="";data[2446]="";data[2447]="IgnoreTypeErrors";
data[2448]="";data[2449]="";data[2450]="";data[2451]="IgnoreTypes";
data[2452]="Ignore Types";data[2453]="string";data[2454]="";data[2455]="";data[2456]="";
data[2457]="false";data[2458]="";data[2459]="false";data[2460]="";data[2461]="";
data[2462]="";data[2463]="";data[2464]="";data[2465]="";data[2466]="IgnoreTypes";
data[2467]="";data[2468]="";data[2469]="";data[2470]="IncludeDerivedColumns";
data[2471]="Include Derived Columns";data[2472]="bool";data[2473]="false";data[2474]="";data[2475]="";
data[2476]="false";data[2477]="";data[2478]="false";data[2479]="";data[2480]="";
data[2481]="99";data[2482]="";data[2483]="";data[2484]="";
data[2485]="IncludeDerivedColumns";data[2486]="";data[2487]="";data[2488]="";data[2489]="IncludeLinkedColumns";
data[2490]="Include Linked Columns";data[2491]="bool";data[2492]="true";data[2493]="";data[2494]="";
data[2495]="false";data[2496]="";data[2497]="false";data[2498]="";data[2499]="";
data[2500]="99";data[2501]="";data[2502]="";data[2503]="";data[2504]="IncludeLinkedColumns";
data[2505]="";data[2506]="";data[2507]="";data[2508]="IncludeNavigationKeys";
data[2509]="Include Navigation Keys";data[2510]="bool";data[2511]="true";data[2512]="";data[2513]="";
data[2514]="false";data[2515]="";data[2516]="false";data[2517]="";data[2518]="";
data[2519]="99";data[2520]="";data[2521]="";data[2522]="";data[2523]="IncludeNavigationKeys";
data[2524]="";data[2525]="";data[2526]="";data[2527]="IncludeSynonyms";
data[2528]="Include Synonyms";data[2529]="string";data[2530]="";data[2531]="";data[2532]="";
data[2533]="false";data[2534]="";data[2535]="false";data[2536]="";data[2537]="";
data[2538]="";data[2539]="";data[2540]="";data[2541]="";data[2542]="IncludeSynonyms";
data[2543]="";data[2544]="";data[2545]="";data[2546]="InvariantDecimalString";
data[2547]="Invariant Decimal String";data[2548]="bool";data[2549]="False";data[2550]="";data[2551]="";
data[2552]="false";data[2553]="";data[2554]="false";data[2555]="";data[2556]="";
data[2557]="";data[2558]="";data[2559]="";data[2560]="";data[2561]="InvariantDecimalString";
data[2562]="";data[2563]="";data[2564]="";data[2565]="Jar";data[2566]="Jar";
data[2567]="string";data[2568]="";data[2569]="";data[2570]="";data[2571]="false";
data[2572]="";data[2573]="false";data[2574]="";data[2575]="";data[2576]="";
data[2577]="";data[2578]="";data[2579]="";data[2580]="Jar";data[2581]="";
data[2582]="";data[2583]="";data[2584]="JavaTrustStorePassword";
data[2585]="Java Trust Store Password";data[2586]="string";data[2587]="";data[2588]="";data[2589]="";
data[2590]="false";data[2591]="";data[2592]="false";data[2593]="";data[2594]="";
data[2595]="";data[2596]="";data[2597]="";data[2598]="";data[2599]="JavaTrustStorePassword";
data[2600]="";data[2601]="";data[2602]="";data[2603]="JavaTrustStorePath";
data[2604]="Java Trust Store Path";data[2605]="string";data[2606]="";data[2607]="";data[2608]="";
data[2609]="false";data[2610]="";data[2611]="false";data[2612]="";data[2613]="";
data[2614]="";data[2615]="";data[2616]="";data[2617]="";data[2618]="JavaTrustStorePath";
data[2619]="";data[2620]="";data[2621]="";data[2622]="JavaTrustStoreProvider";
data[2623]="Java Trust Store Provider";data[2624]="string";data[2625]="";data[2626]="";data[2627]="";
data[2628]="false";data[2629]="";data[2630]="false";data[2631]="";data[2632]="";
data[2633]="";data[2634]="";data[2635]="";data[2636]="";data[2637]="JavaTrustStoreProvider";
data[2638]="";data[2639]="";data[2640]="";data[2641]="JavaTrustStoreType";
data[2642]="Java Trust Store Type";data[2643]="string";data[2644]="";data[2645]="";data[2646]="";
data[2647]="false";data[2648]="";data[2649]="false";data[2650]="";data[2651]="";
data[2652]="";data[2653]="";data[2654]="";data[2655]="";data[2656]="JavaTrustStoreType";
data[2657]="";data[2658]="";data[2659]="";data[2660]="JdbcDriverClassName";
data[2661]="Jdbc Driver Class Name";data[2662]="string";data[2663]="";data[2664]="";data[2665]="";
data[2666]="false";data[2667]="";data[2668]="false";data[2669]="";data[2670]="";
data[2671]="";data[2672]="";data[2673]="";data[2674]="";data[2675]="JdbcDriverClassName";
data[2676]="";data[2677]="";data[2678]="";data[2679]="JdbcURL";data[2680]="Jdbc URL";
data[2681]="string";data[2682]="";data[2683]="";data[2684]="";data[2685]="false";
data[2686]="";data[2687]="false";data[2688]="";data[2689]="";data[2690]="";
data[2691]="";data[2692]="";data[2693]="";data[2694]="JdbcURL";data[2695]="";
data[2696]="";data[2697]="";data[2698]="LogPrefix";data[2699]="Log Prefix";
// Record 142, LogPrefix, starts at 2698 = 19 * 142. It is in Logging with slot 11 "30" and order
// "20". Slot 8 is "false" here, unlike the first-half Logging records, so the Logging group mixes
// both slot-8 values.
data[2700]="string";data[2701]="";data[2702]="";data[2703]="";data[2704]="false";
data[2705]="Logging";data[2706]="false";data[2707]="";data[2708]="20";data[2709]="30";
data[2710]="";data[2711]="";data[2712]="";data[2713]="LogPrefix";data[2714]="";
data[2715]="";data[2716]="";data[2717]="MaxBinarySize";data[2718]="Max Binary Size";
data[2719]="string";data[2720]="";data[2721]="";data[2722]="";data[2723]="false";
data[2724]="";data[2725]="false";data[2726]="";data[2727]="";data[2728]="";
data[2729]="";data[2730]="";data[2731]="";data[2732]="MaxBinarySize";data[2733]="";
data[2734]="";data[2735]="";data[2736]="MaxKeyColumnSize";data[2737]="Max Key Column Size";
data[2738]="string";data[2739]="";data[2740]="";data[2741]="";data[2742]="false";
data[2743]="";data[2744]="false";data[2745]="";data[2746]="";data[2747]="";
data[2748]="";data[2749]="";data[2750]="";data[2751]="MaxKeyColumnSize";data[2752]="";
data[2753]="";data[2754]="";data[2755]="MaxPrecision";data[2756]="Max Precision";
data[2757]="string";data[2758]="";data[2759]="";data[2760]="";data[2761]="false";
data[2762]="";data[2763]="false";data[2764]="";data[2765]="";data[2766]="";
data[2767]="";data[2768]="";data[2769]="";data[2770]="MaxPrecision";data[2771]="";
data[2772]="";data[2773]="";data[2774]="MaxThreads";data[2775]="Max Threads";
data[2776]="string";data[2777]="5";data[2778]="";data[2779]="";data[2780]="false";
data[2781]="";data[2782]="false";data[2783]="";data[2784]="";data[2785]="";
data[2786]="";data[2787]="";data[2788]="";data[2789]="MaxThreads";data[2790]="";
data[2791]="";data[2792]="";data[2793]="MetadataBidiFormatStr";
data[2794]="Metadata Bidi Format Str";data[2795]="string";data[2796]="";data[2797]="";data[2798]="";
data[2799]="false";data[2800]="";data[2801]="false";data[2802]="";data[2803]="";
data[2804]="";data[2805]="";data[2806]="";data[2807]="";data[2808]="MetadataBidiFormatStr";
data[2809]="";data[2810]="";data[2811]="";data[2812]="MetadataSources";
// Record 148, MetadataSources, starts at 2812 = 19 * 148. Its default "ALL" is the first of two
// choices, "ALL,User", which differ in case. Matching a setting to a choice therefore depends on
// whether the reader compares with case.
data[2813]="Metadata Sources";data[2814]="string";data[2815]="ALL";data[2816]="ALL,User";data[2817]="";
data[2818]="false";data[2819]="";data[2820]="false";data[2821]="";data[2822]="";
data[2823]="";data[2824]="";data[2825]="";data[2826]="";data[2827]="MetadataSources";
data[2828]="";data[2829]="";data[2830]="";data[2831]="MinimumColumnSize";
data[2832]="Minimum Column Size";data[2833]="int";data[2834]="0";data[2835]="";data[2836]="";
data[2837]="false";data[2838]="";data[2839]="false";data[2840]="";data[2841]="";
data[2842]="99";data[2843]="";data[2844]="";data[2845]="";data[2846]="MinimumColumnSize";
data[2847]="";data[2848]="";data[2849]="";data[2850]="MinimumDateTime";
data[2851]="Minimum Date Time";data[2852]="bool";data[2853]="";data[2854]="";data[2855]="";
data[2856]="false";data[2857]="";data[2858]="false";data[2859]="";data[2860]="";
data[2861]="";data[2862]="";data[2863]="";data[2864]="";data[2865]="MinimumDateTime";
data[2866]="";data[2867]="";data[2868]="";data[2869]="NavigationPropertiesAsViews";
data[2870]="Navigation Properties As Views";data[2871]="bool";data[2872]="true";data[2873]="";data[2874]="";
data[2875]="false";data[2876]="";data[2877]="false";data[2878]="";data[2879]="";
data[2880]="99";data[2881]="";data[2882]="";data[2883]="";data[2884]="NavigationPropertiesAsViews";
data[2885]="";data[2886]="";data[2887]="";data[2888]="OAuthEncryptKey";
data[2889]="OAuth Encrypt Key";data[2890]="string";data[2891]="";data[2892]="";data[2893]="";
// Record 152, OAuthEncryptKey, starts at 2888 = 19 * 152. Its category is OAuth with slot 11 "10",
// order "60", and the SENSITIVE marker in slot 2897. WebServerTimeout at the end also names OAuth
// but leaves slot 11 empty. Grouping by name and grouping by number therefore disagree for it.
data[2894]="false";data[2895]="OAuth";data[2896]="false";data[2897]="SENSITIVE";data[2898]="60";
data[2899]="10";data[2900]="";data[2901]="";data[2902]="";data[2903]="OAuthEncryptKey";
data[2904]="";data[2905]="";data[2906]="";data[2907]="OdaDriverClass";
data[2908]="Oda Driver Class";data[2909]="string";data[2910]="";data[2911]="";data[2912]="";
data[2913]="false";data[2914]="";data[2915]="false";data[2916]="";data[2917]="";
data[2918]="";data[2919]="";data[2920]="";data[2921]="";data[2922]="OdaDriverClass";
data[2923]="";data[2924]="";data[2925]="";data[2926]="OdaJndiName";
data[2927]="Oda Jndi Name";data[2928]="string";data[2929]="";data[2930]="";data[2931]="";
data[2932]="false";data[2933]="";data[2934]="false";data[2935]="";data[2936]="";
data[2937]="";data[2938]="";data[2939]="";data[2940]="";data[2941]="OdaJndiName";
data[2942]="";data[2943]="";data[2944]="";data[2945]="OdaPassword";data[2946]="Oda Password";
data[2947]="string";data[2948]="";data[2949]="";data[2950]="";data[2951]="false";
// Record 155, OdaPassword, starts at 2945. It carries the PASSWORD marker in slot 2954 with no
// category. So markers occur on uncategorized records too, as they do for PWD at 3173 and for
// OEMKey and PLI with SENSITIVE.
data[2952]="";data[2953]="false";data[2954]="PASSWORD";data[2955]="";data[2956]="";
data[2957]="";data[2958]="";data[2959]="";data[2960]="OdaPassword";data[2961]="";
data[2962]="";data[2963]="";data[2964]="OdaPropertyConfigId";data[2965]="Oda Property Config Id";
data[2966]="string";data[2967]="";data[2968]="";data[2969]="";data[2970]="false";
data[2971]="";data[2972]="false";data[2973]="";data[2974]="";data[2975]="";
data[2976]="";data[2977]="";data[2978]="";data[2979]="OdaPropertyConfigId";data[2980]="";
data[2981]="";data[2982]="";data[2983]="OdaURL";data[2984]="Oda URL";data[2985]="string";
data[2986]="";data[2987]="";data[2988]="";data[2989]="false";data[2990]="";
data[2991]="false";data[2992]="";data[2993]="";data[2994]="";data[2995]="";
data[2996]="";data[2997]="";data[2998]="OdaURL";data[2999]="";data[3000]="";
data[3001]="";data[3002]="OdaUser";data[3003]="Oda User";data[3004]="string";data[3005]="";
data[3006]="";data[3007]="";data[3008]="false";data[3009]="";data[3010]="false";
data[3011]="";data[3012]="";data[3013]="";data[3014]="";data[3015]="";data[3016]="";
data[3017]="OdaUser";data[3018]="";data[3019]="";data[3020]="";data[3021]="OEMKey";
data[3022]="OEM Key";data[3023]="string";data[3024]="";data[3025]="";data[3026]="";
data[3027]="false";data[3028]="";data[3029]="false";data[3030]="SENSITIVE";data[3031]="";
data[3032]="";data[3033]="";data[3034]="";data[3035]="";data[3036]="OEMKey";data[3037]="";
data[3038]="";data[3039]="";data[3040]="OnlyBindOnNavigations";
data[3041]="Only Bind On Navigations";data[3042]="bool";data[3043]="false";data[3044]="";data[3045]="";
data[3046]="false";data[3047]="";data[3048]="false";data[3049]="";data[3050]="";
data[3051]="99";data[3052]="";data[3053]="";data[3054]="";data[3055]="OnlyBindOnNavigations";
data[3056]="";data[3057]="";data[3058]="";data[3059]="PLI";data[3060]="PLI";
data[3061]="string";data[3062]="";data[3063]="";data[3064]="";data[3065]="false";
data[3066]="";data[3067]="false";data[3068]="SENSITIVE";data[3069]="";data[3070]="";
data[3071]="";data[3072]="";data[3073]="";data[3074]="PLI";data[3075]="";data[3076]="";
data[3077]="";data[3078]="PreferredDateFormats";data[3079]="Preferred Date Formats";
data[3080]="string";data[3081]="";data[3082]="";data[3083]="";data[3084]="false";
data[3085]="";data[3086]="false";data[3087]="";data[3088]="";data[3089]="";
data[3090]="";data[3091]="";data[3092]="";data[3093]="PreferredDateFormats";data[3094]="";
data[3095]="";data[3096]="";data[3097]="PreferredTimeFormats";
data[3098]="Preferred Time Formats";data[3099]="string";data[3100]="";data[3101]="";data[3102]="";
data[3103]="false";data[3104]="";data[3105]="false";data[3106]="";data[3107]="";
data[3108]="";data[3109]="";data[3110]="";data[3111]="";data[3112]="PreferredTimeFormats";
data[3113]="";data[3114]="";data[3115]="";data[3116]="PreloadDataLocation";
data[3117]="Preload Data Location";data[3118]="string";data[3119]="";data[3120]="";data[3121]="";
data[3122]="false";data[3123]="";data[3124]="false";data[3125]="";data[3126]="";
data[3127]="";data[3128]="";data[3129]="";data[3130]="FILESELECTOR";data[3131]="PreloadDataLocation";
data[3132]="";data[3133]="";data[3134]="";data[3135]="Prompt";data[3136]="Prompt";
data[3137]="string";data[3138]="";data[3139]="";data[3140]="";data[3141]="false";
data[3142]="";data[3143]="false";data[3144]="";data[3145]="";data[3146]="";
data[3147]="";data[3148]="";data[3149]="";data[3150]="Prompt";data[3151]="";
data[3152]="";data[3153]="";data[3154]="ProviderPermissions";
// Record 166, ProviderPermissions, starts at 3154 = 19 * 166. Its default "All" sits in slot 3
// with no choices in slot 4. A record can therefore have a default without an allowed-values list.
data[3155]="Provider Permissions";data[3156]="string";data[3157]="All";data[3158]="";data[3159]="";
data[3160]="false";data[3161]="";data[3162]="false";data[3163]="";data[3164]="";
data[3165]="";data[3166]="";data[3167]="";data[3168]="";data[3169]="ProviderPermissions";
data[3170]="";data[3171]="";data[3172]="";data[3173]="PWD";data[3174]="PWD";
data[3175]="string";data[3176]="";data[3177]="";data[3178]="";data[3179]="false";
data[3180]="";data[3181]="false";data[3182]="PASSWORD";data[3183]="";data[3184]="";
data[3185]="";data[3186]="";data[3187]="";data[3188]="PWD";data[3189]="";data[3190]="";
data[3191]="";data[3192]="Query";data[3193]="Query";data[3194]="string";data[3195]="";
data[3196]="";data[3197]="";data[3198]="false";data[3199]="Spark";data[3200]="false";
// Record 168, Query, starts at 3192 = 19 * 168. In its group, slot 10 "2" places it between
// DbTable 1 and FetchSize 3 once the values are parsed.
data[3201]="";data[3202]="2";data[3203]="51";data[3204]="";data[3205]="";data[3206]="";
data[3207]="Query";data[3208]="";data[3209]="";data[3210]="";data[3211]="QueryCache";
data[3212]="Query Cache";data[3213]="string";data[3214]="";data[3215]="";data[3216]="";
data[3217]="false";data[3218]="Caching";data[3219]="false";data[3220]="";data[3221]="57";
data[3222]="40";data[3223]="";data[3224]="";data[3225]="";data[3226]="QueryCache";
data[3227]="";data[3228]="";data[3229]="";data[3230]="Readonly";data[3231]="Readonly";
data[3232]="bool";data[3233]="false";data[3234]="";data[3235]="";data[3236]="false";
data[3237]="";data[3238]="false";data[3239]="";data[3240]="";data[3241]="99";
data[3242]="";data[3243]="";data[3244]="";data[3245]="Readonly";data[3246]="";
data[3247]="";data[3248]="";data[3249]="RemarksReporting";data[3250]="Remarks Reporting";
data[3251]="string";data[3252]="";data[3253]="";data[3254]="";data[3255]="false";
data[3256]="";data[3257]="false";data[3258]="";data[3259]="";data[3260]="";
data[3261]="";data[3262]="";data[3263]="";data[3264]="RemarksReporting";data[3265]="";
data[3266]="";data[3267]="";data[3268]="ReplaceInvalidDatesWithNull";
data[3269]="Replace Invalid Dates With Null";data[3270]="bool";data[3271]="false";data[3272]="";data[3273]="";
data[3274]="false";data[3275]="";data[3276]="false";data[3277]="";data[3278]="";
data[3279]="";data[3280]="";data[3281]="";data[3282]="";data[3283]="ReplaceInvalidDatesWithNull";
data[3284]="";data[3285]="";data[3286]="";data[3287]="ReplaceInvalidTypesWithNull";
data[3288]="Replace Invalid Types With Null";data[3289]="bool";data[3290]="false";data[3291]="";data[3292]="";
data[3293]="false";data[3294]="";data[3295]="false";data[3296]="";data[3297]="";
data[3298]="";data[3299]="";data[3300]="";data[3301]="";data[3302]="ReplaceInvalidTypesWithNull";
data[3303]="";data[3304]="";data[3305]="";data[3306]="ReplaceInvalidValuesWithNull";
data[3307]="Replace Invalid Values With Null";data[3308]="bool";data[3309]="false";data[3310]="";data[3311]="";
data[3312]="false";data[3313]="";data[3314]="false";data[3315]="";data[3316]="";
data[3317]="";data[3318]="";data[3319]="";data[3320]="";data[3321]="ReplaceInvalidValuesWithNull";
data[3322]="";data[3323]="";data[3324]="";data[3325]="ReplicateIgnoreDeletedErrors";
data[3326]="Replicate Ignore Deleted Errors";data[3327]="bool";data[3328]="false";data[3329]="";data[3330]="";
data[3331]="false";data[3332]="Caching";data[3333]="false";data[3334]="";data[3335]="58";
data[3336]="40";data[3337]="";data[3338]="";data[3339]="";data[3340]="ReplicateIgnoreDeletedErrors";
data[3341]="";data[3342]="";data[3343]="";data[3344]="ReplicateInterval";
data[3345]="Replicate Interval";data[3346]="string";data[3347]="";data[3348]="";data[3349]="";
data[3350]="false";data[3351]="Caching";data[3352]="false";data[3353]="";data[3354]="59";
data[3355]="40";data[3356]="";data[3357]="";data[3358]="";data[3359]="ReplicateInterval";
data[3360]="";data[3361]="";data[3362]="";data[3363]="ReplicateStartDate";
data[3364]="Replicate Start Date";data[3365]="string";data[3366]="";data[3367]="";data[3368]="";
data[3369]="false";data[3370]="Caching";data[3371]="false";data[3372]="";data[3373]="60";
data[3374]="40";data[3375]="";data[3376]="";data[3377]="";data[3378]="ReplicateStartDate";
data[3379]="";data[3380]="";data[3381]="";data[3382]="ReportMetadataExceptions";
data[3383]="Report Metadata Exceptions";data[3384]="bool";data[3385]="False";data[3386]="";data[3387]="";
data[3388]="false";data[3389]="";data[3390]="false";data[3391]="";data[3392]="";
data[3393]="";data[3394]="";data[3395]="";data[3396]="";data[3397]="ReportMetadataExceptions";
data[3398]="";data[3399]="";data[3400]="";data[3401]="ReturnCatalog";
data[3402]="Return Catalog";data[3403]="bool";data[3404]="";data[3405]="";data[3406]="";
data[3407]="false";data[3408]="";data[3409]="false";data[3410]="";data[3411]="";
data[3412]="";data[3413]="";data[3414]="";data[3415]="";data[3416]="ReturnCatalog";
data[3417]="";data[3418]="";data[3419]="";data[3420]="ReturnSchema";
data[3421]="Return Schema";data[3422]="bool";data[3423]="";data[3424]="";data[3425]="";
data[3426]="false";data[3427]="";data[3428]="false";data[3429]="";data[3430]="";
data[3431]="";data[3432]="";data[3433]="";data[3434]="";data[3435]="ReturnSchema";
data[3436]="";data[3437]="";data[3438]="";data[3439]="ReturnViewsAsTables";
data[3440]="Return Views As Tables";data[3441]="string";data[3442]="";data[3443]="";data[3444]="";
data[3445]="false";data[3446]="";data[3447]="false";data[3448]="";data[3449]="";
data[3450]="";data[3451]="";data[3452]="";data[3453]="";data[3454]="ReturnViewsAsTables";
data[3455]="";data[3456]="";data[3457]="";data[3458]="SchemaCacheDuration";
data[3459]="Schema Cache Duration";data[3460]="string";data[3461]="3600";data[3462]="";data[3463]="";
data[3464]="false";data[3465]="";data[3466]="false";data[3467]="";data[3468]="";
data[3469]="";data[3470]="";data[3471]="";data[3472]="";data[3473]="SchemaCacheDuration";
data[3474]="";data[3475]="";data[3476]="";data[3477]="SelectMethod";
data[3478]="Select Method";data[3479]="string";data[3480]="";data[3481]="";data[3482]="";
data[3483]="false";data[3484]="";data[3485]="false";data[3486]="";data[3487]="";
data[3488]="";data[3489]="";data[3490]="";data[3491]="";data[3492]="SelectMethod";
data[3493]="";data[3494]="";data[3495]="";data[3496]="Serialization.Format";
data[3497]="Serialization.Format";data[3498]="string";data[3499]="";data[3500]="";data[3501]="";
data[3502]="false";data[3503]="Spark";data[3504]="false";data[3505]="";data[3506]="4";
data[3507]="51";data[3508]="";data[3509]="";data[3510]="";data[3511]="Serialization.Format";
data[3512]="";data[3513]="";data[3514]="";data[3515]="SetBigStringTryClob";
data[3516]="Set Big String Try Clob";data[3517]="bool";data[3518]="";data[3519]="";data[3520]="";
data[3521]="false";data[3522]="";data[3523]="false";data[3524]="";data[3525]="";
data[3526]="";data[3527]="";data[3528]="";data[3529]="";data[3530]="SetBigStringTryClob";
data[3531]="";data[3532]="";data[3533]="";data[3534]="SQLDBMSName";
data[3535]="SQLDBMS Name";data[3536]="string";data[3537]="";data[3538]="";data[3539]="";
data[3540]="false";data[3541]="";data[3542]="false";data[3543]="";data[3544]="";
data[3545]="";data[3546]="";data[3547]="";data[3548]="";data[3549]="SQLDBMSName";
data[3550]="";data[3551]="";data[3552]="";data[3553]="SSLCert";data[3554]="SSL Cert";
data[3555]="string";data[3556]="";data[3557]="";data[3558]="";data[3559]="false";
data[3560]="";data[3561]="false";data[3562]="SENSITIVE";data[3563]="";data[3564]="";
// Record 187, SSLCert, starts at 3553. It carries SENSITIVE and MULTILINE like SSLServerCert, but
// with an empty category, while SSLServerCert sits in SSL with slot 11 "20".
data[3565]="";data[3566]="";data[3567]="MULTILINE";data[3568]="SSLCert";data[3569]="";
data[3570]="";data[3571]="";data[3572]="SSOPassword";data[3573]="SSO Password";
data[3574]="string";data[3575]="";data[3576]="";data[3577]="";data[3578]="false";
// Record 188, SSOPassword, starts at 3572 = 19 * 188, with PASSWORD marker, SSO category and order
// "100". SSO order runs SSOLoginURL 8, SSODomain 9, SSOProperties 10, SSOUser 99, SSOPassword 100
// and SSOProvider 101. A string sort would give "10", "100", "101", "8", "9", "99".
data[3579]="SSO";data[3580]="false";data[3581]="PASSWORD";data[3582]="100";data[3583]="5";
data[3584]="";data[3585]="";data[3586]="";data[3587]="SSOPassword";data[3588]="";
data[3589]="";data[3590]="";data[3591]="SSOProvider";data[3592]="SSO Provider";
// Record 189, SSOProvider, starts at 3591. Its default is the first of the three comma-separated
// choices in slot 3595, and its order is "101", the highest in SSO.
data[3593]="string";data[3594]="OKTA";data[3595]="OKTA,OneLogin,ADFS";data[3596]="";data[3597]="false";
data[3598]="SSO";data[3599]="false";data[3600]="";data[3601]="101";data[3602]="5";
data[3603]="";data[3604]="";data[3605]="";data[3606]="SSOProvider";data[3607]="";
data[3608]="";data[3609]="";data[3610]="SSOUser";data[3611]="SSO User";data[3612]="string";
data[3613]="";data[3614]="";data[3615]="";data[3616]="false";data[3617]="SSO";
data[3618]="false";data[3619]="";data[3620]="99";data[3621]="5";data[3622]="";
data[3623]="";data[3624]="";data[3625]="SSOUser";data[3626]="";data[3627]="";
data[3628]="";data[3629]="StoredProceduresAsViews";data[3630]="Stored Procedures As Views";
data[3631]="bool";data[3632]="true";data[3633]="";data[3634]="";data[3635]="false";data[3636]="";
data[3637]="false";data[3638]="";data[3639]="";data[3640]="99";data[3641]="";
data[3642]="";data[3643]="";data[3644]="StoredProceduresAsViews";data[3645]="";
data[3646]="";data[3647]="";data[3648]="SupportAccessLinkedMode";
data[3649]="Support Access Linked Mode";data[3650]="bool";data[3651]="True";data[3652]="";data[3653]="";
data[3654]="false";data[3655]="";data[3656]="false";data[3657]="";data[3658]="";
data[3659]="";data[3660]="";data[3661]="";data[3662]="";data[3663]="SupportAccessLinkedMode";
data[3664]="";data[3665]="";data[3666]="";data[3667]="SupportEnhancedSQL";
data[3668]="Support Enhanced SQL";data[3669]="bool";data[3670]="true";data[3671]="";data[3672]="";
data[3673]="false";data[3674]="";data[3675]="false";data[3676]="";data[3677]="";
data[3678]="99";data[3679]="";data[3680]="";data[3681]="";data[3682]="SupportEnhancedSQL";
data[3683]="";data[3684]="";data[3685]="";data[3686]="SupportNativeDataType";
data[3687]="Support Native Data Type";data[3688]="bool";data[3689]="False";data[3690]="";data[3691]="";
data[3692]="false";data[3693]="";data[3694]="false";data[3695]="";data[3696]="";
data[3697]="";data[3698]="";data[3699]="";data[3700]="";data[3701]="SupportNativeDataType";
data[3702]="";data[3703]="";data[3704]="";data[3705]="SupportsBinds";
data[3706]="Supports Binds";data[3707]="bool";data[3708]="true";data[3709]="";data[3710]="";
data[3711]="false";data[3712]="";data[3713]="false";data[3714]="";data[3715]="";
data[3716]="99";data[3717]="";data[3718]="";data[3719]="";data[3720]="SupportsBinds";
data[3721]="";data[3722]="";data[3723]="";data[3724]="SupportsCatalogsInTableDefinitions";
data[3725]="Supports Catalogs In Table Definitions";data[3726]="bool";data[3727]="False";data[3728]="";data[3729]="";
data[3730]="false";data[3731]="";data[3732]="false";data[3733]="";data[3734]="";
data[3735]="";data[3736]="";data[3737]="";data[3738]="";data[3739]="SupportsCatalogsInTableDefinitions";
data[3740]="";data[3741]="";data[3742]="";data[3743]="SupportsExpand";
data[3744]="Supports Expand";data[3745]="bool";data[3746]="true";data[3747]="";data[3748]="";
data[3749]="false";data[3750]="";data[3751]="false";data[3752]="";data[3753]="";
data[3754]="99";data[3755]="";data[3756]="";data[3757]="";data[3758]="SupportsExpand";
data[3759]="";data[3760]="";data[3761]="";data[3762]="SupportsSchemasInTableDefinitions";
data[3763]="Supports Schemas In Table Definitions";data[3764]="bool";data[3765]="False";data[3766]="";data[3767]="";
data[3768]="false";data[3769]="";data[3770]="false";data[3771]="";data[3772]="";
data[3773]="";data[3774]="";data[3775]="";data[3776]="";data[3777]="SupportsSchemasInTableDefinitions";
data[3778]="";data[3779]="";data[3780]="";data[3781]="TestPooledConnection";
data[3782]="Test Pooled Connection";data[3783]="bool";data[3784]="false";data[3785]="";data[3786]="";
data[3787]="false";data[3788]="";data[3789]="false";data[3790]="";data[3791]="";
data[3792]="99";data[3793]="";data[3794]="";data[3795]="";data[3796]="TestPooledConnection";
data[3797]="";data[3798]="";data[3799]="";data[3800]="ThrowsKeyNotFound";
data[3801]="Throws Key Not Found";data[3802]="bool";data[3803]="";data[3804]="";data[3805]="";
data[3806]="false";data[3807]="";data[3808]="false";data[3809]="";data[3810]="";
data[3811]="";data[3812]="";data[3813]="";data[3814]="";data[3815]="ThrowsKeyNotFound";
data[3816]="";data[3817]="";data[3818]="";data[3819]="TimeStringFormat";
data[3820]="Time String Format";data[3821]="string";data[3822]="";data[3823]="";data[3824]="";
data[3825]="false";data[3826]="";data[3827]="false";data[3828]="";data[3829]="";
data[3830]="";data[3831]="";data[3832]="";data[3833]="";data[3834]="TimeStringFormat";
data[3835]="";data[3836]="";data[3837]="";data[3838]="TransactionAsBatch";
data[3839]="Transaction As Batch";data[3840]="bool";data[3841]="false";data[3842]="";data[3843]="";
data[3844]="false";data[3845]="";data[3846]="false";data[3847]="";data[3848]="";
data[3849]="";data[3850]="";data[3851]="";data[3852]="";data[3853]="TransactionAsBatch";
// Record 203, UID, starts at 3857 = 19 * 203. Its name and display text are both "UID". Record
// 211, Username, at 4009 also has matching slots 0 and 1, since neither name contains inner
// capitals to split.
data[3854]="";data[3855]="";data[3856]="";data[3857]="UID";data[3858]="UID";
data[3859]="string";data[3860]="";data[3861]="";data[3862]="";data[3863]="false";
data[3864]="";data[3865]="false";data[3866]="";data[3867]="";data[3868]="";
data[3869]="";data[3870]="";data[3871]="";data[3872]="UID";data[3873]="";
data[3874]="";data[3875]="";data[3876]="UseCacheInAccessLinkedMode";
data[3877]="Use Cache In Access Linked Mode";data[3878]="string";data[3879]="";data[3880]="";data[3881]="";
data[3882]="false";data[3883]="";data[3884]="false";data[3885]="";data[3886]="";
data[3887]="";data[3888]="";data[3889]="";data[3890]="";data[3891]="UseCacheInAccessLinkedMode";
data[3892]="";data[3893]="";data[3894]="";data[3895]="UseColumnLabelAsColumnName";
data[3896]="Use Column Label As Column Name";data[3897]="bool";data[3898]="false";data[3899]="";data[3900]="";
data[3901]="false";data[3902]="";data[3903]="false";data[3904]="";data[3905]="";
data[3906]="";data[3907]="";data[3908]="";data[3909]="";data[3910]="UseColumnLabelAsColumnName";
data[3911]="";data[3912]="";data[3913]="";data[3914]="UseEtags";data[3915]="Use Etags";
data[3916]="bool";data[3917]="true";data[3918]="";data[3919]="";data[3920]="false";
data[3921]="";data[3922]="false";data[3923]="";data[3924]="";data[3925]="99";
data[3926]="";data[3927]="";data[3928]="";data[3929]="UseEtags";data[3930]="";
data[3931]="";data[3932]="";data[3933]="UseIdURL";data[3934]="Use Id URL";
data[3935]="bool";data[3936]="false";data[3937]="";data[3938]="";data[3939]="false";
data[3940]="";data[3941]="false";data[3942]="";data[3943]="";data[3944]="99";
data[3945]="";data[3946]="";data[3947]="";data[3948]="UseIdURL";data[3949]="";
data[3950]="";data[3951]="";data[3952]="UseInternalSecurityAPI";
data[3953]="Use Internal Security API";data[3954]="bool";data[3955]="";data[3956]="";data[3957]="";
data[3958]="false";data[3959]="";data[3960]="false";data[3961]="";data[3962]="";
data[3963]="";data[3964]="";data[3965]="";data[3966]="";data[3967]="UseInternalSecurityAPI";
data[3968]="";data[3969]="";data[3970]="";data[3971]="UsePlatformSSLValidator";
data[3972]="Use Platform SSL Validator";data[3973]="bool";data[3974]="";data[3975]="";data[3976]="";
data[3977]="false";data[3978]="";data[3979]="false";data[3980]="";data[3981]="";
data[3982]="";data[3983]="";data[3984]="";data[3985]="";data[3986]="UsePlatformSSLValidator";
data[3987]="";data[3988]="";data[3989]="";data[3990]="UserAgent";data[3991]="User Agent";
data[3992]="string";data[3993]="";data[3994]="";data[3995]="";data[3996]="false";
data[3997]="";data[3998]="false";data[3999]="";data[4000]="";data[4001]="";
data[4002]="";data[4003]="";data[4004]="";data[4005]="UserAgent";data[4006]="";
data[4007]="";data[4008]="";data[4009]="Username";data[4010]="Username";
data[4011]="string";data[4012]="";data[4013]="";data[4014]="";data[4015]="false";
data[4016]="";data[4017]="false";data[4018]="";data[4019]="";data[4020]="";
data[4021]="";data[4022]="";data[4023]="";data[4024]="Username";data[4025]="";
data[4026]="";data[4027]="";data[4028]="UserViewsSchemaName";
data[4029]="User Views Schema Name";data[4030]="string";data[4031]="";data[4032]="";data[4033]="";
data[4034]="false";data[4035]="";data[4036]="false";data[4037]="";data[4038]="";
data[4039]="";data[4040]="";data[4041]="";data[4042]="";data[4043]="UserViewsSchemaName";
data[4044]="";data[4045]="";data[4046]="";data[4047]="ValidateStoredProcedureParameters";
data[4048]="Validate Stored Procedure Parameters";data[4049]="bool";data[4050]="False";data[4051]="";data[4052]="";
data[4053]="false";data[4054]="";data[4055]="false";data[4056]="";data[4057]="";
data[4058]="";data[4059]="";data[4060]="";data[4061]="";data[4062]="ValidateStoredProcedureParameters";
data[4063]="";data[4064]="";data[4065]="";data[4066]="WebServerTimeout";
// Record 214, WebServerTimeout, starts at 4066 = 19 * 214, the last record. It has type "int" and
// default "120", its category is OAuth, and its slots 10 and 11 at 4076 and 4077 are both empty.
data[4067]="Web Server Timeout";data[4068]="int";data[4069]="120";data[4070]="";data[4071]="";
data[4072]="false";data[4073]="OAuth";data[4074]="false";data[4075]="";data[4076]="";
data[4077]="";data[4078]="";data[4079]="";data[4080]="";data[4081]="WebServerTimeout";
// The final write fills index 4084, the last slot of a 4085-slot array. The field is set only
// after every write has run. If a write threw partway through, the field would stay null and the
// next call would start the build again.
data[4082]="";data[4083]="";data[4084]="";catalog.propertyEntries=data;}
// Reads the field rather than the local array, so the first-call path and the cached path leave
// through the same return.
result=propertyEntries;
return result;}
    /// <summary>
    /// Does no work, so creating an instance is cheap and the table is built only on the first
    /// GetPropertyEntries call. Each separate instance builds its own 4085-slot array. The slots
    /// refer to interned C# string literals, so what each instance adds is the array itself.
    /// </summary>
    public ConnectionPropertyCatalog(){}
    /// <summary>
    /// Created when the type is initialized, giving code in this assembly one shared instance and
    /// so one shared cache. It is a plain static field, not readonly, so it can be reassigned.
    /// Readers then get whichever instance is stored at the moment they read it.
    /// </summary>
    public static ConnectionPropertyCatalog Default=new ConnectionPropertyCatalog();
  }
}

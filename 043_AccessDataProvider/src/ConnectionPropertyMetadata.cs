/*
 * Builds a fixed table that describes 137 connection properties and returns it as one flat string
 * array. Each property takes nineteen consecutive slots, so property k occupies indexes 19k
 * through 19k + 18, and the length 2603 is exactly 137 × 19. Inside a record the slots always come
 * in the same order. That order is a name, a spaced display name, a type keyword, a default, a
 * description, several flag, group and numeric slots, an editor keyword, the name again and a few
 * closing slots. The class keeps no state and the method takes no input, so every call yields the
 * same content. The only contract is this positional layout: a slot's meaning comes from its index
 * modulo 19 and nothing else.
 */
namespace AccessDataProvider {

    /// <summary>
    /// Adds one member, GetPropertyTable, to DriverPropertyProvider and declares no fields, so all
    /// instances produce identical tables. Being sealed and internal, it cannot be subclassed and
    /// is not visible outside its assembly.
    /// </summary>
    internal sealed class ConnectionPropertyMetadata : DriverPropertyProvider {

        /// <summary>
        /// Allocates a new array on every call and fills it with references to string literals,
        /// which the language interns. Only the array itself is new each time. A caller may sort,
        /// trim or overwrite its copy without changing what the next call returns.
        /// </summary>
        public string[] GetPropertyTable() {
            // Receives the filled array just before the return; no other assignment touches it.
            string[] result;



            // The length must equal nineteen times the record count: 137 × 19 = 2603. Adding one
            // record means raising it to 2622 and writing indexes 2603 through 2621. Writing past
            // the end throws IndexOutOfRangeException at run time. Any slot never written stays
            // null rather than empty, which differs from the empty strings used elsewhere.
            string[] table = new string[2603];

            // Record 0 fills slots 0 to 18. Offset 0 holds the lookup name, and offset 15 repeats
            // it in each record here. Renaming a property therefore means editing both slots.
            // Every name occurs once in the table, so a lookup by name finds a single record.
            table[0] = "BrowsableSchemas";

            // Offset 1 holds the display form of the name, written by hand rather than derived.
            // Most entries split the name before each capital, as MaxLogFileCount becomes Max Log
            // File Count. Runs of capitals stay together in some entries, though, as SQLDBMSName
            // becomes SQLDBMS Name, so no single splitting rule reproduces every entry.
            table[1] = "Browsable Schemas";

            // Offset 2 is a type keyword, and only string, bool and int occur in this table. The
            // keyword decides how the default at offset 3 is to be read. A default can look like a
            // number or a boolean and still be declared string, as CacheCommandTimeout and
            // ExcludeEmbeddedSchemas are.
            table[2] = "string";

            // Offset 3 holds the default as text. It is empty here, as it is for most string
            // records.
            table[3] = "";

            // Offset 4 is empty in this record and in each other record of the table.
            table[4] = "";

            // Offset 5 holds the description. The text is split over two literals only for line
            // width. Adjacent constant strings joined with + form one constant, so no joining
            // happens at run time.
            table[5] = "This property restricts the schemas reported to a subset of the available schemas. For example, " +
                "BrowsableSchemas=SchemaA,SchemaB,SchemaC.";

            // Offset 6 is false here. DataSource, record 1, is the only record in which it reads
            // true.
            table[6] = "false";

            // Offset 7 names a group. Schema, Database, Logging, Caching, OAuth, Authentication
            // and one further label occur, and many records leave the slot empty. Records in one
            // group are not adjacent: LogPrefix and Offline sit far from the rest of their groups
            // because of alphabetical order.
            table[7] = "Schema";

            // Offset 8 is a true/false flag. It is true in this record and the next thirteen,
            // false in Verbosity, record 14, and false in the records that follow from
            // AllowLoadLocalInfile on.
            table[8] = "true";

            // Offset 9 is empty except in six records. PASSWORD marks OdaPassword, Password and
            // PWD, and SENSITIVE marks OAuthEncryptKey, OEMKey and PLI.
            table[9] = "";

            // Offsets 10 and 11 hold numbers stored as text. Offset 11 is shared by a whole group:
            // 35 for each Schema record, 30 for Logging, 40 for Caching and 6 for Database. Offset
            // 10 differs inside a group; here it is 2, against 1, 3 and 4 for the other Schema
            // records.
            table[10] = "2";

            table[11] = "35";

            // Offsets 12 and 13 are empty in this record and in the others as well.
            table[12] = "";

            table[13] = "";

            // Offset 14 carries an editor keyword in six records: FILESELECTOR, FOLDERSELECTOR,
            // DEFAULT FOLDERSELECTOR or MULTILINE. It is empty here.
            table[14] = "";

            // Offset 15 duplicates offset 0. A reader keyed on either slot reaches the same record
            // only while the two stay equal.
            table[15] = "BrowsableSchemas";

            // Offsets 16 and 17 are filled only in DataSource. Here they are empty, as is offset
            // 18.
            table[16] = "";

            table[17] = "";

            // Index 18 is the last slot of record 0, so record 1 begins at 1 × 19 = 19.
            table[18] = "";

            // Record 1 starts at 19, and its type keyword sits at 19 + 2 = 21. This record is the
            // only one with offset 6 true and the only one with offsets 16 and 17 filled, which
            // sets it apart from all 136 others.
            table[19] = "DataSource";

            table[20] = "Data Source";

            table[21] = "string";

            // The default stays empty; a sample path is kept separately at offset 17 rather than
            // as the default.
            table[22] = "";

            table[23] = "";

            table[24] = "The full path and name of the MS Access database file.";

            // Index 25 = 19 + 6 is the single true value at offset 6 anywhere in the table.
            table[25] = "true";

            // The Database group holds just this record, so its offset 11 value of 6 appears
            // nowhere else.
            table[26] = "Database";

            table[27] = "true";

            table[28] = "";

            // Offset 10 is 1 and offset 11 is 6; as the only member of its group, this record has
            // no sibling to share either value.
            table[29] = "1";

            table[30] = "6";

            table[31] = "";

            table[32] = "";

            // FILESELECTOR at offset 14 here is the same keyword that Logfile, record 4, and
            // PreloadDataLocation, record 99, use.
            table[33] = "FILESELECTOR";

            table[34] = "DataSource";

            // RequiredBasic at offset 16 (index 35) appears in no other record.
            table[35] = "RequiredBasic";

            // Offset 17 holds a sample path. The backslashes are doubled because this is a
            // regular, not verbatim, string literal, so the stored text contains single
            // backslashes.
            table[36] = "C:\\data\\Northwind.mdb";

            table[37] = "";

            // Record 2 starts at 38. It is a bool with default false in lower case and an empty
            // group. Offset 10 holds 99 with offset 11 empty. The same pairing occurs in MaxRows,
            // Other, Readonly, RTK, EnabledScriptTypes, HideProperties, SupportEnhancedSQL and
            // TestPooledConnection.
            table[38] = "IncludeMSysTables";

            table[39] = "Include MSys Tables";

            table[40] = "bool";

            table[41] = "false";

            table[42] = "";

            table[43] = "Set this property to the true value to allow querying from the system tables.";

            table[44] = "false";

            table[45] = "";

            table[46] = "true";

            table[47] = "";

            table[48] = "";

            table[49] = "99";

            table[50] = "";

            table[51] = "";

            table[52] = "";

            table[53] = "IncludeMSysTables";

            table[54] = "";

            table[55] = "";

            table[56] = "";

            // Record 3 starts at 57. Its default keeps the %APPDATA% token unexpanded. It becomes
            // a real folder only after expansion, for example through
            // Environment.ExpandEnvironmentVariables. Without that, the token would be taken as a
            // literal directory name.
            table[57] = "Location";

            table[58] = "Location";

            table[59] = "string";

            table[60] = "%APPDATA%\\EvdeFen\\Access Data Provider\\Schema";

            table[61] = "";

            table[62] = "A path to the directory that contains the schema files defining tables, views, and " +
                "stored procedures.";

            table[63] = "false";

            table[64] = "Schema";

            table[65] = "true";

            table[66] = "";

            table[67] = "1";

            table[68] = "35";

            table[69] = "";

            table[70] = "";

            // DEFAULT FOLDERSELECTOR appears only here, while CacheLocation, record 27, uses plain
            // FOLDERSELECTOR. A whole-string comparison treats these as two different keywords.
            table[71] = "DEFAULT FOLDERSELECTOR";

            table[72] = "Location";

            table[73] = "";

            table[74] = "";

            table[75] = "";

            // Record 4 starts at 76 and is the first of six Logging records. Across that group
            // offset 11 is always 30. Offset 10 is 1 for Logfile, 6 for LogModules, 11 for
            // MaxLogFileCount, 10 for MaxLogFileSize, 5 for Verbosity and 20 for LogPrefix, and no
            // value repeats.
            table[76] = "Logfile";

            table[77] = "Logfile";

            table[78] = "string";

            table[79] = "";

            table[80] = "";

            table[81] = "A filepath which designates the name and location of the log file.";

            table[82] = "false";

            table[83] = "Logging";

            table[84] = "true";

            table[85] = "";

            table[86] = "1";

            table[87] = "30";

            table[88] = "";

            table[89] = "";

            table[90] = "FILESELECTOR";

            table[91] = "Logfile";

            table[92] = "";

            table[93] = "";

            table[94] = "";

            // Record 5 starts at 95 and uses slots 95 to 113. Its string type and empty default
            // follow the most common pattern in the table.
            table[95] = "LogModules";

            table[96] = "Log Modules";

            table[97] = "string";

            table[98] = "";

            table[99] = "";

            table[100] = "Core modules to be included in the log file.";

            table[101] = "false";

            table[102] = "Logging";

            table[103] = "true";

            table[104] = "";

            table[105] = "6";

            table[106] = "30";

            table[107] = "";

            table[108] = "";

            table[109] = "";

            table[110] = "LogModules";

            table[111] = "";

            table[112] = "";

            table[113] = "";

            // Record 6 starts at 114. It is typed int with default -1 stored as text. int.Parse
            // with its default number style accepts a leading minus, so the text converts to -1
            // without special handling.
            table[114] = "MaxLogFileCount";

            table[115] = "Max Log File Count";

            table[116] = "int";

            table[117] = "-1";

            table[118] = "";

            table[119] = "A string specifying the maximum file count of log files.";

            table[120] = "false";

            table[121] = "Logging";

            table[122] = "true";

            table[123] = "";

            table[124] = "11";

            table[125] = "30";

            table[126] = "";

            table[127] = "";

            table[128] = "";

            table[129] = "MaxLogFileCount";

            table[130] = "";

            table[131] = "";

            table[132] = "";

            // Record 7 starts at 133. It is declared string with default 100MB, whose unit suffix
            // would not parse as an int. The description's example writes 10 MB with a space,
            // whereas the default has none.
            table[133] = "MaxLogFileSize";

            table[134] = "Max Log File Size";

            table[135] = "string";

            table[136] = "100MB";

            table[137] = "";

            table[138] = "A string specifying the maximum size in bytes for a log file (for example, 10 MB).";

            table[139] = "false";

            table[140] = "Logging";

            table[141] = "true";

            table[142] = "";

            table[143] = "10";

            table[144] = "30";

            table[145] = "";

            table[146] = "";

            table[147] = "";

            table[148] = "MaxLogFileSize";

            table[149] = "";

            table[150] = "";

            table[151] = "";

            // Record 8 starts at 152. It is an int with default -1, an empty group and offset 10
            // of 99. Its description is two literals joined into one constant.
            table[152] = "MaxRows";

            table[153] = "Max Rows";

            table[154] = "int";

            table[155] = "-1";

            table[156] = "";

            table[157] = "Limits the number of rows returned rows when no aggregation or group by is used in the " +
                "query. This helps avoid performance issues at design time.";

            table[158] = "false";

            table[159] = "";

            table[160] = "true";

            table[161] = "";

            table[162] = "";

            table[163] = "99";

            table[164] = "";

            table[165] = "";

            table[166] = "";

            table[167] = "MaxRows";

            table[168] = "";

            table[169] = "";

            table[170] = "";

            // Record 9 starts at 171. Name and display name are both Other, since a one-word name
            // has nothing to split.
            table[171] = "Other";

            table[172] = "Other";

            table[173] = "string";

            table[174] = "";

            table[175] = "";

            table[176] = "These hidden properties are used only in specific use cases.";

            table[177] = "false";

            table[178] = "";

            table[179] = "true";

            table[180] = "";

            table[181] = "";

            table[182] = "99";

            table[183] = "";

            table[184] = "";

            table[185] = "";

            table[186] = "Other";

            table[187] = "";

            table[188] = "";

            table[189] = "";

            // Record 10 starts at 190. It is a bool with default false, an empty group and offset
            // 10 of 99.
            table[190] = "Readonly";

            table[191] = "Readonly";

            table[192] = "bool";

            table[193] = "false";

            table[194] = "";

            table[195] = "You can use this property to enforce read-only access to Microsoft Access from the " +
                "provider.";

            table[196] = "false";

            table[197] = "";

            table[198] = "true";

            table[199] = "";

            table[200] = "";

            table[201] = "99";

            table[202] = "";

            table[203] = "";

            table[204] = "";

            table[205] = "Readonly";

            table[206] = "";

            table[207] = "";

            table[208] = "";

            // Record 11 starts at 209. Its three-letter name is stored unchanged at offsets 0, 1
            // and 15.
            table[209] = "RTK";

            table[210] = "RTK";

            table[211] = "string";

            table[212] = "";

            table[213] = "";

            table[214] = "The runtime key used for licensing.";

            table[215] = "false";

            table[216] = "";

            table[217] = "true";

            table[218] = "";

            table[219] = "";

            table[220] = "99";

            table[221] = "";

            table[222] = "";

            table[223] = "";

            table[224] = "RTK";

            table[225] = "";

            table[226] = "";

            table[227] = "";

            // Record 12 starts at 228, in the Schema group with offset 10 of 3. Its description
            // uses the comma-separated form Tables=TableA,TableB,TableC, the same shape as
            // BrowsableSchemas and Views.
            table[228] = "Tables";

            table[229] = "Tables";

            table[230] = "string";

            table[231] = "";

            table[232] = "";

            table[233] = "This property restricts the tables reported to a subset of the available tables. For " +
                "example, Tables=TableA,TableB,TableC.";

            table[234] = "false";

            table[235] = "Schema";

            table[236] = "true";

            table[237] = "";

            table[238] = "3";

            table[239] = "35";

            table[240] = "";

            table[241] = "";

            table[242] = "";

            table[243] = "Tables";

            table[244] = "";

            table[245] = "";

            table[246] = "";

            // Record 13 starts at 247, in the Schema group with offset 10 of 4. With Location at
            // 1, BrowsableSchemas at 2 and Tables at 3, the four Schema records take offset 10
            // values 1 through 4 and share offset 11 of 35.
            table[247] = "Views";

            table[248] = "Views";

            table[249] = "string";

            table[250] = "";

            table[251] = "";

            table[252] = "Restricts the views reported to a subset of the available tables. For example, " +
                "Views=ViewA,ViewB,ViewC.";

            table[253] = "false";

            table[254] = "Schema";

            table[255] = "true";

            table[256] = "";

            table[257] = "4";

            table[258] = "35";

            table[259] = "";

            table[260] = "";

            table[261] = "";

            table[262] = "Views";

            table[263] = "";

            table[264] = "";

            table[265] = "";

            // Record 14 starts at 266 and ends the first block. It is typed string with default 1
            // and has an empty description. It is also the one record among the first fifteen
            // whose offset 8 is false.
            table[266] = "Verbosity";

            table[267] = "Verbosity";

            table[268] = "string";

            table[269] = "1";

            table[270] = "";

            table[271] = "";

            table[272] = "false";

            table[273] = "Logging";

            table[274] = "false";

            table[275] = "";

            table[276] = "5";

            table[277] = "30";

            table[278] = "";

            table[279] = "";

            table[280] = "";

            table[281] = "Verbosity";

            table[282] = "";

            table[283] = "";

            table[284] = "";

            // Record 15 starts at 285. From here to the end, names run in case-insensitive
            // alphabetical order. Each assignment names its index literally, so inserting a record
            // at its sorted place means renumbering every later index by hand. For example, one
            // record inserted before Charset shifts indexes 684 through 2602 up by 19.
            table[285] = "AllowLoadLocalInfile";

            table[286] = "Allow Load Local Infile";

            table[287] = "string";

            table[288] = "";

            // The description is empty here, as in most records of this run, so an empty string is
            // a normal value for offset 5.
            table[289] = "";

            table[290] = "";

            table[291] = "false";

            table[292] = "";

            table[293] = "false";

            table[294] = "";

            table[295] = "";

            table[296] = "";

            table[297] = "";

            table[298] = "";

            table[299] = "";

            table[300] = "AllowLoadLocalInfile";

            table[301] = "";

            table[302] = "";

            table[303] = "";

            // Record 16 starts at 304. It has the same string type, empty default, flags and empty
            // group as record 15, differing only in its names.
            table[304] = "AllowLocalInfile";

            table[305] = "Allow Local Infile";

            table[306] = "string";

            table[307] = "";

            table[308] = "";

            table[309] = "";

            table[310] = "false";

            table[311] = "";

            table[312] = "false";

            table[313] = "";

            table[314] = "";

            table[315] = "";

            table[316] = "";

            table[317] = "";

            table[318] = "";

            table[319] = "AllowLocalInfile";

            table[320] = "";

            table[321] = "";

            table[322] = "";

            // Record 17 starts at 323. It is a bool with default false in lower case and no group
            // or numeric slots.
            table[323] = "AllowNormalizeBitAsBool";

            table[324] = "Allow Normalize Bit As Bool";

            table[325] = "bool";

            table[326] = "false";

            table[327] = "";

            table[328] = "";

            table[329] = "false";

            table[330] = "";

            table[331] = "false";

            table[332] = "";

            table[333] = "";

            table[334] = "";

            table[335] = "";

            table[336] = "";

            table[337] = "";

            table[338] = "AllowNormalizeBitAsBool";

            table[339] = "";

            table[340] = "";

            table[341] = "";

            // Record 18 starts at 342. It has the same shape as record 17: a bool with default
            // false and no group.
            table[342] = "AllowReadOnlyColumnsInUpdate";

            table[343] = "Allow Read Only Columns In Update";

            table[344] = "bool";

            table[345] = "false";

            table[346] = "";

            table[347] = "";

            table[348] = "false";

            table[349] = "";

            table[350] = "false";

            table[351] = "";

            table[352] = "";

            table[353] = "";

            table[354] = "";

            table[355] = "";

            table[356] = "";

            table[357] = "AllowReadOnlyColumnsInUpdate";

            table[358] = "";

            table[359] = "";

            table[360] = "";

            // Record 19 starts at 361. Its bool default is written True with a capital, while most
            // bool defaults here are lower case. bool.Parse and bool.TryParse ignore case, so both
            // forms convert. An ordinal string comparison with "true" would not match this one.
            table[361] = "AppendZeroSuffixToDecimal";

            table[362] = "Append Zero Suffix To Decimal";

            table[363] = "bool";

            table[364] = "True";

            table[365] = "";

            table[366] = "";

            table[367] = "false";

            table[368] = "";

            table[369] = "false";

            table[370] = "";

            table[371] = "";

            table[372] = "";

            table[373] = "";

            table[374] = "";

            table[375] = "";

            table[376] = "AppendZeroSuffixToDecimal";

            table[377] = "";

            table[378] = "";

            table[379] = "";

            // Record 20 starts at 380 and is the first Caching record. Caching records share
            // offset 11 of 40 and have distinct offset 10 values: 1 here, 2 for CacheProvider, 3
            // for CacheDriver, 5 for CacheConnection, and higher values up to 60 further on.
            table[380] = "AutoCache";

            table[381] = "Auto Cache";

            table[382] = "bool";

            table[383] = "false";

            table[384] = "";

            table[385] = "";

            table[386] = "false";

            table[387] = "Caching";

            table[388] = "false";

            table[389] = "";

            table[390] = "1";

            table[391] = "40";

            table[392] = "";

            table[393] = "";

            table[394] = "";

            table[395] = "AutoCache";

            table[396] = "";

            table[397] = "";

            table[398] = "";

            // Record 21 starts at 399. It is another bool whose default is capitalised True, like
            // record 19.
            table[399] = "BooleanAsBit";

            table[400] = "Boolean As Bit";

            table[401] = "bool";

            table[402] = "True";

            table[403] = "";

            table[404] = "";

            table[405] = "false";

            table[406] = "";

            table[407] = "false";

            table[408] = "";

            table[409] = "";

            table[410] = "";

            table[411] = "";

            table[412] = "";

            table[413] = "";

            table[414] = "BooleanAsBit";

            table[415] = "";

            table[416] = "";

            table[417] = "";

            // Record 22 starts at 418. Although the name mentions a size, the type is string and
            // the default is empty, so the table supplies no number for it.
            table[418] = "BooleanColumnSize";

            table[419] = "Boolean Column Size";

            table[420] = "string";

            table[421] = "";

            table[422] = "";

            table[423] = "";

            table[424] = "false";

            table[425] = "";

            table[426] = "false";

            table[427] = "";

            table[428] = "";

            table[429] = "";

            table[430] = "";

            table[431] = "";

            table[432] = "";

            table[433] = "BooleanColumnSize";

            table[434] = "";

            table[435] = "";

            table[436] = "";

            // Record 23 starts at 437. Its default of 300 is held as text under type string, so it
            // needs an explicit conversion before use as a number. It is in the Caching group with
            // offset 10 of 50.
            table[437] = "CacheCommandTimeout";

            table[438] = "Cache Command Timeout";

            table[439] = "string";

            table[440] = "300";

            table[441] = "";

            table[442] = "";

            table[443] = "false";

            table[444] = "Caching";

            table[445] = "false";

            table[446] = "";

            table[447] = "50";

            table[448] = "40";

            table[449] = "";

            table[450] = "";

            table[451] = "";

            table[452] = "CacheCommandTimeout";

            table[453] = "";

            table[454] = "";

            table[455] = "";

            // Record 24 starts at 456, in the Caching group with offset 10 of 5.
            table[456] = "CacheConnection";

            table[457] = "Cache Connection";

            table[458] = "string";

            table[459] = "";

            table[460] = "";

            table[461] = "";

            table[462] = "false";

            table[463] = "Caching";

            table[464] = "false";

            table[465] = "";

            table[466] = "5";

            table[467] = "40";

            table[468] = "";

            table[469] = "";

            table[470] = "";

            table[471] = "CacheConnection";

            table[472] = "";

            table[473] = "";

            table[474] = "";

            // Record 25 starts at 475. Despite the Cache prefix, its group slot and offsets 10 and
            // 11 are empty. Grouping by name prefix and grouping by offset 7 therefore give
            // different results.
            table[475] = "CacheDbHasPoolingEnabled";

            table[476] = "Cache Db Has Pooling Enabled";

            table[477] = "bool";

            table[478] = "false";

            table[479] = "";

            table[480] = "";

            table[481] = "false";

            table[482] = "";

            table[483] = "false";

            table[484] = "";

            table[485] = "";

            table[486] = "";

            table[487] = "";

            table[488] = "";

            table[489] = "";

            table[490] = "CacheDbHasPoolingEnabled";

            table[491] = "";

            table[492] = "";

            table[493] = "";

            // Record 26 starts at 494, in the Caching group with offset 10 of 3.
            table[494] = "CacheDriver";

            table[495] = "Cache Driver";

            table[496] = "string";

            table[497] = "";

            table[498] = "";

            table[499] = "";

            table[500] = "false";

            table[501] = "Caching";

            table[502] = "false";

            table[503] = "";

            table[504] = "3";

            table[505] = "40";

            table[506] = "";

            table[507] = "";

            table[508] = "";

            table[509] = "CacheDriver";

            table[510] = "";

            table[511] = "";

            table[512] = "";

            // Record 27 starts at 513. Its default holds an unexpanded %APPDATA% path, which is
            // the parent of the Location default in record 3; that one adds a Schema folder.
            // Offset 14 is FOLDERSELECTOR at index 527.
            table[513] = "CacheLocation";

            table[514] = "Cache Location";

            table[515] = "string";

            table[516] = "%APPDATA%\\EvdeFen\\Access Data Provider";

            table[517] = "";

            table[518] = "";

            table[519] = "false";

            table[520] = "Caching";

            table[521] = "false";

            table[522] = "";

            table[523] = "10";

            table[524] = "40";

            table[525] = "";

            table[526] = "";

            table[527] = "FOLDERSELECTOR";

            table[528] = "CacheLocation";

            table[529] = "";

            table[530] = "";

            table[531] = "";

            // Record 28 starts at 532. It is a bool with default false in the Caching group, with
            // offset 10 of 20.
            table[532] = "CacheMetadata";

            table[533] = "Cache Metadata";

            table[534] = "bool";

            table[535] = "false";

            table[536] = "";

            table[537] = "";

            table[538] = "false";

            table[539] = "Caching";

            table[540] = "false";

            table[541] = "";

            table[542] = "20";

            table[543] = "40";

            table[544] = "";

            table[545] = "";

            table[546] = "";

            table[547] = "CacheMetadata";

            table[548] = "";

            table[549] = "";

            table[550] = "";

            // Record 29 starts at 551, in the Caching group with offset 10 of 53.
            table[551] = "CacheOptions";

            table[552] = "Cache Options";

            table[553] = "string";

            table[554] = "";

            table[555] = "";

            table[556] = "";

            table[557] = "false";

            table[558] = "Caching";

            table[559] = "false";

            table[560] = "";

            table[561] = "53";

            table[562] = "40";

            table[563] = "";

            table[564] = "";

            table[565] = "";

            table[566] = "CacheOptions";

            table[567] = "";

            table[568] = "";

            table[569] = "";

            // Record 30 starts at 570, in the Caching group with offset 10 of 2.
            table[570] = "CacheProvider";

            table[571] = "Cache Provider";

            table[572] = "string";

            table[573] = "";

            table[574] = "";

            table[575] = "";

            table[576] = "false";

            table[577] = "Caching";

            table[578] = "false";

            table[579] = "";

            table[580] = "2";

            table[581] = "40";

            table[582] = "";

            table[583] = "";

            table[584] = "";

            table[585] = "CacheProvider";

            table[586] = "";

            table[587] = "";

            table[588] = "";

            // Record 31 starts at 589, in the Caching group with offset 10 of 25.
            table[589] = "CacheSchema";

            table[590] = "Cache Schema";

            table[591] = "string";

            table[592] = "";

            table[593] = "";

            table[594] = "";

            table[595] = "false";

            table[596] = "Caching";

            table[597] = "false";

            table[598] = "";

            table[599] = "25";

            table[600] = "40";

            table[601] = "";

            table[602] = "";

            table[603] = "";

            table[604] = "CacheSchema";

            table[605] = "";

            table[606] = "";

            table[607] = "";

            // Record 32 starts at 608, in the Caching group with offset 10 of 54.
            // CacheStatusProvider follows with 55.
            table[608] = "CacheStatusConnection";

            table[609] = "Cache Status Connection";

            table[610] = "string";

            table[611] = "";

            table[612] = "";

            table[613] = "";

            table[614] = "false";

            table[615] = "Caching";

            table[616] = "false";

            table[617] = "";

            table[618] = "54";

            table[619] = "40";

            table[620] = "";

            table[621] = "";

            table[622] = "";

            table[623] = "CacheStatusConnection";

            table[624] = "";

            table[625] = "";

            table[626] = "";

            table[627] = "CacheStatusProvider";

            table[628] = "Cache Status Provider";

            table[629] = "string";

            table[630] = "";

            table[631] = "";

            table[632] = "";

            table[633] = "false";

            table[634] = "Caching";

            table[635] = "false";

            table[636] = "";

            table[637] = "55";

            table[638] = "40";

            table[639] = "";

            table[640] = "";

            table[641] = "";

            table[642] = "CacheStatusProvider";

            table[643] = "";

            table[644] = "";

            table[645] = "";

            // Record 34 starts at 646. It is an int with default 600, in the Caching group with
            // offset 10 of 15. int.Parse("600") yields 600, and the table states no unit for it.
            table[646] = "CacheTolerance";

            table[647] = "Cache Tolerance";

            table[648] = "int";

            table[649] = "600";

            table[650] = "";

            table[651] = "";

            table[652] = "false";

            table[653] = "Caching";

            table[654] = "false";

            table[655] = "";

            table[656] = "15";

            table[657] = "40";

            table[658] = "";

            table[659] = "";

            table[660] = "";

            table[661] = "CacheTolerance";

            table[662] = "";

            table[663] = "";

            table[664] = "";

            // Record 35 starts at 665, in the Caching group with offset 10 of 56. It is the last
            // of the contiguous Cache-prefixed block.
            table[665] = "CacheTransactionSize";

            table[666] = "Cache Transaction Size";

            table[667] = "string";

            table[668] = "";

            table[669] = "";

            table[670] = "";

            table[671] = "false";

            table[672] = "Caching";

            table[673] = "false";

            table[674] = "";

            table[675] = "56";

            table[676] = "40";

            table[677] = "";

            table[678] = "";

            table[679] = "";

            table[680] = "CacheTransactionSize";

            table[681] = "";

            table[682] = "";

            table[683] = "";

            // Record 36 starts at 684. Group, description and offsets 10 and 11 are all empty,
            // which is the most frequent shape from here on.
            table[684] = "Charset";

            table[685] = "Charset";

            table[686] = "string";

            table[687] = "";

            table[688] = "";

            table[689] = "";

            table[690] = "false";

            table[691] = "";

            table[692] = "false";

            table[693] = "";

            table[694] = "";

            table[695] = "";

            table[696] = "";

            table[697] = "";

            table[698] = "";

            table[699] = "Charset";

            table[700] = "";

            table[701] = "";

            table[702] = "";

            // Record 37 starts at 703. It is a bool with capitalised default True.
            table[703] = "CheckPromptMode";

            table[704] = "Check Prompt Mode";

            table[705] = "bool";

            table[706] = "True";

            table[707] = "";

            table[708] = "";

            table[709] = "false";

            table[710] = "";

            table[711] = "false";

            table[712] = "";

            table[713] = "";

            table[714] = "";

            table[715] = "";

            table[716] = "";

            table[717] = "";

            table[718] = "CheckPromptMode";

            table[719] = "";

            table[720] = "";

            table[721] = "";

            // Record 38 starts at 722. It is typed string with an empty default, description and
            // group.
            table[722] = "Class";

            table[723] = "Class";

            table[724] = "string";

            table[725] = "";

            table[726] = "";

            table[727] = "";

            table[728] = "false";

            table[729] = "";

            table[730] = "false";

            table[731] = "";

            table[732] = "";

            table[733] = "";

            table[734] = "";

            table[735] = "";

            table[736] = "";

            table[737] = "Class";

            table[738] = "";

            table[739] = "";

            table[740] = "";

            table[741] = "ClientCulture";

            table[742] = "Client Culture";

            table[743] = "string";

            table[744] = "";

            table[745] = "";

            table[746] = "";

            table[747] = "false";

            table[748] = "";

            table[749] = "false";

            table[750] = "";

            table[751] = "";

            table[752] = "";

            table[753] = "";

            table[754] = "";

            table[755] = "";

            table[756] = "ClientCulture";

            table[757] = "";

            table[758] = "";

            table[759] = "";

            table[760] = "ConnectTimeout";

            table[761] = "Connect Timeout";

            table[762] = "string";

            table[763] = "";

            table[764] = "";

            table[765] = "";

            table[766] = "false";

            table[767] = "";

            table[768] = "false";

            table[769] = "";

            table[770] = "";

            table[771] = "";

            table[772] = "";

            table[773] = "";

            table[774] = "";

            table[775] = "ConnectTimeout";

            table[776] = "";

            table[777] = "";

            table[778] = "";

            table[779] = "ContentBidiFormatStr";

            table[780] = "Content Bidi Format Str";

            table[781] = "string";

            table[782] = "";

            table[783] = "";

            table[784] = "";

            table[785] = "false";

            table[786] = "";

            table[787] = "false";

            table[788] = "";

            table[789] = "";

            table[790] = "";

            table[791] = "";

            table[792] = "";

            table[793] = "";

            table[794] = "ContentBidiFormatStr";

            table[795] = "";

            table[796] = "";

            table[797] = "";

            // Record 42 starts at 798. It is a bool with an empty default. bool.Parse("") throws
            // FormatException and bool.TryParse returns false, so the default slot cannot be
            // converted directly; ReturnCatalog, ReturnSchema and several others share this shape.
            table[798] = "ConvertDatetimeToGMT";

            table[799] = "Convert Datetime To GMT";

            table[800] = "bool";

            table[801] = "";

            table[802] = "";

            table[803] = "";

            table[804] = "false";

            table[805] = "";

            table[806] = "false";

            table[807] = "";

            table[808] = "";

            table[809] = "";

            table[810] = "";

            table[811] = "";

            table[812] = "";

            table[813] = "ConvertDatetimeToGMT";

            table[814] = "";

            table[815] = "";

            table[816] = "";

            table[817] = "Culture";

            table[818] = "Culture";

            table[819] = "string";

            table[820] = "";

            table[821] = "";

            table[822] = "";

            table[823] = "false";

            table[824] = "";

            table[825] = "false";

            table[826] = "";

            table[827] = "";

            table[828] = "";

            table[829] = "";

            table[830] = "";

            table[831] = "";

            table[832] = "Culture";

            table[833] = "";

            table[834] = "";

            table[835] = "";

            table[836] = "CustomizedDefaultSchemaName";

            table[837] = "Customized Default Schema Name";

            table[838] = "string";

            table[839] = "";

            table[840] = "";

            table[841] = "";

            table[842] = "false";

            table[843] = "";

            table[844] = "false";

            table[845] = "";

            table[846] = "";

            table[847] = "";

            table[848] = "";

            table[849] = "";

            table[850] = "";

            table[851] = "CustomizedDefaultSchemaName";

            table[852] = "";

            table[853] = "";

            table[854] = "";

            table[855] = "CustomizedLog";

            table[856] = "Customized Log";

            table[857] = "string";

            table[858] = "";

            table[859] = "";

            table[860] = "";

            table[861] = "false";

            table[862] = "";

            table[863] = "false";

            table[864] = "";

            table[865] = "";

            table[866] = "";

            table[867] = "";

            table[868] = "";

            table[869] = "";

            table[870] = "CustomizedLog";

            table[871] = "";

            table[872] = "";

            table[873] = "";

            // Record 46 starts at 874. Its name matches the group label at offset 7 of DataSource,
            // but the two are unrelated slots, and this record's own group is empty.
            table[874] = "Database";

            table[875] = "Database";

            table[876] = "string";

            table[877] = "";

            table[878] = "";

            table[879] = "";

            table[880] = "false";

            table[881] = "";

            table[882] = "false";

            table[883] = "";

            table[884] = "";

            table[885] = "";

            table[886] = "";

            table[887] = "";

            table[888] = "";

            table[889] = "Database";

            table[890] = "";

            table[891] = "";

            table[892] = "";

            table[893] = "DateStringFormat";

            table[894] = "Date String Format";

            table[895] = "string";

            table[896] = "";

            table[897] = "";

            table[898] = "";

            table[899] = "false";

            table[900] = "";

            table[901] = "false";

            table[902] = "";

            table[903] = "";

            table[904] = "";

            table[905] = "";

            table[906] = "";

            table[907] = "";

            table[908] = "DateStringFormat";

            table[909] = "";

            table[910] = "";

            table[911] = "";

            table[912] = "DateTimeStringFormat";

            table[913] = "Date Time String Format";

            table[914] = "string";

            table[915] = "";

            table[916] = "";

            table[917] = "";

            table[918] = "false";

            table[919] = "";

            table[920] = "false";

            table[921] = "";

            table[922] = "";

            table[923] = "";

            table[924] = "";

            table[925] = "";

            table[926] = "";

            table[927] = "DateTimeStringFormat";

            table[928] = "";

            table[929] = "";

            table[930] = "";

            // Record 49 starts at 931. It shares a group label with Query, record 103, and
            // FetchSize, record 69. That group has offset 11 of 51 and offset 10 values 1, 2 and
            // 3.
            table[931] = "DbTable";

            table[932] = "Db Table";

            table[933] = "string";

            table[934] = "";

            table[935] = "";

            table[936] = "";

            table[937] = "false";

            table[938] = "Spark";

            table[939] = "false";

            table[940] = "";

            table[941] = "1";

            table[942] = "51";

            table[943] = "";

            table[944] = "";

            table[945] = "";

            table[946] = "DbTable";

            table[947] = "";

            table[948] = "";

            table[949] = "";

            table[950] = "DefaultColumnSize";

            table[951] = "Default Column Size";

            table[952] = "string";

            table[953] = "";

            table[954] = "";

            table[955] = "";

            table[956] = "false";

            table[957] = "";

            table[958] = "false";

            table[959] = "";

            table[960] = "";

            table[961] = "";

            table[962] = "";

            table[963] = "";

            table[964] = "";

            table[965] = "DefaultColumnSize";

            table[966] = "";

            table[967] = "";

            table[968] = "";

            table[969] = "DefaultDecimalPrecision";

            table[970] = "Default Decimal Precision";

            table[971] = "string";

            table[972] = "";

            table[973] = "";

            table[974] = "";

            table[975] = "false";

            table[976] = "";

            table[977] = "false";

            table[978] = "";

            table[979] = "";

            table[980] = "";

            table[981] = "";

            table[982] = "";

            table[983] = "";

            table[984] = "DefaultDecimalPrecision";

            table[985] = "";

            table[986] = "";

            table[987] = "";

            table[988] = "DefaultDecimalScale";

            table[989] = "Default Decimal Scale";

            table[990] = "string";

            table[991] = "";

            table[992] = "";

            table[993] = "";

            table[994] = "false";

            table[995] = "";

            table[996] = "false";

            table[997] = "";

            table[998] = "";

            table[999] = "";

            table[1000] = "";

            table[1001] = "";

            table[1002] = "";

            table[1003] = "DefaultDecimalScale";

            table[1004] = "";

            table[1005] = "";

            table[1006] = "";

            table[1007] = "DefaultLongVarcharColumnSize";

            table[1008] = "Default Long Varchar Column Size";

            table[1009] = "string";

            table[1010] = "";

            table[1011] = "";

            table[1012] = "";

            table[1013] = "false";

            table[1014] = "";

            table[1015] = "false";

            table[1016] = "";

            table[1017] = "";

            table[1018] = "";

            table[1019] = "";

            table[1020] = "";

            table[1021] = "";

            table[1022] = "DefaultLongVarcharColumnSize";

            table[1023] = "";

            table[1024] = "";

            table[1025] = "";

            table[1026] = "DefaultTimestampScale";

            table[1027] = "Default Timestamp Scale";

            table[1028] = "string";

            table[1029] = "";

            table[1030] = "";

            table[1031] = "";

            table[1032] = "false";

            table[1033] = "";

            table[1034] = "false";

            table[1035] = "";

            table[1036] = "";

            table[1037] = "";

            table[1038] = "";

            table[1039] = "";

            table[1040] = "";

            table[1041] = "DefaultTimestampScale";

            table[1042] = "";

            table[1043] = "";

            table[1044] = "";

            table[1045] = "DisableTelemetry";

            table[1046] = "Disable Telemetry";

            table[1047] = "string";

            table[1048] = "";

            table[1049] = "";

            table[1050] = "";

            table[1051] = "false";

            table[1052] = "";

            table[1053] = "false";

            table[1054] = "";

            table[1055] = "";

            table[1056] = "";

            table[1057] = "";

            table[1058] = "";

            table[1059] = "";

            table[1060] = "DisableTelemetry";

            table[1061] = "";

            table[1062] = "";

            table[1063] = "";

            table[1064] = "Driver";

            table[1065] = "Driver";

            table[1066] = "string";

            table[1067] = "";

            table[1068] = "";

            table[1069] = "";

            table[1070] = "false";

            table[1071] = "";

            table[1072] = "false";

            table[1073] = "";

            table[1074] = "";

            table[1075] = "";

            table[1076] = "";

            table[1077] = "";

            table[1078] = "";

            table[1079] = "Driver";

            table[1080] = "";

            table[1081] = "";

            table[1082] = "";

            table[1083] = "DriverConfigOnly";

            table[1084] = "Driver Config Only";

            table[1085] = "string";

            table[1086] = "";

            table[1087] = "";

            table[1088] = "";

            table[1089] = "false";

            table[1090] = "";

            table[1091] = "false";

            table[1092] = "";

            table[1093] = "";

            table[1094] = "";

            table[1095] = "";

            table[1096] = "";

            table[1097] = "";

            table[1098] = "DriverConfigOnly";

            table[1099] = "";

            table[1100] = "";

            table[1101] = "";

            table[1102] = "EmptyDateValue";

            table[1103] = "Empty Date Value";

            table[1104] = "string";

            table[1105] = "";

            table[1106] = "";

            table[1107] = "";

            table[1108] = "false";

            table[1109] = "";

            table[1110] = "false";

            table[1111] = "";

            table[1112] = "";

            table[1113] = "";

            table[1114] = "";

            table[1115] = "";

            table[1116] = "";

            table[1117] = "EmptyDateValue";

            table[1118] = "";

            table[1119] = "";

            table[1120] = "";

            // Record 59 starts at 1121, with offset 10 of 99 and an empty group. It precedes
            // EnableLooseCriteriaEvaluation because ordering ignores case: d sorts before l. An
            // ordinal sort would put the capital L first.
            table[1121] = "EnabledScriptTypes";

            table[1122] = "Enabled Script Types";

            table[1123] = "string";

            table[1124] = "";

            table[1125] = "";

            table[1126] = "";

            table[1127] = "false";

            table[1128] = "";

            table[1129] = "false";

            table[1130] = "";

            table[1131] = "";

            table[1132] = "99";

            table[1133] = "";

            table[1134] = "";

            table[1135] = "";

            table[1136] = "EnabledScriptTypes";

            table[1137] = "";

            table[1138] = "";

            table[1139] = "";

            table[1140] = "EnableLooseCriteriaEvaluation";

            table[1141] = "Enable Loose Criteria Evaluation";

            table[1142] = "bool";

            table[1143] = "false";

            table[1144] = "";

            table[1145] = "";

            table[1146] = "false";

            table[1147] = "";

            table[1148] = "false";

            table[1149] = "";

            table[1150] = "";

            table[1151] = "";

            table[1152] = "";

            table[1153] = "";

            table[1154] = "";

            table[1155] = "EnableLooseCriteriaEvaluation";

            table[1156] = "";

            table[1157] = "";

            table[1158] = "";

            // Record 61 starts at 1159. It is a bool with default false. Lookups must use exactly
            // the spelling stored at offsets 0 and 15.
            table[1159] = "EnableMultipeSyncs";

            table[1160] = "Enable Multipe Syncs";

            table[1161] = "bool";

            table[1162] = "false";

            table[1163] = "";

            table[1164] = "";

            table[1165] = "false";

            table[1166] = "";

            table[1167] = "false";

            table[1168] = "";

            table[1169] = "";

            table[1170] = "";

            table[1171] = "";

            table[1172] = "";

            table[1173] = "";

            table[1174] = "EnableMultipeSyncs";

            table[1175] = "";

            table[1176] = "";

            table[1177] = "";

            table[1178] = "EnablePowerBICriteriaModifier";

            table[1179] = "Enable Power BI Criteria Modifier";

            table[1180] = "bool";

            table[1181] = "false";

            table[1182] = "";

            table[1183] = "";

            table[1184] = "false";

            table[1185] = "";

            table[1186] = "false";

            table[1187] = "";

            table[1188] = "";

            table[1189] = "";

            table[1190] = "";

            table[1191] = "";

            table[1192] = "";

            table[1193] = "EnablePowerBICriteriaModifier";

            table[1194] = "";

            table[1195] = "";

            table[1196] = "";

            // Records 63 to 66 (indexes 1197 to 1254) are four Enc-prefixed string entries. They
            // have empty defaults, no group and no offset 9 marker.
            table[1197] = "EncAlgo";

            table[1198] = "Enc Algo";

            table[1199] = "string";

            table[1200] = "";

            table[1201] = "";

            table[1202] = "";

            table[1203] = "false";

            table[1204] = "";

            table[1205] = "false";

            table[1206] = "";

            table[1207] = "";

            table[1208] = "";

            table[1209] = "";

            table[1210] = "";

            table[1211] = "";

            table[1212] = "EncAlgo";

            table[1213] = "";

            table[1214] = "";

            table[1215] = "";

            table[1216] = "EncIV";

            table[1217] = "Enc IV";

            table[1218] = "string";

            table[1219] = "";

            table[1220] = "";

            table[1221] = "";

            table[1222] = "false";

            table[1223] = "";

            table[1224] = "false";

            table[1225] = "";

            table[1226] = "";

            table[1227] = "";

            table[1228] = "";

            table[1229] = "";

            table[1230] = "";

            table[1231] = "EncIV";

            table[1232] = "";

            table[1233] = "";

            table[1234] = "";

            table[1235] = "EncKey";

            table[1236] = "Enc Key";

            table[1237] = "string";

            table[1238] = "";

            table[1239] = "";

            table[1240] = "";

            table[1241] = "false";

            table[1242] = "";

            table[1243] = "false";

            table[1244] = "";

            table[1245] = "";

            table[1246] = "";

            table[1247] = "";

            table[1248] = "";

            table[1249] = "";

            table[1250] = "EncKey";

            table[1251] = "";

            table[1252] = "";

            table[1253] = "";

            table[1254] = "EncKeyLen";

            table[1255] = "Enc Key Len";

            table[1256] = "string";

            table[1257] = "";

            table[1258] = "";

            table[1259] = "";

            table[1260] = "false";

            table[1261] = "";

            table[1262] = "false";

            table[1263] = "";

            table[1264] = "";

            table[1265] = "";

            table[1266] = "";

            table[1267] = "";

            table[1268] = "";

            table[1269] = "EncKeyLen";

            table[1270] = "";

            table[1271] = "";

            table[1272] = "";

            // Record 67 starts at 1273. It is declared string with default False, so the default
            // stays text even though it reads as a boolean. ExecuteStoredProcForSchema and
            // ValidateStoredProcedureParameters have the same pattern.
            table[1273] = "ExcludeEmbeddedSchemas";

            table[1274] = "Exclude Embedded Schemas";

            table[1275] = "string";

            table[1276] = "False";

            table[1277] = "";

            table[1278] = "";

            table[1279] = "false";

            table[1280] = "";

            table[1281] = "false";

            table[1282] = "";

            table[1283] = "";

            table[1284] = "";

            table[1285] = "";

            table[1286] = "";

            table[1287] = "";

            table[1288] = "ExcludeEmbeddedSchemas";

            table[1289] = "";

            table[1290] = "";

            table[1291] = "";

            table[1292] = "ExecuteStoredProcForSchema";

            table[1293] = "Execute Stored Proc For Schema";

            table[1294] = "string";

            table[1295] = "True";

            table[1296] = "";

            table[1297] = "";

            table[1298] = "false";

            table[1299] = "";

            table[1300] = "false";

            table[1301] = "";

            table[1302] = "";

            table[1303] = "";

            table[1304] = "";

            table[1305] = "";

            table[1306] = "";

            table[1307] = "ExecuteStoredProcForSchema";

            table[1308] = "";

            table[1309] = "";

            table[1310] = "";

            // Record 69 starts at 1311. It is typed int with an empty default, which int.Parse
            // rejects with FormatException. It is the third member of the group at offset 11 = 51,
            // with offset 10 of 3.
            table[1311] = "FetchSize";

            table[1312] = "Fetch Size";

            table[1313] = "int";

            table[1314] = "";

            table[1315] = "";

            table[1316] = "";

            table[1317] = "false";

            table[1318] = "Spark";

            table[1319] = "false";

            table[1320] = "";

            table[1321] = "3";

            table[1322] = "51";

            table[1323] = "";

            table[1324] = "";

            table[1325] = "";

            table[1326] = "FetchSize";

            table[1327] = "";

            table[1328] = "";

            table[1329] = "";

            table[1330] = "HideConnectionStringInLog";

            table[1331] = "Hide Connection String In Log";

            table[1332] = "bool";

            table[1333] = "false";

            table[1334] = "";

            table[1335] = "";

            table[1336] = "false";

            table[1337] = "";

            table[1338] = "false";

            table[1339] = "";

            table[1340] = "";

            table[1341] = "";

            table[1342] = "";

            table[1343] = "";

            table[1344] = "";

            table[1345] = "HideConnectionStringInLog";

            table[1346] = "";

            table[1347] = "";

            table[1348] = "";

            table[1349] = "HideCustomerDataInExceptions";

            table[1350] = "Hide Customer Data In Exceptions";

            table[1351] = "bool";

            table[1352] = "false";

            table[1353] = "";

            table[1354] = "";

            table[1355] = "false";

            table[1356] = "";

            table[1357] = "false";

            table[1358] = "";

            table[1359] = "";

            table[1360] = "";

            table[1361] = "";

            table[1362] = "";

            table[1363] = "";

            table[1364] = "HideCustomerDataInExceptions";

            table[1365] = "";

            table[1366] = "";

            table[1367] = "";

            // Record 72 starts at 1368, with offset 10 of 99 and an empty group, like
            // IncludeMSysTables.
            table[1368] = "HideProperties";

            table[1369] = "Hide Properties";

            table[1370] = "string";

            table[1371] = "";

            table[1372] = "";

            table[1373] = "";

            table[1374] = "false";

            table[1375] = "";

            table[1376] = "false";

            table[1377] = "";

            table[1378] = "";

            table[1379] = "99";

            table[1380] = "";

            table[1381] = "";

            table[1382] = "";

            table[1383] = "HideProperties";

            table[1384] = "";

            table[1385] = "";

            table[1386] = "";

            table[1387] = "IdentifierQuoteString";

            table[1388] = "Identifier Quote String";

            table[1389] = "string";

            table[1390] = "";

            table[1391] = "";

            table[1392] = "";

            table[1393] = "false";

            table[1394] = "";

            table[1395] = "false";

            table[1396] = "";

            table[1397] = "";

            table[1398] = "";

            table[1399] = "";

            table[1400] = "";

            table[1401] = "";

            table[1402] = "IdentifierQuoteString";

            table[1403] = "";

            table[1404] = "";

            table[1405] = "";

            table[1406] = "IgnoreTypeErrors";

            table[1407] = "Ignore Type Errors";

            table[1408] = "string";

            table[1409] = "";

            table[1410] = "";

            table[1411] = "";

            table[1412] = "false";

            table[1413] = "";

            table[1414] = "false";

            table[1415] = "";

            table[1416] = "";

            table[1417] = "";

            table[1418] = "";

            table[1419] = "";

            table[1420] = "";

            table[1421] = "IgnoreTypeErrors";

            table[1422] = "";

            table[1423] = "";

            table[1424] = "";

            table[1425] = "IgnoreTypes";

            table[1426] = "Ignore Types";

            table[1427] = "string";

            table[1428] = "";

            table[1429] = "";

            table[1430] = "";

            table[1431] = "false";

            table[1432] = "";

            table[1433] = "false";

            table[1434] = "";

            table[1435] = "";

            table[1436] = "";

            table[1437] = "";

            table[1438] = "";

            table[1439] = "";

            table[1440] = "IgnoreTypes";

            table[1441] = "";

            table[1442] = "";

            table[1443] = "";

            table[1444] = "IncludeSynonyms";

            table[1445] = "Include Synonyms";

            table[1446] = "string";

            table[1447] = "";

            table[1448] = "";

            table[1449] = "";

            table[1450] = "false";

            table[1451] = "";

            table[1452] = "false";

            table[1453] = "";

            table[1454] = "";

            table[1455] = "";

            table[1456] = "";

            table[1457] = "";

            table[1458] = "";

            table[1459] = "IncludeSynonyms";

            table[1460] = "";

            table[1461] = "";

            table[1462] = "";

            // Record 77 starts at 1463. It is a bool with capitalised default False.
            table[1463] = "InvariantDecimalString";

            table[1464] = "Invariant Decimal String";

            table[1465] = "bool";

            table[1466] = "False";

            table[1467] = "";

            table[1468] = "";

            table[1469] = "false";

            table[1470] = "";

            table[1471] = "false";

            table[1472] = "";

            table[1473] = "";

            table[1474] = "";

            table[1475] = "";

            table[1476] = "";

            table[1477] = "";

            table[1478] = "InvariantDecimalString";

            table[1479] = "";

            table[1480] = "";

            table[1481] = "";

            table[1482] = "Jar";

            table[1483] = "Jar";

            table[1484] = "string";

            table[1485] = "";

            table[1486] = "";

            table[1487] = "";

            table[1488] = "false";

            table[1489] = "";

            table[1490] = "false";

            table[1491] = "";

            table[1492] = "";

            table[1493] = "";

            table[1494] = "";

            table[1495] = "";

            table[1496] = "";

            table[1497] = "Jar";

            table[1498] = "";

            table[1499] = "";

            table[1500] = "";

            table[1501] = "JdbcDriverClassName";

            table[1502] = "Jdbc Driver Class Name";

            table[1503] = "string";

            table[1504] = "";

            table[1505] = "";

            table[1506] = "";

            table[1507] = "false";

            table[1508] = "";

            table[1509] = "false";

            table[1510] = "";

            table[1511] = "";

            table[1512] = "";

            table[1513] = "";

            table[1514] = "";

            table[1515] = "";

            table[1516] = "JdbcDriverClassName";

            table[1517] = "";

            table[1518] = "";

            table[1519] = "";

            table[1520] = "JdbcURL";

            table[1521] = "Jdbc URL";

            table[1522] = "string";

            table[1523] = "";

            table[1524] = "";

            table[1525] = "";

            table[1526] = "false";

            table[1527] = "";

            table[1528] = "false";

            table[1529] = "";

            table[1530] = "";

            table[1531] = "";

            table[1532] = "";

            table[1533] = "";

            table[1534] = "";

            table[1535] = "JdbcURL";

            table[1536] = "";

            table[1537] = "";

            table[1538] = "";

            // Record 81 starts at 1539. It is in the Logging group with offset 10 of 20, far from
            // the other Logging records. Group membership comes from offset 7, not from position
            // in the array.
            table[1539] = "LogPrefix";

            table[1540] = "Log Prefix";

            table[1541] = "string";

            table[1542] = "";

            table[1543] = "";

            table[1544] = "";

            table[1545] = "false";

            table[1546] = "Logging";

            table[1547] = "false";

            table[1548] = "";

            table[1549] = "20";

            table[1550] = "30";

            table[1551] = "";

            table[1552] = "";

            table[1553] = "";

            table[1554] = "LogPrefix";

            table[1555] = "";

            table[1556] = "";

            table[1557] = "";

            table[1558] = "MaxKeyColumnSize";

            table[1559] = "Max Key Column Size";

            table[1560] = "string";

            table[1561] = "";

            table[1562] = "";

            table[1563] = "";

            table[1564] = "false";

            table[1565] = "";

            table[1566] = "false";

            table[1567] = "";

            table[1568] = "";

            table[1569] = "";

            table[1570] = "";

            table[1571] = "";

            table[1572] = "";

            table[1573] = "MaxKeyColumnSize";

            table[1574] = "";

            table[1575] = "";

            table[1576] = "";

            table[1577] = "MaxPrecision";

            table[1578] = "Max Precision";

            table[1579] = "string";

            table[1580] = "";

            table[1581] = "";

            table[1582] = "";

            table[1583] = "false";

            table[1584] = "";

            table[1585] = "false";

            table[1586] = "";

            table[1587] = "";

            table[1588] = "";

            table[1589] = "";

            table[1590] = "";

            table[1591] = "";

            table[1592] = "MaxPrecision";

            table[1593] = "";

            table[1594] = "";

            table[1595] = "";

            // Record 84 starts at 1596. It is typed string with default 5 held as text.
            table[1596] = "MaxThreads";

            table[1597] = "Max Threads";

            table[1598] = "string";

            table[1599] = "5";

            table[1600] = "";

            table[1601] = "";

            table[1602] = "false";

            table[1603] = "";

            table[1604] = "false";

            table[1605] = "";

            table[1606] = "";

            table[1607] = "";

            table[1608] = "";

            table[1609] = "";

            table[1610] = "";

            table[1611] = "MaxThreads";

            table[1612] = "";

            table[1613] = "";

            table[1614] = "";

            table[1615] = "MetadataBidiFormatStr";

            table[1616] = "Metadata Bidi Format Str";

            table[1617] = "string";

            table[1618] = "";

            table[1619] = "";

            table[1620] = "";

            table[1621] = "false";

            table[1622] = "";

            table[1623] = "false";

            table[1624] = "";

            table[1625] = "";

            table[1626] = "";

            table[1627] = "";

            table[1628] = "";

            table[1629] = "";

            table[1630] = "MetadataBidiFormatStr";

            table[1631] = "";

            table[1632] = "";

            table[1633] = "";

            table[1634] = "MinimumDateTime";

            table[1635] = "Minimum Date Time";

            table[1636] = "bool";

            table[1637] = "";

            table[1638] = "";

            table[1639] = "";

            table[1640] = "false";

            table[1641] = "";

            table[1642] = "false";

            table[1643] = "";

            table[1644] = "";

            table[1645] = "";

            table[1646] = "";

            table[1647] = "";

            table[1648] = "";

            table[1649] = "MinimumDateTime";

            table[1650] = "";

            table[1651] = "";

            table[1652] = "";

            // Record 87 starts at 1653 and is the only OAuth record. Offset 9 is SENSITIVE, offset
            // 10 is 60 and offset 11 is 10.
            table[1653] = "OAuthEncryptKey";

            table[1654] = "OAuth Encrypt Key";

            table[1655] = "string";

            table[1656] = "";

            table[1657] = "";

            table[1658] = "";

            table[1659] = "false";

            table[1660] = "OAuth";

            table[1661] = "false";

            table[1662] = "SENSITIVE";

            table[1663] = "60";

            table[1664] = "10";

            table[1665] = "";

            table[1666] = "";

            table[1667] = "";

            table[1668] = "OAuthEncryptKey";

            table[1669] = "";

            table[1670] = "";

            table[1671] = "";

            table[1672] = "OdaDriverClass";

            table[1673] = "Oda Driver Class";

            table[1674] = "string";

            table[1675] = "";

            table[1676] = "";

            table[1677] = "";

            table[1678] = "false";

            table[1679] = "";

            table[1680] = "false";

            table[1681] = "";

            table[1682] = "";

            table[1683] = "";

            table[1684] = "";

            table[1685] = "";

            table[1686] = "";

            table[1687] = "OdaDriverClass";

            table[1688] = "";

            table[1689] = "";

            table[1690] = "";

            table[1691] = "OdaJndiName";

            table[1692] = "Oda Jndi Name";

            table[1693] = "string";

            table[1694] = "";

            table[1695] = "";

            table[1696] = "";

            table[1697] = "false";

            table[1698] = "";

            table[1699] = "false";

            table[1700] = "";

            table[1701] = "";

            table[1702] = "";

            table[1703] = "";

            table[1704] = "";

            table[1705] = "";

            table[1706] = "OdaJndiName";

            table[1707] = "";

            table[1708] = "";

            table[1709] = "";

            // Record 90 starts at 1710. Offset 9 is PASSWORD at index 1719.
            table[1710] = "OdaPassword";

            table[1711] = "Oda Password";

            table[1712] = "string";

            table[1713] = "";

            table[1714] = "";

            table[1715] = "";

            table[1716] = "false";

            table[1717] = "";

            table[1718] = "false";

            table[1719] = "PASSWORD";

            table[1720] = "";

            table[1721] = "";

            table[1722] = "";

            table[1723] = "";

            table[1724] = "";

            table[1725] = "OdaPassword";

            table[1726] = "";

            table[1727] = "";

            table[1728] = "";

            table[1729] = "OdaPropertyConfigId";

            table[1730] = "Oda Property Config Id";

            table[1731] = "string";

            table[1732] = "";

            table[1733] = "";

            table[1734] = "";

            table[1735] = "false";

            table[1736] = "";

            table[1737] = "false";

            table[1738] = "";

            table[1739] = "";

            table[1740] = "";

            table[1741] = "";

            table[1742] = "";

            table[1743] = "";

            table[1744] = "OdaPropertyConfigId";

            table[1745] = "";

            table[1746] = "";

            table[1747] = "";

            table[1748] = "OdaURL";

            table[1749] = "Oda URL";

            table[1750] = "string";

            table[1751] = "";

            table[1752] = "";

            table[1753] = "";

            table[1754] = "false";

            table[1755] = "";

            table[1756] = "false";

            table[1757] = "";

            table[1758] = "";

            table[1759] = "";

            table[1760] = "";

            table[1761] = "";

            table[1762] = "";

            table[1763] = "OdaURL";

            table[1764] = "";

            table[1765] = "";

            table[1766] = "";

            table[1767] = "OdaUser";

            table[1768] = "Oda User";

            table[1769] = "string";

            table[1770] = "";

            table[1771] = "";

            table[1772] = "";

            table[1773] = "false";

            table[1774] = "";

            table[1775] = "false";

            table[1776] = "";

            table[1777] = "";

            table[1778] = "";

            table[1779] = "";

            table[1780] = "";

            table[1781] = "";

            table[1782] = "OdaUser";

            table[1783] = "";

            table[1784] = "";

            table[1785] = "";

            // Record 94 starts at 1786. Offset 9 is SENSITIVE at index 1795. It sorts after
            // OdaUser because, ignoring case, d comes before e.
            table[1786] = "OEMKey";

            table[1787] = "OEM Key";

            table[1788] = "string";

            table[1789] = "";

            table[1790] = "";

            table[1791] = "";

            table[1792] = "false";

            table[1793] = "";

            table[1794] = "false";

            table[1795] = "SENSITIVE";

            table[1796] = "";

            table[1797] = "";

            table[1798] = "";

            table[1799] = "";

            table[1800] = "";

            table[1801] = "OEMKey";

            table[1802] = "";

            table[1803] = "";

            table[1804] = "";

            // Record 95 starts at 1805. It is a bool in the Caching group with offset 10 of 16,
            // separated from the Cache block by alphabetical order.
            table[1805] = "Offline";

            table[1806] = "Offline";

            table[1807] = "bool";

            table[1808] = "false";

            table[1809] = "";

            table[1810] = "";

            table[1811] = "false";

            table[1812] = "Caching";

            table[1813] = "false";

            table[1814] = "";

            table[1815] = "16";

            table[1816] = "40";

            table[1817] = "";

            table[1818] = "";

            table[1819] = "";

            table[1820] = "Offline";

            table[1821] = "";

            table[1822] = "";

            table[1823] = "";

            // Record 96 starts at 1824. Offset 9 is PASSWORD at index 1833.
            table[1824] = "Password";

            table[1825] = "Password";

            table[1826] = "string";

            table[1827] = "";

            table[1828] = "";

            table[1829] = "";

            table[1830] = "false";

            table[1831] = "";

            table[1832] = "false";

            table[1833] = "PASSWORD";

            table[1834] = "";

            table[1835] = "";

            table[1836] = "";

            table[1837] = "";

            table[1838] = "";

            table[1839] = "Password";

            table[1840] = "";

            table[1841] = "";

            table[1842] = "";

            // Record 97 starts at 1843. Offset 9 is SENSITIVE at index 1852.
            table[1843] = "PLI";

            table[1844] = "PLI";

            table[1845] = "string";

            table[1846] = "";

            table[1847] = "";

            table[1848] = "";

            table[1849] = "false";

            table[1850] = "";

            table[1851] = "false";

            table[1852] = "SENSITIVE";

            table[1853] = "";

            table[1854] = "";

            table[1855] = "";

            table[1856] = "";

            table[1857] = "";

            table[1858] = "PLI";

            table[1859] = "";

            table[1860] = "";

            table[1861] = "";

            table[1862] = "PreferredDateFormats";

            table[1863] = "Preferred Date Formats";

            table[1864] = "string";

            table[1865] = "";

            table[1866] = "";

            table[1867] = "";

            table[1868] = "false";

            table[1869] = "";

            table[1870] = "false";

            table[1871] = "";

            table[1872] = "";

            table[1873] = "";

            table[1874] = "";

            table[1875] = "";

            table[1876] = "";

            table[1877] = "PreferredDateFormats";

            table[1878] = "";

            table[1879] = "";

            table[1880] = "";

            // Record 99 starts at 1881. Offset 14 is FILESELECTOR at index 1895.
            table[1881] = "PreloadDataLocation";

            table[1882] = "Preload Data Location";

            table[1883] = "string";

            table[1884] = "";

            table[1885] = "";

            table[1886] = "";

            table[1887] = "false";

            table[1888] = "";

            table[1889] = "false";

            table[1890] = "";

            table[1891] = "";

            table[1892] = "";

            table[1893] = "";

            table[1894] = "";

            table[1895] = "FILESELECTOR";

            table[1896] = "PreloadDataLocation";

            table[1897] = "";

            table[1898] = "";

            table[1899] = "";

            table[1900] = "Prompt";

            table[1901] = "Prompt";

            table[1902] = "string";

            table[1903] = "";

            table[1904] = "";

            table[1905] = "";

            table[1906] = "false";

            table[1907] = "";

            table[1908] = "false";

            table[1909] = "";

            table[1910] = "";

            table[1911] = "";

            table[1912] = "";

            table[1913] = "";

            table[1914] = "";

            table[1915] = "Prompt";

            table[1916] = "";

            table[1917] = "";

            table[1918] = "";

            // Record 101 starts at 1919. It is typed string with default All, one of the few
            // non-empty string defaults in this run.
            table[1919] = "ProviderPermissions";

            table[1920] = "Provider Permissions";

            table[1921] = "string";

            table[1922] = "All";

            table[1923] = "";

            table[1924] = "";

            table[1925] = "false";

            table[1926] = "";

            table[1927] = "false";

            table[1928] = "";

            table[1929] = "";

            table[1930] = "";

            table[1931] = "";

            table[1932] = "";

            table[1933] = "";

            table[1934] = "ProviderPermissions";

            table[1935] = "";

            table[1936] = "";

            table[1937] = "";

            // Record 102 starts at 1938 and has PASSWORD at index 1947. With OdaPassword and
            // Password, it is one of three records carrying that marker.
            table[1938] = "PWD";

            table[1939] = "PWD";

            table[1940] = "string";

            table[1941] = "";

            table[1942] = "";

            table[1943] = "";

            table[1944] = "false";

            table[1945] = "";

            table[1946] = "false";

            table[1947] = "PASSWORD";

            table[1948] = "";

            table[1949] = "";

            table[1950] = "";

            table[1951] = "";

            table[1952] = "";

            table[1953] = "PWD";

            table[1954] = "";

            table[1955] = "";

            table[1956] = "";

            // Record 103 starts at 1957. It is in the same group as DbTable and FetchSize, with
            // offset 10 of 2 and offset 11 of 51.
            table[1957] = "Query";

            table[1958] = "Query";

            table[1959] = "string";

            table[1960] = "";

            table[1961] = "";

            table[1962] = "";

            table[1963] = "false";

            table[1964] = "Spark";

            table[1965] = "false";

            table[1966] = "";

            table[1967] = "2";

            table[1968] = "51";

            table[1969] = "";

            table[1970] = "";

            table[1971] = "";

            table[1972] = "Query";

            table[1973] = "";

            table[1974] = "";

            table[1975] = "";

            // Record 104 starts at 1976, in the Caching group with offset 10 of 57.
            table[1976] = "QueryCache";

            table[1977] = "Query Cache";

            table[1978] = "string";

            table[1979] = "";

            table[1980] = "";

            table[1981] = "";

            table[1982] = "false";

            table[1983] = "Caching";

            table[1984] = "false";

            table[1985] = "";

            table[1986] = "57";

            table[1987] = "40";

            table[1988] = "";

            table[1989] = "";

            table[1990] = "";

            table[1991] = "QueryCache";

            table[1992] = "";

            table[1993] = "";

            table[1994] = "";

            table[1995] = "RemarksReporting";

            table[1996] = "Remarks Reporting";

            table[1997] = "string";

            table[1998] = "";

            table[1999] = "";

            table[2000] = "";

            table[2001] = "false";

            table[2002] = "";

            table[2003] = "false";

            table[2004] = "";

            table[2005] = "";

            table[2006] = "";

            table[2007] = "";

            table[2008] = "";

            table[2009] = "";

            table[2010] = "RemarksReporting";

            table[2011] = "";

            table[2012] = "";

            table[2013] = "";

            table[2014] = "ReplaceInvalidDatesWithNull";

            table[2015] = "Replace Invalid Dates With Null";

            table[2016] = "bool";

            table[2017] = "false";

            table[2018] = "";

            table[2019] = "";

            table[2020] = "false";

            table[2021] = "";

            table[2022] = "false";

            table[2023] = "";

            table[2024] = "";

            table[2025] = "";

            table[2026] = "";

            table[2027] = "";

            table[2028] = "";

            table[2029] = "ReplaceInvalidDatesWithNull";

            table[2030] = "";

            table[2031] = "";

            table[2032] = "";

            table[2033] = "ReplaceInvalidTypesWithNull";

            table[2034] = "Replace Invalid Types With Null";

            table[2035] = "bool";

            table[2036] = "false";

            table[2037] = "";

            table[2038] = "";

            table[2039] = "false";

            table[2040] = "";

            table[2041] = "false";

            table[2042] = "";

            table[2043] = "";

            table[2044] = "";

            table[2045] = "";

            table[2046] = "";

            table[2047] = "";

            table[2048] = "ReplaceInvalidTypesWithNull";

            table[2049] = "";

            table[2050] = "";

            table[2051] = "";

            // Record 108 starts at 2052, in the Caching group with offset 10 of 58.
            // ReplicateInterval follows with 59 and ReplicateStartDate with 60, the highest
            // Caching value.
            table[2052] = "ReplicateIgnoreDeletedErrors";

            table[2053] = "Replicate Ignore Deleted Errors";

            table[2054] = "bool";

            table[2055] = "false";

            table[2056] = "";

            table[2057] = "";

            table[2058] = "false";

            table[2059] = "Caching";

            table[2060] = "false";

            table[2061] = "";

            table[2062] = "58";

            table[2063] = "40";

            table[2064] = "";

            table[2065] = "";

            table[2066] = "";

            table[2067] = "ReplicateIgnoreDeletedErrors";

            table[2068] = "";

            table[2069] = "";

            table[2070] = "";

            table[2071] = "ReplicateInterval";

            table[2072] = "Replicate Interval";

            table[2073] = "string";

            table[2074] = "";

            table[2075] = "";

            table[2076] = "";

            table[2077] = "false";

            table[2078] = "Caching";

            table[2079] = "false";

            table[2080] = "";

            table[2081] = "59";

            table[2082] = "40";

            table[2083] = "";

            table[2084] = "";

            table[2085] = "";

            table[2086] = "ReplicateInterval";

            table[2087] = "";

            table[2088] = "";

            table[2089] = "";

            table[2090] = "ReplicateStartDate";

            table[2091] = "Replicate Start Date";

            table[2092] = "string";

            table[2093] = "";

            table[2094] = "";

            table[2095] = "";

            table[2096] = "false";

            table[2097] = "Caching";

            table[2098] = "false";

            table[2099] = "";

            table[2100] = "60";

            table[2101] = "40";

            table[2102] = "";

            table[2103] = "";

            table[2104] = "";

            table[2105] = "ReplicateStartDate";

            table[2106] = "";

            table[2107] = "";

            table[2108] = "";

            // Record 111 starts at 2109. It is a bool with capitalised default False.
            table[2109] = "ReportMetadataExceptions";

            table[2110] = "Report Metadata Exceptions";

            table[2111] = "bool";

            table[2112] = "False";

            table[2113] = "";

            table[2114] = "";

            table[2115] = "false";

            table[2116] = "";

            table[2117] = "false";

            table[2118] = "";

            table[2119] = "";

            table[2120] = "";

            table[2121] = "";

            table[2122] = "";

            table[2123] = "";

            table[2124] = "ReportMetadataExceptions";

            table[2125] = "";

            table[2126] = "";

            table[2127] = "";

            // Record 112 starts at 2128. It is a bool with an empty default, like record 42.
            table[2128] = "ReturnCatalog";

            table[2129] = "Return Catalog";

            table[2130] = "bool";

            table[2131] = "";

            table[2132] = "";

            table[2133] = "";

            table[2134] = "false";

            table[2135] = "";

            table[2136] = "false";

            table[2137] = "";

            table[2138] = "";

            table[2139] = "";

            table[2140] = "";

            table[2141] = "";

            table[2142] = "";

            table[2143] = "ReturnCatalog";

            table[2144] = "";

            table[2145] = "";

            table[2146] = "";

            table[2147] = "ReturnSchema";

            table[2148] = "Return Schema";

            table[2149] = "bool";

            table[2150] = "";

            table[2151] = "";

            table[2152] = "";

            table[2153] = "false";

            table[2154] = "";

            table[2155] = "false";

            table[2156] = "";

            table[2157] = "";

            table[2158] = "";

            table[2159] = "";

            table[2160] = "";

            table[2161] = "";

            table[2162] = "ReturnSchema";

            table[2163] = "";

            table[2164] = "";

            table[2165] = "";

            table[2166] = "ReturnViewsAsTables";

            table[2167] = "Return Views As Tables";

            table[2168] = "string";

            table[2169] = "";

            table[2170] = "";

            table[2171] = "";

            table[2172] = "false";

            table[2173] = "";

            table[2174] = "false";

            table[2175] = "";

            table[2176] = "";

            table[2177] = "";

            table[2178] = "";

            table[2179] = "";

            table[2180] = "";

            table[2181] = "ReturnViewsAsTables";

            table[2182] = "";

            table[2183] = "";

            table[2184] = "";

            // Record 115 starts at 2185. It is typed string with default 3600 held as text, and
            // its group slot is empty despite the name.
            table[2185] = "SchemaCacheDuration";

            table[2186] = "Schema Cache Duration";

            table[2187] = "string";

            table[2188] = "3600";

            table[2189] = "";

            table[2190] = "";

            table[2191] = "false";

            table[2192] = "";

            table[2193] = "false";

            table[2194] = "";

            table[2195] = "";

            table[2196] = "";

            table[2197] = "";

            table[2198] = "";

            table[2199] = "";

            table[2200] = "SchemaCacheDuration";

            table[2201] = "";

            table[2202] = "";

            table[2203] = "";

            table[2204] = "SelectMethod";

            table[2205] = "Select Method";

            table[2206] = "string";

            table[2207] = "";

            table[2208] = "";

            table[2209] = "";

            table[2210] = "false";

            table[2211] = "";

            table[2212] = "false";

            table[2213] = "";

            table[2214] = "";

            table[2215] = "";

            table[2216] = "";

            table[2217] = "";

            table[2218] = "";

            table[2219] = "SelectMethod";

            table[2220] = "";

            table[2221] = "";

            table[2222] = "";

            table[2223] = "SetBigStringTryClob";

            table[2224] = "Set Big String Try Clob";

            table[2225] = "bool";

            table[2226] = "";

            table[2227] = "";

            table[2228] = "";

            table[2229] = "false";

            table[2230] = "";

            table[2231] = "false";

            table[2232] = "";

            table[2233] = "";

            table[2234] = "";

            table[2235] = "";

            table[2236] = "";

            table[2237] = "";

            table[2238] = "SetBigStringTryClob";

            table[2239] = "";

            table[2240] = "";

            table[2241] = "";

            table[2242] = "SQLDBMSName";

            table[2243] = "SQLDBMS Name";

            table[2244] = "string";

            table[2245] = "";

            table[2246] = "";

            table[2247] = "";

            table[2248] = "false";

            table[2249] = "";

            table[2250] = "false";

            table[2251] = "";

            table[2252] = "";

            table[2253] = "";

            table[2254] = "";

            table[2255] = "";

            table[2256] = "";

            table[2257] = "SQLDBMSName";

            table[2258] = "";

            table[2259] = "";

            table[2260] = "";

            // Record 119 starts at 2261. Offset 14 is MULTILINE at index 2275, the only record
            // with that keyword.
            table[2261] = "SSLCert";

            table[2262] = "SSL Cert";

            table[2263] = "string";

            table[2264] = "";

            table[2265] = "";

            table[2266] = "";

            table[2267] = "false";

            table[2268] = "";

            table[2269] = "false";

            table[2270] = "";

            table[2271] = "";

            table[2272] = "";

            table[2273] = "";

            table[2274] = "";

            table[2275] = "MULTILINE";

            table[2276] = "SSLCert";

            table[2277] = "";

            table[2278] = "";

            table[2279] = "";

            table[2280] = "SupportAccessLinkedMode";

            table[2281] = "Support Access Linked Mode";

            table[2282] = "bool";

            table[2283] = "True";

            table[2284] = "";

            table[2285] = "";

            table[2286] = "false";

            table[2287] = "";

            table[2288] = "false";

            table[2289] = "";

            table[2290] = "";

            table[2291] = "";

            table[2292] = "";

            table[2293] = "";

            table[2294] = "";

            table[2295] = "SupportAccessLinkedMode";

            table[2296] = "";

            table[2297] = "";

            table[2298] = "";

            // Record 121 starts at 2299. Its default true is lower case, unlike
            // SupportAccessLinkedMode's True just before it. Offset 10 is 99.
            table[2299] = "SupportEnhancedSQL";

            table[2300] = "Support Enhanced SQL";

            table[2301] = "bool";

            table[2302] = "true";

            table[2303] = "";

            table[2304] = "";

            table[2305] = "false";

            table[2306] = "";

            table[2307] = "false";

            table[2308] = "";

            table[2309] = "";

            table[2310] = "99";

            table[2311] = "";

            table[2312] = "";

            table[2313] = "";

            table[2314] = "SupportEnhancedSQL";

            table[2315] = "";

            table[2316] = "";

            table[2317] = "";

            table[2318] = "SupportNativeDataType";

            table[2319] = "Support Native Data Type";

            table[2320] = "bool";

            table[2321] = "False";

            table[2322] = "";

            table[2323] = "";

            table[2324] = "false";

            table[2325] = "";

            table[2326] = "false";

            table[2327] = "";

            table[2328] = "";

            table[2329] = "";

            table[2330] = "";

            table[2331] = "";

            table[2332] = "";

            table[2333] = "SupportNativeDataType";

            table[2334] = "";

            table[2335] = "";

            table[2336] = "";

            // Records 123 and 124 start at 2337 and 2356. Both are bools with capitalised default
            // False.
            table[2337] = "SupportsCatalogsInTableDefinitions";

            table[2338] = "Supports Catalogs In Table Definitions";

            table[2339] = "bool";

            table[2340] = "False";

            table[2341] = "";

            table[2342] = "";

            table[2343] = "false";

            table[2344] = "";

            table[2345] = "false";

            table[2346] = "";

            table[2347] = "";

            table[2348] = "";

            table[2349] = "";

            table[2350] = "";

            table[2351] = "";

            table[2352] = "SupportsCatalogsInTableDefinitions";

            table[2353] = "";

            table[2354] = "";

            table[2355] = "";

            table[2356] = "SupportsSchemasInTableDefinitions";

            table[2357] = "Supports Schemas In Table Definitions";

            table[2358] = "bool";

            table[2359] = "False";

            table[2360] = "";

            table[2361] = "";

            table[2362] = "false";

            table[2363] = "";

            table[2364] = "false";

            table[2365] = "";

            table[2366] = "";

            table[2367] = "";

            table[2368] = "";

            table[2369] = "";

            table[2370] = "";

            table[2371] = "SupportsSchemasInTableDefinitions";

            table[2372] = "";

            table[2373] = "";

            table[2374] = "";

            // Record 125 starts at 2375. It is a bool with default false and offset 10 of 99.
            table[2375] = "TestPooledConnection";

            table[2376] = "Test Pooled Connection";

            table[2377] = "bool";

            table[2378] = "false";

            table[2379] = "";

            table[2380] = "";

            table[2381] = "false";

            table[2382] = "";

            table[2383] = "false";

            table[2384] = "";

            table[2385] = "";

            table[2386] = "99";

            table[2387] = "";

            table[2388] = "";

            table[2389] = "";

            table[2390] = "TestPooledConnection";

            table[2391] = "";

            table[2392] = "";

            table[2393] = "";

            table[2394] = "ThrowsKeyNotFound";

            table[2395] = "Throws Key Not Found";

            table[2396] = "bool";

            table[2397] = "";

            table[2398] = "";

            table[2399] = "";

            table[2400] = "false";

            table[2401] = "";

            table[2402] = "false";

            table[2403] = "";

            table[2404] = "";

            table[2405] = "";

            table[2406] = "";

            table[2407] = "";

            table[2408] = "";

            table[2409] = "ThrowsKeyNotFound";

            table[2410] = "";

            table[2411] = "";

            table[2412] = "";

            table[2413] = "TimeStringFormat";

            table[2414] = "Time String Format";

            table[2415] = "string";

            table[2416] = "";

            table[2417] = "";

            table[2418] = "";

            table[2419] = "false";

            table[2420] = "";

            table[2421] = "false";

            table[2422] = "";

            table[2423] = "";

            table[2424] = "";

            table[2425] = "";

            table[2426] = "";

            table[2427] = "";

            table[2428] = "TimeStringFormat";

            table[2429] = "";

            table[2430] = "";

            table[2431] = "";

            table[2432] = "TransactionAsBatch";

            table[2433] = "Transaction As Batch";

            table[2434] = "bool";

            table[2435] = "false";

            table[2436] = "";

            table[2437] = "";

            table[2438] = "false";

            table[2439] = "";

            table[2440] = "false";

            table[2441] = "";

            table[2442] = "";

            table[2443] = "";

            table[2444] = "";

            table[2445] = "";

            table[2446] = "";

            table[2447] = "TransactionAsBatch";

            table[2448] = "";

            table[2449] = "";

            table[2450] = "";

            // Record 129 starts at 2451. UID, User and Username are three separate records with
            // separate names, so each is looked up on its own.
            table[2451] = "UID";

            table[2452] = "UID";

            table[2453] = "string";

            table[2454] = "";

            table[2455] = "";

            table[2456] = "";

            table[2457] = "false";

            table[2458] = "";

            table[2459] = "false";

            table[2460] = "";

            table[2461] = "";

            table[2462] = "";

            table[2463] = "";

            table[2464] = "";

            table[2465] = "";

            table[2466] = "UID";

            table[2467] = "";

            table[2468] = "";

            table[2469] = "";

            // Record 130 starts at 2470 and is the only Authentication record. Both offset 10 and
            // offset 11 are 1.
            table[2470] = "URL";

            table[2471] = "URL";

            table[2472] = "string";

            table[2473] = "";

            table[2474] = "";

            table[2475] = "";

            table[2476] = "false";

            table[2477] = "Authentication";

            table[2478] = "false";

            table[2479] = "";

            table[2480] = "1";

            table[2481] = "1";

            table[2482] = "";

            table[2483] = "";

            table[2484] = "";

            table[2485] = "URL";

            table[2486] = "";

            table[2487] = "";

            table[2488] = "";

            table[2489] = "UseCacheInAccessLinkedMode";

            table[2490] = "Use Cache In Access Linked Mode";

            table[2491] = "string";

            table[2492] = "";

            table[2493] = "";

            table[2494] = "";

            table[2495] = "false";

            table[2496] = "";

            table[2497] = "false";

            table[2498] = "";

            table[2499] = "";

            table[2500] = "";

            table[2501] = "";

            table[2502] = "";

            table[2503] = "";

            table[2504] = "UseCacheInAccessLinkedMode";

            table[2505] = "";

            table[2506] = "";

            table[2507] = "";

            table[2508] = "UseColumnLabelAsColumnName";

            table[2509] = "Use Column Label As Column Name";

            table[2510] = "bool";

            table[2511] = "false";

            table[2512] = "";

            table[2513] = "";

            table[2514] = "false";

            table[2515] = "";

            table[2516] = "false";

            table[2517] = "";

            table[2518] = "";

            table[2519] = "";

            table[2520] = "";

            table[2521] = "";

            table[2522] = "";

            table[2523] = "UseColumnLabelAsColumnName";

            table[2524] = "";

            table[2525] = "";

            table[2526] = "";

            table[2527] = "UseInternalSecurityAPI";

            table[2528] = "Use Internal Security API";

            table[2529] = "bool";

            table[2530] = "";

            table[2531] = "";

            table[2532] = "";

            table[2533] = "false";

            table[2534] = "";

            table[2535] = "false";

            table[2536] = "";

            table[2537] = "";

            table[2538] = "";

            table[2539] = "";

            table[2540] = "";

            table[2541] = "";

            table[2542] = "UseInternalSecurityAPI";

            table[2543] = "";

            table[2544] = "";

            table[2545] = "";

            // Record 134 starts at 2546. It is typed string with an empty default and no group.
            table[2546] = "User";

            table[2547] = "User";

            table[2548] = "string";

            table[2549] = "";

            table[2550] = "";

            table[2551] = "";

            table[2552] = "false";

            table[2553] = "";

            table[2554] = "false";

            table[2555] = "";

            table[2556] = "";

            table[2557] = "";

            table[2558] = "";

            table[2559] = "";

            table[2560] = "";

            table[2561] = "User";

            table[2562] = "";

            table[2563] = "";

            table[2564] = "";

            table[2565] = "Username";

            table[2566] = "Username";

            table[2567] = "string";

            table[2568] = "";

            table[2569] = "";

            table[2570] = "";

            table[2571] = "false";

            table[2572] = "";

            table[2573] = "false";

            table[2574] = "";

            table[2575] = "";

            table[2576] = "";

            table[2577] = "";

            table[2578] = "";

            table[2579] = "";

            table[2580] = "Username";

            table[2581] = "";

            table[2582] = "";

            table[2583] = "";

            // Record 136 starts at 136 × 19 = 2584 and is the last record, occupying slots 2584 to
            // 2602.
            table[2584] = "ValidateStoredProcedureParameters";

            table[2585] = "Validate Stored Procedure Parameters";

            table[2586] = "string";

            table[2587] = "False";

            table[2588] = "";

            table[2589] = "";

            table[2590] = "false";

            table[2591] = "";

            table[2592] = "false";

            table[2593] = "";

            table[2594] = "";

            table[2595] = "";

            table[2596] = "";

            table[2597] = "";

            table[2598] = "";

            table[2599] = "ValidateStoredProcedureParameters";

            table[2600] = "";

            table[2601] = "";

            // Index 2602 = 136 × 19 + 18 is the final slot, one less than the length 2603, so the
            // array is filled exactly.
            table[2602] = "";

            // Hands over the same reference that was filled; nothing is copied, and no other
            // reference to the array outlives the method.
            result = table;

            return result;
        }
    }
}

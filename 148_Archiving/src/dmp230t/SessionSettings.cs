/*
 * Holds one connection's session state: the bound driver, row and timeout limits, stacks of names
 * and server time-zone values, Unicode and old-syntax flags, the client and string character sets,
 * and a default time zone. Character-set lookups go through a single static table of
 * CharacterSetInfo entries that every instance shares. The first Reset, which each constructor
 * runs, fills that table under a lock, and later lookups scan it by name in insertion order. A
 * numeric server character-set id is first turned into a name, by the parallel index lists, then
 * CharacterSet.FindCharacterSet, then a latin1 fallback, and that name is then looked up in the
 * table. The static GetSystemTimeZone resolves a zone id in four steps: the operating system, an
 * IANA-to-Windows mapping, a scan of all system zones, and finally a fixed-offset zone built from
 * the server's own offset to UTC.
 */
using System;
using System.Text;

namespace dmp230t
{
   /// <summary>
   /// Holds the current state of the various system settings for this connection.
   /// </summary>
   internal class SessionSettings
   {
      /// <summary>
      /// Bound by SetDriver and returned by GetDriver. Reset puts it back to null, so a reused
      /// instance returns null from GetDriver until SetDriver is called again.
      /// </summary>
      private NativeDriver driver;
      /// <summary>
      /// Receives each StackSetNames value in call order. Reset empties it.
      /// </summary>
      private StringStack namesStack = new StringStack();
      /// <summary>
      /// Filled by StackSetServerTZ and drained by GetServerTimeZone, one pop per call. Reset does
      /// not clear this stack, so any entries left in it survive when the instance is reused.
      /// </summary>
      private StringStack serverTimeZoneStack = new StringStack();
      /// <summary>
      /// charSetNames and mySqlCharSetNames are parallel lists that AddCharacterSet appends to
      /// together. The name at position n of the first pairs with the mysql name at position n of
      /// the second, and GetMySqlCharSetName relies on that alignment.
      /// </summary>
      private StringToIndex charSetNames = new StringToIndex();
      private StringToIndex mySqlCharSetNames = new StringToIndex();
      /// <summary>
      /// charSetIndexes and charSetIndexNames are also parallel. FindCharacterSet scans the first
      /// for a numeric id and returns the string at the same position of the second, so both must
      /// keep the same length and order.
      /// </summary>
      private StringToIndex charSetIndexes = new StringToIndex();
      private StringToIndex charSetIndexNames = new StringToIndex();
      /// <summary>
      /// timeout and maxRows are plain stored values for the matching Set and Get methods. Reset
      /// sets both to 0.
      /// </summary>
      private int timeout;
      private int maxRows;
      /// <summary>
      /// Static, so one table is shared by every instance and is filled only once, while it is
      /// empty. Every access in this class happens inside the syncRoot lock. Entries are scanned in
      /// the order they were added, so the first entry whose ByName check accepts a name is the one
      /// returned.
      /// </summary>
      private static ItemList<CharacterSetInfo> characterSets = new ItemList<CharacterSetInfo>();
      /// <summary>
      /// The connection character set. Reset sets it to latin1, and SetCharSet replaces it. It
      /// becomes null when the requested name has no table entry, and GetClientEncoding then falls
      /// back to iso-8859-1.
      /// </summary>
      private CharacterSetInfo clientCharSet;
      /// <summary>
      /// The character set for strings. Reset sets it to utf8, and SetStringCharSet replaces it.
      /// When it is null, GetStringEncoding falls back to UTF-8.
      /// </summary>
      private CharacterSetInfo stringCharSet;
      /// <summary>
      /// unicode and oldSyntax are set and read only through their Set and Is methods. Reset leaves
      /// both unchanged, so their values carry over when the instance is reused.
      /// </summary>
      private bool unicode;
      private bool oldSyntax;
      /// <summary>
      /// Starts null and is changed only by SetDefaultTimeZone. Reset does not touch it.
      /// </summary>
      private TimeZoneInfo defaultTimeZone;

      /// <summary>
      /// The data is laid out as adjacent pairs. Each Windows-style zone name, IANA alias or
      /// abbreviation is followed by the IANA-style id it stands for, for example Romance Standard
      /// Time followed by Europe/Paris. Several names share one id, such as the Daylight and
      /// Standard forms of the same zone. The two entries beginning with # fill one pair slot
      /// together, so the pairs after them stay aligned. Inserting or removing a single string
      /// would shift every later pair by one.
      /// </summary>
      private static string[] timeZoneMappings = new string[]
       { "AUS Central Daylight Time"
       , "Australia/Darwin"
       , "AUS Central Standard Time"
       , "Australia/Darwin"
       , "AUS Eastern Daylight Time"
       , "Australia/Sydney"
       , "AUS Eastern Standard Time"
       , "Australia/Sydney"
       , "Afghanistan Daylight Time"
       , "Asia/Kabul"
       , "Afghanistan Standard Time"
       , "Asia/Kabul"
       , "Alaskan Daylight Time"
       , "America/Anchorage"
       , "Alaskan Standard Time"
       , "America/Anchorage"
       , "Aleutian Daylight Time"
       , "America/Adak"
       , "Aleutian Standard Time"
       , "America/Adak"
       , "Altai Daylight Time"
       , "Asia/Barnaul"
       , "Altai Standard Time"
       , "Asia/Barnaul"
       , "Arab Daylight Time"
       , "Asia/Riyadh"
       , "Arab Standard Time"
       , "Asia/Riyadh"
       , "Arabian Daylight Time"
       , "Asia/Dubai"
       , "Arabian Standard Time"
       , "Asia/Dubai"
       , "Arabic Daylight Time"
       , "Asia/Baghdad"
       , "Arabic Standard Time"
       , "Asia/Baghdad"
       , "Argentina Daylight Time"
       , "America/Buenos_Aires"
       , "Argentina Standard Time"
       , "America/Buenos_Aires"
       , "Astrakhan Daylight Time"
       , "Europe/Astrakhan"
       , "Astrakhan Standard Time"
       , "Europe/Astrakhan"
       , "Atlantic Daylight Time"
       , "America/Halifax"
       , "Atlantic Standard Time"
       , "America/Halifax"
       , "Aus Central W. Daylight Time"
       , "Australia/Eucla"
       , "Aus Central W. Standard Time"
       , "Australia/Eucla"
       , "Azerbaijan Daylight Time"
       , "Asia/Baku"
       , "Azerbaijan Standard Time"
       , "Asia/Baku"
       , "Azores Daylight Time"
       , "Atlantic/Azores"
       , "Azores Standard Time"
       , "Atlantic/Azores"
       , "Bahia Daylight Time"
       , "America/Bahia"
       , "Bahia Standard Time"
       , "America/Bahia"
       , "Bangladesh Daylight Time"
       , "Asia/Dhaka"
       , "Bangladesh Standard Time"
       , "Asia/Dhaka"
       , "Belarus Daylight Time"
       , "Europe/Minsk"
       , "Belarus Standard Time"
       , "Europe/Minsk"
       , "Bougainville Daylight Time"
       , "Pacific/Bougainville"
       , "Bougainville Standard Time"
       , "Pacific/Bougainville"
       , "Canada Central Daylight Time"
       , "America/Regina"
       , "Canada Central Standard Time"
       , "America/Regina"
       , "Cape Verde Daylight Time"
       , "Atlantic/Cape_Verde"
       , "Cape Verde Standard Time"
       , "Atlantic/Cape_Verde"
       , "Caucasus Daylight Time"
       , "Asia/Yerevan"
       , "Caucasus Standard Time"
       , "Asia/Yerevan"
       , "Cen. Australia Daylight Time"
       , "Australia/Adelaide"
       , "Cen. Australia Standard Time"
       , "Australia/Adelaide"
       , "Central America Daylight Time"
       , "America/Guatemala"
       , "Central America Standard Time"
       , "America/Guatemala"
       , "Central Asia Daylight Time"
       , "Asia/Almaty"
       , "Central Asia Standard Time"
       , "Asia/Almaty"
       , "Central Brazilian Daylight Time"
       , "America/Cuiaba"
       , "Central Brazilian Standard Time"
       , "America/Cuiaba"
       , "Central Daylight Time"
       , "America/Chicago"
       , "Central Daylight Time (Mexico)"
       , "America/Mexico_City"
       , "Central Europe Daylight Time"
       , "Europe/Budapest"
       , "Central Europe Standard Time"
       , "Europe/Budapest"
       , "Central European Daylight Time"
       , "Europe/Warsaw"
       , "Central European Standard Time"
       , "Europe/Warsaw"
       , "Central Pacific Daylight Time"
       , "Pacific/Guadalcanal"
       , "Central Pacific Standard Time"
       , "Pacific/Guadalcanal"
       , "Central Standard Time"
       , "America/Chicago"
       , "Central Standard Time (Mexico)"
       , "America/Mexico_City"
       , "Chatham Islands Daylight Time"
       , "Pacific/Chatham"
       , "Chatham Islands Standard Time"
       , "Pacific/Chatham"
       , "China Daylight Time"
       , "Asia/Shanghai"
       , "China Standard Time"
       , "Asia/Shanghai"
       , "Cuba Daylight Time"
       , "America/Havana"
       , "Cuba Standard Time"
       , "America/Havana"
       , "Dateline Daylight Time"
       , "Etc/GMT+12"
       , "Dateline Standard Time"
       , "Etc/GMT+12"
       , "E. Africa Daylight Time"
       , "Africa/Nairobi"
       , "E. Africa Standard Time"
       , "Africa/Nairobi"
       , "E. Australia Daylight Time"
       , "Australia/Brisbane"
       , "E. Australia Standard Time"
       , "Australia/Brisbane"
       , "E. Europe Daylight Time"
       , "Europe/Chisinau"
       , "E. Europe Standard Time"
       , "Europe/Chisinau"
       , "E. South America Daylight Time"
       , "America/Sao_Paulo"
       , "E. South America Standard Time"
       , "America/Sao_Paulo"
       , "Easter Island Daylight Time"
       , "Pacific/Easter"
       , "Easter Island Standard Time"
       , "Pacific/Easter"
       , "Eastern Daylight Time"
       , "America/New_York"
       , "Eastern Daylight Time (Mexico)"
       , "America/Cancun"
       , "Eastern Standard Time"
       , "America/New_York"
       , "Eastern Standard Time (Mexico)"
       , "America/Cancun"
       , "Egypt Daylight Time"
       , "Africa/Cairo"
       , "Egypt Standard Time"
       , "Africa/Cairo"
       , "Ekaterinburg Daylight Time"
       , "Asia/Yekaterinburg"
       , "Ekaterinburg Standard Time"
       , "Asia/Yekaterinburg"
       , "FLE Daylight Time"
       , "Europe/Kiev"
       , "FLE Standard Time"
       , "Europe/Kiev"
       , "Fiji Daylight Time"
       , "Pacific/Fiji"
       , "Fiji Standard Time"
       , "Pacific/Fiji"
       , "GMT Daylight Time"
       , "Europe/London"
       , "GMT Standard Time"
       , "Europe/London"
       , "GTB Daylight Time"
       , "Europe/Bucharest"
       , "GTB Standard Time"
       , "Europe/Bucharest"
       , "Georgian Daylight Time"
       , "Asia/Tbilisi"
       , "Georgian Standard Time"
       , "Asia/Tbilisi"
       , "Greenland Daylight Time"
       , "America/Godthab"
       , "Greenland Standard Time"
       , "America/Godthab"
       , "Greenwich Daylight Time"
       , "Atlantic/Reykjavik"
       , "Greenwich Standard Time"
       , "Atlantic/Reykjavik"
       , "Haiti Daylight Time"
       , "America/Port-au-Prince"
       , "Haiti Standard Time"
       , "America/Port-au-Prince"
       , "Hawaiian Daylight Time"
       , "Pacific/Honolulu"
       , "Hawaiian Standard Time"
       , "Pacific/Honolulu"
       , "India Daylight Time"
       , "Asia/Calcutta"
       , "India Standard Time"
       , "Asia/Calcutta"
       , "Indian Standard Time"
       , "Asia/Calcutta"
       , "Iran Daylight Time"
       , "Asia/Tehran"
       , "Iran Standard Time"
       , "Asia/Tehran"
       , "Israel Daylight Time"
       , "Asia/Jerusalem"
       , "Israel Standard Time"
       , "Asia/Jerusalem"
       , "Jordan Daylight Time"
       , "Asia/Amman"
       , "Jordan Standard Time"
       , "Asia/Amman"
       , "Kaliningrad Daylight Time"
       , "Europe/Kaliningrad"
       , "Kaliningrad Standard Time"
       , "Europe/Kaliningrad"
       , "Korea Daylight Time"
       , "Asia/Seoul"
       , "Korea Standard Time"
       , "Asia/Seoul"
       , "Libya Daylight Time"
       , "Africa/Tripoli"
       , "Libya Standard Time"
       , "Africa/Tripoli"
       , "Line Islands Daylight Time"
       , "Pacific/Kiritimati"
       , "Line Islands Standard Time"
       , "Pacific/Kiritimati"
       , "Lord Howe Daylight Time"
       , "Australia/Lord_Howe"
       , "Lord Howe Standard Time"
       , "Australia/Lord_Howe"
       , "Magadan Daylight Time"
       , "Asia/Magadan"
       , "Magadan Standard Time"
       , "Asia/Magadan"
       , "Marquesas Daylight Time"
       , "Pacific/Marquesas"
       , "Marquesas Standard Time"
       , "Pacific/Marquesas"
       , "Mauritius Daylight Time"
       , "Indian/Mauritius"
       , "Mauritius Standard Time"
       , "Indian/Mauritius"
       , "Middle East Daylight Time"
       , "Asia/Beirut"
       , "Middle East Standard Time"
       , "Asia/Beirut"
       , "Montevideo Daylight Time"
       , "America/Montevideo"
       , "Montevideo Standard Time"
       , "America/Montevideo"
       , "Morocco Daylight Time"
       , "Africa/Casablanca"
       , "Morocco Standard Time"
       , "Africa/Casablanca"
       , "Mountain Daylight Time"
       , "America/Denver"
       , "Mountain Daylight Time (Mexico)"
       , "America/Chihuahua"
       , "Mountain Standard Time"
       , "America/Denver"
       , "Mountain Standard Time (Mexico)"
       , "America/Chihuahua"
       , "Myanmar Daylight Time"
       , "Asia/Rangoon"
       , "Myanmar Standard Time"
       , "Asia/Rangoon"
       , "N. Central Asia Daylight Time"
       , "Asia/Novosibirsk"
       , "N. Central Asia Standard Time"
       , "Asia/Novosibirsk"
       , "Namibia Daylight Time"
       , "Africa/Windhoek"
       , "Namibia Standard Time"
       , "Africa/Windhoek"
       , "Nepal Daylight Time"
       , "Asia/Katmandu"
       , "Nepal Standard Time"
       , "Asia/Katmandu"
       , "New Zealand Daylight Time"
       , "Pacific/Auckland"
       , "New Zealand Standard Time"
       , "Pacific/Auckland"
       , "Newfoundland Daylight Time"
       , "America/St_Johns"
       , "Newfoundland Standard Time"
       , "America/St_Johns"
       , "Norfolk Daylight Time"
       , "Pacific/Norfolk"
       , "Norfolk Standard Time"
       , "Pacific/Norfolk"
       , "North Asia Daylight Time"
       , "Asia/Krasnoyarsk"
       , "North Asia East Daylight Time"
       , "Asia/Irkutsk"
       , "North Asia East Standard Time"
       , "Asia/Irkutsk"
       , "North Asia Standard Time"
       , "Asia/Krasnoyarsk"
       , "North Korea Daylight Time"
       , "Asia/Pyongyang"
       , "North Korea Standard Time"
       , "Asia/Pyongyang"
       , "Omsk Daylight Time"
       , "Asia/Omsk"
       , "Omsk Standard Time"
       , "Asia/Omsk"
       , "Pacific Daylight Time"
       , "America/Los_Angeles"
       , "Pacific Daylight Time (Mexico)"
       , "America/Tijuana"
       , "Pacific SA Daylight Time"
       , "America/Santiago"
       , "Pacific SA Standard Time"
       , "America/Santiago"
       , "Pacific Standard Time"
       , "America/Los_Angeles"
       , "Pacific Standard Time (Mexico)"
       , "America/Tijuana"
       , "Pakistan Daylight Time"
       , "Asia/Karachi"
       , "Pakistan Standard Time"
       , "Asia/Karachi"
       , "Paraguay Daylight Time"
       , "America/Asuncion"
       , "Paraguay Standard Time"
       , "America/Asuncion"
       , "Philippines Standard Time"
       , "Asia/Manila"
       , "Philippines Time"
       , "Asia/Manila"
       , "Romance Daylight Time"
       , "Europe/Paris"
       , "Romance Standard Time"
       , "Europe/Paris"
       , "Russia Time Zone 10"
       , "Asia/Srednekolymsk"
       , "Russia Time Zone 11"
       , "Asia/Kamchatka"
       , "Russia Time Zone 3"
       , "Europe/Samara"
       , "Russian Daylight Time"
       , "Europe/Moscow"
       , "Russian Standard Time"
       , "Europe/Moscow"
       , "SA Eastern Daylight Time"
       , "America/Cayenne"
       , "SA Eastern Standard Time"
       , "America/Cayenne"
       , "SA Pacific Daylight Time"
       , "America/Bogota"
       , "SA Pacific Standard Time"
       , "America/Bogota"
       , "SA Western Daylight Time"
       , "America/La_Paz"
       , "SA Western Standard Time"
       , "America/La_Paz"
       , "SE Asia Daylight Time"
       , "Asia/Bangkok"
       , "SE Asia Standard Time"
       , "Asia/Bangkok"
       , "Saint Pierre Daylight Time"
       , "America/Miquelon"
       , "Saint Pierre Standard Time"
       , "America/Miquelon"
       , "Sakhalin Daylight Time"
       , "Asia/Sakhalin"
       , "Sakhalin Standard Time"
       , "Asia/Sakhalin"
       , "Samoa Daylight Time"
       , "Pacific/Apia"
       , "Samoa Standard Time"
       , "Pacific/Apia"
       , "Singapore Daylight Time"
       , "Asia/Singapore"
       , "Singapore Standard Time"
       , "Asia/Singapore"
       , "South Africa Daylight Time"
       , "Africa/Johannesburg"
       , "South Africa Standard Time"
       , "Africa/Johannesburg"
       , "Sri Lanka Daylight Time"
       , "Asia/Colombo"
       , "Sri Lanka Standard Time"
       , "Asia/Colombo"
       , "Syria Daylight Time"
       , "Asia/Damascus"
       , "Syria Standard Time"
       , "Asia/Damascus"
       , "Taipei Daylight Time"
       , "Asia/Taipei"
       , "Taipei Standard Time"
       , "Asia/Taipei"
       , "Tasmania Daylight Time"
       , "Australia/Hobart"
       , "Tasmania Standard Time"
       , "Australia/Hobart"
       , "Tocantins Daylight Time"
       , "America/Araguaina"
       , "Tocantins Standard Time"
       , "America/Araguaina"
       , "Tokyo Daylight Time"
       , "Asia/Tokyo"
       , "Tokyo Standard Time"
       , "Asia/Tokyo"
       , "Tomsk Daylight Time"
       , "Asia/Tomsk"
       , "Tomsk Standard Time"
       , "Asia/Tomsk"
       , "Tonga Daylight Time"
       , "Pacific/Tongatapu"
       , "Tonga Standard Time"
       , "Pacific/Tongatapu"
       , "Transbaikal Daylight Time"
       , "Asia/Chita"
       , "Transbaikal Standard Time"
       , "Asia/Chita"
       , "Turkey Daylight Time"
       , "Europe/Istanbul"
       , "Turkey Standard Time"
       , "Europe/Istanbul"
       , "Turks And Caicos Daylight Time"
       , "America/Grand_Turk"
       , "Turks And Caicos Standard Time"
       , "America/Grand_Turk"
       , "US Eastern Daylight Time"
       , "America/Indianapolis"
       , "US Eastern Standard Time"
       , "America/Indianapolis"
       , "US Mountain Daylight Time"
       , "America/Phoenix"
       , "US Mountain Standard Time"
       , "America/Phoenix"
       , "UTC"
       , "Etc/GMT"
       , "UTC+12"
       , "Etc/GMT-12"
       , "UTC-02"
       , "Etc/GMT+2"
       , "UTC-08"
       , "Etc/GMT+8"
       , "UTC-09"
       , "Etc/GMT+9"
       , "UTC-11"
       , "Etc/GMT+11"
       , "Ulaanbaatar Daylight Time"
       , "Asia/Ulaanbaatar"
       , "Ulaanbaatar Standard Time"
       , "Asia/Ulaanbaatar"
       , "Venezuela Daylight Time"
       , "America/Caracas"
       , "Venezuela Standard Time"
       , "America/Caracas"
       , "Vladivostok Daylight Time"
       , "Asia/Vladivostok"
       , "Vladivostok Standard Time"
       , "Asia/Vladivostok"
       , "W. Australia Daylight Time"
       , "Australia/Perth"
       , "W. Australia Standard Time"
       , "Australia/Perth"
       , "W. Central Africa Daylight Time"
       , "Africa/Lagos"
       , "W. Central Africa Standard Time"
       , "Africa/Lagos"
       , "W. Europe Daylight Time"
       , "Europe/Berlin"
       , "W. Europe Standard Time"
       , "Europe/Berlin"
       , "W. Mongolia Daylight Time"
       , "Asia/Hovd"
       , "W. Mongolia Standard Time"
       , "Asia/Hovd"
       , "West Asia Daylight Time"
       , "Asia/Tashkent"
       , "West Asia Standard Time"
       , "Asia/Tashkent"
       , "West Bank Daylight Time"
       , "Asia/Hebron"
       , "West Bank Standard Time"
       , "Asia/Hebron"
       , "West Pacific Daylight Time"
       , "Pacific/Port_Moresby"
       , "West Pacific Standard Time"
       , "Pacific/Port_Moresby"
       , "Yakutsk Daylight Time"
       , "Asia/Yakutsk"
       , "Yakutsk Standard Time"
       , "Asia/Yakutsk"
       , "#Linked Time Zones alias"
       , "#Mon Apr 24 23:22:45 WEST 2017"
       , "Africa/Addis_Ababa"
       , "Africa/Nairobi"
       , "Africa/Asmara"
       , "Africa/Nairobi"
       , "Africa/Asmera"
       , "Africa/Nairobi"
       , "Africa/Bamako"
       , "Africa/Abidjan"
       , "Africa/Bangui"
       , "Africa/Lagos"
       , "Africa/Banjul"
       , "Africa/Abidjan"
       , "Africa/Blantyre"
       , "Africa/Maputo"
       , "Africa/Brazzaville"
       , "Africa/Lagos"
       , "Africa/Bujumbura"
       , "Africa/Maputo"
       , "Africa/Conakry"
       , "Africa/Abidjan"
       , "Africa/Dakar"
       , "Africa/Abidjan"
       , "Africa/Dar_es_Salaam"
       , "Africa/Nairobi"
       , "Africa/Djibouti"
       , "Africa/Nairobi"
       , "Africa/Douala"
       , "Africa/Lagos"
       , "Africa/Freetown"
       , "Africa/Abidjan"
       , "Africa/Gaborone"
       , "Africa/Maputo"
       , "Africa/Harare"
       , "Africa/Maputo"
       , "Africa/Juba"
       , "Africa/Khartoum"
       , "Africa/Kampala"
       , "Africa/Nairobi"
       , "Africa/Kigali"
       , "Africa/Maputo"
       , "Africa/Kinshasa"
       , "Africa/Lagos"
       , "Africa/Libreville"
       , "Africa/Lagos"
       , "Africa/Lome"
       , "Africa/Abidjan"
       , "Africa/Luanda"
       , "Africa/Lagos"
       , "Africa/Lubumbashi"
       , "Africa/Maputo"
       , "Africa/Lusaka"
       , "Africa/Maputo"
       , "Africa/Malabo"
       , "Africa/Lagos"
       , "Africa/Maseru"
       , "Africa/Johannesburg"
       , "Africa/Mbabane"
       , "Africa/Johannesburg"
       , "Africa/Mogadishu"
       , "Africa/Nairobi"
       , "Africa/Niamey"
       , "Africa/Lagos"
       , "Africa/Nouakchott"
       , "Africa/Abidjan"
       , "Africa/Ouagadougou"
       , "Africa/Abidjan"
       , "Africa/Porto-Novo"
       , "Africa/Lagos"
       , "Africa/Sao_Tome"
       , "Africa/Abidjan"
       , "Africa/Timbuktu"
       , "Africa/Abidjan"
       , "America/Anguilla"
       , "America/Port_of_Spain"
       , "America/Antigua"
       , "America/Port_of_Spain"
       , "America/Argentina/ComodRivadavia"
       , "America/Argentina/Catamarca"
       , "America/Aruba"
       , "America/Curacao"
       , "America/Atka"
       , "America/Adak"
       , "America/Buenos_Aires"
       , "America/Argentina/Buenos_Aires"
       , "America/Catamarca"
       , "America/Argentina/Catamarca"
       , "America/Cayman"
       , "America/Panama"
       , "America/Coral_Harbour"
       , "America/Atikokan"
       , "America/Cordoba"
       , "America/Argentina/Cordoba"
       , "America/Dominica"
       , "America/Port_of_Spain"
       , "America/Ensenada"
       , "America/Tijuana"
       , "America/Fort_Wayne"
       , "America/Indiana/Indianapolis"
       , "America/Grenada"
       , "America/Port_of_Spain"
       , "America/Guadeloupe"
       , "America/Port_of_Spain"
       , "America/Indianapolis"
       , "America/Indiana/Indianapolis"
       , "America/Jujuy"
       , "America/Argentina/Jujuy"
       , "America/Knox_IN"
       , "America/Indiana/Knox"
       , "America/Kralendijk"
       , "America/Curacao"
       , "America/Louisville"
       , "America/Kentucky/Louisville"
       , "America/Lower_Princes"
       , "America/Curacao"
       , "America/Marigot"
       , "America/Port_of_Spain"
       , "America/Mendoza"
       , "America/Argentina/Mendoza"
       , "America/Montreal"
       , "America/Toronto"
       , "America/Montserrat"
       , "America/Port_of_Spain"
       , "America/Porto_Acre"
       , "America/Rio_Branco"
       , "America/Rosario"
       , "America/Argentina/Cordoba"
       , "America/Santa_Isabel"
       , "America/Tijuana"
       , "America/Shiprock"
       , "America/Denver"
       , "America/St_Barthelemy"
       , "America/Port_of_Spain"
       , "America/St_Kitts"
       , "America/Port_of_Spain"
       , "America/St_Lucia"
       , "America/Port_of_Spain"
       , "America/St_Thomas"
       , "America/Port_of_Spain"
       , "America/St_Vincent"
       , "America/Port_of_Spain"
       , "America/Tortola"
       , "America/Port_of_Spain"
       , "America/Virgin"
       , "America/Port_of_Spain"
       , "Antarctica/McMurdo"
       , "Pacific/Auckland"
       , "Antarctica/South_Pole"
       , "Pacific/Auckland"
       , "Arctic/Longyearbyen"
       , "Europe/Oslo"
       , "Asia/Aden"
       , "Asia/Riyadh"
       , "Asia/Ashkhabad"
       , "Asia/Ashgabat"
       , "Asia/Bahrain"
       , "Asia/Qatar"
       , "Asia/Calcutta"
       , "Asia/Kolkata"
       , "Asia/Chongqing"
       , "Asia/Shanghai"
       , "Asia/Chungking"
       , "Asia/Shanghai"
       , "Asia/Dacca"
       , "Asia/Dhaka"
       , "Asia/Harbin"
       , "Asia/Shanghai"
       , "Asia/Istanbul"
       , "Europe/Istanbul"
       , "Asia/Kashgar"
       , "Asia/Urumqi"
       , "Asia/Katmandu"
       , "Asia/Kathmandu"
       , "Asia/Kuwait"
       , "Asia/Riyadh"
       , "Asia/Macao"
       , "Asia/Macau"
       , "Asia/Muscat"
       , "Asia/Dubai"
       , "Asia/Phnom_Penh"
       , "Asia/Bangkok"
       , "Asia/Rangoon"
       , "Asia/Yangon"
       , "Asia/Saigon"
       , "Asia/Ho_Chi_Minh"
       , "Asia/Tel_Aviv"
       , "Asia/Jerusalem"
       , "Asia/Thimbu"
       , "Asia/Thimphu"
       , "Asia/Ujung_Pandang"
       , "Asia/Makassar"
       , "Asia/Ulan_Bator"
       , "Asia/Ulaanbaatar"
       , "Asia/Vientiane"
       , "Asia/Bangkok"
       , "Atlantic/Faeroe"
       , "Atlantic/Faroe"
       , "Atlantic/Jan_Mayen"
       , "Europe/Oslo"
       , "Atlantic/St_Helena"
       , "Africa/Abidjan"
       , "Australia/ACT"
       , "Australia/Sydney"
       , "Australia/Canberra"
       , "Australia/Sydney"
       , "Australia/LHI"
       , "Australia/Lord_Howe"
       , "Australia/NSW"
       , "Australia/Sydney"
       , "Australia/North"
       , "Australia/Darwin"
       , "Australia/Queensland"
       , "Australia/Brisbane"
       , "Australia/South"
       , "Australia/Adelaide"
       , "Australia/Tasmania"
       , "Australia/Hobart"
       , "Australia/Victoria"
       , "Australia/Melbourne"
       , "Australia/West"
       , "Australia/Perth"
       , "Australia/Yancowinna"
       , "Australia/Broken_Hill"
       , "Brazil/Acre"
       , "America/Rio_Branco"
       , "Brazil/DeNoronha"
       , "America/Noronha"
       , "Brazil/East"
       , "America/Sao_Paulo"
       , "Brazil/West"
       , "America/Manaus"
       , "Canada/Atlantic"
       , "America/Halifax"
       , "Canada/Central"
       , "America/Winnipeg"
       , "Canada/East-Saskatchewan"
       , "America/Regina"
       , "Canada/Eastern"
       , "America/Toronto"
       , "Canada/Mountain"
       , "America/Edmonton"
       , "Canada/Newfoundland"
       , "America/St_Johns"
       , "Canada/Pacific"
       , "America/Vancouver"
       , "Canada/Saskatchewan"
       , "America/Regina"
       , "Canada/Yukon"
       , "America/Whitehorse"
       , "Chile/Continental"
       , "America/Santiago"
       , "Chile/EasterIsland"
       , "Pacific/Easter"
       , "Cuba"
       , "America/Havana"
       , "Egypt"
       , "Africa/Cairo"
       , "Eire"
       , "Europe/Dublin"
       , "Europe/Belfast"
       , "Europe/London"
       , "Europe/Bratislava"
       , "Europe/Prague"
       , "Europe/Busingen"
       , "Europe/Zurich"
       , "Europe/Guernsey"
       , "Europe/London"
       , "Europe/Isle_of_Man"
       , "Europe/London"
       , "Europe/Jersey"
       , "Europe/London"
       , "Europe/Ljubljana"
       , "Europe/Belgrade"
       , "Europe/Mariehamn"
       , "Europe/Helsinki"
       , "Europe/Nicosia"
       , "Asia/Nicosia"
       , "Europe/Podgorica"
       , "Europe/Belgrade"
       , "Europe/San_Marino"
       , "Europe/Rome"
       , "Europe/Sarajevo"
       , "Europe/Belgrade"
       , "Europe/Skopje"
       , "Europe/Belgrade"
       , "Europe/Tiraspol"
       , "Europe/Chisinau"
       , "Europe/Vaduz"
       , "Europe/Zurich"
       , "Europe/Vatican"
       , "Europe/Rome"
       , "Europe/Zagreb"
       , "Europe/Belgrade"
       , "GB"
       , "Europe/London"
       , "GB-Eire"
       , "Europe/London"
       , "GMT+0"
       , "Etc/GMT"
       , "GMT-0"
       , "Etc/GMT"
       , "GMT0"
       , "Etc/GMT"
       , "Greenwich"
       , "Etc/GMT"
       , "Hongkong"
       , "Asia/Hong_Kong"
       , "Iceland"
       , "Atlantic/Reykjavik"
       , "Indian/Antananarivo"
       , "Africa/Nairobi"
       , "Indian/Comoro"
       , "Africa/Nairobi"
       , "Indian/Mayotte"
       , "Africa/Nairobi"
       , "Iran"
       , "Asia/Tehran"
       , "Israel"
       , "Asia/Jerusalem"
       , "Jamaica"
       , "America/Jamaica"
       , "Japan"
       , "Asia/Tokyo"
       , "Kwajalein"
       , "Pacific/Kwajalein"
       , "Libya"
       , "Africa/Tripoli"
       , "Mexico/BajaNorte"
       , "America/Tijuana"
       , "Mexico/BajaSur"
       , "America/Mazatlan"
       , "Mexico/General"
       , "America/Mexico_City"
       , "NZ"
       , "Pacific/Auckland"
       , "NZ-CHAT"
       , "Pacific/Chatham"
       , "Navajo"
       , "America/Denver"
       , "PRC"
       , "Asia/Shanghai"
       , "Pacific/Johnston"
       , "Pacific/Honolulu"
       , "Pacific/Midway"
       , "Pacific/Pago_Pago"
       , "Pacific/Ponape"
       , "Pacific/Pohnpei"
       , "Pacific/Saipan"
       , "Pacific/Guam"
       , "Pacific/Samoa"
       , "Pacific/Pago_Pago"
       , "Pacific/Truk"
       , "Pacific/Chuuk"
       , "Pacific/Yap"
       , "Pacific/Chuuk"
       , "Poland"
       , "Europe/Warsaw"
       , "Portugal"
       , "Europe/Lisbon"
       , "ROC"
       , "Asia/Taipei"
       , "ROK"
       , "Asia/Seoul"
       , "Singapore"
       , "Asia/Singapore"
       , "Turkey"
       , "Europe/Istanbul"
       , "UCT"
       , "Etc/UCT"
       , "US/Alaska"
       , "America/Anchorage"
       , "US/Aleutian"
       , "America/Adak"
       , "US/Arizona"
       , "America/Phoenix"
       , "US/Central"
       , "America/Chicago"
       , "US/East-Indiana"
       , "America/Indiana/Indianapolis"
       , "US/Eastern"
       , "America/New_York"
       , "US/Hawaii"
       , "Pacific/Honolulu"
       , "US/Indiana-Starke"
       , "America/Indiana/Knox"
       , "US/Michigan"
       , "America/Detroit"
       , "US/Mountain"
       , "America/Denver"
       , "US/Pacific"
       , "America/Los_Angeles"
       , "US/Pacific-New"
       , "America/Los_Angeles"
       , "US/Samoa"
       , "Pacific/Pago_Pago"
       , "Universal"
       , "Etc/UTC"
       , "W-SU"
       , "Europe/Moscow"
       , "Zulu"
       , "Etc/UTC"
       , "AWST"
       , "Australia/Perth"
       , "BST"
       , "Europe/London"
       , "CAT"
       , "Africa/Maputo"
       , "ChST"
       , "Pacific/Guam"
       , "HDT"
       , "America/Adak"
       , "HKT"
       , "Asia/Hong_Kong"
       , "IDT"
       , "Asia/Jerusalem"
       , "JST"
       , "Asia/Tokyo"
       , "NDT"
       , "America/St_Johns"
       , "NST"
       , "America/St_Johns"
       , "NZDT"
       , "Pacific/Auckland"
       , "NZST"
       , "Pacific/Auckland"
       , "PKT"
       , "Asia/Karachi"
       , "SAST"
       , "Africa/Johannesburg"
       , "SST"
       , "Pacific/Pago_Pago"
       , "WAST"
       , "Africa/Windhoek"
       , "WIT"
       , "Asia/Jayapura"
       , "WITA"
       , "Asia/Makassar"
       };

      /// <summary>
      /// All setup is done by Reset, so a new instance and a reused one start from the same state.
      /// The first instance ever built also fills the shared character-set table.
      /// </summary>
      public SessionSettings()
      {
         Reset();
      }

      /// <summary>
      /// Resets the State for re-use when the clientConnection is added back to the
      /// driver's pool of available clientConnections.
      /// </summary>
      internal void Reset()
      {
         // Unbinds the driver. A reused instance must be given SetDriver again before GetDriver
         // returns anything but null.
         driver = null;
         timeout = 0;
         maxRows = 0;
         // Only the names stack is emptied here; the server time-zone stack keeps whatever was
         // pushed before.
         namesStack.Clear();
         // The emptiness check and the fill run under one lock. Without it, two instances
         // resetting at the same time could both see an empty table and add every entry twice.
         // syncRoot is a static field with an initializer, so it exists before any constructor
         // runs, even though it is declared lower in the class.
         lock (syncRoot)
         {
            // Only the first Reset in the process finds the table empty; every later Reset skips
            // the whole block.
            if (characterSets.Count() == 0)
            {
               // Each call passes a mysql-side name, an encoding name, a codepage and a byte
               // count. Several names share one encoding; cp1251, cp1251cias and win1251 all give
               // windows-1251 with 1251. Order matters, because GetCharacterSet returns the first
               // entry ByName accepts, so an earlier entry wins over a later one for the same
               // name.
               Add("latin1", "latin1", 1252, 1);
               Add("ascii", "us-ascii", 20127, 1);
               Add("big5", "big5", 950, 2);
               Add("binary", "iso-8859-1", 20127, 1);
               Add("cp1250", "windows-1250", 1250, 1);
               Add("cp1251", "windows-1251", 1251, 1);
               Add("cp1251cias", "windows-1251", 1251, 1);
               Add("cp1251csas", "windows-1251", 1251, 1);
               Add("cp1256", "cp1256", 1256, 1);
               Add("cp1257", "windows-1257", 1257, 1);
               Add("cp850", "ibm850", 850, 1);
               Add("cp852", "ibm852", 852, 1);
               Add("cp866", "cp866", 866, 1);
               Add("cp932", "sjis", 932, 2);
               Add("croat", "iso-8859-2", 28592, 1);
               Add("czech", "iso-8859-2", 28592, 1);
               Add("danish", "iso-8859-1", 1252, 1);
               Add("dec8", "latin1", 1252, 1);
               Add("dos", "ibm437", 437, 1);
               Add("estonia", "iso-8859-13", 28603, 1);
               Add("euc_kr", "euc-kr", 51949, 1);
               Add("eucjpms", "EUC-JP", 51932, 3);
               Add("euckr", "euc-kr", 51949, 2);
               Add("gb2312", "gb2312", 936, 2);
               Add("gbk", "gb2312", 936, 2);
               Add("german1", "iso-8859-1", 1252, 1);
               Add("greek", "greek", 28597, 1);
               Add("hebrew", "hebrew", 28598, 1);
               Add("hp8", "latin1", 1252, 1);
               Add("hungarian", "iso-8859-2", 28592, 1);
               Add("keybcs2", "latin1", 1252, 1);
               Add("koi8_ru", "koi8-u", 21866, 1);
               Add("koi8r", "koi8-u", 21866, 1);
               Add("koi8u", "koi8-u", 21866, 1);
               Add("latin1_de", "iso-8859-1", 1252, 1);
               Add("latin2", "latin2", 28592, 1);
               Add("latin3", "latin3", 28593, 1);
               Add("latin4", "latin4", 28594, 1);
               Add("latin5", "latin5", 28599, 1);
               Add("latin7", "iso-8859-7", 28597, 1);
               Add("latvian", "iso-8859-13", 28603, 1);
               Add("latvian1", "iso-8859-13", 28603, 1);
               Add("sjis", "sjis", 932, 2);
               Add("swe7", "latin1", 1252, 1);
               Add("tis620", "windows-874", 874, 1);
               Add("ucs2", "UTF-16BE", 1201, 2);
               Add("ujis", "EUC-JP", 51932, 3);
               Add("usa7", "us-ascii", 20127, 1);
               Add("utf16", "utf-16BE", 1201, 4);
               Add("utf32", "utf-32BE", 12001, 4);
               Add("utf8", "utf-8", 65001, 3);
               Add("utf8mb3", "utf-8", 65001, 3);
               Add("utf8mb4", "utf-8", 65001, 4);
               Add("win1250", "windows-1250", 1250, 1);
               Add("win1251", "windows-1251", 1251, 1);
               Add("win1251ukr", "windows-1251", 1251, 1);
            }
         }
         // Both defaults come from the table just filled. If a lookup finds nothing, the field is
         // null, and GetClientEncoding and GetStringEncoding each supply their own fallback.
         clientCharSet = GetCharacterSet("latin1");
         stringCharSet = GetCharacterSet("utf8");

         // The four lookup lists are emptied last. This drops every pair added through
         // AddCharacterSet and every index pair, so FindCharacterSet goes straight to
         // CharacterSet.FindCharacterSet until index pairs exist again.
         charSetNames.Reset();
         mySqlCharSetNames.Reset();
         charSetIndexes.Reset();
         charSetIndexNames.Reset();
      }

      internal void SetDriver(NativeDriver value)
      {
         driver = value;
      }

      /// <summary>
      /// Returns null before SetDriver is called and after any Reset or Clear.
      /// </summary>
      internal NativeDriver GetDriver()
      {
         NativeDriver result = driver;
         return result;
      }

      /// <summary>
      /// Values stack up in call order, newest on top. Reset and Clear discard them.
      /// </summary>
      internal void StackSetNames(string names)
      {
         namesStack.Push(names);
      }

      /// <summary>
      /// Paired with GetServerTimeZone, which reads the values back last-in, first-out.
      /// </summary>
      internal void StackSetServerTZ(string timeZone)
      {
         serverTimeZoneStack.Push(timeZone);
      }

      internal string GetServerTimeZone()
      {
         // Pops rather than peeks, so each call removes the value it returns. After pushes of A
         // and then B, the first call gives B and the second gives A.
         string result = serverTimeZoneStack.Pop();
         return result;
      }

      internal void SetMaxRows(int value)
      {
         // Stored exactly as given, with no range check, so 0 or negative values are kept.
         maxRows = value;
      }

      internal int GetMaxRows()
      {
         int result = maxRows;
         return result;
      }

      internal void SetTimeout(int value)
      {
         // Stored exactly as given. Reset returns it to 0.
         timeout = value;
      }

      internal int GetTimeout()
      {
         int result = timeout;
         return result;
      }

      /// <summary>
      /// Adds the character set.
      /// </summary>
      /// <param name="charSet">The character set.</param>
      /// <param name="mySqlCharSet">The mysql name of the character set.</param>
      internal void AddCharacterSet(string charSet, string mySqlCharSet)
      {
         // A null charSet adds nothing to either list, which keeps the two lists the same length.
         // mySqlCharSet is passed on as given.
         if (charSet != null)
         {
            // Both lists are appended in the same call, so a name and its mysql name share one
            // position. Adding the same charSet again appends a second pair, and
            // GetMySqlCharSetName then uses whichever position IndexOf reports.
            charSetNames.Add(charSet);
            mySqlCharSetNames.Add(mySqlCharSet);
         }
      }

      /// <summary>
      /// Gets the name of the character set mysql->.NET
      /// </summary>
      /// <param name="characterSet">mysql index of the character set.</param>
      public string FindCharacterSet(int characterSet)
      {
         // we have to provide a default character set, using it here
         for (int index = 0; index < charSetIndexes.Count(); index++)
         {
            // Linear scan of the index list. The first position holding the id wins, and its name
            // is read from the parallel list at that same position.
            if (charSetIndexes.GetInt(index) == characterSet)
               return charSetIndexNames.GetString(index);
         }

         // When no index pair matches, the lookup falls back to the static
         // CharacterSet.FindCharacterSet. If that also finds nothing, the fixed name latin1 is
         // returned instead of null.
         CharacterSet charSet = CharacterSet.FindCharacterSet(characterSet);
         if (charSet != null)
            return charSet.Name();
         return "latin1";
      }

      /// <summary>
      /// Gets the name of the character set mysql->.NET
      /// </summary>
      /// <param name="characterSet">mysql index of the character set.</param>
      /// <returns>An encoding object appropriate for the the given character set character set.</returns>
      public CharacterSetInfo GetCharacterSet(int characterSet)
      {
         // Two steps: FindCharacterSet turns the id into a name, then the name is looked up in the
         // shared table. The result is null when that name has no entry in the table.
         string @string = this.FindCharacterSet(characterSet);
         return this.GetCharacterSet(@string);
      }

      /// <summary>
      /// Gets the name of the character set mysql->.NET
      /// </summary>
      /// <param name="characterSet">Character set number returned by the server.</param>
      /// <param name="collation">Number that selects utf8 when it is 245.</param>
      /// <returns>An encoding object appropriate for the the given character set character set.</returns>
      public CharacterSetInfo GetCharacterSet(int characterSet, int collation)
      {
         // A collation of 245 takes precedence over the character-set id and selects the utf8
         // entry directly. Any other collation value is ignored, and the id alone decides, exactly
         // as in GetCharacterSet(int). For example, (33, 245) gives utf8 whatever 33 would map to,
         // while (33, 8) gives the same result as GetCharacterSet(33).
         if (collation == 245)
         {
            return this.GetCharacterSet("utf8");
         }

         string @string = this.FindCharacterSet(characterSet);
         return this.GetCharacterSet(@string);
      }

      /// <summary>
      /// Sets the character set that is used for strings.
      /// </summary>
      /// <param name="characterSet">The character set.</param>
      public void SetStringCharSet(string characterSet)
      {
         // A name with no table entry sets stringCharSet to null, and GetStringEncoding then
         // returns UTF-8.
         stringCharSet = GetCharacterSet(characterSet);
      }

      /// <summary>
      /// Indicates to the driver that a Unicode character set is being used.
      /// </summary>
      /// <param name="value">True if unicode is being used.</param>
      public void SetUnicode(bool value)
      {
         // Stored as given and read back by IsUnicode. Reset does not change it.
         unicode = value;
      }

      /// <summary>
      /// Indicates whether the driver is set to use unicode or one of the other character sets.
      /// </summary>
      /// <returns>True if set to unicode, false otherwise.</returns>
      public bool IsUnicode()
      {
         bool result = unicode;
         return result;
      }

      /// <summary>
      /// Indicates to the driver that the old syntax (@) is being used.
      /// </summary>
      /// <param name="value">True if the old syntax is being used.</param>
      public void SetOldSyntax(bool value)
      {
         // Stored as given and read back by IsOldSyntax. Reset does not change it.
         oldSyntax = value;
      }

      /// <summary>
      /// Indicates whether the driver is set to use the old syntax.
      /// </summary>
      /// <returns>True if old syntax is being used.</returns>
      public bool IsOldSyntax()
      {
         bool result = oldSyntax;
         return result;
      }

      /// <summary>
      /// Sets the character set that should be used by the
      /// connection.
      /// </summary>
      /// <param name="characterSet">The character set.</param>
      public void SetCharSet(string characterSet)
      {
         // A name with no table entry leaves clientCharSet null. GetCurrentCharSet then returns
         // null, while GetClientEncoding falls back to iso-8859-1.
         clientCharSet = GetCharacterSet(characterSet);
      }

      /// <summary>
      /// Returns the mysql character set name stored for the given character set name.
      /// </summary>
      /// <param name="characterSet">The .NET name of the character set.</param>
      public string GetMySqlCharSetName(string characterSet)
      {
         // A null name returns null without reading either list.
         if (characterSet != null)
         {
            // The position found in charSetNames indexes mySqlCharSetNames, which relies on
            // AddCharacterSet appending to both together. A result of -1 means the name was never
            // added, and the method returns null.
            int num = charSetNames.IndexOf(characterSet);
            if (num > -1)
               return mySqlCharSetNames.GetString(num);
         }
         return null;
      }

      public TimeZoneInfo GetDefaultTimeZone()
      {
         TimeZoneInfo result = defaultTimeZone;
         return result;
      }

      public void SetDefaultTimeZone(TimeZoneInfo timeZone)
      {
         // Stored as given, null included. Reset does not clear it.
         defaultTimeZone = timeZone;
      }

      ///<summary>
      /// Acquire a specified SystemTimeZone with given timeZoneId 
      /// That timeZoneId might be win timeZoneId, or an IANA timeZoneId in linux.
      /// More detail in http://unicode.org/repos/cldr-tmp/trunk/diff/supplemental/zone_tzid.html
      /// </summary>
      /// <param name="timeZoneId">Timezone specified by timeZoneId</param>
      /// <param name="driver">The MySql driver</param>
      /// <returns>SystemTimeZone acquired by timezoneId</returns>
      public static TimeZoneInfo GetSystemTimeZone(string timeZoneId, MySqlDriver driver)
      {
         // driver must not be null: GetDataLogger is called on it before anything else, and it is
         // also the connection the offset query runs on. The logger itself may be null, and every
         // log call below checks for that.
         IDataLogger logger = driver.GetDataLogger();
         TimeZoneInfo timeZone = null;
         // Acquire SystemTimeZone with the specified TimeZoneId
         try
         {
            // First try: the id as the operating system knows it. Only TimeZoneNotFoundException
            // is caught. Other exceptions from FindSystemTimeZoneById, such as
            // ArgumentNullException for a null id or InvalidTimeZoneException, leave this method.
            timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
         }
         catch (TimeZoneNotFoundException)
         {
            if (logger != null)
            {
               logger.WriteLine(SeverityType.Debug, "MySqlDriverContext", "Cannot find SystemTimeZone by Id");
            }
         }

         // A direct hit ends the search, so the later steps run only when the id was not found.
         if (timeZone != null)
         {
            return timeZone;
         }

         // Acquire SystemTimeZone from IANA timeZoneId to WindowsTimeZoneId
         string windowsTimeZoneId = null;
         try
         {
            // Second try: treat the id as IANA and map it to a Windows id. If the mapping fails,
            // windowsTimeZoneId stays null and the scan below compares against the original id
            // alone.
            windowsTimeZoneId = TimeZoneMapper.IanaToWindows(timeZoneId);
         }
         catch (TimeZoneMappingException)
         {
            if (logger != null)
            {
               logger.WriteLine(SeverityType.Debug, "MySqlDriverContext", "Cannot find WindowsTimeZone from Iana");
            }
         }

         // Match TimeZoneId in system timeZones
         foreach (TimeZoneInfo systemTimeZone in TimeZoneInfo.GetSystemTimeZones())
         {
            // Each system zone is checked against the original id first and then the mapped
            // Windows id. Either can match the zone's Id or its StandardName, using case-sensitive
            // ordinal equality. The first zone in GetSystemTimeZones order that matches either way
            // is taken, and the loop stops.
            if (timeZoneId.Equals(systemTimeZone.Id) || timeZoneId.Equals(systemTimeZone.StandardName))
            {
               if (logger != null)
               {
                  logger.WriteLine(SeverityType.Debug, "MySqlDriverContext", "Find timezone from SystemTimeZones");
               }
               timeZone = systemTimeZone;
               break;
            }
            // The null check keeps a failed mapping from matching anything.
            if (windowsTimeZoneId != null && (windowsTimeZoneId.Equals(systemTimeZone.Id) || windowsTimeZoneId.Equals(systemTimeZone.StandardName)))
            {
               if (logger != null)
               {
                  logger.WriteLine(SeverityType.Debug, "MySqlDriverContext", "Find WindowsTimeZone from SystemTimeZones");
               }
               timeZone = systemTimeZone;
               break;
            }
         }

         // Last resort when no system zone matched: ask the server for its current offset from UTC
         // and build a fixed-offset zone. CreateCustomTimeZone with these arguments adds no
         // daylight-saving rules, so the zone keeps whatever offset was in effect when the query
         // ran.
         if (timeZone == null)
         {
            if (logger != null)
            {
               logger.WriteLine(SeverityType.Debug, "MySqlDriverContext", "Fetch timezone offset for:" + timeZoneId);
            }
            // CURTIME() minus UTC_TIME() is the server session's offset from UTC, returned as a
            // signed time such as 02:00:00 or -05:00:00.
            MySqlCommand offsetCommand = new MySqlCommand("SELECT TIMEDIFF(CURTIME(), UTC_TIME())", 1, driver);
            // Acquire SystemTimeZone using IANA timeZoneId to utcOffset
            MySqlDataReader timeDiffDataReader = offsetCommand.ExecuteReader();
            // With no rows, timeZone stays null and the method returns null.
            if (timeDiffDataReader.HasRows())
            {
               string time = (string)timeDiffDataReader.GetValue(0, 16);
               // The hours before the first colon and the minutes after it are kept, and the
               // minutes take the sign of the reply. A reply of "05:30:00" gives 5 hours and 30
               // minutes, and "-03:00:00" gives -3 hours. A reply with no colon makes IndexOf
               // return -1, and Substring then throws.
               int hour = Int32.Parse(time.Substring(0, time.IndexOf(':')));
               int minute = Int32.Parse(time.Substring(time.IndexOf(':') + 1, 2));
               // This flip is needed because only the hour part carries the sign. For -00:30:00
               // the hour parses as 0, so the negated minutes alone give the offset its sign,
               // yielding minus 30 minutes. TrimStart lets leading spaces pass before the sign
               // check.
               if (time.TrimStart().StartsWith("-"))
               {
                  minute = -minute;
               }
               // For over max-utcOffset
               if (hour > 14)
               {
                  // CreateCustomTimeZone accepts base offsets only from -14 to +14 hours, so an
                  // hour above 14 is moved back by a day. A reply of 20:00:00 becomes -4 hours.
                  hour -= 24;
               }
               // For under min-utcOffset
               else if (hour < -14)
               {
                  // The mirror case: a reply of -20:00:00 becomes +4 hours.
                  hour += 24;
               }
               // Hours and minutes combine by TimeSpan arithmetic. (-3, -30) gives -3:30, (5, 30)
               // gives 5:30, and (0, -30) gives -0:30.
               TimeSpan utcOffset = new TimeSpan(hour, minute, 0);
               // The requested id is used as the zone's id, display name and standard name.
               // Callers see the name they asked for, even though only the offset came from the
               // server.
               timeZone = TimeZoneInfo.CreateCustomTimeZone(timeZoneId, utcOffset, timeZoneId, timeZoneId);
            }
            // Closed after parsing, whether or not a row was returned.
            timeDiffDataReader.Close();
         }

         return timeZone;
      }

      public CharacterSetInfo GetCurrentCharSet()
      {
         // Can be null when SetCharSet was given a name missing from the table.
         CharacterSetInfo result = clientCharSet;
         return result;
      }

      public Encoding GetClientEncoding()
      {
         // iso-8859-1 is used only when clientCharSet is null; otherwise the stored entry supplies
         // the encoding.
         Encoding result = clientCharSet == null
            ? Encoding.GetEncoding("iso-8859-1")
            : clientCharSet.GetEncoding();
         return result;
      }

      public Encoding GetStringEncoding()
      {
         // UTF-8 is used only when stringCharSet is null; otherwise the stored entry supplies the
         // encoding.
         Encoding result = stringCharSet == null
            ? Encoding.UTF8
            : stringCharSet.GetEncoding();
         return result;
      }

      public void Clear()
      {
         // Same effect as Reset: the driver, limits, names stack, default character sets and
         // lookup lists all go back to their starting values. The shared table is left as it is,
         // because it is no longer empty.
         Reset();
      }

      /// <summary>
      /// Builds one entry and appends it to the shared table. It takes no lock itself; its only
      /// caller, Reset, holds syncRoot around the calls.
      /// </summary>
      private static void Add(string charSet, string encoding, int codepage, int byteCount)
      {
         CharacterSetInfo characterSet = new CharacterSetInfo();
         characterSet.SetValues(charSet, encoding, codepage, byteCount);
         characterSets.Add(characterSet);
      }

      /// <summary>
      /// Static lock object guarding characterSets. Because it has a static initializer, it is
      /// ready before the first constructor calls Reset.
      /// </summary>
      private static object syncRoot = new Object();

      /// <summary>
      /// looks up a character set in the character_set array
      /// </summary>
      /// <param name="charSetName">Name of the character set.</param>
      /// <returns>A <see cref="CharacterSetInfo"/> object that corresponds to the given character set.</returns>
      private CharacterSetInfo GetCharacterSet(String charSetName)
      {
         // Linear scan under the shared lock, in the order Reset added the entries. The first
         // entry whose ByName accepts the name is returned, and null comes back when none does.
         // Callers store that null as is, which is why the encoding getters above carry fallbacks.
         lock (syncRoot)
         {
            for (int i = 0; i < characterSets.Count(); i++)
            {
               CharacterSetInfo cs = characterSets.Get(i);
               if (cs.ByName(charSetName))
               {
                  return cs;
               }
            }
         }
         return null;
      }

   }
}

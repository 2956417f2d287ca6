/*
 * Builds a static table that maps integer code page numbers to a charset name for each. The static
 * constructor creates the table and fills it while holding SyncRoot, adding each entry with one
 * Swap call keyed by its number. Both fields are public and static, so other code reads
 * CodePageNames directly and can coordinate with the fill by locking the same SyncRoot object.
 * Lookups go from number to name. The reverse direction is not one-to-one, because two numbers can
 * share a name.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// This class is a helper class to find the canonical encoding names for charsets.
    /// </summary>
    internal class CharsetNames
    {
        /// <summary>
        /// Keyed by code page number, with the stored name as the value; the field is public and
        /// writable, so code outside the class can reach the table and even replace it.
        /// </summary>
        public static SynchronizedTable<int, string> CodePageNames;
        /// <summary>
        /// Lock object the constructor holds for the whole fill; any other code that reads or
        /// changes CodePageNames under this same lock waits until every entry below is present.
        /// </summary>
        public static Object SyncRoot = new Object();
        /// <summary>
        /// Runs at most once per application domain, before the first access to any static member
        /// of the class, so the table is already filled when code first reads CodePageNames through
        /// this type.
        /// </summary>
        static CharsetNames()
        {
            // A new empty table is created first, and the entries are added only when its count is
            // zero under the lock; every key below is distinct, so one pass stores each number
            // once.
            CodePageNames = new SynchronizedTable<int, string>(); lock (SyncRoot) { if (CodePageNames.GetCount() == 0) {
                    // Names are stored with exactly the casing written here, and it varies (IBM037
                    // but ibm737, DOS-720 but cp866), so matching them with ordinal string
                    // equality against names from elsewhere depends on letter case.
                    CodePageNames.Swap(37, @"IBM037");
                    CodePageNames.Swap(437, @"IBM437");
                    CodePageNames.Swap(500, @"IBM500");
                    CodePageNames.Swap(708, @"ASMO-708");
                    CodePageNames.Swap(720, @"DOS-720");
                    CodePageNames.Swap(737, @"ibm737");
                    CodePageNames.Swap(775, @"ibm775");
                    CodePageNames.Swap(850, @"ibm850");
                    CodePageNames.Swap(852, @"ibm852");
                    CodePageNames.Swap(855, @"IBM855");
                    CodePageNames.Swap(857, @"ibm857");
                    CodePageNames.Swap(858, @"IBM00858");
                    CodePageNames.Swap(860, @"IBM860");
                    CodePageNames.Swap(861, @"ibm861");
                    CodePageNames.Swap(862, @"DOS-862");
                    CodePageNames.Swap(863, @"IBM863");
                    CodePageNames.Swap(864, @"IBM864");
                    CodePageNames.Swap(865, @"IBM865");
                    CodePageNames.Swap(866, @"cp866");
                    CodePageNames.Swap(869, @"ibm869");
                    CodePageNames.Swap(870, @"IBM870");
                    CodePageNames.Swap(874, @"windows-874");
                    CodePageNames.Swap(875, @"cp875");
                    CodePageNames.Swap(932, @"shift_jis");
                    CodePageNames.Swap(936, @"gb2312");
                    CodePageNames.Swap(949, @"ks_c_5601-1987");
                    CodePageNames.Swap(950, @"big5");
                    CodePageNames.Swap(1026, @"IBM1026");
                    CodePageNames.Swap(1047, @"IBM01047");
                    CodePageNames.Swap(1140, @"IBM01140");
                    CodePageNames.Swap(1141, @"IBM01141");
                    CodePageNames.Swap(1142, @"IBM01142");
                    CodePageNames.Swap(1143, @"IBM01143");
                    CodePageNames.Swap(1144, @"IBM01144");
                    CodePageNames.Swap(1145, @"IBM01145");
                    CodePageNames.Swap(1146, @"IBM01146");
                    CodePageNames.Swap(1147, @"IBM01147");
                    CodePageNames.Swap(1148, @"IBM01148");
                    CodePageNames.Swap(1149, @"IBM01149");
                    CodePageNames.Swap(1200, @"utf-16");
                    CodePageNames.Swap(1201, @"unicodeFFFE");
                    CodePageNames.Swap(1250, @"windows-1250");
                    CodePageNames.Swap(1251, @"windows-1251");
                    CodePageNames.Swap(1252, @"windows-1252");
                    CodePageNames.Swap(1253, @"windows-1253");
                    CodePageNames.Swap(1254, @"windows-1254");
                    CodePageNames.Swap(1255, @"windows-1255");
                    CodePageNames.Swap(1256, @"windows-1256");
                    CodePageNames.Swap(1257, @"windows-1257");
                    CodePageNames.Swap(1258, @"windows-1258");
                    CodePageNames.Swap(1361, @"Johab");
                    CodePageNames.Swap(10000, @"macintosh");
                    CodePageNames.Swap(10001, @"x-mac-japanese");
                    CodePageNames.Swap(10002, @"x-mac-chinesetrad");
                    CodePageNames.Swap(10003, @"x-mac-korean");
                    CodePageNames.Swap(10004, @"x-mac-arabic");
                    CodePageNames.Swap(10005, @"x-mac-hebrew");
                    CodePageNames.Swap(10006, @"x-mac-greek");
                    CodePageNames.Swap(10007, @"x-mac-cyrillic");
                    CodePageNames.Swap(10008, @"x-mac-chinesesimp");
                    CodePageNames.Swap(10010, @"x-mac-romanian");
                    CodePageNames.Swap(10017, @"x-mac-ukrainian");
                    CodePageNames.Swap(10021, @"x-mac-thai");
                    CodePageNames.Swap(10029, @"x-mac-ce");
                    CodePageNames.Swap(10079, @"x-mac-icelandic");
                    CodePageNames.Swap(10081, @"x-mac-turkish");
                    CodePageNames.Swap(10082, @"x-mac-croatian");
                    CodePageNames.Swap(12000, @"utf-32");
                    CodePageNames.Swap(12001, @"utf-32BE");
                    CodePageNames.Swap(20000, @"x-Chinese_CNS");
                    CodePageNames.Swap(20001, @"x-cp20001");
                    CodePageNames.Swap(20002, @"x_Chinese-Eten");
                    CodePageNames.Swap(20003, @"x-cp20003");
                    CodePageNames.Swap(20004, @"x-cp20004");
                    CodePageNames.Swap(20005, @"x-cp20005");
                    CodePageNames.Swap(20105, @"x-IA5");
                    CodePageNames.Swap(20106, @"x-IA5-German");
                    CodePageNames.Swap(20107, @"x-IA5-Swedish");
                    CodePageNames.Swap(20261, @"x-cp20261");
                    CodePageNames.Swap(20269, @"x-cp20269");
                    // The list is not in numeric order (20108 comes after 20269, and 54936 before
                    // 52936); each entry is stored under its own number, so the line a new entry
                    // is written on does not change the key it gets.
                    CodePageNames.Swap(20108, @"x-IA5-Norwegian");
                    CodePageNames.Swap(20127, @"us-ascii");
                    CodePageNames.Swap(20273, @"IBM273");
                    CodePageNames.Swap(20277, @"IBM277");
                    CodePageNames.Swap(20278, @"IBM278");
                    CodePageNames.Swap(20280, @"IBM280");
                    CodePageNames.Swap(20284, @"IBM284");
                    CodePageNames.Swap(20285, @"IBM285");
                    CodePageNames.Swap(20290, @"IBM290");
                    CodePageNames.Swap(20297, @"IBM297");
                    CodePageNames.Swap(20420, @"IBM420");
                    CodePageNames.Swap(20423, @"IBM423");
                    CodePageNames.Swap(20424, @"IBM424");
                    CodePageNames.Swap(20833, @"x-EBCDIC-KoreanExtended");
                    CodePageNames.Swap(20838, @"IBM-Thai");
                    CodePageNames.Swap(20866, @"koi8-r");
                    CodePageNames.Swap(20871, @"IBM871");
                    CodePageNames.Swap(20880, @"IBM880");
                    CodePageNames.Swap(20905, @"IBM905");
                    CodePageNames.Swap(20924, @"IBM00924");
                    // 20932 and 51932 carry names that differ only in letter case (EUC-JP and
                    // euc-jp), so a case-insensitive search by name finds both numbers.
                    CodePageNames.Swap(20932, @"EUC-JP");
                    CodePageNames.Swap(20936, @"x-cp20936");
                    CodePageNames.Swap(20949, @"x-cp20949");
                    CodePageNames.Swap(21025, @"cp1025");
                    CodePageNames.Swap(21866, @"koi8-u");
                    CodePageNames.Swap(28591, @"iso-8859-1");
                    CodePageNames.Swap(28592, @"iso-8859-2");
                    CodePageNames.Swap(28593, @"iso-8859-3");
                    CodePageNames.Swap(28594, @"iso-8859-4");
                    CodePageNames.Swap(28595, @"iso-8859-5");
                    CodePageNames.Swap(28596, @"iso-8859-6");
                    CodePageNames.Swap(28597, @"iso-8859-7");
                    CodePageNames.Swap(28598, @"iso-8859-8");
                    CodePageNames.Swap(28599, @"iso-8859-9");
                    CodePageNames.Swap(28603, @"iso-8859-13");
                    CodePageNames.Swap(28605, @"iso-8859-15");
                    CodePageNames.Swap(29001, @"x-Europa");
                    CodePageNames.Swap(38598, @"iso-8859-8-i");
                    // 50220 and 50222 both map to iso-2022-jp while 50221 gets a different name,
                    // so turning a name back into a number cannot tell 50220 from 50222.
                    CodePageNames.Swap(50220, @"iso-2022-jp");
                    CodePageNames.Swap(50221, @"csISO2022JP");
                    CodePageNames.Swap(50222, @"iso-2022-jp");
                    CodePageNames.Swap(50225, @"iso-2022-kr");
                    CodePageNames.Swap(50227, @"x-cp50227");
                    CodePageNames.Swap(51932, @"euc-jp");
                    CodePageNames.Swap(51936, @"EUC-CN");
                    CodePageNames.Swap(51949, @"euc-kr");
                    CodePageNames.Swap(54936, @"GB18030");
                    CodePageNames.Swap(52936, @"hz-gb-2312");
                    CodePageNames.Swap(57002, @"x-iscii-de");
                    CodePageNames.Swap(57003, @"x-iscii-be");
                    CodePageNames.Swap(57004, @"x-iscii-ta");
                    CodePageNames.Swap(57005, @"x-iscii-te");
                    CodePageNames.Swap(57006, @"x-iscii-as");
                    CodePageNames.Swap(57007, @"x-iscii-or");
                    CodePageNames.Swap(57008, @"x-iscii-ka");
                    CodePageNames.Swap(57009, @"x-iscii-ma");
                    CodePageNames.Swap(57010, @"x-iscii-gu");
                    CodePageNames.Swap(57011, @"x-iscii-pa");
                    CodePageNames.Swap(65000, @"utf-7");
                    CodePageNames.Swap(65001, @"utf-8");
                }
            }
        }
    }
}

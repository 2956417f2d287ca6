/*
 * Keeps a process-wide ColumnMap keyed by numeric code page with encoding names as values, built
 * in the static constructor by passing each number and name pair to W inside a lock on SyncRoot.
 * Callers reach the table through the public static CodePages field, and nothing in this class
 * reads it back.
 */
using System;
using EvdeFen.Sql;
using System.Resources;

namespace QueryRewriting
{
    internal class CodePageTable
    {
		/// <summary>
		/// Public and mutable, so any caller can reach it; keys are int code page numbers and
		/// values are the names exactly as spelled below, casing included.
		/// </summary>
		public static ColumnMap<int, string> CodePages = new ColumnMap<int, string>();

		/// <summary>
		/// Declared after CodePages with an initializer; static field initializers run in textual
		/// order before the static constructor body, so both objects exist when the lock is taken.
		/// </summary>
		public static Object SyncRoot = new Object();

        /// <summary>
        /// The runtime runs a static constructor at most once per type, before the first access to
        /// a static member, so the W calls below have run by the time CodePages is first read.
        /// </summary>
        static CodePageTable() 
        {
            lock (SyncRoot)
            {
                // The W calls run only when Y() on the map returns 0.
                if (CodePages.Y() == 0)
                {
                    // Each number appears once in this list, but the names are not all distinct
                    // and the list is not in numeric order, so code that maps a name back to a
                    // number cannot assume a single match or rely on position.
                    CodePages.W(37, "IBM037");
                    CodePages.W(437, "IBM437");
                    CodePages.W(500, "IBM500");
                    CodePages.W(708, "ASMO-708");
                    CodePages.W(720, "DOS-720");
                    // Name casing varies between entries, for example "ibm737" next to "IBM855",
                    // and "EUC-JP" at 20932 against "euc-jp" at 51932, so any name comparison has
                    // to choose its case rule deliberately.
                    CodePages.W(737, "ibm737");
                    CodePages.W(775, "ibm775");
                    CodePages.W(850, "ibm850");
                    CodePages.W(852, "ibm852");
                    CodePages.W(855, "IBM855");
                    CodePages.W(857, "ibm857");
                    CodePages.W(858, "IBM00858");
                    CodePages.W(860, "IBM860");
                    CodePages.W(861, "ibm861");
                    CodePages.W(862, "DOS-862");
                    CodePages.W(863, "IBM863");
                    CodePages.W(864, "IBM864");
                    CodePages.W(865, "IBM865");
                    CodePages.W(866, "cp866");
                    CodePages.W(869, "ibm869");
                    CodePages.W(870, "IBM870");
                    CodePages.W(874, "windows-874");
                    CodePages.W(875, "cp875");
                    CodePages.W(932, "shift_jis");
                    CodePages.W(936, "gb2312");
                    CodePages.W(949, "ks_c_5601-1987");
                    CodePages.W(950, "big5");
                    CodePages.W(1026, "IBM1026");
                    CodePages.W(1047, "IBM01047");
                    CodePages.W(1140, "IBM01140");
                    CodePages.W(1141, "IBM01141");
                    CodePages.W(1142, "IBM01142");
                    CodePages.W(1143, "IBM01143");
                    CodePages.W(1144, "IBM01144");
                    CodePages.W(1145, "IBM01145");
                    CodePages.W(1146, "IBM01146");
                    CodePages.W(1147, "IBM01147");
                    CodePages.W(1148, "IBM01148");
                    CodePages.W(1149, "IBM01149");
                    CodePages.W(1200, "utf-16");
                    CodePages.W(1201, "unicodeFFFE");
                    CodePages.W(1250, "windows-1250");
                    CodePages.W(1251, "windows-1251");
                    CodePages.W(1252, "windows-1252");
                    CodePages.W(1253, "windows-1253");
                    CodePages.W(1254, "windows-1254");
                    CodePages.W(1255, "windows-1255");
                    CodePages.W(1256, "windows-1256");
                    CodePages.W(1257, "windows-1257");
                    CodePages.W(1258, "windows-1258");
                    CodePages.W(1361, "Johab");
                    CodePages.W(10000, "macintosh");
                    CodePages.W(10001, "x-mac-japanese");
                    CodePages.W(10002, "x-mac-chinesetrad");
                    CodePages.W(10003, "x-mac-korean");
                    CodePages.W(10004, "x-mac-arabic");
                    CodePages.W(10005, "x-mac-hebrew");
                    CodePages.W(10006, "x-mac-greek");
                    CodePages.W(10007, "x-mac-cyrillic");
                    CodePages.W(10008, "x-mac-chinesesimp");
                    CodePages.W(10010, "x-mac-romanian");
                    CodePages.W(10017, "x-mac-ukrainian");
                    CodePages.W(10021, "x-mac-thai");
                    CodePages.W(10029, "x-mac-ce");
                    CodePages.W(10079, "x-mac-icelandic");
                    CodePages.W(10081, "x-mac-turkish");
                    CodePages.W(10082, "x-mac-croatian");
                    CodePages.W(12000, "utf-32");
                    CodePages.W(12001, "utf-32BE");
                    CodePages.W(20000, "x-Chinese_CNS");
                    CodePages.W(20001, "x-cp20001");
                    CodePages.W(20002, "x_Chinese-Eten");
                    CodePages.W(20003, "x-cp20003");
                    CodePages.W(20004, "x-cp20004");
                    CodePages.W(20005, "x-cp20005");
                    CodePages.W(20105, "x-IA5");
                    CodePages.W(20106, "x-IA5-German");
                    CodePages.W(20107, "x-IA5-Swedish");
                    CodePages.W(20261, "x-cp20261");
                    CodePages.W(20269, "x-cp20269");
                    // Out of numeric order: 20108 follows 20261 and 20269.
                    CodePages.W(20108, "x-IA5-Norwegian");
                    CodePages.W(20127, "us-ascii");
                    CodePages.W(20273, "IBM273");
                    CodePages.W(20277, "IBM277");
                    CodePages.W(20278, "IBM278");
                    CodePages.W(20280, "IBM280");
                    CodePages.W(20284, "IBM284");
                    CodePages.W(20285, "IBM285");
                    CodePages.W(20290, "IBM290");
                    CodePages.W(20297, "IBM297");
                    CodePages.W(20420, "IBM420");
                    CodePages.W(20423, "IBM423");
                    CodePages.W(20424, "IBM424");
                    CodePages.W(20833, "x-EBCDIC-KoreanExtended");
                    CodePages.W(20838, "IBM-Thai");
                    CodePages.W(20866, "koi8-r");
                    CodePages.W(20871, "IBM871");
                    CodePages.W(20880, "IBM880");
                    CodePages.W(20905, "IBM905");
                    CodePages.W(20924, "IBM00924");
                    CodePages.W(20932, "EUC-JP");
                    CodePages.W(20936, "x-cp20936");
                    CodePages.W(20949, "x-cp20949");
                    CodePages.W(21025, "cp1025");
                    CodePages.W(21866, "koi8-u");
                    CodePages.W(28591, "iso-8859-1");
                    CodePages.W(28592, "iso-8859-2");
                    CodePages.W(28593, "iso-8859-3");
                    CodePages.W(28594, "iso-8859-4");
                    CodePages.W(28595, "iso-8859-5");
                    CodePages.W(28596, "iso-8859-6");
                    CodePages.W(28597, "iso-8859-7");
                    CodePages.W(28598, "iso-8859-8");
                    CodePages.W(28599, "iso-8859-9");
                    CodePages.W(28603, "iso-8859-13");
                    CodePages.W(28605, "iso-8859-15");
                    CodePages.W(29001, "x-Europa");
                    CodePages.W(38598, "iso-8859-8-i");
                    // 50220 and 50222 are both given "iso-2022-jp", while 50221 between them gets
                    // "csISO2022JP".
                    CodePages.W(50220, "iso-2022-jp");
                    CodePages.W(50221, "csISO2022JP");
                    CodePages.W(50222, "iso-2022-jp");
                    CodePages.W(50225, "iso-2022-kr");
                    CodePages.W(50227, "x-cp50227");
                    CodePages.W(51932, "euc-jp");
                    CodePages.W(51936, "EUC-CN");
                    CodePages.W(51949, "euc-kr");
                    // 54936 precedes 52936, another break in numeric order.
                    CodePages.W(54936, "GB18030");
                    CodePages.W(52936, "hz-gb-2312");
                    CodePages.W(57002, "x-iscii-de");
                    CodePages.W(57003, "x-iscii-be");
                    CodePages.W(57004, "x-iscii-ta");
                    CodePages.W(57005, "x-iscii-te");
                    CodePages.W(57006, "x-iscii-as");
                    CodePages.W(57007, "x-iscii-or");
                    CodePages.W(57008, "x-iscii-ka");
                    CodePages.W(57009, "x-iscii-ma");
                    CodePages.W(57010, "x-iscii-gu");
                    CodePages.W(57011, "x-iscii-pa");
                    CodePages.W(65000, "utf-7");
                    CodePages.W(65001, "utf-8");
                }
            }
        }
    }
}

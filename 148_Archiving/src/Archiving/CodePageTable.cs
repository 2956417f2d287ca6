/*
 * Holds a static table from integer code page numbers to encoding name strings, filled once when
 * the class is first touched. The static constructor creates the store and the lock object. It
 * then takes the lock and inserts the pairs only while the store's parameterless e() reports zero.
 * Callers read the CodePages field directly. SyncRoot is public, so other code can lock on the
 * same object.
 */
namespace Archiving
{
    using Archiving;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// Has no instance members; all of its state is in the two static fields.
    /// </summary>
    internal class CodePageTable
    {
        /// <summary>
        /// Key is the numeric code page and value the encoding name; the same text can appear under
        /// more than one key, and some names differ only in letter case.
        /// </summary>
        public static KeyedStore<int, string> CodePages;
        /// <summary>
        /// Lock object the static constructor holds while filling CodePages.
        /// </summary>
        public static object SyncRoot;

        /// <summary>
        /// The runtime runs a static constructor once, before the first access to the class; the
        /// lock and count check form an extra guard around the fill.
        /// </summary>
        static CodePageTable()
        {
            CodePages = new KeyedStore<int, string>();
            SyncRoot = new object();
            // obj2 records the object actually locked, so the finally block exits that same
            // monitor; lockTaken records whether Enter succeeded.
            object obj2 = null;
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with a ref flag sets lockTaken only once the lock is held, so an
                // exception inside Enter leaves it false.
                Monitor.Enter(obj2 = SyncRoot, ref lockTaken);
                // Pairs are added only while the parameterless e() returns 0, so a store that
                // already holds data is not filled a second time.
                if (CodePages.e() == 0)
                {
                    // Keys are written partly in hexadecimal and partly in decimal notation; both
                    // are ordinary int literals.
                    CodePages.e(37, "IBM037");
                    CodePages.e(0x1b5, "IBM437");
                    CodePages.e(500, "IBM500");
                    CodePages.e(0x2c4, "ASMO-708");
                    CodePages.e(720, "DOS-720");
                    CodePages.e(0x2e1, "ibm737");
                    CodePages.e(0x307, "ibm775");
                    // Names follow no single case convention, e.g. ibm850 here beside IBM855 next,
                    // so comparing them against other text gives consistent results only when case
                    // is ignored.
                    CodePages.e(850, "ibm850");
                    CodePages.e(0x354, "ibm852");
                    CodePages.e(0x357, "IBM855");
                    CodePages.e(0x359, "ibm857");
                    CodePages.e(0x35a, "IBM00858");
                    CodePages.e(0x35c, "IBM860");
                    CodePages.e(0x35d, "ibm861");
                    CodePages.e(0x35e, "DOS-862");
                    CodePages.e(0x35f, "IBM863");
                    CodePages.e(0x360, "IBM864");
                    CodePages.e(0x361, "IBM865");
                    CodePages.e(0x362, "cp866");
                    CodePages.e(0x365, "ibm869");
                    CodePages.e(870, "IBM870");
                    CodePages.e(0x36a, "windows-874");
                    CodePages.e(0x36b, "cp875");
                    CodePages.e(0x3a4, "shift_jis");
                    CodePages.e(0x3a8, "gb2312");
                    CodePages.e(0x3b5, "ks_c_5601-1987");
                    CodePages.e(950, "big5");
                    CodePages.e(1026, "IBM1026");
                    CodePages.e(1047, "IBM01047");
                    CodePages.e(1140, "IBM01140");
                    CodePages.e(1141, "IBM01141");
                    CodePages.e(1142, "IBM01142");
                    CodePages.e(1143, "IBM01143");
                    CodePages.e(1144, "IBM01144");
                    CodePages.e(1145, "IBM01145");
                    CodePages.e(1146, "IBM01146");
                    CodePages.e(1147, "IBM01147");
                    CodePages.e(1148, "IBM01148");
                    CodePages.e(1149, "IBM01149");
                    CodePages.e(0x4b0, "utf-16");
                    CodePages.e(0x4b1, "unicodeFFFE");
                    CodePages.e(1250, "windows-1250");
                    CodePages.e(1251, "windows-1251");
                    CodePages.e(1252, "windows-1252");
                    CodePages.e(1253, "windows-1253");
                    CodePages.e(1254, "windows-1254");
                    CodePages.e(1255, "windows-1255");
                    CodePages.e(1256, "windows-1256");
                    CodePages.e(1257, "windows-1257");
                    CodePages.e(1258, "windows-1258");
                    CodePages.e(1361, "Johab");
                    CodePages.e(0x2710, "macintosh");
                    CodePages.e(0x2711, "x-mac-japanese");
                    CodePages.e(0x2712, "x-mac-chinesetrad");
                    CodePages.e(0x2713, "x-mac-korean");
                    CodePages.e(0x2714, "x-mac-arabic");
                    CodePages.e(0x2715, "x-mac-hebrew");
                    CodePages.e(0x2716, "x-mac-greek");
                    CodePages.e(0x2717, "x-mac-cyrillic");
                    CodePages.e(0x2718, "x-mac-chinesesimp");
                    CodePages.e(0x271a, "x-mac-romanian");
                    CodePages.e(0x2721, "x-mac-ukrainian");
                    CodePages.e(0x2725, "x-mac-thai");
                    CodePages.e(0x272d, "x-mac-ce");
                    CodePages.e(0x274f, "x-mac-icelandic");
                    CodePages.e(0x2751, "x-mac-turkish");
                    CodePages.e(0x2752, "x-mac-croatian");
                    CodePages.e(0x2ee0, "utf-32");
                    CodePages.e(0x2ee1, "utf-32BE");
                    CodePages.e(0x4e20, "x-Chinese_CNS");
                    CodePages.e(0x4e21, "x-cp20001");
                    CodePages.e(0x4e22, "x_Chinese-Eten");
                    CodePages.e(0x4e23, "x-cp20003");
                    CodePages.e(0x4e24, "x-cp20004");
                    CodePages.e(0x4e25, "x-cp20005");
                    // Insertion order does not follow numeric order here: 20261 and 20269 are
                    // added before 20108.
                    CodePages.e(20105, "x-IA5");
                    CodePages.e(20106, "x-IA5-German");
                    CodePages.e(20107, "x-IA5-Swedish");
                    CodePages.e(20261, "x-cp20261");
                    CodePages.e(20269, "x-cp20269");
                    CodePages.e(20108, "x-IA5-Norwegian");
                    CodePages.e(20127, "us-ascii");
                    CodePages.e(20273, "IBM273");
                    CodePages.e(20277, "IBM277");
                    CodePages.e(20278, "IBM278");
                    CodePages.e(20280, "IBM280");
                    CodePages.e(20284, "IBM284");
                    CodePages.e(20285, "IBM285");
                    CodePages.e(20290, "IBM290");
                    CodePages.e(20297, "IBM297");
                    CodePages.e(20420, "IBM420");
                    CodePages.e(20423, "IBM423");
                    CodePages.e(20424, "IBM424");
                    CodePages.e(20833, "x-EBCDIC-KoreanExtended");
                    CodePages.e(20838, "IBM-Thai");
                    CodePages.e(20866, "koi8-r");
                    CodePages.e(20871, "IBM871");
                    CodePages.e(20880, "IBM880");
                    CodePages.e(20905, "IBM905");
                    CodePages.e(20924, "IBM00924");
                    CodePages.e(20932, "EUC-JP");
                    CodePages.e(20936, "x-cp20936");
                    CodePages.e(20949, "x-cp20949");
                    CodePages.e(21025, "cp1025");
                    CodePages.e(21866, "koi8-u");
                    CodePages.e(0x6faf, "iso-8859-1");
                    CodePages.e(0x6fb0, "iso-8859-2");
                    CodePages.e(0x6fb1, "iso-8859-3");
                    CodePages.e(0x6fb2, "iso-8859-4");
                    CodePages.e(0x6fb3, "iso-8859-5");
                    CodePages.e(0x6fb4, "iso-8859-6");
                    CodePages.e(0x6fb5, "iso-8859-7");
                    CodePages.e(0x6fb6, "iso-8859-8");
                    CodePages.e(0x6fb7, "iso-8859-9");
                    CodePages.e(0x6fbb, "iso-8859-13");
                    CodePages.e(0x6fbd, "iso-8859-15");
                    CodePages.e(29001, "x-Europa");
                    CodePages.e(38598, "iso-8859-8-i");
                    // 50220 and 50222 both map to iso-2022-jp while 50221 maps to csISO2022JP, so
                    // looking up a key from the name iso-2022-jp has two answers.
                    CodePages.e(50220, "iso-2022-jp");
                    CodePages.e(50221, "csISO2022JP");
                    CodePages.e(50222, "iso-2022-jp");
                    CodePages.e(50225, "iso-2022-kr");
                    CodePages.e(50227, "x-cp50227");
                    // 51932 maps to euc-jp while 20932 maps to EUC-JP; a case-sensitive comparison
                    // treats these as different strings.
                    CodePages.e(51932, "euc-jp");
                    CodePages.e(51936, "EUC-CN");
                    CodePages.e(51949, "euc-kr");
                    // 54936 is inserted before 52936, another spot where order is not numeric.
                    CodePages.e(54936, "GB18030");
                    CodePages.e(52936, "hz-gb-2312");
                    CodePages.e(57002, "x-iscii-de");
                    CodePages.e(57003, "x-iscii-be");
                    CodePages.e(57004, "x-iscii-ta");
                    CodePages.e(57005, "x-iscii-te");
                    CodePages.e(57006, "x-iscii-as");
                    CodePages.e(57007, "x-iscii-or");
                    CodePages.e(57008, "x-iscii-ka");
                    CodePages.e(57009, "x-iscii-ma");
                    CodePages.e(57010, "x-iscii-gu");
                    CodePages.e(57011, "x-iscii-pa");
                    CodePages.e(0xfde8, "utf-7");
                    CodePages.e(0xfde9, "utf-8");
                }
            }
            finally
            {
                // Exit runs only if Enter acquired the lock, because Monitor.Exit on a monitor not
                // held by the thread throws SynchronizationLockException.
                if (lockTaken)
                {
                    Monitor.Exit(obj2);
                }
            }
        }
    }
}

/*
 * Twelve public flags, each a single distinct bit, which can be combined with OR and tested with
 * AND; each instance also creates eight pOO objects.
 */
namespace rno150J
{
    /// <summary>
    /// The capacities of the daemon configuration
    /// </summary>
    internal class XSM
    {
        private pOO firstSetting = new pOO();
        private pOO secondSetting = new pOO();
        private pOO thirdSetting = new pOO();
        private pOO fourthSetting = new pOO();
        private pOO fifthSetting = new pOO();
        private pOO sixthSetting = new pOO();
        private pOO seventhSetting = new pOO();
        private pOO eighthSetting = new pOO();

        /// <summary>
        /// Each flag is a different power of two, so v | H gives 5, and (5 &amp; H) != 0 tests for
        /// H.
        /// </summary>
        public static short v = 0x00001; // 0b00000001;

        public static short G = 0x00002; // 0b00000010;

        public static short H = 0x00004; // 0b00000100;

        public static short l = 0x00008; // 0b00001000;

        public static short e = 0x00010; // 0b00010000;

        public static short b = 0x00020; // 0b00100000;

        public static short q = 0x00040; // 0b01000000;

        public static short i = 0x00080; // 0b10000000;

        public static short m = 0x00100; // 0b0000000100000000

        public static short d = 0x00200; // 0b0000001000000000

        public static short w = 0x00400; // 0b0000010000000000

        /// <summary>
        /// Bits 0 to 11 are used, so all twelve flags together make 0xFFF (4095), which fits in a
        /// short.
        /// </summary>
        public static short S = 0x00800; // 0b0000100000000000
    }
}

/*
 * Wraps a block cipher with 8-byte sizes over the Block32 base, passing each block and the key
 * schedule to a helper, and adds three generic accessors that act only when two numeric arguments
 * match.
 */
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Codec {
    internal sealed class CipherTransform : Block32 {
        private KeySchedule keySchedule = new KeySchedule();

        /// <summary>
        /// Hands the IV, both sizes of 8, the mode and the padding to the base, then loads the key
        /// into the schedule.
        /// </summary>
        internal CipherTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) 
            : base(iv, 8, 8, mode, padding)
        {
            keySchedule.ႳႥ(key);
            cc = true;
            bt = true;
            bu = true;      
        }

        protected override void ProcessBlock() { NumberHelper.Ⴍ(bx, keySchedule); }

        static CipherTransform() {
            PacketCodec.RegisterResourceResolver();
        }

        /// <summary>
        /// Returns FeedbackSize only when first XOR second is 119, otherwise 0. The test holds at
        /// h=0 and fails at h=1, so the body runs at most once. For example, 100 and 19 give 119.
        /// </summary>
        internal static int GetFeedbackSize<T0>(T0 algorithm, short first, short second)
            where T0 : SymmetricAlgorithm
        {
            int i = 0;
            for (int h = 0; ((first ^ second) - 119 ^ h) == 0; h++)
                i = algorithm.FeedbackSize;
            return (i);
        }

        /// <summary>
        /// Sets the text only when the two arguments XOR to 74. A non-string text throws
        /// InvalidCastException.
        /// </summary>
        internal static void SetColumnText<T0, T1>(T0 column, T1 text, short first, char second) where T0 : ColumnHeader
            where T1 : class
        {
            for (int i = 0; ((second ^ first) - 74 ^ i) == 0; i++)
                column.Text = (string) ((object) text);
        }

        /// <summary>
        /// Uses the same single-pass check with 69, returning Height or 0.
        /// </summary>
        internal static int GetSizeHeight(ref Size size, int first, short second) {
            int i = 0;
            for (int h = 0; ((second ^ first) - 69 ^ h) == 0; h++)
                i = size.Height;
            return (i);
        }
    }
}

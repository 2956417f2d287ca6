/*
 * Decrypts data block by block with the AES engine, through the shared symmetric-transform base.
 * The constructor expands the key once and keeps only the round-key schedule for the direction
 * that ProcessBlock will run. CFB and OFB run the cipher forward even when decrypting, so those
 * modes keep and use the encryption path. The other modes use the inverse path. The static helpers
 * are thin wrappers over Windows Forms members.
 */
namespace Ciphers {
    using System;
    using System.Drawing;
    using System.Security;
    using System.Security.Cryptography;
    using System.Windows.Forms;

    internal sealed class CipherTransform2 : SymmetricTransformBase2 {
        private int rounds;
        /// <summary>
        /// Holds the 120-word round-key array and the block size that ProcessBlock passes to the
        /// engine.
        /// </summary>
        private SegmentDecoder.HashState keySchedule;

        internal CipherTransform2(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding) {
            keySchedule = new SegmentDecoder.HashState();
            keySchedule.Words = new uint[120];
            keySchedule.Length = AesEngine.BlockSize;
            rounds = 10;
            int block_size = blockSize;
            keySchedule.Length = block_size;
            // ExpandKey fills both schedules and returns the round count. Only the array stored in
            // keySchedule.Words is kept, and which one it is depends on this mode test, which must
            // match the one in ProcessBlock.
            if (Mode == CipherMode.CFB || Mode == CipherMode.OFB) {
                rounds = AesEngine.ExpandKey(key, blockSize, keySchedule.Words, new uint[120]);
            } else {
                rounds = AesEngine.ExpandKey(key, blockSize, new uint[120], keySchedule.Words);
            }
            ReuseEnabled = true;
            MultiBlockEnabled = true;
        }

        /// <summary>
        /// Works in place on InputBuffer, using the schedule and round count chosen in the
        /// constructor.
        /// </summary>
        protected override void ProcessBlock() {
            if (Mode == CipherMode.CFB || Mode == CipherMode.OFB) {
                AesEngine.EncryptBlock(InputBuffer, keySchedule.Words, rounds, keySchedule.Length);
            } else {
                AesEngine.DecryptBlock(InputBuffer, keySchedule.Words, rounds, keySchedule.Length);
            }
        }

        /// <summary>
        /// Runs once, before the class is first used.
        /// </summary>
        [SecuritySafeCritical]
        static CipherTransform2() {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static Graphics ExtractGraphics<T0>(T0 args, char check, short token) where T0 : PaintEventArgs {
            return args.Graphics;
        }

        [SecuritySafeCritical]
        internal static bool AreEqual<T0, T1>(T0 first, T1 second, int check, char token) {
            // object.Equals is true when both values are null, false when only one is null, and
            // otherwise defers to first.Equals. Value types are boxed here.
            return object.Equals((object)first, (object)second);
        }

        [SecuritySafeCritical]
        internal static void SetInitialDirectory<T0, T1>(T1 dialog, T0 directory, int check, short token) where T0 : class where T1 : FileDialog {
            // Throws InvalidCastException if directory is neither null nor a string.
            dialog.InitialDirectory = (string)(object)directory;
        }

        [SecuritySafeCritical]
        internal static string GetInitialDirectory<T0>(T0 dialog, short check, int token) where T0 : FileDialog {
            return dialog.InitialDirectory;
        }
    }
}

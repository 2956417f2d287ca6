/*
 * Implements the SHA-512 hash as a HashAlgorithm, taking input in pieces and returning a 64-byte
 * digest. HashCore copies bytes into a 128-byte buffer, counts message bits, and calls
 * ProcessBlock each time the buffer fills. ProcessBlock mixes the block into the eight HashState
 * words. HashFinal pads through PadAndProcess and writes out HashState big-endian. Initialize,
 * HashCore and HashFinal share the buffer, HashState and the state counters, so the last one run
 * decides what a later call sees.
 */
namespace Ciphers {
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Unlike HashState, which ProcessBlock updates, RoundConstants is static and shared by every
    /// instance; ProcessBlock reads one entry per round.
    /// </summary>
    internal class Sha512Managed : System.Security.Cryptography.HashAlgorithm {

        // Per FIPS 180-2, Section 4.2.3
        public static ulong[] RoundConstants;

        // Per FIPS 180-2, Section 5.3.5
        protected ulong[] HashState;

        /// <summary>
        /// Holds the block being filled; state.Offset is the next free index, and ProcessBlock runs
        /// and resets it to 0 once it reaches 128.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Offset, the two bit counters (Length high, Capacity low) and the IsFinal/IsOpen flags
        /// that HashCore and HashFinal check.
        /// </summary>
        private Md5Algorithm.BlockState state;

        [System.Security.SecuritySafeCritical]
        static Sha512Managed() {
            ResourceProvider.RegisterResourceResolver();
            // Exactly 80 entries, one per round of ProcessBlock's t loop; fewer would throw
            // IndexOutOfRangeException there.
            RoundConstants = new ulong[] {
                4794697086780616226ul, 8158064640168781261ul, 13096744586834688815ul, 16840607885511220156ul,
                4131703408338449720ul, 6480981068601479193ul, 10538285296894168987ul, 12329834152419229976ul,
                15566598209576043074ul, 1334009975649890238ul, 2608012711638119052ul, 6128411473006802146ul,
                8268148722764581231ul, 9286055187155687089ul, 11230858885718282805ul, 13951009754708518548ul,
                16472876342353939154ul, 17275323862435702243ul, 1135362057144423861ul, 2597628984639134821ul,
                3308224258029322869ul, 5365058923640841347ul, 6679025012923562964ul, 8573033837759648693ul,
                10970295158949994411ul, 12119686244451234320ul, 12683024718118986047ul, 13788192230050041572ul,
                14330467153632333762ul, 15395433587784984357ul, 489312712824947311ul, 1452737877330783856ul,
                2861767655752347644ul, 3322285676063803686ul, 5560940570517711597ul, 5996557281743188959ul,
                7280758554555802590ul, 8532644243296465576ul, 9350256976987008742ul, 10552545826968843579ul,
                11727347734174303076ul, 12113106623233404929ul, 14000437183269869457ul, 14369950271660146224ul,
                15101387698204529176ul, 15463397548674623760ul, 17586052441742319658ul, 1182934255886127544ul,
                1847814050463011016ul, 2177327727835720531ul, 2830643537854262169ul, 3796741975233480872ul,
                4115178125766777443ul, 5681478168544905931ul, 6601373596472566643ul, 7507060721942968483ul,
                8399075790359081724ul, 8693463985226723168ul, 9568029438360202098ul, 10144078919501101548ul,
                10430055236837252648ul, 11840083180663258601ul, 13761210420658862357ul, 14299343276471374635ul,
                14566680578165727644ul, 15097957966210449927ul, 16922976911328602910ul, 17689382322260857208ul,
                500013540394364858ul, 748580250866718886ul, 1242879168328830382ul, 1977374033974150939ul,
                2944078676154940804ul, 3659926193048069267ul, 4368137639120453308ul, 4836135668995329356ul,
                5532061633213252278ul, 6448918945643986474ul, 6902733635092675308ul, 7801388544844847127ul
            };
        }

        //
        // public constructors
        //

        public Sha512Managed() {
            // HashState starts as eight zeros until Initialize loads the starting words.
            state = new Md5Algorithm.BlockState();
            HashState = new ulong[8];
            state.Offset = 0;
            buffer = new byte[8 * 16];
            state.Length = 0;
            state.Capacity = 0;
            state.IsFinal = false;
            state.IsOpen = false;

            // sizeValue and state are not re-initialized in the reinitialize function/method
            HashSizeValue = 512;

            try {
                Sha224Core.InitializeHash<HashAlgorithm>(this, '÷', 145);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Copies element by element, so the target keeps its own arrays; both buffers are 128
        /// bytes and both HashState arrays hold 8 words, as the constructor makes them.
        /// </summary>
        protected void CopyStateTo(Sha512Managed target) {
            for (int i = 0; i < HashState.Length; i++) {
                target.HashState[i] = HashState[i];
            }

            for (int i = 0; i < buffer.Length; i++) {
                target.buffer[i] = buffer[i];
            }


            target.state.Offset = state.Offset;
            target.state.Length = state.Length;
            target.state.Capacity = state.Capacity;
            target.state.IsFinal = state.IsFinal;
            target.state.IsOpen = state.IsOpen;
        }

        /// <summary>
        /// The copy goes through the full constructor first, then has all hashing state
        /// overwritten, so it can continue hashing from exactly where this instance stands.
        /// </summary>
        public virtual object Clone() {
            Sha512Managed copy = new Sha512Managed();
            this.CopyStateTo(copy);
            return copy;
        }

        /// <summary>
        /// Resets both the chaining words and every counter and flag, so an instance can be reused
        /// after HashFinal; buffer bytes are left as they are, because Offset 0 means they get
        /// overwritten.
        /// </summary>
        public override void Initialize() {
            HashState[0] = 0x6a09e667f3bcc908;
            HashState[1] = 0xbb67ae8584caa73b;
            HashState[2] = 0x3c6ef372fe94f82b;
            HashState[3] = 0xa54ff53a5f1d36f1;
            HashState[4] = 0x510e527fade682d1;
            HashState[5] = 0x9b05688c2b3e6c1f;
            HashState[6] = 0x1f83d9abfb41bd6b;
            HashState[7] = 0x5be0cd19137e2179;

            state.Capacity = 0;
            state.Length = 0;
            state.Offset = 0;
            state.IsFinal = false;
            state.IsOpen = false;
        }

        /// <summary>
        /// Callers pass shifts from 1 to 61; the two halves cover disjoint bits, so OR joins them.
        /// </summary>
        private ulong RotateRight(ulong value, int bits) {
            return (value >> bits | value << (64 - bits));
        }

        protected override byte[] HashFinal() {
            // A second HashFinal without Initialize skips padding and just re-emits the stored
            // HashState.
            if (!state.IsFinal) {
                this.PadAndProcess();

                // After padding the buffer still holds message bytes, so it is cleared before the
                // counters are reset.
                for (int i = 0; i < buffer.Length; i++) {
                    buffer[i] = 0;
                }

                state.Capacity = 0;
                state.Length = 0;
                state.IsFinal = true;
            }

            HashValue = new byte[HashSizeValue / 8];

            for (int i = 0; i < HashValue.Length; i++) {
                // Big-endian output: byte i takes word i/8, shifted by (7 - i%8)*8 bits; for i = 9
                // that is word 1 shifted by 48, its second-highest byte.
                HashValue[i] = (byte)(HashState[i >> 3] >> ((7 - (i & 7)) << 3));
            }

            return HashValue;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize) {
            if (array == null) {
                throw new ArgumentNullException(SR.Format(SR.ArgumentNull_Array));
            }

            // Processes cbSize bytes; a count of zero or less runs no iteration. Once IsOpen is
            // set, the loop stops at once and the rest of the input is not read.
            while (--cbSize >= 0 && !state.IsOpen) {
                buffer[state.Offset++] = array[ibStart++];
                // Capacity counts bits, eight per byte; reading zero after the add means it
                // wrapped, so the carry goes into Length, and if Length wraps too IsOpen is set.
                state.Capacity += 8;

                if (state.Capacity == 0) {
                    state.Length++;

                    if (state.Length == 0) {
                        state.IsOpen = true;
                    }
                }

                if (state.Offset == 128) {
                    this.ProcessBlock();
                }
            }
        }

        // Do the SHA-512 transformation on one 1024-bit chunk
        private void ProcessBlock() {
            ulong[] words = new ulong[80];
            ulong maj, temp2, sigma1, ch, temp1, a, b, c, d, e, f, g, h;
            int t;

            for (t = 0; t < 16; t++) {
                // Reads eight buffer bytes as one big-endian word; bytes 01 02 … 08 give
                // 0x0102030405060708.
                words[t] = (ulong)(buffer[t * 8]) << 56 & 0xff00000000000000 |
                           (ulong)(buffer[t * 8 + 1]) << 48 & 0x00ff000000000000 |
                           (ulong)(buffer[t * 8 + 2]) << 40 & 0x0000ff0000000000 |
                           (ulong)(buffer[t * 8 + 3]) << 32 & 0x000000ff00000000 |
                           (ulong)(buffer[t * 8 + 4]) << 24 & 0x00000000ff000000 |
                           (ulong)(buffer[t * 8 + 5]) << 16 & 0x0000000000ff0000 |
                           (ulong)(buffer[t * 8 + 6]) << 8 & 0x000000000000ff00 |
                           (ulong)(buffer[t * 8 + 7]) & 0x00000000000000ff;
            }

            for (t = 16; t < 80; t++) {
                // d and e serve here as the two schedule temporaries, before being loaded from
                // HashState below.
                d = RotateRight(words[t - 15], 1) ^ RotateRight(words[t - 15], 8) ^ (words[t - 15] >> 7);
                e = RotateRight(words[t - 2], 19) ^ RotateRight(words[t - 2], 61) ^ (words[t - 2] >> 6);
                words[t] = words[t - 16] + d + words[t - 7] + e;
            }

            a = HashState[0]; b = HashState[1];
            c = HashState[2]; d = HashState[3];
            e = HashState[4]; f = HashState[5];
            g = HashState[6]; h = HashState[7];

            for (t = 0; t < 80; t++) {
                // temp1 first holds the rotation mix of a, is used in temp2, and is then reused
                // for the e-side sum.
                temp1 = RotateRight(a, 28) ^ RotateRight(a, 34) ^ RotateRight(a, 39);
                maj = a & b ^ a & c ^ b & c;
                temp2 = temp1 + maj;
                sigma1 = RotateRight(e, 14) ^ RotateRight(e, 18) ^ RotateRight(e, 41);
                ch = e & f ^ ~e & g;
                temp1 = sigma1 + ch + h + RoundConstants[t] + words[t];
                // The shift runs from h down to a so that each variable is read before it is
                // overwritten.
                h = g;
                g = f;
                f = e;
                e = d + temp1;
                d = c;
                c = b;
                b = a;
                a = temp1 + temp2;
            }

            HashState[0] += a;
            HashState[1] += b;
            HashState[2] += c;
            HashState[3] += d;
            HashState[4] += e;
            HashState[5] += f;
            HashState[6] += g;
            HashState[7] += h;

            // Marks the buffer as empty so HashCore refills it from index 0.
            state.Offset = 0;
        }

        // SHA-512 padding and final transformation
        private void PadAndProcess() {
            // The 0x80 byte plus the 16-byte length need 17 bytes, so from Offset 112 on they
            // cannot fit. At Offset 112, for example, 0x80 goes to 112, zeros fill 113..127, that
            // block is processed, and a second block of zeros up to 112 takes the length.
            if (state.Offset > 111) {
                buffer[state.Offset++] = 0x80;
                while (state.Offset < 128) buffer[state.Offset++] = 0x00;
                this.ProcessBlock();
                while (state.Offset < 112) buffer[state.Offset++] = 0x00;
            }
            else {
                // At Offset 5, for example, 0x80 goes to index 5 and zeros fill 6..111.
                buffer[state.Offset++] = 0x80;
                while (state.Offset < 112) buffer[state.Offset++] = 0x00;
            }
            // The bit count is stored as a 128-bit big-endian number: Length fills bytes 112..119
            // and Capacity fills 120..127. For a 3-byte message, Capacity is 24, so only
            // buffer[127] is nonzero, at 24.
            buffer[112] = (byte)(state.Length >> 56);
            buffer[113] = (byte)(state.Length >> 48);
            buffer[114] = (byte)(state.Length >> 40);
            buffer[115] = (byte)(state.Length >> 32);
            buffer[116] = (byte)(state.Length >> 24);
            buffer[117] = (byte)(state.Length >> 16);
            buffer[118] = (byte)(state.Length >> 8);
            buffer[119] = (byte)(state.Length);
            buffer[120] = (byte)(state.Capacity >> 56);
            buffer[121] = (byte)(state.Capacity >> 48);
            buffer[122] = (byte)(state.Capacity >> 40);
            buffer[123] = (byte)(state.Capacity >> 32);
            buffer[124] = (byte)(state.Capacity >> 24);
            buffer[125] = (byte)(state.Capacity >> 16);
            buffer[126] = (byte)(state.Capacity >> 8);
            buffer[127] = (byte)(state.Capacity);

            this.ProcessBlock();
        }
    }
}

/*
 * Computes a running 32-bit table-driven checksum over bytes fed in through two Update overloads,
 * and reports it either as a number or as four bytes, most significant first. A 256-entry lookup
 * table is shared by all instances: the static constructor allocates and fills it, and each
 * instance constructor fills it again with the same constants. Each instance keeps its own crc
 * field, which starts at zero and after every completed Update holds the finished, bit-inverted
 * value. Because of that, Update calls can be chained in any split, and GetValue or GetBytes may
 * be called at any point without ending the computation.
 */
namespace welleFen
{
	#pragma warning disable 1591
	/**
		* The Crc32 class computes checksum for an input bytes.
		*
		*/
    internal sealed class Crc32 : Cja
    {
        /// <summary>
        /// All 32 bits are set, so an XOR with it flips every bit of crc. It is a static field that
        /// is not readonly, so changing it affects every instance and would make checksums computed
        /// before and after the change disagree.
        /// </summary>
        internal static uint XorMask = 4294967295u;
        /// <summary>
        /// Shared by all instances and allocated once with 256 entries, so any index masked with
        /// 255 lands on a valid entry.
        /// </summary>
        private static uint[] table;
        /// <summary>
        /// Writes entries 0 to 255 in order by post-incrementing index. It needs table to be
        /// allocated already, which the static constructor does before its first call. Because it
        /// assigns fixed constants, calling it again rewrites the same values.
        /// </summary>
        private static void FillTable()
        {
            int index;

            index = 0;
            {
                // Entry 0 is zero, so when the incoming byte equals the low byte of crc the step
                // reduces to crc shifted right by 8.
                table[index++] = 0;
                table[index++] = 1996959894u;
                table[index++] = 3993919788u;
                table[index++] = 2567524794u;
                table[index++] = 124634137u;
                table[index++] = 1886057615u;
                table[index++] = 3915621685u;
                table[index++] = 2657392035u;
                table[index++] = 249268274u;
                table[index++] = 2044508324u;
                table[index++] = 3772115230u;
                table[index++] = 2547177864u;
                table[index++] = 162941995u;
                table[index++] = 2125561021u;
                table[index++] = 3887607047u;
                table[index++] = 2428444049u;
                table[index++] = 498536548u;
                table[index++] = 1789927666u;
                table[index++] = 4089016648u;
                table[index++] = 2227061214u;
                table[index++] = 450548861u;
                table[index++] = 1843258603u;
                table[index++] = 4107580753u;
                table[index++] = 2211677639u;
                table[index++] = 325883990u;
                table[index++] = 1684777152u;
                table[index++] = 4251122042u;
                table[index++] = 2321926636u;
                table[index++] = 335633487u;
                table[index++] = 1661365465u;
                table[index++] = 4195302755u;
                table[index++] = 2366115317u;
                table[index++] = 997073096u;
                table[index++] = 1281953886u;
                table[index++] = 3579855332u;
                table[index++] = 2724688242u;
                table[index++] = 1006888145u;
                table[index++] = 1258607687u;
                table[index++] = 3524101629u;
                table[index++] = 2768942443u;
                table[index++] = 901097722u;
                table[index++] = 1119000684u;
                table[index++] = 3686517206u;
                table[index++] = 2898065728u;
                table[index++] = 853044451u;
                table[index++] = 1172266101u;
                table[index++] = 3705015759u;
                table[index++] = 2882616665u;
                table[index++] = 651767980u;
                table[index++] = 1373503546u;
                table[index++] = 3369554304u;
                table[index++] = 3218104598u;
                table[index++] = 565507253u;
                table[index++] = 1454621731u;
                table[index++] = 3485111705u;
                table[index++] = 3099436303u;
                table[index++] = 671266974u;
                table[index++] = 1594198024u;
                table[index++] = 3322730930u;
                table[index++] = 2970347812u;
                table[index++] = 795835527u;
                table[index++] = 1483230225u;
                table[index++] = 3244367275u;
                table[index++] = 3060149565u;
                table[index++] = 1994146192u;
                table[index++] = 31158534u;
                table[index++] = 2563907772u;
                table[index++] = 4023717930u;
                table[index++] = 1907459465u;
                table[index++] = 112637215u;
                table[index++] = 2680153253u;
                table[index++] = 3904427059u;
                table[index++] = 2013776290u;
                table[index++] = 251722036u;
                table[index++] = 2517215374u;
                table[index++] = 3775830040u;
                table[index++] = 2137656763u;
                table[index++] = 141376813u;
                table[index++] = 2439277719u;
                table[index++] = 3865271297u;
                table[index++] = 1802195444u;
                table[index++] = 476864866u;
                table[index++] = 2238001368u;
                table[index++] = 4066508878u;
                table[index++] = 1812370925u;
                table[index++] = 453092731u;
                table[index++] = 2181625025u;
                table[index++] = 4111451223u;
                table[index++] = 1706088902u;
                table[index++] = 314042704u;
                table[index++] = 2344532202u;
                table[index++] = 4240017532u;
                table[index++] = 1658658271u;
                table[index++] = 366619977u;
                table[index++] = 2362670323u;
                table[index++] = 4224994405u;
                table[index++] = 1303535960u;
                table[index++] = 984961486u;
                table[index++] = 2747007092u;
                table[index++] = 3569037538u;
                table[index++] = 1256170817u;
                table[index++] = 1037604311u;
                table[index++] = 2765210733u;
                table[index++] = 3554079995u;
                table[index++] = 1131014506u;
                table[index++] = 879679996u;
                table[index++] = 2909243462u;
                table[index++] = 3663771856u;
                table[index++] = 1141124467u;
                table[index++] = 855842277u;
                table[index++] = 2852801631u;
                table[index++] = 3708648649u;
                table[index++] = 1342533948u;
                table[index++] = 654459306u;
                table[index++] = 3188396048u;
                table[index++] = 3373015174u;
                table[index++] = 1466479909u;
                table[index++] = 544179635u;
                table[index++] = 3110523913u;
                table[index++] = 3462522015u;
                table[index++] = 1591671054u;
                table[index++] = 702138776u;
                table[index++] = 2966460450u;
                table[index++] = 3352799412u;
                table[index++] = 1504918807u;
                table[index++] = 783551873u;
                table[index++] = 3082640443u;
                table[index++] = 3233442989u;
                table[index++] = 3988292384u;
                table[index++] = 2596254646u;
                table[index++] = 62317068u;
                table[index++] = 1957810842u;
                table[index++] = 3939845945u;
                table[index++] = 2647816111u;
                table[index++] = 81470997u;
                table[index++] = 1943803523u;
                table[index++] = 3814918930u;
                table[index++] = 2489596804u;
                table[index++] = 225274430u;
                table[index++] = 2053790376u;
                table[index++] = 3826175755u;
                table[index++] = 2466906013u;
                table[index++] = 167816743u;
                table[index++] = 2097651377u;
                table[index++] = 4027552580u;
                table[index++] = 2265490386u;
                table[index++] = 503444072u;
                table[index++] = 1762050814u;
                table[index++] = 4150417245u;
                table[index++] = 2154129355u;
                table[index++] = 426522225u;
                table[index++] = 1852507879u;
                table[index++] = 4275313526u;
                table[index++] = 2312317920u;
                table[index++] = 282753626u;
                table[index++] = 1742555852u;
                table[index++] = 4189708143u;
                table[index++] = 2394877945u;
                table[index++] = 397917763u;
                table[index++] = 1622183637u;
                table[index++] = 3604390888u;
                table[index++] = 2714866558u;
                table[index++] = 953729732u;
                table[index++] = 1340076626u;
                table[index++] = 3518719985u;
                table[index++] = 2797360999u;
                table[index++] = 1068828381u;
                table[index++] = 1219638859u;
                table[index++] = 3624741850u;
                table[index++] = 2936675148u;
                table[index++] = 906185462u;
                table[index++] = 1090812512u;
                table[index++] = 3747672003u;
                table[index++] = 2825379669u;
                table[index++] = 829329135u;
                table[index++] = 1181335161u;
                table[index++] = 3412177804u;
                table[index++] = 3160834842u;
                table[index++] = 628085408u;
                table[index++] = 1382605366u;
                table[index++] = 3423369109u;
                table[index++] = 3138078467u;
                table[index++] = 570562233u;
                table[index++] = 1426400815u;
                table[index++] = 3317316542u;
                table[index++] = 2998733608u;
                table[index++] = 733239954u;
                table[index++] = 1555261956u;
                table[index++] = 3268935591u;
                table[index++] = 3050360625u;
                table[index++] = 752459403u;
                table[index++] = 1541320221u;
                table[index++] = 2607071920u;
                table[index++] = 3965973030u;
                table[index++] = 1969922972u;
                table[index++] = 40735498u;
                table[index++] = 2617837225u;
                table[index++] = 3943577151u;
                table[index++] = 1913087877u;
                table[index++] = 83908371u;
                table[index++] = 2512341634u;
                table[index++] = 3803740692u;
                table[index++] = 2075208622u;
                table[index++] = 213261112u;
                table[index++] = 2463272603u;
                table[index++] = 3855990285u;
                table[index++] = 2094854071u;
                table[index++] = 198958881u;
                table[index++] = 2262029012u;
                table[index++] = 4057260610u;
                table[index++] = 1759359992u;
                table[index++] = 534414190u;
                table[index++] = 2176718541u;
                table[index++] = 4139329115u;
                table[index++] = 1873836001u;
                table[index++] = 414664567u;
                table[index++] = 2282248934u;
                table[index++] = 4279200368u;
                table[index++] = 1711684554u;
                table[index++] = 285281116u;
                table[index++] = 2405801727u;
                table[index++] = 4167216745u;
                table[index++] = 1634467795u;
                table[index++] = 376229701u;
                table[index++] = 2685067896u;
                table[index++] = 3608007406u;
                table[index++] = 1308918612u;
                table[index++] = 956543938u;
                table[index++] = 2808555105u;
                table[index++] = 3495958263u;
                table[index++] = 1231636301u;
                table[index++] = 1047427035u;
                table[index++] = 2932959818u;
                table[index++] = 3654703836u;
                table[index++] = 1088359270u;
                table[index++] = 936918000u;
                table[index++] = 2847714899u;
                table[index++] = 3736837829u;
                table[index++] = 1202900863u;
                table[index++] = 817233897u;
                table[index++] = 3183342108u;
                table[index++] = 3401237130u;
                table[index++] = 1404277552u;
                table[index++] = 615818150u;
                table[index++] = 3134207493u;
                table[index++] = 3453421203u;
                table[index++] = 1423857449u;
                table[index++] = 601450431u;
                table[index++] = 3009837614u;
                table[index++] = 3294710456u;
                table[index++] = 1567103746u;
                table[index++] = 711928724u;
                table[index++] = 3020668471u;
                table[index++] = 3272380065u;
                table[index++] = 1510334235u;
                table[index++] = 755167117u;
            }
        }
        /// <summary>
        /// Runs once before the type is first used, so table is allocated and filled before any
        /// instance constructor or Update reads it.
        /// </summary>
        static Crc32()
        {
            // The length 256 matches the & 255 mask in both Update overloads, so a lookup index
            // never runs past the end.
            table = new uint[256];
            {
                FillTable();
            }
        }

        #pragma warning restore 1591
        /// <summary>
        /// Stores the finished checksum, not the inverted working value. Zero is the checksum with
        /// no bytes fed in, so GetValue on a new instance returns 0.
        /// </summary>
        private uint crc = 0;

        /// <summary>
        /// Refills the shared table on each construction. The static constructor has already
        /// allocated it, and the same constants are written, so other instances see no change in
        /// the values they use.
        /// </summary>
        public Crc32()
        {
            {
                FillTable();
            }
        }

        /// <summary>
        /// The GetValue returns computed checksum for current bytes.
        /// </summary>
        /// <returns>
        /// The computed checksum for current bytes.
        /// </returns>
        public long GetValue()
        {
        // Widening the uint to long keeps the result non-negative, in the range 0 to 4294967295.
        // For example, a crc of 4294967295 comes back as 4294967295 rather than -1.
        long value = crc;
            return value;
        }

        /// <summary>
        /// The Update computes checksum for a byte b.
        /// </summary>
        /// <param name="b">
        /// input byte to compute the checksum.
        /// </param>
        public void Update(int b)
        {
            {
                // Undoes the inversion stored by the previous call, so the lookup works on the
                // running inverted value. For a new instance, 0 becomes 4294967295 here.
                crc = crc ^ XorMask;
                // Do a simplified calc using a table lookup
                crc = table[((int)crc ^ b) & 255] ^ (crc >> 8);
                // Re-inverts so that crc once more holds a finished value. Since the index is
                // masked with 255, only the low 8 bits of b count: b = 321 gives the same result
                // as b = 65, and b = -1 the same as 255.
                crc = crc ^ XorMask;
            }
        }

        /// <summary>
        /// The Update computes checksum for ranges of bytes each time
        /// the method is invoked.
        /// </summary>
        /// <param name="buffer">
        /// A byte buffer containing input bytes.
        /// </param>
        /// <param name="offset">
        /// A starting point for the byte buffer to be
        /// computed checksum for.
        /// </param>
        /// <param name="count">
        /// A number of bytes from a starting point to compute checksum for.
        /// </param>
        public void Update(byte[] buffer, int offset, int count)
        {
            {
                // Same inversion as the single-byte overload, but done once per call instead of
                // once per byte. As a result, feeding the same bytes one at a time, or in ranges
                // split anywhere, gives the same checksum.
                crc = crc ^ XorMask;
                // The post-decrement tests the old value, so exactly count bytes are read. With a
                // zero or negative count the loop is skipped and the two XORs cancel, leaving crc
                // unchanged; buffer is then never indexed, so even a null buffer passes.
                while (count-- > 0)
                {
                    // Each step XORs the next byte into the low byte of crc to pick a table entry,
                    // then XORs that entry with crc shifted right by 8. offset advances by one per
                    // byte. If offset + count passes the end of buffer, the indexer throws
                    // IndexOutOfRangeException. At that point the earlier bytes are already folded
                    // in, and crc is left in its inverted working state.
                    crc = table[((int)crc ^ buffer[offset++]) & 255] ^ ((crc >> 8) & 16777215);
                }

                // Re-inverts so the stored value is the finished checksum again, matching what the
                // single-byte overload leaves behind.
                crc = crc ^ XorMask;
            }
        }

        /// <summary>
        /// <p>This method returns the computed CRC32 checksum </p>.
        /// </summary>
        /// <returns>the computed CRC32 checksum</returns>
        public byte[] GetBytes()
        {
            // Reads through GetValue, so the bytes always encode the same number that GetValue
            // reports.
            long value = this.GetValue();
            // Always four bytes, one per 8 bits of the 32-bit checksum; the upper half of the long
            // is zero and is not written.
            byte[] bytes = new byte[4];
            int i = 0;
            // The loop writes indexes 0 to 3, most significant byte first.
            while (i < 4)
            {
                // Subtraction binds tighter than >>, so the shift amount is 24 - 8 * i: 24, 16, 8
                // and then 0. For example, with value 305419896 (hex 12345678), the bytes come out
                // as hex 12, 34, 56 and 78. The & 255 drops the higher bits that each shift leaves
                // above the byte being taken.
                bytes[i] = (byte)((value >> 24 - 8 * i) & 255);
                i++;
            }

            // A fresh array is built on every call, so a caller may change the returned bytes
            // without affecting the checksum or any later result.
            byte[] result = bytes;
            return result;
        }
    }
}

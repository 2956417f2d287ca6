/*
 * Keeps a running 32-bit checksum, using a 256-entry lookup table held in a static field and
 * shared by every instance. K folds in one value and fL folds in a run of bytes. IS reads the
 * current value, and IW renders it as four bytes with the most significant first. The state lives
 * in crc, which starts at 0. Each update XORs crc with p on entry and again on exit, so the exit
 * of one call is undone by the entry of the next and calls chain over successive chunks.
 */
namespace reo150g
{
	sealed class Pot : Pov
	{
		/// <summary>
		/// Mask XORed before and after every update. It is a mutable static, so changing it alters
		/// the results of every instance.
		/// </summary>
		static internal uint p = 0xffffffff;
		/// <summary>
		/// Indexed by the low byte of crc XOR the input byte. Every entry is written by FillTable.
		/// </summary>
		static uint[] table = new uint[256];

		/// <summary>
		/// Writes entries 0 through 255 in order through a post-incremented cursor, one statement
		/// per entry.
		/// </summary>
		static void FillTable()
		{
      int i = 0;
			table[i++] = 0;
			table[i++] = 0x77073096;
			table[i++] = 0xEE0E612C;
			table[i++] = 0x990951BA;
			table[i++] = 0x076DC419;
			table[i++] = 0x706AF48F;
			table[i++] = 0xE963A535;
			table[i++] = 0x9E6495A3;
			table[i++] = 0x0eDB8832;
			table[i++] = 0x79DCB8A4;
			table[i++] = 0xE0D5E91E;
			table[i++] = 0x97D2D988;
			table[i++] = 0x09B64C2B;
			table[i++] = 0x7EB17CBD;
			table[i++] = 0xE7B82D07;
			table[i++] = 0x90BF1D91;
			table[i++] = 0x1DB71064;
			table[i++] = 0x6AB020F2;
			table[i++] = 0xF3B97148;
			table[i++] = 0x84BE41DE;
			table[i++] = 0x1ADAD47D;
			table[i++] = 0x6DDDE4EB;
			table[i++] = 0xF4D4B551;
			table[i++] = 0x83D385C7;
			table[i++] = 0x136C9856;
			table[i++] = 0x646BA8C0;
			table[i++] = 0xFD62F97A;
			table[i++] = 0x8A65C9EC;
			table[i++] = 0x14015C4F;
			table[i++] = 0x63066CD9;
			table[i++] = 0xFA0F3D63;
			table[i++] = 0x8D080DF5;
			table[i++] = 0x3B6E20C8;
			table[i++] = 0x4C69105E;
			table[i++] = 0xD56041E4;
			table[i++] = 0xA2677172;
			table[i++] = 0x3C03E4D1;
			table[i++] = 0x4B04D447;
			table[i++] = 0xD20D85FD;
			table[i++] = 0xA50AB56B;
			table[i++] = 0x35B5A8FA;
			table[i++] = 0x42B2986C;
			table[i++] = 0xDBBBC9D6;
			table[i++] = 0xACBCF940;
			table[i++] = 0x32D86CE3;
			table[i++] = 0x45DF5C75;
			table[i++] = 0xDCD60DCF;
			table[i++] = 0xABD13D59;
			table[i++] = 0x26D930AC;
			table[i++] = 0x51DE003A;
			table[i++] = 0xC8D75180;
			table[i++] = 0xBFD06116;
			table[i++] = 0x21B4F4B5;
			table[i++] = 0x56B3C423;
			table[i++] = 0xCFBA9599;
			table[i++] = 0xB8BDA50F;
			table[i++] = 0x2802B89E;
			table[i++] = 0x5F058808;
			table[i++] = 0xC60CD9B2;
			table[i++] = 0xB10BE924;
			table[i++] = 0x2F6F7C87;
			table[i++] = 0x58684C11;
			table[i++] = 0xC1611DAB;
			table[i++] = 0xB6662D3D;
			table[i++] = 0x76DC4190;
			table[i++] = 0x01DB7106;
			table[i++] = 0x98D220BC;
			table[i++] = 0xEFD5102A;
			table[i++] = 0x71B18589;
			table[i++] = 0x06B6B51F;
			table[i++] = 0x9FBFE4A5;
			table[i++] = 0xE8B8D433;
			table[i++] = 0x7807C9A2;
			table[i++] = 0x0F00F934;
			table[i++] = 0x9609A88E;
			table[i++] = 0xE10E9818;
			table[i++] = 0x7F6A0DBB;
			table[i++] = 0x086D3D2D;
			table[i++] = 0x91646C97;
			table[i++] = 0xE6635C01;
			table[i++] = 0x6B6B51F4;
			table[i++] = 0x1C6C6162;
			table[i++] = 0x856530D8;
			table[i++] = 0xF262004E;
			table[i++] = 0x6C0695ED;
			table[i++] = 0x1B01A57B;
			table[i++] = 0x8208F4C1;
			table[i++] = 0xF50FC457;
			table[i++] = 0x65B0D9C6;
			table[i++] = 0x12B7E950;
			table[i++] = 0x8BBEB8EA;
			table[i++] = 0xFCB9887C;
			table[i++] = 0x62DD1DDF;
			table[i++] = 0x15DA2D49;
			table[i++] = 0x8CD37CF3;
			table[i++] = 0xFBD44C65;
			table[i++] = 0x4DB26158;
			table[i++] = 0x3AB551CE;
			table[i++] = 0xA3BC0074;
			table[i++] = 0xD4BB30E2;
			table[i++] = 0x4ADFA541;
			table[i++] = 0x3DD895D7;
			table[i++] = 0xA4D1C46D;
			table[i++] = 0xD3D6F4FB;
			table[i++] = 0x4369E96A;
			table[i++] = 0x346ED9FC;
			table[i++] = 0xAD678846;
			table[i++] = 0xDA60B8D0;
			table[i++] = 0x44042D73;
			table[i++] = 0x33031DE5;
			table[i++] = 0xAA0A4C5F;
			table[i++] = 0xDD0D7CC9;
			table[i++] = 0x5005713C;
			table[i++] = 0x270241AA;
			table[i++] = 0xBE0B1010;
			table[i++] = 0xC90C2086;
			table[i++] = 0x5768B525;
			table[i++] = 0x206F85B3;
			table[i++] = 0xB966D409;
			table[i++] = 0xCE61E49F;
			table[i++] = 0x5EDEF90E;
			table[i++] = 0x29D9C998;
			table[i++] = 0xB0D09822;
			table[i++] = 0xC7D7A8B4;
			table[i++] = 0x59B33D17;
			table[i++] = 0x2EB40D81;
			table[i++] = 0xB7BD5C3B;
			table[i++] = 0xC0BA6CAD;
			table[i++] = 0xEDB88320;
			table[i++] = 0x9ABFB3B6;
			table[i++] = 0x03B6E20C;
			table[i++] = 0x74B1D29A;
			table[i++] = 0xEAD54739;
			table[i++] = 0x9DD277AF;
			table[i++] = 0x04DB2615;
			table[i++] = 0x73DC1683;
			table[i++] = 0xE3630B12;
			table[i++] = 0x94643B84;
			table[i++] = 0x0D6D6A3E;
			table[i++] = 0x7A6A5AA8;
			table[i++] = 0xE40ECF0B;
			table[i++] = 0x9309FF9D;
			table[i++] = 0x0A00AE27;
			table[i++] = 0x7D079EB1;
			table[i++] = 0xF00F9344;
			table[i++] = 0x8708A3D2;
			table[i++] = 0x1E01F268;
			table[i++] = 0x6906C2FE;
			table[i++] = 0xF762575D;
			table[i++] = 0x806567CB;
			table[i++] = 0x196C3671;
			table[i++] = 0x6E6B06E7;
			table[i++] = 0xFED41B76;
			table[i++] = 0x89D32BE0;
			table[i++] = 0x10DA7A5A;
			table[i++] = 0x67DD4ACC;
			table[i++] = 0xF9B9DF6F;
			table[i++] = 0x8EBEEFF9;
			table[i++] = 0x17B7BE43;
			table[i++] = 0x60B08ED5;
			table[i++] = 0xD6D6A3E8;
			table[i++] = 0xA1D1937E;
			table[i++] = 0x38D8C2C4;
			table[i++] = 0x4FDFF252;
			table[i++] = 0xD1BB67F1;
			table[i++] = 0xA6BC5767;
			table[i++] = 0x3FB506DD;
			table[i++] = 0x48B2364B;
			table[i++] = 0xD80D2BDA;
			table[i++] = 0xAF0A1B4C;
			table[i++] = 0x36034AF6;
			table[i++] = 0x41047A60;
			table[i++] = 0xDF60EFC3;
			table[i++] = 0xA867DF55;
			table[i++] = 0x316E8EEF;
			table[i++] = 0x4669BE79;
			table[i++] = 0xCB61B38C;
			table[i++] = 0xBC66831A;
			table[i++] = 0x256FD2A0;
			table[i++] = 0x5268E236;
			table[i++] = 0xCC0C7795;
			table[i++] = 0xBB0B4703;
			table[i++] = 0x220216B9;
			table[i++] = 0x5505262F;
			table[i++] = 0xC5BA3BBE;
			table[i++] = 0xB2BD0B28;
			table[i++] = 0x2BB45A92;
			table[i++] = 0x5CB36A04;
			table[i++] = 0xC2D7FFA7;
			table[i++] = 0xB5D0CF31;
			table[i++] = 0x2CD99E8B;
			table[i++] = 0x5BDEAE1D;
			table[i++] = 0x9B64C2B0;
			table[i++] = 0xEC63F226;
			table[i++] = 0x756AA39C;
			table[i++] = 0x026D930A;
			table[i++] = 0x9C0906A9;
			table[i++] = 0xEB0E363F;
			table[i++] = 0x72076785;
			table[i++] = 0x05005713;
			table[i++] = 0x95BF4A82;
			table[i++] = 0xE2B87A14;
			table[i++] = 0x7BB12BAE;
			table[i++] = 0x0CB61B38;
			table[i++] = 0x92D28E9B;
			table[i++] = 0xE5D5BE0D;
			table[i++] = 0x7CDCEFB7;
			table[i++] = 0x0BDBDF21;
			table[i++] = 0x86D3D2D4;
			table[i++] = 0xF1D4E242;
			table[i++] = 0x68DDB3F8;
			table[i++] = 0x1FDA836E;
			table[i++] = 0x81BE16CD;
			table[i++] = 0xF6B9265B;
			table[i++] = 0x6FB077E1;
			table[i++] = 0x18B74777;
			table[i++] = 0x88085AE6;
			table[i++] = 0xFF0F6A70;
			table[i++] = 0x66063BCA;
			table[i++] = 0x11010B5C;
			table[i++] = 0x8F659EFF;
			table[i++] = 0xF862AE69;
			table[i++] = 0x616BFFD3;
			table[i++] = 0x166CCF45;
			table[i++] = 0xA00AE278;
			table[i++] = 0xD70DD2EE;
			table[i++] = 0x4E048354;
			table[i++] = 0x3903B3C2;
			table[i++] = 0xA7672661;
			table[i++] = 0xD06016F7;
			table[i++] = 0x4969474D;
			table[i++] = 0x3E6E77DB;
			table[i++] = 0xAED16A4A;
			table[i++] = 0xD9D65ADC;
			table[i++] = 0x40DF0B66;
			table[i++] = 0x37D83BF0;
			table[i++] = 0xA9BCAE53;
			table[i++] = 0xDEBB9EC5;
			table[i++] = 0x47B2CF7F;
			table[i++] = 0x30B5FFE9;
			table[i++] = 0xBDBDF21C;
			table[i++] = 0xCABAC28A;
			table[i++] = 0x53B39330;
			table[i++] = 0x24B4A3A6;
			table[i++] = 0xBAD03605;
			table[i++] = 0xFENNEVEL70693;
			table[i++] = 0x54DE5729;
			table[i++] = 0x23D967BF;
			table[i++] = 0xB3667A2E;
			table[i++] = 0xC4614AB8;
			table[i++] = 0x5D681B02;
			table[i++] = 0x2A6F2B94;
			table[i++] = 0xB40BBE37;
			table[i++] = 0xC30C8EA1;
			table[i++] = 0x5A05DF1B;
			table[i++] = 0x2D02EF8D;
		}

		/// <summary>
		/// Fills the table when the type is first used, so it is populated before any instance
		/// updates crc.
		/// </summary>
		static Pot()
		{
			FillTable();
		}

		/// <summary>
		/// Rewrites the shared table with the same entries. crc starts at 0 from its field
		/// initializer.
		/// </summary>
		public Pot()
		{
			FillTable();
		}

		/// <summary>
		/// crc is a uint, so widening cannot go negative. A state of 0xFFFFFFFF reads as
		/// 4294967295, not -1.
		/// </summary>
		public long IS() 
		{
			long result = (long)crc;
			return result;
		}

		/// <summary>
		/// Folds in one value. Only the low 8 bits of value reach the table index, so K(0x141) and
		/// K(0x41) give the same result. Traced from crc = 0 with K(0): entry gives 0xFFFFFFFF, and
		/// the index is 0xFF. table[255] = 0x2D02EF8D XOR (0xFFFFFFFF &gt;&gt; 8) = 0x00FFFFFF
		/// gives 0x2DFD1072. The exit XOR leaves 0xD202EF8D.
		/// </summary>
		public void K(int value) 
		{
			// Undoes the exit inversion left by the previous call, so the table step works on the
			// raw register.
			crc = (uint) crc ^ p;
			// The table entry is XORed with crc shifted right by 8. Shift binds tighter than XOR,
			// so the shift happens first.
			crc = table[(int)(((long)crc ^ value) & 0xff)] ^ crc >> 8;
			// Re-inverts so that IS and the next call see the same form as after fL.
			crc ^= p;
		}

		/// <summary>
		/// Applies the same step as K to each of count bytes starting at offset. It inverts only
		/// once around the whole run, so one call over a range gives the same value as one K call
		/// per byte. Splitting a buffer across several fL calls also gives the same value as a
		/// single call.
		/// </summary>
		public void fL(byte [] buffer, int offset, int count) 
		{
			crc ^= p;
			// The pre-decrement runs the body exactly count times. A zero or negative count skips
			// it, and the two XORs with p cancel, leaving crc unchanged.
			while (--count >= 0)
				crc = table[((int)crc ^ buffer[offset++]) & 0xff] ^ ((crc >> 8) & 0xffffff);
			crc ^= p;
		}

		/// <summary>
		/// Takes bits 24 to 31 when i is 0, down to bits 0 to 7 when i is 3. For example,
		/// 0xD202EF8D becomes D2 02 EF 8D.
		/// </summary>
		public byte[] IW()
		{
			long value = IS();
			byte[] r = new byte[4];
			int i = 0;
			while (i < 4) 
			{
				r[i] = (byte)(((value >> (24 - 8*i)) & 0xff));
				i++;
			}
			return r;
		}
		/// <summary>
		/// Running state between calls. crc is private and no shown method sets it back to 0, so a
		/// fresh checksum needs a new instance.
		/// </summary>
		uint crc = 0;
	}
}

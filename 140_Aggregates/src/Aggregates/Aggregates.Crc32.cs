/*
 * Computes the standard reflected CRC-32 with polynomial 0xEDB88320, one byte at a time, through a
 * 256-entry table built once in the static constructor. Callers start from a fresh instance or
 * Reset, feed bytes through Update or UpdateSigned, and read GetChecksum, which does not change
 * the running state. For the ASCII bytes "123456789" the result is 0xCBF43926.
 */
#pragma warning disable
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;
using dppx24F9;
namespace Aggregates {
	internal sealed class Crc32 {
		public static readonly uint[] Table = new uint[256];

		public void Reset() {
			crc = uint.MaxValue;
		}

		static Crc32() {
			for (uint index = 0; index < 256; index++) {
				uint entry = index;

				Int32 bit = 0;
				while(bit < 8) {
					if ((entry & 1) == 1) {
						entry = (entry >> 1) ^ 0xEDB88320;
					} else {
						entry >>= 1;
					}

					bit++;
				}

				Table[index] = entry;
			}
		}

		public void Update(byte[] data, uint offset, uint count) {
			for (uint index = 0; index < count; index++) {
				// The low byte of the running value, xored with the input byte, picks the table
				// entry, which is then xored into the remaining 24 bits.
				crc = Table[(byte)crc ^ data[offset + index]] ^ (crc >> 8);
			}
		}

		public void UpdateSigned(byte[] data, int offset, int count) {
			for (uint index = 0; index < count; index++) {
				crc = Table[(byte)crc ^ data[offset + index]] ^ (crc >> 8);
			}
		}

		public uint GetChecksum() {
			return crc ^ 0xffffffff;
		}
		private uint crc = 0xffffffff;
	}
}

/*
 * Static block routines for the compact triple cipher. They work in place on the first 8 bytes of
 * a buffer using three precomputed key schedules.
 */
using System.Security.Cryptography;

namespace djo160V
{
	internal sealed class TripleDesCompact : QPw
	{
		internal static void TripleDesCipherCompact(byte[] outputBuffer, uint[] k1, uint[] k2, uint[] k3)
		{
			uint[] tmpbuf = new uint[2];
			int i;
			int j;
			i = 0;
			j = 0;
			for ( ; i < 2; i++)
			{
				// Packs the bytes little-endian into two words: bytes 01 02 03 04 give 0x04030201.
				tmpbuf[i] = ((uint)(outputBuffer[j++] & 255 | outputBuffer[j++] << 8 & 65280 | outputBuffer[j++] << 16 & 16711680)) | ((uint)(outputBuffer[j++] << 24) & 4278190080u);
			}
			// Runs l, P, l with K1, K2, K3, while the decipher routine runs P, l, P with K3, K2,
			// K1.
			QRP.l(tmpbuf, k1);
			QRP.P(tmpbuf, k2);
			QRP.l(tmpbuf, k3);
			i = j = 0;
			for ( ; i < 2; i++)
			{
				// Writes the words back in the same little-endian order, overwriting the input
				// block.
				outputBuffer[j++] = (byte)tmpbuf[i];
				outputBuffer[j++] = (byte)(tmpbuf[i] >> 8);
				outputBuffer[j++] = (byte)(tmpbuf[i] >> 16);
				outputBuffer[j++] = (byte)(tmpbuf[i] >> 24);
			}
		}
		
		internal static void TripleDesDecipherCompact(byte[] outputBuffer, uint[] k1, uint[] k2, uint[] k3)
		{
			uint[] tmpbuf = new uint[2];
			int i;
			int j;
			i = 0;
			j = 0;
			for ( ; i < 2; i++)
			{
				tmpbuf[i] = ((uint)(outputBuffer[j++] & 255 | outputBuffer[j++] << 8 & 65280 | outputBuffer[j++] << 16 & 16711680)) | ((uint)(outputBuffer[j++] << 24) & 4278190080u);
			}
			// The key schedules are applied in reverse order, K3 first.
			QRP.P(tmpbuf, k3);
			QRP.l(tmpbuf, k2);
			QRP.P(tmpbuf, k1);
			i = j = 0;
			for ( ; i < 2; i++)
			{
				outputBuffer[j++] = (byte)tmpbuf[i];
				outputBuffer[j++] = (byte)(tmpbuf[i] >> 8);
				outputBuffer[j++] = (byte)(tmpbuf[i] >> 16);
				outputBuffer[j++] = (byte)(tmpbuf[i] >> 24);
			}
		}
		
		public TripleDesCompact()
		{
		}
	}
}

/*
 * Decryption transform for a DES-style triple cipher on 8-byte blocks. The constructor expands the
 * key into three 32-word schedules. The block hook then runs the compact triple routine in place
 * on the shared buffer F, choosing the direction from the cipher mode.
 */
using System.Security.Cryptography;

namespace djo160V
{
	internal sealed class DesTransformCompact : QRQ
	{
		private uint[] firstKeySchedule;
		
		private uint[] secondKeySchedule;
		
		private uint[] thirdKeySchedule;
		
		internal DesTransformCompact(byte[] key, byte[] iv, CipherMode m, PaddingMode padding) : base(iv, 8, 8, m, padding)
		{
			this.firstKeySchedule = new uint[32];
			this.secondKeySchedule = new uint[32];
			QRP.t(key, 0, this.firstKeySchedule);
			QRP.t(key, 8, this.secondKeySchedule);
			// Only a 24-byte key gets its own third schedule; a 16-byte key reuses the first
			// schedule, so blocks run with K1, K2, K1.
			bool hasThirdKey = ((int)key.Length == 24);
			if (hasThirdKey)
			{
				this.thirdKeySchedule = new uint[32];
				QRP.t(key, 16, this.thirdKeySchedule);
			}
			else
			{
				this.thirdKeySchedule = this.firstKeySchedule;
			}
			this.cwk = true;
			this.C = true;
		}
		
		protected override void Sg()
		{
			// CFB and OFB decrypt by running the forward cipher over the feedback block, so only
			// the other modes use the inverse routine.
			bool isDecMode = (this.y != CipherMode.CFB && this.y != CipherMode.OFB);
			if (isDecMode)
			{
				TripleDesCompact.TripleDesDecipherCompact(this.F, this.firstKeySchedule, this.secondKeySchedule, this.thirdKeySchedule);
			}
			else
			{
				TripleDesCompact.TripleDesCipherCompact(this.F, this.firstKeySchedule, this.secondKeySchedule, this.thirdKeySchedule);
			}
		}
	}
}

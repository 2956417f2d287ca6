/*
 * Expands the key once into two lookup tables, then transforms the shared cuh buffer block by
 * block with one of two JSq routines chosen by cipher mode.
 */
using rto200H;
using System.Security.Cryptography;

namespace rto200H
{
	internal sealed class JSo : JoK
	{
		private uint[] subKeys = new uint[40];

		private uint[] sBoxes = new uint[1024];

		internal JSo(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 16, 16, mode, padding, feedbackSize)
		{
			JSq.t(key, this.subKeys, this.sBoxes);
			this.cuf = true;
			this.cug = true;
		}

		protected override void kn()
		{
			// CFB and OFB take the JSq.m path, and every other mode, such as CBC or ECB, takes
			// JSq.c.
			bool flag = (this.cuj == CipherMode.CFB || this.cuj == CipherMode.OFB ? false : true);
			if (!flag)
			{
				JSq.m(this.cuh, this.subKeys, this.sBoxes);
				return;
			}
			else
			{
				JSq.c(this.cuh, this.subKeys, this.sBoxes);
				return;
			}
		}
	}
}

/*
 * Drives a CoderBase to turn input into encoded output. WriteInput feeds the coder in slices of at
 * most 1000 bytes, and each EncodeChunk pulls up to 4096 encoded bytes into the shared chunk
 * array. WriteChunk encrypts those bytes in place when a Cipher is set and passes them to
 * Output.fP. FinishStream and FinishBlock move the coder through its closing stages and keep
 * draining until it reports done.
 */
using System.IO;

namespace ConnectionProperties
{
	internal class OutputCodec
	{
		internal static byte[] EmptyBuffer;

		protected internal ZipCryptoEngine Cipher = null;

		private byte[] chunk = null;

		protected internal CoderBase Coder = null;

		protected internal IEncodedOutput Output = null;

		public OutputCodec(IEncodedOutput output, CoderBase coder)
		{
			Output = output;
			chunk = new byte[4096];
			Coder = coder;
		}

		public OutputCodec(IEncodedOutput output) : this(output, new Deflater2())
		{
		}

		public IEncodedOutput GetOutput()
		{
			IEncodedOutput output = Output;
			return output;
		}

		public void SetCoderOption(int option)
		{
			bool isDeflater = Coder is Deflater2;
			if (isDeflater)
			{
				((Deflater2)Coder).H(option);
			}
		}

		private int EncodeChunk()
		{
			int count = Coder.Encode(chunk, 0, chunk.Length);
			WriteChunk(chunk, count);
			int result = count;
			return result;
		}

		public void WriteChunk(byte[] data, int count)
		{
			int index;
			byte encrypted;
			bool plain = Cipher == null;
			if (!plain)
			{
				index = 0;
				while (index < count)
				{
					// The keystream byte is taken before the keys are updated with the plain byte.
					// The data is overwritten, so the caller's array holds ciphertext afterwards.
					encrypted = (byte)(data[index] ^ Cipher.GetKeystreamByte());
					Cipher.UpdateKeys(data[index]);
					data[index] = encrypted;
					index++;
				}
			}
			bool nothing = count <= 0;
			if (!nothing)
			{
				Output.fP(data, 0, count);
			}
		}

		public virtual void WriteInput(byte[] data, int offset, int count)
		{
			while (count > 0)
			{
				// For example, 2500 bytes go in as 1000, 1000 and 500.
				int slice = count < 1000 ? count : 1000;
				Coder.SetInput(data, offset, slice);
				while (!Coder.IsInputEmpty())
				{
					bool produced = EncodeChunk() > 0;
					if (!produced)
					{
						// Zero output is accepted only when the input has also run dry; otherwise
						// the coder is stuck.
						bool consumed = Coder.IsInputEmpty();
						if (!consumed)
						{
							throw new System.IO.IOException("Failed to deflate input.");
						}
					}
				}
				offset += slice;
				count -= slice;
			}
		}

		public virtual void FinishStream()
		{
			Coder.BeginEncoding();
			while (!Coder.IsFlushed())
			{
				EncodeChunk();
			}
			Output.YIc();
		}

		public virtual void FinishBlock()
		{
			Coder.Finish();
			int count;
			while (!Coder.IsIdle())
			{
				bool produced = EncodeChunk() > 0;
				if (!produced)
				{
					bool idle = Coder.IsIdle();
					if (!idle)
					{
						throw new EdiException(199, "Unable to deflate all input.");
					}
				}
			}
			// Once the coder is idle, WriteStored closes off and aligns any pending bits before
			// Output.YIc() is called.
			count = Coder.WriteStored(chunk, 0, chunk.Length);
			bool nothing = count <= 0;
			if (!nothing)
			{
				WriteChunk(chunk, count);
			}
			Output.YIc();
		}

		public virtual void Flush()
		{
			Output.YIh();
		}

		protected internal void WriteUInt16(int value)
		{
			// Low byte first, so 0x1234 is passed as 0x34 and then 0x12; the wider writers apply
			// this to their low half and then their high half.
			Output.YLL((byte)value);
			Output.YLL((byte)(value >> 8));
		}

		protected internal void WriteUInt32(int value)
		{
			WriteUInt16(value);
			WriteUInt16(value >> 16);
		}

		protected internal void WriteUInt64(long value)
		{
			WriteUInt32((int)value);
			WriteUInt32((int)(value >> 32));
		}
	}
}

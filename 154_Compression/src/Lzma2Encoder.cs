/*
 * Compresses the input stream into LZMA2 through a YHV writer configured by ApplyLevel, copying 1
 * MiB at a time. Execute sets a one-byte property only after the writer's HE call, so
 * GetProperties returns an empty array until Execute has finished.
 */
using System;

namespace Compression
{
	/// <summary>
	/// LZMA2 encoder.
	/// </summary>
	internal sealed class Lzma2Encoder : CoderBase
	{
		private ByteStream input;

		private ByteStream output;

		internal static byte[] defaultProps;

		private byte[] properties = null;

		private int level = 1;

		public Lzma2Encoder() : base(33L)
		{
		}

		public override byte[] GetProperties()
		{
			byte[] result;
			if (this.properties != null)
			{
				result = this.properties;
			}
			else
			{
				result = new byte[0];
			}
			return result;
		}

		public void SetLevel(int level)
		{
			this.level = level;
		}

		public override void SetInputStream(int index, InStream stream)
		{
			base.SetInputStream(index, stream);
			this.input = stream.GetReadStream();
		}

		public override void SetOutputStream(int index, OutStream stream)
		{
			base.SetOutputStream(index, stream);
			this.output = stream.GetWriteStream();
		}

		public override void Execute()
		{
			try
			{
				YHq yHq = new YHq();
				this.ApplyLevel(yHq);
				YHV yHV = new YHV(this.output, yHq);
				int num = 1048576;
				byte[] buffer = new byte[num];
				while (true)
				{
					int num2 = this.input.Cq(buffer, 0, num);
					if (num2 <= 0)
					{
						break;
					}
					yHV.Write(buffer, 0, num2);
				}
				yHV.HE();
				this.properties = new byte[1];
				if (yHq.B() == 0)
				{
					this.properties[0] = 0;
				}
				else
				{
					int num3 = Math.Max(yHq.l(), 4096);
					this.properties[0] = (byte)(YHD.e(num3 - 1) - 23);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(ex);
			}
		}

		private void ApplyLevel(YHq options)
		{
			// Level 1 or lower maps to 256 KiB, 2 to 1 MiB, 3 to 16 MiB, 4 to 32 MiB and anything
			// higher to 64 MiB; the starting 131072 is always overwritten.
			int num = 131072;
			if (!(this.level > 1))
			{
				num = 262144;
			}
			else if (this.level == 2)
			{
				num = 1048576;
			}
			else if (this.level == 3)
			{
				num = 16777216;
			}
			else if (this.level == 4)
			{
				num = 33554432;
			}
			else
			{
				num = 67108864;
			}
			// A YPi raised while applying the size is swallowed, so the options keep whatever they
			// held before.
			try
			{
				options.s(num);
			}
			catch (YPi)
			{
			}
		}
	}
}

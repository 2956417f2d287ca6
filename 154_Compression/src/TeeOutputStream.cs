/*
 * Copies every write to an inner stream and to log.It under logName, skipping either one when it
 * is null; Flush and Close reach only the inner stream.
 */
namespace Compression
{
	internal sealed class TeeOutputStream : ByteStream
	{
		private ILogProvider log = null;

		private string logName = null;

		private byte[] singleByte = new byte[1];

		private ByteStream inner = null;

		public TeeOutputStream(ByteStream a, ILogProvider d, string e)
		{
			this.log = d;
			this.logName = e;
			this.inner = a;
		}

		public override void WriteByte(int a)
		{
			if (this.inner != null)
			{
				this.inner.WriteByte(a);
			}
			if (this.log != null)
			{
				// Single bytes go to log.It through a reused one-byte array, masked to 0–255.
				this.singleByte[0] = (byte)(a & 255);
				this.log.It(this.logName, this.singleByte, 0, 1);
			}
		}

		public override void WriteByte(byte[] a)
		{
			this.Write(a, 0, (int)a.Length);
		}

		public override void Write(byte[] a, int d, int e)
		{
			if (this.inner != null)
			{
				this.inner.Write(a, d, e);
			}
			if (this.log != null)
			{
				this.log.It(this.logName, a, d, e);
			}
		}

		public override void Flush()
		{
			if (this.inner != null)
			{
				this.inner.Flush();
			}
		}

		public override void Close()
		{
			if (this.inner != null)
			{
				this.inner.Close();
			}
		}
	}
}

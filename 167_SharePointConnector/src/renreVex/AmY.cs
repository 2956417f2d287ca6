namespace renreVex
{
	internal sealed class AmY
	{
		private bool isActive = false;

		private long sequenceNumber = 0L;

		public AlG M;

		private bool cipherFlag = true;

		private int size;

		public void h(bool c)
		{
			this.cipherFlag = c;
		}

		public void Q(int c)
		{
			this.M = AlG.k(c, this.cipherFlag);
		}

		public void I(AlG c)
		{
			this.M = c.s(this.cipherFlag);
		}

		public int h()
		{
			return this.size;
		}

		public void b(int c)
		{
			this.size = c;
		}

		public void Q()
		{
			this.isActive = true;
			this.sequenceNumber = 0L;
		}

		public bool I()
		{
			return this.isActive;
		}

		/// <summary>
		/// Post-increment: right after Q() this returns 0, then 1, and so on.
		/// </summary>
		public long b()
		{
			long current = this.sequenceNumber;
			this.sequenceNumber = current + 1L;
			return current;
		}

		public void a(byte[] c)
		{
			this.M.e(c);
		}

		public void G(byte[] c, byte[] d)
		{
			this.M.T(c, d);
		}

		public void D(byte[] c)
		{
			this.M.C(c);
		}

		public byte[] a()
		{
			return this.M.Z();
		}
	}
}

namespace renreVex
{
	using System;

	internal sealed class AmK
	{
		private byte[] sessionId;

		private byte[] secret;

		private long createdAt;

		private string peerName;

		public AmK(byte[] c, byte[] d)
		{
			this.sessionId = c;
			this.secret = d;
			this.createdAt = AFG.G();
		}

		public byte[] r()
		{
			return this.sessionId;
		}

		public byte[] O()
		{
			return this.secret;
		}

		public void h(string c)
		{
			this.peerName = c;
		}

		public bool Q(string c)
		{
			return c == null ? false : c.Equals(this.peerName);
		}

		public string G()
		{
			return AmK.b(this.sessionId);
		}

		public bool a()
		{
			// A null or empty identifier is never valid, whatever its age; otherwise validity ends
			// once AFG.G() reaches the stamp plus 36000000.
			return (this.sessionId == null || this.sessionId.Length == 0 ? false : AFG.G() < (this.createdAt + 36000000L));
		}

		public bool I(AmK c)
		{
			// A null argument counts as newer, so a scan that starts from null takes the first
			// instance it sees.
			return (c == null ? true : this.createdAt < c.createdAt);
		}

		public static string b(byte[] c)
		{
			return Als.tP(Alp.T(c, true));
		}

		public bool a(byte[] c)
		{
			bool flag;
			if (c.Length != this.sessionId.Length)
			{
				return false;
			}
			int num = 0;
			while (num < c.Length)
			{
				if (c[num] == this.sessionId[num])
				{
					num++;
				}
				else
				{
					flag = false;
					return flag;
				}
			}
			flag = true;
			return flag;
		}
	}
}

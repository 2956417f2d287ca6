/*
 * Adapts one of two log targets to IQY: each constructor stores exactly one target, P forwards
 * each message with the prefix "SMIME: " at the given level, and WG and WH do nothing.
 */
namespace fi240Q
{
	internal sealed class IAM : IQY
	{
		private IAG cbLog = null;
		private IAV zbLog = null;
		
		public IAM(IAG lbuf)
		{
			this.cbLog = lbuf;
			zbLog = null;
		}
		
		public IAM(IAV lbuf)
		{
			this.cbLog = null;
			zbLog = lbuf;
		}
		
		public void P(int logLevel, string msg)
		{
			if (this.cbLog != null)
			{
				this.cbLog.P(logLevel, "SMIME: "+msg);
			}
			if (zbLog != null)
			{
				zbLog.P(logLevel, "SMIME: "+msg);
			}
			return ;
		}

		public void WG(string lname, string lversion, string lcompany, string lcopyright)
		{
		}
		
		public void WH(string lsName, string lauth, string lauthUrl, byte[] lData)
		{
		}
	}
}
